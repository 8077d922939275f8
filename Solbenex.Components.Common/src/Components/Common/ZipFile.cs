using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace Solbenex.Components.Common
{
	/// <summary>
	/// A zip file being written, for diagnostics packages: files and texts are added as entries,
	/// and the file is complete once the object is disposed. The Try methods log a failure and
	/// go on, so one unreadable file does not spoil the package.
	/// </summary>
	public sealed class ZipFile : IDisposable
	{
		private readonly ZipArchive archive;

		/// <summary>
		/// Creates (or replaces) the zip file at the path.
		/// </summary>
		public ZipFile(string path)
		{
			archive = new ZipArchive(new FileStream(path, FileMode.Create, FileAccess.ReadWrite, FileShare.None), ZipArchiveMode.Create);
		}

		/// <summary>
		/// Adds a copy of a file under its own name; a file another program is writing (such as
		/// the log) is read as it is now.
		/// </summary>
		public bool TryAddFile(string path)
		{
			return TryAddFile(path, null);
		}

		/// <summary>
		/// Adds a copy of a file under the given entry name, or its own name when that is null.
		/// </summary>
		public bool TryAddFile(string path, string entryName)
		{
			try
			{
				ZipArchiveEntry entry = archive.CreateEntry(entryName ?? Path.GetFileName(path));
				using (Stream source = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
				using (Stream target = entry.Open())
				{
					source.CopyTo(target);
				}
				return true;
			}
			catch (Exception e)
			{
				ErrorLog.Default.WriteError(e, "Failed to add file to zip: " + path);
				return false;
			}
		}

		/// <summary>
		/// Adds a text (UTF-8) as an entry, logging a failure.
		/// </summary>
		public bool TryAddItem(string content, string entryName)
		{
			try
			{
				AddItem(content, entryName);
				return true;
			}
			catch (Exception e)
			{
				ErrorLog.Default.WriteError(e, "Failed to add item to zip: " + entryName);
				return false;
			}
		}

		/// <summary>
		/// Adds a text (UTF-8) as an entry.
		/// </summary>
		public void AddItem(string content, string entryName)
		{
			ZipArchiveEntry entry = archive.CreateEntry(entryName);
			using (StreamWriter writer = new StreamWriter(entry.Open(), new UTF8Encoding(false)))
			{
				writer.Write(content);
			}
		}

		public void Dispose()
		{
			archive.Dispose();
		}
	}
}
