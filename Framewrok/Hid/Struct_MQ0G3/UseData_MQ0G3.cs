/*
 * Keeps application-wide state (update and boot flags, the current profile name and ten profile
 * names) in an XML file named use.ini inside the profile folder. When the file is missing, the
 * constructor creates it with a USE root and CurrentProfileName set to Profile1, and then Load
 * reads all values from disk. Changing CurProfileName or calling SetTotalProfileName writes the
 * whole set back immediately through Save, which rewrites every value under USE.
 */
using System.Xml;
using System.IO;
using System.Windows.Forms;

namespace Framewrok.Hid.Struct_MQ0G3
{
    public class UseData_MQ0G3
    {
        private string profilePath;
        public string ProfilePath
        {
            get { return profilePath; }
        }

        /// <summary>
        /// Profiles下所有档名的列表
        /// </summary>
        /// 
        private System.Collections.ArrayList fileList;
        public System.Collections.ArrayList FileList
        {
            set { fileList = value; }
            get { return fileList; }
        }
        /// <summary>
        /// 记录10个文档名称
        /// </summary>
        public string[] TotalProfileName
        {
            // Returns a new array copied from the ten stored names, so changing its elements does
            // not change the stored names; the hard-coded indexes match PROFILE_NUM (10).
            get
            {
                return new string[] {
                    totalProfileName[0],totalProfileName[1],totalProfileName[2],totalProfileName[3],totalProfileName[4],
                    totalProfileName[5],totalProfileName[6],totalProfileName[7],totalProfileName[8],totalProfileName[9]};
            }
        }

        /// <summary>
        /// newName needs at least PROFILE_NUM entries; its first ten replace the stored names and
        /// are saved at once.
        /// </summary>
        public void SetTotalProfileName(string[] newName)
        {
            for (int i = 0; i < StructDefine_MQ0G3.PROFILE_NUM; ++i)
            {
                totalProfileName[i] = newName[i];
            }
            Save();
        }

        /// <summary>
        /// 当前Profile的名称
        /// </summary>
        private string curProfileName = "";
        public string CurProfileName
        {
            get { return curProfileName; }
            set
            {
                // Only a real change triggers the save, so assigning the current name again writes
                // nothing.
                if (curProfileName != value)
                {
                    curProfileName = value;
                    Save();
                }
            }
        }


        private string[] totalProfileName = new string[StructDefine_MQ0G3.PROFILE_NUM];

        private System.Xml.XmlDocument rootXml = new XmlDocument();

        public bool bFWUpdate = false;
        public bool bSWUpdate = false;
        public bool bBootMode = false;
        string FullFilePathName;

        /// <summary>
        /// 构造函数
        /// </summary>
        public UseData_MQ0G3()
        {
            // StructDefine_MQ0G3.ProfilePath creates the Profiles folder if needed, so use.ini can
            // be created there below.
            profilePath = StructDefine_MQ0G3.ProfilePath;
            FullFilePathName = StructDefine_MQ0G3.ProfilePath + "use.ini";
            if (File.Exists(FullFilePathName))
                rootXml.Load(FullFilePathName);
            else
            {
                //清空所有节点  
                rootXml.RemoveAll();

                //新增一个名为 use 的元素，并将其添加到 xmlDoc 中  
                XmlElement rootUse = rootXml.CreateElement("USE");
                rootXml.AppendChild(rootUse);

                //添加 XML 头  
                XmlDeclaration xmldecl = rootXml.CreateXmlDeclaration("1.0", "UTF-8", "yes");
                rootXml.InsertBefore(xmldecl, rootUse);

                XmlElement curProfileNameNode = rootXml.CreateElement("CurrentProfileName");
                curProfileNameNode.InnerText = "Profile1";
                rootUse.AppendChild(curProfileNameNode);

                rootXml.Save(FullFilePathName);
            }

            Load();
        }



        public void Load()
        {
            // Reloads from disk on each call, so fields changed since the last Save are replaced
            // by the file's values.
            rootXml.Load(FullFilePathName);
            XmlElement root = (XmlElement)rootXml.SelectSingleNode("USE");
            if (root != null)
            {
                XmlNode useNode = root;

                bFWUpdate = PublicObj.GetXmlChildNodeValueBool(useNode, "FWUpdate");
                bSWUpdate = PublicObj.GetXmlChildNodeValueBool(useNode, "SWUpdate");

                curProfileName = PublicObj.GetXmlChildNodeValueStr(useNode, "CurrentProfileName");
                bBootMode = PublicObj.GetXmlChildNodeValueBool(useNode, "BootMode");

                // TotalProfileName builds a new 10-element array on each access; only its Length
                // is used to bound the loop.
                for (int i = 0; i < TotalProfileName.Length; i++)
                {
                    string strName = string.Format("TotalProfileName{0}", i);
                    totalProfileName[i] = PublicObj.GetXmlChildNodeValueStr(useNode, strName);
                }

                Commdefines.CreatePath(StructDefine_MQ0G3.ProfilePath);
            }
        }

        public void Save()
        {
            XmlElement root = (XmlElement)rootXml.SelectSingleNode("USE");
            if (root != null)
            {
                //参数1：节点名
                //参数2：节点的值
                XmlNode useNode = root;

                PublicObj.SetDataNode(useNode, "FWUpdate", bFWUpdate.ToString(), rootXml);
                PublicObj.SetDataNode(useNode, "SWUpdate", bSWUpdate.ToString(), rootXml);

                PublicObj.SetDataNode(useNode, "CurrentProfileName", curProfileName, rootXml);
                PublicObj.SetDataNode(useNode, "BootMode", bBootMode.ToString(), rootXml);

                for (int i = 0; i < TotalProfileName.Length; i++)
                {
                    string strName = string.Format("TotalProfileName{0}", i);
                    PublicObj.SetDataNode(useNode, strName, TotalProfileName[i], rootXml);
                }
            }
            // The file is written even when no USE element is found, saving the document as it
            // stands.
            rootXml.Save(FullFilePathName);
        }
    }
}
