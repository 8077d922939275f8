/*
 * Base for file and folder objects on a WPD storage. It holds the storage, the object id, the
 * parent and a WpdValues wrapper over the object's properties, and it keeps the persistent unique
 * id read at construction. CreateStorageObject reads all supported properties for an id and picks
 * WpdFile or WpdFolder from the content type. FullPath is built recursively through the parents.
 * Delete removes the object on the device and then from the parent's cache, and Exists checks
 * whether the persistent id still resolves.
 */
using System;
using System.Runtime.InteropServices;

using PortableDeviceApiLib;

namespace Solbenex.Components.Device
{
	public abstract class WpdStorageObject : IStorageObject
	{
		protected WpdStorage storage;
		/// <summary>
		/// Public so that WpdFolder can match cached children by id.
		/// </summary>
		public string objectId;
		protected WpdValues values;
		protected WpdStorageObject parent;
		
		protected string persistentId;
		
		public WpdStorageObject(WpdStorage storage, string objectId, WpdStorageObject parent, IPortableDeviceValues values)
		{
			this.storage = storage;
			this.objectId = objectId;
			this.parent =  parent;
			
			this.values = new WpdValues(values);
			// Read only once, here, and Exists depends on this value.
			persistentId = this.values.GetString(WpdTags.WPD_OBJECT_PERSISTENT_UNIQUE_ID);
		}
		
		public static WpdStorageObject CreateStorageObject(WpdStorage storage, string objectId, WpdStorageObject parent)
		{
			IPortableDeviceKeyCollection propertyKeyCollection;
			storage.WpdProperties.GetSupportedProperties(objectId, out propertyKeyCollection);
			IPortableDeviceValues values;
			storage.WpdProperties.GetValues(objectId, propertyKeyCollection, out values);

			WpdContentType type = GetContentType(values);
			WpdStorageObject storageObject;
			if (type == WpdContentType.File) {
				storageObject = new WpdFile(storage, objectId, parent, values);
			}
			else {
				storageObject = new WpdFolder(storage, objectId, parent, values);
			}
			return storageObject;
		}
		
		public string FullPath
		{
			get
			{
				// A folder with no parent gives "", its child "Music" gives "/Music", and a file
				// "a.mp3" inside that gives "/Music/a.mp3".
				if (parent != null) return parent.FullPath + "/" + Name;
				
				return "";
			}
		}
		
		public bool Hidden
		{
			get { return values.GetBool(WpdTags.WPD_OBJECT_ISHIDDEN); }
			set { values.SetBool(WpdTags.WPD_OBJECT_ISHIDDEN, value); }
		}
		
		private static WpdContentType GetContentType(IPortableDeviceValues values)
		{
			Guid guidType;
			_tagpropertykey contentTypeKey = WpdTags.WPD_OBJECT_CONTENT_TYPE;
			values.GetGuidValue(ref contentTypeKey, out guidType);
			
			// Only the folder content type yields Folder. The functional type and any other GUID
			// give File.
			WpdContentType contentType = WpdContentType.File;
			if (guidType == WpdTags.WPD_FOLDER_TYPE) {  contentType = WpdContentType.Folder; }
			else if (guidType == WpdTags.WPD_FUNCTIONAL_TYPE) { contentType = WpdContentType.File; }
			return contentType;
		}
		
		public void Delete()
		{
			IPortableDevicePropVariantCollection pObjectIDs = new PortableDeviceTypesLib.PortableDevicePropVariantCollection() as IPortableDevicePropVariantCollection;
			tag_inner_PROPVARIANT objectIdVariant = WpdTags.GetObjectIdPropVariant(objectId);
			pObjectIDs.Add(ref objectIdVariant);
			
			IPortableDevicePropVariantCollection ppResults = null;
			// After the device deletion the parent's cache is updated. The parent must be a
			// WpdFolder, otherwise the cast throws.
			storage.WpdContent.Delete(0, pObjectIDs, ref ppResults);
			
			if (parent != null) {
				((WpdFolder)parent).RemoveFromCache(objectId);
			}
		}

		#region IStorageObject Members

		public abstract string Name { get; set; }
		public abstract bool ReadOnly { get; set; }

		public IStorage Storage
		{
			get { return storage; }
		}
		
		public bool Exists
		{
			get
			{
				// Returns true when resolving the persistent id yields a non-empty object id. Any
				// exception counts as not existing.
				try {
					var pObjectIDs = new PortableDeviceTypesLib.PortableDevicePropVariantCollection() as IPortableDevicePropVariantCollection;
					tag_inner_PROPVARIANT persistentIdVariant = WpdTags.GetPersistentIdPropVariant(persistentId);
					pObjectIDs.Add(ref persistentIdVariant);
					
					var pSavedObjectIDs = new PortableDeviceTypesLib.PortableDevicePropVariantCollection() as IPortableDevicePropVariantCollection;
					
					storage.WpdContent.GetObjectIDsFromPersistentUniqueIDs(pObjectIDs, out pSavedObjectIDs);
					
					uint count = 0;
					pSavedObjectIDs.GetCount(ref count);
					if (count == 0) return false;
					tag_inner_PROPVARIANT savedIdVariant = new tag_inner_PROPVARIANT();
					pSavedObjectIDs.GetAt(0, ref savedIdVariant);
					// The object counts as existing only when the first result is a wide-string
					// variant holding a non-empty id.
					return savedIdVariant.vt == WpdTags.VT_LPWSTR && !string.IsNullOrEmpty(Marshal.PtrToStringUni(savedIdVariant.pwszVal));
				}
				catch (Exception) { return false; }
			}
		}

		#endregion
	}
}
