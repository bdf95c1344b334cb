/*
 * Shows a borderless, skinned start window where the user picks the lighting or macro page.
 * LoadSkin shapes the window from the welcome image and lays out four buttons from the WELCOME
 * button node. All four buttons report to Btn_MouseClick. A page button stores its page in
 * iSelPage and closes with OK, and the close button closes with iSelPage at -1. Control_MouseMove
 * drags the window by its top strip, keeping the grab point, isFirst and toBlock as state from one
 * mouse event to the next.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Xml;
using System.Resources;
using App.Tools;
using App.Struct;


namespace App.Popup
{
    public class WelcomeDlg : Form
    {
        private const Int32 WS_MINIMIZEBOX = 0x00020000;
        /// <summary>
        /// Adds the minimise-box style to the borderless window, because the MINI button sets the
        /// Minimized state.
        /// </summary>
        protected override CreateParams CreateParams { get { CreateParams createParams = base.CreateParams; createParams.Style |= WS_MINIMIZEBOX; return createParams; } }

        /// <summary>
        /// Grab point in client coordinates, recorded on the first left-button move after a release
        /// or a press below the top strip.
        /// </summary>
        int firstMouseX = 0;
        int firstMouseY = 0;
        /// <summary>
        /// True means the next left-button move records a new grab point instead of moving the
        /// window.
        /// </summary>
        bool isFirst = true;
        /// <summary>
        /// Flips on each move after the grab, so the window moves only on every second event,
        /// starting with the second one.
        /// </summary>
        bool toBlock = true;


        BitmapBtn m_btnLighting = new BitmapBtn();
        BitmapBtn m_btnMacro = new BitmapBtn();
        BitmapBtn m_CloseBtn = new BitmapBtn();
        BitmapBtn m_MiniBtn = new BitmapBtn();
         
          /// <summary>
          /// Public so it can be read after the dialog closes. It stays -1 unless the lighting or
          /// macro button was clicked.
          /// </summary>
          public int iSelPage = -1;
        private System.ComponentModel.IContainer components = null;
        public WelcomeDlg()
        {
            InitializeComponent();
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            UpdateStyles();

            // The icon is read from a file in the program folder, and the Icon constructor throws
            // if that file cannot be opened. Text and Name are set after InitializeComponent, so
            // they replace the values it assigned.
            this.Icon = new Icon(Commdefines.CurrentFolder + "RaldaRo.ico"); 
            this.Text = this.Name = "MK95";
            this.StartPosition = FormStartPosition.CenterScreen;

            LoadSkin();

            

            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Control_MouseMove);
        }


        private void LoadSkin()
        {

            Bitmap normalImg;
            XmlDocument xmlSkin = Main_Control.ca_Setting.xmlSkin;
            XmlDocument xmlButton = Main_Control.ca_Setting.xmlBtn;
            string strPath = Commdefines.SkinPath;


            normalImg = PublicObj.GetImageFile("root/" + "WELCOMEDLG/NORMAL", xmlSkin, strPath);

            Framewrok.Tools.BitmapRegion.CreateControlRegion(this, normalImg);

            // Only the normal image is given, so these buttons have no hover or pressed look.
            ButtonInfo buttoninfo = new ButtonInfo(normalImg, null, null, null, null, null);

            buttoninfo.xmlNode = xmlButton.SelectSingleNode("root/" + "WELCOME");
            buttoninfo.clickCallback = Btn_MouseClick;
            buttoninfo.parent = this;

            m_btnLighting.InitBtn(buttoninfo, "BUTTON_LIGHTING");
            m_btnMacro.InitBtn(buttoninfo, "BUTTON_MACRO");
            m_CloseBtn.InitBtn(buttoninfo, this, "BUTTON_CLOSE");
            m_MiniBtn.InitBtn(buttoninfo, this, "BUTTON_MINI");
        }

        private void Btn_MouseClick(object sender, MouseEventArgs e)
        {
            // Both page buttons set OK as the result, so a closed dialog with OK always has a page
            // in iSelPage.
            if (sender == m_btnLighting)
            {
                iSelPage = (int)Commdefines.PAGETABRESULT.PAGE_LIGHTING;
                DialogResult = DialogResult.OK;
                this.Close();
            }
            else if (sender == m_btnMacro)
            {
                iSelPage = (int)Commdefines.PAGETABRESULT.PAGE_MACRO;
                DialogResult = DialogResult.OK;
                this.Close();
            }
            else if (sender == m_CloseBtn)
            {
                // Closing returns Cancel with iSelPage at -1, which means no page was chosen.
                iSelPage = -1;
                this.Close();
            }
            else if (sender == m_MiniBtn)
            {
                // Minimising leaves the dialog open, and iSelPage and DialogResult are unchanged.
                WindowState = FormWindowState.Minimized;
            }
        }
        private void Control_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {

                // Dragging works only inside the top 60 pixels. Pressing lower down clears the
                // grab, so the window stays put. The offset math and the every-second-event
                // skipping work the same as in WarnDlg.
                if (e.Y >= 60)
                {
                    isFirst = true;
                }
                else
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
                            // For example, grabbing at (20,30) and moving to (26,28) shifts the
                            // form by (+6,-2). Because the form then sits under the cursor again,
                            // later events measure from the same grab point.
                            Location = new Point((Location.X + e.X - firstMouseX), Location.Y + e.Y - firstMouseY);
                        }
                        toBlock = !toBlock;
                    }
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
        /// The title and size set here are defaults. The constructor replaces the title and name,
        /// and LoadSkin reshapes the window from the skin bitmap.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // WelcomeDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 450);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Text = "WelcomeDlg";
            this.ResumeLayout(false);
        }

    }
}
