/*
 * Manages profile files on top of FileManage and keeps UseData's profile slots in step: each add,
 * copy or import puts the new name into the first empty slot and saves use.ini. New files come
 * from a callback that builds a ProfileData, whose constructor writes a default profile. Renames
 * keep names unique and move the current-profile name. Export and import carry a profile's XML
 * together with its folder of macro files.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;

namespace App.Struct
{
    public class ProfileManage : FileManage
    {
        public UseData useData; 

        /// <summary>
        /// UseData.FileList is set to this manager's own fileList reference, so both objects read
        /// and change the same list.
        /// </summary>
        public ProfileManage(UseData usedata)
        {
            OnCreateFile = new CallBackCreateFile(OnCreateProfile);
            DefaultName = "Profile";
            useData = usedata;
            useData.FileList = fileList;
            FilePath = usedata.ProfilePath;
        }

        /// <summary>
        /// The ProfileData is built only for its constructor, which writes the default profile to
        /// the given path; the object itself is not kept.
        /// </summary>
        private void OnCreateProfile(int iIndex, string name)
        {
            new ProfileData(iIndex, name);
        }

        /// <summary>
        /// TotalProfileName hands out a copy, so the name goes into the copy's first empty slot and
        /// the whole array is written back with SetTotalProfileName, which saves use.ini. When
        /// every slot is taken the file still exists but no slot holds its name.
        /// </summary>
        public string AddFiles()
        {
            string newName = base.AddFiles();  

            string[] totalName = useData.TotalProfileName;
            for (int i = 0; i < Commdefines.PROFILE_NUM; i++ )
            {
                if (totalName[i] == null || totalName[i] == "")
                {
                    totalName[i] = newName;
                    break;
                }
            }

            useData.SetTotalProfileName(totalName);


            return newName;
        }
        /// <summary>
        /// Deletion is refused, returning -1, while the list holds PROFILE_MIN_NUM files or fewer.
        /// The slot in TotalProfileName is not cleared here; UseData.Load drops names whose .xml
        /// file is gone.
        /// </summary>
        public override int DelFile(string name)
        {
            int iIndex = -1;
            if (fileList.Count > Commdefines.PROFILE_MIN_NUM)
            {
                iIndex = base.DelFile(name);              
            }
            return iIndex;
        }

        public string CopyFile(string strName)
        {
            string newName = Copy(strName);

            string[] totalName = useData.TotalProfileName;
            for (int i = 0; i < Commdefines.PROFILE_NUM; i++)
            {
                if (totalName[i] == null || totalName[i] == "")
                {
                    totalName[i] = newName;
                    break;
                }
            }

            useData.SetTotalProfileName(totalName);

            return newName;
        }
        public override string RenameFile(string oldName, string newName)
        {
            int iIndex = -1;
            // A new name equal to the old one ignoring case skips GetNewName, so changing only the
            // case, e.g. game to Game, is not turned into Game(1) by the old entry itself. An
            // unknown oldName returns newName unchanged.
            if (fileList.Contains(oldName))
            {
                iIndex = fileList.IndexOf(oldName);

                //for same name
                if (String.Compare(oldName, newName, true) != 0)
                    newName = GetNewName(newName);

                newName = base.RenameFile(oldName, newName);

                // The current profile stays current under its new name.
                if (useData.CurProfileName == oldName)
                    useData.CurProfileName = newName;
            }

            return newName;
        }
        /// <summary>
        /// Appends the first free counter in parentheses: with Game and Game(1) listed, Game gives
        /// Game(2). ArrayList.Contains compares exactly, so the check is case-sensitive.
        /// </summary>
        public string GetNewName(string name)
        {
            string newname = name;
            if (fileList.Contains(name))
            {
                int i = 1;
                while (true)
                {
                    newname = string.Format("{0}({1})", name, i++);
                    if (!fileList.Contains(newname))
                    {
                        break;
                    }
                }
            }

            return newname;
        }

        /// <summary>
        /// Nothing is read without a profile path. After the base scan, an empty list gets three
        /// new default profiles, each also placed into a slot by AddFiles.
        /// </summary>
        public override void GetFiles()
        {
            if (FilePath == null || !(FilePath.Length > 0))
                return;

            base.GetFiles();

            int count = useData.FileList.Count;
            if (!(count > 0))
            {
                AddFiles();
                AddFiles();
                AddFiles();
            }
        }

        /// <summary>
        /// The name picked in the dialog is used as a folder, not a file. It receives
        /// exportName.xml and a Macros subfolder holding the files from the profile's macro folder
        /// under IniPath. Paths are joined by plain concatenation, so FilePath and IniPath must end
        /// with a separator. Returns the chosen path, or an empty string on cancel.
        /// </summary>
        public string ExportFile(string exportName)
        {
            SaveFileDialog saveFileDlg = new SaveFileDialog();
            String sFolder = System.Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            saveFileDlg.InitialDirectory = sFolder;
            saveFileDlg.FileName = exportName;
            string strFilter = string.Format("All files (*.*)|*.*", defaultName);
            saveFileDlg.Filter = strFilter;
            saveFileDlg.FilterIndex = 1;
            saveFileDlg.RestoreDirectory = true;

            if (saveFileDlg.ShowDialog() == DialogResult.OK)
            {
                //Profile save dir
                string profDir = saveFileDlg.FileName;
                Directory.CreateDirectory(profDir);
                string curProfilePath = FilePath + exportName + ".xml";
                File.Copy(curProfilePath, saveFileDlg.FileName + "\\" + exportName + ".xml", true);

                //Macro save dir
                string macroDir = profDir + "\\Macros\\";
                Directory.CreateDirectory(macroDir);
                string curMacroPath = Commdefines.IniPath + "Macros\\" + exportName;
                if (Directory.Exists(curMacroPath))
                {
                    string[] files = Directory.GetFiles(curMacroPath);
                    foreach (string file in files)
                    {
                        string name = Path.GetFileName(file);
                        string path = macroDir + name;
                        File.Copy(file, path, true);
                    }
                }

                return saveFileDlg.FileName;
            }


            return "";
        }

        public string ImportFile()
        {
            string importName = "";
            OpenFileDialog openFileDlg = new OpenFileDialog();
            String sFolder = System.Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            openFileDlg.InitialDirectory = sFolder;
            // With defaultName Profile this gives Profile files (*.xml)|*.xml.
            string strFilter = string.Format("{1} files (*{0})|*{0}", ".xml", defaultName);
            openFileDlg.Filter = strFilter;
            openFileDlg.FilterIndex = 1;
            openFileDlg.RestoreDirectory = true;

            if (openFileDlg.ShowDialog() == DialogResult.OK)
            {
                //Profile load dir
                string profDir = Path.GetDirectoryName(openFileDlg.FileName);
                importName = Path.GetFileNameWithoutExtension(openFileDlg.FileName);

                FileManage mgr = ProfilePanel.m_profileManage;
                // The name is made unique before copying, since File.Copy without overwrite throws
                // IOException when the target exists.
                importName = mgr.GetNewFileName(importName);
                string curProfilePath = FilePath + importName + ".xml";
                File.Copy(openFileDlg.FileName, curProfilePath);

                fileList.Insert(fileList.Count, importName);
                string[] totalName = useData.TotalProfileName;
                for (int i = 0; i < Commdefines.PROFILE_NUM; i++)
                {
                    if (totalName[i] == null || totalName[i] == "")
                    {
                        totalName[i] = importName;
                        break;
                    }
                }

                useData.SetTotalProfileName(totalName);

                //Macro load dir
                string macroDir = profDir + "\\Macros\\";
                string destPath = Commdefines.IniPath + "Macros\\" + importName;                
                // Macros come from a Macros folder beside the chosen file, the layout ExportFile
                // writes, and are copied into IniPath\Macros\importName, overwriting files of the
                // same name.
                if (Directory.Exists(macroDir))
                {
                    Directory.CreateDirectory(destPath);
                    string[] files = Directory.GetFiles(macroDir);
                    foreach (string file in files)
                    {
                        string name = Path.GetFileName(file);
                        string path = destPath + "\\" + name;
                        File.Copy(file, path, true);
                    }
                }
            }

            return importName;
        }

        /// <summary>
        /// Renames a macro folder under MacroPath only when a subfolder named oldName exists; any
        /// exception from Directory.Move, such as one for an existing target, is swallowed and the
        /// folder stays as it was.
        /// </summary>
        public void RenameMacroDir(string oldName, string newName)
        {
            string MacroDir = Commdefines.MacroPath;
            //Macro load dir        
            string[] directories = Directory.GetDirectories(MacroDir);
            ArrayList list = new ArrayList();

            int i = 0;
            string name;
            foreach (string dir in directories)
            {
                name = Path.GetFileName(dir);
                list.Insert(i++, name);
            }

            if (list.Contains(oldName))
            {
                string oldstring = MacroDir + oldName;
                string newstring = MacroDir + newName;
                try
                {
                    Directory.Move(oldstring, newstring);
                }
                catch (Exception)
                {
                }  
            }
            
        }
    }
}
