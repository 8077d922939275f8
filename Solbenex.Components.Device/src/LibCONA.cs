/*
 * Lists a folder's subdirectories as IFolder objects, and shares one native file-system handle
 * among users through a static reference count. The enumerator reads the directory list once at
 * construction. The opener's first instance opens the handle via CONAOpenFS, later ones only add
 * to the count, and each Dispose releases one reference.
 */
using System;
using System.IO;
using System.Collections.Generic;


namespace Solbenex.Components.Device
{
	internal class MSCFolderEnumerator : IEnumerator< IFolder >
	{
		private bool disposed = false;
		private readonly Int32 folderCount;
		private readonly DirectoryInfo []dirInfo;
		private Int32 index = -1;

		public MSCFolderEnumerator(MSCFolder parentFolder)
		{
			DirectoryInfo	folderInfo = new DirectoryInfo(parentFolder.CanonicalPath);

			try
			{
				// If listing fails, the exception is dropped, folderCount stays 0 and enumeration
				// yields nothing.
				dirInfo = folderInfo.GetDirectories();
				folderCount = dirInfo.Length;
			}
			catch(Exception) {}
		}

		~MSCFolderEnumerator()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		public IFolder Current
		{
			get
			{
				if (index < 0 || index >= folderCount)
				{
					throw new InvalidOperationException();
				}

				// Each read builds a new MSCFolder.
				return new MSCFolder(dirInfo[index].FullName);
			}
		}

		object System.Collections.IEnumerator.Current
		{
			get
			{
				return Current;
			}
		}

		public bool MoveNext()
		{
			// The index stops at folderCount, so with two folders calls return true, true, false,
			// false.
			if (index < folderCount)
			{
				index++;
			}

			return index < folderCount;
		}

		public void Reset()
		{
			index = -1;
		}

		private void Dispose(Boolean disposing)
		{
			if (!disposed)
			{
				disposed = true;
			}
		}
	}

	/// <summary>
	/// This class manages the filesystem handle to contoller. Ref counting is used to manage
	/// file system handle since there can be multiple devices attached and using one contoller.
	/// </summary>
	internal class ConaFileSystemOpener : IDisposable
	{
		private bool mDisposed = false;
		private static IntPtr mFileSystemHandle = IntPtr.Zero;
		private static long mRefCount = 0;
		private static readonly object mLock = new object();

		public unsafe ConaFileSystemOpener(String serialNumber)
		{
			UInt32	init_scsi = 1;
			UInt32	deviceHandle = 0;
			UInt32	result = 0;

			lock (mLock)
			{
				// Only the first holder opens the handle; later ones reuse the static one.
				if (mRefCount == 0)
				{
					fixed(IntPtr *fshPtr = &mFileSystemHandle)
					{
						result = Connectivity.CONAOpenFS(serialNumber, &init_scsi, fshPtr, &deviceHandle);
					}

					// The open fails before the count is incremented, so this instance holds no
					// reference.
					if (result != 0)
					{
						mDisposed = true;
						throw new Exception();
					}
				}

				mRefCount++;
			}
		}


		~ConaFileSystemOpener()
		{
			Dispose(false);
		}


		public IntPtr Handle
		{
			get { return mFileSystemHandle; }
		}


		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}


		private void Dispose(Boolean disposing)
		{
			if (!mDisposed)
			{
				lock(mLock)
				{
					mRefCount--;

					// The last release closes the handle and clears it so a later opener reopens
					// it.
					if (mRefCount == 0 && mFileSystemHandle != IntPtr.Zero)
					{
						Connectivity.CONACloseFS(mFileSystemHandle);
						mFileSystemHandle = IntPtr.Zero;
					}
				}

				mDisposed = true;
			}
		}
	}
}
