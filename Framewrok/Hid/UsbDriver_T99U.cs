/*
 * Handles the T99U model. ProcessCallBack_T99U clears m_busy_T99U on acknowledgements. It also
 * writes device-side changes of bGamemode, bLockWin and the lighting into the current profile
 * file, then notifies the UI. Each sender writes one nine-byte feature report and pauses
 * CMD_DELAY_T99U milliseconds. The key matrix, per-key colours and macros follow their header with
 * 64-byte data writes. GetKeyMatrix_T99U reads a long feature report back into
 * m_fwProfileInfo_T99U.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Threading;
using Framewrok.Tools;
using System.Drawing;
using Framewrok.Hid.Struct_T99U;

namespace Framewrok.Hid
{
    public partial class UsbDriver : ContainerControl
    {
        /// <summary>
        /// FW_T99U
        /// </summary>
        private ProfileData_T99U m_profileData_T99U = new ProfileData_T99U();
        /// <summary>
        /// Supplies CurProfileName for each profile path the callback builds.
        /// </summary>
        private UseData_T99U useData_T99U = new UseData_T99U();
        /// <summary>
        /// Key-matrix data: SetKeyMatrix_T99U sends it with OutData, and GetKeyMatrix_T99U refills
        /// it with SetData.
        /// </summary>
        public FWProfileInfo_T99U m_fwProfileInfo_T99U = new FWProfileInfo_T99U();
        /// <summary>
        /// Per-key colour data, serialised by SetPerKeyColor_T99U with OutData.
        /// </summary>
        public FWPerKeyInfo_T99U m_fwPerKeyInfo_T99U = new FWPerKeyInfo_T99U();

        /// <summary>
        /// Pause in milliseconds after most T99U writes and reads; public, so callers can change
        /// it.
        /// </summary>
        public int CMD_DELAY_T99U = 10;

        /// <summary>
        /// Lets callers poll whether an acknowledged command is still outstanding.
        /// </summary>
        public bool IsBusy_T99U
        {
            get { return m_busy_T99U; }
        }

        /// <summary>
        /// Only ProcessCallBack_T99U clears it, and the senders that raise it wait for it a few
        /// seconds.
        /// </summary>
        private bool m_busy_T99U = false;

        /// <summary>
        /// Every branch requires FW_CMD_BYTE_SET in byte 0; bytes 1 and 2 then select
        /// acknowledgement, bGamemode, bLockWin or lighting. The lighting branch reads up to byte
        /// 6, so such reports must be at least 7 bytes long.
        /// </summary>
        internal void ProcessCallBack_T99U(int ID, IntPtr pBuffer, int Length)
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
            int ioutMaxLen = (Length < 8) ? Length : 8;
            for (int i = 0; i < ioutMaxLen; i++)
            {
                str = str + "0x" + Convert.ToString(tmpData[i], 16) + " ";

            }
            Debug.WriteLine(str + "\n");
            Console.WriteLine(str + "\n");

            // Unlike the MQ0G3 and MQ0U5 handlers, byte 3 is not checked: any SET report naming
            // one of these four functions clears the flag.
            if (tmpData[0] == (Byte)FWDefine_T99U.CmdByte.FW_CMD_BYTE_SET &&
               (tmpData[1] == (Byte)FWDefine_T99U.ProFunByte.FW_PS_BYTE_KEY_MARTIX_SETTING ||
               tmpData[1] == (Byte)FWDefine_T99U.ProFunByte.FW_PS_BYTE_MACRO_SETTING ||
               tmpData[1] == (Byte)FWDefine_T99U.ProFunByte.FW_PS_BYTE_DEFAULT ||
               tmpData[1] == (Byte)FWDefine_T99U.ProFunByte.FW_PS_BYTE_PER_KEY))
            {
                m_busy_T99U = false;
            }
            else if (tmpData[0] == (Byte)FWDefine_T99U.CmdByte.FW_CMD_BYTE_SET &&
                tmpData[1] == 0xff &&
                tmpData[2] == 0x0c)
            {
                Byte bval = tmpData[3];

                // Reloads the current profile so that only the one flag below changes before it is
                // saved.
                useData_T99U.Load();
                m_profileData_T99U.FullFilePathName = StructDefine_T99U.ProfilePath + useData_T99U.CurProfileName + ".xml";
                m_profileData_T99U.LoadProfile();

                // Convert.ToBoolean on a byte is false only for 0, so byte 3 = 2 sets the flag
                // just as 1 does.
                m_profileData_T99U.settingData.bGamemode = Convert.ToBoolean(bval);
                m_profileData_T99U.Save();
                FormFrame.RunUIMessage((UInt32)CmdFun_T99U.CmdID_HidToUI.UM_FW_SET_KB_MOD_GMODE_INFO, 0, 0, "MK75");


            }
            else if (tmpData[0] == (Byte)FWDefine_T99U.CmdByte.FW_CMD_BYTE_SET &&
                tmpData[1] == 0xff &&
                tmpData[2] == 0x0b)
            {
                Byte bval = tmpData[3];

                useData_T99U.Load();
                m_profileData_T99U.FullFilePathName = StructDefine_T99U.ProfilePath + useData_T99U.CurProfileName + ".xml";
                m_profileData_T99U.LoadProfile();

                // Same handling as for bGamemode, for the report with 0x0b in byte 2.
                m_profileData_T99U.settingData.bLockWin = Convert.ToBoolean(bval);
                m_profileData_T99U.Save();
                FormFrame.RunUIMessage((UInt32)CmdFun_T99U.CmdID_HidToUI.UM_FW_SET_KB_MOD_LKWIN_INFO, 0, 0, "MK75");


            }
            else if (tmpData[0] == (Byte)FWDefine_T99U.CmdByte.FW_CMD_BYTE_SET &&
                tmpData[1] == 0xff &&
                tmpData[2] == 0xff)
            {
                // Bytes 3 to 6 carry brightness level, colour index, effect and tempo from the
                // device.
                Byte iBri = tmpData[3];
                Byte icolor = tmpData[4];
                Byte iEffect = tmpData[5];
                Byte iTempo = tmpData[6];


                useData_T99U.Load();
                m_profileData_T99U.FullFilePathName = StructDefine_T99U.ProfilePath + useData_T99U.CurProfileName + ".xml";
                m_profileData_T99U.LoadProfile();

                // Level times 25: level 4 becomes 100.
                m_profileData_T99U.lightData.iBrightness = iBri * 25;

                bool isOneCol = false;
                Color colVal = new Color();
                // Named colours map to fixed RGB triples. Custom asks the device through
                // GetColor_T99U from inside this callback. Unknown indexes keep the stored colour.
                switch ((FWDefine_T99U.ColorType)icolor)
                {
                    case FWDefine_T99U.ColorType.Red:


                        isOneCol = true;
                        colVal = Color.FromArgb(0xff, 0x00, 0x00);
                        break;
                    case FWDefine_T99U.ColorType.Orange:

                        isOneCol = true;
                        colVal = Color.FromArgb(0xff, 0xa5, 0x00);
                        break;
                    case FWDefine_T99U.ColorType.Yellow:

                        isOneCol = true;
                        colVal = Color.FromArgb(0xff, 0xff, 0x00);
                        break;
                    case FWDefine_T99U.ColorType.Green:

                        isOneCol = true;
                        colVal = Color.FromArgb(0x00, 0xff, 0x00);
                        break;
                    case FWDefine_T99U.ColorType.Aquamarine:

                        isOneCol = true;
                        colVal = Color.FromArgb(0x00, 0x7f, 0xff);
                        break;
                    case FWDefine_T99U.ColorType.Bule:

                        isOneCol = true;
                        colVal = Color.FromArgb(0x00, 0x00, 0xff);
                        break;
                    case FWDefine_T99U.ColorType.Violet:

                        isOneCol = true;
                        colVal = Color.FromArgb(0x8b, 0x00, 0xff);
                        break;
                    case FWDefine_T99U.ColorType.White:

                        isOneCol = true;
                        colVal = Color.FromArgb(0xff, 0xff, 0xff);
                        break;
                    case FWDefine_T99U.ColorType.Custom:


                        isOneCol = true;
                        colVal = GetColor_T99U();
                        break;
                    default:

                        isOneCol = true;
                        colVal = m_profileData_T99U.lightData.CircleColor[m_profileData_T99U.lightData.iSelColor];
                        break;
                }
                m_profileData_T99U.lightData.CircleColor[m_profileData_T99U.lightData.iSelColor] = colVal;
                m_profileData_T99U.lightData.RectColor = colVal;


                // Every case above sets isOneCol, so OneColor is stored unless the DIY case below
                // overrides it.
                if (isOneCol)
                    m_profileData_T99U.lightData.effColorType = LightingData_T99U.EffectColorType.OneColor;
                else
                    m_profileData_T99U.lightData.effColorType = LightingData_T99U.EffectColorType.Rainbow;

                LightingData_T99U.EffectModeKind ieffMode = LightingData_T99U.EffectModeKind.Static;
                // More effects are mapped here than on the mouse models. DIY is stored as Static
                // with the PerKey colour type, replacing the OneColor set above. Unmatched values,
                // LedOff included, stay Static with the colour type unchanged.
                switch ((FWDefine_T99U.EffectMode)iEffect)
                {
                    case FWDefine_T99U.EffectMode.Static:
                        ieffMode = LightingData_T99U.EffectModeKind.Static;
                        break;
                    case FWDefine_T99U.EffectMode.Breathing:
                        ieffMode = LightingData_T99U.EffectModeKind.Breathing;
                        break;
                    case FWDefine_T99U.EffectMode.RainbowWave:
                        ieffMode = LightingData_T99U.EffectModeKind.RainbowWave;
                        break;
                    case FWDefine_T99U.EffectMode.PiLi3:
                        ieffMode = LightingData_T99U.EffectModeKind.PiLi3;
                        break;
                    case FWDefine_T99U.EffectMode.Neon:
                        ieffMode = LightingData_T99U.EffectModeKind.Neon;
                        break;
                    case FWDefine_T99U.EffectMode.RainDrop:
                        ieffMode = LightingData_T99U.EffectModeKind.RainDrop;
                        break;
                    case FWDefine_T99U.EffectMode.Rotate:
                        ieffMode = LightingData_T99U.EffectModeKind.Rotate;
                        break;
                    case FWDefine_T99U.EffectMode.Scanner:
                        ieffMode = LightingData_T99U.EffectModeKind.Scanner;
                        break;
                    case FWDefine_T99U.EffectMode.DIY:
                        ieffMode = LightingData_T99U.EffectModeKind.Static;
                        m_profileData_T99U.lightData.effColorType = LightingData_T99U.EffectColorType.PerKey;
                        break;
                    default:
                        break;
                }
                m_profileData_T99U.lightData.effMode = ieffMode;

                // Inverted tempo: device value 5 is stored as 0, and values above 5 go negative.
                m_profileData_T99U.lightData.iTempo = 5 - iTempo;

                //LEDEnable
                if (iEffect == (int)FWDefine_T99U.EffectMode.LedOff)
                    m_profileData_T99U.lightData.bDisableLed = true;
                else
                    m_profileData_T99U.lightData.bDisableLed = false;

                // Saved before the UI message is sent.
                m_profileData_T99U.Save();
                FormFrame.RunUIMessage((UInt32)CmdFun_T99U.CmdID_HidToUI.UM_FW_SET_ENTER_INFO, 0, 0, "MK75");


            }
        }






        /* Drive */
        //Default
        public bool SetDefault_T99U()
        {
            // Sends the default command with 0xff in byte 2, then waits for the acknowledgement.
            // The return value comes from the write alone: true when closed or when the write
            // fails.
            if (!m_bOpen) return true;

            // Raised before the command goes out, so a quick acknowledgement clears it after this
            // line instead of being overwritten by it.
            m_busy_T99U = true;
            bool bResult = false;
            Byte[] hData = new Byte[1024];

            hData[1] = (Byte)FWDefine_T99U.ProFunByte.FW_PS_BYTE_DEFAULT;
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
            // There is no pause after this send. The loop below keeps the calling thread blocked
            // until ProcessCallBack_T99U sees the echo, for up to about 5 s.
            bResult |= !HidDevice.HidDevice_SetFeature(dwDeviceID                           // Handle
                                                    , hData                          // Report
                                                    , 9                             // ReportLength
                                                    , (UInt32)m_pDevContent.DeviceID  // ID
                                                    );


            // Each Thread.Sleep(1) lasts at least a millisecond, and often longer with the usual
            // system timer, so 5000 sleeps is a lower bound on the wait.
            for (int ii = 0; ii < 5000 && m_busy_T99U; ii++) Thread.Sleep(1);


            return bResult;
        }

        //SetKBMode
        public bool SetKbMode_T99U(byte byKbMode, byte byWin, byte byLshift, byte byTab, byte byApp, byte byAlt)
        {
            // The six arguments fill bytes 2 to 7 in parameter order, and the checksum covers all
            // of them.
            if (!m_bOpen) return true;

            bool bResult = false;
            Byte[] hData = new Byte[1024];

            hData[1] = (Byte)FWDefine_T99U.ProFunByte.FW_PS_BYTE_KB_MOD;
            hData[2] = byKbMode;
            hData[3] = byWin;
            hData[4] = byLshift;
            hData[5] = byTab;
            hData[6] = byApp;
            hData[7] = byAlt;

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
            Thread.Sleep(CMD_DELAY_T99U);

            return bResult;
        }



        //SetLedSleep
        public bool SetLedSleep_T99U(byte byEnable, byte Time)
        {
            // byEnable goes in byte 2 and Time in byte 3 of the SLEEP command.
            if (!m_bOpen) return true;

            bool bResult = false;
            Byte[] hData = new Byte[1024];

            hData[1] = (Byte)FWDefine_T99U.ProFunByte.FW_PS_BYTE_SLEEP;
            hData[2] = byEnable;
            hData[3] = Time;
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
            Thread.Sleep(CMD_DELAY_T99U);

            return bResult;
        }

        //Enable
        public bool SetLedPower_T99U(byte byEnable)
        {
            // byEnable goes unchanged into byte 2 of the LED_OFF command.
            if (!m_bOpen) return true;

            bool bResult = false;
            Byte[] hData = new Byte[1024];

            hData[1] = (Byte)FWDefine_T99U.ProFunByte.FW_PS_BYTE_LED_OFF;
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
            Thread.Sleep(CMD_DELAY_T99U);

            return bResult;
        }

        //SetColor
        public bool SetColor_T99U(Byte byR, Byte byG, Byte byB)
        {
            // RGB goes in bytes 4 to 6 with bytes 2, 3 and 7 zero, the same layout SetLedSyncColor
            // uses for non-FLX900 models.
            if (!m_bOpen) return true;

            bool bResult = false;
            Byte[] hData = new Byte[1024];

            hData[1] = (Byte)FWDefine_T99U.ProFunByte.FW_PS_BYTE_RGB_SETTING;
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
            Thread.Sleep(CMD_DELAY_T99U);

            return bResult;
        }

        //SetColorType
        public bool SetColorType_T99U(byte byEffect, byte byLight, byte bySpeed, byte byType)
        {
            // Besides the adjustments for DIY and Rotate, bytes 4 and 5 carry byLight and bySpeed,
            // and byte 7 is fixed at 1.
            if (!m_bOpen) return true;

            bool bResult = false;
            Byte[] hData = new Byte[1024];

            hData[1] = (Byte)FWDefine_T99U.ProFunByte.FW_PS_BYTE_LED_SETTING;
            hData[2] = byEffect;
            // The DIY effect (51) sends OneColor (10) in place of the caller's byType.
            if (byEffect == (int)FWDefine_T99U.EffectMode.DIY)
            {
                hData[3] = (Byte)FWDefine_T99U.EffectType.OneColor;
            }
            else
            {

                hData[3] = byType;
            }
            hData[4] = byLight;
            hData[5] = bySpeed;
            // Only Rotate (12) sets byte 6; every other effect sends 0 there.
            if (byEffect == (int)FWDefine_T99U.EffectMode.Rotate)
                hData[6] = 1;
            else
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
            Thread.Sleep(CMD_DELAY_T99U);

            return bResult;
        }

        //SetProfileNotice
        public bool SetProfileNotice_T99U()
        {
            // Sends the COLOR function byte with an all-zero payload, so the checksum is 255 minus
            // that byte.
            if (!m_bOpen) return true;

            bool bResult = false;
            Byte[] hData = new Byte[1024];

            hData[1] = (Byte)FWDefine_T99U.ProFunByte.FW_PS_BYTE_COLOR;
            hData[2] = 0;
            hData[3] = 0;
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
            Thread.Sleep(CMD_DELAY_T99U);

            return bResult;
        }

        //SetMacroRecordNotice
        public bool SetMacroRecordNotice_T99U(byte byState)
        {
            // Sends byState in byte 2 once and pauses CMD_DELAY_T99U.
            if (!m_bOpen) return true;

            bool bResult = false;
            Byte[] hData = new Byte[1024];

            hData[1] = (Byte)FWDefine_T99U.ProFunByte.FW_PS_BYTE_MACRO_RECORD;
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
            Thread.Sleep(CMD_DELAY_T99U);

            return bResult;
        }

        //SetMacro
        public bool SetMacroKey_T99U(byte[] macroArr, byte byindex)
        {
            if (!m_bOpen) return true;

            // Raised before the header; the final loop waits for the echo up to about 1.5 s.
            m_busy_T99U = true;
            bool bResult = false;
            byte[] hData = new byte[1024];

            hData[1] = (Byte)FWDefine_T99U.ProFunByte.FW_PS_BYTE_MACRO_SETTING;
            hData[2] = 0x00;
            // Byte 3 names the slot, and byte 4 (4) matches the four data writes below.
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
            Thread.Sleep(CMD_DELAY_T99U);


            byte[] tmpData = new byte[64];
            // macroArr needs at least 256 bytes for four chunks. A shorter array makes Array.Copy
            // throw ArgumentException, after any earlier chunks have already been written.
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

            // The wait's outcome does not change the return value, which comes from the writes.
            for (int ii = 0; ii < 1500 && m_busy_T99U; ii++) Thread.Sleep(1);
            return bResult;

        }

        //SetKeyMatrix
        public bool SetKeyMatrix_T99U()
        {
            // Sends m_fwProfileInfo_T99U as a header plus eight 64-byte writes (512 bytes), then
            // waits for the echo up to about 2 s.
            if (!m_bOpen) return true;

            // Raised before the header, so only an acknowledgement that arrives after it clears
            // it.
            m_busy_T99U = true;
            bool bResult = false;
            byte[] hData = new byte[1024];

            hData[1] = (Byte)FWDefine_T99U.ProFunByte.FW_PS_BYTE_KEY_MARTIX_SETTING;
            hData[2] = 0x00;
            hData[3] = 0x00;
            // Byte 4 is 8, matching the eight data writes below.
            hData[4] = 0x08;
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
            Thread.Sleep(CMD_DELAY_T99U);

            // Clearing the whole 1024-byte buffer first leaves zeros wherever OutData writes
            // nothing.
            Array.Clear(hData, 0, hData.Length);
            //reset Keymartix
            m_fwProfileInfo_T99U.OutData(hData);
            byte[] tmpData = new byte[64];

            // Eight chunks cover bytes 0 to 511 of the serialised data; chunk i starts at i * 64,
            // so the last starts at 448.
            for (int i = 0; i < 8; i++)
            {
                tmpData = new byte[64];
                Array.Copy(hData, i * 64, tmpData, 0, tmpData.Length);

                bResult |= !HidDevice.HidDevice_Write(dwDeviceID                           // Handle
                                                    , tmpData                          // Report
                                                    , 64                              // ReportLength
                                                    , (UInt32)m_pDevContent.DeviceID  // ID
                                                    );
            }
            // Waits for ProcessCallBack_T99U to clear the flag, for at most 2000 sleeps.
            for (int ii = 0; ii < 2000 && m_busy_T99U; ii++) Thread.Sleep(1);

            return bResult;

        }

        //SetPerKeyColor
        public bool SetPerKeyColor_T99U()
        {
            // Same header-plus-eight-chunks transfer as SetKeyMatrix_T99U, with
            // m_fwPerKeyInfo_T99U as the source. It neither raises nor waits for m_busy_T99U, and
            // pauses CMD_DELAY_T99U once after the last chunk.
            if (!m_bOpen) return true;

            bool bResult = false;
            byte[] hData = new byte[1024];

            hData[1] = (Byte)FWDefine_T99U.ProFunByte.FW_PS_BYTE_PER_KEY;
            hData[2] = 0x00;
            hData[3] = 0x00;
            hData[4] = 0x08;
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
            Thread.Sleep(CMD_DELAY_T99U);

            Array.Clear(hData, 0, hData.Length);
            //reset perKey
            m_fwPerKeyInfo_T99U.OutData(hData);
            byte[] tmpData = new byte[64];

            for (int i = 0; i < 8; i++)
            {
                tmpData = new byte[64];
                Array.Copy(hData, i * 64, tmpData, 0, tmpData.Length);

                bResult |= !HidDevice.HidDevice_Write(dwDeviceID                           // Handle
                                                    , tmpData                          // Report
                                                    , 64                              // ReportLength
                                                    , (UInt32)m_pDevContent.DeviceID  // ID
                                                    );
            }
            // One pause after all eight writes; there is none between chunks.
            Thread.Sleep(CMD_DELAY_T99U);

            return bResult;

        }

        //GetKeyMatrix
        public bool GetKeyMatrix_T99U()
        {
            // Puts a CmdByte value in byte 1 of the request, then reads a 504-byte feature report
            // into hData. Returns true when closed or when either call fails.
            if (!m_bOpen) return true;

            bool bResult = false;
            Byte[] hData = new Byte[1024];

            hData[1] = (Byte)FWDefine_T99U.CmdByte.FW_DESK_STATE_BIT_SYNC_GET;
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
            Thread.Sleep(CMD_DELAY_T99U);

            // The read asks for 504 bytes, where the other reads here ask for 9.
            bResult |= !HidDevice.HidDevice_GetFeature(dwDeviceID                           // Handle
                                                    , hData                          // Report
                                                    , 504                             // ReportLength
                                                    , (UInt32)m_pDevContent.DeviceID  // ID
                                                    );
            Thread.Sleep(CMD_DELAY_T99U);

            if (!bResult)
            {
                // Recreates the object if a caller set the public field to null, so SetData always
                // has a target.
                if (m_fwProfileInfo_T99U == null) m_fwProfileInfo_T99U = new FWProfileInfo_T99U();

                byte[] tmpData = new byte[FWProfileInfo_T99U.SIZE];
                // Copies FWProfileInfo_T99U.SIZE bytes starting at offset 8. SIZE must not exceed
                // 1016, the part of hData after that offset, or Array.Copy throws.
                Array.Copy(hData, 8, tmpData, 0, tmpData.Length);

                m_fwProfileInfo_T99U.SetData(tmpData);

            }

            return bResult;
        }

        //get LedPower
        public byte GetLedPower_T99U()
        {
            // Returns byte 2 of the reply. It gives 0xff when either call fails and 0 when the
            // driver is closed, so 0 can mean closed as well as a reported value.
            if (!m_bOpen) return 0;

            bool bResult = false;
            Byte[] hData = new Byte[1024];

            hData[1] = (Byte)FWDefine_T99U.ProFunByte.FW_PS_BYTE_GET_LED_ON_OFF;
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
            Thread.Sleep(CMD_DELAY_T99U);
            bResult |= !HidDevice.HidDevice_GetFeature(dwDeviceID                           // Handle
                                                    , hData                          // Report
                                                    , 9                             // ReportLength
                                                    , (UInt32)m_pDevContent.DeviceID  // ID
                                                    );
            Thread.Sleep(CMD_DELAY_T99U);
            Byte byte_ret = 0xff;
            if (!bResult)
            {
                byte_ret = hData[2];
            }
            return byte_ret;

        }
        public Color GetColor_T99U()
        {

            // Same exchange as GetColor_MQ0U5, with CMD_DELAY_T99U pauses and no m_bOpen test. A
            // failure yields the default Color, whose alpha is 0. ProcessCallBack_T99U calls it
            // for the Custom colour index.
            bool bResult = false;
            Byte[] hData = new Byte[1024];

            hData[1] = (Byte)FWDefine_T99U.ProFunByte.FW_PS_BYTE_RGB_GET;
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
            Thread.Sleep(CMD_DELAY_T99U);

            bResult |= !HidDevice.HidDevice_GetFeature(dwDeviceID                           // Handle
                                                    , hData                          // Report
                                                    , 9                             // ReportLength
                                                    , (UInt32)m_pDevContent.DeviceID  // ID
                                                    );
            Thread.Sleep(CMD_DELAY_T99U);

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
        //get fw ver
        public int GetFWver_T99U()
        {
            // Returns byte 3 of the reply, or 0 when closed or when either call fails; the read is
            // attempted even after a failed request.
            if (!m_bOpen) return 0;

            bool bResult = false;
            Byte[] hData = new Byte[1024];

            hData[1] = (Byte)FWDefine_T99U.ProFunByte.FW_PS_BYTE_VER_GET;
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
            Thread.Sleep(CMD_DELAY_T99U);


            bResult |= !HidDevice.HidDevice_GetFeature(dwDeviceID                           // Handle
                                                    , hData                          // Report
                                                    , 9                             // ReportLength
                                                    , (UInt32)m_pDevContent.DeviceID  // ID
                                                    );
            Thread.Sleep(CMD_DELAY_T99U);

            int ret = 0;
            if (!bResult)
            {
                ret = hData[3];
            }

            return ret;
        }

    }
}
