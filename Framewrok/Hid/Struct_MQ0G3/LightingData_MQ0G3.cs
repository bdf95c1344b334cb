/*
 * Plain data holder for one lighting setup: effect mode, colour type, brightness, tempo, colour
 * selections and an LED-off flag.
 */
using System;
using System.Drawing;

namespace Framewrok.Hid.Struct_MQ0G3
{    
    public class LightingData_MQ0G3
    {
        /// <summary>
        /// These values are numbered 0, 1, 2, unlike the codes in FWDefine_MQ0G3.EffectMode, so
        /// converting between the two needs an explicit mapping.
        /// </summary>
        public enum EffectModeKind
        {
            Static = 0,
            Breathing = 1,
            Neon = 2
        }
        public enum EffectColorType
        {
            OneColor = 0,
            Rainbow = 1
        }
        public EffectModeKind effMode;
      
        public EffectColorType effColorType;
   
        public int iBrightness;

        public int iTempo;

        public int iSelColor;

        public Color RectColor = new Color();

        public Color[] CircleColor = new Color[10];

        public Boolean[] ShowCircleColor = new Boolean[10];

        public Boolean bDisableLed = false;
             
    }
}
