/*
 * Handles the FLX900 model. ProcessCallBack_FLX900 receives input reports from the native layer.
 * When a report announces a lighting change made on the device, it loads the current profile file
 * named through UseData_FLX900, copies brightness, tempo and effect into it, saves it and notifies
 * the UI. The other methods send nine-byte feature reports with the class's checksum and pause
 * CMD_DELAY_FLX900 milliseconds after sending. GetFWver_FLX900 also reads the reply back.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Threading;
using Framewrok.Tools;
using System.Drawing;
using Framewrok.Hid.Struct_FLX900;

namespace Framewrok.Hid
{
    public partial class UsbDriver : ContainerControl
    {
        /// <summary>
        /// FW_FLX900
        /// </summary>

        public int CMD_DELAY_FLX900 = 50;
        /// <summary>
        /// Supplies CurProfileName; it is reloaded on every lighting report before the profile path
        /// is built.
        /// </summary>
        private UseData_FLX900 useData_FLX900 = new UseData_FLX900();
        /// <summary>
        /// Working copy of a profile file. Each lighting report points it at the current file,
        /// loads it, edits the lighting fields and saves it again.
        /// </summary>
        private ProfileData_FLX900 m_profileData_FLX900 = new ProfileData_FLX900();

        /// <summary>
        /// Called by the native layer with a pointer and length for each input report, on whatever
        /// thread the native side uses. The report is expected to be at least seven bytes long,
        /// because the tests and the lighting branch read bytes 0 to 6.
        /// </summary>
        internal void ProcessCallBack_FLX900(int ID, IntPtr pBuffer, int Length)
        {

            // Copies the report out of native memory at once; every test below reads this managed
            // copy.
            Byte[] tmpData = new Byte[Length];
            System.Runtime.InteropServices.Marshal.Copy(pBuffer, tmpData, 0, Length);

            System.Diagnostics.Debug.WriteLine("ID:" + Convert.ToString(ID) +
                ",pBuffer=" + Convert.ToString(pBuffer) +
                "Length=" + Convert.ToString(Length));
            Console.WriteLine("ID:" + Convert.ToString(ID) +
                ",pBuffer=" + Convert.ToString(pBuffer) +
                "Length=" + Convert.ToString(Length));
            String str = "";
            // Logs at most the first eight bytes: a 5-byte report prints five values, a 64-byte
            // report prints eight.
            int ioutMaxLen = (Length < 8) ? Length : 8;
            for (int i = 0; i < ioutMaxLen; i++)
            {
                str = str + "0x" + Convert.ToString(tmpData[i], 16) + " ";

            }
            Debug.WriteLine(str + "\n");
            Console.WriteLine(str + "\n");
            // Bytes 1 and 2 are bytes, so ">= 0xff" holds only when they equal 0xff. After
            // FW_CMD_BYTE_ENTER, that marks a report carrying the device's own lighting state in
            // bytes 3 to 6.
            if (tmpData[0] == (Byte)FWDefine_FLX900.CmdByte.FW_CMD_BYTE_ENTER &&
                tmpData[1] >= 0xff &&
                tmpData[2] >= 0xff)
            {
                // The current profile name is read again each time, so the edits below go into
                // whichever profile is active when the report arrives.
                useData_FLX900.Load();
                m_profileData_FLX900.FullFilePathName = StructDefine_FLX900.ProfilePath + useData_FLX900.CurProfileName + ".xml";
                m_profileData_FLX900.LoadProfile();


                // Bytes 3 to 6 hold brightness level, colour index, effect and tempo; this handler
                // does not use the colour index.
                Byte iBri = tmpData[3];
                Byte icolor = tmpData[4];
                Byte iEffect = tmpData[5];
                Byte iTempo = tmpData[6];

                // Tempo is stored inverted: device value 1 becomes 4 and 0 becomes 5. Nothing
                // clamps it, so a device value above 5 gives a negative tempo.
                m_profileData_FLX900.lightData.iTempo = 5 - iTempo;

                // Brightness level times 25, so level 4 is stored as 100.
                m_profileData_FLX900.lightData.iBrightness = iBri * 25;

                // These starting values stay when iEffect matches no case: Static with one colour,
                // and the stored colours untouched.
                LightingData_FLX900.EffectModeKind ieffMode = LightingData_FLX900.EffectModeKind.Static;
                LightingData_FLX900.EffectColorType ieffColType = LightingData_FLX900.EffectColorType.OneColor;

                Color colVal = new Color();
                switch ((FWDefine_FLX900.EffectMode)iEffect)
                {
                    case FWDefine_FLX900.EffectMode.Static:
                        ieffMode = LightingData_FLX900.EffectModeKind.Static;
                        ieffColType = LightingData_FLX900.EffectColorType.OneColor;

                        // Static forces the fixed RGB (0, 255, 255) into the selected circle
                        // colour, the rectangle colour and both key colours. The other effects
                        // leave the stored colours alone and only switch the colour type to
                        // Rainbow.
                        colVal = Color.FromArgb(0x00, 0xff, 0xff);

                        m_profileData_FLX900.lightData.CircleColor[m_profileData_FLX900.lightData.iSelColor] = colVal;
                        m_profileData_FLX900.lightData.RectColor = colVal;
                        m_profileData_FLX900.lightData.btnKeyColor[0] = colVal;
                        m_profileData_FLX900.lightData.btnKeyColor[1] = colVal;

                        break;
                    case FWDefine_FLX900.EffectMode.Breathing:
                        ieffMode = LightingData_FLX900.EffectModeKind.Breathing;
                        ieffColType = LightingData_FLX900.EffectColorType.Rainbow;
                        break;
                    case FWDefine_FLX900.EffectMode.Neon:
                        ieffMode = LightingData_FLX900.EffectModeKind.Neon;
                        ieffColType = LightingData_FLX900.EffectColorType.Rainbow;
                        break;
                    case FWDefine_FLX900.EffectMode.Scanner:
                        ieffMode = LightingData_FLX900.EffectModeKind.Scanner;
                        ieffColType = LightingData_FLX900.EffectColorType.Rainbow;
                        break;
                    case FWDefine_FLX900.EffectMode.DIY:
                        ieffMode = LightingData_FLX900.EffectModeKind.DIY;
                        ieffColType = LightingData_FLX900.EffectColorType.Rainbow;
                        break;
                }
                // LedOff is tested after the switch and changes only the mode. The switch has no
                // LedOff case, so the colour type stays OneColor.
                if (iEffect == (int)FWDefine_FLX900.EffectMode.LedOff)
                {
                    ieffMode = LightingData_FLX900.EffectModeKind.LedOff;
                }

                // Slots 0 and 1 of effMode and effColorType always receive the same values,
                // because the report carries one setting for the whole device.
                m_profileData_FLX900.lightData.effMode[0] = ieffMode;
                m_profileData_FLX900.lightData.effMode[1] = ieffMode;
                m_profileData_FLX900.lightData.effColorType[0] = ieffColType;
                m_profileData_FLX900.lightData.effColorType[1] = ieffColType;

                // Saving before the UI message means the values are on disk by the time the
                // message is sent.
                m_profileData_FLX900.Save();
                FormFrame.RunUIMessage((UInt32)CmdFun_FLX900.CmdID_HidToUI.UM_FW_SET_ENTER_INFO, 0, 0, "FLX900");


            }
        }

        //Default



        /* Drive */
        public bool SetDefault_FLX900()
        {
            // Sends the default command with 0xff in byte 2. Like every FLX900 sender, it returns
            // true while the driver is closed or when the write fails, and false otherwise.
            if (!m_bOpen) return true;

            bool bResult = false;
            Byte[] hData = new Byte[1024];

            // Bytes 2 to 7 are the command's payload; the checksum below covers bytes 1 to 7.
            hData[1] = (Byte)FWDefine_FLX900.ProFunByte.FW_PS_BYTE_DEFAULT;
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
            // A false return from the native write becomes true in bResult.
            bResult |= !HidDevice.HidDevice_SetFeature(dwDeviceID                           // Handle
                                                    , hData                          // Report
                                                    , 9                             // ReportLength
                                                    , (UInt32)m_pDevContent.DeviceID  // ID
                                                    );
            // The pause is taken whether the write succeeded or not. It delays the return by
            // CMD_DELAY_FLX900 ms, 50 unless a caller changes the public field.
            Thread.Sleep(CMD_DELAY_FLX900);

            return bResult;
        }


        //Enable
        public bool SetLedPower_FLX900(byte byEnable)
        {
            // byEnable goes unchanged into byte 2 of the LED_OFF command; the rest of the payload
            // is zero.
            if (!m_bOpen) return true;

            bool bResult = false;
            Byte[] hData = new Byte[1024];

            hData[1] = (Byte)FWDefine_FLX900.ProFunByte.FW_PS_BYTE_LED_OFF;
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
            Thread.Sleep(CMD_DELAY_FLX900);

            return bResult;
        }

        /// <summary>
        /// Two RGB triples fill bytes 2 to 7: first (byR, byG, byB), then (byR2, byG2, byB2).
        /// SetLedSyncColor uses the same layout for FLX900 but repeats one colour.
        /// </summary>
        public bool SetColor_FLX900(Byte byR, Byte byG, Byte byB, Byte byR2, Byte byG2, Byte byB2)
        {
            if (!m_bOpen) return true;

            bool bResult = false;
            Byte[] hData = new Byte[1024];

            hData[1] = (Byte)FWDefine_FLX900.ProFunByte.FW_PS_BYTE_RGB_SETTING;
            hData[2] = byR;
            hData[3] = byG;
            hData[4] = byB;
            hData[5] = byR2;
            hData[6] = byG2;
            hData[7] = byB2;

            m_msgEvent.Reset();
            Byte checkSum = (byte)((255 - (hData[1] + hData[2] + hData[3] + hData[4] + hData[5] + hData[6] + hData[7])));
            hData[8] = checkSum;

            UInt32 dwDeviceID = GetDeviceID(m_pDevContent.UsageDevice[0].Usage,
                                             m_pDevContent.UsageDevice[0].UsagePage,
                                             m_pDevContent.ProductID,
                                             m_pDevContent.VendorID);
            // One write, no retry; its result alone decides the return value.
            bResult |= !HidDevice.HidDevice_SetFeature(dwDeviceID                           // Handle
                                                    , hData                          // Report
                                                    , 9                             // ReportLength
                                                    , (UInt32)m_pDevContent.DeviceID  // ID
                                                    );
            Thread.Sleep(CMD_DELAY_FLX900);

            return bResult;
        }

        //SetColorType
        public bool SetColorType_FLX900(byte byEffect, byte byLight, byte bySpeed, byte byDir, byte byType)
        {
            // Wire order differs from parameter order. Byte 2 holds byEffect, 3 byType, 4 byLight,
            // 5 bySpeed and 6 byDir, and byte 7 is fixed at 1.
            if (!m_bOpen) return true;

            bool bResult = false;
            Byte[] hData = new Byte[1024];

            hData[1] = (Byte)FWDefine_FLX900.ProFunByte.FW_PS_BYTE_LED_SETTING;
            hData[2] = byEffect;
            hData[3] = byType;
            hData[4] = byLight;
            hData[5] = bySpeed;
            hData[6] = byDir;
            hData[7] = 1;

            m_msgEvent.Reset();
            Byte checkSum = (byte)((255 - (hData[1] + hData[2] + hData[3] + hData[4] + hData[5] + hData[6] + hData[7])));
            hData[8] = checkSum;
            UInt32 dwDeviceID = GetDeviceID(m_pDevContent.UsageDevice[0].Usage,
                                             m_pDevContent.UsageDevice[0].UsagePage,
                                             m_pDevContent.ProductID,
                                             m_pDevContent.VendorID);
            // The checksum above includes the fixed 1 in byte 7, so it changes with every other
            // byte.
            bResult |= !HidDevice.HidDevice_SetFeature(dwDeviceID                           // Handle
                                                    , hData                          // Report
                                                    , 9                             // ReportLength
                                                    , (UInt32)m_pDevContent.DeviceID  // ID
                                                    );
            Thread.Sleep(CMD_DELAY_FLX900);

            return bResult;
        }

        //get fw ver
        public int GetFWver_FLX900()
        {
            // Request then read: the request goes out as a feature write, and after
            // CMD_DELAY_FLX900 ms the reply is read back into the same buffer. The version is byte
            // 3 of the reply. The method returns 0 when closed or when either call fails, so a
            // reported 0 cannot be told apart from a failure.
            if (!m_bOpen) return 0;

            bool bResult = false;
            Byte[] hData = new Byte[1024];

            hData[1] = (Byte)FWDefine_FLX900.ProFunByte.FW_PS_BYTE_VER_GET;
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

            Thread.Sleep(CMD_DELAY_FLX900);

            // The read overwrites hData with the reply. Its result is ORed in, so a failed request
            // still marks the exchange failed even when the read succeeds.
            bResult |= !HidDevice.HidDevice_GetFeature(dwDeviceID                           // Handle
                                                    , hData                          // Report
                                                    , 9                             // ReportLength
                                                    , (UInt32)m_pDevContent.DeviceID  // ID
                                                    );
            // A second pause after the read, so the whole call takes at least twice
            // CMD_DELAY_FLX900.
            Thread.Sleep(CMD_DELAY_FLX900);

            int ret = 0;
            if (!bResult)
            {
                // Byte 3 is read only after both calls succeeded; otherwise ret stays 0.
                ret = hData[3];
            }

            return ret;
        }
    }
}
