/*
 * Runs as a hidden window that receives custom messages from the UI side and turns them into HID
 * commands for device slots 0 to 5 in detecHid.m_hidInfo. OnMessageRecv dispatches on the message
 * number and on FormFrame.m_CurrentDevice. Most branches reload the current device's profile from
 * XML through LoadProfile, then call per-device Set* methods that pack the profile into bytes and
 * hand them to that slot's driver. Slot 0 takes the T95U data, 1 the T99U, 2 the FLX900 and 3 the
 * MQ0U5, while the MQ0G3 uses slot 4 when FormFrame.bConnectDevice[4] is set and slot 5 otherwise.
 * The constructor must run first, because it builds the virtual-key to firmware-code tables that
 * key assignment and macro upload look up. A winmm multimedia timer, whose id sits in a static
 * field, pushes a running LED sync value to every slot until my_Sync_Finish or Stop_Sync kills it.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using Framewrok.Tools;


namespace Framewrok.Hid
{
    /// <summary>
    /// Derives from Form to carry the icon and the tool-window style. The custom messages do not
    /// arrive through this form's own WndProc, which is not overridden here; they come through the
    /// m_messageRec event wired in the constructor.
    /// </summary>
    public class HidProcess : Form
    {
        /// <summary>
        /// Extended window style that CreateParams ORs into the base styles. A tool window gets no
        /// taskbar button, which keeps this hidden form out of the taskbar.
        /// </summary>
        private const int WS_EX_TOOLWINDOW = 0x0080;

        /// <summary>
        /// Standard Windows message sent when the session is ending. The handler uses it to stop
        /// the sync timer and send each device its saved lighting again, the same work the tray's
        /// Exit does.
        /// </summary>
        private const uint WM_QUERYENDSESSION = 0x0011;
        /// <summary>
        /// Custom message numbers compared against MessageEventArgs.Message in OnMessageRecv, so
        /// any sender must use exactly these values. WM_SHOW_INFORMATION is never handled here; it
        /// only goes outward through FormFrame.RunUIMessage when pairing cannot run.
        /// </summary>
        private const uint WM_CLOSE_UI = 0x1401;
        private const uint WM_DEVICE_PLUG = 0x1404;
        private const uint WM_SET_DEFAULT = 0x1411;
        private const uint WM_SET_LED = 0x1412;
        private const uint WM_SET_LEDSLEEP = 0x1413;
        private const uint WM_SET_KEYASSIGN = 0x1414;
        private const uint WM_SET_KBMODE = 0x1415;
        private const uint WM_SET_LED_POWER = 0x1416;
        private const uint WM_SET_PERKEY = 0x1417;
        private const uint WM_SET_DPI_MODE = 0x1418;
        private const uint WM_SET_POLLING_RATE = 0x1419;
        private const uint WM_SET_PROFILE = 0x1420;
        private const uint WM_SET_LED_COLOR = 0x1421;
        private const uint WM_SET_MACRO_RECORD = 0x1422;
        private const uint WM_SET_LIFTOFF_MODE = 0x1423;
        private const uint WM_SET_DIYCOLOR = 0x1424;
        private const uint WM_SET_PAIR = 0x1425;
        private const uint WM_SHOW_INFORMATION = 0x1427;
        private const uint WM_SYNC_START = 0x1438;
        private const uint WM_SET_BATTALERT = 0x1439;

        /// <summary>
        /// Passed to HID_Tool.Get_Device_Version to read the T95U version. The high byte of that
        /// version decides whether the _us key tables or the default ones are used.
        /// </summary>
        private const uint T95U_VID = 0x0D62;
        private const uint T95U_PID = 0xD95E;

        /// <summary>
        /// Macro names uploaded by the latest key-assignment call, one list per device family (the
        /// plain one is for the T95U). Each Set*KeyAssign replaces its list, and a name's position
        /// in the list is the macro index written into the button entry.
        /// </summary>
        private List<string> macroNamelist_MQ0G3 = new List<string>();
        private List<string> macroNamelist_MQ0U5 = new List<string>();
        private List<string> macroNamelist_T99U = new List<string>();
        private List<string> macroNamelist = new List<string>();

        //AP class
        public DetecHid detecHid = new DetecHid();

        /// <summary>
        /// m_sysTray is created in the constructor. m_MainFrom is not assigned anywhere in this
        /// class, yet tray clicks and WM_CLOSE_UI dereference it, so it must be set before either
        /// can arrive.
        /// </summary>
        public SysTrayApp m_sysTray = null;
        public FormFrame m_MainFrom = null;

        /// <summary>
        /// Raises its WndProc event for each message it receives; the constructor routes that event
        /// to OnMessageRecv.
        /// </summary>
        private MessageReceiver m_messageRec;

        /// <summary>
        /// Designer container. Dispose frees it only when it is not null.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        //product data
        public static Struct_T95U.ProfileData_T95U m_profileData_T95U = new Struct_T95U.ProfileData_T95U();
        /// <summary>
        /// Static profile and usage data per device type, reachable from any code through the
        /// class. LoadProfile and my_Sync_Finish refill them from XML before the Set* methods read
        /// them, so a handler sends what was last saved to disk.
        /// </summary>
        public static Struct_T95U.UseData_T95U useData_T95U = new Struct_T95U.UseData_T95U();

        public static Struct_T99U.ProfileData_T99U m_profileData_T99U = new Struct_T99U.ProfileData_T99U();
        public static Struct_T99U.UseData_T99U useData_T99U = new Struct_T99U.UseData_T99U();

        public static Struct_FLX900.ProfileData_FLX900 m_profileData_FLX900 = new Struct_FLX900.ProfileData_FLX900();
        public static Struct_FLX900.UseData_FLX900 useData_FLX900 = new Struct_FLX900.UseData_FLX900();

        public static Struct_MQ0U5.ProfileData_MQ0U5 m_profileData_MQ0U5 = new Struct_MQ0U5.ProfileData_MQ0U5();
        public static Struct_MQ0U5.UseData_MQ0U5 useData_MQ0U5 = new Struct_MQ0U5.UseData_MQ0U5();

        public static Struct_MQ0G3.ProfileData_MQ0G3 m_profileData_MQ0G3 = new Struct_MQ0G3.ProfileData_MQ0G3();
        public static Struct_MQ0G3.UseData_MQ0G3 useData_MQ0G3 = new Struct_MQ0G3.UseData_MQ0G3();

        /// <summary>
        /// Shared LED sync settings: on flag, effect, colour type, colour, brightness and cycle
        /// time. commData.Load is called only at WM_SYNC_START, so plug events and the timer read
        /// whatever that call last loaded.
        /// </summary>
        public static CommonData commData = new CommonData();

        //FW Code
        private Dictionary<Int32, Byte> VKtoFWCode = new Dictionary<Int32, Byte>();
        /// <summary>
        /// VKtoFWCode maps a virtual-key code to a firmware key code from the first keyboard XML,
        /// and the _us dictionary does the same from the second. BtnFWCode and BtnFWCode_us hold
        /// those firmware codes indexed by button number. Only the T95U paths can pick the _us
        /// tables, based on the device version; the T99U, MQ0U5 and MQ0G3 always use VKtoFWCode,
        /// and the T99U also uses BtnFWCode.
        /// </summary>
        private Dictionary<Int32, Byte> VKtoFWCode_us = new Dictionary<Int32, Byte>();
        private byte[] BtnFWCode;
        private byte[] BtnFWCode_us;
        /// <summary>
        /// Held in a field so the delegate stays reachable for as long as winmm may call it. A
        /// delegate passed only as a temporary could be collected by the garbage collector while
        /// the native timer still holds its function pointer.
        /// </summary>
        private MultimediaTimerCallback Callback;
        /// <summary>
        /// Shape of the callback winmm calls on each timer tick. TimerCallbackMethod reads none of
        /// its parameters.
        /// </summary>
        private delegate void MultimediaTimerCallback(UInt32 id, UInt32 msg, ref UInt32 userCtx, UInt32 rsv1, UInt32 rsv2);
        /// <summary>
        /// timeSetEvent returns the new timer id, or 0 when no timer was started. eventType 1 asks
        /// for a periodic timer, so the callback repeats until timeKillEvent is called with that
        /// id.
        /// </summary>
        [DllImport("winmm.dll", EntryPoint = "timeSetEvent", SetLastError = true)]
        private static extern uint TimeSetEvent(uint msDelay, uint msResolution, MultimediaTimerCallback callback, ref uint userCtx, uint eventType);
        /// <summary>
        /// Stops a timer started by timeSetEvent. Every caller here zeroes timerId right after, so
        /// the same id is never killed twice.
        /// </summary>
        [DllImport("winmm.dll", EntryPoint = "timeKillEvent", SetLastError = true)]
        private static extern void TimeKillEvent(uint uTimerId);

        /// <summary>
        /// bShowUI turns true when the tray's Open item shows the main UI.
        /// </summary>
        public bool bShowUI = false;
        public bool bCheckupdate = false;

        /// <summary>
        /// Builds the message receiver, the hidden window, the tray icon and both key tables.
        /// FormFrame.ca_Setting must already hold both keyboard XML documents. The icon file must
        /// exist under Commdefines.CurrentFolder, or the Icon constructor throws and construction
        /// fails.
        /// </summary>
        public HidProcess()
        {
            bShowUI = false;

            m_messageRec = new MessageReceiver("RALDARO Qontrol Panel_Hid", null);
            // Every custom message reaches OnMessageRecv through this event.
            m_messageRec.WndProc += new EventHandler<MessageEventArgs>(OnMessageRecv);

            Text = Name = "RALDARO Qontrol Panel_Hid";

            Icon = new Icon(Commdefines.CurrentFolder + "RaldaRo.ico");
            // Starting minimized and hidden, together with the tool-window style, keeps this form
            // out of sight. The user reaches the program through the tray icon instead.
            WindowState = FormWindowState.Minimized;
            this.Hide();

            m_sysTray = new SysTrayApp(this.Icon);
            // Tray menu choices arrive in OnSysTrayClick.
            m_sysTray.CallbackOnSysTrayClick = OnSysTrayClick;

            //VK code to FW code
            XmlDocument doc = FormFrame.ca_Setting.xmlKb;
            // For each button i, reads BUTTON_i/VK_CODE and BUTTON_i/FW_CODE. For example, button
            // 3 with VK_CODE 65 and FW_CODE 4 gives VKtoFWCode[65] = 4 and BtnFWCode[3] = 4. If
            // two buttons share a VK code, the later button's firmware code wins, since the
            // indexer overwrites. The byte cast keeps only the low eight bits of FW_CODE.
            BtnFWCode = new Byte[Struct_T95U.StructDefine_T95U.KEY_NUM];
            for (int i = 0; i < Struct_T95U.StructDefine_T95U.KEY_NUM; i++)
            {
                string xbtn = string.Format("root/KEYBOARD/BUTTON_{0}/VK_CODE", i.ToString());
                int keyVal = PublicObj.GetXmlValueInt(xbtn, doc);
                xbtn = string.Format("root/KEYBOARD/BUTTON_{0}/FW_CODE", i.ToString());
                int fw_code = PublicObj.GetXmlValueInt(xbtn, doc);

                VKtoFWCode[keyVal] = (Byte)fw_code;
                BtnFWCode[i] = (byte)fw_code;
            }

            // Repeats the same read against the second keyboard document for KEY_NUM_US buttons.
            // It fills the _us tables that the T95U methods switch to when the device version
            // calls for them.
            doc = FormFrame.ca_Setting.xmlKb_us;
            BtnFWCode_us = new Byte[Struct_T95U.StructDefine_T95U.KEY_NUM_US];
            for (int i = 0; i < Struct_T95U.StructDefine_T95U.KEY_NUM_US; i++)
            {
                string xbtn = string.Format("root/KEYBOARD/BUTTON_{0}/VK_CODE", i.ToString());
                int keyVal = PublicObj.GetXmlValueInt(xbtn, doc);
                xbtn = string.Format("root/KEYBOARD/BUTTON_{0}/FW_CODE", i.ToString());
                int fw_code = PublicObj.GetXmlValueInt(xbtn, doc);

                VKtoFWCode_us[keyVal] = (Byte)fw_code;
                BtnFWCode_us[i] = (byte)fw_code;
            }

            // Created once here and reused for every TimeSetEvent call made in WM_SYNC_START.
            Callback = new MultimediaTimerCallback(TimerCallbackMethod);
        }
        /// <summary>
        /// Static so that the static Stop_Sync can stop the timer without an instance. A value of 0
        /// means no timer is running.
        /// </summary>
        static UInt32 timerId = 0;
        /// <summary>
        /// State driven by the timer: the effect chosen at WM_SYNC_START, the cycle length the
        /// running value wraps at (1000 until a sync starts), and the running value itself.
        /// </summary>
        private byte m_LedSync_Effect = 0;
        private UInt16 m_LedSync_Cycle = 1000;
        private UInt32 m_LedSync_Data = 0;

        /// <summary>
        /// Runs on every winmm tick, on winmm's own thread rather than the UI thread. It adds 30 to
        /// the running value and wraps it at m_LedSync_Cycle; with a cycle of 1000 the values go
        /// 30, 60, … 990, then 20. The value goes to slots 0 to 3 and to slot 4 or 5, then to the
        /// UI. A cycle of 0 makes the modulo throw DivideByZeroException.
        /// </summary>
        private void TimerCallbackMethod(UInt32 id, UInt32 msg, ref UInt32 userCtx, UInt32 rsv1, UInt32 rsv2)
        {
            m_LedSync_Data = (m_LedSync_Data + 30) % m_LedSync_Cycle;
            detecHid.m_hidInfo[0].m_UsbDriver.SetLedSyncData(m_LedSync_Effect, m_LedSync_Data, commData.cycleTime);
            detecHid.m_hidInfo[1].m_UsbDriver.SetLedSyncData(m_LedSync_Effect, m_LedSync_Data, commData.cycleTime);
            // Slot 2 alone gets the value plus 1 and m_LedSync_Cycle in place of
            // commData.cycleTime. Both cycle values are equal after WM_SYNC_START, which sets
            // m_LedSync_Cycle from commData.cycleTime.
            detecHid.m_hidInfo[2].m_UsbDriver.SetLedSyncData(m_LedSync_Effect, m_LedSync_Data + 1, m_LedSync_Cycle);
            detecHid.m_hidInfo[3].m_UsbDriver.SetLedSyncData(m_LedSync_Effect, m_LedSync_Data, commData.cycleTime);
            // Only one MQ0G3 slot is driven: slot 4 when it is connected, otherwise slot 5. This
            // is the same rule the Set*_MQ0G3 methods use.
            if (FormFrame.bConnectDevice[4])
                detecHid.m_hidInfo[4].m_UsbDriver.SetLedSyncData(m_LedSync_Effect, m_LedSync_Data, commData.cycleTime);
            else
                detecHid.m_hidInfo[5].m_UsbDriver.SetLedSyncData(m_LedSync_Effect, m_LedSync_Data, commData.cycleTime);

            // The UI receives the same value as slots 0, 1 and 3, not slot 2's plus-one value.
            FormFrame.TransferSyncToUI((int)m_LedSync_Data);

        }

        /// <summary>
        /// Ends LED sync. It kills the timer if one is running, then, only while commData.bSync is
        /// set, reloads each device type's profile and sends its own colour and effect again. All
        /// five device types are sent to, not just the current one. Only the T95U reloads its usage
        /// data and rebuilds its path here. The other four reload from whatever FullFilePathName
        /// they already hold, as set by an earlier LoadProfile.
        /// </summary>
        private void my_Sync_Finish()
        {
            if (timerId > 0)
            {
                TimeKillEvent(timerId);
                timerId = 0;
            }
            if (commData.bSync)
            {
                useData_T95U.Load();
                m_profileData_T95U.FullFilePathName = Struct_T95U.StructDefine_T95U.ProfilePath + useData_T95U.CurProfileName + ".xml";
                m_profileData_T95U.LoadProfile();
                SetLedColor(m_profileData_T95U.lightData);
                SetLed(m_profileData_T95U.lightData);

                m_profileData_T99U.LoadProfile();
                SetLedColor_T99U(m_profileData_T99U.lightData);
                SetLed_T99U(m_profileData_T99U.lightData);

                m_profileData_FLX900.LoadProfile();
                SetLedColor_FLX900(m_profileData_FLX900.lightData);
                SetLed_FLX900(m_profileData_FLX900.lightData);

                m_profileData_MQ0U5.LoadProfile();
                SetLedColor_MQ0U5(m_profileData_MQ0U5.lightData);
                SetLed_MQ0U5(m_profileData_MQ0U5.lightData);

                m_profileData_MQ0G3.LoadProfile();
                SetLedColor_MQ0G3(m_profileData_MQ0G3.lightData);
                SetLed_MQ0G3(m_profileData_MQ0G3.lightData);

            }
        }

        /// <summary>
        /// Handles the tray menu. Open shows the main UI unless FormFrame.bOpenUIing is set, so a
        /// click while the UI is opening does nothing. Exit runs its steps in order: finish sync,
        /// close the UI for the current device, hide the tray icon, drop this callback, then end
        /// the message loops.
        /// </summary>
        void OnSysTrayClick(SysTrayApp.TRAY_CLICK click)
        {
            if (click == SysTrayApp.TRAY_CLICK.TRAY_OPEN)
            {
                if (!FormFrame.bOpenUIing)
                {
                    bShowUI = true;
                    m_MainFrom.OnOpenUI(true);
                }
                
            }
            else if (click == SysTrayApp.TRAY_CLICK.TRAY_EXIT)
            {
                my_Sync_Finish();
                // The current device's entry from the device list tells CloseUI which device the
                // UI was showing.
                DeviceInfo devInfo = FormFrame.m_devList.GetDevInfo(FormFrame.m_CurrentDevice);
                m_MainFrom.CloseUI(devInfo, false);
                m_sysTray.Visible = false;
                // Mono raises the icon's click after the menu's command: no open request may
                // reach the closed frame.
                m_sysTray.CallbackOnSysTrayClick = null;
                Application.Exit();

            }
        }

        /// <summary>
        /// Reloads from XML only the current device's data, chosen by FormFrame.m_CurrentDevice: 0
        /// T95U, 1 T99U, 2 FLX900, 3 MQ0U5, and 4 or 5 MQ0G3. Any other value loads nothing. Each
        /// branch loads the usage data first, because the profile path is built from its
        /// CurProfileName; a profile named Game gives ProfilePath + "Game.xml". The handlers call
        /// this before reading the static profile fields.
        /// </summary>
        public void LoadProfile()
        {         
            if (FormFrame.m_CurrentDevice == 0)
            {
                useData_T95U.Load();
                m_profileData_T95U.FullFilePathName = Struct_T95U.StructDefine_T95U.ProfilePath + useData_T95U.CurProfileName + ".xml";
                m_profileData_T95U.LoadProfile();
            }
            else if (FormFrame.m_CurrentDevice == 1)
            {
                useData_T99U.Load();
                m_profileData_T99U.FullFilePathName = Struct_T99U.StructDefine_T99U.ProfilePath + useData_T99U.CurProfileName + ".xml";
                m_profileData_T99U.LoadProfile();
            }
            else if (FormFrame.m_CurrentDevice == 2)
            {
                useData_FLX900.Load();
                m_profileData_FLX900.FullFilePathName = Struct_FLX900.StructDefine_FLX900.ProfilePath + useData_FLX900.CurProfileName + ".xml";
                m_profileData_FLX900.LoadProfile();
            }
            else if (FormFrame.m_CurrentDevice == 3)
            {
                useData_MQ0U5.Load();
                m_profileData_MQ0U5.FullFilePathName = Struct_MQ0U5.StructDefine_MQ0U5.ProfilePath + useData_MQ0U5.CurProfileName + ".xml";
                m_profileData_MQ0U5.LoadProfile();
            }
            else if (FormFrame.m_CurrentDevice == 5 || FormFrame.m_CurrentDevice == 4)
            {
                useData_MQ0G3.Load();
                m_profileData_MQ0G3.FullFilePathName = Struct_MQ0G3.StructDefine_MQ0G3.ProfilePath + useData_MQ0G3.CurProfileName + ".xml";
                m_profileData_MQ0G3.LoadProfile();
            }
          
        }
        /// <summary>
        /// Callback from UIProcess
        /// </summary>
        public void OnMessageRecv(Object sender, MessageEventArgs e)
        {
            // Only the branch matching e.Message runs, and numbers with no branch are ignored.
            // Most branches reload the current device's profile first, so the device gets what was
            // last saved, then call the matching Set* methods. A device with no case in a branch
            // gets nothing. All hardware calls run synchronously on the thread that raised the
            // event, including the Thread.Sleep pauses.
            if (e.Message == WM_CLOSE_UI)
            {
                Debug.WriteLine("Framework.Hid.HidProcesss OnMessageRecv : WM_CLOSE_UI");

                // Closes the UI for the currently selected device, using its entry from the device
                // list.
                DeviceInfo devInfo = FormFrame.m_devList.GetDevInfo(FormFrame.m_CurrentDevice);
                m_MainFrom.CloseUI(devInfo, false);

            }
            else if (e.Message == WM_DEVICE_PLUG)
            {
                Debug.WriteLine("Framework.Hid.HidProcesss OnMessageRecv : WM_DEVICE_PLUG  " + e.wParam.ToString() + " " + e.lParam.ToString());

                // wParam and lParam are passed on to the device list as ints. lParam is also used
                // below as the slot whose sync settings are sent again.
                FormFrame.m_devList.HidDeviceChange((int)e.wParam, (int)e.lParam);

                //Sync sink to MonitorDevice Init
                if (commData.bSync)
                {
                    // The stored effect is converted to its enum by name, then to a byte.
                    // Brightness is iBrightness / 25, so 100 gives 4 and 60 gives 2. Effect 2 with
                    // colour type 1 is sent as effect 3, the same substitution WM_SYNC_START
                    // makes, so a device plugged in during sync gets the effect the others already
                    // run.
                    byte effmode = (byte)(CommonData.EffectModeKind)(Enum.Parse(typeof(CommonData.EffectModeKind), commData.effMode.ToString()));
                    byte effcolortype = (byte)(commData.effColorType);
                    byte R = commData.color.R;
                    byte G = commData.color.G;
                    byte B = commData.color.B;
                    UInt16 cycletime = commData.cycleTime;
                    byte bright = (byte)(commData.iBrightness / 25);
                    if (effmode == 2 && effcolortype == 1)
                    {
                        effmode = 3;
                    }
                    

                    // Only the slot named by lParam is set up, with colour before effect. No
                    // SetLedSyncData is sent here; the running timer supplies the value on its
                    // next tick.
                    if ((int)e.lParam == 0)
                    {
                        detecHid.m_hidInfo[0].m_UsbDriver.SetLedSyncColor(R, G, B);
                        detecHid.m_hidInfo[0].m_UsbDriver.SetLedSync(effmode, bright, cycletime);
                    }
                    else if ((int)e.lParam == 1)
                    {
                        detecHid.m_hidInfo[1].m_UsbDriver.SetLedSyncColor(R, G, B);
                        detecHid.m_hidInfo[1].m_UsbDriver.SetLedSync(effmode, bright, cycletime);
                    }
                    else if ((int)e.lParam == 2)
                    {
                        detecHid.m_hidInfo[2].m_UsbDriver.SetLedSyncColor(R, G, B);
                        detecHid.m_hidInfo[2].m_UsbDriver.SetLedSync(effmode, bright, cycletime);
                    }
                    else if ((int)e.lParam == 3)
                    {
                        detecHid.m_hidInfo[3].m_UsbDriver.SetLedSyncColor(R, G, B);
                        detecHid.m_hidInfo[3].m_UsbDriver.SetLedSync(effmode, bright, cycletime);
                    }
                    else if ((int)e.lParam == 4)
                    {
                        detecHid.m_hidInfo[4].m_UsbDriver.SetLedSyncColor(R, G, B);
                        detecHid.m_hidInfo[4].m_UsbDriver.SetLedSync(effmode, bright, cycletime);
                    }
                    else if ((int)e.lParam == 5)
                    {
                        // Slot 5 is skipped while slot 4 is connected, because the timer then
                        // drives only slot 4 for the MQ0G3.
                        if (!FormFrame.bConnectDevice[4])
                        {
                            detecHid.m_hidInfo[5].m_UsbDriver.SetLedSyncColor(R, G, B);
                            detecHid.m_hidInfo[5].m_UsbDriver.SetLedSync(effmode, bright, cycletime);
                        }
                    }
                    
                }
                

                
            }
            else if (e.Message == WM_SET_PROFILE)
            {
                // Sends the current device's whole profile. For the T95U and T99U with the LED
                // enabled, power goes off first and comes back on after all settings. With the LED
                // disabled, the profile's off state is sent and nothing turns it on again. The
                // FLX900 gets only colour and effect. The mice also get report rate, lift-off, DPI
                // and buttons.
                LoadProfile();

                if (FormFrame.m_CurrentDevice == 0)
                {
                    bool isLedDisabled = m_profileData_T95U.lightData.bDisableLed;

                    //Speed up -> Led OFF
                    if (!isLedDisabled)
                        SetLedPower(false);
                    else
                        SetLedPower(m_profileData_T95U.lightData);

                    // Colour goes before the effect here, as in every other branch, then per-key
                    // colours, sleep, keyboard mode and key assignment. Key assignment may also
                    // upload macro files.
                    SetLedColor(m_profileData_T95U.lightData);
                    SetLed(m_profileData_T95U.lightData);
                    SetPerKeyColor(m_profileData_T95U.lightData);
                    SetLedSleep(m_profileData_T95U.settingData);
                    SetKbMode(m_profileData_T95U.settingData);
                    SetKeyAssign(m_profileData_T95U.btnKeys);
                    if (!isLedDisabled)
                        SetLedPower(true);

                }
                else if (FormFrame.m_CurrentDevice == 1)
                {
                    bool isLedDisabled = m_profileData_T99U.lightData.bDisableLed;

                    //Speed up -> Led OFF
                    if (!isLedDisabled)
                        SetLedPower_T99U(false);
                    else
                        SetLedPower_T99U(m_profileData_T99U.lightData);

                    SetLedColor_T99U(m_profileData_T99U.lightData);
                    SetLed_T99U(m_profileData_T99U.lightData);
                    SetPerKeyColor_T99U(m_profileData_T99U.lightData);
                    SetLedSleep_T99U(m_profileData_T99U.settingData);
                    SetKbMode_T99U(m_profileData_T99U.settingData);
                    SetKeyAssign_T99U(m_profileData_T99U.btnKeys);
                    if (!isLedDisabled)
                        SetLedPower_T99U(true);
                }
                else if (FormFrame.m_CurrentDevice == 2)
                {
                    //Led color first
                    SetLedColor_FLX900(m_profileData_FLX900.lightData);
                    SetLed_FLX900(m_profileData_FLX900.lightData);
                }
                else if (FormFrame.m_CurrentDevice == 3)
                {
                    //Led color first
                    SetLedColor_MQ0U5(m_profileData_MQ0U5.lightData);
                    SetLed_MQ0U5(m_profileData_MQ0U5.lightData);
                    SetReportRate_MQ0U5(m_profileData_MQ0U5.settingData);
                    SetLiftOff_MQ0U5(m_profileData_MQ0U5.settingData);
                    SetDPI_MQ0U5(m_profileData_MQ0U5.settingData);
                    SetKeyAssign_MQ0U5(m_profileData_MQ0U5.btnKeys);
                }
                else if (FormFrame.m_CurrentDevice == 5 || FormFrame.m_CurrentDevice == 4)
                {
                    //Led color first
                    SetLedColor_MQ0G3(m_profileData_MQ0G3.lightData);
                    // The 150 ms pauses, between colour and effect and after the last setting,
                    // apply only when the current device is 5. The Set methods pick their slot
                    // from bConnectDevice[4], so with slot 4 connected the pauses still happen but
                    // the commands go to slot 4. The sleeps block the thread handling the message.
                    if(FormFrame.m_CurrentDevice == 5) 
                        Thread.Sleep(150);
                    SetLed_MQ0G3(m_profileData_MQ0G3.lightData);
                    SetReportRate_MQ0G3(m_profileData_MQ0G3.settingData);
                    SetLiftOff_MQ0G3(m_profileData_MQ0G3.settingData);
                    SetDPI_MQ0G3(m_profileData_MQ0G3.settingData);
                    SetKeyAssign_MQ0G3(m_profileData_MQ0G3.btnKeys);
                    if(FormFrame.m_CurrentDevice == 5) 
                        Thread.Sleep(150);
                }
            }
            else if (e.Message == WM_SET_LED)
            {
                // Colour then effect for the current device. The MQ0G3 gets the same 150 ms gap as
                // in the full profile send when the current device is 5.
                LoadProfile();
                if (FormFrame.m_CurrentDevice == 0)
                {
                    SetLedColor(m_profileData_T95U.lightData);
                    SetLed(m_profileData_T95U.lightData);
                }
                else if (FormFrame.m_CurrentDevice == 1)
                {
                    SetLedColor_T99U(m_profileData_T99U.lightData);
                    SetLed_T99U(m_profileData_T99U.lightData);
                }
                else if (FormFrame.m_CurrentDevice == 2)
                {
                    SetLedColor_FLX900(m_profileData_FLX900.lightData);
                    SetLed_FLX900(m_profileData_FLX900.lightData);
                }
                else if (FormFrame.m_CurrentDevice == 3)
                {
                    SetLedColor_MQ0U5(m_profileData_MQ0U5.lightData);
                    SetLed_MQ0U5(m_profileData_MQ0U5.lightData);
                }
                else if (FormFrame.m_CurrentDevice == 5 || FormFrame.m_CurrentDevice == 4)
                {
                    SetLedColor_MQ0G3(m_profileData_MQ0G3.lightData);
                    if(FormFrame.m_CurrentDevice == 5) 
                        Thread.Sleep(150);
                    SetLed_MQ0G3(m_profileData_MQ0G3.lightData);
                }
            }
            else if (e.Message == WM_SET_LED_COLOR)
            {
                // Colour only; the effect already on the device is left as it is.
                LoadProfile();
                if (FormFrame.m_CurrentDevice == 0)
                {
                    SetLedColor(m_profileData_T95U.lightData);
                }
                else if (FormFrame.m_CurrentDevice == 1)
                {
                    SetLedColor_T99U(m_profileData_T99U.lightData);
                }
                else if (FormFrame.m_CurrentDevice == 2)
                {
                    SetLedColor_FLX900(m_profileData_FLX900.lightData);
                }
                else if (FormFrame.m_CurrentDevice == 3)
                {
                    SetLedColor_MQ0U5(m_profileData_MQ0U5.lightData);
                }
                else if (FormFrame.m_CurrentDevice == 5 || FormFrame.m_CurrentDevice == 4)
                {
                    SetLedColor_MQ0G3(m_profileData_MQ0G3.lightData);
                }
            }
            else if (e.Message == WM_SET_DIYCOLOR)
            {
                // Only the FLX900 responds, and only while either of its two effect entries is
                // DIY. The two colours come in the message itself, not from the saved profile.
                LoadProfile();
                if (FormFrame.m_CurrentDevice == 2)
                {
                    if (m_profileData_FLX900.lightData.effMode[0] == Struct_FLX900.LightingData_FLX900.EffectModeKind.DIY ||
                        m_profileData_FLX900.lightData.effMode[1] == Struct_FLX900.LightingData_FLX900.EffectModeKind.DIY)
                    {
                        // wParam and lParam are Win32 COLORREF values, laid out as 0x00BBGGRR, so
                        // 0x0000FF gives pure red and 0xFF0000 pure blue. wParam goes to the first
                        // entry and lParam to the second.
                        Color left = ColorTranslator.FromWin32((int)e.wParam);
                        Color right = ColorTranslator.FromWin32((int)e.lParam);

                        SetDIYColor_FLX900(left, right);
                    }
                    
                }


            }
            else if (e.Message == WM_SET_PERKEY)
            {
                // Per-key colours exist only for the T95U and T99U; for other devices the profile
                // is reloaded and nothing is sent.
                LoadProfile();
                if (FormFrame.m_CurrentDevice == 0)
                {
                    SetPerKeyColor(m_profileData_T95U.lightData);
                }
                else if (FormFrame.m_CurrentDevice == 1)
                {
                    SetPerKeyColor_T99U(m_profileData_T99U.lightData);
                }
            }
            else if (e.Message == WM_SET_LED_POWER)
            {
                // The FLX900 has no case here, since its power follows its effect in
                // SetLed_FLX900. The MQ0G3 case goes through SetLedPower_MQ0G3, which sends the
                // effect again with brightness 0 when the LED is disabled.
                LoadProfile();
                if (FormFrame.m_CurrentDevice == 0)
                {
                    SetLedPower(m_profileData_T95U.lightData);
                }
                else if (FormFrame.m_CurrentDevice == 1)
                {
                    SetLedPower_T99U(m_profileData_T99U.lightData);
                }
                else if (FormFrame.m_CurrentDevice == 3)
                {
                    SetLedPower_MQ0U5(m_profileData_MQ0U5.lightData);
                }
                else if (FormFrame.m_CurrentDevice == 5 || FormFrame.m_CurrentDevice == 4)
                {
                    SetLedPower_MQ0G3(m_profileData_MQ0G3.lightData);
                }
            }
            else if (e.Message == WM_SET_LEDSLEEP)
            {
                // Only the T95U and T99U have an LED sleep setting.
                LoadProfile();
                if (FormFrame.m_CurrentDevice == 0)
                {
                    SetLedSleep(m_profileData_T95U.settingData);
                }
                else if (FormFrame.m_CurrentDevice == 1)
                {
                    SetLedSleep_T99U(m_profileData_T99U.settingData);
                }
            }
            else if (e.Message == WM_SET_KEYASSIGN)
            {
                // For the keyboards, the current power is read from the device rather than from
                // the profile. The LED is switched off only if it reads on, and switched back on
                // afterwards, so an LED that was already off stays off. The mice get their key
                // matrix directly.
                LoadProfile();

                if (FormFrame.m_CurrentDevice == 0)
                {
                    bool isLedOn = GetLedPower();

                    //Speed up -> Led OFF
                    if (isLedOn)
                        SetLedPower(false);

                    SetKeyAssign(m_profileData_T95U.btnKeys);

                    if (isLedOn)
                        SetLedPower(true);

                }

                else if (FormFrame.m_CurrentDevice == 1)
                {
                    bool isLedOn = GetLedPower_T99U();

                    //Speed up -> Led OFF
                    if (isLedOn)
                        SetLedPower_T99U(false);

                    SetKeyAssign_T99U(m_profileData_T99U.btnKeys);

                    if (isLedOn)
                        SetLedPower_T99U(true);
                }
                else if (FormFrame.m_CurrentDevice == 3)
                {
                    SetKeyAssign_MQ0U5(m_profileData_MQ0U5.btnKeys);


                }
                else if (FormFrame.m_CurrentDevice == 5 || FormFrame.m_CurrentDevice == 4)
                {
                    SetKeyAssign_MQ0G3(m_profileData_MQ0G3.btnKeys);


                }


            }
            else if (e.Message == WM_SET_DEFAULT)
            {
                // A default reset goes straight to the driver without loading a profile first. The
                // FLX900 has a case here.
                if (FormFrame.m_CurrentDevice == 0)
                    SetDefault();
                else if (FormFrame.m_CurrentDevice == 1)
                    SetDefault_T99U();
                else if (FormFrame.m_CurrentDevice == 2)
                    SetDefault_FLX900();
                else if (FormFrame.m_CurrentDevice == 3)
                    SetDefault_MQ0U5();
                else if (FormFrame.m_CurrentDevice == 5 || FormFrame.m_CurrentDevice == 4)
                {
                    SetDefault_MQ0G3();
                }
            }
            else if (e.Message == WM_SET_KBMODE)
            {
                LoadProfile();
                if (FormFrame.m_CurrentDevice == 0)
                    SetKbMode(m_profileData_T95U.settingData);
                else if (FormFrame.m_CurrentDevice == 1)
                    SetKbMode_T99U(m_profileData_T99U.settingData);
                else if (FormFrame.m_CurrentDevice == 4 || FormFrame.m_CurrentDevice == 5)
                {
                    // For the MQ0G3 this calls SetDeviceAPmode_MQ0G3 on slot 4 when it is
                    // connected, otherwise on slot 5. The profile just loaded is not read.
                    if (FormFrame.bConnectDevice[4])
                        detecHid.m_hidInfo[4].m_UsbDriver.SetDeviceAPmode_MQ0G3();
                    else
                        detecHid.m_hidInfo[5].m_UsbDriver.SetDeviceAPmode_MQ0G3();
                }
                    

            }
            else if (e.Message == WM_SET_MACRO_RECORD)
            {
                // lParam 0 becomes false and any other value true. Only the T95U and T99U are
                // handled here.
                if (FormFrame.m_CurrentDevice == 0)
                    SetMacroRecordNotice(Convert.ToBoolean((int)e.lParam));
                else if (FormFrame.m_CurrentDevice == 1)
                    SetMacroRecordNotice_T99U(Convert.ToBoolean((int)e.lParam));
            }
            else if (e.Message == WM_SET_LIFTOFF_MODE)
            {
                LoadProfile();
                if (FormFrame.m_CurrentDevice == 3)
                    SetLiftOff_MQ0U5(m_profileData_MQ0U5.settingData);
                else if (FormFrame.m_CurrentDevice == 5 || FormFrame.m_CurrentDevice == 4)
                    SetLiftOff_MQ0G3(m_profileData_MQ0G3.settingData);
            }
            else if (e.Message == WM_SET_DPI_MODE)
            {
                LoadProfile();
                if (FormFrame.m_CurrentDevice == 3)
                    SetDPI_MQ0U5(m_profileData_MQ0U5.settingData);
                else if (FormFrame.m_CurrentDevice == 5 || FormFrame.m_CurrentDevice == 4)
                    SetDPI_MQ0G3(m_profileData_MQ0G3.settingData);
            }
            else if (e.Message == WM_SET_POLLING_RATE)
            {
                LoadProfile();
                if (FormFrame.m_CurrentDevice == 3)
                    SetReportRate_MQ0U5(m_profileData_MQ0U5.settingData);
                else if (FormFrame.m_CurrentDevice == 5 || FormFrame.m_CurrentDevice == 4)
                    SetReportRate_MQ0G3(m_profileData_MQ0G3.settingData);

            }
            else if (e.Message == WM_SET_PAIR)
            {
                // Pairing needs both MQ0G3 slots at once, since SetPair_MQ0G3 reads from slot 4
                // and writes to slot 5. With either one missing, the UI is asked to show its
                // information message for the MQ0G3 instead.
                LoadProfile();
                if (FormFrame.m_CurrentDevice == 5 || FormFrame.m_CurrentDevice == 4)
                {
                    if(FormFrame.bConnectDevice[4] && FormFrame.bConnectDevice[5])
                    {
                        SetPair_MQ0G3(m_profileData_MQ0G3.settingData);
                    }
                    else
                    {
                        FormFrame.RunUIMessage(WM_SHOW_INFORMATION, 0, 0, "MQ0G3");
                    }
                    
                }
                    

            }
            else if (e.Message == WM_SYNC_START)
            {
                // Only wParam 1 acts; any other wParam does nothing here, and stopping is left to
                // my_Sync_Finish and Stop_Sync. The settings are reloaded, then sent as colour
                // followed by effect to slots 0 to 3 and to slot 4 or 5. After that a timer keeps
                // the running value moving.
                if ((int)e.wParam == 1)
                {
                    // This is the only call to commData.Load in this class. Plug events and the
                    // timer reuse what it read.
                    commData.Load();
                    byte effmode = (byte)(CommonData.EffectModeKind)(Enum.Parse(typeof(CommonData.EffectModeKind), commData.effMode.ToString()));
                    byte effcolortype = (byte)(commData.effColorType);
                    byte R = commData.color.R;
                    byte G = commData.color.G;
                    byte B = commData.color.B;
                    UInt16 cycletime = commData.cycleTime;
                    // Same derivation as the plug branch: iBrightness 75 gives 3, and effect 2
                    // with colour type 1 becomes 3. The debug line logs the values actually sent.
                    byte bright = (byte)(commData.iBrightness / 25);
                    if (effmode == 2 && effcolortype == 1)
                    {
                        effmode = 3;
                    }
                    System.Diagnostics.Debug.WriteLine(string.Format("LED_SYNC_START : effect={0} time={1} light={2} color=({3},{4},{5}) type={6}", effmode, cycletime, bright, R, G, B, effcolortype));


                    detecHid.m_hidInfo[0].m_UsbDriver.SetLedSyncColor(R, G, B);
                    detecHid.m_hidInfo[0].m_UsbDriver.SetLedSync(effmode, bright, cycletime);

                    detecHid.m_hidInfo[1].m_UsbDriver.SetLedSyncColor(R, G, B);
                    detecHid.m_hidInfo[1].m_UsbDriver.SetLedSync(effmode, bright, cycletime);

                    detecHid.m_hidInfo[2].m_UsbDriver.SetLedSyncColor(R, G, B);
                    detecHid.m_hidInfo[2].m_UsbDriver.SetLedSync(effmode, bright, cycletime);

                    detecHid.m_hidInfo[3].m_UsbDriver.SetLedSyncColor(R, G, B);
                    detecHid.m_hidInfo[3].m_UsbDriver.SetLedSync(effmode, bright, cycletime);
                    
                    if (FormFrame.bConnectDevice[4])
                    {
                        detecHid.m_hidInfo[4].m_UsbDriver.SetLedSyncColor(R, G, B);
                        detecHid.m_hidInfo[4].m_UsbDriver.SetLedSync(effmode, bright, cycletime);
                    }
                    else
                    {
                        detecHid.m_hidInfo[5].m_UsbDriver.SetLedSyncColor(R, G, B);
                        detecHid.m_hidInfo[5].m_UsbDriver.SetLedSync(effmode, bright, cycletime);
                    }

                    // A timer left from an earlier start is killed first, so two starts in a row
                    // leave one timer running, not two.
                    if (timerId > 0)
                    {
                        TimeKillEvent(timerId);
                        timerId = 0;
                    }

                    // TimerCallbackMethod never reads userCtx, so the value passed here has no
                    // effect. The running value restarts at 0 for every start.
                    UInt32 user = 0;
                    m_LedSync_Effect = effmode;
                    m_LedSync_Cycle = cycletime;
                    m_LedSync_Data = 0;
                    // Effects 2, 3 and 8 get a 30 ms periodic timer that matches the callback's
                    // step of 30, so the value rises by about one per millisecond and a 1000 cycle
                    // sweeps in roughly a second. Every other effect first sends the midpoint of
                    // the cycle to every slot. It then ticks once a second at 100 ms resolution,
                    // and each tick still adds 30.
                    switch (effmode)
                    {
                        case 2:
                        case 3:
                        case 8:
                            timerId = TimeSetEvent(30, 1, Callback, ref user, 1);
                            break;
                        default:
                            // Integer division, so a cycle of 1000 gives 500 and 1001 also gives
                            // 500.
                            m_LedSync_Data = (uint)(commData.cycleTime / 2);
                            detecHid.m_hidInfo[0].m_UsbDriver.SetLedSyncData(m_LedSync_Effect, m_LedSync_Data, commData.cycleTime);
                            detecHid.m_hidInfo[1].m_UsbDriver.SetLedSyncData(m_LedSync_Effect, m_LedSync_Data, commData.cycleTime);
                            detecHid.m_hidInfo[2].m_UsbDriver.SetLedSyncData(m_LedSync_Effect, m_LedSync_Data + 1, m_LedSync_Cycle);
                            detecHid.m_hidInfo[3].m_UsbDriver.SetLedSyncData(m_LedSync_Effect, m_LedSync_Data, commData.cycleTime);
                            if (FormFrame.bConnectDevice[4])
                                detecHid.m_hidInfo[4].m_UsbDriver.SetLedSyncData(m_LedSync_Effect, m_LedSync_Data, commData.cycleTime);
                            else
                                detecHid.m_hidInfo[5].m_UsbDriver.SetLedSyncData(m_LedSync_Effect, m_LedSync_Data, commData.cycleTime);
                            // Started after the midpoint is sent, so the first tick moves it on by
                            // 30 one second later, for example from 500 to 530.
                            timerId = TimeSetEvent(1000, 100, Callback, ref user, 1);
                            break;
                    }
                }
            }
            else if (e.Message == WM_SET_BATTALERT)
            {
                // Only the MQ0G3 has a battery alert setting.
                LoadProfile();
                if (FormFrame.m_CurrentDevice == 5 || FormFrame.m_CurrentDevice == 4)
                    SetBattAlert_MQ0G3(m_profileData_MQ0G3.settingData);

            }
            else if (e.Message == WM_QUERYENDSESSION)
            {
                // At session end, sync stops and the saved lighting is sent again, the same as the
                // tray's Exit.
                my_Sync_Finish();
            }
        }

        /// <summary>
        /// Kills the timer without sending any saved lighting back, unlike my_Sync_Finish. Being
        /// static, it can be called without this instance.
        /// </summary>
        public static void Stop_Sync()
        {
            if (timerId > 0)
            {
                TimeKillEvent(timerId);
                timerId = 0;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Frees the designer container only when disposing managed resources and the container
            // exists, then lets Form release the window.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 450);
            this.Text = "HidProcess";
        }
        #endregion


        /// <summary>
        /// Adds WS_EX_TOOLWINDOW to whatever styles the base form sets. The hidden window then has
        /// no taskbar button and is left out of the Alt+Tab list.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams tCreateParams = base.CreateParams;
                tCreateParams.ExStyle |= WS_EX_TOOLWINDOW;	// WS_EX_TOOLWINDOW  = 0x00000080 
                return tCreateParams;
            }
        }


        /// <summary>
        /// T95-U
        /// </summary>
        public bool GetLedPower()
        {
            // Returns true only when slot 0 reports exactly 1; 0 or any other byte reads as off.
            bool ret = false;

            byte power = detecHid.m_hidInfo[0].m_UsbDriver.GetLedPower();
            if (power == 1)
                ret = true;

            return ret;
        }

        /// <summary>
        /// T99-U
        /// </summary>
        public bool GetLedPower_T99U()
        {
            // Same test as GetLedPower, for slot 1: only a reported 1 counts as on.
            bool ret = false;
            byte power = detecHid.m_hidInfo[1].m_UsbDriver.GetLedPower();
            if (power == 1)
                ret = true;

            return ret;
        }

        /// <summary>
        /// Same test for slot 2: only a reported 1 counts as on.
        /// </summary>
        public bool GetLedPower_FLX900()
        {
            bool ret = false;
            byte power = detecHid.m_hidInfo[2].m_UsbDriver.GetLedPower();
            if (power == 1)
                ret = true;

            return ret;
        }

        /// <summary>
        /// Each Set method here starts ret at false and ORs in driver results, so it returns true
        /// if any driver call it made returned true. This one resets whichever MQ0G3 slot is in
        /// use.
        /// </summary>
        public bool SetDefault_MQ0G3()
        {
            bool ret = false;

            if(FormFrame.bConnectDevice[4])
                ret |= detecHid.m_hidInfo[4].m_UsbDriver.SetDefault_MQ0G3();
            else
                ret |= detecHid.m_hidInfo[5].m_UsbDriver.SetDefault_MQ0G3();

            return ret;
        }

        /// <summary>
        /// Converts the profile's effect and colour-type enums to the firmware enums by member
        /// name, so each UI member must exist under the same name in the firmware enum, or
        /// Enum.Parse throws ArgumentException. Tempo is reversed: iTempo 1 gives 4 and 5 gives 0.
        /// Brightness is iBrightness / 25, so 100 gives 4. A disabled LED forces brightness 0,
        /// which is all SetLedPower_MQ0G3 relies on to turn the lights off.
        /// </summary>
        public bool SetLed_MQ0G3(Struct_MQ0G3.LightingData_MQ0G3 lightData)
        {
            bool ret = false;
            byte effcolorType = 0, effMode = 0, effTempo = 0;
            
            effcolorType = (byte)(Struct_MQ0G3.FWDefine_MQ0G3.EffectType)Enum.Parse(typeof(Struct_MQ0G3.FWDefine_MQ0G3.EffectType), lightData.effColorType.ToString());
            effMode = (byte)(Struct_MQ0G3.FWDefine_MQ0G3.EffectMode)Enum.Parse(typeof(Struct_MQ0G3.FWDefine_MQ0G3.EffectMode), lightData.effMode.ToString());
            effTempo = (byte)(4 - (lightData.iTempo - 1));
            byte bright = (byte)(lightData.iBrightness / 25);

            if (lightData.bDisableLed)
                bright = 0;

            if(FormFrame.bConnectDevice[4])
                ret |= detecHid.m_hidInfo[4].m_UsbDriver.SetColorType_MQ0G3(effMode, bright, effTempo, effcolorType);
            else
                ret |= detecHid.m_hidInfo[5].m_UsbDriver.SetColorType_MQ0G3(effMode, bright, effTempo, effcolorType);

            return ret;
        }

        /// <summary>
        /// Sends the one colour picked from the profile's colour circle by iSelColor. The alpha
        /// channel is dropped, and the last argument is 0 in both branches.
        /// </summary>
        public bool SetLedColor_MQ0G3(Struct_MQ0G3.LightingData_MQ0G3 lightData)
        {
            bool ret = false;

            Color color = lightData.CircleColor[lightData.iSelColor];
            if(FormFrame.bConnectDevice[4])
                ret |= detecHid.m_hidInfo[4].m_UsbDriver.SetColor_MQ0G3(color.R, color.G, color.B, 0);
            else
                ret |= detecHid.m_hidInfo[5].m_UsbDriver.SetColor_MQ0G3(color.R, color.G, color.B, 0);
            return ret;
        }
        /// <summary>
        /// Builds the whole button matrix at four bytes per firmware slot, stores it in the
        /// driver's profile buffer and writes it with one SetKeyMatrix call. Each UI button's entry
        /// goes to the slot that UItoFWkey_MQ0G3 returns. A macro is uploaded the first time its
        /// name appears, so buttons sharing a macro get one upload and one index. A keyboard VK
        /// code missing from VKtoFWCode throws KeyNotFoundException.
        /// </summary>
        public bool SetKeyAssign_MQ0G3(Struct_MQ0G3.StructDefine_MQ0G3.BtnKey[] btnKeys)
        {
            bool ret = false;

            byte[] allKeys = new byte[Struct_MQ0G3.FWProfileInfo_MQ0G3.SIZE];

            Struct_MQ0G3.StructDefine_MQ0G3.BtnKey key = null;            
            int totalMacro = 0;

            // A new list on every call, so macro indexes restart at 0 each time the matrix is
            // rebuilt.
            macroNamelist_MQ0G3 = new List<string>();

            for (int i = 0; i < Struct_MQ0G3.StructDefine_MQ0G3.KEY_NUM; i++)
            {
                // A new entry for each button, so a media or mouse key whose func matches no case
                // is sent as four zero bytes.
                byte[] aKeyRData = new byte[4];
                key = btnKeys[i];
                if (key is Struct_MQ0G3.StructDefine_MQ0G3.KeyboardKey)
                {                    
                    Struct_MQ0G3.StructDefine_MQ0G3.KeyboardKey p = key as Struct_MQ0G3.StructDefine_MQ0G3.KeyboardKey;
                    // VK 0 leaves firmware code 0. VK 253 is sent as 88 without a table lookup;
                    // every other code goes through VKtoFWCode.
                    byte vk_code = Convert.ToByte(p.map);
                    byte fw_code = 0;
                    if (vk_code != 0)
                    {
                        if(vk_code == 253)
                            fw_code = 88;
                        else
                            fw_code = VKtoFWCode[vk_code];
                    }

                    aKeyRData[0] = (byte)Struct_MQ0G3.FWDefine_MQ0G3.FunctionKey.KeyboardKey;
                    aKeyRData[1] = 0;
                    aKeyRData[2] = fw_code;
                    aKeyRData[3] = 0;
                }
                else if (key is Struct_MQ0G3.StructDefine_MQ0G3.MultimediaKey)
                {                    
                    Struct_MQ0G3.StructDefine_MQ0G3.MultimediaKey p = key as Struct_MQ0G3.StructDefine_MQ0G3.MultimediaKey;
                    switch (p.func)
                    {
                        case ((int)Struct_MQ0G3.StructDefine_MQ0G3.MultimediaKey.FuncTypes.VolumeUp):
                            aKeyRData[0] = (byte)Struct_MQ0G3.FWDefine_MQ0G3.FunctionKey.MediaKey;
                            aKeyRData[1] = (byte)Struct_MQ0G3.FWDefine_MQ0G3.BtnKey.VolumeUP;
                            aKeyRData[2] = 0;
                            aKeyRData[3] = 0;

                            break;
                        case ((int)Struct_MQ0G3.StructDefine_MQ0G3.MultimediaKey.FuncTypes.VolumeDown):
                            aKeyRData[0] = (byte)Struct_MQ0G3.FWDefine_MQ0G3.FunctionKey.MediaKey;
                            aKeyRData[1] = (byte)Struct_MQ0G3.FWDefine_MQ0G3.BtnKey.VolumeDown;
                            aKeyRData[2] = 0;
                            aKeyRData[3] = 0;

                            break;
                        case ((int)Struct_MQ0G3.StructDefine_MQ0G3.MultimediaKey.FuncTypes.VolumeMute):
                            aKeyRData[0] = (byte)Struct_MQ0G3.FWDefine_MQ0G3.FunctionKey.MediaKey;
                            aKeyRData[1] = (byte)Struct_MQ0G3.FWDefine_MQ0G3.BtnKey.MuteVolume;
                            aKeyRData[2] = 0;
                            aKeyRData[3] = 0;

                            break;
                        case ((int)Struct_MQ0G3.StructDefine_MQ0G3.MultimediaKey.FuncTypes.PlayPause):
                            aKeyRData[0] = (byte)Struct_MQ0G3.FWDefine_MQ0G3.FunctionKey.MediaKey;
                            aKeyRData[1] = (byte)Struct_MQ0G3.FWDefine_MQ0G3.BtnKey.PlayPause;
                            aKeyRData[2] = 0;
                            aKeyRData[3] = 0;

                            break;
                        case ((int)Struct_MQ0G3.StructDefine_MQ0G3.MultimediaKey.FuncTypes.PreviosTrack):
                            aKeyRData[0] = (byte)Struct_MQ0G3.FWDefine_MQ0G3.FunctionKey.MediaKey;
                            aKeyRData[1] = (byte)Struct_MQ0G3.FWDefine_MQ0G3.BtnKey.PreviousTrack;
                            aKeyRData[2] = 0;
                            aKeyRData[3] = 0;

                            break;
                        case ((int)Struct_MQ0G3.StructDefine_MQ0G3.MultimediaKey.FuncTypes.NextTrack):
                            aKeyRData[0] = (byte)Struct_MQ0G3.FWDefine_MQ0G3.FunctionKey.MediaKey;
                            aKeyRData[1] = (byte)Struct_MQ0G3.FWDefine_MQ0G3.BtnKey.NextTrack;
                            aKeyRData[2] = 0;
                            aKeyRData[3] = 0;

                            break;
                        case ((int)Struct_MQ0G3.StructDefine_MQ0G3.MultimediaKey.FuncTypes.Stop):
                            aKeyRData[0] = (byte)Struct_MQ0G3.FWDefine_MQ0G3.FunctionKey.MediaKey;
                            aKeyRData[1] = (byte)Struct_MQ0G3.FWDefine_MQ0G3.BtnKey.Stop;
                            aKeyRData[2] = 0;
                            aKeyRData[3] = 0;

                            break;
                    }
                }
                else if (key is Struct_MQ0G3.StructDefine_MQ0G3.SniperKey)
                {                    
                    Struct_MQ0G3.StructDefine_MQ0G3.SniperKey p = key as Struct_MQ0G3.StructDefine_MQ0G3.SniperKey;
                    aKeyRData[0] = (byte)Struct_MQ0G3.FWDefine_MQ0G3.FunctionKey.DPIChange;
                    aKeyRData[1] = 5;
                    // The table index is isniper / 100 - 1 in integer division: 800 picks
                    // DPIValue[7], and 100 or 150 pick DPIValue[0]. A value below 100 gives -1,
                    // and the lookup throws.
                    aKeyRData[2] = Struct_MQ0G3.FWDefine_MQ0G3.DPIValue[p.isniper / 100 - 1];
                    aKeyRData[3] = 0;

                }
                else if (key is Struct_MQ0G3.StructDefine_MQ0G3.MouseKey)
                {                    
                    Struct_MQ0G3.StructDefine_MQ0G3.MouseKey p = key as Struct_MQ0G3.StructDefine_MQ0G3.MouseKey;
                    switch (p.func)
                    {
                        case ((int)Struct_MQ0G3.StructDefine_MQ0G3.MouseKey.FuncTypes.LeftClick):
                            aKeyRData[0] = (byte)Struct_MQ0G3.FWDefine_MQ0G3.FunctionKey.MouseKey;
                            aKeyRData[1] = (byte)Struct_MQ0G3.FWDefine_MQ0G3.MouseKeyCode.Left;
                            aKeyRData[2] = 0;
                            aKeyRData[3] = 0;

                            break;
                        case ((int)Struct_MQ0G3.StructDefine_MQ0G3.MouseKey.FuncTypes.RightClick):
                            aKeyRData[0] = (byte)Struct_MQ0G3.FWDefine_MQ0G3.FunctionKey.MouseKey;
                            aKeyRData[1] = (byte)Struct_MQ0G3.FWDefine_MQ0G3.MouseKeyCode.Right;
                            aKeyRData[2] = 0;
                            aKeyRData[3] = 0;

                            break;
                        case ((int)Struct_MQ0G3.StructDefine_MQ0G3.MouseKey.FuncTypes.ScrollClick):
                            aKeyRData[0] = (byte)Struct_MQ0G3.FWDefine_MQ0G3.FunctionKey.MouseKey;
                            aKeyRData[1] = (byte)Struct_MQ0G3.FWDefine_MQ0G3.MouseKeyCode.Middle;
                            aKeyRData[2] = 0;
                            aKeyRData[3] = 0;

                            break;
                        case ((int)Struct_MQ0G3.StructDefine_MQ0G3.MouseKey.FuncTypes.DPIKey):
                            aKeyRData[0] = (byte)Struct_MQ0G3.FWDefine_MQ0G3.FunctionKey.MouseKey;
                            aKeyRData[1] = (byte)Struct_MQ0G3.FWDefine_MQ0G3.MouseKeyCode.DPIKey;
                            aKeyRData[2] = 0;
                            aKeyRData[3] = 0;

                            break;
                        case ((int)Struct_MQ0G3.StructDefine_MQ0G3.MouseKey.FuncTypes.Foward):
                            aKeyRData[0] = (byte)Struct_MQ0G3.FWDefine_MQ0G3.FunctionKey.MouseKey;
                            aKeyRData[1] = (byte)Struct_MQ0G3.FWDefine_MQ0G3.MouseKeyCode.Forward;
                            aKeyRData[2] = 0;
                            aKeyRData[3] = 0;

                            break;
                        case ((int)Struct_MQ0G3.StructDefine_MQ0G3.MouseKey.FuncTypes.Backward):
                            aKeyRData[0] = (byte)Struct_MQ0G3.FWDefine_MQ0G3.FunctionKey.MouseKey;
                            aKeyRData[1] = (byte)Struct_MQ0G3.FWDefine_MQ0G3.MouseKeyCode.Back;
                            aKeyRData[2] = 0;
                            aKeyRData[3] = 0;

                            break;

                    }                    
                                      
                }
                else if (key is Struct_MQ0G3.StructDefine_MQ0G3.MacroKey)
                {                    
                    Struct_MQ0G3.StructDefine_MQ0G3.MacroKey p = key as Struct_MQ0G3.StructDefine_MQ0G3.MacroKey;

                    // totalMacro follows the list's last index: the first new name leaves it at 0,
                    // and each later new name adds 1. Buttons using A, B, A upload A as 0 and B as
                    // 1, and the third button reuses 0 without a second upload.
                    if (!macroNamelist_MQ0G3.Contains(p.macroName))
                    {
                        macroNamelist_MQ0G3.Add(p.macroName);
                        if (macroNamelist_MQ0G3.Count > 1)
                            totalMacro += 1;

                        SetMacroKeyIndex_MQ0G3(totalMacro, p.macroName);
                    }

                    //get the index of macroName
                    int macroIndex = macroNamelist_MQ0G3.IndexOf(p.macroName);


                    aKeyRData[0] = (byte)Struct_MQ0G3.FWDefine_MQ0G3.FunctionKey.MacroKey;
                    aKeyRData[1] = 1;
                    aKeyRData[2] = (byte)macroIndex;
                    aKeyRData[3] = 0;
                }
                else if (key is Struct_MQ0G3.StructDefine_MQ0G3.DisableKey)
                {
                    aKeyRData[0] = (byte)Struct_MQ0G3.FWDefine_MQ0G3.FunctionKey.DisableKey;
                    aKeyRData[1] = (0);
                    aKeyRData[2] = 0;
                    aKeyRData[3] = 0;
                }
                else
                {
                    // Any other BtnKey type, and a null entry, which fails every is test, falls
                    // through to the default entry.
                    aKeyRData[0] = (byte)Struct_MQ0G3.FWDefine_MQ0G3.FunctionKey.DefaultKey;
                    aKeyRData[1] = 0;
                    aKeyRData[2] = 0;
                    aKeyRData[3] = 0;
                }

                // Writes the four bytes at slot times four; UI button 2 lands in slot 5, bytes 20
                // to 23.
                int seq = UItoFWkey_MQ0G3(i);

                allKeys[seq * 4] = aKeyRData[0];
                allKeys[seq * 4 + 1] = aKeyRData[1];
                allKeys[seq * 4 + 2] = aKeyRData[2];
                allKeys[seq * 4 + 3] = aKeyRData[3];

            }

            //Unused slot 1 = 0x88000000
            allKeys[1 * 4] = (byte)Struct_MQ0G3.FWDefine_MQ0G3.FunctionKey.DefaultKey;
            // Written after the loop, so these bytes override anything placed in slot 1. No UI
            // index from 0 to 6 maps there, so slot 1 would otherwise stay all zero.
            allKeys[1 * 4 + 1] = 0;
            allKeys[1 * 4 + 2] = 0;
            allKeys[1 * 4 + 3] = 0;

            // The matrix goes into the driver's profile buffer first, then SetKeyMatrix_MQ0G3
            // writes that buffer, so these two calls must stay in this order. The slot follows the
            // usual rule of slot 4 when connected, otherwise slot 5.
            if (FormFrame.bConnectDevice[4])
            {
                detecHid.m_hidInfo[4].m_UsbDriver.m_fwProfileInfo_MQ0G3.SetData(allKeys);
                //Write to HID
                ret |= detecHid.m_hidInfo[4].m_UsbDriver.SetKeyMatrix_MQ0G3();
            }
            else
            {
                detecHid.m_hidInfo[5].m_UsbDriver.m_fwProfileInfo_MQ0G3.SetData(allKeys);
                //Write to HID
                ret |= detecHid.m_hidInfo[5].m_UsbDriver.SetKeyMatrix_MQ0G3();
            }
            

            return ret;
        }
        /// <summary>
        /// Fixed map from UI button index to firmware slot: 0→2, 1→0, 2→5, 3→4, 4→3, 5→6, 6→7. Any
        /// other index returns 0, the same slot as UI button 1, so it would overwrite that button's
        /// entry.
        /// </summary>
        int UItoFWkey_MQ0G3(int uiIndex)
        {
            int ret = 0;
            switch (uiIndex)
            {
                case 0:
                    ret = 2;
                    break;
                case 1:
                    ret = 0;
                    break;
                case 2:
                    ret = 5;
                    break;
                case 3:
                    ret = 4;
                    break;
                case 4:
                    ret = 3;
                    break;
                case 5:
                    ret = 6;
                    break;
                case 6:
                    ret = 7;
                    break;
            }
            return ret;

        }
        /// <summary>
        /// Reads the named macro from the current profile's macro folder, packs it into the
        /// firmware macro buffer and sends it under Index. Entries start at byte 2 and take four
        /// bytes each: 0xFF for key up or 0x7F for key down, the firmware key code, then the delay
        /// with its high byte first. Steps with zero delay are left out. A VK code missing from
        /// VKtoFWCode throws KeyNotFoundException.
        /// </summary>
        private bool SetMacroKeyIndex_MQ0G3(int Index, string macroName)
        {
            bool ret = false;

            Struct_MQ0G3.MacroDocument_MQ0G3 doc = new Struct_MQ0G3.MacroDocument_MQ0G3();
            // The folder comes from the profile name last loaded into useData_MQ0G3; macro Combo
            // under profile Game gives MacroPath + "Game\Combo.xml".
            doc.FullFilePathName = Struct_MQ0G3.StructDefine_MQ0G3.MacroPath + useData_MQ0G3.CurProfileName + "\\" + macroName + ".xml";

            byte[] allMacro = new byte[Struct_MQ0G3.FWDefine_MQ0G3.MACRO_MAX_CONTENT];
            ArrayList list = doc.OutputToArrayList();

            byte count = (byte)list.Count;
            int seq = 0;
            byte fw_code = 0;
            foreach (Struct_MQ0G3.MacroStep step in list)
            {
                byte updown = step.IsKeyUp ? (byte)0xFF : (byte)0x7F;

                // A step whose map is 0 has no key of its own. fw_code is declared outside the
                // loop, so such a step repeats the previous step's code, or 0 if none came before.
                if (step.map != 0)
                {
                    byte vk_code = Convert.ToByte(step.map);
                    if (vk_code == 253)
                        fw_code = 88;
                    else
                        fw_code = VKtoFWCode[vk_code];
                }

                // seq grows by 2 for each step kept, so each entry starts four bytes after the
                // last: the first at bytes 2 to 5, the second at 6 to 9. A key-down with delay 300
                // (0x012C) writes 0x7F, the code, 0x01 and 0x2C.
                if (step.wDelay != 0)
                {
                    allMacro[2 + 2 * seq] = updown;
                    allMacro[2 + 2 * seq + 1] = fw_code;
                    allMacro[2 + 2 * seq + 2] = HIGHBYTE((ushort)step.wDelay);
                    allMacro[2 + 2 * seq + 3] = LOWBYTE((ushort)step.wDelay);
                    seq++;
                    seq++;
                }
            }

            // Byte 1 is 1 when the file has any steps and 0 when it has none. It stays 1 even if
            // every step was dropped for a zero delay, because count is taken from the whole list.
            if (count == 0)
            {
                allMacro[0] = 0;
                allMacro[1] = 0;
            }
            else
            {
                allMacro[0] = 0;
                allMacro[1] = 1;
            }

            // Bytes 250 to 255 are zeroed after the steps are written, so they end as zero
            // whatever steps reached them.
            for (int i = 0; i < 6; i++)
                allMacro[250 + i] = 0;

            // The buffer goes to whichever MQ0G3 slot is in use, under the index the caller worked
            // out.
            if (FormFrame.bConnectDevice[4])
                detecHid.m_hidInfo[4].m_UsbDriver.SetMacroKey_MQ0G3(allMacro, (byte)Index);
            else
                detecHid.m_hidInfo[5].m_UsbDriver.SetMacroKey_MQ0G3(allMacro, (byte)Index);
            return ret;
        }
        /// <summary>
        /// true is sent as 1 and false as 0, to the MQ0G3 slot in use.
        /// </summary>
        public bool SetMacroRecordNotice_MQ0G3(bool bstate)
        {
            bool ret = false;
            if (FormFrame.bConnectDevice[4])
                ret |= detecHid.m_hidInfo[4].m_UsbDriver.SetMacroRecordNotice_MQ0G3(Convert.ToByte(bstate));
            else
                ret |= detecHid.m_hidInfo[5].m_UsbDriver.SetMacroRecordNotice_MQ0G3(Convert.ToByte(bstate));
            return ret;
        }
        /// <summary>
        /// Sends the current stage index, the stage count and one firmware byte per stage. Each
        /// stage uses the same lookup as the sniper value, iDPIStage / 100 - 1, so 1600 picks
        /// DPIValue[15] and a stage below 100 throws.
        /// </summary>
        public bool SetDPI_MQ0G3(Struct_MQ0G3.SettingData_MQ0G3 settingData)
        {
            bool ret = false;

            byte dpiIndex = (byte)(settingData.iCurDPI), dpiMaxStage = (byte)(settingData.iMaxStage);
            byte[] dpiStage = new byte[Struct_MQ0G3.StructDefine_MQ0G3.DPI_NUM];
            for (int i = 0; i < Struct_MQ0G3.StructDefine_MQ0G3.DPI_NUM; i++)
                dpiStage[i] = Struct_MQ0G3.FWDefine_MQ0G3.DPIValue[settingData.iDPIStage[i] / 100 - 1];

            if(FormFrame.bConnectDevice[4])
                ret |= detecHid.m_hidInfo[4].m_UsbDriver.SetDPI_MQ0G3(dpiIndex, dpiMaxStage, dpiStage);
            else
                ret |= detecHid.m_hidInfo[5].m_UsbDriver.SetDPI_MQ0G3(dpiIndex, dpiMaxStage, dpiStage);

            return ret;
        }
        /// <summary>
        /// Each byte is 1000 divided by the rate: 125 Hz gives 8 and 1000 Hz gives 1. A rate with
        /// no case sends 0.
        /// </summary>
        public bool SetReportRate_MQ0G3(Struct_MQ0G3.SettingData_MQ0G3 settingData)
        {
            bool ret = false;
            byte fwRate = 0;
            switch (settingData.pollingRate)
            {
                case Struct_MQ0G3.SettingData_MQ0G3.POLLING_RATE.RATE_125HZ:
                    fwRate = 8;
                    break;                
                case Struct_MQ0G3.SettingData_MQ0G3.POLLING_RATE.RATE_250HZ:
                    fwRate = 4;
                    break;
                case Struct_MQ0G3.SettingData_MQ0G3.POLLING_RATE.RATE_500HZ:
                    fwRate = 2;
                    break;

                case Struct_MQ0G3.SettingData_MQ0G3.POLLING_RATE.RATE_1000HZ:
                    fwRate = 1;
                    break;

            }

            if(FormFrame.bConnectDevice[4])
                ret |= detecHid.m_hidInfo[4].m_UsbDriver.SetReportRate_MQ0G3(fwRate);
            else
                ret |= detecHid.m_hidInfo[5].m_UsbDriver.SetReportRate_MQ0G3(fwRate);

            return ret;
        }
        /// <summary>
        /// iLiftOff 0 sends 1 and 1 sends 2; any other value sends 0. The MQ0U5 version sends 2 and
        /// 3 for the same two settings.
        /// </summary>
        public bool SetLiftOff_MQ0G3(Struct_MQ0G3.SettingData_MQ0G3 settingData)
        {
            bool ret = false;
            byte lod = 0;
            if (settingData.iLiftOff == 0)
                lod = 0x01;
            else if (settingData.iLiftOff == 1)
                lod = 0x02;

            if(FormFrame.bConnectDevice[4])
                ret |= detecHid.m_hidInfo[4].m_UsbDriver.SetLiftCutOff_MQ0G3(lod);
            else
                ret |= detecHid.m_hidInfo[5].m_UsbDriver.SetLiftCutOff_MQ0G3(lod);

            return ret;
        }
        /// <summary>
        /// The MQ0G3 gets no separate power command here. Power follows SetLed_MQ0G3, which sends
        /// brightness 0 while bDisableLed is set.
        /// </summary>
        public bool SetLedPower_MQ0G3(Struct_MQ0G3.LightingData_MQ0G3 lightData)
        {
            bool ret = false;
            ret = SetLed_MQ0G3(lightData);

            return ret;
        }

        /// <summary>
        /// Runs four steps across both MQ0G3 slots in a fixed order and needs both connected, which
        /// the WM_SET_PAIR branch checks. Each step runs whatever the one before returned, and the
        /// result is true if any step returned true. The six-byte buffer is filled by
        /// GetMACaddress_MQ0G3 on slot 4 and written unchanged to slot 5.
        /// </summary>
        public bool SetPair_MQ0G3(Struct_MQ0G3.SettingData_MQ0G3 settingData)
        {
            bool ret = false;

            byte[] mac = new byte[6];
            //1. right -> clear pairing information
            ret |= detecHid.m_hidInfo[4].m_UsbDriver.SetClearPairingRecode_MQ0G3();
            //2. right -> mac address -> left
            ret |= detecHid.m_hidInfo[4].m_UsbDriver.GetMACaddress_MQ0G3(ref mac);
            //3. left -> mac address
            ret |= detecHid.m_hidInfo[5].m_UsbDriver.SetMACaddress_MQ0G3(mac);
            //4. left -> clear pairing information
            ret |= detecHid.m_hidInfo[5].m_UsbDriver.SetClearPairingRecode_MQ0G3();

            return ret;
        }

        /// <summary>
        /// iAlert is cast to a byte and sent through the driver's SetLedPower_MQ0G3 call with 1 as
        /// the first argument, on slot 4 when connected, otherwise slot 5.
        /// </summary>
        public bool SetBattAlert_MQ0G3(Struct_MQ0G3.SettingData_MQ0G3 settingData)
        {
            bool ret = false;
            byte battAlert = 0;
            battAlert = (byte)settingData.iAlert;

            if (FormFrame.bConnectDevice[4])
                ret |= detecHid.m_hidInfo[4].m_UsbDriver.SetLedPower_MQ0G3(0x01, battAlert);
            else
                ret |= detecHid.m_hidInfo[5].m_UsbDriver.SetLedPower_MQ0G3(0x01, battAlert);

            return ret;
        }

        /// <summary>
        /// The MQ0U5 always lives in slot 3; every MQ0U5 method here targets it directly.
        /// </summary>
        public bool SetDefault_MQ0U5()
        {
            bool ret = false;

            ret |= detecHid.m_hidInfo[3].m_UsbDriver.SetDefault_MQ0U5();

            return ret;
        }

        /// <summary>
        /// Same conversion as SetLed_MQ0G3: names map to firmware enums, tempo is reversed and
        /// brightness is divided by 25. Here bDisableLed does not force brightness 0, because this
        /// device has its own power call in SetLedPower_MQ0U5.
        /// </summary>
        public bool SetLed_MQ0U5(Struct_MQ0U5.LightingData_MQ0U5 lightData)
        {
            bool ret = false;
            byte effcolorType = 0, effMode = 0, effTempo = 0;
            
            effcolorType = (byte)(Struct_MQ0U5.FWDefine_MQ0U5.EffectType)Enum.Parse(typeof(Struct_MQ0U5.FWDefine_MQ0U5.EffectType), lightData.effColorType.ToString());
            effMode = (byte)(Struct_MQ0U5.FWDefine_MQ0U5.EffectMode)Enum.Parse(typeof(Struct_MQ0U5.FWDefine_MQ0U5.EffectMode), lightData.effMode.ToString());
            effTempo = (byte)(4 - (lightData.iTempo - 1));
            byte bright = (byte)(lightData.iBrightness / 25);

            ret |= detecHid.m_hidInfo[3].m_UsbDriver.SetColorType_MQ0U5(effMode, bright, effTempo, effcolorType);

            return ret;
        }

        /// <summary>
        /// One colour from the colour circle at iSelColor, with alpha dropped. Unlike the MQ0G3
        /// call there is no trailing argument.
        /// </summary>
        public bool SetLedColor_MQ0U5(Struct_MQ0U5.LightingData_MQ0U5 lightData)
        {
            bool ret = false;

            Color color = lightData.CircleColor[lightData.iSelColor];
            ret |= detecHid.m_hidInfo[3].m_UsbDriver.SetColor_MQ0U5(color.R, color.G, color.B);
            return ret;
        }
        /// <summary>
        /// Same matrix build as SetKeyAssign_MQ0G3, but with literal firmware bytes in place of
        /// enum values. Slot order comes from UItoFWkey_MQ0U5, and slot 3 is the only target. As
        /// there, a macro name seen for the first time uploads its macro and later buttons reuse
        /// its index; an unknown VK code throws KeyNotFoundException.
        /// </summary>
        public bool SetKeyAssign_MQ0U5(Struct_MQ0U5.StructDefine_MQ0U5.BtnKey[] btnKeys)
        {
            bool ret = false;

            byte[] allKeys = new byte[Struct_MQ0U5.FWProfileInfo_MQ0U5.SIZE];

            Struct_MQ0U5.StructDefine_MQ0U5.BtnKey key = null;            
            int totalMacro = 0;

            macroNamelist_MQ0U5 = new List<string>();
            for (int i = 0; i < Struct_MQ0U5.StructDefine_MQ0U5.KEY_NUM; i++)
            {
                byte[] aKeyRData = new byte[4];
                key = btnKeys[i];
                if (key is Struct_MQ0U5.StructDefine_MQ0U5.KeyboardKey)
                {                    
                    Struct_MQ0U5.StructDefine_MQ0U5.KeyboardKey p = key as Struct_MQ0U5.StructDefine_MQ0U5.KeyboardKey;
                    byte vk_code = Convert.ToByte(p.map);
                    byte fw_code = 0;
                    if (vk_code != 0)
                    {
                        if(vk_code == 253)
                            fw_code = 88;
                        else
                            fw_code = VKtoFWCode[vk_code];
                    }
                    // A keyboard entry is type 0, with the firmware code in byte 2.
                    aKeyRData[0] = 0;
                    aKeyRData[1] = 0;
                    aKeyRData[2] = fw_code;
                    aKeyRData[3] = 0;
                }
                else if (key is Struct_MQ0U5.StructDefine_MQ0U5.MultimediaKey)
                {                    
                    Struct_MQ0U5.StructDefine_MQ0U5.MultimediaKey p = key as Struct_MQ0U5.StructDefine_MQ0U5.MultimediaKey;
                    // Media entries are type 3, with the code for each function in byte 1, for
                    // example 233 for VolumeUp and 234 for VolumeDown.
                    switch (p.func)
                    {
                        case ((int)Struct_MQ0U5.StructDefine_MQ0U5.MultimediaKey.FuncTypes.VolumeUp):
                            aKeyRData[0] = 3;
                            aKeyRData[1] = 233;
                            aKeyRData[2] = 0;
                            aKeyRData[3] = 0;

                            break;
                        case ((int)Struct_MQ0U5.StructDefine_MQ0U5.MultimediaKey.FuncTypes.VolumeDown):
                            aKeyRData[0] = 3;
                            aKeyRData[1] = 234;
                            aKeyRData[2] = 0;
                            aKeyRData[3] = 0;

                            break;
                        case ((int)Struct_MQ0U5.StructDefine_MQ0U5.MultimediaKey.FuncTypes.VolumeMute):
                            aKeyRData[0] = 3;   
                            aKeyRData[1] = 226;
                            aKeyRData[2] = 0;
                            aKeyRData[3] = 0;

                            break;
                        case ((int)Struct_MQ0U5.StructDefine_MQ0U5.MultimediaKey.FuncTypes.PlayPause):
                            aKeyRData[0] = 3;
                            aKeyRData[1] = 205;
                            aKeyRData[2] = 0;
                            aKeyRData[3] = 0;

                            break;
                        case ((int)Struct_MQ0U5.StructDefine_MQ0U5.MultimediaKey.FuncTypes.PreviosTrack):
                            aKeyRData[0] = 3;
                            aKeyRData[1] = 182;
                            aKeyRData[2] = 0;
                            aKeyRData[3] = 0;

                            break;
                        case ((int)Struct_MQ0U5.StructDefine_MQ0U5.MultimediaKey.FuncTypes.NextTrack):
                            aKeyRData[0] = 3;
                            aKeyRData[1] = 181;
                            aKeyRData[2] = 0;
                            aKeyRData[3] = 0;

                            break;
                        case ((int)Struct_MQ0U5.StructDefine_MQ0U5.MultimediaKey.FuncTypes.Stop):
                            aKeyRData[0] = 3;
                            aKeyRData[1] = 183;
                            aKeyRData[2] = 0;
                            aKeyRData[3] = 0;

                            break;
                    }
                }
                else if (key is Struct_MQ0U5.StructDefine_MQ0U5.SniperKey)
                {                    
                    Struct_MQ0U5.StructDefine_MQ0U5.SniperKey p = key as Struct_MQ0U5.StructDefine_MQ0U5.SniperKey;
                    // Sniper entries carry the DPI value itself, low byte first in bytes 2 and 3,
                    // so 800 (0x0320) gives 0x20, 0x03. The MQ0G3 sends a table index instead.
                    aKeyRData[0] = 5;
                    aKeyRData[1] = 5;
                    aKeyRData[2] = LOWBYTE((ushort)p.isniper);
                    aKeyRData[3] = HIGHBYTE((ushort)p.isniper);

                }
                else if (key is Struct_MQ0U5.StructDefine_MQ0U5.MouseKey)
                {                    
                    Struct_MQ0U5.StructDefine_MQ0U5.MouseKey p = key as Struct_MQ0U5.StructDefine_MQ0U5.MouseKey;
                    // Mouse buttons are type 4 with a button number in byte 1: left 1, right 2,
                    // back 3, forward 4, scroll click 0. The DPI key is type 5 with byte 1 at 0.
                    switch (p.func)
                    {
                        case ((int)Struct_MQ0U5.StructDefine_MQ0U5.MouseKey.FuncTypes.LeftClick):
                            aKeyRData[0] = 4;
                            aKeyRData[1] = 1;
                            aKeyRData[2] = 0;
                            aKeyRData[3] = 0;

                            break;
                        case ((int)Struct_MQ0U5.StructDefine_MQ0U5.MouseKey.FuncTypes.RightClick):
                            aKeyRData[0] = 4;
                            aKeyRData[1] = 2;
                            aKeyRData[2] = 0;
                            aKeyRData[3] = 0;

                            break;
                        case ((int)Struct_MQ0U5.StructDefine_MQ0U5.MouseKey.FuncTypes.ScrollClick):
                            aKeyRData[0] = 4;
                            aKeyRData[1] = 0;
                            aKeyRData[2] = 0;
                            aKeyRData[3] = 0;

                            break;
                        case ((int)Struct_MQ0U5.StructDefine_MQ0U5.MouseKey.FuncTypes.DPIKey):
                            aKeyRData[0] = 5;
                            aKeyRData[1] = 0;
                            aKeyRData[2] = 0;
                            aKeyRData[3] = 0;

                            break;
                        case ((int)Struct_MQ0U5.StructDefine_MQ0U5.MouseKey.FuncTypes.Foward):
                            aKeyRData[0] = 4;
                            aKeyRData[1] = 4;
                            aKeyRData[2] = 0;
                            aKeyRData[3] = 0;

                            break;
                        case ((int)Struct_MQ0U5.StructDefine_MQ0U5.MouseKey.FuncTypes.Backward):
                            aKeyRData[0] = 4;
                            aKeyRData[1] = 3;
                            aKeyRData[2] = 0;
                            aKeyRData[3] = 0;

                            break;
                    }                    
                                      
                }
                else if (key is Struct_MQ0U5.StructDefine_MQ0U5.MacroKey)
                {                    
                    Struct_MQ0U5.StructDefine_MQ0U5.MacroKey p = key as Struct_MQ0U5.StructDefine_MQ0U5.MacroKey;

                    if (!macroNamelist_MQ0U5.Contains(p.macroName))
                    {
                        macroNamelist_MQ0U5.Add(p.macroName);
                        if (macroNamelist_MQ0U5.Count > 1)
                            totalMacro += 1;

                        SetMacroKeyIndex_MQ0U5(totalMacro, p.macroName);
                    }

                    //get the index of macroName
                    int macroIndex = macroNamelist_MQ0U5.IndexOf(p.macroName);


                    // Macro entries are type 9, with byte 1 set to 1 and the list index in byte 2.
                    aKeyRData[0] = 9;
                    aKeyRData[1] = 1;
                    aKeyRData[2] = (byte)macroIndex;
                    aKeyRData[3] = 0;
                }
                else if (key is Struct_MQ0U5.StructDefine_MQ0U5.DisableKey)
                {
                    // A disabled button is type 176 with zeros after it.
                    aKeyRData[0] = 176;
                    aKeyRData[1] = (0);
                    aKeyRData[2] = 0;
                    aKeyRData[3] = 0;
                }

                else
                {
                    // An unrecognised button gets 0x88, the same value later written into unused
                    // slot 1.
                    aKeyRData[0] = 0x88;
                    aKeyRData[1] = 0;
                    aKeyRData[2] = 0;
                    aKeyRData[3] = 0;

                }

                // UI button 2 lands in slot 7, bytes 28 to 31.
                int seq = UItoFWkey_MQ0U5(i);

                allKeys[seq * 4] = aKeyRData[0];
                allKeys[seq * 4 + 1] = aKeyRData[1];
                allKeys[seq * 4 + 2] = aKeyRData[2];
                allKeys[seq * 4 + 3] = aKeyRData[3];

            }

            //Unused slot 1 = 0x88000000
            allKeys[1 * 4] = 136;
            // As for the MQ0G3, no UI index from 0 to 6 maps to slot 1, so it is filled after the
            // loop and overrides anything placed there.
            allKeys[1 * 4 + 1] = 0;
            allKeys[1 * 4 + 2] = 0;
            allKeys[1 * 4 + 3] = 0;

            // The buffer is stored in the driver before SetKeyMatrix_MQ0U5 sends it, so this order
            // must stay.
            detecHid.m_hidInfo[3].m_UsbDriver.m_fwProfileInfo_MQ0U5.SetData(allKeys);
            //Write to HID
            ret |= detecHid.m_hidInfo[3].m_UsbDriver.SetKeyMatrix_MQ0U5();

            return ret;
        }
        /// <summary>
        /// Fixed map from UI button index to firmware slot: 0→2, 1→0, 2→7, 3→3, 4→4, 5→5, 6→6. Any
        /// other index returns 0, sharing UI button 1's slot.
        /// </summary>
        int UItoFWkey_MQ0U5(int uiIndex)
        {
            int ret = 0;
            switch (uiIndex)
            {
                case 0:
                    ret = 2;
                    break;
                case 1:
                    ret = 0;
                    break;
                case 2:
                    ret = 7;
                    break;
                case 3:
                    ret = 3;
                    break;
                case 4:
                    ret = 4;
                    break;
                case 5:
                    ret = 5;
                    break;
                case 6:
                    ret = 6;
                    break;
            }
            return ret;

        }
        /// <summary>
        /// Same packing as SetMacroKeyIndex_MQ0G3: four bytes per step with a non-zero delay, and
        /// delays high byte first. Here byte 1 is set to 1 even for an empty macro, and the buffer
        /// always goes to slot 3. A step with map 0 repeats the previous step's key code.
        /// </summary>
        private bool SetMacroKeyIndex_MQ0U5(int Index, string macroName)
        {
            bool ret = false;

            Struct_MQ0U5.MacroDocument_MQ0U5 doc = new Struct_MQ0U5.MacroDocument_MQ0U5();
            doc.FullFilePathName = Struct_MQ0U5.StructDefine_MQ0U5.MacroPath + useData_MQ0U5.CurProfileName + "\\" + macroName + ".xml";

            byte[] allMacro = new byte[Struct_MQ0U5.FWDefine_MQ0U5.MACRO_MAX_CONTENT];
            ArrayList list = doc.OutputToArrayList();

            byte count = (byte)list.Count;
            int seq = 0;
            byte fw_code = 0;
            foreach (Struct_MQ0U5.MacroStep step in list)
            {
                byte updown = step.IsKeyUp ? (byte)0xFF : (byte)0x7F;

                if (step.map != 0)
                {
                    byte vk_code = Convert.ToByte(step.map);
                    if (vk_code == 253)
                        fw_code = 88;
                    else
                        fw_code = VKtoFWCode[vk_code];
                }

                if (step.wDelay != 0)
                {
                    allMacro[2 + 2 * seq] = updown;
                    allMacro[2 + 2 * seq + 1] = fw_code;
                    allMacro[2 + 2 * seq + 2] = HIGHBYTE((ushort)step.wDelay);
                    allMacro[2 + 2 * seq + 3] = LOWBYTE((ushort)step.wDelay);
                    seq++;
                    seq++;
                }
            }


            allMacro[0] = 0;
            allMacro[1] = 1;


            for (int i = 0; i < 6; i++)
                allMacro[250 + i] = 0;

            detecHid.m_hidInfo[3].m_UsbDriver.SetMacroKey_MQ0U5(allMacro, (byte)Index);
            return ret;
        }
        /// <summary>
        /// true is sent as 1 and false as 0, to slot 3.
        /// </summary>
        public bool SetMacroRecordNotice_MQ0U5(bool bstate)
        {
            bool ret = false;
            ret |= detecHid.m_hidInfo[3].m_UsbDriver.SetMacroRecordNotice_MQ0U5(Convert.ToByte(bstate));
            return ret;
        }
        /// <summary>
        /// Unlike the MQ0G3, the DPI values go as numbers, two bytes per stage with the low byte
        /// first: X values from byte 0 and Y values from byte 14. Stage 1 with X 1600 (0x0640) and
        /// Y 800 (0x0320) writes 0x40, 0x06 at bytes 2 and 3 and 0x20, 0x03 at bytes 16 and 17.
        /// bEnableXY is sent as 0 or 1.
        /// </summary>
        public bool SetDPI_MQ0U5(Struct_MQ0U5.SettingData_MQ0U5 settingData)
        {
            bool ret = false;

            byte dpiIndex = (byte)(settingData.iCurDPI), dpiMaxStage = (byte)(settingData.iMaxStage);
            byte xyEnable = Convert.ToByte(settingData.bEnableXY);
            byte[] dpiStage = new byte[Struct_MQ0U5.FWDefine_MQ0U5.DPI_MAX_CONTENT];

            int idx = 0;
            for (int i = 0; i < Struct_MQ0U5.StructDefine_MQ0U5.DPI_NUM; i++)
            {
                //x-axis
                dpiStage[idx + 0] = LOWBYTE((ushort)(settingData.iDPIStage_X[i]));                
                // idx steps by two per stage, so stage i's X bytes sit at 2i and 2i+1 and its Y
                // bytes at 14+2i and 15+2i.
                dpiStage[idx + 1] = HIGHBYTE((ushort)(settingData.iDPIStage_X[i]));                
                //y-axis                
                dpiStage[14 + idx + 0] = LOWBYTE((ushort)(settingData.iDPIStage_Y[i]));                
                dpiStage[14 + idx + 1] = HIGHBYTE((ushort)(settingData.iDPIStage_Y[i]));

                idx += 2;
            }


            ret |= detecHid.m_hidInfo[3].m_UsbDriver.SetDPI_MQ0U5(dpiIndex, dpiMaxStage, xyEnable, dpiStage);

            return ret;
        }
        /// <summary>
        /// Same mapping as the MQ0G3: 1000 divided by the rate in Hz, and 0 for a rate with no
        /// case.
        /// </summary>
        public bool SetReportRate_MQ0U5(Struct_MQ0U5.SettingData_MQ0U5 settingData)
        {
            bool ret = false;
            byte fwRate = 0;
            switch (settingData.pollingRate)
            {
                case Struct_MQ0U5.SettingData_MQ0U5.POLLING_RATE.RATE_125HZ:
                    fwRate = 8;
                    break;                
                case Struct_MQ0U5.SettingData_MQ0U5.POLLING_RATE.RATE_250HZ:
                    fwRate = 4;
                    break;
                case Struct_MQ0U5.SettingData_MQ0U5.POLLING_RATE.RATE_500HZ:
                    fwRate = 2;
                    break;

                case Struct_MQ0U5.SettingData_MQ0U5.POLLING_RATE.RATE_1000HZ:
                    fwRate = 1;
                    break;

            }

            ret |= detecHid.m_hidInfo[3].m_UsbDriver.SetReportRate_MQ0U5(fwRate);

            return ret;
        }
        /// <summary>
        /// iLiftOff 0 sends 2 and 1 sends 3; any other value sends 0.
        /// </summary>
        public bool SetLiftOff_MQ0U5(Struct_MQ0U5.SettingData_MQ0U5 settingData)
        {

            bool ret = false;
            
            byte lod = 0;
            if (settingData.iLiftOff == 0)
                lod = 0x02;
            else if (settingData.iLiftOff == 1)
                lod = 0x03;

            ret |= detecHid.m_hidInfo[3].m_UsbDriver.SetLiftCutOff_MQ0U5(lod);

            return ret;
        }
        /// <summary>
        /// Sends 0 while bDisableLed is set, 1 otherwise.
        /// </summary>
        public bool SetLedPower_MQ0U5(Struct_MQ0U5.LightingData_MQ0U5 lightData)
        {
            bool ret = false;
            byte power = 1;
            if (lightData.bDisableLed)
                power = 0;
            ret |= detecHid.m_hidInfo[3].m_UsbDriver.SetLedPower_MQ0U5(power);
            return ret;
        }

        /// <summary>
        /// The FLX900 always lives in slot 2; every FLX900 method here targets it directly.
        /// </summary>
        public bool SetDefault_FLX900()
        {
            bool ret = false;

            ret |= detecHid.m_hidInfo[2].m_UsbDriver.SetDefault_FLX900();

            return ret;
        }

        /// <summary>
        /// The FLX900 has two lighting entries, 0 and 1. If either entry's effect is LedOff, the
        /// whole LED is powered off and nothing else is sent. Otherwise power goes on first, then
        /// each entry gets its own effect and colour type with a shared tempo and brightness;
        /// iTempo 2 gives 3 and iBrightness 50 gives 2.
        /// </summary>
        public bool SetLed_FLX900(Struct_FLX900.LightingData_FLX900 lightData)
        {
            bool ret = false;

            if (lightData.effMode[0] == Struct_FLX900.LightingData_FLX900.EffectModeKind.LedOff ||
                lightData.effMode[1] == Struct_FLX900.LightingData_FLX900.EffectModeKind.LedOff)
            {
                //Turn off LED
                ret |= detecHid.m_hidInfo[2].m_UsbDriver.SetLedPower_FLX900(0);
                return ret;
            }
            else
            {
                //Turn ON LED
                ret |= detecHid.m_hidInfo[2].m_UsbDriver.SetLedPower_FLX900(1);
            }

            // Each entry's enums convert by name, so a UI member missing from the firmware enum
            // throws ArgumentException. The entry index is sent as the fourth argument.
            for (int i = 0; i < 2; i++)
            {
                byte effcolorType = (byte)(Struct_FLX900.FWDefine_FLX900.EffectType)Enum.Parse(typeof(Struct_FLX900.FWDefine_FLX900.EffectType), lightData.effColorType[i].ToString());
                byte effMode = (byte)(Struct_FLX900.FWDefine_FLX900.EffectMode)Enum.Parse(typeof(Struct_FLX900.FWDefine_FLX900.EffectMode), lightData.effMode[i].ToString());
                byte effTempo = (byte)(4 - (lightData.iTempo - 1));
                byte bright = (byte)(lightData.iBrightness / 25);

                ret |= detecHid.m_hidInfo[2].m_UsbDriver.SetColorType_FLX900(effMode, bright, effTempo, (byte)i, effcolorType);
            }

            return ret;
        }

        /// <summary>
        /// Both entries' colours go in one call, taken from btnKeyColor[0] and [1], with alpha
        /// dropped.
        /// </summary>
        public bool SetLedColor_FLX900(Struct_FLX900.LightingData_FLX900 lightData)
        {
            bool ret = false;

            Color color_0 = lightData.btnKeyColor[0];
            Color color_1 = lightData.btnKeyColor[1];
            ret |= detecHid.m_hidInfo[2].m_UsbDriver.SetColor_FLX900(color_0.R, color_0.G, color_0.B, color_1.R, color_1.G, color_1.B);

            return ret;
        }

        /// <summary>
        /// Sends colours passed in by the caller rather than the profile's; the WM_SET_DIYCOLOR
        /// branch supplies them straight from the message.
        /// </summary>
        public bool SetDIYColor_FLX900(Color color1, Color color2)
        {
            bool ret = false;

            ret |= detecHid.m_hidInfo[2].m_UsbDriver.SetColor_FLX900(color1.R, color1.G, color1.B, color2.R, color2.G, color2.B);

            return ret;
        }

        /// <summary>
        /// The T99U always lives in slot 1; every T99U method here targets it directly.
        /// </summary>
        public bool SetDefault_T99U()
        {
            bool ret = false;

            ret |= detecHid.m_hidInfo[1].m_UsbDriver.SetDefault_T99U();

            return ret;
        }
        /// <summary>
        /// Each flag becomes 0 or 1, and all six go in one call to slot 1.
        /// </summary>
        public bool SetKbMode_T99U(Struct_T99U.SettingData_T99U settingData)
        {
            bool ret = false;

            byte gamemode = Convert.ToByte(settingData.bGamemode);
            byte lockWin = Convert.ToByte(settingData.bLockWin);
            byte lockLShift = Convert.ToByte(settingData.bLockLShift);
            byte lockTab = Convert.ToByte(settingData.bLockTab);
            byte lockApp = Convert.ToByte(settingData.bLockApp);
            byte lockAlt = Convert.ToByte(settingData.bLockAlt);


            ret |= detecHid.m_hidInfo[1].m_UsbDriver.SetKbMode_T99U(gamemode,
                                                                    lockWin, lockLShift, lockTab, lockApp, lockAlt);

            return ret;
        }
        /// <summary>
        /// A sleep time of 0 minutes sends enable 0 with 0 minutes. Any other value sends enable 1
        /// with that many minutes, so 10 sends 1 and 10.
        /// </summary>
        public bool SetLedSleep_T99U(Struct_T99U.SettingData_T99U settingData)
        {
            bool ret = false;

            byte min = (byte)settingData.sleepMin;
            byte enable = 0x01;
            if (min == 0)
                enable = 0x00;

            ret |= detecHid.m_hidInfo[1].m_UsbDriver.SetLedSleep_T99U(enable, min);

            return ret;
        }

        /// <summary>
        /// Types other than per-key convert as on the other devices, name to firmware enum, with
        /// iTempo 1 to 5 sent as 4 to 0. Brightness is iBrightness / 25 in every case.
        /// </summary>
        public bool SetLed_T99U(Struct_T99U.LightingData_T99U lightData)
        {
            bool ret = false;
            byte effcolorType = 0, effMode = 0, effTempo = 0;
            if (lightData.effColorType == Struct_T99U.LightingData_T99U.EffectColorType.PerKey)
            {
                // Per-key colour type sends the fixed mode DIY (0x33) with colour type and tempo
                // left 0. Brightness is still sent.
                effMode = (byte)Struct_T99U.FWDefine_T99U.EffectMode.DIY;                
            }
            else
            {
                effcolorType = (byte)(Struct_T99U.FWDefine_T99U.EffectType)Enum.Parse(typeof(Struct_T99U.FWDefine_T99U.EffectType), lightData.effColorType.ToString());
                effMode = (byte)(Struct_T99U.FWDefine_T99U.EffectMode)Enum.Parse(typeof(Struct_T99U.FWDefine_T99U.EffectMode), lightData.effMode.ToString());
                effTempo = (byte)(4 - (lightData.iTempo - 1));
            }
            byte bright = (byte)(lightData.iBrightness / 25);

            ret |= detecHid.m_hidInfo[1].m_UsbDriver.SetColorType_T99U(effMode, bright, effTempo, effcolorType);

            return ret;
        }

        /// <summary>
        /// One colour from the colour circle at iSelColor, alpha dropped.
        /// </summary>
        public bool SetLedColor_T99U(Struct_T99U.LightingData_T99U lightData)
        {
            bool ret = false;

            Color color = lightData.CircleColor[lightData.iSelColor];
            ret |= detecHid.m_hidInfo[1].m_UsbDriver.SetColor_T99U(color.R, color.G, color.B);

            return ret;
        }

        /// <summary>
        /// Builds one four-byte entry per key: 0, then R, G and B. Each entry sits at the index of
        /// that button's firmware code in FwLEDKey, so a code found at index 10 fills bytes 40 to
        /// 43. The codes come from BtnFWCode, built from the first keyboard XML. A code missing
        /// from FwLEDKey gives index -1, and the first write throws IndexOutOfRangeException.
        /// </summary>
        public bool SetPerKeyColor_T99U(Struct_T99U.LightingData_T99U lightData)
        {
            bool ret = false;

            byte[] allLEDColors = new byte[Struct_T99U.FWPerKeyInfo_T99U.SIZE];

            for (int i = 0; i < Struct_T99U.StructDefine_T99U.KEY_NUM; i++)
            {                
                Color colorButton = lightData.btnKeyColor[i];

                int seq = Array.IndexOf(Struct_T99U.FWDefine_T99U.FwLEDKey, BtnFWCode[i]);

                allLEDColors[seq * 4] = 0;
                allLEDColors[seq * 4 + 1] = colorButton.R;
                allLEDColors[seq * 4 + 2] = colorButton.G;
                allLEDColors[seq * 4 + 3] = colorButton.B;

            }

            //Write to HID
            detecHid.m_hidInfo[1].m_UsbDriver.m_fwPerKeyInfo_T99U.SetData(allLEDColors);
            // The buffer is stored in the driver's per-key info before SetPerKeyColor_T99U sends
            // it.
            ret |= detecHid.m_hidInfo[1].m_UsbDriver.SetPerKeyColor_T99U();


            return ret;
        }
        /// <summary>
        /// Plain-flag overload: true sends 1 and false 0. WM_SET_PROFILE and WM_SET_KEYASSIGN use
        /// it to switch the LED around other writes.
        /// </summary>
        public bool SetLedPower_T99U(bool bopen)
        {
            bool ret = false;

            ret |= detecHid.m_hidInfo[1].m_UsbDriver.SetLedPower_T99U(Convert.ToByte(bopen));

            return ret;
        }
        /// <summary>
        /// Profile overload: sends 0 while bDisableLed is set, 1 otherwise.
        /// </summary>
        public bool SetLedPower_T99U(Struct_T99U.LightingData_T99U lightData)
        {
            bool ret = false;

            byte enable = 1;
            if (lightData.bDisableLed)
                enable = 0;

            ret |= detecHid.m_hidInfo[1].m_UsbDriver.SetLedPower_T99U(enable);

            return ret;
        }
        /// <summary>
        /// Builds the T99U key matrix. Keyboard, media and macro buttons get their own entries, and
        /// any other type, or null, the default entry. Each entry's position is the index of the
        /// button's firmware code in FwKeyAssignKey, taken from BtnFWCode. Unlike the MQ0G3, media
        /// codes sit in byte 2 here. Macro names are uploaded once each, as in the other
        /// key-assignment methods.
        /// </summary>
        public bool SetKeyAssign_T99U(Struct_T99U.StructDefine_T99U.BtnKey[] btnKeys)
        {
            bool ret = false;

            byte[] allKeys = new byte[Struct_T99U.FWProfileInfo_T99U.SIZE];

            Struct_T99U.StructDefine_T99U.BtnKey key = null;
            int totalMacro = 0;

            macroNamelist_T99U = new List<string>();

            for (int i = 0; i < Struct_T99U.StructDefine_T99U.KEY_NUM; i++)
            {
                byte[] aKeyRData = new byte[4];
                key = btnKeys[i];
                if (key is Struct_T99U.StructDefine_T99U.KeyboardKey)
                {
                    Struct_T99U.StructDefine_T99U.KeyboardKey p = key as Struct_T99U.StructDefine_T99U.KeyboardKey;
                    byte vk_code = Convert.ToByte(p.map);
                    byte fw_code = 0;
                    if (vk_code != 0)
                    {
                        if(vk_code == 253)
                            fw_code = 88;
                        else
                            fw_code = VKtoFWCode[vk_code];
                    }

                    aKeyRData[0] = (byte)Struct_T99U.FWDefine_T99U.FunctionKey.KeyboardKey;
                    aKeyRData[1] = 0;
                    aKeyRData[2] = fw_code;
                    aKeyRData[3] = 0;
                }
                else if (key is Struct_T99U.StructDefine_T99U.MultimediaKey)
                {
                    Struct_T99U.StructDefine_T99U.MultimediaKey p = key as Struct_T99U.StructDefine_T99U.MultimediaKey;
                    switch (p.func)
                    {
                        case ((int)Struct_T99U.StructDefine_T99U.MultimediaKey.FuncTypes.VolumeUp):
                            aKeyRData[0] = (byte)Struct_T99U.FWDefine_T99U.FunctionKey.MediaKey;
                            aKeyRData[1] = 0;
                            aKeyRData[2] = (byte)Struct_T99U.FWDefine_T99U.BtnKey.VolumeUP;
                            aKeyRData[3] = 0;

                            break;
                        case ((int)Struct_T99U.StructDefine_T99U.MultimediaKey.FuncTypes.VolumeDown):
                            aKeyRData[0] = (byte)Struct_T99U.FWDefine_T99U.FunctionKey.MediaKey;
                            aKeyRData[1] = 0;
                            aKeyRData[2] = (byte)Struct_T99U.FWDefine_T99U.BtnKey.VolumeDown;
                            aKeyRData[3] = 0;

                            break;
                        case ((int)Struct_T99U.StructDefine_T99U.MultimediaKey.FuncTypes.VolumeMute):
                            aKeyRData[0] = (byte)Struct_T99U.FWDefine_T99U.FunctionKey.MediaKey;
                            aKeyRData[1] = 0;
                            aKeyRData[2] = (byte)Struct_T99U.FWDefine_T99U.BtnKey.MuteVolume;
                            aKeyRData[3] = 0;

                            break;
                        case ((int)Struct_T99U.StructDefine_T99U.MultimediaKey.FuncTypes.PlayPause):
                            aKeyRData[0] = (byte)Struct_T99U.FWDefine_T99U.FunctionKey.MediaKey;
                            aKeyRData[1] = 0;
                            aKeyRData[2] = (byte)Struct_T99U.FWDefine_T99U.BtnKey.PlayPause;
                            aKeyRData[3] = 0;

                            break;
                        case ((int)Struct_T99U.StructDefine_T99U.MultimediaKey.FuncTypes.PreviosTrack):
                            aKeyRData[0] = (byte)Struct_T99U.FWDefine_T99U.FunctionKey.MediaKey;
                            aKeyRData[1] = 0;
                            aKeyRData[2] = (byte)Struct_T99U.FWDefine_T99U.BtnKey.PreviousTrack;
                            aKeyRData[3] = 0;

                            break;
                        case ((int)Struct_T99U.StructDefine_T99U.MultimediaKey.FuncTypes.NextTrack):
                            aKeyRData[0] = (byte)Struct_T99U.FWDefine_T99U.FunctionKey.MediaKey;
                            aKeyRData[1] = 0;
                            aKeyRData[2] = (byte)Struct_T99U.FWDefine_T99U.BtnKey.NextTrack;
                            aKeyRData[3] = 0;

                            break;
                        case ((int)Struct_T99U.StructDefine_T99U.MultimediaKey.FuncTypes.Stop):
                            aKeyRData[0] = (byte)Struct_T99U.FWDefine_T99U.FunctionKey.MediaKey;
                            aKeyRData[1] = 0;
                            aKeyRData[2] = (byte)Struct_T99U.FWDefine_T99U.BtnKey.Stop;
                            aKeyRData[3] = 0;

                            break;
                    }
                }
                else if (key is Struct_T99U.StructDefine_T99U.MacroKey)
                {
                    Struct_T99U.StructDefine_T99U.MacroKey p = key as Struct_T99U.StructDefine_T99U.MacroKey;

                    if (!macroNamelist_T99U.Contains(p.macroName))
                    {
                        macroNamelist_T99U.Add(p.macroName);
                        if (macroNamelist_T99U.Count > 1)
                            totalMacro += 1;

                        SetMacroKeyIndex_T99U(totalMacro, p.macroName);
                    }

                    //get the index of macroName
                    int macroIndex = macroNamelist_T99U.IndexOf(p.macroName);


                    aKeyRData[0] = (byte)Struct_T99U.FWDefine_T99U.FunctionKey.MacroKey;
                    aKeyRData[1] = 1;
                    aKeyRData[2] = (byte)macroIndex;
                    aKeyRData[3] = 0;
                }

                else
                {
                    aKeyRData[0] = (byte)Struct_T99U.FWDefine_T99U.FunctionKey.DefaultKey;
                    aKeyRData[1] = 0;
                    aKeyRData[2] = 0;
                    aKeyRData[3] = 0;

                }

                // A code missing from FwKeyAssignKey gives -1, and the first write throws
                // IndexOutOfRangeException.
                int seq = Array.IndexOf(Struct_T99U.FWDefine_T99U.FwKeyAssignKey, BtnFWCode[i]);

                allKeys[seq * 4] = aKeyRData[0];
                allKeys[seq * 4 + 1] = aKeyRData[1];
                allKeys[seq * 4 + 2] = aKeyRData[2];
                allKeys[seq * 4 + 3] = aKeyRData[3];



            }

            // The buffer is stored in the driver before SetKeyMatrix_T99U writes it.
            detecHid.m_hidInfo[1].m_UsbDriver.m_fwProfileInfo_T99U.SetData(allKeys);
            //Write to HID
            ret |= detecHid.m_hidInfo[1].m_UsbDriver.SetKeyMatrix_T99U();


            return ret;
        }

        /// <summary>
        /// Same packing as the MQ0U5 macro: byte 1 is always 1, steps with zero delay are dropped,
        /// and delays go high byte first. Lookups use VKtoFWCode only, and the buffer goes to slot
        /// 1.
        /// </summary>
        private bool SetMacroKeyIndex_T99U(int Index, string macroName)
        {
            bool ret = false;

            Struct_T99U.MacroDocument_T99U doc = new Struct_T99U.MacroDocument_T99U();
            doc.FullFilePathName = Struct_T99U.StructDefine_T99U.MacroPath + useData_T99U.CurProfileName + "\\" + macroName + ".xml";

            byte[] allMacro = new byte[Struct_T99U.FWDefine_T99U.MACRO_MAX_CONTENT];
            ArrayList list = doc.OutputToArrayList();

            byte count = (byte)list.Count;
            int seq = 0;
            byte fw_code = 0;
            foreach (Struct_T99U.MacroStep step in list)
            {
                byte updown = step.IsKeyUp ? (byte)0xFF : (byte)0x7F;

                //map 0 is not a valid key
                if (step.map != 0)
                {
                    byte vk_code = Convert.ToByte(step.map);
                    if (vk_code == 253)
                        fw_code = 88;
                    else
                        fw_code = VKtoFWCode[vk_code];
                }

                if (step.wDelay != 0)
                {
                    allMacro[2 + 2 * seq] = updown;
                    allMacro[2 + 2 * seq + 1] = fw_code;
                    allMacro[2 + 2 * seq + 2] = HIGHBYTE((ushort)step.wDelay);
                    allMacro[2 + 2 * seq + 3] = LOWBYTE((ushort)step.wDelay);
                    seq++;
                    seq++;
                }
            }

            allMacro[0] = 0;
            allMacro[1] = 0x01;



            for (int i = 0; i < 6; i++)
                allMacro[250 + i] = 0;

            detecHid.m_hidInfo[1].m_UsbDriver.SetMacroKey_T99U(allMacro, (byte)Index);

            return ret;
        }
        /// <summary>
        /// true is sent as 1 and false as 0, to slot 1.
        /// </summary>
        public bool SetMacroRecordNotice_T99U(bool bstate)
        {
            bool ret = false;

            ret |= detecHid.m_hidInfo[1].m_UsbDriver.SetMacroRecordNotice_T99U(Convert.ToByte(bstate));

            return ret;
        }

        /// <summary>
        /// Passes straight through to slot 1's driver.
        /// </summary>
        public bool SetProfileNotice_T99U()
        {
            bool ret = false;

            ret |= detecHid.m_hidInfo[1].m_UsbDriver.SetProfileNotice_T99U();

            return ret;
        }

        /// <summary>
        /// The T95U always lives in slot 0; every T95U method here targets it directly.
        /// </summary>
        public bool SetDefault()
        {
            bool ret = false;

            ret |= detecHid.m_hidInfo[0].m_UsbDriver.SetDefault();

            return ret;
        }
        /// <summary>
        /// Each flag becomes 0 or 1, and all six go in one call to slot 0.
        /// </summary>
        public bool SetKbMode(Struct_T95U.SettingData_T95U settingData)
        {
            bool ret = false;

            byte gamemode = Convert.ToByte(settingData.bGamemode);
            byte lockWin = Convert.ToByte(settingData.bLockWin);
            byte lockLShift = Convert.ToByte(settingData.bLockLShift);
            byte lockTab = Convert.ToByte(settingData.bLockTab);
            byte lockApp = Convert.ToByte(settingData.bLockApp);
            byte lockAlt = Convert.ToByte(settingData.bLockAlt);

            ret |= detecHid.m_hidInfo[0].m_UsbDriver.SetKbMode(gamemode,
                                                               lockWin, lockLShift, lockTab, lockApp, lockAlt);

            return ret;
        }
        /// <summary>
        /// Same rule as the T99U: 0 minutes sends enable 0, any other value enable 1 with that many
        /// minutes.
        /// </summary>
        public bool SetLedSleep(Struct_T95U.SettingData_T95U settingData)
        {
            bool ret = false;

            byte min = (byte)settingData.sleepMin;
            byte enable = 0x01;
            if (min == 0)
                enable = 0x00;

            ret |= detecHid.m_hidInfo[0].m_UsbDriver.SetLedSleep(enable, min);

            return ret;
        }

        /// <summary>
        /// Same conversion as SetLed_T99U, sent to slot 0: names map to firmware enums, tempo is
        /// reversed and brightness is iBrightness / 25.
        /// </summary>
        public bool SetLed(Struct_T95U.LightingData_T95U lightData)
        {
            bool ret = false;
            byte effcolorType = 0, effMode = 0, effTempo = 0;
            if (lightData.effColorType == Struct_T95U.LightingData_T95U.EffectColorType.PerKey)
            {
                // Same per-key rule as T99U: mode DIY (0x33), with colour type and tempo at 0.
                effMode = (byte)Struct_T95U.FWDefine_T95U.EffectMode.DIY;
            }
            else
            {
                effcolorType = (byte)(Struct_T95U.FWDefine_T95U.EffectType)Enum.Parse(typeof(Struct_T95U.FWDefine_T95U.EffectType), lightData.effColorType.ToString());
                effMode = (byte)(Struct_T95U.FWDefine_T95U.EffectMode)Enum.Parse(typeof(Struct_T95U.FWDefine_T95U.EffectMode), lightData.effMode.ToString());
                effTempo = (byte)(4 - (lightData.iTempo - 1));
            }
            byte bright = (byte)(lightData.iBrightness / 25);

            ret |= detecHid.m_hidInfo[0].m_UsbDriver.SetColorType(effMode, bright, effTempo, effcolorType);

            return ret;
        }

        /// <summary>
        /// One colour from the colour circle at iSelColor, alpha dropped.
        /// </summary>
        public bool SetLedColor(Struct_T95U.LightingData_T95U lightData)
        {
            bool ret = false;

            Color color = lightData.CircleColor[lightData.iSelColor];
            ret |= detecHid.m_hidInfo[0].m_UsbDriver.SetColor(color.R, color.G, color.B);

            return ret;
        }

        /// <summary>
        /// Chooses the key table by device version. When Get_Device_Version succeeds and the
        /// version's high byte is 0x33, KEY_NUM_US and BtnFWCode_us are used; otherwise KEY_NUM and
        /// BtnFWCode are used, so 0x3302 picks the _us tables. Each entry is 0, R, G, B at the
        /// index of the button's firmware code in FwLEDKey. A missing code gives -1 and throws.
        /// </summary>
        public bool SetPerKeyColor(Struct_T95U.LightingData_T95U lightData)
        {
            bool ret = false;

            byte[] allLEDColors = new byte[Struct_T95U.FWPerKeyInfo_T95U.SIZE];
            int version = 0;
            bool isUsLayout = false;

            // A failed version read leaves isUsLayout false, so the default table is used.
            if (HID_Tool.Get_Device_Version(T95U_VID, T95U_PID, ref version))
            {
                if (version >> 8 == 0x33)
                    isUsLayout = true;
            }

            int numOfKeys;
            byte[] fwCodes;
            if (isUsLayout)
            {
                numOfKeys = Struct_T95U.StructDefine_T95U.KEY_NUM_US;
                fwCodes = BtnFWCode_us;
            }
            else
            {
                numOfKeys = Struct_T95U.StructDefine_T95U.KEY_NUM;
                fwCodes = BtnFWCode;
            }

            for (int i = 0; i < numOfKeys; i++)
            {
                Color colorButton = lightData.btnKeyColor[i];

                int seq = Array.IndexOf(Struct_T95U.FWDefine_T95U.FwLEDKey, fwCodes[i]);

                allLEDColors[seq * 4] = 0;
                allLEDColors[seq * 4 + 1] = colorButton.R;
                allLEDColors[seq * 4 + 2] = colorButton.G;
                allLEDColors[seq * 4 + 3] = colorButton.B;
            }

            //Write to HID
            detecHid.m_hidInfo[0].m_UsbDriver.m_fwPerKeyInfo_T95U.SetData(allLEDColors);
            ret |= detecHid.m_hidInfo[0].m_UsbDriver.SetPerKeyColor();

            return ret;
        }
        /// <summary>
        /// Plain-flag overload: true sends 1 and false 0. The profile and key-assignment handlers
        /// use it to switch the LED around other writes.
        /// </summary>
        public bool SetLedPower(bool bopen)
        {
            bool ret = false;

            ret |= detecHid.m_hidInfo[0].m_UsbDriver.SetLedPower(Convert.ToByte(bopen));

            return ret;
        }
        /// <summary>
        /// Profile overload: sends 0 while bDisableLed is set, 1 otherwise.
        /// </summary>
        public bool SetLedPower(Struct_T95U.LightingData_T95U lightData)
        {
            bool ret = false;

            byte enable = 1;
            if (lightData.bDisableLed)
                enable = 0;

            ret |= detecHid.m_hidInfo[0].m_UsbDriver.SetLedPower(enable);

            return ret;
        }
        /// <summary>
        /// The same version test as SetPerKeyColor picks the button count, the VK table and the
        /// per-button codes together, so key lookups and slot positions come from one layout. The
        /// result of Get_Device_Version is ignored here. On failure version stays 0, 0 &gt;&gt; 8
        /// is 0, and the default tables are used. A VK code missing from the chosen table throws
        /// KeyNotFoundException.
        /// </summary>
        public bool SetKeyAssign(Struct_T95U.StructDefine_T95U.BtnKey[] btnKeys)
        {
            bool ret = false;

            Struct_T95U.StructDefine_T95U.BtnKey key = null;
            int totalMacro = 0;
            int version = 0;
            int numOfKeys;
            byte[] allKeys = new byte[Struct_T95U.FWProfileInfo_T95U.SIZE];
            // One array serves the whole loop. Each branch rewrites all four bytes, except a media
            // key whose func matches no case, which keeps the previous button's entry.
            byte[] aKeyRData = new byte[4];

            macroNamelist = new List<string>();

            // Read once per call, before the loop, so every button uses the same layout choice.
            HID_Tool.Get_Device_Version(T95U_VID, T95U_PID, ref version);

            byte[] fwCodes;
            Dictionary<Int32, Byte> vkToFw;
            if (version >> 8 == 0x33)
            {
                numOfKeys = Struct_T95U.StructDefine_T95U.KEY_NUM_US;
                vkToFw = VKtoFWCode_us;
                fwCodes = BtnFWCode_us;
            }
            else
            {
                numOfKeys = Struct_T95U.StructDefine_T95U.KEY_NUM;
                vkToFw = VKtoFWCode;
                fwCodes = BtnFWCode;
            }

            for (int i = 0; i < numOfKeys; i++)
            {
                key = btnKeys[i];
                if (key is Struct_T95U.StructDefine_T95U.KeyboardKey)
                {
                    Struct_T95U.StructDefine_T95U.KeyboardKey p = key as Struct_T95U.StructDefine_T95U.KeyboardKey;
                    byte fw_code = 0;
                    byte vk_code = Convert.ToByte(p.map);
                    if (vk_code != 0)
                    {
                        if (vk_code == 253)
                            fw_code = 88;
                        else
                            fw_code = vkToFw[vk_code];
                    }

                    aKeyRData[0] = (byte)Struct_T95U.FWDefine_T95U.FunctionKey.KeyboardKey;
                    aKeyRData[1] = 0;
                    aKeyRData[2] = fw_code;
                    aKeyRData[3] = 0;
                }
                else if (key is Struct_T95U.StructDefine_T95U.MultimediaKey)
                {
                    Struct_T95U.StructDefine_T95U.MultimediaKey p = key as Struct_T95U.StructDefine_T95U.MultimediaKey;
                    switch (p.func)
                    {
                        case ((int)Struct_T95U.StructDefine_T95U.MultimediaKey.FuncTypes.VolumeUp):
                            aKeyRData[0] = (byte)Struct_T95U.FWDefine_T95U.FunctionKey.MediaKey;
                            aKeyRData[1] = 0;
                            aKeyRData[2] = (byte)Struct_T95U.FWDefine_T95U.BtnKey.VolumeUP;
                            aKeyRData[3] = 0;

                            break;
                        case ((int)Struct_T95U.StructDefine_T95U.MultimediaKey.FuncTypes.VolumeDown):
                            aKeyRData[0] = (byte)Struct_T95U.FWDefine_T95U.FunctionKey.MediaKey;
                            aKeyRData[1] = 0;
                            aKeyRData[2] = (byte)Struct_T95U.FWDefine_T95U.BtnKey.VolumeDown;
                            aKeyRData[3] = 0;

                            break;
                        case ((int)Struct_T95U.StructDefine_T95U.MultimediaKey.FuncTypes.VolumeMute):
                            aKeyRData[0] = (byte)Struct_T95U.FWDefine_T95U.FunctionKey.MediaKey;
                            aKeyRData[1] = 0;
                            aKeyRData[2] = (byte)Struct_T95U.FWDefine_T95U.BtnKey.MuteVolume;
                            aKeyRData[3] = 0;

                            break;
                        case ((int)Struct_T95U.StructDefine_T95U.MultimediaKey.FuncTypes.PlayPause):
                            aKeyRData[0] = (byte)Struct_T95U.FWDefine_T95U.FunctionKey.MediaKey;
                            aKeyRData[1] = 0;
                            aKeyRData[2] = (byte)Struct_T95U.FWDefine_T95U.BtnKey.PlayPause;
                            aKeyRData[3] = 0;

                            break;
                        case ((int)Struct_T95U.StructDefine_T95U.MultimediaKey.FuncTypes.PreviosTrack):
                            aKeyRData[0] = (byte)Struct_T95U.FWDefine_T95U.FunctionKey.MediaKey;
                            aKeyRData[1] = 0;
                            aKeyRData[2] = (byte)Struct_T95U.FWDefine_T95U.BtnKey.PreviousTrack;
                            aKeyRData[3] = 0;

                            break;
                        case ((int)Struct_T95U.StructDefine_T95U.MultimediaKey.FuncTypes.NextTrack):
                            aKeyRData[0] = (byte)Struct_T95U.FWDefine_T95U.FunctionKey.MediaKey;
                            aKeyRData[1] = 0;
                            aKeyRData[2] = (byte)Struct_T95U.FWDefine_T95U.BtnKey.NextTrack;
                            aKeyRData[3] = 0;

                            break;
                        case ((int)Struct_T95U.StructDefine_T95U.MultimediaKey.FuncTypes.Stop):
                            aKeyRData[0] = (byte)Struct_T95U.FWDefine_T95U.FunctionKey.MediaKey;
                            aKeyRData[1] = 0;
                            aKeyRData[2] = (byte)Struct_T95U.FWDefine_T95U.BtnKey.Stop;
                            aKeyRData[3] = 0;

                            break;
                    }
                }
                else if (key is Struct_T95U.StructDefine_T95U.MacroKey)
                {
                    Struct_T95U.StructDefine_T95U.MacroKey p = key as Struct_T95U.StructDefine_T95U.MacroKey;

                    if (!macroNamelist.Contains(p.macroName))
                    {
                        macroNamelist.Add(p.macroName);
                        if (macroNamelist.Count > 1)
                            totalMacro += 1;

                        SetMacroKeyIndex(totalMacro, p.macroName);
                    }

                    //get the index of macroName
                    int macroIndex = macroNamelist.IndexOf(p.macroName);

                    aKeyRData[0] = (byte)Struct_T95U.FWDefine_T95U.FunctionKey.MacroKey;
                    aKeyRData[1] = 1;
                    aKeyRData[2] = (byte)macroIndex;
                    aKeyRData[3] = 0;
                }
                else
                {
                    aKeyRData[0] = (byte)Struct_T95U.FWDefine_T95U.FunctionKey.DefaultKey;
                    aKeyRData[1] = 0;
                    aKeyRData[2] = 0;
                    aKeyRData[3] = 0;
                }

                // The position is the index of the button's firmware code in FwKeyAssignKey. A
                // code missing there gives -1, and the write throws IndexOutOfRangeException.
                int seq = Array.IndexOf(Struct_T95U.FWDefine_T95U.FwKeyAssignKey, fwCodes[i]);

                allKeys[seq * 4] = aKeyRData[0];
                allKeys[seq * 4 + 1] = aKeyRData[1];
                allKeys[seq * 4 + 2] = aKeyRData[2];
                allKeys[seq * 4 + 3] = aKeyRData[3];
            }

            // Bytes 20 to 23, firmware slot 5, are set to 0xFF after the loop, so they override
            // whatever button the loop placed there.
            allKeys[20] = 0xFF;
            allKeys[21] = 0xFF;
            allKeys[22] = 0xFF;
            allKeys[23] = 0xFF;

            // The buffer is stored in the driver before SetKeyMatrix writes it, so this order must
            // stay.
            detecHid.m_hidInfo[0].m_UsbDriver.m_fwProfileInfo_T95U.SetData(allKeys);
            //Write to HID
            ret |= detecHid.m_hidInfo[0].m_UsbDriver.SetKeyMatrix();

            return ret;
        }

        /// <summary>
        /// Packs the macro like the other devices' versions: byte 1 always 1, four bytes per step
        /// with a non-zero delay, and delays high byte first. It reads the T95U version once per
        /// call, even for an empty macro, so each step's key uses VKtoFWCode_us when the high byte
        /// is 0x33. A failed read leaves version 0 and the default table.
        /// </summary>
        private bool SetMacroKeyIndex(int Index, string macroName)
        {
            bool ret = false;

            Struct_T95U.MacroDocument_T95U doc = new Struct_T95U.MacroDocument_T95U();
            doc.FullFilePathName = Struct_T95U.StructDefine_T95U.MacroPath + useData_T95U.CurProfileName + "\\" + macroName + ".xml";

            byte[] allMacro = new byte[Struct_T95U.FWDefine_T95U.MACRO_MAX_CONTENT];
            ArrayList list = doc.OutputToArrayList();

            int seq = 0;
            int version = 0;
            byte fw_code = 0;

            // The result is ignored; version only changes if the read fills it.
            HID_Tool.Get_Device_Version(T95U_VID, T95U_PID, ref version);

            foreach (Struct_T95U.MacroStep step in list)
            {
                byte updown = step.IsKeyUp ? (byte)0xFF : (byte)0x7F;

                if (step.map != 0)
                {
                    byte vk_code = Convert.ToByte(step.map);
                    // VK 253 is sent as 88 in both layouts, before the table is chosen.
                    if (vk_code == 253)
                        fw_code = 88;
                    else if (version >> 8 == 0x33)
                        fw_code = VKtoFWCode_us[vk_code];
                    else
                        fw_code = VKtoFWCode[vk_code];
                }

                if (step.wDelay != 0)
                {
                    allMacro[2 + 2 * seq] = updown;
                    allMacro[2 + 2 * seq + 1] = fw_code;
                    allMacro[2 + 2 * seq + 2] = HIGHBYTE((ushort)step.wDelay);
                    allMacro[2 + 2 * seq + 3] = LOWBYTE((ushort)step.wDelay);
                    seq++;
                    seq++;
                }
            }

            allMacro[0] = 0;
            allMacro[1] = 0x01;

            for (int i = 0; i < 6; i++)
                allMacro[250 + i] = 0;

            detecHid.m_hidInfo[0].m_UsbDriver.SetMacroKey(allMacro, (byte)Index);

            return ret;
        }
        /// <summary>
        /// true is sent as 1 and false as 0, to slot 0.
        /// </summary>
        public bool SetMacroRecordNotice(bool bstate)
        {
            bool ret = false;

            ret |= detecHid.m_hidInfo[0].m_UsbDriver.SetMacroRecordNotice(Convert.ToByte(bstate));

            return ret;
        }

        /// <summary>
        /// Passes straight through to slot 0's driver.
        /// </summary>
        public bool SetProfileNotice()
        {
            bool ret = false;

            ret |= detecHid.m_hidInfo[0].m_UsbDriver.SetProfileNotice();

            return ret;
        }

        /// <summary>
        /// Keeps the low eight bits, so 0x1234 gives 0x34. The DPI and sniper fields send this byte
        /// first.
        /// </summary>
        public static byte LOWBYTE(ushort value)
        {
            return (byte)(value & 0xFF);
        }

        /// <summary>
        /// Shifts out the low eight bits, so 0x1234 gives 0x12. Macro delays send this byte first.
        /// </summary>
        public static byte HIGHBYTE(ushort value)
        {
            return (byte)(value >> 8);
        }

    }
}
