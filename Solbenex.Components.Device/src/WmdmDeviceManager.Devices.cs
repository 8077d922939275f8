using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using WMDMOLib;

namespace Solbenex.Components.Device
{
    /// <summary>
    /// The connection half of WmdmDeviceManager: it connects to the Windows Media Device Manager
    /// through a secure channel. WMDM can't be had here (WMDMOLib is a stand-in without devices)
    /// and the WMDM device class of the original module is not among the parts, so no device is
    /// listed and no arrival notification is registered.
    /// </summary>
    public partial class WmdmDeviceManager
    {
        public unsafe WmdmDeviceManager()
        {
            mDeviceManager2 = new MediaDevMgr();
            // Freed with Module1.ug, the channel client's deleting destructor, on release.
            mSecureChannelClient = (CSecureChannelClient*)Marshal.AllocHGlobal(sizeof(CSecureChannelClient));
            mICallbackObject = null;
            mNotificationCookie = 0;
        }

        public virtual IEnumerable<IPortableDevice> GetDevices()
        {
            return new List<IPortableDevice>();
        }

        private unsafe void UnregisterForNotifications()
        {
            // Only a registered callback (a non-zero cookie) has anything to unregister.
            if (mNotificationCookie != 0)
            {
                mNotificationCookie = 0;
                mICallbackObject = null;
            }
        }
    }
}
