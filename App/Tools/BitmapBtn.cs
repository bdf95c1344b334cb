/*
 * Builds an image button from a skin. InitBtn finds the XML element named by btnStr and reads its
 * "name,x,y,width,height" text and its optional Size, Font, Style and Color attributes. It then
 * cuts each state image out of the whole-skin bitmaps at that rectangle, sizes and places the
 * control, and adds it to a parent. At run time the mouse overrides switch BackgroundImage and the
 * text colour between the normal, hover, down, disabled and selected states, with disabled checked
 * before selected. A child label draws the text and forwards its mouse events with coordinates
 * moved into the button's space. IsDisabled and IsSelected call OnMouseLeave with null to repaint
 * the resting state without raising MouseLeave.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Xml;

namespace App.Tools
{
    public class BitmapBtn : UserControl
    {
        protected class CumstomLabel : Label
        {
            public delegate bool CallbackMessage(ref Message msg);

            public CallbackMessage callBackMouseMessage = null;

            /// <summary>
            /// While callBackMouseMessage is set, every message offered here goes to the callback
            /// and is reported as handled with Result 1, whatever the callback returns; otherwise
            /// the normal Label preprocessing runs.
            /// </summary>
            public override bool PreProcessMessage(ref Message msg)
            {
                if (callBackMouseMessage != null)
                {
                    callBackMouseMessage(ref msg);
                    msg.Result = (System.IntPtr)1;
                    return true;
                }
                else
                {
                    return base.PreProcessMessage(ref msg);
                }
            }
        }

        #region 变量
        /// <summary>
        /// Covers the client area, or the area right of the icon once BmpIcon is set, and draws
        /// Text; it is hidden while Text is empty.
        /// </summary>
        protected CumstomLabel textLabel = new CumstomLabel();
        /// <summary>
        /// Kept so IsDisabled can detach and reattach the click handler that InitBtn attached to
        /// MouseClick.
        /// </summary>
        private MouseEventHandler clickCallback;
        private MouseEventHandler doubleClickCallback;

        #endregion

        private Bitmap bmpIcon = null;
        private Bitmap bmpDisable = null;
        private Bitmap bmpNormal = null;
        private Bitmap bmpMouseDown = null;
        private Bitmap bmpMouseOver = null;
        private Bitmap bmpLabelDis = null;//禁用显示的背景。IsLabel设置为true后，不会触发OnMouedown等响应，也无IsDisable能设置，因此没有Disable图，这个接口专门提供显示。不直接使用IsDisable是防止Disable和IsLable响应操作区分不出来
        private Bitmap bmpSelected = null;
        private Bitmap bmpSelectedOver = null;

        //隔壁字段必须分开
        private Color backColorNormal;
        private Color foreColorDisable;
        private Color foreColorNormal;
        private Color foreColorMouseDown;
        private Color foreColorMouseOver;
        private Color foreColorSelected;

        private bool isLabel = false;
        private bool isDisabled;
        /// <summary>
        /// These flags decide whether a state's text colour is applied at all; setting the
        /// disabled, down or selected ForeColor* property sets its flag. HaveForeColorMouseOver also
        /// gates the colour reset in OnMouseLeave, and HaveForeColorMouseDown gates the one in
        /// OnMouseUp.
        /// </summary>
        private bool HaveForeColorDisable = false;
        private bool HaveForeColorMouseDown = false;
        private bool HaveForeColorMouseOver = false;
        public bool HaveForeColorSelected = false;
        private bool isSelected;
        /// <summary>
        /// Cursor restored when the button is enabled again; while null, the hand cursor is used
        /// instead.
        /// </summary>
        private Cursor usedCursor = null;
        

        //--- Property---
        public override String Text
        {
            get
            {
                return textLabel.Text;
            }
            set
            {
                textLabel.Text = value;
                // Only non-empty text shows the label, so an empty label neither covers the
                // background image nor takes the mouse.
                textLabel.Visible = textLabel.Text.Length > 0;
            }
        }

        public override Color ForeColor
        {
            get
            {
                return textLabel.ForeColor;
            }
            set
            {
                // Both are set: the getter reads the label, and the base control keeps the same
                // colour.
                textLabel.ForeColor = value;
                base.ForeColor = value;
            }
        }

        public Cursor UsedCursor
        {
            get
            {
                return usedCursor;
            }
            set
            {
                usedCursor = value;
                // Applied at once and also saved for when IsDisabled is set back to false.
                Cursor = value;
            }
        }


        protected override void OnClick(EventArgs e)
        {
            //按钮被禁用时在没地方处理，用虚函数拦截一下
            if (!IsDisabled)
            {
                base.OnClick(e);
            }            
        }

        public bool IsLabel
        {
            get
            {
                return isLabel;
            }
            set
            {
                // Label时覆盖cursor设定
                if (value)
                    this.Cursor = Cursors.Default;

                // Setting false does not put the hand cursor back; IsDisabled or InitBtn set it
                // again.
                isLabel = value;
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

        // 能用this.Font，但是需要手动控制是否读取Btn文件内的Size。用此接口后可以使用Size=0
        public Font TextFont
        {
            get
            {
                return textLabel.Font;
            }
            set
            {
                textLabel.Font = value;
            }
        }

        public virtual bool IsDisabled
        {
            get
            {
                return isDisabled;
            }
            set
            {
                // Repaints only on a real change, and passing null makes OnMouseLeave skip
                // base.OnMouseLeave, so no MouseLeave event is raised.
                if (isDisabled != value)
                {
                    isDisabled = value;
                    OnMouseLeave(null);//用来刷新Background
                }

                // 禁用按钮时同时设置Cursor形状.
                if (isDisabled)
                {
                    // Removing a handler that is not attached, or a null one, does nothing, so
                    // setting true repeatedly is fine.
                    MouseClick -= clickCallback;
                    // A label keeps its default cursor in both states.
                    if (!IsLabel)
                    {
                        Cursor = Cursors.Default;
                    }
                }
                else
                {
                    // Removing before adding keeps a single subscription however often this is set.
                    MouseClick -= clickCallback;
                    MouseClick += clickCallback;
                    if (!IsLabel)
                    {
                        if (usedCursor != null)
                            this.Cursor = usedCursor;
                        else
                            this.Cursor = Cursors.Hand;
                    }
                }
            }
        }

        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                // Unlike IsDisabled, this repaints on every set, even when the value is unchanged.
                isSelected = value;
                OnMouseLeave(null);//用来刷新Background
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
                        // The label is fitted to the current ClientRectangle, and InitBtn later
                        // resets it to the whole client area, so set the icon after InitBtn. For
                        // example, a 16-pixel icon on a 100-pixel-wide button puts the label at
                        // x=28 with width 72; OnPaint draws the icon itself at x=7.
                        Rectangle rect = ClientRectangle;
                        rect.X = bmpIcon.Width+12;//前面留12个像素图标buffer
                        rect.Width -= rect.X;
                        textLabel.Bounds = rect;//调整label的位置和大小，使文本和图标再能适时对齐
                    }
                    else
                    {
                        textLabel.Bounds = ClientRectangle;
                    }
                    Invalidate();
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
                    Invalidate();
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
                // None of these state setters repaint; the new image shows at the next mouse event
                // or state change.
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
                    // Only the image on display is replaced, so a hover or selected image stays
                    // until the next state change. At first both are null, so the first image set
                    // is shown at once.
                    if (BackgroundImage == bmpNormal)//只有当前可见才更改BackgroundImage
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

        /**
         * 功能的描述：根据输入的按钮属性进行初始化
         * 输入：btnInfo   按钮的管理
         * 输入：btnStr   加载到的xml节点
         * 返回值：无
         */
        public void InitBtn(ButtonInfo btnInfo, string btnStr)
        {
            // Overwrites btnStr on the shared ButtonInfo, so later calls with it reuse this
            // element name, and uses the parent stored in btnInfo.
            btnInfo.btnStr = btnStr;
            InitBtn(btnInfo, btnInfo.parent);
        }

        public void InitBtn(ButtonInfo btnInfo, Control parent, string btnStr)
        {
            btnInfo.btnStr = btnStr;
            InitBtn(btnInfo, parent);
        }

        // Btn提供设置显示图片偏移接口，从而最简化btn文件的内容。给Act用
        public Point ButtonOffsetPicPos(ButtonInfo btnInfo, string btnStr)
        {
            // Also overwrites btnInfo.btnStr. For "name,10,20,30,40" it returns (-10,-20); used as
            // offsetPicPos, this makes InitBtn cut at (0,0), as for a bitmap that holds just this
            // button.
            btnInfo.btnStr = btnStr;
            XmlNode xmlnode = btnInfo.xmlNode.SelectSingleNode(btnInfo.btnStr);
            Rectangle rect = StringToPos(xmlnode.InnerText);
            return new Point(-rect.Left, -rect.Top);
        }

        // 给Act用
        public void InitTextColor(Color normalcolor, Color overcolor, Color downcolor)
        {
            // Only the colour fields are set, not the Have flags: the down colour applies only
            // once HaveForeColorMouseDown is true, and the selected colour once
            // HaveForeColorSelected is.
            foreColorNormal = normalcolor;
            ForeColor = foreColorNormal;

            foreColorMouseOver = overcolor;

            foreColorMouseDown = downcolor;
            foreColorSelected = downcolor;
        }

        // 给Act用
        public void InitTextSize(FontStyle fontstyle, int iSize, FontFamily strFont)
        {            
            // iSize is in points, the Font default unit; the same Font also goes to the label
            // through TextFont.
            Font = new Font(strFont, iSize, fontstyle);
            TextFont = Font;
        }

        /**
         * 功能的描述：根据输入的按钮属性进行初始化
         * 输入：btnInfo   按钮的管理
         * 输入：parent    按钮被添加到的父容器
         * 返回值：无
         */
        public virtual void InitBtn(ButtonInfo btnInfo, Control parent)
        {
            // btnStr must select an existing element under btnInfo.xmlNode; its inner text gives
            // the rectangle in the skin bitmaps and on screen.
            XmlNode xmlnode = btnInfo.xmlNode.SelectSingleNode(btnInfo.btnStr);
            Rectangle rect = StringToPos(xmlnode.InnerText);
            XmlElement xmlelement = (XmlElement)xmlnode;
            string strvalue = xmlelement.GetAttribute("Size");
            int isize = 0;
            // A missing or non-numeric Size parses to 0 and leaves the current font unchanged.
            int.TryParse(strvalue, out isize);
            int iFontSize = isize;
            if (iFontSize != 0)
            {
                string fontName = xmlelement.GetAttribute("Font");
                strvalue = xmlelement.GetAttribute("Style");
                int.TryParse(strvalue, out isize);
                // Style is cast directly to the FontStyle flags: 1 is Bold and 3 is Bold|Italic; a
                // missing Style parses to 0, Regular.
                FontStyle fs = (FontStyle)isize;
                this.Font = new Font(fontName, iFontSize, fs);
            }

            strvalue = xmlelement.GetAttribute("Color");
            // Color is one decimal integer of packed ARGB for Color.FromArgb(int), so it must
            // include alpha; for example -16776961 is 0xFF0000FF, opaque blue. Convert.ToInt32
            // throws if the value is not an integer.
            if (strvalue != "")
            {
                int.TryParse(strvalue, out isize);
                int ibVal = Convert.ToInt32(strvalue);
                Color color = Color.FromArgb(isize);
                foreColorNormal = color;
                ForeColor = foreColorNormal;

                // The hover colour matches, so a skin colour is not replaced by the constructor's
                // white on hover.
                foreColorMouseOver = color;
            }

            Rectangle rectUsePicPos = rect;
            // The picture cut is moved by offsetPicPos, while the control's placement below uses
            // offsetPos, so the two can be shifted separately.
            rectUsePicPos.Offset(btnInfo.offsetPicPos);

            //将按钮整图按状态切分到本class的各状态图上
            CreateAndLoadSplitPic(btnInfo, rectUsePicPos);

            // Set regardless of IsLabel and UsedCursor.
            Cursor = Cursors.Hand;

            if (btnInfo.bmpMask != null)
                Framewrok.Tools.BitmapRegion.CreateControlRegion(this, btnInfo.bmpNormal, btnInfo.bmpMask);

            // Makes sure the cut normal image is shown even if the BmpNormal setter left another
            // image in place.
            BackgroundImage = BmpNormal;

            if (btnInfo.bTransparentBG)
            {
                backColorNormal = BackColor = Color.Transparent;
            }

            // Position is the XML rectangle plus offsetPos, and the size is the rectangle's, so
            // the control exactly matches its image cut.
            Left = rect.Left + btnInfo.offsetPos.X;
            Top = rect.Top + btnInfo.offsetPos.Y;
            Width = rect.Width;
            Height = rect.Height;
            // This also undoes any icon layout made by BmpIcon before this call.
            textLabel.Bounds = ClientRectangle;//后来增设将label单独显示在btn上，默认ClientRect,

            if (btnInfo.clickCallback != null)
            {
                // Stored so IsDisabled can remove and re-add this same handler.
                clickCallback = btnInfo.clickCallback;

                //点击时响应
                MouseClick += btnInfo.clickCallback;
            }

            if (btnInfo.doubleClickCallback != null)
            {
                doubleClickCallback = btnInfo.doubleClickCallback;
                MouseDoubleClick += btnInfo.doubleClickCallback;
            }

            // 原先在按鈕外包一个panel，只是为了方便统一清理掉按鈕所在的所有空间。现在改为直接添加该按鈕到panel
            // 如果有错，请直接检查按鈕的顶层panel并赋值其parent
            if (Parent == null)
                parent.Controls.Add(this);
        }

        /// <summary>
        /// Each state sheet in btnInfo is cloned at rect with its own pixel format; rect must lie
        /// inside every non-null sheet, or Bitmap.Clone throws OutOfMemoryException. A null sheet
        /// leaves that state's current image unchanged, and the selected-over image is not set
        /// here.
        /// </summary>
        public void CreateAndLoadSplitPic(ButtonInfo btnInfo, Rectangle rect)
        {
            //将整张图片按照按钮状态分解.如果没有为该状态设置图片，则direct为空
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

        // 将形如"名称,起始x坐标位置,起始y坐标位置,宽度,高度"形式的xml字符串转换为Rectangle结构的变量
        // 举例如下："主菜品牌区,0,113,91,103"
        public static Rectangle StringToPos(string str)
        {
            Rectangle position;
            position = new Rectangle();

            // Field 0, the name, is skipped and fields past 4 are ignored. For "name,10,20,30,40"
            // this gives X=10, Y=20, Width=30, Height=40; missing fields stay 0, and a non-numeric
            // field makes Convert.ToInt32 throw.
            String[] ss = str.Split(new char[] { ',' });
            for (int i = 0; i < ss.Length; i++)
            {
                if (i == 1)
                    position.X = Convert.ToInt32(ss[i]);
                else if (i == 2)
                    position.Y = Convert.ToInt32(ss[i]);
                else if (i == 3)
                    position.Width = Convert.ToInt32(ss[i]);
                else if (i == 4)
                    position.Height = Convert.ToInt32(ss[i]);
            }

            return position;
        }
 

        /// <summary>
        /// Click, double-click and move call base directly, while enter, leave, down and up go
        /// through this class's overrides so the label also swaps images. The MouseEventArgs
        /// coordinates are moved from the label's to the button's.
        /// </summary>
        protected void onMouseDoubleClick(object sender, MouseEventArgs e)
        {
            //textLabel消息转发到主Btn上
            base.OnMouseDoubleClick(new MouseEventArgs(e.Button, e.Clicks, e.X + textLabel.Left, e.Y + textLabel.Top, e.Delta));
        }

        /// <summary>
        /// Calls base.OnMouseClick, which raises MouseClick. While the button is disabled,
        /// clickCallback has been removed from MouseClick. For example, a click at (5,4) on a label
        /// at (28,0) arrives as (33,4).
        /// </summary>
        protected void onMouseClick(object sender, MouseEventArgs e)
        {
            //textLabel消息转发到主Btn上
            base.OnMouseClick(new MouseEventArgs(e.Button, e.Clicks, e.X + textLabel.Left, e.Y + textLabel.Top, e.Delta));
        }

        /// <summary>
        /// Moving the pointer from the button onto the label raises the button's MouseLeave;
        /// entering again here brings back the hover image and colour.
        /// </summary>
        protected void onMouseEnter(object sender, EventArgs e)
        {
            //textLabel消息转发到主Btn上
            OnMouseEnter(e);
        }

        protected void onMouseLeave(object sender, EventArgs e)
        {
            //textLabel消息转发到主Btn上
            OnMouseLeave(e);
        }

        protected void onMouseDown(object sender, MouseEventArgs e)
        {
            //textLabel消息转发到主Btn上
            OnMouseDown(new MouseEventArgs(e.Button, e.Clicks, e.X + textLabel.Left, e.Y + textLabel.Top, e.Delta));
        }

        protected void onMouseUp(object sender, MouseEventArgs e)
        {
            //textLabel消息转发到主Btn上
            OnMouseUp(new MouseEventArgs(e.Button, e.Clicks, e.X + textLabel.Left, e.Y + textLabel.Top, e.Delta));
        }

        protected void onMouseMove(object sender, MouseEventArgs e)
        {
            //textLabel消息转发到主Btn上
            base.OnMouseMove(new MouseEventArgs(e.Button, e.Clicks, e.X + textLabel.Left, e.Y + textLabel.Top, e.Delta));
        }

        public BitmapBtn()
        {
            
            // User painting with double buffering avoids flicker when the background image
            // switches.
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            UpdateStyles();


            textLabel.AutoEllipsis = true;

            // Opaque black background and grey text stay until InitBtn, InitTextColor or the
            // colour setters change them.
            BackColor = backColorNormal = Color.FromArgb(255, 0, 0, 0);
            ForeColor = foreColorNormal = Color.FromArgb(145, 145, 145);
            {//默认测试时发现还是要给一个默认值，否则没有mouseover会白色
                // The ForeColorMouseOver setter does not set this flag, so it is set here; both
                // hover and leave colour changes depend on it.
                HaveForeColorMouseOver = true;
                ForeColorMouseOver = Color.FromArgb(255, 255, 255);
            }

            textLabel.TextAlign = ContentAlignment.MiddleLeft;
            Margin = new Padding(0);
            Padding = new Padding(3);
            textLabel.FlatStyle = FlatStyle.Flat;
            textLabel.BackColor = System.Drawing.Color.Transparent;
            // Only a starting size; InitBtn and BmpIcon give the label its real bounds.
            textLabel.Bounds = Bounds;
            textLabel.MouseEnter += new System.EventHandler(onMouseEnter);
            textLabel.MouseLeave += new System.EventHandler(onMouseLeave);
            textLabel.MouseDown += new System.Windows.Forms.MouseEventHandler(onMouseDown);
            textLabel.MouseUp += new System.Windows.Forms.MouseEventHandler(onMouseUp);
            textLabel.MouseClick += new System.Windows.Forms.MouseEventHandler(onMouseClick);
            textLabel.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(onMouseDoubleClick);
            textLabel.MouseMove += new System.Windows.Forms.MouseEventHandler(onMouseMove);
            // Stays hidden until Text is set to something non-empty.
            textLabel.Visible = false;
            Controls.Add(textLabel);

            if (!IsLabel)
                Cursor = Cursors.Hand;
            else
                Cursor = Cursors.Default;
        }

        // MouseEnter
        protected override void OnMouseEnter(EventArgs e)
        {
            // Images change only if a hover image exists. Disabled shows the disabled image, or
            // else the selected or normal one. Enabled and selected shows the selected-over image
            // if there is one and otherwise keeps the current image. Enabled and not selected
            // shows the hover image.
            if (bmpMouseOver != null)
            {
                if (IsDisabled)
                {//如果按鈕被禁用了
                    if (bmpDisable != null)
                    {//如果该按鈕有禁用状态下的图片
                        if (BackgroundImage != bmpDisable)
                            BackgroundImage = bmpDisable;
                    }
                    else
                    {//如果没有，那么就显示一般状态下的按鈕，让用户知道是有这个按鈕的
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
                else//按鈕如果被启用了
                {
                    if (IsSelected)
                    {//如果被选中了
                        if (bmpSelectedOver != null)
                        {
                            if (BackgroundImage != bmpSelectedOver)
                            {
                                BackgroundImage = bmpSelectedOver;
                            }
                        }
                    }
                    else
                        BackgroundImage = bmpMouseOver;//如果没被选中，显示鼠标滑过状态下的图片
                }
            }
            // Order of precedence: the disabled colour if set, then the selected colour if set,
            // then the hover colour.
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
                    ForeColor = foreColorMouseOver;
                }
            }
            base.OnMouseEnter(e);
        }

        // MouseLeave
        protected override void OnMouseLeave(EventArgs e)
        {
            // Also the repaint routine used by IsDisabled and IsSelected, so it works out the
            // resting image from state alone: disabled first, then selected, then normal.
            if (IsDisabled)
            {//重新绘制此UserControl
                if (bmpDisable != null)
                {//如果该按钮有禁用下的状态图片
                    if (BackgroundImage != bmpDisable)
                    {
                        BackgroundImage = bmpDisable;
                    }
                }
                else
                {//如果没有，那么就显示一般状态的按钮图，让用户知道都有这样的一个按钮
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
            else if (IsSelected)//按钮处理启动状态下，并且Select，显示按下状态下的图片
            {
                // A selected button without a selected image falls back to the down image.
                if (bmpSelected != null)
                {
                    if (BackgroundImage != bmpSelected)
                    {
                        BackgroundImage = bmpSelected;
                    }
                }
                else if (bmpMouseDown != null)//各按钮，尤其是Act类的按钮，用于Active指示，因此目前状态是任何Act按钮都有Select数组进行分解，保证退到其他起始页面时每类Btn还能保存Selected状态
                {
                    if (BackgroundImage != bmpMouseDown)
                    {
                        BackgroundImage = bmpMouseDown;
                    }
                }
            }
            else//否则显示按钮默认的正常状态下的按钮图
            {
                if (bmpNormal != null)
                {
                    if (BackgroundImage != bmpNormal)
                    {
                        BackgroundImage = bmpNormal;
                    }
                }
            }
            if (HaveForeColorMouseOver)
            {
                if (IsDisabled && HaveForeColorDisable)
                {//如果禁用了，就用禁用状态下的颜色
                    ForeColor = foreColorDisable;
                }
                else if (IsSelected && HaveForeColorSelected)
                {//如果被选种了，就用选中情况下的颜色
                    ForeColor = foreColorSelected;
                }
                else
                {//否则就用鼠标滑过之前的颜色
                    ForeColor = foreColorNormal;
                }
            }
            // Null comes from the state setters, and skipping base then raises no MouseLeave while
            // the pointer may still be over the button.
            if (e != null)
            {
                base.OnMouseLeave(e);
            }

        }

        // MouseDown
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Images change only if a down image exists; a disabled button shows its disabled or
            // normal image instead.
            if (bmpMouseDown != null)
            {
                if (IsDisabled)
                {
                    if (bmpDisable != null)
                    {//如果禁用了，就显示禁用状态的按钮图
                        BackgroundImage = bmpDisable;
                    }
                    else
                    {
                        if (bmpNormal != null)
                        {//否则就显示默认状态下的按钮图
                            BackgroundImage = bmpNormal;
                        }
                    } 

                }
                else if (bmpMouseDown != null)
                {//作用也是实现了对按下按钮效果的特别指定
                    BackgroundImage = bmpMouseDown;
                }
                else
                {// 按鈕类型是正常的情况下，显示默认背景状态
                    if (bmpNormal != null)
                    {
                        BackgroundImage = bmpNormal;
                    }
                }
            }
            // Applied only after a down colour was set; a disabled button with a disabled colour
            // keeps that colour, otherwise the down colour is used.
            if (HaveForeColorMouseDown)
            {
                if (IsDisabled && HaveForeColorDisable)
                {
                    //禁用了则在禁用状态下按下不变
                    ForeColor = foreColorDisable;
                }
                else if (HaveForeColorMouseDown)
                {//特别指定了按下状态下的颜色，则用指定的颜色
                    ForeColor = foreColorMouseDown;
                }
                else
                {
                    ForeColor = foreColorSelected;
                }
            }
            // Raises MouseDown for presses on the button and for those forwarded from the label.
            base.OnMouseDown(e);
        }

        // MouseUp
        protected override void OnMouseUp(MouseEventArgs e)
        {
            // Restores the resting image after a press: the disabled image if there is one, the
            // selected or down image for a selected button, or the normal image. An unselected
            // button without a down image was not changed by OnMouseDown and is left as it is.
            if (IsDisabled && bmpDisable != null)
            {
                BackgroundImage = bmpDisable;
            }
            else if (IsSelected)
            {
                if (BackgroundImage != bmpSelected)
                {
                    if (bmpSelected != null)
                        BackgroundImage = bmpSelected;
                    else if (bmpMouseDown != null)
                        BackgroundImage = bmpMouseDown;
                }
            }
            else if (bmpMouseDown != null)//如果有被指定的按下按钮
            {
                if (bmpNormal != null)
                {
                    BackgroundImage = bmpNormal;
                }
            }
            // A disabled button with a disabled colour keeps it; otherwise the normal colour
            // returns, and the hover colour comes back only at the next OnMouseEnter.
            if (HaveForeColorMouseDown)
            {
                if (IsDisabled && HaveForeColorDisable)
                {//如果Button是禁用的并且有对禁用状态指定了显示颜色，则用这个颜色
                    ForeColor = foreColorDisable;
                }
                else
                {//否则用其他的图的颜色即可
                    ForeColor = foreColorNormal;
                }
            }
            base.OnMouseUp(e);
        }

        // Paint
        protected override void OnPaint(PaintEventArgs e)
        {
            if (bmpIcon != null)
            {
                // Centred vertically and drawn over the background: a 16-pixel icon on a
                // 40-pixel-high button starts at y=12.
                int iTop = (Height - bmpIcon.Height) / 2;

                // 前面7个像素保持空白
                Rectangle rectDraw = new Rectangle(7, iTop, bmpIcon.Width, bmpIcon.Height);

                e.Graphics.DrawImage(bmpIcon, rectDraw);
            }

            // Enabled here is the WinForms property, separate from IsDisabled; when it is false,
            // bmpLabelDis fills the client area in place of normal painting.
            if (Enabled)
            {
                base.OnPaint(e);
            }
            else//不提供IsEnable属性（以将Btn设置为Label，参见textLabel.Enable = false）时启用的代码
            {
                if (bmpLabelDis != null)
                {
                    e.Graphics.DrawImage(bmpLabelDis, ClientRectangle);
                }
                else
                    base.OnPaint(e);
            }
        }

        // PaintBackground
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // The base draws BackColor and BackgroundImage before OnPaint adds the icon.
            base.OnPaintBackground(e);
        }

    }
}
