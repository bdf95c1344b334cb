/*
 * An owner-drawn, borderless list of macro names with a hidden TextBox that serves as an in-place
 * rename editor, and a record/stop toggle on the selected row. Double-click or AddEdit places and
 * shows the editor over a row. Enter or EndEdit hides it, reselects the stored index and calls
 * callbackEventChanged, while Escape only hides it. DrawItem stores the toggle's rectangle in
 * rectRec, which MouseDown tests. Key-assign mode, read through GetKeyassign, decides which rows
 * can be renamed and which row gets the toggle.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

namespace App
{
    public class MacroNameListBox : ListBox
    {
        public SolidBrush FontColor;
        /// <summary>
        /// BmpIcon, BmpRec and BmpStop are not set here and DrawItem uses them directly, so they
        /// must be assigned before any row is drawn.
        /// </summary>
        public Bitmap BmpIcon { get; set; }
        public Bitmap BmpRec { get; set; }
        public Bitmap BmpStop { get; set; }
        public Rectangle rectRec;
        public bool bRec { get; set; }
        static private bool bKeyassign;
        /// <summary>
        /// Copies MacroPanel.bKeyassign into the static field on every read, so the value is always
        /// current; the field is read nowhere else.
        /// </summary>
        public static bool GetKeyassign
        {
            get
            {
                bKeyassign = MacroPanel.bKeyassign;
                return bKeyassign;
            }
        }

        public event EventHandler RecStatus = null;
        /// <summary>
        /// The editor is added to the parent, not to the list, so the Bounds set on it are in the
        /// parent's coordinates.
        /// </summary>
        public TextBox m_Edit = new TextBox();
        public delegate void CallbackEventChanged();
        public CallbackEventChanged callbackEventChanged = null;

        bool badd = false;
        bool bedit = false;
        /// <summary>
        /// Row being edited; EndEditDelay reselects it when the edit is committed.
        /// </summary>
        int iIndex = -1;
        public MacroNameListBox(Control AParent, Rectangle AArea)
        {
            this.m_Edit.AutoSize = false;
            this.m_Edit.Visible = false;
            this.m_Edit.KeyPress += new KeyPressEventHandler(keyPressEventHandler);
            this.m_Edit.MaxLength = 6;
            AParent.Controls.Add(this.m_Edit);

            this.BackColor = Color.Black;
            BorderStyle = BorderStyle.None;
            DrawMode = DrawMode.OwnerDrawFixed;
            Font = new Font(Struct.Commdefines.FontGOTHIC, 11);
            ForeColor = Color.White;
            Margin = new Padding(0);
            Left = AArea.Left;
            Top = AArea.Top;
            Width = AArea.Width;
            Height = AArea.Height;

            ItemHeight = 22;

            this.DrawItem += new DrawItemEventHandler(listBox_DrawItem);
            this.MouseDown += MacroNameListBox_MouseDown;
            this.MouseDoubleClick += MacroNameListBox_MouseDoubleClick;
            AParent.Controls.Add(this);

            this.FontColor = new SolidBrush(Color.FromArgb(0, 253, 250));
        }

        private void MacroNameListBox_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Renaming works only outside key-assign mode, and never for row 0 or when nothing is
            // selected.
            if (!GetKeyassign)
            {
                bedit = true;
                iIndex = this.SelectedIndex;
                if (iIndex < 0)    return;
                Rectangle rc = this.GetItemRectangle(iIndex);

                if (iIndex == 0)    return;

                // The item rectangle is shifted by fixed offsets chosen by CurrentResolution; e.g.
                // row 2 with height 22 at Y 44 ends up at Y 44 + 22 + 8 = 74 on the true branch.
                if (Struct.Commdefines.CurrentResolution)
                {
                    rc.X += 153;
                    rc.Y += rc.Height + 8;
                    rc.Width -= 37;
                }
                else
                {
                    rc.X += 128;
                    rc.Y += rc.Height + 5;
                    rc.Width -= 37;
                }
                m_Edit.Height = rc.Height;
                m_Edit.Bounds = rc;
                m_Edit.Text = this.SelectedItem.ToString();
                m_Edit.Visible = true;
                m_Edit.Focus();
                m_Edit.SelectAll();
            }
        }

        public void EndEdit()
        {
            EndEditDelay();
        }

        void keyPressEventHandler(object sender, KeyPressEventArgs e)
        {
            if (m_Edit == sender)
            {
                // Enter commits through EndEditDelay; Escape (27) only hides the editor, so the
                // callback is not raised.
                if (e.KeyChar == '\r')
                {
                    EndEditDelay();
                }

                if (e.KeyChar == 27)
                {
                    m_Edit.Visible = false;
                }
            }
        }

        public void EndEditDelay()
        {
            // Acts only while the editor is showing, so a repeated call or a call after Escape
            // does nothing.
            if (m_Edit.Visible)
            {
                m_Edit.Visible = false;
                this.SelectedIndex = iIndex;
                if (callbackEventChanged != null)    callbackEventChanged();
            }
        }

        /// <summary>
        /// Unlike double-click, this skips the key-assign and row 0 checks; index must be a valid
        /// row, because GetItemRectangle rejects any other.
        /// </summary>
        public void AddEdit(string name, int index)
        {
            badd = true;
            iIndex = index;

            Rectangle rc = this.GetItemRectangle(index);

            if (Struct.Commdefines.CurrentResolution)
            {
                rc.X += 153;
                rc.Y += rc.Height + 8;
                rc.Width -= 37;
            }
            else
            {
                rc.X += 128;
                rc.Y += rc.Height + 5;
                rc.Width -= 37;
            }
            m_Edit.Height = rc.Height;
            m_Edit.Bounds = rc;

            m_Edit.Text = name;
            m_Edit.Visible = true;
            m_Edit.Focus();
            this.m_Edit.SelectAll();
        }

        /// <summary>
        /// rectRec holds the toggle area from the last drawn selected row, empty once that row is
        /// drawn without it; a click there flips recording and redraws.
        /// </summary>
        private void MacroNameListBox_MouseDown(object sender, MouseEventArgs e)
        {
            if (rectRec.Contains(e.Location))
            {
                // Refresh redraws the selected row with BmpStop or BmpRec before RecStatus
                // listeners run.
                if (bRec)   bRec = false;
                else        bRec = true;
                Refresh();
                if (RecStatus != null)
                    RecStatus(this, new EventArgs());
            }
        }

        void listBox_DrawItem(object sender, DrawItemEventArgs e)
        {
            ListBox lb = sender as ListBox;

            if (lb != null)
            {
                if (e.Index < 0)  
                    return;
                // A row drawn over the last toggle area takes it away; the selected row below
                // sets it again where it draws the toggle.
                if (e.Bounds.Contains(rectRec.Location))
                    rectRec = Rectangle.Empty;

                if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
                {
                    // Clearing the Selected bit and using a black background stops the default
                    // highlight; the row is filled with a custom dark colour instead.
                    e = new DrawItemEventArgs(e.Graphics, e.Font, e.Bounds, e.Index, e.State ^ DrawItemState.Selected, e.ForeColor, Color.Black);

                    using (SolidBrush brush = new SolidBrush(Color.FromArgb(22, 71, 65)))
                        e.Graphics.FillRectangle(brush, new Rectangle(e.Bounds.X, e.Bounds.Y, e.Bounds.Width, e.Bounds.Height));
                    // Outside key-assign mode every selected row except row 0 gets the toggle; in
                    // key-assign mode only row 1 does.
                    if ((!GetKeyassign && e.Index != 0) || 
                        (GetKeyassign && e.Index == 1))
                    {
                        // The toggle sits 10 pixels in from the row's right edge; e.g. a row at X
                        // 0 with width 200 and a 24-pixel bitmap puts it at X 166.
                        rectRec = new Rectangle(e.Bounds.X + e.Bounds.Width - BmpRec.Width - 10, e.Bounds.Y + 1, BmpRec.Width, BmpRec.Height);
                        if (bRec)
                        {
                            e.Graphics.DrawImage(BmpStop, rectRec);
                        }
                        else
                        {
                            e.Graphics.DrawImage(BmpRec, rectRec);
                        }
                    }
                }
                else
                {
                    e.DrawBackground();
                }
                Rectangle rect = new Rectangle(e.Bounds.X + 10, e.Bounds.Y + 4, BmpIcon.Width, BmpIcon.Height);
                e.Graphics.DrawImage(BmpIcon, rect);
                // The text starts 10 pixels past the icon and keeps the full row width.
                rect = new Rectangle(e.Bounds.X + BmpIcon.Width + 20, e.Bounds.Y, e.Bounds.Width, e.Bounds.Height);
                e.Graphics.DrawString(lb.Items[e.Index].ToString(), e.Font, FontColor, rect, StringFormat.GenericDefault);
            }
            e.DrawFocusRectangle();
        }

        protected override void WndProc(ref Message m)
        {
            // Hides both scrollbars before each message is handled, so they stay hidden even when
            // the items overflow.
            ShowScrollBar(this.Handle, SB_BOTH, 0);
            base.WndProc(ref m);
        }

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern int ShowScrollBar(IntPtr hWnd, int wBar, int bShow);
        private const int SB_BOTH = 3;
    }
};
