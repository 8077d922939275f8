// Stand-in for PortableDeviceTypesLib (WPD COM interop): converts between PROPVARIANTs and managed
// values, copying strings and GUIDs out of and into unmanaged memory as PropVariantCopy would.
using System;
using System.Runtime.InteropServices;
using PortableDeviceApiLib;

namespace PortableDeviceTypesLib
{
    internal static class PropVariants
    {
        public const ushort VT_EMPTY = 0;
        public const ushort VT_I4 = 3;
        public const ushort VT_DATE = 7;
        public const ushort VT_ERROR = 10;
        public const ushort VT_BOOL = 11;
        public const ushort VT_UI4 = 19;
        public const ushort VT_UI8 = 21;
        public const ushort VT_LPWSTR = 31;
        public const ushort VT_CLSID = 72;

        /// <summary>HRESULT_FROM_WIN32(ERROR_NOT_FOUND).</summary>
        public const int E_NOT_FOUND = unchecked((int)0x80070490);
        /// <summary>DISP_E_TYPEMISMATCH.</summary>
        public const int E_TYPE_MISMATCH = unchecked((int)0x80020005);

        /// <summary>Reads the value a variant holds; the variant's own memory is left to its owner.</summary>
        public static object ToObject(ref tag_inner_PROPVARIANT pv)
        {
            switch (pv.vt)
            {
                case VT_EMPTY:
                    return null;
                case VT_I4:
                // A VT_ERROR value comes back as a boxed int. After a set and get through this
                // stub it returns as VT_I4, whereas PropVariantCopy keeps VT_ERROR.
                case VT_ERROR:
                    return pv.lVal;
                case VT_DATE:
                    return DateTime.FromOADate(pv.date);
                case VT_BOOL:
                    return pv.boolVal != 0;
                case VT_UI4:
                    return pv.ulVal;
                case VT_UI8:
                    return pv.uhVal;
                case VT_LPWSTR:
                    return pv.pwszVal == IntPtr.Zero ? null : Marshal.PtrToStringUni(pv.pwszVal);
                case VT_CLSID:
                    return pv.puuid == IntPtr.Zero ? Guid.Empty : (Guid)Marshal.PtrToStructure(pv.puuid, typeof(Guid));
                // Any other variant type fails here with DISP_E_TYPEMISMATCH, so this stub holds
                // only the types listed above. The WPD PortableDeviceValues also stores other
                // PROPVARIANT types, such as VT_R8.
                default:
                    throw new COMException("Variant type " + pv.vt + " is not supported.", E_TYPE_MISMATCH);
            }
        }

        /// <summary>
        /// Builds a variant for a value. Strings and GUIDs are copied to task memory that the
        /// receiver owns and frees with Marshal.FreeCoTaskMem.
        /// </summary>
        public static tag_inner_PROPVARIANT FromObject(object value)
        {
            tag_inner_PROPVARIANT pv = new tag_inner_PROPVARIANT();
            if (value == null)
            {
                pv.vt = VT_EMPTY;
            }
            else if (value is string)
            {
                pv.vt = VT_LPWSTR;
                pv.pwszVal = Marshal.StringToCoTaskMemUni((string)value);
            }
            else if (value is Guid)
            {
                pv.vt = VT_CLSID;
                pv.puuid = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(Guid)));
                Marshal.StructureToPtr((Guid)value, pv.puuid, false);
            }
            else if (value is bool)
            {
                pv.vt = VT_BOOL;
                pv.boolVal = (short)((bool)value ? -1 : 0);
            }
            else if (value is ulong)
            {
                pv.vt = VT_UI8;
                pv.uhVal = (ulong)value;
            }
            else if (value is uint)
            {
                pv.vt = VT_UI4;
                pv.ulVal = (uint)value;
            }
            else if (value is int)
            {
                pv.vt = VT_I4;
                pv.lVal = (int)value;
            }
            else if (value is DateTime)
            {
                pv.vt = VT_DATE;
                pv.date = ((DateTime)value).ToOADate();
            }
            else
            {
                throw new COMException("Values of type " + value.GetType() + " are not supported.", E_TYPE_MISMATCH);
            }
            return pv;
        }
    }
}
