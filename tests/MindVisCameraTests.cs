/*
 * Tests MindVisCamera against emulated MindVision devices, giving the generic CameraJobTests base
 * a vendor name and a constructor through its two overrides. Each test opens a camera, sets or
 * reads values through its typed parameters or name-keyed accessors, and checks the device side
 * through Devices.Device where that matters. The tests cover unit conversion and range limits,
 * lookup by property name, device information and the SDK's settings page.
 */
using CameraEmulation;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace SmartCamera.Tests
{
    public class MindVisCameraTests : CameraJobTests<MindVisCamera>
    {
        protected override string Vendor => "MindVision";

        protected override MindVisCamera Create(string name) => new MindVisCamera(name);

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
                // 5 lies above the Max of 4, so the set is refused.
                Assert.False(camera.gamma.SetValue(5));

                // The delay is in milliseconds here and in microseconds at the SDK.
                Assert.True(camera.delayTime.SetValue(2.5));
                // 2.5 ms times 1000 gives 2500 µs, read from the emulated device itself.
                Assert.Equal(2500.0, device.TriggerDelay.Value);
                Assert.Equal(2.5, camera.delayTime.GetValue());

                // Exposure's Max is the device's own range, with no unit change.
                Assert.Equal(device.ExposureTime.Max, camera.exposureTime.Max);
                Assert.True(camera.exposureTime.SetValue(30000));
                Assert.Equal(30000, camera.exposureTime.GetValue());
                Assert.True(camera.gain.SetValue(7));
                Assert.Equal(7, camera.gain.GetValue());

                // An offset's Max leaves room for the field of view when the offset is first read.
                Assert.True(camera.width.SetValue(640));
                Assert.Equal(640, camera.offSetx.Max);
                Assert.True(camera.offSetx.SetValue(640));
                // 642 exceeds the Max of 640, so it is refused and the offset stays at 640.
                Assert.False(camera.offSetx.SetValue(642));
                Assert.Equal(640, camera.offSetx.GetValue());

                Assert.True(camera.outState.SetValue(true));
                Assert.True(camera.outState.GetValue());
                // The output state reaches the device as its UserOutput.
                Assert.Equal(true, device.UserOutput.Value);
            }
        }

        [Fact]
        public void ParametersByPropertyName()
        {
            using (MindVisCamera camera = Open(out _))
            {
                // Values may arrive as strings and are parsed, while reads return each parameter's
                // own type: double for exposure, long for height, string for trigger and bool for
                // outState.
                Assert.True(camera.setCameraParameter("exposureTime", "25000"));
                Assert.Equal(25000.0, camera.getCameraParameter("exposureTime"));
                Assert.True(camera.setCameraParameter("height", 512));
                Assert.Equal(512L, camera.getCameraParameter("height"));
                Assert.True(camera.setCameraParameter("trigger", "On"));
                Assert.Equal("On", camera.getCameraParameter("trigger"));
                Assert.True(camera.setCameraParameter("outState", "True"));
                Assert.Equal(true, camera.getCameraParameter("outState"));

                // An out-of-range value, an empty name and a property that is not a settable
                // parameter all return false.
                Assert.False(camera.setCameraParameter("gamma", 9));
                Assert.False(camera.setCameraParameter("", 1));
                Assert.False(camera.setCameraParameter("isOpen", false));
                // A property that is not a parameter, such as bitmap, and a name that does not
                // exist both read back as null.
                Assert.Null(camera.getCameraParameter("bitmap"));
                Assert.Null(camera.getCameraParameter("shutter"));
                // A negative delay throws instead of returning false.
                Assert.Throws<SmartCameraException>(() => camera.setCameraParameter("delayTime", -1));
            }
        }

        [Fact]
        public void GetCameraInfoReadsTheDeviceInformation()
        {
            using (MindVisCamera camera = Open(out string name))
            {
                EmulatedCamera device = Devices.Device(name);
                // Both name keys report the emulated device's name.
                Assert.Equal(name, camera.getCameraInfo("FriendlyName"));
                Assert.Equal(name, camera.getCameraInfo("ProductName"));
                Assert.Equal(device.SerialNumber, camera.getCameraInfo("Sn"));
                // An unknown key gives an empty string.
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
                // The page is a form captioned with the camera name, and Single requires exactly
                // one such form to be open.
                Form page = Application.OpenForms.Cast<Form>().Single(f => f.Text == name);
                Assert.True(page.Visible);
                // Its list box shows the exposure set just before the page was opened.
                Assert.Contains("ExposureTime = 12000", Ui.Find<ListBox>(page).Items.Cast<string>());
            }
        }
    }
}
