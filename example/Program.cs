using System;
using System.Drawing;
using System.Windows.Forms;

namespace SmartCamera.Example
{
    /// <summary>
    /// Does a host program's part: picks one camera with FrmCameraList, then shows its frames.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            ISmartCamera camera;
            using (var list = new FrmCameraList(1))
            {
                if (list.ShowDialog() != DialogResult.OK) return;
                camera = list.Camera;
            }
            Application.Run(new CameraWindow(camera));
        }
    }

    /// <summary>Shows each frame of one open camera, with a button for each of its jobs.</summary>
    internal sealed class CameraWindow : Form
    {
        private readonly PictureBox picture = new PictureBox { Dock = DockStyle.Fill, SizeMode = PictureBoxSizeMode.Zoom };

        public CameraWindow(ISmartCamera camera)
        {
            Text = camera.getCameraInfo("FriendlyName");
            ClientSize = new Size(800, 640);
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            buttons.Controls.Add(NewButton("Start", () => camera.start()));
            buttons.Controls.Add(NewButton("Stop", () => camera.stop()));
            buttons.Controls.Add(NewButton("Single", () => picture.Image = camera.single(1000)));
            buttons.Controls.Add(NewButton("Settings", () => camera.showSettingDialog()));
            Controls.Add(picture);
            Controls.Add(buttons);

            // Frames and the connection loss arrive on the camera's thread.
            camera.onImageGrabbed += (s, e) => BeginInvoke((Action)(() => picture.Image = camera.bitmap));
            camera.onConnectLost += (s, e) => BeginInvoke((Action)(() => MessageBox.Show(this, "The camera's connection was lost.", Text)));
            FormClosed += (s, e) => camera.Dispose();
        }

        private static Button NewButton(string text, Action click)
        {
            var button = new Button { Text = text, AutoSize = true };
            button.Click += (s, e) => click();
            return button;
        }
    }
}
