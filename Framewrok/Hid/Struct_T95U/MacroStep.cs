/*
 * Represents one macro action: a key code, a press or release, the delay before the next action
 * and a command byte. It is serializable and is copied or compared field by field.
 */
using System;

namespace Framewrok.Hid.Struct_T95U
{

    [Serializable]
    public class MacroStep
    {
        public bool IsKeyUp;    //標示按鍵為KeyDown或KeyUp
        public byte map;        //按鍵的地址
        public int wDelay;      //與下一個Action的間隔時間
        public byte command;  // P95U + (+、-、D、L)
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
        public void InitValue(bool _IsKeyUp,byte _map,int _wDelay)
        {
            IsKeyUp = _IsKeyUp;
            map = _map;
            wDelay = _wDelay;
            command = 0;
        }

        public MacroStep Clone()
        {
            // Every field is a value type, so this shallow copy is fully independent of the
            // original.
            return (MacroStep)MemberwiseClone();
        }

        //比較
        public bool Comapre(MacroStep _macroStep)
        {
            // Unlike MacroDocument_T95U.IsSameArrayList, this also compares command.
            if (this.IsKeyUp == _macroStep.IsKeyUp && this.map == _macroStep.map && this.wDelay == _macroStep.wDelay && this.command == _macroStep.command)
                return true;
            else
                return false;
        }
    }
}
