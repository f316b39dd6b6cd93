/*
 * Wraps one MindVision camera behind ISmartCamera through the MVSDK API. The constructor only
 * finds the device by its friendly name. open() initialises it and yields an integer handle that
 * later calls and every parameter object use, so open must come first. start() registers an SDK
 * frame callback that turns each raw frame into a Bitmap, stores it as the latest image and raises
 * onImageGrabbed; single() fetches one frame directly through the same conversion. The parameter
 * classes below translate between typed values and SDK units, and setCameraParameter and
 * getCameraParameter reach them by property name through reflection.
 */
using MVSDK;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace SmartCamera
{
    public class MindVisCamera : ISmartCamera
    {
        /// <summary>
        /// Device record chosen by the constructor; it is passed by ref to CameraInit and refreshed
        /// in place by getCameraInfo.
        /// </summary>
        private MVSDK.tSdkCameraDevInfo cameraInfo;
        /// <summary>
        /// Capability block read on a successful open; its maximum resolution sizes the conversion
        /// buffer in convertGrabResult.
        /// </summary>
        private MVSDK.tSdkCameraCapbility cameraCapb;
        /// <summary>
        /// Both delegates are kept in fields so they stay reachable while native code holds
        /// pointers to them; a delegate referenced only by a local could be collected while
        /// callbacks still arrive.
        /// </summary>
        MVSDK.CAMERA_SNAP_PROC grabbedCallback;
        MVSDK.CAMERA_CONNECTION_STATUS_CALLBACK connectCallback;
        private System.Drawing.Bitmap _bitmap = null;
        /// <summary>
        /// Window whose handle hosts the SDK settings page; it is replaced on each
        /// showSettingDialog call and disposed in Dispose.
        /// </summary>
        private FrmCameraSetting settingform;
        private bool _isOpen = false;
        private bool _isGrabbing = false;
        /// <summary>
        /// The parameter objects below are created lazily by their properties and reused after
        /// that.
        /// </summary>
        private TriggerParameter _trig;
        private OutStateParameter _outState;
        private GammaParameter _gamma;
        private ExposureParameter _exposure;
        private GainParameter _gain;
        private RoiParameter _roiW;
        private RoiParameter _roiH;
        private RoiParameter _roiX;
        private RoiParameter _roiY;
        private DelayParameter _delay;

        public event System.EventHandler onImageGrabbed;
        public event System.EventHandler onConnectLost;
        /// <summary>
        /// Latest converted frame, replaced by every successful conversion from either the callback
        /// or single(); null until the first one.
        /// </summary>
        public Bitmap bitmap 
        { 
            get => _bitmap; 
        }
        /// <summary>
        /// Set by a successful open(); cleared by close() or by a lost-connection message.
        /// </summary>
        public bool isOpen 
        { 
            get => _isOpen; 
        }
        public bool isGrabbing 
        { 
            get => _isGrabbing; 
        }

        /// <summary>
        /// Each parameter object captures the current handle when it is first created, so first
        /// access should follow open(); one created before then keeps the handle -1.
        /// </summary>
        public IFloatParameter gamma
        {
            get => _gamma ?? (_gamma = new GammaParameter(camera));
        }

        public IFloatParameter exposureTime
        {
            get => _exposure ?? (_exposure = new ExposureParameter(camera));
        }

        public IFloatParameter gain
        {
            get => _gain ?? (_gain = new GainParameter(camera));
        }

        public IIntegerParameter width
        {
            get => _roiW ?? (_roiW = new RoiParameter(camera, "width"));
        }

        public IIntegerParameter height
        {
            get => _roiH ?? (_roiH = new RoiParameter(camera, "height"));
        }

        public IIntegerParameter offSetx
        {
            get => _roiX ?? (_roiX = new RoiParameter(camera, "offsetX"));
        }

        public IIntegerParameter offSety
        {
            get => _roiY ?? (_roiY = new RoiParameter(camera, "offsetY"));
        }

        public IFloatParameter delayTime
        {
            get => _delay ?? (_delay = new DelayParameter(camera));
        }

        public IEnumParameter trigger
        {
            get => _trig ?? (_trig = new TriggerParameter(camera));
        }

        public IBooleanParameter outState
        {
            get => _outState ?? (_outState = new OutStateParameter(camera));
        }

        /// <summary>
        /// Returns the friendly names of the enumerated devices in SDK order, or an empty list when
        /// enumeration fails or finds nothing.
        /// </summary>
        public static List<string> cameraList()
        {
            List<string> cameraList = new List<string>();
            MVSDK.CameraSdkStatus status;
            MVSDK.tSdkCameraDevInfo[] info;
            status = MVSDK.MvApi.CameraEnumerateDevice(out info);
            if (status == MVSDK.CameraSdkStatus.CAMERA_STATUS_SUCCESS && info!=null)
            {
                for(int i = 0;i<info.Length;i++)
                {
                    cameraList.Add(MVSDK.MvApi.CStrToString(info[i].acFriendlyName));
                }
            }
            return cameraList;
        }

        /// <summary>
        /// SDK handle: -1 until CameraInit fills it in open(), and reset to -1 by Dispose.
        /// </summary>
        private int camera = -1;
        /// <summary>
        /// Enumerates devices and keeps the first one whose friendly name equals name exactly,
        /// without opening it; if none matches, cameraInfo keeps its default value.
        /// </summary>
        public MindVisCamera(string name)
        {
            camera = -1;

            MVSDK.CameraSdkStatus status;
            MVSDK.tSdkCameraDevInfo[] info;
            status = MVSDK.MvApi.CameraEnumerateDevice(out info);
            if (status == MVSDK.CameraSdkStatus.CAMERA_STATUS_SUCCESS && info != null)
            {
                for (int i = 0; i < info.Length; i++)
                {
                    if(name == MVSDK.MvApi.CStrToString(info[i].acFriendlyName)){
                        cameraInfo = info[i];
                        break;
                    }
                }
            }
        }

        public bool open()
        {
            // CameraInit writes the new handle into camera; the capability block and the
            // connection callback are set up only on success.
            MVSDK.CameraSdkStatus status = MVSDK.MvApi.CameraInit(ref cameraInfo, -1, -1, ref camera);
            if(status == MVSDK.CameraSdkStatus.CAMERA_STATUS_SUCCESS){
                _isOpen = true;
                MVSDK.MvApi.CameraGetCapability(camera, out cameraCapb);

                connectCallback = connectCallbackFunc;
                // Registers connectCallbackFunc, so a dropped link clears both flags and raises
                // onConnectLost.
                MVSDK.MvApi.CameraSetConnectionStatusCallback(camera, connectCallback, IntPtr.Zero);

                return true;
            }

            return false;
        }

        public bool close()
        {
            // NOT_INITIALIZED also counts as closed, so calling close twice returns true both
            // times.
            MVSDK.CameraSdkStatus status = MVSDK.MvApi.CameraUnInit(camera);
            if (status == MVSDK.CameraSdkStatus.CAMERA_STATUS_SUCCESS || status == MVSDK.CameraSdkStatus.CAMERA_STATUS_NOT_INITIALIZED)
            {
                _isOpen = false;
                return true;
            }

            return false;
        }

        public bool start()
        {
            // Acquisition is stopped before the callback is set; only access-denied and
            // not-initialized abort, and other stop results are ignored.
            MVSDK.CameraSdkStatus status = MVSDK.MvApi.CameraStop(camera);
            if (status == MVSDK.CameraSdkStatus.CAMERA_AIA_ACCESS_DENIED || status == MVSDK.CameraSdkStatus.CAMERA_STATUS_NOT_INITIALIZED)
            {
                return false;
            }

            grabbedCallback = ImageGrabbed;
            MVSDK.CAMERA_SNAP_PROC pCallBack = null;

            //设置图像处理的回调函数
            status = MVSDK.MvApi.CameraSetCallbackFunction(camera, grabbedCallback, IntPtr.Zero, ref pCallBack);
            if (status == MVSDK.CameraSdkStatus.CAMERA_STATUS_SUCCESS)
            {
                // Playback starts only once the callback is registered, and isGrabbing is set only
                // when both steps succeed.
                status = MVSDK.MvApi.CameraPlay(camera);

                if (status == MVSDK.CameraSdkStatus.CAMERA_STATUS_SUCCESS)
                {
                    _isGrabbing = true;
                    return true;
                }
            }

            return false;
        }

        public bool stop()
        {
            // Unlike start and single, any stop result other than success returns false and leaves
            // isGrabbing unchanged.
            MVSDK.CameraSdkStatus status = MVSDK.MvApi.CameraStop(camera);
            if (status == MVSDK.CameraSdkStatus.CAMERA_STATUS_SUCCESS)
            {
                MVSDK.CAMERA_SNAP_PROC pCallBack = null;

                _isGrabbing = false;
                // The callback is unregistered after stopping; the status of this call is not
                // checked, so the method still returns true.
                status = MVSDK.MvApi.CameraSetCallbackFunction(camera, null, IntPtr.Zero, ref pCallBack);

                return true;
            }

            return false;
        }

        public Bitmap single(int timeOut = 1000)
        {
            // Stops any running acquisition first; as in start, only access-denied and
            // not-initialized abort.
            MVSDK.CameraSdkStatus status = MVSDK.MvApi.CameraStop(camera);
            if (status == MVSDK.CameraSdkStatus.CAMERA_AIA_ACCESS_DENIED || status == MVSDK.CameraSdkStatus.CAMERA_STATUS_NOT_INITIALIZED)
            {
                return null;
            }

            MVSDK.MvApi.CameraSetTriggerMode(camera, 0);// 子模式连续采集

            // The camera is left playing after the frame is taken, and isGrabbing is not changed.
            status = MVSDK.MvApi.CameraPlay(camera);
            if (status == MVSDK.CameraSdkStatus.CAMERA_STATUS_SUCCESS)
            {
                // 获取图像数据： Get image data
                MVSDK.tSdkFrameHead pFrameHead;
                IntPtr pBuffer;

                // A negative timeOut makes Convert.ToUInt32 throw.
                status = MVSDK.MvApi.CameraGetImageBuffer(camera, out pFrameHead, out pBuffer, Convert.ToUInt32(timeOut));
                if (status == MVSDK.CameraSdkStatus.CAMERA_STATUS_SUCCESS)
                {
                    // The SDK buffer is released whether or not conversion succeeds.
                    bool converted = convertGrabResult(pFrameHead, pBuffer);
                    //释放图像数据的缓存区： Release the cache area for image data
                    status = MVSDK.MvApi.CameraReleaseImageBuffer(camera, pBuffer);
                    if (converted)
                    {
                        // Returns the shared _bitmap field, the same object the bitmap property
                        // exposes, which a later conversion replaces.
                        return bitmap;
                    }
                }
            }

            // Null covers a failed play, a timeout or error in CameraGetImageBuffer, and a failed
            // conversion.
            return null;
        }

        /// <summary>
        /// Converts one raw SDK frame into a new Bitmap stored in _bitmap and returns true only
        /// when that happened. The processed-image buffer is sized for the largest frame at 3 bytes
        /// per pixel plus 1024: a 1280 x 1024 maximum gives 3,932,160 + 1,024 = 3,933,184 bytes.
        /// CameraImageProcess fills it, and the result is wrapped as an Image.
        /// </summary>
        private bool convertGrabResult(MVSDK.tSdkFrameHead frameHead, IntPtr buffer)
        {
            MVSDK.CameraSdkStatus status;
            bool success = false;
            IntPtr convertDataBuffer = IntPtr.Zero;
            try
            {
                convertDataBuffer = Marshal.AllocHGlobal(cameraCapb.sResolutionRange.iWidthMax * cameraCapb.sResolutionRange.iHeightMax * 3 + 1024);
                status = MVSDK.MvApi.CameraImageProcess(camera, buffer, convertDataBuffer, ref frameHead); //ConvertDataBuffer：The data pointer after processing

                if (status == MVSDK.CameraSdkStatus.CAMERA_STATUS_SUCCESS)
                {
                    // The Bitmap copy detaches the image from the unmanaged buffer, which is freed
                    // in finally.
                    using (System.Drawing.Image img = MVSDK.MvApi.CSharpImageFromFrame(convertDataBuffer, ref frameHead))
                    {
                        _bitmap = new Bitmap(img);
                        success = true;
                    }
                }
            }
            catch (Exception)
            {
                // On an exception the finally block still frees the buffer before false is
                // returned.
                return false;
            }
            finally
            {
                Marshal.FreeHGlobal(convertDataBuffer);
                // A full garbage collection runs after every conversion, including each streamed
                // frame.
                GC.Collect();
            }

            return success;
        }

        /// <summary>
        /// SDK frame callback registered by start(); it converts the frame buffer it is given,
        /// which is not released here.
        /// </summary>
        private void ImageGrabbed(int camera, IntPtr frameBuffer, ref MVSDK.tSdkFrameHead frameHead, IntPtr context)
        {
            if (convertGrabResult(frameHead, frameBuffer))
            {
                // The event carries no image; handlers read the bitmap property, which already
                // holds the new frame.
                if (onImageGrabbed != null)
                {
                    onImageGrabbed(this, new EventArgs());
                }
            }
        }

        public void showSettingDialog(bool isBackground = false)
        {
            MVSDK.CameraSdkStatus status;
            // The form is used only as a parent handle for the SDK page; it is not shown itself,
            // and the one of the previous call is disposed with its page.
            settingform?.Dispose();
            settingform = new FrmCameraSetting();
            // The page is created on the form's handle and passed the device's friendly name; it
            // is shown only if creation succeeds.
            status = MVSDK.MvApi.CameraCreateSettingPage(camera, settingform.Handle, cameraInfo.acFriendlyName, null, IntPtr.Zero, 0);
            if (status == MVSDK.CameraSdkStatus.CAMERA_STATUS_SUCCESS)
            {
                MVSDK.MvApi.CameraShowSettingPage(camera, 1);
            }
        }

        /// <summary>
        /// The name is one of this class's parameter properties, e.g. "gamma" or "width"; the value is
        /// converted through ToString to that parameter's type, so parse failures surface as
        /// SmartCameraException.
        /// </summary>
        public bool setCameraParameter(string name, object parameter)
        {
            if (string.IsNullOrEmpty(name)) return false;
            try
            {
                // Property names match case-sensitively, e.g. "exposureTime" or "offSetx"; an
                // unknown name gives null and falls through to false.
                object para = parameters(name);

                if (para is IFloatParameter)
                {
                    // For example, setCameraParameter("gamma", 1.25) parses "1.25", and
                    // GammaParameter sends 125 to the SDK.
                    return ((IFloatParameter)para).SetValue(double.Parse(parameter.ToString()));
                }
                else if (para is IIntegerParameter)
                {
                    return ((IIntegerParameter)para).SetValue(long.Parse(parameter.ToString()));
                }
                else if (para is IEnumParameter)
                {
                    // In TriggerParameter, any string other than "On" turns triggering off.
                    return ((IEnumParameter)para).SetValue(parameter.ToString());
                }
                else if (para is IBooleanParameter)
                {
                    return ((IBooleanParameter)para).SetValue(bool.Parse(parameter.ToString()));
                }

                return false;
            }
            catch (Exception e)
            {
                // Parse errors, a null parameter and exceptions from the parameter calls all
                // arrive here, wrapped.
                throw new SmartCameraException(e);
            }
        }

        /// <summary>
        /// Calls the parameter's GetValue by reflection, so the returned object's type follows the
        /// parameter kind.
        /// </summary>
        public object getCameraParameter(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            try
            {
                object para = parameters(name);

                if (para == null) return null;
                // GetValue is looked up on the concrete parameter type, so "width" yields a boxed
                // long and "trigger" a string.
                return para.GetType().GetMethod("GetValue").Invoke(para, null);
            }
            catch (Exception e)
            {
                throw new SmartCameraException(e);
            }
        }

        /// <summary>
        /// Maps the name of one of this class's parameter properties to the parameter; null for any
        /// other name.
        /// </summary>
        private object parameters(string name)
        {
            // GetProperty finds only public properties by their exact name, so "bitmap" resolves
            // but is rejected by the type check below.
            var property = typeof(MindVisCamera).GetProperty(name);
            if (property == null) return null;

            Type type = property.PropertyType;
            if (type == typeof(IFloatParameter) || type == typeof(IIntegerParameter) || type == typeof(IEnumParameter) || type == typeof(IBooleanParameter))
            {
                return property.GetValue(this, null);
            }
            return null;
        }

        /// <summary>
        /// 获取相机基础信息
        /// </summary>
        public string getCameraInfo(string name)
        {
            // Refreshes cameraInfo from the device before reading, overwriting the record the
            // constructor chose.
            MVSDK.MvApi.CameraGetEnumInfo(camera, ref cameraInfo);
            if(name == "DriverVersion")
            {
                return MVSDK.MvApi.CStrToString(cameraInfo.acDriverVersion);
            }else if (name == "FriendlyName")
            {
                return MVSDK.MvApi.CStrToString(cameraInfo.acFriendlyName);
            }else if (name == "LinkName")
            {
                return MVSDK.MvApi.CStrToString(cameraInfo.acLinkName);
            }
            else if (name == "PortType")
            {
                return MVSDK.MvApi.CStrToString(cameraInfo.acPortType);
            }
            else if (name == "ProductName")
            {
                return MVSDK.MvApi.CStrToString(cameraInfo.acProductName);
            }
            else if (name == "ProductSeries")
            {
                return MVSDK.MvApi.CStrToString(cameraInfo.acProductSeries);
            }
            else if (name == "SensorType")
            {
                return MVSDK.MvApi.CStrToString(cameraInfo.acSensorType);
            }
            else if (name == "Sn")
            {
                return MVSDK.MvApi.CStrToString(cameraInfo.acSn);
            }

            // Any other name, including different casing, gives an empty string.
            return "";
        }

        public void Dispose()
        {
            // Stop and UnInit run only as the cached flags say, so after a lost-connection message
            // neither SDK call is made; the handle is then reset to -1.
            if (_isGrabbing)
                MVSDK.MvApi.CameraStop(camera);

            if(_isOpen)
                MVSDK.MvApi.CameraUnInit(camera);

            settingform?.Dispose();
            camera = -1;
        }

        /// <summary>
        /// A msg of 0 is treated as a lost connection; both flags are cleared
        /// before handlers run, and null is passed as event args.
        /// </summary>
        void connectCallbackFunc(int _camera, uint msg, uint param, IntPtr context)
        {
            if(msg == 0)
            {
                _isGrabbing = false;
                _isOpen = false;

                if (onConnectLost != null)
                {
                    onConnectLost(this, null);
                }
            }
        }
    }

    /// <summary>
    /// Exposes one ROI field as an integer parameter: width, height, offsetX or offsetY, chosen by
    /// the string given to the constructor. Values are read from and written to the camera's
    /// current image resolution. Ranges come from the capability block and the stored resolution.
    /// </summary>
    public class RoiParameter : IIntegerParameter
    {
        /// <summary>
        /// Holds the snap resolution at construction; GetValue and SetValue overwrite it with the
        /// current image resolution, which later offset Max calls then use.
        /// </summary>
        private MVSDK.tSdkImageResolution resolution;
        private MVSDK.tSdkCameraCapbility cap;
        private int camera;
        private string ROI;

        public RoiParameter(int camera, string roi)
        {
            MVSDK.MvApi.CameraGetResolutionForSnap(camera, ref resolution);
            MVSDK.MvApi.CameraGetCapability(camera, out cap);
            ROI = roi;
            this.camera = camera;
        }

        public long Max
        {
            get
            {
                if(ROI == "width")
                {
                    return cap.sResolutionRange.iWidthMax;
                }else if(ROI == "height")
                {
                    return cap.sResolutionRange.iHeightMax;
                }else if(ROI == "offsetX")
                {
                    // The offset range leaves room for the FOV: a 1280-wide sensor with a 640 FOV
                    // gives a maximum X offset of 640.
                    return cap.sResolutionRange.iWidthMax - resolution.iWidthFOV;
                }else if(ROI == "offsetY")
                {
                    return cap.sResolutionRange.iHeightMax - resolution.iHeightFOV;
                }

                return 0;
            }
        }

        public long Min
        {
            get
            {
                if (ROI == "width")
                {
                    return cap.sResolutionRange.iWidthMin;
                }
                else if (ROI == "height")
                {
                    return cap.sResolutionRange.iHeightMin;
                }

                // Offsets, and any other name, have a minimum of 0.
                return 0;
            }
        }

        public long GetValue()
        {
            MVSDK.MvApi.CameraGetImageResolution(camera, out resolution);

            if (ROI == "width")
            {
                return resolution.iWidth;
            }
            else if (ROI == "height")
            {
                return resolution.iHeight;
            }
            else if (ROI == "offsetX")
            {
                return resolution.iHOffsetFOV;
            }
            else if (ROI == "offsetY")
            {
                return resolution.iVOffsetFOV;
            }

            return 0;
        }

        public bool SetValue(long value)
        {
            // Read-modify-write: the whole resolution is fetched so that changing one field keeps
            // the others.
            MVSDK.MvApi.CameraGetImageResolution(camera, out resolution);

            if (ROI == "width")
            {
                // Width and height set both the FOV and the output size to the same value;
                // Convert.ToInt32 throws for values beyond int range.
                resolution.iWidthFOV = Convert.ToInt32(value);
                resolution.iWidth = Convert.ToInt32(value);
            }
            else if (ROI == "height")
            {
                resolution.iHeightFOV = Convert.ToInt32(value);
                resolution.iHeight = Convert.ToInt32(value);
            }
            else if (ROI == "offsetX")
            {
                resolution.iHOffsetFOV = Convert.ToInt32(value);
            }
            else if (ROI == "offsetY")
            {
                resolution.iVOffsetFOV = Convert.ToInt32(value);
            }

            // For an unrecognised ROI name, the unchanged resolution is written back.
            return MVSDK.MvApi.CameraSetImageResolution(camera, ref resolution) == MVSDK.CameraSdkStatus.CAMERA_STATUS_SUCCESS;
        }

        public long Increment 
        {
            get
            {
                if (ROI == "width")
                {
                    // Width steps by 16; height and the offsets step by 2.
                    return 16;
                }
                return 2;
            }
        }

        public override string ToString()
        {
            return GetValue().ToString();
        }
    }

    /// <summary>
    /// The SDK stores gamma as an integer in hundredths, so 1.25 is sent as 125 and a read of 125
    /// returns 1.25; Max and Min use the same scale.
    /// </summary>
    public class GammaParameter : IFloatParameter
    {
        private MVSDK.tSdkCameraCapbility cap;

        private int camera;

        public GammaParameter(int camera)
        {
            MVSDK.MvApi.CameraGetCapability(camera, out cap);

            this.camera = camera;
        }

        public double Max => cap.sGammaRange.iMax/100.0;

        public double Min => cap.sGammaRange.iMin / 100.0;

        public double Increment => 0.01;

        public double GetValue()
        {
            int gamma = 0;
            MVSDK.MvApi.CameraGetGamma(camera, ref gamma);

            return gamma/100.0;
        }

        public bool SetValue(double value)
        {
            value *= 100;

            // Convert.ToInt32 rounds rather than truncates, so 0.996 becomes 99.6 and then 100.
            return MVSDK.MvApi.CameraSetGamma(camera, Convert.ToInt32(value)) == MVSDK.CameraSdkStatus.CAMERA_STATUS_SUCCESS;
        }
    }

    /// <summary>
    /// Exposure passes straight through as a double; only the bounds are scaled, being the
    /// capability limits times 200.
    /// </summary>
    public class ExposureParameter : IFloatParameter
    {
        private MVSDK.tSdkCameraCapbility cap;

        private int camera;

        public ExposureParameter(int camera)
        {
            MVSDK.MvApi.CameraGetCapability(camera, out cap);

            this.camera = camera;
        }

        public double Max => cap.sExposeDesc.uiExposeTimeMax * 200;

        public double Min => cap.sExposeDesc.uiExposeTimeMin * 200;

        public double Increment => 1.0;

        public double GetValue()
        {
            double exp = 0;
            MVSDK.MvApi.CameraGetExposureTime(camera, ref exp);

            return exp;
        }

        public bool SetValue(double value)
        {
            return MVSDK.MvApi.CameraSetExposureTime(camera, value) == MVSDK.CameraSdkStatus.CAMERA_STATUS_SUCCESS;
        }
    }

    /// <summary>
    /// The range is the capability's analog gain limits; values are whole numbers, and SetValue
    /// rounds, so 2.6 becomes 3.
    /// </summary>
    public class GainParameter : IFloatParameter
    {
        private MVSDK.tSdkCameraCapbility cap;

        private int camera;

        public GainParameter(int camera)
        {
            MVSDK.MvApi.CameraGetCapability(camera, out cap);

            this.camera = camera;
        }

        public double Max => cap.sExposeDesc.uiAnalogGainMax;

        public double Min => cap.sExposeDesc.uiAnalogGainMin;

        public double Increment => 1.0;

        public double GetValue()
        {
            int gain = 0;
            MVSDK.MvApi.CameraGetAnalogGain(camera, ref gain);

            return gain;
        }

        public bool SetValue(double value)
        {
            return MVSDK.MvApi.CameraSetAnalogGain(camera, Convert.ToInt32(value)) == MVSDK.CameraSdkStatus.CAMERA_STATUS_SUCCESS;
        }
    }

    /// <summary>
    /// The SDK takes the external-trigger delay as an unsigned integer 1000 times the value used
    /// here: SetValue(2.5) sends 2500, and a read of 2500 returns 2.5. Negative values make
    /// Convert.ToUInt32 throw.
    /// </summary>
    public class DelayParameter : IFloatParameter
    {
        private int camera;

        public DelayParameter(int camera)
        {
            this.camera = camera;
        }

        /// <summary>
        /// Fixed bounds, not queried from the camera.
        /// </summary>
        public double Max => 3000;

        public double Min => 0;

        public double Increment => 1;

        public double GetValue()
        {
            UInt32 delay = 0;
            MVSDK.MvApi.CameraGetExtTrigDelayTime(camera, ref delay);

            return delay/1000.0;
        }

        public bool SetValue(double value)
        {
            return MVSDK.MvApi.CameraSetExtTrigDelayTime(camera, Convert.ToUInt32(value * 1000)) == MVSDK.CameraSdkStatus.CAMERA_STATUS_SUCCESS;
        }
    }

    /// <summary>
    /// Maps "On" to SDK trigger mode 2 and every other string to mode 0; reading mode 2 gives "On",
    /// and any other mode, including 1, gives "Off".
    /// </summary>
    public class TriggerParameter : IEnumParameter
    {
        private int camera;

        public TriggerParameter(int camera)
        {
            this.camera = camera;
        }

        public IEnumerable<string> AllValues => new string[] { "On", "Off" };

        public bool SetValue(string value)
        {
            if (value == "On")
            {
                return MVSDK.MvApi.CameraSetTriggerMode(camera, 2) == MVSDK.CameraSdkStatus.CAMERA_STATUS_SUCCESS;
            }
            else
            {
                return MVSDK.MvApi.CameraSetTriggerMode(camera, 0) == MVSDK.CameraSdkStatus.CAMERA_STATUS_SUCCESS;
            }
        }

        public string GetValue()
        {
            int mode = 0;
            MVSDK.MvApi.CameraGetTriggerMode(camera, ref mode);

            if(mode == 2)
            {
                return "On";
            }else
            {
                return "Off";
            }
        }
    }

    /// <summary>
    /// Puts output IO 0 into mode 3 and reads its state once at construction. GetValue returns that
    /// cached state rather than a fresh read. SetValue updates the cache before the SDK call, so
    /// the cache changes even if the call fails.
    /// </summary>
    public class OutStateParameter : IBooleanParameter
    {
        private int camera;
        private UInt32 outState;

        public OutStateParameter(int camera)
        {
            this.camera = camera;

            MVSDK.MvApi.CameraSetOutPutIOMode(camera, 0, 3);//设置输出模式
            MVSDK.MvApi.CameraGetIOState(camera, 0, ref outState);//读取IO状态
        }

        public bool GetValue()
        {
            return outState == 1;
        }

        public bool SetValue(bool value)
        {
            outState = value ? (UInt32)1 : 0;

            return MVSDK.MvApi.CameraSetIOState(camera, 0, outState) == MVSDK.CameraSdkStatus.CAMERA_STATUS_SUCCESS;
        }
    }
}
