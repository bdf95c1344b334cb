using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

using App.Struct;
using App.Popup;
using App.Tools;

namespace App
{
    /// <summary>
    /// The MK95 main UI. The profile panel sits beside the lighting and macro pages, which the
    /// Lighting and Macro tab buttons switch between; the Setting tab opens the settings dialog over
    /// the UI. The frame hosts it as an MDI child; Program.Main runs it on its own.
    /// Its skin is Skins.xml root/MAIN_CONTROL/{NORMAL,OVER,DOWN,DISABLE}; Buttons.xml
    /// root/MAIN_CONTROL holds the tab buttons (BUTTON_LIGHTING, BUTTON_MACRO, BUTTON_SETTING, at
    /// the places of the settings dialog's own tabs) and the panels' rectangles (PANEL_PROFILE,
    /// PANEL_LIGHTING, PANEL_MACRO).
    /// </summary>
    [System.ComponentModel.DesignerCategory("code")]
    public class Main_Control : Form
    {
        /// <summary>
        /// The host's adapter, set by FrameProcess; null when the App runs on its own.
        /// </summary>
        public static FrameProcess frameProcess = null;
        /// <summary>
        /// The settings of the whole UI. Every panel and dialog reads it while it is constructed,
        /// so the constructor below makes it first. It is not made by a static initialiser: the
        /// frame's loader thread is the first to touch this class, and that thread ends.
        /// </summary>
        public static Commdefines ca_Setting = null;
        /// <summary>
        /// A left click anywhere in the UI except on the edit box being typed into (and outside
        /// the drop-down menu, a window of its own): ends renames and edits, hides the menu.
        /// Static, so it is cleared when the UI closes.
        /// </summary>
        public static event EventHandler ClickAutoEvent;
        /// <summary>
        /// While true, a lighting refresh only redraws the page and sends the keyboard nothing.
        /// Set around the refreshes this form raises itself.
        /// </summary>
        public static bool blightNoCmd = false;

        #region control
        public LightingPanel pnlLighting = null;
        private ProfilePanel pnlProfile = null;
        private MacroPanel pnlMacro = null;

        private BitmapBtn m_btnLighting = new BitmapBtn();
        private BitmapBtn m_btnMacro = new BitmapBtn();
        private BitmapBtn m_btnSetting = new BitmapBtn();
        private BitmapBtn[] m_btnPage;
        #endregion

        /// <summary>
        /// The page shown: a Commdefines.PAGETABRESULT value.
        /// </summary>
        private int iCurPage = (int)Commdefines.PAGETABRESULT.PAGE_LIGHTING;
        /// <summary>
        /// The settings dialog while it is open, so device notices can refresh it.
        /// </summary>
        private SettingDlg m_settingDlg = null;

        /// <summary>
        /// Window "MK95", to which the frame and the HID side post. One serves every Main_Control
        /// of the process, because Mono cannot destroy such a window (DestroyHandle throws) and a
        /// second one of the same name would hide the first.
        /// </summary>
        private static Framewrok.Tools.MessageReceiver m_messageRec = null;
        private ClickFilter m_clickFilter;

        private System.ComponentModel.IContainer components = null;

        public Main_Control()
        {
            InitializeComponent();
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            UpdateStyles();

            // Loads the XML, the fonts and the profiles (three default ones on the first run).
            ca_Setting = new Commdefines();
            // The sync state is the frame's sync button, kept in the shared use.ini.
            ca_Setting.m_profileManage.useData.bCurSync = Commdefines.commData.bSync;
            ca_Setting.m_profileManage.useData.Save();

            LoadSkin();

            // The panels read ca_Setting while they are constructed. MacroPanel does not load its
            // skin by itself.
            pnlProfile = new ProfilePanel(ca_Setting.m_profileManage);
            pnlLighting = new LightingPanel();
            pnlMacro = new MacroPanel();
            pnlMacro.LoadSkin();

            XmlNode panelNode = ca_Setting.xmlBtn.SelectSingleNode("root/MAIN_CONTROL");
            pnlProfile.Bounds = BitmapBtn.StringToPos(panelNode.SelectSingleNode("PANEL_PROFILE").InnerText);
            pnlLighting.Bounds = BitmapBtn.StringToPos(panelNode.SelectSingleNode("PANEL_LIGHTING").InnerText);
            pnlMacro.Bounds = BitmapBtn.StringToPos(panelNode.SelectSingleNode("PANEL_MACRO").InnerText);
            Controls.Add(pnlProfile);
            Controls.Add(pnlLighting);
            Controls.Add(pnlMacro);

            // The profile panel goes first: on MSG_REFRESH_ALL it loads the current profile, which
            // OnDataEvent then hands on to the macro and lighting pages.
            ca_Setting.DataEvent += new EventHandler(pnlProfile.PutAllSetting);
            ca_Setting.DataEvent += new EventHandler(OnDataEvent);
            ca_Setting.DataEvent += new EventHandler(pnlMacro.PutAllSetting);
            ca_Setting.DataEvent += new EventHandler(pnlLighting.PutAllSetting);

            if (m_messageRec == null)
                m_messageRec = new Framewrok.Tools.MessageReceiver(Commdefines.PRODUCT_NAME, null);
            m_messageRec.WndProc += new EventHandler<Framewrok.Tools.MessageEventArgs>(OnMessageRecv);

            m_clickFilter = new ClickFilter(this);
            Application.AddMessageFilter(m_clickFilter);

            RefreshAll();
            ShowPage((int)Commdefines.PAGETABRESULT.PAGE_LIGHTING);

            Shown += new EventHandler(Main_Control_Shown);
        }

        private void LoadSkin()
        {
            XmlDocument xmlSkin = ca_Setting.xmlSkin;
            XmlDocument xmlBtn = ca_Setting.xmlBtn;
            string strPath = Commdefines.SkinPath;

            Bitmap normal = PublicObj.GetImageFile("root/MAIN_CONTROL/NORMAL", xmlSkin, strPath);
            Bitmap over = PublicObj.GetImageFile("root/MAIN_CONTROL/OVER", xmlSkin, strPath);
            Bitmap down = PublicObj.GetImageFile("root/MAIN_CONTROL/DOWN", xmlSkin, strPath);
            Bitmap disable = PublicObj.GetImageFile("root/MAIN_CONTROL/DISABLE", xmlSkin, strPath);

            // Size, background and shape of the form come from the normal image.
            Framewrok.Tools.BitmapRegion.CreateControlRegion(this, normal);

            // The selected tab shows its pressed look.
            ButtonInfo btnInfo = new ButtonInfo(normal, over, down, disable, down, null);
            btnInfo.xmlNode = xmlBtn.SelectSingleNode("root/MAIN_CONTROL");
            btnInfo.clickCallback = new MouseEventHandler(Btn_MouseClick);
            btnInfo.parent = this;

            m_btnLighting.InitBtn(btnInfo, "BUTTON_LIGHTING");
            m_btnMacro.InitBtn(btnInfo, "BUTTON_MACRO");
            m_btnSetting.InitBtn(btnInfo, "BUTTON_SETTING");
            m_btnPage = new BitmapBtn[] { m_btnLighting, m_btnMacro, m_btnSetting };
        }

        /// <summary>
        /// Tab buttons. Setting opens the settings dialog over the UI, with the Setting tab
        /// selected while it is open; afterwards the page the dialog asks for is shown, or the page
        /// shown before if it asks for none.
        /// </summary>
        private void Btn_MouseClick(object sender, MouseEventArgs e)
        {
            if (sender == m_btnLighting)
            {
                ShowPage((int)Commdefines.PAGETABRESULT.PAGE_LIGHTING);
            }
            else if (sender == m_btnMacro)
            {
                ShowPage((int)Commdefines.PAGETABRESULT.PAGE_MACRO);
            }
            else if (sender == m_btnSetting)
            {
                PublicObj.SetBtnCheckArr(sender, m_btnPage);

                m_settingDlg = new SettingDlg();
                // The dialog repeats the tab buttons at the places of this form's, so it lies
                // exactly over the UI.
                m_settingDlg.StartPosition = FormStartPosition.Manual;
                m_settingDlg.Location = PointToScreen(Point.Empty);
                m_settingDlg.ShowDialog(this);
                int iSelPage = m_settingDlg.iSelPage;
                m_settingDlg.Dispose();
                m_settingDlg = null;

                if (iSelPage != -1)
                    ShowPage(iSelPage);
                else
                    ShowPage(iCurPage);
            }
        }

        private void ShowPage(int iPage)
        {
            iCurPage = iPage;
            if (iPage == (int)Commdefines.PAGETABRESULT.PAGE_MACRO)
            {
                PublicObj.SetBtnCheckArr(m_btnMacro, m_btnPage);
                pnlLighting.Visible = false;
                pnlMacro.Visible = true;
            }
            else
            {
                PublicObj.SetBtnCheckArr(m_btnLighting, m_btnPage);
                pnlMacro.Visible = false;
                pnlLighting.Visible = true;
            }
        }

        /// <summary>
        /// The welcome dialog, once: until use.ini records that it was seen. It is shown after the
        /// host has finished showing the UI.
        /// </summary>
        private void Main_Control_Shown(object sender, EventArgs e)
        {
            if (!Commdefines.commData.bWelcome)
                BeginInvoke(new MethodInvoker(ShowWelcome));
        }

        private void ShowWelcome()
        {
            WelcomeDlg welcomeDlg = new WelcomeDlg();
            welcomeDlg.ShowDialog(this);
            Commdefines.commData.bWelcome = true;
            if (welcomeDlg.iSelPage != -1)
                ShowPage(welcomeDlg.iSelPage);
            welcomeDlg.Dispose();
        }

        /// <summary>
        /// A profile refresh (switch, new, delete, copy, import, rename, reset) reaches the macro
        /// and lighting pages as MSG_INIT and MSG_INIT_SUCESS, after the profile panel has loaded
        /// the profile. Only the profile changed, so the lighting page sends the keyboard nothing.
        /// </summary>
        private void OnDataEvent(object sender, EventArgs e)
        {
            if (e is SettingEvent && ((SettingEvent)e).Msg == SettingEvent.MSG_LIST.MSG_REFRESH_ALL)
            {
                bool bNoCmd = blightNoCmd;
                blightNoCmd = true;
                ca_Setting.RefreshData(new SettingEvent(SettingEvent.MSG_LIST.MSG_INIT));
                ca_Setting.RefreshData(new SettingEvent(SettingEvent.MSG_LIST.MSG_INIT_SUCESS));
                blightNoCmd = bNoCmd;
            }
        }

        /// <summary>
        /// Reloads the current profile from its file and refreshes every page, sending no command.
        /// </summary>
        private void RefreshAll()
        {
            blightNoCmd = true;
            ca_Setting.RefreshData(new SettingEvent(SettingEvent.MSG_LIST.MSG_REFRESH_ALL));
            blightNoCmd = false;
        }

        /// <summary>
        /// The host opens the UI again while this form still exists: the files may have changed
        /// meanwhile, so everything is read again.
        /// </summary>
        public void ShowUI()
        {
            Commdefines.commData.Load();
            ca_Setting.m_profileManage.useData.Load();
            ca_Setting.m_profileManage.useData.bCurSync = Commdefines.commData.bSync;
            ca_Setting.m_profileManage.useData.Save();
            RefreshAll();
        }

        /// <summary>
        /// Messages to window "MK95". From the frame, WM_LED_SYNC: wParam 0 or 1 is its sync button
        /// turned off or on (it has saved the shared use.ini), 2 is the sync animation's position in
        /// lParam. From the HID side, a change made on the keyboard itself, which it has already
        /// saved into the profile: game mode (WM_SYNC_KBMODE), Win lock (WM_SYNC_WINLOCK) or the
        /// lighting hotkeys (WM_SYNC_LIGHT).
        /// </summary>
        private void OnMessageRecv(object sender, Framewrok.Tools.MessageEventArgs e)
        {
            if (e.Message == Commdefines.WM_LED_SYNC)
            {
                int wParam = (int)e.wParam;
                if (wParam == 0 || wParam == 1)
                {
                    // In sync mode the lighting page posts WM_LED_SYNC back with its effect,
                    // which starts the sync on the devices.
                    Commdefines.commData.Load();
                    ca_Setting.m_profileManage.useData.bCurSync = (wParam == 1);
                    ca_Setting.m_profileManage.useData.Save();
                    blightNoCmd = true;
                    ca_Setting.RefreshData(new SettingEvent(SettingEvent.MSG_LIST.MSG_REFRESH_LIGHTING));
                    blightNoCmd = false;
                }
                else if (wParam == 2)
                {
                    pnlLighting.Sync_UI((int)e.lParam);
                }
            }
            else if (e.Message == Commdefines.WM_SYNC_KBMODE || e.Message == Commdefines.WM_SYNC_WINLOCK || e.Message == Commdefines.WM_SYNC_LIGHT)
            {
                RefreshAll();
                if (m_settingDlg != null)
                    m_settingDlg.PutAllSetting();
            }
        }

        /// <summary>
        /// Posts to the HID side's window; false when it is not there (the App runs on its own).
        /// The HID side reads the saved profile, so callers save before they post.
        /// </summary>
        public static bool RunHIDMessage(uint Message, int wParam, int lParam)
        {
            Framewrok.Tools.CommunicationWnd targetWnd = new Framewrok.Tools.CommunicationWnd();
            bool bRes = targetWnd.FindWnd(Commdefines.PRODUCT_HID_NAME, null);
            if (bRes)
            {
                targetWnd.PostMessage(Message, wParam, lParam);
            }
            return bRes;
        }

        /// <summary>
        /// Same as RunHIDMessage, to the frame's window.
        /// </summary>
        public static bool RunFrameMessage(uint Message, int wParam, int lParam)
        {
            Framewrok.Tools.CommunicationWnd targetWnd = new Framewrok.Tools.CommunicationWnd();
            bool bRes = targetWnd.FindWnd(Commdefines.FRAME_NAME, null);
            if (bRes)
            {
                targetWnd.PostMessage(Message, wParam, lParam);
            }
            return bRes;
        }

        /// <summary>
        /// Watches this thread's left clicks for ClickAutoEvent. Only clicks inside this form
        /// count, so the drop-down menu and the dialogs, windows of their own, do not; nor does a
        /// click on the text box that has the focus or on the key-code editor of a macro step.
        /// </summary>
        private class ClickFilter : IMessageFilter
        {
            private const int WM_LBUTTONDOWN = 0x0201;
            private Main_Control m_owner;

            public ClickFilter(Main_Control owner)
            {
                m_owner = owner;
            }

            public bool PreFilterMessage(ref Message m)
            {
                if (m.Msg == WM_LBUTTONDOWN)
                {
                    Control target = Control.FromHandle(m.HWnd);
                    if (target != null && target.FindForm() == m_owner
                        && !(target is TextBox && target.Focused)
                        && !(target is MacroPanel.MacroEditRec.EditListBox))
                    {
                        if (ClickAutoEvent != null)
                            ClickAutoEvent(m_owner, EventArgs.Empty);
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// The UI is closing: the lighting preview stops (its multimedia timer dies with the
        /// panel), a macro recording ends, and nothing static keeps calling into this form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                pnlLighting.Timer_Effect.Stop();
                pnlMacro.EndRecord();

                ClickAutoEvent = null;
                Application.RemoveMessageFilter(m_clickFilter);
                m_messageRec.WndProc -= new EventHandler<Framewrok.Tools.MessageEventArgs>(OnMessageRecv);
                ca_Setting.DataEvent -= new EventHandler(pnlProfile.PutAllSetting);
                ca_Setting.DataEvent -= new EventHandler(OnDataEvent);
                ca_Setting.DataEvent -= new EventHandler(pnlMacro.PutAllSetting);
                ca_Setting.DataEvent -= new EventHandler(pnlLighting.PutAllSetting);

                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // Main_Control
            // 
            this.ClientSize = new System.Drawing.Size(1600, 900);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Name = "Main_Control";
            this.ResumeLayout(false);
        }
    }

    /// <summary>
    /// Commands to the HID side that the settings dialog posts; the values are those of the
    /// matching Commdefines messages.
    /// </summary>
    public enum HID_COMMAND
    {
        DEV_LIGHTING_SLP = (int)Commdefines.WM_SET_LED_SLEEP,
        DEV_SETWIN = (int)Commdefines.WM_SET_KBMODE,
        DEV_SETLED = (int)Commdefines.WM_SET_DISABLE_LED,
    }

    /// <summary>
    /// Requests to the frame: APP_UPDATE_CHECK starts the update the frame has found.
    /// </summary>
    public enum App_Command
    {
        APP_UPDATE_CHECK = (int)Commdefines.WM_DEVICE_UPDATE,
    }
}
