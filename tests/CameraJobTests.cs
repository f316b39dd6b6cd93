/*
 * Defines the camera behaviour every vendor class must share and runs it once for each derived
 * test class, which supplies only a vendor name and a constructor. Open plugs devices for that
 * vendor, takes the first name, creates a camera for it and asserts that it opens, so each test
 * starts from an open camera of its own. The facts cover exclusive opening, single grabs and their
 * effect on the trigger, continuous grabbing until stop, single mixed with start, connection loss
 * and Dispose. AssertSingleZeroDeliversOneFrame has no [Fact], so it runs only for vendors that
 * call it.
 */
using CameraEmulation;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using Xunit;

namespace SmartCamera.Tests
{
    /// <summary>The jobs every vendor's class does alike, run once for each vendor.</summary>
    public abstract class CameraJobTests<T> where T : ISmartCamera
    {
        protected abstract string Vendor { get; }

        protected abstract T Create(string name);

        /// <summary>
        /// name is handed back so a test can unplug the device or create a second instance for it.
        /// </summary>
        protected T Open(out string name)
        {
            name = Devices.Plug(Vendor)[0];
            T camera = Create(name);
            Assert.True(camera.open());
            return camera;
        }

        [Fact]
        public void OpenHoldsTheDeviceUntilClose()
        {
            using (T camera = Open(out string name))
            using (T second = Create(name))
            using (T unknown = Create("no-such-camera"))
            {
                Assert.True(camera.isOpen);
                // A second instance cannot open a device the first one holds, and neither can a
                // name that matches no device.
                Assert.False(second.open());
                Assert.False(unknown.open());
                Assert.True(camera.close());
                Assert.False(camera.isOpen);
                // Opening the second instance proves close released the device, not only that
                // isOpen turned false.
                Assert.True(second.open());
            }
        }

        [Fact]
        public void SingleGrabsAFrameOfTheSetSize()
        {
            using (T camera = Open(out _))
            {
                Assert.True(camera.width.SetValue(640));
                Assert.True(camera.height.SetValue(480));
                // single returns a frame of the set width and height and keeps that same Bitmap
                // object as bitmap.
                Bitmap frame = camera.single(1000);
                Assert.Equal(new Size(640, 480), frame.Size);
                Assert.Same(frame, camera.bitmap);
            }
        }

        [Fact]
        public void SingleSwitchesATriggerLeftOnToFreeRunning()
        {
            using (T camera = Open(out _))
            {
                // single turns a trigger left On to Off so a frame comes without a trigger, and
                // leaves it Off afterwards.
                Assert.True(camera.trigger.SetValue("On"));
                Assert.Equal("On", camera.trigger.GetValue());
                Assert.NotNull(camera.single(1000));
                Assert.Equal("Off", camera.trigger.GetValue());
            }
        }

        [Fact]
        public void StartDeliversFramesUntilStop()
        {
            using (T camera = Open(out _))
            {
                int frames = 0;
                camera.onImageGrabbed += (s, e) => Interlocked.Increment(ref frames);
                Assert.True(camera.start());
                Assert.True(Devices.WaitFor(() => frames >= 3));
                Assert.True(camera.isGrabbing);
                // Without a set width, frames are 1280 pixels wide.
                Assert.Equal(1280, camera.bitmap.Width);
                Assert.True(camera.stop());
                Assert.False(camera.isGrabbing);
                // Once stop returns no more frames may be counted; the 200 ms pause would catch a
                // late delivery.
                int stopped = frames;
                Thread.Sleep(200);
                Assert.Equal(stopped, frames);
            }
        }

        [Fact]
        public void StartAfterSingleDeliversEachFrameOnce()
        {
            using (T camera = Open(out _))
            {
                // Consecutive frames differ in their first pixel, so a frame delivered twice shows.
                var firstPixels = new List<Color>();
                // The handler reads camera.bitmap, so bitmap must already hold the frame being
                // announced; the lock is there because the handler runs on the grab thread.
                camera.onImageGrabbed += (s, e) => { lock (firstPixels) firstPixels.Add(camera.bitmap.GetPixel(0, 0)); };
                Assert.True(camera.start());
                // single while grabbing takes the frame for itself, and the second start must go
                // on without handing that frame out again.
                Assert.NotNull(camera.single(1000));
                Assert.True(camera.start());
                Assert.True(Devices.WaitFor(() => firstPixels.Count >= 4));
                Assert.True(camera.stop());
                // Two equal neighbouring pixels would mean one frame was delivered twice.
                for (int i = 1; i < firstPixels.Count; i++) Assert.NotEqual(firstPixels[i - 1], firstPixels[i]);

                // start() while the one-frame grab of single(0) still runs.
                camera.single(0);
                // Frames from the first run stay in the list, so only growth by three from here is
                // checked.
                int before = firstPixels.Count;
                Assert.True(camera.start());
                Assert.True(Devices.WaitFor(() => firstPixels.Count >= before + 3));
            }
        }

        /// <summary>Basler and Dahua: single(0) after start() grabs one frame, which comes through onImageGrabbed.</summary>
        protected void AssertSingleZeroDeliversOneFrame()
        {
            using (T camera = Open(out _))
            {
                int frames = 0;
                camera.onImageGrabbed += (s, e) => Interlocked.Increment(ref frames);
                Assert.True(camera.start());
                // single(0) returns null at once: it starts a one-frame grab instead of waiting
                // for the frame.
                Assert.Null(camera.single(0));
                int before = frames;
                // The one-frame grab delivers its frame, then ends by itself.
                Assert.True(Devices.WaitFor(() => frames > before && !camera.isGrabbing));
                int after = frames;
                // Nothing arrives after the one frame, so the continuous grab begun by start is
                // not resumed.
                Thread.Sleep(200);
                Assert.Equal(after, frames);
            }
        }

        [Fact]
        public void UnpluggingRaisesConnectLost()
        {
            using (T camera = Open(out string name))
            {
                bool lost = false;
                camera.onConnectLost += (s, e) => lost = true;
                Assert.True(camera.start());
                // onConnectLost is raised before Unplug returns, since lost is checked without
                // waiting; grabbing stops and the name leaves the camera list.
                EmulatedDevices.Unplug(name);
                Assert.True(lost);
                Assert.False(camera.isGrabbing);
                Assert.DoesNotContain(name, SmartDevice.GetCameraNames());
            }
        }

        [Fact]
        public void DisposeStopsAndReleasesTheDevice()
        {
            T camera = Open(out string name);
            int frames = 0;
            camera.onImageGrabbed += (s, e) => Interlocked.Increment(ref frames);
            Assert.True(camera.start());
            // Dispose without stop must still end grabbing and free the device, so frames stop and
            // a new instance can open it.
            camera.Dispose();
            int disposed = frames;
            Thread.Sleep(200);
            Assert.Equal(disposed, frames);
            Assert.Null(camera.single());
            using (T next = Create(name))
            {
                Assert.True(next.open());
            }
        }
    }
}
