namespace Framewrok.Hid.Struct_T99U
{
    /// <summary>
    /// Key tables indexed by firmware key position, 0x00 to 0x7D, giving 126 entries to match
    /// KEY_MATRIX_NUM in the per-key and profile blocks. Each entry holds the HID keyboard usage at
    /// that position, and 0 marks a position with no key. The two tables do not share indices. In
    /// the LED table an unconnected 0xFF slot at 0x05 moves F5 through PAUSE/BREAK up by one.
    /// Keypad plus, right shift, up arrow, application and right control also sit at different
    /// positions. Look a key up in the table for the job at hand and never reuse an index from the
    /// other.
    /// </summary>
    public class FWDefine_T99U : FWDefine
    {
        /// <summary>
        /// Maximum macro content length.
        /// </summary>
        public const int MACRO_MAX_CONTENT = 256;
        /// <summary>
        /// Basic key
        /// </summary>
        public static readonly byte[] FwKeyAssignKey = new byte[]
        {
            /* /FW NO *\ HID usage  Key                                             *
            \* ------ *                                                                */
            /*  0x00  */ 0x29 , // Esc
            /*  0x01  */ 0x3A , // F1
            /*  0x02  */ 0x3B , // F2
            /*  0x03  */ 0x3C , // F3
            /*  0x04  */ 0x3D , // F4
            /*  0x05  */ 0x3E , // F5
            /*  0x06  */ 0x3F , // F6
            /*  0x07  */ 0x40 , // F7
            /*  0x08  */ 0x41 , // F8
            /*  0x09  */ 0x42 , // F9
            /*  0x0A  */ 0x43 , // F10
            /*  0x0B  */ 0x44 , // F11
            /*  0x0C  */ 0x45 , // F12
            /*  0x0D  */ 0x46 , // PRT SC/SysRq
            /*  0x0E  */ 0x47 , // SCR LK
            /*  0x0F  */ 0x48 , // PAUSE/BREAK
            /*  0x10  */ 0    , // -
            /*  0x11  */ 0    , // -
            /*  0x12  */ 0    , // -
            /*  0x13  */ 0    , // -
            /*  0x14  */ 0    , // -
            /*  0x15  */ 0x35 , // ` ~
            /*  0x16  */ 0x1E , // 1 !
            /*  0x17  */ 0x1F , // 2 @
            /*  0x18  */ 0x20 , // 3 #
            /*  0x19  */ 0x21 , // 4 $
            /*  0x1A  */ 0x22 , // 5 %
            /*  0x1B  */ 0x23 , // 6 ^
            /*  0x1C  */ 0x24 , // 7 &
            /*  0x1D  */ 0x25 , // 8 *
            /*  0x1E  */ 0x26 , // 9 (
            /*  0x1F  */ 0x27 , // 0 )
            /*  0x20  */ 0x2D , // - _
            /*  0x21  */ 0x2E , // = +
            /*  0x22  */ 0x2A , // BACKSPACE
            /*  0x23  */ 0x49 , // INSERT
            /*  0x24  */ 0x4A , // HOME
            /*  0x25  */ 0x4B , // PAGE UP
            /*  0x26  */ 0x53 , // NUM LOCK
            /*  0x27  */ 0x54 , // P/ (NUM KP)
            /*  0x28  */ 0x55 , // P* (NUM KP)
            /*  0x29  */ 0x56 , // P- (NUM KP)
            /*  0x2A  */ 0x2B , // TAB
            /*  0x2B  */ 0x14 , // Q
            /*  0x2C  */ 0x1A , // W
            /*  0x2D  */ 0x08 , // E
            /*  0x2E  */ 0x15 , // R
            /*  0x2F  */ 0x17 , // T
            /*  0x30  */ 0x1C , // Y
            /*  0x31  */ 0x18 , // U
            /*  0x32  */ 0x0C , // I
            /*  0x33  */ 0x12 , // O
            /*  0x34  */ 0x13 , // P
            /*  0x35  */ 0x2F , // [ {
            /*  0x36  */ 0x30 , // ] }
            /*  0x37  */ 0x31 , // \ |
            /*  0x38  */ 0x4C , // DELETE
            /*  0x39  */ 0x4D , // END
            /*  0x3A  */ 0x4E , // PAGE DOWN
            /*  0x3B  */ 0x5F , // P7
            /*  0x3C  */ 0x60 , // P8
            /*  0x3D  */ 0x61 , // P9
            /*  0x3E  */ 0x57 , // P+ (NUM KP)
            /*  0x3F  */ 0x39 , // CAPS LOCK
            /*  0x40  */ 0x04 , // A
            /*  0x41  */ 0x16 , // S
            /*  0x42  */ 0x07 , // D
            /*  0x43  */ 0x09 , // F
            /*  0x44  */ 0x0A , // G
            /*  0x45  */ 0x0B , // H
            /*  0x46  */ 0x0D , // J
            /*  0x47  */ 0x0E , // K
            /*  0x48  */ 0x0F , // L
            /*  0x49  */ 0x33 , // ; :
            /*  0x4A  */ 0x34 , // ' "
            /*  0x4B  */ 0x32 , // # ~ (non-US)
            /*  0x4C  */ 0x28 , // RETURN
            /*  0x4D  */ 0    , // -
            /*  0x4E  */ 0    , // -
            /*  0x4F  */ 0    , // -
            /*  0x50  */ 0x5C , // P4
            /*  0x51  */ 0x5D , // P5
            /*  0x52  */ 0x5E , // P6
            /*  0x53  */ 0    , // -
            /*  0x54  */ 0xE1 , // L SHIFT
            /*  0x55  */ 0x64 , // \ | (non-US)
            /*  0x56  */ 0x1D , // Z
            /*  0x57  */ 0x1B , // X
            /*  0x58  */ 0x06 , // C
            /*  0x59  */ 0x19 , // V
            /*  0x5A  */ 0x05 , // B
            /*  0x5B  */ 0x11 , // N
            /*  0x5C  */ 0x10 , // M
            /*  0x5D  */ 0x36 , // , <
            /*  0x5E  */ 0x37 , // . >
            /*  0x5F  */ 0x38 , // / ?
            /*  0x60  */ 0    , // -
            /*  0x61  */ 0xE5 , // R SHIFT
            /*  0x62  */ 0    , // -
            /*  0x63  */ 0x52 , // UP
            /*  0x64  */ 0    , // -
            /*  0x65  */ 0x59 , // P1
            /*  0x66  */ 0x5A , // P2
            /*  0x67  */ 0x5B , // P3
            /*  0x68  */ 0    , // -
            /*  0x69  */ 0xE0 , // L CONTROL
            /*  0x6A  */ 0xE3 , // L-WINDOWS
            /*  0x6B  */ 0xE2 , // L ALT
            /*  0x6C  */ 0    , // -
            /*  0x6D  */ 0    , // -
            /*  0x6E  */ 0x2C , // SPACE
            /*  0x6F  */ 0    , // -
            /*  0x70  */ 0    , // -
            /*  0x71  */ 0    , // -
            /*  0x72  */ 0xE6 , // R ALT
            /*  0x73  */ 0xE7 , // R-WINDOWS
            /*  0x74  */ 0    , // -
            /*  0x75  */ 0x65 , // APPLICATION
            /*  0x76  */ 0xE4 , // R CONTROL
            /*  0x77  */ 0x50 , // LEFT
            /*  0x78  */ 0x51 , // DOWN
            /*  0x79  */ 0x4F , // RIGHT
            /*  0x7A  */ 0x62 , // P0
            /*  0x7B  */ 0    , // -
            /*  0x7C  */ 0x63 , // P. (NUM KP)
            /*  0x7D  */ 0x58 , // P ENTER (NUM KP)
        };
        /// <summary>
        /// Led key
        /// </summary>
        public static readonly byte[] FwLEDKey = new byte[]
        {
            /* /FW NO *\ HID usage  Key                                             *
            \* ------ *                                                                */
            /*  0x00  */ 0x29 , // Esc
            /*  0x01  */ 0x3A , // F1
            /*  0x02  */ 0x3B , // F2
            /*  0x03  */ 0x3C , // F3
            /*  0x04  */ 0x3D , // F4
            /*  0x05  */ 0xFF , // n.c.
            /*  0x06  */ 0x3E , // F5
            /*  0x07  */ 0x3F , // F6
            /*  0x08  */ 0x40 , // F7
            /*  0x09  */ 0x41 , // F8
            /*  0x0A  */ 0x42 , // F9
            /*  0x0B  */ 0x43 , // F10
            /*  0x0C  */ 0x44 , // F11
            /*  0x0D  */ 0x45 , // F12
            /*  0x0E  */ 0x46 , // PRT SC/SysRq
            /*  0x0F  */ 0x47 , // SCR LK
            /*  0x10  */ 0x48 , // PAUSE/BREAK
            /*  0x11  */ 0    , // -
            /*  0x12  */ 0    , // -
            /*  0x13  */ 0    , // -
            /*  0x14  */ 0    , // -
            /*  0x15  */ 0x35 , // ` ~
            /*  0x16  */ 0x1E , // 1 !
            /*  0x17  */ 0x1F , // 2 @
            /*  0x18  */ 0x20 , // 3 #
            /*  0x19  */ 0x21 , // 4 $
            /*  0x1A  */ 0x22 , // 5 %
            /*  0x1B  */ 0x23 , // 6 ^
            /*  0x1C  */ 0x24 , // 7 &
            /*  0x1D  */ 0x25 , // 8 *
            /*  0x1E  */ 0x26 , // 9 (
            /*  0x1F  */ 0x27 , // 0 )
            /*  0x20  */ 0x2D , // - _
            /*  0x21  */ 0x2E , // = +
            /*  0x22  */ 0x2A , // BACKSPACE
            /*  0x23  */ 0x49 , // INSERT
            /*  0x24  */ 0x4A , // HOME
            /*  0x25  */ 0x4B , // PAGE UP
            /*  0x26  */ 0x53 , // NUM LOCK
            /*  0x27  */ 0x54 , // P/ (NUM KP)
            /*  0x28  */ 0x55 , // P* (NUM KP)
            /*  0x29  */ 0x56 , // P- (NUM KP)
            /*  0x2A  */ 0x2B , // TAB
            /*  0x2B  */ 0x14 , // Q
            /*  0x2C  */ 0x1A , // W
            /*  0x2D  */ 0x08 , // E
            /*  0x2E  */ 0x15 , // R
            /*  0x2F  */ 0x17 , // T
            /*  0x30  */ 0x1C , // Y
            /*  0x31  */ 0x18 , // U
            /*  0x32  */ 0x0C , // I
            /*  0x33  */ 0x12 , // O
            /*  0x34  */ 0x13 , // P
            /*  0x35  */ 0x2F , // [ {
            /*  0x36  */ 0x30 , // ] }
            /*  0x37  */ 0x31 , // \ |
            /*  0x38  */ 0x4C , // DELETE
            /*  0x39  */ 0x4D , // END
            /*  0x3A  */ 0x4E , // PAGE DOWN
            /*  0x3B  */ 0x5F , // P7
            /*  0x3C  */ 0x60 , // P8
            /*  0x3D  */ 0x61 , // P9
            /*  0x3E  */ 0    , // -
            /*  0x3F  */ 0x39 , // CAPS LOCK
            /*  0x40  */ 0x04 , // A
            /*  0x41  */ 0x16 , // S
            /*  0x42  */ 0x07 , // D
            /*  0x43  */ 0x09 , // F
            /*  0x44  */ 0x0A , // G
            /*  0x45  */ 0x0B , // H
            /*  0x46  */ 0x0D , // J
            /*  0x47  */ 0x0E , // K
            /*  0x48  */ 0x0F , // L
            /*  0x49  */ 0x33 , // ; :
            /*  0x4A  */ 0x34 , // ' "
            /*  0x4B  */ 0x32 , // # ~ (non-US)
            /*  0x4C  */ 0x28 , // RETURN
            /*  0x4D  */ 0    , // -
            /*  0x4E  */ 0    , // -
            /*  0x4F  */ 0    , // -
            /*  0x50  */ 0x5C , // P4
            /*  0x51  */ 0x5D , // P5
            /*  0x52  */ 0x5E , // P6
            /*  0x53  */ 0x57 , // P+ (NUM KP)
            /*  0x54  */ 0xE1 , // L SHIFT
            /*  0x55  */ 0x64 , // \ | (non-US)
            /*  0x56  */ 0x1D , // Z
            /*  0x57  */ 0x1B , // X
            /*  0x58  */ 0x06 , // C
            /*  0x59  */ 0x19 , // V
            /*  0x5A  */ 0x05 , // B
            /*  0x5B  */ 0x11 , // N
            /*  0x5C  */ 0x10 , // M
            /*  0x5D  */ 0x36 , // , <
            /*  0x5E  */ 0x37 , // . >
            /*  0x5F  */ 0x38 , // / ?
            /*  0x60  */ 0xE5 , // R SHIFT
            /*  0x61  */ 0    , // -
            /*  0x62  */ 0    , // -
            /*  0x63  */ 0    , // -
            /*  0x64  */ 0    , // -
            /*  0x65  */ 0x52 , // UP
            /*  0x66  */ 0x59 , // P1
            /*  0x67  */ 0x5A , // P2
            /*  0x68  */ 0x5B , // P3
            /*  0x69  */ 0xE0 , // L CONTROL
            /*  0x6A  */ 0xE3 , // L-WINDOWS
            /*  0x6B  */ 0xE2 , // L ALT
            /*  0x6C  */ 0    , // -
            /*  0x6D  */ 0    , // -
            /*  0x6E  */ 0x2C , // SPACE
            /*  0x6F  */ 0    , // -
            /*  0x70  */ 0    , // -
            /*  0x71  */ 0    , // -
            /*  0x72  */ 0xE6 , // R ALT
            /*  0x73  */ 0xE7 , // R-WINDOWS
            /*  0x74  */ 0x65 , // APPLICATION
            /*  0x75  */ 0xE4 , // R CONTROL
            /*  0x76  */ 0    , // -
            /*  0x77  */ 0x50 , // LEFT
            /*  0x78  */ 0x51 , // DOWN
            /*  0x79  */ 0x4F , // RIGHT
            /*  0x7A  */ 0x62 , // P0
            /*  0x7B  */ 0    , // -
            /*  0x7C  */ 0x63 , // P. (NUM KP)
            /*  0x7D  */ 0x58 , // P ENTER (NUM KP)
        };
        /// <summary>
        /// Effect codes in firmware numbering. They are not contiguous, and they differ from
        /// LightingData_T99U.EffectModeKind, which numbers the same effects 0 to 7. Convert between
        /// the two by name, since a cast picks the wrong effect: RainbowWave is 0x03 here but 0x02
        /// there.
        /// </summary>
        public enum EffectMode
        {
            LedOff = 0x00,
            Static = 0x01,
            Breathing = 0x02,
            RainbowWave = 0x03,
            Neon = 0x08,
            RainDrop = 0x0A,
            PiLi3 = 0x0B,
            Rotate = 0x0C,
            Scanner = 0x0D,

            /// <summary>
            /// DIY lies far outside the other codes and has no counterpart in EffectModeKind.
            /// </summary>
            DIY = 0x33,
        };
        /// <summary>
        /// Colour type codes in firmware numbering. Rainbow (9) is below OneColor (10), and neither
        /// matches EffectColorType, which uses 0 and 1 and adds PerKey.
        /// </summary>
        public enum EffectType
        {
            OneColor = 10,
            Rainbow = 9,
        };
        /// <summary>
        /// Media key codes from the HID consumer page: volume up 0xE9, volume down 0xEA, mute 0xE2,
        /// play/pause 0xCD, next 0xB5, previous 0xB6, stop 0xB7. Mute shares 0xE2 with the left Alt
        /// keyboard usage in the tables above, so a code only has a meaning together with its
        /// FunctionKey type.
        /// </summary>
        public enum BtnKey
        {
            VolumeUP = 0xE9,
            VolumeDown = 0xEA,
            MuteVolume = 0xE2,

            PlayPause = 0xCD,
            PreviousTrack = 0xB6,
            NextTrack = 0xB5,
            Stop = 0xB7,
        };
        /// <summary>
        /// Mouse buttons inside a macro, coded 0xF0 to 0xF4. These sit above every keyboard usage
        /// in the key tables (the highest is 0xE7), so one key-code byte can hold either kind.
        /// Middle is 0xF0, with left and right after it at 0xF1 and 0xF2.
        /// </summary>
        public enum MacroKeyCode
        {
            LeftButton = 0xF1,
            RightButton = 0xF2,
            MiddleButton = 0xF0,
            B4Button = 0xF3,
            B5Button = 0xF4,
        };
        /// <summary>
        /// Selects how an assigned code is read: as a keyboard usage, a media code or a macro.
        /// DefaultKey (0x88) stands apart from the 0x00/0x03/0x09 series.
        /// </summary>
        public enum FunctionKey
        {
            DefaultKey = 0x88,
            KeyboardKey = 0x00,
            MediaKey = 0x03,
            MacroKey = 0x09,
        };
    }
}
