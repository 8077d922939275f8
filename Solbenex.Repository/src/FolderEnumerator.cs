/*
 * Lists every file in a set of folders, optionally including subfolders, as a string enumerator.
 * All paths are gathered once at construction. Reset only rewinds the cursor, so files added or
 * removed later are not seen.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Collections;

namespace Solbenex.Repository
{
	//
	// Scan a folder listing returning files which match our criteria. To
	// see how media items from a device are enumerated @see DeviceRepository.
	//
	class FolderEnumerator : IEnumerator<string>
	{
		List<string> mFilePaths = new List<string>();
		int mIndex = -1;

		public FolderEnumerator(string[] folderPaths)
		{
			Initialize(folderPaths, false);
		}

		public FolderEnumerator(string[] folderPaths, bool recursive)
		{
			Initialize(folderPaths, recursive);
		}

		protected void Initialize (string[] folderPaths, bool recursive)
		{
			foreach (string path in folderPaths)
			{
				// A folder that throws while being listed is skipped silently and adds no paths.
				try
				{
					mFilePaths.AddRange (Directory.GetFiles (path, "*", recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly));
				}
				catch { }
			}
		}

		#region IEnumerator<string> Members

		public string Current
		{
			get
			{ 
				if (mIndex < 0 || mIndex >= mFilePaths.Count)
				{
					throw new InvalidOperationException();
				}

				return mFilePaths[mIndex];
			}
		}

		#endregion

		#region IEnumerator Members

		object IEnumerator.Current
		{
			get
			{
				return this.Current;
			}
		}

		public bool MoveNext()
		{
			// The index stops at Count, so calls after the end keep returning false without moving
			// it further.
			if (mIndex < mFilePaths.Count)
				mIndex ++;

			return mIndex < mFilePaths.Count;
		}		
		
		public void Reset()
		{	
			mIndex = -1;			
		}

		#endregion

		#region IDisposable Members

		public void Dispose()
		{
		}

		#endregion
	}
}
