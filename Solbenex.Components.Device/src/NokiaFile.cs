/*
 * Wraps one file found on the phone, keeping the file-info structure returned by the connectivity
 * library and reading name, size, attributes and time straight from it. Rename and delete each
 * open their own file-system session through the owning device, and pass the parent folder's
 * backslash path to the library. The structure is owned by this object, and Dispose or the
 * finalizer frees it once. FullPath and Storage read the parent folder, so they need one.
 */
using System;
using System.IO;
using Solbenex.Components.Common;

namespace Solbenex.Components.Device
{
    internal class NokiaFile : IFile
    {        
        /// <summary>
        /// Filled in by the library and freed only in Dispose. After a rename its name pointer
        /// still holds the old name, which is why mName exists.
        /// </summary>
        private Connectivity.CONAPI_FILE_INFO mConaFile;
        private readonly NokiaFolder mParentFolder;
        /// <summary>
        /// Null until a rename succeeds. After that it takes the place of the name in the
        /// structure.
        /// </summary>
        private string mName;
        /// <summary>
        /// Upper bound for file times accepted by ModificationDate, so that FromFileTimeUtc is only
        /// given values it can convert.
        /// </summary>
        private static readonly long MaxUTCTime = DateTime.MaxValue.ToFileTimeUtc();
        
        #region constructors                
        
        public NokiaFile(NokiaFolder parentFolder, Connectivity.CONAPI_FILE_INFO conaFile)
        {
            mParentFolder = parentFolder;
            mConaFile = conaFile;    
        }
        
        #endregion //constructors
        
        #region IDisposable Members
        private bool mDisposed = false;
        
        ~NokiaFile()
        {
            Dispose(false);
        }
        
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        
        /// <summary>
        /// Frees the native structure whether called from Dispose or the finalizer. The fixed
        /// statement pins this object so the field's address stays valid during the call.
        /// </summary>
        private unsafe void Dispose(bool disposing)
        {
            if (!mDisposed)
            {
                unsafe
                {
                    fixed (Connectivity.CONAPI_FILE_INFO *fixedPtr = &mConaFile)
                    {
                        Connectivity.CONAFreeFileInfoStructure(fixedPtr);
                    }
                }
                
                mDisposed = true;
            }
        }
        #endregion

        #region IFile Members

        public unsafe string Name
        {
            get { return mName ?? new string(mConaFile.pstrName); }
            set 
            {
                using (ConaFileSystemOpener fileSystemOpener = ((NokiaDevice)Storage.Device).OpenFileSystem())
                {
                    string conaFolderPath = "";
                    if (mParentFolder != null)
                        conaFolderPath = mParentFolder.ConaPath;
                    // The old name comes from this.Name, so it must be read before mName is
                    // replaced. A nonzero result means the rename failed, and the cached name is
                    // left unchanged.
                    if (Connectivity.CONARenameFile(fileSystemOpener.Handle, this.Name, value, conaFolderPath) != 0)
                        throw new Exception();
                    mName = value;
                }
            }
        }

        public string FullPath
        {
            get 
            {
                string retVal = mParentFolder.FullPath;
                if (!retVal.EndsWith("/"))
                    retVal = retVal + "/";
                return retVal + this.Name;
            }
        }

        public DateTime ModificationDate
        {
            get 
            {
                DateTime retVal = DateTime.MinValue;
                // Joins the two 32-bit halves into a 64-bit FILETIME. The low half goes through
                // uint so a negative int is not sign-extended. For example, high 1 and low -1 give
                // 0x1FFFFFFFF, not -1.
                long fileTimeUtc = 
                    (((long)mConaFile.tFolderTime.dwHighDateTime << 32) | 
                    (long)(uint)mConaFile.tFolderTime.dwLowDateTime);
                try
                {
                    // Values outside 0..MaxUTCTime leave the result at DateTime.MinValue instead
                    // of throwing.
                    if (fileTimeUtc >= 0 && fileTimeUtc <= MaxUTCTime)
                        retVal = DateTime.FromFileTimeUtc(fileTimeUtc);
                }
                catch (ArgumentOutOfRangeException exception)
                {
                    ErrorLog.Default.WriteError(exception, "Solbenex.Components.Device.ModificationDate()");
                }
                
                return retVal;
            }
        }

        public DateTime CreationDate
        {
            get { return this.ModificationDate; }
        }

        public bool Hidden
        {
            get { return false; }
            set {}
        }

        public bool ReadOnly
        {
            get 
            { 
                uint attrExpected = 512u;
                // Reports read-only only when bit 512 of the attributes is clear. Any value with
                // that bit set returns false.
                return (mConaFile.dwAttributes & attrExpected) == 0;
            }
            set {}

        }

        public ulong Size
        {
            get { return mConaFile.dwFileSize; }
        }

        public IStorage Storage
        {
            get { return mParentFolder.Storage; }
        }

        public void Delete()
        {
            using (ConaFileSystemOpener fileSystemOpener = ((NokiaDevice)Storage.Device).OpenFileSystem())
            {
                string conaFolderPath = "";
                if (mParentFolder != null)
                    conaFolderPath = mParentFolder.ConaPath;
                if (Connectivity.CONADeleteFile(fileSystemOpener.Handle, this.Name, conaFolderPath) != 0)
                    throw new Exception();
            }
        }

        public Stream OpenRead()
        {
            return new NokiaStream(this);
        }

        public MediaType Type
        {
            get { return MediaType.None; }
        }

        public IMetadata Metadata
        {
            get { return null; }
        }

        public System.Drawing.Image GetThumbnail()
        {
            return null;
        }
        
        public NokiaFolder Parent
        {
           get { return mParentFolder; }
        }

        public string Checksum
        {
            get { return null; }
        }
        #endregion
    }
}
