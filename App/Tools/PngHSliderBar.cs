/*
 * Horizontal image slider. init reads a comma-separated rectangle from an XML node, crops the
 * normal and pressed bitmaps to it, places the panel and an optional value label on the parent,
 * and adds a BitmapBtn thumb. Dragging the thumb with the left button moves it inside the panel,
 * turns its Left into a step index, and updates the value and label; callbackMove runs when the
 * step changes. Setting Value clamps it to min..max and places the thumb and label. init must run
 * before Value or the range setters are used, because they write to the label that init creates.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace App.Tools
{
    /// <summary>
    /// The thumb is a child of this panel, but the value label is added to the parent, so label
    /// positions are in parent coordinates.
    /// </summary>
    public class PngHSliderBar : Panel
    {
        #region Label

        /// <summary>
        /// Created in init but added to the parent only when bLabel is true; Value and dragging
        /// update it either way.
        /// </summary>
        Label lblSliderValue;

        public Bitmap BmpNormal
        {
            get { return bmpNormal; }
            set { bmpNormal = value; }
        }

        public Bitmap BmpMouseDown
        {
            get { return bmpMouseDown; }
            set { bmpMouseDown = value; }
        }

        /// <summary>
        /// Each range setter recomputes the step width and re-places the thumb through reLocation.
        /// </summary>
        public int MaxSliderValue
        {
            get { return maxSliderValue; }
            set
            {
                maxSliderValue = value;
                reLocation();
            }
        }

        public int MinSliderValue
        {
            get { return minSliderValue; }
            set
            {
                minSliderValue = value;
                reLocation();
            }
        }

        public int SliderStepValue
        {
            get { return sliderStepValue; }
            set
            {
                sliderStepValue = value;
                reLocation();
            }
        }

        /// <summary>
        /// init sets this to the rectangle width; the thumb travels over this width minus its own
        /// width.
        /// </summary>
        public int MovableWidth { get; set; }

        /// <summary>
        /// init sets this to 70 and places the label at this value minus the parent's Top.
        /// </summary>
        public int SliderValueTop { get; set; }

        BitmapBtn lblSlider;
        Bitmap bmpNormal;
        Bitmap bmpMouseDown;


        bool doubleSlider;
        int sliderValue;				//Slider value.
        int lblSliderValueInitLeft;	    //the init label Left point.
        int lblSliderValueMaxLeft;		//the max label Left point.

        /// <summary>
        /// The step index from the last drag event; label, value and callback change only when the
        /// new step differs.
        /// </summary>
        int OldStep;					//Point to the step index of slider.
        /// <summary>
        /// Pixels per step; reLocation sets it, and the drag handler divides the thumb Left by it.
        /// </summary>
        float stepWidth;

        int maxSliderValue;			//Max value of slider.
        int minSliderValue;			//min value of slider.
        int sliderStepValue;					//StepValue of slider.

        void reLocation()
        {
            // Integer division runs before the float conversion, so a partial last step is
            // dropped: min 0, max 10, step 3 gives count 3, not 3.33. sliderStepValue must be
            // nonzero.
            float count = (maxSliderValue - minSliderValue) / sliderStepValue;
            // An empty range leaves the step width and label limit as they were and does not
            // re-place the thumb.
            if (count == 0)
                return;
            // With MovableWidth 200, a 20-pixel thumb and count 5, each step is (200 - 20) / 5 =
            // 36 pixels.
            stepWidth = (MovableWidth - lblSlider.Width) / count;
            // The label's right limit is its start plus count whole steps, which is 5 * 36 = 180
            // in that example.
            lblSliderValueMaxLeft = lblSliderValueInitLeft + Convert.ToInt32(count * stepWidth);
            // The setter skips an equal value, so the value is cleared first to place the thumb
            // and label again.
            int value = sliderValue;
            sliderValue = int.MinValue;
            Value = value;
        }

        //判断是否处于第一次调用OnMouseMove
        int firstMouseX = 0;
        int firstMouseY = 0;
        bool isFirst = true;

        bool isDisabled = false;

        /// <summary>
        /// User painting with double buffering lets OnPaint draw the filled part without flicker;
        /// the defaults give a 0..1 range with step 1.
        /// </summary>
        public PngHSliderBar()
        {
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            lblSlider = new BitmapBtn();

            maxSliderValue = 1;			//default value.
            minSliderValue = 0;
            sliderStepValue = 1;
        }

        /// <summary>
        /// The rectangle is read from the node at btnInfo.btnStr, so btnStr must already be set;
        /// ButtonOffsetPicPos is one place that sets it.
        /// </summary>
        public void init(ButtonInfo btnInfo, bool bLabel)
        {
            doubleSlider = false;

            XmlNode xn = btnInfo.xmlNode.SelectSingleNode(btnInfo.btnStr);
            Rectangle rect = new Rectangle();

            string str = xn.InnerText;
            string[] point = str.Split(new char[] { ',' });
            // Field 0 is skipped, and fields 1 to 4 are X, Y, Width and Height. Text
            // "n,10,20,200,30" gives X 10, Y 20, Width 200, Height 30. Missing fields stay zero.
            for (int i = 0; i < point.Length; i++)
            {
                if (i == 1)
                    rect.X = Convert.ToInt32(point[i]);
                else if (i == 2)
                    rect.Y = Convert.ToInt32(point[i]);
                else if (i == 3)
                    rect.Width = Convert.ToInt32(point[i]);
                else if (i == 4)
                    rect.Height = Convert.ToInt32(point[i]);
            }

            SliderValueTop = 70;

            lblSliderValue = new Label();
            lblSliderValue.Text = string.Format("{0}", minSliderValue);
            MovableWidth = rect.Width;
            // The label starts at the rectangle's Left, while the panel itself is shifted by
            // offsetPos.
            lblSliderValueInitLeft = rect.Left;
            lblSliderValue.Top = SliderValueTop - btnInfo.parent.Top;
            lblSliderValue.AutoSize = true;

            Rectangle rectPic = rect;
            // The bitmaps are cropped at the rectangle shifted by offsetPicPos, and the panel
            // takes the cropped size.
            rectPic.Offset(btnInfo.offsetPicPos);

            if (btnInfo.bmpNormal != null)
                this.BmpNormal = btnInfo.bmpNormal.Clone(rectPic, btnInfo.bmpNormal.PixelFormat);
            if (btnInfo.bmpDown != null)
                BmpMouseDown = btnInfo.bmpDown.Clone(rectPic, btnInfo.bmpDown.PixelFormat);
            // The normal bitmap is the fixed background; OnPaint draws the pressed bitmap over the
            // part left of the thumb.
            this.BackgroundImage = BmpNormal;

            this.Left = rect.Left + btnInfo.offsetPos.X;
            this.Top = rect.Top + btnInfo.offsetPos.Y;
            this.Width = rectPic.Width;
            this.Height = rectPic.Height;
            this.BackColor = Color.FromArgb(255, 0, 0, 0);
            lblSlider.Left = 0;
            lblSlider.Top = 0;
            // Only MouseMove is handled. The first move with the left button held records the grab
            // point, and later moves drag the thumb.
            lblSlider.MouseMove += new MouseEventHandler(lblSlider_MouseMove);
            this.Controls.Add(lblSlider);

            btnInfo.parent.Controls.Add(this);
            if (bLabel)
                btnInfo.parent.Controls.Add(lblSliderValue);
            // Runs after the sizes and thumb are set, because the step width depends on
            // MovableWidth and the thumb width.
            reLocation();
        }

        /// <summary>
        /// Sets btnStr on btnInfo as a side effect. It returns the entry's position negated, so X
        /// 10, Y 20 gives (-10, -20).
        /// </summary>
        public Point ButtonOffsetPicPos(ButtonInfo btnInfo, string btnStr)
        {
            btnInfo.btnStr = btnStr;
            XmlNode xn = btnInfo.xmlNode.SelectSingleNode(btnInfo.btnStr);

            Rectangle rect = StringToPos(xn.InnerText);

            return new Point(rect.Left * -1, rect.Top * -1);
        }

        /// <summary>
        /// Fields after index 4 are ignored, and Convert.ToInt32 throws on a non-numeric field from
        /// 1 to 4.
        /// </summary>
        public static Rectangle StringToPos(string str)
        {
            Rectangle rect = new Rectangle();

            string[] point = str.Split(new char[] { ',' });
            for (int i = 0; i < point.Length; i++)
            {
                if (i == 1)
                    rect.X = Convert.ToInt32(point[i]);
                else if (i == 2)
                    rect.Y = Convert.ToInt32(point[i]);
                else if (i == 3)
                    rect.Width = Convert.ToInt32(point[i]);
                else if (i == 4)
                    rect.Height = Convert.ToInt32(point[i]);
            }

            return rect;
        }

        protected override void OnLocationChanged(EventArgs e)
        {
            base.OnLocationChanged(e);
        }

        void lblSlider_MouseMove(object sender, MouseEventArgs e)
        {
            if (sender is BitmapBtn)
            {
                Control control = (Control)sender;
                if (e.Button == MouseButtons.Left)
                {
                    if (isFirst)
                    {
                        isFirst = false;
                        //这里千万要注意，这里的X,Y坐标不是鼠标相对于桌面的坐标，而是相对于该控件的坐标
                        firstMouseX = e.X;
                        firstMouseY = e.Y;
                    }
                    else
                    {
                        if (!isDisabled)
                        {

                            // The new position is the thumb's location plus the cursor's offset
                            // from the grab point. A thumb at 40 grabbed at x 5, with the cursor
                            // now at x 12, moves to 47.
                            Point p = new System.Drawing.Point(control.Location.X + e.X - firstMouseX, control.Location.Y + e.Y - firstMouseY);
                            int oldLeft = control.Left;

                            // Keeps the thumb inside the panel; at either end the label also snaps
                            // to its first or last position.
                            if (p.X < 0)
                            {
                                control.Left = 0;
                                lblSliderValue.Left = lblSliderValueInitLeft;
                            }
                            else if ((p.X + control.Width) > this.Width)
                            {
                                control.Left = this.Width - control.Width;
                                lblSliderValue.Left = lblSliderValueMaxLeft;
                            }
                            else
                            {
                                control.Left = p.X;
                            }
                            // Repaints only when the thumb moved, so the filled part is redrawn.
                            if (oldLeft != control.Left)
                            {
                                this.Refresh();
                            }
                            // Left 47 with 36-pixel steps gives 47 / 36 = 1.31, which rounds to
                            // step 1; Convert.ToInt32 rounds halves to even.
                            int step = Convert.ToInt32(control.Left / stepWidth);
                            if (step != OldStep)
                            {
                                lblSliderValue.Left = lblSliderValueInitLeft + Convert.ToInt32(step * stepWidth);
                                // The value comes from the step and not through Value's setter, so
                                // the thumb is not snapped to the step position.
                                sliderValue = minSliderValue + step * sliderStepValue;
                                lblSliderValue.Text = Convert.ToString(sliderValue);
                                if (callbackMove != null)
                                    callbackMove(this, sliderValue);
                            }
                            OldStep = step;
                        }
                    }
                }
                else
                {
                    // A move without the left button held resets the grab, so the next press
                    // records a new offset.
                    isFirst = true;
                }
            }
        }
        #endregion

        #region Propertys

        /// <summary>
        /// Only dragging calls this; setting Value does not.
        /// </summary>
        public CallbackMove callbackMove = null;
        public delegate void CallbackMove(object sender, int iValue);


        /// <summary>
        /// Blocks dragging and copies the state into the thumb's IsSelected; Value can still be set
        /// while disabled.
        /// </summary>
        public bool IsDisabled
        {
            get { return isDisabled; }
            set
            {
                if (isDisabled != value)
                {
                    isDisabled = value;
                    ControlBar.IsSelected = value;

                }

            }
        }

        public BitmapBtn ControlBar
        {
            get { return lblSlider; }
        }

        /// <summary>
        /// Only hides or shows the thumb; init resets the field without changing visibility.
        /// </summary>
        public bool DoubleSlider
        {
            get { return doubleSlider; }
            set
            {
                if (doubleSlider != value)
                {
                    doubleSlider = value;
                    if (doubleSlider)
                    {
                        lblSlider.Visible = false;
                    }
                    else
                    {
                        lblSlider.Visible = true;
                    }
                }
            }
        }

        /// <summary>
        /// Out-of-range values are clamped to min or max. An equal value returns at once, which is
        /// why reLocation clears the field first.
        /// </summary>
        public int Value
        {
            get { return this.sliderValue; }
            set
            {
                if (this.sliderValue == value)
                    return;
                if (value < minSliderValue)
                {
                    this.sliderValue = minSliderValue;
                }
                else if (value > maxSliderValue)
                {
                    this.sliderValue = maxSliderValue;
                }
                else
                {
                    this.sliderValue = value;
                }
                // The thumb is placed in proportion to the value, not by steps: value 5 in 0..10
                // with 180 pixels of travel gives 5 * 180 / 10 = 90.
                float thumbLeft = (this.sliderValue - this.minSliderValue) * (MovableWidth - lblSlider.Width);
                thumbLeft /= this.maxSliderValue - this.minSliderValue;
                lblSlider.Left = Convert.ToInt32(thumbLeft);
                // The label uses whole steps: with step 2, (5 - 0) / 2 gives 2 by integer
                // division, and 2 * 36 = 72, so the label can trail the thumb.
                lblSliderValue.Left = lblSliderValueInitLeft + Convert.ToInt32((this.sliderValue - this.minSliderValue) / sliderStepValue * stepWidth);
                lblSliderValue.Text = Convert.ToString(this.sliderValue);
                // Requests a repaint so the filled part follows the new thumb position.
                Invalidate();
            }
        }
        #endregion
        private void InitializeComponent()
        {
            this.SuspendLayout();

            this.ResumeLayout(false);
        }

        /// <summary>
        /// 渲染背景图
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPaint(PaintEventArgs e)
        {
            // The same rectangle is used as source and destination, so the pressed strip from x 0
            // to the thumb's Left lines up pixel for pixel with the background.
            System.Drawing.Graphics g = e.Graphics;
            //画背景
            Rectangle rect = new Rectangle(0, 0, lblSlider.Left, this.Height);
            if (bmpMouseDown != null)
                g.DrawImage(bmpMouseDown, rect, rect, GraphicsUnit.Pixel);
        }
    }
}
