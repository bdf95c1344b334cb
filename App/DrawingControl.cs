/*
 * Wraps Win32 and GDI+ calls: SuspendDrawing and ResumeDrawing pair up to turn a control's
 * repainting off and back on, and GetPixelColor samples one screen pixel.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace App
{
internal class DrawingControl
    {
        [DllImport("user32.dll")]
        public static extern int SendMessage(IntPtr hWnd, int wMsg, bool wParam, int lParam);

        private const int WM_SETREDRAW = 11;

        public static void SuspendDrawing(Control parent)
        {
            // Hidden panels are skipped here and in ResumeDrawing.
            if (!parent.Visible && parent is Panel) return;

            SendMessage(parent.Handle, WM_SETREDRAW, false, 0);
        }
        
        public static void ResumeDrawing(Control parent)
        {
            if (!parent.Visible && parent is Panel) return;

            SendMessage(parent.Handle, WM_SETREDRAW, true, 0);
            // Painting skipped while redraw was off is not replayed, so force a full repaint.
            parent.Refresh();
        }

        public static Color GetPixelColor(Point position)
        {
            using (Bitmap bitmap = new Bitmap(1, 1))
            {
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    // Copies one screen pixel into the bitmap's origin.
                    graphics.CopyFromScreen(position, new Point(0, 0), new Size(1, 1));
                }
                return bitmap.GetPixel(0, 0);
            };

        }
    }
}
