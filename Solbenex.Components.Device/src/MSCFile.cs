#region # using statements #

using System;
using System.Drawing;
using System.IO;
using Solbenex.Components.Common;

#endregion

namespace Solbenex.Components.Device {
    #region # internal class MSCFile #

    /// <summary>
    /// Wraps one FileInfo. FullPath is relative to the drive root and uses forward slashes.
    /// </summary>
    internal class MSCFile : IFile, ILocatableResource {
        #region # fields #

        private readonly FileInfo fileInfo;

        private string fullPath;
        private MSCStorage storage;

        private bool disposed;

        #endregion

        #region # constructor + destructor #

        public MSCFile(FileInfo fileInfo) {
            this.fileInfo = fileInfo;
            UpdateFullPath();
        }

        /// <summary>
        /// Example: "E:\Music\a.mp3" has root "E:\", giving "/Music/a.mp3".
        /// </summary>
        private void UpdateFullPath() {
            // The drive's root; for the folder standing in for a drive it is that folder (see DriveInfo).
            string driveLetter = DriveInfo.GetPathRoot(fileInfo.FullName);
            //chop off the drive letter and the trailing slash and use forward slashes
            fullPath = "/" + fileInfo.FullName.Substring(driveLetter.Length).Replace('\\', '/');
        }

        ~MSCFile() {
            Dispose(false);
        }

        #endregion

        #region # properties #

        #region # IFile Members #

        /// <summary>
        /// Gets or sets the file name.
        /// </summary>
        /// <value>The file name.</value>
        public string Name {
            get {
                return fileInfo.Name;
            }
            set {
                // Renames within the same directory. FileInfo.MoveTo repoints fileInfo at the new
                // path, so FullPath must be recomputed afterwards.
                fileInfo.MoveTo(Path.Combine(Path.GetDirectoryName(fileInfo.FullName), value));
                UpdateFullPath();
            }
        }

        /// <summary>
        /// Gets the fully qualified file path (rooted at the un/mounted device's filesystem).
        /// </summary>
        /// <value>The full path.</value>
        public string FullPath {
            get {
                return fullPath;
            }
        }

        /// <summary>
        /// Gets or sets the hidden attribute.
        /// </summary>
        /// <value><c>true</c> if hidden; otherwise, <c>false</c>.</value>
        public bool Hidden {
            get {
                return AttributeIsPresent(FileAttributes.Hidden);
            }
            set {
                AttributeIsPresent(FileAttributes.Hidden, value);
            }
        }

        /// <summary>
        /// Gets or sets the read only attribute.
        /// </summary>
        /// <value><c>true</c> if read only; otherwise, <c>false</c>.</value>
        public bool ReadOnly {
            get {
                return AttributeIsPresent(FileAttributes.ReadOnly);
            }
            set {
                AttributeIsPresent(FileAttributes.ReadOnly, value);
            }
        }

        private bool AttributeIsPresent(FileAttributes attribute) {
            return (fileInfo.Attributes & attribute) != 0;
        }

        /// <summary>
        /// Sets or clears only the given flag and keeps every other attribute as it was.
        /// </summary>
        private void AttributeIsPresent(FileAttributes attribute, bool present) {
            if (present) {
                fileInfo.Attributes |= attribute;
            } else {
                fileInfo.Attributes &= ~attribute;
            }
        }

        /// <summary>
        /// Gets the the size of the file in bytes.
        /// </summary>
        /// <value>The size.</value>
        public ulong Size {
            get {
                // Length is never negative, so the cast to ulong keeps the value.
                return (ulong)fileInfo.Length;
            }
        }

        /// <summary>
        /// Gets the the last date the file was modified.
        /// </summary>
        /// <value>The modification date.</value>
        public DateTime ModificationDate {
            get {
                return fileInfo.LastWriteTime;
            }
        }

        /// <summary>
        /// Gets the creation date of the file.
        /// </summary>
        /// <value>The creation date.</value>
        public DateTime CreationDate {
            get {
                return fileInfo.CreationTime;
            }
        }

        /// <summary>
        /// Gets the file's storage.
        /// </summary>
        /// <value>The storage.</value>
        public IStorage Storage {
            get {
                // Built once on first use from the path root, e.g. "E:\". A rename stays on the
                // same drive, so the cached storage still applies.
                if (storage == null) {
                    // The drive's root; for the folder standing in for a drive it is that folder (see DriveInfo).
                    string driveLetter = DriveInfo.GetPathRoot(fileInfo.FullName);
                    var driveInfo = DeviceInfo.TryGetDeviceInfo(driveLetter);
                    MSCDevice device = new MSCDevice(driveLetter, driveInfo);
                    storage = new MSCStorage(device);
                }
                return storage;
            }
        }

        #endregion

        #endregion

        #region # public methods #

        #region # IFile Members #

        /// <summary>
        /// Deletes the file.
        /// </summary>
        public void Delete() {
            try {
                // Read-only files cannot be deleted, so the flag is cleared first. A file that is
                // already gone is ignored.
                fileInfo.IsReadOnly = false;
                fileInfo.Delete();
            } catch (FileNotFoundException) {
            }
        }

        /// <summary>
        /// Gets the file contents as read only stream.
        /// </summary>
        /// <returns></returns>
        public System.IO.Stream OpenRead() {
            // The caller owns the returned stream and must dispose it.
            return File.OpenRead(fileInfo.FullName);
        }

        /// <summary>
        /// Gets the file's metadata if it has been indexed.
        /// </summary>
        /// <value>The metadata.</value>
        public IMetadata Metadata {
            get {
                return null;
            }
        }

        /// <summary>
        /// Gets the type of the file.
        /// </summary>
        /// <value>The type.</value>
        public MediaType Type {
            get {
                return MediaType.Unknown;
            }
        }

        /// <summary>
        /// Gets a stream containing thumbnail data (or null if this file does not have a thumbnail).
        /// </summary>
        /// <returns></returns>
        public System.Drawing.Image GetThumbnail() {
            return null;
        }

        /// <summary>
        /// Gets the location of this file as a normalized URI.
        /// </summary>
        /// <value>The location.</value>
        public Uri Location {
            get {
                return new Uri(fileInfo.FullName);
            }
        }

        /// <summary>
        /// Gets the checksum of the file content.
        /// </summary>
        public string Checksum {
            get {
                return null;
            }
        }

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        /// <summary>
        /// Only records disposal. No handles are held between calls.
        /// </summary>
        private void Dispose(bool disposing) {
            if (!disposed) {
                disposed = true;
            }
        }

        #endregion
    }

    #endregion
}
