namespace Framewrok.Hid
{
    /// <summary>
    /// LED sync commands that every model takes in byte 1 of a feature report, numbered apart
    /// from FWDefine's.
    /// </summary>
    public class CmdFun_T2
    {
        public enum CmdByte_FW : byte
        {
            FW_CMD_BYTE_LED_COLOR_SET = 0x40,
            FW_CMD_BYTE_SYNC_SET = 0x41,
            FW_CMD_BYTE_SYNC_DATA_SET = 0x42,
        }
    }

    /// <summary>
    /// Messages the HID side posts: UM_HID_CONTROL_INFO to its own window (a device came or went,
    /// HidProcess's WM_DEVICE_PLUG), the others to a device UI after a change made on the device
    /// itself; those are the UIs' WM_SYNC_* numbers.
    /// </summary>
    public class CmdFun
    {
        public enum CmdID_HidToUI : uint
        {
            UM_HID_CONTROL_INFO = 5124,
            UM_FW_SET_ENTER_INFO = 5168,
            UM_FW_SET_KB_MOD_GMODE_INFO = 5169,
            UM_FW_SET_KB_MOD_LKWIN_INFO = 5170,
            UM_FW_SET_MOUSE_INFO = 5172,
            UM_FW_BATTERY_RESULT = 5178,
            UM_FW_SET_APPLY_SUC = 5179,
            UM_FW_SET_APPLY_FIL = 5180,
        }
    }

    public class CmdFun_T95U : CmdFun { }
    public class CmdFun_T99U : CmdFun { }
    public class CmdFun_FLX900 : CmdFun { }
    public class CmdFun_MQ0U5 : CmdFun { }
    public class CmdFun_MQ0G3 : CmdFun { }
}
