/*
 * Builds the program's shared settings at start-up and keeps them in static and instance members
 * of Commdefines. The Commdefines constructor does this in a fixed order: it loads the XML
 * resource files, picks the high- or low-resolution button layouts, loads the private fonts,
 * points the macro file manager at its folder, and creates the static CommonData and UseData
 * objects. It then matches the profile files on disk against the stored list of profile names.
 * Static path properties build folders under the roaming application data folder and create them
 * when they are missing. BtnKey and its four subclasses describe what a key does through one
 * function byte, and GetDeriveObj maps a byte to the subclass whose FuncTypes enum holds it.
 * CommonData keeps the lighting and welcome settings in use.ini under AppFolder.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization.Formatters;
using System.Drawing;
using System.Drawing.Imaging;
using System.Xml;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Drawing.Drawing2D;
using Microsoft.Win32;
using System.Reflection;
using System.Drawing.Text;

namespace App.Struct
{
	/// <summary>
	/// Paths, constants and loaded resources shared by the whole UI. One instance is built, and its
	/// constructor fills the static members, which read as empty or null until then.
	/// </summary>
	public class Commdefines
	{
		public enum Layout
		{
			US = 1,//미국
			UK = 2//영국
		}

		public readonly static string FRAME_NAME = "RALDARO Qontrol Panel";
		public static FontFamily FontGOTHIC = null;
		public static FontFamily FontGOTHICB = null;
		// The collections live as long as the families taken from them.
		private static PrivateFontCollection[] fontCollections = new PrivateFontCollection[2];

		/// <summary>
		/// Loaded from the application base directory, while the other resource files come from
		/// CurrentFolder, the folder of the executing assembly.
		/// </summary>
		public readonly XmlDocument xmlInfo = new XmlDocument();

		public readonly XmlDocument xmlSkin = new XmlDocument();
		public readonly XmlDocument xmlString = new XmlDocument();
		public readonly XmlDocument xmlBtn = new XmlDocument();
		public readonly XmlDocument xmlKbBtn = new XmlDocument();
		/// <summary>
		/// Set by the constructor. The ProfileManage built there gets this same instance.
		/// </summary>
		public static UseData useData = null;
		public static CommonData commData = null;

		private ProfileData profileData = new ProfileData();

		
		public readonly FileManage m_MacroManage = new FileManage();
		
		public readonly FileManage m_KeyAssignManage = new FileManage();
		

		/// <summary>
		/// Readonly, so it can only be assigned in the constructor, which does so after useData
		/// exists.
		/// </summary>
		public readonly ProfileManage m_profileManage = null;

		/// <summary>
		/// Ends with a backslash once set, so callers append file names straight to it.
		/// </summary>
		private static string dllFolder = "";
		private static string appFolder = "";
		private static bool bresolution = false;
		public static int KEY_NUM = 105;

		public static string AppFolder
		{
			get { return appFolder; }
		}

		//#pragma 및 이벤트 처리부
		#region Event
		public event EventHandler DataEvent;

		/// <summary>
		/// Returns the same path it was given, whether or not a folder had to be made, so the path
		/// properties can create and return in one expression. Directory.CreateDirectory also
		/// creates any missing parent folders.
		/// </summary>
		public static string CreatePath(string path)
		{
			if (!Directory.Exists(path))
			{
				DirectoryInfo di = Directory.CreateDirectory(path);


				if (di.Exists)
					System.Diagnostics.Debug.WriteLine("The directory was created successfully at {0}.", Directory.GetCreationTime(path));

				else MessageBox.Show("Create Ini Path is Failed");
			}

			return path;
		}
		/// <summary>
		/// The setter saves the new profile at once, so assigning here also writes it to storage.
		/// </summary>
		public ProfileData currentProfileData
		{
			get
			{
				return profileData;
			}
			set
			{
				profileData = value;
				profileData.Save();
			}
		}
		#endregion
		public static string IniDocumentsPath
		{
			get
			{
				string documentsPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
				CreatePath(documentsPath);
				return documentsPath;
			}
		}
		public static string IniPath
		{
			get
			{
				string IniFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
				// INI_PATH begins with a backslash, so the result is the roaming application data
				// folder followed by \RALDARO Qontrol Panel\MK95\.
				IniFolder += INI_PATH;
				CreatePath(IniFolder);
				return IniFolder;
			}
		}
		/// <summary>
		/// For example, it yields the roaming application data folder followed by \RALDARO Qontrol
		/// Panel\MK95\Profiles\, and the folder is created if absent.
		/// </summary>
		public static string ProfilePath
		{
			get
			{
				return CreatePath(IniPath + PROFILE_DEF_PATH);
			}
		}
		/// <summary>
		/// Empty until the constructor runs, so paths built from it before then are relative.
		/// </summary>
		public static string CurrentFolder
		{
			get { return dllFolder; }
		}
		
		/// <summary>
		/// The Macros\ folder under IniPath, created on first access.
		/// </summary>
		public static string MacroPath
		{
			get
			{
				return CreatePath(IniPath + MACRO_DEF_PATH);
			}
		}
		
		public static bool CurrentResolution
		{
			get
			{
				return bresolution;
			}
			set { bresolution = value; }
		}

		/// <summary>
		/// Starts and ends with a backslash because IniPath appends it straight to a folder path
		/// that has no trailing separator.
		/// </summary>
		private const string INI_PATH = "\\RALDARO Qontrol Panel\\MK95\\";
		public const string RESOLUTION_HIGH_PATH = "Resolution\\HighVer\\";
		public const string RESOLUTION_LOW_PATH = "Resolution\\LowVer\\";
		private const string PROFILE_DEF_PATH = "Profiles\\";
		public const string PROFILE_DEF_NAME = "Profile";

		public const string MACRO_DEF_PATH = "Macros\\";
		public const string MACRO_DEF_NAME = "Macro";
		
		public const string DEF_EXT_NAME = ".xml";
		private static String[] PathFile = { "Configuration", "Combination", "OneTouch", "Win10" };

		public const string PRODUCT_NAME = "MK95";
		public const string PRODUCT_HID_NAME = "RALDARO Qontrol Panel_Hid";
		public const string WELCOME_PAGE_NAME = "Welcome Page";
		public static Layout KB_Layout;
		
		/// <summary>
		/// The order matters. CurrentFolder must be set before the skin, string and button files
		/// are loaded from it. InitMacroManager reaches MacroPath, which creates the ...\RALDARO
		/// Qontrol Panel\ folder through IniPath before CommonData reads AppFolder + "use.ini".
		/// </summary>
		public Commdefines()
		{
			xmlInfo.Load(AppDomain.CurrentDomain.BaseDirectory + "Info.xml");
			
			// The trailing backslash lets the file names below be appended directly.
			dllFolder = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\";
			string path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
			path = path + "\\" + Commdefines.FRAME_NAME + "\\";
			appFolder = path;
			xmlSkin.Load(CurrentFolder + "Skins.xml");
			xmlString.Load(CurrentFolder + "Strings.xml");

			// Also loads xmlBtn and xmlKbBtn and sets SkinPath, so it must come after
			// CurrentFolder is set.
			bresolution = CurResolution();

			LoadFont();		//FontGotic, FontGoticB font를 로딩합니다.
			
			InitMacroManager();
			commData = new CommonData();
			useData = new UseData();

			m_profileManage = new ProfileManage(useData);			

			// Counts the non-empty entries among the first PROFILE_NUM names. The count is then
			// used as the next free index, which matches only when the filled names are packed at
			// the front of the array.
			int i, j;
			int totalFile = 0;
			for (i = 0; i < PROFILE_NUM; i++)
			{
				if (m_profileManage.useData.TotalProfileName[i] != null && m_profileManage.useData.TotalProfileName[i].Length > 0)
				{
					totalFile++;
				}
			}

			// Matches every file on disk against the stored names. Files with an empty name are
			// removed, unknown files are added while there is room, and the rest are removed.
			for (i = 0; i < m_profileManage.useData.FileList.Count; i++)
			{
				if (m_profileManage.useData.FileList[i].ToString() == "")
				{
					// The name is empty here, so the path deleted is ProfilePath followed by
					// ".xml".
					String fname = m_profileManage.useData.ProfilePath + m_profileManage.useData.FileList[i].ToString() + Commdefines.DEF_EXT_NAME;
					System.IO.File.Delete(fname);
				}
				else
				{
					for (j = 0; j < totalFile; j++)
					{
						if ((String)m_profileManage.useData.FileList[i] == m_profileManage.useData.TotalProfileName[j])
						{
							break;
						}
					}

					// j reaching totalFile means the inner search found no match.
					if (j == totalFile)
					{
						// For example, with 3 names stored, a file "Game" becomes name index 3 and
						// totalFile becomes 4. With all 10 slots full, Game.xml is deleted
						// instead.
						if (totalFile < PROFILE_NUM)
						{
							String[] totalName = m_profileManage.useData.TotalProfileName;
							totalName[totalFile] = (String)m_profileManage.useData.FileList[i];
							m_profileManage.useData.SetTotalProfileName(totalName);
							totalFile++;
						}
						else
						{
							String fname = m_profileManage.useData.ProfilePath + m_profileManage.useData.FileList[i].ToString() + Commdefines.DEF_EXT_NAME;
							System.IO.File.Delete(fname);
						}
					}
				}
			}
			// Refreshes the file list after the deletions above.
			m_profileManage.GetFiles();
			String curProfilePath = m_profileManage.useData.ProfilePath + m_profileManage.useData.CurProfileName + Commdefines.DEF_EXT_NAME;
			// If the current profile has no file, the first stored name becomes current.
			if (!System.IO.File.Exists(curProfilePath))
			{
				m_profileManage.useData.CurProfileName = m_profileManage.useData.TotalProfileName[0];
			}
		}

		/// <summary>
		/// Each family is taken from its own PrivateFontCollection. The collection is kept in
		/// fontCollections so that the family taken from it stays usable.
		/// </summary>
		private static void LoadFont()
		{
			PrivateFontCollection privateFonts;
			privateFonts = new PrivateFontCollection();
			// The backslashes are swapped for the platform separator so the same path also works
			// where '/' is used.
			privateFonts.AddFontFile((Application.StartupPath + "\\Font\\GOTHIC.TTF").Replace('\\', Path.DirectorySeparatorChar));
			FontGOTHIC = UsableFamily(privateFonts.Families[0]);
			fontCollections[0] = privateFonts;

			privateFonts = new PrivateFontCollection();
			privateFonts.AddFontFile((Application.StartupPath + "\\Font\\GOTHICB.TTF").Replace('\\', Path.DirectorySeparatorChar));
			FontGOTHICB = UsableFamily(privateFonts.Families[0]);
			fontCollections[1] = privateFonts;
		}

		/// <summary>
		/// Mono's GDI+ (libgdiplus) cannot make a font from a family of a private collection, so
		/// there the installed family of the same name is used instead; the fonts in Font\ must then
		/// be installed as well.
		/// </summary>
		private static FontFamily UsableFamily(FontFamily family)
		{
			// The Mono.Runtime type exists only when running on Mono.
			if (Type.GetType("Mono.Runtime") != null)
				return new FontFamily(family.Name);
			return family;
		}

		/// <summary>
		/// Returns true and loads the HighVer files when the primary screen is at least 1600 wide
		/// and 900 high, and loads the LowVer files otherwise. For example, 1600x900 is high, while
		/// 1280x1024 and 2560x800 are low.
		/// </summary>
		public bool CurResolution()
		{
			bool result = false;

			int iResWidth = SystemInformation.PrimaryMonitorSize.Width;
			int iResHeight = SystemInformation.PrimaryMonitorSize.Height;

			if (iResWidth >= 1600 && iResHeight >= 900)
			{
				result = true; //typical 1920x1080

				xmlBtn.Load(CurrentFolder + RESOLUTION_HIGH_PATH + "Buttons.xml");
				// KB_Layout defaults to 0, which is neither US nor UK. Unless it is set to US
				// before the constructor runs, the plain KbButtons.xml is loaded.
				if (KB_Layout == Layout.US)
					xmlKbBtn.Load(CurrentFolder + RESOLUTION_HIGH_PATH + "Skins_US\\KbButtons.xml");
				else
					xmlKbBtn.Load(CurrentFolder + RESOLUTION_HIGH_PATH + "KbButtons.xml");

				SkinPath = CurrentFolder + RESOLUTION_HIGH_PATH + "Skins\\";
			}
			else
			{
				result = false; //typical 1280x1024

				xmlBtn.Load(CurrentFolder + RESOLUTION_LOW_PATH + "Buttons.xml");
				if (KB_Layout == Layout.US)
					xmlKbBtn.Load(CurrentFolder + RESOLUTION_LOW_PATH + "Skins_US\\KbButtons.xml");
				else
					xmlKbBtn.Load(CurrentFolder + RESOLUTION_LOW_PATH + "KbButtons.xml");

				SkinPath = CurrentFolder + RESOLUTION_LOW_PATH + "Skins\\";

			}
			return result;
		}
		#region LIGHTING MANAGER

		/// <summary>
		/// Sets the Macros folder (creating it), the Macro base name and the .xml extension on the
		/// manager, then calls GetFiles.
		/// </summary>
		public void InitMacroManager()
		{
			m_MacroManage.FilePath = MacroPath;
			m_MacroManage.DefaultName = MACRO_DEF_NAME;
			m_MacroManage.FileExtension = DEF_EXT_NAME;
			m_MacroManage.GetFiles();

		}

		#endregion
		/// <summary>
		/// Set by CurResolution and always ends with Skins\.
		/// </summary>
		public static string SkinPath;

		/// <summary>
		/// Bounds both the name-counting loop and the free-slot check in the constructor.
		/// </summary>
		public const int PROFILE_NUM = 10;
		public const int COLOR_NUM = 9;
		public const int EFFECT_NUM = 8;
		public const int COLOR_TYPE_NUM = 4;
		public const int BREATH_LEVEL = 5;
		public const int BREATH_STEP = 21;
		public const int NEON_LEVEL = 6;
		public const int NEON_STEP = 24;
		
		/// <summary>
		/// 6 rows by 21 columns gives 126 matrix positions, more than the 105 of KEY_NUM.
		/// </summary>
		public const int KEY_MATRIXLINE = 6;
		public const int KEY_MATRIXCOL = 21;

		public const byte alpha = 110;

		public const int PROFILE_MAX_NUM = 10;
		public const int PROFILE_MIN_NUM = 1;
		
		public const int MAX_KEYBOARD_EVENTS = 62;

		public const int DEFAULT_DELAY_TIME = 2;
		public const int DELAY_BASE_TIME = 10;
		public const int DELALY_MAX_LEN = 6;
		/// <summary>
		/// 65535 is the largest value of an unsigned 16-bit number.
		/// </summary>
		public const int MAX_DELAY_TIME = 65535;
		public const int MIN_DELAY_TIME = 1;

		public const int MAX_MACRO = 32;

		public const string WM_FW_UPDATE = "FWUPDATE_MESSAGE";
		//===================================//
		// RALDARO COMMON DEFINED FROM DRIVER   //
		//===================================//
		public const uint WM_USER = 0x400;
		/// <summary>
		/// The message IDs are offsets above WM_USER (0x400), the start of the Windows range for
		/// application messages. For example, this one is 0x400 + 0x1001 = 0x1401, and
		/// WM_SET_PROFILE is 0x1420.
		/// </summary>
		public const uint WM_CLOSE_UI =	WM_USER + 0x1001;
		public const uint WM_DEVICE_PLUG = WM_USER + 0x1004;
		public const uint WM_DEVICE_UPDATE = WM_USER + 0x1005;
		public const uint WM_CHECK_UPDATE = WM_USER + 0x1006;

		public const uint WM_SET_DEFAULT = WM_USER + 0x1011;
		public const uint WM_SET_LED = WM_USER + 0x1012;
		public const uint WM_SET_LED_SLEEP = WM_USER + 0x1013;
		public const uint WM_SET_KEYASSIGN = WM_USER + 0x1014;
		public const uint WM_SET_KBMODE = WM_USER + 0x1015;
		public const uint WM_SET_DISABLE_LED = WM_USER + 0x1016;

		public const uint WM_SET_PERKEY_COLOR = WM_USER + 0x1017;

		public const uint WM_SET_DPI = WM_USER + 0x1018;
		public const uint WM_SET_REPORTRATE = WM_USER + 0x1019;

		public const uint WM_SET_PROFILE = WM_USER + 0x1020;
		public const uint WM_SET_LED_COLOR = WM_USER + 0x1021;
		public const uint WM_SET_MACRO_RECORD = WM_USER + 0x1022;

		public const uint WM_SYNC_LIGHT = WM_USER + 0x1030;
		public const uint WM_SYNC_KBMODE = WM_USER + 0x1031;
		public const uint WM_SYNC_WINLOCK = WM_USER + 0x1032;
		public const uint WM_SYNC_UPDATE = WM_USER + 0x1033;
		
		public const uint WM_SET_LED_COLOR_SYNC = WM_USER + 0x1037;
		public const uint WM_LED_SYNC = WM_USER + 0x1038;

		/// <summary>
		/// The page the settings and welcome dialogs return in iSelPage; -1 there means none.
		/// </summary>
		public enum PAGETABRESULT
		{
			PAGE_LIGHTING,
			PAGE_MACRO,
		}
		
		
		/// <summary>
		/// A null argument is replaced with an empty EventArgs, so handlers never receive null.
		/// Nothing is raised when there are no subscribers.
		/// </summary>
		public void RefreshData(EventArgs args)
		{
			if (args == null) args = new EventArgs();

			if (DataEvent != null)
				DataEvent(this, args);
		}

	}
	/// <summary>
	/// Event arguments that carry a message code and an optional sender object.
	/// </summary>
	public class SettingEvent : EventArgs
	{
		public enum MSG_LIST
		{
			MSG_REFRESH_ALL,
			MSG_REFRESH_LIGHTING,
			MSG_REFRESH_MACRO,
			OnRefreshSetting,
			MSG_INIT,
			MSG_INIT_SUCESS,
		}

		MSG_LIST msg;
		object sender;

		/// <summary>
		/// Used when there is no sender to report, so Sender returns null.
		/// </summary>
		public SettingEvent(MSG_LIST _msg)
		{
			msg = _msg;
			sender = null;
		}

			public SettingEvent(MSG_LIST _msg, object _sender)
		{
			msg = _msg;
			sender = _sender;
		}



		public MSG_LIST Msg
		{
			get { return msg; }
		}

		public object Sender
		{
			get { return sender; }
		}
	}

	/// <summary>
	/// Base for every button function. func holds the function byte, and each subclass owns the
	/// values of its FuncTypes enum.
	/// </summary>
	[Serializable()]
	public abstract class BtnKey
	{
		public byte func = 0;

		public abstract string GetName();

		/// <summary>
		/// Builds a new instance of the runtime type through its parameterless constructor and asks
		/// it for its name. A MultimediaKey with func 0x34 still gets "MULTIMEDIA", because the new
		/// instance has func 0x30.
		/// </summary>
		public string GetBaseName()
		{
			Type type = base.GetType();
			BtnKey instance = (BtnKey)Activator.CreateInstance(type);
			return instance.GetName();
		}

		/// <summary>
		/// Steps func by one only while the next value belongs to the same subclass. For example,
		/// 0x36 becomes 0x37, but 0x37 stays, since 0x38 maps to no class. Convert.ToByte throws
		/// OverflowException when func is 255.
		/// </summary>
		public void NextFunc()
		{
			BtnKey obj = BtnKey.GetDeriveObj(Convert.ToByte(this.func + 1));
			if (obj != null)
			{
				if (obj.GetType() == this.GetType())
					this.func++;
			}
		}

		/// <summary>
		/// Makes a deep copy by serializing to memory and reading it back. Every field of the
		/// subclass must therefore be serializable.
		/// </summary>
		public BtnKey Clone()
		{
			MemoryStream m = new MemoryStream();
			BinaryFormatter b = new BinaryFormatter();
			b.AssemblyFormat = System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Full;
			b.Serialize(m, this);
			m.Position = 0;
			return (BtnKey)b.Deserialize(m);
		}

		/// <summary>
		/// Lets deserialization create only BtnKey-derived types or the Keys enum. Any other type,
		/// or a name that cannot be resolved, raises SerializationException.
		/// </summary>
		private sealed class BtnKeyBinder : SerializationBinder
		{
			public override Type BindToType(string assemblyName, string typeName)
			{
				Type type = Type.GetType(typeName + ", " + assemblyName);
				if (type == null || !(typeof(BtnKey).IsAssignableFrom(type) || type == typeof(Keys)))
					throw new SerializationException("Unexpected type: " + typeName);
				return type;
			}
		}

		//인스턴스를 파일로 저장합니다.
		private static void Serialize(BtnKey addresses)
		{
			// The path is relative, so the file lands in the current working directory.
			// FileMode.Create replaces any existing file.
			FileStream writerFileStream = new FileStream("DataFile.dat", FileMode.Create);
			BinaryFormatter binaryWrite = new BinaryFormatter();
			binaryWrite.Binder = new BtnKeyBinder();

			try
			{
				binaryWrite.Serialize(writerFileStream, addresses);
			}
			catch (SerializationException e)
			{
				Console.WriteLine("Failed to serialize. Reason: " + e.Message);   
				throw;
			}
			finally
			{
				writerFileStream.Position = 0;
				DefaultKey obj = (DefaultKey)binaryWrite.Deserialize(writerFileStream);
				writerFileStream.Close();
			}
		}

		//파일로부터 인스턴스를 읽어옵니다.
		private static void Deserialize()
		{
			BtnKey addresses = null;
			// Open the file containing the data that you want to deserialize.
			FileStream fs = new FileStream("DataFile.dat", FileMode.Open);
			try
			{
				BinaryFormatter formatter = new BinaryFormatter();
				formatter.Binder = new BtnKeyBinder();

				object obj = formatter.Deserialize(fs);

				if (obj is BtnKey)
				{
					addresses = obj as BtnKey;
				}

				if (obj is DefaultKey)
				{
					addresses = obj as BtnKey;
				}

				addresses = (BtnKey)formatter.Deserialize(fs);

			}
			catch (SerializationException e)
			{
				Console.WriteLine("Failed to deserialize. Reason: " + e.Message);
				throw;
			}
			finally
			{
				// The stream is closed whether reading succeeded or threw.
				fs.Close();
			}

		}

		/// <summary>
		/// Tries the four subclasses in a fixed order and returns the first whose FuncTypes holds
		/// the byte, or null if none does. For example, 0x34 misses DefaultKey (0x00), KeyboardKey
		/// (0x10) and MacroKey (0x20), then matches MultimediaKey, whose GetName gives "PLAYPAUSE".
		/// 0x15 returns null.
		/// </summary>
		public static BtnKey GetDeriveObj(byte _fun)
		{
			BtnKey obj = null;

			Array values = Enum.GetValues(typeof(DefaultKey.FuncTypes));
			obj = IsFuncInClass(typeof(DefaultKey).FullName, values, _fun);

			if (obj == null)
			{
				values = Enum.GetValues(typeof(KeyboardKey.FuncTypes));
				obj = IsFuncInClass(typeof(KeyboardKey).FullName, values, _fun);
			}

			if (obj == null)
			{
				values = Enum.GetValues(typeof(MacroKey.FuncTypes));
				obj = IsFuncInClass(typeof(MacroKey).FullName, values, _fun);
			}
			if (obj == null)
			{
				values = Enum.GetValues(typeof(MultimediaKey.FuncTypes));
				obj = IsFuncInClass(typeof(MultimediaKey).FullName, values, _fun);
			}

			return obj;
		}

		/// <summary>
		/// Type.GetType with a name that is not assembly-qualified searches the calling assembly,
		/// which holds these classes. The new instance gets the matched byte as its func.
		/// </summary>
		private static BtnKey IsFuncInClass(string className, Array values, byte _fun)
		{
			BtnKey obj = null;
			foreach (var v in values)
			{
				byte f = Convert.ToByte(v);

				if (_fun == f)
				{
					Type type = System.Type.GetType(className);
					obj = (BtnKey)Activator.CreateInstance(type);
					obj.func = _fun;
					break;
				}
			}

			return obj;
		}
	}

	[Serializable()]
	public class DefaultKey : BtnKey
	{
		public enum FuncTypes
		{
			NoValue = 0x00,
		}

		public DefaultKey()
		{
			func = 0x00;
		}

		public override string GetName()
		{
			return "DEFAULT";
		}
	}

	[Serializable()]
	public class KeyboardKey : BtnKey
	{
		public enum FuncTypes
		{
			NoValue = 0x10,
		}

		/// <summary>
		/// The keyboard key assigned to this button.
		/// </summary>
		public Keys map { get; set; }
		public string KeyassignName = "";

		public KeyboardKey()
		{
			func = 0x10;
		}

		public KeyboardKey(Keys key)
		{
			map = key;
			func = 0x10;
		}

		public override string GetName()
		{
			return "KEYBOARD_FUNCTION";
		}
	}

	[Serializable()]
	public class MacroKey : BtnKey
	{
		public enum FuncTypes
		{
			NoValue = 0x20,
		}

		public int iID = 0;
		public string macroName = "";

		public MacroKey()
		{
			func = 0x20;
		}

		public override string GetName()
		{
			return "MACRO";
		}

	}
	[Serializable()]
	public class MultimediaKey : BtnKey
	{
		public enum FuncTypes
		{
			NoValue = 0x30,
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
			func = 0x30;
		}

		/// <summary>
		/// Any value without a name of its own, including 0x30, resets func to 0x30 as a side
		/// effect.
		/// </summary>
		public override string GetName()
		{
			FuncTypes m_Key = (FuncTypes)func;

			if (m_Key == FuncTypes.VolumeUp)
				return "VOLUME_UP";
			else if (m_Key == FuncTypes.VolumeDown)
				return "VOLUME_DOWN";
			else if (m_Key == FuncTypes.VolumeMute)
				return "MUTE_VOLUME";
			else if (m_Key == FuncTypes.PlayPause)
				return "PLAYPAUSE";
			else if (m_Key == FuncTypes.PreviosTrack)
				return "PREVIOUS";
			else if (m_Key == FuncTypes.NextTrack)
				return "NEXT";
			else if (m_Key == FuncTypes.Stop)
				return "STOP";
			else
			{
				func = 0x30;
				return "MULTIMEDIA";
			}

		}
	}

	public class CommonData
	{
		public enum EffectModeKind
		{
			Static = 0x01,
			Breathing = 0x02,
			Neon = 0x08,
		}

		public enum EffectColorType
		{
			OneColor = 0x00,
			Rainbow = 0x01,
		}

		private XmlDocument rootXml = new XmlDocument();
		private bool bwelcome = false;

		public EffectModeKind effMode;
		public EffectColorType effColorType;
		public UInt16 cycleTime;
		public Color color = new Color();
		public int iBrightness;
		public int iTempo;
		private String FullFilePathName;
		public bool bSync = false;
		/// <summary>
		/// Writes use.ini only when the value actually changes.
		/// </summary>
		public bool bWelcome
		{
			get { return bwelcome; }
			set
			{
				if (bwelcome != value)
				{
					bwelcome = value;
					Save();
				}
			}
		}

		/// <summary>
		/// On a first run it builds an empty USE document with an XML declaration placed before the
		/// root, fills in defaults and saves. Either way, Load then reads the values back from the
		/// file.
		/// </summary>
		public CommonData()
		{
			FullFilePathName = Commdefines.AppFolder + "use.ini";
			if (File.Exists(FullFilePathName))
				rootXml.Load(FullFilePathName);
			else
			{
				rootXml.RemoveAll();
				XmlElement els = rootXml.CreateElement("USE");
				rootXml.AppendChild(els);
				XmlDeclaration xdc = rootXml.CreateXmlDeclaration("1.0", "UTF-8", "yes");
				rootXml.InsertBefore(xdc, els);
				Verify(true);
				Save();
			}
			Load();
		}
		public void Load()
		{
			// Reloads from disk, so changes held only in memory since the last Save are lost.
			rootXml.Load(FullFilePathName);
			XmlElement cDevice = (XmlElement)rootXml.SelectSingleNode("USE");
			if (cDevice != null)
			{
				XmlNode cNode = (XmlNode)cDevice;

				bSync = PublicObj.GetXmlChildNodeValueBool(cNode, "Sync");
				
				effMode = (EffectModeKind)PublicObj.GetXmlChildNodeValueInt(cNode, "EffectModeKind");
				effColorType = (EffectColorType)PublicObj.GetXmlChildNodeValueInt(cNode, "EffectColorType");
				cycleTime = (UInt16)PublicObj.GetXmlChildNodeValueInt(cNode, "CycleTime");
				// Stored as a Win32 COLORREF with red in the low byte. The default red (255,0,0)
				// is stored as 255.
				color = ColorTranslator.FromWin32(PublicObj.GetXmlChildNodeValueInt(cNode, "Color"));
				iBrightness = PublicObj.GetXmlChildNodeValueInt(cNode, "Brightness");
				iTempo = PublicObj.GetXmlChildNodeValueInt(cNode, "Tempo");
				bwelcome = PublicObj.GetXmlChildNodeValueBool(cNode, "Welcome");
			}
		}
		/// <summary>
		/// Writes every field into the document, then saves the whole file.
		/// </summary>
		public void Save()
		{
			XmlElement cDevice = (XmlElement)rootXml.SelectSingleNode("USE");
			if (cDevice != null)
			{
				XmlNode cNode = (XmlNode)cDevice;

				PublicObj.SetDataNode(cNode, "Sync", bSync.ToString(), rootXml);
				
				// LIGHTING_SETTIG
				PublicObj.SetDataNode(cNode, "EffectModeKind", ((int)effMode).ToString(), rootXml);
				PublicObj.SetDataNode(cNode, "EffectColorType", ((int)effColorType).ToString(), rootXml);
				PublicObj.SetDataNode(cNode, "CycleTime", cycleTime.ToString(), rootXml);
				PublicObj.SetDataNode(cNode, "Color", ColorTranslator.ToWin32(color).ToString(), rootXml);
				PublicObj.SetDataNode(cNode, "Brightness", iBrightness.ToString(), rootXml);
				PublicObj.SetDataNode(cNode, "Tempo", iTempo.ToString(), rootXml);
				PublicObj.SetDataNode(cNode, "Welcome", bwelcome.ToString(), rootXml);
			}

			rootXml.Save(FullFilePathName);
		}

		/// <summary>
		/// Only a true argument changes anything. cycleTime and bSync keep their current values,
		/// which are 0 and false on a first run.
		/// </summary>
		public void Verify(bool bInit)
		{ 
			if(bInit)
			{
				effMode = EffectModeKind.Static;
				effColorType = EffectColorType.OneColor;
				color = Color.FromArgb(255, 0, 0);
				iBrightness = 100;
				iTempo = 5;
				bwelcome = false;
			}
		}
	}
}
