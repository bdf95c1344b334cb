/*
 * Constants for the FLX900 product name, profile file naming and array sizes. It also has helpers
 * that build the per-user settings folder under ApplicationData and its "Profiles" subfolder,
 * creating each folder when it is first accessed.
 */
using System;
using System.Windows.Forms;
using System.IO;

namespace Framewrok.Hid.Struct_FLX900
{
    public class StructDefine_FLX900
    {
        public const string PRODUCT_NAME = "FLX900";
        public const string PRODUCT_HID_NAME = "RALDARO Qontrol Panel_Hid";
        
        // ini path
        private const string INI_PATH = @"\QPAD Qontrol Panel\FLX900\";

        private const string PROFILE_DEF_PATH = @"Profiles\";

        public const string PROFILE_DEF_NAME = "Profile";
        public const string DEF_EXT_NAME = ".xml";

        /// <summary>
        /// Sets the size of the circle color arrays, while KEY_NUM sets the per-key arrays and
        /// PROFILE_NUM sets the profile name slots in UseData_FLX900.
        /// </summary>
        public const int COLOR_NUM = 8;

        public const int KEY_NUM = 2;
        
        public const int PROFILE_NUM = 1;
        
        /// <summary>
        /// Each read creates the folder if it is missing, so the returned path can be used at once.
        /// </summary>
        public static string IniPath
        {
            get
            {
                string path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);

                path += INI_PATH;

                CreatePath(path);

                return path;
            }
        }
        
        public static string ProfilePath
        {
            get
            {
                // The result is the settings folder with "Profiles\" appended, ending in a
                // separator so a file name can be added directly.
                return CreatePath(IniPath + PROFILE_DEF_PATH);
            }
        }
        
        /// <summary>
        /// Returns its argument unchanged, so calls can be chained; a failed creation shows a
        /// message box but still returns the path.
        /// </summary>
        public static string CreatePath(string path)
        {
            if (!Directory.Exists(path))
            {
                DirectoryInfo di = Directory.CreateDirectory(path);

                if (di.Exists)
                    Console.WriteLine("The directory was created successfully at {0}.", Directory.GetCreationTime(path));
                else
                    System.Windows.Forms.MessageBox.Show("Create Ini Path is Failed");
            }

            return path;
        }
    }
}
