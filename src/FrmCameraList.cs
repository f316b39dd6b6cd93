/*
 * A dialog that lists cameras from every vendor SmartDevice reports and lets the user connect one
 * or more. On construction it creates each camera, tries open and close to fill a status column,
 * and binds the rows to the grid. The connect button or a row double-click asks for confirmation,
 * then opens the chosen camera and collects it. Once CameraCount cameras are collected the dialog
 * closes with OK, and callers then read Camera or Cameras.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;

namespace SmartCamera
{
    public partial class FrmCameraList : Form
    {
        #region 内部变量
        /// <summary>
        /// Becomes the grid's DataSource. The grid columns' DataPropertyName values match
        /// CameraGridViewCell's property names.
        /// </summary>
        IList<CameraGridViewCell> _cameralist = new BindingList<CameraGridViewCell>();
        private ISmartCamera _camera = null;
        private List<ISmartCamera> _cameras = new List<ISmartCamera>();
        /// <summary>
        /// Stays 0 with the parameterless constructor. The first connected camera then gives 1
        /// &gt;= 0 and closes the dialog, but Camera stays null because only a count of 1 sets it.
        /// </summary>
        private int _cameraCount;
        #endregion

        #region 公共变量
        public List<ISmartCamera> Cameras
        {
            get
            {
                return _cameras;
            }
        }
        /// <summary>
        /// Set only when CameraCount is 1; otherwise only Cameras is filled.
        /// </summary>
        public ISmartCamera Camera
        {
            get
            {
                return _camera;
            }
        }
        public int CameraCount
        {
            get
            {
                return _cameraCount;
            }
            set
            {
                _cameraCount = value;
            }
        }
        #endregion

        #region 构造方法
        public FrmCameraList()
        {
            InitializeComponent();
            createCamList();
        }

        public FrmCameraList(int cameraCount)
        {
            InitializeComponent();
            _cameraCount = cameraCount;
            createCamList();
        }
        #endregion

        #region 内部方法
        private void createCamList()
        {
            string[] vendors = SmartDevice.DeviceVendor;
            foreach (string vendor in vendors)
            {
                List<string> names = SmartDevice.GetCameraNamesByVendor(vendor);
                foreach (string name in names)
                {
                    // These objects serve only to build the rows and are not added to Cameras. An
                    // exception thrown from open() propagates out of the constructor.
                    ISmartCamera camera = SmartDevice.ConnectCamera(vendor, name);
                    if(camera != null)
                    {
                        // After a successful open, the camera is closed again. Status then uses
                        // the first label if the device still reports open, the second if open()
                        // succeeded and the third if it failed.
                        bool isOpened = camera.open();
                        if (isOpened)
                        {
                            camera.close();
                        }
                        // The friendly name comes from getCameraInfo with "FriendlyName", which
                        // looks up the matching device-info property.
                        CameraGridViewCell cell = new CameraGridViewCell(name, camera.getCameraInfo("FriendlyName"), vendor, camera.isOpen ? "占用中" : isOpened ? "未连接" : "无法连接");
                        _cameralist.Add(cell);
                    }
                }
            }
            CamerasGridView.DataSource = _cameralist;
        }

        /// <summary>
        /// 连接相机
        /// </summary>
        private void cameraConnection(string vendor, string camName)
        {
            // Nothing happens unless the user answers Yes.
            DialogResult result = MessageBox.Show("确定连接\"" + camName + "\"?", "连接相机", MessageBoxButtons.YesNo);
            if (result == DialogResult.Yes)
            {
                ISmartCamera camera = SmartDevice.ConnectCamera(vendor,camName);
                // Short-circuit evaluation calls open() only on a non-null camera. On failure a
                // warning is shown and the dialog stays open.
                if(camera!= null && camera.open())
                {
                    // A count of 1 fills both Camera and Cameras and closes the dialog at once.
                    if(_cameraCount == 1)
                    {
                        _camera = camera;
                        _cameras.Add(_camera);
                        this.DialogResult = DialogResult.OK;
                        this.Close();
                    }
                    else
                    {
                        _cameras.Add(camera);
                        // With CameraCount 3, the dialog stays open after the first and second
                        // connections and closes after the third. Picking the same row again adds
                        // another object for that camera.
                        if (_cameras.Count >= _cameraCount) {
                            this.DialogResult = DialogResult.OK;
                            this.Close();
                        }
                    }
                    
                }
                else
                {
                    MessageBox.Show("连接失败!", "警告", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }

        }

        #endregion

        #region 事件
        private void btnConnect_Click(object sender, EventArgs e)
        {
            if (CamerasGridView.SelectedCells.Count <= 0)
            {
                return;
            }
            // Uses the row of the first selected cell. Cells[2] is the vendor and Cells[0] is the
            // model name, following the designer's column order of name, friendName, vendor,
            // status.
            DataGridViewRow curRow = CamerasGridView.Rows[CamerasGridView.SelectedCells[0].RowIndex];
            string vendor = curRow.Cells[2].Value.ToString();
            string camName = curRow.Cells[0].Value.ToString();
            cameraConnection(vendor, camName);
        }

        private void CamerasGridView_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // A header double-click gives RowIndex -1, which picks no camera.
            if (e.RowIndex < 0) return;
            DataGridViewRow curRow = CamerasGridView.Rows[e.RowIndex];
            string vendor = curRow.Cells[2].Value.ToString();
            string camName = curRow.Cells[0].Value.ToString();

            cameraConnection(vendor, camName);
        }

        #endregion
    }

    /// <summary>
    /// Row model for the grid. The lowercase property names are what the grid columns bind to.
    /// </summary>
    public class CameraGridViewCell
    {
        private string _name;
        private string _vendor;
        private string _friendName;
        private string _status;

        public string name
        {
            set { _name = value; }
            get { return _name; }
        }
        public string vendor
        {
            set { _vendor = value; }
            get { return _vendor; }
        }
        public string friendName
        {
            set { _friendName = value; }
            get { return _friendName; }
        }
        public string status
        {
            set { _status = value; }
            get { return _status; }
        }
        public CameraGridViewCell()
        {
            // All four fields start as empty strings, not null.
            _name = _vendor = _friendName = _status = "";
        }
        /// <summary>
        /// The argument order is name, friendly name, vendor, status, which differs from the grid's
        /// column order (friendly name before vendor there).
        /// </summary>
        public CameraGridViewCell(string Name, string FriendName,string Vendor, string Status)
        {
            _name = Name;
            _vendor = Vendor;
            _status = Status;
            _friendName = FriendName;
        }
    }
}
