/*
 * Holds a profile's lighting settings: effect mode, one color or rainbow, brightness, tempo,
 * iSelColor, RectColor, ten circle colors with show flags, and an LED-off switch.
 * ProfileData_MQ0U5 saves and loads these settings.
 */
using System.Drawing;

namespace Framewrok.Hid.Struct_MQ0U5
{
    public class LightingData_MQ0U5
    {
        public enum EffectModeKind
        {
            Static = 0,
            Breathing ,
            Neon 
        }

        public enum EffectColorType
        {
            OneColor = 0,
            Rainbow 
        }
        public EffectModeKind effMode = 0;
        public EffectColorType effColorType = 0;
        public int iBrightness;

        public int iTempo;
        public int iSelColor;
        public Color RectColor=new Color();
        public Color[] CircleColor = new Color[10];
        public bool[] ShowCircleColor = new bool[10];
        public bool bDisableLed = false;

    }
}
