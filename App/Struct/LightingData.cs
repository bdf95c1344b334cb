/*
 * Plain holder for one lighting setup, with all fields public: an effect mode and colour type from
 * the nested enums, brightness, tempo, iSelColor, a rectangle colour, ten circle colours with ten
 * ShowCircleColor flags, a LED disable switch and per-key colours.
 */
using System;
using System.Drawing;

namespace App.Struct
{
    public class LightingData
    {
        #region Enum 列舉

        public enum EffectModeKind
        {
            Static = 0x00,
            Breathing = 0x01,
            RainbowWave = 0x02,
            Neon = 0x03,
            RainDrop = 0x04,
            PiLi3 = 0x05,
            Rotate = 0x06,
            Scanner = 0x07,
        }

        public enum EffectColorType
        {
            OneColor = 0x00,
            Rainbow = 0x01,
            PerKey = 0x02,
        }

        #endregion

        public EffectModeKind effMode;
        public EffectColorType effColorType;
        public Color RectColor = new Color();
        public Int32 iBrightness;
        public Int32 iTempo;
        public Int32 iSelColor;
        public Color[] CircleColor = new Color[10];
        public Boolean[] ShowCircleColor = new Boolean[10];
        public Boolean bDisableLed = false;


        /// <summary>
        /// One colour per key, sized by Commdefines.KEY_NUM; each element starts as the default,
        /// empty Color until filled.
        /// </summary>
        public Color[] btnKeyColor = new Color[Commdefines.KEY_NUM];


    }
}
