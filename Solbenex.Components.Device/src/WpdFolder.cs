/*
 * Represents a folder object on a WPD storage and caches its child files and folders. LazyCache
 * fills the child lists from WpdObjectEnumerator, and WpdStorageObject.CreateStorageObject turns
 * each id into a WpdFile or a WpdFolder. Setting CacheIsDirty makes the next access add any ids
 * not yet cached. Lookups by name ignore case and drop cached entries whose persistent id no
 * longer resolves. CreateFolder and CreateFile build a property collection holding the parent id
 * and names, then create the object through the storage's content interface.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Collections;

using PortableDeviceApiLib;

using Solbenex.Components.Common;

namespace Solbenex.Components.Device
{
	public class WpdFolder : WpdStorageObject, IFolder
	{	
		/// <summary>
		/// Null means the folder has not been enumerated yet. RemoveFromCache uses the lists
		/// directly and assumes LazyCache has already run.
		/// </summary>
		List<IFolder> childFolders;
		List<IFile> childFiles;
		
		/// <summary>
		/// When set, the next LazyCache only adds ids missing from the cache. Entries that have
		/// gone from the device are dropped later, by the Exists checks in GetFolder and GetFile.
		/// </summary>
		public bool CacheIsDirty = false;
		
		public WpdFolder(WpdStorage storage, string objectId, WpdStorageObject parent, IPortableDeviceValues values)
			: base(storage, objectId, parent, values)
		{
		}
		
		#region IStorageObject Properties
		
		public override bool ReadOnly
		{
			get { return false; }
			set {}
		}
		
		public override string Name
		{
			// A folder with no parent reports an empty name, so a child "Music" of that folder
			// gets the FullPath "/Music".
			get {
				if (parent != null) {
					return values.GetString(WpdTags.WPD_OBJECT_ORIGINAL_FILE_NAME);
				}
				return "";
			}
			set { values.SetString(WpdTags.WPD_OBJECT_ORIGINAL_FILE_NAME, value); }
		}
		
		IEnumerable<string> StorageObjectIds
		{
			get {
				// A new enumerator is created on every read, so each foreach runs a fresh
				// EnumObjects on the device.
				return new Enumerable<string>(new WpdObjectEnumerator(storage.WpdContent, objectId));
			}
		}
		#endregion
		
		#region IFolder Implementation
		
		/// <summary>
		/// Returns false on any exception. The lists may then be partly filled, and because
		/// childFolders is no longer null, later calls do not enumerate again unless CacheIsDirty
		/// is set.
		/// </summary>
		public bool CanEnumerateChildren()
		{
			try {
				LazyCache();
				return true;
			}
			catch { return false; }
		}
		
		void LazyCache()
		{
			if (childFolders == null) {
				childFolders = new List<IFolder>();
				childFiles = new List<IFile>();
				foreach (string objId in StorageObjectIds) {
					CacheChildStorageObject(objId);
				}
			}
			else if (CacheIsDirty) {
				// Both lists are merged into one id lookup so that ids already cached as a file or
				// as a folder are skipped.
				Dictionary<string, IStorageObject> cachedObjects = new Dictionary<string, IStorageObject>();
				foreach (WpdStorageObject f in childFolders) { cachedObjects[f.objectId] = f; }
				foreach (WpdStorageObject f in childFiles) { cachedObjects[f.objectId] = f; }
				foreach (string objId in StorageObjectIds) {
					if (!cachedObjects.ContainsKey(objId)) {
						CacheChildStorageObject(objId);
					}
				}
			}
			// The flag is cleared on both paths, including the first fill.
			CacheIsDirty = false;
		}
		
		public void CacheChildStorageObject(string childObjectId)
		{
			// Each child costs one property fetch on the device, and CreateStorageObject returns
			// either a WpdFile or a WpdFolder.
			WpdStorageObject storageObject = WpdStorageObject.CreateStorageObject(this.storage, childObjectId, this);
			
			if (storageObject is WpdFolder) {
				childFolders.Add((WpdFolder)storageObject);
			}
			else if (storageObject is WpdFile) {
				childFiles.Add((WpdFile)storageObject);
			}
		}
		
		public void RemoveFromCache(string childObjectId)
		{
			// Files are searched first, and folders are searched only when no file matched, as
			// shown by the zero result.
			if (childFiles.RemoveIf(file => ((WpdStorageObject)file).objectId == childObjectId ) == 0) {
				childFolders.RemoveIf(folder => ((WpdStorageObject)folder).objectId == childObjectId );
			}
			
		}
		
		public IEnumerable<IStorageObject> GetStorageObjects()
		{
			// Folders come before files, each group in enumeration order, and a new list is built
			// on each call.
			LazyCache();
			
			List<IStorageObject> list = new List<IStorageObject>();
			list.AddRange(childFolders);
			list.AddRange(childFiles);
			return list;
		}

		public IEnumerable<IFolder> GetFolders()
		{
			LazyCache();
			
			// This returns the cached list itself, so callers see later changes to the cache.
			return childFolders;
		}
		
		public IEnumerable<IFile> GetFiles()
		{
			LazyCache();
			
			return childFiles;
		}
		
		public IEnumerable<IPlaylist> GetPlaylists()
		{
			return new List<IPlaylist>();
		}

		public IFolder GetFolder(string folderName)
		{
			// Both names are lowercased, so "MUSIC" matches "Music". A match whose persistent id
			// no longer resolves is removed from the cache and reported as null.
			WpdFolder folder = (WpdFolder)GetFolders().Find(folder1 => folder1.Name.ToLower() == folderName.ToLower());
			if (folder != null && folder.Exists == false) {
				childFolders.Remove(folder);
				folder = null;
			}
			return folder;
		}
		
		public IFile GetFile(string fileName)
		{
			WpdFile file = (WpdFile)GetFiles().Find(file1 => file1.Name.ToLower() == fileName.ToLower());
			if (file != null && file.Exists == false) {
				childFiles.Remove(file);
				file = null;
			}
			return file;
		}

		public IFolder CreateFolder(string folderName)
		{
			// An existing folder with the same name, ignoring case, is returned as it is, so no
			// duplicate is created.
			IFolder folder = GetFolder(folderName);

			if (folder == null)
			{
				// The folder is described by its parent id, its name and original file name, the
				// folder content type and the properties-only format.
				var pValues = new  PortableDeviceTypesLib.PortableDeviceValues() as IPortableDeviceValues;
				
				_tagpropertykey parentIdKey = WpdTags.WPD_OBJECT_PARENT_ID;
				pValues.SetStringValue(ref parentIdKey, objectId);
				_tagpropertykey nameKey = WpdTags.WPD_OBJECT_NAME;
				pValues.SetStringValue(ref nameKey, folderName);
				_tagpropertykey originalFileNameKey = WpdTags.WPD_OBJECT_ORIGINAL_FILE_NAME;
				pValues.SetStringValue(ref originalFileNameKey, folderName);
				_tagpropertykey contentTypeKey = WpdTags.WPD_OBJECT_CONTENT_TYPE;
				Guid folderType = WpdTags.WPD_FOLDER_TYPE;
				pValues.SetGuidValue(ref contentTypeKey, ref folderType);
				_tagpropertykey formatKey = WpdTags.WPD_OBJECT_FORMAT;
				Guid propertiesOnlyFormat = WpdTags.WPD_OBJECT_FORMAT_PROPERTIES_ONLY;
				pValues.SetGuidValue(ref formatKey, ref propertiesOnlyFormat);
				
				// Create the folder as an object that has only properties and no data
				string newObjectId = "";
				storage.WpdContent.CreateObjectWithPropertiesOnly(pValues, ref newObjectId);
				
				// All supported properties are read again after creation, so the new WpdFolder
				// holds the persistent id that Exists relies on.
				storage.WpdProperties.GetSupportedProperties(newObjectId, out IPortableDeviceKeyCollection propertyKeyCollection);
				storage.WpdProperties.GetValues(newObjectId, propertyKeyCollection, out IPortableDeviceValues storageObject);
				
				folder = new WpdFolder(this.storage, newObjectId, this, storageObject);
				// The folder is added to the cache directly, which avoids enumerating the children
				// again.
				childFolders.Add(folder);
			}
			return folder;
		}

		public Stream CreateFile(string fileName, long fileSize, FileFormat fileFormat)
		{
			// A file with the same name is deleted first, and Delete also removes it from this
			// folder's cache.
			IFile file = GetFile(fileName);
			if (file != null) {
				file.Delete();
			}
			
			var pValues = new PortableDeviceTypesLib.PortableDeviceValues() as IPortableDeviceValues;

			_tagpropertykey parentIdKey = WpdTags.WPD_OBJECT_PARENT_ID;
			pValues.SetStringValue(ref parentIdKey, objectId);
			_tagpropertykey sizeKey = WpdTags.WPD_OBJECT_SIZE;
			// A negative fileSize wraps to a very large unsigned value when cast.
			pValues.SetUnsignedLargeIntegerValue(ref sizeKey, (ulong)fileSize);
			_tagpropertykey originalFileNameKey = WpdTags.WPD_OBJECT_ORIGINAL_FILE_NAME;
			pValues.SetStringValue(ref originalFileNameKey, fileName);
			_tagpropertykey nameKey = WpdTags.WPD_OBJECT_NAME;
			pValues.SetStringValue(ref nameKey, fileName);
			_tagpropertykey formatKey = WpdTags.WPD_OBJECT_FORMAT;
			Guid formatGuid = FileFormatToGuid(fileFormat, fileName);
			pValues.SetGuidValue(ref formatKey, ref formatGuid);

			IStream stream;
			uint optimalBufferSize = 0;
			string cookie = null;
			// The new object is not added to childFiles here. This folder is passed to WpdStream,
			// together with true, for writing the data.
			storage.WpdContent.CreateObjectWithPropertiesAndData(pValues, out stream, ref optimalBufferSize, ref cookie);
			
			return new WpdStream(stream, null, null, true, this);
		}

		public Stream CreateFile(string fileName, long fileSize, IMetadata metadata)
		{
			// metadata must not be null, because its FileFormat is read directly.
			return CreateFile(fileName, fileSize, metadata.FileFormat);
		}

		public void WriteFile(string sourceFilePath, string sinkFileName, ProgressDelegate progress)
		{
			throw new NotSupportedException();
		}

		public IPlaylist CreatePlaylist(string name)
		{
			throw new NotSupportedException();
		}
		#endregion
		
		#region Conversion Helpers
		
		/// <summary>
		/// QuickTime and mobile video both map to the 3GP format. For any format not listed, the
		/// file extension decides: a file "list.M3U8" lowercases to ".m3u8" and maps to an M3U
		/// playlist, ".asx" maps to an ASX playlist, and anything else stays unspecified.
		/// </summary>
		private Guid FileFormatToGuid(FileFormat fileFormat, string fileName)
		{
			Guid guidFormat = WpdTags.WPD_OBJECT_FORMAT_UNSPECIFIED;
			
			switch (fileFormat) {
			case FileFormat.M4VVideo:
				guidFormat = WpdTags.WPD_OBJECT_FORMAT_MP4;
				break;
			case FileFormat.WindowsMediaVideo:
				guidFormat = WpdTags.WPD_OBJECT_FORMAT_ASF;
				break;
			case FileFormat.AVIVideo:
				guidFormat = WpdTags.WPD_OBJECT_FORMAT_AVI;
				break;
			case FileFormat.Mp3:
				guidFormat = WpdTags.WPD_OBJECT_FORMAT_MP3;
				break;
			case FileFormat.QuickTimeVideo:
				guidFormat = WpdTags.WPD_OBJECT_FORMAT_3GP;
				break;
			case FileFormat.MobileVideo:
				guidFormat = WpdTags.WPD_OBJECT_FORMAT_3GP;
				break;
			case FileFormat.Wav:
				guidFormat = WpdTags.WPD_OBJECT_FORMAT_WAVE;
				break;
			case FileFormat.OggVorbis:
				guidFormat = WpdTags.WPD_OBJECT_FORMAT_OGG;
				break;
			case FileFormat.Jpeg:
				guidFormat = WpdTags.WPD_OBJECT_FORMAT_JFIF;
				break;
			case FileFormat.Gif:
				guidFormat = WpdTags.WPD_OBJECT_FORMAT_GIF;
				break;
			case FileFormat.Png:
				guidFormat = WpdTags.WPD_OBJECT_FORMAT_PNG;
				break;
			case FileFormat.Bmp:
				guidFormat = WpdTags.WPD_OBJECT_FORMAT_BMP;
				break;
			default:
				string ext = System.IO.Path.GetExtension(fileName);
				if (!String.IsNullOrEmpty(ext)) {
					ext = ext.ToLower();
					if (ext == ".m3u" || ext == ".m3u8") {
						guidFormat = WpdTags.WPD_OBJECT_FORMAT_M3UPLAYLIST;
					}
					else if (ext == ".asx") {
						guidFormat = WpdTags.WPD_OBJECT_FORMAT_ASXPLAYLIST;
					}
				}
				break;
			}
			return guidFormat;
		}
		#endregion
	}
}
