/*
 * Represents a folder on the phone as a chain of parents that ends at a root created with its
 * storage. From that chain it builds two paths: a slash path for callers and a backslash path for
 * the connectivity library. Lookups, creation, rename and delete each open a short file-system
 * session through the device. Listing hands the stored opener to lazy enumerators, which open
 * their own session when it is null. File copies to the phone run synchronously through a nested
 * job that turns library callbacks into progress fractions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Solbenex.Components.Common;

namespace Solbenex.Components.Device
{
    internal class NokiaFolder : IFolder
    {
        private string mFolderName;
        private NokiaFolder mParentFolder;  
        private NokiaStorage mParentStorage;
        /// <summary>
        /// Passed to enumerators and child folders. It may be null, in which case each enumerator
        /// opens and closes its own session.
        /// </summary>
        private ConaFileSystemOpener mFileSystemOpener;

        #region constructors
        
        /// <summary>
        /// Root constructor. The storage is kept here, and child folders find it by walking up to
        /// the root.
        /// </summary>
        public NokiaFolder(NokiaStorage parentStorage, string folderName, ConaFileSystemOpener fsOpener)
        {
            mParentStorage = parentStorage;
            mFolderName = folderName;
            mFileSystemOpener = fsOpener;
        }
        
        public NokiaFolder(NokiaFolder parentFolder, string folderName, ConaFileSystemOpener fsOpener)
        {
            mParentFolder = parentFolder;
            mFolderName = folderName;
            mFileSystemOpener = fsOpener;  
        }
        #endregion

        #region IDisposable Members
        private bool mDisposed = false;
        
        ~NokiaFolder()
        {
            Dispose(false);
        }
        
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        
        private void Dispose(bool disposing)
        {
            if (!mDisposed)
            {
                mDisposed = true;
            }
        }
        #endregion
    
        #region IFolder Members

        /// <summary>
        /// The root always reports an empty name, even though it has a folder name, so FullPath
        /// starts at "/".
        /// </summary>
        public string Name
        {
            get 
            {
                string name = "";
                if (mParentFolder != null)
                name = this.ConaName;
                return name;
            }
            set 
            {
                using (ConaFileSystemOpener fileSystemOpener = ((NokiaDevice)Storage.Device).OpenFileSystem())
                {
                    string conaFolderPath = "";
                    if (mParentFolder != null)
                        conaFolderPath = mParentFolder.ConaPath;
                    if (Connectivity.CONARenameFolder(fileSystemOpener.Handle, this.Name, value, conaFolderPath) != 0)
                        throw new Exception();
                    // Updating mFolderName also changes ConaName and the ConaPath of this folder
                    // and of every folder below it, since paths are rebuilt on each call.
                    mFolderName = value;
                }
            }
        }

        /// <summary>
        /// Built from the root down. The root gives "/", a child "A" gives "/A", and a grandchild
        /// "B" gives "/A/B".
        /// </summary>
        public string FullPath
        {
            get 
            {
                string retVal = "";
                if (mParentFolder != null)
                    retVal = mParentFolder.FullPath;
                if (!retVal.EndsWith("/"))
                    retVal = retVal + "/";
                retVal += this.Name;
                return retVal;
            }
        }

        public IPlaylist CreatePlaylist(string name)
        {
            throw new NotSupportedException();
        }

        #region Public
        /// <summary>
        /// Unlike Name, the root's own folder name is included here. A root named "R" gives \\R,
        /// and a child "A" gives \\R\A. The starting literal is two backslashes, which already ends
        /// in one, so none is added for the root.
        /// </summary>
        public string ConaPath
        {
            get
            {
                string retVal = "\\\\";
                if (mParentFolder != null)
                    retVal = mParentFolder.ConaPath;
                if (!retVal.EndsWith("\\"))
                    retVal += "\\";
                retVal += this.ConaName;
                return retVal;
            }
        }
        
        public string ConaName
        {
            get
            {
                return mFolderName;
            }
        }
        #endregion
        
        public bool Hidden
        {
            get { return false; }
            set {}
        }

        public bool ReadOnly
        {
            get { return false; }
            set {}
        }

        /// <summary>
        /// Only the root has a storage. Every other folder climbs its parent chain on each call.
        /// </summary>
        public IStorage Storage
        {
            get 
            {
                IStorage storage = mParentStorage;
                if (storage == null)
                    storage = mParentFolder.Storage;
                return storage; 
            }
        }

        public void Delete()
        {
            using (ConaFileSystemOpener fileSystemOpener = this.OpenFileSystem())
            {
                string conaFolderPath = "";
                if (mParentFolder != null)
                    conaFolderPath = mParentFolder.ConaPath;
                if (Connectivity.CONADeleteFolder(fileSystemOpener.Handle, this.ConaName, 0, conaFolderPath) != 0)
                    throw new Exception();
            }
        }

        /// <summary>
        /// Both enumerators are created at once, but each starts its device search only on its
        /// first MoveNext. The folder enumerator is listed ahead of the file enumerator.
        /// </summary>
        public IEnumerable<IStorageObject> GetStorageObjects()
        {
            IEnumerator<IStorageObject>[] enumerators = new IEnumerator<IStorageObject>[] { 
                new FactoryEnumerator<IStorageObject, IFolder>(GetFolders().GetEnumerator(), delegate(IFolder folder) { return folder; }),
                new FactoryEnumerator<IStorageObject, IFile>(this.GetFiles().GetEnumerator(), delegate(IFile file) { return file; })
            };
            return new Enumerable<IStorageObject>(new AggregateEnumerator<IStorageObject>(enumerators));
        }

        public IEnumerable<IFolder> GetFolders()
        {
            return new Enumerable<IFolder>(new NokiaFolderEnumerator((NokiaDevice)this.Storage.Device, this, mFileSystemOpener));
        }

        public IEnumerable<IFile> GetFiles()
        {
            return new Enumerable<IFile>(new NokiaFileEnumerator((NokiaDevice)this.Storage.Device, this, mFileSystemOpener));
        }

        public IEnumerable<IPlaylist> GetPlaylists()
        {
            return new Enumerable<IPlaylist>(new EmptyEnumerator<IPlaylist>());
        }

        /// <summary>
        /// Checks that the subfolder exists by trying to make it the library's current folder. The
        /// previous current folder is saved first and always restored.
        /// </summary>
        public IFolder GetFolder(string folderName)
        {
            IFolder retVal = null;
            using (ConaFileSystemOpener fsOpener = OpenFileSystem())
            {
                unsafe
                {
                    char *pstrOldFolder = null;
                    if (Connectivity.CONAGetCurrentFolder(fsOpener.Handle, &pstrOldFolder) == 0)
                    {
                        try
                        {
                            if (Connectivity.CONASetCurrentFolder(fsOpener.Handle, this.ConaPath + "\\" + folderName) == 0)
                            {
                                try
                                {
                                    // The new folder gets this folder's stored opener, not
                                    // fsOpener, because fsOpener is disposed when the using block
                                    // ends.
                                    retVal = new NokiaFolder(this, folderName, mFileSystemOpener);
                                }
                                finally
                                {
                                    Connectivity.CONASetCurrentFolder(fsOpener.Handle, new string(pstrOldFolder));
                                }
                            }
                        }
                        finally
                        {
                            // The string returned by CONAGetCurrentFolder is freed even when
                            // entering the subfolder fails.
                            Connectivity.CONAFreeString(pstrOldFolder);
                        }
                    }
                }
            }
            // Null when the current folder can't be read or the subfolder can't be entered.
            return retVal;
        }

        public IFile GetFile(string fileName)
        {
            IFile retVal = null;
            using (ConaFileSystemOpener fsOpener = OpenFileSystem())
            {
                Connectivity.CONAPI_FILE_INFO fileInfo = new Connectivity.CONAPI_FILE_INFO();
                unsafe
                {
                    // On success the filled structure passes to the new NokiaFile, which frees it
                    // on Dispose. On failure null is returned.
                    if (Connectivity.CONAGetFileInfo(fsOpener.Handle, fileName, &fileInfo, this.ConaPath) == 0)
                        retVal = new NokiaFile(this, fileInfo);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Returns an existing folder of that name without creating one. After a successful create
        /// it looks the folder up again, so null means it could be neither found nor made.
        /// </summary>
        public IFolder CreateFolder(string folderName)
        {
            IFolder retVal = GetFolder(folderName);
            if (retVal == null)
            {
                using (ConaFileSystemOpener fsOpener = OpenFileSystem())
                {
                    if (Connectivity.CONACreateFolder(fsOpener.Handle, folderName, this.ConaPath) == 0)
                        retVal = GetFolder(folderName);
                }
            }
            return retVal;
        }

        public Stream CreateFile(string fileName, long fileSize, FileFormat fileFormat)
        {
            return null;
        }

        public Stream CreateFile(string fileName, long fileSize, IMetadata metadata)
        {
            return null;
        }

        /// <summary>
        /// Blocks until the copy finishes. Exceptions thrown by the progress delegate are rethrown
        /// here.
        /// </summary>
        public void WriteFile(string sourceFilePath, string sinkFileName, ProgressDelegate progress)
        {
            NokiaWriteFileJob job = new NokiaWriteFileJob(this, sinkFileName, sourceFilePath, progress);
            job.Execute();
        }
        #endregion
        
        public NokiaFolder RootFolder
        {
          get
          {
              NokiaFolder rootFolder = this;
              while (rootFolder.mParentFolder != null)
                  rootFolder = rootFolder.mParentFolder;
              return rootFolder;
           }
        }

        private ConaFileSystemOpener OpenFileSystem()
        {
            return ((NokiaDevice)this.Storage.Device).OpenFileSystem();
        }
        
        #region NokiaWriteFileJob
        /// <summary>
        /// Copies one local file into the sink folder in a single session, and reports progress
        /// while the copy is running.
        /// </summary>
        private class NokiaWriteFileJob
        {
            public NokiaWriteFileJob(NokiaFolder sinkFolder, string sinkFileName, string sourceFilePath, ProgressDelegate progress)
            {
                mSinkFolder = sinkFolder;
                mSourceFilePath = sourceFilePath;
                mSinkFileName = sinkFileName;
                mProgress = progress;
                mFileSystemDelegate = new Connectivity.FSCallBack(FileSystemCallBack);
            }

            private NokiaFolder mSinkFolder;
            private string mSourceFilePath;
            private string mSinkFileName;            
            private ProgressDelegate mProgress;
            /// <summary>
            /// Kept in a field so the delegate handed to native code stays reachable for the whole
            /// copy.
            /// </summary>
            private Connectivity.FSCallBack mFileSystemDelegate;
            private Exception mClientException;

            public void Execute()
            {
                uint result = 0;
                using (ConaFileSystemOpener fileSystemOpener = mSinkFolder.OpenFileSystem())
                {
                    // The callback is registered before the copy and unregistered right after,
                    // both on the same handle, so only this copy reports through it.
                    if (Connectivity.CONARegisterFSNotifyCallback(fileSystemOpener.Handle, 0u, mFileSystemDelegate) == 0)
                    {
                        result = Connectivity.CONACopyFile(fileSystemOpener.Handle, 20u, 
                            mSinkFileName, mSourceFilePath, mSinkFolder.ConaPath);
                        Connectivity.CONARegisterFSNotifyCallback(fileSystemOpener.Handle, 1u, mFileSystemDelegate);
                    }
                }
                if (result != 0)
                {
                    // An exception caught in the progress callback takes precedence over the
                    // generic failure.
                    if (mClientException != null)
                        throw mClientException;
                        
                    throw new Exception();
                }
            }
            
            private uint FileSystemCallBack(int dwOperation, int dwStatus, int dwTransferredBytes, int dwAllBytes)
            {
                uint retVal = 0u;
                
                try
                {
                    // Progress is a fraction, for example 512 of 2048 bytes gives 0.25. It is
                    // skipped when the total is zero, since the double division would give NaN or
                    // infinity.
                    if (mProgress != null && dwAllBytes != 0)
                        mProgress((double)dwTransferredBytes / (double) dwAllBytes);                
                }
                catch (Exception exception)
                {
                    // A nonzero return goes back to the library. The exception is saved so Execute
                    // can rethrow it after the copy returns.
                    retVal = 0x80100020u;
                    mClientException = exception;
                }
                return retVal;
            }
        }
        #endregion
    }
}
