/*
 * Exposes an existing local file as an IResource, with the encryption flag supplied by the caller
 * rather than detected. Both the constructor and OpenRead check that the file exists and throw
 * ResourceDoesNotExistException when it does not.
 */
using System;
using System.Globalization;
using System.IO;

namespace Solbenex.Repository
{
    /// <summary>
    /// <see cref="FileResource"/> wraps a <see cref="FileSystemInfo"/> and makes it work as <see cref="IResource"/>.
    /// </summary>
    internal class FileResource : IResource
    {
        private FileInfo fileInfo;
        private bool isEncrypted;

        public class ResourceDoesNotExistException : Exception
        {
            public ResourceDoesNotExistException(string fileUrl) : base(string.Format(CultureInfo.InvariantCulture, "Resource at {0} does not exist!", fileUrl))
            {
            }
        }

        public FileResource(string fileUrl, bool isEncrypted)
        {
            // Existence is checked at construction, so a missing path fails here rather than at
            // first use.
            if (!File.Exists(fileUrl))
            {
                throw new ResourceDoesNotExistException(fileUrl);
            }
            fileInfo = new FileInfo(fileUrl);
            this.isEncrypted = isEncrypted;
        }

        #region IResource Members

        public string Name
        {
            get { return fileInfo.Name; }
        }

        public Stream OpenRead()
        {
            // The check is repeated because the file may have been removed since construction.
            if (!File.Exists(fileInfo.FullName))
            {
                throw new ResourceDoesNotExistException(fileInfo.FullName);
            }
            return fileInfo.OpenRead();
        }

        public ulong Size
        {
            // FileInfo caches its state on first access, so Length and LastWriteTime may not
            // reflect later changes to the file.
            get { return (ulong)fileInfo.Length; }
        }

        public bool IsEncrypted
        {
            get { return isEncrypted; }
        }

        public DateTime ModificationDate
        {
            get { return fileInfo.LastWriteTime; }
        }

        #endregion IResource Members
    }
}
