// Stand-in for SharePodLib: device-change notification for iPods. Listening is tracked, but no
// iPod ever arrives or leaves here, so the events are never raised.
using System;

namespace SharePodLib
{
    public static class Device
    {
        public delegate void IPodConnectedHandler(IPod iPod);
        public delegate void IPodDisconnectedHandler(EventArgs args);

        private static IntPtr listeningWindow = IntPtr.Zero;

        public static event IPodConnectedHandler IPodConnected;
        public static event IPodDisconnectedHandler IPodDisconnected;

        /// <summary>Starts watching for iPods; notifications arrive through the given window.</summary>
        public static void ListenForDeviceChanges(IntPtr windowHandle)
        {
            listeningWindow = windowHandle;
        }

        public static void StopListeningForDeviceChanges()
        {
            listeningWindow = IntPtr.Zero;
        }
    }

    /// <summary>Raised through IPodDisconnected when an iPhone (which has no drive) leaves.</summary>
    public class IPhoneDisconnectEventArgs : EventArgs
    {
    }

    /// <summary>Raised through IPodDisconnected when an iPod with a drive leaves.</summary>
    public class StandardIPodDisconnectEventArgs : EventArgs
    {
        private readonly string driveLetter;

        public StandardIPodDisconnectEventArgs(string driveLetter)
        {
            this.driveLetter = driveLetter;
        }

        public string DriveLetter
        {
            get { return driveLetter; }
        }
    }
}
