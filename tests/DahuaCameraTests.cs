using CameraEmulation;
using System.Drawing;
using System.Drawing.Imaging;
using System.Threading;
using Xunit;

namespace SmartCamera.Tests
{
    public class DahuaCameraTests
    {
        private static DahuaCamera Open(out string name)
        {
            name = Devices.Plug("Dahua")[0];
            var camera = new DahuaCamera(name);
            Assert.True(camera.open());
            return camera;
        }

        [Fact]
        public void OpenHoldsTheDeviceUntilClose()
        {
            using (DahuaCamera camera = Open(out string name))
            using (var second = new DahuaCamera(name))
            using (var unknown = new DahuaCamera("no-such-camera"))
            {
                Assert.True(camera.isOpen);
                Assert.False(second.open());
                Assert.False(unknown.open());
                Assert.Null(unknown.getCameraParameter("Width"));
                Assert.True(camera.close());
                Assert.False(camera.isOpen);
                Assert.False(camera.start());
                Assert.Null(camera.single());
                Assert.True(second.open());
            }
        }

        [Fact]
        public void SingleGrabsAFrameOfTheSetSize()
        {
            using (DahuaCamera camera = Open(out _))
            {
                Assert.True(camera.width.SetValue(640));
                Assert.True(camera.height.SetValue(480));
                Bitmap frame = camera.single(1000);
                Assert.Equal(new Size(640, 480), frame.Size);
                Assert.Same(frame, camera.bitmap);
                Assert.False(camera.isGrabbing);
            }
        }

        [Fact]
        public void SingleSwitchesATriggerLeftOnToFreeRunning()
        {
            using (DahuaCamera camera = Open(out _))
            {
                Assert.True(camera.trigger.SetValue("On"));
                Assert.NotNull(camera.single(1000));
                Assert.Equal("Off", camera.trigger.GetValue());
            }
        }

        [Fact]
        public void StartDeliversFramesUntilStop()
        {
            using (DahuaCamera camera = Open(out _))
            {
                int frames = 0;
                camera.onImageGrabbed += (s, e) => Interlocked.Increment(ref frames);
                Assert.True(camera.start());
                Assert.True(Devices.WaitFor(() => frames >= 3));
                Assert.True(camera.isGrabbing);
                Assert.True(camera.stop());
                Assert.False(camera.isGrabbing);
                int stopped = frames;
                Thread.Sleep(200);
                Assert.Equal(stopped, frames);
                Assert.Equal(PixelFormat.Format8bppIndexed, camera.bitmap.PixelFormat);
            }
        }

        [Fact]
        public void SingleZeroAfterStartDeliversOneFrameThroughTheEvent()
        {
            using (DahuaCamera camera = Open(out _))
            {
                int frames = 0;
                camera.onImageGrabbed += (s, e) => Interlocked.Increment(ref frames);
                Assert.True(camera.start());
                int before = frames;
                Assert.Null(camera.single(0));
                Assert.True(Devices.WaitFor(() => frames == before + 1 && !camera.isGrabbing));
                Thread.Sleep(200);
                Assert.Equal(before + 1, frames);
            }
        }

        [Fact]
        public void TypedParametersKeepToTheirRanges()
        {
            using (DahuaCamera camera = Open(out _))
            {
                Assert.True(camera.exposureTime.SetValue(20000));
                Assert.False(camera.exposureTime.SetValue(camera.exposureTime.Max + 1));
                Assert.Equal(20000, camera.exposureTime.GetValue());
                Assert.True(camera.gain.SetValue(3) && camera.gamma.SetValue(2) && camera.delayTime.SetValue(100));
                Assert.Equal(new[] { 3.0, 2, 100 }, new[] { camera.gain.GetValue(), camera.gamma.GetValue(), camera.delayTime.GetValue() });
                // The wrapper reports a step of 1; the device steps the width by 16.
                Assert.False(camera.width.SetValue(641));
                Assert.True(camera.width.SetValue(640));
                Assert.Equal(640, camera.offSetx.Max);
                Assert.True(camera.offSety.SetValue(0));
                Assert.True(camera.outState.SetValue(true));
                Assert.True(camera.outState.GetValue());
            }
        }

        [Fact]
        public void ParametersByNodeOrNameSetName()
        {
            using (DahuaCamera camera = Open(out _))
            {
                Assert.True(camera.setCameraParameter("Width", 640));
                Assert.Equal(640L, camera.getCameraParameter("ImageWidth"));
                Assert.True(camera.setCameraParameter("ImageOffsetX", "320"));
                Assert.Equal(320L, camera.getCameraParameter("OffsetX"));
                Assert.True(camera.setCameraParameter("GainRaw", 4.5));
                Assert.Equal(4.5, camera.getCameraParameter("GainRaw"));
                Assert.True(camera.setCameraParameter("IOUserOutputValue", true));
                Assert.Equal(true, camera.getCameraParameter("UserOutputValue"));
                Assert.True(camera.setCameraParameter("TriggerMode", "On"));
                Assert.Equal("On", camera.trigger.GetValue());

                Assert.False(camera.setCameraParameter("ExposureTime", 1));
                Assert.False(camera.setCameraParameter("Shutter", 1));
                Assert.Null(camera.getCameraParameter("Shutter"));
                Assert.False(camera.setCameraParameter("", 1));
                Assert.Throws<SmartCameraException>(() => camera.setCameraParameter("Width", "wide"));
            }
        }

        [Fact]
        public void GetCameraInfoReadsTheDeviceInformation()
        {
            using (DahuaCamera camera = Open(out string name))
            {
                Assert.Equal(Devices.Device(name).FriendlyName, camera.getCameraInfo("FriendlyName"));
                Assert.Equal("Dahua", camera.getCameraInfo("Vendor"));
                Assert.Null(camera.getCameraInfo("Colour"));
            }
        }

        [Fact]
        public void UnpluggingRaisesConnectLost()
        {
            using (DahuaCamera camera = Open(out string name))
            {
                bool lost = false;
                camera.onConnectLost += (s, e) => lost = true;
                Assert.True(camera.start());
                EmulatedDevices.Unplug(name);
                Assert.True(lost);
                Assert.False(camera.isGrabbing);
                Assert.Throws<SmartCameraException>(() => camera.setCameraParameter("Width", 64));
            }
        }

        [Fact]
        public void DisposeStopsClosesAndReleasesTheDevice()
        {
            DahuaCamera camera = Open(out string name);
            Assert.True(camera.start());
            camera.Dispose();
            Assert.False(camera.isOpen);
            Assert.False(camera.isGrabbing);
            using (var next = new DahuaCamera(name))
            {
                Assert.True(next.open());
            }
        }
    }
}
