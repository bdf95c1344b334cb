/*
 * Represents one macro action: a key code, a delay, a command byte and a press/release flag. It
 * supports reset, shallow copy and field-by-field comparison.
 */
using System;

namespace Framewrok.Hid.Struct_MQ0G3
{
    [Serializable]
    public class MacroStep
    {
        public byte map = 0;
        public Int32 wDelay;
        public Byte command = 0;
        public Boolean IsKeyUp = false;

        public MacroStep()
        {
            InitValue();
        }

        public void InitValue()
        {
            IsKeyUp = false;
            map = 0;
            wDelay = 0;
            command = 0;
        }

        public void InitValue(Boolean _IsKeyUp, byte _map, Int32 _wDelay)
        {
            IsKeyUp = _IsKeyUp;
            map = _map;
            wDelay = _wDelay;
            command = 0;
        }

        /// <summary>
        /// MemberwiseClone is enough here because every field is a value type, so the copy shares
        /// nothing with the original.
        /// </summary>
        public MacroStep Clone()
        {
            return (MacroStep)this.MemberwiseClone();
        }

        /// <summary>
        /// Returns true only when all four fields match, command included.
        /// </summary>
        public Boolean Comapre(MacroStep _macroStep)
        {
            if ((IsKeyUp == _macroStep.IsKeyUp) &&
                (map == _macroStep.map) &&
                (wDelay == _macroStep.wDelay) &&
                (command == _macroStep.command))
                return true;
            else
                return false;
        }
    }
}
