/*
 * Serializable button key for mouse functions: its function code starts at the no-value entry, and
 * GetName maps each known code to a readable label.
 */
using System;

namespace App.Struct
{

    [Serializable]
    public class MouseKey : BtnKey
    {
        public enum FuncTypes
        {
            NoValue = 80, //Empty
            LeftClick = 81,
            RightClick = 82,
            ScrollClick = 83,
            Backward = 84,
            Foward = 85,
            DPIKey = 86
        }

        public MouseKey() { func = (int)FuncTypes.NoValue; }

        public override string GetName()
        {
            switch ((FuncTypes)func)
            {
                case FuncTypes.LeftClick:
                    return "Left Click";
                case FuncTypes.RightClick:
                    return "Right Click";
                case FuncTypes.ScrollClick:
                    return "Middle Click";
                case FuncTypes.Backward:
                    return "Backward";
                case FuncTypes.Foward:
                    return "Forward";
                case FuncTypes.DPIKey:
                    return "DPI Key";
                default:
                    // Any code outside the known mouse entries, including no-value itself, is
                    // reset to no-value before the generic label is returned, so GetName can
                    // change the key's state.
                    func = (int)FuncTypes.NoValue;
                    return "MOUSE_FUNCTION";
            }
        }
    }
}
