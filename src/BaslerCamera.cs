/*
 * Wraps one Basler camera from the Pylon SDK behind the program's ISmartCamera interface. A device
 * is picked by its full name from the enumerated devices. open() connects it and turns triggering
 * off, start() and stop() run continuous grabbing, and single() takes one frame. Each frame,
 * whether from GrabOne or from the stream grabber's ImageGrabbed event, goes through
 * convertGrabResult into the shared _bitmap, and continuous frames then raise onImageGrabbed.
 * Parameters are reached three ways: through typed wrapper properties, by name through
 * setCameraParameter and getCameraParameter, or through a generated settings form. Pylon
 * exceptions are rethrown wrapped in SmartCameraException.
 */
using Basler.Pylon;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace SmartCamera
{
    public class BaslerCamera : ISmartCamera, IDisposable
    {
        #region param
        /// <summary>
        /// Null when the name constructor found no matching device, or after Dispose. Most public
        /// members check it and return false or null rather than touching a camera.
        /// </summary>
        private Camera camera = null;
        /// <summary>
        /// Holds the latest decoded frame. Each successful convertGrabResult replaces it with a new
        /// Bitmap: on the caller's thread for single(), and on the grab thread while start() is
        /// running.
        /// </summary>
        private Bitmap _bitmap = null;
        public Bitmap bitmap
        {
            get
            {
                return _bitmap;
            }
        }
        public bool isOpen
        {
            get
            {
                if (camera == null) return false;
                return camera.IsOpen;
            }
        }
        /// <summary>
        /// Reflects the stream grabber, which both start() and single(0) set running.
        /// </summary>
        public bool isGrabbing
        {
            get
            {
                if (camera == null) return false;
                return camera.StreamGrabber.IsGrabbing;
            }
        }

        #region feature
        /// <summary>
        /// Each feature getter builds a new wrapper around the live camera node on every access, so
        /// values are read from the camera when used. All of them return null when there is no
        /// camera.
        /// </summary>
        public IFloatParameter gamma
        {
            get
            {
                if (camera == null) return null;
                return new BaslerFloatParameter(camera.Parameters[PLCamera.Gamma]);
            }
        }

        public IFloatParameter exposureTime
        {
            get
            {
                if (camera == null) return null;
                return new BaslerFloatParameter(camera.Parameters[PLCamera.ExposureTimeAbs]);
            }
        }

        public IFloatParameter gain
        {
            get
            {
                if (camera == null) return null;
                return new BaslerFloatParameter(camera.Parameters[PLCamera.GainAbs]);
            }
        }

        public IIntegerParameter width
        {
            get
            {
                if (camera == null) return null;
                return new BaslerIntegerParameter(camera.Parameters[PLCamera.Width]);
            }
        }

        public IIntegerParameter height
        {
            get
            {
                if (camera == null) return null;
                return new BaslerIntegerParameter(camera.Parameters[PLCamera.Height]);
            }
        }


        public IIntegerParameter offSetx
        {
            get
            {
                if (camera == null) return null;
                return new BaslerIntegerParameter(camera.Parameters[PLCamera.OffsetX]);
            }
        }

        public IIntegerParameter offSety
        {
            get
            {
                if (camera == null) return null;
                return new BaslerIntegerParameter(camera.Parameters[PLCamera.OffsetY]);
            }
        }

        /// <summary>
        /// TriggerMode applies to whichever trigger TriggerSelector currently selects. After open()
        /// that is AcquisitionStart.
        /// </summary>
        public IEnumParameter trigger
        {
            get
            {
                if (camera == null) return null;
                return new BaslerEnumParameter(camera.Parameters[PLCamera.TriggerMode]);
            }
        }

        public IBooleanParameter outState
        {
            get
            {
                if (camera == null) return null;
                return new BaslerBooleanParameter(camera.Parameters[PLCamera.UserOutputValue]);
            }
        }

        public IFloatParameter delayTime
        {
            get
            {
                if (camera == null) return null;
                return new BaslerFloatParameter(camera.Parameters[PLCamera.TriggerDelayAbs]);
            }
        }
        #endregion

        #region event

        /// <summary>
        /// Raised from ImageGrabbed after the frame has been stored in bitmap. During continuous
        /// grabbing this happens on the stream grabber's own grab-loop thread, not the caller's.
        /// </summary>
        public event EventHandler onImageGrabbed;

        /// <summary>
        /// Forwarded from the Pylon camera's ConnectionLost once open() has subscribed to it. The
        /// sender passed on is the Pylon camera object, not this wrapper.
        /// </summary>
        public event EventHandler onConnectLost;
        #endregion

        #endregion

        /// <summary>
        /// 获取相机列表
        /// </summary>
        public static List<string> cameraList()
        {
            List<string> ret = new List<string>();
            List<ICameraInfo> devices = CameraFinder.Enumerate();

            foreach (ICameraInfo tmp in devices)
            {
                // Each entry is the device's FullName, the same key the name constructor matches
                // against.
                ret.Add(tmp[CameraInfoKey.FullName]);
            }

            return ret;
        }

        /// <summary>
        /// Scans the enumerated devices for an exact, case-sensitive FullName match and wraps the
        /// first one found, without opening it. With no match, camera stays null and the instance
        /// does nothing.
        /// </summary>
        public BaslerCamera(string name)
        {
            List<ICameraInfo> devices = CameraFinder.Enumerate();

            foreach (ICameraInfo tmp in devices)
            {
                if (tmp[CameraInfoKey.FullName].Equals(name))
                {
                    camera = new Camera(tmp);

                    break;
                }
            }
        }

        /// <summary>
        /// Shares the same Camera object instead of creating a new one, so opening, closing or
        /// disposing through either instance acts on the one device.
        /// </summary>
        public BaslerCamera(BaslerCamera bsl)
        {
            this.camera = bsl.camera;
        }

        public bool open()
        {
            if (camera == null) return false;
            // With TimeoutHandling.Return, Open reports a timeout as a false result instead of
            // throwing.
            try
            {
                //连接相机，设置超时为2s
                if (!camera.Open(2000, TimeoutHandling.Return)) return false;

                //初始化相机
                camera.ConnectionLost -= ConnectionLost;
                // Removing the handler before adding it keeps a single subscription when open() is
                // called again on the same camera.
                camera.ConnectionLost += ConnectionLost;

                // TriggerMode acts on the trigger chosen by TriggerSelector, so each selector is
                // set first and its trigger switched off in turn. A camera left in trigger mode
                // would otherwise wait for an external signal before sending frames.
                camera.Parameters[PLCamera.TriggerSelector].SetValue(PLCamera.TriggerSelector.FrameStart);
                camera.Parameters[PLCamera.TriggerMode].SetValue(PLCamera.TriggerMode.Off);

                // The selector stays on AcquisitionStart afterwards, and later reads and writes of
                // TriggerMode address that trigger.
                camera.Parameters[PLCamera.TriggerSelector].SetValue(PLCamera.TriggerSelector.AcquisitionStart);
                camera.Parameters[PLCamera.TriggerMode].SetValue(PLCamera.TriggerMode.Off);
            }
            catch (Exception e)
            {
                throw new SmartCameraException(e);
            }

            return true;
        }

        public bool close()
        {
            if (camera == null) return false;
            // Returns false when there is no camera or it is not connected, and true when it is
            // already closed. An active grab is stopped before the device is closed.
            if (!camera.IsConnected) return false;
            try
            {
                if (!camera.IsOpen) return true;
                if (camera.StreamGrabber.IsGrabbing) camera.StreamGrabber.Stop();
                camera.Close();
            }
            catch (Exception e)
            {
                throw new SmartCameraException(e);
            }

            return true;
        }

        /// <summary>
        /// 连续采集
        /// </summary>
        /// <returns>是否成功</returns>
        public bool start()
        {
            if (camera == null) return false;
            // Continuous grabbing needs an opened camera. Otherwise nothing happens and false is
            // returned.
            if (!camera.IsOpen) return false;
            try
            {
                // The handler is detached before it is attached, so a grab restarted after single
                // or a running start does not subscribe ImageGrabbed twice.
                if (camera.StreamGrabber.IsGrabbing)
                {
                    //先暂停采集
                    camera.StreamGrabber.Stop();
                }
                camera.StreamGrabber.ImageGrabbed -= ImageGrabbed;
                // In the Start call that follows, GrabLoop.ProvidedByStreamGrabber runs the grab
                // loop on the SDK's own thread and delivers frames through ImageGrabbed.
                // LatestImages keeps only the newest frames, so a slow handler skips frames
                // instead of working through a backlog.
                camera.StreamGrabber.ImageGrabbed += ImageGrabbed;
                //开始采集
                camera.StreamGrabber.Start(GrabStrategy.LatestImages, GrabLoop.ProvidedByStreamGrabber);
            }
            catch (Exception e)
            {
                throw new SmartCameraException(e);
            }

            return true;
        }

        public bool stop()
        {
            if (camera == null) return false;
            if (!camera.IsOpen) return false;
            try
            {
                // A grabber that is already stopped counts as success and leaves the handler
                // subscription as it is.
                if (!camera.StreamGrabber.IsGrabbing) return true;
                //先暂停采集
                camera.StreamGrabber.Stop();
                // Detaching after Stop means frames from a later single(0) reach ImageGrabbed only
                // if start() is called again.
                camera.StreamGrabber.ImageGrabbed -= ImageGrabbed;
            }
            catch (Exception e)
            {
                throw new SmartCameraException(e);
            }
            return true;
        }

        /// <summary>
        /// 单次采集
        /// </summary>
        /// <returns>单次采集的图片</returns>
        public Bitmap single(int timeOut = 1000)
        {
            if (camera == null) return null;
            if (!camera.IsOpen) return null;
            try
            {
                // Any continuous grab is ended here and is not restarted afterwards, so the caller
                // has to call start() again to resume it.
                if (camera.StreamGrabber.IsGrabbing)
                {
                    //先暂停采集
                    camera.StreamGrabber.Stop();
                }
                // Trigger mode is switched off for the currently selected trigger, so the camera
                // sends a frame without waiting for a signal. It is not switched back on
                // afterwards.
                if (camera.Parameters[PLCamera.TriggerMode].GetValue() == PLCamera.TriggerMode.On)
                {
                    //switch trigger mode to off
                    camera.Parameters[PLCamera.TriggerMode].SetValue(PLCamera.TriggerMode.Off);
                }
                // timeOut is in milliseconds. A nonzero value grabs synchronously, and a GrabOne
                // timeout throws, which reaches the caller as SmartCameraException.
                if (timeOut != 0)
                {
                    // The grab result is disposed when the block ends. The returned Bitmap holds
                    // its own converted pixels, so it outlives the result. A failed or invalid
                    // grab returns null.
                    using (var result = camera.StreamGrabber.GrabOne(timeOut, TimeoutHandling.ThrowException))
                    {
                        if (!convertGrabResult(result)) return null;
                        return bitmap;
                    }
                }
                else
                {
                    // With timeOut 0 the call only starts a grab of one image and returns null at
                    // once. That image arrives through ImageGrabbed, and only while the handler
                    // from start() is attached.
                    camera.StreamGrabber.Start(1, GrabStrategy.LatestImages, GrabLoop.ProvidedByStreamGrabber);
                    return null;
                }
            }
            catch (Exception e)
            {
                throw new SmartCameraException(e);
            }
        }

        /// <summary>
        /// Builds a form with one row per shown camera parameter, grouped by feature, and wires
        /// every editable control to write back to the camera as it changes.
        /// </summary>
        public void showSettingDialog(bool isBackground = false)
        {
            ConstructPanel panelConstruct = new ConstructPanel();
            FrmCameraSetting frmForm = new FrmCameraSetting();

            var para = camera.Parameters;

            foreach (var parameter in para)
            {
                string fullname = parameter.FullName;
                string name = parameter.Name;
                // The group is the text up to the first '/' with every '@' removed, e.g. "@A/B"
                // gives "A".
                string feature = fullname.Split('/')[0].Replace("@", "");

                var lblText = new Label();
                lblText.Text = name;
                // The label width is estimated at 8 pixels per character plus 10, e.g. "Gain"
                // gives 42.
                lblText.Width = name.Length * 8 + 10;
                lblText.Padding = new Padding(10, 8, 0, 0);

                if (parameter is Basler.Pylon.IFloatParameter)
                {
                    Basler.Pylon.IFloatParameter fpara = (Basler.Pylon.IFloatParameter)parameter;
                    var nud = new NumericUpDown();
                    if (fpara.IsReadable)
                    {
                        // The extreme sentinels map to decimal's limits because casting
                        // double.MinValue or double.MaxValue to decimal overflows. Minimum and
                        // Maximum are set before Value because NumericUpDown rejects a value
                        // outside its range.
                        nud.Minimum = (fpara.GetMinimum() == double.MinValue) ? decimal.MinValue : (decimal)fpara.GetMinimum();
                        nud.Maximum = (fpara.GetMaximum() == double.MaxValue) ? decimal.MaxValue : (decimal)fpara.GetMaximum();
                        nud.Value = (decimal)fpara.GetValue();
                        // Precision follows the maximum. Below 100 gives 2 decimals and step 0.01,
                        // below 1000 gives 1 decimal and step 0.1, below 10000 gives 0 decimals
                        // and step 1, and larger ranges step by 10. For example, a maximum of 500
                        // gives step 0.1.
                        int decimalPlaces = 0;
                        if (nud.Maximum < 100)
                            decimalPlaces = 2;
                        else if (nud.Maximum < 1000)
                            decimalPlaces = 1;
                        nud.Increment = nud.Maximum < 10000 ? (decimal)Math.Pow(10, -1 * decimalPlaces) : 10;
                        nud.DecimalPlaces = decimalPlaces;
                    }
                    else
                    {
                        // Unreadable float parameters get no row.
                        nud.Value = 0;
                        continue;
                    }

                    if (fpara.IsWritable)
                    {
                        nud.Tag = fullname;
                        // The handler is attached only after the initial value is set, so filling
                        // the form does not write to the camera. Each later edit is written at
                        // once.
                        nud.ValueChanged += delegate (object sender, EventArgs e)
                        {
                            fpara.SetValue((double)nud.Value);
                        };
                    }
                    else
                    {
                        nud.Enabled = false;
                    }
                    panelConstruct.add(lblText, nud, feature);
                }
                else if (parameter is Basler.Pylon.IIntegerParameter)
                {
                    Basler.Pylon.IIntegerParameter ipara = (Basler.Pylon.IIntegerParameter)parameter;
                    var nud = new NumericUpDown();
                    if (ipara.IsReadable)
                    {
                        // Only the int extremes are treated as unbounded. Any other long bound
                        // converts to decimal exactly, and the step comes from the node itself.
                        nud.Minimum = (ipara.GetMinimum() == int.MinValue) ? decimal.MinValue : (decimal)ipara.GetMinimum();
                        nud.Maximum = (ipara.GetMaximum() == int.MaxValue) ? decimal.MaxValue : (decimal)ipara.GetMaximum();
                        nud.Value = (decimal)ipara.GetValue();
                        nud.Increment = (decimal)ipara.GetIncrement();
                    }
                    else
                    {
                        continue;
                    }

                    if (ipara.IsWritable)
                    {
                        nud.Tag = fullname;
                        nud.ValueChanged += delegate (object sender, EventArgs e)
                        {
                            ipara.SetValue((long)nud.Value);
                        };
                    }
                    else
                    {
                        nud.Enabled = false;
                    }
                    panelConstruct.add(lblText, nud, feature);
                }
                else if (parameter is Basler.Pylon.IStringParameter)
                {
                    Basler.Pylon.IStringParameter spara = (Basler.Pylon.IStringParameter)parameter;
                    string value = "";
                    if (spara.IsReadable)
                    {
                        value = spara.GetValue();
                    }
                    else
                    {
                        continue;
                    }

                    // Writable strings get a TextBox whose TextChanged writes every edit to the
                    // camera. Read-only strings appear as a Label sized at 8 pixels per character
                    // plus 2.
                    if (spara.IsWritable)
                    {
                        var textBox = new TextBox();
                        textBox.Text = value;

                        panelConstruct.add(lblText, textBox, feature);

                        textBox.TextChanged += delegate (object sender, EventArgs e)
                        {
                            spara.SetValue(textBox.Text);
                        };
                    }
                    else
                    {
                        var txtText = new Label();
                        txtText.Text = value;
                        txtText.Width = value.Length * 8 + 2;
                        txtText.Padding = new Padding(0, 8, 0, 0);
                        panelConstruct.add(lblText, txtText, feature);
                    }
                }
                else if (parameter is Basler.Pylon.ICommandParameter)
                {
                    // Commands always get a row with an Execute button, whatever their access
                    // flags.
                    Basler.Pylon.ICommandParameter cpara = (Basler.Pylon.ICommandParameter)parameter;
                    var btn = new Button();
                    btn.Text = "Execute";

                    //add delegate to command button
                    btn.Click += delegate (object sender, EventArgs e)
                    {
                        cpara.Execute();
                    };

                    panelConstruct.add(lblText, btn, feature);
                }
                else if (parameter is Basler.Pylon.IBooleanParameter)
                {
                    Basler.Pylon.IBooleanParameter bpara = (Basler.Pylon.IBooleanParameter)parameter;

                    var cb = new CheckBox();

                    // Unreadable booleans are skipped and read-only ones appear disabled. Checked
                    // is set before CheckedChanged is subscribed, so the initial state is not
                    // written back.
                    if (!bpara.IsReadable)
                    {
                        continue;
                    }

                    if (!bpara.IsWritable)
                    {
                        cb.Enabled = false;
                    }

                    cb.Checked = bpara.GetValue();

                    //add delegate to checkbox
                    cb.CheckedChanged += delegate (object sender, EventArgs e)
                    {
                        bpara.SetValue(cb.Checked);
                    };

                    panelConstruct.add(lblText, cb, feature);
                }
                else if (parameter is Basler.Pylon.IEnumParameter)
                {
                    Basler.Pylon.IEnumParameter epara = (Basler.Pylon.IEnumParameter)parameter;

                    var cb = new ComboBox();

                    // Enums appear only when both readable and writable. The combo lists every
                    // value from GetAllValues, and the current value is selected before the change
                    // handler is attached.
                    if (!epara.IsReadable || !epara.IsWritable)
                    {
                        continue;
                    }

                    cb.Items.AddRange(epara.GetAllValues().ToArray());
                    cb.SelectedItem = epara.GetValue();

                    cb.SelectedIndexChanged += delegate (object sender, EventArgs e)
                    {
                        epara.SetValue(cb.SelectedItem.ToString());
                    };

                    panelConstruct.add(lblText, cb, feature);
                }
            }

            panelConstruct.Dock = DockStyle.Left;
            panelConstruct.Width = 300;
            frmForm.Controls.Add(panelConstruct);
            // Background mode shows the form non-modally and returns at once, without disposing
            // it. Otherwise the call blocks until the dialog closes and then disposes it.
            if(isBackground)
                frmForm.Show();
            else
            {
                frmForm.ShowDialog();
                frmForm.Dispose();
            }
        }

        public bool setCameraParameter(string name, object value)
        {
            // An empty name or a missing camera gives false.
            if (name == "") return false;
            if (camera == null) return false;
            try
            {
                IParameter para = camera.Parameters[name];

                // When the lookup by name yields null, the name is retried after mapping it
                // through parameters() to a PLCamera property's value.
                if (para == null)
                    para = camera.Parameters[parameters(name)];
                if (para != null)
                {
                    // The value is converted by parsing its ToString() for the node's type.
                    // Integers use int.Parse, so text that is not numeric or lies outside Int32
                    // range throws, and the exception is wrapped. TrySetValue returns false when
                    // the camera refuses the value, and node kinds not listed here return false.
                    if (para is Basler.Pylon.IFloatParameter)
                    {
                        return ((Basler.Pylon.IFloatParameter)para).TrySetValue(double.Parse(value.ToString()));
                    }
                    else if (para is Basler.Pylon.IIntegerParameter)
                    {
                        return ((Basler.Pylon.IIntegerParameter)para).TrySetValue(int.Parse(value.ToString()));
                    }
                    else if (para is Basler.Pylon.IStringParameter)
                    {
                        return ((Basler.Pylon.IStringParameter)para).TrySetValue(value.ToString());
                    }
                    else if (para is Basler.Pylon.IBooleanParameter)
                    {
                        return ((Basler.Pylon.IBooleanParameter)para).TrySetValue(bool.Parse(value.ToString()));
                    }
                    else if (para is Basler.Pylon.IEnumParameter)
                    {
                        return ((Basler.Pylon.IEnumParameter)para).TrySetValue(value.ToString());
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                throw new SmartCameraException(e);
            }
        }

        public object getCameraParameter(string name)
        {
            if (name == "") return null;
            if (camera == null) return null;
            try { 
                IParameter para = camera.Parameters[name];

                if (para == null)
                    para = camera.Parameters[parameters(name)];

                if (para != null)
                {
                    // Reads through reflection by invoking the node's public parameterless
                    // GetValue. The result is boxed in the node's own value type, such as double
                    // for float nodes, long for integers and string for enums.
                    var method = para.GetType().GetMethod("GetValue");
                    return method.Invoke(para, null);
                }
                else
                {
                    return null;
                }
            }
            catch (Exception e)
            {
                throw new SmartCameraException(e);
            }
        }

        #region private function

        /// <summary>
        /// Walks the public properties of PLCamera and, for the first exact name match, reads it as
        /// a static property (null target) and returns its ToString(). Returns null when no
        /// property matches.
        /// </summary>
        private string parameters(string name)
        {
            var propertyInfos = typeof(PLCamera).GetProperties();
            for (int i = 0; i < propertyInfos.Length; i++)
            {
                if (propertyInfos[i].Name.Equals(name))
                {
                    return propertyInfos[i].GetValue(null, null).ToString();
                }
            }
            return null;
        }

        public string getCameraInfo(string name)
        {
            if (name == "") return null;
            if (camera == null) return null;

            try
            {
                string ret = null;
                // Keys absent from CameraInfo yield null instead of an exception.
                if (camera.CameraInfo.ContainsKey(name))
                    ret = camera.CameraInfo[name];
                return ret;
            }
            catch (Exception e)
            {
                throw new SmartCameraException(e);
            }
        }

        /// <summary>
        /// 从IGrabResult中提取图片
        /// </summary>
        /// <param name="result">IGrabResult</param>
        private bool convertGrabResult(IGrabResult result)
        {
            // A null, failed or invalid result returns false and leaves _bitmap unchanged.
            if (result != null)
                if (result.GrabSucceeded)
                {
                    if (result.IsValid)
                    {
                        try
                        {
                            // The SDK converter writes BGR8packed pixels straight into the locked
                            // 24-bit buffer. GDI+ stores 24bpp pixels in blue, green, red order,
                            // so no reordering is needed. The byte count passed is Stride times
                            // Height; e.g. 640×480 gives stride 1920 and 921600 bytes.
                            Bitmap bitmap = new Bitmap(result.Width, result.Height,
                                System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                            BitmapData bmpData = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width,
                                bitmap.Height), ImageLockMode.ReadWrite, bitmap.PixelFormat);

                            IntPtr ptrBmp = bmpData.Scan0;

                            PixelDataConverter converter = new PixelDataConverter();
                            converter.OutputPixelFormat = PixelType.BGR8packed;
                            converter.Convert(ptrBmp, bmpData.Stride * bitmap.Height, result);
                            // The bits are unlocked before the bitmap is published, so readers get
                            // a usable image.
                            bitmap.UnlockBits(bmpData);
                            _bitmap = bitmap;
                            return true;
                        }
                        catch (Exception e)
                        {
                            throw new SmartCameraException(e);
                        }

                    }
                }
            return false;
        }

        /// <summary>
        /// 获取图像完成回调
        /// </summary>
        private void ImageGrabbed(Object sender, ImageGrabbedEventArgs e)
        {
            // Called for each frame during continuous grabbing. The event is raised only when
            // conversion succeeded, so failed or invalid frames are dropped without notice.
            IGrabResult result = e.GrabResult;

            try
            {
                if (convertGrabResult(result))
                    onImageGrabbed?.Invoke(this, new EventArgs());
            }
            catch (Exception ee)
            {
                throw new SmartCameraException(ee);
            }
        }

        /// <summary>
        /// 相机连接断开回调
        /// </summary>
        private void ConnectionLost(Object sender, EventArgs e)
        {
            onConnectLost?.Invoke(sender, e);
        }
        #endregion

        /// <summary>
        /// Stops grabbing, closes and disposes the camera, then clears the field. A second call
        /// returns at once, and other members then behave as if no device was found.
        /// </summary>
        public void Dispose()
        {
            if (camera == null) return;
            if (camera.StreamGrabber.IsGrabbing) camera.StreamGrabber.Stop();
            if (camera.IsOpen) camera.Close();

            camera.Dispose();
            camera = null;
        }
    }
}
