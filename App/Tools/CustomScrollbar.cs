using System;
using System.Drawing;
using System.Windows.Forms;

namespace App.Tools
{
    /// <summary>
    /// Skinned vertical scroll bar for the macro name list: the up image at the top, the down image
    /// at the bottom and the middle image as the thumb between them. It adds itself to its parent
    /// at the given area. Value runs from Minimum to Maximum as the thumb goes from the top of its
    /// track to the bottom; the arrows move it by SmallChange, a click on the track by
    /// LargeChange, and dragging the thumb follows the pointer. Each move raises Scroll.
    /// The owner turns Value into the list's first row as Value / SmallChange rounded up, so before
    /// each move SmallChange is taken from the page's step count for this list
    /// (MacroPanel.CntNameList, the track length that stands for one row).
    /// </summary>
    public class CustomScrollbar : Control
    {
        public event EventHandler Scroll;

        private Bitmap m_bmpUp;
        private Bitmap m_bmpDown;
        private Bitmap m_bmpThumb;

        private int minimum = 0;
        private int maximum = 100;
        private int largeChange = 10;
        private int smallChange = 1;
        private int value = 0;

        private bool m_bDragThumb = false;
        /// <summary>
        /// Distance from the thumb's top to the point where it was grabbed.
        /// </summary>
        private int m_iGrabOffset = 0;

        public CustomScrollbar(Control parent, Rectangle area, Bitmap up, Bitmap down, Bitmap thumb)
        {
            m_bmpUp = up;
            m_bmpDown = down;
            m_bmpThumb = thumb;

            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            UpdateStyles();
            // The lists it scrolls are black.
            BackColor = Color.Black;

            Bounds = area;
            parent.Controls.Add(this);
            BringToFront();
        }

        public int Minimum
        {
            get { return minimum; }
            set { minimum = value; Invalidate(); }
        }

        public int Maximum
        {
            get { return maximum; }
            set { maximum = value; Invalidate(); }
        }

        public int LargeChange
        {
            get { return largeChange; }
            set { largeChange = value; }
        }

        public int SmallChange
        {
            get { return smallChange; }
            set { smallChange = value; }
        }

        public int Value
        {
            get { return value; }
            set
            {
                this.value = Math.Max(minimum, Math.Min(maximum, value));
                Invalidate();
            }
        }

        /// <summary>
        /// The track length one row of the list stands for; 0 while the list fits its page.
        /// </summary>
        protected virtual int RowStep
        {
            get { return App.MacroPanel.CntNameList; }
        }

        private int UpHeight
        {
            get { return m_bmpUp.Height; }
        }

        private int DownHeight
        {
            get { return m_bmpDown.Height; }
        }

        /// <summary>
        /// Pixels the thumb's top can travel between the two arrows.
        /// </summary>
        private int TrackLength
        {
            get { return Math.Max(0, Height - UpHeight - DownHeight - m_bmpThumb.Height); }
        }

        private int ThumbTop
        {
            get
            {
                int range = maximum - minimum;
                if (range <= 0)
                    return UpHeight;
                return UpHeight + (int)((long)(value - minimum) * TrackLength / range);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.DrawImage(m_bmpUp, (Width - m_bmpUp.Width) / 2, 0, m_bmpUp.Width, m_bmpUp.Height);
            g.DrawImage(m_bmpDown, (Width - m_bmpDown.Width) / 2, Height - m_bmpDown.Height, m_bmpDown.Width, m_bmpDown.Height);
            g.DrawImage(m_bmpThumb, (Width - m_bmpThumb.Width) / 2, ThumbTop, m_bmpThumb.Width, m_bmpThumb.Height);
            base.OnPaint(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && Enabled)
            {
                int step = RowStep;
                if (step > 0)
                    smallChange = step;

                int thumbTop = ThumbTop;
                if (e.Y < UpHeight)
                    MoveTo(value - smallChange);
                else if (e.Y >= Height - DownHeight)
                    MoveTo(value + smallChange);
                else if (e.Y < thumbTop)
                    MoveTo(value - largeChange);
                else if (e.Y >= thumbTop + m_bmpThumb.Height)
                    MoveTo(value + largeChange);
                else
                {
                    m_bDragThumb = true;
                    m_iGrabOffset = e.Y - thumbTop;
                }
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (m_bDragThumb && e.Button == MouseButtons.Left)
            {
                int track = TrackLength;
                if (track > 0)
                    MoveTo(minimum + (int)((long)(e.Y - m_iGrabOffset - UpHeight) * (maximum - minimum) / track));
            }
            base.OnMouseMove(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            m_bDragThumb = false;
            base.OnMouseUp(e);
        }

        private void MoveTo(int newValue)
        {
            int old = value;
            Value = newValue;
            if (value != old && Scroll != null)
                Scroll(this, EventArgs.Empty);
        }
    }
}
