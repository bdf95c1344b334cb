/*
 * Holds constants for the T95U: a macro content size, two 126-entry byte tables and several enums
 * with explicit numeric values. Every member is a constant, a static table or an enum, so the
 * class keeps no instance state and callers read the values directly.
 */
namespace Framewrok.Hid.Struct_T95U
{
    public class FWDefine_T95U : FWDefine
    {
        /// <summary>
        /// 巨集鍵資料長度, 每間等於兩個byte;
        /// 可依需求調整
        /// </summary>
        public const int MACRO_MAX_CONTENT = 256;

        /// <summary>
        /// The readonly modifier fixes only the array reference, so its elements stay writable, and
        /// any change is seen by every reader of this shared table.
        /// </summary>
        public static readonly byte[] FwKeyAssignKey = new byte[] 
        {41, 58 ,59 ,60 ,61 ,255 ,62 ,63 ,64 ,65 ,66 ,67 ,68 ,69 ,70 ,71 ,72     ,0  ,0  ,0  ,0, 
         53 ,30 ,31 ,32 ,33 ,34 ,35 ,36 ,37 ,38 ,39 ,45 ,46 ,42          ,73 ,74 ,75 ,83 ,84 ,85 ,86 ,43,
         20 ,26 ,8	,21 ,23 ,28 ,24 ,12 ,18 ,19 ,47 ,48 ,49                 ,76 ,77 ,78       ,95 ,96 ,97 ,87,
         57 ,4	,22 ,7	,9	,10	,11	,13	,14	,15	,51	,52	,50	,40	  ,0 ,0 ,0        ,92 ,93 ,94 ,0,
         225,100,29,27 ,6  ,25 ,5	,17	,16	,54	,55	,56	,0 ,229	      ,0 ,82 ,0 ,89 ,90 ,91 ,0,
         224	,227	,226	,0 ,0	,44	,0	,0	,0 	,230	,231	,0,
         101,228,80 ,81 ,79 ,98  ,0	,99	,88 };

        /// <summary>
        /// Holds 126 entries, as FwKeyAssignKey does, but some values sit at different positions in
        /// the later rows (87, for example), so an index into one table does not carry over to the
        /// other.
        /// </summary>
        public static readonly byte[] FwLEDKey = new byte[] 
        {41, 58 ,59 ,60 ,61 ,255 ,62 ,63 ,64 ,65 ,66 ,67 ,68 ,69 ,70 ,71 ,72     ,0  ,0  ,0  ,0, 
         53 ,30 ,31 ,32 ,33 ,34 ,35 ,36 ,37 ,38 ,39 ,45 ,46 ,42          ,73 ,74 ,75 ,83 ,84 ,85 ,86 ,43,
         20 ,26 ,8	,21 ,23 ,28 ,24 ,12 ,18 ,19 ,47 ,48 ,49                 ,76 ,77 ,78       ,95 ,96 ,97 ,0,
         57 ,4	,22 ,7	,9	,10	,11	,13	,14	,15	,51	,52	,50	,40	  ,0 ,0 ,0        ,92 ,93 ,94,87,
         225	,100,29,27 ,6  ,25 ,5	,17	,16	,54	,55	,56	,229	,0	              ,0 ,0 ,0 ,82 ,89 ,90 ,91,
         
         224 ,227	,226   ,0	,0	,44 ,0	,0	,0 	,230	,231              ,101,228 ,0  ,80 ,81 ,79   ,98  ,0	,99	,88 };

        public enum FunctionKey
        {
            DefaultKey = 136,
            KeyboardKey = 0,
            MediaKey = 3,
            MacroKey = 9,
        };

        public enum EffectMode
        {
            LedOff = 0,
            Static = 1,
            Breathing = 2,
            RainbowWave = 3,            
            Neon = 8,
            RainDrop = 10,
            /// <summary>
            /// With no explicit value, this takes the next value after RainDrop, which is 11.
            /// </summary>
            PiLi3,
            Rotate = 12,
            Scanner = 13,
            DIY = 51
        }
             
        public enum BtnKey
        {
            VolumeUP = 233,
            VolumeDown = 234,
            MuteVolume = 226,

            PlayPause = 205,
            PreviousTrack = 182,
            NextTrack = 181,
            Stop = 183
        }
             
        public enum EffectType
        {
            OneColor = 10,
            Rainbow = 9
        }
        public enum MacroKeyCode
        {
            LeftButton = 0xF1,
            RightButton = 0xF2,
            MiddleButton = 0xF0,
            B4Button = 0xF3,
            B5Button = 0xF4
        }


    }

}
