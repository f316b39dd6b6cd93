using CameraEmulation;
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// The emulated devices come from one environment variable, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SmartCamera.Tests
{
    /// <summary>
    /// Lists emulated cameras for a test. A device keeps its state for the life of the process, so
    /// each test takes devices of new names.
    /// </summary>
    internal static class Devices
    {
        private static int count;

        /// <summary>Lists one new device of each vendor given, and returns their names in that order.</summary>
        public static string[] Plug(params string[] vendors)
        {
            string[] names = vendors.Select(v => v.Replace(" ", "") + "-" + Interlocked.Increment(ref count)).ToArray();
            List(string.Join(";", vendors.Select((v, i) => v + ":" + names[i])));
            return names;
        }

        public static void List(string entries) => Environment.SetEnvironmentVariable(EmulatedDevices.Variable, entries);

        /// <summary>The listed device of that name, to look at its state from the device's side.</summary>
        public static EmulatedCamera Device(string name) => EmulatedDevices.Enumerate().Single(d => d.Name == name);

        public static bool WaitFor(Func<bool> condition, int timeoutMs = 3000)
        {
            var until = DateTime.Now.AddMilliseconds(timeoutMs);
            while (!condition())
            {
                if (DateTime.Now > until) return false;
                Thread.Sleep(10);
            }
            return true;
        }
    }

    /// <summary>Answers the forms a test opens, from a timer that runs inside their modal loops.</summary>
    internal static class Ui
    {
        public static void WhenShown(Func<Form, bool> match, Action<Form> act)
        {
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += delegate
            {
                Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && match(f));
                if (form == null) return;
                timer.Stop();
                timer.Dispose();
                act(form);
            };
            timer.Start();
        }

        /// <summary>Answers the next message box captioned caption, and returns its text once answered.</summary>
        public static Func<string> AnswerMessageBox(string caption, DialogResult answer)
        {
            string text = null;
            WhenShown(f => f.GetType().Name == "MessageBoxForm" && f.Text == caption, f =>
            {
                // Mono draws the message itself and keeps it in this field.
                text = (string)f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);
                f.DialogResult = answer;
            });
            return () => text;
        }

        public static T Find<T>(Control parent, Func<T, bool> match = null) where T : Control
        {
            return All(parent).OfType<T>().FirstOrDefault(c => match == null || match(c));
        }

        public static Control[] All(Control parent)
        {
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c))).ToArray();
        }
    }
}
