/*
 * Keeps one profile in memory and in an XML document rooted at a Profile element: lighting values,
 * settings and per-key button assignments. Assigning a new FullFilePathName triggers LoadProfile.
 * It reads the file, or rebuilds an empty document, and Verify(true) resets the fields to defaults
 * before each section found in the XML overwrites them. Save copies the in-memory fields back into
 * rootXml section by section and writes the document to the same path. lightData, settingData and
 * btnKeys are readonly references that callers change directly, so their edits reach disk with the
 * next Save.
 */
using System;
using System.Xml;
using System.IO;
using System.Drawing;
using App.Tools;

namespace App.Struct
{
    public class ProfileData
    {
        /// <summary>
        /// Derived from the path, e.g. a path ending in Game.xml gives Game; an empty path gives an
        /// empty name, which LoadProfile treats as having no file.
        /// </summary>
        public string Name
        {
            get
            {
                return Path.GetFileNameWithoutExtension(FullFilePathName);
            }
        }

        private string fullFilePathName = "";

        /// <summary>
        /// Setting a different path immediately calls LoadProfile, replacing every in-memory value
        /// with that file's contents or with defaults; assigning the same path again does nothing.
        /// </summary>
        public string FullFilePathName
        {
            get { return fullFilePathName; }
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
        /// Shares the backing field with FullFilePathName but only repoints it without loading, so
        /// the values now in memory are written to the new path by the next Save.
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
        /// Root element name that Save, LoadProfile and RemoveContentInMode look up.
        /// </summary>
        public const string DocTab = "Profile";

        /// <summary>
        /// Readonly fixes only the reference; LoadProfile's Load and RemoveAll replace its contents
        /// in place.
        /// </summary>
        public readonly XmlDocument rootXml = new XmlDocument();

        public readonly LightingData lightData = new LightingData();
        public readonly SettingData settingData = new SettingData();
        /// <summary>
        /// One entry per key index; Verify(true) fills every slot with a DefaultKey, and
        /// SaveBtnInfo needs all of them non-null.
        /// </summary>
        public readonly BtnKey[] btnKeys = new BtnKey[Commdefines.KEY_NUM];


        /// <summary>
        /// The given path goes straight into the backing field, skipping the setter's LoadProfile,
        /// and the default profile built by Init is written there at once; ProfileManage creates
        /// new profile files this way.
        /// </summary>
        public ProfileData(int NewID, string basePath)
        {
            fullFilePathName = basePath;
            Init();
            Save();
        }
       
        /// <summary>
        /// Builds the default document in memory only; nothing is read or written until
        /// FullFilePathName is set or Save is called.
        /// </summary>
        public ProfileData()
        {
            Init();
        }

        /// <summary>
        /// Expects rootXml to have no root element yet, since an XmlDocument accepts only one;
        /// LoadProfile clears it with RemoveAll before calling here.
        /// </summary>
        private void Init()
        {
            XmlElement xmlRoot;
            xmlRoot = rootXml.CreateElement(DocTab);
            rootXml.AppendChild(xmlRoot);
            XmlDeclaration xmldecl = rootXml.CreateXmlDeclaration("1.0", "UTF-8", "yes");
            rootXml.InsertBefore(xmldecl, xmlRoot);
            Verify(true);
        }

        public void Save()
        {
            // If the document has no Profile root, no section is written, though the document
            // itself is still saved below.
            XmlElement root = (XmlElement)rootXml.SelectSingleNode(DocTab);

            if (root != null)
            {
                XmlNode lighting = root.SelectSingleNode("Lighting");
                if (lighting == null)
                {
                    lighting = rootXml.CreateElement("Lighting");
                    root.AppendChild(lighting);
                }

                // Enums are stored as their integer values so LoadProfile can cast them back.
                PublicObj.SetDataNode(lighting, "EffectModeKind", ((int)lightData.effMode).ToString(), rootXml);

                PublicObj.SetDataNode(lighting, "EffectColorType", ((int)lightData.effColorType).ToString(), rootXml);

                PublicObj.SetDataNode(lighting, "Brightness", lightData.iBrightness.ToString(), rootXml);

                PublicObj.SetDataNode(lighting, "SelColor", lightData.iSelColor.ToString(), rootXml);

                PublicObj.SetDataNode(lighting, "Tempo", lightData.iTempo.ToString(), rootXml);

                // ColorTranslator.ToWin32 packs a color as 0x00BBGGRR, so pure red (255,0,0) is
                // written as 255; LoadProfile reverses this with FromWin32.
                PublicObj.SetDataNode(lighting, "RectColor", ColorTranslator.ToWin32(lightData.RectColor).ToString(), rootXml);

                PublicObj.SetDataNode(lighting, "DisableLed", lightData.bDisableLed.ToString(), rootXml);

                // Ten circle-color slots, the same count Verify and LoadProfile use.
                for (int i = 0; i < 10; i++)
                {
                        PublicObj.SetDataNode(lighting, "CircleColor_" + i, ColorTranslator.ToWin32(lightData.CircleColor[i]).ToString(), rootXml);
                        PublicObj.SetDataNode(lighting, "ShowCircleColor_" + i, lightData.ShowCircleColor[i].ToString(), rootXml);
                }

                for (int i = 0; i < Commdefines.KEY_NUM; i++)
                {
                    PublicObj.SetDataNode(lighting, "BtnKeyColor_" + i, ColorTranslator.ToWin32(lightData.btnKeyColor[i]).ToString(), rootXml);
                }

                XmlNode Setting = root.SelectSingleNode("Setting");
                if (Setting == null)
                {
                    Setting = rootXml.CreateElement("Setting");
                    root.AppendChild(Setting);
                }
                PublicObj.SetDataNode(Setting, "LedSleepMin", settingData.sleepMin.ToString(), rootXml);
                PublicObj.SetDataNode(Setting, "QuickMode", settingData.bQuickmode.ToString(), rootXml);
                PublicObj.SetDataNode(Setting, "GameMode", settingData.bGamemode.ToString(), rootXml);
                PublicObj.SetDataNode(Setting, "LockWin", settingData.bLockWin.ToString(), rootXml);
                PublicObj.SetDataNode(Setting, "LockTab", settingData.bLockTab.ToString(), rootXml);
                PublicObj.SetDataNode(Setting, "LockAlt", settingData.bLockAlt.ToString(), rootXml);
                PublicObj.SetDataNode(Setting, "LockLShift", settingData.bLockLShift.ToString(), rootXml);
                PublicObj.SetDataNode(Setting, "LockApp", settingData.bLockApp.ToString(), rootXml);
                PublicObj.SetDataNode(Setting, "KeyAssign", settingData.byKeyAssign.ToString(), rootXml);

                // An existing Buttons element is emptied first because SaveBtnInfo always appends
                // new BtnKey_ elements; without this each Save would add another full set.
                XmlNode Btns = root.SelectSingleNode("Buttons");
                if (Btns == null)
                {
                    Btns = rootXml.CreateElement("Buttons");
                    root.AppendChild(Btns);
                }
                else
                {
                    Btns.RemoveAll();
                }

                SaveBtnInfo(btnKeys, "BtnKey_", Btns, rootXml);
            }

            // The file is written only when the path is non-empty and has a file-name part; a path
            // ending in a separator leaves strName empty and the document stays in memory.
            string strName = Path.GetFileNameWithoutExtension(FullFilePathName);
            if (FullFilePathName != null && FullFilePathName != "" && strName.Length > 0)
                rootXml.Save(FullFilePathName);

        }

        /// <summary>
        /// Writes one element per key, named caption plus index (BtnKey_0, BtnKey_1, ...), with the
        /// runtime class name as Type and func as Function; LoadBtnInfo rebuilds the key from
        /// Function. Keyboard and macro keys add child values for their extra fields. Every btnKey
        /// entry must be non-null, since GetType is called on it.
        /// </summary>
        public void SaveBtnInfo(BtnKey[] btnKey, string caption, XmlNode node, XmlDocument doc)
        {
            for (int i = 0; i < Commdefines.KEY_NUM; i++)
            {
                string strName = string.Format("{0}{1}", caption, i);
                XmlElement xmlRoot = doc.CreateElement(strName);
                node.AppendChild(xmlRoot);
                xmlRoot.SetAttribute("Type", btnKey[i].GetType().Name);  
                xmlRoot.SetAttribute("Function", btnKey[i].func.ToString());

                if (btnKey[i] is DefaultKey)
                {

                }
                else if (btnKey[i] is KeyboardKey)
                {
                    KeyboardKey key = (KeyboardKey)btnKey[i];

                    PublicObj.SetDataNode(xmlRoot, "KeyassignName", key.KeyassignName, rootXml);

                    // The Keys value is stored as a byte number, which LoadBtnInfo casts back to
                    // Keys.
                    PublicObj.SetDataNode(xmlRoot, "MAP", Convert.ToByte(key.map).ToString(), rootXml);
                }
                else if (btnKey[i] is MacroKey)
                {
                    MacroKey key = (MacroKey)btnKey[i];
                    PublicObj.SetDataNode(xmlRoot, "MacroName", key.macroName, rootXml);

                    PublicObj.SetDataNode(xmlRoot, "ID", key.iID.ToString(), rootXml);

                }
                else if (btnKey[i] is MultimediaKey)
                {
                    MultimediaKey key = (MultimediaKey)btnKey[i];

                }
            }
        }

      
        /// <summary>
        /// Removes the child section named by the argument plus s, e.g. Button removes Buttons.
        /// Only rootXml changes, and a later Save rebuilds Lighting, Setting and Buttons from the
        /// in-memory fields.
        /// </summary>
        public void RemoveContentInMode(string strContent)
        {
            XmlNode nodeRoot = rootXml.SelectSingleNode(DocTab);
            if (nodeRoot != null)
            {
                XmlNode testNode = nodeRoot.SelectSingleNode(strContent + "s");
                if (testNode != null)
                {
                    nodeRoot.RemoveChild(testNode);
                }
            }
        }
        /// <summary>
        /// Load replaces the whole document with the file. Either way Verify(true) then resets the
        /// fields to defaults. A section absent from the file (Lighting, Setting or Buttons) keeps
        /// those defaults, while a present one overwrites them.
        /// </summary>
        public void LoadProfile()
        {
            if (Name.Length > 0 && File.Exists(fullFilePathName))
            {
                rootXml.Load(fullFilePathName);
            }
            else
            {
                // With no file, the previous profile's document gives way to the default root.
                rootXml.RemoveAll();
                Init();
            }
            
            Verify(true);

            // Values are read back under the same element names Save writes; ints are cast back to
            // the enums and Win32 integers turned back into colors.
            XmlElement root = (XmlElement)rootXml.SelectSingleNode(DocTab);
            if (root != null)
            {
                XmlNode lightingNode = root.SelectSingleNode("Lighting");
                if (lightingNode != null)
                {
                    lightData.effMode = (LightingData.EffectModeKind)PublicObj.GetXmlChildNodeValueInt(lightingNode, "EffectModeKind");

                    lightData.effColorType = (LightingData.EffectColorType)PublicObj.GetXmlChildNodeValueInt(lightingNode, "EffectColorType");

                    lightData.iBrightness = PublicObj.GetXmlChildNodeValueInt(lightingNode, "Brightness");

                    lightData.iSelColor = PublicObj.GetXmlChildNodeValueInt(lightingNode, "SelColor");

                    lightData.iTempo = PublicObj.GetXmlChildNodeValueInt(lightingNode, "Tempo");

                    lightData.RectColor = ColorTranslator.FromWin32(PublicObj.GetXmlChildNodeValueInt(lightingNode, "RectColor"));

                    lightData.bDisableLed = PublicObj.GetXmlChildNodeValueBool(lightingNode, "DisableLed");
                    
                    for (int i = 0; i < 10; i++)
                    {
                        lightData.CircleColor[i] = ColorTranslator.FromWin32(PublicObj.GetXmlChildNodeValueInt(lightingNode, "CircleColor_" + i));
                        lightData.ShowCircleColor[i] = PublicObj.GetXmlChildNodeValueBool(lightingNode, "ShowCircleColor_" + i);
                    }

                    for (int i = 0; i < Commdefines.KEY_NUM; i++)
                    {
                        lightData.btnKeyColor[i] = ColorTranslator.FromWin32(PublicObj.GetXmlChildNodeValueInt(lightingNode, "BtnKeyColor_" + i));
                    }
                }

                XmlNode SettingNode = root.SelectSingleNode("Setting");
                if (SettingNode != null)
                {

                    settingData.sleepMin = PublicObj.GetXmlChildNodeValueInt(SettingNode, "LedSleepMin");

                    settingData.bGamemode = PublicObj.GetXmlChildNodeValueBool(SettingNode, "GameMode");

                    settingData.bQuickmode = PublicObj.GetXmlChildNodeValueBool(SettingNode, "QuickMode");

                    settingData.bLockWin = PublicObj.GetXmlChildNodeValueBool(SettingNode, "LockWin");
                    settingData.bLockTab = PublicObj.GetXmlChildNodeValueBool(SettingNode, "LockTab");
                    settingData.bLockAlt = PublicObj.GetXmlChildNodeValueBool(SettingNode, "LockAlt");
                    settingData.bLockLShift = PublicObj.GetXmlChildNodeValueBool(SettingNode, "LockLShift");
                    settingData.bLockApp = PublicObj.GetXmlChildNodeValueBool(SettingNode, "LockApp");

                    // Stored as int text and narrowed to a byte.
                    settingData.byKeyAssign = (byte)PublicObj.GetXmlChildNodeValueInt(SettingNode, "KeyAssign");
                }

                XmlNode BtnNode = root.SelectSingleNode("Buttons");
                if (BtnNode != null)
                {
                    LoadBtnInfo(btnKeys, "BtnKey_", BtnNode);
                }

                Verify(false);
            }
        }

        /// <summary>
        /// For each key index the BtnKey_i element must exist; if it is missing, node is null and
        /// GetAttribute throws. The object is chosen from the Function attribute through
        /// BtnKey.GetDeriveObj. When that returns null the slot keeps its current key, which after
        /// LoadProfile's Verify(true) is a DefaultKey.
        /// </summary>
        public void LoadBtnInfo(BtnKey[] btnKeys, string caption, XmlNode btnNodes)
        {
            for (int i = 0; i < Commdefines.KEY_NUM; i++)
            {
                string strName = string.Format("{0}{1}", caption, i);
                XmlElement node = (XmlElement)btnNodes.SelectSingleNode(strName);

                string str = node.GetAttribute("Type");
                int iFunc = PublicObj.GetXmlChildNodeAttributeInt(node, "Function");

                BtnKey btnKey = BtnKey.GetDeriveObj((byte)iFunc);
                if (btnKey != null)
                {
                    btnKeys[i] = btnKey;

                    if (btnKeys[i] is DefaultKey)
                    {

                    }
                    else if (btnKeys[i] is KeyboardKey)
                    {
                        KeyboardKey Key = (KeyboardKey)btnKeys[i];

                        Key.KeyassignName = PublicObj.GetXmlChildNodeValueStr(node, "KeyassignName");

                        byte byMap = (byte)PublicObj.GetXmlChildNodeValueInt(node, "MAP");
                        Key.map = (System.Windows.Forms.Keys)byMap;
                    }
                    else if (btnKeys[i] is MacroKey)
                    {
                        MacroKey Key = (MacroKey)btnKeys[i];

                        Key.macroName = PublicObj.GetXmlChildNodeValueStr(node, "MacroName");

                        Key.iID = PublicObj.GetXmlChildNodeValueInt(node, "ID");

                    }
                    else if (btnKeys[i] is MultimediaKey)
                    {
                        MultimediaKey Key = (MultimediaKey)btnKeys[i];

                    }
                }

            }
        }
      
        /// <summary>
        /// With bInit true, queries the device and resets all lighting, settings and key
        /// assignments to defaults; with false it changes nothing.
        /// </summary>
        public void Verify(bool bInit)
        {
            if (bInit)
            {
                int Pid = 0;
                // On success Pid is filled and its high byte picks the layout, e.g. 0x3305 >> 8 is
                // 0x33 and selects US, while any other high byte selects UK. If the call fails,
                // the shared Commdefines.KB_Layout keeps its earlier value, and the color table
                // below follows whatever it holds.
                if (Framewrok.Tools.HID_Tool.Get_Device_Version(3426, 0xd95E, ref Pid))
                {
                    if (Pid >> 8 == 0x33)
                    {
                        Commdefines.KB_Layout = Commdefines.Layout.US;
                    }
                    else
                    {
                        Commdefines.KB_Layout = Commdefines.Layout.UK;
                    }
                }

                lightData.effMode = LightingData.EffectModeKind.RainbowWave;
                lightData.effColorType = LightingData.EffectColorType.Rainbow;
                lightData.iBrightness = 100;
                lightData.iTempo = 5;
                lightData.iSelColor = 0;
                lightData.RectColor = Color.FromArgb(255, 0, 0);

                lightData.bDisableLed = false;

                // Only circle slot 0 starts shown, in red; the rest are hidden and set to
                // FromArgb(-1), which has every bit set and so is opaque white.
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

                // Both tables color indices 1–4 (0,255,0), 5–8 (255,0,255), 9–12 (255,51,0) and 29
                // and 70 white, and leave unlisted indices, including 0, black. The cyan, yellow
                // and red groups differ by layout, e.g. index 54 is red under US while UK uses 53.
                if (Commdefines.KB_Layout == Commdefines.Layout.US)
                {
                    for (int i = 0; i < Commdefines.KEY_NUM; i++)
                    {
                        if (i > 0 && i < 5)
                            lightData.btnKeyColor[i] = Color.FromArgb(0, 255, 0);
                        else if (i > 4 && i < 9)
                            lightData.btnKeyColor[i] = Color.FromArgb(255, 0, 255);
                        else if (i > 8 && i < 13)
                            lightData.btnKeyColor[i] = Color.FromArgb(255, 51, 0);
                        else if (i == 29 || i == 70)
                            lightData.btnKeyColor[i] = Color.FromArgb(255, 255, 255);
                        else if (i == 39 || i == 59 || i == 60 || i == 61 || i == 91 || i == 94)
                            lightData.btnKeyColor[i] = Color.FromArgb(0, 255, 255);
                        else if (i == 86 || i == 99 || i == 100 || i == 101)
                            lightData.btnKeyColor[i] = Color.FromArgb(255, 255, 0);
                        else if (i == 54 || i == 55 || i == 56 || i == 71 || i == 72 || i == 73 || i == 87 || i == 88 || i == 89 || i == 102)
                            lightData.btnKeyColor[i] = Color.FromArgb(255, 0, 0);
                        else
                            lightData.btnKeyColor[i] = Color.FromArgb(0, 0, 0);
                    }
                }
                else
                {
                    for (int i = 0; i < Commdefines.KEY_NUM; i++)
                    {
                        if (i > 0 && i < 5)
                            lightData.btnKeyColor[i] = Color.FromArgb(0, 255, 0);
                        else if (i > 4 && i < 9)
                            lightData.btnKeyColor[i] = Color.FromArgb(255, 0, 255);
                        else if (i > 8 && i < 13)
                            lightData.btnKeyColor[i] = Color.FromArgb(255, 51, 0);
                        else if (i == 29 || i == 70)
                            lightData.btnKeyColor[i] = Color.FromArgb(255, 255, 255);
                        else if (i == 39 || i == 58 || i == 59 || i == 60 || i == 92 || i == 95)
                            lightData.btnKeyColor[i] = Color.FromArgb(0, 255, 255);
                        else if (i == 87 || i == 100 || i == 101 || i == 102)
                            lightData.btnKeyColor[i] = Color.FromArgb(255, 255, 0);
                        else if (i == 53 || i == 54 || i == 55 || i == 71 || i == 72 || i == 73 || i == 88 || i == 89 || i == 90 || i == 103)
                            lightData.btnKeyColor[i] = Color.FromArgb(255, 0, 0);
                        else
                            lightData.btnKeyColor[i] = Color.FromArgb(0, 0, 0);
                    }
                }

                settingData.sleepMin = 0;
                settingData.bGamemode = true;
                settingData.bQuickmode = false;
                settingData.bLockWin = false;
                settingData.bLockTab = false;
                settingData.bLockAlt = false;
                settingData.bLockLShift= false;
                settingData.bLockApp = false;

                // Every key goes back to a fresh DefaultKey, which LoadBtnInfo keeps for any slot
                // it cannot rebuild.
                for (int i = 0; i < Commdefines.KEY_NUM; i++)
                {
                    btnKeys[i] = new DefaultKey();
                }
                settingData.byKeyAssign = 0;
            }

        }
    }
}
