/*
 * Holds one profile in memory (lighting, settings and per-button assignments) and keeps it in step
 * with the XML tree rootXml, rooted at a Profile element. Setting FullFilePathName to a new path
 * reloads. LoadProfile reads the file or builds a fresh tree, resets every field to the
 * Verify(true) defaults, then overwrites them from whichever Lighting, Setting and Buttons
 * elements exist. Save goes the other way: it writes the fields into those elements and then to
 * the file when the path names one. Buttons are stored per slot as BtnKey_0, BtnKey_1 and so on,
 * each with Type and Function attributes plus type-specific children.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.Drawing;

namespace Framewrok.Hid.Struct_MQ0U5
{
    public class ProfileData_MQ0U5
    {
        public const string DocTab = "Profile";
        /// <summary>
        /// File name without extension; empty for the initial empty path.
        /// </summary>
        public string Name
        {
            get
            {
                return Path.GetFileNameWithoutExtension(FullFilePathName);
            }
        }

        string fullFilePathName = "";
        public string FullFilePathName
        {
            get { return fullFilePathName; }
            set
            {
                // Reassigning the same path does not reload, so unsaved field changes survive. A
                // new path replaces all fields, from that file or with defaults.
                if (fullFilePathName != value)
                {
                    fullFilePathName = value;
                    LoadProfile();
                }
            }
        }

        /// <summary>
        /// Sets the same backing path without loading, so the next Save writes the current fields
        /// to the new file.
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
        /// The single tree that Save writes into and LoadProfile reads from. It is readonly, so
        /// reloads clear and refill this object rather than replace it.
        /// </summary>
        public readonly XmlDocument rootXml = new XmlDocument();


        public LightingData_MQ0U5 lightData = new LightingData_MQ0U5();
        public SettingData_MQ0U5 settingData = new SettingData_MQ0U5();
        /// <summary>
        /// One slot per button, KEY_NUM long. Verify(true) fills every slot with a DefaultKey, so
        /// no slot is null after either constructor.
        /// </summary>
        public StructDefine_MQ0U5.BtnKey[] btnKeys = new StructDefine_MQ0U5.BtnKey[StructDefine_MQ0U5.KEY_NUM];

        /// <summary>
        /// Puts the path straight into the field, skipping the loading setter, then writes a
        /// default profile to basePath.
        /// </summary>
        public ProfileData_MQ0U5(int NewID,string basePath)
        {
            fullFilePathName = basePath;
            Init();
            Save();
        }

        /// <summary>
        /// Defaults only, with no path, so Save updates rootXml without writing a file.
        /// </summary>
        public ProfileData_MQ0U5()
        {
            Init();
        }

        private void Init()
        {
            // rootXml must be empty here, because XmlDocument accepts only one root element;
            // LoadProfile clears it before calling.
            XmlElement eProfile = rootXml.CreateElement(DocTab);
            rootXml.AppendChild(eProfile);
            //Add 1st line: <?xml version="1.0" encoding="utf-8"?>
            XmlDeclaration xmldecl = rootXml.CreateXmlDeclaration("1.0", "UTF-8", "yes");
            rootXml.InsertBefore(xmldecl, eProfile);

            Verify(true);
        }

        public void Save()
        {
            // Without a Profile element nothing is written into the tree, though the file save
            // below still runs.
            XmlElement e = (XmlElement)rootXml.SelectSingleNode(DocTab);

            if (e != null)
            {
                //Lighting data
                XmlNode ndLighting = e.SelectSingleNode("Lighting");
                // Lighting and Setting elements are reused and filled through
                // PublicObj.SetDataNode, while Buttons below is emptied and rebuilt.
                if (ndLighting == null)
                {
                    ndLighting = rootXml.CreateElement("Lighting");
                    e.AppendChild(ndLighting);
                }
                // Enums are stored as their int values; for example, Neon is stored as 2 and
                // Rainbow as 1.
                PublicObj.SetDataNode(ndLighting, "EffectModeKind", ((int)lightData.effMode).ToString(), rootXml);
                PublicObj.SetDataNode(ndLighting, "EffectColorType", ((int)lightData.effColorType).ToString(), rootXml);
                PublicObj.SetDataNode(ndLighting, "Brightness", lightData.iBrightness.ToString(), rootXml);
                PublicObj.SetDataNode(ndLighting, "SelColor", lightData.iSelColor.ToString(), rootXml);
                PublicObj.SetDataNode(ndLighting, "Tempo", lightData.iTempo.ToString(), rootXml);
                // ColorTranslator.ToWin32 packs R + G*256 + B*65536 and drops alpha, so Color.Red
                // is stored as 255 and white as 16777215.
                PublicObj.SetDataNode(ndLighting, "RectColor", ColorTranslator.ToWin32(lightData.RectColor).ToString(), rootXml);
                PublicObj.SetDataNode(ndLighting, "DisableLed", lightData.bDisableLed.ToString(), rootXml);
                // The count 10 matches the CircleColor and ShowCircleColor arrays of
                // LightingData_MQ0U5.
                for (int i = 0; i < 10; i++)
                {
                    PublicObj.SetDataNode(ndLighting, "CircleColor_" + i, ColorTranslator.ToWin32(lightData.CircleColor[i]).ToString(), rootXml);
                    PublicObj.SetDataNode(ndLighting, "ShowCircleColor_" + i, lightData.ShowCircleColor[i].ToString(), rootXml);
                }
                XmlNode ndSetting = e.SelectSingleNode("Setting");
                if (ndSetting == null)
                {
                    ndSetting = rootXml.CreateElement("Setting");
                    e.AppendChild(ndSetting);
                }
                // RATE_1000HZ is stored as 3.
                PublicObj.SetDataNode(ndSetting, "PollingRate", ((int)settingData.pollingRate).ToString(), rootXml);
                PublicObj.SetDataNode(ndSetting, "MaxStage", settingData.iMaxStage.ToString(), rootXml);
                PublicObj.SetDataNode(ndSetting, "LiftOff", settingData.iLiftOff.ToString(), rootXml);
                PublicObj.SetDataNode(ndSetting, "CurDPI", settingData.iCurDPI.ToString(), rootXml);
                PublicObj.SetDataNode(ndSetting, "EnableXY", settingData.bEnableXY.ToString(), rootXml);
                // Both DPI arrays are DPI_NUM long, giving the names DPI_X_0, DPI_Y_0 and so on.
                for (int i = 0; i < StructDefine_MQ0U5.DPI_NUM; i++)
                {
                    string caption = string.Format("DPI_X_{0}", i.ToString());
                    PublicObj.SetDataNode(ndSetting, caption, settingData.iDPIStage_X[i].ToString(), rootXml);
                    caption = string.Format("DPI_Y_{0}", i.ToString());
                    PublicObj.SetDataNode(ndSetting, caption, settingData.iDPIStage_Y[i].ToString(), rootXml);
                }

                //BtnKey data
                XmlNode ndButtons = e.SelectSingleNode("Buttons");
                if (ndButtons == null)
                {
                    ndButtons = rootXml.CreateElement("Buttons");
                    e.AppendChild(ndButtons);
                }
                else
                {
                    // Emptied so slots from an earlier save do not remain beside the freshly
                    // written ones.
                    ndButtons.RemoveAll();
                }
                //Copy all data
                SaveBtnInfo(btnKeys, "BtnKey_", ndButtons, rootXml);
            }

            string name = Path.GetFileNameWithoutExtension(FullFilePathName);
            // The file is written only when the path has a file name part; otherwise only rootXml
            // changes.
            if (FullFilePathName != null && FullFilePathName != "" && name.Length>0)
            {
                rootXml.Save(FullFilePathName);
            }
        }

        public void SaveBtnInfo(StructDefine_MQ0U5.BtnKey[] btnKey, string caption, XmlNode node, XmlDocument doc)
        {
            // Every slot must be non-null. Type records the runtime class name, while LoadBtnInfo
            // rebuilds each object from Function through GetDeriveObj.
            int length = btnKey.Length;
            for (int i = 0; i < length; i++)
            {
                string strBtnKey = string.Format("{0}{1}", caption, i);
                XmlElement btnNode = doc.CreateElement(strBtnKey);
                node.AppendChild(btnNode);
                Type type = btnKey[i].GetType();
                btnNode.SetAttribute("Type", type.Name);
                btnNode.SetAttribute("Function", btnKey[i].func.ToString());

                // The is checks run in order and the first match decides which children are
                // written. DefaultKey, MultimediaKey, MouseKey and DisableKey slots get no
                // children.
                if (btnKey[i] is StructDefine_MQ0U5.DefaultKey)
                {

                }
                else if (btnKey[i] is StructDefine_MQ0U5.KeyboardKey)
                {
                    StructDefine_MQ0U5.KeyboardKey kb = (StructDefine_MQ0U5.KeyboardKey)btnKey[i];
                    PublicObj.SetDataNode(btnNode, "KeyassignName", kb.KeyassignName, rootXml);
                    // map is cut to its low byte, so a Keys value with modifier bits loses them.
                    PublicObj.SetDataNode(btnNode, "MAP", ((byte)kb.map).ToString(), rootXml);
                }
                else if (btnKey[i] is StructDefine_MQ0U5.MacroKey)
                {
                    StructDefine_MQ0U5.MacroKey mk = (StructDefine_MQ0U5.MacroKey)btnKey[i];
                    PublicObj.SetDataNode(btnNode, "MacroName", mk.macroName, rootXml);
                    PublicObj.SetDataNode(btnNode, "ID", mk.iID.ToString(), rootXml);
                }
                else if (btnKey[i] is StructDefine_MQ0U5.MultimediaKey)
                {
                    StructDefine_MQ0U5.MultimediaKey mk = (StructDefine_MQ0U5.MultimediaKey)btnKey[i];
                }
                else if (btnKey[i] is StructDefine_MQ0U5.SniperKey)
                {
                    StructDefine_MQ0U5.SniperKey sk = (StructDefine_MQ0U5.SniperKey)btnKey[i];
                    PublicObj.SetDataNode(btnNode, "SniperDPI", sk.isniper.ToString(), rootXml);
                }
                else if (btnKey[i] is StructDefine_MQ0U5.MouseKey)
                {
                    StructDefine_MQ0U5.MouseKey mk = (StructDefine_MQ0U5.MouseKey)btnKey[i];
                }

                else if (btnKey[i] is StructDefine_MQ0U5.DisableKey)
                {

                }
            }
        }

        public void RemoveContentInMode(string strContent)
        {
            // Appends an s to strContent, so passing Macro removes the Macros element under
            // Profile. The file is untouched until Save.
            XmlNode parentNode = rootXml.SelectSingleNode(DocTab);
            if (parentNode != null)
            {
                XmlNode ContentNodes = parentNode.SelectSingleNode(strContent + "s");
                if (ContentNodes != null)
                {
                    parentNode.RemoveChild(ContentNodes);
                }
            }
        }

        public void LoadProfile()
        {
            // With no name or no file, rootXml starts afresh.
            if (Name.Length > 0  && File.Exists(fullFilePathName))
            {
                rootXml.Load(fullFilePathName);
            }
            else
            {
                rootXml.RemoveAll();
                Init();
            }
            // Resets every field to defaults before reading, so a missing section, or a file with
            // no Profile element, leaves those defaults in place.
            Verify(true);

            #region [Load Profile from node]
            XmlElement eProfile = (XmlElement)rootXml.SelectSingleNode(DocTab);
            if (eProfile != null)
            {
                XmlNode ndLighting = eProfile.SelectSingleNode("Lighting");
                if (ndLighting != null)
                {
                    lightData.effMode = (LightingData_MQ0U5.EffectModeKind)PublicObj.GetXmlChildNodeValueInt(ndLighting, "EffectModeKind");
                    lightData.effColorType = (LightingData_MQ0U5.EffectColorType)PublicObj.GetXmlChildNodeValueInt(ndLighting, "EffectColorType");
                    lightData.iBrightness = PublicObj.GetXmlChildNodeValueInt(ndLighting, "Brightness");
                    lightData.iSelColor = PublicObj.GetXmlChildNodeValueInt(ndLighting, "SelColor");
                    lightData.iTempo = PublicObj.GetXmlChildNodeValueInt(ndLighting, "Tempo");
                    // FromWin32 reverses ToWin32 and always returns an opaque color.
                    lightData.RectColor = ColorTranslator.FromWin32(PublicObj.GetXmlChildNodeValueInt(ndLighting, "RectColor"));
                    lightData.bDisableLed = PublicObj.GetXmlChildNodeValueBool(ndLighting, "DisableLed");
                    for (int i = 0; i < 10; i++)
                    {
                        lightData.CircleColor[i] = ColorTranslator.FromWin32(PublicObj.GetXmlChildNodeValueInt(ndLighting, "CircleColor_" + i));
                        lightData.ShowCircleColor[i] = PublicObj.GetXmlChildNodeValueBool(ndLighting, "ShowCircleColor_" + i);
                    }
                }

                XmlNode ndSetting = eProfile.SelectSingleNode("Setting");
                if (ndSetting != null)
                {
                    // A stored 3 maps back to RATE_1000HZ.
                    settingData.pollingRate = (SettingData_MQ0U5.POLLING_RATE)PublicObj.GetXmlChildNodeValueInt(ndSetting, "PollingRate");
                    settingData.iMaxStage = PublicObj.GetXmlChildNodeValueInt(ndSetting, "MaxStage");
                    settingData.iLiftOff = PublicObj.GetXmlChildNodeValueInt(ndSetting, "LiftOff");
                    settingData.iCurDPI = PublicObj.GetXmlChildNodeValueInt(ndSetting, "CurDPI");
                    settingData.bEnableXY = PublicObj.GetXmlChildNodeValueBool(ndSetting, "EnableXY");
                    for (int i = 0; i < StructDefine_MQ0U5.DPI_NUM; i++)
                    {
                        string caption = string.Format("DPI_X_{0}", i.ToString());
                        settingData.iDPIStage_X[i] = PublicObj.GetXmlChildNodeValueInt(ndSetting, caption);
                        caption = string.Format("DPI_Y_{0}", i.ToString());
                        settingData.iDPIStage_Y[i] = PublicObj.GetXmlChildNodeValueInt(ndSetting, caption);
                    }
                }

                XmlNode ndButtons = eProfile.SelectSingleNode("Buttons");
                if (ndButtons != null)
                {
                    LoadBtnInfo(btnKeys, "BtnKey_", ndButtons);
                }
                Verify(false);
            }
            #endregion
        }

        public void LoadBtnInfo(StructDefine_MQ0U5.BtnKey[] btnKeys, string caption, XmlNode btnNodes)
        {
            // Each slot from 0 to btnKeys.Length - 1 needs its BtnKey_ element in btnNodes;
            // otherwise btnEle is null and reading it throws.
            int length = btnKeys.Length;
            for (int i = 0; i < length; i++)
            {
                string strBtnKey = string.Format("{0}{1}", caption, i);
                XmlElement btnEle = (XmlElement)btnNodes.SelectSingleNode(strBtnKey);
                string Type = btnEle.GetAttribute("Type");
                int funcInx = PublicObj.GetXmlChildNodeAttributeInt(btnEle, "Function");
                // GetDeriveObj picks the subclass from the Function byte. When it returns null,
                // the slot keeps the DefaultKey that Verify(true) set during loading.
                StructDefine_MQ0U5.BtnKey btnData = StructDefine_MQ0U5.BtnKey.GetDeriveObj((byte)funcInx);
                if (btnData != null)
                {
                    btnKeys[i] = btnData;


                    if (btnKeys[i] is StructDefine_MQ0U5.DefaultKey)
                    {

                    }
                    else if (btnKeys[i] is StructDefine_MQ0U5.KeyboardKey)
                    {
                        StructDefine_MQ0U5.KeyboardKey kb = (StructDefine_MQ0U5.KeyboardKey)btnKeys[i];
                        kb.KeyassignName = PublicObj.GetXmlChildNodeValueStr(btnEle, "KeyassignName");
                        // MAP was saved as a single byte, so only that byte comes back as the Keys
                        // value.
                        byte mapValue = (byte)PublicObj.GetXmlChildNodeValueInt(btnEle, "MAP");                       
                        kb.map = (Keys)mapValue;
                    }
                    else if (btnKeys[i] is StructDefine_MQ0U5.MacroKey)
                    {
                        StructDefine_MQ0U5.MacroKey mk = (StructDefine_MQ0U5.MacroKey)btnKeys[i];
                        mk.macroName = PublicObj.GetXmlChildNodeValueStr(btnEle, "MacroName");
                        mk.iID = PublicObj.GetXmlChildNodeValueInt(btnEle, "ID");
                    }
                    else if (btnKeys[i] is StructDefine_MQ0U5.MultimediaKey)
                    {
                        StructDefine_MQ0U5.MultimediaKey mk = (StructDefine_MQ0U5.MultimediaKey)btnKeys[i];
                    }
                    else if (btnKeys[i] is StructDefine_MQ0U5.SniperKey)
                    {
                        StructDefine_MQ0U5.SniperKey sk = (StructDefine_MQ0U5.SniperKey)btnKeys[i];
                        sk.isniper = PublicObj.GetXmlChildNodeValueInt(btnEle, "SniperDPI");
                    }
                    else if (btnKeys[i] is StructDefine_MQ0U5.MouseKey)
                    {
                        StructDefine_MQ0U5.MouseKey mk = (StructDefine_MQ0U5.MouseKey)btnKeys[i];
                    }
                    else if (btnKeys[i] is StructDefine_MQ0U5.DisableKey)
                    {

                    }
                    
                }
            }
        }



        public void Verify(bool bInit)
        {
            // Sets the defaults that Init and LoadProfile start from, such as brightness 100,
            // tempo 3 and a maximum stage of 7.
            if (bInit)
            {
                #region [Load Profile Default]
                lightData.effMode = LightingData_MQ0U5.EffectModeKind.Neon;
                lightData.effColorType = LightingData_MQ0U5.EffectColorType.Rainbow;
                lightData.iBrightness = 100;
                lightData.iTempo =3;
                lightData.iSelColor = 0x00;
                lightData.RectColor = Color.FromArgb(255, 0, 0);
                lightData.bDisableLed = false;
                for (int i = 0; i < 10; i++)
                {
                    // Only the first circle color starts shown, in red; the other nine start white
                    // and hidden.
                    if (i == 0)
                    {
                        lightData.ShowCircleColor[i] = true;
                        lightData.CircleColor[i] = Color.Red;
                    }
                    else
                    {
                        lightData.ShowCircleColor[i] = false;
                        lightData.CircleColor[i] = Color.FromArgb(255, 255, 255);
                    }
                }

                settingData.pollingRate = SettingData_MQ0U5.POLLING_RATE.RATE_1000HZ;
                settingData.iCurDPI = 1;
                settingData.bEnableXY = true;
                int index = 0;
                // DPI stages take the DEFAULT_DPI values in the order Enum.GetValues returns them,
                // the same for X and Y. That enum must have at most DPI_NUM members, or the index
                // runs past the arrays.
                foreach (int dpiValue in Enum.GetValues(typeof(StructDefine_MQ0U5.DEFAULT_DPI)))
                {
                    settingData.iDPIStage_X[index] = dpiValue;
                    settingData.iDPIStage_Y[index] = dpiValue;
                    index++;
                }
                

                // Fixed at 7, however many DEFAULT_DPI values were copied.
                settingData.iMaxStage = 7;                
                for (int i = 0; i < StructDefine_MQ0U5.KEY_NUM; i++)
                {                    
                    // Every slot becomes a new DefaultKey, replacing any loaded assignment.
                    btnKeys[i] = new StructDefine_MQ0U5.DefaultKey();
                }
                #endregion
            }
        }
    }
}
