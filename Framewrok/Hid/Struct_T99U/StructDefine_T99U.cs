/*
 * Keeps one keyboard profile and a shared settings file as XML documents, and turns them into
 * typed fields and back. ProfileData_T99U mirrors a profile file: LoadProfile resets every field
 * to the defaults in Verify(true), then overwrites whatever the Lighting, Setting and Buttons
 * nodes supply. Save copies the fields back into the same XmlDocument before writing it to disk.
 * StructDefine_T99U builds the folders under the application-data directory and defines the button
 * classes. In those classes a one-byte func code both selects the class and is stored as the
 * Function attribute. UseData_T99U reads and writes use.ini, which holds the current profile name
 * and the ten listed names.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Management;

using System.Xml;
using System.Collections;

namespace Framewrok.Hid.Struct_T99U
{
    /// <summary>
    /// Profile数据
    /// </summary>
    public class ProfileData_T99U
    {
        /// <summary>
        /// 位置标签
        /// </summary>
        public const string DocTab = "Profile";

        /// <summary>
        /// 此Profile的名称
        /// </summary>
        public string Name
        {
            // Takes the file name without folder or extension, so a path ending in Profile3.xml
            // gives Profile3. An empty path gives an empty name, which LoadProfile and Save treat
            // as having no file.
            get { return Path.GetFileNameWithoutExtension(FullFilePathName); }
        }
        private string fullFilePathName = "";
        /// <summary>
        /// 此Profile的路径
        /// </summary>
        public string FullFilePathName
        {
            get { return this.fullFilePathName; }
            // Setting a different path at once reloads every field, from that file or from
            // defaults if the file does not exist. Setting the same path does nothing.
            set 
            {
                if (fullFilePathName != value)
                {
                    this.fullFilePathName = value;
                    LoadProfile();
                }
            }
        }
        /// <summary>
        /// Shares the backing field with FullFilePathName but only stores the path, without
        /// loading. The fields in memory stay as they are, and the next Save writes them to the new
        /// location.
        /// </summary>
        public string SaveFwFullFilePathName
        {
            get { return fullFilePathName; }
            set
            {
                if (fullFilePathName != value)
                {
                    this.fullFilePathName = value;
                }
            }
        }

        /// <summary>
        /// 原始数据
        /// </summary>
        public readonly XmlDocument rootXml = new XmlDocument();

        /// <summary>
        /// Lighting
        /// </summary>
        public LightingData_T99U lightData = new LightingData_T99U();

        /// <summary>
        /// 其它设置
        /// </summary>
        public SettingData_T99U settingData = new SettingData_T99U();

        /// <summary>
        /// Button Keys
        /// </summary>
        public StructDefine_T99U.BtnKey[] btnKeys = new StructDefine_T99U.BtnKey[StructDefine_T99U.KEY_NUM];


        /// <summary>
        /// 创建一个新的配置文件
        /// </summary>
        /// <param name="NewID">新配置文件的ID</param>
        /// <param name="basePath">基础路径</param>
        public ProfileData_T99U(int NewID, string basePath)
        {
            // Assigns the field directly rather than through FullFilePathName, so no load runs.
            // Init fills the defaults and Save then writes them to basePath, creating the file.
            this.fullFilePathName = basePath;
            Init();
            Save();
        }

        public ProfileData_T99U()
        {
            // Leaves the path empty, so Save only updates rootXml in memory until a path is set.
            Init();    //初始化
        }
        
        /// <summary>
        /// Called by the constructors, and by LoadProfile after it empties the document. On a
        /// document that still has its root it would add a second one, which XmlDocument rejects.
        /// </summary>
        private void Init()    //初始化时，创建根节点Profile
        {
            XmlElement rootElement = rootXml.CreateElement(DocTab);                 //根节点
            rootXml.AppendChild(rootElement);
            // The declaration is inserted before the root so that it comes first in the saved
            // file, as XML requires.
            XmlDeclaration declaration = rootXml.CreateXmlDeclaration("1.0", "UTF-8", "yes");    //编码
            rootXml.InsertBefore(declaration, rootElement);

            // Resets the fields too, so a new document always starts together with default fields.
            Verify(true);
        }

        /// <summary>
        /// Works in two steps. First it copies the fields into the Profile element of rootXml,
        /// creating Lighting, Setting and Buttons when they are missing. Then it writes the
        /// document to disk. If rootXml has no Profile root nothing is copied, but the document is
        /// still saved.
        /// </summary>
        public void Save()       //Profile存档操作
        {
            XmlElement profile = (XmlElement)rootXml.SelectSingleNode(DocTab);    //根节点的子节点
            if (profile != null)                      //配置文件存在
            {
                #region Lighting设置
                XmlNode lightingRoot = profile.SelectSingleNode("Lighting");            //Profile根节点的子节点
                if (lightingRoot == null)
                {
                    lightingRoot = rootXml.CreateElement("Lighting");                     //创建根节点的子节点 Lighting
                    profile.AppendChild(lightingRoot);
                }
                #region 变化效果的类型Kind、灯光颜色、灯光亮度、灯光渐变速度
                    // Enum values are stored as integers so that LoadProfile can cast them
                    // straight back.
                    PublicObj.SetDataNode(lightingRoot, "EffectModeKind", ((int)lightData.effMode).ToString(), rootXml);  //类型Kind
                    PublicObj.SetDataNode(lightingRoot, "EffectColorType", ((int)lightData.effColorType).ToString(), rootXml);    //灯光颜色
                    PublicObj.SetDataNode(lightingRoot, "Brightness", lightData.iBrightness.ToString(), rootXml);   //灯光亮度
                    PublicObj.SetDataNode(lightingRoot, "SelColor", lightData.iSelColor.ToString(), rootXml);   //灯光颜色
                    PublicObj.SetDataNode(lightingRoot, "Tempo", lightData.iTempo.ToString(), rootXml);      //灯光渐变速度
                    // Colors are stored as Win32 color integers, which drop the alpha channel and
                    // order the bytes blue, green, red. Color.Red becomes 255, and FromWin32 turns
                    // 255 back into opaque red.
                    PublicObj.SetDataNode(lightingRoot, "RectColor", ColorTranslator.ToWin32(lightData.RectColor).ToString(), rootXml);             //矩形颜色
                    // Booleans are stored as True or False through ToString.
                    PublicObj.SetDataNode(lightingRoot, "DisableLed", lightData.bDisableLed.ToString(), rootXml);             //是否关闭LED

                    // Ten sound-effect slots, the same range Verify fills. CircleColor and
                    // ShowCircleColor must each hold at least ten entries.
                    for (int i = 0; i < 10; i++)                                //存储声音灯效的值
                    {
                        PublicObj.SetDataNode(lightingRoot, "CircleColor_" + i, ColorTranslator.ToWin32(lightData.CircleColor[i]).ToString(), rootXml);             // 声音灯效的颜色
                        PublicObj.SetDataNode(lightingRoot, "ShowCircleColor_" + i, lightData.ShowCircleColor[i].ToString(), rootXml);                 //灯光是否跟随声音变化
                    }
                    // One color per key, written as BtnKeyColor_0 to BtnKeyColor_104 for KEY_NUM =
                    // 105.
                    for (int i = 0; i < StructDefine_T99U.KEY_NUM; i++)                                //按键灯光颜色
                    {
                        PublicObj.SetDataNode(lightingRoot, "BtnKeyColor_" + i, ColorTranslator.ToWin32(lightData.btnKeyColor[i]).ToString(), rootXml);
                    }

                #endregion
                #endregion 
                #region 其它设置与按键
                XmlNode settingRoot = profile.SelectSingleNode("Setting"); //Profile根节点的子节点
                if (settingRoot == null)
                {
                    settingRoot = rootXml.CreateElement("Setting");               //父节点=Profile节点 的子节点 Setting
                    profile.AppendChild(settingRoot);
                }
                #region 存储数值==》关闭LED灯的等待时间、GameMode的启动标识
                // These child names must match the ones LoadProfile reads. A name changed on one
                // side only leaves that value at its default after reload.
                PublicObj.SetDataNode(settingRoot, "LedSleepMin", settingData.sleepMin.ToString(), rootXml);                         //关闭LED灯的等待时间
                PublicObj.SetDataNode(settingRoot, "QuickMode", settingData.bQuickmode.ToString(), rootXml);                         //是否开启QuickMode的标识
                PublicObj.SetDataNode(settingRoot, "GameMode", settingData.bGamemode.ToString(), rootXml);                           //是否开启GameMode的标识
                PublicObj.SetDataNode(settingRoot, "LockWin", settingData.bLockWin.ToString(), rootXml);                             //是否开启LockWin的标识
                PublicObj.SetDataNode(settingRoot, "LockTab", settingData.bLockTab.ToString(), rootXml);                             //是否开启LockTab的标识
                PublicObj.SetDataNode(settingRoot, "LockAlt", settingData.bLockAlt.ToString(), rootXml);                             //是否开启LockAlt的标识
                PublicObj.SetDataNode(settingRoot, "LockLShift", settingData.bLockLShift.ToString(), rootXml);                             //是否开启LockLShift的标识
                PublicObj.SetDataNode(settingRoot, "LockApp", settingData.bLockApp.ToString(), rootXml);                             //是否开启LockApp的标识
                #endregion

                #region  为按键设置功能
                XmlNode btnRoot = profile.SelectSingleNode("Buttons");           //父节点=Profile节点的子节点  Buttons
                if (btnRoot == null)
                {
                    btnRoot = rootXml.CreateElement("Buttons");
                    profile.AppendChild(btnRoot);
                }
                else                   //存在则清空
                {
                    // Buttons is cleared first because SaveBtnInfo only appends. Without this,
                    // each save would add another BtnKey_i set, and SelectSingleNode in
                    // LoadBtnInfo would keep finding the first, older one.
                    btnRoot.RemoveAll();
                }
                SaveBtnInfo(btnKeys, "BtnKey_", btnRoot, rootXml);
                #endregion
                #endregion
            }

            string name = Path.GetFileNameWithoutExtension(FullFilePathName);
            // The file is written only when the path is non-null, non-empty and has a file name.
            // The null test comes before name.Length, so a null path never reaches it.
            if (FullFilePathName != null && FullFilePathName != "" && name.Length > 0) rootXml.Save(FullFilePathName);
        }
        /// <summary>
        /// Writes one element per array entry, named caption plus index (BtnKey_0, BtnKey_1, ...).
        /// Each element gets a Type attribute with the runtime class name and a Function attribute
        /// with the func byte. Keyboard and macro keys add child values, while default and
        /// multimedia keys are described by Function alone. The caller must clear node beforehand.
        /// </summary>
        public void SaveBtnInfo(StructDefine_T99U.BtnKey[] btnKey, string caption, XmlNode node, XmlDocument doc)
        {
            int totalBtn = btnKey.Length;

            for (int i = 0; i < totalBtn; i++)
            {
                string str = String.Format("{0}{1}", caption, i);                      //按键标签按次序设置
                XmlElement btnEle = doc.CreateElement(str);
                node.AppendChild(btnEle);

                System.Type myType = btnKey[i].GetType();

                btnEle.SetAttribute("Type", myType.Name);
                // Function is what LoadBtnInfo uses to rebuild the key, so this value decides the
                // class on reload.
                btnEle.SetAttribute("Function", btnKey[i].func.ToString());

                if (btnKey[i] is StructDefine_T99U.DefaultKey)
                {

                }
                else if (btnKey[i] is StructDefine_T99U.KeyboardKey)
                {
                    StructDefine_T99U.KeyboardKey keyboardKey = (StructDefine_T99U.KeyboardKey)btnKey[i];
                    PublicObj.SetDataNode(btnEle, "KeyassignName", keyboardKey.KeyassignName, rootXml);       // 存储此按键的键位
                    // The key code is cut to its low byte, so larger Keys values, such as ones
                    // carrying modifier flags, lose them.
                    PublicObj.SetDataNode(btnEle, "MAP", ((byte)keyboardKey.map).ToString(), rootXml);      //按键键盘映射表
                }
                else if (btnKey[i] is StructDefine_T99U.MacroKey)
                {
                    StructDefine_T99U.MacroKey macroKey = (StructDefine_T99U.MacroKey)btnKey[i];

                    PublicObj.SetDataNode(btnEle, "MacroName", macroKey.macroName, rootXml);         //宏的名称
                    PublicObj.SetDataNode(btnEle, "ID", macroKey.iID + "", rootXml);                 //宏列表中的ID
                    
                }
                else if (btnKey[i] is StructDefine_T99U.MultimediaKey)           //多媒体
                {
                    StructDefine_T99U.MultimediaKey multimediaKey = (StructDefine_T99U.MultimediaKey)btnKey[i];
                }
            }
        }
        /// <summary>
        /// 呼叫方，移除宏的节点
        /// </summary>
        public void RemoveContentInMode(string strContent)
        {
            // Appends "s" to the given name to find the child of Profile, so "Macro" removes a
            // Macros node. Nothing happens if the root or that child is missing, and the change
            // stays in memory until Save.
            XmlNode Pro_node = rootXml.SelectSingleNode(DocTab);
            if (Pro_node != null)
            {
                XmlNode Macro_node = Pro_node.SelectSingleNode(strContent + "s");     //移除宏的节点
                if (Macro_node != null)
                {
                    Pro_node.RemoveChild(Macro_node);        //移除文档节点
                }
            }
        }

        /// <summary>
        /// Always starts from a complete default set. After the document is loaded or re-created,
        /// Verify(true) resets every field. Any section absent from the file therefore leaves its
        /// fields at the defaults, not at values from the previous profile.
        /// </summary>
        public void LoadProfile()                  //Profile读档操作
        {
            // If the file is missing or the name is empty, rootXml starts afresh.
            if (Name.Length > 0 && File.Exists(fullFilePathName))
            {
                // An existing file replaces the whole document, so it must be well-formed XML or
                // Load throws XmlException.
                rootXml.Load(fullFilePathName);       //加载路径下的所有设置
            }
            else
            {
                // RemoveAll comes first so that Init can add the Profile root without creating a
                // second document element.
                rootXml.RemoveAll();
                Init();
            }

            Verify(true);

            XmlElement Pro_node = (XmlElement)rootXml.SelectSingleNode(DocTab); //获取文件根节点的子节点
            if (Pro_node != null)          //Pro_node实例化
            {

                #region Lighting读取设置
                XmlNode lightingRoot = Pro_node.SelectSingleNode("Lighting");            //Profile根节点的子节点
                if (lightingRoot != null)
                {
                    // The integers read here are cast to the enums without a range check, so
                    // whatever number the file holds becomes the enum value.
                    lightData.effMode = (LightingData_T99U.EffectModeKind)PublicObj.GetXmlChildNodeValueInt(lightingRoot, "EffectModeKind");  //变化效果的类型Kind
                    lightData.effColorType = (LightingData_T99U.EffectColorType)PublicObj.GetXmlChildNodeValueInt(lightingRoot, "EffectColorType");  //灯光的颜色
                    lightData.iBrightness = PublicObj.GetXmlChildNodeValueInt(lightingRoot, "Brightness");            //灯光亮度
                    lightData.iSelColor = PublicObj.GetXmlChildNodeValueInt(lightingRoot, "SelColor");                 //灯光颜色
                    lightData.iTempo = PublicObj.GetXmlChildNodeValueInt(lightingRoot, "Tempo");                      //灯光渐变速度
                    lightData.RectColor = ColorTranslator.FromWin32(PublicObj.GetXmlChildNodeValueInt(lightingRoot, "RectColor")); //矩形RGB颜色
                    lightData.bDisableLed = PublicObj.GetXmlChildNodeValueBool(lightingRoot, "DisableLed");             //是否关闭LED
                    for (int i = 0; i < 10; i++)                                                            //声音灯效的颜色值
                    {
                        lightData.CircleColor[i] = ColorTranslator.FromWin32(PublicObj.GetXmlChildNodeValueInt(lightingRoot, "CircleColor_" + i));    //声音灯效的颜色
                        lightData.ShowCircleColor[i] = PublicObj.GetXmlChildNodeValueBool(lightingRoot, "ShowCircleColor_" + i);           //灯光是否跟随声音变化
                    }
                    for (int i = 0; i < StructDefine_T99U.KEY_NUM; i++)                                                            //按键灯光颜色
                    {
                        lightData.btnKeyColor[i] = ColorTranslator.FromWin32(PublicObj.GetXmlChildNodeValueInt(lightingRoot, "BtnKeyColor_" + i));
                    }
                }
                #endregion
                #region Setting读取设置

                XmlNode settingRoot = Pro_node.SelectSingleNode("Setting");            //Profile根节点的子节点
                if (settingRoot != null)
                {
                    settingData.sleepMin = PublicObj.GetXmlChildNodeValueInt(settingRoot, "LedSleepMin");          //关闭LED灯的等待时间
                    settingData.bGamemode = PublicObj.GetXmlChildNodeValueBool(settingRoot, "GameMode");           //是否开启GameMode的标识
                    settingData.bQuickmode = PublicObj.GetXmlChildNodeValueBool(settingRoot, "QuickMode");         //是否开启QuickMode的标识
                    settingData.bLockWin = PublicObj.GetXmlChildNodeValueBool(settingRoot, "LockWin");             //是否开启LockWin的标识
                    settingData.bLockTab = PublicObj.GetXmlChildNodeValueBool(settingRoot, "LockTab");             //是否开启LockTab的标识
                    settingData.bLockAlt = PublicObj.GetXmlChildNodeValueBool(settingRoot, "LockAlt");             //是否开启LockAlt的标识
                    settingData.bLockLShift = PublicObj.GetXmlChildNodeValueBool(settingRoot, "LockLShift");             //是否开启LockLShift的标识
                    settingData.bLockApp = PublicObj.GetXmlChildNodeValueBool(settingRoot, "LockApp");             //是否开启LockApp的标识
                }
                #endregion
                #region 按键设置功能
                XmlNode btnRoot = Pro_node.SelectSingleNode("Buttons");
                if (btnRoot != null)
                {
                    // Buttons are rebuilt only when the Buttons node exists. Otherwise every key
                    // stays the DefaultKey set by Verify(true).
                    LoadBtnInfo(btnKeys, "BtnKey_",  btnRoot);
                }
                #endregion
                // With false, Verify changes nothing, so the values just read are kept.
                Verify(false);
            }
        }
        /// <summary>
        /// 调用方读取按键
        /// </summary>
        /// <param name="btnKeys"></param>
        /// <param name="caption"></param>
        /// <param name="btnNodes"></param>
        public void LoadBtnInfo(StructDefine_T99U.BtnKey[] btnKeys, string caption, XmlNode btnNodes)
        {
            // Expects elements BtnKey_0 up to BtnKey_{n-1} for the n array entries. A missing
            // element leaves btn null, and GetAttribute then throws NullReferenceException.
            int totalBtn = btnKeys.Length;
            for (int i = 0; i < totalBtn; i++)
            {
                string str = String.Format("{0}{1}", caption, i);                  //按键标签按次序设置
                XmlElement btn = (XmlElement)btnNodes.SelectSingleNode(str);

                //读取按键的功能
                string strButtonType = btn.GetAttribute("Type");
                // Only Function decides the class; the Type attribute read above plays no further
                // part.
                int iFunc = PublicObj.GetXmlChildNodeAttributeInt(btn, "Function");
                // For example, Function 0x34 (52) yields a MultimediaKey with PlayPause. A code
                // that no class lists gives null, and that entry keeps the key it already had.
                StructDefine_T99U.BtnKey newobj = StructDefine_T99U.BtnKey.GetDeriveObj((byte)iFunc);
                if (newobj != null)
                {
                    btnKeys[i] = newobj;

                    if (btnKeys[i] is StructDefine_T99U.DefaultKey)
                    {

                    }
                    else if (btnKeys[i] is StructDefine_T99U.KeyboardKey)
                    {
                        StructDefine_T99U.KeyboardKey keyboardKey = (StructDefine_T99U.KeyboardKey)btnKeys[i];
                        keyboardKey.KeyassignName = PublicObj.GetXmlChildNodeValueStr(btn, "KeyassignName");
                        // MAP was saved as the low byte, so it is read back as a byte and widened
                        // to Keys; a stored 65 becomes Keys.A.
                        byte mapValue = (byte)PublicObj.GetXmlChildNodeValueInt(btn, "MAP");//按键键盘值

                        keyboardKey.map = (Keys)mapValue;
                    }
                    else if (btnKeys[i] is StructDefine_T99U.MacroKey)           //是宏
                    {
                        StructDefine_T99U.MacroKey macroKey = (StructDefine_T99U.MacroKey)btnKeys[i];

                        macroKey.macroName = PublicObj.GetXmlChildNodeValueStr(btn, "MacroName");
                        macroKey.iID = PublicObj.GetXmlChildNodeValueInt(btn, "ID");
                    }
                    else if (btnKeys[i] is StructDefine_T99U.MultimediaKey)             //多媒体功能
                    {
                        StructDefine_T99U.MultimediaKey multimediaKey = (StructDefine_T99U.MultimediaKey)btnKeys[i];
                    }

                }
            }
        }

        /// <summary>
        /// With bInit true it overwrites every lighting, setting and button field with the built-in
        /// defaults. With false the method changes nothing.
        /// </summary>
        public void Verify(bool bInit)          //验证初始值
        {
            if (bInit)
            {
                #region  Lighting初始化
                // These defaults serve both new profiles and the base that every load starts from.
                lightData.effMode = LightingData_T99U.EffectModeKind.RainbowWave;
                lightData.effColorType = LightingData_T99U.EffectColorType.Rainbow;
                lightData.iBrightness = 100;
                lightData.iTempo = 5;
                lightData.iSelColor = 0;
                lightData.RectColor = Color.FromArgb(255, 0, 0);
                lightData.bDisableLed = false;

                for (int i = 0; i < 10; i++)
                {
                    if (i == 0)                                                     //第一个设置为红色
                    {
                        lightData.ShowCircleColor[i] = true;
                        lightData.CircleColor[i] = Color.Red;
                    }
                    else
                    {
                        lightData.ShowCircleColor[i] = false;
                        // FromArgb(-1) is 0xFFFFFFFF, opaque white, used for the nine hidden
                        // slots.
                        lightData.CircleColor[i] = Color.FromArgb(-1);
                    }
                }

                // Key colors are chosen by index: 1 to 4 green, 5 to 8 magenta, and 9 to 12 orange
                // (255, 51, 0). Fixed index lists then give white, cyan, yellow and red. Index 0
                // and every unlisted index get black; for example, i = 58 falls in the cyan list.
                for (int i = 0; i < StructDefine_T99U.KEY_NUM; i++)
                {
                    if (i > 0 && i < 5)                                         //第一行1-4
                    {
                        lightData.btnKeyColor[i] = Color.FromArgb(0, 255, 0);       //绿色
                    }
                    else if (i > 4 && i < 9)
                    {
                        lightData.btnKeyColor[i] = Color.FromArgb(255, 0, 255); //紫色
                    }
                    else if (i > 8 && i < 13)
                    {
                        lightData.btnKeyColor[i] = Color.FromArgb(255, 51, 00); //橙色
                    }
                    else if (i == 29 || i == 70)
                    {
                        lightData.btnKeyColor[i] = Color.FromArgb(255, 255, 255); //白色
                    }
                    else if (i == 39 || i == 58 || i == 59 || i == 60 || i == 92 || i == 95)
                    {
                        lightData.btnKeyColor[i] = Color.FromArgb(0, 255, 255); //青色
                    }
                    else if (i == 87 || i == 100 || i == 101 || i == 102)
                    {
                        lightData.btnKeyColor[i] = Color.FromArgb(255, 255, 0); //黄色
                    }
                    else if (i == 53 || i == 54 || i == 55 || i == 71 || i == 72 || i == 73 || i == 88 || i == 89 || i == 90 || i == 103)
                    {
                        lightData.btnKeyColor[i] = Color.FromArgb(255, 0, 0); //红色
                    }
                    else
                    {
                        lightData.btnKeyColor[i] = Color.FromArgb(0, 0, 0); //黑色
                    }
                }
                #endregion
                #region Setting初始化
                settingData.sleepMin = 0;
                settingData.bGamemode = true;
                settingData.bQuickmode = false;
                settingData.bLockWin = false;
                settingData.bLockTab = false;
                settingData.bLockAlt = false;
                settingData.bLockLShift = false;
                settingData.bLockApp = false;
                #endregion

                #region 按键设置
                for (int i = 0; i < StructDefine_T99U.KEY_NUM; i++)
                {
                    // Each key gets its own new DefaultKey with func 0, so no two entries share an
                    // object.
                    btnKeys[i] = new StructDefine_T99U.DefaultKey();
                }
                #endregion
            }
        }
}
    /// <summary>
    /// The folder properties build paths by plain string concatenation on top of IniPath. Every
    /// read creates the folder if it is missing.
    /// </summary>
    public class StructDefine_T99U          //代码定义
    {
        /// <summary>
        /// 产品名称，显示于Ini路径上
        /// </summary>
        public const string PRODUCT_NAME = "MK75";

        public const string PRODUCT_HID_NAME = "RALDARO Qontrol Panel_Hid";
        // 下面所有字符最末都用 '\\'结束
        private const string INI_PATH =   "\\RALDARO Qontrol Panel\\" + PRODUCT_NAME + "\\";

        /// <summary>
        /// 存档中配置文件的子目录
        /// </summary>
        private const string PROFILE_DEF_PATH = "Profiles\\";

        /// <summary>
        /// 存档中配置文件的默认前缀
        /// </summary>
        public const string PROFILE_DEF_NAME = "Profile";

        /// <summary>
        /// 存档中宏文件的子目录
        /// </summary>
        public const string MACRO_DEF_PATH = "Macros\\";  //宏文件的子目录

        /// <summary>
        /// 存档中宏文件的默认前缀
        /// </summary>
        public const string MACRO_DEF_NAME = "Macro";                                //默认的Macro的名字

        /// <summary>
        /// 存档和宏文件的默认后缀
        /// </summary>
        public const string DEF_EXT_NAME = ".xml";  //预定名字

        /// <summary>
        /// 按键总数
        /// </summary>
        public const int KEY_NUM = 105;             //按键总数
        /// <summary>
        /// 配置按键的总数
        /// </summary>
        public const int PROFILE_NUM = 10;             //配置文件按键的总数
        /// <summary>
        /// 创建Ini路径,不放于根目录
        /// </summary>
        public static string IniPath
        {
            get
            {
                // Appends INI_PATH to the roaming application-data folder, so the result ends in a
                // backslash and can take a subfolder name directly.
                string path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);  //获取特殊文件夹的路径
                path += INI_PATH; //程序的存档路径

                CreatePath(path);
                return path;
            }
        }        //存档路径  提前预定的路径
        /// <summary>
        /// 存档中配置文件的目录
        /// </summary>
        public static string ProfilePath
        {
            // IniPath followed by Profiles\, created if missing; MacroPath below does the same
            // with Macros\.
            get { return CreatePath(IniPath + PROFILE_DEF_PATH); }
        }

        /// <summary>
        /// 存档中宏文件的目录
        /// </summary>
        public static string MacroPath
        {
            get { return CreatePath(IniPath + MACRO_DEF_PATH); }       //宏文件的路径
        }
        /// <summary>
        /// 调用方
        /// </summary>
        public static string CreatePath(string path)            //创建路径
        {
            // Returns the string it was given, whether the folder already existed or not, so
            // callers can wrap a path expression in it.
            if (!Directory.Exists(path))            //如果不存在路径，则创建新路径
            {
                DirectoryInfo directoryInfo = Directory.CreateDirectory(path);
                if (directoryInfo.Exists) Console.WriteLine("The directory was created successfully at {0}.",
                        Directory.GetCreationTime(path));
                else MessageBox.Show("Create Ini Path is Failed");
            }
            return path;
        }

        /// <summary>
        /// Every button assignment is a subclass identified by a one-byte func code. Each subclass
        /// owns the codes in its own FuncTypes enum, and GetDeriveObj maps a code back to a new
        /// instance of the owning class.
        /// </summary>
        [Serializable]
        public abstract class BtnKey
        {
            public abstract string GetName();

            /// <summary>
            /// 取得这个实体不带Function/Mode名的名字
            /// </summary>
            /// <returns></returns>
            public string GetBaseName()             //调用了下面的此实体的节点类型
            {
                // Builds a fresh instance of the same runtime type, so GetName runs with the
                // constructor's default func. A MultimediaKey set to VolumeUp therefore yields
                // MULTIMEDIA rather than VOLUME_UP. The subclass needs a public parameterless
                // constructor for Activator.CreateInstance.
                System.Type stateType = this.GetType();
                BtnKey b = (BtnKey)Activator.CreateInstance(stateType);
                return b.GetName();
            }
            /// <summary>
            /// 转到下一个Function
            /// </summary>
            public void NextFunc()
            {
                // Advances func by one only if the next code belongs to the same class. For a
                // MultimediaKey, VolumeUp 0x31 moves to VolumeDown 0x32, while Stop 0x37 stays
                // because no class owns 0x38. At func 255 the sum is 256, and Convert.ToByte
                // throws OverflowException.
                BtnKey b = BtnKey.GetDeriveObj(Convert.ToByte((this.func) + 1));
                if (b != null)
                {
                    if (b.GetType() == GetType())
                    {
                        func = (byte)(func + 1);
                    }
                }
            }

            /// <summary>
            /// 复制一个对象
            /// </summary>
            /// <returns></returns>
            public BtnKey Clone()                           //克隆按键类型
            {
                // MemberwiseClone copies every field shallowly (func, map, macroName, iID) into an
                // object of the same runtime type.
                return (BtnKey)this.MemberwiseClone();
            }


            /// <summary>
            /// Codes by class: 0x00 DefaultKey, 0x10 KeyboardKey, 0x20 MacroKey, 0x30 to 0x37
            /// MultimediaKey.
            /// </summary>
            public byte func = 0;                   //预留

            /// <summary>
            /// Tries the four classes in a fixed order and returns the first whose FuncTypes
            /// contains the code, as a new instance with func set. An unlisted code such as 0x11
            /// returns null. A new subclass is found only if a search for it is added here.
            /// </summary>
            public static BtnKey GetDeriveObj(byte _fun)                 //按键类型、功能、宏、媒体按键
            {
                BtnKey btn = null;
                Array all = Enum.GetValues(typeof(DefaultKey.FuncTypes));
                btn = IsFuncInClass(typeof(DefaultKey).FullName, all, _fun);     //缺省  通过反射的方法得到类型的全名

                if (btn == null)
                {
                    all = Enum.GetValues(typeof(KeyboardKey.FuncTypes));     //键盘
                    btn = IsFuncInClass(typeof(KeyboardKey).FullName, all, _fun);
                }

                if (btn == null)
                {
                    all = Enum.GetValues(typeof(MacroKey.FuncTypes));              //宏 
                    btn = IsFuncInClass(typeof(MacroKey).FullName, all, _fun);
                }

                if (btn == null)
                {
                    all = Enum.GetValues(typeof(MultimediaKey.FuncTypes));              //媒体
                    btn = IsFuncInClass(typeof(MultimediaKey).FullName, all, _fun);
                }

                return btn;      //返回
            }
            /// <summary>
            /// Resolves the class by its full name with Type.GetType. Without an assembly name,
            /// that call searches the executing assembly and the core library. The class is then
            /// created through its parameterless constructor, and the constructor's func is
            /// overwritten with the matched code.
            /// </summary>
            private static BtnKey IsFuncInClass(string className, Array values, byte _fun)
            {
                BtnKey btn = null;

                foreach (object name in values)
                {
                    byte fun = Convert.ToByte(name);
                    if (_fun == fun)
                    {
                        System.Type stateType = System.Type.GetType(className);
                        btn = (BtnKey)Activator.CreateInstance(stateType);
                        btn.func = _fun;
                        break;
                    }
                }

                return btn;
            }

            protected BtnKey()
            { }
        }

       
        [Serializable]
        public class DefaultKey : BtnKey                            //指定不同的按键值
        {
            public enum FuncTypes
            {
                NoValue = 0x00,
            }

            public DefaultKey()
            {
                func = (byte)(FuncTypes.NoValue);
            }

            public override string GetName() { return "DEFAULT"; }
        }
        [Serializable]              //标记为可序列化
        public class KeyboardKey : BtnKey                           //调用GetBaseName和GetDeriveObj
        {
            public enum FuncTypes
            {
                NoValue = 0x10,
            }

            public string KeyassignName = "";

            public KeyboardKey()
            {
                func = (byte)(FuncTypes.NoValue);
            }
            /// <summary>
            /// 从已知值生成按键
            /// </summary>
            /// <param name="key"></param>
            public KeyboardKey(Keys key)
            {
                // func stays at the single keyboard code, and the key itself is held only in map.
                this.map = key;
                func = (byte)(FuncTypes.NoValue);
            }

            public override string GetName() { return "KEYBOARD_FUNCTION"; }        //get方法，实时得到函数的返回值

            public Keys map { get; set; }               //这是get方法和set方法
        }

        [Serializable]
        public class MacroKey : BtnKey                      //宏
        {
            public enum FuncTypes
            {
                NoValue = 0x20,            //没有按键指定值
            }

            public string macroName = "";
            public int iID = 0;

            public MacroKey()
            {
                func = (byte)(FuncTypes.NoValue);           //没有按键指定宏的名称
            }
            public override string GetName() { return "MACRO"; }
        }

        [Serializable]
        public class MultimediaKey : BtnKey
        {
            public enum FuncTypes
            {
                NoValue = 0x30,      //NoValue
                VolumeUp = 0x31,
                VolumeDown = 0x32,
                VolumeMute = 0x33,
                PlayPause = 0x34,
                PreviosTrack = 0x35,
                NextTrack = 0x36,
                Stop = 0x37,
            }

            public MultimediaKey()
            {
                func = (byte)(FuncTypes.NoValue);
            }

            public override string GetName()
            {
                // Any code outside 0x31 to 0x37 is reset to NoValue as a side effect, so calling
                // GetName can change func.
                FuncTypes funcType = (FuncTypes)func;

                if (funcType == FuncTypes.VolumeUp) return "VOLUME_UP";
                else if (funcType == FuncTypes.VolumeDown) return "VOLUME_DOWN";
                else if (funcType == FuncTypes.VolumeMute) return "MUTE_VOLUME";
                else if (funcType == FuncTypes.PlayPause) return "PLAYPAUSE";
                else if (funcType == FuncTypes.PreviosTrack) return "PREVIOUS";
                else if (funcType == FuncTypes.NextTrack) return "NEXT";
                else if (funcType == FuncTypes.Stop) return "STOP";
                else
                {
                    func = (byte)(FuncTypes.NoValue);
                    return "MULTIMEDIA";
                }
            }
        }
    }
    /// <summary>
    /// Use.ini
    /// </summary>
    public class UseData_T99U
    {
        /// <summary>
        /// Both paths are fixed by the constructor from StructDefine_T99U.ProfilePath, and use.ini
        /// lives inside the profile folder.
        /// </summary>
        private string profilePath; //profile路径
        private System.Collections.ArrayList fileList;
        // Profile文件夹下use.ini绝对路径
        private string FullFilePathName;
        public string ProfilePath                               //获得私有成员的值
        {
            get { return this.profilePath; }
        }

        public System.Collections.ArrayList FileList
        {
            get { return fileList; }
            set { fileList = value; }
        }

        /// <summary>
        /// 总配置名
        /// </summary>
        public string[] TotalProfileName
        {
            get
            {
                // Returns a new array with the ten names on each call, so changing its elements
                // does not change the stored names. Use SetTotalProfileName for that, which also
                // saves.
                return new string[]{
                    totalProfileName[0],
                    totalProfileName[1],
                    totalProfileName[2],
                    totalProfileName[3],
                    totalProfileName[4],
                    totalProfileName[5],
                    totalProfileName[6],
                    totalProfileName[7],
                    totalProfileName[8],
                    totalProfileName[9]
                };
            }
        }

        public void SetTotalProfileName(string[] newName)
        {
            // newName must have at least PROFILE_NUM (10) entries, or the loop throws
            // IndexOutOfRangeException.
            for (int i = 0; i < StructDefine_T99U.PROFILE_NUM; i++)                    //总的Profile为10个
            {
                totalProfileName[i] = newName[i];
            }
            Save();
        }

        /// <summary>
        /// 当前配置名
        /// </summary>
        public string CurProfileName
        {
            get { return curProfileName; }
            set
            {
                // Saves the whole file only when the name actually changes.
                if (curProfileName != value)
                {
                    curProfileName = value;
                    Save();
                }
            }
        }

        /// <summary>
        /// 当前配置名
        /// </summary>
        private string curProfileName = "";
        /// <summary>
        /// 总配置名
        /// </summary>
        private string[] totalProfileName = new string[StructDefine_T99U.PROFILE_NUM];
        /// <summary>
        /// 原始数据
        /// </summary>
        private XmlDocument rootXml = new XmlDocument();        //Use.ini中的设置信息

        /// <summary>
        /// These flags are not saved when changed; they reach the file only with the next Save.
        /// </summary>
        public bool bFWUpdate = false;
        public bool bSWUpdate = false;
        public bool bBootMode = false;
        public UseData_T99U()
        {
            profilePath = StructDefine_T99U.ProfilePath;
            FullFilePathName = StructDefine_T99U.ProfilePath + "use.ini";

            // A missing use.ini is first created on disk with a USE root and CurrentProfileName
            // set to Profile1. In both branches Load then reads the file back, so the fields
            // always come from disk.
            if (File.Exists(FullFilePathName)) rootXml.Load(FullFilePathName);       //如果存在Ini文件，则读入rootXml中
            else
            {
                //不存在Ini文件，则创建Ini文件，并读入默认配置
                rootXml.RemoveAll();                                                 //消除所有的类型
                XmlElement root = rootXml.CreateElement("USE");                 //创建根节点

                rootXml.AppendChild(root);
                XmlDeclaration declaration = rootXml.CreateXmlDeclaration("1.0", "UTF-8", "yes");    //编码
                rootXml.InsertBefore(declaration, root);
                XmlElement curProfileNameNode = rootXml.CreateElement("CurrentProfileName");          //创建子节点
                curProfileNameNode.InnerText = "Profile1";                                               //子节点包含的字符写入Profile1
                root.AppendChild(curProfileNameNode);

                rootXml.Save(FullFilePathName);
            }

            Load();
        }
        /// <summary>
        /// 读入Use.ini中的设置信息
        /// </summary>
        public void Load()
        {
            // Reloads the document from disk on every call, discarding any unsaved edits to
            // rootXml.
            rootXml.Load(FullFilePathName);            //将名称为FullFilePathName的字符串扔进rootXml中

            XmlElement use = (XmlElement)rootXml.SelectSingleNode("USE");
            if (use != null)
            {
                XmlNode node = use;

                bFWUpdate = PublicObj.GetXmlChildNodeValueBool(node, "FWUpdate");
                bSWUpdate = PublicObj.GetXmlChildNodeValueBool(node, "SWUpdate");
                curProfileName = PublicObj.GetXmlChildNodeValueStr(node, "CurrentProfileName");
                bBootMode = PublicObj.GetXmlChildNodeValueBool(node, "BootMode");
                // Reads TotalProfileName0 to TotalProfileName9; the loop length comes from the
                // ten-element copy that TotalProfileName returns.
                for (int i = 0; i < TotalProfileName.Length; i++)           //10个profile
                {
                    string caption = String.Format("TotalProfileName{0}", i);
                    totalProfileName[i] = PublicObj.GetXmlChildNodeValueStr(node, caption);
                }
                StructDefine_T99U.CreatePath(StructDefine_T99U.ProfilePath);
            }
        }
        /// <summary>
        /// 存储文件中的信息
        /// </summary>
        public void Save()
        {
            // Writes every field into USE and then saves. If the document has no USE root the
            // fields are skipped, but the file is still rewritten.
            XmlElement use =(XmlElement) rootXml.SelectSingleNode("USE");    //获取根节点的子节点USE
            if (use != null)
            {
                XmlNode node = use;
                PublicObj.SetDataNode(node, "FWUpdate", bFWUpdate.ToString(), rootXml);
                PublicObj.SetDataNode(node, "SWUpdate", bSWUpdate.ToString(), rootXml);
                PublicObj.SetDataNode(node, "CurrentProfileName", curProfileName, rootXml);
                PublicObj.SetDataNode(node, "BootMode", bBootMode.ToString(), rootXml);
                for (int i = 0; i < TotalProfileName.Length; i++)           //10个profile
                {
                    string caption = String.Format("TotalProfileName{0}", i);
                    // Each pass calls TotalProfileName, which builds a fresh ten-element copy, so
                    // the stored names are read, not changed.
                    PublicObj.SetDataNode(node, caption, (TotalProfileName[i]), rootXml);
                }

            }
            rootXml.Save(FullFilePathName);     //存储Use.ini信息
        }

    }

    
}
