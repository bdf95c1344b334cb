/*
 * Shows a borderless, skinned notice or confirmation popup whose skin key, given to the
 * constructor, selects its images, its buttons and its window name. LoadSkin shapes the window
 * from the normal image and creates the close button plus either an OK button or a Yes/No pair,
 * depending on the key; any key not listed gets only the close button. Only the Yes button sets
 * DialogResult to OK, so callers test for OK to detect confirmation. Dragging anywhere on the form
 * with the left button moves it.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Xml;
using System.Resources;
using App.Struct; 
using App.Tools;



namespace App.Popup
{
    public class WarnDlg : Form
    {
        int firstMouseX = 0;
        int firstMouseY = 0;
        /// <summary>
        /// isFirst marks the start of a drag, and toBlock alternates on each move so that only
        /// every other move event shifts the window.
        /// </summary>
        bool isFirst = true;
        bool toBlock = true;

        string m_SkinPath = "";

        BitmapBtn m_CloseBtn = new BitmapBtn();

        BitmapBtn m_YesBtn = new BitmapBtn();
        BitmapBtn m_NoBtn = new BitmapBtn();
        BitmapBtn m_OkBtn = new BitmapBtn();
        private System.ComponentModel.IContainer components = null;
        public WarnDlg(string SkinPath)
        {
            this.Name = SkinPath;
            // The key must be stored before InitSetting, because LoadSkin and the start-position
            // choice both read it.
            m_SkinPath = SkinPath;
            InitSetting();
        }

        private void InitSetting()
        {
            InitializeComponent();
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            UpdateStyles();

            LoadSkin();

            // Only WRRNDLG_KBMODE centres on the screen; every other key uses a manual position,
            // and OnLoad then centres the dialog over its parent.
            if (m_SkinPath == "WRRNDLG_KBMODE") this.StartPosition = FormStartPosition.CenterScreen;
            else this.StartPosition = FormStartPosition.Manual;

            ShowInTaskbar = false;



            Load += new System.EventHandler(OnLoad);

            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Control_MouseMove);
        }

        private void OnLoad(object sender, EventArgs e)
        {
            if (m_SkinPath == "WRRNDLG_KBMODE") this.CenterToScreen();
            else  this.CenterToParent();
        }
        private void LoadSkin()
        {

            Bitmap normalImg, mouseDownImg, mouseOverImg;
            XmlDocument xmlSkin = Main_Control.ca_Setting.xmlSkin;
            XmlDocument xmlButton = Main_Control.ca_Setting.xmlBtn;
            string strPath = Commdefines.SkinPath;


            normalImg = PublicObj.GetImageFile("root/" + m_SkinPath + "/NORMAL", xmlSkin, strPath);
            mouseOverImg = PublicObj.GetImageFile("root/" + m_SkinPath + "/OVER", xmlSkin, strPath);
            mouseDownImg = PublicObj.GetImageFile("root/" + m_SkinPath + "/DOWN", xmlSkin, strPath);


            Framewrok.Tools.BitmapRegion.CreateControlRegion(this, normalImg);

            // No disabled image is supplied, and the pressed image is passed a second time in a
            // later slot.
            ButtonInfo buttoninfo = new ButtonInfo(normalImg, mouseOverImg, mouseDownImg, null, mouseDownImg, null);

            buttoninfo.xmlNode = xmlButton.SelectSingleNode("root/" + m_SkinPath);
            buttoninfo.clickCallback = Btn_MouseClick;
            buttoninfo.parent = this;

            //X 버튼
            m_CloseBtn.InitBtn(buttoninfo, "BUTTON_CLOSE");
            // The case labels must match the node names under root in both skin XMLs, since the
            // same key builds both lookup paths.
            switch (m_SkinPath)
            {
                case "WRRNDLG_MAXPROFILE":
                    m_OkBtn.InitBtn(buttoninfo, "BUTTON_OK");
                    break;
                case "WRRNDLG_MINIPROFILE":
                    m_OkBtn.InitBtn(buttoninfo, "BUTTON_OK");
                    break;
                case "WRRNDLG_DELPROFILE":
                    m_YesBtn.InitBtn(buttoninfo, "BUTTON_YES");
                    m_NoBtn.InitBtn(buttoninfo, "BUTTON_NO");
                    break;
                case "WRRNDLG_KBMODE":
                    m_OkBtn.InitBtn(buttoninfo, "BUTTON_OK");
                    break;
                case "WRRNDLG_MACRO":
                    m_OkBtn.InitBtn(buttoninfo, "BUTTON_OK");
                    break;
                case "WRRNDLG_UPDATE":
                    m_YesBtn.InitBtn(buttoninfo, "BUTTON_YES");
                    m_NoBtn.InitBtn(buttoninfo, "BUTTON_NO");
                    break;
            }

        }

        /// <summary>
        /// The close, No and OK buttons close the dialog without setting DialogResult; only Yes
        /// sets it to OK.
        /// </summary>
        private void Btn_MouseClick(object sender, MouseEventArgs e)
        {
            if (sender == m_CloseBtn)
            {
                this.Close();
            }
            else if (sender == m_YesBtn)
            {
                DialogResult = DialogResult.OK;
                this.Close();
            }
            else if (sender == m_NoBtn)
            {
                this.Close();

            }
            else if (sender == m_OkBtn)
            {
                this.Close();
            }
        }
        /// <summary>
        /// The first left-button move records the grab point in client coordinates, and later moves
        /// shift Location by the cursor's offset from that point. For example, with a grab at
        /// (10,10) and the cursor reported at (15,12), the window moves by (5,2), which puts the
        /// cursor back at (10,10). Because toBlock starts true, the first move after the grab is
        /// skipped and then every second move is applied. A move without the left button resets
        /// isFirst but not toBlock.
        /// </summary>
        private void Control_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // 맨 처음 시작 시
                if (isFirst)
                {
                    isFirst = false;
                    firstMouseX = e.X;        // 커서의 x 좌표를 계속 접근해야 하므로
                    firstMouseY = e.Y;        // 커서의 y 좌표를 계속 접근해야 하므로
                }
                else
                {
                    // 이동시킬겁니다.

                    if (!toBlock)
                    {
                        Location = new Point((Location.X + e.X - firstMouseX), Location.Y + e.Y - firstMouseY);
                    }
                    toBlock = !toBlock;
                }
            }
            else    // 마우스를 떼었을 때
                isFirst = true;
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // WarnDlg
            // 
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.ResumeLayout(false);

        }
    }
}
