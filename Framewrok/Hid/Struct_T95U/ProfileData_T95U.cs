/*
 * Holds one keyboard profile in memory (lighting values, settings and an array of per-key button
 * assignments) and maps it to and from an XML document whose root is a Profile element. Assigning
 * a new path to FullFilePathName triggers LoadProfile. LoadProfile resets every value to defaults
 * through Verify(true), then overwrites them with whatever the file holds. Save writes the
 * in-memory values back into the same XmlDocument and then to that path. SaveFwFullFilePathName
 * changes the path without loading, so the next Save writes the current data to the new file.
 * Load, save and the default reset all ask the connected device for its firmware version to choose
 * between the KEY_NUM and KEY_NUM_US key counts.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.IO;

namespace Framewrok.Hid.Struct_T95U
{
    public class ProfileData_T95U
    {
        /// <summary>
        /// Name of the document element. Init creates it, while Save, LoadProfile and
        /// RemoveContentInMode look it up by the literal "Profile".
        /// </summary>
        public const string DocTab = "Profile";

        /// <summary>
        /// Backing field shared by FullFilePathName and SaveFwFullFilePathName. It is empty until a
        /// path is assigned, which makes Name empty and keeps Save from writing any file.
        /// </summary>
        private string fullFilePathName = "";
        /// <summary>
        /// File name without directory or extension, e.g. "C:\p\Game.xml" gives "Game". LoadProfile
        /// treats an empty result as "no file".
        /// </summary>
        public string Name
        {
            get { return Path.GetFileNameWithoutExtension(FullFilePathName); }
        }

        public string FullFilePathName
        {
            get { return fullFilePathName; }
            // Assigning the same path again does nothing, so reloading an unchanged path needs a
            // direct LoadProfile call.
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
        /// Shares the backing field with FullFilePathName but never calls LoadProfile, so the
        /// in-memory profile is kept and the next Save writes it under the new path.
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
        /// Single document kept for the object's lifetime. Init builds it, LoadProfile replaces its
        /// content, and Save edits its nodes in place before writing it out.
        /// </summary>
        public readonly XmlDocument rootXml = new XmlDocument();
        public LightingData_T95U lightData = new LightingData_T95U();
        public SettingData_T95U settingData = new SettingData_T95U();
        /// <summary>
        /// One slot per key, sized KEY_NUM. Verify(true) fills every slot with a DefaultKey, so
        /// entries are non-null before SaveBtnInfo reads them.
        /// </summary>
        public StructDefine_T95U.BtnKey[] btnKeys = new StructDefine_T95U.BtnKey[StructDefine_T95U.KEY_NUM];

        

        /// <summary>
        /// Starts with an empty Profile document and default values; no file is read until a path
        /// is assigned.
        /// </summary>
        public ProfileData_T95U()
        {
            Init();
        }     

        /// <summary>
        /// Adds the XML declaration and an empty Profile root, then applies defaults through
        /// Verify(true). LoadProfile calls RemoveAll before calling this, because XmlDocument
        /// rejects a second document element.
        /// </summary>
        private void Init()
        {
            XmlElement root = rootXml.CreateElement(DocTab);
            rootXml.AppendChild(root);
            //make xml declaration
            XmlDeclaration declaration = rootXml.CreateXmlDeclaration("1.0", "UTF-8", "yes");
            //insert in front.
            rootXml.InsertBefore(declaration, root);
            Verify(true);
        }

        /// <summary>
        /// Copies the in-memory values into the Lighting, Setting and Buttons children of the root,
        /// creating any child that is missing, then writes the document to FullFilePathName. Values
        /// are stored as text: enums as their integer, booleans as "True"/"False", and colours as
        /// Win32 integers.
        /// </summary>
        public void Save()
        {
            // If the root is missing, nothing is updated, but the document is still written out at
            // the end.
            XmlElement root = (XmlElement)rootXml.SelectSingleNode("Profile");
            if (root != null)
            {
                // root->LightingData
                XmlNode lightDataNode = root.SelectSingleNode("Lighting");
                if (lightDataNode == null)
                {
                    lightDataNode = rootXml.CreateElement("Lighting");
                    root.AppendChild(lightDataNode);
                }

                // Enum values are stored as their underlying integer so LoadProfile can cast them
                // straight back.
                PublicObj.SetDataNode(lightDataNode, "EffectModeKind", ((int)lightData.effMode).ToString(), rootXml);
                PublicObj.SetDataNode(lightDataNode, "EffectColorType", ((int)lightData.effColorType).ToString(), rootXml);
                PublicObj.SetDataNode(lightDataNode, "Brightness", (lightData.iBrightness).ToString(), rootXml);
                PublicObj.SetDataNode(lightDataNode, "SelColor", (lightData.iSelColor).ToString(), rootXml);
                PublicObj.SetDataNode(lightDataNode, "Tempo", (lightData.iTempo).ToString(), rootXml);
                // ToWin32 packs red, green and blue as R + G*256 + B*65536 and drops alpha, e.g.
                // (255, 51, 0) becomes 13311. LoadProfile restores it with FromWin32 as an opaque
                // colour.
                PublicObj.SetDataNode(lightDataNode, "RectColor", (ColorTranslator.ToWin32(lightData.RectColor)).ToString(), rootXml);
                PublicObj.SetDataNode(lightDataNode, "DisableLed", (lightData.bDisableLed).ToString(), rootXml);

                // Ten circle slots are written as CircleColor_0..9 and ShowCircleColor_0..9,
                // matching the ten slots that LoadProfile reads and Verify fills.
                for (int y = 0; y < 10; y++)
                {
                    PublicObj.SetDataNode(lightDataNode, "CircleColor_" + y, (ColorTranslator.ToWin32(lightData.CircleColor[y])).ToString(), rootXml);
                    PublicObj.SetDataNode(lightDataNode, "ShowCircleColor_" + y, (lightData.ShowCircleColor[y]).ToString(), rootXml);
                }
                
                // Key count used for both the colour list and the button list below; it defaults
                // to the full layout.
                int NumOfKeys = StructDefine_T95U.KEY_NUM;
                int fw = 0;

                // The shorter count is used only when the version call succeeds and fw >> 8 equals
                // 0x33; e.g. fw 0x3301 gives 0x33 and KEY_NUM_US (104) keys. A failed call or any
                // other value keeps KEY_NUM (105).
                if (Framewrok.Tools.HID_Tool.Get_Device_Version(0x0D62, 0xD95E, ref fw))
                {
                    if ((fw >> 8) == Convert.ToUInt32("33", 16))
                    {
                        NumOfKeys = StructDefine_T95U.KEY_NUM_US;
                    }
                }

                for (int i = 0; i < NumOfKeys; i++)
                {
                    // Key colours are named BtnKeyColor_0 upward; with KEY_NUM_US the index stops
                    // at 103.
                    PublicObj.SetDataNode(lightDataNode, "BtnKeyColor_" + i, (ColorTranslator.ToWin32(lightData.btnKeyColor[i])).ToString(), rootXml);
                }

                // root->SettingData
                XmlNode settingDataNode = root.SelectSingleNode("Setting");
                if (settingDataNode == null)
                {
                    settingDataNode = rootXml.CreateElement("Setting");
                    root.AppendChild(settingDataNode);
                }

                // Setting values go under their own names in the Setting child, next to Lighting.
                PublicObj.SetDataNode(settingDataNode, "LedSleepMin", (settingData.sleepMin).ToString(), rootXml);
                PublicObj.SetDataNode(settingDataNode, "QuickMode", (settingData.bQuickmode).ToString(), rootXml);
                PublicObj.SetDataNode(settingDataNode, "GameMode", (settingData.bGamemode).ToString(), rootXml);
                PublicObj.SetDataNode(settingDataNode, "LockWin", (settingData.bLockWin).ToString(), rootXml);
                PublicObj.SetDataNode(settingDataNode, "LockTab", (settingData.bLockTab).ToString(), rootXml);
                PublicObj.SetDataNode(settingDataNode, "LockAlt", (settingData.bLockAlt).ToString(), rootXml);
                PublicObj.SetDataNode(settingDataNode, "LockLShift", (settingData.bLockLShift).ToString(), rootXml);
                PublicObj.SetDataNode(settingDataNode, "LockApp", (settingData.bLockApp).ToString(), rootXml);

                // root->BtnInfo
                XmlNode btnNodes = root.SelectSingleNode("Buttons");
                if (btnNodes == null)
                {
                    btnNodes = rootXml.CreateElement("Buttons");
                    root.AppendChild(btnNodes);
                }
                else
                {
                    // Clearing the existing Buttons node is required because SaveBtnInfo appends
                    // new BtnKey_ elements instead of updating them; without it, each Save would
                    // add another full set.
                    btnNodes.RemoveAll();
                }

                // Only the first NumOfKeys entries of btnKeys are written, so with the shorter
                // layout the last array slot is not saved.
                SaveBtnInfo(btnKeys, NumOfKeys, "BtnKey_", btnNodes, rootXml);
            }

            // The file is written only when the path is non-empty and has a file-name part. For
            // example, a path ending in a separator gives an empty name, so nothing is saved,
            // although the document in memory has already been updated.
            string tmpName = Path.GetFileNameWithoutExtension(FullFilePathName);
            if (FullFilePathName != null && FullFilePathName != "" && tmpName.Length > 0)
                rootXml.Save(FullFilePathName);
        }

        /// <summary>
        /// Appends one element per key, named caption plus index (e.g. "BtnKey_3"). Each element
        /// has a Type attribute holding the runtime class name and a Function attribute holding
        /// func in decimal, e.g. "16" for a KeyboardKey. Keyboard and macro keys add child values;
        /// default and multimedia keys are described by Function alone, which is what LoadBtnInfo
        /// uses to rebuild them. Every entry below iKeyNum must be non-null.
        /// </summary>
        public void SaveBtnInfo(StructDefine_T95U.BtnKey[] btnKey, int iKeyNum, string caption, XmlNode node, XmlDocument doc)
        {
            for (int i = 0; i < iKeyNum; i++)
            {
                string str = string.Format("{0}{1}", caption, i);
                XmlElement btnNode = doc.CreateElement(str);
                node.AppendChild(btnNode);

                Type type = btnKey[i].GetType();
                btnNode.SetAttribute("Type", type.Name);
                btnNode.SetAttribute("Function", btnKey[i].func.ToString());
                // Setting Key
                if (btnKey[i] is StructDefine_T95U.DefaultKey)
                {
                    // do nothing
                }
                else if (btnKey[i] is StructDefine_T95U.KeyboardKey)
                {
                    StructDefine_T95U.KeyboardKey keySet = (StructDefine_T95U.KeyboardKey)btnKey[i];
                    // KeyassignName is saved as given; LoadBtnInfo reads it back by the same child
                    // name.
                    PublicObj.SetDataNode(btnNode, "KeyassignName", keySet.KeyassignName, rootXml);
                    // The key code is narrowed to its low byte, so modifier bits of a Keys value
                    // are lost.
                    PublicObj.SetDataNode(btnNode, "MAP", ((byte)keySet.map).ToString(), rootXml);
                }
                else if (btnKey[i] is StructDefine_T95U.MacroKey)
                {
                    StructDefine_T95U.MacroKey keySet = (StructDefine_T95U.MacroKey)btnKey[i];
                    // Name and ID are the only macro data kept in the profile.
                    PublicObj.SetDataNode(btnNode, "MacroName", keySet.macroName, rootXml);
                    PublicObj.SetDataNode(btnNode, "ID", keySet.iID.ToString(), rootXml);
                }
                else if (btnKey[i] is StructDefine_T95U.MultimediaKey)
                {
                    StructDefine_T95U.MultimediaKey keySet = (StructDefine_T95U.MultimediaKey)btnKey[i];
                }
                
            }
        }

        /// <summary>
        /// Removes the root's child whose name is strContent followed by "s", e.g. "Button" removes
        /// the Buttons node. A missing root or child is ignored. Only the document in memory
        /// changes until the next Save.
        /// </summary>
        public void RemoveContentInMode(string strContent)
        {
            XmlNode root = rootXml.SelectSingleNode("Profile");
            if (root != null)
            {
                XmlNode contentNodes = root.SelectSingleNode(strContent + "s");
                if (contentNodes != null)
                {
                    root.RemoveChild(contentNodes);
                }
            }
        }
        
        /// <summary>
        /// Rebuilds the in-memory profile from the file at fullFilePathName. Verify(true) first
        /// resets every value, so any section or element the file lacks keeps its default. Then the
        /// Lighting, Setting and Buttons sections are read if present. The key count follows the
        /// same firmware check as Save, so the number of keys read follows the device connected
        /// now, not the one present when the file was saved.
        /// </summary>
        public void LoadProfile()
        {
            // With no name or no file the document starts afresh; the defaults from Verify(true)
            // are what remain for nodes that are missing.
            if (Name.Length > 0 && File.Exists(fullFilePathName))
            {
                // Load replaces the whole document, including the root built by Init; a file that
                // is not well-formed XML makes Load throw.
                rootXml.Load(fullFilePathName);
            }
            else
            {
                rootXml.RemoveAll();
                Init();
            }

            // In the else branch Init has already applied defaults, so this reset matters after a
            // file load, before the values are read.
            Verify(true);

            int NumofKeys = StructDefine_T95U.KEY_NUM;
            int fw = 0;

            if (Framewrok.Tools.HID_Tool.Get_Device_Version(0x0D62, 0xD95E, ref fw))
            {
                if ((fw >> 8) == Convert.ToUInt32("33", 16))
                {
                    NumofKeys = StructDefine_T95U.KEY_NUM_US;
                }
            }

            // A loaded file with a differently named root yields null here, and every value then
            // stays at its default.
            XmlElement root = (XmlElement)rootXml.SelectSingleNode("Profile");
            if (root != null)
            {
                // root->KeyColorData
                XmlNode lightDataNodes = root.SelectSingleNode("Lighting");
                if (lightDataNodes != null)
                {
                    lightData.effMode = (LightingData_T95U.EffectModeKind)PublicObj.GetXmlChildNodeValueInt(lightDataNodes, "EffectModeKind");
                    lightData.effColorType = (LightingData_T95U.EffectColorType)PublicObj.GetXmlChildNodeValueInt(lightDataNodes, "EffectColorType");
                    lightData.iBrightness = PublicObj.GetXmlChildNodeValueInt(lightDataNodes, "Brightness");
                    lightData.iSelColor = PublicObj.GetXmlChildNodeValueInt(lightDataNodes, "SelColor");
                    lightData.iTempo = PublicObj.GetXmlChildNodeValueInt(lightDataNodes, "Tempo");
                    // FromWin32 yields an opaque colour from the packed integer, e.g. 13311 gives
                    // (255, 51, 0).
                    lightData.RectColor = ColorTranslator.FromWin32(PublicObj.GetXmlChildNodeValueInt(lightDataNodes, "RectColor"));
                    lightData.bDisableLed = PublicObj.GetXmlChildNodeValueBool(lightDataNodes, "DisableLed");                   

                    for (int i = 0; i < 10;i++ )
                    {
                        lightData.CircleColor[i] = ColorTranslator.FromWin32(PublicObj.GetXmlChildNodeValueInt(lightDataNodes, "CircleColor_" + i));
                        lightData.ShowCircleColor[i] = PublicObj.GetXmlChildNodeValueBool(lightDataNodes, "ShowCircleColor_" + i);
                    }
                  
                    // Reading stops at NumofKeys, so with KEY_NUM_US slot 104 is not read from the
                    // file.
                    for (int j = 0; j < NumofKeys; j++)
                    {
                        lightData.btnKeyColor[j] = ColorTranslator.FromWin32(PublicObj.GetXmlChildNodeValueInt(lightDataNodes, "BtnKeyColor_" + j));
                    }
                }

                // root->SettingData
                XmlNode settingDataNode = root.SelectSingleNode("Setting");
                if (settingDataNode != null)
                {
                    settingData.sleepMin = PublicObj.GetXmlChildNodeValueInt(settingDataNode, "LedSleepMin");
                    settingData.bGamemode = PublicObj.GetXmlChildNodeValueBool(settingDataNode, "GameMode");
                    settingData.bQuickmode = PublicObj.GetXmlChildNodeValueBool(settingDataNode, "QuickMode");
                    settingData.bLockWin = PublicObj.GetXmlChildNodeValueBool(settingDataNode, "LockWin");
                    settingData.bLockTab = PublicObj.GetXmlChildNodeValueBool(settingDataNode, "LockTab");
                    settingData.bLockAlt = PublicObj.GetXmlChildNodeValueBool(settingDataNode, "LockAlt");
                    settingData.bLockLShift = PublicObj.GetXmlChildNodeValueBool(settingDataNode, "LockLShift");
                    settingData.bLockApp = PublicObj.GetXmlChildNodeValueBool(settingDataNode, "LockApp");
                }

                // root->BtnInfo
                XmlNode btnNodes = root.SelectSingleNode("Buttons");
                if (btnNodes != null)
                {
                    // Runs only when a Buttons node exists; otherwise every key stays the
                    // DefaultKey set by Verify(true).
                    LoadBtnInfo(btnKeys, NumofKeys, "BtnKey_", btnNodes);
                }

                // Verify(false) changes nothing.
                Verify(false);
            }
        }

        /// <summary>
        /// For each index, looks for the element named caption plus index, reads its Function
        /// attribute and lets BtnKey.GetDeriveObj pick the class. For example, Function 32 (0x20)
        /// yields a MacroKey, whose name and ID are then read. A missing element or an unknown
        /// function code leaves that slot as it was. The class comes from the function code, not
        /// from the Type attribute.
        /// </summary>
        public void LoadBtnInfo(StructDefine_T95U.BtnKey[] btnKeys, int iKeyNum, string caption, XmlNode btnNodes)
        {
            for (int i = 0; i < iKeyNum; i++)
            {
                string str = string.Format("{0}{1}", caption, i);
                XmlElement e = (XmlElement)btnNodes.SelectSingleNode(str);
                if (e == null)
                    continue;

                string type = e.GetAttribute("Type");
                int fun = PublicObj.GetXmlChildNodeAttributeInt(e, "Function");
                // The cast keeps the low eight bits, so a stored 288 would be read as 32.
                StructDefine_T95U.BtnKey loadKey = StructDefine_T95U.BtnKey.GetDeriveObj((byte)fun);

                if (loadKey != null)
                {
                    // The slot gets a new object, so references to the previous key object held
                    // elsewhere no longer match the array.
                    btnKeys[i] = loadKey;
                    // Setting Key
                    if (btnKeys[i] is StructDefine_T95U.DefaultKey)
                    {
                        // do nothing
                    }
                    else if (btnKeys[i] is StructDefine_T95U.KeyboardKey)
                    {
                        StructDefine_T95U.KeyboardKey keySet = (StructDefine_T95U.KeyboardKey)btnKeys[i];
                        keySet.KeyassignName = PublicObj.GetXmlChildNodeValueStr(e, "KeyassignName");

                        // MAP holds a single byte, so the value is narrowed the same way before
                        // becoming a Keys value.
                        byte mapValue = (byte)PublicObj.GetXmlChildNodeValueInt(e, "MAP");
                        keySet.map = (Keys)mapValue;
                    }
                    else if (btnKeys[i] is StructDefine_T95U.MacroKey)
                    {
                        StructDefine_T95U.MacroKey keySet = (StructDefine_T95U.MacroKey)btnKeys[i];
                        keySet.macroName = PublicObj.GetXmlChildNodeValueStr(e, "MacroName");
                        keySet.iID = PublicObj.GetXmlChildNodeValueInt(e, "ID");
                    }
                    else if (btnKeys[i] is StructDefine_T95U.MultimediaKey)
                    {
                        StructDefine_T95U.MultimediaKey keySet = (StructDefine_T95U.MultimediaKey)btnKeys[i];
                    }
                }
            }
        }

        /// <summary>
        /// With bInit true, overwrites all lighting, setting and button data with defaults. The
        /// per-key colour table depends on the same firmware check used by Save and LoadProfile.
        /// </summary>
        public void Verify(bool bInit)
        {
            // lighting
            if(bInit)
            {
                // Check device version to pick the key layout
                int fw = 0;
                // The result of the call is not tested, so the layout depends only on what fw
                // holds afterwards; with fw still 0, the KEY_NUM table applies.
                Framewrok.Tools.HID_Tool.Get_Device_Version(0x0D62, 0xD95E, ref fw);
                lightData.effMode = LightingData_T95U.EffectModeKind.RainbowWave;
                lightData.effColorType = LightingData_T95U.EffectColorType.Rainbow;
                lightData.iBrightness = 100;
                lightData.iTempo = 5;
                lightData.iSelColor = 0;
                lightData.RectColor = Color.FromArgb(255,0,0);
                lightData.bDisableLed = false;
                // Only the first circle slot starts visible and red. The other nine are hidden and
                // set to FromArgb(-1), which is opaque white because every bit is set.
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
                
                // Indices 1–4 are green, 5–8 (255, 0, 255) and 9–12 (255, 51, 0) in both tables.
                // The later marked indices differ by layout; e.g. 58 is cyan in the KEY_NUM table
                // but black in the KEY_NUM_US one, where cyan uses 59.
                if ((fw >> 8) == Convert.ToUInt32("33", 16))
                {
                    // Only KEY_NUM_US entries are set here, so btnKeyColor[104] keeps whatever
                    // value it held before.
                    for (int k = 0; k < StructDefine_T95U.KEY_NUM_US; k++)
                    {
                        if (k > 0 && k < 5) 
                            lightData.btnKeyColor[k] = Color.FromArgb(0,255, 0);
                        else if (k > 4 && k < 9) 
                            lightData.btnKeyColor[k] = Color.FromArgb(255, 0, 255);
                        else if (k > 8 && k < 13) 
                            lightData.btnKeyColor[k] = Color.FromArgb(255, 51, 0);
                        else if (k == 29 || k == 70) 
                            lightData.btnKeyColor[k] = Color.FromArgb(255, 255, 255);
                        // cyan
                        else if (k == 39 || k == 59 || k == 60 || k == 61 || k == 91 || k == 94) 
                            lightData.btnKeyColor[k] = Color.FromArgb(0, 255, 255);
                        // yellow
                        else if (k == 86 || k == 99 || k == 100 || k == 101) 
                            lightData.btnKeyColor[k] = Color.FromArgb(255, 255, 0);
                        // red
                        else if (k == 54 || k == 55 || k == 56 || k == 71 || k == 72
                              || k == 73 || k == 87 || k == 88 || k == 89 || k == 102) 
                            lightData.btnKeyColor[k] = Color.FromArgb(255, 0, 0);
                        // others
                        else 
                            lightData.btnKeyColor[k] = Color.FromArgb(0, 0, 0);
                    }
                }
                else
                {
                    for (int k = 0; k < StructDefine_T95U.KEY_NUM; k++)
                    {
                        if (k > 0 && k < 5)
                            lightData.btnKeyColor[k] = Color.FromArgb(0, 255, 0);
                        else if (k > 4 && k < 9)
                            lightData.btnKeyColor[k] = Color.FromArgb(255, 0, 255);
                        else if (k > 8 && k < 13)
                            lightData.btnKeyColor[k] = Color.FromArgb(255, 51, 0);
                        else if (k == 29 || k == 70)
                            lightData.btnKeyColor[k] = Color.FromArgb(255, 255, 255);
                        // cyan
                        else if (k == 39 || k == 58 || k == 59 || k == 60 || k == 92 || k == 95)
                            lightData.btnKeyColor[k] = Color.FromArgb(0, 255, 255);
                        // yellow
                        else if (k == 87 || k == 100 || k == 101 || k == 102)
                            lightData.btnKeyColor[k] = Color.FromArgb(255, 255, 0);
                        // red
                        else if (k == 53 || k == 54 || k == 55 || k == 71 || k == 72
                              || k == 73 || k == 88 || k == 89 || k == 90 || k == 103)
                            lightData.btnKeyColor[k] = Color.FromArgb(255, 0, 0);
                        // others
                        else
                            lightData.btnKeyColor[k] = Color.FromArgb(0, 0, 0);
                    }
                }
                // setting
                settingData.sleepMin = 0;
                settingData.bGamemode = true;
                settingData.bQuickmode = false;
                settingData.bLockWin = false;
                settingData.bLockTab = false;
                settingData.bLockAlt = false;
                settingData.bLockLShift = false;
                settingData.bLockApp = false;

                // Buttons are reset across all KEY_NUM slots whatever the layout, so every btnKeys
                // entry is non-null afterwards.
                for (int k = 0; k < StructDefine_T95U.KEY_NUM; k++)
                {
                    btnKeys[k] = new StructDefine_T95U.DefaultKey();
                }
            }
 
        }
 

    }
}
