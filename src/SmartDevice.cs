/*
 * Static entry point that lists attached cameras and builds a camera object from a vendor string
 * and a device name, passing the work to the MindVision, Basler or Dahua class.
 */
using System;
using System.Collections.Generic;


namespace SmartCamera
{
    public class SmartDevice
    {
        public static String Basler = "Basler";
        public static String MindVision = "MindVision";
        public static String Dahua = "Dahua";

        /// <summary>
        /// Static initializers run in textual order, so the three vendor fields are already set
        /// when this array is built.
        /// </summary>
        public static string[] DeviceVendor = new string[] { Basler, MindVision, Dahua };

        /// <summary>
        /// 获取当前系统相机设备集合
        /// </summary>
        public static List<string> GetCameraNames()
        {
            List<string> nams = new List<string>();
            // Names from all three vendors are joined with no vendor tag, so the same name may
            // appear twice; ConnectCamera needs the vendor to tell them apart.
            nams.AddRange(MindVisCamera.cameraList());
            nams.AddRange(BaslerCamera.cameraList());
            nams.AddRange(DahuaCamera.cameraList());
            return nams;
        }

        /// <summary>
        /// 获取当前系统相机设备集合
        /// </summary>
        public static List<string> GetCameraNamesByVendor(string Vendor)
        {
            if(Vendor == SmartDevice.Basler)
            {
                return BaslerCamera.cameraList();
            }else if(Vendor == SmartDevice.MindVision)
            {
                return MindVisCamera.cameraList();
            }else if(Vendor == SmartDevice.Dahua)
            {
                return DahuaCamera.cameraList();
            }

            // Vendor strings must match exactly; an unknown vendor gives an empty list.
            return new List<string>();
        }

        /// <summary>
        /// 连接相机
        /// </summary>
        /// <param name="Vendor">相机厂商</param>
        /// <param name="Model">相机型号</param>
        public static ISmartCamera ConnectCamera(string Vendor,string Model)
        {
            if (Vendor == Basler)
            {
                return new BaslerCamera(Model);
            }
            else if (Vendor == MindVision)
            {
                // MindVisCamera only looks the device up here; open() must be called before use.
                return new MindVisCamera(Model);
            }
            else if(Vendor == Dahua)
            {
                return new DahuaCamera(Model);
            }

            // Null for any unknown vendor, so callers must check the result.
            return null;
        }
    }
}
