// Stand-in for PortableDeviceApiLib (WPD COM interop): the PROPVARIANT value type, a variant type
// tag followed by the value union (strings and GUIDs are held through a pointer to unmanaged memory).
using System;
using System.Runtime.InteropServices;

namespace PortableDeviceApiLib
{
    [StructLayout(LayoutKind.Explicit)]
    public struct tag_inner_PROPVARIANT
    {
        [FieldOffset(0)] public ushort vt;
        [FieldOffset(2)] public ushort wReserved1;
        [FieldOffset(4)] public ushort wReserved2;
        [FieldOffset(6)] public ushort wReserved3;

        /// <summary>VT_LPWSTR: pointer to a zero-terminated UTF-16 string.</summary>
        [FieldOffset(8)] public IntPtr pwszVal;
        /// <summary>VT_CLSID: pointer to a GUID.</summary>
        [FieldOffset(8)] public IntPtr puuid;
        /// <summary>VT_UI8.</summary>
        [FieldOffset(8)] public ulong uhVal;
        /// <summary>VT_UI4.</summary>
        [FieldOffset(8)] public uint ulVal;
        /// <summary>VT_I4 / VT_ERROR.</summary>
        [FieldOffset(8)] public int lVal;
        /// <summary>VT_BOOL: -1 is true, 0 is false.</summary>
        [FieldOffset(8)] public short boolVal;
        /// <summary>VT_DATE: OLE automation date.</summary>
        [FieldOffset(8)] public double date;
    }
}
