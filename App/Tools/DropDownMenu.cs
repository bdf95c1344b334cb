using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace App.Tools
{
    /// <summary>
    /// Flat list menu drawn in the given colours and font. Without a parent control it is a
    /// borderless top-level window, so Left and Top are screen coordinates and it can lie over any
    /// window; with a parent it is a child of that control. It shows ShowItemCount rows of
    /// itemHeight pixels (the wheel scrolls longer lists), each item's text indented by textIndent
    /// pixels, the row under the pointer highlighted. A click on a row selects it before Click is
    /// raised, so SelectedItemObj is the clicked item in the Click handler (null for a click below
    /// the last row).
    /// </summary>
    [System.ComponentModel.DesignerCategory("code")]
    public class DropDownMenu : Form
    {
        private readonly ArrayList items = new ArrayList();
        private int showItemCount = 0;
        private int selectedItemIndex = -1;
        private int iHoverIndex = -1;
        private int iTopIndex = 0;
        private int itemHeight;
        private int textIndent;

        private static readonly Color HoverBackColor = Color.FromArgb(22, 71, 65);

        public DropDownMenu(Rectangle rect, Color backColor, Color foreColor, Font font, int itemHeight, int textIndent)
        {
            Init(rect, backColor, foreColor, font, itemHeight, textIndent);
            TopLevel = true;
            TopMost = true;
            StartPosition = FormStartPosition.Manual;
            Location = rect.Location;
        }

        public DropDownMenu(Control parent, Rectangle rect, Color backColor, Color foreColor, Font font, int itemHeight, int textIndent)
        {
            Init(rect, backColor, foreColor, font, itemHeight, textIndent);
            TopLevel = false;
            Location = rect.Location;
            parent.Controls.Add(this);
            BringToFront();
        }

        private void Init(Rectangle rect, Color backColor, Color foreColor, Font font, int itemHeight, int textIndent)
        {
            this.itemHeight = itemHeight;
            this.textIndent = textIndent;

            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            UpdateStyles();
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            ControlBox = false;
            BackColor = backColor;
            ForeColor = foreColor;
            Font = font;
            Size = new Size(rect.Width, 0);
        }

        /// <summary>
        /// Shown without taking the focus from the window it drops down over.
        /// </summary>
        protected override bool ShowWithoutActivation
        {
            get { return true; }
        }

        /// <summary>
        /// The menu items; each is drawn with its ToString().
        /// </summary>
        public ArrayList Items
        {
            get { return items; }
        }

        /// <summary>
        /// Rows shown at once; the menu is that many rows high.
        /// </summary>
        public int ShowItemCount
        {
            get { return showItemCount; }
            set
            {
                showItemCount = value;
                iTopIndex = 0;
                ClientSize = new Size(ClientSize.Width, showItemCount * itemHeight);
                Invalidate();
            }
        }

        public int SelectedItemIndex
        {
            get { return selectedItemIndex; }
            set
            {
                selectedItemIndex = value;
                Invalidate();
            }
        }

        public object SelectedItemObj
        {
            get
            {
                if (selectedItemIndex < 0 || selectedItemIndex >= items.Count)
                    return null;
                return items[selectedItemIndex];
            }
        }

        /// <summary>
        /// Item index under a client point, or -1.
        /// </summary>
        private int IndexAt(Point pt)
        {
            if (pt.X < 0 || pt.X >= ClientSize.Width || pt.Y < 0)
                return -1;
            int index = iTopIndex + pt.Y / itemHeight;
            if (index >= items.Count || index >= iTopIndex + showItemCount)
                return -1;
            return index;
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            iHoverIndex = -1;
            base.OnVisibleChanged(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            using (SolidBrush back = new SolidBrush(BackColor))
                g.FillRectangle(back, ClientRectangle);

            using (SolidBrush hover = new SolidBrush(HoverBackColor))
            using (SolidBrush fore = new SolidBrush(ForeColor))
            {
                StringFormat format = new StringFormat();
                format.LineAlignment = StringAlignment.Center;
                format.Trimming = StringTrimming.EllipsisCharacter;
                format.FormatFlags = StringFormatFlags.NoWrap;

                for (int i = 0; i < showItemCount && iTopIndex + i < items.Count; i++)
                {
                    int index = iTopIndex + i;
                    Rectangle row = new Rectangle(0, i * itemHeight, ClientSize.Width, itemHeight);
                    if (index == iHoverIndex)
                        g.FillRectangle(hover, row);
                    RectangleF textRect = new RectangleF(row.X + textIndent, row.Y, row.Width - textIndent, row.Height);
                    g.DrawString(items[index].ToString(), Font, fore, textRect, format);
                }
            }
            base.OnPaint(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            int index = IndexAt(e.Location);
            if (index != iHoverIndex)
            {
                iHoverIndex = index;
                Invalidate();
            }
            base.OnMouseMove(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            iHoverIndex = -1;
            Invalidate();
            base.OnMouseLeave(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Selected here, so the Click that follows the button's release carries it.
            selectedItemIndex = IndexAt(e.Location);
            base.OnMouseDown(e);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            int maxTop = Math.Max(0, items.Count - showItemCount);
            iTopIndex = Math.Max(0, Math.Min(maxTop, iTopIndex - Math.Sign(e.Delta)));
            Invalidate();
            base.OnMouseWheel(e);
        }
    }
}
