/*
 * Stores keyed streams as files in a folder at the root of the iPod drive, one file per key with
 * the key as its file name. The folder name is chosen once in the constructor and is then used by
 * every path, and the folder itself is created only when Set first needs it.
 */
namespace Solbenex.Repository {
	using System;
	using System.Collections.Generic;
	using System.IO;

	using System;
	using System.Collections.Generic;
	using System.IO;

	using SharePodLib;

	using Solbenex.Components.Common;

	public class iPodRecordStorage : IRecordStorage {
		private readonly IPod                iPod;
		private readonly string               recordStoreFolderName = "lanviRoRS";

		public iPodRecordStorage(IPod iPod) {
			this.iPod = iPod;
			//check to see if we need to use the legacy recordstore name
			if(!iPod.FileSystem.DirectoryExists(GetRecordStoreFolderPath())) {
				// When the default folder is missing the legacy name is used instead, which also
				// applies to a device that has neither folder yet; Set then creates the legacy
				// folder.
				recordStoreFolderName = ".lanviRo";
			}
		}
		#region IRecordStorage interface
		public void Set(string key, Stream stream, ProgressDelegate progress) {
			// Removing any existing file first means the write always starts from an empty file.
			Delete(key);

			if(!iPod.FileSystem.DirectoryExists(GetRecordStoreFolderPath())) {
				iPod.FileSystem.CreateDirectory(GetRecordStoreFolderPath());
			}

			using(Stream outFile = OpenFile(key, FileAccess.Write)) {
				// A null progress delegate is passed on as null; otherwise its Invoke method is
				// handed to the copy.
				StreamUtility.CopyStream(stream, outFile, 0, progress == null ? (ProgressDelegate) null : progress.Invoke);
			}
		}
		public Stream Get(string key) {
			Stream result = null;
			// A missing key gives null rather than an exception, so callers must check the result.
			if(Exists(key)) {
				result = OpenFile(key, FileAccess.Read);
			}

			return result;
		}
		public Stream Get(string key, out string checksum) {
			throw new NotImplementedException();
		}
		public void Delete(string key) {
			if(Exists(key)) {
				iPod.FileSystem.DeleteFile(GetRecordStoreFilePath(key));
			}
		}
		public bool Exists(string key) {
			return iPod.FileSystem.FileExists(GetRecordStoreFilePath(key));
		}
		public bool IsReadOnly {
			get {
				return !iPod.IsWritable;
			}
		}
		public bool IsHidden {
			get {
				return false;
			}
		}
		public bool IsAvailable {
			get {
				return true;
			}
		}
		public IEnumerable<string> Keys {
			get {
				throw new NotImplementedException();
			}
		}
		#endregion
		#region private methods
		private Stream OpenFile(string key, FileAccess fileAccess) {
			return iPod.FileSystem.OpenFile(GetRecordStoreFilePath(key), fileAccess);
		}
		private string GetRecordStoreFolderPath() {
			// For example, a drive letter of E:\ with the default name gives E:\lanviRoRS, and
			// each key becomes a file inside that folder.
			return Path.Combine(iPod.DriveLetter, recordStoreFolderName);
		}
		private string GetRecordStoreFilePath(string key) {
			return Path.Combine(GetRecordStoreFolderPath(), key);
		}
		#endregion
	}
}
