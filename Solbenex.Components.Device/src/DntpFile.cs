/*
 * Represents one file in the in-memory listing of a DNTP storage. Its name, size and date come
 * from the listing, and reading, renaming and deleting each send a request to the device. The file
 * builds its path through its parent folder, so FullPath follows renames of any enclosing folder.
 */
using System;
using System.Drawing;
using System.IO;
using System.Web;
using Solbenex.Components.Common;

namespace Solbenex.Components.Device
{
    /// <summary>
    /// A file of a DNTP device, as its file listing gives it. Its content is read from the device
    /// with fs/get.
    /// </summary>
    public class DntpFile : IFile
    {
        private readonly DntpStorage storage;
        private readonly DntpFolder parent;
        private string name;
        private readonly long size;
        private readonly DateTime modificationDate;

        internal DntpFile(DntpStorage storage, DntpFolder parent, string name, long size, DateTime modificationDate)
        {
            this.storage = storage;
            this.parent = parent;
            this.name = name;
            this.size = size;
            this.modificationDate = modificationDate;
        }

        /// <summary>
        /// Renaming asks the device to rename the file.
        /// </summary>
        public string Name
        {
            get { return name; }
            set
            {
                // The device is asked first, and the local name changes only after SendWebRequest
                // returns, under the lock that the whole storage's listing shares.
                storage.DntpDevice.SendWebRequest("fs/rename?path=" + HttpUtility.UrlEncode(FullPath) + "&name=" + HttpUtility.UrlEncode(value));
                lock (storage.FsLock)
                {
                    name = value;
                }
            }
        }

        public string FullPath
        {
            get { return DntpFolder.JoinPath(parent.FullPath, name); }
        }

        public bool Hidden
        {
            // Dot-prefixed names such as ".nomedia" count as hidden; this setter and ReadOnly's
            // setter ignore their values.
            get { return name.StartsWith("."); }
            set { }
        }

        public bool ReadOnly
        {
            get { return false; }
            set { }
        }

        public IStorage Storage
        {
            get { return storage; }
        }

        public ulong Size
        {
            get { return (ulong)size; }
        }

        public DateTime ModificationDate
        {
            get { return modificationDate; }
        }

        /// <summary>
        /// The listing gives one date, the modification date, which stands for both.
        /// </summary>
        public DateTime CreationDate
        {
            get { return modificationDate; }
        }

        public IMetadata Metadata
        {
            get { return null; }
        }

        public MediaType Type
        {
            get { return MediaType.Unknown; }
        }

        /// <summary>
        /// The listing carries no checksum.
        /// </summary>
        public string Checksum
        {
            get { return null; }
        }

        public Stream OpenRead()
        {
            DntpDevice device = storage.DntpDevice;
            // The path is URL-encoded, so spaces, '&' or '?' in a name can't break the query
            // string.
            return device.SendWebRequestStreamResult(device.CreateWebRequest("fs/get?path=" + HttpUtility.UrlEncode(FullPath), -1), DntpDevice.defaultMaxRetries);
        }

        public Image GetThumbnail()
        {
            return null;
        }

        public void Delete()
        {
            // The file leaves the parent's list only after the device request returns; if that
            // call throws, the listing keeps it.
            storage.DntpDevice.SendWebRequest("fs/delete?path=" + HttpUtility.UrlEncode(FullPath));
            parent.Remove(this);
        }
    }
}
