/*
 * Holds shared constants for the keyboard: application-data folder paths, key and profile counts,
 * and the class family that describes what a key is assigned to. Each BtnKey subclass owns its own
 * function codes (0x00, 0x10, 0x20 and 0x30–0x37), stored in the func byte. GetDeriveObj maps a
 * stored code back to a fresh instance of the owning class, which is how ProfileData_T95U rebuilds
 * keys from XML. The path properties create their directories on every access, so callers can
 * write into them straight away.
 */
using System;
using System.IO;
using System.Windows.Forms;


namespace Framewrok.Hid.Struct_T95U
{
    public class StructDefine_T95U
    {
        public const string PRODUCT_NAME = "MK95";

        public const string PRODUCT_HID_NAME = "RALDARO Qontrol Panel_Hid";

        // Path Define
        private const string INI_PATH = "\\RALDARO Qontrol Panel\\MK95\\";
        private const string PROFILE_DEF_PATH = "Profiles\\";
        public const string PROFILE_DEF_NAME = "Profile";
        public const string MACRO_DEF_PATH = "Macros\\";
        public const string MACRO_DEF_NAME = "Macro";
        public const string DEF_EXT_NAME = ".xml";

        /// <summary>
        /// Appends INI_PATH to the roaming application-data folder. That folder path has no
        /// trailing separator, hence INI_PATH's leading backslash. The directory is created if
        /// missing on every read.
        /// </summary>
        public static string IniPath
        {
            get
            {
                string home = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                home += INI_PATH;
                CreatePath(home);
                return home;
            }
        }
        /// <summary>
        /// Each access re-checks both the base folder and this subfolder, IniPath + "Profiles\\".
        /// </summary>
        public static string ProfilePath
        {
            get
            {
                return CreatePath(IniPath + PROFILE_DEF_PATH);
            }
        }
        public static string MacroPath
        {
            get
            {
                return CreatePath(IniPath + MACRO_DEF_PATH);
            }
        }

        /// <summary>
        /// Creates the directory, including missing parents, only when it is absent, and returns
        /// the input path unchanged either way, so it can wrap a path expression. Creation is
        /// logged to the console.
        /// </summary>
        public static string CreatePath(string path)
        {
            if (!Directory.Exists(path))
            {
                DirectoryInfo di = Directory.CreateDirectory(path);
                if (di.Exists)
                    Console.WriteLine("The directory was created successfully at {0}.", Directory.GetCreationTime(path));
                else
                    MessageBox.Show("Create Ini Path is Failed");
            }
     
            return path;
        }

        /// <summary>
        /// 105 keys in raldaro hardware
        /// </summary>
        public const int KEY_NUM = 105;      
        /// <summary>
        /// Key count for the layout chosen when the device's fw &gt;&gt; 8 equals 0x33; one less
        /// than KEY_NUM.
        /// </summary>
        public const int KEY_NUM_US = 104;

        /// <summary>
        /// Number of profile name slots that UseData_T95U stores and reads back.
        /// </summary>
        public const int PROFILE_NUM = 10;

        /// <summary>
        /// Base class for key assignments. func holds the function code, and through GetDeriveObj
        /// that code decides which subclass a key belongs to. Subclasses need a public
        /// parameterless constructor, because GetBaseName and IsFuncInClass create them through
        /// Activator.
        /// </summary>
        [Serializable]
        public abstract class BtnKey
        {
            public byte func = 0;

            /// <summary>
            /// The profile's function array will save into xml file.
            /// In order to understanding from xml, the GetName() must be unique string for every type 
            /// </summary>
            public abstract string GetName();
            /// <summary>
            /// Builds a fresh instance of the same runtime class and returns its name, so the
            /// result ignores this object's func; for a MultimediaKey set to VolumeUp it returns
            /// "MULTIMEDIA", not "VOLUME_UP".
            /// </summary>
            public string GetBaseName()
            {
                Type t = this.GetType();
                BtnKey typeObj = (BtnKey)Activator.CreateInstance(t);
                return typeObj.GetName();
            }
            /// <summary>
            /// Advances func by one only if the next code still belongs to this class. For example,
            /// a MultimediaKey at 0x36 moves to 0x37, but at 0x37 GetDeriveObj(0x38) returns null
            /// and func stays. Single-code classes never change. A func of 255 makes Convert.ToByte
            /// throw OverflowException.
            /// </summary>
            public void NextFunc()
            {
                BtnKey nextKey = BtnKey.GetDeriveObj(Convert.ToByte(func + 1));
                if (nextKey != null && nextKey.GetType() == this.GetType())
                {
                    func += 1;
                }
            }
            /// <summary>
            /// MemberwiseClone gives a shallow copy of the same runtime type; the subclass fields
            /// are value types and strings, so the copy shares no state that can change.
            /// </summary>
            public BtnKey Clone()
            {
                return (BtnKey)this.MemberwiseClone();
            }

            /// <summary>
            /// Tests the code against the DefaultKey, KeyboardKey, MacroKey and MultimediaKey enums
            /// in that order, returning a new instance of the first match with func set to the
            /// code. For example, 0x34 gives a MultimediaKey at PlayPause, while 0x11 matches none
            /// and returns null.
            /// </summary>
            public static BtnKey GetDeriveObj(byte _fun)
            {
                BtnKey btnKey = null;
                Array values;

                //default
                values = Enum.GetValues(typeof(StructDefine_T95U.DefaultKey.FuncTypes));
                btnKey = IsFuncInClass(typeof(StructDefine_T95U.DefaultKey).FullName, values, _fun);
                if (btnKey == null)
                {
                    //keyboard
                    values = Enum.GetValues(typeof(StructDefine_T95U.KeyboardKey.FuncTypes));
                    btnKey = IsFuncInClass(typeof(StructDefine_T95U.KeyboardKey).FullName, values, _fun);
                }
                if (btnKey == null)
                {
                    values = Enum.GetValues(typeof(StructDefine_T95U.MacroKey.FuncTypes));
                    btnKey = IsFuncInClass(typeof(StructDefine_T95U.MacroKey).FullName, values, _fun);
                }
                if (btnKey == null)
                {
                    values = Enum.GetValues(typeof(StructDefine_T95U.MultimediaKey.FuncTypes));
                    btnKey = IsFuncInClass(typeof(StructDefine_T95U.MultimediaKey).FullName, values, _fun);
                }

                return btnKey;
            }

            /// <summary>
            /// Compares the code with each enum member converted to byte. On a match it resolves
            /// the class from its full name (nested classes use '+', e.g.
            /// StructDefine_T95U+MacroKey) and creates it. Type.GetType with no assembly in the
            /// name searches the executing assembly, which holds these classes.
            /// </summary>
            private static BtnKey IsFuncInClass(string className, Array values, byte _fun)
            {
                BtnKey btnKey = null;
                foreach (Object o in values)
                {
                    byte key = Convert.ToByte(o);
                    if (_fun == key)
                    {
                        Type t = Type.GetType(className);
                        btnKey = (BtnKey)Activator.CreateInstance(t);
                        btnKey.func = _fun;
                        break;
                    }
                }
                return btnKey;
            }
        }

        /// <summary>
        /// Marks a key with no assignment; its single code 0x00 is what Verify(true) places in
        /// every slot.
        /// </summary>
        [Serializable]
        public class DefaultKey : BtnKey    // define take off the function
        {
            public DefaultKey()
            {
                func = (byte)DefaultKey.FuncTypes.NoValue;
            }

            public enum FuncTypes : int
            {
                NoValue = 0x00,
            }

            public override string GetName()
            {
                return "DEFAULT";
            }
           
        }

        /// <summary>
        /// Assigns a key code held in map, with the single function code 0x10; KeyassignName is a
        /// label stored beside it.
        /// </summary>
        [Serializable]
        public class KeyboardKey : BtnKey
        {
            public KeyboardKey()
            {
                func = (byte)KeyboardKey.FuncTypes.NoValue;
            }
            public KeyboardKey(Keys key)
            {
                map = key;
                func = (byte)KeyboardKey.FuncTypes.NoValue;
            }
            public Keys map { get; set; }
            public string KeyassignName = "";

            public enum FuncTypes : int
            {
                NoValue = 0x10,
            }

            public override string GetName()
            {
                return "KEYBOARD_FUNCTION";
            }
        }

        /// <summary>
        /// Refers to a macro by iID and macroName, both saved and reloaded by ProfileData_T95U;
        /// function code 0x20.
        /// </summary>
        [Serializable]
        public class MacroKey : BtnKey
        {
            public int iID = 0;
            public string macroName = "";

            public MacroKey()
            {
                func = (byte)MacroKey.FuncTypes.NoValue;
            }           

            public enum FuncTypes : int
            {
                NoValue = 0x20,
            }

            public override string GetName()
            {
                return "MACRO";
            }
        }
        /// <summary>
        /// The only class with several codes: 0x30 as NoValue plus 0x31–0x37, one per media action,
        /// all carried in func.
        /// </summary>
        [Serializable]
        public class MultimediaKey : BtnKey
        {
            
            public MultimediaKey()
            {
                func = (byte)MultimediaKey.FuncTypes.NoValue;
            }

            public enum FuncTypes : int
            {
                NoValue = 0x30,
                VolumeUp = 0x31,
                VolumeDown = 0x32,
                VolumeMute = 0x33,
                PlayPause = 0x34,
                PreviosTrack = 0x35,
                NextTrack = 0x36,
                Stop = 0x37,
            }          

            /// <summary>
            /// Maps each code from 0x31 to 0x37 to a fixed label. Any other func, including 0x30,
            /// returns "MULTIMEDIA" and, as a side effect, resets func to 0x30.
            /// </summary>
            public override string GetName()
            {
                FuncTypes value = (FuncTypes)this.func;
                if (value == FuncTypes.VolumeUp)
                    return "VOLUME_UP";
                else if (value == FuncTypes.VolumeDown)
                    return "VOLUME_DOWN";
                else if (value == FuncTypes.VolumeMute)
                    return "MUTE_VOLUME";
                else if (value == FuncTypes.PlayPause)
                    return "PLAYPAUSE";
                else if (value == FuncTypes.PreviosTrack)
                    return "PREVIOUS";
                else if (value == FuncTypes.NextTrack)
                    return "NEXT";
                else if (value == FuncTypes.Stop)
                    return "STOP";
                else
                {
                	func = (byte)MultimediaKey.FuncTypes.NoValue;                
                    return "MULTIMEDIA";
                }               
            }
        }
    } 
}
