/*
 * Holds a keyboard lighting setup as plain public fields: effect mode, colour source, brightness,
 * tempo, ten palette colours with visibility flags, and one colour per key.
 */
using System.Drawing;

namespace Framewrok.Hid.Struct_T95U
{
    public class LightingData_T95U
    {
        public enum EffectModeKind { Static, Breathing, RainbowWave, Neon, RainDrop, PiLi3, Rotate, Scanner };
        public enum EffectColorType { OneColor, Rainbow, PerKey };
        public EffectModeKind effMode;
        public EffectColorType effColorType;
        public Color RectColor = new Color();
        public int iBrightness;
        public int iTempo;
        public int iSelColor;
        public Color[] CircleColor = new Color[10];
        public bool[] ShowCircleColor = new bool[10];
        public bool bDisableLed = false;
        /// <summary>
        /// Sized by StructDefine_T95U.KEY_NUM; entries stay the default Color until set.
        /// </summary>
        public Color[] btnKeyColor = new Color[StructDefine_T95U.KEY_NUM];

        public LightingData_T95U()
        {

        }
    }
}
