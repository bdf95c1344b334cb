/*
 * Plain holder of settings as public fields: quick and game mode switches, lock flags for several
 * keys, sleepMin and byKeyAssign.
 */
namespace App.Struct
{
    public class SettingData
    {
        public bool bQuickmode = false;
        public bool bGamemode = false;
        public bool bLockWin = false;
        public bool bLockTab = false;
        public bool bLockAlt = false;
        public bool bLockLShift = false;
        public bool bLockApp = false;
        public int sleepMin;
        public byte byKeyAssign;

    }
}
