/*
 * Adds a borderless TextBox inside the image button. InitBtn first lays the button out from the
 * skin, then places the box with a 2-pixel inset and white background with black text.
 * SetMinToMaxNumber and IsFileName attach EditRestrict key filters to the box; the numeric one
 * also adds handlers that keep the number in range on each change and on losing focus. IsDisabled
 * also disables the box and swaps its normal and disabled colours. The box's mouse enter and leave
 * drive the button's hover images.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace App.Tools
{
    public class BitmapEdit :BitmapBtn
    {
        /// <summary>
        /// 界面上显示的edit文本框控件
        /// 该控件不能使用HD Type属性,导致其有时会在按钮后面显示Text,需要外部程序自行控制其显示/隐藏
        /// </summary>
        public TextBox txtEdit = new TextBox();
        private Color backColor;
        private Color foreColor;
        private Color disableBackColor;
        private Color disableForeColor;

        /// <summary>
        /// Both are 0 until SetMinToMaxNumber sets the range, and the handlers that use them are
        /// attached only there.
        /// </summary>
        private int m_iMinNum = 0;
        private int m_iMaxNum = 0;
        protected bool isFileName = false;

        public BitmapEdit()
        {
            textLabel.Visible = false;//防止继承过程中重复放置Text
        }

        /// <summary>
        /// 普通状态下的编辑框背景颜色
        /// </summary>
        public Color NormalBackColor
        {
            get
            {
                return backColor;
            }
            set
            {
                backColor = value;
            }
        }

        /// <summary>
        /// 普通状态下的编辑框文字颜色
        /// </summary>
        public Color NormalForeColor
        {
            get
            {
                return foreColor;
            }
            set
            {
                foreColor = value;
            }
        }

        public Color DisableBackColor
        {
            get
            {
                return disableBackColor;
            }
            set
            {
                disableBackColor= value;
            }
        }

        public Color DisableForeColor
        {
            get
            {
                return disableForeColor;
            }
            set
            {
                disableForeColor = value;
            }
        }

        public bool IsFileName
        {
            get
            {
                return isFileName;
            }
            set
            {
                isFileName = value;
                if (value)
                {
                    // Removing first keeps a single subscription however often true is set; a new
                    // delegate for the same static method counts as equal and is removed.
                    txtEdit.KeyPress -= new KeyPressEventHandler(EditRestrict.FileNameKeyPress);
                    txtEdit.KeyPress += new KeyPressEventHandler(EditRestrict.FileNameKeyPress);
                }
                else
                {
                    txtEdit.KeyPress -= new KeyPressEventHandler(EditRestrict.FileNameKeyPress);
                }
            }
        }

        /// <summary>
        /// Values are clamped on every change, a value under the minimum only once it has as many
        /// digits as the minimum: with a range of 10..100, "5" may be typed on the way to "50", and
        /// it becomes "10" when the box loses focus. Pasted text that is not a number parses to 0
        /// and is then clamped.
        /// </summary>
        public void SetMinToMaxNumber(int iMinNum,int iMaxNum)
        {
            m_iMinNum = iMinNum;
            m_iMaxNum = iMaxNum;
            txtEdit.KeyPress -= new KeyPressEventHandler(EditRestrict.NumberKeyPress);
            txtEdit.KeyPress += new KeyPressEventHandler(EditRestrict.NumberKeyPress);
            txtEdit.TextChanged -= new EventHandler(OnRestrictTextChanged);
            txtEdit.TextChanged += new EventHandler(OnRestrictTextChanged);
            txtEdit.LostFocus += new EventHandler(OnLostFocusRestrictText);
        }

        private void OnLostFocusRestrictText(object sender, EventArgs e)
        {
            TextBox txt = (TextBox)sender;
            // Empty text is allowed while typing so the box can be cleared; losing focus fills in
            // the minimum, as it does for a value left under it.
            int iNum;
            // With a minimum of 10, leaving the box at "5" or empty sets "10"; text that does not
            // parse counts as 0.
            int.TryParse(txt.Text, out iNum);
            if (!(txt.Text.Length > 0) || iNum < m_iMinNum)
            {
                txt.Text = m_iMinNum.ToString();
            }
        }

        private  void OnRestrictTextChanged(object sender, EventArgs e)
        {
            TextBox txt = (TextBox)sender;
            if (!(txt.Text.Length > 0))
            {
                return;
            }
            int iNum;
            int.TryParse(txt.Text,out iNum);

            // With a range of 10..100, "05" parses to 5 but has two digits and becomes "10", and
            // "150" becomes "100". Setting Text raises TextChanged again, which then finds the
            // value in range and stops.
            if (iNum < m_iMinNum && txt.Text.Length >= m_iMinNum.ToString().Length)
            {
                txt.Text = m_iMinNum.ToString();
            }
            else if (iNum> m_iMaxNum)
            {
                txt.Text = m_iMaxNum.ToString();
            }
        }

        public override void InitBtn(ButtonInfo btnInfo, Control parent)
        {
            // Must run first: it sets the button's size, which the box's inset size below is
            // computed from.
            base.InitBtn(btnInfo, parent);

            Controls.Add(txtEdit);
            txtEdit.Cursor = Cursors.Hand;
            txtEdit.BorderStyle = BorderStyle.None;
            txtEdit.Margin = new Padding(0);
            txtEdit.Padding = new Padding(0);
            txtEdit.AutoSize = false;
            // These replace any colours set earlier, so use SetColor and the Disable* properties
            // after InitBtn.
            txtEdit.BackColor = NormalBackColor = Color.FromArgb(255, 255, 255);
            txtEdit.ForeColor = NormalForeColor = Color.FromArgb(0, 0, 0);

            DisableForeColor = Color.FromArgb(145, 145, 145);
            DisableBackColor = Color.FromArgb(0, 0, 0);


            txtEdit.Left = 2;
            txtEdit.Top = 2;
            // Insets are mirrored on the right and bottom: on a 100x24 button the box is 96x20 at
            // (2,2).
            txtEdit.Width = this.Width - txtEdit.Left * 2;
            txtEdit.Height = this.Height - txtEdit.Top * 2;

            // Moving onto the box raises the button's MouseLeave, so entering it applies the hover
            // state again.
            txtEdit.MouseEnter += new System.EventHandler(onMouseEnter);
            txtEdit.MouseLeave += new System.EventHandler(onMouseLeave);
        }

        public void SetWidthHeight( int ileft,int iTop )
        {
            // For example, left 4 and top 3 on a 100x24 button give a 92x18 box.
            txtEdit.Left = ileft;
            txtEdit.Top = iTop;
            txtEdit.Width = this.Width - txtEdit.Left * 2;
            txtEdit.Height = this.Height - txtEdit.Top * 2;
        }
        /// <summary>
        /// 设置编辑框 普通状态的颜色
        /// </summary>
        public void SetColor(Color back,Color fore)
        {
            // The button and the text box take the colours, which are kept as the normal ones
            // that IsDisabled applies again.
            this.BackColor = back;
            this.ForeColor = fore;
            txtEdit.BackColor = NormalBackColor = back;
            txtEdit.ForeColor = NormalForeColor = fore;
        }

        // 禁用，尤其是不光String.Empty还应禁用
        public override bool IsDisabled
        {
            get
            {
                return base.IsDisabled;
            }
            set
            {
                // The base setter runs first, so IsDisabled below reads the new value and the
                // button image is already refreshed.
                base.IsDisabled = value;

                txtEdit.Enabled = !value;

                if (IsDisabled)
                {
                    txtEdit.BackColor = DisableBackColor;
                    txtEdit.ForeColor = DisableForeColor;
                }
                else
                {
                    txtEdit.BackColor = NormalBackColor;
                    txtEdit.ForeColor = NormalForeColor;
                }
            }
        }

        // MouseEnter
        protected new void onMouseEnter(object sender, EventArgs e)
        {
            //txtEdit消息转发到主Btn上
            OnMouseEnter(e);
        }

        // MouseLeave
        protected new void onMouseLeave(object sender, EventArgs e)
        {
            // Passes the box's non-null args, so base.OnMouseLeave runs and MouseLeave is raised.
            OnMouseLeave(e);
        }

    }
}
