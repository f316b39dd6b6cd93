using CameraEmulation;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace SmartCamera.Tests
{
    public class MindVisCameraTests
    {
        private static MindVisCamera Open(out string name)
        {
            name = Devices.Plug("MindVision")[0];
            var camera = new MindVisCamera(name);
            Assert.True(camera.open());
            return camera;
        }

        [Fact]
        public void OpenHoldsTheDeviceUntilClose()
        {
            using (MindVisCamera camera = Open(out string name))
            using (var second = new MindVisCamera(name))
            using (var unknown = new MindVisCamera("no-such-camera"))
            {
                Assert.True(camera.isOpen);
                Assert.False(second.open());
                Assert.False(unknown.open());
                Assert.True(camera.close());
                Assert.False(camera.isOpen);
                Assert.True(camera.close());
                Assert.True(second.open());
            }
        }

        [Fact]
        public void SingleGrabsAFrameOfTheSetSize()
        {
            using (MindVisCamera camera = Open(out _))
            {
                Assert.True(camera.width.SetValue(640));
                Assert.True(camera.height.SetValue(480));
                Bitmap frame = camera.single(1000);
                Assert.Equal(new Size(640, 480), frame.Size);
                Assert.Same(frame, camera.bitmap);
            }
        }

        [Fact]
        public void SingleSwitchesATriggerSetOnToContinuous()
        {
            using (MindVisCamera camera = Open(out _))
            {
                Assert.True(camera.trigger.SetValue("On"));
                Assert.Equal("On", camera.trigger.GetValue());
                Assert.NotNull(camera.single(1000));
                Assert.Equal("Off", camera.trigger.GetValue());
            }
        }

        [Fact]
        public void StartDeliversFramesUntilStop()
        {
            using (MindVisCamera camera = Open(out _))
            {
                int frames = 0;
                camera.onImageGrabbed += (s, e) => Interlocked.Increment(ref frames);
                Assert.True(camera.start());
                Assert.True(camera.isGrabbing);
                Assert.True(Devices.WaitFor(() => frames >= 3));
                Assert.True(camera.stop());
                Assert.False(camera.isGrabbing);
                int stopped = frames;
                Thread.Sleep(200);
                Assert.Equal(stopped, frames);
                Assert.Equal(1024, camera.bitmap.Height);
            }
        }

        [Fact]
        public void TypedParametersConvertTheSdksUnits()
        {
            using (MindVisCamera camera = Open(out string name))
            {
                EmulatedCamera device = Devices.Device(name);

                // Gamma is in hundredths at the SDK.
                Assert.Equal(4, camera.gamma.Max);
                Assert.True(camera.gamma.SetValue(0.45));
                Assert.Equal(0.45, camera.gamma.GetValue());
                Assert.False(camera.gamma.SetValue(5));

                // The delay is in milliseconds here and in microseconds at the SDK.
                Assert.True(camera.delayTime.SetValue(2.5));
                Assert.Equal(2500.0, device.TriggerDelay.Value);
                Assert.Equal(2.5, camera.delayTime.GetValue());

                Assert.Equal(device.ExposureTime.Max, camera.exposureTime.Max);
                Assert.True(camera.exposureTime.SetValue(30000));
                Assert.Equal(30000, camera.exposureTime.GetValue());
                Assert.True(camera.gain.SetValue(7));
                Assert.Equal(7, camera.gain.GetValue());

                // An offset's Max leaves room for the field of view when the offset is first read.
                Assert.True(camera.width.SetValue(640));
                Assert.Equal(640, camera.offSetx.Max);
                Assert.True(camera.offSetx.SetValue(640));
                Assert.False(camera.offSetx.SetValue(642));
                Assert.Equal(640, camera.offSetx.GetValue());

                Assert.True(camera.outState.SetValue(true));
                Assert.True(camera.outState.GetValue());
                Assert.Equal(true, device.UserOutput.Value);
            }
        }

        [Fact]
        public void ParametersByPropertyName()
        {
            using (MindVisCamera camera = Open(out _))
            {
                Assert.True(camera.setCameraParameter("exposureTime", "25000"));
                Assert.Equal(25000.0, camera.getCameraParameter("exposureTime"));
                Assert.True(camera.setCameraParameter("height", 512));
                Assert.Equal(512L, camera.getCameraParameter("height"));
                Assert.True(camera.setCameraParameter("trigger", "On"));
                Assert.Equal("On", camera.getCameraParameter("trigger"));
                Assert.True(camera.setCameraParameter("outState", "True"));
                Assert.Equal(true, camera.getCameraParameter("outState"));

                Assert.False(camera.setCameraParameter("gamma", 9));
                Assert.False(camera.setCameraParameter("", 1));
                Assert.False(camera.setCameraParameter("isOpen", false));
                Assert.Null(camera.getCameraParameter("bitmap"));
                Assert.Null(camera.getCameraParameter("shutter"));
                Assert.Throws<SmartCameraException>(() => camera.setCameraParameter("delayTime", -1));
            }
        }

        [Fact]
        public void GetCameraInfoReadsTheDeviceInformation()
        {
            using (MindVisCamera camera = Open(out string name))
            {
                EmulatedCamera device = Devices.Device(name);
                Assert.Equal(name, camera.getCameraInfo("FriendlyName"));
                Assert.Equal(name, camera.getCameraInfo("ProductName"));
                Assert.Equal(device.SerialNumber, camera.getCameraInfo("Sn"));
                Assert.Equal("", camera.getCameraInfo("Colour"));
            }
        }

        [Fact]
        public void SettingDialogOpensTheSdksPage()
        {
            using (MindVisCamera camera = Open(out string name))
            {
                camera.exposureTime.SetValue(12000);
                camera.showSettingDialog();
                Form page = Application.OpenForms.Cast<Form>().Single(f => f.Text == name);
                Assert.True(page.Visible);
                Assert.Contains("ExposureTime = 12000", Ui.Find<ListBox>(page).Items.Cast<string>());
            }
        }

        [Fact]
        public void UnpluggingRaisesConnectLost()
        {
            using (MindVisCamera camera = Open(out string name))
            {
                bool lost = false;
                camera.onConnectLost += (s, e) => lost = true;
                Assert.True(camera.start());
                EmulatedDevices.Unplug(name);
                Assert.True(lost);
                Assert.False(camera.isOpen);
                Assert.False(camera.isGrabbing);
                Assert.False(camera.start());
            }
        }

        [Fact]
        public void DisposeStopsAndReleasesTheDevice()
        {
            MindVisCamera camera = Open(out string name);
            Assert.True(camera.start());
            camera.Dispose();
            Assert.Null(camera.single());
            using (var next = new MindVisCamera(name))
            {
                Assert.True(next.open());
            }
        }
    }
}
