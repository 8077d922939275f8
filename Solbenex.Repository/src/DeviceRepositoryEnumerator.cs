/*
 * Enumerates the files found in media folders that a subclass picks from a root folder, giving
 * each file as an IMedia. The path list is built on the first move after construction or Reset.
 * MoveNext then steps past every path that Filter rejects. Current wraps the path at the cursor
 * through CreateMedia each time it is read.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

namespace Solbenex.Repository
{
	/// <summary>
	/// Summary description for DeviceRepositoryEnumerator.
	/// </summary>
	abstract class DeviceRepositoryEnumerator : IEnumerator
	{
		string mRootFolder;
		protected abstract List<string> GetMediaFolders (string rootFolder);		
		
		ArrayList mFilePaths = new ArrayList();		
		int mIndex = -1;

		public DeviceRepositoryEnumerator (string rootFolder)
		{			
			mRootFolder = rootFolder;
		}

		#region IEnumerator Members

		public object Current
		{
			get
			{
				if (mIndex < 0 || mIndex >= mFilePaths.Count)
					throw new InvalidOperationException();

				return CreateMedia(mFilePaths[mIndex] as string);				
			}
		}

		public bool MoveNext()
		{			
			// Example: with paths a, b and c, and Filter true only for b, the first call stops on
			// a and the next skips b to stop on c.
			for (bool more = MoveNextUnfiltered(); more ; more = MoveNextUnfiltered())
			{
				if (!Filter(mFilePaths[mIndex] as string))
				{
					break;
				}
			}
			
			return mIndex < mFilePaths.Count;		
		}	
		
		public bool MoveNextUnfiltered()
		{			
			// An index of -1 means not started, so each Reset leads to a fresh folder scan here.
			if (mIndex == -1)
			{
				Initialize();
			}

			if (mIndex < mFilePaths.Count)
			{
				mIndex ++;
			}


			return mIndex < mFilePaths.Count;		
		}		
		
		public void Reset()
		{	
			mIndex = -1;			
		}		

		#endregion
		
		protected virtual bool Filter(string filePath) { return false; }
		protected virtual IMedia CreateMedia(string filePath)		
		{
			return new FileMedia(filePath);
		}	

		protected void Initialize()
		{	
			mFilePaths.Clear ();	
					
			List<string> mediaFolders = GetMediaFolders (mRootFolder);
			
			foreach (string folder in mediaFolders)
			{
				mFilePaths.AddRange (Directory.GetFiles(folder));		
			}
		}

	}
}
