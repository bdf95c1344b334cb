/*
 * Adds an extension to Form that shows or hides the sunken edge of its MDI client area by toggling
 * the WS_EX_CLIENTEDGE extended style through user32. The style is read with GetWindowLong,
 * changed, written back with SetWindowLong, then SetWindowPos is called with frame-changed flags
 * so Windows redraws the border while size, position and z-order stay as they are.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Framewrok.Tools
{
    public static class MDI
    {
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        static extern int GetWindowLong(IntPtr hWnd, int nIndex);
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);
        [DllImport("user32.dll")]
        static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);

        const int GWL_EXSTYLE = -20;
        const int WS_EX_CLIENTEDGE = 0x200;
        const uint SWP_NOSIZE_NOMOVE_NOZORDER_FRAMECHANGED = 0x0001 | 0x0002 | 0x0004 | 0x0020;

        /// <summary>
        /// Shows or hides the sunken border of the form's MDI client area. True if it changed.
        /// </summary>
        public static bool SetBevel(this Form form, bool show)
        {
            // Only the first MdiClient among the form's direct controls is changed; a form without
            // one returns false.
            foreach (Control control in form.Controls)
            {
                MdiClient client = control as MdiClient;
                if (client == null)
                    continue;
                int style = GetWindowLong(client.Handle, GWL_EXSTYLE);
                // Example: style 0x200 with show false gives 0; with show true it stays 0x200.
                int newStyle = show ? style | WS_EX_CLIENTEDGE : style & ~WS_EX_CLIENTEDGE;
                // An unchanged style skips the write and redraw and reports false.
                if (style == newStyle)
                    return false;
                SetWindowLong(client.Handle, GWL_EXSTYLE, newStyle);
                SetWindowPos(client.Handle, IntPtr.Zero, 0, 0, 0, 0, SWP_NOSIZE_NOMOVE_NOZORDER_FRAMECHANGED);
                return true;
            }
            return false;
        }
    }
}
