// Stand-in for the Dahua camera SDK's .NET binding (namespace ThridLibray), written from SmartCamera's
// calls: only the types and members that src/ uses, working on the emulated cameras of
// EmulatedCamera.cs. It is not the vendor's SDK and reaches no device.
using CameraEmulation;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace ThridLibray
{
    public enum GrabStrategyEnum { LatestImages }

    public enum GrabLoop { ProvidedByStreamGrabber }

    public static class TriggerSelectorEnum
    {
        public const string FrameStart = "FrameStart";
        public const string AcquisitionStart = "AcquisitionStart";
    }

    public static class TriggerModeEnum
    {
        public const string On = "On";
        public const string Off = "Off";
    }

    public static class AcquisitionModeEnum
    {
        public const string Continuous = "Continuous";
    }

    /// <summary>The parameter names of a device; each prints its node name.</summary>
    public static class ParametrizeNameSet
    {
        public static FloatName Gamma { get; } = new FloatName("Gamma");
        public static FloatName ExposureTime { get; } = new FloatName("ExposureTime");
        public static FloatName GainRaw { get; } = new FloatName("GainRaw");
        public static IntegerName ImageWidth { get; } = new IntegerName("Width");
        public static IntegerName ImageHeight { get; } = new IntegerName("Height");
        public static IntegerName ImageOffsetX { get; } = new IntegerName("OffsetX");
        public static IntegerName ImageOffsetY { get; } = new IntegerName("OffsetY");
        public static FloatName TriggerDelay { get; } = new FloatName("TriggerDelay");
        public static EnumName TriggerSelector { get; } = new EnumName("TriggerSelector");
        public static EnumName TriggerMode { get; } = new EnumName("TriggerMode");
        public static EnumName AcquisitionMode { get; } = new EnumName("AcquisitionMode");
        public static BooleanName IOUserOutputValue { get; } = new BooleanName("UserOutputValue");
    }

    public interface IDeviceInfo
    {
        /// <summary>The entry's name, which GetDeviceByKey takes.</summary>
        string Key { get; }
        string Vendor { get; }
        string FriendlyName { get; }
    }

    internal sealed class DeviceInfo : IDeviceInfo
    {
        internal DeviceInfo(EmulatedCamera device)
        {
            Key = device.Name;
            Vendor = device.Vendor;
            FriendlyName = device.FriendlyName;
        }

        public string Key { get; }
        public string Vendor { get; }
        public string FriendlyName { get; }
    }

    public static class Enumerator
    {
        /// <summary>Every plugged entry of SMARTCAMERA_DEVICES, whatever its vendor.</summary>
        public static List<IDeviceInfo> EnumerateDevices()
        {
            return EmulatedDevices.Enumerate().ConvertAll(d => (IDeviceInfo)new DeviceInfo(d));
        }

        /// <summary>A new handle on the listed device with that key; null for an unknown key.</summary>
        public static IDevice GetDeviceByKey(string key)
        {
            EmulatedCamera device = EmulatedDevices.Enumerate().Find(d => d.Name == key);
            return device == null ? null : new Device(device);
        }
    }

    public interface IDevice : IDisposable
    {
        IDeviceInfo DeviceInfo { get; }
        bool IsOpen { get; }
        bool IsGrabbing { get; }
        ParameterCollection ParameterCollection { get; }
        StreamGrabber StreamGrabber { get; }
        event EventHandler ConnectionLost;

        /// <summary>False when another handle holds the device or it is gone.</summary>
        bool Open();
        bool Close();
        /// <summary>The next grabbed frame, waiting up to timeout ms; false when none comes.</summary>
        bool WaitForFrameTriggerReady(out IGrabbedRawData rawData, int timeout);
    }

    internal sealed class Device : IDevice
    {
        internal Device(EmulatedCamera device)
        {
            Emulated = device;
            DeviceInfo = new DeviceInfo(device);
            ParameterCollection = new ParameterCollection(this);
            StreamGrabber = new StreamGrabber(this);
        }

        internal EmulatedCamera Emulated { get; }
        public IDeviceInfo DeviceInfo { get; }
        public bool IsOpen { get; private set; }
        public bool IsGrabbing => StreamGrabber.IsGrabbing;
        public ParameterCollection ParameterCollection { get; }
        public StreamGrabber StreamGrabber { get; }
        public event EventHandler ConnectionLost;

        public bool Open()
        {
            if (IsOpen) return true;
            if (!Emulated.TryAcquire(this)) return false;
            IsOpen = true;
            Emulated.Unplugged += OnUnplugged;
            return true;
        }

        public bool Close()
        {
            if (!IsOpen) return false;
            StreamGrabber.Stop();
            Emulated.Unplugged -= OnUnplugged;
            Emulated.Release(this);
            IsOpen = false;
            return true;
        }

        public void Dispose() => Close();

        public bool WaitForFrameTriggerReady(out IGrabbedRawData rawData, int timeout)
        {
            Frame frame = StreamGrabber.Take(timeout);
            rawData = frame == null ? null : new GrabbedRawData(frame);
            return frame != null;
        }

        private void OnUnplugged(object sender, EventArgs e)
        {
            StreamGrabber.Stop();
            ConnectionLost?.Invoke(this, EventArgs.Empty);
        }

        internal void CheckAccess()
        {
            if (!IsOpen) throw new InvalidOperationException("The device is not open.");
            if (!Emulated.IsPlugged) throw new InvalidOperationException("The device " + Emulated.Name + " has been removed.");
        }
    }

    #region parameters
    /// <summary>What every parameter kind is; ParameterCollection gives it by node name.</summary>
    public interface IParameter
    {
    }

    public interface IIntegraParameter : IParameter
    {
        long GetMaximum();
        long GetMinimum();
        long GetValue();
        bool SetValue(long value);
    }

    public interface IFloatParameter : IParameter
    {
        double GetMaximum();
        double GetMinimum();
        double GetValue();
        bool SetValue(double value);
    }

    public interface IStringParameter : IParameter
    {
        string GetValue();
        bool SetValue(string value);
    }

    public interface IBooleanParameter : IParameter
    {
        bool GetValue();
        bool SetValue(bool value);
    }

    public interface IEnumParameter : IParameter
    {
        IEnumerable<string> GetAllValues();
        string GetValue();
        bool SetValue(string value);
    }

    public interface ICommandParameter : IParameter
    {
        bool IsExecuteing();
        void Execute();
    }

    /// <summary>
    /// A device feature under a node name. Reading needs an open, connected device; SetValue returns
    /// false for a refused value.
    /// </summary>
    internal abstract class Parameter
    {
        private readonly Device device;
        private readonly Feature feature;

        protected Parameter(Device device, Feature feature)
        {
            this.device = device;
            this.feature = feature;
        }

        protected Feature Checked()
        {
            device.CheckAccess();
            return feature;
        }
    }

    internal sealed class FloatParameter : Parameter, IFloatParameter
    {
        public FloatParameter(Device device, Feature feature) : base(device, feature) { }

        public double GetMaximum() => Checked().Max;
        public double GetMinimum() => Checked().Min;
        public double GetValue() => (double)Checked().Value;
        public bool SetValue(double value) => Checked().TrySet(value);
    }

    internal sealed class IntegraParameter : Parameter, IIntegraParameter
    {
        public IntegraParameter(Device device, Feature feature) : base(device, feature) { }

        public long GetMaximum() => (long)Checked().Max;
        public long GetMinimum() => (long)Checked().Min;
        public long GetValue() => (long)Checked().Value;
        public bool SetValue(long value) => Checked().TrySet(value);
    }

    internal sealed class BooleanParameter : Parameter, IBooleanParameter
    {
        public BooleanParameter(Device device, Feature feature) : base(device, feature) { }

        public bool GetValue() => (bool)Checked().Value;
        public bool SetValue(bool value) => Checked().TrySet(value);
    }

    internal sealed class EnumParameter : Parameter, IEnumParameter
    {
        public EnumParameter(Device device, Feature feature) : base(device, feature) { }

        public IEnumerable<string> GetAllValues() => Checked().Entries;
        public string GetValue() => (string)Checked().Value;
        public bool SetValue(string value) => Checked().TrySet(value);
    }

    /// <summary>The device's parameters, by ParametrizeNameSet name or by node name.</summary>
    public sealed class ParameterCollection
    {
        /// <summary>Node names, with the device feature after '=' where the two differ.</summary>
        private static readonly string[] Nodes =
        {
            "Gamma", "ExposureTime", "GainRaw=Gain", "Width", "Height", "OffsetX", "OffsetY", "TriggerDelay",
            "TriggerSelector", "TriggerMode", "AcquisitionMode", "UserOutputValue",
        };

        private readonly Dictionary<string, IParameter> all = new Dictionary<string, IParameter>();

        internal ParameterCollection(Device device)
        {
            foreach (string[] names in Nodes.Select(n => n.Split('=')))
            {
                Feature feature = device.Emulated.Find(names.Last());
                switch (feature.Kind)
                {
                    case FeatureKind.Float: all[names[0]] = new FloatParameter(device, feature); break;
                    case FeatureKind.Integer: all[names[0]] = new IntegraParameter(device, feature); break;
                    case FeatureKind.Boolean: all[names[0]] = new BooleanParameter(device, feature); break;
                    default: all[names[0]] = new EnumParameter(device, feature); break;
                }
            }
        }

        /// <summary>Null for an unknown or null node name.</summary>
        public IParameter this[string name] => name != null && all.TryGetValue(name, out IParameter parameter) ? parameter : null;

        public IFloatParameter this[FloatName name] => (IFloatParameter)this[name.ToString()];

        public IIntegraParameter this[IntegerName name] => (IIntegraParameter)this[name.ToString()];

        public IBooleanParameter this[BooleanName name] => (IBooleanParameter)this[name.ToString()];

        public IEnumParameter this[EnumName name] => (IEnumParameter)this[name.ToString()];
    }
    #endregion

    #region grabbing
    public interface IGrabbedRawData
    {
        /// <summary>A 24-bit colour Bitmap, or an 8-bit grey one.</summary>
        Bitmap ToBitmap(bool color);
    }

    internal sealed class GrabbedRawData : IGrabbedRawData
    {
        private readonly Frame frame;

        internal GrabbedRawData(Frame frame)
        {
            this.frame = frame;
        }

        public Bitmap ToBitmap(bool color) => frame.ToBitmap(color);
    }

    public sealed class GrabbedEventArgs : EventArgs
    {
        internal GrabbedEventArgs(IGrabbedRawData grabResult)
        {
            GrabResult = grabResult;
        }

        public IGrabbedRawData GrabResult { get; }
    }

    public sealed class StreamGrabber
    {
        private readonly Device device;
        private readonly FrameStream stream;

        internal StreamGrabber(Device device)
        {
            this.device = device;
            stream = new FrameStream(device.Emulated, frame => ImageGrabbed?.Invoke(this, new GrabbedEventArgs(new GrabbedRawData(frame))));
        }

        /// <summary>Raised on the grab thread for each frame.</summary>
        public event EventHandler<GrabbedEventArgs> ImageGrabbed;

        internal bool IsGrabbing => stream.IsRunning;

        public bool Start(GrabStrategyEnum strategy, GrabLoop loop) => Start(0, strategy, loop);

        /// <summary>Grabs count frames, then stops by itself; false when already grabbing.</summary>
        public bool Start(int count, GrabStrategyEnum strategy, GrabLoop loop)
        {
            device.CheckAccess();
            if (IsGrabbing) return false;
            stream.Start(count);
            return true;
        }

        public bool Stop()
        {
            stream.Stop();
            return true;
        }

        internal Frame Take(int timeout) => stream.Take(timeout);
    }
    #endregion
}
