/*
 * Turns Windows device-change messages into two events. Create makes a hidden window and registers
 * it for device-interface notifications. WndProc picks DeviceArrived or DeviceRemoved from each
 * WM_DEVICECHANGE message's event code. Dispose unregisters and then destroys the window. The
 * handlers run on the thread that pumps the window's messages.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Solbenex.Components.Common;

namespace Solbenex.Components.Device
{
    /// <summary>
    /// The header every device broadcast structure starts with.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct DEV_BROADCAST_HDR
    {
        public uint dbcc_size;
        public uint dbcc_devicetype;
        public uint dbcc_reserved;
    }

    /// <summary>
    /// Raised with the WM_DEVICECHANGE message's lParam (the broadcast structure) and wParam (the
    /// event code).
    /// </summary>
    public delegate void WinDeviceNotificationEventHandler(object sender, IntPtr lParam, IntPtr wParam);

    /// <summary>
    /// A hidden window that registers for the arrival and removal of device interfaces of every
    /// class and raises DeviceArrived and DeviceRemoved for the WM_DEVICECHANGE messages it gets.
    /// </summary>
    public class WinDeviceNotification : NativeWindow, IDisposable
    {
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct DEV_BROADCAST_DEVICEINTERFACE
        {
            public uint dbcc_size;
            public uint dbcc_devicetype;
            public uint dbcc_reserved;
            public Guid dbcc_classguid;
            /// <summary>
            /// SizeConst fixes the marshalled size of the structure, and that size goes into
            /// dbcc_size when the filter is built.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 255)]
            public string dbcc_name;
        }

        private const int WM_DEVICECHANGE = 0x0219;
        private const int DBT_DEVICEARRIVAL = 0x8000;
        private const int DBT_DEVICEREMOVECOMPLETE = 0x8004;
        private const uint DBT_DEVTYP_DEVICEINTERFACE = 5;
        private const uint DEVICE_NOTIFY_WINDOW_HANDLE = 0;
        /// <summary>
        /// Flag 0 says hRecipient is a window handle. Adding ALL_INTERFACE_CLASSES makes Windows
        /// report every interface class rather than the one named in dbcc_classguid.
        /// </summary>
        private const uint DEVICE_NOTIFY_ALL_INTERFACE_CLASSES = 4;

        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr RegisterDeviceNotification(IntPtr hRecipient, ref DEV_BROADCAST_DEVICEINTERFACE notificationFilter, uint flags);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool UnregisterDeviceNotification(IntPtr handle);

        /// <summary>
        /// Zero means nothing is registered, so Dispose has nothing to unregister.
        /// </summary>
        private IntPtr notificationHandle = IntPtr.Zero;
        private bool disposed;

        public event WinDeviceNotificationEventHandler DeviceArrived;
        public event WinDeviceNotificationEventHandler DeviceRemoved;

        private WinDeviceNotification()
        {
        }

        /// <summary>
        /// Makes the window and registers it. Where Windows' device notifications can't be had
        /// (not on Windows), the object is still made and never raises an event.
        /// </summary>
        public static WinDeviceNotification Create()
        {
            WinDeviceNotification notification = new WinDeviceNotification();
            try
            {
                // The window must exist before registering, because its Handle is the recipient
                // passed to RegisterDeviceNotification.
                notification.CreateHandle(new CreateParams());
                DEV_BROADCAST_DEVICEINTERFACE filter = new DEV_BROADCAST_DEVICEINTERFACE();
                filter.dbcc_size = (uint)Marshal.SizeOf(typeof(DEV_BROADCAST_DEVICEINTERFACE));
                filter.dbcc_devicetype = DBT_DEVTYP_DEVICEINTERFACE;
                notification.notificationHandle = RegisterDeviceNotification(notification.Handle, ref filter,
                    DEVICE_NOTIFY_WINDOW_HANDLE | DEVICE_NOTIFY_ALL_INTERFACE_CLASSES);
            }
            catch (Exception e)
            {
                // A failure here is logged and swallowed, and the object is returned anyway, so
                // callers always get an instance whose events may simply never fire.
                ErrorLog.Default.WriteWarning(e, "Device notifications are not available");
            }
            return notification;
        }

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_DEVICECHANGE)
            {
                // Only the arrival and remove-complete codes raise events; any other code passes
                // through to the default handling without one.
                int eventCode = m.WParam.ToInt32();
                WinDeviceNotificationEventHandler handler = null;
                if (eventCode == DBT_DEVICEARRIVAL)
                {
                    handler = DeviceArrived;
                }
                else if (eventCode == DBT_DEVICEREMOVECOMPLETE)
                {
                    handler = DeviceRemoved;
                }
                if (handler != null)
                {
                    // lParam points at the broadcast structure, which starts with
                    // DEV_BROADCAST_HDR; handlers should read it during the call.
                    handler(this, m.LParam, m.WParam);
                }
            }
            // Every message, including WM_DEVICECHANGE, still reaches the default window
            // procedure.
            base.WndProc(ref m);
        }

        public void Dispose()
        {
            if (!disposed)
            {
                // Set first, so a second Dispose does nothing.
                disposed = true;
                if (notificationHandle != IntPtr.Zero)
                {
                    UnregisterDeviceNotification(notificationHandle);
                    notificationHandle = IntPtr.Zero;
                }
                // The window is destroyed only after unregistering, because the registration
                // targets this window's handle.
                DestroyHandle();
            }
        }
    }
}
