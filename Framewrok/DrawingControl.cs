/*
 * Suspends and resumes repainting of a WinForms control with the Win32 redraw message, and reads
 * the color of one screen pixel. SuspendDrawing and ResumeDrawing are meant to bracket a batch of
 * control changes. Both skip a hidden Panel in the same way, so a matched pair never leaves such a
 * panel half switched.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Windows.Forms;

namespace Framewrok
{
    class DrawingControl
    {
        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        public static extern int SendMessage(
        IntPtr hWnd,      // handle to destination window
        int wMsg,       // message
        bool wParam,     // first message parameter
        int lParam      // second message parameter
        );

        private const int WM_SETREDRAW = 11;

        public static void SuspendDrawing(Control parent)
        {
            // A hidden Panel is left alone, so its redraw flag is never changed by either method.
            if ((parent is Panel) && !parent.Visible)
            {
                return;
            }
            SendMessage(parent.Handle, WM_SETREDRAW, false, 0);
        }

        public static void ResumeDrawing(Control parent)
        {
            if ((parent is Panel) && !parent.Visible)
            {
                return;
            }
            SendMessage(parent.Handle, WM_SETREDRAW, true, 0);
            // Turning redraw back on does not repaint what changed while it was off, so an
            // explicit Refresh follows.
            parent.Refresh();
        }

        public static Color GetPixelColor(Point position)
        {
            using (Bitmap screenPixel = new Bitmap(1, 1))
            {
                using (Graphics gdest = Graphics.FromImage(screenPixel))
                {
                    // Copies the single pixel at the screen position into the origin of the 1x1
                    // bitmap, which is then read back.
                    gdest.CopyFromScreen(position, new Point(0, 0), new Size(1, 1));
                }
                return screenPixel.GetPixel(0, 0);
            }
        }
    }
}
