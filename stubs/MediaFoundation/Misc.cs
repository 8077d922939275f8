// Stands in for MediaFoundation.NET's MediaFoundation.Misc helpers (not served on NuGet): COM release and
// HRESULT checks, the PROPVARIANT holder and the pixel rectangle.
using System.Runtime.InteropServices;

namespace MediaFoundation.Misc
{
    public static class COMUtil
    {
        /// <summary>
        /// Releases a runtime-callable wrapper; null and plain managed objects are left alone.
        /// </summary>
        public static void SafeRelease(object o)
        {
            if (o != null && Marshal.IsComObject(o))
            {
                Marshal.ReleaseComObject(o);
            }
        }

        public static bool Failed(int hr)
        {
            return hr < 0;
        }
    }

    /// <summary>
    /// An empty value, or a 64-bit integer such as a start position in 100-nanosecond units.
    /// </summary>
    public class PropVariant
    {
        public PropVariant()
        {
        }

        public PropVariant(long value)
        {
            Value = value;
        }

        public object Value { get; private set; }
    }

    public class MFRect
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }
}
