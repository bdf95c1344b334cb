using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace App.Tools
{
    /// <summary>
    /// Keyboard recording for the macro page, and the names of the key codes a macro holds.
    /// While a recording runs, every key pressed or released is posted to the recording window as
    /// WM_USER_KBREC (0x040A) with the virtual key in wParam and the low-level hook flags in lParam
    /// (1 = extended key, 0x80 = key up), as MacroPanel.MacroRecord.WndProc reads them. Left and
    /// right Shift, Ctrl and Alt arrive as their own keys (VK_LSHIFT 0xA0 and so on), as a
    /// low-level hook reports them.
    /// There is no global low-level keyboard hook on Mono, so the keys are taken from this
    /// process's message loop by a message filter (Application.AddMessageFilter) on the UI thread:
    /// only keys typed while this program has the focus are recorded, on Windows as on Mono.
    /// While a recording runs the keys belong to it: the filter takes them, so they do not also
    /// act on the focused control (such as the macro list's type-ahead).
    /// </summary>
    public static class KBHook
    {
        public class RecordEvent
        {
            public enum RECORD_SOURCE
            {
                MACRO_RECORD,
            }

            public readonly RECORD_SOURCE source;
            /// <summary>
            /// The recorder that asked.
            /// </summary>
            public readonly object owner;
            /// <summary>
            /// True starts recording into hWnd, false ends it.
            /// </summary>
            public readonly bool bStart;
            public readonly IntPtr hWnd;

            public RecordEvent(RECORD_SOURCE source, object owner, bool start, IntPtr hWnd)
            {
                this.source = source;
                this.owner = owner;
                this.bStart = start;
                this.hWnd = hWnd;
            }
        }

        private const int WM_KEYDOWN = 0x0100;
        private const int WM_KEYUP = 0x0101;
        private const int WM_SYSKEYDOWN = 0x0104;
        private const int WM_SYSKEYUP = 0x0105;
        public const uint WM_USER_KBREC = 0x040A;
        private const int LLKHF_EXTENDED = 0x01;
        private const int LLKHF_UP = 0x80;

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        static extern bool PostMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        private static readonly KeyFilter m_filter = new KeyFilter();
        private static bool bRecording = false;

        /// <summary>
        /// Starting points the keys at the event's window; the last recorder started gets them
        /// (the key-code editor takes them over from the step list this way). Ending stops the
        /// recording whoever asks.
        /// </summary>
        public static void StartRecord(RecordEvent revent)
        {
            if (revent.bStart)
            {
                m_filter.hWnd = revent.hWnd;
                if (!bRecording)
                {
                    Application.AddMessageFilter(m_filter);
                    bRecording = true;
                }
            }
            else if (bRecording)
            {
                Application.RemoveMessageFilter(m_filter);
                bRecording = false;
                m_filter.hWnd = IntPtr.Zero;
            }
        }

        private class KeyFilter : IMessageFilter
        {
            public IntPtr hWnd = IntPtr.Zero;

            /// <summary>
            /// Mono runs on X: where Windows has the scan code it puts the X key code, and it
            /// marks keys as extended by its own rules. There the X key codes decide.
            /// </summary>
            private static readonly bool bMono = Type.GetType("Mono.Runtime") != null;
            /// <summary>
            /// X key codes (evdev) of the keys Windows marks as extended: Num Lock, Num Enter,
            /// right Ctrl, Num /, Print Screen, right Alt, the block above the arrows, the arrows,
            /// the Windows keys and Menu.
            /// </summary>
            private static readonly HashSet<int> xExtended = new HashSet<int> { 77, 104, 105, 106, 107, 108, 110, 111, 112, 113, 114, 115, 116, 117, 118, 119, 133, 134, 135 };
            private const int XKEY_RSHIFT = 62;
            private const int SCAN_RSHIFT = 0x36;

            public bool PreFilterMessage(ref Message m)
            {
                if (m.Msg == WM_KEYDOWN || m.Msg == WM_KEYUP || m.Msg == WM_SYSKEYDOWN || m.Msg == WM_SYSKEYUP)
                {
                    long lParam = (long)m.LParam;
                    int scan = (int)(lParam >> 16) & 0xFF;
                    bool bExtended = bMono ? xExtended.Contains(scan) : ((lParam >> 24) & 1) != 0;
                    bool bUp = (m.Msg == WM_KEYUP || m.Msg == WM_SYSKEYUP);

                    int vk = (int)m.WParam & 0xFF;
                    if (vk == (int)Keys.ShiftKey)
                        vk = (scan == (bMono ? XKEY_RSHIFT : SCAN_RSHIFT)) ? (int)Keys.RShiftKey : (int)Keys.LShiftKey;
                    else if (vk == (int)Keys.ControlKey)
                        vk = bExtended ? (int)Keys.RControlKey : (int)Keys.LControlKey;
                    else if (vk == (int)Keys.Menu)
                        vk = bExtended ? (int)Keys.RMenu : (int)Keys.LMenu;

                    int flags = (bExtended ? LLKHF_EXTENDED : 0) | (bUp ? LLKHF_UP : 0);
                    PostMessage(hWnd, WM_USER_KBREC, (IntPtr)vk, (IntPtr)flags);
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Names of the keys that are not a letter, a digit or a function key. 240 to 245 are the
        /// mouse codes of a macro step and 253 is the numeric keypad's Enter.
        /// </summary>
        private static readonly Dictionary<int, string> keyNames = new Dictionary<int, string>
        {
            { 0x03, "Break" }, { 0x08, "Backspace" }, { 0x09, "Tab" }, { 0x0C, "Clear" }, { 0x0D, "Enter" },
            { 0x10, "Shift" }, { 0x11, "Ctrl" }, { 0x12, "Alt" }, { 0x13, "Pause" }, { 0x14, "Caps Lock" },
            { 0x1B, "Esc" }, { 0x20, "Space" }, { 0x21, "Page Up" }, { 0x22, "Page Down" }, { 0x23, "End" },
            { 0x24, "Home" }, { 0x25, "Left" }, { 0x26, "Up" }, { 0x27, "Right" }, { 0x28, "Down" },
            { 0x2C, "Print Screen" }, { 0x2D, "Insert" }, { 0x2E, "Delete" },
            { 0x5B, "Left Win" }, { 0x5C, "Right Win" }, { 0x5D, "Menu" },
            { 0x6A, "Num *" }, { 0x6B, "Num +" }, { 0x6C, "Num Enter" }, { 0x6D, "Num -" }, { 0x6E, "Num ." },
            { 0x6F, "Num /" }, { 0x90, "Num Lock" }, { 0x91, "Scroll Lock" },
            { 0xA0, "Left Shift" }, { 0xA1, "Right Shift" }, { 0xA2, "Left Ctrl" }, { 0xA3, "Right Ctrl" },
            { 0xA4, "Left Alt" }, { 0xA5, "Right Alt" },
            { 0xA6, "Browser Back" }, { 0xA7, "Browser Forward" }, { 0xA8, "Browser Refresh" }, { 0xA9, "Browser Stop" },
            { 0xAA, "Browser Search" }, { 0xAB, "Browser Favorites" }, { 0xAC, "Browser Home" },
            { 0xAD, "Mute" }, { 0xAE, "Volume Down" }, { 0xAF, "Volume Up" }, { 0xB0, "Next Track" },
            { 0xB1, "Previous Track" }, { 0xB2, "Stop" }, { 0xB3, "Play/Pause" }, { 0xB4, "Mail" },
            { 0xB5, "Media" }, { 0xB6, "App 1" }, { 0xB7, "App 2" },
            { 0xBA, ";" }, { 0xBB, "=" }, { 0xBC, "," }, { 0xBD, "-" }, { 0xBE, "." }, { 0xBF, "/" }, { 0xC0, "`" },
            { 0xDB, "[" }, { 0xDC, "\\" }, { 0xDD, "]" }, { 0xDE, "'" }, { 0xE2, "\\" },
            { 0xF0, "Left Button" }, { 0xF1, "Right Button" }, { 0xF2, "Middle Button" }, { 0xF3, "Wheel" },
            { 0xF4, "Back Button" }, { 0xF5, "Forward Button" }, { 0xFD, "Num Enter" },
        };

        /// <summary>
        /// Display text of a macro key code: a virtual key, or one of the macro's own codes.
        /// </summary>
        public static string GetKeyName(byte vk)
        {
            if ((vk >= 0x30 && vk <= 0x39) || (vk >= 0x41 && vk <= 0x5A))
                return ((char)vk).ToString();
            if (vk >= 0x60 && vk <= 0x69)
                return "Num " + (vk - 0x60).ToString();
            if (vk >= 0x70 && vk <= 0x87)
                return "F" + (vk - 0x6F).ToString();

            string name;
            if (keyNames.TryGetValue(vk, out name))
                return name;
            return ((Keys)vk).ToString();
        }
    }
}
