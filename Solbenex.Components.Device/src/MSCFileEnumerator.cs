/*
 * Enumerates the files directly inside an MSCFolder's canonical path. The FileInfo list is taken
 * once at construction, and each entry is wrapped in a new MSCFile whenever Current is read. The
 * index starts at -1 and advances up to the count; Reset sets it back to -1.
 */
#region # using statements #

using System;
using System.Collections.Generic;
using System.IO;
using Solbenex.Components.Common;

#endregion

namespace Solbenex.Components.Device {

    #region # internal class MSCFileEnumerator #

    internal class MSCFileEnumerator : IEnumerator<IFile> {
		#region # fields #

		private readonly int fileCount;
		private readonly FileInfo[] fileInfo;

		private int mIndex = -1;
        private bool disposed;

		#endregion

		#region # constructor + destructor #

		/// <summary>
		/// If GetFiles throws, for example because the folder is missing, the array stays null and
		/// the count stays 0, so MoveNext returns false at once.
		/// </summary>
		public MSCFileEnumerator(MSCFolder parentFolder) {
			var directoryInfo = new DirectoryInfo(parentFolder.CanonicalPath);
		    try {
		        fileInfo = directoryInfo.GetFiles();
                fileCount = fileInfo.Length;
		    } catch (Exception) {
		    }
		}

        ~MSCFileEnumerator() {
            Dispose(false);
        }

		#endregion

		#region # public methods #

		#region # IEnumerator<IFile> Members #

		public IFile Current
		{
			get
			{
				if (mIndex < 0 || mIndex >= fileCount) {
					throw new System.InvalidOperationException();
				}

				// Every read creates a fresh MSCFile, so two reads at one position give distinct
				// objects.
				return new MSCFile(fileInfo[mIndex]);
			}
		}

        object System.Collections.IEnumerator.Current {
			get {
				return Current;
			}
		}

		public bool MoveNext() {
			// The index stops at fileCount, so calling MoveNext again after the end keeps
			// returning false.
			if (mIndex < fileCount) {
				mIndex++;
			}

			return mIndex < fileCount;
		}

		public void Reset() {
			mIndex = -1;
		}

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

		#endregion
	}

	#endregion
}
