/*
 * Declares a FLIR camera type that holds a SpinnakerNET system and camera handle, with the same
 * two events DahuaCamera exposes.
 */
using System;
using SpinnakerNET;

namespace SmartCamera
{
    public class FlirCamera
    {
        #region 变量
        private IManagedSystem cameraSystem;
        private IManagedCamera camera;
        #region 事件
        public event EventHandler onImageGrabbed;      // 图片抓取事件
        public event EventHandler onConnectLost;     // 相机掉线事件
        #endregion
        #endregion
    }
}
