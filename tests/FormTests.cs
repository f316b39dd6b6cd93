/*
 * Tests the camera list dialog FrmCameraList and the ConstructPanel layout control. The list tests
 * plug cameras of several vendors, show the dialog modally and check the grid rows, the dialog
 * result, the message box texts and the cameras it opened. FrmCameraList's constructor argument is
 * the number of cameras to connect before the dialog closes with OK; after fewer it stays open.
 * The panel tests check that rows grow the main panel, that rows given a group go under that
 * group's header button, and that clicking the header shows and hides the group's rows.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace SmartCamera.Tests
{
    public class FormTests
    {
        /// <summary>
        /// Every cell is cast to string, so a non-string cell value would throw.
        /// </summary>
        private static string[][] Rows(FrmCameraList list)
        {
            return Ui.Find<DataGridView>(list).Rows.Cast<DataGridViewRow>()
                .Select(r => r.Cells.Cast<DataGridViewCell>().Select(c => (string)c.Value).ToArray()).ToArray();
        }

        /// <summary>
        /// The button is found by its caption, mnemonic marker included.
        /// </summary>
        private static void ClickConnect(FrmCameraList list) => Ui.Find<Button>(list, b => b.Text == "连接(&O)").PerformClick();

        /// <summary>
        /// OnCellDoubleClick is protected, so reflection calls it to raise CellDoubleClick for the
        /// row as a real double-click would.
        /// </summary>
        private static void DoubleClickRow(FrmCameraList list, int row)
        {
            typeof(DataGridView).GetMethod("OnCellDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(Ui.Find<DataGridView>(list), new object[] { new DataGridViewCellEventArgs(0, row) });
        }

        [Fact]
        public void CameraListShowsEveryCameraWithItsStatus()
        {
            // The device plugged as "Machine Vision" is listed under Dahua, and the MindVision row
            // repeats its name in the friendly-name column.
            string[] names = Devices.Plug("Basler", "MindVision", "Dahua", "Machine Vision");
            // holder keeps the Dahua camera open, so its row shows 无法连接 instead of 未连接.
            using (var holder = new DahuaCamera(names[2]))
            {
                Assert.True(holder.open());
                using (var list = new FrmCameraList(1))
                {
                    string[][] rows = null;
                    Ui.WhenShown(f => f == list, f =>
                    {
                        rows = Rows(list);
                        list.Close();
                    });
                    list.ShowDialog();

                    // Rows follow plug order, with the columns name, friendly name, vendor and
                    // status.
                    Assert.Equal(new[]
                    {
                        new[] { names[0], Devices.Device(names[0]).FriendlyName, "Basler", "未连接" },
                        new[] { names[1], names[1], "MindVision", "未连接" },
                        new[] { names[2], Devices.Device(names[2]).FriendlyName, "Dahua", "无法连接" },
                        new[] { names[3], Devices.Device(names[3]).FriendlyName, "Dahua", "未连接" },
                    }, rows);
                }
            }
        }

        [Fact]
        public void ConnectButtonConnectsThePickedCameraAndClosesWithOK()
        {
            string[] names = Devices.Plug("Basler", "MindVision", "Dahua");
            using (var list = new FrmCameraList(1))
            {
                Func<string> question = null;
                Ui.WhenShown(f => f == list, f =>
                {
                    DataGridView grid = Ui.Find<DataGridView>(list);
                    // Row 1 is the MindVision camera; the confirmation asks about it by name and
                    // Yes goes on to connect.
                    grid.CurrentCell = grid.Rows[1].Cells[0];
                    question = Ui.AnswerMessageBox("连接相机", DialogResult.Yes);
                    ClickConnect(list);
                });

                // With a camera count of 1, one connection closes the dialog with OK and sets
                // Camera as well as the single entry in Cameras.
                Assert.Equal(DialogResult.OK, list.ShowDialog());
                Assert.Equal("确定连接\"" + names[1] + "\"?", question());
                Assert.IsType<MindVisCamera>(list.Camera);
                Assert.True(list.Camera.isOpen);
                Assert.Equal(new[] { list.Camera }, list.Cameras);
                // The test disposes the camera so the device is free for later tests.
                list.Camera.Dispose();
            }
        }

        [Fact]
        public void DoubleClickedRowsConnectUntilCameraCountIsReached()
        {
            Devices.Plug("Basler", "Dahua");
            using (var list = new FrmCameraList(2))
            {
                bool openAfterFirst = false;
                Exception headerDoubleClick = null;
                Ui.WhenShown(f => f == list, f =>
                {
                    // .NET's grid raises CellDoubleClick with RowIndex -1 for a header, which Mono's never does.
                    headerDoubleClick = Record.Exception(() => typeof(FrmCameraList).GetMethod("CamerasGridView_CellDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance)
                        .Invoke(list, new object[] { Ui.Find<DataGridView>(list), new DataGridViewCellEventArgs(0, -1) }));
                    Ui.AnswerMessageBox("连接相机", DialogResult.Yes);
                    DoubleClickRow(list, 0);
                    // After the first of two cameras the dialog is still showing.
                    openAfterFirst = list.Visible;
                    Ui.AnswerMessageBox("连接相机", DialogResult.Yes);
                    DoubleClickRow(list, 1);
                });

                Assert.Equal(DialogResult.OK, list.ShowDialog());
                // A double-click on the header row (-1) must be ignored without an exception.
                Assert.Null(headerDoubleClick);
                Assert.True(openAfterFirst);
                // With a count above one, Camera stays null and Cameras holds the cameras in the
                // order they were connected.
                Assert.Null(list.Camera);
                Assert.Equal(new[] { typeof(BaslerCamera), typeof(DahuaCamera) }, list.Cameras.Select(c => c.GetType()));
                Assert.All(list.Cameras, c => Assert.True(c.isOpen));
                list.Cameras.ForEach(c => c.Dispose());
            }
        }

        [Fact]
        public void ACameraThatCanNoLongerBeOpenedWarnsAndLeavesTheListOpen()
        {
            string[] names = Devices.Plug("Basler");
            using (var list = new FrmCameraList(1))
            using (var holder = new BaslerCamera(names[0]))
            {
                // holder takes the device first, so the dialog's connect attempt fails.
                Assert.True(holder.open());
                Func<string> warning = null;
                bool stillOpen = false;
                Ui.WhenShown(f => f == list, f =>
                {
                    Ui.AnswerMessageBox("连接相机", DialogResult.Yes);
                    warning = Ui.AnswerMessageBox("警告", DialogResult.OK);
                    ClickConnect(list);
                    stillOpen = list.Visible;
                    list.Close();
                });

                // Because the failure leaves the list open, it is closed without a connection and
                // returns Cancel, with Camera null and Cameras empty.
                Assert.Equal(DialogResult.Cancel, list.ShowDialog());
                Assert.Equal("连接失败!", warning());
                Assert.True(stillOpen);
                Assert.Null(list.Camera);
                Assert.Empty(list.Cameras);
            }
        }

        [Fact]
        public void PlainContentGrowsThePanelAndKeepsGroupsApart()
        {
            var panel = new ConstructPanel();
            Control main = panel.Controls.Find("pnlMain", false).Single();
            panel.add(new Panel());
            // An empty Panel leaves pnlMain at 20; a two-control row then adds the taller of its
            // two heights.
            Assert.Equal(20, main.Height);
            var left = new Label { Text = "Mode" };
            var right = new TextBox();
            panel.add(left, right);
            Assert.Equal(20 + Math.Max(left.Height, right.Height), main.Height);

            var row = new Label { Text = "Width" };
            panel.add(row, new NumericUpDown(), "ImageFormat");
            // A row given a group goes into that group's container, the header button's parent,
            // which is one level above the row's own parent.
            Assert.Same(Ui.Find<Button>(panel, b => b.Text == "ImageFormat").Parent, row.Parent.Parent);
        }

        [Fact]
        public void GroupHeaderShowsAndHidesItsRows()
        {
            using (var form = new Form())
            {
                var panel = new ConstructPanel();
                panel.add(new Label { Text = "Width" }, new NumericUpDown(), "ImageFormat");
                panel.add(new Label { Text = "Height" }, new NumericUpDown(), "ImageFormat");
                panel.add(new Label { Text = "Gain" }, new NumericUpDown(), "AnalogControls");
                form.Controls.Add(panel);
                form.Show();
                Button header = Ui.Find<Button>(panel, b => b.Text == "ImageFormat");
                Control group = header.Parent;
                // A group starts folded, exactly as tall as its header.
                Assert.Equal(header.Height, group.Height);

                header.PerformClick();
                // Unfolded, the group holds its header and its two rows, Gain having gone to a
                // group of its own, and is exactly as tall as the three together.
                Assert.Equal(3, group.Controls.Count);
                Assert.Equal(group.Controls.Cast<Control>().Sum(c => c.Height), group.Height);

                header.PerformClick();
                // A second click folds the group back to its header's height.
                Assert.Equal(header.Height, group.Height);
            }
        }
    }
}
