/*
 * Handles the MQ0G3 model, reached over USB or through a dongle. ProcessCallBack_MQ0G3 sorts
 * incoming reports into four kinds: acknowledgements that clear m_busy_MQ0G3, lighting or DPI
 * state written into the current profile file, key-matrix results, and battery reports. Most
 * senders first ask GetDeviceConnect_MQ0G3 whether the link is up, and many retry their feature
 * write up to 40 times at 250 ms intervals. SetColor_MQ0G3 and Tick_Save_MQ0G3 share save_R,
 * save_G, save_B and Timer_Save_MQ0G3, so a colour is written with the save flag one second after
 * the last change.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Diagnostics;
using System.Threading;
using Framewrok.Tools;
using Framewrok.Hid.Struct_MQ0G3;

namespace Framewrok.Hid
{
    public partial class UsbDriver : ContainerControl
    {
        /// <summary>
        /// Key-matrix settings that SetKeyMatrix_MQ0G3 serialises with OutData; callers fill it
        /// before calling.
        /// </summary>
        public FWProfileInfo_MQ0G3  m_fwProfileInfo_MQ0G3 = new FWProfileInfo_MQ0G3();
        /// <summary>
        /// Working copy of the current profile; the lighting and DPI branches of
        /// ProcessCallBack_MQ0G3 reload, edit and save it.
        /// </summary>
        private ProfileData_MQ0G3   m_profileData_MQ0G3  = new ProfileData_MQ0G3();
        /// <summary>
        /// Supplies CurProfileName, reloaded before each profile file path is built.
        /// </summary>
        private UseData_MQ0G3       useData_MQ0G3 = new UseData_MQ0G3();

        /// <summary>
        /// Extra pause in milliseconds, taken mainly after commands sent to the dongle variant; it
        /// is public, so callers can change it.
        /// </summary>
        public int   CMD_DELAY_MQ0G3 = 100;

        /// <summary>
        /// Lets callers poll whether an acknowledged command is still outstanding.
        /// </summary>
        public bool IsBusy_MQ0G3
        {
            get { return m_busy_MQ0G3; }
        }

        /// <summary>
        /// Raised by SetDefault_MQ0G3, SetMacroKey_MQ0G3 and SetKeyMatrix_MQ0G3 before they send.
        /// Only ProcessCallBack_MQ0G3 clears it, when the matching acknowledgement arrives. The
        /// senders poll it with sleeps, so it is written and read on different threads.
        /// </summary>
        private bool m_busy_MQ0G3 = false;
       /// <summary>
       /// Colour held for the delayed save. SetColor_MQ0G3 stores it when it arms Timer_Save_MQ0G3,
       /// and Tick_Save_MQ0G3 sends it with save flag 1.
       /// </summary>
       private Byte save_R = 0;
        private Byte save_G = 0;
        private Byte save_B = 0;
        /// <summary>
        /// The branches below tell reports apart by bytes 0 and 1 and are tried in order; the first
        /// that matches handles the report. The DPI branch reads bytes 2 to 10, so such reports
        /// must be at least 11 bytes long, and lighting reports at least 7.
        /// </summary>
        internal void ProcessCallBack_MQ0G3(int ID, IntPtr pBuffer, int Length)
        {

            // Copies the report out of native memory before anything inspects it.
            Byte[] tmpData = new Byte[Length];
            System.Runtime.InteropServices.Marshal.Copy(pBuffer, tmpData, 0, Length);

            System.Diagnostics.Debug.WriteLine("ID:" + Convert.ToString(ID) +
                ",pBuffer=" + Convert.ToString(pBuffer)+
                "Length=" + Convert.ToString(Length));

            String str = " USB IN => ";
            // Logs at most 11 bytes, enough to show a whole DPI report.
            int ioutMaxLen = (Length < 11) ? Length : 11;
            for (int i = 0; i < ioutMaxLen; i++)
            {
                str = str + "0x" + Convert.ToString(tmpData[i], 16) + " ";
            }

            Debug.WriteLine(str);
            // Acknowledgement: a SET report that names one of the four long-running functions and
            // carries 0xff in byte 3 clears the busy flag their senders wait on. The same report
            // with another value in byte 3 falls through to the branches below.
            if (tmpData[0] == (Byte)FWDefine_MQ0G3.CmdByte.FW_CMD_BYTE_SET &&
                (tmpData[1] == (Byte)FWDefine_MQ0G3.ProFunByte.FW_PS_BYTE_DEFAULT || 
                            tmpData[1] == (Byte)FWDefine_MQ0G3.ProFunByte.FW_PS_BYTE_KEY_MARTIX_SETTING ||
                            tmpData[1] == (Byte)FWDefine_MQ0G3.ProFunByte.FW_PS_BYTE_MACRO_SETTING ||
                            tmpData[1] == (Byte)FWDefine_MQ0G3.ProFunByte.FW_PS_BYTE_DPI_SETTING ) &&
                            tmpData[3] == 0xff)
            {
                // Only the flag changes here; the waiting sender notices it on its next poll.
                m_busy_MQ0G3 = false;
            }
            else if (tmpData[0] == (Byte)FWDefine_MQ0G3.CmdByte.FW_CMD_BYTE_ENTER && 
                tmpData[1] >= 0xff&&
                tmpData[2] >= 0xff)
            {
                // Bytes 3 to 6 carry brightness level, colour index, effect and tempo as changed
                // on the device itself.
                Byte iBri = tmpData[3];
                Byte icolor = tmpData[4];
                Byte iEffect = tmpData[5];
                Byte iTempo = tmpData[6];
                
                // Loads the profile that is current now and edits it, so the change lands in that
                // profile's XML file.
                useData_MQ0G3.Load();
                m_profileData_MQ0G3.FullFilePathName = StructDefine_MQ0G3.ProfilePath + useData_MQ0G3.CurProfileName + ".xml";
                m_profileData_MQ0G3.LoadProfile();
                
                // Level times 25: level 2 is stored as 50.
                m_profileData_MQ0G3.lightData.iBrightness = iBri * 25;


                bool isOneCol = false;
                Color colVal = new Color();
                // Named colour indexes map to fixed RGB triples; Orange, for example, becomes
                // (255, 165, 0). Custom asks the device for its colour with GetColor_MQ0G3, a
                // feature write and read made from inside this callback. Any other index keeps the
                // colour already stored at iSelColor.
                switch ((FWDefine_MQ0G3.ColorType)icolor)
                {
                    case FWDefine_MQ0G3.ColorType.Red:


                        isOneCol = true;
                        colVal = Color.FromArgb(0xff, 0x00, 0x00);
                        break;
                    case FWDefine_MQ0G3.ColorType.Orange:

                        isOneCol = true;
                        colVal = Color.FromArgb(0xff, 0xa5, 0x00);
                        break;
                    case FWDefine_MQ0G3.ColorType.Yellow:

                        isOneCol = true;
                        colVal = Color.FromArgb(0xff, 0xff, 0x00);
                        break;
                    case FWDefine_MQ0G3.ColorType.Green:

                        isOneCol = true;
                        colVal = Color.FromArgb(0x00, 0xff, 0x00);
                        break;
                    case FWDefine_MQ0G3.ColorType.Aquamarine:

                        isOneCol = true;
                        colVal = Color.FromArgb(0x00, 0x7f, 0xff);
                        break;
                    case FWDefine_MQ0G3.ColorType.Bule:

                        isOneCol = true;
                        colVal = Color.FromArgb(0x00, 0x00, 0xff);
                        break;
                    case FWDefine_MQ0G3.ColorType.Violet:

                        isOneCol = true;
                        colVal = Color.FromArgb(0x8b, 0x00, 0xff);
                        break;
                    case FWDefine_MQ0G3.ColorType.White:

                        isOneCol = true;
                        colVal = Color.FromArgb(0xff, 0xff, 0xff);
                        break;
                    case FWDefine_MQ0G3.ColorType.Custom:


                        isOneCol = true;
                        colVal = GetColor_MQ0G3();
                        break;
                    default:

                        isOneCol = true;
                        // An unknown index writes the stored colour back unchanged.
                        colVal = m_profileData_MQ0G3.lightData.CircleColor[m_profileData_MQ0G3.lightData.iSelColor];
                        break;
                }
                // The chosen colour becomes both the selected circle colour and the rectangle
                // colour.
                m_profileData_MQ0G3.lightData.CircleColor[m_profileData_MQ0G3.lightData.iSelColor] = colVal;
                m_profileData_MQ0G3.lightData.RectColor = colVal;
                

                // Every case of the colour switch, default included, sets isOneCol, so OneColor is
                // what this branch stores.
                if (isOneCol)
                    m_profileData_MQ0G3.lightData.effColorType = LightingData_MQ0G3.EffectColorType.OneColor;
                else
                    m_profileData_MQ0G3.lightData.effColorType = LightingData_MQ0G3.EffectColorType.Rainbow;

                LightingData_MQ0G3.EffectModeKind ieffMode = LightingData_MQ0G3.EffectModeKind.Static;
                // Only Static, Breathing and Neon have cases; any other effect value, LedOff
                // included, leaves the mode at Static.
                switch ((FWDefine_MQ0G3.EffectMode)iEffect)
                {
                    case FWDefine_MQ0G3.EffectMode.Static:
                        ieffMode = LightingData_MQ0G3.EffectModeKind.Static;
                        break;
                    case FWDefine_MQ0G3.EffectMode.Breathing:
                        ieffMode = LightingData_MQ0G3.EffectModeKind.Breathing;
                        break;
                    case FWDefine_MQ0G3.EffectMode.Neon:
                        ieffMode = LightingData_MQ0G3.EffectModeKind.Neon;
                        break;
                }
                m_profileData_MQ0G3.lightData.effMode = ieffMode;

                // Inverted as on FLX900: device tempo 2 is stored as 3, and values above 5 give
                // negative tempos.
                m_profileData_MQ0G3.lightData.iTempo = 5 - iTempo;

                //LEDEnable
                if (iEffect==(int)FWDefine_MQ0G3.EffectMode.LedOff)
                    m_profileData_MQ0G3.lightData.bDisableLed = true;
                else
                    m_profileData_MQ0G3.lightData.bDisableLed = false;

                // Saved before the UI message, so the values are on disk when the message goes
                // out.
                m_profileData_MQ0G3.Save();
                FormFrame.RunUIMessage((UInt32)CmdFun_MQ0G3.CmdID_HidToUI.UM_FW_SET_ENTER_INFO, 0, 0, "MQ0G3");


            }
            else if (tmpData[0] == (Byte)FWDefine_MQ0G3.CmdByte.FW_CMD_BYTE_ENTER &&
                tmpData[1] == (Byte)FWDefine_MQ0G3.CmdByte.FW_CMD_BYTE_GET)
            {
                // DPI state: byte 2 is the current stage and byte 3 the stage count, and bytes 4
                // to 10 hold one code for each of seven stages.
                Byte iCur = tmpData[2];
                Byte iMax = tmpData[3];

                useData_MQ0G3.Load();
                m_profileData_MQ0G3.FullFilePathName = StructDefine_MQ0G3.ProfilePath + useData_MQ0G3.CurProfileName + ".xml";
                m_profileData_MQ0G3.LoadProfile();

                // Both bytes are stored as they arrive, 0 to 255, without range checks.
                m_profileData_MQ0G3.settingData.iCurDPI = iCur;
                m_profileData_MQ0G3.settingData.iMaxStage = iMax;

                // Seven stages are always read, whatever iMax says.
                for(int i = 0; i<7; i++)
                {
                    Byte bVal = tmpData[4 + i];
                    // Each code is looked up in the FWDefine_MQ0G3.DPIValue table and stored as
                    // (position + 1) * 100, so a code at position 7 gives 800. A code not in the
                    // table makes IndexOf return -1, and that stage is stored as 0.
                    m_profileData_MQ0G3.settingData.iDPIStage[i]= (Array.IndexOf(FWDefine_MQ0G3.DPIValue, bVal) + 1) * 100;
                }

                m_profileData_MQ0G3.Save();
                FormFrame.RunUIMessage((UInt32)CmdFun_MQ0G3.CmdID_HidToUI.UM_FW_SET_MOUSE_INFO, 0, 0, "MQ0G3");
            }
            else if (tmpData[0] == (Byte)FWDefine_MQ0G3.CmdByte.FW_CMD_BYTE_SET &&
                tmpData[1] == (Byte)FWDefine_MQ0G3.ProFunByte.FW_PS_BYTE_KEY_MARTIX)
            {
                // Result of a key-matrix apply: 0 in byte 2 sends UM_FW_SET_APPLY_SUC, and any
                // other value sends UM_FW_SET_APPLY_FIL.
                Byte flg = tmpData[2];
                if (flg == 0)
                    FormFrame.RunUIMessage((UInt32)CmdFun_MQ0G3.CmdID_HidToUI.UM_FW_SET_APPLY_SUC, 0, 0, "MQ0G3");
                else
                    FormFrame.RunUIMessage((UInt32)CmdFun_MQ0G3.CmdID_HidToUI.UM_FW_SET_APPLY_FIL, 0, 0, "MQ0G3");
            }


            else if (tmpData[0] == (Byte)FWDefine_MQ0G3.CmdByte.FW_CMD_BYTE_SET &&
            tmpData[1] == (Byte)FWDefine_MQ0G3.ProFunByte.FW_PS_BYTE_GET)
            {

                // Byte 2 goes to the UI as the first number of UM_FW_BATTERY_RESULT.
                int icur = tmpData[2];
                UInt16 volt_mv = Convert.ToUInt16(tmpData[3] | (tmpData[4] << 8));
                FormFrame.RunUIMessage((UInt32)CmdFun_MQ0G3.CmdID_HidToUI.UM_FW_BATTERY_RESULT, icur, 0, "MQ0G3");
            }
        }

        /* Drive */

        //Default
        public bool SetDefault_MQ0G3()
        {
            // Sends the default command, then waits for the acknowledgement. It returns false once
            // a write goes through. It returns true when closed, when the link is down, when all
            // 40 writes fail, or when the link drops between tries.
            if (!m_bOpen) return true;
            // For the dongle variant this is a live query of the link; for the USB variant it is
            // true whenever the driver is open.
            if (!GetDeviceConnect_MQ0G3()) return true;

            int ii;
            bool bResult = false;
            byte[] hData = new byte[1024];

            // Raised before sending, so a quick acknowledgement clears it after this line rather
            // than being overwritten by it.
            m_busy_MQ0G3 = true;

            hData[1] = (Byte)FWDefine_MQ0G3.ProFunByte.FW_PS_BYTE_DEFAULT;
            hData[2] = 0xff;
            hData[3] = 0x00;
            hData[4] = 0x00;
            hData[5] = 0x00;
            hData[6] = 0x00;
            hData[7] = 0x00;

            m_msgEvent.Reset();
            // & 0xFF keeps the low byte, which the byte cast keeps anyway; the value equals the
            // checksum of the other senders.
            Byte checkSum = (byte)((255 - (hData[1] + hData[2] + hData[3] + hData[4] + hData[5] + hData[6] + hData[7])) & 0xFF);
            hData[8] = checkSum;

            // The native id is looked up once and reused for every try.
            UInt32 dwDeviceID = GetDeviceID(m_pDevContent.UsageDevice[0].Usage,
                                            m_pDevContent.UsageDevice[0].UsagePage,
                                            m_pDevContent.ProductID,
                                            m_pDevContent.VendorID);
            // Up to 40 tries 250 ms apart, about 10 s in all. A successful write ends the loop
            // with bResult false. After a failure the loop pauses, then checks the link again and
            // returns true at once if the dongle reports it down.
            for (ii = 0; ii < 40; ii++)
            {
                bResult = false;
                bResult |= !HidDevice.HidDevice_SetFeature(dwDeviceID
                                                        , hData
                                                        , 9
                                                        , (UInt32)m_pDevContent.DeviceID);
                if (bResult == false)
                {
                    break;
                }
                Thread.Sleep(250);
                if (!GetDeviceConnect_MQ0G3()) return true;
            }

            // Waits up to 100 × 50 ms = 5 s for ProcessCallBack_MQ0G3 to clear the flag. Whether
            // the wait timed out does not affect the return value, which comes from the write
            // alone.
            for (ii = 0; ii < 100; ii++)
            {
                if (!m_busy_MQ0G3)
                {
                    break;
                }
                Thread.Sleep(50);
            }

            // The dongle variant gets an extra CMD_DELAY_MQ0G3 pause before returning; the USB
            // variant returns at once.
            if (m_pDevContent.DeviceID == DeviceID.DEVICE_MQ0G3_DONGLE)
                Thread.Sleep(CMD_DELAY_MQ0G3);
            return bResult;

        }

        //SetReportRate
        public bool SetReportRate_MQ0G3(byte byrate)
        {
            // byrate goes in byte 2 and bytes 3 to 7 are all 1, so the checksum is 255 minus
            // (command byte + byrate + 5), cut to a byte. Uses the 40-try retry of
            // SetDefault_MQ0G3 but waits for no acknowledgement.
            if (!m_bOpen) return true;
            if (!GetDeviceConnect_MQ0G3()) return true;

            bool bResult = false;
            Byte[] hData = new Byte[1024];

            hData[1] = (Byte)FWDefine_MQ0G3.ProFunByte.FW_PS_BYTE_RR_SET;
            hData[2] = byrate;
            hData[3] = 0x01;
            hData[4] = 0x01;
            hData[5] = 0x01;
            hData[6] = 0x01;
            hData[7] = 0x01;

            m_msgEvent.Reset();
            Byte checkSum = (byte)((255 - (hData[1] + hData[2] + hData[3] + hData[4] + hData[5] + hData[6] + hData[7])));
            hData[8] = checkSum;

            UInt32 dwDeviceID = GetDeviceID(m_pDevContent.UsageDevice[0].Usage,
                                             m_pDevContent.UsageDevice[0].UsagePage,
                                             m_pDevContent.ProductID,
                                             m_pDevContent.VendorID);

            // bResult is cleared at the top of each try, so after the loop it reflects only the
            // latest write.
            for (int i = 0; i < 40; i++)
            {
                bResult = false;
                bResult |= !HidDevice.HidDevice_SetFeature(dwDeviceID                           // Handle
                                                        , hData                          // Report
                                                        , 9                             // ReportLength
                                                        , (UInt32)m_pDevContent.DeviceID  // ID
                                                        );

                if (bResult == false)
                {
                    break;
                }
                Thread.Sleep(250);
                // Link loss during the retries returns true, the same value as a failed write.
                if (!GetDeviceConnect_MQ0G3()) return true;
            }
            if (m_pDevContent.DeviceID == DeviceID.DEVICE_MQ0G3_DONGLE)
                Thread.Sleep(CMD_DELAY_MQ0G3);
            return bResult;
        }

        //SetLiftCutOff
        public bool SetLiftCutOff_MQ0G3(byte bysetting)
        {
            // Same layout as the report-rate command, with bysetting in byte 2, and the same
            // retry, link checks and dongle pause.
            if (!m_bOpen) return true;
            if (!GetDeviceConnect_MQ0G3()) return true;

            bool bResult = false;
            Byte[] hData = new Byte[1024];

            hData[1] = (Byte)FWDefine_MQ0G3.ProFunByte.FW_PS_BYTE_LOD;
            hData[2] = bysetting;
            hData[3] = 0x01;
            hData[4] = 0x01;
            hData[5] = 0x01;
            hData[6] = 0x01;
            hData[7] = 0x01;

            m_msgEvent.Reset();
            Byte checkSum = (byte)((255 - (hData[1] + hData[2] + hData[3] + hData[4] + hData[5] + hData[6] + hData[7])));
            hData[8] = checkSum;

            UInt32 dwDeviceID = GetDeviceID(m_pDevContent.UsageDevice[0].Usage,
                                             m_pDevContent.UsageDevice[0].UsagePage,
                                             m_pDevContent.ProductID,
                                             m_pDevContent.VendorID);

            for (int i = 0; i < 40; i++)
            {
                bResult = false;

                bResult |= !HidDevice.HidDevice_SetFeature(dwDeviceID                           // Handle
                                                        , hData                          // Report
                                                        , 9                             // ReportLength
                                                        , (UInt32)m_pDevContent.DeviceID  // ID
                                                        );

                if (bResult == false)
                {
                    break;
                }
                Thread.Sleep(250);
                if (!GetDeviceConnect_MQ0G3()) return true;
            }
            if (m_pDevContent.DeviceID == DeviceID.DEVICE_MQ0G3_DONGLE)
                Thread.Sleep(CMD_DELAY_MQ0G3);
            return bResult;
        }

        //SetDPI
        public bool SetDPI_MQ0G3(Byte byCur, Byte byMax, byte[] bydpi)
        {
            // Two-step transfer. A header with byCur in byte 3 and byMax in byte 4 goes out with
            // the usual retry. After a fixed pause, the stage table in bydpi follows as one
            // 64-byte write.
            if (!m_bOpen) return true;
            if (!GetDeviceConnect_MQ0G3()) return true;

            bool bResult = false;
            Byte[] hData = new Byte[1024];

            hData[1] = (Byte)FWDefine_MQ0G3.ProFunByte.FW_PS_BYTE_DPI_SETTING;
            hData[2] = 0x01;// dpi type 1:dpi,2:dpi_x,3:dpi_y
            hData[3] = byCur;
            hData[4] = byMax;
            hData[5] = 0x01;
            hData[6] = 0x01;
            hData[7] = 0x01;


            m_msgEvent.Reset();
            Byte checkSum = (byte)((255 - (hData[1] + hData[2] + hData[3] + hData[4] + hData[5] + hData[6] + hData[7])) & 0xFF);
            hData[8] = checkSum;

            UInt32 dwDeviceID = GetDeviceID(m_pDevContent.UsageDevice[0].Usage,
                                             m_pDevContent.UsageDevice[0].UsagePage,
                                             m_pDevContent.ProductID,
                                             m_pDevContent.VendorID);

            for (int i = 0; i < 40; i++)
            {
                bResult = false;


                bResult |= !HidDevice.HidDevice_SetFeature(dwDeviceID                             // Handle
                                                        , hData                            // Report
                                                        , 9                               // ReportLength
                                                        , (UInt32)m_pDevContent.DeviceID    // ID
                                                        );
                if (bResult == false)
                {
                    break;
                }
                Thread.Sleep(250);
                if (!GetDeviceConnect_MQ0G3()) return true;
            }

            // A fixed 100 ms separates header and table, for both USB and dongle.
            Thread.Sleep(100);

            // bydpi is copied into a zeroed 64-byte buffer. A 20-byte table is padded with 44
            // zeros, and a table longer than 64 bytes makes Array.Copy throw ArgumentException.
            byte[] tmpData = new byte[64];
            Array.Copy(bydpi, 0, tmpData, 0, bydpi.Length);


            // The table write's result is ORed into the header's, so the method returns false only
            // when the last header try and the table write both succeed.
            bResult |= !HidDevice.HidDevice_Write(dwDeviceID                           // Handle
                                                    , tmpData                          // Report
                                                    , 64                              // ReportLength
                                                    , (UInt32)m_pDevContent.DeviceID  // ID
                                                    );
            if (m_pDevContent.DeviceID == DeviceID.DEVICE_MQ0G3_DONGLE)
                Thread.Sleep(CMD_DELAY_MQ0G3);
            return bResult;
        }


        //Enable
        public bool SetLedPower_MQ0G3(byte byEnable, byte byAlert)
        {
            // Sends the SLEEP command with byEnable in byte 2 and byAlert in byte 3, using the
            // 40-try retry and the dongle pause.
            if (!m_bOpen) return true;
            if (!GetDeviceConnect_MQ0G3()) return true;

            bool bResult = false;
            Byte[] hData = new Byte[1024];

            hData[1] = (Byte)FWDefine_MQ0G3.ProFunByte.FW_PS_BYTE_SLEEP;
            hData[2] = byEnable;
            hData[3] = byAlert;
            hData[4] = 0x00;
            hData[5] = 0x00;
            hData[6] = 0x00;
            hData[7] = 0x00;

            m_msgEvent.Reset();
            Byte checkSum = (byte)((255 - (hData[1] + hData[2] + hData[3] + hData[4] + hData[5] + hData[6] + hData[7])));
            hData[8] = checkSum;

            UInt32 dwDeviceID = GetDeviceID(m_pDevContent.UsageDevice[0].Usage,
                                             m_pDevContent.UsageDevice[0].UsagePage,
                                             m_pDevContent.ProductID,
                                             m_pDevContent.VendorID);

            for (int i = 0; i < 40; i++)
            {
                bResult = false;
                bResult |= !HidDevice.HidDevice_SetFeature(dwDeviceID                           // Handle
                                                         , hData                          // Report
                                                         , 9                             // ReportLength
                                                         , (UInt32)m_pDevContent.DeviceID  // ID
                                                         );
                if (bResult == false)
                {
                    break;
                }
                Thread.Sleep(250);
                if (!GetDeviceConnect_MQ0G3()) return true;
            }
            if (m_pDevContent.DeviceID == DeviceID.DEVICE_MQ0G3_DONGLE)
                Thread.Sleep(CMD_DELAY_MQ0G3);
            return bResult;
        }

        //SetColorType
        public bool SetColorType_MQ0G3(byte byEffect, byte byLight, byte bySpeed, byte byType)
        {
            // Byte 2 holds byEffect, 3 byType, 4 byLight and 5 bySpeed, with byte 6 fixed at 0 and
            // byte 7 at 1; unlike FLX900 there is no direction argument.
            if (!m_bOpen) return true;
            if (!GetDeviceConnect_MQ0G3()) return true;

            bool bResult = false;
            Byte[] hData = new Byte[1024];

            hData[1] = (Byte)FWDefine_MQ0G3.ProFunByte.FW_PS_BYTE_LED_SETTING;
            hData[2] = byEffect;
            hData[3] = byType;
            hData[4] = byLight;
            hData[5] = bySpeed;
            hData[6] = 0;
            hData[7] = 1;

            m_msgEvent.Reset();
            Byte checkSum = (byte)((255 - (hData[1] + hData[2] + hData[3] + hData[4] + hData[5] + hData[6] + hData[7])));
            hData[8] = checkSum;

            UInt32 dwDeviceID = GetDeviceID(m_pDevContent.UsageDevice[0].Usage,
                                             m_pDevContent.UsageDevice[0].UsagePage,
                                             m_pDevContent.ProductID,
                                             m_pDevContent.VendorID);

            for (int i = 0; i < 40; i++)
            {
                bResult = false;
                bResult |= !HidDevice.HidDevice_SetFeature(dwDeviceID                           // Handle
                                                        , hData                          // Report
                                                        , 9                             // ReportLength
                                                        , (UInt32)m_pDevContent.DeviceID  // ID
                                                        );
                if (bResult == false)
                {
                    break;
                }
                Thread.Sleep(250);
                if (!GetDeviceConnect_MQ0G3()) return true;
            }
            if (m_pDevContent.DeviceID == DeviceID.DEVICE_MQ0G3_DONGLE)
                Thread.Sleep(CMD_DELAY_MQ0G3);
            return bResult;
        }

        /// <summary>
        /// Has two modes. With save_flg 0, a live change, it reads the colour the device reports
        /// and skips the write if it already matches. Otherwise it sends the colour with byte 7 = 0
        /// and arms Timer_Save_MQ0G3 for one second. With save_flg 1, the value Tick_Save_MQ0G3
        /// passes, it sends at once with byte 7 = 1. Each live call restarts the countdown, so for
        /// calls at 0, 0.4 and 0.8 s one save goes out at about 1.8 s, carrying the last colour.
        /// </summary>
        public bool SetColor_MQ0G3(Byte byR, Byte byG, Byte byB,Byte save_flg=0)
        {
            if (!m_bOpen) return true;
            // Whether a save was waiting is recorded before the timer is stopped, so the
            // unchanged-colour path below can re-arm it.
            bool bSavePending = Timer_Save_MQ0G3.Enabled;
            Timer_Save_MQ0G3.Stop();
            // When the dongle link is down the method returns here, and the timer stays stopped.
            if (!GetDeviceConnect_MQ0G3()) return true;

            bool bResult = false;
            Byte[] hData = new Byte[1024];

            m_msgEvent.Reset();
            UInt32 dwDeviceID = GetDeviceID(m_pDevContent.UsageDevice[0].Usage,
                                             m_pDevContent.UsageDevice[0].UsagePage,
                                             m_pDevContent.ProductID,
                                             m_pDevContent.VendorID);
            
            // Live changes read the current colour first. The request's payload is all zero, so
            // 255 minus the command byte equals the full checksum.
            if(save_flg == 0) {
                hData[1] = (Byte)FWDefine_MQ0G3.ProFunByte.FW_PS_BYTE_RGB_GET;

                hData[2] = 0;
                hData[3] = 0;
                hData[4] = 0;
                hData[5] = 0;
                hData[6] = 0;
                hData[7] = 0;

                hData[8] = (byte)(255 - hData[1]);
                bResult |= !HidDevice.HidDevice_SetFeature(dwDeviceID                           // Handle
                                                        , hData                          // Report
                                                        , 9                             // ReportLength
                                                        , (UInt32)m_pDevContent.DeviceID  // ID
                                                        );

                if (bResult == false)
                {
                    // The read runs only after a successful request. Bytes 4 to 6 of the reply are
                    // compared, the same bytes GetColor_MQ0G3 turns into a Color.
                    bResult |= !HidDevice.HidDevice_GetFeature(dwDeviceID                           // Handle
                                                        , hData                          // Report
                                                        , 9                             // ReportLength
                                                        , (UInt32)m_pDevContent.DeviceID  // ID
                                                        );
                    // If the device already shows this colour, the method returns without writing;
                    // a save still pending for it is armed again.
                    if (byR == hData[4] && byG == hData[5] && byB == hData[6])
                    {
                        if (bSavePending) Timer_Save_MQ0G3.Start();
                        // Reached only after both calls succeeded, so this returns false.
                        return bResult;
                    }
                }
                // The save goes out 1000 ms after the last live change that reached this line.
                Timer_Save_MQ0G3.Interval = 1000;
                // The colour is stored before the timer starts, so the tick sends this call's
                // colour.
                save_R = byR;
                save_G = byG;
                save_B = byB;
                Timer_Save_MQ0G3.Start();
                // On the dongle, the pause falls between the colour read and the write.
                if (m_pDevContent.DeviceID == DeviceID.DEVICE_MQ0G3_DONGLE)
                    Thread.Sleep(CMD_DELAY_MQ0G3);
            }
            // Bytes 1 to 8 are all rebuilt here, so nothing left by the colour read reaches the
            // command.
            hData[1] = (Byte)FWDefine_MQ0G3.ProFunByte.FW_PS_BYTE_RGB_SETTING;
            hData[2] = 0x00;
            hData[3] = 0x00;
            hData[4] = byR;
            hData[5] = byG;
            hData[6] = byB;
            hData[7] = save_flg;  //nonvolatile  1，else 0

            Byte checkSum = (byte)((255 - (hData[1] + hData[2] + hData[3] + hData[4] + hData[5] + hData[6] + hData[7])) & 0xFF);
            hData[8] = checkSum;

            // Same 40-try retry as the other senders, for live and saved writes alike.
            for (int i = 0; i < 40; i++)
            {
                bResult = false;
                bResult |= !HidDevice.HidDevice_SetFeature(dwDeviceID                           // Handle
                                                        , hData                          // Report
                                                        , 9                             // ReportLength
                                                        , (UInt32)m_pDevContent.DeviceID  // ID
                                                        );
                if (bResult == false)
                {
                    break;
                }
                Thread.Sleep(250);
                // Link loss returns true; a save timer started above keeps running.
                if (!GetDeviceConnect_MQ0G3()) return true;
            }
            if (m_pDevContent.DeviceID == DeviceID.DEVICE_MQ0G3_DONGLE)
                Thread.Sleep(CMD_DELAY_MQ0G3);
            return bResult;

        }
        /// <summary>
        /// Elapsed handler for Timer_Save_MQ0G3. It sends the held colour with save flag 1, which
        /// skips the colour read and does not arm the timer again, so one countdown produces one
        /// save. Its EventArgs parameter binds to ElapsedEventHandler through delegate parameter
        /// contravariance.
        /// </summary>
        public void Tick_Save_MQ0G3(object sender, EventArgs e)
        {
            SetColor_MQ0G3(save_R, save_G, save_B, 1);

        }
        //SetMacroRecordNotice
        public bool SetMacroRecordNotice_MQ0G3(byte byState)
        {
            // Sends byState in byte 2 once. The link is checked first, but there is no retry loop.
            if (!m_bOpen) return true;
            if (!GetDeviceConnect_MQ0G3()) return true;

            bool bResult = false;
            Byte[] hData = new Byte[1024];

            hData[1] = (Byte)FWDefine_MQ0G3.ProFunByte.FW_PS_BYTE_MACRO_RECORD;
            hData[2] = byState;
            hData[3] = 0x00;
            hData[4] = 0x00;
            hData[5] = 0x00;
            hData[6] = 0x00;
            hData[7] = 0x00;

            m_msgEvent.Reset();
            Byte checkSum = (byte)((255 - (hData[1] + hData[2] + hData[3] + hData[4] + hData[5] + hData[6] + hData[7])));
            hData[8] = checkSum;

            UInt32 dwDeviceID = GetDeviceID(m_pDevContent.UsageDevice[0].Usage,
                                             m_pDevContent.UsageDevice[0].UsagePage,
                                             m_pDevContent.ProductID,
                                             m_pDevContent.VendorID);

            // One write; a failure is returned but not repeated.
            bResult |= !HidDevice.HidDevice_SetFeature(dwDeviceID                           // Handle
                                                        , hData                          // Report
                                                        , 9                             // ReportLength
                                                        , (UInt32)m_pDevContent.DeviceID  // ID
                                                        );
            if (m_pDevContent.DeviceID == DeviceID.DEVICE_MQ0G3_DONGLE)
                Thread.Sleep(CMD_DELAY_MQ0G3);

            return bResult;
        }

        //SetMacro
        public bool SetMacroKey_MQ0G3(byte[] macroArr, byte byindex)
        {
            // Sends one macro slot: a header naming slot byindex, then four 64-byte writes taken
            // from macroArr. macroArr must hold at least 256 bytes, or Array.Copy throws. The
            // whole sequence is repeated while no acknowledgement arrives, at most three times in
            // all.
            if (!m_bOpen) return true;
            if (!GetDeviceConnect_MQ0G3()) return true;

            int ii;
            bool bResult = false;
            byte[] hData = new byte[1024];

            m_busy_MQ0G3 = true;
            Thread.Sleep(10);
            int reCnt0 = 0;
            // Each pass rebuilds the header, sends it with retries, writes the data and waits, and
            // reCnt0 counts passes that end unacknowledged. Passes one and two continue; the third
            // breaks.
            while (true)
            {
                hData[1] = (Byte)FWDefine_MQ0G3.ProFunByte.FW_PS_BYTE_MACRO_SETTING;
                hData[2] = 0x00;
                // Byte 3 names the slot, and byte 4 (4) matches the four data writes that follow.
                hData[3] = byindex;
                hData[4] = 0x04;
                hData[5] = 0x00;
                hData[6] = 0x00;
                hData[7] = 0x00;

                m_msgEvent.Reset();
                Byte checkSum = (byte)((255 - (hData[1] + hData[2] + hData[3] + hData[4] + hData[5] + hData[6] + hData[7])));
                hData[8] = checkSum;

                UInt32 dwDeviceID = GetDeviceID(m_pDevContent.UsageDevice[0].Usage,
                                                 m_pDevContent.UsageDevice[0].UsagePage,
                                                 m_pDevContent.ProductID,
                                                 m_pDevContent.VendorID);
                for (ii = 0; ii < 40; ii++)
                {
                    bResult = false;

                    bResult |= !HidDevice.HidDevice_SetFeature(dwDeviceID                           // Handle
                                                            , hData                          // Report
                                                            , 9                             // ReportLength
                                                            , (UInt32)m_pDevContent.DeviceID  // ID
                                                            );


                    // Failed tries are logged with their number; a success leaves the loop.
                    if (bResult)
                        Debug.WriteLine("<<< debug " + ii + " >>>  SetReport_11 bError=" + bResult.ToString());
                    else
                    {
                        break;
                    }
                    Thread.Sleep(250);
                    // Link loss returns true at once, leaving m_busy_MQ0G3 raised until an
                    // acknowledgement clears it.
                    if (!GetDeviceConnect_MQ0G3()) return true;
                }

                // The dongle variant waits 100 ms between header and data.
                if (m_pDevContent.DeviceID == DeviceID.DEVICE_MQ0G3_DONGLE)
                    Thread.Sleep(100);

                byte[] tmpData = new byte[64];
                for (ii = 0; ii < 4; ii++)
                {
                    tmpData = new byte[64];
                    // Chunk ii starts at ii * 64: offsets 0, 64, 128 and 192.
                    Array.Copy(macroArr, ii * 64, tmpData, 0, tmpData.Length);

                    // The four writes go out back to back, and their results are ORed in, so one
                    // failed chunk makes the pass fail.
                    bResult |= !HidDevice.HidDevice_Write(dwDeviceID                           // Handle
                                                      , tmpData                          // Report
                                                      , 64                              // ReportLength
                                                      , (UInt32)m_pDevContent.DeviceID  // ID
                                                      );
                }

                // Waits up to 30 × 50 ms = 1.5 s for ProcessCallBack_MQ0G3 to clear the flag.
                for (ii = 0; ii < 30; ii++)
                {
                    if (!m_busy_MQ0G3)
                    {
                        break;
                    }
                    Thread.Sleep(50);
                }
                if (m_busy_MQ0G3)
                {
                    reCnt0++;
                    if (reCnt0 < 3) continue;
                }
                break;
            }
            // Reflects the last pass only, because the header loop clears bResult at each try. A
            // run whose third pass still times out returns the write result all the same.
            return bResult;
        }

        //SetKeyMatrix
        public bool SetKeyMatrix_MQ0G3()
        {
            // Sends m_fwProfileInfo_MQ0G3 as a header whose byte 4 is 1, followed by one 64-byte
            // write of what OutData produced. Like SetMacroKey_MQ0G3, it makes up to three passes
            // while no acknowledgement arrives, but each pass waits up to 4 × 500 ms = 2 s.
            if (!m_bOpen) return true;
            if (!GetDeviceConnect_MQ0G3()) return true;

            int ii;
            bool bResult = false;
            byte[] hData = new byte[1024];

            m_busy_MQ0G3 = true;
            Thread.Sleep(10);
            int reCnt0 = 0;
            while (true)
            {
                hData[1] = (Byte)FWDefine_MQ0G3.ProFunByte.FW_PS_BYTE_KEY_MARTIX_SETTING;
                hData[2] = 0x00;
                hData[3] = 0x00;
                hData[4] = 0x01;
                hData[5] = 0x00;
                hData[6] = 0x00;
                hData[7] = 0x00;

                m_msgEvent.Reset();
                Byte checkSum = (byte)((255 - (hData[1] + hData[2] + hData[3] + hData[4] + hData[5] + hData[6] + hData[7])));
                hData[8] = checkSum;

                UInt32 dwDeviceID = GetDeviceID(m_pDevContent.UsageDevice[0].Usage,
                                                 m_pDevContent.UsageDevice[0].UsagePage,
                                                 m_pDevContent.ProductID,
                                                 m_pDevContent.VendorID);
                for (ii = 0; ii < 40; ii++)
                {
                    bResult = false;

                    bResult |= !HidDevice.HidDevice_SetFeature(dwDeviceID                           // Handle
                                                            , hData                          // Report
                                                            , 9                             // ReportLength
                                                            , (UInt32)m_pDevContent.DeviceID  // ID
                                                            );


                    if (bResult)
                        Debug.WriteLine("<<< debug " + ii + " >>>  SetReport_0D bError=" + bResult.ToString());
                    else
                    {
                        break;
                    }
                    Thread.Sleep(250);
                    if (!GetDeviceConnect_MQ0G3()) return true;
                }

                if (m_pDevContent.DeviceID == DeviceID.DEVICE_MQ0G3_DONGLE)
                    Thread.Sleep(100);

                // Clearing first leaves zeros wherever OutData writes nothing, instead of header
                // bytes from before.
                Array.Clear(hData, 0, hData.Length);
                //reset Keymartix
                m_fwProfileInfo_MQ0G3.OutData(hData);
                byte[] tmpData = new byte[64];

                // Only the first 64 bytes of OutData's output are sent.
                Array.Copy(hData, 0, tmpData, 0, tmpData.Length);
                bResult |= !HidDevice.HidDevice_Write(dwDeviceID                           // Handle
                                                    , tmpData                          // Report
                                                    , 64                              // ReportLength
                                                    , (UInt32)m_pDevContent.DeviceID  // ID
                                                    );
                // A fixed 100 ms pause, then the acknowledgement wait.
                Thread.Sleep(100);
                for (ii = 0; ii < 4; ii++)
                {
                    if (!m_busy_MQ0G3)
                    {
                        break;
                    }
                    Thread.Sleep(500);
                }
                if (m_busy_MQ0G3)
                {
                    reCnt0++;
                    if (reCnt0 < 3) continue;
                }
                break;
            }
            // For the dongle variant the extra pause comes once, after all passes.
            if(m_pDevContent.DeviceID== DeviceID.DEVICE_MQ0G3_DONGLE)
            Thread.Sleep(CMD_DELAY_MQ0G3);
            return bResult;

        }
        //SetAPMode
        public bool SetDeviceAPmode_MQ0G3()
        {
            // Checks the link, writes one request without retry, and returns true when closed,
            // when the link is down or when the write fails.
            if (!m_bOpen) return true;
            if (!GetDeviceConnect_MQ0G3()) return true;

            bool bResult = false;
            Byte[] hData = new Byte[1024];

            hData[1] = (Byte)FWDefine_MQ0G3.ProFunByte.FW_PS_BYTE_AP_CHECK;
            hData[2] = 0x00;
            hData[3] = 0x00;
            hData[4] = 0x00;
            hData[5] = 0x00;
            hData[6] = 0x00;
            hData[7] = 0x00;

            m_msgEvent.Reset();
            Byte checkSum = (byte)((255 - (hData[1] + hData[2] + hData[3] + hData[4] + hData[5] + hData[6] + hData[7])));
            hData[8] = checkSum;


            UInt32 dwDeviceID = GetDeviceID(m_pDevContent.UsageDevice[0].Usage,
                                             m_pDevContent.UsageDevice[0].UsagePage,
                                             m_pDevContent.ProductID,
                                             m_pDevContent.VendorID);
            // Bytes 1 to 8 are rebuilt here, so the report written below is the FW_PS_BYTE_GET
            // request with a zero payload. ProcessCallBack_MQ0G3 handles SET reports carrying that
            // function byte by passing byte 2 to the UI.
            hData[1] = (Byte)FWDefine_MQ0G3.ProFunByte.FW_PS_BYTE_GET;
            hData[2] = 0x00;
            hData[3] = 0x00;
            hData[4] = 0x00;
            hData[5] = 0x00;
            hData[6] = 0x00;
            hData[7] = 0x00;

            checkSum = (byte)((255 - (hData[1] + hData[2] + hData[3] + hData[4] + hData[5] + hData[6] + hData[7])));
            hData[8] = checkSum;

            bResult |= !HidDevice.HidDevice_SetFeature(dwDeviceID                           // Handle
                                                    , hData                          // Report
                                                    , 9                             // ReportLength
                                                    , (UInt32)m_pDevContent.DeviceID  // ID
                                                    );

            if (m_pDevContent.DeviceID == DeviceID.DEVICE_MQ0G3_DONGLE)
                Thread.Sleep(CMD_DELAY_MQ0G3);

            return bResult;
        }


        //set Dongle MACaddress
        public bool SetMACaddress_MQ0G3(byte[] bdata)
        {
            // Copies bdata[0] to bdata[5] into bytes 2 to 7, so bdata needs at least six elements.
            // It sends once and does not check the link first.
            if (!m_bOpen) return true;

            bool bResult = false;
            Byte[] hData = new Byte[1024];

            hData[1] = (Byte)FWDefine_MQ0G3.ProFunByte.FW_PS_BYTE_MAC_DATA_SET;
            hData[2] = bdata[0];
            hData[3] = bdata[1];
            hData[4] = bdata[2];
            hData[5] = bdata[3];
            hData[6] = bdata[4];
            hData[7] = bdata[5];

            m_msgEvent.Reset();
            Byte checkSum = (byte)((255 - (hData[1] + hData[2] + hData[3] + hData[4] + hData[5] + hData[6] + hData[7])) & 0xFF);
            hData[8] = checkSum;

            UInt32 dwDeviceID = GetDeviceID(m_pDevContent.UsageDevice[0].Usage,
                                             m_pDevContent.UsageDevice[0].UsagePage,
                                             m_pDevContent.ProductID,
                                             m_pDevContent.VendorID);
            bResult |= !HidDevice.HidDevice_SetFeature(dwDeviceID                           // Handle
                                                    , hData                          // Report
                                                    , 9                             // ReportLength
                                                    , (UInt32)m_pDevContent.DeviceID  // ID
                                                    );

            if (m_pDevContent.DeviceID == DeviceID.DEVICE_MQ0G3_DONGLE)
                Thread.Sleep(CMD_DELAY_MQ0G3);

            return bResult;

        }

        //SetClearPairingRecode
        public bool SetClearPairingRecode_MQ0G3()
        {
            // Puts a CmdByte value, not a ProFunByte one, in byte 1, with fixed values in bytes 2
            // and 4. It sends once without a link check and always pauses CMD_DELAY_MQ0G3, for
            // either variant.
            if (!m_bOpen) return true;

            bool bResult = false;
            Byte[] hData = new Byte[1024];

            hData[1] = (Byte)FWDefine_MQ0G3.CmdByte.Fw_CMD_BYTE_CLEAR_PAIRING_RECODE;
            hData[2] = 0x01;
            hData[3] = 0x00;
            hData[4] = 0x06;
            hData[5] = 0x00;
            hData[6] = 0x00;
            hData[7] = 0x00;

            m_msgEvent.Reset();
            Byte checkSum = (byte)((255 - (hData[1] + hData[2] + hData[3] + hData[4] + hData[5] + hData[6] + hData[7])));
            hData[8] = checkSum;

            UInt32 dwDeviceID = GetDeviceID(m_pDevContent.UsageDevice[0].Usage,
                                             m_pDevContent.UsageDevice[0].UsagePage,
                                             m_pDevContent.ProductID,
                                             m_pDevContent.VendorID);
            bResult |= !HidDevice.HidDevice_SetFeature(dwDeviceID                           // Handle
                                                    , hData                          // Report
                                                    , 9                             // ReportLength
                                                    , (UInt32)m_pDevContent.DeviceID  // ID
                                                    );

            Thread.Sleep(CMD_DELAY_MQ0G3);

            return bResult;

        }

        // GetAPMode
        public bool GetDeviceAPmode_MQ0G3(ref int balive, ref int bmode, ref int bconn)
        {
            // Writes the AP_CHECK request and reads the reply into the same buffer. balive, bmode
            // and bconn are set from bytes 2, 3 and 4 only when both calls succeed. On failure, or
            // while closed, the caller's values are left as they were and true is returned.
            if (!m_bOpen) return true;

            bool bResult = false;
            Byte[] hData = new Byte[1024];

            hData[1] = (Byte)FWDefine_MQ0G3.ProFunByte.FW_PS_BYTE_AP_CHECK;
            hData[2] = 0x00;
            hData[3] = 0x00;
            hData[4] = 0x00;
            hData[5] = 0x00;
            hData[6] = 0x00;
            hData[7] = 0x00;
            // Bytes 2 to 7 are zero, so 255 minus the command byte is the whole checksum.
            hData[8] = (byte)(255 - hData[1]);


            m_msgEvent.Reset();
            UInt32 dwDeviceID = GetDeviceID(m_pDevContent.UsageDevice[0].Usage,
                                             m_pDevContent.UsageDevice[0].UsagePage,
                                             m_pDevContent.ProductID,
                                             m_pDevContent.VendorID);
            bResult |= !HidDevice.HidDevice_SetFeature(dwDeviceID                           // Handle
                                                    , hData                          // Report
                                                    , 9                             // ReportLength
                                                    , (UInt32)m_pDevContent.DeviceID  // ID
                                                    );
            // The read is attempted only after a successful write.
            if (!bResult)
                bResult |= !HidDevice.HidDevice_GetFeature(dwDeviceID                           // Handle
                                                      , hData                          // Report
                                                      , 9                             // ReportLength
                                                      , (UInt32)m_pDevContent.DeviceID  // ID
                                                      );
            if(!bResult)
            {
                balive = hData[2];
                bmode = hData[3];
                bconn = hData[4];
            }

            return bResult;
        }
        public bool GetDeviceConnect_MQ0G3()
        {
            // Unlike the senders, true here means the link is up. Closed gives false, and the USB
            // variant gives true without asking. The dongle variant returns true only when both
            // calls succeed and byte 4 of the reply is 1, the byte GetDeviceAPmode_MQ0G3 returns
            // as bconn. Senders call it before sending and after each failed try.
            if (!m_bOpen) return false;
            if (m_pDevContent.DeviceID == DeviceID.DEVICE_MQ0G3_USB) return true;

            bool bResult = false;
            Byte[] hData = new Byte[1024];

            hData[1] = (Byte)FWDefine_MQ0G3.ProFunByte.FW_PS_BYTE_AP_CHECK;
            hData[2] = 0x00;
            hData[3] = 0x00;
            hData[4] = 0x00;
            hData[5] = 0x00;
            hData[6] = 0x00;
            hData[7] = 0x00;
            hData[8] = (byte)(255 - hData[1]);


            m_msgEvent.Reset();
            UInt32 dwDeviceID = GetDeviceID(m_pDevContent.UsageDevice[0].Usage,
                                             m_pDevContent.UsageDevice[0].UsagePage,
                                             m_pDevContent.ProductID,
                                             m_pDevContent.VendorID);
            bResult |= !HidDevice.HidDevice_SetFeature(dwDeviceID                           // Handle
                                                    , hData                          // Report
                                                    , 9                             // ReportLength
                                                    , (UInt32)m_pDevContent.DeviceID  // ID
                                                    );
            if (!bResult)
                bResult |= !HidDevice.HidDevice_GetFeature(dwDeviceID                           // Handle
                                                      , hData                          // Report
                                                      , 9                             // ReportLength
                                                      , (UInt32)m_pDevContent.DeviceID  // ID
                                                      );
            if (!bResult)
            {
                // Any other value in byte 4, or a failed call, makes the link count as down.
                if (hData[4] == 1) return true;
            }

            return false;
        }

        //get fw ver
        public int GetFWver_MQ0G3()
        {
            // Returns byte 3 of the reply, or 0 when closed, when the link is down or when either
            // call fails. The read follows the write with no pause, unlike the FLX900 version.
            if (!m_bOpen) return 0;
            if (!GetDeviceConnect_MQ0G3()) return 0;

            bool bResult = false;
            Byte[] hData = new Byte[1024];

            hData[1] = (Byte)FWDefine_MQ0G3.ProFunByte.FW_PS_BYTE_VER_GET;
            hData[2] = 0x00;
            hData[3] = 0x00;
            hData[4] = 0x00;
            hData[5] = 0x00;
            hData[6] = 0x00;
            hData[7] = 0x00;

            m_msgEvent.Reset();
            Byte checkSum = (byte)((255 - (hData[1] + hData[2] + hData[3] + hData[4] + hData[5] + hData[6] + hData[7])));
            hData[8] = checkSum;

            UInt32 dwDeviceID = GetDeviceID(m_pDevContent.UsageDevice[0].Usage,
                                             m_pDevContent.UsageDevice[0].UsagePage,
                                             m_pDevContent.ProductID,
                                             m_pDevContent.VendorID);
            bResult |= !HidDevice.HidDevice_SetFeature(dwDeviceID                           // Handle
                                                    , hData                          // Report
                                                    , 9                             // ReportLength
                                                    , (UInt32)m_pDevContent.DeviceID  // ID
                                                    );

            if (!bResult)
                bResult |= !HidDevice.HidDevice_GetFeature(dwDeviceID                           // Handle
                                                      , hData                          // Report
                                                      , 9                             // ReportLength
                                                      , (UInt32)m_pDevContent.DeviceID  // ID
                                                      );

            // The dongle pause comes after the read, not between write and read.
            if (m_pDevContent.DeviceID == DeviceID.DEVICE_MQ0G3_DONGLE)
                Thread.Sleep(CMD_DELAY_MQ0G3);


            int ret = 0;
            if (!bResult)
            {
                ret = hData[3];
            }

            return ret;
        }
        public int GetFWver_MQ0G3_Dongle()
        {

            // Asks HID_Tool, not HidDevice, for the version of the device identified by the two
            // constants in the call. It returns -1 when closed or when Get_Device_Version reports
            // failure, and otherwise the value filled in.
            if (!m_bOpen) return -1;
            int ver = 0;
            if (!HID_Tool.Get_Device_Version(0x0D62, 0xA003, ref ver))
               ver = -1;
                   

            return ver;
        }
        public Color GetColor_MQ0G3()
        {

            // Reads the device colour with an RGB_GET write and read, without testing m_bOpen. On
            // success it returns an opaque colour from bytes 4 to 6. On failure it returns the
            // default Color, whose alpha is 0, so a failed read differs from black (alpha 255).
            // ProcessCallBack_MQ0G3 calls it for the Custom colour index.
            bool bResult = false;
            Byte[] hData = new Byte[1024];

            hData[1] = (Byte)FWDefine_MQ0G3.ProFunByte.FW_PS_BYTE_RGB_GET;
            hData[2] = 0;
            hData[3] = 0;
            hData[4] = 0;
            hData[5] = 0;
            hData[6] = 0;
            hData[7] = 0;

            m_msgEvent.Reset();
            Byte checkSum = (byte)((255 - (hData[1] + hData[2] + hData[3] + hData[4] + hData[5] + hData[6] + hData[7])));
            hData[8] = checkSum;

            UInt32 dwDeviceID = GetDeviceID(m_pDevContent.UsageDevice[0].Usage,
                                             m_pDevContent.UsageDevice[0].UsagePage,
                                             m_pDevContent.ProductID,
                                             m_pDevContent.VendorID);
            bResult |= !HidDevice.HidDevice_SetFeature(dwDeviceID                           // Handle
                                                    , hData                          // Report
                                                    , 9                             // ReportLength
                                                    , (UInt32)m_pDevContent.DeviceID  // ID
                                                    );

            // The read happens only after a successful request.
            if (!bResult)
                bResult |= !HidDevice.HidDevice_GetFeature(dwDeviceID                           // Handle
                                                      , hData                          // Report
                                                      , 9                             // ReportLength
                                                      , (UInt32)m_pDevContent.DeviceID  // ID
                                                      );
            if (m_pDevContent.DeviceID == DeviceID.DEVICE_MQ0G3_DONGLE)
                Thread.Sleep(CMD_DELAY_MQ0G3);

            Color tmpColor = new Color();
            if (!bResult)
            {
                byte byr = hData[4];
                byte byg = hData[5];
                byte byb = hData[6];
                // Color.FromArgb with three arguments gives alpha 255.
                tmpColor = Color.FromArgb(byr, byg, byb);
            }
            return tmpColor;
        }

        // Getdongle MACaddress
        public bool GetMACaddress_MQ0G3(ref byte[] bData)
        {
            // After a successful request it pauses CMD_DELAY_MQ0G3 before reading the reply. When
            // both succeed, bData is replaced by a new six-byte array filled from bytes 2 to 7;
            // the array the caller passed in is never written to.
            if (!m_bOpen) return true;

            bool bResult = false;
            Byte[] hData = new Byte[1024];

            hData[1] = (Byte)FWDefine_MQ0G3.ProFunByte.FW_PS_BYTE_MAC_DATA_GET;
            hData[2] = 0;
            hData[3] = 0;
            hData[4] = 0;
            hData[5] = 0;
            hData[6] = 0;
            hData[7] = 0;

            m_msgEvent.Reset();
            Byte checkSum = (byte)((255 - (hData[1] + hData[2] + hData[3] + hData[4] + hData[5] + hData[6] + hData[7])));
            hData[8] = checkSum;

            UInt32 dwDeviceID = GetDeviceID(m_pDevContent.UsageDevice[0].Usage,
                                             m_pDevContent.UsageDevice[0].UsagePage,
                                             m_pDevContent.ProductID,
                                             m_pDevContent.VendorID);
            bResult |= !HidDevice.HidDevice_SetFeature(dwDeviceID                           // Handle
                                                    , hData                          // Report
                                                    , 9                             // ReportLength
                                                    , (UInt32)m_pDevContent.DeviceID  // ID
                                                    );

            if (!bResult)
            {
                Thread.Sleep(CMD_DELAY_MQ0G3);
                bResult |= !HidDevice.HidDevice_GetFeature(dwDeviceID                           // Handle
                                                      , hData                          // Report
                                                      , 9                             // ReportLength
                                                      , (UInt32)m_pDevContent.DeviceID  // ID
                                                      );
            }

            if (m_pDevContent.DeviceID == DeviceID.DEVICE_MQ0G3_DONGLE)
                Thread.Sleep(CMD_DELAY_MQ0G3);
            if (!bResult)
            {
                bData = new byte[6];
                bData[0] = hData[2];
                bData[1] = hData[3];
                bData[2] = hData[4];
                bData[3] = hData[5];
                bData[4] = hData[6];
                bData[5] = hData[7];
            }

            return bResult;
        }
    }

}
