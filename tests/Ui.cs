using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// The program's windows live on one thread, as they do under Application.Run: every test
    /// runs its steps there and pumps that thread's messages while it waits.
    /// </summary>
    static class Ui
    {
        static readonly BlockingCollection<Action> s_queue = new BlockingCollection<Action>();

        static Ui()
        {
            Thread thread = new Thread(() => { foreach (Action action in s_queue.GetConsumingEnumerable()) action(); });
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        public static void Run(Action action)
        {
            Exception error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                s_queue.Add(() => { try { action(); } catch (Exception e) { error = e; } finally { done.Set(); } });
                done.Wait();
            }
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
        }

        /// <summary>
        /// Answers the next dialog of type T that shows, from inside its own modal loop, as a user
        /// would; call it before the step that opens the dialog.
        /// </summary>
        public static void WhenShown<T>(Action<T> answer) where T : Form
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                foreach (Form form in Application.OpenForms)
                {
                    T dialog = form as T;
                    if (dialog != null && dialog.Visible)
                    {
                        timer.Stop();
                        timer.Dispose();
                        answer(dialog);
                        return;
                    }
                }
            };
            timer.Start();
        }

        /// <summary>
        /// Pumps messages until the condition holds; false after the timeout.
        /// </summary>
        public static bool Pump(Func<bool> condition, int timeoutMs = 10000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > timeoutMs)
                    return false;
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return true;
        }
    }

    /// <summary>
    /// The mouse and keyboard of the X display, driven through its XTest extension as a user's
    /// are: the X server picks the window under the pointer and the one with the focus.
    /// </summary>
    static class Input
    {
        [DllImport("libX11.so.6")]
        static extern IntPtr XOpenDisplay(IntPtr name);
        [DllImport("libX11.so.6")]
        static extern int XFlush(IntPtr display);
        [DllImport("libX11.so.6")]
        static extern byte XKeysymToKeycode(IntPtr display, IntPtr keysym);
        [DllImport("libXtst.so.6")]
        static extern int XTestFakeMotionEvent(IntPtr display, int screen, int x, int y, IntPtr delay);
        [DllImport("libXtst.so.6")]
        static extern int XTestFakeButtonEvent(IntPtr display, uint button, bool press, IntPtr delay);
        [DllImport("libXtst.so.6")]
        static extern int XTestFakeKeyEvent(IntPtr display, uint keycode, bool press, IntPtr delay);

        static readonly IntPtr s_display = XOpenDisplay(IntPtr.Zero);

        static void Sent(int waitMs)
        {
            XFlush(s_display);
            Ui.Pump(() => false, waitMs);
        }

        public static void MoveTo(Point screen)
        {
            XTestFakeMotionEvent(s_display, -1, screen.X, screen.Y, IntPtr.Zero);
            Sent(30);
        }

        public static void LeftButton(bool press)
        {
            XTestFakeButtonEvent(s_display, 1, press, IntPtr.Zero);
            Sent(30);
        }

        /// <summary>
        /// A letter or digit key (its virtual key is its keysym) pressed, held and released.
        /// </summary>
        public static void Key(int vk, int holdMs = 0)
        {
            uint code = XKeysymToKeycode(s_display, (IntPtr)vk);
            XTestFakeKeyEvent(s_display, code, true, IntPtr.Zero);
            Sent(holdMs + 30);
            XTestFakeKeyEvent(s_display, code, false, IntPtr.Zero);
            Sent(30);
        }
    }

    /// <summary>
    /// The simulated devices of the HidDevice stand-in: what it logged, and its control file.
    /// </summary>
    static class Device
    {
        public static readonly string Folder = Path.Combine(Path.GetTempPath(), "hidsim-" + Process.GetCurrentProcess().Id);
        public static readonly string Log = Path.Combine(Folder, "device.log");
        public static readonly string Control = Path.Combine(Folder, "control");

        /// <summary>
        /// Set before the stand-in is first called: the MK95 (slot 0) plugged in, ISO layout.
        /// </summary>
        public static void Setup()
        {
            // The test runner's domain has its base folder without the trailing separator that a
            // program's own domain has, and the program appends file names to it.
            string appBase = AppDomain.CurrentDomain.BaseDirectory;
            if (!appBase.EndsWith("/", StringComparison.Ordinal))
            {
                object setup = typeof(AppDomain).GetMethod("getSetup", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(AppDomain.CurrentDomain, null);
                ((AppDomainSetup)setup).ApplicationBase = appBase + "/";
            }
            Directory.CreateDirectory(Folder);
            // The program's settings and profiles go to a fresh folder (%APPDATA% under Mono), in
            // which the welcome dialog was seen already.
            string config = Path.Combine(Folder, "config");
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
            Directory.CreateDirectory(Path.Combine(config, "RALDARO Qontrol Panel"));
            File.WriteAllText(Path.Combine(config, "RALDARO Qontrol Panel", "use.ini"), "<?xml version=\"1.0\" encoding=\"utf-8\"?><USE><Welcome>True</Welcome></USE>");
            Environment.SetEnvironmentVariable("HIDSIM_DEVICES", "0");
            Environment.SetEnvironmentVariable("HIDSIM_LOG", Log);
            Environment.SetEnvironmentVariable("HIDSIM_CONTROL", Control);
        }

        public static void Send(string line)
        {
            File.AppendAllText(Control, line + "\n");
        }

        public static string[] Lines()
        {
            if (!File.Exists(Log))
                return new string[0];
            using (FileStream stream = new FileStream(Log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (StreamReader reader = new StreamReader(stream))
                return reader.ReadToEnd().Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
        }
    }
}
