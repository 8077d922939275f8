using System;
using System.Collections.Generic;
using System.IO;

namespace Solbenex.Components.Common
{
	/// <summary>
	/// Walks a folder tree for files without stopping at folders that can't be read.
	/// </summary>
	public static class FileSearcher
	{
		/// <summary>
		/// Yields the full paths of the files matching the pattern, folder by folder, as they are
		/// found. A folder that can't be listed (no access, removed meanwhile) is logged and skipped,
		/// where Directory.GetFiles with AllDirectories would give up on the whole tree.
		/// </summary>
		public static IEnumerable<string> GetFiles(DirectoryInfo directory, string searchPattern, SearchOption searchOption)
		{
			var pending = new Stack<DirectoryInfo>();
			pending.Push(directory);
			while (pending.Count > 0)
			{
				DirectoryInfo current = pending.Pop();
				FileInfo[] files;
				DirectoryInfo[] subDirectories;
				try
				{
					files = current.GetFiles(searchPattern, SearchOption.TopDirectoryOnly);
					subDirectories = searchOption == SearchOption.AllDirectories ? current.GetDirectories() : new DirectoryInfo[0];
				}
				catch (Exception e)
				{
					if (e is UnauthorizedAccessException || e is IOException || e is System.Security.SecurityException)
					{
						ErrorLog.Default.WriteWarning(e, "Skipping folder " + current.FullName);
						continue;
					}
					throw;
				}

				foreach (FileInfo file in files)
				{
					yield return file.FullName;
				}
				// Pushed in reverse so the folders are visited in the order the file system lists them.
				for (int i = subDirectories.Length - 1; i >= 0; i--)
				{
					pending.Push(subDirectories[i]);
				}
			}
		}
	}
}
