//宣告
#region Library Area
using System;
using System.Windows.Forms;
using System.Xml;
using System.Diagnostics;
using System.IO;       //MemoryStream
using System.Reflection;


#endregion


namespace Framewrok
{
    /// <summary>
    /// Holds fixed names, paths and window-message IDs. Its static folder and skin paths stay empty
    /// (or null, for the skin paths) until an instance is constructed. The constructor also loads
    /// the shared XML documents, so it must run before CommonData or DeviceInfo read any of these
    /// folders.
    /// </summary>
    public class Commdefines
    {
        #region 常數的註冊
        /// <summary>
        /// Used as the subfolder name under both application-data roots, so changing it moves where
        /// settings and downloads live.
        /// </summary>
        static public readonly string FRAME_NAME = "RALDARO Qontrol Panel";
        #endregion
        public const string PRODUCT_HID_NAME = "RALDARO Qontrol Panel_Hid";
        public const string PRODUCT_NAME_MOUSE = "MQ0U5";
        public const string PRODUCT_NAME_KB = "MK95";
        public const string PRODUCT_NAME_KB_2 = "MK75";
        public const string PRODUCT_NAME_MSPAD = "FLX900";
        public const string PRODUCT_NAME_MOUSE_2 = "MQ0G3";
        /// <summary>
        /// Relative to CurrentFolder and ending in a backslash, so a file name can be appended
        /// directly; CurResolution picks between this and RESOLUTION_LOW_PATH.
        /// </summary>
        public const string RESOLUTION_HIGH_PATH = "Resolution\\HighVer\\";
        public const string RESOLUTION_LOW_PATH = "Resolution\\LowVer\\";
        public const int DEVICE_NUM = 7;       // Device 總數量

        public const string WM_FW_UPDATE = "FWUPDATE_MESSAGE";
        public const uint WM_USER = 1024u;
        public const uint WM_OPEN_UI = 5120u;
        public const uint WM_CLOSE_UI = 5121u;
        public const uint WM_DEVICE_CHANGE = 5122u;
        public const uint WM_DEVICE_PLUG = 5124u;
        public const uint WM_DEVICE_UPDATE = 5125u;
        public const uint WM_CHECK_UPDATE = 5126u;
        public const uint WM_SET_DEFAULT = 5137u;
        public const uint WM_SET_LED = 5138u;
        public const uint WM_SET_LED_SLEEP = 5139u;
        public const uint WM_SET_KEYASSIGN = 5140u;
        public const uint WM_SET_KBMODE = 5141u;
        public const uint WM_SET_DISABLE_LED = 5142u;
        public const uint WM_SET_PERKEY_COLOR = 5143u;
        public const uint WM_SET_DPI = 5144u;
        public const uint WM_SET_REPORTRATE = 5145u;
        public const uint WM_SET_PROFILE = 5152u;
        public const uint WM_SET_LED_COLOR = 5153u;
        public const uint WM_SET_MACRO_RECORD = 5154u;
        public const uint WM_SET_LIFTOFF = 5155u;
        public const uint WM_SET_DIY_COLOR = 5156u;
        public const uint WM_SET_PAIR = 5157u;
        public const uint WM_PAIR_FAIL = 5157u;
        public const uint WM_PAIR_SUCCESS = 5158u;
        public const uint WM_PAIR_NODEVICE = 5159u;
        public const uint WM_SYNC_LIGHT = 5168u;
        public const uint WM_SYNC_KBMODE = 5169u;
        public const uint WM_SYNC_WINLOCK = 5170u;
        public const uint WM_SYNC_UPDATE = 5171u;
        public const uint WM_SYNC_DPI = 5172u;
        public const uint WM_SET_LED_COLOR_SYNC = 5175u;
        public const uint WM_LED_SYNC = 5176u;
        public const uint WM_SET_BATT_ALERT = 5177u;

        #region 參數的註冊
        /// <summary>
        /// Set only by CurResolution, so null before the constructor runs; ends in a backslash
        /// under the chosen folder, e.g. CurrentFolder + "Resolution\HighVer\Skins\".
        /// </summary>
        public static string SkinPath;
        public static string SkinIconPath;
        /// <summary>
        /// Folder of the executing assembly, with a trailing backslash; an empty string until the
        /// constructor runs, so paths built from it earlier are relative to the working directory.
        /// </summary>
        public static string CurrentFolder{
            get{
                return dllFolder;
            }
        }
        /// <summary>
        /// Machine-wide CommonApplicationData folder plus FRAME_NAME, created if absent; DeviceInfo
        /// downloads and extracts packages here.
        /// </summary>
        public static string AppFolder
        {
            get
            {
                return appFolder;
            }
        }

        /// <summary>
        /// Per-user ApplicationData folder plus FRAME_NAME, created if absent; CommonData keeps its
        /// settings file here.
        /// </summary>
        public static string CommFolder
        {
            get
            {
                return commFolder;
            }
        }
                
        /// <summary>
        /// True selects the high-resolution layout; the setter only changes the flag and reloads
        /// none of the documents or skin paths.
        /// </summary>
        public static bool CurrentResolution
        {
            get
            {
                return bresolution;
            }
            set
            {
                bresolution = value;
            }
        }

        static string dllFolder = "";
        static string appFolder = "";
        static string commFolder = "";
        static bool bresolution = false;
        #endregion

        #region 宣告
        /// <summary>
        ///   載入基本XML的設定
        ///   1.xmlInfo => Info.xml, for the Framework.dll
        ///   2.xmlSkin => (...)\Skins.xml 
        ///   3.xmlString => (...)\Strings.xml 
        /// </summary>
        public readonly System.Xml.XmlDocument xmlInfo = new System.Xml.XmlDocument();
        public readonly System.Xml.XmlDocument xmlSkin = new System.Xml.XmlDocument();
        public readonly System.Xml.XmlDocument xmlString = new System.Xml.XmlDocument();
        /// <summary>
        /// xmlBtn, xmlKb and xmlKb_us are filled by CurResolution from the folder for the detected
        /// resolution.
        /// </summary>
        public readonly System.Xml.XmlDocument xmlBtn = new System.Xml.XmlDocument();
        public readonly System.Xml.XmlDocument xmlKb = new System.Xml.XmlDocument();
        public readonly System.Xml.XmlDocument xmlKb_us = new System.Xml.XmlDocument();
        #endregion

        #region 共用Call by reference的方法
        /// <summary>
        /// 1. Set up a path for entery into current working folder
        /// </summary>
        public Commdefines()
        {
            // XmlDocument.Load throws when a file is missing or malformed, so a missing Info.xml,
            // Skins.xml, Strings.xml or resolution file makes construction fail.
            xmlInfo.Load(AppDomain.CurrentDomain.BaseDirectory + "Info.xml");


            // CommonApplicationData
            string strTempPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            strTempPath = strTempPath + "\\" + FRAME_NAME + "\\";
            CreatePath(strTempPath);
            appFolder = strTempPath;

            //ApplicationData
            strTempPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);            
            strTempPath = strTempPath + "\\" + FRAME_NAME + "\\";
            CreatePath(strTempPath);
            commFolder = strTempPath;

            // Must be set before CurResolution and the two loads below, because all of them build
            // their paths from CurrentFolder.
            dllFolder = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\";

            // Besides returning the flag, this also fills xmlBtn, xmlKb, xmlKb_us, SkinPath and
            // SkinIconPath.
            bresolution = CurResolution();
            
            xmlSkin.Load(CurrentFolder + "Skins.xml");
            xmlString.Load(CurrentFolder + "Strings.xml");                                              
        }

        /// <summary>
        /// Uses the primary monitor only, and both dimensions must reach the threshold: 1920x1080
        /// or exactly 1600x900 gives high, while 1366x768 or 1920x800 gives low. Calling it again
        /// reloads the documents but does not update CurrentResolution.
        /// </summary>
        public bool CurResolution()
        {
            bool b_resolution = false;
            int x = SystemInformation.PrimaryMonitorSize.Width;
            int y = SystemInformation.PrimaryMonitorSize.Height;

            //判斷解析度主要是看程式介面的大小，有分高解析度，低解析度兩種
            if (x >= 1600 && y >= 900)
            {
                b_resolution = true;
                xmlBtn.Load(CurrentFolder + RESOLUTION_HIGH_PATH + "Buttons.xml");
                // Keyboard layouts live under a PRODUCT_NAME_KB subfolder, e.g. CurrentFolder +
                // PRODUCT_NAME_KB + "\Resolution\HighVer\KbButtons.xml", with a separate copy
                // under Skins_US for xmlKb_us.
                xmlKb.Load(CurrentFolder + PRODUCT_NAME_KB + "\\" + RESOLUTION_HIGH_PATH + "KbButtons.xml");
                xmlKb_us.Load(CurrentFolder + PRODUCT_NAME_KB + "\\" + RESOLUTION_HIGH_PATH + "Skins_US\\KbButtons.xml");

                SkinPath = CurrentFolder + RESOLUTION_HIGH_PATH + "Skins\\";
                SkinIconPath = CurrentFolder + RESOLUTION_HIGH_PATH + "Skins\\DeviceIcon\\";
            }
            else
            {
                b_resolution = false;
                xmlBtn.Load(CurrentFolder + RESOLUTION_LOW_PATH + "Buttons.xml");
                xmlKb.Load(CurrentFolder + PRODUCT_NAME_KB + "\\" + RESOLUTION_LOW_PATH + "KbButtons.xml");
                xmlKb_us.Load(CurrentFolder + PRODUCT_NAME_KB + "\\" + RESOLUTION_LOW_PATH + "Skins_US\\KbButtons.xml");

                SkinPath = CurrentFolder + RESOLUTION_LOW_PATH + "Skins\\";
                SkinIconPath = CurrentFolder + RESOLUTION_LOW_PATH + "Skins\\DeviceIcon\\";
            }

            return b_resolution;

        }
        #region 處理 File & Path 的讀/寫
        /// <summary>
        /// Create/Check the exist for a path
        /// </summary>
        /// <param name="path"></param>
        /// <returns>The path</returns>
        public static string CreatePath(string path)
        {
            // Determine whether the directory exists.
            if (!Directory.Exists(path))
            {
                // Try to create the directory.
                DirectoryInfo di = Directory.CreateDirectory(path);
                if (di.Exists)
                    Debug.WriteLine("The directory was created successfully at {0}.", Directory.GetCreationTime(path));
                else
                    Debug.WriteLine("The directory was created successfully at {0}.", Directory.GetCreationTime(path));
            }

            // Returns the argument unchanged so it can be used inline. Directory.CreateDirectory
            // also creates missing parent folders and throws when it cannot, so returning means
            // the folder exists.
            return path;
        }
        #endregion
        #endregion
  

        public enum IndicStatus
        {
            MSG_STATUS_NORMAL = 0,
            MSG_STATUS_SYNC = 1,
            MSG_STATUS_FOLLOW = 2,
            MSG_STATUS_UNLINK = 3
        }
    }
}
