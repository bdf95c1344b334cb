/*
 * Serializable button key that starts with its no-value function code and always reports the name
 * SNIPER.
 */
using System;

namespace App.Struct
{
    [Serializable]
    public class SniperKey : BtnKey
    {

        public int isniper = 0;

        public enum FuncTypes
        {
            NoValue = 64,
        }

        public SniperKey() { func = (int)FuncTypes.NoValue; }

        public override string GetName()
        {
            return "SNIPER";
        }
    }
}
