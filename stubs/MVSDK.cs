// Stand-in for the MindVision camera SDK's C# binding (namespace MVSDK), written from SmartCamera's
// calls: only the types and members that src/ uses, working on the emulated cameras of
// EmulatedCamera.cs. It is not the vendor's SDK and reaches no device; its settings page is a plain
// window that lists the device's current settings.
using CameraEmulation;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace MVSDK
{
    public enum CameraSdkStatus
    {
        CAMERA_STATUS_SUCCESS = 0,
        CAMERA_STATUS_NOT_INITIALIZED = -1,
        CAMERA_STATUS_NO_DEVICE_FOUND = -2,
        CAMERA_STATUS_PARAMETER_INVALID = -3,
        CAMERA_STATUS_TIME_OUT = -4,
        CAMERA_STATUS_DEVICE_LOST = -5,
        CAMERA_AIA_ACCESS_DENIED = -6,
    }

    /// <summary>Device information; each field is a zero-terminated UTF-8 string.</summary>
    public struct tSdkCameraDevInfo
    {
        public byte[] acProductSeries;
        public byte[] acProductName;
        public byte[] acFriendlyName;
        public byte[] acLinkName;
        public byte[] acDriverVersion;
        public byte[] acSensorType;
        public byte[] acPortType;
        public byte[] acSn;
    }

    public struct tSdkResolutionRange
    {
        public int iWidthMin;
        public int iWidthMax;
        public int iHeightMin;
        public int iHeightMax;
    }

    /// <summary>Gamma range in hundredths.</summary>
    public struct tGammaRange
    {
        public int iMin;
        public int iMax;
    }

    /// <summary>Exposure range in units of 200 µs; analog gain range.</summary>
    public struct tSdkExpose
    {
        public uint uiExposeTimeMin;
        public uint uiExposeTimeMax;
        public uint uiAnalogGainMin;
        public uint uiAnalogGainMax;
    }

    public struct tSdkCameraCapbility
    {
        public tSdkResolutionRange sResolutionRange;
        public tGammaRange sGammaRange;
        public tSdkExpose sExposeDesc;
    }

    /// <summary>The field of view on the sensor and the output size, which must equal it here.</summary>
    public struct tSdkImageResolution
    {
        public int iHOffsetFOV;
        public int iVOffsetFOV;
        public int iWidthFOV;
        public int iHeightFOV;
        public int iWidth;
        public int iHeight;
    }

    public struct tSdkFrameHead
    {
        public uint uiMediaType;
        public uint uBytes;
        public int iWidth;
        public int iHeight;
    }

    public delegate void CAMERA_SNAP_PROC(int hCamera, IntPtr pFrameBuffer, ref tSdkFrameHead pFrameHead, IntPtr pContext);

    /// <summary>MSG 0: the device is lost.</summary>
    public delegate void CAMERA_CONNECTION_STATUS_CALLBACK(int hCamera, uint MSG, uint uParam, IntPtr pContext);

    public delegate void CAMERA_PAGE_MSG_PROC(uint uMsg, uint uParam, IntPtr pContext);

    public static class MvApi
    {
        /// <summary>Media types of a frame head: the raw frame, and the frame after CameraImageProcess.</summary>
        private const uint MediaMono8 = 1, MediaBgr24 = 2;
        /// <summary>µs that one unit of the capability's exposure range stands for.</summary>
        private const double ExposureUnit = 200;
        private const CameraSdkStatus Success = CameraSdkStatus.CAMERA_STATUS_SUCCESS;
        private const CameraSdkStatus Invalid = CameraSdkStatus.CAMERA_STATUS_PARAMETER_INVALID;

        /// <summary>One CameraInit: the device it holds, its grab thread and its callbacks.</summary>
        private sealed class Handle
        {
            public int Id;
            public EmulatedCamera Device;
            public FrameStream Stream;
            public CAMERA_SNAP_PROC Callback;
            public IntPtr CallbackContext;
            public CAMERA_CONNECTION_STATUS_CALLBACK StatusCallback;
            public IntPtr StatusContext;
            public Form Page;
            public readonly HashSet<IntPtr> Buffers = new HashSet<IntPtr>();

            public void Deliver(Frame frame)
            {
                CAMERA_SNAP_PROC callback = Callback;
                if (callback == null) return;
                tSdkFrameHead head = HeadOf(frame);
                IntPtr raw = Raw(frame);
                try
                {
                    callback(Id, raw, ref head, CallbackContext);
                }
                finally
                {
                    Marshal.FreeHGlobal(raw);
                }
            }

            public void OnUnplugged(object sender, EventArgs e)
            {
                Stream.Stop();
                StatusCallback?.Invoke(Id, 0, 0, StatusContext);
            }
        }

        private static readonly Dictionary<int, Handle> handles = new Dictionary<int, Handle>();
        private static int lastHandle;

        private static CameraSdkStatus Check(int hCamera, out Handle handle)
        {
            lock (handles) handles.TryGetValue(hCamera, out handle);
            if (handle == null) return CameraSdkStatus.CAMERA_STATUS_NOT_INITIALIZED;
            return handle.Device.IsPlugged ? Success : CameraSdkStatus.CAMERA_STATUS_DEVICE_LOST;
        }

        private static CameraSdkStatus Get<T>(int hCamera, ref T value, Func<EmulatedCamera, T> read)
        {
            CameraSdkStatus status = Check(hCamera, out Handle handle);
            if (status == Success) value = read(handle.Device);
            return status;
        }

        /// <summary>PARAMETER_INVALID when the device refuses the change.</summary>
        private static CameraSdkStatus Set(int hCamera, Func<EmulatedCamera, bool> change)
        {
            CameraSdkStatus status = Check(hCamera, out Handle handle);
            if (status != Success) return status;
            return change(handle.Device) ? Success : Invalid;
        }

        private static tSdkFrameHead HeadOf(Frame frame)
        {
            return new tSdkFrameHead { iWidth = frame.Width, iHeight = frame.Height, uiMediaType = MediaMono8, uBytes = (uint)frame.Pixels.Length };
        }

        private static IntPtr Raw(Frame frame)
        {
            IntPtr raw = Marshal.AllocHGlobal(frame.Pixels.Length);
            Marshal.Copy(frame.Pixels, 0, raw, frame.Pixels.Length);
            return raw;
        }

        private static byte[] CStr(string text) => Encoding.UTF8.GetBytes(text + "\0");

        public static string CStrToString(byte[] pStr)
        {
            if (pStr == null) return "";
            int length = Array.IndexOf(pStr, (byte)0);
            return Encoding.UTF8.GetString(pStr, 0, length < 0 ? pStr.Length : length);
        }

        private static tSdkCameraDevInfo DevInfo(EmulatedCamera device)
        {
            return new tSdkCameraDevInfo
            {
                acProductSeries = CStr(device.Vendor),
                acProductName = CStr(device.Name),
                acFriendlyName = CStr(device.Name),
                acLinkName = CStr("emulated:" + device.SerialNumber),
                acDriverVersion = CStr(typeof(MvApi).Assembly.GetName().Version.ToString()),
                acSensorType = CStr("Mono"),
                acPortType = CStr("Emulated"),
                acSn = CStr(device.SerialNumber),
            };
        }

        #region devices
        /// <summary>The MindVision entries of SMARTCAMERA_DEVICES that are plugged; the friendly name is the entry's name.</summary>
        public static CameraSdkStatus CameraEnumerateDevice(out tSdkCameraDevInfo[] pCameraList)
        {
            pCameraList = EmulatedDevices.Enumerate("MindVision").Select(DevInfo).ToArray();
            return Success;
        }

        /// <summary>
        /// emParamLoadMode and emTeam are ignored in this stub, and no saved parameter set is
        /// loaded; the device keeps whatever values it already holds. In the MindVision SDK, these
        /// arguments choose which stored parameter group is loaded at initialisation.
        /// </summary>
        public static CameraSdkStatus CameraInit(ref tSdkCameraDevInfo pCameraInfo, int emParamLoadMode, int emTeam, ref int pCameraHandle)
        {
            string name = CStrToString(pCameraInfo.acFriendlyName);
            EmulatedCamera device = EmulatedDevices.Enumerate("MindVision").Find(d => d.Name == name);
            if (device == null) return CameraSdkStatus.CAMERA_STATUS_NO_DEVICE_FOUND;
            var handle = new Handle { Device = device };
            if (!device.TryAcquire(handle)) return CameraSdkStatus.CAMERA_AIA_ACCESS_DENIED;
            handle.Stream = new FrameStream(device, handle.Deliver);
            device.Unplugged += handle.OnUnplugged;
            lock (handles)
            {
                handle.Id = ++lastHandle;
                handles[handle.Id] = handle;
            }
            pCameraHandle = handle.Id;
            return Success;
        }

        public static CameraSdkStatus CameraUnInit(int hCamera)
        {
            Handle handle;
            lock (handles)
            {
                if (!handles.TryGetValue(hCamera, out handle)) return CameraSdkStatus.CAMERA_STATUS_NOT_INITIALIZED;
                handles.Remove(hCamera);
            }
            handle.Stream.Stop();
            handle.Device.Unplugged -= handle.OnUnplugged;
            handle.Device.Release(handle);
            handle.Page?.Dispose();
            lock (handle.Buffers)
            {
                foreach (IntPtr buffer in handle.Buffers) Marshal.FreeHGlobal(buffer);
                handle.Buffers.Clear();
            }
            return Success;
        }

        public static CameraSdkStatus CameraGetEnumInfo(int hCamera, ref tSdkCameraDevInfo pCameraInfo)
        {
            return Get(hCamera, ref pCameraInfo, DevInfo);
        }

        public static CameraSdkStatus CameraGetCapability(int hCamera, out tSdkCameraCapbility pCameraInfo)
        {
            pCameraInfo = default(tSdkCameraCapbility);
            return Get(hCamera, ref pCameraInfo, d => new tSdkCameraCapbility
            {
                sResolutionRange = new tSdkResolutionRange
                {
                    iWidthMin = (int)d.Width.Min,
                    iWidthMax = EmulatedCamera.SensorWidth,
                    iHeightMin = (int)d.Height.Min,
                    iHeightMax = EmulatedCamera.SensorHeight,
                },
                sGammaRange = new tGammaRange { iMin = (int)Math.Round(d.Gamma.Min * 100), iMax = (int)Math.Round(d.Gamma.Max * 100) },
                sExposeDesc = new tSdkExpose
                {
                    uiExposeTimeMin = (uint)(d.ExposureTime.Min / ExposureUnit),
                    uiExposeTimeMax = (uint)(d.ExposureTime.Max / ExposureUnit),
                    uiAnalogGainMin = (uint)d.Gain.Min,
                    uiAnalogGainMax = (uint)d.Gain.Max,
                },
            });
        }

        public static CameraSdkStatus CameraSetConnectionStatusCallback(int hCamera, CAMERA_CONNECTION_STATUS_CALLBACK pCallBack, IntPtr pContext)
        {
            CameraSdkStatus status = Check(hCamera, out Handle handle);
            if (status != Success) return status;
            handle.StatusCallback = pCallBack;
            handle.StatusContext = pContext;
            return Success;
        }
        #endregion

        #region grabbing
        public static CameraSdkStatus CameraPlay(int hCamera)
        {
            CameraSdkStatus status = Check(hCamera, out Handle handle);
            if (status == Success && !handle.Stream.IsRunning) handle.Stream.Start(0);
            return status;
        }

        public static CameraSdkStatus CameraStop(int hCamera)
        {
            CameraSdkStatus status = Check(hCamera, out Handle handle);
            if (status == Success) handle.Stream.Stop();
            return status;
        }

        /// <summary>0: continuous; 2: external trigger, so no frame comes. Other modes are refused.</summary>
        public static CameraSdkStatus CameraSetTriggerMode(int hCamera, int iModeSel)
        {
            return Set(hCamera, d =>
            {
                if (iModeSel == 0) return d.TriggerSelector.Entries.All(s => d.TriggerMode.TrySetAt(s, "Off"));
                // Mode 1 is refused here, so a caller cannot use a software-trigger mode through
                // this stub. The MindVision SDK accepts 1 as its software-trigger mode.
                return iModeSel == 2 && d.TriggerMode.TrySetAt("FrameStart", "On");
            });
        }

        public static CameraSdkStatus CameraGetTriggerMode(int hCamera, ref int piModeSel)
        {
            return Get(hCamera, ref piModeSel, d => d.TriggerBlocks ? 2 : 0);
        }

        /// <summary>While playing, each frame goes to the callback on the grab thread; null removes it.</summary>
        public static CameraSdkStatus CameraSetCallbackFunction(int hCamera, CAMERA_SNAP_PROC pCallBack, IntPtr pContext, ref CAMERA_SNAP_PROC pCallbackOld)
        {
            CameraSdkStatus status = Check(hCamera, out Handle handle);
            if (status != Success) return status;
            pCallbackOld = handle.Callback;
            handle.CallbackContext = pContext;
            handle.Callback = pCallBack;
            return Success;
        }

        /// <summary>The next raw frame while playing, waiting up to wTimes ms; it stays valid until released.</summary>
        public static CameraSdkStatus CameraGetImageBuffer(int hCamera, out tSdkFrameHead pFrameInfo, out IntPtr pbyBuffer, uint wTimes)
        {
            pFrameInfo = default(tSdkFrameHead);
            pbyBuffer = IntPtr.Zero;
            CameraSdkStatus status = Check(hCamera, out Handle handle);
            if (status != Success) return status;
            Frame frame = handle.Stream.Take((int)Math.Min(wTimes, int.MaxValue));
            if (frame == null) return CameraSdkStatus.CAMERA_STATUS_TIME_OUT;
            pFrameInfo = HeadOf(frame);
            pbyBuffer = Raw(frame);
            lock (handle.Buffers) handle.Buffers.Add(pbyBuffer);
            return Success;
        }

        public static CameraSdkStatus CameraReleaseImageBuffer(int hCamera, IntPtr pbyBuffer)
        {
            Handle handle;
            lock (handles) handles.TryGetValue(hCamera, out handle);
            if (handle == null) return CameraSdkStatus.CAMERA_STATUS_NOT_INITIALIZED;
            lock (handle.Buffers)
            {
                if (!handle.Buffers.Remove(pbyBuffer)) return Invalid;
            }
            Marshal.FreeHGlobal(pbyBuffer);
            return Success;
        }

        /// <summary>Turns a raw frame into BGR24 rows of three bytes a pixel in pbyOut.</summary>
        public static CameraSdkStatus CameraImageProcess(int hCamera, IntPtr pbyIn, IntPtr pbyOut, ref tSdkFrameHead pFrInfo)
        {
            CameraSdkStatus status = Check(hCamera, out Handle handle);
            if (status != Success) return status;
            if (pFrInfo.uiMediaType != MediaMono8) return Invalid;
            var pixels = new byte[pFrInfo.iWidth * pFrInfo.iHeight];
            Marshal.Copy(pbyIn, pixels, 0, pixels.Length);
            new Frame(pFrInfo.iWidth, pFrInfo.iHeight, pixels).CopyBgr(pbyOut, pFrInfo.iWidth * 3);
            pFrInfo.uiMediaType = MediaBgr24;
            pFrInfo.uBytes = (uint)(pixels.Length * 3);
            return Success;
        }

        /// <summary>A Bitmap of a processed (BGR24) frame.</summary>
        public static Image CSharpImageFromFrame(IntPtr pFrameBuffer, ref tSdkFrameHead pFrameHead)
        {
            if (pFrameHead.uiMediaType != MediaBgr24) throw new ArgumentException("The frame has not been processed to BGR24.", nameof(pFrameHead));
            int width = pFrameHead.iWidth, height = pFrameHead.iHeight;
            var bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, bitmap.PixelFormat);
            var row = new byte[width * 3];
            for (int y = 0; y < height; y++)
            {
                Marshal.Copy(IntPtr.Add(pFrameBuffer, y * row.Length), row, 0, row.Length);
                Marshal.Copy(row, 0, IntPtr.Add(data.Scan0, y * data.Stride), row.Length);
            }
            bitmap.UnlockBits(data);
            return bitmap;
        }
        #endregion

        #region settings page
        /// <summary>The page is a plain window titled pWinText; it is disposed with the handle.</summary>
        public static CameraSdkStatus CameraCreateSettingPage(int hCamera, IntPtr hwndParent, byte[] pWinText, CAMERA_PAGE_MSG_PROC pCallbackFunc, IntPtr pCallbackCtx, uint uReserved)
        {
            CameraSdkStatus status = Check(hCamera, out Handle handle);
            if (status != Success) return status;
            handle.Page?.Dispose();
            // hwndParent, pCallbackFunc, pCallbackCtx and uReserved are unused in this stub: the
            // page is a free-standing window and never calls the callback. The SDK's page is
            // created under the given parent window and reports its page messages through the
            // callback.
            handle.Page = new Form { Text = CStrToString(pWinText), ClientSize = new Size(320, 360) };
            handle.Page.Controls.Add(new ListBox { Dock = DockStyle.Fill });
            return Success;
        }

        /// <summary>Shows the page, listing the device's current settings, or hides it when bShow is 0.</summary>
        public static CameraSdkStatus CameraShowSettingPage(int hCamera, int bShow)
        {
            CameraSdkStatus status = Check(hCamera, out Handle handle);
            if (status != Success) return status;
            if (handle.Page == null || handle.Page.IsDisposed) return Invalid;
            if (bShow == 0)
            {
                handle.Page.Hide();
                return Success;
            }
            var list = (ListBox)handle.Page.Controls[0];
            list.Items.Clear();
            foreach (Feature feature in handle.Device.Features.Where(f => f.Kind != FeatureKind.Command))
                list.Items.Add(feature.Name + " = " + feature.Value);
            handle.Page.Show();
            return Success;
        }
        #endregion

        #region parameters
        public static CameraSdkStatus CameraGetResolutionForSnap(int hCamera, ref tSdkImageResolution pImageResolution)
        {
            return Get(hCamera, ref pImageResolution, ResolutionOf);
        }

        public static CameraSdkStatus CameraGetImageResolution(int hCamera, out tSdkImageResolution psCurVideoSize)
        {
            psCurVideoSize = default(tSdkImageResolution);
            return Get(hCamera, ref psCurVideoSize, ResolutionOf);
        }

        /// <summary>Refused when the output size differs from the field of view, or the field does not fit the sensor.</summary>
        public static CameraSdkStatus CameraSetImageResolution(int hCamera, ref tSdkImageResolution pImageResolution)
        {
            tSdkImageResolution r = pImageResolution;
            return Set(hCamera, d => r.iWidth == r.iWidthFOV && r.iHeight == r.iHeightFOV && TrySetRoi(d, r));
        }

        private static tSdkImageResolution ResolutionOf(EmulatedCamera d)
        {
            lock (d.Sync)
            {
                int width = (int)(long)d.Width.Value, height = (int)(long)d.Height.Value;
                return new tSdkImageResolution
                {
                    iWidth = width,
                    iWidthFOV = width,
                    iHeight = height,
                    iHeightFOV = height,
                    iHOffsetFOV = (int)(long)d.OffsetX.Value,
                    iVOffsetFOV = (int)(long)d.OffsetY.Value,
                };
            }
        }

        /// <summary>Sets the four values together, or none of them.</summary>
        private static bool TrySetRoi(EmulatedCamera d, tSdkImageResolution r)
        {
            lock (d.Sync)
            {
                tSdkImageResolution old = ResolutionOf(d);
                Func<tSdkImageResolution, bool> apply = v => d.OffsetX.TrySet(0L) && d.OffsetY.TrySet(0L)
                    && d.Width.TrySet((long)v.iWidthFOV) && d.Height.TrySet((long)v.iHeightFOV)
                    && d.OffsetX.TrySet((long)v.iHOffsetFOV) && d.OffsetY.TrySet((long)v.iVOffsetFOV);
                if (apply(r)) return true;
                apply(old);
                return false;
            }
        }

        /// <summary>Gamma in hundredths.</summary>
        public static CameraSdkStatus CameraGetGamma(int hCamera, ref int piGamma)
        {
            return Get(hCamera, ref piGamma, d => (int)Math.Round((double)d.Gamma.Value * 100));
        }

        public static CameraSdkStatus CameraSetGamma(int hCamera, int iGamma)
        {
            return Set(hCamera, d => d.Gamma.TrySet(iGamma / 100.0));
        }

        /// <summary>Exposure time in µs.</summary>
        public static CameraSdkStatus CameraGetExposureTime(int hCamera, ref double pfExposureTime)
        {
            return Get(hCamera, ref pfExposureTime, d => (double)d.ExposureTime.Value);
        }

        public static CameraSdkStatus CameraSetExposureTime(int hCamera, double fExposureTime)
        {
            return Set(hCamera, d => d.ExposureTime.TrySet(fExposureTime));
        }

        public static CameraSdkStatus CameraGetAnalogGain(int hCamera, ref int piAnalogGain)
        {
            return Get(hCamera, ref piAnalogGain, d => (int)Math.Round((double)d.Gain.Value));
        }

        public static CameraSdkStatus CameraSetAnalogGain(int hCamera, int iAnalogGain)
        {
            return Set(hCamera, d => d.Gain.TrySet((double)iAnalogGain));
        }

        /// <summary>External trigger delay in µs.</summary>
        public static CameraSdkStatus CameraGetExtTrigDelayTime(int hCamera, ref uint puDelayTimeUs)
        {
            return Get(hCamera, ref puDelayTimeUs, d => (uint)(double)d.TriggerDelay.Value);
        }

        public static CameraSdkStatus CameraSetExtTrigDelayTime(int hCamera, uint uDelayTimeUs)
        {
            return Set(hCamera, d => d.TriggerDelay.TrySet((double)uDelayTimeUs));
        }

        /// <summary>The device has one output line, 0.</summary>
        public static CameraSdkStatus CameraSetOutPutIOMode(int hCamera, int iOutputIOIndex, int iMode)
        {
            return Set(hCamera, d => iOutputIOIndex == 0 && d.OutputMode.TrySet((long)iMode));
        }

        public static CameraSdkStatus CameraGetIOState(int hCamera, int iOutputIOIndex, ref uint puState)
        {
            if (iOutputIOIndex != 0) return Invalid;
            return Get(hCamera, ref puState, d => (bool)d.UserOutput.Value ? 1u : 0u);
        }

        public static CameraSdkStatus CameraSetIOState(int hCamera, int iOutputIOIndex, uint uState)
        {
            return Set(hCamera, d => iOutputIOIndex == 0 && uState <= 1 && d.UserOutput.TrySet(uState == 1));
        }
        #endregion
    }
}
