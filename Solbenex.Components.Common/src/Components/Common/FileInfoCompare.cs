namespace Solbenex.Components.Common {

	using System;
	using System.Collections.Generic;
	using System.IO;

	#region FileInfoCompare Class

	//Implements IComparer<FileInfo> 
	//  - An interface for comparing 2 FileInfo objects
	// It is used on List<FileInfo>'s Sort method.
	public class FileInfoCompare : IComparer<FileInfo>
	{
		/// <summary>
		/// Compares 2 FileInfo objects; Returning:
		///   -1 if file x was last modified BEFORE file y
		///    0 if file x was last modified at the SAME TIME AS y
		///   +1 if file x was last modified AFTER file y
		/// </summary>
		public int Compare(FileInfo x, FileInfo y)
		{
			//Testing arguments.
			if (x == null)
				throw new ArgumentNullException("x");
			// A null entry makes the sort throw rather than ordering nulls first or last.
			if (y == null)
				throw new ArgumentNullException("y");

			// Sorting with this comparer puts the oldest write first. Local LastWriteTime is used,
			// so equal instants compare as 0.
			return(DateTime.Compare(x.LastWriteTime, y.LastWriteTime)); //date sort the files.
		}

	} // of class FileInfoCompare
	#endregion

} // of namespace
