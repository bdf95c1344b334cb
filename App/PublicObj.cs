/*
 * Static helpers for a WinForms UI. They select one button out of a group, and they load bitmaps
 * through a cache keyed by file name. They also read XML setting values, falling back to 0, false
 * or an empty string, write XML setting values, and copy a directory tree. Some path lookups that
 * fail show an error MessageBox and return a fallback instead of throwing.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Xml;

namespace App
{
    class PublicObj
    {
        /// <summary>
        /// Shared for the process lifetime; entries are never removed here, so every caller gets
        /// the same Bitmap object for a name.
        /// </summary>
        static Dictionary<string, Bitmap> imageList = new Dictionary<string, Bitmap>();

        /// <summary>
        /// Gives the same index twice, once as the return value and once through iClick.
        /// </summary>
        static public int SetBtnCheckArr(object clickBtn, Tools.BitmapBtn[] btnArr, out int iClick)
        {
            iClick = SetBtnCheckArr(clickBtn, btnArr);
            return iClick;
        }

        /// <summary>
        /// Matches by reference. For example, clicking the second of three buttons returns 1 and
        /// sets IsSelected to false, true, false. If nothing matches, it returns -1 and leaves
        /// every button unchanged.
        /// </summary>
        static public int SetBtnCheckArr(object clickBtn,Tools.BitmapBtn[] btnArr)
        {
            int iClick = -1;
            for (int i = 0; i < btnArr.Length; i++)
            {
                if (clickBtn == btnArr[i])
                {
                    iClick = i;
                    break;
                }
            }
            if (iClick != -1)
            {
                for (int i = 0; i < btnArr.Length; i++)
                {
                    btnArr[i].IsSelected = (i == iClick);
                }
            }
            return iClick;
        }

        /// <summary>
        /// The path is prefixed by plain concatenation, so it needs its own trailing separator. A
        /// missing node shows an error and returns null. A missing file returns null silently.
        /// </summary>
        static public Bitmap GetImageFile(string xmlPath, XmlNode xmlSetting, string path)
        {
            XmlNode TypeNode = xmlSetting.SelectSingleNode(xmlPath);
            if(TypeNode != null)
            {
                return GetImageFileByFileName(path + TypeNode.InnerText);
            }
            else
            {
                MessageBox.Show(string.Format("Can't find XML setting: {0}", xmlPath), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return (null);
        }

        static public Bitmap GetImageFileByFileName(string bmpFileName)
        {

            // The key is the name as given, so "img\\a.bmp" and "img/a.bmp" are cached as two
            // separate bitmaps.
            if (imageList.ContainsKey(bmpFileName))
            {
                return imageList[bmpFileName];
            }
            else if (File.Exists(bmpFileName))
            {
                // GDI+ opens the file itself, so the path gets this system's separators.
                Bitmap bmp = new Bitmap(bmpFileName.Replace('\\', Path.DirectorySeparatorChar));
                imageList.Add(bmpFileName, bmp);
                return bmp;
            }
            return (null);
        }

        /// <summary>
        /// A missing attribute gives an empty string, so the failed TryParse leaves 0.
        /// </summary>
        static public int GetXmlChildNodeAttributeInt(XmlElement xe, string attributeName)
        {
            string tmp = xe.GetAttribute(attributeName);
            int iValue;
            int.TryParse(tmp, out iValue);
            return iValue;
        }

        static public float GetXmlChildNodeAttributeSingle(XmlElement xe, string attributeName)
        {
            string tmp = xe.GetAttribute(attributeName);
            // Only the first six characters are parsed: "3.14159265" becomes "3.1415", which gives
            // 3.1415f.
            if (tmp.Length > 5)
            {
                tmp = tmp.Substring(0, 6);
            }
            float fValue;
            float.TryParse(tmp, out fValue);
            return fValue;
        }

        /// <summary>
        /// TryParse accepts "true" or "false" in any case; "1", "yes" or a missing attribute all
        /// give false.
        /// </summary>
        static public bool GetXmlChildNodeValueBool(XmlElement xe, string attributeName)
        {
            string strValue = xe.GetAttribute(attributeName);
            bool bValue = false;
            bool.TryParse(strValue, out bValue);
            return bValue;
        }

        /// <summary>
        /// Unlike GetXmlValueStr, a missing child returns "" without showing a message.
        /// </summary>
        static public string GetXmlChildNodeValueStr(XmlNode aNode, string ChildNodeName)
        {
            XmlNode childNode = aNode.SelectSingleNode(ChildNodeName);
            if (childNode != null)
            {
                return childNode.InnerText;
            }
            return "";
        }

        /// <summary>
        /// Returns 0 for a missing child or for text that is not an integer.
        /// </summary>
        static public int GetXmlChildNodeValueInt(XmlNode aNode, string ChildNodeName)
        {
            int iValue;
            int.TryParse(GetXmlChildNodeValueStr(aNode, ChildNodeName), out iValue);
            return iValue;
        }


        static public bool GetXmlChildNodeValueBool(XmlNode aNode, string ChildNodeName)
        {
            bool value = false;
            bool.TryParse(GetXmlChildNodeValueStr(aNode, ChildNodeName), out value);
            return value;
        }

 
        /// <summary>
        /// A missing node shows an error and returns 0, while unparseable text returns 0 silently,
        /// so a result of 0 alone cannot tell these cases apart.
        /// </summary>
        static public int GetXmlValueInt(string xmlPath, XmlDocument xmlSetting)
        {
            XmlNode TypeNode = xmlSetting.SelectSingleNode(xmlPath);
            if (TypeNode != null)
            {
                int iValue;
                int.TryParse(TypeNode.InnerText, out iValue);
                return iValue;
            }
            else
            {
                MessageBox.Show(string.Format("Can't find XML setting: {0}", xmlPath), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return 0;
        }

        static public string GetXmlValueStr(string xmlPath, XmlDocument xmlSetting)
        {
            XmlNode TypeNode = xmlSetting.SelectSingleNode(xmlPath);
            if (TypeNode != null)
            {
                return TypeNode.InnerText;
            }
            else
            {
                MessageBox.Show(string.Format("Can't find XML setting: {0}", xmlPath), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return "";
        }

        /// <summary>
        /// Returns true only if the node already existed; unlike SetDataNode, it never creates one.
        /// </summary>
        static public bool SetXmlValueStr(string xmlPath, XmlNode xmlSetting, string Value)
        {
            XmlNode TypeNode = xmlSetting.SelectSingleNode(xmlPath);
            if (TypeNode != null)
            {
                TypeNode.InnerText = Value;
                return true;
            }
            else 
            {
                MessageBox.Show(string.Format("Can't find XML setting: {0}", xmlPath), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return false;
        }

        /// <summary>
        /// nodeStr serves as both the XPath for the lookup and the element name when creating, so
        /// it must be a plain name such as "Volume". doc must be the document that owns root for
        /// AppendChild to accept the element.
        /// </summary>
        static public void SetDataNode(XmlNode root, string nodeStr, string value, XmlDocument doc)
        {
            XmlNode node = root.SelectSingleNode(nodeStr);
            if (node == null)
            {
                XmlElement xe = doc.CreateElement(nodeStr);
                node = xe;
                node.InnerText = value;
                root.AppendChild(xe);
            }
            else
                node.InnerText = value;
        }

        /// <summary>
        /// Directories are created first so that every file copy has an existing target folder.
        /// </summary>
        public static void CopyDir(string sourceDir, string targetDir)
        {
            Directory.CreateDirectory(targetDir);
            // Only the leading sourceDir of each path is swapped for targetDir.
            foreach (string dir in Directory.GetDirectories(sourceDir, "*", SearchOption.AllDirectories))
                Directory.CreateDirectory(targetDir + dir.Substring(sourceDir.Length));
            // For example, copying from "src" to "dst" turns "src\\x\\f.txt" into "dst\\x\\f.txt",
            // overwriting any existing file there.
            foreach (string file in Directory.GetFiles(sourceDir, "*.*", SearchOption.AllDirectories))
                File.Copy(file, targetDir + file.Substring(sourceDir.Length), true);
        }

    }
}
