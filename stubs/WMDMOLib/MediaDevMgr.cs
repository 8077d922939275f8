// Stand-in for the WMDM device manager (the MediaDevMgr COM class behind IWMDeviceManager2), which
// WmdmDeviceManager connects to and releases on Dispose. No Windows Media Device Manager service exists
// here, so the stand-in holds no connection and has no devices.
using System;

namespace WMDMOLib
{
    public sealed class MediaDevMgr : IDisposable
    {
        public void Dispose()
        {
        }
    }
}
