/*
 * Wraps one device from the ThridLibray SDK behind ISmartCamera. A static scan lists the keys of
 * devices whose vendor text matches, and the constructor looks a device up by one of those keys.
 * open, close, start, stop and single then drive the device's connection and stream grabber.
 * During continuous grabbing, each frame passes through the private ImageGrabbed handler into the
 * shared bitmap field and then onImageGrabbed; single writes its frame into the same field
 * synchronously. start, stop and single need an earlier successful open(): on a missing or closed
 * device they return false or null, and SDK exceptions are rethrown as SmartCameraException
 * wrapping the original.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using ThridLibray;
using System.Reflection;
using System.Windows.Forms;

namespace SmartCamera
{
    public class DahuaCamera : ISmartCamera, IDisposable
    {

        #region 内部变量
        /// <summary>
        /// Holds the latest frame. It is written by single() and by the ImageGrabbed callback, and
        /// each new frame replaces the reference.
        /// </summary>
        private Bitmap _bitmap;   // 相机抓取图片
        #endregion
        #region 公开变量
        /// <summary>
        /// Raised only after a continuous frame converts to a non-null bitmap. The arguments are
        /// empty, so subscribers read the bitmap property to get the frame.
        /// </summary>
        public event EventHandler onImageGrabbed;      // 图片抓取事件
        /// <summary>
        /// Forwarded from the device's ConnectionLost event, which open() subscribes to, with the
        /// SDK's own sender and arguments.
        /// </summary>
        public event EventHandler onConnectLost;      // 相机掉线事件

        public Bitmap bitmap
        {
            get
            {
                return _bitmap;
            }
        }  // 图片

        /// <summary>
        /// Both flags report false instead of throwing when the key matched no device.
        /// </summary>
        public bool isOpen { get { return camera == null ? false : camera.IsOpen; } }
        public bool isGrabbing { get { return camera == null ? false : camera.IsGrabbing; } }
       
        /// <summary>
        /// Each typed property wraps the live SDK node in a new adapter on every read, so nothing
        /// is cached and values always come from the device; each returns null when there is no
        /// device.
        /// </summary>
        public IFloatParameter gamma
        {
            get { if (camera == null) { return null; } return new DahuaFloatParameter(camera.ParameterCollection[ParametrizeNameSet.Gamma]); }
        }

        public IFloatParameter exposureTime
        {
            get { if (camera == null) { return null; } return new DahuaFloatParameter(camera.ParameterCollection[ParametrizeNameSet.ExposureTime]); }
        }

        public IFloatParameter gain
        {
            // Gain is read from the GainRaw node.
            get { if (camera == null) { return null; } return new DahuaFloatParameter(camera.ParameterCollection[ParametrizeNameSet.GainRaw]); }
        }
        public IIntegerParameter width
        {
            get { if (camera == null) { return null; } return new DahuaIntegerParameter(camera.ParameterCollection[ParametrizeNameSet.ImageWidth]); }
        }

        public IIntegerParameter height
        {
            get { if (camera == null) { return null; } return new DahuaIntegerParameter(camera.ParameterCollection[ParametrizeNameSet.ImageHeight]); }
        }

        public IIntegerParameter offSetx
        {
            get { if (camera == null) { return null; } return new DahuaIntegerParameter(camera.ParameterCollection[ParametrizeNameSet.ImageOffsetX]); }
        }
        public IIntegerParameter offSety
        {
            get { if (camera == null) { return null; } return new DahuaIntegerParameter(camera.ParameterCollection[ParametrizeNameSet.ImageOffsetY]); }
        }
        public IFloatParameter delayTime
        {
            get { if (camera == null) { return null; } return new DahuaFloatParameter(camera.ParameterCollection[ParametrizeNameSet.TriggerDelay]); }
        }
        public IEnumParameter trigger
        {
            // The TriggerMode node acts on the currently selected trigger, and open() leaves
            // FrameStart selected.
            get { if (camera == null) { return null; } return new DahuaEnumParameter(camera.ParameterCollection[ParametrizeNameSet.TriggerMode]); }
        }
        public IBooleanParameter outState
        {
            get { if (camera == null) { return null; } return new DahuaBooleanParameter(camera.ParameterCollection[ParametrizeNameSet.IOUserOutputValue]); }
        }

        #endregion

        #region 公开方法
        /// <summary>
        /// 扫描相机
        /// </summary>
        public static List<string> cameraList()
        {
            List<string> list = new List<string>();
            // Returned keys are the ones the constructor accepts. The vendor match is an ordinal,
            // case-sensitive substring test, so a vendor of "Dahua Technology" matches but "dahua"
            // does not.
            List<IDeviceInfo> devList = Enumerator.EnumerateDevices();
            foreach(IDeviceInfo info in devList)
            {
                if(info.Vendor.Contains("Machine Vision") || info.Vendor.Contains("Dahua"))
                {
                    list.Add(info.Key);
                }
            }

            return list;
        }
        #endregion


        #region 构造构析
        /// <summary>
        /// Null when the key matched no device; the public members that use it check for null
        /// first.
        /// </summary>
        private IDevice camera = null;
        public DahuaCamera(string name)
        {
            // The returned list is discarded; enumeration is simply run before the key lookup.
            Enumerator.EnumerateDevices();
            camera = Enumerator.GetDeviceByKey(name);
        }
        public DahuaCamera(DahuaCamera Camera)
        {
            // Both instances then share one IDevice, so close or Dispose through either acts on
            // the same device. Dispose nulls only the field of the instance it is called on.
            camera = Camera.camera;
        }
        #endregion


        #region 公开方法

        /// <summary>
        /// 用相机类连接相机
        /// </summary>
        public bool open()
        {
            if (camera == null) { return false; }
            try
            {
                if (!camera.IsOpen)
                {
                    // An already open device skips Open, so open() can be called again. A failed
                    // Open returns false before any trigger setting is written.
                    if (!camera.Open()) { return false; }
                }
                // The handler is detached before it is attached, so calling open() repeatedly
                // still makes onConnectLost fire once.
                camera.ConnectionLost -= ConnectionLost;
                camera.ConnectionLost += ConnectionLost;
                // Each selector is chosen before its mode is written, because TriggerMode applies
                // to the selected trigger. This turns off both acquisition-start and frame-start
                // triggering so frames run free, and leaves FrameStart selected.
                camera.ParameterCollection[ParametrizeNameSet.TriggerSelector].SetValue(TriggerSelectorEnum.AcquisitionStart);
                camera.ParameterCollection[ParametrizeNameSet.TriggerMode].SetValue(TriggerModeEnum.Off);
                camera.ParameterCollection[ParametrizeNameSet.TriggerSelector].SetValue(TriggerSelectorEnum.FrameStart);
                camera.ParameterCollection[ParametrizeNameSet.TriggerMode].SetValue(TriggerModeEnum.Off);
                return true;
            }
            catch(Exception ex)
            {
                throw new SmartCameraException(ex);
            }
        }


        /// <summary>
        /// 关闭相机
        /// </summary>
        public bool close()
        {
            if (camera == null) { return false; }
            try
            {


                // A device that is not open counts as closed, so calling close() twice returns
                // true both times.
                if (!camera.IsOpen)
                {
                    return true;
                }

                // Any running grab is stopped before Close.
                if (camera.IsGrabbing)
                {
                    camera.StreamGrabber.Stop();
                }
                camera.Close();
                return true;
            }
            catch(Exception ex)
            {
                throw new SmartCameraException(ex);
            }
        }


        /// <summary>
        /// 开始独占抓取相机画面
        /// </summary>
        public bool start()
        {
            if (camera == null) { return false; }
            if (!camera.IsOpen) { return false; }
            try
            {
                // The handler is detached before it is attached, so a grab restarted after
                // single() or a running start() gets ImageGrabbed once.
                if (camera.IsGrabbing)
                {
                    camera.StreamGrabber.Stop();
                }
                camera.StreamGrabber.ImageGrabbed -= ImageGrabbed;
                camera.StreamGrabber.ImageGrabbed += ImageGrabbed;
                // Continuous acquisition is set again on every start, because single() also
                // changes AcquisitionMode.
                camera.ParameterCollection[ParametrizeNameSet.AcquisitionMode].SetValue(AcquisitionModeEnum.Continuous);
                // Frames are then delivered through the subscribed ImageGrabbed handler by the
                // SDK's own grab loop, so this method does not wait or poll.
                camera.StreamGrabber.Start(GrabStrategyEnum.LatestImages, GrabLoop.ProvidedByStreamGrabber);
                return true;
            }
            catch(Exception ex)
            {
                throw new SmartCameraException(ex);
            }
        }


        /// <summary>
        /// 关闭抓取相机画面
        /// </summary>
        public bool stop()
        {

            if (camera == null) { return false; }
            if (!camera.IsOpen) { return false; }
            try
            {
                // Returns true without detaching the handler when nothing is grabbing; the next
                // start() detaches it before attaching it again.
                if (!camera.IsGrabbing)
                {
                    return true;
                }

                camera.StreamGrabber.Stop();
                // After this detach, a later single() grab no longer runs ImageGrabbed or raises
                // onImageGrabbed.
                camera.StreamGrabber.ImageGrabbed -= ImageGrabbed;
                return true;

            }
            catch(Exception ex)
            {
                throw new SmartCameraException(ex);
            }
        }


        /// <summary>
        /// 单帧抓取相机画面
        /// </summary>
        public Bitmap single(int timeOut = 1000)
        {
            // timeOut is passed unchanged to WaitForFrameTriggerReady. A value of 0 selects the
            // non-waiting branch below.
            if (camera == null) { return null; }
            if (!camera.IsOpen) { return null; }
            try
            {
                // Calling single() during start() ends the continuous grab, and start() must be
                // called again to resume it.
                if (camera.IsGrabbing)
                {
                    camera.StreamGrabber.Stop();
                }
                // Trigger mode is forced off on the selected trigger so the frame arrives without
                // an external signal.
                if (camera.ParameterCollection[ParametrizeNameSet.TriggerMode].GetValue() == TriggerModeEnum.On)
                {
                    camera.ParameterCollection[ParametrizeNameSet.TriggerMode].SetValue(TriggerModeEnum.Off);
                }

                if (timeOut != 0)
                {
                    IGrabbedRawData rawData = null;
                    camera.ParameterCollection[ParametrizeNameSet.AcquisitionMode].SetValue(AcquisitionModeEnum.Continuous);
                    // The leading 1 requests a grab of a single image.
                    camera.StreamGrabber.Start(1, GrabStrategyEnum.LatestImages, GrabLoop.ProvidedByStreamGrabber);
                    // On timeout this returns null before Stop is reached. Later calls still stop
                    // a running grab through their IsGrabbing checks.
                    if (!camera.WaitForFrameTriggerReady(out rawData, timeOut))
                    {
                        return null;
                    }
                    camera.StreamGrabber.Stop();
                    // The frame also goes into the shared field, so the bitmap property shows it
                    // until the next grab replaces it.
                    _bitmap = rawData.ToBitmap(true);
                    return bitmap;

                }
                else
                {
                    // A one-image grab is started and null is returned at once, without waiting
                    // for the frame.
                    camera.StreamGrabber.Start(1, GrabStrategyEnum.LatestImages, GrabLoop.ProvidedByStreamGrabber);
                    return null;
                }
            }
            catch(Exception ex)
            {
                throw new SmartCameraException(ex);
            }
        }
        #endregion


        #region 设置
        public void showSettingDialog(bool isBackground = false){
            // Shows a message box and returns, whatever isBackground is.
            MessageBox.Show("暂无详细设置");
        }

        /// <summary>
        /// Maps a ParametrizeNameSet property name to the string that property holds;
        /// GetValue(null, null) works because the properties are static. Names must match exactly,
        /// including case. For example, "ExposureTime" returns the value of
        /// ParametrizeNameSet.ExposureTime, and an unknown name returns null.
        /// </summary>
        private string parameters(string name)
        {
            PropertyInfo[] properties = typeof(ThridLibray.ParametrizeNameSet).GetProperties();
            for(int i = 0; i < properties.Length; i++)
            {
                if (properties[i].Name.Equals(name))
                {
                    return properties[i].GetValue(null, null).ToString();
                }
            }
            return null;
        }
        /// <summary>
        /// Looks a parameter up by its node name, then by a ParametrizeNameSet property name; null when
        /// neither finds one.
        /// </summary>
        private IParameter findParameter(string name)
        {
            // Callers check camera for null first; this method does not.
            return camera.ParameterCollection[name] ?? camera.ParameterCollection[parameters(name)];
        }
        /// <summary>
        /// 设置参数
        /// </summary>
        /// <remarks>
        /// Looks the node up by its device name first, then by a ParametrizeNameSet property name;
        /// the value is converted through ToString, so parse failures surface as SmartCameraException.
        /// </remarks>
        public bool setCameraParameter(string name, object parameter)
        {
            if (string.IsNullOrEmpty(name)) { return false; }
            if (camera == null) { return false; }
            try
            {
                // A missing node leaves para null, so every type test below fails and the method
                // returns false.
                IParameter para = findParameter(name);

                if (para is ThridLibray.IFloatParameter)
                {
                    // double.Parse uses the current culture, so the decimal separator must match
                    // it; for example, 5000 becomes "5000" and then 5000.0.
                    return ((ThridLibray.IFloatParameter)para).SetValue(double.Parse(parameter.ToString()));
                }
                else if (para is IIntegraParameter)
                {
                    // long.Parse rejects fractional text such as "1.5". The FormatException is
                    // caught and rethrown wrapped below.
                    return ((IIntegraParameter)para).SetValue(long.Parse(parameter.ToString()));
                }
                else if (para is ThridLibray.IBooleanParameter)
                {
                    return ((ThridLibray.IBooleanParameter)para).SetValue(bool.Parse(parameter.ToString()));
                }
                else if (para is ThridLibray.IEnumParameter)
                {
                    // Enum nodes are set by their symbolic entry name, passed through as text.
                    return ((ThridLibray.IEnumParameter)para).SetValue(parameter.ToString());
                }
                // Nodes of any kind not tested above return false.
                return false;
            }
            catch(Exception ex)
            {
                throw new SmartCameraException(ex);
            }
        }
        /// <summary>
        /// 获取参数
        /// </summary>
        /// <remarks>
        /// Calls GetValue by reflection, so the returned object's type follows the parameter kind.
        /// </remarks>
        public object getCameraParameter(string name)
        {
            if (string.IsNullOrEmpty(name)) { return null; }
            if (camera == null) { return null; }
            try
            {
                IParameter para = findParameter(name);

                if (para == null) { return null; }
                // GetValue is resolved by name on the node's runtime type, so a float node, for
                // example, yields a boxed double.
                return para.GetType().GetMethod("GetValue").Invoke(para, null);
            }
            catch(Exception ex)
            {
                throw new SmartCameraException(ex);
            }
        }
        /// <summary>
        /// 获取相机信息
        /// </summary>
        public string getCameraInfo(string name)
        {
            // Only an empty name returns null here. A null name makes Contains throw, and that
            // exception is rethrown wrapped.
            if (name == "") { return null; }
            if (camera == null) { return null; }
            try
            {
                PropertyInfo[] properties = typeof(IDeviceInfo).GetProperties();
                foreach (PropertyInfo property in properties)
                {
                    // The first IDeviceInfo property whose name contains the text wins, in
                    // GetProperties order. The cast to string throws, and is rethrown wrapped, if
                    // that property is not a string.
                    if (property.Name.Contains(name))
                    {
                        return (string)property.GetValue(camera.DeviceInfo, null);
                    }
                }
                return null;
            }
            catch(Exception ex)
            {
                throw new SmartCameraException(ex);
            }

        }
        #endregion
        #region 内部方法
        private void ImageGrabbed(object sender, GrabbedEventArgs e)
        {
            IGrabbedRawData rawData = e.GrabResult;
            try
            {

                // The copy local avoids a race: if the last subscriber leaves between the null
                // check and the call, the handler still runs.
                _bitmap = rawData.ToBitmap(false);
                EventHandler handler = onImageGrabbed;
                if (_bitmap != null && handler != null)
                {
                    handler(this, new EventArgs());
                }
            }
            catch(Exception ex)
            {
                // This runs inside the SDK's grab callback, so the wrapped exception is raised
                // into the SDK's loop, not to a caller of start().
                throw new SmartCameraException(ex);
            }
        }

        /// <summary>
        /// 相机连接断开回调
        /// </summary>
        private void ConnectionLost(object sender, EventArgs e)
        {
            // The same local-copy pattern as in ImageGrabbed. The SDK's sender is passed on
            // instead of this wrapper.
            EventHandler handler = onConnectLost;
            if (handler != null)
            {
                handler.Invoke(sender, e);
            }
        }
        #endregion
        #region 注销类
        public void Dispose()
        {
            if (camera == null)
            {
                return;
            }
            // Dispose stops grabbing, closes, disposes and then nulls the device, in that order.
            // After that, the null-checking members return false or null, and a second Dispose
            // returns at once.
            if (camera.IsGrabbing)
            {
                camera.StreamGrabber.Stop();
            }
            if (camera.IsOpen)
            {
                camera.Close();
            }
            camera.Dispose();
            camera = null;

        }

        #endregion
    }
}
