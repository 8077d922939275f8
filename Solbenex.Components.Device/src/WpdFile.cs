/*
 * Represents a file object on a WPD storage and reads its properties from the WpdValues held by
 * the base class. OpenRead gets the storage content's resources interface, opens the default
 * resource as a stream and fetches its attributes. It hands all of these, together with the parent
 * folder, to WpdStream. Several members return fixed values instead of device data.
 */
using System;
using System.Drawing;
using System.IO;

using PortableDeviceApiLib;

using Solbenex.Components.Common;

namespace Solbenex.Components.Device
{
	public class WpdFile : WpdStorageObject, IFile
	{	
		public WpdFile(WpdStorage storage, string objectId, WpdStorageObject parent, IPortableDeviceValues values)
			: base(storage, objectId, parent, values)
		{
		}
		
		#region IStorageObject Properties
		
		public override string Name
		{
			// Uses the original file name property, not the object name, which is the value that
			// GetFile matches against.
			get { return values.GetString(WpdTags.WPD_OBJECT_ORIGINAL_FILE_NAME); }
			set { values.SetString(WpdTags.WPD_OBJECT_ORIGINAL_FILE_NAME, value); }
		}
		
		public override bool ReadOnly
		{
			// ReadOnly is the inverse of the can-write attribute, and the setter stores the
			// negation so that reading it back gives the same value.
			get { return !values.GetBool(WpdTags.WPD_RESOURCE_ATTRIBUTE_CAN_WRITE); }
			set { values.SetBool(WpdTags.WPD_RESOURCE_ATTRIBUTE_CAN_WRITE, !value); }
		}
		
		public Stream OpenRead()
		{
			IPortableDeviceResources resources;
			storage.WpdContent.Transfer(out resources);
			
			uint readSize = 0;
			IStream stream;
			_tagpropertykey resourceKey = WpdTags.WPD_RESOURCE_DEFAULT;
			// Access mode 0 is STGM_READ. readSize is an in-out value that receives the device's
			// preferred buffer size.
			resources.GetStream(objectId, ref resourceKey, 0, ref readSize, out stream);
			
			IPortableDeviceValues resourceAttributes;
			_tagpropertykey attributesKey = WpdTags.WPD_RESOURCE_DEFAULT;
			resources.GetResourceAttributes(objectId, ref attributesKey, out resourceAttributes);
			
			// The parent must be a WpdFolder or null, otherwise this cast throws. Reads pass
			// false, while CreateFile passes true and no resources.
			return new WpdStream(stream, resources, resourceAttributes, false, (WpdFolder)parent);
		}
		
		public MediaType Type
		{
			get { return MediaType.Unknown; }
		}
		
		public IMetadata Metadata
		{
			get { return null; }
		}
		
		public Image GetThumbnail()
		{
			return null;
		}
		
		public ulong Size
		{
			// The size comes from the property values fetched when this object was built, so it
			// does not reflect later changes on the device.
			get { return values.GetULong(WpdTags.WPD_OBJECT_SIZE); }
		}
		
		public DateTime ModificationDate
		{
			get { return values.GetDateTime(WpdTags.WPD_OBJECT_DATE_MODIFIED); }
		}
		
		public DateTime CreationDate
		{
			get { return DateTime.MinValue; }
		}
		
		public string Checksum
		{
			get { return ""; }
		}
		
		#endregion
	}
}
