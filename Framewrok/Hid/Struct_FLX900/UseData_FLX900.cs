/*
 * Keeps application-wide settings in a "use.ini" XML file inside the profiles folder: update
 * flags, boot mode, the current profile name and one slot per profile name. The constructor
 * creates the file with a "USE" root and a default current profile name when it is missing, then
 * Load reads every value from disk. Save writes all fields back and runs automatically when
 * CurProfileName or SetTotalProfileName changes a name. The three public flags are not saved when
 * assigned, so a caller must call Save.
 */
using System;
using System.IO;
using System.Xml;
using System.Windows.Forms;
using System.Collections;

namespace Framewrok.Hid.Struct_FLX900
{
    public class UseData_FLX900
    {
        private string curProfileName = "";
        /// <summary>
        /// Has PROFILE_NUM slots, which is 1, matching the TotalProfileName0 nodes in the file.
        /// </summary>
        private string[] totalProfileName = new string[StructDefine_FLX900.PROFILE_NUM];
        
        private string profilePath;

        private string FullFilePathName;
        private System.Collections.ArrayList fileList;
        private XmlDocument rootXml = new XmlDocument();

        public bool bFWUpdate = false;
        public bool bSWUpdate = false;
        public bool bBootMode = false;

        public string ProfilePath
        {
            get { return profilePath; }
        }
        public System.Collections.ArrayList FileList { get { return fileList; } set { fileList = value; } }

        public string[] TotalProfileName
        {
            // Returns a copy, so changing the returned array does not change the stored names; use
            // SetTotalProfileName instead.
            get { return (string[])totalProfileName.Clone(); }
        }


        /// <summary>
        /// Copies the first PROFILE_NUM entries, so newName needs at least that many elements, and
        /// then writes the file.
        /// </summary>
        public void SetTotalProfileName(string[] newName)
        {
            for (int i = 0; i < StructDefine_FLX900.PROFILE_NUM; i++)
            {
                totalProfileName[i] = newName[i];
            }

            Save();
        }

        public string CurProfileName
        {
            get { return curProfileName; }
            set
            {
                // Saves only when the name actually changes.
                if (curProfileName != value)
                {
                    curProfileName = value;

                    Save();
                }
            }
        }

        public UseData_FLX900()
        {
            profilePath = StructDefine_FLX900.ProfilePath;
            // ProfilePath ends with a separator, so the settings file lands inside the profiles
            // folder.
            FullFilePathName = StructDefine_FLX900.ProfilePath + "use.ini";

            if (File.Exists(FullFilePathName))
                rootXml.Load(FullFilePathName);
            else
            {
                rootXml.RemoveAll();
                XmlElement documentRoot = rootXml.CreateElement("USE");
                rootXml.AppendChild(documentRoot);

                var xmlDeclaration = rootXml.CreateXmlDeclaration("1.0", "UTF-8", "yes");
                rootXml.InsertBefore(xmlDeclaration, documentRoot);

                XmlElement curProfileNameNode = rootXml.CreateElement("CurrentProfileName");
                curProfileNameNode.InnerText = "Profile1";
                documentRoot.AppendChild(curProfileNameNode);

                // The new file is written immediately because Load rereads it from disk.
                rootXml.Save(FullFilePathName);
            }

            Load();
        }
        public void Load()
        {
            // Rereads the file, which discards any unsaved changes held in the document.
            rootXml.Load(FullFilePathName);

            XmlElement documentRoot = (XmlElement)rootXml.SelectSingleNode("USE");
            if (documentRoot != null)
            {
                XmlNode node = documentRoot;
                bFWUpdate = PublicObj.GetXmlChildNodeValueBool(node, "FWUpdate");
                bSWUpdate = PublicObj.GetXmlChildNodeValueBool(node, "SWUpdate");
                curProfileName = PublicObj.GetXmlChildNodeValueStr(node, "CurrentProfileName");
                bBootMode = PublicObj.GetXmlChildNodeValueBool(node, "BootMode");
                // The loop runs over PROFILE_NUM entries and reads the nodes TotalProfileName0
                // onward.
                for (int i = 0; i < TotalProfileName.Length; i++)
                {
                    string strNumber = String.Format("TotalProfileName{0}", i);
                    totalProfileName[i] = PublicObj.GetXmlChildNodeValueStr(node, strNumber);
                }
                // Recreates the profiles folder if it has been removed since the constructor ran.
                StructDefine_FLX900.CreatePath(StructDefine_FLX900.ProfilePath);
            }
        }
        public void Save()
        {
            XmlElement documentRoot = (XmlElement)rootXml.SelectSingleNode("USE");
            if (documentRoot != null)
            {
                XmlNode node = documentRoot;

                // Booleans are written with ToString as "True" or "False".
                PublicObj.SetDataNode(node, "FWUpdate", bFWUpdate.ToString(), rootXml);
                PublicObj.SetDataNode(node, "SWUpdate", bSWUpdate.ToString(), rootXml);
                PublicObj.SetDataNode(node, "CurrentProfileName", curProfileName, rootXml);
                PublicObj.SetDataNode(node, "BootMode", bBootMode.ToString(), rootXml);
                for (int i = 0; i < TotalProfileName.Length; i++)
                {
                    string strNumber = String.Format("TotalProfileName{0}", i);
                    PublicObj.SetDataNode(node, strNumber, TotalProfileName[i], rootXml);
                }
            }

            // The document is written even when the USE root is missing, in which case none of the
            // fields are stored.
            rootXml.Save(FullFilePathName);
        }
    }
}
