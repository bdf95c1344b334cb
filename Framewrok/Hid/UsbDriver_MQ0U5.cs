/*
 * Handles the MQ0U5 model. ProcessCallBack_MQ0U5 clears m_busy_MQ0U5 on acknowledgements, writes
 * device-side lighting and DPI changes into the current profile file, and notifies the UI. The
 * senders build the same nine-byte reports as the MQ0G3 code. Each writes once, with no link check
 * or retry, and then pauses CMD_DELAY_MQ0U5 milliseconds. SetDefault, SetMacroKey and SetKeyMatrix
 * also poll the busy flag until the callback clears it or their loop limit runs out.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Threading;
using Framewrok.Tools;
using System.Drawing;
using Framewrok.Hid.Struct_MQ0U5;

namespace Framewrok.Hid
{
    public partial class UsbDriver : ContainerControl
    {
        /// <summary>
        /// FW_MQ0U5
        /// </summary>


        public FWProfileInfo_MQ0U5 m_fwProfileInfo_MQ0U5 = new FWProfileInfo_MQ0U5();
        /// <summary>
        /// Working copy of the current profile, reloaded, edited and saved by the lighting and DPI
        /// branches of the callback.
        /// </summary>
        private ProfileData_MQ0U5 m_profileData_MQ0U5 = new ProfileData_MQ0U5();
        /// <summary>
        /// Supplies CurProfileName for building the profile path.
        /// </summary>
        private UseData_MQ0U5 useData_MQ0U5 = new UseData_MQ0U5();

        /// <summary>
        /// Pause in milliseconds after most MQ0U5 writes and reads; public, so callers can change
        /// it.
        /// </summary>
        public int CMD_DELAY_MQ0U5 = 100;

        /// <summary>
        /// Lets callers poll whether an acknowledged command is still outstanding.
        /// </summary>
        public bool IsBusy_MQ0U5
        {
            get { return m_busy_MQ0U5; }
        }

        /// <summary>
        /// Raised by SetDefault_MQ0U5, SetMacroKey_MQ0U5 and SetKeyMatrix_MQ0U5, and cleared only
        /// by ProcessCallBack_MQ0U5 on their acknowledgement.
        /// </summary>
        private bool m_busy_MQ0U5 = false;

        /// <summary>
        /// Same dispatch as ProcessCallBack_MQ0G3, minus the key-matrix result and battery
        /// branches. The DPI branch differs: its fields start one byte later and each stage takes
        /// two bytes. The DPI branch reads up to byte 18, so such reports must be at least 19 bytes
        /// long.
        /// </summary>
        internal void ProcessCallBack_MQ0U5(int ID, IntPtr pBuffer, int Length)
        {

            // Copies the report out of native memory before it is inspected.
            Byte[] tmpData = new Byte[Length];
            System.Runtime.InteropServices.Marshal.Copy(pBuffer, tmpData, 0, Length);

            System.Diagnostics.Debug.WriteLine("ID:" + Convert.ToString(ID) +
                ",pBuffer=" + Convert.ToString(pBuffer) +
                "Length=" + Convert.ToString(Length));
            Console.WriteLine("ID:" + Convert.ToString(ID) +
                ",pBuffer=" + Convert.ToString(pBuffer) +
                "Length=" + Convert.ToString(Length));
            String str = "";
            // Logs up to 65 bytes of the report.
            int ioutMaxLen = (Length < 65) ? Length : 65;
            for (int i = 0; i < ioutMaxLen; i++)
            {
                str = str + "0x" + Convert.ToString(tmpData[i], 16) + " ";

            }
            Debug.WriteLine(str + "\n");
            Console.WriteLine(str + "\n");

            // A SET report naming one of the four long-running functions with 0xff in byte 3
            // clears the busy flag.
            if (tmpData[0] == (Byte)FWDefine_MQ0U5.CmdByte.FW_CMD_BYTE_SET &&
                (tmpData[1] == (Byte)FWDefine_MQ0U5.ProFunByte.FW_PS_BYTE_DEFAULT ||
                            tmpData[1] == (Byte)FWDefine_MQ0U5.ProFunByte.FW_PS_BYTE_KEY_MARTIX_SETTING ||
                            tmpData[1] == (Byte)FWDefine_MQ0U5.ProFunByte.FW_PS_BYTE_MACRO_SETTING ||
                            tmpData[1] == (Byte)FWDefine_MQ0U5.ProFunByte.FW_PS_BYTE_DPI_SETTING) &&
                            tmpData[3] == 0xff)
            {
                m_busy_MQ0U5 = false;
            }
            else if (tmpData[0] == (Byte)FWDefine_MQ0U5.CmdByte.FW_CMD_BYTE_ENTER &&
                tmpData[1] >= 0xff &&
                tmpData[2] >= 0xff)
            {
                // Bytes 3 to 6 carry brightness level, colour index, effect and tempo as set on
                // the device.
                Byte iBri = tmpData[3];
                Byte icolor = tmpData[4];
                Byte iEffect = tmpData[5];
                Byte iTempo = tmpData[6];


                // The current profile is reloaded before any edit, so the change goes to the
                // active profile file.
                useData_MQ0U5.Load();
                m_profileData_MQ0U5.FullFilePathName = StructDefine_MQ0U5.ProfilePath + useData_MQ0U5.CurProfileName + ".xml";
                m_profileData_MQ0U5.LoadProfile();

                // Level times 25: level 3 becomes 75.
                m_profileData_MQ0U5.lightData.iBrightness = iBri * 25;


                bool isOneCol = false;
                Color colVal = new Color();
                // Named colours map to fixed RGB triples. Custom reads the colour from the device
                // through GetColor_MQ0U5, from inside this callback. Unknown indexes keep the
                // stored colour.
                switch ((FWDefine_MQ0U5.ColorType)icolor)
                {
                    case FWDefine_MQ0U5.ColorType.Red:


                        isOneCol = true;
                        colVal = Color.FromArgb(0xff, 0x00, 0x00);
                        break;
                    case FWDefine_MQ0U5.ColorType.Orange:

                        isOneCol = true;
                        colVal = Color.FromArgb(0xff, 0xa5, 0x00);
                        break;
                    case FWDefine_MQ0U5.ColorType.Yellow:

                        isOneCol = true;
                        colVal = Color.FromArgb(0xff, 0xff, 0x00);
                        break;
                    case FWDefine_MQ0U5.ColorType.Green:

                        isOneCol = true;
                        colVal = Color.FromArgb(0x00, 0xff, 0x00);
                        break;
                    case FWDefine_MQ0U5.ColorType.Aquamarine:

                        isOneCol = true;
                        colVal = Color.FromArgb(0x00, 0x7f, 0xff);
                        break;
                    case FWDefine_MQ0U5.ColorType.Bule:

                        isOneCol = true;
                        colVal = Color.FromArgb(0x00, 0x00, 0xff);
                        break;
                    case FWDefine_MQ0U5.ColorType.Violet:

                        isOneCol = true;
                        colVal = Color.FromArgb(0x8b, 0x00, 0xff);
                        break;
                    case FWDefine_MQ0U5.ColorType.White:

                        isOneCol = true;
                        colVal = Color.FromArgb(0xff, 0xff, 0xff);
                        break;
                    case FWDefine_MQ0U5.ColorType.Custom:


                        isOneCol = true;
                        colVal = GetColor_MQ0U5();
                        break;
                    default:

                        isOneCol = true;
                        colVal = m_profileData_MQ0U5.lightData.CircleColor[m_profileData_MQ0U5.lightData.iSelColor];
                        break;
                }
                m_profileData_MQ0U5.lightData.CircleColor[m_profileData_MQ0U5.lightData.iSelColor] = colVal;
                m_profileData_MQ0U5.lightData.RectColor = colVal;


                // Every colour case sets isOneCol, so OneColor is stored.
                if (isOneCol)
                    m_profileData_MQ0U5.lightData.effColorType = LightingData_MQ0U5.EffectColorType.OneColor;
                else
                    m_profileData_MQ0U5.lightData.effColorType = LightingData_MQ0U5.EffectColorType.Rainbow;

                LightingData_MQ0U5.EffectModeKind ieffMode = LightingData_MQ0U5.EffectModeKind.Static;
                // Static, Breathing and Neon have cases; other values, LedOff included, keep the
                // mode at Static.
                switch ((FWDefine_MQ0U5.EffectMode)iEffect)
                {
                    case FWDefine_MQ0U5.EffectMode.Static:
                        ieffMode = LightingData_MQ0U5.EffectModeKind.Static;
                        break;
                    case FWDefine_MQ0U5.EffectMode.Breathing:
                        ieffMode = LightingData_MQ0U5.EffectModeKind.Breathing;
                        break;
                    case FWDefine_MQ0U5.EffectMode.Neon:
                        ieffMode = LightingData_MQ0U5.EffectModeKind.Neon;
                        break;
                }
                m_profileData_MQ0U5.lightData.effMode = ieffMode;

                // Inverted tempo: device value 4 is stored as 1, and values above 5 go negative.
                m_profileData_MQ0U5.lightData.iTempo = 5 - iTempo;

                //LEDEnable
                if (iEffect == (int)FWDefine_MQ0U5.EffectMode.LedOff)
                    m_profileData_MQ0U5.lightData.bDisableLed = true;
                else
                    m_profileData_MQ0U5.lightData.bDisableLed = false;

                // Saved before the UI is notified.
                m_profileData_MQ0U5.Save();
                FormFrame.RunUIMessage((UInt32)CmdFun_MQ0U5.CmdID_HidToUI.UM_FW_SET_ENTER_INFO, 0, 0, "MQ0U5");


            }
            else if (tmpData[1] == (Byte)FWDefine_MQ0U5.CmdByte.FW_CMD_BYTE_ENTER &&
                tmpData[2] == (Byte)FWDefine_MQ0U5.CmdByte.FW_CMD_BYTE_GET)
            {
                Byte iCur = tmpData[3];
                Byte iMax = tmpData[4];

                useData_MQ0U5.Load();
                m_profileData_MQ0U5.FullFilePathName = StructDefine_MQ0U5.ProfilePath + useData_MQ0U5.CurProfileName + ".xml";
                m_profileData_MQ0U5.LoadProfile();

                m_profileData_MQ0U5.settingData.iCurDPI = iCur;
                m_profileData_MQ0U5.settingData.iMaxStage = iMax;
                // ii walks the stage bytes in pairs: stage 0 uses bytes 5 and 6, and stage 6 uses
                // bytes 17 and 18.
                int ii = 0;
                for (int i = 0; i < 7; i++)
                {
                    Byte bL = tmpData[5 + ii++];
                    Byte bH = tmpData[5 + ii++];
                    // Each stage is a 16-bit value, low byte first, stored to both X and Y: bytes
                    // 0x20 and 0x03 give 0x0320 = 800.
                    m_profileData_MQ0U5.settingData.iDPIStage_X[i] = MAKEWORD(bL,bH);
                    m_profileData_MQ0U5.settingData.iDPIStage_Y[i] = MAKEWORD(bL, bH); 
                }

                m_profileData_MQ0U5.Save();
                FormFrame.RunUIMessage((UInt32)CmdFun_MQ0U5.CmdID_HidToUI.UM_FW_SET_MOUSE_INFO, 0, 0, "MQ0U5");
            }
        }

        /// <summary>
        /// Joins two bytes, low first, into a signed 16-bit value. A high byte of 0x80 or more
        /// gives a negative result: 0x00 and 0x80 give -32768.
        /// </summary>
        public static short MAKEWORD(byte low, byte high)
        {
            return (short)(low | (high << 8));
        }



        /* Drive */

        public bool GetFW_MQ0U5()
        {
            // Sends the version request and reads the reply, pausing CMD_DELAY_MQ0U5 after each,
            // but returns only whether a call failed; the reply stays in the local buffer.
            // GetFWver_MQ0U5 returns the version byte itself.
            if (!m_bOpen) return true;

            bool bResult = false;
            Byte[] hData = new Byte[1024];

            hData[1] = (Byte)FWDefine_MQ0U5.ProFunByte.FW_PS_BYTE_VER_GET;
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
            Thread.Sleep(CMD_DELAY_MQ0U5);

            // The read runs even when the request failed, and its result is ORed in.
            bResult |= !HidDevice.HidDevice_GetFeature(dwDeviceID                           // Handle
                                                    , hData                          // Report
                                                    , 9                             // ReportLength
                                                    , (UInt32)m_pDevContent.DeviceID  // ID
                                                    );
            Thread.Sleep(CMD_DELAY_MQ0U5);
            return bResult;

        }
        //Default
        public bool SetDefault_MQ0U5()
        {
            // Sends the default command with 0xff in byte 2 and then waits for the
            // acknowledgement. The return value comes from the write alone: true when closed or
            // when the write fails.
            if (!m_bOpen) return true;

            // The flag is raised before sending, so the acknowledgement clears it after this line
            // instead of being overwritten by it.
            m_busy_MQ0U5 = true;
            bool bResult = false;
            Byte[] hData = new Byte[1024];

            hData[1] = (Byte)FWDefine_MQ0U5.ProFunByte.FW_PS_BYTE_DEFAULT;
            hData[2] = 0xff;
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
            // After the pause, the loop below ends when ProcessCallBack_MQ0U5 clears the flag,
            // or after about 5 s, and until then the calling thread stays blocked.
            Thread.Sleep(CMD_DELAY_MQ0U5);

            for (int ii = 0; ii < 5000 && m_busy_MQ0U5; ii++) Thread.Sleep(1);

            return bResult;
        }

        //SetReportRate
        public bool SetReportRate_MQ0U5(byte byrate)
        {
            // One write of the report-rate command, with byrate in byte 2 and 1 in bytes 3 to 7,
            // followed by a CMD_DELAY_MQ0U5 pause. Returns true when closed or when the write
            // fails.
            if (!m_bOpen) return true;

            bool bResult = false;
            Byte[] hData = new Byte[1024];

            hData[1] = (Byte)FWDefine_MQ0U5.ProFunByte.FW_PS_BYTE_RR_SET;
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
            bResult |= !HidDevice.HidDevice_SetFeature(dwDeviceID                           // Handle
                                                    , hData                          // Report
                                                    , 9                             // ReportLength
                                                    , (UInt32)m_pDevContent.DeviceID  // ID
                                                    );
            Thread.Sleep(CMD_DELAY_MQ0U5);

            return bResult;
        }

        //SetLiftCutOff
        public bool SetLiftCutOff_MQ0U5(byte bysetting)
        {
            // Same shape as SetReportRate_MQ0U5, with bysetting in byte 2.
            if (!m_bOpen) return true;

            bool bResult = false;
            Byte[] hData = new Byte[1024];

            hData[1] = (Byte)FWDefine_MQ0U5.ProFunByte.FW_PS_BYTE_LOD;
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
            bResult |= !HidDevice.HidDevice_SetFeature(dwDeviceID                           // Handle
                                                    , hData                          // Report
                                                    , 9                             // ReportLength
                                                    , (UInt32)m_pDevContent.DeviceID  // ID
                                                    );
            Thread.Sleep(CMD_DELAY_MQ0U5);
            return bResult;
        }

        //SetDPI
        public bool SetDPI_MQ0U5(Byte byCur, Byte byMax, Byte byEnableXY, byte[] bydpi)
        {
            // Sends a header with byCur, byMax and byEnableXY in bytes 3 to 5. Then the stage
            // table from bydpi goes out as one zero-padded 64-byte write. Both results are ORed,
            // and the method pauses after each step.
            if (!m_bOpen) return true;

            bool bResult = false;
            Byte[] hData = new Byte[1024];

            hData[1] = (Byte)FWDefine_MQ0U5.ProFunByte.FW_PS_BYTE_DPI_SETTING;
            hData[2] = 0x01;// dpi type 1:dpi,2:dpi_x,3:dpi_y
            hData[3] = byCur;
            hData[4] = byMax;
            hData[5] = byEnableXY;
            hData[6] = 0x01;
            hData[7] = 0x01;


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
            Thread.Sleep(CMD_DELAY_MQ0U5);

            byte[] tmpData = new byte[64];
            // A bydpi longer than 64 bytes makes Array.Copy throw ArgumentException; a shorter one
            // is padded with zeros.
            Array.Copy(bydpi, 0, tmpData, 0, bydpi.Length);


            // Sent even when the header write failed.
            bResult |= !HidDevice.HidDevice_Write(dwDeviceID                           // Handle
                                                    , tmpData                          // Report
                                                    , 64                              // ReportLength
                                                    , (UInt32)m_pDevContent.DeviceID  // ID
                                                    );
            Thread.Sleep(CMD_DELAY_MQ0U5);
            return bResult;
        }


        //Enable
        public bool SetLedPower_MQ0U5(byte byEnable)
        {
            // byEnable goes into byte 2 of the LED_OFF command, as on FLX900 and T99U; the MQ0G3
            // sender uses the SLEEP command with an extra byte instead.
            if (!m_bOpen) return true;

            bool bResult = false;
            Byte[] hData = new Byte[1024];

            hData[1] = (Byte)FWDefine_MQ0U5.ProFunByte.FW_PS_BYTE_LED_OFF;
            hData[2] = byEnable;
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
            Thread.Sleep(CMD_DELAY_MQ0U5);

            return bResult;
        }

        //SetColorType
        public bool SetColorType_MQ0U5(byte byEffect, byte byLight, byte bySpeed, byte byType)
        {
            // Byte 2 holds byEffect, 3 byType, 4 byLight and 5 bySpeed, with byte 6 fixed at 0 and
            // byte 7 at 1, the same layout as SetColorType_MQ0G3.
            if (!m_bOpen) return true;

            bool bResult = false;
            Byte[] hData = new Byte[1024];

            hData[1] = (Byte)FWDefine_MQ0U5.ProFunByte.FW_PS_BYTE_LED_SETTING;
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
            bResult |= !HidDevice.HidDevice_SetFeature(dwDeviceID                           // Handle
                                                    , hData                          // Report
                                                    , 9                             // ReportLength
                                                    , (UInt32)m_pDevContent.DeviceID  // ID
                                                    );
            Thread.Sleep(CMD_DELAY_MQ0U5);

            return bResult;
        }

        public bool SetColor_MQ0U5(Byte byR, Byte byG, Byte byB)
        {
            // RGB goes in bytes 4 to 6 with byte 7 zero. Unlike SetColor_MQ0G3, there is no colour
            // read, no save flag and no delayed save.
            if (!m_bOpen) return true;

            bool bResult = false;
            Byte[] hData = new Byte[1024];

            hData[1] = (Byte)FWDefine_MQ0U5.ProFunByte.FW_PS_BYTE_RGB_SETTING;
            hData[2] = 0x00;
            hData[3] = 0x00;
            hData[4] = byR;
            hData[5] = byG;
            hData[6] = byB;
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
            Thread.Sleep(CMD_DELAY_MQ0U5);

            return bResult;
        }

        //SetMacroRecordNotice
        public bool SetMacroRecordNotice_MQ0U5(byte byState)
        {
            // Sends byState in byte 2 once and pauses CMD_DELAY_MQ0U5.
            if (!m_bOpen) return true;

            bool bResult = false;
            Byte[] hData = new Byte[1024];

            hData[1] = (Byte)FWDefine_MQ0U5.ProFunByte.FW_PS_BYTE_MACRO_RECORD;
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

            bResult |= !HidDevice.HidDevice_SetFeature(dwDeviceID                           // Handle
                                                    , hData                          // Report
                                                    , 9                             // ReportLength
                                                    , (UInt32)m_pDevContent.DeviceID  // ID
                                                    );
            Thread.Sleep(CMD_DELAY_MQ0U5);

            return bResult;
        }

        //SetMacro
        public bool SetMacroKey_MQ0U5(byte[] macroArr, byte byindex)
        {
            if (!m_bOpen) return true;

            // Raised before the header is sent. The final loop waits for the acknowledgement up
            // to about 1.5 s.
            m_busy_MQ0U5 = true;
            bool bResult = false;
            byte[] hData = new byte[1024];

            // Byte 3 names the slot, and byte 4 (4) matches the four data writes below.
            hData[1] = (Byte)FWDefine_MQ0U5.ProFunByte.FW_PS_BYTE_MACRO_SETTING;
            hData[2] = 0x00;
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
            bResult |= !HidDevice.HidDevice_SetFeature(dwDeviceID                           // Handle
                                                    , hData                          // Report
                                                    , 9                             // ReportLength
                                                    , (UInt32)m_pDevContent.DeviceID  // ID
                                                    );
            // The pause separates header and data.
            Thread.Sleep(CMD_DELAY_MQ0U5);


            byte[] tmpData = new byte[64];
            // Four chunks from macroArr at offsets 0, 64, 128 and 192, so macroArr must hold at
            // least 256 bytes. They go out back to back, with no pause between them.
            for (int i = 0; i < 4; i++)
            {
                tmpData = new byte[64];
                Array.Copy(macroArr, i * 64, tmpData, 0, tmpData.Length);

                bResult |= !HidDevice.HidDevice_Write(dwDeviceID                           // Handle
                                                  , tmpData                          // Report
                                                  , 64                              // ReportLength
                                                  , (UInt32)m_pDevContent.DeviceID  // ID
                                                  );

            }

            // The outcome of the wait does not change the return value, which comes from the
            // writes.
            for (int ii = 0; ii < 1500 && m_busy_MQ0U5; ii++) Thread.Sleep(1);
            return bResult;

        }

        //SetKeyMatrix
        public bool SetKeyMatrix_MQ0U5()
        {
            // Sends m_fwProfileInfo_MQ0U5 as one header and one 64-byte write, then waits for the
            // acknowledgement up to about 2 s.
            if (!m_bOpen) return true;

            // Raised before the header. Only an acknowledgement seen by ProcessCallBack_MQ0U5
            // clears it.
            m_busy_MQ0U5 = true;
            bool bResult = false;
            byte[] hData = new byte[1024];

            hData[1] = (Byte)FWDefine_MQ0U5.ProFunByte.FW_PS_BYTE_KEY_MARTIX_SETTING;
            hData[2] = 0x00;
            hData[3] = 0x00;
            // Byte 4 is 1, matching the single data write below.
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
            bResult |= !HidDevice.HidDevice_SetFeature(dwDeviceID                           // Handle
                                                    , hData                          // Report
                                                    , 9                             // ReportLength
                                                    , (UInt32)m_pDevContent.DeviceID  // ID
                                                    );
            Thread.Sleep(CMD_DELAY_MQ0U5);

            // Clearing leaves zeros wherever OutData writes nothing.
            Array.Clear(hData, 0, hData.Length);
            //reset Keymartix
            m_fwProfileInfo_MQ0U5.OutData(hData);
            byte[] tmpData = new byte[64];

            // Only the first 64 bytes of what OutData produced are sent.
            Array.Copy(hData, 0, tmpData, 0, tmpData.Length);
            bResult |= !HidDevice.HidDevice_Write(dwDeviceID                           // Handle
                                                , tmpData                          // Report
                                                , 64                              // ReportLength
                                                , (UInt32)m_pDevContent.DeviceID  // ID
                                                );
            Thread.Sleep(CMD_DELAY_MQ0U5);

            for (int ii = 0; ii < 2000 && m_busy_MQ0U5; ii++) Thread.Sleep(1);
            return bResult;

        }


        //get fw ver
        public int GetFWver_MQ0U5()
        {
            // Returns byte 3 of the reply, or 0 when closed or when either call fails. It pauses
            // only 1 ms after each call instead of CMD_DELAY_MQ0U5.
            if (!m_bOpen) return 0;

            bool bResult = false;
            Byte[] hData = new Byte[1024];

            hData[1] = (Byte)FWDefine_MQ0U5.ProFunByte.FW_PS_BYTE_VER_GET;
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
            Thread.Sleep(1);


            // The read is attempted even after a failed request, and its result is ORed in.
            bResult |= !HidDevice.HidDevice_GetFeature(dwDeviceID                           // Handle
                                                    , hData                          // Report
                                                    , 9                             // ReportLength
                                                    , (UInt32)m_pDevContent.DeviceID  // ID
                                                    );
            Thread.Sleep(1);

            int ret = 0;
            if (!bResult)
            {
                ret = hData[3];
            }

            return ret;
        }
        public Color GetColor_MQ0U5()
        {

            // Same exchange as GetColor_MQ0G3, but it pauses CMD_DELAY_MQ0U5 after both the write
            // and the read, and the read runs even after a failed write. It has no m_bOpen test,
            // and a failure returns the default Color, whose alpha is 0.
            bool bResult = false;
            Byte[] hData = new Byte[1024];

            hData[1] = (Byte)FWDefine_MQ0U5.ProFunByte.FW_PS_BYTE_RGB_GET;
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
            Thread.Sleep(CMD_DELAY_MQ0U5);

            bResult |= !HidDevice.HidDevice_GetFeature(dwDeviceID                           // Handle
                                                    , hData                          // Report
                                                    , 9                             // ReportLength
                                                    , (UInt32)m_pDevContent.DeviceID  // ID
                                                    );
            Thread.Sleep(CMD_DELAY_MQ0U5);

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
    }
}
