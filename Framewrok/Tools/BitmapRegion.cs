using System.Drawing;
using System.Drawing.Imaging;
using System.Reflection;
using System.Windows.Forms;

namespace Framewrok.Tools
{
    /// <summary>
    /// Gives a control the shape of a bitmap.
    /// </summary>
    public static class BitmapRegion
    {
        /// <summary>
        /// The control is sized to the bitmap and shows it as its background; a form also loses
        /// its border.
        /// </summary>
        public static void CreateControlRegion(Control control, Bitmap bitmap)
        {
            CreateControlRegion(control, bitmap, bitmap);
        }

        /// <summary>
        /// The shape is the opaque pixels of the mask. Windows lets the mouse through a control
        /// outside its shape to the window beneath; Mono's X11 windows have no shape, so there a
        /// move outside it is handed on to the parent (the frame's drag over a docked UI).
        /// </summary>
        public static void CreateControlRegion(Control control, Bitmap bitmap, Bitmap mask)
        {
            if (bitmap == null)
                return;
            Form form = control as Form;
            if (form != null)
                form.FormBorderStyle = FormBorderStyle.None;
            control.BackgroundImage = bitmap;
            control.ClientSize = bitmap.Size;
            control.Region = GetRegion(mask ?? bitmap);
            control.MouseMove -= PassOnOutside;
            control.MouseMove += PassOnOutside;
        }

        static readonly MethodInfo s_onMouseMove = typeof(Control).GetMethod("OnMouseMove", BindingFlags.NonPublic | BindingFlags.Instance);

        static void PassOnOutside(object sender, MouseEventArgs e)
        {
            Control control = (Control)sender;
            if (control.Parent == null || control.Region == null || control.Region.IsVisible(e.Location))
                return;
            Point p = control.Parent.PointToClient(control.PointToScreen(e.Location));
            s_onMouseMove.Invoke(control.Parent, new object[] { new MouseEventArgs(e.Button, e.Clicks, p.X, p.Y, e.Delta) });
        }

        static Region GetRegion(Bitmap mask)
        {
            Region region = new Region(Rectangle.Empty);
            BitmapData data = mask.LockBits(new Rectangle(Point.Empty, mask.Size), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            try
            {
                int[] row = new int[mask.Width];
                for (int y = 0; y < mask.Height; y++)
                {
                    System.Runtime.InteropServices.Marshal.Copy(data.Scan0 + y * data.Stride, row, 0, mask.Width);
                    int x = 0;
                    while (x < mask.Width)
                    {
                        while (x < mask.Width && (row[x] >> 24) == 0)
                            x++;
                        int start = x;
                        while (x < mask.Width && (row[x] >> 24) != 0)
                            x++;
                        if (x > start)
                            region.Union(new Rectangle(start, y, x - start, 1));
                    }
                }
            }
            finally
            {
                mask.UnlockBits(data);
            }
            return region;
        }
    }
}
