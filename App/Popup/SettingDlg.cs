/*
 * Shows a borderless, skinned popup of toggle buttons that edit the current profile's setting and
 * lighting flags, then save the profile and send a device command after each change. The
 * constructor builds every control from the skin XML in LoadSkin, fills the version label and
 * mirrors the stored data into the controls through PutAllSetting. Clicks go through
 * Btn_MouseClick, which either closes the dialog, optionally with a page choice in iSelPage, or
 * flips a flag and persists it. The quick-mode button and the five lock buttons are coupled:
 * RefreshQuickModeStatus sets all six flags together, and RefreshModeStatus clears quick mode once
 * every lock and the LED flag are off.
 */
using System;
using System.Xml;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;
using App.Struct;
using App.Tools;

namespace App.Popup
{
    [System.ComponentModel.DesignerCategory("code")]
    public class SettingDlg : Form
    {
        private const Int32 WM_NCACTIVATE = 0x0086;
        /// <summary>
        /// Starts from the base class's creation parameters and ORs in one extra extended-style
        /// bit, so any styles the base sets are kept.
        /// </summary>
        protected override CreateParams CreateParams { get { CreateParams createParams = base.CreateParams; createParams.ExStyle |= 0x02000000; return createParams; } }


        // BitmapBtn
        private BitmapBtn m_btnLighting = new BitmapBtn();
        private BitmapBtn m_btnMacro = new BitmapBtn();
        private BitmapBtn m_btnSetting = new BitmapBtn();

        private BitmapBtn m_btnQuickMode = new BitmapBtn();
        /// <summary>
        /// Public, unlike most of the other buttons, so code outside the dialog can reach it.
        /// </summary>
        public  BitmapBtn m_btnLockWinKey = new BitmapBtn();
        private BitmapBtn m_btnLockTab = new BitmapBtn();
        private BitmapBtn m_btnLockAlt = new BitmapBtn();
        private BitmapBtn m_btnLockLShift = new BitmapBtn();
        private BitmapBtn m_btnLockApp = new BitmapBtn();

        private BitmapBtn m_btnUpdate = new BitmapBtn();
        public BitmapBtn m_btnDisableLed = new BitmapBtn();

        // Edit
        private BitmapBtn m_BtnVer = new BitmapBtn();
        private BitmapEdit m_BtnEdit = new BitmapEdit();


        /// <summary>
        /// Read from the current profile once, when the dialog is created; the handlers change its
        /// fields and then call currentProfileData.Save.
        /// </summary>
        private SettingData m_settingData = Main_Control.ca_Setting.currentProfileData.settingData;
        // 라이팅 데이타
        private LightingData m_lightData = Main_Control.ca_Setting.currentProfileData.lightData;

        private ToolTip toolTip1 = new ToolTip();

        XmlDocument xmlInfo = Main_Control.ca_Setting.xmlInfo;

        /// <summary>
        /// Page the caller should open after the dialog closes; it stays -1 unless the lighting or
        /// macro button was clicked.
        /// </summary>
        public int iSelPage = -1;
        /// <summary>
        /// iTextsize sizes the version label font and iTextsize1 the update button font; both are
        /// used only inside LoadSkin.
        /// </summary>
        int iTextsize = 9;
        int iTextsize1 = 10;
        /// <summary>
        /// Number of consecutive WM_NCACTIVATE messages seen by WndProc; any other message resets
        /// it to zero.
        /// </summary>
        int nc_count = 0;
        private System.ComponentModel.IContainer components = null;
        public SettingDlg()
        {
            InitializeComponent();
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            UpdateStyles();

            ShowInTaskbar = false;
            Opacity = 0.9;
            // Pixels drawn in the form's background colour become fully transparent, while the
            // rest of the window is drawn at 90% opacity.
            TransparencyKey = BackColor;

            // The font sizes must be chosen before LoadSkin runs, because LoadSkin builds its
            // fonts from them: 9 and 10 when CurrentResolution is true, 7 and 8 otherwise.
            if (Commdefines.CurrentResolution) 
            {
                iTextsize = 9;
                iTextsize1 = 10;
            }
            else
            {
                iTextsize = 7;
                iTextsize1 = 8;
            }



            LoadSkin();

            // create ToolTips
            toolTip1.AutoPopDelay = 5000;
            toolTip1.InitialDelay = 100;
            toolTip1.ReshowDelay = 100;
            toolTip1.ShowAlways = true;



            XmlNode xmlNode = xmlInfo.SelectSingleNode("root/" + "MAIN");
            // The version label text comes from the VER child of root/MAIN in the info XML; if VER
            // is absent, the label stays blank.
            XmlNode xmlVER = xmlNode.SelectSingleNode("VER");
            if (xmlVER != null) m_BtnVer.Text = xmlVER.InnerText;
            else m_BtnVer.Text = "";

            // Runs after LoadSkin has attached OnEditTextChanged, so writing the sleep value into
            // the edit box here can raise that handler, which saves the profile and sends
            // DEV_LIGHTING_SLP.
            PutAllSetting();



            this.Load += new EventHandler(SettingDlg_Load);

        }

        /// <summary>
        /// Each WM_NCACTIVATE message raises nc_count and every other message resets it. The fourth
        /// message in a row closes the dialog with OK. Every message, counted or not, still goes on
        /// to base.WndProc.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_NCACTIVATE)
            {
                nc_count++;
                if( 3 < nc_count)
                {
                    nc_count = 0;
                    DialogResult = DialogResult.OK;
                    Close();	
                }
            }
            else
            {
                nc_count = 0;
            }
            base.WndProc(ref m);
           
        }
        private void SettingDlg_Load(object sender,EventArgs e)
        { 
        }

        /// <summary>
        /// Loads the four state images from the SETTINGDLG entries of the skin XML and sets the
        /// form's region from the normal image. It then fills one ButtonInfo that all buttons
        /// share; each InitBtn call picks its own entry by name under root/SETTING in the button
        /// XML.
        /// </summary>
        private void LoadSkin()
        {

            Bitmap normalImg, mouseDownImg, mouseOverImg, disableImg;
            XmlDocument xmlSkin = Main_Control.ca_Setting.xmlSkin;
            XmlDocument xmlButton = Main_Control.ca_Setting.xmlBtn;
            string strPath = Commdefines.SkinPath;

            normalImg = PublicObj.GetImageFile("root/" + "SETTINGDLG/NORMAL", xmlSkin, strPath);
            mouseDownImg = PublicObj.GetImageFile("root/" + "SETTINGDLG/DOWN", xmlSkin, strPath);
            mouseOverImg = PublicObj.GetImageFile("root/" + "SETTINGDLG/OVER", xmlSkin, strPath);
            disableImg = PublicObj.GetImageFile("root/" + "SETTINGDLG/DISABLE", xmlSkin, strPath);




            Framewrok.Tools.BitmapRegion.CreateControlRegion(this, normalImg);




            ButtonInfo buttoninfo = new ButtonInfo(normalImg, mouseOverImg, mouseDownImg, disableImg, null, null);

            buttoninfo.xmlNode = xmlButton.SelectSingleNode("root/" + "SETTING");
            buttoninfo.clickCallback = Btn_MouseClick;
            buttoninfo.parent = this;
            buttoninfo.bTransparentBG = true;
            buttoninfo.btnStr = "BUTTON_VER";
            // The version button is set up with the shared info, whose btnStr is set just above,
            // and then made a label with fixed grey text.
            m_BtnVer.InitBtn(buttoninfo, this);
            m_BtnVer.IsLabel = true;
            m_BtnVer.TextFont = new Font(Commdefines.FontGOTHICB, iTextsize, FontStyle.Bold);
            m_BtnVer.InitTextColor(Color.FromArgb(83, 82, 80), Color.FromArgb(83, 82, 80), Color.FromArgb(83, 82, 80));
            m_btnLighting.InitBtn(buttoninfo, "BUTTON_LIGHTING");
            m_btnMacro.InitBtn(buttoninfo, "BUTTON_MACRO");
            m_btnSetting.InitBtn(buttoninfo, "BUTTON_SETTING");

            m_btnQuickMode.InitBtn(buttoninfo, "BUTTON_QUICKMODE");

            m_btnLockWinKey.InitBtn(buttoninfo, "BUTTON_LOCK_WINKEY");
            m_btnLockTab.InitBtn(buttoninfo, "BUTTON_LOCK_TABKEY");
            m_btnLockAlt.InitBtn(buttoninfo, "BUTTON_LOCK_ALTKEY");
            m_btnLockLShift.InitBtn(buttoninfo, "BUTTON_LOCK_LSHIFTKEY");
            m_btnLockApp.InitBtn(buttoninfo, "BUTTON_LOCK_APPKEY");

            m_btnUpdate.InitBtn(buttoninfo, "BUTTON_UPDATE");
            m_btnUpdate.TextFont = new Font(Commdefines.FontGOTHICB, iTextsize1, FontStyle.Bold);
            m_btnUpdate.InitTextColor(Color.FromArgb(142, 142, 142), Color.FromArgb(255, 255, 255), Color.FromArgb(255, 255, 255));
            // The update button starts disabled and blank; only PutAllSetting enables it and gives
            // it text, and only when an update flag is set.
            m_btnUpdate.IsDisabled = true;
            m_btnUpdate.Enabled = false;
            m_btnUpdate.Text = "";
            m_btnUpdate.TextAlign = ContentAlignment.MiddleLeft;
            m_btnDisableLed.InitBtn(buttoninfo, "BUTTON_DISABLE_LED");

    

            m_BtnEdit.InitBtn(buttoninfo, "EDIT_LED_SLEEP");
            // Limits the sleep edit box to 0 through 255, and its KeyPress handler filters
            // keystrokes through EditRestrict.NumberKeyPress.
            m_BtnEdit.SetMinToMaxNumber(0, 255);

            m_BtnEdit.SetWidthHeight(0, 0);// 크기 조절 안함.
            m_BtnEdit.txtEdit.TextChanged += new EventHandler(OnEditTextChanged);
            m_BtnEdit.txtEdit.KeyPress += new KeyPressEventHandler(EditRestrict.NumberKeyPress);
            m_BtnEdit.SetColor(Color.FromArgb(255, 1, 205, 206), Color.FromArgb(255, 0, 0, 0));

            m_BtnEdit.txtEdit.TextAlign = HorizontalAlignment.Center;
        }

        /// <summary>
        /// For each non-empty text change, the handler parses the text into sleepMin, saves the
        /// profile and sends DEV_LIGHTING_SLP. It then rewrites the box if the text differs from
        /// the parsed number: "007" becomes "7", which raises TextChanged once more, and that
        /// second pass finds a match and stops. Empty text leaves sleepMin unchanged.
        /// </summary>
        private void OnEditTextChanged(object sender, EventArgs e)
        {
            if (sender is TextBox)
            {
                int iValue = 0;
                string tempstrValue = ((TextBox)sender).Text;
                if (!(tempstrValue.Length > 0)) iValue = 0;
                else int.TryParse(((TextBox)sender).Text, out iValue);

                if (m_BtnEdit.txtEdit == sender)
                {
                    if (m_BtnEdit.txtEdit.Text != string.Empty)
                    {
                        // TryParse stores 0 when parsing fails, so text such as "abc" sets
                        // sleepMin to 0 and the box is rewritten to "0".
                        int.TryParse(m_BtnEdit.txtEdit.Text, out m_settingData.sleepMin);
                        Main_Control.ca_Setting.currentProfileData.Save();
                        Main_Control.RunHIDMessage((UInt32)HID_COMMAND.DEV_LIGHTING_SLP, 0, 0);
                        if (m_BtnEdit.txtEdit.Text != m_settingData.sleepMin.ToString()) m_BtnEdit.txtEdit.Text = m_settingData.sleepMin.ToString();
                    }
                }
            }
        }

        /// <summary>
        /// Settings, lighting and macro buttons close the dialog with OK. Only lighting and macro
        /// set iSelPage, so the settings button leaves it at -1. The other buttons flip one flag,
        /// save and notify the device, keeping the dialog open.
        /// </summary>
        private void Btn_MouseClick(object sender, MouseEventArgs e)
        {
            if (sender == m_btnSetting)
            {
                DialogResult = DialogResult.OK;
                Close();
            }
            else if (sender == m_btnLighting)
            {
                iSelPage = (int)Commdefines.PAGETABRESULT.PAGE_LIGHTING;
                DialogResult = DialogResult.OK;
                Close();
            }
            else if (sender == m_btnMacro)
            {
                iSelPage = (int)Commdefines.PAGETABRESULT.PAGE_MACRO;
                DialogResult = DialogResult.OK;
                Close();
            }
            else if (sender == m_btnQuickMode)
            {

                // RefreshQuickModeStatus copies the new quick-mode value onto all five lock flags
                // and saves. PutAllSetting then redraws the buttons before the device is told
                // through DEV_SETWIN.
                m_settingData.bQuickmode = !m_settingData.bQuickmode;
                RefreshQuickModeStatus(m_settingData.bQuickmode);
                PutAllSetting();
                Main_Control.RunHIDMessage((int)HID_COMMAND.DEV_SETWIN, 0, 0);
            }
            else if (sender == m_btnLockWinKey)
            {
                m_settingData.bLockWin = !m_settingData.bLockWin;
                RefreshModeStatus();
            }
            else if (sender == m_btnLockTab)
            {
                m_settingData.bLockTab = !m_settingData.bLockTab;
                RefreshModeStatus();
            }
            else if (sender == m_btnLockAlt)
            {
                m_settingData.bLockAlt = !m_settingData.bLockAlt;
                RefreshModeStatus();
            }
            else if (sender == m_btnLockLShift)
            {
                m_settingData.bLockLShift = !m_settingData.bLockLShift;
                RefreshModeStatus();
            }
            else if (sender == m_btnLockApp)
            {
                m_settingData.bLockApp = !m_settingData.bLockApp;
                RefreshModeStatus();
            }
            else if (sender == m_btnDisableLed)
            {
                // Only the LED toggle also raises a lighting refresh event, so other views can
                // redraw before DEV_SETLED is sent.
                m_lightData.bDisableLed = !m_lightData.bDisableLed;
                Main_Control.ca_Setting.currentProfileData.Save();
                PutAllSetting();
                Main_Control.ca_Setting.RefreshData(new SettingEvent(SettingEvent.MSG_LIST.MSG_REFRESH_LIGHTING));
                Main_Control.RunHIDMessage((int)HID_COMMAND.DEV_SETLED, 0, 0);
            }
            else if (sender == m_btnUpdate)
            {
                // APP_UPDATE_CHECK is sent only when the user confirms in WarnDlg. The settings
                // dialog closes either way, and this branch sets no DialogResult of its own.
                WarnDlg warnDlg = new WarnDlg("WRRNDLG_UPDATE");
                if (warnDlg.ShowDialog(this) == DialogResult.OK)
                {
                    Main_Control.RunFrameMessage((int)App_Command.APP_UPDATE_CHECK, 0, 0);
                }
                warnDlg.Dispose();
                Close();
            }
        }

        /// <summary>
        /// Copies every stored flag and the sleep value into the controls, reloading useData each
        /// time so the update flags are current. This method only ever enables the update button,
        /// so once enabled it stays enabled for the dialog's life; if the UPDATE entry is missing,
        /// the button keeps its empty text.
        /// </summary>
        public void PutAllSetting()
        {

            m_BtnEdit.txtEdit.Text = m_settingData.sleepMin.ToString();

            m_btnQuickMode.IsSelected = m_settingData.bQuickmode;
            m_btnLockWinKey.IsSelected = m_settingData.bLockWin;
            m_btnLockTab.IsSelected = m_settingData.bLockTab;
            m_btnLockAlt.IsSelected = m_settingData.bLockAlt;
            m_btnLockLShift.IsSelected = m_settingData.bLockLShift;
            m_btnLockApp.IsSelected = m_settingData.bLockApp;
            m_btnDisableLed.IsSelected = m_lightData.bDisableLed;
            Main_Control.ca_Setting.m_profileManage.useData.Load();
            if (Main_Control.ca_Setting.m_profileManage.useData.bFWUpdate  || Main_Control.ca_Setting.m_profileManage.useData.bSWUpdate ) 

            {
                m_btnUpdate.IsDisabled = false;
                m_btnUpdate.Enabled = true;
                XmlNode xmlNode = xmlInfo.SelectSingleNode("root/" + "MAIN");
                XmlNode xmlUpdate = xmlNode.SelectSingleNode("UPDATE");
                if (xmlUpdate != null) m_btnUpdate.Text = xmlUpdate.InnerText;
        	}

        }

        /// <summary>
        /// Clears quick mode, but never sets it, once all five locks and the LED-disable flag are
        /// off. For example, starting from quick mode with every lock on, quick mode stays on until
        /// the last lock is switched off, provided LEDs are not disabled. It then saves, refreshes
        /// the controls and sends DEV_SETWIN.
        /// </summary>
        private void RefreshModeStatus()
        {
            if (!m_settingData.bLockWin && !m_settingData.bLockTab && !m_settingData.bLockAlt && !m_settingData.bLockLShift && !m_settingData.bLockApp && !m_lightData.bDisableLed)
            {
                m_settingData.bQuickmode = false;
            }
            Main_Control.ca_Setting.currentProfileData.Save();

            PutAllSetting();
            Main_Control.RunHIDMessage((int)HID_COMMAND.DEV_SETWIN, 0, 0);
        }

        /// <summary>
        /// Sets quick mode and the five lock flags to the same value and saves, leaving bDisableLed
        /// untouched; the caller must refresh the controls and notify the device.
        /// </summary>
        private void RefreshQuickModeStatus(bool bstatus)
        {
            m_settingData.bQuickmode = bstatus;
            m_settingData.bLockWin = bstatus;
            m_settingData.bLockTab = bstatus;
            m_settingData.bLockAlt = bstatus;
            m_settingData.bLockLShift = bstatus;
            m_settingData.bLockApp = bstatus;
            Main_Control.ca_Setting.currentProfileData.Save();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // SettingDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 450);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "SettingDlg";
            this.Text = "SettingDlg";
            this.ResumeLayout(false);

        }
    }
}
