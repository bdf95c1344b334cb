/*
 * Keeps application-wide state in a small XML file, use.ini, inside the profile folder: update and
 * boot flags, the current profile name and ten profile names. The constructor creates the file
 * with a USE root and a default current profile when it is missing, then Load reads every value
 * into fields. Changing CurProfileName or calling SetTotalProfileName saves the file immediately;
 * the public flags are written only on the next Save.
 */
using System.Collections;
using System.Xml;
using System.IO;

namespace Framewrok.Hid.Struct_T95U
{
    public class UseData_T95U
    {
        private string profilePath;
        private System.Collections.ArrayList fileList;
        private string FullFilePathName;
        public string ProfilePath
        {
            get
            {
                return profilePath;
            }
        }
        public System.Collections.ArrayList FileList
        {
            get
            {
                return fileList;
            }
            set { fileList = value; }
        }

        /// <summary>
        /// Returns a new ten-element copy on every read, so changing the returned array does not
        /// alter the stored names. Load and Save evaluate it on each loop test, building a fresh
        /// array each time.
        /// </summary>
        public string[] TotalProfileName
        {
            get
            {
                return new string[]
                    {
                        totalProfileName[0],totalProfileName[1],totalProfileName[2],totalProfileName[3],totalProfileName[4],
                        totalProfileName[5],totalProfileName[6],totalProfileName[7],totalProfileName[8],totalProfileName[9]
                    };
            }
        }

        /// <summary>
        /// Copies the first PROFILE_NUM (10) entries, so newName needs at least ten. A shorter
        /// array throws IndexOutOfRangeException after the earlier slots have already changed. It
        /// then writes the whole file.
        /// </summary>
        public void SetTotalProfileName(string[] newName)
        {
            for (int i = 0; i < StructDefine_T95U.PROFILE_NUM; i++)
            {
                totalProfileName[i] = newName[i];
            }

            Save();
        }

        string curProfileName = "";
        public string CurProfileName
        {
            get
            {
                return curProfileName;
            }
            // The file is saved only when the name actually changes.
            set
            {
                if (curProfileName != value)
                {
                    curProfileName = value;
                    Save();
                }
            }
        }

        /// <summary>
        /// Sized PROFILE_NUM, which has to stay 10 to match the ten indices TotalProfileName
        /// copies.
        /// </summary>
        private string[] totalProfileName = new string[StructDefine_T95U.PROFILE_NUM];
        private XmlDocument rootXml = new XmlDocument();

        // From xml data
        public bool bFWUpdate = false;         // 0 : off / 1 : on
        public bool bSWUpdate = false;         // 0 : off / 1 : on
        public bool bBootMode = false;

 
        public UseData_T95U()
        {

            profilePath = StructDefine_T95U.ProfilePath;
            FullFilePathName = StructDefine_T95U.ProfilePath + "use.ini";

            // A newly created file holds only the root and CurrentProfileName "Profile1"; the
            // other values are absent until written.
            if (File.Exists(FullFilePathName))
                rootXml.Load(FullFilePathName);
            else
            {
                // if no use.ini, then create it.
                rootXml.RemoveAll();
                XmlElement root = rootXml.CreateElement("USE");
                rootXml.AppendChild(root);
                XmlDeclaration declaration = rootXml.CreateXmlDeclaration("1.0", "UTF-8", "yes");
                rootXml.InsertBefore(declaration, root);

                XmlElement curProfileNameNode = rootXml.CreateElement("CurrentProfileName");
                curProfileNameNode.InnerText = "Profile1";
                root.AppendChild(curProfileNameNode);

                rootXml.Save(FullFilePathName);
            }
            // Load reads the file again even right after it was loaded above, so the fields always
            // come from disk.
            Load();

        }

        /// <summary>
        /// Reloads the file and copies FWUpdate, SWUpdate, CurrentProfileName, BootMode and
        /// TotalProfileName0..9 into fields; nothing is read when the USE root is missing.
        /// </summary>
        public void Load()
        {
            rootXml.Load(FullFilePathName);
            XmlElement root = (XmlElement)rootXml.SelectSingleNode("USE");
            if (root != null)
            {
                XmlNode useNode = root;
                bFWUpdate = PublicObj.GetXmlChildNodeValueBool(useNode, "FWUpdate");
                bSWUpdate = PublicObj.GetXmlChildNodeValueBool(useNode, "SWUpdate");
                curProfileName = PublicObj.GetXmlChildNodeValueStr(useNode, "CurrentProfileName");
                bBootMode = PublicObj.GetXmlChildNodeValueBool(useNode, "BootMode");

                for (int i = 0; i < TotalProfileName.Length; i++)
                {
                    // Element names run from TotalProfileName0 to TotalProfileName9 with no
                    // separator; Save uses the same names.
                    string str = string.Format("{0}{1}", "TotalProfileName", i);
                    totalProfileName[i] = PublicObj.GetXmlChildNodeValueStr(useNode, str);
                }

                // Re-creates the profile folder if it has been removed since construction.
                StructDefine_T95U.CreatePath(StructDefine_T95U.ProfilePath);
            }
        }

        /// <summary>
        /// Writes the fields back into the loaded document and saves it to use.ini. The file is
        /// written even when no USE root is found, in which case it keeps its current content.
        /// </summary>
        public void Save()
        {
            XmlElement root = (XmlElement)rootXml.SelectSingleNode("USE");
            if (root != null)
            {
                // root .. UseData
                XmlNode UseNode = root;
                PublicObj.SetDataNode(UseNode, "FWUpdate", bFWUpdate.ToString(), rootXml);
                PublicObj.SetDataNode(UseNode, "SWUpdate", bSWUpdate.ToString(), rootXml);
                PublicObj.SetDataNode(UseNode, "CurrentProfileName", curProfileName, rootXml);
                PublicObj.SetDataNode(UseNode, "BootMode", bBootMode.ToString(), rootXml);

                for (int i = 0; i < TotalProfileName.Length; i++)
                {
                    string str = string.Format("{0}{1}", "TotalProfileName", i);
                    PublicObj.SetDataNode(UseNode, str, (TotalProfileName[i]), rootXml);
                }
            }

            rootXml.Save(FullFilePathName);
        }
    }
}
