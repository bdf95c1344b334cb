/*
 * Shows a borderless, top-most warning dialog whose images and buttons come from the skin and
 * button XML nodes named by the key passed to the constructor. Every key gets a close button;
 * WRRNDLG_UPDATEAGAIN adds Yes and No, and WRRNDLG_DISCONNECT adds OK. Every button closes the
 * dialog, and only Yes sets DialogResult to OK. Holding the left button anywhere on the form drags
 * it, and Load centers it on the screen.
 */
using Framewrok.Tools;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Framewrok.Popup
{
    public class WarnDlg : System.Windows.Forms.Form
    {
        private int firstMouseX = 0;    //최초에 눌린 마우스의 x좌표
        private int firstMouseY = 0;    //최초에 눌린 마우스의 y좌표
        private bool isFirst = true;    //최초로 클릭을 한 상태인지
        private bool toBlock = true;

        /// <summary>
        /// The skin key builds the XPath root/&lt;key&gt; in both XML documents and is also copied
        /// into Name.
        /// </summary>
        private string m_SkinPath = "";

        BitmapBtn m_CloseBtn = new BitmapBtn();
        BitmapBtn m_YesBtn = new BitmapBtn();
        BitmapBtn m_NoBtn = new BitmapBtn();
        BitmapBtn m_OkBtn = new BitmapBtn();

        private IContainer components = null;

        public WarnDlg(string SkinPath)
        {
            this.Name = SkinPath;
            m_SkinPath = SkinPath;
            InitSetting();
        }

        private void InitSetting()
        {
            InitializeComponent();

            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            UpdateStyles();
            LoadSkin();
            ShowInTaskbar = false;
            
            this.MouseMove += new MouseEventHandler(Control_MouseMove);
            Load += new EventHandler(this.OnLoad);

            TopMost = true;
            this.Focus();
            this.Activate();
        }

        private void OnLoad(object sender, EventArgs e)
        {
            CenterToScreen();
        }

        private void LoadSkin()
        {
            Bitmap bmpControlNormal, bmpBtnOver, bmpBtnDown;

            System.Xml.XmlDocument xmlSkin = FormFrame.ca_Setting.xmlSkin, xmlbtn = FormFrame.ca_Setting.xmlBtn;
            string skinpath = Commdefines.SkinPath;

            bmpControlNormal = PublicObj.GetImageFile("root/"+m_SkinPath+"/NORMAL", xmlSkin, skinpath);
            bmpBtnOver = PublicObj.GetImageFile("root/" + m_SkinPath + "/OVER", xmlSkin, skinpath);
            bmpBtnDown = PublicObj.GetImageFile("root/" + m_SkinPath + "/DOWN", xmlSkin, skinpath);

            BitmapRegion.CreateControlRegion(this, bmpControlNormal);
            // bmpBtnDown fills two of the image slots and the other two are null. This one
            // ButtonInfo is shared by every button, and InitBtn picks each button by its key under
            // root/<key>.
            ButtonInfo popupbtn = new ButtonInfo(bmpControlNormal, bmpBtnOver, bmpBtnDown, null, bmpBtnDown, null);
            
            popupbtn.xmlNode = xmlbtn.SelectSingleNode("root/" + m_SkinPath);
            popupbtn.clickCallback = new MouseEventHandler(this.Btn_MouseClick);
            popupbtn.parent = this;

            m_CloseBtn.InitBtn(popupbtn, "BUTTON_CLOSE");
            // Any key other than these two leaves Yes, No and OK uninitialized, so only the close
            // button is set up.
            switch (m_SkinPath)
            {
                case "WRRNDLG_UPDATEAGAIN":
                    m_YesBtn.InitBtn(popupbtn, "BUTTON_YES");
                    m_NoBtn.InitBtn(popupbtn, "BUTTON_NO");
                    break;
                case "WRRNDLG_DISCONNECT":
                    m_OkBtn.InitBtn(popupbtn, "BUTTON_OK");
                    m_OkBtn.Focus();
                    break;
            }
        }

        /// <summary>
        /// When the dialog is modal, Close without an explicit DialogResult makes the result
        /// Cancel, so callers see OK only from the Yes button.
        /// </summary>
        private void Btn_MouseClick(object sender, MouseEventArgs e)
        {
            if (sender == m_CloseBtn)
            {
                Close();
            }
            else if (sender == m_YesBtn)
            {
                this.DialogResult = DialogResult.OK;
                Close();
            }
            else if (sender == m_NoBtn)
            {
                Close();
            }
            else if (sender == m_OkBtn)
            {
                Close();
            }
        }

        private void Control_MouseMove(object sender, MouseEventArgs e)
        {
            // No y limit applies here. The first left-button move anywhere records a grab point,
            // and after that every second move shifts Location by the pointer's offset from it.
            // For example, a grab at (40,10) followed by a move to (50,14) moves the form by
            // (10,4). Releasing the button sets isFirst again.
            if (e.Button == MouseButtons.Left)
            {
                if (isFirst)
                {
                    isFirst = false;
                    firstMouseX = e.X;
                    firstMouseY = e.Y;
                }
                else
                {
                    if (toBlock == false)
                        this.Location = new Point(Location.X + e.X - firstMouseX, Location.Y + e.Y - firstMouseY);
                    toBlock = !toBlock;
                }
            }
            else isFirst = true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(800, 450);
            this.Text = "WarnDlg";
        }
    }
}
