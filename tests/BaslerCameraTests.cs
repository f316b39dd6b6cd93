/*
 * Runs the shared camera-job tests against BaslerCamera and adds checks of its own: calls on an
 * unknown or closed device, the ranges and steps of the typed parameters, access to parameters by
 * node name, device information, the settings dialog, and how grab-thread and unplug failures come
 * out. Each test opens a camera for a freshly plugged device through the base class's Open and
 * disposes it with using. The settings-dialog test changes values through the form's controls and
 * reads them back through the camera's typed parameters and getCameraParameter, so the dialog and
 * the camera API must write the same nodes.
 */
using CameraEmulation;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace SmartCamera.Tests
{
    /// <summary>
    /// Vendor and Create are all the base class asks for; every inherited fact then also runs
    /// against a BaslerCamera.
    /// </summary>
    public class BaslerCameraTests : CameraJobTests<BaslerCamera>
    {
        protected override string Vendor => "Basler";

        protected override BaslerCamera Create(string name) => new BaslerCamera(name);

        /// <summary>
        /// The body lives in the base class as a helper without [Fact], so each vendor that behaves
        /// this way opts in with a fact of its own.
        /// </summary>
        [Fact]
        public void SingleZeroAfterStartDeliversOneFrameThroughTheEvent() => AssertSingleZeroDeliversOneFrame();

        [Fact]
        public void CallsWithoutAnOpenDeviceDoNothing()
        {
            // unknown never opens and closed is opened here, so the first asserts cover a device
            // that was never open and the later ones a device that was open before.
            using (var unknown = new BaslerCamera("no-such-camera"))
            using (BaslerCamera closed = Open(out _))
            {
                Assert.False(unknown.open());
                Assert.False(unknown.close());
                // Without an open device the typed parameter itself is null, not a parameter
                // without a value.
                Assert.Null(unknown.gain);
                Assert.False(unknown.setCameraParameter("Width", 64));
                Assert.Null(unknown.getCameraInfo("FriendlyName"));
                // After close, start, stop and single report failure with false or null instead of
                // throwing.
                closed.close();
                Assert.False(closed.start());
                Assert.False(closed.stop());
                Assert.Null(closed.single());
            }
        }

        [Fact]
        public void TypedParametersKeepToTheirRanges()
        {
            using (BaslerCamera camera = Open(out _))
            {
                // Exposure runs from 200 to 1,000,000; 100 is refused and leaves the earlier 20000
                // in place, as the GetValue after it shows.
                Assert.Equal(200, camera.exposureTime.Min);
                Assert.Equal(1000000, camera.exposureTime.Max);
                Assert.True(camera.exposureTime.SetValue(20000));
                Assert.False(camera.exposureTime.SetValue(100));
                Assert.Equal(20000, camera.exposureTime.GetValue());
                Assert.True(camera.gain.SetValue(6) && camera.gamma.SetValue(0.5) && camera.delayTime.SetValue(1500));
                // 0.5 makes the expected array double[], so all three getters are compared as
                // doubles.
                Assert.Equal(new[] { 6, 0.5, 1500 }, new[] { camera.gain.GetValue(), camera.gamma.GetValue(), camera.delayTime.GetValue() });

                // Width steps by 16, so 650 (40 × 16 + 10) is refused and 640 (40 × 16) is
                // accepted.
                Assert.Equal(16, camera.width.Increment);
                Assert.False(camera.width.SetValue(650));
                Assert.True(camera.width.SetValue(640));
                // Width and x offset limit each other: with width 640 the offset may reach 640,
                // and once the offset is 640 the width can only reach 640, keeping their sum at
                // 1280, the default frame width the shared tests expect.
                Assert.Equal(640, camera.offSetx.Max);
                Assert.True(camera.offSetx.SetValue(640));
                Assert.Equal(640, camera.width.Max);
                Assert.False(camera.offSety.SetValue(1));

                // The trigger lists exactly On and Off, in that order, and rejects any other
                // string.
                Assert.Equal(new[] { "On", "Off" }, camera.trigger.AllValues);
                Assert.False(camera.trigger.SetValue("Sometimes"));
                Assert.True(camera.outState.SetValue(true));
                Assert.True(camera.outState.GetValue());
            }
        }

        [Fact]
        public void ParametersByName()
        {
            using (BaslerCamera camera = Open(out _))
            {
                // GainAbs is a PLCamera property; DeviceUserID is a node of the device alone.
                Assert.True(camera.setCameraParameter("GainAbs", "12.5"));
                // The string "12.5" is converted to the node's type and read back as the double
                // 12.5.
                Assert.Equal(12.5, camera.getCameraParameter("GainAbs"));
                Assert.True(camera.setCameraParameter("DeviceUserID", "left"));
                Assert.Equal("left", camera.getCameraParameter("DeviceUserID"));
                Assert.True(camera.setCameraParameter("Width", 320));
                // Integer nodes read back as long, so the expectation must be 320L; an int 320
                // would not equal the boxed long.
                Assert.Equal(320L, camera.getCameraParameter("Width"));
                Assert.True(camera.setCameraParameter("UserOutputValue", true));
                Assert.Equal(true, camera.getCameraParameter("UserOutputValue"));
                Assert.True(camera.setCameraParameter("TriggerMode", "On"));
                Assert.Equal("On", camera.getCameraParameter("TriggerMode"));

                // Failures split two ways: a rejected value or an unknown name gives false or
                // null, while a value that cannot be converted ("wide" for Width) or reading
                // TriggerSoftware, which the dialog shows as an Execute button, throws
                // SmartCameraException.
                Assert.False(camera.setCameraParameter("ExposureTimeAbs", 1));
                Assert.False(camera.setCameraParameter("NoSuchNode", 1));
                Assert.Null(camera.getCameraParameter("NoSuchNode"));
                Assert.Throws<SmartCameraException>(() => camera.setCameraParameter("Width", "wide"));
                Assert.Throws<SmartCameraException>(() => camera.getCameraParameter("TriggerSoftware"));
            }
        }

        [Fact]
        public void GetCameraInfoReadsTheDeviceInformation()
        {
            using (BaslerCamera camera = Open(out string name))
            {
                // FullName is the name the camera was created with, FriendlyName comes from the
                // device, and an unknown key gives null.
                Assert.Equal(name, camera.getCameraInfo("FullName"));
                Assert.Equal(Devices.Device(name).FriendlyName, camera.getCameraInfo("FriendlyName"));
                Assert.Null(camera.getCameraInfo("Colour"));
            }
        }

        [Fact]
        public void SettingDialogGroupsTheParametersAndWritesChanges()
        {
            using (BaslerCamera camera = Open(out string name))
            {
                // showSettingDialog(true) returns with the form still open, so the test finds it
                // among the open forms and must close it in finally or it would outlive the test.
                camera.showSettingDialog(true);
                FrmCameraSetting form = Application.OpenForms.OfType<FrmCameraSetting>().Single();
                try
                {
                    var panel = Ui.Find<ConstructPanel>(form);
                    // Group headers are buttons named after the parameter categories in this
                    // order; the Execute buttons of command nodes are left out.
                    Assert.Equal(new[] { "DeviceInformation", "AnalogControls", "ImageFormat", "AcquisitionControl", "DigitalIO" },
                        Ui.All(panel).OfType<Button>().Where(b => b.Text != "Execute").Select(b => b.Text));
                    Assert.NotNull(Ui.Find<Label>(panel, l => l.Text == name));

                    // Editors carry "@Group/Node" in Tag, and a change of Value writes straight to
                    // the camera with no apply step.
                    Ui.Find<NumericUpDown>(panel, n => (string)n.Tag == "@ImageFormat/Width").Value = 640;
                    Assert.Equal(640, camera.width.GetValue());
                    Ui.Find<TextBox>(panel, t => t.Parent is TableLayoutPanel).Text = "left";
                    Assert.Equal("left", camera.getCameraParameter("DeviceUserID"));
                    // The checkbox writes the user output that outState reads.
                    Ui.Find<CheckBox>(panel).Checked = true;
                    Assert.True(camera.outState.GetValue());

                    // The frame-start trigger holds frames back; each Execute of TriggerSoftware lets one through.
                    int frames = 0;
                    camera.onImageGrabbed += (s, e) => Interlocked.Increment(ref frames);
                    Ui.Find<ComboBox>(panel, c => c.Items.Contains("FrameStart")).SelectedItem = "FrameStart";
                    Ui.Find<ComboBox>(panel, c => c.Items.Contains("On")).SelectedItem = "On";
                    Assert.True(camera.start());
                    // The 200 ms pause gives frames time to arrive if the trigger were not holding
                    // them back.
                    Thread.Sleep(200);
                    Assert.Equal(0, frames);
                    Ui.Find<Button>(panel, b => b.Text == "Execute").PerformClick();
                    Assert.True(Devices.WaitFor(() => frames == 1));
                }
                finally
                {
                    form.Close();
                }
            }
        }

        [Fact]
        public void GrabbingAndUnpluggingNeedNoSubscribers()
        {
            // The stand-in traces what a frame handler throws on its grab thread.
            var traced = new StringWriter();
            // Whatever is written to Trace during the grab lands in traced, where the check below
            // searches it.
            var listener = new TextWriterTraceListener(traced);
            Trace.Listeners.Add(listener);
            try
            {
                using (BaslerCamera camera = Open(out string name))
                {
                    // No onImageGrabbed handler is attached, so delivery must cope with an event
                    // that has no subscribers.
                    Assert.True(camera.start());
                    Assert.True(Devices.WaitFor(() => camera.bitmap != null));
                    Assert.True(camera.stop());
                    // Flush first, or text still buffered in the listener would be missed by the
                    // search.
                    listener.Flush();
                    Assert.DoesNotContain("threw", traced.ToString());
                    // Unplugging with no onConnectLost handler must not throw either.
                    Assert.Null(Record.Exception(() => EmulatedDevices.Unplug(name)));
                }
            }
            finally
            {
                // Trace.Listeners is process-wide, so the listener is removed even when an assert
                // fails.
                Trace.Listeners.Remove(listener);
            }
        }

        [Fact]
        public void PylonFailureComesOutAsSmartCameraException()
        {
            using (BaslerCamera camera = Open(out string name))
            {
                camera.onConnectLost += delegate { };
                EmulatedDevices.Unplug(name);
                // After the unplug, single fails in the device layer and comes out as
                // SmartCameraException with the device message and the original exception inside
                // it.
                var e = Assert.Throws<SmartCameraException>(() => camera.single(1000));
                Assert.Contains("removed", e.Message);
                // GetBaseException follows InnerException to the innermost exception, here the
                // InvalidOperationException from the device layer.
                Assert.IsType<InvalidOperationException>(e.GetBaseException());
                // ToString begins with a fixed header, a blank line and then the message.
                Assert.StartsWith("SmartCameraException caught:\n\n" + e.Message + "\n", e.ToString());
            }
        }
    }
}
