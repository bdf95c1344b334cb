/*
 * Static helpers shared by the UI: radio-style selection over an array of BitmapBtn, a cache of
 * bitmaps loaded from disk, typed reads and writes of XML settings, and a recursive directory
 * copy. The XML readers turn missing or unparsable values into 0, false or an empty string.
 * GetImageFile, GetXmlValueInt, GetXmlValueStr and SetXmlValueStr also show an error box when
 * their node is absent. Bitmaps are cached by file name for the life of the process, and the same
 * instance goes to every caller.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Drawing;
using Framewrok.Tools;
using System.Windows.Forms;
using System.IO;

namespace Framewrok
{
    class PublicObj
    {
        /// <summary>
        /// Keyed by the file name exactly as passed in, before separators are changed; entries are
        /// never removed.
        /// </summary>
        private static Dictionary<string, Bitmap> imageList = new Dictionary<string, Bitmap>();

        public static int SetBtnCheckArr(object clickBtn, BitmapBtn[] btnArr, out int iClick)
        {
            // Returns the same index it writes to iClick.
            iClick = SetBtnCheckArr(clickBtn, btnArr);
            return iClick;
        }

        public static int SetBtnCheckArr(object clickBtn, BitmapBtn[] btnArr)
        {
            int iSelected = -1;
            for (int i = 0; i < btnArr.Length; i++)
            {
                // clickBtn is typed object, so this compares references and only the very button
                // object in the array matches.
                if (clickBtn == btnArr[i])
                {
                    iSelected = i;
                    break;
                }
            }

            // A click on a button that is not in the array returns -1 and leaves every selection
            // as it was. For three buttons with the second one clicked, the result is 1 and
            // IsSelected becomes false, true, false.
            if(iSelected != -1)
            {
                for (int i = 0; i < btnArr.Length; i++)
                    btnArr[i].IsSelected = (i == iSelected);
            }
            return iSelected;
        }

        public static Bitmap GetImageFile(string xmlPath, XmlNode xmlSetting, string path)
        {
            XmlNode xmlNode = xmlSetting.SelectSingleNode(xmlPath);
            if (xmlNode != null)
            {
                // The node's text is appended to path with no separator added, so path must
                // already end with one when needed.
                return GetImageFileByFileName(path + xmlNode.InnerText);
            }
            MessageBox.Show(String.Format("Can't find XML setting: {0}", xmlPath), "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            return null;
        }

        public static Bitmap GetImageFileByFileName(string bmpFileName)
        {
            if (imageList.ContainsKey(bmpFileName))
            {
                // The cached bitmap is the same object handed to every earlier caller.
                return imageList[bmpFileName];
            }
            if (File.Exists(bmpFileName))
            {
                // GDI+ opens the file itself, so the path gets this system's separator.
                Bitmap bitmap = new Bitmap(bmpFileName.Replace('\\', Path.DirectorySeparatorChar));
                imageList.Add(bmpFileName, bitmap);
                return bitmap;
            }
            // A missing file is not cached, so a later call looks on disk again.
            return null;
        }

        public static int GetXmlChildNodeAttributeInt(XmlElement xe, string attributeName)
        {
            string str = xe.GetAttribute(attributeName);
            int result = 0;
            // GetAttribute gives an empty string for a missing attribute, and TryParse then leaves
            // 0, as it does for non-numeric text.
            Int32.TryParse(str, out result);
            return result;
        }

        public static Single GetXmlChildNodeAttributeSingle(XmlElement xe, string attributeName)
        {
            string strRet = xe.GetAttribute(attributeName);
            // Text longer than five characters is cut to its first six before parsing; for example
            // "0.333333333" becomes "0.3333" and parses to 0.3333.
            if (strRet.Length > 5)
            {
                strRet = strRet.Substring(0, 6);
            }
            Single result = 0;
            Single.TryParse(strRet, out result);
            return result;
        }

        public static bool GetXmlChildNodeValueBool(XmlElement xe, string attributeName)
        {
            string strRet = xe.GetAttribute(attributeName);
            bool result = false;
            Boolean.TryParse(strRet, out result);
            return result;
        }

        public static String GetXmlChildNodeValueStr(XmlNode aNode, string ChildNodeName)
        {
            XmlNode xmlNode = aNode.SelectSingleNode(ChildNodeName);
            if (xmlNode != null)
            {
                return xmlNode.InnerText;
            }
            // A missing child gives an empty string, which the Int and Bool readers below then
            // parse to 0 and false.
            return "";
        }

        public static int GetXmlChildNodeValueInt(XmlNode aNode, string ChildNodeName)
        {
            int result = 0;
            Int32.TryParse(GetXmlChildNodeValueStr(aNode, ChildNodeName), out result);
            return result;
        }

        public static bool GetXmlChildNodeValueBool(XmlNode aNode, string ChildNodeName)
        {
            bool result = false;
            Boolean.TryParse(GetXmlChildNodeValueStr(aNode, ChildNodeName), out result);
            return result;
        }

        public static int GetXmlValueInt(string xmlPath, XmlDocument xmlSetting)
        {
            XmlNode xmlNode = xmlSetting.SelectSingleNode(xmlPath);
            if (xmlNode != null)
            {
                int result = 0;
                Int32.TryParse(xmlNode.InnerText, out result);
                return result;
            }
            // On a missing node the user sees an error box, and the caller gets 0 just as it would
            // for a stored 0.
            MessageBox.Show(String.Format("Can't find XML setting: {0}", xmlPath), "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            return 0;
        }

        public static string GetXmlValueStr(string xmlPath, XmlDocument xmlSetting)
        {
            XmlNode xmlNode = xmlSetting.SelectSingleNode(xmlPath);
            if (xmlNode != null)
            {
                return xmlNode.InnerText;
            }
            MessageBox.Show(String.Format("Can't find XML setting: {0}", xmlPath), "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            return "";

        }

        public static bool SetXmlValueStr(string xmlPath, XmlNode xmlSetting, String Value)
        {
            XmlNode xmlNode = xmlSetting.SelectSingleNode(xmlPath);
            if (xmlNode != null)
            {
                xmlNode.InnerText = Value;
                return true;
            }
            // Only an existing node is written; a missing one is reported, nothing is created, and
            // false is returned.
            MessageBox.Show(String.Format("Can't find XML setting: {0}", xmlPath), "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            return false;
        }

        public static void SetDataNode(XmlNode root, string nodeStr, string value, XmlDocument doc)
        {
            XmlNode xmlNode = root.SelectSingleNode(nodeStr);
            // nodeStr serves both as the XPath used to find the child and as the new element's
            // name, so it must be a plain element name.
            if (xmlNode == null)
            {
                XmlElement ele = doc.CreateElement(nodeStr);
                xmlNode =  ele;
                xmlNode.InnerText = value;
                root.AppendChild(ele);
            }
            else
                xmlNode.InnerText = value;
        }


        public static void CopyDir(string sourceDir, string targetDir)
        {
            // Folders are created first so that every file copy has its destination directory;
            // files then overwrite any existing copies.
            Directory.CreateDirectory(targetDir);

            foreach (string folder in Directory.GetDirectories(sourceDir, "*", SearchOption.AllDirectories))
                Directory.CreateDirectory(folder.Replace(sourceDir, targetDir));

            foreach (string file in Directory.GetFiles(sourceDir, "*.*", SearchOption.AllDirectories))
                File.Copy(file, file.Replace(sourceDir, targetDir), true);
        }
    }
}
