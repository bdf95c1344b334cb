/*
 * A user control that shows one of several background bitmaps and text colors depending on whether
 * it is disabled, selected, pressed or hovered, with an optional icon and a child label for its
 * text. InitBtn reads the button's rectangle, font and color from an XML node named in a shared
 * ButtonInfo. It cuts each state image out of that info's full-size bitmaps, hooks the caller's
 * handlers and adds the button to its parent. The mouse overrides swap BackgroundImage and
 * ForeColor on each event, and the label forwards its own mouse events to them. IsDisabled and
 * IsSelected re-run OnMouseLeave(null) to redraw the resting state.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Xml;

namespace Framewrok.Tools
{
    public class BitmapBtn : System.Windows.Forms.UserControl
    {
        #region 自定義事件處理
        /// <summary>
        /// Handlers taken from ButtonInfo in InitBtn; clickCallback is also used by IsDisabled to
        /// detach and reattach the click handler.
        /// </summary>
        private MouseEventHandler clickCallback = null;
        private DragEventHandler dragEnterCallback = null;
        private DragEventHandler dragDropCallback = null;
        private MouseEventHandler mouseDownCallback = null;
        private MouseEventHandler mouseMoveCallback = null;
        private MouseEventHandler mouseDoubleClickCallback = null;
        #endregion

        #region 儲存圖片
        //按鈕Disable
        private Bitmap bmpDisable = null;
        //一般按鈕
        private Bitmap bmpNormal = null;
        //滑鼠按下時
        private Bitmap bmpMouseDown = null;
        //滑鼠滑過時
        private Bitmap bmpMouseOver = null;
        //單選狀態時
        private Bitmap bmpSelected = null;
        //單選狀態時滑鼠在上時
        private Bitmap bmpSelectedOver = null;
        //按鈕背景顏色
        private Color backColorNormal;
        //按鈕文字Disable
        private Color foreColorDisable;
        //按鈕文字一般狀態
        private Color foreColorNormal;
        //按鈕文字滑鼠按下時
        private Color foreColorMouseDown;
        //按鈕文字滑鼠滑過時
        private Color foreColorMouseOver;
        //按鈕文字單選狀態時
        private Color foreColorSelected;
        //是否DISABLE
        private bool isDisabled = false;
        //單選狀態變數
        private bool isSelected = false;
        #endregion

        //顯示文字
        protected CumstomLabel textLabel = new CumstomLabel();

        //顯示圖片
        private Bitmap bmpIcon = null;
        //顯示文字
        private Bitmap bmpLabelDis = null;

        public override string Text
        {
            get
            {
                return this.textLabel.Text;
            }
            set
            {
                textLabel.Text = value;
                // The label is hidden while the text is empty, so a button without text shows only
                // its images.
                textLabel.Visible = (textLabel.Text.Length > 0);
            }
        }

        public override Color ForeColor
        {
            // The label paints the text, so the getter reads the label's color; the setter also
            // updates the base so the two stay equal.
            get
            {
                return textLabel.ForeColor;
            }
            set
            {
                textLabel.ForeColor = value;
                base.ForeColor = value;
            }
        }

        /// <summary>
        /// Remembered so that re-enabling the button through IsDisabled restores this cursor
        /// instead of the hand.
        /// </summary>
        private Cursor usedCursor = null;
        public Cursor UsedCursor
        {
            get
            {
                return usedCursor;
            }
            set
            {
                usedCursor = value;
                base.Cursor = value;
            }
        }

        protected override void OnClick(EventArgs e)
        {
            // Click is dropped while disabled. The ButtonInfo click callback hangs on MouseUp
            // instead, and IsDisabled detaches it there.
            if (!isDisabled)
            {
                base.OnClick(e);
            }
        }

        private bool isLabel = false;

        public bool IsLabel
        {
            set
            {
                // A label-style button keeps the arrow cursor; setting false leaves the cursor as
                // it is until IsDisabled is set to false.
                if (value)
                    this.Cursor = Cursors.Default;
                isLabel = value;
            }
            get
            {
                return isLabel;
            }
        }

        public ContentAlignment TextAlign
        {
            get
            {
                return textLabel.TextAlign;
            }
            set
            {
                textLabel.TextAlign = value;
            }
        }

        /// <summary>
        /// Each flag is set by its matching color setter, and the mouse handlers switch ForeColor
        /// to a state color only when that state's flag is on. No setter raises
        /// HaveForeColorMouseOver; the constructor turns it on, which makes hover recoloring active
        /// on every button.
        /// </summary>
        private bool HaveForeColorDisable = false;
        private bool HaveForeColorMouseDown = false;
        private bool HaveForeColorMouseOver = false;
        private bool HaveForeColorSelected = false;

        public virtual bool IsDisabled
        {
            set
            {
                if (isDisabled != value)
                {
                    isDisabled = value;
                    // OnMouseLeave(null) redraws the resting image and color for the new state
                    // without raising the MouseLeave event; it runs only when the value really
                    // changes.
                    this.OnMouseLeave(null);
                }
                if (isDisabled)
                {
                    // With the handler removed, MouseUp no longer reaches the click callback while
                    // disabled.
                    this.MouseUp -= clickCallback;
                    if (!IsLabel)
                    {
                        this.Cursor = Cursors.Default;
                    }
                }
                else
                {
                    // Removing before adding keeps exactly one subscription, even when false is
                    // set again and again or after InitBtn has already attached the handler.
                    this.MouseUp -= clickCallback;
                    this.MouseUp += clickCallback;
                    if (!IsLabel)
                    {
                        if(usedCursor != null)
                            this.Cursor = usedCursor;
                        else
                            this.Cursor = Cursors.Hand;
                    }
                }
            }
            get
            {
                return isDisabled;
            }
        }

        public bool IsSelected
        {
            set
            {
                // Unlike IsDisabled, this refreshes the resting look on every set, even when the
                // value did not change.
                isSelected = value;
                this.OnMouseLeave(null);
            }
            get
            {
                return isSelected;
            }
        }

        public Bitmap BmpIcon
        {
            get
            {
                return bmpIcon;
            }
            set
            {
                if (bmpIcon != value)
                {
                    bmpIcon = value;
                    if (bmpIcon != null)
                    {
                        // The label starts 12 pixels past the icon's width, leaving room for the
                        // icon drawn at x 7: a 24-pixel icon on a 200-pixel-wide button gives the
                        // label x 36 and width 164. InitBtn resets the label to the full client
                        // area, so the icon has to be set after InitBtn.
                        Rectangle area = this.ClientRectangle;
                        area.X = bmpIcon.Width + 12;
                        area.Width -= area.X;
                        textLabel.Bounds = area;
                    }
                    else
                    {
                        // Without an icon the label covers the whole client area again.
                        textLabel.Bounds = this.ClientRectangle;
                    }
                    this.Invalidate();
                }
            }
        }

        public Bitmap BmpLabelDis
        {
            get
            {
                return bmpLabelDis;
            }
            set
            {
                if (bmpLabelDis != value)
                {
                    bmpLabelDis = value;
                    this.Invalidate();
                }
            }
        }

        public Bitmap BmpDisable
        {
            get
            {
                return bmpDisable;
            }
            set
            {
                bmpDisable = value;
            }
        }

        public Bitmap BmpNormal
        {
            get
            {
                return bmpNormal;
            }
            set
            {
                if (bmpNormal != value)
                {
                    // When the old normal image is on display, the new one replaces it at once;
                    // otherwise the current state image stays until the next mouse event.
                    if(BackgroundImage == bmpNormal)
                        BackgroundImage = value;
                }
                bmpNormal = value;
            }
        }

        public Bitmap BmpMouseDown
        {
            get
            {
                return bmpMouseDown;
            }
            set
            {
                bmpMouseDown = value;
            }
        }

        public Bitmap BmpMouseOver
        {
            get
            {
                return bmpMouseOver;
            }
            set
            {
                bmpMouseOver = value;
            }
        }

        public Bitmap BmpSelected
        {
            get
            {
                return bmpSelected;
            }
            set
            {
                bmpSelected = value;
            }
        }

        public Bitmap BmpSelectedOver
        {
            get
            {
                return bmpSelectedOver;
            }
            set
            {
                bmpSelectedOver = value;
            }
        }

        public Color BackColorNormal
        {
            get
            {
                return backColorNormal;
            }
            set
            {
                backColorNormal = value;
            }
        }

        public Color ForeColorDisable
        {
            get
            {
                return foreColorDisable;
            }
            set
            {
                foreColorDisable = value;
                HaveForeColorDisable = true;
            }
        }

        public Color ForeColorNormal
        {
            get
            {
                return foreColorNormal;
            }
            set
            {
                foreColorNormal = value;
            }
        }

        public Color ForeColorMouseDown
        {
            get
            {
                return foreColorMouseDown;
            }
            set
            {
                foreColorMouseDown = value;
                HaveForeColorMouseDown = true;
            }
        }

        public Color ForeColorMouseOver
        {
            get
            {
                return foreColorMouseOver;
            }
            set
            {
                foreColorMouseOver = value;
            }
        }

        public Color ForeColorSelected
        {
            get
            {
                return foreColorSelected;
            }
            set
            {
                foreColorSelected = value;
                HaveForeColorSelected = true;
            }
        }

        /// <summary>
        /// 初始化按鈕與字型等屬性
        /// </summary>
        /// <param name="btnInfo">按鈕資訊</param>
        /// <param name="btnStr">xml node string</param>
        public void InitBtn(ButtonInfo btnInfo, string btnStr)
        {
            // Writes btnStr into the shared ButtonInfo, so the info keeps the last name used; this
            // overload puts the button on btnInfo.parent.
            btnInfo.btnStr = btnStr;
            InitBtn(btnInfo, btnInfo.parent);
        }

        public void InitBtn(ButtonInfo btnInfo, Control parent, string btnStr)
        {
            btnInfo.btnStr = btnStr;
            InitBtn(btnInfo, parent);
        }

        public Point ButtonOffsetPicPos(ButtonInfo btnInfo, string btnStr)
        {
            btnInfo.btnStr = btnStr;
            // Returns the negated top-left of the named rectangle, for example "a,100,50,80,30"
            // gives (-100,-50); offsetting that same rectangle by the result moves it to (0,0).
            // Like InitBtn, it also stores btnStr in the info.
            XmlNode btnNode = btnInfo.xmlNode.SelectSingleNode(btnInfo.btnStr);
            Rectangle btnRect = StringToPos(btnNode.InnerText);
            return new Point(btnRect.Left * -1, btnRect.Top * -1);
        }

        public virtual void InitBtn(ButtonInfo btnInfo, Control parent)
        {
            // The node must exist: its text gives the rectangle, and its Size, Font, Style and
            // Color attributes give the optional look of the text.
            XmlNode btnNode = btnInfo.xmlNode.SelectSingleNode(btnInfo.btnStr);
            Rectangle btnRect = StringToPos(btnNode.InnerText);
            XmlElement xe = (XmlElement)btnNode;
            //判斷是否有大小,字型,顏色
            String btnAttr = xe.GetAttribute("Size");
            int iGetNum = 0;
            Int32.TryParse(btnAttr, out iGetNum);
            int iSize = iGetNum;
            // A missing or zero Size leaves the inherited font. Otherwise Style is read as
            // FontStyle flag bits, and a missing value gives 0, which is Regular.
            if (iSize != 0)
            {
                String strFont = xe.GetAttribute("Font");
                btnAttr = xe.GetAttribute("Style");
                Int32.TryParse(btnAttr, out iGetNum);
                FontStyle iStyle = (FontStyle)iGetNum;
                this.Font = new Font(strFont, iSize, iStyle);
            }

            btnAttr = xe.GetAttribute("Color");
            // Color holds one signed 32-bit ARGB value, and it replaces both the normal and the
            // mouse-over text colors; unparsable text gives 0.
            if (btnAttr != "")
            {
                Int32.TryParse(btnAttr, out iGetNum);
                Color color = System.Drawing.Color.FromArgb(iGetNum);
                foreColorNormal = color;
                this.ForeColor = foreColorNormal;
                foreColorMouseOver = color;
            }

            //產生按鈕ICON
            Rectangle picRect = btnRect;
            // btnRect locates the button in the source bitmaps. offsetPicPos shifts only the cut,
            // and offsetPos below shifts only the placement on the parent.
            picRect.Offset(btnInfo.offsetPicPos);

            CreateAndLoadSplitPic(btnInfo, picRect);

            if (btnInfo.bmpMask != null)
                BitmapRegion.CreateControlRegion(this, btnInfo.bmpNormal, btnInfo.bmpMask);
            // Shows the freshly cut normal image; if the info had no normal bitmap, BmpNormal
            // keeps whatever it held before.
            this.BackgroundImage = BmpNormal;
            if (btnInfo.bTransparentBG)
                this.BackColor = this.backColorNormal = System.Drawing.Color.Transparent;
            // For the text "a,10,20,80,30" and an offsetPos of (5,0), the button lands at (15,20)
            // with a size of 80 by 30.
            this.Left = btnRect.Left + btnInfo.offsetPos.X;
            this.Top = btnRect.Top + btnInfo.offsetPos.Y;
            this.Width = btnRect.Width;
            this.Height = btnRect.Height;
            // The label is sized only after Width and Height are set, so it covers the whole
            // button.
            textLabel.Bounds = this.ClientRectangle;
            if (btnInfo.clickCallback != null)
            {
                clickCallback = btnInfo.clickCallback;
                // The click handler goes on MouseUp, so it runs from OnMouseUp after the state
                // images are reset there; each call to InitBtn adds the handlers again.
                this.MouseUp += btnInfo.clickCallback;
            }
            if (btnInfo.dragEnterCallback != null)
            {
                dragEnterCallback = btnInfo.dragEnterCallback;
                this.DragEnter += btnInfo.dragEnterCallback;
            }
            if (btnInfo.dragDropCallback != null)
            {
                dragDropCallback = btnInfo.dragDropCallback;
                this.DragDrop += btnInfo.dragDropCallback;
            }
            if (btnInfo.mouseDownCallback != null)
            {
                mouseDownCallback = btnInfo.mouseDownCallback;
                this.MouseDown += btnInfo.mouseDownCallback;
            }
            if (btnInfo.mouseMoveCallback != null)
            {
                mouseMoveCallback = btnInfo.mouseMoveCallback;
                this.MouseMove += btnInfo.mouseMoveCallback;
            }
            if (btnInfo.mouseDoubleClickCallback != null)
            {
                mouseDoubleClickCallback = btnInfo.mouseDoubleClickCallback;
                this.MouseDoubleClick += btnInfo.mouseDoubleClickCallback;
            }
            // Only a button without a parent is added, so a button already placed in the control
            // tree stays where it is.
            if (this.Parent == null)
                parent.Controls.Add(this);
        }

        //切下背景圖片
        public void CreateAndLoadSplitPic(ButtonInfo btnInfo, Rectangle rect)
        {
            // Each state image is a copy of rect cut from the matching full-size bitmap, so rect
            // must lie inside every one that is set. A null source leaves that state's image
            // unchanged, and BmpSelectedOver is never filled here.
            if (btnInfo.bmpNormal != null)
            {
                BmpNormal = btnInfo.bmpNormal.Clone(rect, btnInfo.bmpNormal.PixelFormat);
            }
            if (btnInfo.bmpOver != null)
            {
                BmpMouseOver = btnInfo.bmpOver.Clone(rect, btnInfo.bmpOver.PixelFormat);
            }
            if (btnInfo.bmpDown != null)
            {
                BmpMouseDown = btnInfo.bmpDown.Clone(rect, btnInfo.bmpDown.PixelFormat);
            }
            if (btnInfo.bmpDisable != null)
            {
                BmpDisable = btnInfo.bmpDisable.Clone(rect, btnInfo.bmpDisable.PixelFormat);
            }
            if (btnInfo.bmpSelected != null)
            {
                BmpSelected = btnInfo.bmpSelected.Clone(rect, btnInfo.bmpSelected.PixelFormat);
            }
        }

        /// <summary>
        /// Parses comma-separated text where the first field is skipped and fields two to five are
        /// x, y, width and height: "a,10,20,80,30" gives (10,20,80,30). Missing fields stay 0 and
        /// extra ones are ignored. A non-numeric or empty field in those positions makes
        /// Convert.ToInt32 throw FormatException.
        /// </summary>
        public static Rectangle StringToPos(string str)
        {
            Rectangle myRect;
            myRect = new Rectangle(0, 0, 0, 0);
            string[] strArray = str.Split(new char[] { ',' });
            for (int i = 0; i < strArray.Length; i++)
            {
                if (i == 1)
                    myRect.X = Convert.ToInt32(strArray[i]);
                else if (i == 2)
                    myRect.Y = Convert.ToInt32(strArray[i]);
                else if (i == 3)
                    myRect.Width = Convert.ToInt32(strArray[i]);
                else if (i == 4)
                    myRect.Height = Convert.ToInt32(strArray[i]);
            }
            return myRect;
        }

        public BitmapBtn()
            : base()
        {
            // User painting with double buffering lets the background image switches draw without
            // flicker.
            this.SetStyle(ControlStyles.UserPaint |
                                  ControlStyles.AllPaintingInWmPaint |
                                  ControlStyles.DoubleBuffer, true);
            this.UpdateStyles();
            textLabel.AutoEllipsis = true;
            backColorNormal = BackColor = Color.FromArgb(255, 0x00, 0x00, 0x00);
            // Sets the default normal and mouse-over text colors; with HaveForeColorMouseOver on,
            // OnMouseEnter and OnMouseLeave switch between them on every hover.
            this.ForeColor = this.ForeColorNormal = Color.FromArgb(0x91, 0x91, 0x91);
            this.HaveForeColorMouseOver = true;
            this.ForeColorMouseOver = Color.FromArgb(0xff, 0xff, 0xff);
            this.textLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.Margin = new Padding(0);
            this.Padding = new Padding(3, 3, 3, 3);
            this.textLabel.FlatStyle = FlatStyle.Flat;
            this.textLabel.BackColor = Color.Transparent;
            this.textLabel.Bounds = this.Bounds;
            // The label sits over the button, so its mouse events are forwarded; otherwise
            // hovering or clicking on the text would bypass the button's state logic.
            this.textLabel.MouseEnter += onMouseEnter;
            this.textLabel.MouseLeave += onMouseLeave;
            this.textLabel.MouseDown += onMouseDown;
            this.textLabel.MouseUp += onMouseUp;
            this.textLabel.MouseMove += onMouseMove;
            // Stays hidden until Text gets non-empty text.
            this.textLabel.Visible = false;
            this.Controls.Add(this.textLabel);
            // IsLabel is still false here, so a new button always starts with the hand cursor.
            if (!IsLabel)
                this.Cursor = Cursors.Hand;
            else
                this.Cursor = Cursors.Default;
        }

        protected void onMouseEnter(object sender, EventArgs e)
        {
            this.OnMouseEnter(e);
        }

        protected void onMouseLeave(object sender, EventArgs e)
        {
            this.OnMouseLeave(e);
        }

        protected void onMouseDown(object sender, MouseEventArgs e)
        {
            // Label coordinates are shifted into button coordinates: a press at (5,4) in a label
            // placed at (36,0) reaches the button as (41,4).
            this.OnMouseDown(new MouseEventArgs(e.Button, e.Clicks, e.X + textLabel.Left, e.Y + textLabel.Top, e.Delta));
        }

        protected void onMouseUp(object sender, MouseEventArgs e)
        {
            this.OnMouseUp(new MouseEventArgs(e.Button, e.Clicks, e.X + textLabel.Left, e.Y + textLabel.Top, e.Delta));
        }

        protected void onMouseMove(object sender, MouseEventArgs e)
        {
            // Goes straight to the base handler, which raises MouseMove with the shifted button
            // coordinates.
            base.OnMouseMove(new MouseEventArgs(e.Button, e.Clicks, e.X + textLabel.Left, e.Y + textLabel.Top, e.Delta));
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            // The image is changed only when a hover image exists. A disabled button shows the
            // disabled image, or else the selected or normal one. An enabled, selected button
            // shows the selected-hover image if set and otherwise keeps its current image, and an
            // enabled, unselected one shows the hover image.
            if (bmpMouseOver != null)
            {
                if (IsDisabled)
                {
                    if (bmpDisable != null)
                    {
                        if (BackgroundImage != bmpDisable)
                            BackgroundImage = bmpDisable;
                    }
                    else
                    {
                        if (IsSelected && bmpSelected != null)
                        {
                            if (BackgroundImage != bmpSelected)
                            {
                                BackgroundImage = bmpSelected;
                            }
                        }
                        else if (bmpNormal != null)
                        {
                            if (BackgroundImage != bmpNormal)
                            {
                                BackgroundImage = bmpNormal;
                            }
                        }
                    }
                }
                else
                {
                    if (IsSelected)
                    {
                        if (bmpSelectedOver != null)
                        {
                            if (BackgroundImage != bmpSelectedOver)
                            {
                                BackgroundImage = bmpSelectedOver;
                            }
                        }
                    }
                    else
                        this.BackgroundImage = this.bmpMouseOver;
                }
            }

            // Disabled text takes the disabled color only when one was set; enabled text always
            // takes the hover color.
            if (HaveForeColorMouseOver)
            {
                if (IsDisabled)
                {
                    if (ForeColor != foreColorDisable)
                    {
                        if (HaveForeColorDisable)
                            ForeColor = foreColorDisable;
                    }
                }
                else
                {
                    ForeColor = foreColorMouseOver;
                }
            }

            base.OnMouseEnter(e);
        }
        protected override void OnMouseLeave(EventArgs e)
        {
            // Picks the resting image in order: disabled, then selected, then normal. A disabled
            // button without its own image falls back to the selected or normal image, and a
            // selected one without a selected image shows the pressed image.
            if (IsDisabled)
            {
                if (bmpDisable != null)
                {
                    if (BackgroundImage != bmpDisable)
                    {
                        BackgroundImage = bmpDisable;
                    }
                }
                else
                {
                    if (IsSelected && bmpSelected != null)
                    {
                        if (BackgroundImage != bmpSelected)
                        {
                            BackgroundImage = bmpSelected;
                        }
                    }
                    else if (bmpNormal != null)
                    {
                        if (BackgroundImage != bmpNormal)
                        {
                            BackgroundImage = bmpNormal;
                        }
                    }
                }
            }
            else if (IsSelected)
            {
                if (bmpSelected != null)
                {
                    if (BackgroundImage != bmpSelected)
                    {
                        BackgroundImage = bmpSelected;
                    }
                }
                else if (bmpMouseDown != null)
                {
                    if (BackgroundImage != bmpMouseDown)
                    {
                        BackgroundImage = bmpMouseDown;
                    }
                }
            }
            else
            {
                if (bmpNormal != null)
                {
                    if (BackgroundImage != bmpNormal)
                    {
                        BackgroundImage = bmpNormal;
                    }
                }
            }

            // Text color follows the same order, using each state color only when its flag is set
            // and the normal color otherwise.
            if (HaveForeColorMouseOver)
            {
                if (IsDisabled && HaveForeColorDisable)
                {
                    ForeColor = foreColorDisable;
                }
                else if (IsSelected && HaveForeColorSelected)
                {
                    ForeColor = foreColorSelected;
                }
                else
                {
                    ForeColor = foreColorNormal;
                }
            }
            // A null argument marks an internal refresh from IsDisabled or IsSelected, so the
            // MouseLeave event is raised only when the mouse really leaves.
            if (e != null)
                base.OnMouseLeave(e);
        }
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Images change only when a pressed image exists; a disabled button then shows its
            // disabled or normal image instead.
            if (bmpMouseDown != null)
            {
                if (IsDisabled)
                {
                    if (bmpDisable != null)
                        this.BackgroundImage = bmpDisable;
                    else if (bmpNormal != null)
                        this.BackgroundImage = bmpNormal;
                }
                else if (bmpMouseDown != null)
                {
                    BackgroundImage = bmpMouseDown;
                }
                else
                {
                    if (bmpNormal != null)
                    {
                        BackgroundImage = bmpNormal;
                    }
                }
            }
            // Text switches to the pressed color only when one was set, or to the disabled color
            // for a disabled button that has one.
            if(HaveForeColorMouseDown)
            {
                if (IsDisabled && HaveForeColorDisable)
                {
                    ForeColor = foreColorDisable;
                }
                else if (HaveForeColorMouseDown)
                {
                    ForeColor = foreColorMouseDown;
                }
                else
                {
                    ForeColor = foreColorNormal;
                }
            }
            base.OnMouseDown(e);
        }
        protected override void OnMouseUp(MouseEventArgs e)
        {
            // Restores the image in order: disabled, then selected, then normal. The normal image
            // comes back only when a pressed image exists, since without one OnMouseDown left the
            // background alone.
            if (IsDisabled && bmpDisable != null)
            {
                BackgroundImage = bmpDisable;
            }
            else if (IsSelected && bmpSelected != null)
            {
                if (BackgroundImage != bmpSelected)
                {
                    BackgroundImage = bmpSelected;
                }
            }
            else if (bmpMouseDown != null)
            {
                if (bmpNormal != null)
                {
                    BackgroundImage = bmpNormal;
                }
            }
            // Text returns to the normal color, not the hover color, whenever a pressed color was
            // set.
            if (HaveForeColorMouseDown)
            {
                if (IsDisabled && HaveForeColorDisable)
                {
                    ForeColor = foreColorDisable;
                }
                else
                {
                    ForeColor = foreColorNormal;
                }
            }
            // base.OnMouseUp raises MouseUp, which runs the click callback after these visual
            // changes.
            base.OnMouseUp(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // The icon is drawn at x 7 and centered vertically: on a 40-pixel-high button, a
            // 24-pixel icon gets a top of 8.
            if (bmpIcon != null)
            {
                int iconTop = (this.Height - bmpIcon.Height) / 2;
                Rectangle rect = new Rectangle(7, iconTop, this.bmpIcon.Width, this.bmpIcon.Height);
                e.Graphics.DrawImage(bmpIcon, rect);
            }
            // Enabled here is the WinForms flag, not IsDisabled. When it is false and BmpLabelDis
            // is set, that image is drawn stretched over the client area in place of the normal
            // paint.
            if (this.Enabled)
            {
                base.OnPaint(e);
            }
            else
            {
                if(bmpLabelDis != null)
                {
                    e.Graphics.DrawImage(bmpLabelDis, ClientRectangle);
                }
                else
                    base.OnPaint(e);
            }
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
            // After the background is painted, a selected button with a pressed image switches
            // BackgroundImage to it. That image is then used from the next paint on, in place of
            // the selected image chosen by OnMouseLeave.
            if(IsSelected)
            {
                if (bmpMouseDown != null)
                {
                    BackgroundImage = bmpMouseDown;
                }
            }
        }

        //================= Support Class
        protected class CumstomLabel : System.Windows.Forms.Label
        {
            public delegate bool CallbackMessage(ref Message msg);
            public CallbackMessage callBackMouseMessage = null;
            /// <summary>
            /// When a callback is set, every message passed here goes to it and is then marked
            /// handled, whatever the callback returns, so the label's default preprocessing is
            /// skipped.
            /// </summary>
            public override bool PreProcessMessage(ref Message msg)
            {
                if (callBackMouseMessage != null)
                {
                    callBackMouseMessage(ref msg);
                    msg.Result = (IntPtr)1;
                    return true;
                }
                else
                    return base.PreProcessMessage(ref msg);
            }
        }
    }


    /// <summary>
    /// Settings shared by a group of buttons: the full-size state bitmaps that InitBtn cuts from,
    /// the XML node holding each button's rectangle and text look, the parent, the offsets and the
    /// handlers to hook. The InitBtn overloads write btnStr into it, so one instance is reused by
    /// giving each button a new name.
    /// </summary>
    public class ButtonInfo
    {
        public Bitmap bmpNormal = null;//按鈕背景 一般
        public Bitmap bmpOver = null;//按鈕背景 滑鼠滑過
        public Bitmap bmpDown = null;//按鈕背景 滑鼠按下
        public Bitmap bmpDisable = null;//按鈕背景 DISABLE
        public Bitmap bmpSelected = null;//按鈕背景 單選狀態
        /// <summary>
        /// When set, InitBtn passes it together with the full normal bitmap to
        /// BitmapRegion.CreateControlRegion.
        /// </summary>
        public Bitmap bmpMask = null;//遮罩
        public XmlNode xmlNode = null;
        public Control parent = null;
        public string btnStr = null;
        /// <summary>
        /// Added to each button's rectangle to find its piece in the source bitmaps.
        /// </summary>
        public Point offsetPicPos = new Point(0, 0);//背景圖片其實座標
        /// <summary>
        /// Added to each button's rectangle to place it on the parent.
        /// </summary>
        public Point offsetPos = new Point(0, 0);//按鈕背景座標
        public bool bTransparentBG = false;//透明背景
        

        /// <summary>
        /// Attached to the button by InitBtn, with clickCallback going on MouseUp rather than
        /// Click.
        /// </summary>
        public System.Windows.Forms.MouseEventHandler clickCallback = null;
        public System.Windows.Forms.DragEventHandler dragEnterCallback = null;
        public System.Windows.Forms.DragEventHandler dragDropCallback = null;
        public System.Windows.Forms.MouseEventHandler mouseDownCallback = null;
        public System.Windows.Forms.MouseEventHandler mouseMoveCallback = null;
        public System.Windows.Forms.MouseEventHandler mouseDoubleClickCallback = null;

        public ButtonInfo()
        {
            bTransparentBG = false;
        }

        public ButtonInfo(Bitmap _pMain, Bitmap _pOver, Bitmap _pDown, Bitmap _pDisable, Bitmap _pSelected, Bitmap _pMask)
        {
            SetBmp(_pMain, _pOver, _pDown, _pDisable, _pSelected, _pMask);
        }

        /// <summary>
        /// Stores the given references; each button takes its own cut copies in
        /// CreateAndLoadSplitPic.
        /// </summary>
        public void SetBmp(Bitmap _pMain, Bitmap _pOver, Bitmap _pDown, Bitmap _pDisable, Bitmap _pSelected, Bitmap _pMask)
        {
            bmpNormal = _pMain;
            bmpOver = _pOver;
            bmpDown = _pDown;
            bmpDisable = _pDisable;
            bmpMask = _pMask;
            bmpSelected = _pSelected;
        }

    }
}
