/*
 * Holds the fixed codes and the profile block for one device model. The enums in FWDefine_MQ0U5
 * give the byte values used for multimedia, DPI, lighting and key functions. FWProfileInfo_MQ0U5
 * keeps a 32-byte block and copies, compares and exports it.
 */
using System;
using System.Windows.Forms;


namespace Framewrok.Hid.Struct_MQ0U5
{
    public class FWDefine_MQ0U5 : FWDefine
    {
        #region Macro
        public const int MACRO_MAX_CONTENT = 256;       //Macro一共有256个内容
        public const int DPI_MAX_CONTENT = 28;       //DPI一共有28个内容
        #endregion

        #region Multimedia Define
        
        public enum BtnKey
        {
            VolumeUP =  0xE9,
            VolumeDown = 0xEA,
            MuteVolume = 0xE2,
            PlayPause = 0xCD,
            PreviousTrack = 0xB6,
            NextTrack = 0xB5,
            Stop = 0xB7,
        }
        #endregion

        #region DPI Define
               
        public enum DPIChange
        {
            DPIcycle,
            DPIadd,
            DPIless,
            LockX,
            LockY,
            Sniper,
        }

        #endregion 

        #region Effect Define
        
        public enum EffectMode
        {
            LedOff = 0x00,
            Static = 0x01,
            Breathing = 0x02,
            Neon = 0x08,
        }

        public enum EffectType
        {
            Rainbow = 0x09,
            OneColor = 0x0a,
        }
        #endregion
        #region Key Define
        public enum FunctionKey     //绝大多数都是键盘功能
        {
            DefaultKey = 0x88,      //按键的缺省值
            MouseKey = 0x04,        //鼠标按键
            KeyboardKey = 0x00,     //键盘按键所有的功能
            ACPIKey = 3,
            MediaKey = 3,           //多媒体按键
            DPIChange = 0x05,       //DPI
            MacroKey = 0x09,
            OnTheFly= 0xFF,
            DisableKey = 0xB0,      //无作用按键
        }

        public enum MouseKeyCode {  //鼠标按键的值
            Middle,
            Left,
            Right,
            Back,
            Forward,
        }
        #endregion
    }
    /// <summary>
    /// Every copy in or out moves exactly SIZE bytes. A source or target array shorter than 32
    /// makes Array.Copy throw ArgumentException, and a longer one is read or written only in its
    /// first 32 bytes.
    /// </summary>
    public class FWProfileInfo_MQ0U5
    {
        public const int SIZE = 32;
        public readonly byte[] FWData = new byte[SIZE];

        /// <summary>
        /// The new object gets its own 32-byte array, filled by SetData, so later changes to either
        /// copy do not reach the other.
        /// </summary>
        public FWProfileInfo_MQ0U5 Clone()
        {
            FWProfileInfo_MQ0U5 next = new FWProfileInfo_MQ0U5();
            next.SetData(FWData);
            return next;
        }

        /// <summary>
        /// Compares byte by byte and stops at the first difference. obj must not be null, or
        /// reading its FWData throws NullReferenceException.
        /// </summary>
        public bool IsSameValue(FWProfileInfo_MQ0U5 obj)
        {
            bool b = true;
            for (int i = 0; i < FWData.Length; i++)
            {
                if (FWData[i] != obj.FWData[i])
                {
                    b = false;
                    break;
                }
            }
            return b;
        }

        public void SetData(byte[] srcData)
        {
            Array.Copy(srcData, 0, FWData, 0, FWData.Length);
        }
        public void OutData(byte[] targetData)
        {
            Array.Copy(FWData, 0, targetData, 0, FWData.Length);
        }
    }
}
