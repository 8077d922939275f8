/*
 * Represents a directory on a mass-storage drive. It holds a canonical Windows path and a
 * drive-relative FullPath derived from it. Attribute, rename and delete calls each build a new
 * DirectoryInfo, so they always see the directory's current state. Children are found by joining
 * names onto the canonical path, and file lookups resolve the casing stored on disk.
 * GetStorageObjects chains the folder enumerator before the file enumerator. Storage builds an
 * MSCDevice for the path root on first use and reuses it afterwards.
 */
#region # using statements #

using System;
using System.Collections.Generic;
using System.IO;
using Solbenex.Components.Common;

#endregion

namespace Solbenex.Components.Device {

    #region # internal class MSCFolder #

    /// <summary>
    /// canonicalPath is the Windows path without trailing separators, except a root's own.
    /// FullPath is drive-root relative with forward slashes.
    /// </summary>
    internal class MSCFolder : IFolder {
		#region # fields #

		private string canonicalPath;
        private string fullPath;

        private MSCStorage storage;

        private bool disposed;

		#endregion

		#region # constructor + destructor #

		/// <summary>
		/// Does not check that the directory exists; GetFolderByFullPath performs that check before
		/// constructing.
		/// </summary>
		public MSCFolder(string fullPath) {
            SetCanonicalPath(fullPath);
		}

		~MSCFolder() {
            Dispose(false);
		}

		#endregion

		#region # private methods #

		#region # IFolder Members #

		public string Name {
            get {
                // Because trailing separators are stripped, "E:\Music\" yields "Music". A root
                // such as "E:\" yields an empty name.
                return Path.GetFileName(canonicalPath);
            }
            set {
                DirectoryInfo directoryInfo = GetDirectoryInfo();
                // A missing directory makes the rename a silent no-op. After MoveTo, the
                // DirectoryInfo reports the new location, and the canonical path is recomputed
                // from it.
                if (directoryInfo.Exists) {
                    directoryInfo.MoveTo(Path.Combine(Path.GetDirectoryName(directoryInfo.FullName), value));
                    SetCanonicalPath(directoryInfo.FullName);
                }
            }
        }

        public string FullPath {
            get {
                return fullPath;
            }
        }

        internal string CanonicalPath {
            get {
                return canonicalPath;
            }
        }

        /// <summary>
        /// Example: "E:\Music\Rock" has root "E:\" (3 characters), so fullPath becomes
        /// "/Music/Rock". The root itself gives "/".
        /// </summary>
        private void SetCanonicalPath(string value) {
            canonicalPath = NormalizePath(value);
            // The drive's root; for the folder standing in for a drive it is that folder (see DriveInfo).
            string driveLetter = DriveInfo.GetPathRoot(canonicalPath);
            //chop off the drive letter and the trailing slash and use forward slashes
            fullPath = "/" + canonicalPath.Substring(driveLetter.Length).Replace('\\', '/');
        }

        public bool Hidden {
            get {
                return AttributeIsPresent(FileAttributes.Hidden);
            }
            set {
                AttributeIsPresent(FileAttributes.Hidden, value);
            }
        }

        public bool ReadOnly {
            get {
                return AttributeIsPresent(FileAttributes.ReadOnly);
            }
            set {
                AttributeIsPresent(FileAttributes.ReadOnly, value);
            }
        }

        private bool AttributeIsPresent(FileAttributes attribute) {
            DirectoryInfo directoryInfo = GetDirectoryInfo();
            return (directoryInfo.Attributes & attribute) != 0;
        }

        private void AttributeIsPresent(FileAttributes attribute, bool present) {
            DirectoryInfo directoryInfo = GetDirectoryInfo();
            if (present) {
                directoryInfo.Attributes |= attribute;
            } else {
                directoryInfo.Attributes &= ~attribute;
            }
        }

        /// <summary>
        /// Built from the path root the first time it is read, then cached for the life of this
        /// object.
        /// </summary>
        public IStorage Storage {
            get {
                if (storage == null) {
                    // The drive's root; for the folder standing in for a drive it is that folder (see DriveInfo).
                    string driveLetter = DriveInfo.GetPathRoot(canonicalPath);
                    var driveInfo = DeviceInfo.TryGetDeviceInfo(driveLetter);
                    MSCDevice device = new MSCDevice(driveLetter, driveInfo);
                    storage = new MSCStorage(device);
                }
                return storage;
            }
        }

        public void Delete() {
            DirectoryInfo directoryInfo = GetDirectoryInfo();
            if (directoryInfo.Exists) {
                // Deletes recursively, including all contents. A directory that no longer exists
                // is skipped without error.
                directoryInfo.Delete(true);
            }
        }

        /// <summary>
        /// Subfolders and files are each exposed as IStorageObject, and the folders' enumerator
        /// comes first in the aggregate.
        /// </summary>
        public IEnumerable<IStorageObject> GetStorageObjects() {
            return new Enumerable<IStorageObject>(
                    new AggregateEnumerator<IStorageObject>(new IEnumerator<IStorageObject>[]{
                        new FactoryEnumerator<IStorageObject, IFolder>(GetFolders().GetEnumerator(), 
                            delegate(IFolder folder) { return folder; }),
                        new FactoryEnumerator<IStorageObject, IFile>(GetFiles().GetEnumerator(), 
                            delegate(IFile file) { return file; })}));
        }

        public IEnumerable<IFolder> GetFolders() {
            return new Enumerable<IFolder>(new MSCFolderEnumerator(this));
        }

		public IEnumerable<IFile> GetFiles() {
			return new Enumerable<IFile>(new MSCFileEnumerator(this));
		}

        public IEnumerable<IPlaylist> GetPlaylists() {
            return new Enumerable<IPlaylist>(new EmptyEnumerator<IPlaylist>());
        }

        /// <summary>
        /// Joins with "/" unless canonicalPath is a root ending in a separator. For example,
        /// "E:\Music" plus "a.mp3" gives "E:\Music/a.mp3", which Windows accepts, and "E:\" plus
        /// "a.mp3" gives "E:\a.mp3".
        /// </summary>
        private string GetFullStoragePath(string name) {
            string fullStoragePath = canonicalPath;
            if (!fullStoragePath.EndsWith("/") && !fullStoragePath.EndsWith("\\")) {
                fullStoragePath += "/";
            }
            return fullStoragePath + name;
        }

        /// <summary>
        /// Returns null when no directory with that name exists.
        /// </summary>
        public IFolder GetFolder(string folderName) {
            return GetFolderByFullPath(GetFullStoragePath(folderName));
        }

        public static IFolder GetFolderByFullPath(string fullPath) {
            IFolder folder = null;
            if (Directory.Exists(fullPath)) {
                folder = new MSCFolder(fullPath);
            }
            return folder;
        }

        public IFile GetFile(string fileName) {
            string fullFilePath = GetFullStoragePath(fileName);
            return GetFileByFullPath(fullFilePath);
        }

        /// <summary>
        /// Walks up to the root, then at each level asks the parent for children matching the name.
        /// It uses the name as stored, so "e:\music\rock" can become "e:\Music\Rock"; the root's
        /// own name is returned unchanged. Returns null if any level is not found.
        /// </summary>
        private static string GetProperDirectoryCapitalization(DirectoryInfo dirInfo) {
            DirectoryInfo parentDirInfo = dirInfo.Parent;
            if (null == parentDirInfo) {
                return dirInfo.Name;
            }
            string parentName = GetProperDirectoryCapitalization(parentDirInfo);
            if (parentName == null) {
                return null;
            }
            DirectoryInfo[] arrayDirs = parentDirInfo.GetDirectories(dirInfo.Name);
            if (null == arrayDirs || arrayDirs.Length == 0) {
                return null;
            }
            return Path.Combine(parentName, arrayDirs[0].Name);
        }

        /// <summary>
        /// Resolves the directory part first, then the file name within it. Returns null if either
        /// part is not found.
        /// </summary>
        private static string GetProperFilePathCapitalization(string filename) {
            var fileInfo = new FileInfo(filename);
            DirectoryInfo directoryInfo = fileInfo.Directory;
            string dirName = GetProperDirectoryCapitalization(directoryInfo);
            if (dirName == null) {
                return null;
            }

            FileInfo[] arrayFi = directoryInfo.GetFiles(fileInfo.Name);
            if (null == arrayFi || arrayFi.Length == 0) {
                return null;
            }

            return Path.Combine(dirName, arrayFi[0].Name);
        }

	    /// <summary>
	    /// Falls back to the path as given when the casing lookup returns null. Returns null if the
	    /// file does not exist. Only ArgumentException and PathTooLongException are caught and
	    /// logged.
	    /// </summary>
	    public static IFile GetFileByFullPath(string fullPath) {
            IFile file = null;
            try {
                string properFilename = GetProperFilePathCapitalization(fullPath);
                var fileInfo = new FileInfo(properFilename ?? fullPath);
                if (fileInfo.Exists) {
                    file = new MSCFile(fileInfo);
                }
            } catch (ArgumentException ex) {
                ErrorLog.Default.WriteError(ex, "");
            } catch (PathTooLongException ex) {
                ErrorLog.Default.WriteError(ex, "");
            }

            return file;
        }

        /// <summary>
        /// Returns an existing folder unchanged. Otherwise it creates the directory, along with any
        /// missing parents, and looks it up again.
        /// </summary>
        public IFolder CreateFolder(string folderName) {
            IFolder folder = GetFolder(folderName);
            if (null == folder) {
                ErrorLog.Default.WriteMessage("MSCFolder.CreateFolder: " + GetFullStoragePath(folderName));
                Directory.CreateDirectory(GetFullStoragePath(folderName));
                folder = GetFolder(folderName);
            }
            return folder;
        }

		/// <summary>
		/// File.Create overwrites an existing file. Both public overloads ignore the size, format
		/// and metadata arguments.
		/// </summary>
		private Stream CreateFile(string fileName) {
			return File.Create(GetFullStoragePath(fileName));
		}

        public Stream CreateFile(string fileName, long fileSize, FileFormat fileFormat) {
			return CreateFile(fileName);
		}

        public Stream CreateFile(string fileName, long fileSize, IMetadata metadata) {
			return CreateFile(fileName);
		}

        public void WriteFile(string sourceFilePath, string sinkFileName, ProgressDelegate progress) {
            throw new NotSupportedException();
        }

        public IPlaylist CreatePlaylist(string name) {
            throw new NotSupportedException();
        }

        #endregion

        private DirectoryInfo GetDirectoryInfo() {
            return new DirectoryInfo(canonicalPath);
        }

        #endregion

        #region # IDisposable Members #

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        private void Dispose(bool disposing) {
            if (!disposed) {
                disposed = true;
            }
        }

        private static string NormalizePath(string fullPath) {
            string path = fullPath;
            // Strips every trailing separator of either kind except the root's own, e.g.
            // "E:\Music\\" becomes "E:\Music" and "E:\" stays "E:\".
            while ((path.EndsWith("/") || path.EndsWith("\\")) && path.Length > Path.GetPathRoot(path).Length) {
                path = path.Substring(0, path.Length - 1);
            }
            return path;
        }
    }

	#endregion
}
