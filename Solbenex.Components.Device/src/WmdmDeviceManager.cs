/*
 * Exposes a device manager through IDeviceManager, reporting device arrival and removal as events
 * and freeing its native state through the dispose pattern. Dispose(true) releases resources, then
 * disposes mDeviceManager2 in a finally block, while Dispose(false) only releases resources. The
 * mDisposed flag makes the release run once.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;


namespace Solbenex.Components.Device
{
    public partial class WmdmDeviceManager : IDeviceManager, IDisposable
    {
        private readonly IDisposable mDeviceManager2;
        private unsafe CSecureChannelClient* mSecureChannelClient;
        private uint mNotificationCookie;
        private unsafe IWMDMNotification* mICallbackObject;
        private bool mDisposed;

        public virtual event DeviceArrivedDelegate DeviceArrived;

        protected virtual void raise_DeviceArrived(IPortableDevice value0)
        {
            // Reading the event into a local before the null check means a handler removed between
            // the check and the call cannot cause a null invocation.
            DeviceArrivedDelegate p = null;
            p = DeviceArrived;
            if (p != null) p(value0);
        }

        public virtual event DeviceRemovedDelegate DeviceRemoved;

        protected virtual void raise_DeviceRemoved(string value0)
        {
            DeviceRemovedDelegate p = null;
            p = DeviceRemoved;
            if (p != null) p(value0);
        }

        public virtual string ID
        {
            get { return "wmdm"; }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    DisposeManaged();
                }
                finally
                {
                    // Placed in finally so mDeviceManager2 is disposed even if releasing resources
                    // throws.
                    mDeviceManager2.Dispose();
                }
            }
            else
            {
                // With disposing false, mDeviceManager2 is left alone and only the release step
                // runs.
                ReleaseResources();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void DisposeManaged()
        {
            if (!mDisposed)
            {
                ReleaseResources();
                mDisposed = true;
            }
        }

        private unsafe void ReleaseResources()
        {
            if (!mDisposed)
            {
                try
                {
                    // Any exception is swallowed so the secure channel pointer is still handled
                    // and mDisposed is still set.
                    UnregisterForNotifications();
                }
                catch (Exception)
                {
                }
                var ptr01 = mSecureChannelClient;
                // The null check skips the call when no client pointer was ever set.
                if (ptr01 != null) Module1.ug(ptr01, 1u);
                mDisposed = true;
            }
        }
    }
}
