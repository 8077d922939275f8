/*
 * Collects the Windows Portable Devices constants that the device code passes to the COM API:
 * property keys, event and content-type GUIDs, object format GUIDs and the device object id. Key
 * builds each property key from a category GUID and a property number, and Format builds each
 * format GUID from a 16-bit format code. The two PropVariant helpers wrap a string as a
 * wide-string variant for calls that take object or persistent ids.
 */
using System;
using System.Runtime.InteropServices;
using PortableDeviceApiLib;

namespace Solbenex.Components.Device
{
    /// <summary>
    /// The Windows Portable Devices property keys, GUIDs and object ids the WPD classes use, with
    /// the values of the Windows SDK's PortableDevice.h.
    /// </summary>
    public static class WpdTags
    {
        /// <summary>
        /// Variant type code for a null-terminated UTF-16 string, which StringPropVariant stores in
        /// pwszVal.
        /// </summary>
        internal const ushort VT_LPWSTR = 31;

        /// <summary>
        /// Category GUIDs shared by the keys below; keys in the same category differ only in their
        /// property number.
        /// </summary>
        private static readonly Guid ObjectProperties = new Guid("EF6B490D-5CD8-437A-AFFC-DA8B60EE4A3C");
        private static readonly Guid DeviceProperties = new Guid("26D4979A-E643-4626-9E2B-736DC0C92FDC");
        private static readonly Guid StorageProperties = new Guid("01A3057A-74D6-4E80-BEA7-DC4C212CE50A");
        private static readonly Guid ResourceAttributes = new Guid("1EB6F604-9278-429F-93CC-5BB8C06656B6");
        private static readonly Guid EventParameters = new Guid("15AB1953-F817-4FEF-A921-5676E838F6E0");

        /// <summary>
        /// The object id of the device object, the parent of the storages.
        /// </summary>
        public const string WPD_DEVICE_OBJECT_ID = "DEVICE";

        /// <summary>
        /// Static readonly fields are initialized in textual order, so the category GUIDs above
        /// must stay declared before the keys that use them. Otherwise Key would read those fields
        /// before they are set.
        /// </summary>
        public static readonly _tagpropertykey WPD_OBJECT_PARENT_ID = Key(ObjectProperties, 3);
        public static readonly _tagpropertykey WPD_OBJECT_NAME = Key(ObjectProperties, 4);
        public static readonly _tagpropertykey WPD_OBJECT_PERSISTENT_UNIQUE_ID = Key(ObjectProperties, 5);
        public static readonly _tagpropertykey WPD_OBJECT_FORMAT = Key(ObjectProperties, 6);
        public static readonly _tagpropertykey WPD_OBJECT_CONTENT_TYPE = Key(ObjectProperties, 7);
        public static readonly _tagpropertykey WPD_OBJECT_ISHIDDEN = Key(ObjectProperties, 9);
        public static readonly _tagpropertykey WPD_OBJECT_SIZE = Key(ObjectProperties, 11);
        public static readonly _tagpropertykey WPD_OBJECT_ORIGINAL_FILE_NAME = Key(ObjectProperties, 12);
        public static readonly _tagpropertykey WPD_OBJECT_DATE_MODIFIED = Key(ObjectProperties, 19);

        public static readonly _tagpropertykey WPD_DEVICE_PROTOCOL = Key(DeviceProperties, 6);
        public static readonly _tagpropertykey WPD_DEVICE_MANUFACTURER = Key(DeviceProperties, 7);
        public static readonly _tagpropertykey WPD_DEVICE_MODEL = Key(DeviceProperties, 8);
        public static readonly _tagpropertykey WPD_DEVICE_SERIAL_NUMBER = Key(DeviceProperties, 9);

        public static readonly _tagpropertykey WPD_STORAGE_CAPACITY = Key(StorageProperties, 4);
        public static readonly _tagpropertykey WPD_STORAGE_FREE_SPACE_IN_BYTES = Key(StorageProperties, 5);

        /// <summary>
        /// The default resource of an object: its data.
        /// </summary>
        public static readonly _tagpropertykey WPD_RESOURCE_DEFAULT = Key(new Guid("E81E79BE-34F0-41BF-B53F-F1A06AE87842"), 0);
        public static readonly _tagpropertykey WPD_RESOURCE_ATTRIBUTE_TOTAL_SIZE = Key(ResourceAttributes, 2);
        public static readonly _tagpropertykey WPD_RESOURCE_ATTRIBUTE_CAN_WRITE = Key(ResourceAttributes, 4);

        public static readonly _tagpropertykey WPD_EVENT_PARAMETER_PNP_DEVICE_ID = Key(EventParameters, 2);
        public static readonly _tagpropertykey WPD_EVENT_PARAMETER_EVENT_ID = Key(EventParameters, 3);

        /// <summary>
        /// Unlike the entries above, this is a bare GUID, not a property key.
        /// </summary>
        public static readonly Guid WPD_EVENT_DEVICE_REMOVED = new Guid("E4CBCA1B-6918-48B9-85EE-02BE7C850AF9");

        /// <summary>
        /// Content type of folders.
        /// </summary>
        public static readonly Guid WPD_FOLDER_TYPE = new Guid("27E2E392-A111-48E0-AB0C-E17705A05F85");
        /// <summary>
        /// Content type of functional objects (e.g. a storage).
        /// </summary>
        public static readonly Guid WPD_FUNCTIONAL_TYPE = new Guid("99ED0160-17FF-4C44-9D98-1D7A6F941921");

        public static readonly Guid WPD_OBJECT_FORMAT_UNSPECIFIED = Format(0x3000);
        public static readonly Guid WPD_OBJECT_FORMAT_PROPERTIES_ONLY = Format(0x3001);
        public static readonly Guid WPD_OBJECT_FORMAT_WAVE = Format(0x3008);
        public static readonly Guid WPD_OBJECT_FORMAT_MP3 = Format(0x3009);
        public static readonly Guid WPD_OBJECT_FORMAT_AVI = Format(0x300A);
        public static readonly Guid WPD_OBJECT_FORMAT_ASF = Format(0x300C);
        public static readonly Guid WPD_OBJECT_FORMAT_BMP = Format(0x3804);
        public static readonly Guid WPD_OBJECT_FORMAT_GIF = Format(0x3807);
        public static readonly Guid WPD_OBJECT_FORMAT_JFIF = Format(0x3808);
        public static readonly Guid WPD_OBJECT_FORMAT_PNG = Format(0x380B);
        public static readonly Guid WPD_OBJECT_FORMAT_OGG = Format(0xB902);
        public static readonly Guid WPD_OBJECT_FORMAT_MP4 = Format(0xB982);
        public static readonly Guid WPD_OBJECT_FORMAT_3GP = Format(0xB984);
        public static readonly Guid WPD_OBJECT_FORMAT_M3UPLAYLIST = Format(0xBA11);
        public static readonly Guid WPD_OBJECT_FORMAT_ASXPLAYLIST = Format(0xBA13);

        /// <summary>
        /// A string variant holding an object id, for the object id collections. The string lives
        /// in task memory owned by the variant's receiver.
        /// </summary>
        public static tag_inner_PROPVARIANT GetObjectIdPropVariant(string objectId)
        {
            // A new copy of the string is allocated on every call, so each variant must be freed
            // on its own.
            return StringPropVariant(objectId);
        }

        /// <summary>
        /// A string variant holding a persistent unique id.
        /// </summary>
        public static tag_inner_PROPVARIANT GetPersistentIdPropVariant(string persistentId)
        {
            return StringPropVariant(persistentId);
        }

        private static tag_inner_PROPVARIANT StringPropVariant(string value)
        {
            tag_inner_PROPVARIANT variant = new tag_inner_PROPVARIANT();
            // A null value gives a zero pointer from StringToCoTaskMemUni, leaving a string
            // variant with no text.
            variant.vt = VT_LPWSTR;
            variant.pwszVal = Marshal.StringToCoTaskMemUni(value);
            return variant;
        }

        /// <summary>
        /// Builds the key as a value type, so each field that holds it gets its own copy.
        /// </summary>
        private static _tagpropertykey Key(Guid fmtid, uint pid)
        {
            _tagpropertykey key = new _tagpropertykey();
            key.fmtid = fmtid;
            key.pid = pid;
            return key;
        }

        /// <summary>
        /// Object formats are GUIDs built around the PTP/MTP format code.
        /// </summary>
        private static Guid Format(ushort formatCode)
        {
            // The code is shifted into the top 16 bits of the first field: Format(0x3009) gives a
            // first field of 0x30090000, and every other field is the same for all formats.
            return new Guid((uint)formatCode << 16, 0xAE6C, 0x4804, 0x98, 0xBA, 0xC5, 0x7B, 0x46, 0x96, 0x5F, 0xE7);
        }
    }
}
