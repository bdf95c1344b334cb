/*
 * Drives USB HID devices from a Windows Forms control. OpenUSBDriver does three things with the
 * native HidDevice layer. It registers the vendor id, product id and usage pairs from
 * m_pDevContent, hooks a per-model read callback and hands over this control's window handle. The
 * layer then posts WM_DEVICEMSG notifications, and WndProc turns them into entries in the shared
 * m_devList and into m_bOpen. Each sender checks m_bOpen, finds the native id of its first usage
 * pair with GetDeviceID and writes a nine-byte feature report. So SetDeviceContent must run before
 * OpenUSBDriver, and commands go out only after the open notification has arrived.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Framewrok.Tools;
using System.Threading;

namespace Framewrok.Hid
{
    [System.ComponentModel.DesignerCategory("code")]
    public partial class UsbDriver : ContainerControl
    {

        /// <summary>
        /// Describes the device this instance drives: vendor and product ids, UsageDevice_Num usage
        /// pairs in UsageDevice, and the DeviceID that picks the read callback and is passed to
        /// every native call. OpenUSBDriver and every sender dereference it without a null check,
        /// so SetDeviceContent has to be called first.
        /// </summary>
        public DeviceContent m_pDevContent;


        /* Drive */

        private UsbDriver[] g_pUSBDriver = new UsbDriver[Commdefines.DEVICE_NUM];
        /// <summary>
        /// Delegate registered with the native layer as the read callback for this DeviceID;
        /// OpenUSBDriver replaces it on each open.
        /// </summary>
        private HidDevice.CallBack eventCallBack = null;
        /// <summary>
        /// Normal GCHandle on eventCallBack, so the garbage collector keeps the delegate alive
        /// while native code can still call it. It is freed before a later open allocates a new
        /// one, and in the finalizer.
        /// </summary>
        private GCHandle gch;
        /// <summary>
        /// One-shot save timer for MQ0G3 colours. OpenUSBDriver sets AutoReset to false,
        /// SetColor_MQ0G3 restarts it on every live colour change, and Tick_Save_MQ0G3 runs when it
        /// elapses. System.Timers.Timer raises Elapsed on a thread-pool thread when no
        /// SynchronizingObject is set.
        /// </summary>
        public System.Timers.Timer Timer_Save_MQ0G3 = new System.Timers.Timer();
        /// <summary>
        /// Every sender in the class resets this event before it sends its report.
        /// </summary>
        private AutoResetEvent m_msgEvent = new AutoResetEvent(false);
        /// <summary>
        /// Set true by WndProc when an open notification arrives for a qualifying interface, and
        /// false on any close notification; OpenUSBDriver itself never sets it. Senders return
        /// early while it is false.
        /// </summary>
        private bool m_bOpen = false;
        /// <summary>
        /// Static, so every UsbDriver instance shares one list of the DEVICE_STATE records the
        /// native layer reported open. WndProc adds and removes entries, and GetDeviceID searches
        /// it.
        /// </summary>
        internal static List<HidDevice.DEVICE_STATE> m_devList = new List<HidDevice.DEVICE_STATE>();

        // Open/Close
        public event EventHandler OnDeviceChange;
        /// <summary>
        /// Mirrors m_bOpen, which follows the open and close notifications rather than the return
        /// value of OpenUSBDriver.
        /// </summary>
        public bool IsOpen
        {
            get { return m_bOpen; }
        }

        /// <summary>
        /// Releases the GCHandle when a callback delegate was ever created; the finalizer makes no
        /// native close call.
        /// </summary>
        ~UsbDriver()
        {
            if (eventCallBack != null)
                gch.Free();
        }

        /// <summary>
        /// The steps run in a fixed order: capture filter, then read callback, then open. The
        /// native layer therefore knows which device to look for and where to deliver reports
        /// before it starts. If m_bOpen is already set, the earlier open of the same DeviceID is
        /// closed first. The method returns false only when HidDevice_Open returns 0; m_bOpen turns
        /// true later, when WndProc sees the open notification.
        /// </summary>
        public bool OpenUSBDriver()
        {
            if (m_bOpen) HidDevice.HidDevice_Close((UInt32)m_pDevContent.DeviceID);
            System.Text.StringBuilder strVersion = new System.Text.StringBuilder(128);

            float fVersion = HidDevice.HidDevice_Version(strVersion);
            HidDevice.CAPTURE_HID_DEVICE devDevice = new HidDevice.CAPTURE_HID_DEVICE();
            // The array has MAX_USAGE_DEVICE slots and the loop below fills UsageDevice_Num of
            // them, so a count above MAX_USAGE_DEVICE raises IndexOutOfRangeException.
            devDevice.UsageDevice = new HidDevice.USAGE_DEVICE[HidDevice.MAX_USAGE_DEVICE];

            int nCHID = Marshal.SizeOf(typeof(HidDevice.CAPTURE_HID_DEVICE));

            devDevice.ProductID = m_pDevContent.ProductID;
            devDevice.VendorID = m_pDevContent.VendorID;
            devDevice.DeviceNumber = m_pDevContent.UsageDevice_Num;

            // Copies each usage page and usage pair. For example, a DeviceContent with two pairs
            // fills slots 0 and 1 and leaves the remaining slots zero.
            for (int i = 0; i < devDevice.DeviceNumber; i++)
            {
                devDevice.UsageDevice[i].UsagePage = m_pDevContent.UsageDevice[i].UsagePage;
                devDevice.UsageDevice[i].Usage = m_pDevContent.UsageDevice[i].Usage;
            }
            // Registers the vendor, product and usage filter under this DeviceID; the callback and
            // open calls below use the same id.
            HidDevice.HidDevice_SetCaptureDevice(ref devDevice, (UInt32)m_pDevContent.DeviceID);
            // Releases the handle from a previous open before eventCallBack is replaced, so
            // repeated opens do not keep earlier delegates alive.
            if (eventCallBack != null)
                gch.Free();

            // Stores this instance in the slot for its DeviceID; the numeric DeviceID must be
            // below Commdefines.DEVICE_NUM or this line throws.
            g_pUSBDriver[(int)m_pDevContent.DeviceID] = this;
            // Chooses the read handler by model. Both T95U ids share ProcessCallBack_T95U, and the
            // USB and dongle MQ0G3 ids share ProcessCallBack_MQ0G3. Any other DeviceID leaves
            // eventCallBack as it was.
            if (m_pDevContent.DeviceID == DeviceID.DEVICE_T95U)
            {
                eventCallBack = new HidDevice.CallBack(ProcessCallBack_T95U);
            }
            else if (m_pDevContent.DeviceID == DeviceID.DEVICE_T95U_B)
            {
                eventCallBack = new HidDevice.CallBack(ProcessCallBack_T95U);
            }
            else if (m_pDevContent.DeviceID == DeviceID.DEVICE_T99U)
            {
                eventCallBack = new HidDevice.CallBack(ProcessCallBack_T99U);
            }
            else if (m_pDevContent.DeviceID == DeviceID.DEVICE_FLX900)
            {
                eventCallBack = new HidDevice.CallBack(ProcessCallBack_FLX900);
            }
            else if (m_pDevContent.DeviceID == DeviceID.DEVICE_MQ0U5)
            {
                eventCallBack = new HidDevice.CallBack(ProcessCallBack_MQ0U5);
            }
            else if (m_pDevContent.DeviceID == DeviceID.DEVICE_MQ0G3_USB ||
                     m_pDevContent.DeviceID == DeviceID.DEVICE_MQ0G3_DONGLE)
            {
                eventCallBack = new HidDevice.CallBack(ProcessCallBack_MQ0G3);

                // Removing the handler before adding it keeps exactly one subscription however
                // many times OpenUSBDriver runs.
                Timer_Save_MQ0G3.Elapsed -= new System.Timers.ElapsedEventHandler(Tick_Save_MQ0G3);
                Timer_Save_MQ0G3.Elapsed += new System.Timers.ElapsedEventHandler(Tick_Save_MQ0G3);
                // With AutoReset false, each Start produces a single Elapsed, so one burst of
                // colour changes leads to one save.
                Timer_Save_MQ0G3.AutoReset = false;

            }


            // Keeps the chosen delegate reachable while native code holds only a function pointer
            // to it.
            gch = GCHandle.Alloc(eventCallBack);
            HidDevice.HidDevice_SetReadCallBack(eventCallBack, (UInt32)m_pDevContent.DeviceID);
            // WM_DEVICEMSG must match the message number that WndProc checks. Reading Handle also
            // creates the window handle if it does not exist yet.
            int nError = HidDevice.HidDevice_Open(Handle, HidDevice.WM_DEVICEMSG, (UInt32)m_pDevContent.DeviceID);

            // HidDevice_Open signals failure with 0; any other value counts as success.
            if (nError == 0) return false;
            return true;
        }
        /// <summary>
        /// Stores the reference itself, so later changes made through the same DeviceContent object
        /// are seen by this driver.
        /// </summary>
        public void SetDeviceContent(DeviceContent devContent)
        {
            m_pDevContent = devContent;
        }
        /// <summary>
        /// Linear search of the shared m_devList for the first entry whose usage, usage page,
        /// product id and vendor id all match; it returns that entry's native ID. With no match it
        /// returns 0, and the senders pass that on unchanged. An entry can itself have ID 0, since
        /// WndProc accepts such IDs, so 0 alone does not mean not found.
        /// </summary>
        private UInt32 GetDeviceID(UInt32 Usage, UInt32 UsagePage, UInt32 Pid, UInt32 Vid)
        {
            UInt32 locDeviceid = 0;
            for (int i = 0; i < m_devList.Count; i++)
            {
                if (m_devList[i].Usage == Usage &&
                    m_devList[i].UsagePage == UsagePage &&
                    m_devList[i].PID == Pid &&
                    m_devList[i].VID == Vid)
                {
                    locDeviceid = m_devList[i].ID;
                    break;
                }
            }

            return locDeviceid;
        }
        /// <summary>
        /// Returns true when the feature write fails, and also true without sending while m_bOpen
        /// is false, so callers see the same value for both cases. FLX900 takes the colour twice,
        /// in bytes 2 to 4 and 5 to 7. Every other model takes it once in bytes 4 to 6, with bytes
        /// 2, 3 and 7 zero.
        /// </summary>
        public bool SetLedSyncColor(byte byR, byte byG, byte byB)
        {
            if (!m_bOpen) return true;

            bool bResult = false;
            Byte[] hData = new Byte[1024];
            if (m_pDevContent.DeviceID == DeviceID.DEVICE_FLX900)
            {
                hData[1] = (Byte)CmdFun_T2.CmdByte_FW.FW_CMD_BYTE_LED_COLOR_SET;
                hData[2] = byR;
                hData[3] = byG;
                hData[4] = byB;
                hData[5] = byR;
                hData[6] = byG;
                hData[7] = byB;
            }
            else
            {
                hData[1] = (Byte)CmdFun_T2.CmdByte_FW.FW_CMD_BYTE_LED_COLOR_SET;
                hData[2] = 0x00;
                hData[3] = 0x00;
                hData[4] = byR;
                hData[5] = byG;
                hData[6] = byB;
                hData[7] = 0x00;
            }

            // Byte 8 makes bytes 1 to 8 sum to 0xFF modulo 256. If bytes 1 to 7 sum to 304, then
            // 255 - 304 = -49, and the cast keeps the low byte 207 (0xCF); 304 + 207 = 511 =
            // 0x1FF. Byte 0 stays zero and is not counted.
            Byte checkSum = (byte)((255 - (hData[1] + hData[2] + hData[3] + hData[4] + hData[5] + hData[6] + hData[7])));
            hData[8] = checkSum;

            // Only the first usage pair is used to find the native id; any further pairs in
            // UsageDevice play no part in sending.
            UInt32 dwDeviceID = GetDeviceID(m_pDevContent.UsageDevice[0].Usage,
                                           m_pDevContent.UsageDevice[0].UsagePage,
                                           m_pDevContent.ProductID,
                                           m_pDevContent.VendorID);
            // The call's result is negated, so bResult becomes true only when HidDevice_SetFeature
            // returns false. Nine bytes go out: byte 0 and the eight command bytes.
            bResult |= !HidDevice.HidDevice_SetFeature(dwDeviceID                           // Handle
                                                    , hData                          // Report
                                                    , 9                             // ReportLength
                                                    , (UInt32)m_pDevContent.DeviceID  // ID
                                                    );

            // A 10 ms pause before returning, taken whether or not the write succeeded.
            Thread.Sleep(10);

            return bResult;
        }
        /// <summary>
        /// Same return convention as SetLedSyncColor. byTime is split by HidProcess.HIGHBYTE into
        /// byte 6 and by LOWBYTE into byte 7, the opposite order from SetLedSyncData. Byte 8 goes
        /// out as 0 rather than a checksum.
        /// </summary>
        public bool SetLedSync(byte byEffect, byte byLight, UInt16 byTime)
        {
            if (!m_bOpen) return true;

            bool bResult = false;
            Byte[] hData = new Byte[1024];

            hData[1] = (Byte)CmdFun_T2.CmdByte_FW.FW_CMD_BYTE_SYNC_SET;
            hData[2] = byEffect;
            hData[3] = byLight;
            hData[4] = 0x00;
            hData[5] = 0x00;
            hData[6] = HidProcess.HIGHBYTE(byTime);
            hData[7] = HidProcess.LOWBYTE(byTime);
            hData[8] = 0x00;


            UInt32 dwDeviceID = GetDeviceID(m_pDevContent.UsageDevice[0].Usage,
                                           m_pDevContent.UsageDevice[0].UsagePage,
                                           m_pDevContent.ProductID,
                                           m_pDevContent.VendorID);
            bResult |= !HidDevice.HidDevice_SetFeature(dwDeviceID                           // Handle
                                                    , hData                          // Report
                                                    , 9                             // ReportLength
                                                    , (UInt32)m_pDevContent.DeviceID  // ID
                                                    );

            Thread.Sleep(10);

            return bResult;
        }
        /// <summary>
        /// byCurTime is cut to its low 16 bits before it is split, so 70000 becomes 4464 (70000 -
        /// 65536). Both times go out low part first: LOWBYTE into bytes 4 and 6, HIGHBYTE into 5
        /// and 7. The effect goes in byte 3, and byte 8 is 0. This sender returns straight after
        /// the write, with no pause.
        /// </summary>
        public bool SetLedSyncData(byte byEffect, UInt32 byCurTime, UInt16 byCycleTime)
        {
            if (!m_bOpen) return true;

            bool bResult = false;
            Byte[] hData = new Byte[1024];

            hData[1] = (Byte)CmdFun_T2.CmdByte_FW.FW_CMD_BYTE_SYNC_DATA_SET;
            hData[2] = 0x00;
            hData[3] = byEffect;
            hData[4] = HidProcess.LOWBYTE((UInt16)byCurTime);
            hData[5] = HidProcess.HIGHBYTE((UInt16)byCurTime);
            hData[6] = HidProcess.LOWBYTE(byCycleTime);
            hData[7] = HidProcess.HIGHBYTE(byCycleTime);
            hData[8] = 0x00;


            UInt32 dwDeviceID = GetDeviceID(m_pDevContent.UsageDevice[0].Usage,
                                           m_pDevContent.UsageDevice[0].UsagePage,
                                           m_pDevContent.ProductID,
                                           m_pDevContent.VendorID);
            bResult |= !HidDevice.HidDevice_SetFeature(dwDeviceID                           // Handle
                                                    , hData                          // Report
                                                    , 9                             // ReportLength
                                                    , (UInt32)m_pDevContent.DeviceID  // ID
                                                    );

            return bResult;

        }



        #region WndProc Message
        /// <summary>
        /// Handles the device notifications the native layer posts to this control's handle. Every
        /// message, handled or not, is passed to base.WndProc at the end, so normal control
        /// processing continues.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == HidDevice.WM_DEVICEMSG)
            {
                if (m.WParam.ToInt32() == HidDevice.DEVICE_MSG)
                {
                    // LParam points to a DEVICE_STATE, which Marshal.PtrToStructure copies into a
                    // managed value before any field is read.
                    HidDevice.DEVICE_STATE devstate = (
                        HidDevice.DEVICE_STATE)Marshal.PtrToStructure(m.LParam, typeof(HidDevice.DEVICE_STATE));
                    if (devstate.bOpen == HidDevice.MONITOROPEN)
                    {
                        System.Diagnostics.Debug.WriteLine(string.Format(
                            "MONITOROPEN: ID={0} Vid=0x{1:x} Pid=0x{2:x} Usage=0x{3:x} Page=0x{4:x} DevNum={5}",
                            devstate.ID, devstate.VID, devstate.PID, devstate.Usage, devstate.UsagePage, m_devList.Count));

                        // Every opened interface is recorded, even when another interface of the
                        // same device is already listed; GetDeviceID finds senders' targets among
                        // these records.
                        m_devList.Add(devstate);

                        // Only IDs that are multiples of UsageDevice_Num mark the device open.
                        // With UsageDevice_Num 2, IDs 0 and 2 raise m_bOpen and notify the UI,
                        // while ID 1 is only recorded in the list.
                        if ((devstate.ID % m_pDevContent.UsageDevice_Num) == 0)
                        {
                            if (m_devList.Count > 0)
                            {
                                m_bOpen = true;
                                // Convert.ToInt16(true) is 1, so the UI receives 1 together with
                                // the numeric DeviceID.
                                FormFrame.RunHIDMessage((UInt32)CmdFun.CmdID_HidToUI.UM_HID_CONTROL_INFO, Convert.ToInt16(m_bOpen), (int)m_pDevContent.DeviceID);
                                // Subscribers receive this control as sender and null as the event
                                // arguments.
                                if (OnDeviceChange != null)
                                    OnDeviceChange(this, null);
                            }
                        }
                    }
                    else if (devstate.bOpen == HidDevice.MONITORCLOSE)
                    {
                        // Removes every entry with the same ID, PID and VID, whatever its usage.
                        // The ii-- after RemoveAt keeps the element that shifts into the freed
                        // slot from being skipped. With entries A, B, C where A and B match: A is
                        // removed at index 0, ii becomes -1 and then 0, and B, now at index 0, is
                        // checked and removed too.
                        for (int ii = 0; ii < m_devList.Count; ii++)
                        {
                            var dev = m_devList[ii];
                            if (dev.ID == devstate.ID &&
                                dev.PID == devstate.PID &&
                                dev.VID == devstate.VID)
                            {
                                m_devList.RemoveAt(ii--);
                            }
                        }
                        /* UPDATE UI INFO */

                        System.Diagnostics.Debug.WriteLine(
                            string.Format("MONITORCLOSE: dwDeviceID={0} VID=0x{1:x} PID=0x{2:x} Usage=0x{3:x} Page=0x{4:x} DevNum={5}"
                            , devstate.ID, devstate.VID, devstate.PID, devstate.Usage, devstate.UsagePage, m_devList.Count));

                        // Any close notification clears m_bOpen, even when other entries for the
                        // same device are still in m_devList.
                        m_bOpen = false;

                        // With m_pDevContent set, the UI is told 0, the value Convert.ToInt16
                        // gives for false; the event below is raised either way.
                        if (m_pDevContent != null)
                            FormFrame.RunHIDMessage((UInt32)CmdFun.CmdID_HidToUI.UM_HID_CONTROL_INFO, Convert.ToInt16(m_bOpen), (int)m_pDevContent.DeviceID);
                        if (OnDeviceChange != null)
                            OnDeviceChange(this, null);
                    }
                }
            }

            base.WndProc(ref m);
        }
        #endregion

    }

}
