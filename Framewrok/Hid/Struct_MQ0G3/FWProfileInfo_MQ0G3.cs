/*
 * Holds device constants and a fixed 32-byte profile buffer. FWDefine_MQ0G3 groups enum codes for
 * key functions, media keys, mouse buttons and lighting modes, along with a byte table and size
 * limits. FWProfileInfo_MQ0G3 wraps one byte array: SetData fills it, OutData reads it back, Clone
 * duplicates it and IsSameValue compares two buffers byte by byte.
 */
using System;

namespace Framewrok.Hid.Struct_MQ0G3
{
    public class FWDefine_MQ0G3 : FWDefine
    {
        public const int MACRO_MAX_CONTENT = 256;
        public const int DPI_MAX_CONTENT = 28;

        public enum FunctionKey
        {
            DefaultKey = 136,
            MouseKey = 1,
            KeyboardKey = 2,
            ACPIKey = 3,
            MediaKey = 4,
            DPIChange = 5,
            MacroKey = 8,
            DisableKey = 176
        }
        public readonly static Byte[] DPIValue = { 0x00, 0x02,0x03, 0x04, 0x05, 0x06,0x07,0x09,0x0A,0x0B,0x0C,0x0D,0x0E,0x10,0x11,0x12,
                                                   0x13,0x14,0x16,0x17,0x18,0x19,0x1A,0x1B,0x1D,0x1E,0x1F,0x20,0x21,0x23,0x25,0x26,
                                                   0x27,0x28,0x29,0x2A,0x2C,0x2D,0x2E,0x2F,0x30,0x32,0x33,0x34,0x35,0x36,0x38,0x39,
                                                   0x3A,0x3B,0x3C,0x3E,0x3F,0x40,0x41,0x42,0x44,0x45,0x46,0x47,0x48,0x4A,0x4B,0x4C,
                                                   0x4D,0x4E,0x50,0x51,0x52,0x53,0x54,0x56,0x57,0x58,0x59,0x5A,0x5C,0x5D,0x5E,0x5F,
                                                   0x60,0x62,0x63,0x64,0x65,0x66,0x68,0x69,0x6A,0x6B,0x6C,0x6E,0x6F,0x70,0x71,0x72,
                                                   0x74,0x75,0x76,0x77,0x78,0x7A,0x7B,0x7C,0x7D,0x7E,0x80,0x81,0x82,0x83,0x84,0x86,
                                                   0x87,0x88,0x89,0x8A,0x8C,0x8D,0x8E,0x8F,0x90,0x92,0x93,0x94,0x95,0x96,0x98,0x99,
                                                   0x9A,0x9B,0x9C,0x9E,0x9F,0xA0,0xA1,0xA2,0xA4,0xA5,0xA6,0xA7,0xA8,0xAA,0xAB,0xAC,
                                                   0xAD,0xAE,0xB0,0xB1,0xB2,0xB3,0xB4,0xB5,0xB6,0xB7,0xB8,0xB9,0xBA,0xBB,0xBC,0xBD
                                                 };
        public enum BtnKey
        {
            VolumeUP = 233,
            VolumeDown = 234,
            MuteVolume = 226,
            PlayPause = 205,
            PreviousTrack = 182,
            NextTrack = 181,
            Stop = 183
        }

        public enum MouseKeyCode
        {
            Middle = 0,
            Left = 1,
            Right = 2,
            Back = 3,
            Forward = 4,
            DPIKey = 5
        }

        public enum EffectMode
        {
            LedOff = 0X00,
            Static = 0X01,
            Breathing = 0x02,
            Neon = 0x08
        }

        public enum EffectType
        {
            OneColor = 0x0a,
            Rainbow = 0x09
        }
    }



    public class FWProfileInfo_MQ0G3 
    {
        public const int SIZE = 32;
        /// <summary>
        /// The length is fixed at SIZE bytes for the object's whole life. readonly pins only the
        /// reference, so SetData overwrites the contents in place, and any caller holding this
        /// array sees the change.
        /// </summary>
        public readonly Byte[] FWData = new Byte[SIZE];
        /// <summary>
        /// Produces an independent copy. The new instance has its own array, and SetData copies all
        /// 32 bytes into it, so later edits to either object do not affect the other.
        /// </summary>
        public FWProfileInfo_MQ0G3 Clone()
        {
            FWProfileInfo_MQ0G3 obj = new FWProfileInfo_MQ0G3();
            obj.SetData(FWData);

            return obj;
        }

        /// <summary>
        /// Compares all SIZE bytes and stops at the first difference. obj must be non-null; its
        /// array always has the same fixed length, so the indexing stays in range.
        /// </summary>
        public bool IsSameValue(FWProfileInfo_MQ0G3 obj)
        {
            bool rtn = true;

            for (int i = 0; i < FWData.Length; i++)
            {
                if (FWData[i] != obj.FWData[i])
                {
                    rtn = false;
                    break;
                }
            }

            return rtn;
        }
       
        /// <summary>
        /// Copies exactly SIZE bytes from the start of srcData and ignores any bytes past that.
        /// Array.Copy throws ArgumentException if srcData is shorter than 32 bytes, and
        /// ArgumentNullException if it is null.
        /// </summary>
        public void SetData(byte[] srcData)
        {
            Array.Copy(srcData, 0, FWData, 0, FWData.Length);
        }
        /// <summary>
        /// Writes the 32 bytes into the start of targetData and leaves the rest of a longer array
        /// untouched. A shorter array makes Array.Copy throw.
        /// </summary>
        public void OutData(byte[] targetData)
        {
            Array.Copy(FWData, 0, targetData, 0, FWData.Length);
        }
    }
}
