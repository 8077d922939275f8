using System;
using System.Globalization;
using System.IO;

using Solbenex.Components.Common;

namespace Solbenex.PersistentMediaLibrary {
    /// <summary>
    /// Keeps a limited number of timestamped copies of a playlist file, removing the oldest one
    /// before each new copy is added.
    /// </summary>
    public static class ITunesBackupHelper {
    	private static readonly object backupLock=new object();
    	private static readonly int maxFileCount = 5;
		
    	/// <summary>
        /// Takes the current m3u file and renames it to preserve the change date.
        /// </summary>
        public static void RenameM3UFile(string backupFilePath) {
        	// All renames go through one lock, so concurrent calls cannot count the same copies or
        	// build the same timestamped name at once.
        	lock(backupLock) {
                if(File.Exists(backupFilePath)) {
                    string outputDir=Path.GetDirectoryName(backupFilePath);
                    string extension=Path.GetExtension(backupFilePath);
                    string filename=Path.GetFileNameWithoutExtension(backupFilePath);
                    // The timestamp is yyyyMMddHHmmssfff, e.g. "Mix.m3u" at 14:03:09.042 on 5
                    // March 2024 becomes "Mix20240305140309042.m3u". Each part reads DateTime.Now
                    // separately, so the parts can come from different instants.
                    string destPath=Path.Combine(outputDir,filename + DateTime.Now.Year.ToString("0000",CultureInfo.InvariantCulture) + DateTime.Now.Month.ToString("00",CultureInfo.InvariantCulture) + DateTime.Now.Day.ToString("00",CultureInfo.InvariantCulture) + DateTime.Now.Hour.ToString("00",CultureInfo.InvariantCulture) + DateTime.Now.Minute.ToString("00",CultureInfo.InvariantCulture) + DateTime.Now.Second.ToString("00",CultureInfo.InvariantCulture) + DateTime.Now.Millisecond.ToString("000",CultureInfo.InvariantCulture) + extension);
                    // The pattern filename*extension also matches the live file itself, so the
                    // count includes it. Only an exact count of maxFileCount triggers a deletion.
                    if (CountFiles(outputDir, filename, extension) == maxFileCount) {
                    	//get directory info
                    	DirectoryInfo di = new DirectoryInfo(outputDir);
                    	//get files (this gets all files with extension, filter based on filename)
                    	FileInfo[] fi = Array.FindAll(di.GetFiles(filename + "*" + extension), f => IsOwnFile(f.Name, filename, extension));
                    	if (fi.Length > 1) {
							// FileInfoCompare decides which entry sorts first, and that entry is
							// the one deleted.
							Array.Sort(fi,new FileInfoCompare());
							fi[0].Delete();
						}
                    }
                    //FileInfo.MoveTo works even when destination is on a different disk (unlike Directory.Move)
                    FileInfo fiToMove = new FileInfo(backupFilePath);
                    // The destination keeps the original directory and extension, so this copy
                    // also matches the filename*extension pattern in later counts.
                    fiToMove.MoveTo(destPath);
                }
 			}
        }
        
        /// <summary>
        /// Counts every file in dir whose name starts with filename and ends with ext, including
        /// unrelated files that share that prefix.
        /// </summary>
        private static int CountFiles(string dir, string filename, string ext) {
        	DirectoryInfo di=new DirectoryInfo(dir);
        	return di.GetFiles(filename+ "*" + ext).Length;
        }
        
        /// <summary>
        /// True when name is the playlist file itself or one of its timestamped copies.
        /// </summary>
        private static bool IsOwnFile(string name, string filename, string ext) {
        	if (name.Length < filename.Length + ext.Length || !name.StartsWith(filename, StringComparison.OrdinalIgnoreCase) || !name.EndsWith(ext, StringComparison.OrdinalIgnoreCase)) return false;
        	string stamp = name.Substring(filename.Length, name.Length - filename.Length - ext.Length);
        	if (stamp.Length == 0) return true;
        	if (stamp.Length != 17) return false;
        	foreach (char c in stamp) if (c < '0' || c > '9') return false;
        	return true;
        }
    }
}
