// Stand-in for the Basler pylon .NET SDK (namespace Basler.Pylon), written from SmartCamera's calls:
// only the types and members that src/ uses, working on the emulated cameras of EmulatedCamera.cs.
// It is not the vendor's SDK and reaches no device.
using CameraEmulation;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Basler.Pylon
{
    public enum TimeoutHandling { Return, ThrowException }

    public enum GrabStrategy { LatestImages }

    public enum GrabLoop { ProvidedByStreamGrabber }

    public enum PixelType { BGR8packed }

    public static class CameraInfoKey
    {
        public const string FullName = "FullName";
    }

    public interface ICameraInfo
    {
        string this[string key] { get; }

        bool ContainsKey(string key);
    }

    internal sealed class CameraInfo : ICameraInfo
    {
        private readonly Dictionary<string, string> values;

        internal CameraInfo(EmulatedCamera device)
        {
            Device = device;
            values = new Dictionary<string, string>
            {
                { CameraInfoKey.FullName, device.Name },
                { "FriendlyName", device.FriendlyName },
            };
        }

        internal EmulatedCamera Device { get; }

        public string this[string key] => values[key];

        public bool ContainsKey(string key) => values.ContainsKey(key);
    }

    public static class CameraFinder
    {
        /// <summary>The Basler entries of SMARTCAMERA_DEVICES that are plugged.</summary>
        public static List<ICameraInfo> Enumerate()
        {
            return EmulatedDevices.Enumerate("Basler").ConvertAll(d => (ICameraInfo)new CameraInfo(d));
        }
    }

    /// <summary>One handle on a device; the device refuses a second handle while this one has it open.</summary>
    public sealed class Camera : IDisposable
    {
        public Camera(ICameraInfo info)
        {
            CameraInfo = info;
            Device = ((CameraInfo)info).Device;
            Parameters = new ParameterCollection(this);
            StreamGrabber = new StreamGrabber(this);
        }

        internal EmulatedCamera Device { get; }
        public ICameraInfo CameraInfo { get; }
        public ParameterCollection Parameters { get; }
        public StreamGrabber StreamGrabber { get; }
        public bool IsOpen { get; private set; }
        public bool IsConnected => Device.IsPlugged;
        public event EventHandler ConnectionLost;

        /// <summary>False when another handle holds the device; throws when it is gone.</summary>
        public bool Open(int timeoutMs, TimeoutHandling timeoutHandling)
        {
            if (IsOpen) return true;
            if (!Device.IsPlugged) throw new InvalidOperationException("The device " + Device.Name + " has been removed.");
            // This stub ignores timeoutMs and timeoutHandling and never waits: a device held by
            // another handle gives false at once. Pylon instead waits up to timeoutMs for the
            // device to become accessible, and with TimeoutHandling.ThrowException it throws when
            // that time runs out.
            if (!Device.TryAcquire(this)) return false;
            IsOpen = true;
            Device.Unplugged += OnUnplugged;
            return true;
        }

        public void Close()
        {
            if (!IsOpen) return;
            StreamGrabber.Stop();
            Device.Unplugged -= OnUnplugged;
            Device.Release(this);
            IsOpen = false;
        }

        public void Dispose() => Close();

        private void OnUnplugged(object sender, EventArgs e)
        {
            StreamGrabber.Stop();
            ConnectionLost?.Invoke(this, EventArgs.Empty);
        }

        internal void CheckAccess()
        {
            if (!IsOpen) throw new InvalidOperationException("The camera is not open.");
            if (!Device.IsPlugged) throw new InvalidOperationException("The device " + Device.Name + " has been removed.");
        }
    }

    #region parameters
    public interface IParameter
    {
        string Name { get; }
        /// <summary>"@Group/Name".</summary>
        string FullName { get; }
        bool IsReadable { get; }
        bool IsWritable { get; }
    }

    public interface IFloatParameter : IParameter
    {
        double GetMinimum();
        double GetMaximum();
        /// <summary>Null: the value may take any step.</summary>
        double? GetIncrement();
        double GetValue();
        void SetValue(double value);
        bool TrySetValue(double value);
    }

    public interface IIntegerParameter : IParameter
    {
        long GetMinimum();
        long GetMaximum();
        long GetIncrement();
        long GetValue();
        void SetValue(long value);
        bool TrySetValue(long value);
    }

    public interface IStringParameter : IParameter
    {
        string GetValue();
        void SetValue(string value);
        bool TrySetValue(string value);
    }

    public interface IBooleanParameter : IParameter
    {
        bool GetValue();
        void SetValue(bool value);
        bool TrySetValue(bool value);
    }

    public interface IEnumParameter : IParameter
    {
        IEnumerable<string> GetAllValues();
        string GetValue();
        void SetValue(string value);
        bool TrySetValue(string value);
    }

    public interface ICommandParameter : IParameter
    {
        void Execute();
    }

    /// <summary>
    /// A device feature under a pylon node name. Reading needs an open, connected camera; SetValue
    /// throws on a refused value and TrySetValue returns false.
    /// </summary>
    internal abstract class Parameter : IParameter
    {
        protected readonly Camera camera;
        protected readonly Feature feature;

        protected Parameter(Camera camera, string name, Feature feature)
        {
            this.camera = camera;
            this.feature = feature;
            Name = name;
        }

        public string Name { get; }
        public string FullName => "@" + feature.Group + "/" + Name;
        public bool IsReadable => camera.IsOpen && camera.IsConnected;
        public bool IsWritable => IsReadable && feature.IsWritable;

        protected Feature Checked()
        {
            camera.CheckAccess();
            return feature;
        }

        protected bool TryWrite(object value) => Checked().TrySet(value);

        protected void Write(object value)
        {
            if (!TryWrite(value)) throw new ArgumentOutOfRangeException(nameof(value), value, Name + " refuses this value.");
        }
    }

    internal sealed class FloatParameter : Parameter, IFloatParameter
    {
        public FloatParameter(Camera camera, string name, Feature feature) : base(camera, name, feature) { }

        public double GetMinimum() => Checked().Min;
        public double GetMaximum() => Checked().Max;
        /// <summary>
        /// This stub returns null for every float parameter, so each one looks as if it may take
        /// any step. Pylon gives the node's increment for a float parameter that has one.
        /// </summary>
        public double? GetIncrement() => null;
        public double GetValue() => (double)Checked().Value;
        public void SetValue(double value) => Write(value);
        public bool TrySetValue(double value) => TryWrite(value);
    }

    internal sealed class IntegerParameter : Parameter, IIntegerParameter
    {
        public IntegerParameter(Camera camera, string name, Feature feature) : base(camera, name, feature) { }

        public long GetMinimum() => (long)Checked().Min;
        public long GetMaximum() => (long)Checked().Max;
        public long GetIncrement() => Checked().Increment;
        public long GetValue() => (long)Checked().Value;
        public void SetValue(long value) => Write(value);
        public bool TrySetValue(long value) => TryWrite(value);
    }

    internal sealed class StringParameter : Parameter, IStringParameter
    {
        public StringParameter(Camera camera, string name, Feature feature) : base(camera, name, feature) { }

        public string GetValue() => (string)Checked().Value;
        public void SetValue(string value) => Write(value);
        public bool TrySetValue(string value) => TryWrite(value);
    }

    internal sealed class BooleanParameter : Parameter, IBooleanParameter
    {
        public BooleanParameter(Camera camera, string name, Feature feature) : base(camera, name, feature) { }

        public bool GetValue() => (bool)Checked().Value;
        public void SetValue(bool value) => Write(value);
        public bool TrySetValue(bool value) => TryWrite(value);
    }

    internal sealed class EnumParameter : Parameter, IEnumParameter
    {
        public EnumParameter(Camera camera, string name, Feature feature) : base(camera, name, feature) { }

        public IEnumerable<string> GetAllValues() => Checked().Entries;
        public string GetValue() => (string)Checked().Value;
        public void SetValue(string value) => Write(value);
        public bool TrySetValue(string value) => TryWrite(value);
    }

    /// <summary>TriggerSoftware: one frame while grabbing with the frame-start trigger On.</summary>
    internal sealed class CommandParameter : Parameter, ICommandParameter
    {
        public CommandParameter(Camera camera, string name, Feature feature) : base(camera, name, feature) { }

        public void Execute()
        {
            Checked();
            if (camera.StreamGrabber.IsGrabbing) camera.Device.FireSoftwareTrigger();
        }
    }

    /// <summary>Every parameter of the device, by node name or by a PLCamera name.</summary>
    public sealed class ParameterCollection : IEnumerable<IParameter>
    {
        /// <summary>Node names in group order, with the device feature after '=' where the two differ.</summary>
        private static readonly string[] Nodes =
        {
            "DeviceModelName", "DeviceUserID", "GainAbs=Gain", "Gamma", "Width", "Height", "OffsetX", "OffsetY",
            "ExposureTimeAbs=ExposureTime", "TriggerSelector", "TriggerMode", "TriggerSoftware",
            "TriggerDelayAbs=TriggerDelay", "UserOutputValue",
        };

        private readonly List<IParameter> all;

        internal ParameterCollection(Camera camera)
        {
            all = Nodes.Select(node =>
            {
                string[] names = node.Split('=');
                Feature feature = camera.Device.Find(names.Last());
                switch (feature.Kind)
                {
                    case FeatureKind.Float: return new FloatParameter(camera, names[0], feature);
                    case FeatureKind.Integer: return new IntegerParameter(camera, names[0], feature);
                    case FeatureKind.String: return new StringParameter(camera, names[0], feature);
                    case FeatureKind.Boolean: return new BooleanParameter(camera, names[0], feature);
                    case FeatureKind.Enumeration: return new EnumParameter(camera, names[0], feature);
                    default: return (IParameter)new CommandParameter(camera, names[0], feature);
                }
            }).ToList();
        }

        /// <summary>Null for an unknown or null name.</summary>
        public IParameter this[string name] => all.Find(p => p.Name == name);

        public IFloatParameter this[FloatName name] => (IFloatParameter)this[name.ToString()];

        public IIntegerParameter this[IntegerName name] => (IIntegerParameter)this[name.ToString()];

        public IBooleanParameter this[BooleanName name] => (IBooleanParameter)this[name.ToString()];

        public IEnumParameter this[EnumName name] => (IEnumParameter)this[name.ToString()];

        public IEnumerator<IParameter> GetEnumerator() => all.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>The parameter names of a camera; each prints its node name.</summary>
    public static class PLCamera
    {
        public static FloatName Gamma { get; } = new FloatName("Gamma");
        public static FloatName ExposureTimeAbs { get; } = new FloatName("ExposureTimeAbs");
        public static FloatName GainAbs { get; } = new FloatName("GainAbs");
        public static IntegerName Width { get; } = new IntegerName("Width");
        public static IntegerName Height { get; } = new IntegerName("Height");
        public static IntegerName OffsetX { get; } = new IntegerName("OffsetX");
        public static IntegerName OffsetY { get; } = new IntegerName("OffsetY");
        public static TriggerSelectorName TriggerSelector { get; } = new TriggerSelectorName();
        public static TriggerModeName TriggerMode { get; } = new TriggerModeName();
        public static FloatName TriggerDelayAbs { get; } = new FloatName("TriggerDelayAbs");
        public static BooleanName UserOutputValue { get; } = new BooleanName("UserOutputValue");
    }

    public sealed class TriggerSelectorName : EnumName
    {
        public TriggerSelectorName() : base("TriggerSelector") { }

        public string FrameStart => "FrameStart";
        public string AcquisitionStart => "AcquisitionStart";
    }

    public sealed class TriggerModeName : EnumName
    {
        public TriggerModeName() : base("TriggerMode") { }

        public string On => "On";
        public string Off => "Off";
    }
    #endregion

    #region grabbing
    public interface IGrabResult : IDisposable
    {
        bool GrabSucceeded { get; }
        bool IsValid { get; }
        int Width { get; }
        int Height { get; }
    }

    /// <summary>A computed frame, which is never damaged or incomplete.</summary>
    internal sealed class GrabResult : IGrabResult
    {
        internal GrabResult(Frame frame)
        {
            Frame = frame;
        }

        internal Frame Frame { get; }
        public bool GrabSucceeded => true;
        public bool IsValid => true;
        public int Width => Frame.Width;
        public int Height => Frame.Height;

        /// <summary>A computed frame holds no stream buffer, so there is nothing to give back.</summary>
        public void Dispose()
        {
        }
    }

    public sealed class ImageGrabbedEventArgs : EventArgs
    {
        internal ImageGrabbedEventArgs(IGrabResult grabResult)
        {
            GrabResult = grabResult;
        }

        public IGrabResult GrabResult { get; }
    }

    public sealed class StreamGrabber
    {
        private readonly Camera camera;
        private readonly FrameStream stream;

        internal StreamGrabber(Camera camera)
        {
            this.camera = camera;
            stream = new FrameStream(camera.Device, frame => ImageGrabbed?.Invoke(this, new ImageGrabbedEventArgs(new GrabResult(frame))));
        }

        /// <summary>Raised on the grab thread for each frame.</summary>
        public event EventHandler<ImageGrabbedEventArgs> ImageGrabbed;

        public bool IsGrabbing => stream.IsRunning;

        public void Start(GrabStrategy strategy, GrabLoop grabLoopType) => Start(0, strategy, grabLoopType);

        /// <summary>Grabs maxImages frames, then stops by itself.</summary>
        public void Start(int maxImages, GrabStrategy strategy, GrabLoop grabLoopType)
        {
            camera.CheckAccess();
            if (IsGrabbing) throw new InvalidOperationException("The stream grabber is already grabbing.");
            stream.Start(maxImages);
        }

        public void Stop() => stream.Stop();

        /// <summary>Grabs one frame without raising ImageGrabbed.</summary>
        public IGrabResult GrabOne(int timeoutMs, TimeoutHandling timeoutHandling)
        {
            camera.CheckAccess();
            if (IsGrabbing) throw new InvalidOperationException("The stream grabber is already grabbing.");
            var one = new FrameStream(camera.Device, null);
            one.Start(1);
            Frame frame = one.Take(timeoutMs);
            one.Stop();
            if (frame != null) return new GrabResult(frame);
            if (timeoutHandling == TimeoutHandling.ThrowException) throw new TimeoutException("No image was grabbed within " + timeoutMs + " ms.");
            return null;
        }
    }

    public sealed class PixelDataConverter
    {
        public PixelType OutputPixelFormat { get; set; }

        /// <summary>Writes the image as BGR8packed rows; the rows lie bufferSize / height bytes apart.</summary>
        public void Convert(IntPtr buffer, long bufferSize, IGrabResult grabResult)
        {
            Frame frame = ((GrabResult)grabResult).Frame;
            long stride = bufferSize / frame.Height;
            if (stride < frame.Width * 3) throw new ArgumentException("The buffer is too small for the image.", nameof(bufferSize));
            frame.CopyBgr(buffer, (int)stride);
        }
    }
    #endregion
}
