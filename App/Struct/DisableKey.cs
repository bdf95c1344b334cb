/*
 * Serializable button key that starts with its no-value function code and always reports the name
 * DISABLE.
 */
using System;

namespace App.Struct
{
    [Serializable]
    public class DisableKey : BtnKey
    {

        public enum FuncTypes
        {
            NoValue = 96,
        }

        public DisableKey() { func = (int)FuncTypes.NoValue; }

        public override string GetName()
        {
            return "DISABLE";
        }
    }
}
