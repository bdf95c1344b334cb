/*
 * Holds application-wide state in a use.ini XML file under the profile path: the current profile
 * name, several flags and the profile names in slots. The constructor reads the file or creates a
 * default one, then Load fills the fields. Changing CurProfileName or calling SetTotalProfileName
 * writes the whole file at once through Save. The plain flag fields reach disk only when Save
 * runs.
 */
using System;
using System.Xml;
using System.IO;
using System.Collections;

namespace App.Struct
{
    public class UseData
    {
        private string profilePath;
        public string ProfilePath { get { return profilePath; } }

        /// <summary>
        /// ProfileManage sets this to its own list, so both share one object.
        /// </summary>
        private ArrayList fileList;

        public ArrayList FileList
        {
            get { return fileList; }
            set { fileList = value; }
        }

        private string FullFilePathName;

        private string curProfileName = "";
        /// <summary>
        /// Only an actual change triggers Save, so assigning the same name writes nothing.
        /// </summary>
        public string CurProfileName 
        {
            get { return curProfileName; }
            set 
            {
                if (curProfileName != value)
                {
                    curProfileName = value;
                    Save();
                }
            }
        }
       
        private string[] totalProfileName = new string[Commdefines.PROFILE_NUM];
        /// <summary>
        /// Each read builds a new array of the first ten slots, so editing the result changes
        /// nothing until it goes back through SetTotalProfileName.
        /// </summary>
        public string[] TotalProfileName { get { return new string[] { totalProfileName[0], totalProfileName[1], totalProfileName[2], 
            totalProfileName[3], totalProfileName[4], totalProfileName[5], totalProfileName[6], totalProfileName[7], totalProfileName[8],
            totalProfileName[9]};  } }

        /// <summary>
        /// Copies PROFILE_NUM entries from newName, which must hold at least that many, then saves.
        /// </summary>
        public void SetTotalProfileName(string[] newName)
        {
            for(int i = 0; i < Commdefines.PROFILE_NUM; i++)
            {
                totalProfileName[i] = newName[i];
            }
            Save();
        }

        private XmlDocument rootXml = new XmlDocument();
        public bool bCurSync = false;
        public bool bFWUpdate = false;
        public bool bSWUpdate = false;
        public bool bDeviceDlgClose = false;
        public bool bBootMode = false;

        /// <summary>
        /// Load reads the file again after the constructor's own load or Init, so both paths end
        /// with the fields filled from disk.
        /// </summary>
        public UseData()
        {
            profilePath = Commdefines.ProfilePath;
            FullFilePathName = Commdefines.ProfilePath + "use.ini"; 
            
            if (File.Exists(FullFilePathName))
                rootXml.Load(FullFilePathName);
            else
            {
                Init();
            }

            Load();
        }

        /// <summary>
        /// Clears the document, builds a USE root whose current profile is Profile1 and writes it
        /// at once, so the file exists before Load reads it.
        /// </summary>
        public void Init()
        {
            rootXml.RemoveAll();
            XmlElement xmlRoot = rootXml.CreateElement("USE");
            rootXml.AppendChild(xmlRoot);

            XmlDeclaration xmldecl = rootXml.CreateXmlDeclaration("1.0", "UTF-8", "yes");
            rootXml.InsertBefore(xmldecl, xmlRoot);

            XmlElement CurProfile = rootXml.CreateElement("CurrentProfileName");
            CurProfile.InnerText = "Profile1";
            xmlRoot.AppendChild(CurProfile);
            rootXml.Save(FullFilePathName);
        }

        /// <summary>
        /// Slot names are compacted: a name is kept only if it is non-empty and ProfilePath holds
        /// name.xml, and kept names move up. E.g. stored A, B, C with B.xml missing gives A, C,
        /// then empty slots.
        /// </summary>
        public void Load()
        {
            if (File.Exists(FullFilePathName))
                rootXml.Load(FullFilePathName);
            else
                Init();

            XmlElement root = (XmlElement)rootXml.SelectSingleNode("USE");
            if (root != null)
            {
                XmlNode node = root;

                bCurSync = PublicObj.GetXmlChildNodeValueBool(node, "CurLedSync");
                bFWUpdate = PublicObj.GetXmlChildNodeValueBool(node, "FWUpdate");
                bSWUpdate = PublicObj.GetXmlChildNodeValueBool(node, "SWUpdate");
                bDeviceDlgClose = PublicObj.GetXmlChildNodeValueBool(node, "DeviceDlgClose");
                curProfileName = PublicObj.GetXmlChildNodeValueStr(node, "CurrentProfileName");
                bBootMode = PublicObj.GetXmlChildNodeValueBool(node, "BootMode");

                int i, j = 0;
                for (i = 0; i < TotalProfileName.Length; i++)
                {
                    string strName = string.Format("TotalProfileName{0}", i);
                    String Name = PublicObj.GetXmlChildNodeValueStr(node, strName);
                    if (0 < Name.Length)
                    {
                        string profileFile = Commdefines.ProfilePath + Name + ".xml";
                        if (File.Exists(profileFile))
                        {
                            totalProfileName[j] = Name;
                            j++;
                        }
                    }
                }
                // Slots from j up are cleared, so a name dropped on a later Load does not stay
                // behind.
                for (; j < totalProfileName.Length; j++)
                    totalProfileName[j] = null;

                Commdefines.CreatePath(Commdefines.ProfilePath);
            }
        }

        /// <summary>
        /// Writes every field, each profile slot as TotalProfileName0, TotalProfileName1 and so on,
        /// then saves the file even when the USE root is missing.
        /// </summary>
        public void Save()
        {

            XmlElement root = (XmlElement)rootXml.SelectSingleNode("USE");
            if (root != null)
            {
                XmlNode node = root;

                PublicObj.SetDataNode(node, "CurLedSync", bCurSync.ToString(), rootXml);

                PublicObj.SetDataNode(node, "FWUpdate", bFWUpdate.ToString(), rootXml);

                PublicObj.SetDataNode(node, "SWUpdate", bSWUpdate.ToString(), rootXml);

                PublicObj.SetDataNode(node, "DeviceDlgClose", bDeviceDlgClose.ToString(), rootXml);

                PublicObj.SetDataNode(node, "CurrentProfileName", curProfileName, rootXml);

                PublicObj.SetDataNode(node, "BootMode", bBootMode.ToString(), rootXml);

                for (int i = 0; i < TotalProfileName.Length; i++)
                {
                    string strIndex = string.Format("TotalProfileName{0}", i);
                    PublicObj.SetDataNode(node, strIndex, TotalProfileName[i], rootXml);
                }

            }
            
            rootXml.Save(FullFilePathName);
        }
    }
}
