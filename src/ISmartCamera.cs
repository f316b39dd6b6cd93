/*
 * Declares the vendor-neutral camera contract that SmartDevice.ConnectCamera returns. Open, start,
 * stop and close report success as a bool. Frames are announced through onImageGrabbed, with the
 * latest image in bitmap. Each tunable setting is a typed parameter object that can also be
 * reached by name through setCameraParameter and getCameraParameter.
 */
using System;
using System.Drawing;


namespace SmartCamera
{
    /// <summary>
    /// 智能相机对象
    /// </summary>
    public interface ISmartCamera : IDisposable
    {
        event EventHandler onImageGrabbed;
        event EventHandler onConnectLost;

        Bitmap bitmap { get; }

        bool isOpen { get; }
        bool isGrabbing { get; }

        IFloatParameter gamma { get; }

        IFloatParameter exposureTime { get; }

        IFloatParameter gain { get; }

        IIntegerParameter width { get; }

        IIntegerParameter height { get; }

        IIntegerParameter offSetx { get; }

        IIntegerParameter offSety { get; }

        IFloatParameter delayTime { get; }

        IEnumParameter trigger { get; }

        IBooleanParameter outState { get; }

        ////#####################相机操作接口#####################
        bool open();

        bool close();

        bool start();

        bool stop();

        /// <summary>
        /// In the MindVision implementation, timeOut is handed to the SDK's frame wait unchanged,
        /// and null is returned when any step fails.
        /// </summary>
        Bitmap single(int timeOut = 1000);

        void showSettingDialog(bool isBackground = false);

        bool setCameraParameter(string name, object parameter);

        object getCameraParameter(string name);

        string getCameraInfo(string name);
    }
}
