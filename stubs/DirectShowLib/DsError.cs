// Stands in for DirectShowLib's DsError (not served on NuGet): turns a failing HRESULT into an exception.
using System.Runtime.InteropServices;

namespace DirectShowLib
{
    public static class DsError
    {
        /// <summary>
        /// Does nothing for a success code (zero or positive); a failure code throws the framework's
        /// exception for it, a COMException for DirectShow's own codes.
        /// </summary>
        public static void ThrowExceptionForHR(int hr)
        {
            if (hr < 0)
            {
                Marshal.ThrowExceptionForHR(hr);
            }
        }
    }
}
