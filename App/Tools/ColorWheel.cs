using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace App.Tools
{
    /// <summary>
    /// Round hue/saturation picker filling its bounds: the hue runs round the circle (red to the
    /// right, then counter-clockwise through yellow, green and blue) and the saturation grows from
    /// grey in the centre to the pure colour at the rim. The skin's cursor image marks the selected
    /// point. Only a click or a drag raises SelectedColorChanged; setting SelectedHSLColor from
    /// code moves the cursor silently, so an owner may set it from its own handler.
    /// </summary>
    public class ColorWheel : Control
    {
        public event EventHandler SelectedColorChanged;

        private Bitmap m_bmpCursor;
        private Bitmap m_bmpWheel = null;
        /// <summary>
        /// Never null: red until the user or the owner chooses another colour.
        /// </summary>
        private HSLColor m_selectedColor = new HSLColor(Color.Red);
        private bool m_bTracking = false;

        public ColorWheel(Bitmap cursor)
        {
            m_bmpCursor = cursor;
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer | ControlStyles.ResizeRedraw, true);
            UpdateStyles();
        }

        public HSLColor SelectedHSLColor
        {
            get { return m_selectedColor; }
            set
            {
                m_selectedColor = value;
                Invalidate();
            }
        }

        /// <summary>
        /// The wheel's circle in client coordinates.
        /// </summary>
        private Rectangle WheelRect
        {
            get
            {
                int size = Math.Min(ClientSize.Width, ClientSize.Height);
                return new Rectangle((ClientSize.Width - size) / 2, (ClientSize.Height - size) / 2, size, size);
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            // The control takes the shape of its circle, so the panel's skin shows round it and
            // only the circle takes clicks.
            if (m_bmpWheel != null)
            {
                m_bmpWheel.Dispose();
                m_bmpWheel = null;
            }
            Rectangle rect = WheelRect;
            if (rect.Width > 0)
            {
                GraphicsPath path = new GraphicsPath();
                path.AddEllipse(rect);
                Region = new Region(path);
            }
            base.OnSizeChanged(e);
        }

        /// <summary>
        /// Draws every pixel of the circle once, in the colour it stands for.
        /// </summary>
        private Bitmap CreateWheelBitmap(Rectangle rect)
        {
            Bitmap bmp = new Bitmap(rect.Width, rect.Height, PixelFormat.Format32bppArgb);
            double radius = rect.Width / 2.0;
            int[] pixels = new int[rect.Width * rect.Height];
            HSLColor hsl = new HSLColor(Color.Red);
            for (int y = 0; y < rect.Height; y++)
            {
                for (int x = 0; x < rect.Width; x++)
                {
                    double dx = x + 0.5 - radius;
                    double dy = radius - (y + 0.5);
                    double distance = Math.Sqrt(dx * dx + dy * dy);
                    if (distance > radius)
                        continue;
                    hsl.Hue = Math.Atan2(dy, dx) * 180 / Math.PI;
                    hsl.Saturation = distance / radius;
                    pixels[y * rect.Width + x] = hsl.Color.ToArgb();
                }
            }
            BitmapData data = bmp.LockBits(new Rectangle(0, 0, rect.Width, rect.Height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
            for (int y = 0; y < rect.Height; y++)
                Marshal.Copy(pixels, y * rect.Width, data.Scan0 + y * data.Stride, rect.Width);
            bmp.UnlockBits(data);
            return bmp;
        }

        /// <summary>
        /// Where the selected colour sits: the angle is its hue, the distance from the centre its
        /// saturation.
        /// </summary>
        private Point SelectedPoint
        {
            get
            {
                Rectangle rect = WheelRect;
                double radius = rect.Width / 2.0;
                double angle = m_selectedColor.Hue * Math.PI / 180;
                double distance = m_selectedColor.Saturation * radius;
                return new Point((int)Math.Round(rect.X + radius + Math.Cos(angle) * distance),
                                 (int)Math.Round(rect.Y + radius - Math.Sin(angle) * distance));
            }
        }

        /// <summary>
        /// Round the circle lies the parent's skin. It is drawn here from the parent's background
        /// image where the region does not hide the corners (Mono), and without asking the parent
        /// to paint into this control (Mono's GDI+ fails on that two parents deep).
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            if (Parent != null && Parent.BackgroundImage != null)
                e.Graphics.DrawImage(Parent.BackgroundImage, ClientRectangle, Bounds, GraphicsUnit.Pixel);
            else
                using (SolidBrush brush = new SolidBrush(BackColor))
                    e.Graphics.FillRectangle(brush, ClientRectangle);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Rectangle rect = WheelRect;
            if (rect.Width > 0)
            {
                if (m_bmpWheel == null)
                    m_bmpWheel = CreateWheelBitmap(rect);
                e.Graphics.DrawImageUnscaled(m_bmpWheel, rect.Location);

                Point pt = SelectedPoint;
                if (m_bmpCursor != null)
                    e.Graphics.DrawImage(m_bmpCursor, pt.X - m_bmpCursor.Width / 2, pt.Y - m_bmpCursor.Height / 2, m_bmpCursor.Width, m_bmpCursor.Height);
            }
            base.OnPaint(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                m_bTracking = true;
                SelectAt(e.Location);
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (m_bTracking && e.Button == MouseButtons.Left)
                SelectAt(e.Location);
            base.OnMouseMove(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            m_bTracking = false;
            base.OnMouseUp(e);
        }

        /// <summary>
        /// A point outside the circle while dragging picks the rim colour in that direction.
        /// </summary>
        private void SelectAt(Point pt)
        {
            Rectangle rect = WheelRect;
            double radius = rect.Width / 2.0;
            if (radius <= 0)
                return;
            double dx = pt.X - (rect.X + radius);
            double dy = (rect.Y + radius) - pt.Y;

            HSLColor color = new HSLColor(Color.Red);
            color.Hue = Math.Atan2(dy, dx) * 180 / Math.PI;
            color.Saturation = Math.Min(1.0, Math.Sqrt(dx * dx + dy * dy) / radius);
            m_selectedColor = color;
            Invalidate();

            if (SelectedColorChanged != null)
                SelectedColorChanged(this, EventArgs.Empty);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && m_bmpWheel != null)
            {
                m_bmpWheel.Dispose();
                m_bmpWheel = null;
            }
            base.Dispose(disposing);
        }
    }
}
