namespace Framewrok.Hid
{
    /// <summary>
    /// The protocol numbering every model's FWDefine_* shares: each command byte is distinct and
    /// none is 0xFF, which marks a report the device sends by itself.
    /// </summary>
    public class FWDefine
    {
        public enum CmdByte : byte
        {
            FW_DESK_STATE_BIT_SYNC_GET = 0x20,
            Fw_CMD_BYTE_CLEAR_PAIRING_RECODE = 0x21,
            FW_CMD_BYTE_SET = 0x30,
            FW_CMD_BYTE_GET = 0x31,
            FW_CMD_BYTE_ENTER = 0x32,
        }

        public enum ProFunByte : byte
        {
            FW_PS_BYTE_DEFAULT = 0x01,
            FW_PS_BYTE_LED_OFF = 0x02,
            FW_PS_BYTE_LED_SETTING = 0x03,
            FW_PS_BYTE_RGB_SETTING = 0x04,
            FW_PS_BYTE_RGB_GET = 0x05,
            FW_PS_BYTE_GET_LED_ON_OFF = 0x06,
            FW_PS_BYTE_SLEEP = 0x07,
            FW_PS_BYTE_KB_MOD = 0x08,
            FW_PS_BYTE_MACRO_RECORD = 0x09,
            FW_PS_BYTE_MACRO_SETTING = 0x0A,
            FW_PS_BYTE_KEY_MARTIX_SETTING = 0x0B,
            FW_PS_BYTE_PER_KEY = 0x0C,
            FW_PS_BYTE_COLOR = 0x0D,
            FW_PS_BYTE_VER_GET = 0x0E,
            FW_PS_BYTE_DPI_SETTING = 0x10,
            FW_PS_BYTE_LOD = 0x11,
            FW_PS_BYTE_RR_SET = 0x12,
            FW_PS_BYTE_AP_CHECK = 0x13,
            FW_PS_BYTE_GET = 0x14,
            FW_PS_BYTE_KEY_MARTIX = 0x15,
            FW_PS_BYTE_MAC_DATA_GET = 0x16,
            FW_PS_BYTE_MAC_DATA_SET = 0x17,
        }

        /// <summary>
        /// Colour index of the lighting report, in the order of the App's colour table.
        /// </summary>
        public enum ColorType : byte
        {
            Red,
            Orange,
            Yellow,
            Green,
            Aquamarine,
            Bule,
            Violet,
            White,
            Custom,
        }
    }
}
