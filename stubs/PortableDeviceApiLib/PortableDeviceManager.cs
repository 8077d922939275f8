// Stand-in for PortableDeviceApiLib (WPD COM interop): the device manager and the device object.
// No Windows Portable Devices service exists here, so the manager lists no devices and no device
// id can be opened.
using System;
using System.Runtime.InteropServices;

namespace PortableDeviceApiLib
{
    internal static class WpdErrors
    {
        /// <summary>HRESULT_FROM_WIN32(ERROR_NOT_FOUND).</summary>
        public const int E_NOT_FOUND = unchecked((int)0x80070490);
        /// <summary>The device has not been opened.</summary>
        public const int E_WPD_DEVICE_NOT_OPEN = unchecked((int)0x80042002);
    }

    public class PortableDeviceManager
    {
        /// <summary>
        /// Called first with a null buffer to read the count, then with a buffer of that size.
        /// There are no devices, so the count is always 0 and the buffer is left untouched.
        /// </summary>
        public void GetDevices(ref string pPnPDeviceIDs, ref uint pcPnPDeviceIDs)
        {
            pcPnPDeviceIDs = 0;
        }
    }

    public class PortableDevice
    {
        public void Open(string pszPnPDeviceID, IPortableDeviceValues pClientInfo)
        {
            throw new COMException("No portable device with id '" + pszPnPDeviceID + "' is connected.", WpdErrors.E_NOT_FOUND);
        }

        public void Content(out IPortableDeviceContent ppContent)
        {
            throw new COMException("The portable device is not open.", WpdErrors.E_WPD_DEVICE_NOT_OPEN);
        }

        public void Advise(uint dwFlags, IPortableDeviceEventCallback pCallback, IPortableDeviceValues pParameters, out string ppszCookie)
        {
            throw new COMException("The portable device is not open.", WpdErrors.E_WPD_DEVICE_NOT_OPEN);
        }

        public void Unadvise(string pszCookie)
        {
            throw new COMException("The portable device is not open.", WpdErrors.E_WPD_DEVICE_NOT_OPEN);
        }

        /// <summary>Closing a device that is not open does nothing.</summary>
        public void Close()
        {
        }
    }
}
