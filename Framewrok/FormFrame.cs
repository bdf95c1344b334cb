/*
 * Runs the skinned main frame that hosts each plugged device's own UI form as an MDI child and
 * shows a strip of device buttons beside an LED sync button. Plug events and download completions
 * from DeviceList are marshalled to the UI thread. CheckDevice then fills bConnectDevice and picks
 * m_CurrentDevice, and CloseUI and OnOpenUI swap or show the hosted UI. Update requests arrive as
 * window messages in OnMessageRecv and set the static update flags that CloseUI and WndProc read
 * to keep the frame hidden. The constructor must run before init_show, which makes the first
 * device scan.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Framewrok.Tools;
using Framewrok.Hid;
using Framewrok.Popup;
using System.Drawing.Imaging;
using System.Xml;
using System.Management;

namespace Framewrok
{
    /// <summary>
    /// DesignerCategory("code") makes the Visual Studio designer open this form as code only. Its
    /// layout is built in LoadSkin and CheckDevice, not in InitializeComponent.
    /// </summary>
    [System.ComponentModel.DesignerCategory("code")]
    /// <summary>
    /// 框架程序; 负责窗体摆放, 切换skin, 切换解析度
    /// </summary>
    public class FormFrame : Form
    {
        /// <summary>
        /// Holds the skin and button XML documents read by LoadSkin and RefreshIndicStatus. It also
        /// supplies CurResolution when OnOpenUI re-skins for a new resolution.
        /// </summary>
        public static readonly Commdefines ca_Setting = new Commdefines();
        /// <summary>
        /// Created in the constructor. Its devInfoList is indexed by device slot, the same index
        /// used by m_CurrentDevice, bConnectDevice and GetDevInfo.
        /// </summary>
        public  static DeviceList m_devList = null;
        /// <summary>
        /// Owns the tray icon, the LED commands and the bShowUI and bCheckupdate flags that gate
        /// OnOpenUI. The constructor gives it a back reference to this frame.
        /// </summary>
        public static HidProcess m_MainHID = null;
        public static WarnDlg warnDisDlg = null;
        /// <summary>
        /// bupdate_FW and bupdate_SW are set just before a firmware or software download starts.
        /// While either is true, CloseUI hides the tray icon and WndProc keeps the frame hidden.
        /// CheckUSB_BootMode skips its checks only while bupdate_FW is set.
        /// </summary>
        public static bool bupdate_FW = false;
        public static bool bupdate_SW = false;
        /// <summary>
        /// Slot index of the device whose UI the frame shows, and -1 means none. Slots 0 and 6
        /// share the first keyboard button and slots 4 and 5 share the last mouse button, so code
        /// that maps a slot to a button or window class treats each pair together.
        /// </summary>
        public static int m_CurrentDevice = -1;
        /// <summary>
        /// Models that m_UpdateDevice names, numbered as their DeviceID slots.
        /// </summary>
        public const int TM_95U = (int)DeviceID.DEVICE_T95U, TM_99U = (int)DeviceID.DEVICE_T99U, FLX900 = (int)DeviceID.DEVICE_FLX900,
            MQ0U5 = (int)DeviceID.DEVICE_MQ0U5, MQ0G3 = (int)DeviceID.DEVICE_MQ0G3_USB, MQ0G3_V3 = (int)DeviceID.DEVICE_MQ0G3_DONGLE;
        /// <summary>
        /// Holds the slot selected before the last CheckDevice call, so OnDeviceChange can tell
        /// whether an unplug moved the selection.
        /// </summary>
        public static int m_CurrentDevice_old = -1;
        /// <summary>
        /// Slot a download was started for. OnMessageRecv sets it from m_CurrentDevice, and
        /// CheckUSB_BootMode sets it from the boot-mode slot it found.
        /// </summary>
        public static int m_UpdateDevice = -1;
        /// <summary>
        /// One flag per slot, rewritten by each CheckDevice pass for every slot in devInfoList.
        /// Button clicks read it to choose between the two slots that share a button.
        /// </summary>
        public static bool[] bConnectDevice = new bool[Commdefines.DEVICE_NUM];
        /// <summary>
        /// Set at the start of OnOpenUI. It is cleared when a no-device dialog is cancelled or when
        /// the plugged-device branch finishes.
        /// </summary>
        public static bool bOpenUIing = false;

        #region window move
        /// <summary>
        /// Client coordinates where a left-button drag began, captured by OnMouseMove; the window
        /// moves by the pointer's offset from this point.
        /// </summary>
        private int firstMouseX = 0;
        private int firstMouseY = 0;
        /// <summary>
        /// isFirst marks that the next left-button move starts a drag. toBlock alternates on each
        /// later move, so only every second move event shifts the window.
        /// </summary>
        bool isFirst = true;
        bool toBlock = true;
        #endregion

        #region 變數宣告
        /// <summary>
        /// The logo, close and minimize buttons use the MAIN skin images. The sync button sits
        /// beside the device strip, and the five device buttons live in DragPanel, one per slot or
        /// slot pair.
        /// </summary>
        private Tools.BitmapBtn m_LogoBtn = new BitmapBtn();
        private Tools.BitmapBtn m_CloseBtn = new BitmapBtn();
        private Tools.BitmapBtn m_MiniBtn = new BitmapBtn();
        private Tools.BitmapBtn m_SyncBtn = new BitmapBtn();
        private Tools.BitmapBtn m_DevKbBtn = new BitmapBtn();
        private Tools.BitmapBtn m_DevKbBtn_T99U = new BitmapBtn();
        private Tools.BitmapBtn m_DevMSPadBtn = new BitmapBtn();
        private Tools.BitmapBtn m_DevMsBtn = new BitmapBtn();       //dx-700
        private Tools.BitmapBtn m_DevMsBtn_MQ0G3 = new BitmapBtn(); //dx-900
        /// <summary>
        /// Right-to-left strip of device buttons. CheckDevice recomputes its width and position
        /// from the plugged slots so its right edge stays fixed.
        /// </summary>
        private FlowLayoutPanel DragPanel = new FlowLayoutPanel();

        /// <summary>
        /// Modal dialogs. A non-null field blocks a second instance while ShowDialog runs, because
        /// its message loop lets device events re-enter this class.
        /// </summary>
        public NoDeviceDlg noDeviceDlg = null;
        public WarnDlg warnUpdateAgainDlg = null;
        #endregion

        /// <summary>
        /// Six per-device sync flags; only the sync branch of RefreshIndicStatus writes them.
        /// </summary>
        private bool[] bLedSync = new bool[6] { false, false, false, false, false, false };
        private ToolTip toolTip1 = new ToolTip();

        /// <summary>
        /// Receiver created with the class name FRAME_NAME. Messages posted to that class by
        /// RunUIMessage are raised as its WndProc event and reach OnMessageRecv.
        /// </summary>
        private Framewrok.Tools.MessageReceiver m_messageRec;
        /// <summary>
        /// One-shot timer that defers the post-download work of OnDownloadComplete to a later
        /// message-loop pass; m_downLoadDev carries the device to that tick.
        /// </summary>
        private System.Windows.Forms.Timer m_downloadTimer;
        private DeviceInfo m_downLoadDev = null;
        public bool bChangeDevice = false;

        private Framewrok.Popup.Loading loading;

        /// <summary>
        /// Null until OnUIComplete turns the frame into an MDI container and finds the MdiClient
        /// control. CloseUI and WndProc branch on whether it is set.
        /// </summary>
        MdiClient mdiClient = null;
        /// <summary>
        /// Last sync button position set by CheckDevice. A skin reload reuses it so the button
        /// stays next to the device strip instead of moving back to the skin default.
        /// </summary>
        private Point SyncLocation;

        private System.ComponentModel.IContainer components = null;

        protected override CreateParams CreateParams
        {
            get
            {
                // Adding WS_MINIMIZEBOX to the window style lets the system minimize and restore
                // the window from the taskbar; m_MiniBtn itself only changes WindowState.
                CreateParams cp = base.CreateParams;
                cp.Style |= WS_MINIMIZEBOX;  // Turn on WS_MINIMIZEBOX
                return cp;
            }
        }

        /// <summary>
        /// FormFrame建构
        /// </summary>
        public FormFrame()
        {
            #region 初始化共用变量
            InitializeComponent();
            // These paint styles give double-buffered painting done only in WM_PAINT, which limits
            // flicker when the shaped region and bitmap buttons redraw.
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            UpdateStyles();

            Text = Name = Commdefines.FRAME_NAME;
            Icon = new System.Drawing.Icon(Commdefines.CurrentFolder + "RaldaRo.ico");
            // The receiver's class name must equal FRAME_NAME because OnOpenUI posts
            // WM_CHECK_UPDATE to that name. Under any other name the lookup in RunUIMessage would
            // fail and the update check would never arrive.
            m_messageRec = new Framewrok.Tools.MessageReceiver(Commdefines.FRAME_NAME, null);        //设置可视窗的类名称(重要)
            m_messageRec.WndProc += new EventHandler<Framewrok.Tools.MessageEventArgs>(OnMessageRecv);   //加入消息接收事件, 类似window procedure的方式

            // LoadSkin runs before the device list exists. CheckDevice, called later, relies on
            // the buttons and DragPanel it creates.
            LoadSkin();     //按键初始化

            m_MainHID = new HidProcess();
            m_MainHID.m_MainFrom = this;

            //初始化機種清單
            m_devList = new DeviceList(new DeviceList.OnDeviceChange(OnDeviceChange), new DeviceInfo.OnEvtComplete(OnUIComplete), new DeviceInfo.OnEvtComplete(OnDownloadComplete));
            // DeviceList receives three callbacks: plug changes go to OnDeviceChange, UI creation
            // to OnUIComplete and download completion to OnDownloadComplete. Of these,
            // OnDeviceChange and OnDownloadComplete marshal to the UI thread with Invoke, while
            // OnUIComplete touches the form directly.
            m_devList.Init();

            // Tooltips for the device buttons appear after 100 ms and hide after 5 s. ShowAlways
            // keeps them working while the form is inactive.
            toolTip1.AutoPopDelay = 5000;
            toolTip1.InitialDelay = 100;
            toolTip1.ReshowDelay = 100;
            toolTip1.ShowAlways = true;
            
            m_downloadTimer = new System.Windows.Forms.Timer();
            m_downloadTimer.Tick += new EventHandler(OnDownloadTimer);
            // The timer is set up but not started. OnDownloadComplete starts it, and
            // OnDownloadTimer stops it on the first tick, about 10 ms later.
            m_downloadTimer.Interval = 10;

            // A resume from sleep restarts the whole application through RestartAP.
            Microsoft.Win32.SystemEvents.PowerModeChanged += new Microsoft.Win32.PowerModeChangedEventHandler(SystemEvents_PowerModeChanged);

            // Dragging is handled here and, once an MDI child exists, on the MdiClient too. The
            // docked MdiClient covers the client area and receives the mouse events there.
            MouseMove += new MouseEventHandler(OnMouseMove);
            FormClosed += FormFrame_FormClosed;
            #endregion
        }

        
        /// <summary>
        /// initial show slide
        /// </summary>
        public void init_show()
        {
            // On the first call m_CurrentDevice is -1, so CheckDevice also selects the lowest
            // connected slot even though plugIn is true. Setting bCheckupdate makes OnOpenUI post
            // the update check, and passing true re-reads the resolution and reloads the skin
            // before the frame is shown. With no device found, nothing is shown.
            int iDeviceCount = CheckDevice(true); //寻找可用硬件
            if (iDeviceCount > 0)
            {
                m_MainHID.bCheckupdate = true; //启动检查剩余更新时间倒数
                m_MainHID.bShowUI = true;
                OnOpenUI(true);
            }
        }

        
        /// <summary>
        /// restart AP if suspend wakeup
        /// </summary>
        private void SystemEvents_PowerModeChanged(object sender, Microsoft.Win32.PowerModeChangedEventArgs e)
        {
            // Process.Kill in RestartAP ends this process without running FormClosed or other
            // shutdown handlers, so the tray icon is hidden and released here first.
            if (e.Mode == Microsoft.Win32.PowerModes.Resume)
            {
                if (m_MainHID.m_sysTray != null) { m_MainHID.m_sysTray.Visible = false; m_MainHID.m_sysTray = null; }
                RestartAP();
            }
        }


        protected void OnDownloadTimer(object sender, EventArgs e)
        {
            // Stopping first makes the timer fire once per Start. The UI of the device that
            // finished downloading is closed, OnDeviceChange re-scans the slots using that
            // device's plugIn state, and the field is cleared for the next download.
            m_downloadTimer.Stop();
            CloseUI(m_downLoadDev, false);
            OnDeviceChange(m_downLoadDev);
            m_downLoadDev = null;
        }


        /// <summary>
        /// hide tray icon when closing
        /// </summary>
        private void FormFrame_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (m_MainHID.m_sysTray != null) { m_MainHID.m_sysTray.Visible = false; m_MainHID.m_sysTray = null; }
        }
        

        /// <summary>
        /// 韌體燒錄完成異動
        /// </summary>
        private void OnDownloadComplete(DeviceInfo devinfo)
        {
            // Device list callbacks can arrive on another thread. Invoke re-enters this method on
            // the UI thread and blocks the caller until it returns. Only the device is stored and
            // the timer started here, so the CloseUI and OnDeviceChange work runs later on a timer
            // tick, outside the caller's call chain.
            if (this.InvokeRequired)
                this.Invoke(new Action<DeviceInfo>(OnDownloadComplete), devinfo);
            else
            {
                m_downLoadDev = devinfo;
                m_downloadTimer.Start();
            }
        }

        /// <summary>
        /// UI初始化完成
        /// </summary>
        private void OnUIComplete(DeviceInfo devinfo)
        {
            // Setting IsMdiContainer makes WinForms add an MdiClient control to Controls, and the
            // loop finds it because the frame keeps no other reference to it. The device form is
            // hidden while it is re-parented and docked, then shown filling the client area.
            IsMdiContainer = true;
            devinfo.uiForm.Hide();
            devinfo.uiForm.MdiParent = this;

            foreach (Control ctrl in this.Controls)
            {
                if (ctrl is MdiClient)
                {
                    mdiClient = ctrl as MdiClient;
                }
            }

            // Removing the handler before adding it keeps a single subscription when OnUIComplete
            // runs for several devices or several times. A new delegate for the same method and
            // target compares equal, so the removal works.
            mdiClient.MouseMove -= new System.Windows.Forms.MouseEventHandler(this.OnMouseMove);
            mdiClient.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnMouseMove);

            devinfo.uiForm.Dock = DockStyle.Fill;
            devinfo.uiForm.Show();
        }

        /// <summary>
        /// 插拔機種異動
        /// </summary>
        public void OnDeviceChange(DeviceInfo devinfo)
        {
            // Marshals to the UI thread, since plug events may be raised elsewhere and this method
            // changes controls and opens dialogs.
            if (this.InvokeRequired)
                this.Invoke(new Action<DeviceInfo>(OnDeviceChange), devinfo);
            else
            {
                m_CurrentDevice_old = m_CurrentDevice;
                // CheckDevice changes the selection only when nothing was selected or a device was
                // unplugged, and bChangeDev records a move from one valid slot to another.
                // Example: slots 1 and 3 are connected, slot 3 is selected and slot 2 is
                // unplugged. CheckDevice scans from slot 0, closes slot 3's UI and selects 1, so
                // old 3 differs from new 1 and bChangeDev is true.
                int iDeviceCount = CheckDevice(devinfo.plugIn);    //寻找可用硬件；讀取狀態(device_list, profile)，紀錄作動層信息；根據實際機種按鈕狀態來選擇連動機種清單
                bool bChangeDev = false;
                if (m_CurrentDevice_old != m_CurrentDevice && m_CurrentDevice_old != -1)
                    bChangeDev = true;
                if (devinfo.plugIn)
                {
                    // A plug-in ends the no-device state, so an open no-device dialog is closed
                    // and forgotten. bShowUI is cleared with it, which keeps the frame hidden
                    // until something requests the UI again.
                    if (noDeviceDlg != null)
                    {
                        m_MainHID.bShowUI = false;
                        noDeviceDlg.Hide();
                        noDeviceDlg.Close();
                        noDeviceDlg = null;
                    }

                    // LoadDevice reads the newly plugged device's initial data. The device's UI is
                    // then closed with bchange false whether or not an update is running, so a
                    // plug-in alone does not switch the frame to the new device.
                    devinfo.LoadDevice();   //插入讀取初始信息
                    if (bupdate_FW || bupdate_SW)
                    {
                        CloseUI(devinfo, false);
                    }
                    else
                        CloseUI(devinfo, false);
                }
                else
                {
                    // When the last device is gone, the selection is reset to -1 and the UI
                    // closed. A device left in USB boot mode gets the update-again prompt from
                    // CheckUSB_BootMode instead of the no-device dialog, and devinfo.installing
                    // also suppresses the dialog.
                    if (iDeviceCount == 0)
                    {
                        m_CurrentDevice = -1;
                        m_MainHID.bShowUI = false;
                        CloseUI(devinfo, false);

                        if (CheckUSB_BootMode())
                        { }
                        else
                        {
                            if (noDeviceDlg == null && devinfo.installing == false)
                            {
                                noDeviceDlg = new NoDeviceDlg();
                                noDeviceDlg.StartPosition = FormStartPosition.Manual;
                                noDeviceDlg.BringToFront();
                                // ShowDialog blocks here until the dialog closes, while still
                                // pumping messages. Only a Cancel result clears the field.
                                if (noDeviceDlg.ShowDialog(this) == DialogResult.Cancel)
                                    noDeviceDlg = null;
                            }
                        }
                    }//沒有設備正常插入
                    else
                    {
                        if (CheckUSB_BootMode())
                        { }
                        else
                        {
                            // Only a move between two valid slots reopens the UI. Slots 4 and 5
                            // both map to button index 4 because they share the last mouse button.
                            // Slot 6 matches no branch here and keeps the button state CheckDevice
                            // gave it.
                            if (bChangeDev)
                            {
                                if (m_CurrentDevice == 0)
                                {
                                    RefreshDevSelectStatus(0, true);
                                }
                                else if (m_CurrentDevice == 1)
                                {
                                    RefreshDevSelectStatus(1, true);
                                }
                                else if (m_CurrentDevice == 2)
                                {
                                    RefreshDevSelectStatus(2, true);
                                }
                                else if (m_CurrentDevice == 3)
                                {
                                    RefreshDevSelectStatus(3, true);
                                }
                                else if (m_CurrentDevice == 4 || m_CurrentDevice == 5)
                                {
                                    RefreshDevSelectStatus(4, true);
                                }

                                // bShowUI must be true for OnOpenUI to load and show the new
                                // device's UI. Passing false skips the skin reload.
                                m_MainHID.bShowUI = true;
                                OnOpenUI(false);
                            }
                        }
                    }   //有設備正常插入
                }   //bpluginDevice == false
            }
        }

        /// <summary>
        /// close AP and restart manually
        /// </summary>
        public void RestartAP()
        {
            // Starts a second instance of the same executable, then kills this one at once. Kill
            // skips FormClosed and other shutdown handlers, so callers hide the tray icon first.
            Process.Start(Application.ExecutablePath);
            Process.GetCurrentProcess().Kill();
        }

        /// <summary>
        /// 採用host checkupdate()mechanism
        /// </summary>
        public void OnOpenUI(bool bChangeResolution = false)
        {
            // There are three cases. With no selection, the no-device dialog is shown. A selected
            // but unplugged device gets the boot-mode check or the dialog. A plugged device gets
            // its UI loaded and the frame shown. The tray icon is made visible in every case.
            bOpenUIing = true;
            DeviceInfo devinfo = m_devList.GetDevInfo(m_CurrentDevice);
            m_MainHID.m_sysTray.Visible = true;
            if (m_CurrentDevice == -1)
            {
                if (noDeviceDlg == null)
                {
                    noDeviceDlg = new NoDeviceDlg();
                    noDeviceDlg.StartPosition = FormStartPosition.Manual;
                    noDeviceDlg.BringToFront();
                    if (noDeviceDlg.ShowDialog(this) == DialogResult.Cancel)
                    {
                        bOpenUIing = false;
                        noDeviceDlg = null;
                    }
                }
            }
            else if (devinfo.plugIn == false)
            {
                // A device stuck in USB boot mode takes priority: CheckUSB_BootMode shows its
                // prompt and the no-device dialog is skipped. Otherwise the dialog appears only
                // when a UI was requested, and bShowUI is cleared before it opens.
                if (CheckUSB_BootMode())
                { }
                else if (noDeviceDlg == null && m_MainHID.bShowUI == true)
                {
                    m_MainHID.bShowUI = false;
                    noDeviceDlg = new NoDeviceDlg();
                    noDeviceDlg.StartPosition = FormStartPosition.Manual;
                    noDeviceDlg.BringToFront();
                    if (noDeviceDlg.ShowDialog(this) == DialogResult.Cancel)
                    {
                        bOpenUIing = false;
                        m_MainHID.bShowUI = false;
                        noDeviceDlg = null;
                    }
                }
            }
            else
            {
                // A start asks for the update check; it runs once a device is there (5126).
                if (m_MainHID.bCheckupdate)
                {
                    // Clearing the flag first limits the posted check to one per request.
                    // WM_CHECK_UPDATE comes back through the receiver to OnMessageRecv, which
                    // calls CompareUpdate.
                    m_MainHID.bCheckupdate = false;
                    RunUIMessage(Commdefines.WM_CHECK_UPDATE, 0, 0, Commdefines.FRAME_NAME);
                }
                if (devinfo != null)
                {
                    // The UI form is created once per device. LoadUI runs only while uiForm is
                    // null, the device is plugged and a UI was requested.
                    if (devinfo.plugIn == true && devinfo.uiForm == null && m_MainHID.bShowUI == true)
                    {
                        devinfo.LoadUI();
                    }
                }
                // A switch made with a device button shows the frame without re-skinning. bShowUI
                // and the switch are cleared here so a later call does not show the frame again.
                if (bChangeDevice == true)
                {
                    bChangeDevice = false;
                    m_MainHID.bShowUI = false;
                    MDI.SetBevel(this, false);
                    this.Show();
                    this.WindowState = FormWindowState.Normal;
                    this.BringToFront();
                }
                else if (devinfo == null)
                {
                    CloseUI(devinfo, false);
                    this.Hide();
                }
                else if (m_MainHID.bShowUI == false || bChangeDevice == true)
                {
                    // A UI that was not requested keeps the frame hidden.
                    this.Hide();
                }
                else if (devinfo.plugIn == true)
                {
                    if (bChangeResolution == true)
                    {
                        // The resolution flag is read again before the skin reloads with bRefresh,
                        // so LoadSkin picks the DragPanel geometry for the current mode. The sync
                        // icons are then redrawn to match the sync state.
                        Commdefines.CurrentResolution = ca_Setting.CurResolution();
                        LoadSkin(true);
                        System.Diagnostics.Debug.WriteLine("OnOpenUI call RefreshSyncBtnStatus");
                        RefreshSyncBtnStatus();
                    }
                    m_MainHID.bShowUI = false;
                    MDI.SetBevel(this, false);
                    this.Show();
                    this.WindowState = FormWindowState.Normal;
                    // Switching TopMost on and then off brings the frame above other windows once
                    // without leaving it always on top.
                    this.TopMost = true;
                    this.BringToFront();
                    this.TopMost = false;
                }
                bOpenUIing = false;
            }
        }
        
        /// <summary>
        /// Check USB Boot Mode for firmware updated
        /// </summary>
        private bool CheckUSB_BootMode()
        {
            // Checks three boot-mode id pairs in order and handles only the first match. All
            // checks are skipped while bupdate_FW is set, so a download in progress is not offered
            // again. Returns true whenever a boot-mode device is found, even if the prompt is
            // already open, so callers leave out their own no-device dialog.
            bool bRes = false;
            GetUsbDevice getusb = new GetUsbDevice();
            if (getusb.CheckUSBboot("8888", "0D62") && bupdate_FW != true) //MK95
            {
                int iTempDevice = -1;

                // The first id pair can belong to more than one slot. Each model's use data is
                // reloaded and its bBootMode flag picks the slot, and slot 0 is used when no flag
                // is set.
                HidProcess.useData_T95U.Load();        //偵測機構訊息
                HidProcess.useData_T99U.Load();
                HidProcess.useData_MQ0U5.Load();

                if (HidProcess.useData_T95U.bBootMode)
                    iTempDevice = 0;
                else if (HidProcess.useData_T99U.bBootMode)
                    iTempDevice = 1;
                else if (HidProcess.useData_MQ0U5.bBootMode)
                    iTempDevice = 3;
                else
                    iTempDevice = 0;

                DeviceInfo devinfo = m_devList.GetDevInfo(iTempDevice);

                bRes = true;
                // The field guards against a second prompt while ShowDialog pumps messages and
                // device events run this method again. It is cleared after the prompt so the next
                // detection can ask again.
                if (warnUpdateAgainDlg == null)
                {
                    warnUpdateAgainDlg = new Framewrok.Popup.WarnDlg("WRRNDLG_UPDATEAGAIN");
                    if (warnUpdateAgainDlg.ShowDialog(this) == DialogResult.OK)
                    {
                        // OK restarts the firmware download. bupdate_FW is set before CloseUI so
                        // the close takes its update path and hides the tray icon, and
                        // m_UpdateDevice records the slot. Any other answer shows the no-device
                        // dialog instead.
                        bupdate_FW = true;
                        CloseUI(devinfo, false);
                        m_UpdateDevice = iTempDevice;
                        devinfo.DownloadFW();
                    }
                    else
                    {
                        noDeviceDlg = new Popup.NoDeviceDlg();
                        noDeviceDlg.StartPosition = FormStartPosition.Manual;
                        noDeviceDlg.BringToFront();
                        if (noDeviceDlg.ShowDialog(this) == DialogResult.Cancel)
                            noDeviceDlg = null;
                    }
                    warnUpdateAgainDlg = null;
                }
            }
            else if (getusb.CheckUSBboot("1020", "0603") && bupdate_FW != true)    //MQ0G3, MQ0RW
            {
                // The second id pair maps straight to slot 2. The prompt and download steps then
                // match the first case.
                int iTempDevice = 2;
                DeviceInfo devinfo = m_devList.GetDevInfo(iTempDevice);

                bRes = true;
                if (warnUpdateAgainDlg == null)
                {
                    warnUpdateAgainDlg = new Framewrok.Popup.WarnDlg("WRRNDLG_UPDATEAGAIN");
                    if (warnUpdateAgainDlg.ShowDialog(this) == DialogResult.OK)
                    {
                        bupdate_FW = true;
                        CloseUI(devinfo, false);
                        m_UpdateDevice = iTempDevice;
                        devinfo.DownloadFW();
                    }
                    else
                    {
                        noDeviceDlg = new Popup.NoDeviceDlg();
                        noDeviceDlg.StartPosition = FormStartPosition.Manual;
                        noDeviceDlg.BringToFront();
                        if (noDeviceDlg.ShowDialog(this) == DialogResult.Cancel)
                            noDeviceDlg = null;
                    }
                    warnUpdateAgainDlg = null;
                }
            }
            else if (getusb.CheckUSBboot("52DF", "1915") && bupdate_FW != true)   //Rog Falchion
            {
                // The third id pair maps straight to slot 5, one of the two slots that share the
                // last mouse button. It follows the same prompt and download steps.
                int iTempDevice = 5;
                DeviceInfo devinfo = m_devList.GetDevInfo(iTempDevice);

                bRes = true;
                if (warnUpdateAgainDlg == null)
                {
                    warnUpdateAgainDlg = new Framewrok.Popup.WarnDlg("WRRNDLG_UPDATEAGAIN");
                    if (warnUpdateAgainDlg.ShowDialog(this) == DialogResult.OK)
                    {
                        bupdate_FW = true;
                        CloseUI(devinfo, false);
                        m_UpdateDevice = iTempDevice;
                        devinfo.DownloadFW();
                    }
                    else
                    {
                        noDeviceDlg = new Popup.NoDeviceDlg();
                        noDeviceDlg.StartPosition = FormStartPosition.Manual;
                        noDeviceDlg.BringToFront();
                        if (noDeviceDlg.ShowDialog(this) == DialogResult.Cancel)
                            noDeviceDlg = null;
                    }
                    warnUpdateAgainDlg = null;
                }
            }
            return bRes;
        }

        private void CompareUpdate()
        {
            // Runs when WM_CHECK_UPDATE reaches OnMessageRecv and passes the update check to
            // m_devList.DownloaadCSV.
            m_devList.DownloaadCSV();
        }

        /// <summary>
        /// 作動層關閉
        /// </summary>
        public void CloseUI(DeviceInfo devinfo, bool bchange = false)
        {
            // Closing depends on the MDI state and the update flags. With an MdiClient that has
            // children, an update takes priority. Outside an update, the UI closes when
            // CheckCloseUI returns true or when the device is unplugged and no switch is running.
            // With bchange true, a device switch, the device UI is closed but the frame stays
            // shown for the next device. Each path that closes a UI removes the drag handler when
            // the device has a form and turns IsMdiContainer off.
            if (mdiClient != null)
            {
                if (mdiClient.HasChildren)
                {
                    bool bcloseUI = devinfo.CheckCloseUI();

                    if (bupdate_FW || bupdate_SW)
                    {
                        if (!mdiClient.HasChildren)
                        {
                            if (devinfo != null)
                            {
                                if (devinfo.uiForm != null)
                                    mdiClient.MouseMove -= new System.Windows.Forms.MouseEventHandler(this.OnMouseMove);
                                // During an update the tray icon is hidden; every other close path
                                // shows it.
                                m_MainHID.m_sysTray.Visible = false;
                                devinfo.CloseUI();
                            }

                            IsMdiContainer = false;
                            this.Hide();
                        }
                    }
                    else if (bcloseUI)
                    {
                        if (devinfo != null)
                        {
                            if (devinfo.uiForm != null)
                                mdiClient.MouseMove -= new System.Windows.Forms.MouseEventHandler(this.OnMouseMove);
                            m_MainHID.m_sysTray.Visible = true;
                            devinfo.CloseUI();
                        }

                        IsMdiContainer = false;
                        this.Hide();
                    }
                    else if ((bupdate_FW == false && bupdate_SW == false) && !devinfo.plugIn && !bchange) //當꼸全拔除時
                    {
                        if (devinfo != null)
                        {
                            if (devinfo.uiForm != null)
                                mdiClient.MouseMove -= new System.Windows.Forms.MouseEventHandler(this.OnMouseMove);
                            m_MainHID.m_sysTray.Visible = true;
                            devinfo.CloseUI();
                        }

                        IsMdiContainer = false;
                        this.Hide();
                    }
                    else if (bchange)
                    {
                        // A switch keeps the frame visible, so unlike the other paths this one
                        // does not call Hide.
                        if (!mdiClient.HasChildren)
                        {
                            if (devinfo != null)
                            {
                                if (devinfo.uiForm != null)
                                    mdiClient.MouseMove -= new System.Windows.Forms.MouseEventHandler(this.OnMouseMove);
                                m_MainHID.m_sysTray.Visible = true;
                                devinfo.CloseUI();
                            }

                            IsMdiContainer = false;
                        }
                    }
                    else
                    {
                        if (!mdiClient.HasChildren)
                        {
                            if (devinfo != null)
                            {
                                if (devinfo.uiForm != null)
                                    mdiClient.MouseMove -= new System.Windows.Forms.MouseEventHandler(this.OnMouseMove);
                                m_MainHID.m_sysTray.Visible = true;
                                devinfo.CloseUI();
                            }

                            IsMdiContainer = false;
                            this.Hide();
                        }
                    }
                }



            }
            else
            {
                // Without an MdiClient no child form is hosted yet, so only the device's UI is
                // closed. The tray icon follows the update flags: hidden during a download, shown
                // otherwise.
                if (bupdate_FW || bupdate_SW)
                {
                    if (devinfo != null)
                        if (devinfo.uiForm != null && mdiClient != null)
                            mdiClient.MouseMove -= new System.Windows.Forms.MouseEventHandler(this.OnMouseMove);
                    m_MainHID.m_sysTray.Visible = false;
                    if (devinfo != null) devinfo.CloseUI();
                }
                else
                {
                    if (devinfo != null)
                    {
                        if (devinfo.uiForm != null && mdiClient != null)
                            mdiClient.MouseMove -= new System.Windows.Forms.MouseEventHandler(this.OnMouseMove);
                        m_MainHID.m_sysTray.Visible = true;
                        devinfo.CloseUI();
                    }
                }
                IsMdiContainer = false;
            }

        }

        /// <summary>
        /// 在外部呼叫HIDPROGRESS
        /// </summary>
        public static bool RunHIDMessage(uint Message, int wParam, int lParam)
        {
            // Finds a window by class name and posts the message to it. PostMessage queues the
            // message and returns at once, so the handler runs later on the receiver's thread.
            // Returns false, and posts nothing, if no window of that class exists.
            CommunicationWnd headWnd = new CommunicationWnd();
            bool bRes = headWnd.FindWnd(Commdefines.PRODUCT_HID_NAME, null);
            if (bRes)
            {
                headWnd.PostMessage(Message, wParam, lParam);
            }
            return bRes;
        }

        /// <summary>
        /// 在外部呼叫FRAMEWROK
        /// </summary>
        public static bool RunUIMessage(uint Message, int wParam, int lParam, string strclassName)
        {
            // Does the same lookup and post as RunHIDMessage but for any class name, such as
            // FRAME_NAME for this frame's receiver or a device UI's class.
            CommunicationWnd headWnd = new CommunicationWnd();
            bool bRes = headWnd.FindWnd(strclassName, null);
            if (bRes)
                headWnd.PostMessage(Message, wParam, lParam);

            return bRes;
        }

        /// <summary>
        /// 讀取骨架信息並植入
        /// </summary>
        private void LoadSkin(bool bRefresh = false)
        {
            Bitmap normal;
            Bitmap over;
            Bitmap down;
            Bitmap disable;
            Bitmap mask;
            // Each image is looked up by a node path in the skin XML and loaded from the skin
            // folder; device icons come from a separate icon folder.
            XmlDocument doc = ca_Setting.xmlSkin;
            XmlDocument xmlbtn = ca_Setting.xmlBtn;
            string strPath = Commdefines.SkinPath;
            string strPath_Icon = Commdefines.SkinIconPath;
            //logo & button

            normal = PublicObj.GetImageFile("root/MAIN/NORMAL", doc, strPath);
            over = PublicObj.GetImageFile("root/MAIN/OVER", doc, strPath);
            down = PublicObj.GetImageFile("root/MAIN/DOWN", doc, strPath);
            disable = PublicObj.GetImageFile("root/MAIN/DISABLE", doc, strPath);
            mask = PublicObj.GetImageFile("root/MAIN/MASK", doc, strPath);

            // The MAIN normal image and its mask give the window its non-rectangular shape. The
            // same images back the logo, close and minimize buttons, which InitBtn places by name.
            Framewrok.Tools.BitmapRegion.CreateControlRegion(this, normal, mask);     //植入形状

            ButtonInfo btnInfo = new ButtonInfo(normal, over, down, disable, down, null);   //build button state
            btnInfo.xmlNode = xmlbtn.SelectSingleNode("root/MAIN");   //button alert setting
            // On a refresh btnInfo carries no click callback; only the first load passes
            // Btn_MouseClick.
            if (!bRefresh)
                btnInfo.clickCallback = new MouseEventHandler(Btn_MouseClick);    //link functin

            m_LogoBtn.InitBtn(btnInfo, this, "BUTTON_LOGO");    //save button ctrl
            m_CloseBtn.InitBtn(btnInfo, this, "BUTTON_CLOSE");
            m_MiniBtn.InitBtn(btnInfo, this, "BUTTON_MINI");

            // These are start-up values only; CheckDevice later moves and resizes the panel to fit
            // the plugged slots.
            if (Commdefines.CurrentResolution)
            {
                DragPanel.Location = new Point(896, 818);
                DragPanel.Width = 706;
                DragPanel.Height = 83;
            }
            else
            {
                DragPanel.Location = new Point(736, 646);
                DragPanel.Width = 546;
                DragPanel.Height = 80;
            }
            // Right-to-left flow puts child index 0 at the right edge. The SetChildIndex calls
            // below therefore order the strip from the pad button on the right to the first
            // keyboard button on the left.
            DragPanel.FlowDirection = FlowDirection.RightToLeft;
            DragPanel.WrapContents = false;
            DragPanel.AllowDrop = true;
            DragPanel.BackColor = Color.FromArgb(0, 0, 0);
            DragPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.Controls.Add(DragPanel);

            // The same ButtonInfo is refilled for each button, so the mask is cleared here and
            // every field that differs is set again before each InitBtn.
            btnInfo.bmpMask = null;
            //SyncBtn
            normal = PublicObj.GetImageFile("root/BUTTON_SYNC/NORMAL", doc, strPath);
            over = PublicObj.GetImageFile("root/BUTTON_SYNC/OVER", doc, strPath);
            down = PublicObj.GetImageFile("root/BUTTON_SYNC/DOWN", doc, strPath);
            disable = PublicObj.GetImageFile("root/BUTTON_SYNC/DISABLE", doc, strPath);
            btnInfo.SetBmp(normal, over, down, disable, null, null);
            btnInfo.offsetPicPos = m_SyncBtn.ButtonOffsetPicPos(btnInfo, "BUTTON_SYNC");
            btnInfo.bTransparentBG = true;
            m_SyncBtn.InitBtn(btnInfo, this, "BUTTON_SYNC");
            // The sync button starts in the state stored in the shared commData.
            m_SyncBtn.IsSelected = HidProcess.commData.bSync;

            // A saved SyncLocation, set by CheckDevice, overrides the skin position on a reload.
            // It stays (0,0) until the first scan.
            if (SyncLocation != new Point(0,0))
                m_SyncBtn.Location = SyncLocation;

            // It lies over the device strip's panel, so it is put in front of it.
            m_SyncBtn.BringToFront();
            btnInfo.bmpMask = null;

            //PadIconView
            btnInfo.xmlNode = xmlbtn.SelectSingleNode("root/DEV_ICON");
            // Device icons read their alert settings from the DEV_ICON node and their images from
            // the icon folder. Each button is named, spaced with margins and given a fixed child
            // index and a tooltip.
            normal = PublicObj.GetImageFile("root/DEV_ICON_KB/NORMAL", doc, strPath_Icon);
            over = PublicObj.GetImageFile("root/DEV_ICON_KB/OVER", doc, strPath_Icon);
            down = PublicObj.GetImageFile("root/DEV_ICON_KB/DOWN", doc, strPath_Icon);
            disable = PublicObj.GetImageFile("root/DEV_ICON_KB/DISABLE", doc, strPath_Icon);
            btnInfo.SetBmp(normal, over, down, disable, null, null);
            btnInfo.offsetPicPos = m_DevKbBtn.ButtonOffsetPicPos(btnInfo, "BUTTON_DEV_KB");
            btnInfo.bTransparentBG = true;
            m_DevKbBtn.InitBtn(btnInfo, this, "BUTTON_DEV_KB");
            m_DevKbBtn.Name = "m_DevKbBtn";
            m_DevKbBtn.Margin = new Padding(5, 0, 5, 0);
            DragPanel.Controls.Add(m_DevKbBtn);
            DragPanel.Controls.SetChildIndex(m_DevKbBtn, 4);
            toolTip1.SetToolTip(m_DevKbBtn, "MK95");

            //PadIconView_T99U
            normal = PublicObj.GetImageFile("root/DEV_ICON_KB_T99U/NORMAL", doc, strPath_Icon);
            over = PublicObj.GetImageFile("root/DEV_ICON_KB_T99U/OVER", doc, strPath_Icon);
            down = PublicObj.GetImageFile("root/DEV_ICON_KB_T99U/DOWN", doc, strPath_Icon);
            disable = PublicObj.GetImageFile("root/DEV_ICON_KB_T99U/DISABLE", doc, strPath_Icon);
            btnInfo.SetBmp(normal, over, down, disable, null, null);
            btnInfo.offsetPicPos = m_DevKbBtn.ButtonOffsetPicPos(btnInfo, "BUTTON_DEV_KB_T99U");
            btnInfo.bTransparentBG = true;
            m_DevKbBtn_T99U.InitBtn(btnInfo, this, "BUTTON_DEV_KB_T99U");
            m_DevKbBtn_T99U.Name = "m_DevKbBtn_T99U";
            m_DevKbBtn_T99U.Margin = new Padding(5, 0, 5, 0);
            DragPanel.Controls.Add(m_DevKbBtn_T99U);
            DragPanel.Controls.SetChildIndex(m_DevKbBtn_T99U, 3);
            toolTip1.SetToolTip(m_DevKbBtn_T99U, "MK75");

            //PadIconView_T1T1
            normal = PublicObj.GetImageFile("root/DEV_ICON_MS/NORMAL", doc, strPath_Icon);
            over = PublicObj.GetImageFile("root/DEV_ICON_MS/OVER", doc, strPath_Icon);
            down = PublicObj.GetImageFile("root/DEV_ICON_MS/DOWN", doc, strPath_Icon);
            disable = PublicObj.GetImageFile("root/DEV_ICON_MS/DISABLE", doc, strPath_Icon);
            btnInfo.SetBmp(normal, over, down, disable, null, null);
            btnInfo.offsetPicPos = m_DevMsBtn.ButtonOffsetPicPos(btnInfo, "BUTTON_DEV_MS");
            btnInfo.bTransparentBG = true;
            m_DevMsBtn.InitBtn(btnInfo, this, "BUTTON_DEV_MS");
            m_DevMsBtn.Name = "m_DevMsBtn";
            m_DevMsBtn.Margin = new Padding(5, 0, 10, 0);
            DragPanel.Controls.Add(m_DevMsBtn);
            DragPanel.Controls.SetChildIndex(m_DevMsBtn, 2);
            toolTip1.SetToolTip(m_DevMsBtn, "DX-700");

            //PadIconView_MQ0G3
            normal = PublicObj.GetImageFile("root/DEV_ICON_MS2/NORMAL", doc, strPath_Icon);
            over = PublicObj.GetImageFile("root/DEV_ICON_MS2/OVER", doc, strPath_Icon);
            down = PublicObj.GetImageFile("root/DEV_ICON_MS2/DOWN", doc, strPath_Icon);
            disable = PublicObj.GetImageFile("root/DEV_ICON_MS2/DISABLE", doc, strPath_Icon);
            btnInfo.SetBmp(normal, over, down, disable, null, null);
            btnInfo.offsetPicPos = m_DevKbBtn.ButtonOffsetPicPos(btnInfo, "BUTTON_DEV_MS2");
            btnInfo.bTransparentBG = true;
            m_DevMsBtn_MQ0G3.InitBtn(btnInfo, this, "BUTTON_DEV_MS2");
            m_DevMsBtn_MQ0G3.Name = "m_DevMsBtn_MQ0G3";
            m_DevMsBtn_MQ0G3.Margin = new Padding(5, 0, 10, 0);
            DragPanel.Controls.Add(m_DevMsBtn_MQ0G3);
            DragPanel.Controls.SetChildIndex(m_DevMsBtn_MQ0G3, 1);
            toolTip1.SetToolTip(m_DevMsBtn_MQ0G3, "DX-900");

            //PadIconView_MSPad
            normal = PublicObj.GetImageFile("root/DEV_ICON_MP/NORMAL", doc, strPath_Icon);
            over = PublicObj.GetImageFile("root/DEV_ICON_MP/OVER", doc, strPath_Icon);
            down = PublicObj.GetImageFile("root/DEV_ICON_MP/DOWN", doc, strPath_Icon);
            disable = PublicObj.GetImageFile("root/DEV_ICON_MP/DISABLE", doc, strPath_Icon);
            btnInfo.SetBmp(normal, over, down, disable, null, null);
            btnInfo.offsetPicPos = m_DevKbBtn.ButtonOffsetPicPos(btnInfo, "BUTTON_DEV_MP");
            btnInfo.bTransparentBG = true;
            m_DevMSPadBtn.InitBtn(btnInfo, this, "BUTTON_DEV_MP");
            m_DevMSPadBtn.Name = "m_DevMSPadBtn";
            m_DevMSPadBtn.Margin = new Padding(5, 0, 5, 0);
            DragPanel.Controls.Add(m_DevMSPadBtn);
            DragPanel.Controls.SetChildIndex(m_DevMSPadBtn, 0);
            toolTip1.SetToolTip(m_DevMSPadBtn, "FLX-900");
        }

        /// <summary>
        /// 按鍵事件處理
        /// </summary>
        private void Btn_MouseClick(object sender, MouseEventArgs e)
        {
            // Close tears down the current device UI with bchange false, which hides the frame.
            // Minimize only changes WindowState.
            if (sender == m_CloseBtn)
            {
                DeviceInfo devinfo = m_devList.GetDevInfo(m_CurrentDevice);
                CloseUI(devinfo, false);
            }
            else if (sender == m_MiniBtn)
            {
                this.WindowState = FormWindowState.Minimized;
            }
            else if (sender == m_SyncBtn)
            {
                // The button's toggled selected state is the source for the new sync setting
                // written below.
                m_SyncBtn.IsSelected = !m_SyncBtn.IsSelected;

                // The shared use.ini may have changed since start (the UI writes it too), so it is
                // read again before it is saved.
                HidProcess.commData.Load();
                if (m_SyncBtn.IsSelected)
                    HidProcess.commData.bSync = true;
                else
                    HidProcess.commData.bSync = false;

                // Stop_Sync is called whether sync is being turned on or off, before the setting
                // is saved and the UI told.
                HidProcess.Stop_Sync();
                HidProcess.commData.Save();

                RefreshSyncBtnStatus();
                TransferMessageToUI(m_SyncBtn.IsSelected);

                // Turning sync off restores each model's own lighting: its profile is loaded and
                // its colors and LED effects are sent again. Only the first model also re-reads
                // its use data and rebuilds the profile path from the current profile name; the
                // others reload from the path already set.
                if (!m_SyncBtn.IsSelected)
                {
                    //重新刷新燈效
                    HidProcess.useData_T95U.Load();
                    HidProcess.m_profileData_T95U.FullFilePathName = Hid.Struct_T95U.StructDefine_T95U.ProfilePath + HidProcess.useData_T95U.CurProfileName + ".xml";
                    HidProcess.m_profileData_T95U.LoadProfile();
                    m_MainHID.SetLedColor(HidProcess.m_profileData_T95U.lightData);
                    m_MainHID.SetLed(HidProcess.m_profileData_T95U.lightData);

                    //重新刷新燈效
                    HidProcess.m_profileData_T99U.LoadProfile();
                    m_MainHID.SetLedColor_T99U(HidProcess.m_profileData_T99U.lightData);
                    m_MainHID.SetLed_T99U(HidProcess.m_profileData_T99U.lightData);

                    //重新刷新燈效
                    HidProcess.m_profileData_FLX900.LoadProfile();
                    m_MainHID.SetLedColor_FLX900(HidProcess.m_profileData_FLX900.lightData);
                    m_MainHID.SetLed_FLX900(HidProcess.m_profileData_FLX900.lightData);

                    //重新刷新燈效
                    HidProcess.m_profileData_MQ0U5.LoadProfile();
                    m_MainHID.SetLedColor_MQ0U5(HidProcess.m_profileData_MQ0U5.lightData);
                    m_MainHID.SetLed_MQ0U5(HidProcess.m_profileData_MQ0U5.lightData);

                    //重新刷新燈效
                    HidProcess.m_profileData_MQ0G3.LoadProfile();
                    m_MainHID.SetLedColor_MQ0G3(HidProcess.m_profileData_MQ0G3.lightData);
                    m_MainHID.SetLed_MQ0G3(HidProcess.m_profileData_MQ0G3.lightData);
                }
            }
            else if (sender == m_DevKbBtn)
            {
                // The keyboard button serves slots 0 and 6. It selects 0 if that slot is
                // connected, else 6. A click while slot 0 or slot 6 is current changes nothing.
                if (m_CurrentDevice != 0)
                {
                    if (m_CurrentDevice != 0 && m_CurrentDevice != 6)
                    {
                        DeviceInfo devinfo = m_devList.GetDevInfo(m_CurrentDevice);
                        // The old UI is closed with bchange true so the frame stays visible.
                        // bChangeDevice then makes OnOpenUI show the frame without reloading the
                        // skin.
                        CloseUI(devinfo, true);
                        if (bConnectDevice[0] == true)
                            m_CurrentDevice = 0;
                        else
                            m_CurrentDevice = 6;
                        m_MainHID.bShowUI = true;
                        bChangeDevice = true;
                        RefreshDevSelectStatus(0, true);
                        OnOpenUI(false);
                    }
                }
            }
            else if (sender == m_DevKbBtn_T99U)
            {
                if (m_CurrentDevice != 1)
                {
                    DeviceInfo devinfo = m_devList.GetDevInfo(m_CurrentDevice);
                    CloseUI(devinfo, true);
                    m_CurrentDevice = 1;
                    m_MainHID.bShowUI = true;
                    bChangeDevice = true;
                    RefreshDevSelectStatus(1, true);
                    OnOpenUI(false);
                }
            }
            else if (sender == m_DevMSPadBtn)
            {
                if (m_CurrentDevice != 2)
                {
                    DeviceInfo devinfo = m_devList.GetDevInfo(m_CurrentDevice);
                    CloseUI(devinfo, true);
                    m_CurrentDevice = 2;
                    m_MainHID.bShowUI = true;
                    bChangeDevice = true;
                    RefreshDevSelectStatus(2, true);
                    OnOpenUI(false);
                }
            }
            else if (sender == m_DevMsBtn)
            {
                if (m_CurrentDevice != 3)
                {
                    DeviceInfo devinfo = m_devList.GetDevInfo(m_CurrentDevice);
                    CloseUI(devinfo, true);
                    m_CurrentDevice = 3;
                    m_MainHID.bShowUI = true;
                    bChangeDevice = true;
                    RefreshDevSelectStatus(3, true);
                    OnOpenUI(false);
                }
            }
            else if (sender == m_DevMsBtn_MQ0G3)
            {
                // Slots 4 and 5 share this button, and 4 wins when it is connected. The selection
                // index passed is always 4.
                if (m_CurrentDevice != 4 && m_CurrentDevice != 5)
                {
                    DeviceInfo devinfo = m_devList.GetDevInfo(m_CurrentDevice);
                    CloseUI(devinfo, true);
                    if (bConnectDevice[4] == true)
                        m_CurrentDevice = 4;
                    else
                        m_CurrentDevice = 5;
                    m_MainHID.bShowUI = true;
                    bChangeDevice = true;
                    RefreshDevSelectStatus(4, true);
                    OnOpenUI(false);
                }
            }
            else if (sender == m_LogoBtn)
            {
                // Opens the logo's web address through explorer.exe.
                Process.Start("explorer.exe", "https://www.vendor.example");
            }
        }

        /// <summary>
        /// 依同步狀態refresh同步按鍵及色塊介面
        /// </summary>
        private void RefreshSyncBtnStatus()
        {
            // The device icons switch between their sync and normal bitmaps to show the LED sync
            // state.
            System.Diagnostics.Debug.WriteLine("RefreshSyncBtnStatus m_SyncBtn.IsSelected = " + m_SyncBtn.IsSelected.ToString());
            if (m_SyncBtn.IsSelected)
                RefreshIndicStatus(Commdefines.IndicStatus.MSG_STATUS_SYNC);
            else
                RefreshIndicStatus(Commdefines.IndicStatus.MSG_STATUS_NORMAL);

            //因為controls碰撞而被cover, 重新刷新顯示
            DragPanel.Invalidate();
        }

        /// <summary>
        /// 同步按鈕事件
        /// </summary>
        private void TransferMessageToUI(bool bstatus)
        {
            // Tells the current device's UI window, found by its window class, that sync was
            // switched; wParam is 1 for on and 0 for off. Slots 4 and 5 share one class, and slot
            // 6 has none, so nothing is posted for it.
            if (m_CurrentDevice == 0)
            {
                RunUIMessage(Commdefines.WM_LED_SYNC, Convert.ToInt16(bstatus), 0, "MK95");
            }
            else if (m_CurrentDevice == 1)
            {
                RunUIMessage(Commdefines.WM_LED_SYNC, Convert.ToInt16(bstatus), 0, "MK75");
            }
            else if (m_CurrentDevice == 2)
            {
                RunUIMessage(Commdefines.WM_LED_SYNC, Convert.ToInt16(bstatus), 0, "FLX900");
            }
            else if (m_CurrentDevice == 3)
            {
                RunUIMessage(Commdefines.WM_LED_SYNC, Convert.ToInt16(bstatus), 0, "MQ0U5");
            }
            else if (m_CurrentDevice == 5 || m_CurrentDevice == 4)
            {
                RunUIMessage(Commdefines.WM_LED_SYNC, Convert.ToInt16(bstatus), 0, "MQ0G3");
            }
        }

        /// <summary>
        /// 同步後改變狀態
        /// </summary>
        public static void TransferSyncToUI(int sync_cnt)
        {
            // Static so other classes can report progress. wParam 2 marks a sync count carried in
            // lParam, posted to the same per-slot classes as TransferMessageToUI.
            if (m_CurrentDevice == 0)
            {
                RunUIMessage(Commdefines.WM_LED_SYNC, 2, sync_cnt, "MK95");
            }
            else if (m_CurrentDevice == 1)
            {
                RunUIMessage(Commdefines.WM_LED_SYNC, 2, sync_cnt, "MK75");
            }
            else if (m_CurrentDevice == 2)
            {
                RunUIMessage(Commdefines.WM_LED_SYNC, 2, sync_cnt, "FLX900");
            }
            else if (m_CurrentDevice == 3)
            {
                RunUIMessage(Commdefines.WM_LED_SYNC, 2, sync_cnt, "MQ0U5");
            }
            else if (m_CurrentDevice == 5 || m_CurrentDevice == 4)
            {
                RunUIMessage(Commdefines.WM_LED_SYNC, 2, sync_cnt, "MQ0G3");
            }
        }

        /// <summary>
        /// PadSelStatus
        /// </summary>
        /// <returns>已連接的設備數量; 0 連接不到PAD</returns>
        public int CheckDevice(bool plugIn)
        {
            // Does two jobs. It shows the buttons for plugged slots and sizes DragPanel to them.
            // Then, only when nothing is selected or a device was unplugged, it selects the first
            // connected slot. Returns the number of plugged slots.
            int iMustShowDevNo = 0;

            int iShowMQ0G3Btn = 0;

            //新增 button width 的計算
            int iPanelWidth = 0;

            // Each slot's plugIn flag is copied into bConnectDevice. Buttons for single slots hide
            // as soon as their slot is absent, while the shared buttons are hidden after the loop
            // only when both of their slots are absent.
            for (int devno = 0; devno < m_devList.devInfoList.Count; devno++)
            {
                DeviceInfo devinfo = (DeviceInfo)(m_devList.devInfoList[devno]);
                if (devinfo.plugIn)
                {
                    if (devno == 0 || devno == 6)
                    {
                        DragPanel.Controls.SetChildIndex(m_DevKbBtn, 4);
                        m_DevKbBtn.Visible = true;
                        // iPanelWidth sums each visible button's width plus both margins. Example:
                        // m_DevKbBtn 60 wide (margins 5+5) and m_DevMsBtn 60 wide (margins 5+10)
                        // give iPanelWidth = 70 + 75 = 145, so at high resolution the panel spans x =
                        // 1455..1600. The shared button counts once, also with both slots plugged.
                        if (devno == 0 || !bConnectDevice[0])
                            iPanelWidth = iPanelWidth + m_DevKbBtn.Width + m_DevKbBtn.Margin.Left + m_DevKbBtn.Margin.Right;
                    }
                    else if (devno == 1)
                    {
                        DragPanel.Controls.SetChildIndex(m_DevKbBtn_T99U, 3);
                        m_DevKbBtn_T99U.Visible = true;
                        iPanelWidth = iPanelWidth + m_DevKbBtn_T99U.Width + m_DevKbBtn_T99U.Margin.Left + m_DevKbBtn_T99U.Margin.Right;
                    }
                    else if (devno == 3)
                    {
                        DragPanel.Controls.SetChildIndex(m_DevMsBtn, 2);
                        m_DevMsBtn.Visible = true;
                        iPanelWidth = iPanelWidth + m_DevMsBtn.Width + m_DevMsBtn.Margin.Left + m_DevMsBtn.Margin.Right;
                    }
                    else if (devno == 4 || devno == 5)
                    {
                        // iShowMQ0G3Btn counts plugged slots of the 4/5 pair so the shared
                        // button's width is added once. Example: both slots plugged, button 60
                        // wide with margins 5 and 10; the count reaches 2 but only 75 is added.
                        iShowMQ0G3Btn++;
                        DragPanel.Controls.SetChildIndex(m_DevMsBtn_MQ0G3, 1);
                        m_DevMsBtn_MQ0G3.Visible = true;
                        if (iShowMQ0G3Btn == 1)
                            iPanelWidth = iPanelWidth + m_DevMsBtn_MQ0G3.Width + m_DevMsBtn_MQ0G3.Margin.Left + m_DevMsBtn_MQ0G3.Margin.Right;
                    }
                    else if (devno == 2)
                    {
                        DragPanel.Controls.SetChildIndex(m_DevMSPadBtn, 0);
                        m_DevMSPadBtn.Visible = true;
                        iPanelWidth = iPanelWidth + m_DevMSPadBtn.Width + m_DevMSPadBtn.Margin.Left + m_DevMSPadBtn.Margin.Right;
                    }

                    // Every plugged slot is counted, so two slots sharing one button count as two.
                    bConnectDevice[devno] = true;
                    iMustShowDevNo++;
                }
                else
                {
                    bConnectDevice[devno] = false;
                    if (devno == 1)
                    {
                        m_DevKbBtn_T99U.Visible = false;
                    }
                    else if (devno == 3)
                    {
                        m_DevMsBtn.Visible = false;
                    }
                    else if (devno == 2)
                    {
                        m_DevMSPadBtn.Visible = false;
                    }
                }
            }

            if (bConnectDevice[0] == false && bConnectDevice[6] == false)
            {
                m_DevKbBtn.Visible = false;

            }
            if (bConnectDevice[4] == false && bConnectDevice[5] == false)
            {
                m_DevMsBtn_MQ0G3.Visible = false;
            }

            if (Commdefines.CurrentResolution)
            {
                // The panel's right edge is pinned to 1600 or 1280 depending on the resolution
                // flag. When iPanelWidth is 0 the panel has zero width at that edge.
                DragPanel.Location = new Point(1600 - iPanelWidth, 818);
                DragPanel.Height = 83;
            }
            else
            {
                DragPanel.Location = new Point(1280 - iPanelWidth, 646);
                DragPanel.Height = 80;
            }
            DragPanel.Width = iPanelWidth;

            // The sync button sits 20 pixels left of the strip and keeps its current Y. Example: a
            // panel at x = 1455 with a 40-pixel-wide sync button puts the button at x = 1395.
            SyncLocation = new Point(DragPanel.Location.X - m_SyncBtn.Width - 20, m_SyncBtn.Location.Y);
            m_SyncBtn.Location = SyncLocation;

            // On a plug-in with a device already selected, the selection is kept. Otherwise the
            // search below picks the first connected slot.
            if (m_CurrentDevice == -1 || plugIn == false)
            {
                int iChosenDevice = m_CurrentDevice;

                int iRealDevice;
                int[] iDevPad = new int[Commdefines.DEVICE_NUM];
                // iDevPad is the slot order rotated to start at 4. For example, if DEVICE_NUM were
                // 7 it would be 4, 5, 6, 0, 1, 2, 3, so a selection on the 4/5 pair stays on that
                // pair while either slot is still connected.
                for (int iCountDev = 0; iCountDev < Commdefines.DEVICE_NUM; iCountDev++)
                {
                    iDevPad[iCountDev] = (4 + iCountDev) % Commdefines.DEVICE_NUM;
                }

                for (int iFindFirstDevice = 0; iFindFirstDevice < Commdefines.DEVICE_NUM; iFindFirstDevice++)
                {
                    if (iChosenDevice == 4 || iChosenDevice == 5)
                        iRealDevice = iDevPad[iFindFirstDevice];
                    else
                        iRealDevice = iFindFirstDevice;

                    // The first connected slot in search order wins. Before switching to a
                    // different slot, the previously chosen UI is closed with bchange true unless
                    // nothing was selected. Then only that slot's button is marked selected.
                    if (bConnectDevice[iRealDevice])
                    {
                        if (iRealDevice == 0)   //MK95
                        {
                            if (iChosenDevice != 0 && m_CurrentDevice != -1)
                            {
                                DeviceInfo devinfo = m_devList.GetDevInfo(iChosenDevice);
                                CloseUI(devinfo, true);
                            }
                            m_CurrentDevice = 0;
                            m_DevKbBtn.IsSelected = true;
                            m_DevKbBtn_T99U.IsSelected = false;
                            m_DevMSPadBtn.IsSelected = false;
                            m_DevMsBtn.IsSelected = false;
                            m_DevMsBtn_MQ0G3.IsSelected = false;
                            break;
                        }
                        if (iRealDevice == 6)   //MK70
                        {
                            if (iChosenDevice != 6 && m_CurrentDevice != -1)
                            {
                                DeviceInfo devinfo = m_devList.GetDevInfo(iChosenDevice);
                                CloseUI(devinfo, true);
                            }
                            m_CurrentDevice = 6;
                            m_DevKbBtn.IsSelected = true;
                            m_DevKbBtn_T99U.IsSelected = false;
                            m_DevMSPadBtn.IsSelected = false;
                            m_DevMsBtn.IsSelected = false;
                            m_DevMsBtn_MQ0G3.IsSelected = false;
                            break;
                        }
                        else if (iRealDevice == 1)  //MK75
                        {
                            if (iChosenDevice != 1 && m_CurrentDevice != -1)
                            {
                                DeviceInfo devinfo = m_devList.GetDevInfo(iChosenDevice);
                                CloseUI(devinfo, true);
                            }
                            m_CurrentDevice = 1;
                            m_DevKbBtn.IsSelected = false;
                            m_DevKbBtn_T99U.IsSelected = true;
                            m_DevMSPadBtn.IsSelected = false;
                            m_DevMsBtn.IsSelected = false;
                            m_DevMsBtn_MQ0G3.IsSelected = false;
                            break;
                        }
                        else if (iRealDevice == 3)  //MS DX-700
                        {
                            if (iChosenDevice != 3 && m_CurrentDevice != -1)
                            {
                                DeviceInfo devinfo = m_devList.GetDevInfo(iChosenDevice);
                                CloseUI(devinfo, true);
                            }
                            m_CurrentDevice = 3;
                            m_DevKbBtn.IsSelected = false;
                            m_DevKbBtn_T99U.IsSelected = false;
                            m_DevMSPadBtn.IsSelected = false;
                            m_DevMsBtn.IsSelected = true;
                            m_DevMsBtn_MQ0G3.IsSelected = false;
                            break;
                        }
                        else if (iRealDevice == 2)  //PAD FLX900
                        {
                            if (iChosenDevice != 2 && m_CurrentDevice != -1)
                            {
                                DeviceInfo devinfo = m_devList.GetDevInfo(iChosenDevice);
                                CloseUI(devinfo, true);
                            }
                            m_CurrentDevice = 2;
                            m_DevKbBtn.IsSelected = false;
                            m_DevKbBtn_T99U.IsSelected = false;
                            m_DevMSPadBtn.IsSelected = true;
                            m_DevMsBtn.IsSelected = false;
                            m_DevMsBtn_MQ0G3.IsSelected = false;
                            break;
                        }
                        else if (iRealDevice == 4)  //MS DX-900 MQ0G3
                        {
                            if (iChosenDevice != 4 && m_CurrentDevice != -1)
                            {
                                DeviceInfo devinfo = m_devList.GetDevInfo(iChosenDevice);
                                CloseUI(devinfo, true);
                            }
                            m_CurrentDevice = 4;
                            m_DevKbBtn.IsSelected = false;
                            m_DevKbBtn_T99U.IsSelected = false;
                            m_DevMSPadBtn.IsSelected = false;
                            m_DevMsBtn.IsSelected = false;
                            m_DevMsBtn_MQ0G3.IsSelected = true;
                            break;
                        }
                        else if (iRealDevice == 5)  //MS DX-900 MQ0RW
                        {
                            if (iChosenDevice != 5 && m_CurrentDevice != -1)
                            {
                                DeviceInfo devinfo = m_devList.GetDevInfo(iChosenDevice);
                                CloseUI(devinfo, true);
                            }
                            m_CurrentDevice = 5;
                            m_DevKbBtn.IsSelected = false;
                            m_DevKbBtn_T99U.IsSelected = false;
                            m_DevMSPadBtn.IsSelected = false;
                            m_DevMsBtn.IsSelected = false;
                            m_DevMsBtn_MQ0G3.IsSelected = true;
                            break;
                        }
                    }
                }
            }

            return iMustShowDevNo;
        }

        /// <summary>
        /// refresh selection status when system changeover device
        /// </summary>
        private void RefreshDevSelectStatus(int idevice, bool bselect)
        {
            // With bselect true, one button is marked selected and the other four cleared; with
            // false, all five are inverted. Index 4 stands for the 4/5 pair, and indexes outside 0
            // to 4 change nothing.
            switch (idevice)
            {
                case 0:
                    m_DevKbBtn.IsSelected = bselect;
                    m_DevKbBtn_T99U.IsSelected = !bselect;
                    m_DevMSPadBtn.IsSelected = !bselect;
                    m_DevMsBtn.IsSelected = !bselect;
                    m_DevMsBtn_MQ0G3.IsSelected = !bselect;
                    break;

                case 1:
                    m_DevKbBtn.IsSelected = !bselect;
                    m_DevKbBtn_T99U.IsSelected = bselect;
                    m_DevMSPadBtn.IsSelected = !bselect;
                    m_DevMsBtn.IsSelected = !bselect;
                    m_DevMsBtn_MQ0G3.IsSelected = !bselect;
                    break;

                case 2:
                    m_DevKbBtn.IsSelected = !bselect;
                    m_DevKbBtn_T99U.IsSelected = !bselect;
                    m_DevMSPadBtn.IsSelected = bselect;
                    m_DevMsBtn.IsSelected = !bselect;
                    m_DevMsBtn_MQ0G3.IsSelected = !bselect;
                    break;

                case 3:
                    m_DevKbBtn.IsSelected = !bselect;
                    m_DevKbBtn_T99U.IsSelected = !bselect;
                    m_DevMSPadBtn.IsSelected = !bselect;
                    m_DevMsBtn.IsSelected = bselect;
                    m_DevMsBtn_MQ0G3.IsSelected = !bselect;
                    break;

                case 4:
                    m_DevKbBtn.IsSelected = !bselect;
                    m_DevKbBtn_T99U.IsSelected = !bselect;
                    m_DevMSPadBtn.IsSelected = !bselect;
                    m_DevMsBtn.IsSelected = !bselect;
                    m_DevMsBtn_MQ0G3.IsSelected = bselect;
                    break;
            }
        }

        /// <summary>
        /// refresh device icons for SYNC status
        /// </summary>
        private void RefreshIndicStatus(Commdefines.IndicStatus istatus)
        {
            Bitmap normal;
            Bitmap down;
            XmlDocument doc = ca_Setting.xmlSkin;
            string strPath_Icon = Commdefines.SkinIconPath;

            // Only the normal and mouse-down bitmaps swap; the hover and disabled images keep what
            // LoadSkin set.
            if (istatus == Commdefines.IndicStatus.MSG_STATUS_SYNC)
            {
                normal = PublicObj.GetImageFile("root/DEV_ICON_KB/NORMAL_SYNC", doc, strPath_Icon);
                down = PublicObj.GetImageFile("root/DEV_ICON_KB/DOWN_SYNC", doc, strPath_Icon);
                m_DevKbBtn.BmpNormal = normal;
                m_DevKbBtn.BmpMouseDown = down;

                normal = PublicObj.GetImageFile("root/DEV_ICON_KB_T99U/NORMAL_SYNC", doc, strPath_Icon);
                down = PublicObj.GetImageFile("root/DEV_ICON_KB_T99U/DOWN_SYNC", doc, strPath_Icon);
                m_DevKbBtn_T99U.BmpNormal = normal;
                m_DevKbBtn_T99U.BmpMouseDown = down;

                normal = PublicObj.GetImageFile("root/DEV_ICON_MS/NORMAL_SYNC", doc, strPath_Icon);
                down = PublicObj.GetImageFile("root/DEV_ICON_MS/DOWN_SYNC", doc, strPath_Icon);
                m_DevMsBtn.BmpNormal = normal;
                m_DevMsBtn.BmpMouseDown = down;

                normal = PublicObj.GetImageFile("root/DEV_ICON_MS2/NORMAL_SYNC", doc, strPath_Icon);
                down = PublicObj.GetImageFile("root/DEV_ICON_MS2/DOWN_SYNC", doc, strPath_Icon);
                m_DevMsBtn_MQ0G3.BmpNormal = normal;
                m_DevMsBtn_MQ0G3.BmpMouseDown = down;

                normal = PublicObj.GetImageFile("root/DEV_ICON_MP/NORMAL_SYNC", doc, strPath_Icon);
                down = PublicObj.GetImageFile("root/DEV_ICON_MP/DOWN_SYNC", doc, strPath_Icon);
                m_DevMSPadBtn.BmpNormal = normal;
                m_DevMSPadBtn.BmpMouseDown = down;
                for (int i = 0; i < 6; i++)
                    bLedSync[i] = true;
            }
            else
            {
                normal = PublicObj.GetImageFile("root/DEV_ICON_KB/NORMAL", doc, strPath_Icon);
                down = PublicObj.GetImageFile("root/DEV_ICON_KB/DOWN", doc, strPath_Icon);
                m_DevKbBtn.BmpNormal = normal;
                m_DevKbBtn.BmpMouseDown = down;

                normal = PublicObj.GetImageFile("root/DEV_ICON_KB_T99U/NORMAL", doc, strPath_Icon);
                down = PublicObj.GetImageFile("root/DEV_ICON_KB_T99U/DOWN", doc, strPath_Icon);
                m_DevKbBtn_T99U.BmpNormal = normal;
                m_DevKbBtn_T99U.BmpMouseDown = down;

                normal = PublicObj.GetImageFile("root/DEV_ICON_MS/NORMAL", doc, strPath_Icon);
                down = PublicObj.GetImageFile("root/DEV_ICON_MS/DOWN", doc, strPath_Icon);
                m_DevMsBtn.BmpNormal = normal;
                m_DevMsBtn.BmpMouseDown = down;

                normal = PublicObj.GetImageFile("root/DEV_ICON_MS2/NORMAL", doc, strPath_Icon);
                down = PublicObj.GetImageFile("root/DEV_ICON_MS2/DOWN", doc, strPath_Icon);
                m_DevMsBtn_MQ0G3.BmpNormal = normal;
                m_DevMsBtn_MQ0G3.BmpMouseDown = down;

                normal = PublicObj.GetImageFile("root/DEV_ICON_MP/NORMAL", doc, strPath_Icon);
                down = PublicObj.GetImageFile("root/DEV_ICON_MP/DOWN", doc, strPath_Icon);
                m_DevMSPadBtn.BmpNormal = normal;
                m_DevMSPadBtn.BmpMouseDown = down;
            }
        }

        /// <summary>
        /// Frame(Win32框架subclass), Message形式的互動, 與ProcessForm著同樣的函式, 支援前後開啟首次狀態的顯示
        /// </summary>
        public void OnMessageRecv(object sender, Framewrok.Tools.MessageEventArgs e)
        {
            // WM_DEVICE_UPDATE starts the pending update for the selected slot, with firmware
            // taking priority over software. Each branch sets its flag before CloseUI so the close
            // takes the update path. It then launches QUpdate.exe with Hi or Lo from the
            // resolution flag plus a second argument chosen per branch, and starts the download.
            if (e.Message == Commdefines.WM_DEVICE_UPDATE)
            {
                m_UpdateDevice = m_CurrentDevice;
                if (m_CurrentDevice == 0)
                {
                    DeviceInfo devinfo = m_devList.GetDevInfo(0);
                    if (HidProcess.useData_T95U.bFWUpdate)
                    {
                        bupdate_FW = true;
                        CloseUI(devinfo, false);
                        if (Commdefines.CurrentResolution)
                            Process.Start("QUpdate.exe", "Hi 12");
                        else
                            Process.Start("QUpdate.exe", "Lo 12");
                        devinfo.DownloadFW();
                    }
                    else if (HidProcess.useData_T95U.bSWUpdate)
                    {
                        bupdate_SW = true;
                        CloseUI(devinfo, false);
                        if (Commdefines.CurrentResolution)
                            Process.Start("QUpdate.exe", "Hi 15");
                        else
                            Process.Start("QUpdate.exe", "Lo 15");
                        devinfo.DownloadSW();
                    }
                }
                else if (m_CurrentDevice == 6)
                {
                    // Slot 6 starts a firmware download without checking any update flag.
                    DeviceInfo devinfo = m_devList.GetDevInfo(6);
                    bupdate_FW = true;
                    CloseUI(devinfo, false);
                    if (Commdefines.CurrentResolution)
                        Process.Start("QUpdate.exe", "Hi 12");
                    else
                        Process.Start("QUpdate.exe", "Lo 12");
                    devinfo.DownloadFW();
                }
                else if (m_CurrentDevice == 1)
                {
                    DeviceInfo devinfo = m_devList.GetDevInfo(1);
                    if (HidProcess.useData_T99U.bFWUpdate)
                    {
                        bupdate_FW = true;
                        CloseUI(devinfo, false);
                        if (Commdefines.CurrentResolution)
                            Process.Start("QUpdate.exe", "Hi 12");
                        else
                            Process.Start("QUpdate.exe", "Lo 12");
                        devinfo.DownloadFW();
                    }
                    else if (HidProcess.useData_T99U.bSWUpdate)
                    {
                        bupdate_SW = true;
                        CloseUI(devinfo, false);
                        if (Commdefines.CurrentResolution)
                            Process.Start("QUpdate.exe", "Hi 15");
                        else
                            Process.Start("QUpdate.exe", "Lo 15");
                        devinfo.DownloadSW();
                    }
                }
                else if (m_CurrentDevice == 2)
                {
                    DeviceInfo devinfo = m_devList.GetDevInfo(2);
                    if (HidProcess.useData_FLX900.bFWUpdate)
                    {
                        bupdate_FW = true;
                        CloseUI(devinfo, false);
                        if (Commdefines.CurrentResolution)
                            Process.Start("QUpdate.exe", "Hi 12");
                        else
                            Process.Start("QUpdate.exe", "Lo 12");
                        devinfo.DownloadFW();
                    }
                    else if (HidProcess.useData_FLX900.bSWUpdate)
                    {
                        bupdate_SW = true;
                        CloseUI(devinfo, false);
                        if (Commdefines.CurrentResolution)
                            Process.Start("QUpdate.exe", "Hi 15");
                        else
                            Process.Start("QUpdate.exe", "Lo 15");
                        devinfo.DownloadSW();
                    }
                }
                else if (m_CurrentDevice == 4 || m_CurrentDevice == 5)
                {
                    // For the 4/5 pair, the download always runs through slot 4's device info. The
                    // firmware branch needs both slots plugged; otherwise a message goes to that
                    // pair's UI window instead.
                    DeviceInfo devinfo = m_devList.GetDevInfo(4);
                    DeviceInfo devinfoMQ0RW = m_devList.GetDevInfo(5);
                    if (HidProcess.useData_MQ0G3.bFWUpdate)
                    {
                        if (devinfo.plugIn == false || devinfoMQ0RW.plugIn == false)
                        {
                            Framewrok.FormFrame.RunUIMessage(5159u, 1, 0, "MQ0G3"); //warn if there is firware corrupt	
                        }
                        else
                        {
                            bupdate_FW = true;
                            CloseUI(devinfo, false);
                            if (Commdefines.CurrentResolution)
                                Process.Start("QUpdate.exe", "Hi 155");
                            else
                                Process.Start("QUpdate.exe", "Lo 155");
                            devinfo.DownloadFW();
                        }
                    }
                    else if (HidProcess.useData_MQ0G3.bSWUpdate)
                    {
                        bupdate_SW = true;
                        CloseUI(devinfo, false);
                        if (Commdefines.CurrentResolution)
                            Process.Start("QUpdate.exe", "Hi 15");
                        else
                            Process.Start("QUpdate.exe", "Lo 15");
                        devinfo.DownloadSW();
                    }
                }
                else if (m_CurrentDevice == 3)
                {
                    DeviceInfo devinfo = m_devList.GetDevInfo(3);
                    if (HidProcess.useData_MQ0U5.bFWUpdate)
                    {
                        bupdate_FW = true;
                        CloseUI(devinfo, false);
                        if (Commdefines.CurrentResolution)
                            Process.Start("QUpdate.exe", "Hi 15");
                        else
                            Process.Start("QUpdate.exe", "Lo 15");
                        devinfo.DownloadFW();
                    }
                    else if (HidProcess.useData_MQ0U5.bSWUpdate)
                    {
                        bupdate_SW = true;
                        CloseUI(devinfo, false);
                        if (Commdefines.CurrentResolution)
                            Process.Start("QUpdate.exe", "Hi 15");
                        else
                            Process.Start("QUpdate.exe", "Lo 15");
                        devinfo.DownloadSW();
                    }
                }
            }
            else if (e.Message == Commdefines.WM_CHECK_UPDATE)
            {
                CompareUpdate();
            }
        }

        
        /// <summary>
        /// 滑鼠移動事件
        /// </summary>
        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            // Dragging starts only in the top 76 client pixels; a press lower down leaves isFirst
            // set, so the next move event tests again. Example: press at (30, 20), then a counted
            // move to (35, 22) shifts the window by (5, 2), and the move event after it is skipped
            // by toBlock.
            if (e.Button == MouseButtons.Left)//只针对左键按下有效
            {
                if (isFirst)
                {
                    isFirst = false;

                    if (e.Y >= 76)
                        isFirst = true;
                    else
                    {
                        firstMouseX = e.X;
                        firstMouseY = e.Y;
                    }
                }
                else
                {
                    if (!toBlock)
                    {
                        this.Location = new Point(
                            this.Location.X + e.X - firstMouseX,
                            this.Location.Y + e.Y - firstMouseY);
                    }
                    // Alternating toBlock means only every second move event while the button is
                    // held shifts the window.
                    toBlock = !toBlock;

                }
            }
            else
                isFirst = true;
        }
        
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// inirialize control
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// ShowScrollBar with SB_BOTH and 0 hides both scroll bars of the given window; WndProc
        /// uses it on the MdiClient.
        /// </summary>
        [DllImport("user32.dll")]
        static extern int ShowScrollBar(IntPtr hWnd, int wBar, int bShow);

        [DllImport("User32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int GetScrollPos(IntPtr hWnd, int nBar);

        const int WS_MINIMIZEBOX = 0x20000;
        const int SB_BOTH = 3;

        protected override void WndProc(ref Message m)
        {
            // A posted WM_OPEN_UI does the same opening as init_show: it requests the update check
            // and shows the UI with a resolution reload. The message still passes on to
            // base.WndProc below.
            if (m.Msg == Commdefines.WM_OPEN_UI)
            {
                m_MainHID.bCheckupdate = true;//啟動檢查剩餘更新時間倒數
                m_MainHID.bShowUI = true;
                OnOpenUI(true);
            }

            try
            {
                // Runs for every message. While an update flag is set, or before OnUIComplete has
                // found the MdiClient, the frame is hidden. With hosted children, both MdiClient
                // scroll bars are hidden. Any exception in this block, including one from
                // base.WndProc, is caught and dropped.
                if (mdiClient != null)
                {
                    if (bupdate_FW == true || bupdate_SW == true)
                    {
                        this.Hide();

                    }
                    else if (mdiClient.HasChildren)
                    {
                        ShowScrollBar(mdiClient.Handle, SB_BOTH, 0);//bShow=0為hidden scroll bars，值1則為show scroll bars。
                    }
                }
                else
                {
                    this.Hide();
                }
                base.WndProc(ref m);
            }
            catch
            { }
        }
    }
}
