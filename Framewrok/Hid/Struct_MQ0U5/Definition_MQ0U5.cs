/*
 * Defines constants, storage paths and button-function classes for one device, plus the settings
 * record kept in use.ini. The path properties build folders under the user's application-data
 * directory and check them on each read. Each BtnKey subclass owns a band of function codes in its
 * FuncTypes enum, and GetDeriveObj maps a raw code back to its subclass through reflection.
 * UseData_MQ0U5 loads use.ini as XML on construction, creating the file if it is missing, and
 * writes it back on Save, which the profile-name setters call.
 */
using System;
using System.Collections;

using System.Windows.Forms;
using System.IO;

namespace Framewrok.Hid.Struct_MQ0U5
{
    public class StructDefine_MQ0U5
    {
        public const string PRODUCT_NAME = "MQ0U5";
        public const string PRODUCT_HID_NAME = "RALDARO Qontrol Panel_Hid";

        /// <summary>
        /// This path is relative to the application-data folder. Its leading and trailing
        /// backslashes let IniPath and the subfolder constants be joined by plain string
        /// concatenation.
        /// </summary>
        const string INI_PATH = "\\RALDARO Qontrol Panel\\" + PRODUCT_NAME + "\\";

        const String PROFILE_DEF_PATH = "Profiles\\";
        public const String PROFILE_DEF_NAME = "Profile";
        public const String MACRO_DEF_PATH = "Macros\\";
        public const String MACRO_DEF_NAME = "Macro";       
        public const string DEF_EXT_NAME = ".xml";

        /// <summary>
        /// PROFILE_NUM sizes the stored profile-name array in UseData_MQ0U5 and bounds the copy
        /// loop in SetTotalProfileName.
        /// </summary>
        public const int PROFILE_NUM = 10;
        public const int KEY_NUM = 7;
        public const int DPI_NUM = 7;

        public enum DEFAULT_DPI
        {
            DPI_1 = 400,
            DPI_2 = 800,
            DPI_3 = 1600,
            DPI_4 = 3200,
            DPI_5 = 6400,
            DPI_6 = 8000,
            DPI_7 = 16000
        }

        /// <summary>
        /// Creates the folder, including any missing parents, when it is absent. It returns the
        /// path unchanged so callers can use it inline.
        /// </summary>
        public static string CreatePath(string path)
        {
            if (!Directory.Exists(path))
            {
                DirectoryInfo newPath = Directory.CreateDirectory(path);

                if (newPath.Exists)
                    Console.WriteLine("The directory was created successfully at {0}.", Directory.GetCreationTime(path));
                else
                    MessageBox.Show("Create Ini Path is Failed");
            }
            return path;
        }
       
        /// <summary>
        /// The path is rebuilt and checked on every read, so the folder is recreated if it is
        /// deleted while the program runs. ProfilePath and MacroPath each add a subfolder and check
        /// that as well.
        /// </summary>
        public static string IniPath
        {
            get
            {
                string Inipath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) ;
                Inipath += INI_PATH;
                CreatePath(Inipath);
                return Inipath;
            }
        }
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
        /// Base class for button assignments. func holds the raw function code, and each subclass's
        /// FuncTypes enum lists the codes it accepts: 0, 16, 32, 48–55, 64, 0x50–0x56 and 96.
        /// </summary>
        [Serializable]
        public  abstract class BtnKey
        {
            public byte func = 0;
            public abstract String GetName();
            /// <summary>
            /// Creates a fresh instance of the runtime type, so GetName runs with the constructor's
            /// default func and returns the category name. For example, a MultimediaKey set to
            /// VolumeUp yields "MULTIMEDIA". The type needs a public parameterless constructor.
            /// </summary>
            public String GetBaseName()
            {
                Type type = this.GetType();
                BtnKey btn = (BtnKey)System.Activator.CreateInstance(type);
                return btn.GetName();
            }
            /// <summary>
            /// Advances func only when the next code belongs to the same subclass. A MultimediaKey
            /// at Stop (55) stays put because 56 is in no FuncTypes, and a MouseKey at DPIKey
            /// (0x56) stays put for the same reason.
            /// </summary>
            public void NextFunc()
            {
                BtnKey btn = GetDeriveObj(Convert.ToByte(func + 1));
                if (btn != null)
                    if (btn.GetType() == this.GetType())
                        func++;
            }

            /// <summary>
            /// Shallow copy. The fields in the derived classes are value types or strings, so
            /// the copy shares no mutable state.
            /// </summary>
            public BtnKey Clone()
            {
                return (BtnKey)this.MemberwiseClone();
            }

            /// <summary>
            /// Searches the subclasses in a fixed order and returns a new instance of the first one
            /// whose FuncTypes contains _fun, with func set to that code. It returns null for a
            /// code found in no enum, such as 17.
            /// </summary>
            public static BtnKey GetDeriveObj(byte _fun)
            {
                BtnKey obj = null;
                Array value = Enum.GetValues(typeof(DefaultKey.FuncTypes));
                obj = IsFuncInClass(typeof(DefaultKey).FullName, value, _fun);
                if (obj == null)
                {
                    value = Enum.GetValues(typeof(KeyboardKey.FuncTypes));
                    obj = IsFuncInClass(typeof(KeyboardKey).FullName, value, _fun);
                }
                if (obj == null)
                {
                    value = Enum.GetValues(typeof(MacroKey.FuncTypes));
                    obj = IsFuncInClass(typeof(MacroKey).FullName, value, _fun);
                }
                if (obj == null)
                {
                    value = Enum.GetValues(typeof(MultimediaKey.FuncTypes));
                    obj = IsFuncInClass(typeof(MultimediaKey).FullName, value, _fun);
                }
                if (obj == null)
                {
                    value = Enum.GetValues(typeof(SniperKey.FuncTypes));
                    obj = IsFuncInClass(typeof(SniperKey).FullName, value, _fun);
                }
                if (obj == null)
                {
                    value = Enum.GetValues(typeof(MouseKey.FuncTypes));
                    obj = IsFuncInClass(typeof(MouseKey).FullName, value, _fun);
                }
                if (obj == null)
                {
                    value = Enum.GetValues(typeof(DisableKey.FuncTypes));
                    obj = IsFuncInClass(typeof(DisableKey).FullName, value, _fun);
                }
                return obj;
            }
            private static BtnKey IsFuncInClass(String className, Array values, byte _fun)
            {
                BtnKey obj = null;
                foreach (var v in values)
                {
                    // Convert.ToByte on a boxed enum value gives its numeric code, and every
                    // listed value fits in a byte.
                    byte fun = Convert.ToByte(v);
                    if (_fun == fun)
                    {
                        // Type.GetType with a name that is not assembly-qualified searches only
                        // the calling assembly and mscorlib. The nested classes are in this
                        // assembly, and their FullName carries the '+' separator that GetType
                        // expects.
                        Type objType = System.Type.GetType(className);
                        obj = (BtnKey)System.Activator.CreateInstance(objType);
                        obj.func = _fun;
                        break;
                    }
                }
                return obj;
            }
        }


        [Serializable]
        public class DefaultKey : BtnKey
        {
            public enum FuncTypes
            {
                NoValue = 0x00
            }
            public DefaultKey()
            {
                func = (byte)FuncTypes.NoValue;
            }
            public override String GetName()
            {
                return "DEFAULT";
            }
        }

        [Serializable]
        public class KeyboardKey : BtnKey
        {
            public enum FuncTypes
            {
                NoValue = 16
            }
            public Keys map { get; set; }
            public String KeyassignName = "";
            public KeyboardKey()
            {
                func = (byte)FuncTypes.NoValue;
            }
            public KeyboardKey(Keys key)
            {
                map = key;
                func = (byte)FuncTypes.NoValue;
            }
            public override String GetName()
            {
                return "KEYBOARD_FUNCTION";
            }
        }

        [Serializable]
        public class MacroKey : BtnKey
        {
            public enum FuncTypes
            {
                NoValue = 32
            }
            public int iID = 0;
            public string macroName = "";
            public MacroKey()
            {
                func = (byte)FuncTypes.NoValue;
            }
            public override String GetName() { return "MACRO"; }

        }

        [Serializable]
        public class MultimediaKey : BtnKey
        {
            public enum FuncTypes
            {
                NoValue = 48,
                VolumeUp = 49,
                VolumeDown = 50,
                VolumeMute = 51,
                PlayPause = 52,
                PreviosTrack = 53,
                NextTrack = 54,
                Stop = 55
            }

            public MultimediaKey()
            {
                func = (byte)FuncTypes.NoValue;
            }
            public override String GetName()
            {

                FuncTypes offset = (FuncTypes)func;
                if (offset == FuncTypes.VolumeUp) return "VOLUME_UP";
                else if (offset == FuncTypes.VolumeDown) return "VOLUME_DOWN";
                else if (offset == FuncTypes.VolumeMute) return "MUTE_VOLUME";
                else if (offset == FuncTypes.PlayPause) return "PLAYPAUSE";
                else if (offset == FuncTypes.PreviosTrack) return "PREVIOUS";
                else if (offset == FuncTypes.NextTrack) return "NEXT";
                else if (offset == FuncTypes.Stop) return "STOP";
                // Reached for NoValue or any code outside the media set. Resetting func here means
                // that calling GetName can change the object.
                func = (byte)FuncTypes.NoValue;
                return "MULTIMEDIA";
            }
        }


        [Serializable]
        public class SniperKey : BtnKey
        {
            public enum FuncTypes
            {
                NoValue = 64
            }
            public int isniper = 0;
            public SniperKey()
            {
                func = (byte)FuncTypes.NoValue;
            }
            public override String GetName() { return "SNIPER"; }
        }

        [Serializable]
        public class MouseKey : BtnKey
        {
            public enum FuncTypes
            {
                NoValue = 0x50,
                LeftClick = 0x51,
                RightClick = 0x52,
                ScrollClick = 0x53,
                Backward = 0x54,
                Foward = 0x55,
                DPIKey = 0x56
            }
            public MouseKey()
            {
                func = (byte)FuncTypes.NoValue;
            }
            public override String GetName()
            {
                FuncTypes offset = (FuncTypes)func;

                if (offset == FuncTypes.LeftClick)
                    return "Left Click";
                else if (offset == FuncTypes.RightClick)
                    return "Right Click";
                else if (offset == FuncTypes.ScrollClick)
                    return "Middle Click";
                else if (offset == FuncTypes.Backward)
                    return "Backward";
                else if (offset == FuncTypes.Foward)
                    return "Forward";
                else if (offset == FuncTypes.DPIKey)
                    return "DPI Key";

                // As in MultimediaKey, an unlisted code resets func, so GetName is not read-only.
                func = (byte)FuncTypes.NoValue;
                return "MOUSE_FUNCTION";
            }
        }

        [Serializable]
        public class DisableKey : BtnKey
        {
            public enum FuncTypes
            {
                NoValue = 96
            }
            public DisableKey()
            {
                func = (byte)FuncTypes.NoValue;
            }
            public override String GetName()
            {
                return "DISABLE";
            }
        }
    }

    /// <summary>
    /// In-memory copy of use.ini, which is stored as XML despite its extension. It holds the update
    /// and boot flags, the current profile name and ten stored profile names.
    /// </summary>
    public class UseData_MQ0U5
    {
        private String profilePath = null;
        public String ProfilePath { get { return profilePath; } }

        /// <summary>
        /// Returns a new array on every read, so writing into it does not change the stored names;
        /// SetTotalProfileName is the way to change them. It lists exactly ten elements, matching
        /// PROFILE_NUM.
        /// </summary>
        public string[] TotalProfileName
        {
            get
            {
                return new string[] { totalProfileName[0], totalProfileName[1], totalProfileName[2], totalProfileName[3], totalProfileName[4], totalProfileName[5], totalProfileName[6], totalProfileName[7], totalProfileName[8], totalProfileName[9] };
            }
        }
        /// <summary>
        /// Copies the first PROFILE_NUM entries, so newName needs at least ten elements. It then
        /// saves to disk.
        /// </summary>
        public void SetTotalProfileName(string[] newName)
        {
            for (int i = 0; i < StructDefine_MQ0U5 .PROFILE_NUM; ++i)
            {
                totalProfileName[i] = newName[i];
            }
            Save();
        }

        private String curProfileName = "";
        public String CurProfileName
        {
            get
            {
                return curProfileName;
            }
            set
            {
                // Saves only on an actual change, so assigning the same name does not rewrite the
                // file.
                if (curProfileName != value)
                {
                    curProfileName = value;
                    Save();
                }
            }
        }
        /// <summary>
        /// One slot per profile, filled by Load.
        /// </summary>
        private String[] totalProfileName = new String[StructDefine_MQ0U5.PROFILE_NUM];
        public bool bFWUpdate = false;
        public bool bSWUpdate = false;
        public bool bBootMode = false;
        private System.Xml.XmlDocument rootXml = new System.Xml.XmlDocument();
        private ArrayList fileList;
        public ArrayList FileList
        {
            get
            {
                return fileList;
            }
            set
            {
                fileList = value;
            }
        }
        /// <summary>
        /// Set once in the constructor to use.ini inside the profile folder.
        /// </summary>
        private String FullFilePathName = null;

        /// <summary>
        /// When use.ini is missing, the constructor writes a minimal file with a USE root and
        /// CurrentProfileName set to Profile1. Load then reads the file back in both cases, so the
        /// fields come from disk.
        /// </summary>
        public UseData_MQ0U5()
        {
            profilePath = StructDefine_MQ0U5.ProfilePath;
            FullFilePathName = StructDefine_MQ0U5.ProfilePath + "use.ini";
            if (File.Exists(FullFilePathName))
                rootXml.Load(FullFilePathName);
            else
            {
                rootXml.RemoveAll();

                System.Xml.XmlElement root = rootXml.CreateElement("USE");
                rootXml.AppendChild(root);

                System.Xml.XmlDeclaration xmldecl;
                xmldecl = rootXml.CreateXmlDeclaration("1.0", "UTF-8", "yes");
                rootXml.InsertBefore(xmldecl, root);

                System.Xml.XmlElement curProfileNameNode = rootXml.CreateElement("CurrentProfileName");
                curProfileNameNode.InnerText = "Profile1";
                root.AppendChild(curProfileNameNode);

                rootXml.Save(FullFilePathName);
            }
            Load();


        }
        /// <summary>
        /// Reloads the file, which discards any unsaved in-memory XML changes. If the USE root is
        /// missing, the fields keep their current values.
        /// </summary>
        public  void Load()
        {
            rootXml.Load(FullFilePathName);
            System.Xml.XmlElement root = (System.Xml.XmlElement)rootXml.SelectSingleNode("USE");

            if (root != null)
            {
                System.Xml.XmlNode rootNode = root;

                bFWUpdate = PublicObj.GetXmlChildNodeValueBool(rootNode, "FWUpdate");

                bSWUpdate = PublicObj.GetXmlChildNodeValueBool(rootNode, "SWUpdate");

                curProfileName = PublicObj.GetXmlChildNodeValueStr(rootNode, "CurrentProfileName");

                bBootMode = PublicObj.GetXmlChildNodeValueBool(rootNode, "BootMode");

                // Reads the nodes TotalProfileName0 through TotalProfileName9 into the matching
                // slots.
                for (int i = 0; i < TotalProfileName.Length; ++i)
                {
                    String nodeName = String.Format("TotalProfileName{0}", i);
                    totalProfileName[i] = PublicObj.GetXmlChildNodeValueStr(rootNode, nodeName);
                }

                Commdefines.CreatePath(StructDefine_MQ0U5 .ProfilePath);
            }

        }
        /// <summary>
        /// Writes every field into child nodes of USE through PublicObj.SetDataNode, then saves the
        /// whole document. If USE is missing, the file is still rewritten with the document
        /// unchanged.
        /// </summary>
        public void Save()
        {
            System.Xml.XmlElement root = (System.Xml.XmlElement)rootXml.SelectSingleNode("USE");

            if (root != null)
            {
                System.Xml.XmlNode rootNode = root;

                PublicObj.SetDataNode(rootNode, "FWUpdate", bFWUpdate.ToString(), rootXml);

                PublicObj.SetDataNode(rootNode, "SWUpdate", bSWUpdate.ToString(), rootXml);

                PublicObj.SetDataNode(rootNode, "CurrentProfileName", curProfileName, rootXml);

                PublicObj.SetDataNode(rootNode, "BootMode", bBootMode.ToString(), rootXml);

                for (int i = 0; i < TotalProfileName.Length; ++i)
                {
                    String nodeName = String.Format("TotalProfileName{0}", i);
                    PublicObj.SetDataNode(rootNode, nodeName, TotalProfileName[i], rootXml);
                }

            }
            rootXml.Save(FullFilePathName);
        }
    }
}
