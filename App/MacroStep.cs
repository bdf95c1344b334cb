/*
 * One serializable macro step that holds a key-up flag, a map byte, a delay and a command byte,
 * with reset, copy and field-by-field comparison helpers.
 */
using System;

namespace App
{
    [Serializable()]
    public class MacroStep
    {
        public bool IsKeyUp;
        public byte map;
        public int wDelay;
        public byte command;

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

        /// <summary>
        /// Leaves command at 0, as the parameterless reset does.
        /// </summary>
        public void InitValue(bool _IsKeyUp, byte _map, int _wDelay)
        {
            IsKeyUp = _IsKeyUp;
            map = _map;
            wDelay = _wDelay;
            command = 0;
        }

        public MacroStep Clone()
        {
            // A shallow copy is a full copy here, since every field is a value type.
            return (MacroStep)this.MemberwiseClone();
        }

        public bool Comapre(MacroStep _macroStep)
        {
            return this.IsKeyUp == _macroStep.IsKeyUp && this.map == _macroStep.map && this.wDelay == _macroStep.wDelay && this.command == _macroStep.command;

        }
    }
};
