/*
 * Plain field containers for lighting state (effect, colour mode, brightness, tempo, per-key
 * colours) and for keyboard lock and sleep settings. They hold no logic, so whatever code fills
 * them decides the valid ranges.
 */
using System;

using System.Drawing;

namespace Framewrok.Hid.Struct_T99U
{
    public class LightingData_T99U
    {
        /// <summary>
        /// Numbering runs 0x00–0x07 and differs from FWDefine_T99U.EffectMode, where Neon is 0x08
        /// rather than 0x03, so values cannot be cast directly between the two enums.
        /// </summary>
        public enum EffectModeKind
        {
            Static=0x00,
            Breathing=0x01,
            RainbowWave=0x02,
            Neon = 0x03,
            RainDrop = 0x04,
            PiLi3 = 0x05,
            Rotate = 0x06,
            Scanner = 0x07,
        };
        public enum EffectColorType
        {
            OneColor = 0x00,
            Rainbow = 0x01,
            PerKey = 0x02,
        };

        public EffectModeKind effMode;
        public EffectColorType effColorType;
        public Int32 iBrightness;
        public Int32 iTempo;
        public Int32 iSelColor;
        public Color RectColor = new Color();
        /// <summary>
        /// Both circle arrays have ten slots. new Color() and default array entries are the empty
        /// colour with every channel zero.
        /// </summary>
        public Color[] CircleColor = new Color[10];
        public bool[] ShowCircleColor = new bool[10];
        public bool bDisableLed = false;
        /// <summary>
        /// One colour per key, sized by StructDefine_T99U.KEY_NUM.
        /// </summary>
        public Color[] btnKeyColor = new Color[StructDefine_T99U.KEY_NUM];
    }
    public class SettingData_T99U
    {
        public bool bQuickmode = false;
        public bool bGamemode = false;
        public bool bLockWin = false;
        public bool bLockTab = false;
        public bool bLockAlt = false;
        public bool bLockLShift = false;
        public bool bLockApp = false;
        public int sleepMin;
    }
}
