/*
 * Walks the entries of one device folder with a find handle from the connectivity library,
 * producing either files or subfolders through a subclass's DoMoveNext. The first MoveNext begins
 * the search, opening a file-system session if none was supplied. When DoMoveNext returns null the
 * enumeration ends, and Reset closes the handle and any session this enumerator opened, so a later
 * MoveNext starts over. Sessions supplied by the caller are never disposed here.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Solbenex.Components.Common;

namespace Solbenex.Components.Device
{
    abstract internal class NokiaFolderEnumeratorBase<T> : IEnumerator<T>
    {
        #region constructors
        protected string mConaFolderPath = null;
        protected NokiaDevice mDevice;
        
        
        public NokiaFolderEnumeratorBase(NokiaDevice device, string conaFolderPath, ConaFileSystemOpener fsOpener)
        {
            mConaFolderPath = conaFolderPath;
            mDevice = device;
            mFileSystemOpener = fsOpener;
        }
        #endregion
        
        #region IEnumerator Members

        protected IntPtr mFindHandle = IntPtr.Zero;
        ConaFileSystemOpener mFileSystemOpener = null;
        protected T mCurrent = default(T);
        /// <summary>
        /// True once this enumerator has opened its own session. It stays true after Reset, so
        /// later searches open a new one.
        /// </summary>
        bool mCreatedFileSystemOpener = false;

        public T Current
        {
            get 
            {
                // Also throws before the first MoveNext and after the end, because mCurrent is
                // then null.
                if (mCurrent == null)
                    throw new InvalidOperationException();
                return mCurrent;
            }
        }

        object IEnumerator.Current
        {
            get { return this.Current; }
        }

        public bool MoveNext()
        {
            // Cleared first so a failed open or an exhausted search both return false.
            mCurrent = default(T);
            if (this.LazyOpen())
                mCurrent = this.DoMoveNext();
            if (mCurrent == null)
                Reset();
            return mCurrent != null;
        }
 
        protected abstract T DoMoveNext();
        
        public void Reset()
        {
            if (mFindHandle != IntPtr.Zero)
            {
                Connectivity.CONAFindEnd(mFindHandle);
                mFindHandle = IntPtr.Zero;   
            }
            
            if (mFileSystemOpener != null && mCreatedFileSystemOpener)
            {
                mFileSystemOpener.Dispose();
                mFileSystemOpener = null;
            }
            
            mCurrent = default(T);
        }
        
        /// <summary>
        /// Child folders get the caller's opener only. An opener this enumerator created is
        /// disposed on Reset, so null is returned in that case.
        /// </summary>
        protected ConaFileSystemOpener GetFileSystemOpener()
        {
            ConaFileSystemOpener fsOpener = null;
            if (!mCreatedFileSystemOpener)
                fsOpener = mFileSystemOpener;
            return fsOpener;
        }
        
        private unsafe bool LazyOpen()
        {
            if (mFindHandle == IntPtr.Zero)
            {
                if (mFileSystemOpener == null)
                {
                    mFileSystemOpener = mDevice.OpenFileSystem();
                    mCreatedFileSystemOpener = true;
                }
                
                if (mFileSystemOpener != null)
                {
                    // If CONAFindBegin fails the handle stays zero, and MoveNext returns false
                    // without calling DoMoveNext.
                    fixed (IntPtr* ptr = &mFindHandle)
                    {
                        Connectivity.CONAFindBegin(mFileSystemOpener.Handle, 128u, ptr, mConaFolderPath);
                    }
                }
            }
            return mFindHandle != IntPtr.Zero;
        }
        #endregion
        
        #region IDisposable Members
        private bool mDisposed = false;
        
        ~NokiaFolderEnumeratorBase()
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
                // The opener is a managed object, so it is only disposed on an explicit Dispose.
                // The native find handle is closed on both paths.
                if (disposing)
                {
                    if (mFileSystemOpener != null && mCreatedFileSystemOpener)
                        mFileSystemOpener.Dispose();
                }

                if (mFindHandle != IntPtr.Zero)
                    Connectivity.CONAFindEnd(mFindHandle);
                    
                mDisposed = true;
            }
        }
        #endregion
    }
    
    internal class NokiaFileEnumerator : NokiaFolderEnumeratorBase<IFile>
    {
        NokiaFolder mFolder;
        public NokiaFileEnumerator(NokiaDevice device, NokiaFolder folder, ConaFileSystemOpener fsOpener) : base(device, folder.ConaPath, fsOpener)
        {
            mFolder = folder;
        }
        
        protected override IFile DoMoveNext()
        {
            NokiaFile file = null;
            Connectivity.CONAPI_FILE_INFO fileInfo = new Connectivity.CONAPI_FILE_INFO();

            unsafe
            {
                // The structure passes to the NokiaFile, which frees it. When the search has no
                // more files, null ends the enumeration.
                if (Connectivity.CONAFindNextFile(mFindHandle, &fileInfo) == 0)
                    file = new NokiaFile(mFolder, fileInfo);
            }
            return file;
        }
    }
}

namespace Solbenex.Components.Device
{
	internal class NokiaFolderEnumerator : NokiaFolderEnumeratorBase<IFolder>
	{
		private NokiaFolder mFolder;

		public NokiaFolderEnumerator(NokiaDevice device, NokiaFolder folder, ConaFileSystemOpener fsOpener)
			: base(device, folder.ConaPath, fsOpener)
		{
			mFolder = folder;
		}

		protected unsafe override IFolder DoMoveNext()
		{
			NokiaFolder folder = null;
			Connectivity.CONAPI_FOLDER_INFO szCONAPIFolderInfo = new Connectivity.CONAPI_FOLDER_INFO();

			uint dwRetVal = 0;
			dwRetVal = Connectivity.CONAFindNextFolder(mFindHandle, &szCONAPIFolderInfo);
			if (dwRetVal == 0)
			{
				try
				{
					// The name is copied into a managed string before the finally block frees the
					// library's folder structure, so the new folder keeps no native pointer.
					folder = new NokiaFolder(mFolder, new string(szCONAPIFolderInfo.pstrName), GetFileSystemOpener());
				}
				finally
				{
					Connectivity.CONAFreeFolderInfoStructure(&szCONAPIFolderInfo);
				}
			}

			return folder;
		}
	}
}
