/*
 * Checks how SmartDevice lists and connects the emulated cameras that Devices.Plug lists, with
 * fresh device names for each test. Names come back grouped by vendor or filtered by a vendor
 * string, and ConnectCamera turns a name into the vendor's camera class.
 */
using Xunit;

namespace SmartCamera.Tests
{
    public class ListingTests
    {
        [Fact]
        public void GetCameraNamesListsEveryVendorsCameras()
        {
            // Plugging two Basler devices shows that both land in the Basler group, in the order
            // they were plugged.
            string[] names = Devices.Plug("Basler", "MindVision", "Dahua", "Basler");

            // MindVision first, then Basler, then Dahua.
            Assert.Equal(new[] { names[1], names[0], names[3], names[2] }, SmartDevice.GetCameraNames());
        }

        [Fact]
        public void GetCameraNamesByVendorListsOnlyThatVendor()
        {
            string[] names = Devices.Plug("Basler", "MindVision", "Dahua");

            Assert.Equal(new[] { names[0] }, SmartDevice.GetCameraNamesByVendor(SmartDevice.Basler));
            Assert.Equal(new[] { names[1] }, SmartDevice.GetCameraNamesByVendor(SmartDevice.MindVision));
            // A vendor string the listing does not know yields an empty list, not null.
            Assert.Empty(SmartDevice.GetCameraNamesByVendor("Sony"));
        }

        [Fact]
        public void DahuaListKeepsOnlyDahuaAndMachineVisionDevices()
        {
            string[] names = Devices.Plug("Basler", "Dahua", "Machine Vision", "MindVision");

            // The Dahua list also takes devices listed as Machine Vision, while the Basler and
            // MindVision ones stay out.
            Assert.Equal(new[] { names[1], names[2] }, SmartDevice.GetCameraNamesByVendor(SmartDevice.Dahua));
        }

        [Fact]
        public void ConnectCameraGivesTheVendorsClass()
        {
            string[] names = Devices.Plug("Basler", "MindVision", "Dahua");

            using (ISmartCamera basler = SmartDevice.ConnectCamera(SmartDevice.Basler, names[0]))
            using (ISmartCamera mindVision = SmartDevice.ConnectCamera(SmartDevice.MindVision, names[1]))
            using (ISmartCamera dahua = SmartDevice.ConnectCamera(SmartDevice.Dahua, names[2]))
            {
                Assert.IsType<BaslerCamera>(basler);
                Assert.IsType<MindVisCamera>(mindVision);
                Assert.IsType<DahuaCamera>(dahua);
                Assert.True(basler.open() && mindVision.open() && dahua.open());
            }
            // An unknown vendor makes ConnectCamera return null rather than throw.
            Assert.Null(SmartDevice.ConnectCamera("Sony", names[0]));
        }
    }
}
