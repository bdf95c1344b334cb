/*
 * Holds device settings as plain public fields: a sleepMin value, quick and game mode switches,
 * and lock flags for Win, Tab, Alt, left Shift and App keys.
 */
namespace Framewrok.Hid.Struct_T95U
{
    public class SettingData_T95U
    {
        public int sleepMin;
        public bool bQuickmode = false;
        public bool bGamemode = false;
        public bool bLockWin = false;//Win
        public bool bLockTab = false;
        public bool bLockAlt = false;
        public bool bLockLShift = false;
        public bool bLockApp = false;//List

        public SettingData_T95U()
        {

        }
    }

}
