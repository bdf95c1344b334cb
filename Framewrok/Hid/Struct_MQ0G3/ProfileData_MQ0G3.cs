/*
 * Keeps one MQ0G3 profile in memory (lighting, settings and the seven button assignments) and
 * mirrors it to an XML file whose root element is Profile. Setting FullFilePathName reads that
 * file through LoadProfile, or resets to defaults when the file is missing, while
 * SaveFwFullFilePathName only changes the path. Defaults come from Verify(true), which both Init
 * and LoadProfile run before any file values are applied, so sections absent from the file keep
 * default values. Save updates or creates the Lighting, Setting and Buttons sections in rootXml
 * and writes the document back to the current path.
 */
using System;
using System.Xml;
using System.IO;
using System.Windows.Forms;
using System.Drawing;

namespace Framewrok.Hid.Struct_MQ0G3
{
    public class ProfileData_MQ0G3
    {
        /// <summary>
        /// Name of the document element; Init creates it, and Save, LoadProfile and
        /// RemoveContentInMode find it with SelectSingleNode.
        /// </summary>
        public const string DocTab = "Profile";


        /// <summary>
        /// File name without folder or extension, e.g. "Profile1" for a path ending in
        /// "Profile1.xml"; it is empty while no path is set, which LoadProfile uses to skip
        /// loading.
        /// </summary>
        public string Name
        {
            get { return Path.GetFileNameWithoutExtension(FullFilePathName); }
        }

        private string fullFilePathName = "";
        public string FullFilePathName
        {
            get { return fullFilePathName; }
            // Assigning a different path reloads the whole profile from that file; assigning the
            // same path does nothing, so this setter cannot force a reload.
            set
            {
                if (fullFilePathName != value)
                {
                    fullFilePathName = value;
                    LoadProfile();
                }
            }
        }

        /// <summary>
        /// Shares the backing field with FullFilePathName but never loads, so a caller can change
        /// where Save writes without replacing the in-memory data.
        /// </summary>
        public string SaveFwFullFilePathName
        {
            get { return fullFilePathName; }
            set
            {
                if (fullFilePathName != value)
                {
                    fullFilePathName = value;
                }
            }
        }

        /// <summary>
        /// One XmlDocument kept for the object's lifetime; Save edits its nodes in place rather
        /// than building a new document.
        /// </summary>
        public readonly XmlDocument rootXml = new XmlDocument();

        public LightingData_MQ0G3 lightData = new LightingData_MQ0G3();
        public SettingData_MQ0G3 settingData = new SettingData_MQ0G3();

        /// <summary>
        /// One slot per button, KEY_NUM (7) in all; Verify(true) fills every slot with a DefaultKey
        /// and LoadBtnInfo may replace them with types decoded from the file.
        /// </summary>
        public StructDefine_MQ0G3.BtnKey[] btnKeys = new StructDefine_MQ0G3.BtnKey[StructDefine_MQ0G3.KEY_NUM];

        /// <summary>
        /// Sets the path directly, bypassing the FullFilePathName setter so nothing is loaded, then
        /// writes a file holding only default values.
        /// </summary>
        public ProfileData_MQ0G3(int NewID, string basePath)
        {
            fullFilePathName = basePath;
            Init();
            Save();
        }

        public ProfileData_MQ0G3()
        {
            Init();
        }

        /// <summary>
        /// Builds an empty document with a Profile root and an XML declaration placed ahead of it,
        /// then resets all fields to defaults. An XmlDocument accepts only one document element, so
        /// a document that already has one must be cleared, as LoadProfile does, before Init runs
        /// again.
        /// </summary>
        void Init()
        {
            //新增一个名为 profile 的元素，并将其添加到 xmlDoc 中  
            XmlElement root = rootXml.CreateElement(DocTab);
            rootXml.AppendChild(root);

            //添加 XML 头  
            XmlDeclaration xmldecl = rootXml.CreateXmlDeclaration("1.0", "UTF-8", "yes");
            rootXml.InsertBefore(xmldecl, root);
            Verify(true);
        }

        public void Save()
        {
            // Lighting and Setting nodes are reused and their values overwritten, while Buttons is
            // emptied first because SaveBtnInfo appends a fresh child element per button and would
            // otherwise duplicate them.
            XmlElement root = (XmlElement)rootXml.SelectSingleNode(DocTab);
            if (root != null)
            {
                //参数1：节点名
                //参数2：节点的值
                #region 保存灯光数据
                XmlNode xmlNode_Light = root.SelectSingleNode("Lighting");
                if (xmlNode_Light == null)
                {
                    xmlNode_Light = rootXml.CreateElement("Lighting");
                    root.AppendChild(xmlNode_Light);
                }

                PublicObj.SetDataNode(xmlNode_Light, "EffectModeKind", ((int)lightData.effMode).ToString(), rootXml);
                PublicObj.SetDataNode(xmlNode_Light, "EffectColorType", ((int)lightData.effColorType).ToString(), rootXml);
                PublicObj.SetDataNode(xmlNode_Light, "Brightness", lightData.iBrightness.ToString(), rootXml);
                PublicObj.SetDataNode(xmlNode_Light, "SelColor", lightData.iSelColor.ToString(), rootXml);
                PublicObj.SetDataNode(xmlNode_Light, "Tempo", lightData.iTempo.ToString(), rootXml);
                // ColorTranslator.ToWin32 stores the color as a 0x00BBGGRR integer with no alpha,
                // e.g. Color.Red becomes 255; LoadProfile converts it back with FromWin32, which
                // returns an opaque color.
                PublicObj.SetDataNode(xmlNode_Light, "RectColor", (ColorTranslator.ToWin32(lightData.RectColor)).ToString(), rootXml);
                PublicObj.SetDataNode(xmlNode_Light, "DisableLed", lightData.bDisableLed.ToString(), rootXml);

                // Ten circle slots are written as CircleColor_0 to CircleColor_9 and
                // ShowCircleColor_0 to ShowCircleColor_9, the same fixed count used by LoadProfile
                // and Verify.
                for (int i = 0; i < 10; i++)
                {
                    PublicObj.SetDataNode(xmlNode_Light, "CircleColor_" + i, (ColorTranslator.ToWin32(lightData.CircleColor[i])).ToString(), rootXml);
                    PublicObj.SetDataNode(xmlNode_Light, "ShowCircleColor_" + i, lightData.ShowCircleColor[i].ToString(), rootXml);
                }
                #endregion

                #region 保存系统的灯光数据与设定数据
                XmlNode xmlNode_Setting = root.SelectSingleNode("Setting");
                if (xmlNode_Setting == null)
                {
                    xmlNode_Setting = rootXml.CreateElement("Setting");
                    root.AppendChild(xmlNode_Setting);
                }

                PublicObj.SetDataNode(xmlNode_Setting, "PollingRate", ((int)settingData.pollingRate).ToString(), rootXml);
                PublicObj.SetDataNode(xmlNode_Setting, "MaxStage", (settingData.iMaxStage).ToString(), rootXml);
                PublicObj.SetDataNode(xmlNode_Setting, "LiftOff", (settingData.iLiftOff).ToString(), rootXml);
                PublicObj.SetDataNode(xmlNode_Setting, "CurDPI", (settingData.iCurDPI).ToString(), rootXml);
                PublicObj.SetDataNode(xmlNode_Setting, "Pair", (settingData.bPair).ToString(), rootXml);

                // DPI_NUM (7) stages are written as DPI_0 through DPI_6.
                for (int i = 0; i < StructDefine_MQ0G3.DPI_NUM; i++)
                {
                    string str = string.Format("DPI_{0}", i.ToString());
                    PublicObj.SetDataNode(xmlNode_Setting, str, (settingData.iDPIStage[i]).ToString(), rootXml);
                }
                #endregion

                #region 保存按键設定資訊
                XmlNode xmlNode_Buttons = root.SelectSingleNode("Buttons");
                if (xmlNode_Buttons == null)
                {
                    xmlNode_Buttons = rootXml.CreateElement("Buttons");
                    root.AppendChild(xmlNode_Buttons);
                }
                else
                {
                    // XmlNode.RemoveAll drops both the children and the attributes of the node.
                    xmlNode_Buttons.RemoveAll();
                }
                SaveBtnInfo(btnKeys, "BtnKey_", xmlNode_Buttons, rootXml);
                #endregion

            }

            // The document is written only when the path has a non-empty file-name part; a path
            // such as "C:\\Folder\\" yields an empty name, so the data then stays in memory only.
            string nameNew = Path.GetFileNameWithoutExtension(FullFilePathName);
            if (FullFilePathName != null && FullFilePathName != "" && nameNew.Length > 0)
                rootXml.Save(FullFilePathName);
        }
        /// <summary>
        /// Appends one element per button, named caption plus index, e.g. "BtnKey_0" to "BtnKey_6".
        /// The Type attribute records the class name and Function holds the func byte in decimal;
        /// extra child values are added for the three subclasses that carry data. KeyboardKey,
        /// MacroKey and SniperKey each derive from BtnKey separately, so at most one of the type
        /// checks matches.
        /// </summary>
        public void SaveBtnInfo(StructDefine_MQ0G3.BtnKey[] btnKey, string caption, XmlNode node, XmlDocument doc)
        {
            int len = btnKey.Length;
            for (int i = 0; i < len; ++i)
            {
                string strBtnKey = string.Format("{0}{1}", caption, i);
                XmlElement _xmlElementBtn = doc.CreateElement(strBtnKey);
                node.AppendChild(_xmlElementBtn);

                Type type = btnKey[i].GetType();
                _xmlElementBtn.SetAttribute("Type", type.Name);
                _xmlElementBtn.SetAttribute("Function", btnKey[i].func.ToString());

                if (btnKey[i] is StructDefine_MQ0G3.KeyboardKey)
                {
                    StructDefine_MQ0G3.KeyboardKey key = (StructDefine_MQ0G3.KeyboardKey)btnKey[i];
                    PublicObj.SetDataNode(_xmlElementBtn, "KeyassignName", key.KeyassignName, rootXml);

                    // The Keys value is narrowed to one byte here and again on load, so only its
                    // low eight bits survive a save and load.
                    PublicObj.SetDataNode(_xmlElementBtn, "MAP", ((byte)key.map).ToString(), rootXml);
                }
                if (btnKey[i] is StructDefine_MQ0G3.MacroKey)
                {
                    StructDefine_MQ0G3.MacroKey key = (StructDefine_MQ0G3.MacroKey)btnKey[i];

                    PublicObj.SetDataNode(_xmlElementBtn, "MacroName", key.macroName, rootXml);

                    PublicObj.SetDataNode(_xmlElementBtn, "ID", key.iID.ToString(), rootXml);
                }
                if (btnKey[i] is StructDefine_MQ0G3.SniperKey)
                {
                    StructDefine_MQ0G3.SniperKey key = (StructDefine_MQ0G3.SniperKey)btnKey[i];
                    PublicObj.SetDataNode(_xmlElementBtn, "SniperDPI", key.isniper.ToString(), rootXml);
                }
            }
        }

        /// <summary>
        /// Removes the child of the root whose name is the argument plus "s", e.g. "Button" removes
        /// the Buttons section; nothing happens if that child is absent. The change reaches disk
        /// only on the next Save.
        /// </summary>
        public void RemoveContentInMode(string strContent)
        {
            XmlNode root = rootXml.SelectSingleNode(DocTab);
            if (root != null)
            {
                XmlNode xmln_del = root.SelectSingleNode(strContent + "s");
                if (xmln_del != null)
                {
                    root.RemoveChild(xmln_del);
                }
            }
        }

        /// <summary>
        /// Loads the file when the path names an existing file, otherwise clears rootXml and
        /// rebuilds an empty default document. Verify(true) then resets every field, so any whole
        /// section missing from the file leaves defaults in place, while sections that are present
        /// overwrite them field by field.
        /// </summary>
        public void LoadProfile()
        {
            //根据文件名称查找该文件  
            if (Name.Length > 0 && File.Exists(fullFilePathName))
            {
                //加载xml文件  
                rootXml.Load(fullFilePathName);
            }
            else
            {
                // Clearing first is required because Init appends a new Profile root and the
                // document may already have one.
                rootXml.RemoveAll();
                Init();
            }
            // Runs after XmlDocument.Load as well, because Load replaces only the XML and would
            // otherwise leave the previously loaded field values in place.
            Verify(true);
            XmlElement root = (XmlElement)rootXml.SelectSingleNode(DocTab);
            if (root != null)
            {
                XmlNode xmlNode_Light = root.SelectSingleNode("Lighting");
                if (xmlNode_Light != null)
                {//Lighting
                    // Enum fields are stored as their integer value, so these casts depend on the
                    // same numbering Save used.
                    lightData.effMode = (LightingData_MQ0G3.EffectModeKind)PublicObj.GetXmlChildNodeValueInt(xmlNode_Light, "EffectModeKind");
                    lightData.effColorType = (LightingData_MQ0G3.EffectColorType)PublicObj.GetXmlChildNodeValueInt(xmlNode_Light, "EffectColorType");

                    lightData.iBrightness = PublicObj.GetXmlChildNodeValueInt(xmlNode_Light, "Brightness");
                    lightData.iSelColor = PublicObj.GetXmlChildNodeValueInt(xmlNode_Light, "SelColor");
                    lightData.iTempo = PublicObj.GetXmlChildNodeValueInt(xmlNode_Light, "Tempo");
                    lightData.RectColor = ColorTranslator.FromWin32(PublicObj.GetXmlChildNodeValueInt(xmlNode_Light, "RectColor"));
                    lightData.bDisableLed = PublicObj.GetXmlChildNodeValueBool(xmlNode_Light, "DisableLed");
                    for (int i = 0; i < 10; i++)
                    {
                        lightData.CircleColor[i] = ColorTranslator.FromWin32(PublicObj.GetXmlChildNodeValueInt(xmlNode_Light, "CircleColor_" + i));
                        lightData.ShowCircleColor[i] = PublicObj.GetXmlChildNodeValueBool(xmlNode_Light, "ShowCircleColor_" + i);
                    }
                }

                XmlNode xmlNode_Setting = root.SelectSingleNode("Setting");
                if (xmlNode_Setting != null)
                {//Setting
                    settingData.pollingRate = (SettingData_MQ0G3.POLLING_RATE)PublicObj.GetXmlChildNodeValueInt(xmlNode_Setting, "PollingRate");
                    settingData.iMaxStage = PublicObj.GetXmlChildNodeValueInt(xmlNode_Setting, "MaxStage");
                    settingData.iLiftOff = PublicObj.GetXmlChildNodeValueInt(xmlNode_Setting, "LiftOff");
                    settingData.iCurDPI = PublicObj.GetXmlChildNodeValueInt(xmlNode_Setting, "CurDPI");
                    settingData.bPair = PublicObj.GetXmlChildNodeValueBool(xmlNode_Setting, "Pair");
                    settingData.iAlert = PublicObj.GetXmlChildNodeValueInt(xmlNode_Setting, "Alert");
                    for (int i = 0; i < StructDefine_MQ0G3.DPI_NUM; i++)
                    {
                        string str = string.Format("DPI_{0}", i.ToString());
                        settingData.iDPIStage[i] = PublicObj.GetXmlChildNodeValueInt(xmlNode_Setting, str);
                    }

                }
                XmlNode xmlNode_Buttons = root.SelectSingleNode("Buttons");
                if (xmlNode_Buttons != null)
                {//Button
                    LoadBtnInfo(btnKeys, "BtnKey_", xmlNode_Buttons);

                }
                // Verify changes data only when passed true, so this call leaves the loaded values
                // unchanged.
                Verify(false);

            }

        }

        /// <summary>
        /// For each index it finds the element named caption plus index and rebuilds the button
        /// from its Function attribute. GetDeriveObj picks the class whose FuncTypes contains that
        /// byte, e.g. 51 (0x33) gives a MultimediaKey set to VolumeMute. If no class claims the
        /// byte, the slot keeps its current object, normally the DefaultKey set by Verify(true).
        /// Subclass data is then read from the same child names SaveBtnInfo wrote.
        /// </summary>
        public void LoadBtnInfo(StructDefine_MQ0G3.BtnKey[] btnKeys, string caption, XmlNode btnNodes)
        {
            int len = btnKeys.Length;
            for (int i = 0; i < len; ++i)
            {
                string strBtnKey = string.Format("{0}{1}", caption, i);
                XmlElement btnEle = (XmlElement)btnNodes.SelectSingleNode(strBtnKey);
                string strType = btnEle.GetAttribute("Type");
                int iFunc = PublicObj.GetXmlChildNodeAttributeInt(btnEle, "Function");
                StructDefine_MQ0G3.BtnKey btnKeySingle = StructDefine_MQ0G3.BtnKey.GetDeriveObj((byte)iFunc);
                if (btnKeySingle != null)
                {
                    btnKeys[i] = btnKeySingle;
                    if (btnKeys[i] is StructDefine_MQ0G3.KeyboardKey)
                    {
                        StructDefine_MQ0G3.KeyboardKey key = (StructDefine_MQ0G3.KeyboardKey)btnKeys[i];
                        key.KeyassignName = (PublicObj.GetXmlChildNodeValueStr(btnEle, "KeyassignName"));
                        byte mapValue = (byte)(PublicObj.GetXmlChildNodeValueInt(btnEle, "MAP"));
                        key.map = (Keys)mapValue;
                    }
                    if (btnKeys[i] is StructDefine_MQ0G3.MacroKey)
                    {
                        StructDefine_MQ0G3.MacroKey key = (StructDefine_MQ0G3.MacroKey)btnKeys[i];
                        key.macroName = (PublicObj.GetXmlChildNodeValueStr(btnEle, "MacroName"));
                        key.iID = (PublicObj.GetXmlChildNodeValueInt(btnEle, "ID"));
                    }
                    if (btnKeys[i] is StructDefine_MQ0G3.SniperKey)
                    {
                        StructDefine_MQ0G3.SniperKey key = (StructDefine_MQ0G3.SniperKey)btnKeys[i];
                        key.isniper = (PublicObj.GetXmlChildNodeValueInt(btnEle, "SniperDPI"));
                    }
                }
            }
        }

        /// <summary>
        /// With true, resets lighting, settings and every button to fixed defaults; with false it
        /// does nothing. Circle slot 0 is shown in red, and slots 1 to 9 are hidden with
        /// Color.FromArgb(-1), which is opaque white because -1 sets all 32 ARGB bits.
        /// </summary>
        public  void Verify(bool bInit)
        {
            if (bInit)
            {
                //Lighting
                lightData.effMode = LightingData_MQ0G3.EffectModeKind.Neon;
                lightData.effColorType = LightingData_MQ0G3.EffectColorType.Rainbow;
                lightData.iBrightness = 100;
                lightData.iTempo = 1;
                lightData.iSelColor = 0;
                lightData.RectColor = Color.FromArgb(255, 0, 0);
                lightData.bDisableLed = false;
                for (int i = 0; i < 10; i++)
                {
                    if (i == 0)
                    {
                        lightData.ShowCircleColor[i] = true;
                        lightData.CircleColor[i] = Color.Red;
                    }
                    else
                    {
                        lightData.ShowCircleColor[i] = false;
                        lightData.CircleColor[i] = Color.FromArgb(-1);
                    }

                }

                //Setting
                settingData.pollingRate = SettingData_MQ0G3.POLLING_RATE.RATE_1000HZ;
                settingData.iCurDPI = 0;
                settingData.bPair = false;
                // Enum.GetValues returns DEFAULT_DPI sorted by value, so the stages become 400,
                // 800, 1600, 3200, 6400, 8000 and 16000 at indexes 0 to 6.
                var values = Enum.GetValues(typeof(StructDefine_MQ0G3.DEFAULT_DPI));
                int index = 0;
                foreach (int single in values)
                {
                    settingData.iDPIStage[index] = single;
                    ++index;
                }
                settingData.iMaxStage = 7;
                //btnKeys
                for (int i = 0; i < StructDefine_MQ0G3.KEY_NUM; i++)
                {
                    btnKeys[i] = new StructDefine_MQ0G3.DefaultKey();
                }

            }
        }
    }
}
