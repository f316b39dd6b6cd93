// Stand-in: the emulated industrial camera that stands behind the three SDK stand-ins in this folder
// (pylon, MVSDK, ThridLibray). No camera is reachable here, so this holds each device's parameters and
// computes its frames; the devices are named by the environment variable SMARTCAMERA_DEVICES.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;

namespace CameraEmulation
{
    public enum FeatureKind { Float, Integer, Enumeration, Boolean, String, Command }

    /// <summary>
    /// One parameter of an emulated device, with its range. A feature that another one selects
    /// (TriggerMode by TriggerSelector) holds one value for each value of its selector.
    /// </summary>
    public sealed class Feature
    {
        private readonly EmulatedCamera device;
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();
        private readonly object initial;
        private readonly Func<double> min, max;

        public string Name { get; }
        public string Group { get; }
        public FeatureKind Kind { get; }
        public bool IsWritable { get; }
        /// <summary>Step of an integer feature, counted from its minimum.</summary>
        public long Increment { get; }
        /// <summary>Entries of an enumeration feature.</summary>
        public string[] Entries { get; }
        public Feature SelectedBy { get; }

        internal Feature(EmulatedCamera device, string group, string name, FeatureKind kind, object initial,
            Func<double> min = null, Func<double> max = null, long increment = 1, string[] entries = null,
            bool writable = true, Feature selectedBy = null)
        {
            this.device = device;
            Group = group;
            Name = name;
            Kind = kind;
            this.initial = initial;
            this.min = min;
            this.max = max;
            Increment = increment;
            Entries = entries;
            IsWritable = writable;
            SelectedBy = selectedBy;
        }

        public double Min => min();
        public double Max => max();

        private string Slot => SelectedBy == null ? "" : (string)SelectedBy.Value;

        public object Value
        {
            get { lock (device.Sync) return ValueAt(Slot); }
        }

        public object ValueAt(string slot)
        {
            lock (device.Sync)
            {
                return values.TryGetValue(slot, out object value) ? value : initial;
            }
        }

        /// <summary>
        /// Stores the value when it has this feature's kind and lies in its range; false otherwise.
        /// </summary>
        public bool TrySet(object value)
        {
            lock (device.Sync) return TrySetAt(Slot, value);
        }

        public bool TrySetAt(string slot, object value)
        {
            lock (device.Sync)
            {
                if (!IsWritable || !Accepts(value)) return false;
                values[slot] = value;
                return true;
            }
        }

        private bool Accepts(object value)
        {
            switch (Kind)
            {
                case FeatureKind.Float:
                    return value is double d && d >= Min && d <= Max;
                case FeatureKind.Integer:
                    return value is long l && l >= Min && l <= Max && (l - (long)Min) % Increment == 0;
                case FeatureKind.Enumeration:
                    return value is string s && Entries.Contains(s);
                case FeatureKind.Boolean:
                    return value is bool;
                case FeatureKind.String:
                    return value is string;
                default:
                    return false;
            }
        }
    }

    /// <summary>
    /// One emulated camera: a 1280 x 1024 sensor, its parameters, and frames computed from the pixel
    /// position and a frame counter. It keeps its state for the life of the process.
    /// </summary>
    public sealed class EmulatedCamera
    {
        public const int SensorWidth = 1280;
        public const int SensorHeight = 1024;
        /// <summary>Exposure time (µs) at which a frame shows its pattern at full brightness.</summary>
        private const double FullExposure = 10000;

        internal readonly object Sync = new object();
        private object owner;
        private long frameNumber;
        private int softwareTriggers;

        public string Vendor { get; }
        public string Name { get; }
        public string SerialNumber { get; }
        public string FriendlyName => Name + " (" + Vendor + ")";
        public bool IsPlugged { get; private set; } = true;
        /// <summary>Raised once, by EmulatedDevices.Unplug.</summary>
        public event EventHandler Unplugged;

        public Feature ExposureTime { get; }
        public Feature Gain { get; }
        public Feature Gamma { get; }
        public Feature Width { get; }
        public Feature Height { get; }
        public Feature OffsetX { get; }
        public Feature OffsetY { get; }
        public Feature TriggerSelector { get; }
        public Feature TriggerMode { get; }
        public Feature TriggerDelay { get; }
        public Feature UserOutput { get; }
        public Feature OutputMode { get; }
        public Feature AcquisitionMode { get; }
        public IList<Feature> Features { get; }

        internal EmulatedCamera(string vendor, string name, string serialNumber)
        {
            Vendor = vendor;
            Name = name;
            SerialNumber = serialNumber;
            Func<double, Func<double>> fixedAt = v => () => v;
            ExposureTime = new Feature(this, "AcquisitionControl", "ExposureTime", FeatureKind.Float, 10000.0, fixedAt(200), fixedAt(1000000));
            Gain = new Feature(this, "AnalogControls", "Gain", FeatureKind.Float, 0.0, fixedAt(0), fixedAt(24));
            Gamma = new Feature(this, "AnalogControls", "Gamma", FeatureKind.Float, 1.0, fixedAt(0.1), fixedAt(4));
            Width = new Feature(this, "ImageFormat", "Width", FeatureKind.Integer, (long)SensorWidth, fixedAt(16), () => SensorWidth - (long)OffsetX.Value, 16);
            Height = new Feature(this, "ImageFormat", "Height", FeatureKind.Integer, (long)SensorHeight, fixedAt(16), () => SensorHeight - (long)OffsetY.Value, 2);
            OffsetX = new Feature(this, "ImageFormat", "OffsetX", FeatureKind.Integer, 0L, fixedAt(0), () => SensorWidth - (long)Width.Value, 2);
            OffsetY = new Feature(this, "ImageFormat", "OffsetY", FeatureKind.Integer, 0L, fixedAt(0), () => SensorHeight - (long)Height.Value, 2);
            TriggerSelector = new Feature(this, "AcquisitionControl", "TriggerSelector", FeatureKind.Enumeration, "FrameStart", entries: new[] { "FrameStart", "AcquisitionStart" });
            TriggerMode = new Feature(this, "AcquisitionControl", "TriggerMode", FeatureKind.Enumeration, "Off", entries: new[] { "On", "Off" }, selectedBy: TriggerSelector);
            TriggerDelay = new Feature(this, "AcquisitionControl", "TriggerDelay", FeatureKind.Float, 0.0, fixedAt(0), fixedAt(3000000));
            AcquisitionMode = new Feature(this, "AcquisitionControl", "AcquisitionMode", FeatureKind.Enumeration, "Continuous", entries: new[] { "Continuous", "SingleFrame" });
            UserOutput = new Feature(this, "DigitalIO", "UserOutputValue", FeatureKind.Boolean, false);
            OutputMode = new Feature(this, "DigitalIO", "OutputMode", FeatureKind.Integer, 0L, fixedAt(0), fixedAt(3));
            Features = new List<Feature>
            {
                new Feature(this, "DeviceInformation", "DeviceModelName", FeatureKind.String, name, writable: false),
                new Feature(this, "DeviceInformation", "DeviceUserID", FeatureKind.String, ""),
                Gain, Gamma, Width, Height, OffsetX, OffsetY, ExposureTime, AcquisitionMode, TriggerSelector, TriggerMode,
                new Feature(this, "AcquisitionControl", "TriggerSoftware", FeatureKind.Command, null),
                TriggerDelay, UserOutput, OutputMode
            };
        }

        public Feature Find(string name) => Features.First(f => f.Name == name);

        /// <summary>
        /// True while a trigger mode is On for either selector: no frame comes then, there being no
        /// trigger source, but for a software trigger.
        /// </summary>
        public bool TriggerBlocks => TriggerSelector.Entries.Any(s => (string)TriggerMode.ValueAt(s) == "On");

        /// <summary>
        /// Takes the device for one handle; false when it is unplugged or another handle holds it.
        /// </summary>
        public bool TryAcquire(object handle)
        {
            lock (Sync)
            {
                if (!IsPlugged || (owner != null && owner != handle)) return false;
                owner = handle;
                return true;
            }
        }

        public void Release(object handle)
        {
            lock (Sync)
            {
                if (owner == handle) owner = null;
            }
        }

        /// <summary>A software trigger lets one frame through while the frame-start trigger is On.</summary>
        public void FireSoftwareTrigger()
        {
            lock (Sync)
            {
                if ((string)TriggerMode.ValueAt("FrameStart") == "On") softwareTriggers++;
            }
        }

        /// <summary>
        /// Computes the next frame at the current size and offsets, one 8-bit value a pixel, brighter
        /// with a longer exposure time; null while a trigger holds frames back.
        /// </summary>
        public Frame NextFrame()
        {
            lock (Sync)
            {
                if (TriggerBlocks)
                {
                    if (softwareTriggers == 0) return null;
                    softwareTriggers--;
                }
                int width = (int)(long)Width.Value, height = (int)(long)Height.Value;
                int left = (int)(long)OffsetX.Value, top = (int)(long)OffsetY.Value;
                double brightness = (double)ExposureTime.Value / FullExposure;
                long number = ++frameNumber;
                var levels = new byte[256];
                for (int i = 0; i < levels.Length; i++) levels[i] = (byte)Math.Min(255, i * brightness);
                var pixels = new byte[width * height];
                for (int y = 0; y < height; y++)
                    for (int x = 0; x < width; x++)
                        pixels[y * width + x] = levels[(x + left + y + top + number * 8) & 0xFF];
                return new Frame(width, height, pixels);
            }
        }

        internal void Unplug()
        {
            lock (Sync)
            {
                if (!IsPlugged) return;
                IsPlugged = false;
            }
            Unplugged?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>One computed frame: 8 bits a pixel, row after row.</summary>
    public sealed class Frame
    {
        public int Width { get; }
        public int Height { get; }
        public byte[] Pixels { get; }

        public Frame(int width, int height, byte[] pixels)
        {
            Width = width;
            Height = height;
            Pixels = pixels;
        }

        /// <summary>Writes the frame as BGR, three bytes a pixel, its rows stride bytes apart.</summary>
        public void CopyBgr(IntPtr target, int stride)
        {
            var row = new byte[Width * 3];
            for (int y = 0; y < Height; y++)
            {
                for (int x = 0; x < Width; x++)
                    row[3 * x] = row[3 * x + 1] = row[3 * x + 2] = Pixels[y * Width + x];
                Marshal.Copy(row, 0, IntPtr.Add(target, y * stride), row.Length);
            }
        }

        /// <summary>A 24-bit colour Bitmap, or an 8-bit one with a grey palette.</summary>
        public Bitmap ToBitmap(bool color)
        {
            var bitmap = new Bitmap(Width, Height, color ? PixelFormat.Format24bppRgb : PixelFormat.Format8bppIndexed);
            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, Width, Height), ImageLockMode.WriteOnly, bitmap.PixelFormat);
            if (color)
            {
                CopyBgr(data.Scan0, data.Stride);
            }
            else
            {
                for (int y = 0; y < Height; y++)
                    Marshal.Copy(Pixels, y * Width, IntPtr.Add(data.Scan0, y * data.Stride), Width);
            }
            bitmap.UnlockBits(data);
            if (!color)
            {
                ColorPalette palette = bitmap.Palette;
                for (int i = 0; i < 256; i++) palette.Entries[i] = Color.FromArgb(i, i, i);
                bitmap.Palette = palette;
            }
            return bitmap;
        }
    }

    /// <summary>
    /// Grabs frames of one device on a background thread at a steady pace (about 20 a second) until
    /// stopped, or until the count asked for has come. Each frame goes to the handler and waits in
    /// a slot for Take.
    /// </summary>
    public sealed class FrameStream
    {
        public const int Period = 50;

        private sealed class Run
        {
            public readonly ManualResetEvent Stop = new ManualResetEvent(false);
            public Thread Thread;
            public volatile bool Done;
        }

        private readonly EmulatedCamera device;
        private readonly Action<Frame> deliver;
        private readonly AutoResetEvent ready = new AutoResetEvent(false);
        private Frame latest;
        private Run current;

        public FrameStream(EmulatedCamera device, Action<Frame> deliver)
        {
            this.device = device;
            this.deliver = deliver;
        }

        public bool IsRunning
        {
            get
            {
                Run run = current;
                return run != null && !run.Done;
            }
        }

        /// <summary>Starts anew; a count of zero or less grabs until stopped.</summary>
        public void Start(int count)
        {
            Stop();
            lock (ready)
            {
                latest = null;
                ready.Reset();
            }
            var run = new Run();
            run.Thread = new Thread(() => Grab(run, count)) { IsBackground = true, Name = "Emulated " + device.Name };
            current = run;
            run.Thread.Start();
        }

        private void Grab(Run run, int count)
        {
            int delivered = 0;
            try
            {
                while (!run.Stop.WaitOne(Period))
                {
                    Frame frame = device.NextFrame();
                    if (frame == null) continue;
                    lock (ready)
                    {
                        latest = frame;
                        ready.Set();
                    }
                    try
                    {
                        deliver?.Invoke(frame);
                    }
                    catch (Exception e)
                    {
                        // A handler's fault must not end the device's grab thread.
                        Trace.WriteLine("Emulated camera: a frame handler threw " + e);
                    }
                    if (count > 0 && ++delivered >= count) break;
                }
            }
            finally
            {
                run.Done = true;
            }
        }

        public void Stop()
        {
            Run run = current;
            if (run == null) return;
            run.Stop.Set();
            if (Thread.CurrentThread != run.Thread) run.Thread.Join();
            run.Done = true;
        }

        /// <summary>The newest frame not yet taken, waiting up to timeout ms for one; null when none comes.</summary>
        public Frame Take(int timeout)
        {
            if (!ready.WaitOne(timeout)) return null;
            lock (ready)
            {
                Frame frame = latest;
                latest = null;
                return frame;
            }
        }
    }

    /// <summary>
    /// A typed node name, as the pylon and ThridLibray stand-ins index their parameters by; it prints
    /// the node name.
    /// </summary>
    public abstract class ParameterName
    {
        private readonly string node;

        protected ParameterName(string node)
        {
            this.node = node;
        }

        public override string ToString() => node;
    }

    public sealed class FloatName : ParameterName
    {
        public FloatName(string node) : base(node) { }
    }

    public sealed class IntegerName : ParameterName
    {
        public IntegerName(string node) : base(node) { }
    }

    public sealed class BooleanName : ParameterName
    {
        public BooleanName(string node) : base(node) { }
    }

    public class EnumName : ParameterName
    {
        public EnumName(string node) : base(node) { }
    }

    /// <summary>
    /// The emulated devices: SMARTCAMERA_DEVICES holds Vendor:Name entries split by ';', e.g.
    /// "Basler:acA1300;MindVision:MV-SUA133;Dahua:A3600MG", read at each enumeration.
    /// </summary>
    public static class EmulatedDevices
    {
        public const string Variable = "SMARTCAMERA_DEVICES";
        private static readonly List<EmulatedCamera> known = new List<EmulatedCamera>();

        /// <summary>The plugged devices now listed, of one vendor, or of all when vendor is null.</summary>
        public static List<EmulatedCamera> Enumerate(string vendor = null)
        {
            var listed = new List<EmulatedCamera>();
            string text = Environment.GetEnvironmentVariable(Variable) ?? "";
            lock (known)
            {
                foreach (string entry in text.Split(';'))
                {
                    int colon = entry.IndexOf(':');
                    if (colon < 0) continue;
                    string entryVendor = entry.Substring(0, colon).Trim(), name = entry.Substring(colon + 1).Trim();
                    EmulatedCamera camera = known.Find(c => c.Vendor == entryVendor && c.Name == name);
                    if (camera == null)
                    {
                        camera = new EmulatedCamera(entryVendor, name, (known.Count + 1).ToString("D8"));
                        known.Add(camera);
                    }
                    if (camera.IsPlugged && !listed.Contains(camera) && (vendor == null || vendor == entryVendor))
                        listed.Add(camera);
                }
            }
            return listed;
        }

        /// <summary>
        /// Unplugs every device of that name: each SDK handle that has it open reports the loss its own
        /// way, and it is no longer listed.
        /// </summary>
        public static void Unplug(string name)
        {
            List<EmulatedCamera> hit;
            lock (known) hit = known.FindAll(c => c.Name == name);
            foreach (EmulatedCamera camera in hit) camera.Unplug();
        }
    }
}
