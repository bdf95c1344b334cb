/*
 * FileManage keeps an in-memory list of base names (no folder, no extension) for the files of one
 * extension in one folder, and does create, copy, import, export, delete and rename on disk while
 * keeping that list in step. Assigning a different FilePath, DefaultName or FileExtension rescans
 * the folder through GetFiles, which creates the folder if needed and refills the list in
 * AlphanumComparatorFast order. Full paths are built as FilePath + name + FileExtension with no
 * separator added, so FilePath must end with one. GetNewFileName and IsContains give a name that
 * is free in the list, ignoring case, by appending "(n)". AddFiles writes no file itself; it
 * passes the path to OnCreateFile.
 */
using System;
using System.Diagnostics;
using System.Collections;
using System.Windows.Forms;
using System.IO;

namespace App.Struct {
    /// <summary>
    /// ファイルの管理を行うクラス
    /// </summary>
    public class FileManage {
        /// <summary>
        /// Prefix joined directly to each name; while it is null or empty, GetFiles does nothing
        /// and the list is left as it is.
        /// </summary>
        private string filePath = "";      // Fileのある場所
        /// <summary>
        /// Base for names made by AddFiles and the label in the dialog filters; GetFiles does not
        /// filter by it.
        /// </summary>
        protected string defaultName = "";  // ファイル名の共通部分
        /// <summary>
        /// Includes the dot; used both as the search pattern suffix in GetFiles and as the suffix
        /// of every built path.
        /// </summary>
        private string fileExtension = ".xml";  // ファイルの拡張子

        /// <summary>
        /// form -> parameter
        /// </summary>
        public delegate void CallBackCreateFile ( int iIndex, string fileName );
        /// <summary>
        /// Contains and IndexOf on this list compare exactly, while IsContains ignores case.
        /// </summary>
        public ArrayList fileList = new ArrayList ();   // ファイル名のリスト
        /// <summary>
        /// When this is null, AddFiles only lists the new name and no file is created.
        /// </summary>
        public CallBackCreateFile OnCreateFile = null;  // ファイルを作ったときに起動されるコールバック

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FileManage () {
        }

        /// <summary>
        /// 作業Fileの指定
        /// </summary>
        public string FilePath {
            get {
                return filePath;
            }
            set {
                // Assigning the same value does not rescan, so list entries made since the last
                // scan stay.
                if (filePath != value) {
                    filePath = value;
                    GetFiles ();
                }
            }
        }

        /// <summary>
        /// 作業Fileの共通部分を指定
        /// </summary>
        public string DefaultName {
            get {
                return defaultName;
            }
            set {
                if (defaultName != value) {
                    // The rescan result depends only on the folder and extension, so it changes
                    // only if the folder contents changed.
                    defaultName = value;
                    GetFiles ();
                }
            }
        }

        /// <summary>
        /// 作業Fileの拡張子を指定
        /// </summary>
        public string FileExtension {
            get {
                return fileExtension;
            }
            set {
                if (fileExtension != value) {
                    // The new extension becomes the pattern of the rescan, so the list then shows
                    // only files with it.
                    fileExtension = value;
                    GetFiles ();
                }
            }
        }

        /// <summary>
        /// Fileの追加
        /// </summary>
        /// <returns>追加したfileの名前</returns>
        virtual public string AddFiles () {
            // ファイル名
            int iCount = fileList.Count;
            // Example: with three names listed and defaultName "rec", the candidate is "rec4".
            string fileName = string.Format ( "{0}{1}", defaultName, iCount + 1 );  // one record Fileの名前の初期値
            // This check is exact in case; on a clash the else branch asks GetNewFileName, giving
            // e.g. "rec4(1)".
            if ( fileList.Contains ( fileName ) == false ) {
                // Inserting at Count appends, so iCount is the new entry's index handed to the
                // callback.
                fileList.Insert ( iCount, fileName );            // ファイル名のリストへ追加
                string newFile = FilePath + fileName + FileExtension;
                if ( OnCreateFile != null )
                    OnCreateFile ( iCount, newFile );       // newしてFilexpを作って貰う。
            }
            else {
                fileName = GetNewFileName ( fileName );
                fileList.Insert ( fileList.Count, fileName );    // ファイル名のリストへ追加
                string newFile = FilePath + fileName + FileExtension;
                // In both branches the callback receives iCount, the position where the name was
                // appended.
                if ( OnCreateFile != null )
                    OnCreateFile ( iCount, newFile );
            }

            return fileName;
        }
        /// <summary>
        /// ファイルのコピー
        /// </summary>
        /// <param name="name">コピー元のファイルの名前</param>
        /// <returns>追加したfileの名前</returns>
        public string Copy ( string name ) {
            // コピー元
            string orgFileName = FilePath + name + FileExtension;
            // コピー先
            int iCount = fileList.Count;
            // Example: copying "a" while "a" is listed gives "a(1)".
            string newName = GetNewFileName ( name );
            string newFileName = FilePath + newName + FileExtension;
            // コピー
            System.IO.File.Copy ( orgFileName, newFileName );
            // The name is listed only after File.Copy returns; Copy without the overwrite flag
            // throws if the target already exists on disk, leaving the list unchanged.
            fileList.Insert ( iCount, newName );    // ファイル名のリストへ追加

            Debug.Assert ( newName.Length > 0 );
            return newName;
        }

        /// <summary>
        /// ファイルのimport
        /// </summary>
        /// <returns>追加したfileの名前</returns>
        public string ImportFile () {
            string fileName = "";

            OpenFileDialog dlg = new OpenFileDialog ();
            // デスクトップを指定
            string path = Environment.GetFolderPath ( Environment.SpecialFolder.DesktopDirectory );
            dlg.InitialDirectory = path;
            // Example: with ".xml" and "rec" the filter is "rec files (*.xml)|*.xml"; {1} is used
            // first.
            string filter = string.Format ( "{1} files (*{0})|*{0}", FileExtension, DefaultName );
            dlg.Filter = filter;
            dlg.FilterIndex = 1;
            dlg.RestoreDirectory = true;

            // On cancel the empty fileName is returned and nothing is copied or listed.
            if ( dlg.ShowDialog () == DialogResult.OK ) {
                fileName = Path.GetFileNameWithoutExtension ( dlg.FileName );
                // A listed name of the picked file gets a "(n)" suffix, so an import does not take
                // a listed name.
                fileName = GetNewFileName ( fileName );
                // copy
                string newName = FilePath + fileName + FileExtension;
                System.IO.File.Copy ( dlg.FileName, newName );
                fileList.Insert ( fileList.Count, fileName );    // ファイル名のリストへ追加
            }

            return fileName;
        }

        /// <summary>
        /// ファイルのexport
        /// </summary>
        public string ExportFile ( string exportName ) {
            SaveFileDialog sdlg = new SaveFileDialog ();
            string path = Environment.GetFolderPath ( Environment.SpecialFolder.DesktopDirectory );
            sdlg.InitialDirectory = path;
            // Prefills the base name; the path the user picks becomes the copy target.
            sdlg.FileName = exportName;
            string filter = string.Format ( "{1} files (*{0})|*{0}", FileExtension, DefaultName );
            sdlg.Filter = filter;
            sdlg.FilterIndex = 1;
            sdlg.RestoreDirectory = true;

            if ( sdlg.ShowDialog () == DialogResult.OK ) {
                string orgName = FilePath + exportName + FileExtension;
                // The third argument allows an existing destination file to be overwritten.
                System.IO.File.Copy ( orgName, sdlg.FileName, true );
                return sdlg.FileName;
            }

            // An empty string tells the caller the dialog was cancelled.
            return "";
        }

        /// <summary>
        /// 似た名前を除いた新しい名前を得る
        /// </summary>
        /// <param name="name">希望する名前</param>
        /// <returns>似た名前を除いた新しい名前</returns>
        public string GetNewFileName ( string name ) {
            string newName = name;
            if ( IsContains ( newName ) ) {
                // The counter starts at 1 and each try appends to the original name, so with "a"
                // and "a(1)" listed the result is "a(2)", not "a(1)(1)".
                for ( int iCount = 1; ; ) {
                    newName = string.Format ( "{0}({1})", name, iCount++ );
                    if ( IsContains ( newName ) == false ) {
                        break;
                    }
                } // for
            } // if
            return newName;
        }   // GetNewFileName

        /// <summary>
        /// 指定した名前に沿った名前がないか調べる。大文小文字は無視
        /// </summary>
        /// <returns>true:同じ名前あり false:同じ名前はない</returns>
        public bool IsContains ( string newName ) {
            foreach ( string fileName in fileList ) {
                // The third argument makes the compare ignore case, so "Rec1" matches "rec1".
                if ( string.Compare ( fileName, newName, true ) == 0 )     // 大文小文字は無視
                    return true;
            }
            return false;
        }

        /// <summary>
        /// FileのPathを返す
        /// </summary>
        /// <param name="name">名前</param>
        /// <returns>Pathを含む名前</returns>
        public string GetNamePath ( string name ) {
            string path = "";
            // An empty string is returned for a name not in the list, and no path is built for it.
            if ( IsContains ( name ) )
                path = FilePath + name + FileExtension;
            return path;
        }

        /// <summary>
        /// Fileの削除
        /// </summary>
        /// <param name="name">削除するファイルの名前</param>
        /// <returns>削除したあとに残ったファイルの名前のつたfileList内のIndex</returns>
        virtual public int DelFile ( string name ) {
            int delIndex = -1;
            if ( fileList.Contains ( name ) ) {
                delIndex = fileList.IndexOf ( name );
                fileList.RemoveAt ( delIndex );
                // Example: deleting "c" from [a, b, c] leaves index 2 past the end, so 1 ("b") is
                // returned; deleting the only entry returns -1.
                if ( !( delIndex < fileList.Count ) )    delIndex = fileList.Count - 1;
                string fileName = FilePath + name + FileExtension;
                // The name leaves the list before the file is deleted, so if File.Delete throws
                // the list no longer shows it.
                System.IO.File.Delete ( fileName );
            }
            else {
                // A name not listed with exact case lands here and -1 is returned.
                MessageBox.Show ( "File is not found." );
            }
            return delIndex;
        } // DelFile

        /// <summary>
        /// ファイルの名前を変える
        /// </summary>
        /// <param name="oldName">変更前の名前</param>
        /// <param name="newName">変更後の名前</param>
        /// <returns>似た名前を除いた新しい名前</returns>
        virtual public string RenameFile ( string oldName, string newName ) {
            int index = -1;
            if ( fileList.Contains ( oldName ) ) {
                index = fileList.IndexOf ( oldName );
                // 自分自身以外なら違う名前する。
                if ( string.Compare ( oldName, newName, true ) != 0 )
                    newName = GetNewFileName ( newName );
                string orgFile = FilePath + oldName + FileExtension;
                string newFile = FilePath + newName + FileExtension;
                // Move throws if the target file exists on disk.
                System.IO.File.Move ( orgFile, newFile );
                // The list entry is replaced after File.Move, so if the move throws, the list
                // keeps the old name.
                fileList[index] = newName;
                // ArrayList.Sort uses the default string order, not AlphanumComparatorFast, so
                // "rec10" sorts before "rec2" here though GetFiles puts it after.
                fileList.Sort ();
            }
            else {
                MessageBox.Show ( "File is not found." );
            }
            // The returned name may carry a "(n)" suffix; when oldName is not listed it comes back
            // unchanged.
            return newName;
        }

        /// <summary>
        /// 指定したファイルの名前を調べる
        /// </summary>
        /// <param name="iIndex">てきとうなファイルの指定</param>
        /// <returns>名前</returns>
        public string GetNameByIndex ( int iIndex ) {
            Debug.Assert ( iIndex >= 0 );
            string name = "";
            if ( fileList.Count > 0 ) {
                // An index past the end gives the last name; an empty list gives "".
                if ( fileList.Count > iIndex )
                    name = (string)fileList[iIndex];
                else
                    name = (string)fileList[fileList.Count - 1];
            }
            return name;
        }

        /// <summary>
        /// ファイルリストの作成。サブフォルダは作りません。ファイルは名前の通りに並べます。
        /// </summary>
        virtual public void GetFiles () {
            if ( filePath == null || filePath.Length <= 0 )
                return;
            string path = FilePath;
            if ( System.IO.Directory.Exists ( path ) == false ) {
                // Creating the folder lets later copies and moves into FilePath find it.
                System.IO.Directory.CreateDirectory ( path );
            }

            string extension = string.Format ( "*{0}", fileExtension );
            // The pattern is "*" + extension, e.g. "*.xml", searched in the folder only.
            string[] getFiles = System.IO.Directory.GetFiles ( path, extension, System.IO.SearchOption.TopDirectoryOnly );
            // All paths share the folder, so order follows the names: "rec2" before "rec10".
            System.Array.Sort ( getFiles, new AlphanumComparatorFast () );
            // The list is cleared only after the scan succeeded, so a throw above keeps the old
            // list.
            fileList.Clear ();
            int iCount = 0;
            foreach ( string name in getFiles ) {
                string fileName = Path.GetFileNameWithoutExtension ( name );
                fileList.Insert ( iCount, fileName );
                ++iCount;
            }
        }   // GetFiles
            /// <summary>
            /// 英数文字列(機種名_1とか)をアルファベットと数字が交互に現れる部分を
            /// 数字と文字に分割し、後に数字の大小で比較する。
            /// </summary>
        public class AlphanumComparatorFast : IComparer {
            /// <summary>
            /// A null or non-string on either side makes the pair compare as equal.
            /// </summary>
            public int Compare ( object x, object y ) {
                string s1 = x as string;
                if ( s1 == null ) {
                    return 0;
                }
                string s2 = y as string;
                if ( s2 == null ) {
                    return 0;
                }

                int len1 = s1.Length;
                int len2 = s2.Length;
                int marker1 = 0;
                int marker2 = 0;

                // Walk through two the strings with two markers.
                while ( marker1 < len1 && marker2 < len2 ) {
                    char ch1 = s1[marker1];
                    char ch2 = s2[marker2];

                    // Some buffers we can build up characters in for each chunk.
                    char[] space1 = new char[len1];
                    int loc1 = 0;
                    char[] space2 = new char[len2];
                    int loc2 = 0;

                    // Walk through all following characters that are digits or
                    // characters in BOTH strings starting at the appropriate marker.
                    // Collect char arrays.
                    do {
                        space1[loc1++] = ch1;
                        marker1++;

                        if ( marker1 < len1 ) {
                            ch1 = s1[marker1];
                        }
                        else {
                            break;
                        }
                    } while ( char.IsDigit ( ch1 ) == char.IsDigit ( space1[0] ) );

                    do {
                        space2[loc2++] = ch2;
                        marker2++;

                        if ( marker2 < len2 ) {
                            ch2 = s2[marker2];
                        }
                        else {
                            break;
                        }
                    } while ( char.IsDigit ( ch2 ) == char.IsDigit ( space2[0] ) );

                    // If we have collected numbers, compare them numerically.
                    // Otherwise, if we have strings, compare them alphabetically.
                    string str1 = new string ( space1 );
                    string str2 = new string ( space2 );

                    int result;

                    // Numeric comparison is used only when both chunks are digits. A digit chunk
                    // against a letter chunk is compared as text. Digit runs of any length or
                    // script compare by value: the one with more digits, leading zeros aside, is
                    // larger, else the first differing digit decides.
                    if ( char.IsDigit ( space1[0] ) && char.IsDigit ( space2[0] ) ) {
                        // Only the first loc1 converted characters are kept. Example: "007"
                        // against "12" trims to "7" and "12"; 1 digit is fewer than 2, so "007" is
                        // smaller.
                        string thisNumericChunk = new string ( Array.ConvertAll ( space1, c => (char)( '0' + (int)char.GetNumericValue ( c ) ) ), 0, loc1 ).TrimStart ( '0' );
                        string thatNumericChunk = new string ( Array.ConvertAll ( space2, c => (char)( '0' + (int)char.GetNumericValue ( c ) ) ), 0, loc2 ).TrimStart ( '0' );
                        result = thisNumericChunk.Length != thatNumericChunk.Length ? thisNumericChunk.Length.CompareTo ( thatNumericChunk.Length ) : string.CompareOrdinal ( thisNumericChunk, thatNumericChunk );
                    }
                    else {
                        result = str1.CompareTo ( str2 );
                    }

                    // The first pair of chunks that differ decides the order.
                    if ( result != 0 ) {
                        return result;
                    }
                }
                // Reached when one string ran out with all chunks equal: "rec" sorts before
                // "rec1", and "rec1" before "rec01", since their numbers are equal.
                return len1 - len2;
            }
        }

    } // FileManage
}
