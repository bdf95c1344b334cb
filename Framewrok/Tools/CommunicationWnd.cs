using System;
using System.Runtime.InteropServices;

namespace Framewrok.Tools
{
    /// <summary>
    /// Finds a window by class or caption and posts messages to it; also tells whether the
    /// updater's progress window is still up.
    /// </summary>
    public class CommunicationWnd
    {
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        static extern IntPtr FindWindow(string lpClassName, string lpWindowName);
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        static extern bool PostMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        private IntPtr m_hWnd = IntPtr.Zero;

        /// <summary>
        /// True when the window exists; it is kept for PostMessage.
        /// </summary>
        public bool FindWnd(string className, string windowName)
        {
            m_hWnd = FindWindow(className, windowName);
            return m_hWnd != IntPtr.Zero;
        }

        public bool PostMessage(uint msg, int wParam, int lParam)
        {
            if (m_hWnd == IntPtr.Zero)
                return false;
            return PostMessage(m_hWnd, msg, new IntPtr(wParam), new IntPtr(lParam));
        }

        /// <summary>
        /// True while the window of QUpdate.exe, the updater's progress window, is still open.
        /// </summary>
        public bool FindQupdate()
        {
            return FindWindow(null, "QUpdate") != IntPtr.Zero;
        }
    }
}
