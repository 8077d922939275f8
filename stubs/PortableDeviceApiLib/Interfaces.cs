// Stand-in for PortableDeviceApiLib (WPD COM interop): the device interfaces the device layer
// calls. Only a connected device could hand out content, properties, resources or streams; none
// can be reached here, so nothing in this stand-in creates them.
using System;

namespace PortableDeviceApiLib
{
    /// <summary>A property bag keyed by property key.</summary>
    public interface IPortableDeviceValues
    {
        void SetStringValue(ref _tagpropertykey key, string Value);
        void GetStringValue(ref _tagpropertykey key, out string pValue);
        void SetGuidValue(ref _tagpropertykey key, ref Guid Value);
        void GetGuidValue(ref _tagpropertykey key, out Guid pValue);
        void SetUnsignedLargeIntegerValue(ref _tagpropertykey key, ulong Value);
        void GetUnsignedLargeIntegerValue(ref _tagpropertykey key, out ulong pValue);
        void SetBoolValue(ref _tagpropertykey key, int Value);
        void GetBoolValue(ref _tagpropertykey key, out int pValue);
        void SetValue(ref _tagpropertykey key, ref tag_inner_PROPVARIANT pValue);
        void GetValue(ref _tagpropertykey key, out tag_inner_PROPVARIANT pValue);
    }

    /// <summary>A list of property keys.</summary>
    public interface IPortableDeviceKeyCollection
    {
    }

    /// <summary>A list of variants (object ids, persistent ids, results).</summary>
    public interface IPortableDevicePropVariantCollection
    {
        void GetCount(ref uint pcElems);
        void GetAt(uint dwIndex, ref tag_inner_PROPVARIANT pValue);
        void Add(ref tag_inner_PROPVARIANT pValue);
    }

    /// <summary>Receives device events (for example removal).</summary>
    public interface IPortableDeviceEventCallback
    {
        void OnEvent(IPortableDeviceValues pEventParameters);
    }

    /// <summary>Walks the child object ids of one parent.</summary>
    public interface IEnumPortableDeviceObjectIDs
    {
        void Next(uint cObjects, out string pObjIDs, ref uint pcFetched);
    }

    /// <summary>Reads the properties of device objects.</summary>
    public interface IPortableDeviceProperties
    {
        void GetSupportedProperties(string pszObjectID, out IPortableDeviceKeyCollection ppKeys);
        void GetValues(string pszObjectID, IPortableDeviceKeyCollection pKeys, out IPortableDeviceValues ppValues);
    }

    /// <summary>Opens the data streams (resources) of device objects.</summary>
    public interface IPortableDeviceResources
    {
        void GetResourceAttributes(string pszObjectID, ref _tagpropertykey key, out IPortableDeviceValues ppResourceAttributes);
        void GetStream(string pszObjectID, ref _tagpropertykey key, uint dwMode, ref uint pdwOptimalBufferSize, out IStream ppStream);
    }

    /// <summary>The object tree of an open device.</summary>
    public interface IPortableDeviceContent
    {
        void EnumObjects(uint dwFlags, string pszParentObjectID, IPortableDeviceValues pFilter, out IEnumPortableDeviceObjectIDs ppenum);
        void Properties(out IPortableDeviceProperties ppProperties);
        void Transfer(out IPortableDeviceResources ppResources);
        void CreateObjectWithPropertiesOnly(IPortableDeviceValues pValues, ref string ppszObjectID);
        void CreateObjectWithPropertiesAndData(IPortableDeviceValues pValues, out IStream ppData, ref uint pdwOptimalWriteBufferSize, ref string ppszCookie);
        void Delete(uint dwOptions, IPortableDevicePropVariantCollection pObjectIDs, ref IPortableDevicePropVariantCollection ppResults);
        void GetObjectIDsFromPersistentUniqueIDs(IPortableDevicePropVariantCollection pPersistentUniqueIDs, out IPortableDevicePropVariantCollection ppObjectIDs);
    }

    /// <summary>The COM stream of a device object's data.</summary>
    public interface IStream
    {
        void RemoteRead(out byte pv, uint cb, out uint pcbRead);
        void RemoteWrite(ref byte pv, uint cb, out uint pcbWritten);
        void RemoteSeek(_LARGE_INTEGER dlibMove, uint dwOrigin, out _ULARGE_INTEGER plibNewPosition);
        void Commit(uint grfCommitFlags);
    }

    public struct _LARGE_INTEGER
    {
        public long QuadPart;
    }

    public struct _ULARGE_INTEGER
    {
        public ulong QuadPart;
    }
}
