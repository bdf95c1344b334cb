/*
 * One macro step: key code in map, a key-up flag, a delay in wDelay and a command byte, passed
 * between MacroDocument_MQ0U5 and its lists.
 */
using System;
namespace Framewrok.Hid.Struct_MQ0U5
{
    [Serializable]
    public class MacroStep
    {
        public bool IsKeyUp;
        public byte map;
        public Int32 wDelay;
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

        public void InitValue(bool _IsKeyUp, byte _map, Int32 _wDelay)
        {
            IsKeyUp = _IsKeyUp;
            map = _map;
            wDelay = _wDelay;
            command = 0;
        }

        public MacroStep Clone()
        {
            // All fields are value types, so the copy shares nothing with the original.
            return (MacroStep)this.MemberwiseClone();
        }
        // return true -  if input struct is same

        public bool Comapre(MacroStep _macroStep)
        {
            // Returns true only when all four fields match, command included; a null argument
            // throws.
            if (this.IsKeyUp == _macroStep.IsKeyUp
                && this.map == _macroStep.map
                && this.wDelay == _macroStep.wDelay
                && this.command == _macroStep.command)
                return true;
            else
                return false;
        }
    }
}
