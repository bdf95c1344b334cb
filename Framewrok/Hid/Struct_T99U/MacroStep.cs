/*
 * Holds one macro step: a key code, whether the step is a release, a delay and a command byte,
 * with helpers to reset, copy and compare it.
 */
using System;


namespace Framewrok.Hid.Struct_T99U
{
    /// <summary>
    /// Marks the type so its fields can be serialized at runtime.
    /// </summary>
    [Serializable()]
    public class MacroStep
    {
        #region member variables
        public Boolean IsKeyUp;
        public byte map;
        public Int32 wDelay;
        public byte command;
        #endregion

        #region Methods
        /// <summary>
        /// Macro Step constructor
        /// </summary>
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
        /// Sets the three given fields and resets command to 0.
        /// </summary>
        public void InitValue(bool _IsKeyUp, byte _map, Int32 _wDelay)
        {
            IsKeyUp = _IsKeyUp;
            map = _map;
            wDelay = _wDelay;
            command = 0;
        }
        /// <summary>
        /// Every field is a value type, so the shallow MemberwiseClone gives a fully independent
        /// step.
        /// </summary>
        public MacroStep Clone()
        {
            return (MacroStep)this.MemberwiseClone();
        }
        /// <summary>
        /// Comparing Macro Step in the variables of IsKeyUp, map, wDelay and command.
        /// </summary>
        public bool Comapre(MacroStep _macroStep)
        {
            // Equal only when all four fields match, command included.
            if (IsKeyUp == _macroStep.IsKeyUp && map == _macroStep.map && wDelay == _macroStep.wDelay && command == _macroStep.command)
                return true;
            else
                return false;
        }
        #endregion

    }
}
