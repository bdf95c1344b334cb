/*
 * Defines the MQ0G3 storage folders under the user's application data directory and the
 * button-assignment types shared by profiles. Each BtnKey subclass owns a block of function bytes
 * whose high nibble identifies the class: 0x00 default, 0x10 keyboard, 0x20 macro, 0x30
 * multimedia, 0x40 sniper, 0x50 mouse and 0x60 disable. GetDeriveObj turns a stored byte back into
 * an instance of the matching class by scanning those FuncTypes enums and creating the object
 * through reflection. The path properties create their folders on every read, so callers can use
 * the returned path at once.
 */
using System;
using System.Windows.Forms;
using System.IO;


namespace Framewrok.Hid.Struct_MQ0G3
{
    public class StructDefine_MQ0G3
    {
        public const string PRODUCT_NAME = "MQ0G3";
        public const string PRODUCT_HID_NAME = "RALDARO Qontrol Panel_Hid";

        /// <summary>
        /// Relative to ApplicationData; it starts and ends with a backslash because IniPath appends
        /// it directly to the folder path and further names are appended after it.
        /// </summary>
        private const string INI_PATH = "\\RALDARO Qontrol Panel\\MQ0G3\\";
        private const string PROFILE_DEF_PATH = "Profiles\\";
        public const string PROFILE_DEF_NAME = "Profile";
        public const string MACRO_DEF_PATH = "Macros\\";
        public const string MACRO_DEF_NAME = "Macro";
        public const string DEF_EXT_NAME = ".xml";


        /// <summary>
        /// Creates the directory only if it is missing and returns the argument unchanged in every
        /// case, so the path properties can wrap their result in one call. Success is logged to the
        /// console; if the directory does not exist after creation, a message box is shown instead.
        /// </summary>
        public static string CreatePath(string path)
        {
            // Determine whether the directory exists.
            if (!Directory.Exists(path))
            {
                // Try to create the directory.
                DirectoryInfo di = Directory.CreateDirectory(path);
                if (di.Exists)
                {
                    Console.WriteLine("The directory was created successfully at {0}.", Directory.GetCreationTime(path));
                }
                else
                {
                    MessageBox.Show("Create Ini Path is Failed");
                }
            }

            return path;
        }

        /// <summary>
        /// Each read rebuilds the path from ApplicationData plus INI_PATH and ensures the folder
        /// exists, so every access touches the file system.
        /// </summary>
        public static string IniPath
        {
            get
            {
                string path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                path += INI_PATH;
                CreatePath(path);
                return path;
            }
        }

        /// <summary>
        /// Goes through IniPath first, so the parent folder is ensured before the Profiles
        /// subfolder.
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
        /// PROFILE_NUM sizes the ten profile names kept by UseData_MQ0G3, KEY_NUM the button array
        /// of a profile and DPI_NUM its DPI stages.
        /// </summary>
        public const int PROFILE_NUM = 10;
        public const int KEY_NUM = 7;
        public const int DPI_NUM = 7;

        /// <summary>
        ///  键盘单个按键类型
        /// </summary>
        [Serializable]
        abstract public class BtnKey
        {
            //public
            public byte func = 0;//Also as default data in Set state

            /// <summary>
            /// 功能名称
            /// </summary>
            public abstract string GetName();

            /// <summary>
            /// Builds a fresh instance of the same runtime type, so func is back at that class's
            /// NoValue, and returns its name; e.g. a MultimediaKey set to VolumeUp gives
            /// "MULTIMEDIA" rather than "VOLUME_UP". This needs a public parameterless constructor,
            /// which each subclass here has.
            /// </summary>
            public string GetBaseName()
            {
                Type type = this.GetType();
                BtnKey key = (BtnKey)Activator.CreateInstance(type);
                return key.GetName();
            }
            /// <summary>
            /// 切换下一个功能
            /// </summary>
            public void NextFunc()
            {
                // Advances func only when func + 1 still decodes to the same class: a
                // MultimediaKey at 0x31 moves to 0x32, while one at Stop (0x37) stays put because
                // 0x38 belongs to no FuncTypes. Classes with a single value never change.
                BtnKey key = GetDeriveObj(Convert.ToByte(func + 1));
                if (key != null && key.GetType() == this.GetType()) func++;
            }

            /// <summary>
            /// 复制自己
            /// </summary>
            /// <returns></returns>
            public BtnKey Clone()
            {
                // MemberwiseClone copies every field, including subclass fields such as map, iID
                // and macroName; these are value types or immutable strings, so the copy can be
                // edited without affecting the original.
                return (BtnKey)this.MemberwiseClone();
            }

            /// <summary>
            /// 按键功能
            /// </summary>
            public static BtnKey GetDeriveObj(byte _fun)
            {
                // Tries each class's FuncTypes in turn and returns the first match, or null when
                // the byte belongs to none. The enums shown here do not overlap, so the search
                // order does not change the result.
                BtnKey key = null;

                Array values = Enum.GetValues(typeof(DefaultKey.FuncTypes));
                key = IsFuncInClass(typeof(DefaultKey).FullName, values, _fun);

                if (key == null)
                {
                    values = Enum.GetValues(typeof(KeyboardKey.FuncTypes));
                    key = IsFuncInClass(typeof(KeyboardKey).FullName, values, _fun);

                }

                if (key == null)
                {
                    values = Enum.GetValues(typeof(MacroKey.FuncTypes));
                    key = IsFuncInClass(typeof(MacroKey).FullName, values, _fun);

                }

                if (key == null)
                {
                    values = Enum.GetValues(typeof(MultimediaKey.FuncTypes));
                    key = IsFuncInClass(typeof(MultimediaKey).FullName, values, _fun);

                }

				if (key == null)
				{
					values = Enum.GetValues(typeof(SniperKey.FuncTypes));
					key = IsFuncInClass(typeof(SniperKey).FullName, values, _fun);

				}

				if (key == null)
				{
					values = Enum.GetValues(typeof(MouseKey.FuncTypes));
					key = IsFuncInClass(typeof(MouseKey).FullName, values, _fun);

				}

				if (key == null)
				{
					values = Enum.GetValues(typeof(DisableKey.FuncTypes));
					key = IsFuncInClass(typeof(DisableKey).FullName, values, _fun);
				}

				return key;
            }

            private static BtnKey IsFuncInClass(string className, Array values, byte _fun)
            {
                BtnKey key = null;
                foreach (object obj in values)
                {
                    // Convert.ToByte on a boxed enum member yields its numeric value.
                    byte bFunc = Convert.ToByte(obj);
                    if (_fun == bFunc)
                    {
                        // Type.GetType with a FullName that is not assembly-qualified (nested
                        // types use '+') searches the calling assembly, which holds these classes.
                        // The constructor sets NoValue, so func is overwritten afterwards to carry
                        // the requested byte.
                        Type type = Type.GetType(className);
                        key = (BtnKey)Activator.CreateInstance(type);
                        key.func = _fun;
                        break;
                    }
                }
                return key;
            }
        }

        /// <summary>
        /// 按键:沒有設定
        /// </summary>
        [Serializable]
        public class DefaultKey : BtnKey
        {
            public DefaultKey()
            {
                func = (byte)FuncTypes.NoValue;
            }

            public override string GetName()
            {
                return "DEFAULT";
            }

            public enum FuncTypes
            {
                NoValue = 0x00//00000000(2)
            }
        }

        /// <summary>
        /// 按键:键盘
        /// </summary>
        [Serializable]
        public class KeyboardKey : BtnKey
        {
            public KeyboardKey()
            {
                func = (byte)FuncTypes.NoValue;
            }
            /// <summary>
            /// Stores the key while func stays at NoValue (0x10); keyboard assignments all share
            /// that one function byte and differ only by map.
            /// </summary>
            public KeyboardKey(Keys key)
            {
                map = key;
                func = (byte)FuncTypes.NoValue;
            }
            public string KeyassignName = "";
            public override string GetName()
            {
                return "KEYBOARD_FUNCTION";
            }

            public Keys map
            {
                get;
                set;
            }
            public enum FuncTypes
            {
                NoValue = 0x10//00010000(2)
            }
        }

        /// <summary>
        /// 按键:宏
        /// </summary>
        [Serializable]
        public class MacroKey : BtnKey
        {
            public MacroKey()
            {
                func = (byte)FuncTypes.NoValue;
            }

            public int iID = 0;
            public string macroName = "";

            public override string GetName()
            {
                return "MACRO";
            }

            public enum FuncTypes
            {
                NoValue = 0x20//00100000(2)
            }
        }

        /// <summary>
        /// 按键:多媒体
        /// </summary>
        [Serializable]
        public class MultimediaKey : BtnKey
        {
            public MultimediaKey()
            {
                func = (byte)FuncTypes.NoValue;
            }

            public override string GetName()
            {
                // Values not listed fall through to the last line, which resets func to NoValue,
                // so reading the name can change the object.
                FuncTypes _FuncType = (FuncTypes)func;
                if (_FuncType == FuncTypes.VolumeUp)
                    return "VOLUME_UP";
                else if (_FuncType == FuncTypes.VolumeDown)
                    return "VOLUME_DOWN";
                else if (_FuncType == FuncTypes.VolumeMute)
                    return "MUTE_VOLUME";
                else if (_FuncType == FuncTypes.PlayPause)
                    return "PLAYPAUSE";
                else if (_FuncType == FuncTypes.PreviosTrack)
                    return "PREVIOUS";
                else if (_FuncType == FuncTypes.NextTrack)
                    return "NEXT";
                else if (_FuncType == FuncTypes.Stop)
                    return "STOP";

                func = (byte)FuncTypes.NoValue; return "MULTIMEDIA";
            }

            public enum FuncTypes
            {
                NoValue = 0x30,//00110000(2)

                VolumeUp = 0x31,//00110001(2)
                VolumeDown = 0x32,//00110010(2)
                VolumeMute = 0x33,//00110011(2)

                PlayPause = 0x34,//00110100(2)
                PreviosTrack = 0x35,//00110101(2)
                NextTrack = 0x36,//00110110(2)
                Stop = 0x37//00110111(2)
            }
        }

        /// <summary>
        /// 按键:神射手
        /// </summary>
        [Serializable]
        public class SniperKey : BtnKey
        {
            public SniperKey()
            {
                func = (byte)FuncTypes.NoValue;
            }
            public int isniper = 0;

            public override string GetName()
            {
                return "SNIPER";
            }

            public enum FuncTypes
            {
                NoValue = 0x40//01000000(2)			
            }
        }

        /// <summary>
        /// 按键:滑鼠
        /// </summary>
        [Serializable]
        public class MouseKey : BtnKey
        {
            public MouseKey()
            {
                func = (byte)FuncTypes.NoValue;
            }

            public override string GetName()
            {
                // As in MultimediaKey, an unrecognised func is reset to NoValue (0x50) when the
                // name is read.
                FuncTypes _FuncType = (FuncTypes)func;
                if (_FuncType == FuncTypes.LeftClick)
                    return "Left Click";
                else if (_FuncType == FuncTypes.RightClick)
                    return "Right Click";
                else if (_FuncType == FuncTypes.ScrollClick)
                    return "Middle Click";
                else if (_FuncType == FuncTypes.Backward)
                    return "Backward";
                else if (_FuncType == FuncTypes.Foward)
                    return "Forward";
                else if (_FuncType == FuncTypes.DPIKey)
                    return "DPI Key";
                else { func = (byte)FuncTypes.NoValue; return "MOUSE_FUNCTION"; }
            }

            public enum FuncTypes
            {
                NoValue = 0x50,//01010000(2)
                LeftClick = 0x51,//01010001(2)
                RightClick = 0x52,//01010010(2)
                ScrollClick = 0x53,//01010011(2)
                Backward = 0x54,//01010100(2)
                Foward = 0x55,//01010101(2)
                DPIKey = 0x56//01010110(2)
            }
        }
		/// <summary>
		/// 按键:禁用
		/// </summary>
		[Serializable]
		public class DisableKey : BtnKey
		{
			public DisableKey()
			{
				func = (byte)FuncTypes.NoValue;
			}

			public override string GetName()
			{
				return "DISABLE";
			}

			public enum FuncTypes
			{
				NoValue = 0x60//01100000(2)
			}
		}
		#region 出現的DPI候選(實際DPI一定會是其中之一)
		/// <summary>
		/// Values are ascending; ProfileData_MQ0G3.Verify(true) copies them, sorted by value, into
		/// DPI stages 0 to 6.
		/// </summary>
		public enum DEFAULT_DPI
        {
            DPI_1 = 400,
            DPI_2 = 800,
            DPI_3 = 1600,
            DPI_4 = 3200,
            DPI_5 = 6400,
            DPI_6 = 8000,
            DPI_7 = 16000,
        }
		#endregion
	}
}
