/*
 * Adapts the native connectivity library to the program's device interfaces. NokiaDeviceManager's
 * constructor initializes the library, opens a device-manager handle and registers a notify
 * callback, and Dispose or finalization releases them in reverse order. GetDevices builds a
 * NokiaDeviceEnumerator that copies the current device list into a managed array, and a factory
 * wraps each CONAPI_DEVICE in a NokiaDevice. GetDeviceByID and the arrival callback each build one
 * NokiaDevice from a single lookup. NokiaDevice reads its identity from the native strings its
 * CONAPI_DEVICE points at and reports most other capabilities as absent or unsupported.
 */
using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using Solbenex.Components.Common;

namespace Solbenex.Components.Device {
    /// <summary>
    /// Wraps one CONAPI_DEVICE copy, and each string property reads native memory again on every
    /// access instead of caching. ID and SerialNumber read the same pointer, so GetDeviceByID
    /// accepts either value.
    /// </summary>
    internal class NokiaDevice : IPortableDevice
    {
        public NokiaDevice(Connectivity.CONAPI_DEVICE conApiDevice) {
            mConApiDevice = conApiDevice;
        }

        // IPortableDevice
        public string ID {
            get { unsafe { return new string(mConApiDevice.pstrSerialNumber); } }
        }
        public string SerialNumber {
            get { unsafe { return new string(mConApiDevice.pstrSerialNumber); } }
        }
        public string Vendor {
            get { unsafe { return new string(mConApiDevice.pstrManufacturer); } }
        }
        public string Product {
            get { unsafe { return new string(mConApiDevice.pstrModel); } }
        }
        public string OperatingSystemName {
            get { return ""; }
        }
        public string OperatingSystemVersion {
            get { return ""; }
        }
        public NameValueCollection Properties {
            get { return null; }
        }
        public string Name {
            get { unsafe { return new string(mConApiDevice.pstrFriendlyName); } }
        }
        public Image Icon {
            get { return null; }
        }
        /// <summary>
        /// Only the first connection entry counts. With no entries, or with a dwMedia outside the
        /// four cases (a combined value such as 0x6 included), the result stays Unknown.
        /// </summary>
        public PhysicalProtocol PhysicalProtocol {
            get {
                PhysicalProtocol protocol = PhysicalProtocol.Unknown;
                if (mConApiDevice.dwNumberOfItems > 0) {
                    Connectivity.CONAPI_CONNECTION_INFO info = (Connectivity.CONAPI_CONNECTION_INFO) Marshal.PtrToStructure(mConApiDevice.pItems, typeof(Connectivity.CONAPI_CONNECTION_INFO));

                    switch (info.dwMedia) {
                        case 0x2:
                            protocol = PhysicalProtocol.Infrared;
                            break;
                        case 0x4:
                            protocol = PhysicalProtocol.Bluetooth;
                            break;
                        case 0x8:
                            protocol = PhysicalProtocol.Usb;
                            break;
                        case 0x10:
                            protocol = PhysicalProtocol.Network;
                            break;
                    }
                }
                return protocol;
            }
        }
        public ApplicationProtocol ApplicationProtocol {
            get { return ApplicationProtocol.Cona; }
        }
        public UsbInfo UsbInfo {
            get { return null; }
        }
        public IEnumerable<IStorage> GetStorages() {
            return new Enumerable<IStorage>(new NokiaStorageEnumerator(this, null));
        }

        /// <summary>
        /// False, in line with GetFile and GetFolder, which always throw NotSupportedException;
        /// files are reached through GetStorages.
        /// </summary>
        public bool SupportsFullPaths {
            get { return false; }
        }

        public IFile GetFile(string fullPath) {
            throw new NotSupportedException();
        }
        public IFolder GetFolder(string fullPath) {
            throw new NotSupportedException();
        }

        public IEnumerable<DecoderCapabilites> GetDecoderCapabilities() {
            return new List<DecoderCapabilites>();
        }

        public bool SupportsPlaylists {
            get { return false; }
        }

        public bool SupportsM3UPlaylist {
            get { return false; }
        }

        public bool IsMounted {
            get {
                return true;
            }
        }

        public event MountDelegate MountEvent;

        /// <summary>
        /// Handed back as IDisposable, so the caller ends the operation by disposing it.
        /// </summary>
        public IDisposable BeginOperation() {
            return new NokiaOperationOptimizer(this);
        }
        public void PackageDiagnostics(ZipFile zipFile, string tag, bool includeSensitiveInformation) {}
        public ConaFileSystemOpener OpenFileSystem() {
            return new ConaFileSystemOpener(SerialNumber);
        }
        /// <summary>
        /// Returns a copy of the stored struct whose pointer fields still refer to the same native
        /// strings.
        /// </summary>
        public Connectivity.CONAPI_DEVICE AsCona() {
            return mConApiDevice;
        }

        private Connectivity.CONAPI_DEVICE mConApiDevice;
    }

    /// <summary>
    /// Takes a snapshot in its constructor, so devices that arrive later are not seen and Reset
    /// replays the same array.
    /// </summary>
    internal class NokiaDeviceEnumerator : IEnumerator<Connectivity.CONAPI_DEVICE> {
        public unsafe NokiaDeviceEnumerator(IntPtr deviceManagerHandle) {
            if (deviceManagerHandle != IntPtr.Zero) {
                uint result = 0;
                fixed (int* pDeviceCount = &mDeviceCount) {
                    result = Connectivity.CONAGetDeviceCount(deviceManagerHandle, pDeviceCount);
                }
                // Only a successful count above zero allocates; a zero count leaves mDevices null
                // and the enumeration empty.
                if ((result == 0) && (mDeviceCount > 0)) {
                    // Unmanaged memory, released in the finally below even if copying throws.
                    IntPtr pDevices = Marshal.AllocHGlobal(mDeviceCount * Marshal.SizeOf(typeof(Connectivity.CONAPI_DEVICE)));
                    try {
                        fixed (int* pDeviceCount = &mDeviceCount) {
                            // This call can rewrite mDeviceCount through the pinned pointer, and
                            // the array and loop below use whatever value it leaves.
                            result = Connectivity.CONAGetDevices(deviceManagerHandle, pDeviceCount, pDevices);
                        }
                        if (result == 0) {
                            mDevices = new Connectivity.CONAPI_DEVICE[mDeviceCount];
                            IntPtr ptr = pDevices;
                            for (int i = 0; i < mDeviceCount; ++i) {
                                mDevices[i] = (Connectivity.CONAPI_DEVICE)Marshal.PtrToStructure(ptr, typeof(Connectivity.CONAPI_DEVICE));
                                // Advances by the managed struct size. PtrToStructure copies field
                                // values, so the array entries outlive the freed buffer, though
                                // their char* fields remain bare addresses.
                                ptr = (IntPtr)(ptr.ToInt32() + Marshal.SizeOf(typeof(Connectivity.CONAPI_DEVICE)));
                            }
                        } else {
                            // Resets the count so that MoveNext returns false at once instead of
                            // reaching a null array.
                            mDeviceCount = 0;
                        }

                    } finally {
                        Marshal.FreeHGlobal(pDevices);
                    }
                }
            }
        }

        // IEnumerator
        public Connectivity.CONAPI_DEVICE Current {
            get {
                // Valid only after MoveNext has returned true: mIndex is -1 before the first call
                // and equals mDeviceCount after the end.
                if (mIndex < 0 || mIndex >= mDeviceCount) {
                    throw new InvalidOperationException();
                }
                return mDevices[mIndex];
            }
        }

        object System.Collections.IEnumerator.Current {
            get { return Current; }
        }

        /// <summary>
        /// mIndex stops at mDeviceCount, so calls past the end keep returning false. With 2 devices
        /// it goes -1→0 true, 0→1 true, 1→2 false, then stays at 2.
        /// </summary>
        public bool MoveNext() {
            if (mIndex < mDeviceCount) {
                ++mIndex;
            }
            return (mIndex < mDeviceCount);
        }

        public void Reset() {
            mIndex = -1;
        }

        public void Dispose() {
            mDevices = null;
        }
        int mDeviceCount;
        Connectivity.CONAPI_DEVICE[] mDevices;
        int mIndex = -1;
    }

    /// <summary>
    /// Owns the library initialization, the device-manager handle and the callback registration. It
    /// should be disposed to release them; the finalizer releases them too if Dispose is never
    /// called.
    /// </summary>
    public class NokiaDeviceManager : IDeviceManager, IDisposable {
        public unsafe NokiaDeviceManager() {
            try {
                uint result;

                // Any exception from the call, for example a DllNotFoundException when the library
                // is absent, becomes a nonzero status so that nothing further is attempted.
                try {
                    result = Connectivity.CONAInitialize(11, "Nokia", IntPtr.Zero); // request communication supporting version 11
                } catch (Exception) {
                    result = 0x80100000;
                }

                if (result == 0) {
                    // Set before CONAOpenDM so that Dispose still uninitializes the library when
                    // opening the device manager fails.
                    mCONAInitialized = true;
                    fixed (IntPtr* pDeviceManagerHandle = &mDeviceManagerHandle) {
                        result = Connectivity.CONAOpenDM(pDeviceManagerHandle);
                    }

                    if (result == 0) {
                        // Kept in a field so the delegate stays reachable while native code holds
                        // its function pointer; a collected delegate would leave the library
                        // calling into freed code.
                        mDeviceManagerDelegate = new Connectivity.CallBack(this.DeviceNotifyCallBack);
                        result = Connectivity.CONARegisterNotifyCallback(mDeviceManagerHandle, 0, mDeviceManagerDelegate);
                        if (result != 0) {
                            // Cleared so that Dispose skips its second CONARegisterNotifyCallback
                            // call when registration failed.
                            mDeviceManagerDelegate = null;
                        }
                    }
                }
            } catch (Exception) {}
        }

        ~NokiaDeviceManager() {
            Dispose(false);
        }

        // IDisposable
        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Does the same work from Dispose and from the finalizer, and mDisposed turns repeat calls
        /// into no-ops. It undoes the constructor's steps in reverse: callback, handle, then
        /// library, skipping any step whose setup never succeeded. Exceptions are swallowed so the
        /// finalizer cannot throw.
        /// </summary>
        private void Dispose(bool disposing) {
            try {
                if (!mDisposed) {
                    if (mDeviceManagerDelegate != null) {
                        Connectivity.CONARegisterNotifyCallback(mDeviceManagerHandle, 1, mDeviceManagerDelegate);
                    }
                    if (mDeviceManagerHandle != IntPtr.Zero) {
                        Connectivity.CONACloseDM(mDeviceManagerHandle);
                    }
                    if (mCONAInitialized) {
                        Connectivity.CONAUninitialize(0);
                    }
                    mDisposed = true;
                }
            } catch (Exception) {}
        }
        /// <summary>
        /// The device list is read while this method runs, because NokiaDeviceEnumerator queries
        /// the library in its constructor; with a zero handle the result is empty.
        /// </summary>
        public IEnumerable<IPortableDevice> GetDevices() {
            FactoryEnumerator<IPortableDevice, Connectivity.CONAPI_DEVICE>.FactoryDelegate enumerateHandler = delegate(Connectivity.CONAPI_DEVICE obj) { return new NokiaDevice(obj); };
            FactoryEnumerator<IPortableDevice, Connectivity.CONAPI_DEVICE> enumerator = new FactoryEnumerator<IPortableDevice, Connectivity.CONAPI_DEVICE>(new NokiaDeviceEnumerator(mDeviceManagerHandle), enumerateHandler);
            return new Enumerable<IPortableDevice>(enumerator);
        }
        /// <summary>
        /// Returns null when the lookup fails. deviceID is passed as a serial number, which is what
        /// NokiaDevice.ID returns.
        /// </summary>
        public unsafe IPortableDevice GetDeviceByID(string deviceID) {
            IPortableDevice device = null;

            Connectivity.CONAPI_DEVICE d = new Connectivity.CONAPI_DEVICE();
            uint result = Connectivity.CONAGetDevice(mDeviceManagerHandle, deviceID, &d);
            if (result == 0) {
                device = new NokiaDevice(d);
            }
            return device;
        }

        public event DeviceArrivedDelegate DeviceArrived;

        public event DeviceRemovedDelegate DeviceRemoved;

        public string ID {
            get {
                return NokiaDeviceManager.sID;
            }
        }

        public static string sID {
            get {
                return "NokiaPcSuite";
            }
        }

        /// <summary>
        /// Registered in the constructor, and only the low 16 bits of dwStatus pick the case, so
        /// 0x00030002 counts as 2, a removal. Status 1 looks the device up again and raises
        /// DeviceArrived only if that lookup succeeds. Other values are ignored, and the method
        /// returns 0 in every case.
        /// </summary>
        private unsafe uint DeviceNotifyCallBack(int dwStatus, [MarshalAs(UnmanagedType.LPWStr)] string pstrSerialNumber) {
            switch ((uint)(dwStatus & 0xFFFF)) {
                case 1:
                    unsafe {
                        Connectivity.CONAPI_DEVICE device = new Connectivity.CONAPI_DEVICE();
                        if (Connectivity.CONAGetDevice(mDeviceManagerHandle, pstrSerialNumber, &device) == 0) {
                            if (DeviceArrived != null) {
                                DeviceArrived(new NokiaDevice(device));
                            }
                        }
                    }
                    break;
                case 2:
                    if (DeviceRemoved != null) {
                        DeviceRemoved(pstrSerialNumber);
                    }
                    break;
            }
            return 0;
        }

        /// <summary>
        /// Stays zero when CONAOpenDM fails or is never reached. NokiaDeviceEnumerator then yields
        /// nothing and Dispose skips CONACloseDM.
        /// </summary>
        private IntPtr mDeviceManagerHandle = IntPtr.Zero;

        private Connectivity.CallBack mDeviceManagerDelegate;

        private bool mDisposed;
        private bool mCONAInitialized;
    }
}
