/*
 * Runs the shared camera-job tests against DahuaCamera and adds checks of its own for calls on an
 * unknown or closed device, the limits of the typed parameters, parameter access by node name or
 * by a second name, and device information. Here close on an open camera reports true, width
 * accepts only multiples of 16 though the wrapper reports a step of 1, and several parameters
 * answer to two names.
 */
using Xunit;

namespace SmartCamera.Tests
{
    public class DahuaCameraTests : CameraJobTests<DahuaCamera>
    {
        protected override string Vendor => "Dahua";

        protected override DahuaCamera Create(string name) => new DahuaCamera(name);

        [Fact]
        public void SingleZeroAfterStartDeliversOneFrameThroughTheEvent() => AssertSingleZeroDeliversOneFrame();

        [Fact]
        public void CallsWithoutAnOpenDeviceDoNothing()
        {
            using (var unknown = new DahuaCamera("no-such-camera"))
            using (DahuaCamera closed = Open(out _))
            {
                Assert.False(unknown.open());
                // With no device open the typed parameters are null.
                Assert.Null(unknown.width);
                Assert.False(unknown.setCameraParameter("Width", 64));
                Assert.Null(unknown.getCameraParameter("Width"));
                Assert.Null(unknown.getCameraInfo("Key"));
                Assert.True(closed.close());
                Assert.False(closed.start());
                Assert.False(closed.stop());
                Assert.Null(closed.single());
            }
        }

        [Fact]
        public void TypedParametersKeepToTheirRanges()
        {
            using (DahuaCamera camera = Open(out _))
            {
                Assert.True(camera.exposureTime.SetValue(20000));
                // One past Max is refused and leaves the earlier 20000 in place.
                Assert.False(camera.exposureTime.SetValue(camera.exposureTime.Max + 1));
                Assert.Equal(20000, camera.exposureTime.GetValue());
                Assert.True(camera.gain.SetValue(3) && camera.gamma.SetValue(2) && camera.delayTime.SetValue(100));
                // 3.0 makes the expected array double[], so all three getters are compared as
                // doubles.
                Assert.Equal(new[] { 3.0, 2, 100 }, new[] { camera.gain.GetValue(), camera.gamma.GetValue(), camera.delayTime.GetValue() });
                // The wrapper reports a step of 1; the device steps the width by 16.
                Assert.False(camera.width.SetValue(641));
                Assert.True(camera.width.SetValue(640));
                // With width 640 the x offset may reach 640, the rest of a 1280-wide frame.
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
                // Each pair names one node: Width and ImageWidth, ImageOffsetX and OffsetX,
                // IOUserOutputValue and UserOutputValue, so a value set under one name reads back
                // under the other.
                Assert.True(camera.setCameraParameter("Width", 640));
                Assert.Equal(640L, camera.getCameraParameter("ImageWidth"));
                // The string "320" is converted, and integer nodes read back as long.
                Assert.True(camera.setCameraParameter("ImageOffsetX", "320"));
                Assert.Equal(320L, camera.getCameraParameter("OffsetX"));
                Assert.True(camera.setCameraParameter("GainRaw", 4.5));
                Assert.Equal(4.5, camera.getCameraParameter("GainRaw"));
                Assert.True(camera.setCameraParameter("IOUserOutputValue", true));
                Assert.Equal(true, camera.getCameraParameter("UserOutputValue"));
                Assert.True(camera.setCameraParameter("TriggerMode", "On"));
                // A trigger mode set by name shows in the typed trigger parameter.
                Assert.Equal("On", camera.trigger.GetValue());

                // A refused value and an unknown or empty name give false or null; only a value
                // that cannot be converted throws.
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
                // Vendor reads back as "Dahua", and an unknown key gives null.
                Assert.Equal("Dahua", camera.getCameraInfo("Vendor"));
                Assert.Null(camera.getCameraInfo("Colour"));
            }
        }
    }
}
