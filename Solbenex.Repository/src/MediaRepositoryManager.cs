/*
 * Finds portable media devices through MSC, WPD and DNTP device managers combined into one
 * aggregate manager, turns each arriving device into a media repository, and reports arrivals and
 * departures to subscribers. An arrival runs through CreateDeviceRepository, which reloads the
 * local adapter set and picks a repository kind: iPod, PspRepository for one fixed adapter GUID,
 * DeviceRepository, or a proxy around it. It also binds an adapter and rejects hidden, unmounted
 * default-adapter and duplicate devices. Accepted repositories are recorded in idMap under the
 * lock object. That lets removals reported by device ID be translated back to repository IDs, and
 * lets a second connection of the same hardware serial be detected. DNTP scan and Bonjour
 * notifications are re-raised with this object as sender. AnnounceConnectedRepositories replays
 * arrival for devices already present, so subscribers need to attach to ArrivedEvent before
 * calling it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Solbenex.Components.Common;
using Solbenex.Components.Device;
using Solbenex.Components.DeviceAdapters;
using Solbenex.Components.DeviceUtilities;
using Solbenex.PersistentMediaLibrary;
using SharePodLib;
using System.Net;
using System.Threading;
using System.IO;

namespace Solbenex.Repository
{
    public class MediaRepositoryManager : IMediaRepositoryManager, IDisposable
    {
        #region Instance Data Members

        /// <summary>
        /// The DNTP scan, Bonjour, not-supported and upgrade events start with an empty delegate,
        /// so the handlers below invoke them without a null check. deviceSettingsMigration and
        /// deviceRejected start null and are tested before each raise.
        /// </summary>
        private event EventHandler dntpScanStarted = delegate { };
        private event EventHandler dntpScanStopped = delegate { };
        private event ProgressDelegate dntpScanProgress = delegate { };
        private event EventHandler bonjourFailedToStart = delegate { };

        private event EventHandler<DeviceInfoEventArgs> deviceNotSupported = delegate { };
        private event EventHandler<DeviceInfoEventArgs> clientUpgradeRequest = delegate { };
        private event EventHandler<DeviceInfoEventArgs> deviceSettingsMigration;
        private event EventHandler<DeviceInfoEventArgs> deviceRejected;

        /// <summary>
        /// Arrival and departure use plain += and -=; their raisers copy the field to a local
        /// before testing it for null.
        /// </summary>
        private event ArrivedDelegate _arrivedEvent;
        private event DepartedDelegate _departedEvent;

        private readonly IDeviceManager _deviceManager;
        private readonly DntpDeviceManager _dntpDeviceManager;
        /// <summary>
        /// When true, each DeviceRepository is wrapped in a ProxyMediaRepository before being
        /// announced.
        /// </summary>
        private readonly bool proxyDevices;

        /// <summary>
        /// Set once the dispose path has run, so a second Dispose or a later finalizer call does
        /// nothing more.
        /// </summary>
        private bool _disposed;

        // default adapter
        private const string DefaultAdapterGuid = "abe6aa53-1e79-480c-9e75-335ea590239d";

        /// <summary>
        /// Guards idMap; DeviceArrived, DeviceRemoved and IsRepoAlreadyMounted all take it.
        /// </summary>
        private readonly object that = new object();
        /// <summary>
        /// Maps repository ID to a pair: the device ID as reported by the device manager, and the
        /// original serial extracted from the repository InstanceId. Entries are added on arrival
        /// and removed on departure.
        /// </summary>
        private readonly IDictionary<string, System.Tuple<string, string>> idMap = new Dictionary<string, System.Tuple<string, string>>();

        #endregion

        #region Public Implementation

        #region Constructor / Destructor

        public MediaRepositoryManager(bool proxyDevices, bool useBonjour, bool dumpDntpFsList, bool zipDntpFsList)
        {
            this.proxyDevices = proxyDevices;

            // A manager whose constructor throws is logged and left out, so the aggregate may hold
            // fewer than three managers.
            var deviceManagers = new List<IDeviceManager>();

            CreateDeviceManager<MSCDeviceManager>(deviceManagers);
            CreateDeviceManager<WpdDeviceManager>(deviceManagers);
            // Only the DNTP manager is kept in a field, because the scan, connect and detach calls
            // below need it directly. It is null if its constructor threw, which is why every DNTP
            // call below tests for null first.
            _dntpDeviceManager = CreateDeviceManager<DntpDeviceManager>(deviceManagers);

            if (_dntpDeviceManager != null)
            {
                _dntpDeviceManager.BonjourFailedToStart += OnBonjourFailedToStart;
                _dntpDeviceManager.UseBonjour = useBonjour;
                _dntpDeviceManager.DumpFsList = dumpDntpFsList;
                _dntpDeviceManager.ZipFsList = zipDntpFsList;

                ((IDeviceScanner)_dntpDeviceManager).Started += OnDeviceScanStarted;
                ((IDeviceScanner)_dntpDeviceManager).Stopped += OnDeviceScanStopped;
                ((IDeviceScanner)_dntpDeviceManager).Progress += OnDeviceScanProgress;
            }

            // Arrivals and removals from every manager reach DeviceArrived and DeviceRemoved
            // through this single aggregate.
            _deviceManager = new AggregateDeviceManager(deviceManagers.ToArray());
            _deviceManager.DeviceArrived += DeviceArrived;
            _deviceManager.DeviceRemoved += DeviceRemoved;
        }

        /// <summary>
        /// Finalizer path: passing false means only the flag is set, and the aggregate manager is
        /// not touched from the finalizer thread.
        /// </summary>
        ~MediaRepositoryManager()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            // Suppressing finalization after explicit disposal keeps the finalizer from running
            // Dispose(false) later.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Any exception from disposing the aggregate manager is caught and discarded. In that case
        /// the flag assignment is skipped, so _disposed stays false.
        /// </summary>
        private void Dispose(bool disposing)
        {
            try
            {
                if (!_disposed)
                {
                    if (disposing)
                    {
                        var disposable = _deviceManager as IDisposable;
                        if (disposable != null)
                        {
                            disposable.Dispose();
                        }
                    }

                    _disposed = true;
                }
            }
            catch (Exception)
            { }
        }

        #endregion

        #region Functions

        /// <summary>
        /// Raises arrival for every device the aggregate already knows, through the same
        /// DeviceArrived path used for live arrivals, so each device gets a repository and an idMap
        /// entry. The loop returns early once CommonFunctions.AppShutdown is set, after finishing
        /// the device in hand. The using block still disposes the TimeLogger on that early return.
        /// </summary>
        public void AnnounceConnectedRepositories()
        {
            using (var logger = new TimeLogger("Announced connected repositories"))
            {
                foreach (var device in _deviceManager.GetDevices())
                {
                    DeviceArrived(device);

                    if (CommonFunctions.AppShutdown)
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing when the DNTP manager could not be created.
        /// </summary>
        public void ConnectPersistedDntpDevices()
        {
            if (_dntpDeviceManager != null)
            {
                _dntpDeviceManager.ConnectPersistedDevices();
            }
        }

        /// <summary>
        /// Returns false both when there is no DNTP manager and when Connect returns null; true
        /// only reflects that Connect returned a device.
        /// </summary>
        public bool ConnectDntpDevice(IPAddress ipAddress)
        {
            var connected = false;

            if (_dntpDeviceManager != null)
            {
                var device = _dntpDeviceManager.Connect(ipAddress, true);
                connected = device != null;
            }

            return connected;
        }

        // Use for Gadget communication with non-default port
        public bool ConnectDntpDevice(IPAddress ipAddress, short port)
        {
            var connected = false;

            if (_dntpDeviceManager != null)
            {
                var device = _dntpDeviceManager.Connect(ipAddress, port, true);
                connected = device != null;
            }

            return connected;
        }

        /// <summary>
        /// Start and Stop go through the IDeviceScanner interface. Their state and progress come
        /// back through the handlers attached in the constructor.
        /// </summary>
        public void StartScanForDntpDevices()
        {
            if (_dntpDeviceManager != null)
            {
                ((IDeviceScanner)_dntpDeviceManager).Start();
            }
        }

        public void StopScanForDntpDevices()
        {
            if (_dntpDeviceManager != null)
            {
                ((IDeviceScanner)_dntpDeviceManager).Stop();
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Fires after the DntpDeviceManager has started scanning for new devices
        /// </summary>
        public event EventHandler DntpScanStarted
        {
            // Combine and Remove keep the initial empty delegate in the chain, so the field does
            // not become null after the last subscriber leaves.
            add { dntpScanStarted = Delegate.Combine(dntpScanStarted, value) as EventHandler; }
            remove { dntpScanStarted = Delegate.Remove(dntpScanStarted, value) as EventHandler; }
        }

        /// <summary>
        /// Fires after the DntpDeviceManager has stopped scanning for new devices
        /// </summary>
        public event EventHandler DntpScanStopped
        {
            add { dntpScanStopped = Delegate.Combine(dntpScanStopped, value) as EventHandler; }
            remove { dntpScanStopped = Delegate.Remove(dntpScanStopped, value) as EventHandler; }
        }

        /// <summary>
        /// Fires during the DntpDeviceManager scanning if progress messages are available. percentComplete
        /// is the 0-1 fraction representation of the actual percentage.
        /// </summary>
        public event ProgressDelegate DntpScanProgress
        {
            add { dntpScanProgress = Delegate.Combine(dntpScanProgress, value) as ProgressDelegate; }
            remove { dntpScanProgress = Delegate.Remove(dntpScanProgress, value) as ProgressDelegate; }
        }

        public event EventHandler BonjourFailedToStart
        {
            add { bonjourFailedToStart = Delegate.Combine(bonjourFailedToStart, value) as EventHandler; }
            remove { bonjourFailedToStart = Delegate.Remove(bonjourFailedToStart, value) as EventHandler; }
        }

        public event EventHandler<DeviceInfoEventArgs> DeviceNotSupported
        {
            add { deviceNotSupported = Delegate.Combine(deviceNotSupported, value) as EventHandler<DeviceInfoEventArgs>; }
            remove { deviceNotSupported = Delegate.Remove(deviceNotSupported, value) as EventHandler<DeviceInfoEventArgs>; }
        }

        public event EventHandler<DeviceInfoEventArgs> ClientUpgradeRequest
        {
            add { clientUpgradeRequest = Delegate.Combine(clientUpgradeRequest, value) as EventHandler<DeviceInfoEventArgs>; }
            remove { clientUpgradeRequest = Delegate.Remove(clientUpgradeRequest, value) as EventHandler<DeviceInfoEventArgs>; }
        }

        public event EventHandler<DeviceInfoEventArgs> DeviceSettingsMigration
        {
            add { deviceSettingsMigration = Delegate.Combine(deviceSettingsMigration, value) as EventHandler<DeviceInfoEventArgs>; }
            remove { deviceSettingsMigration = Delegate.Remove(deviceSettingsMigration, value) as EventHandler<DeviceInfoEventArgs>; }
        }

        public event EventHandler<DeviceInfoEventArgs> DeviceRejected
        {
            add { deviceRejected = Delegate.Combine(deviceRejected, value) as EventHandler<DeviceInfoEventArgs>; }
            remove { deviceRejected = Delegate.Remove(deviceRejected, value) as EventHandler<DeviceInfoEventArgs>; }
        }
 
        #endregion

        #endregion

        #region Private Implementation

        #region DeviceScan event handlers

        /// <summary>
        /// Re-raise the DNTP manager's scan events with this object as sender; the progress
        /// fraction is passed through unchanged.
        /// </summary>
        private void OnDeviceScanProgress(double percentComplete)
        {
            dntpScanProgress(percentComplete);
        }

        private void OnDeviceScanStopped(object sender, EventArgs e)
        {
            dntpScanStopped(this, e);
        }

        private void OnDeviceScanStarted(object sender, EventArgs e)
        {
            dntpScanStarted(this, e);
        }

        private void OnBonjourFailedToStart(object sender, EventArgs e)
        {
            // The incoming EventArgs is dropped and EventArgs.Empty is sent instead.
            bonjourFailedToStart(this, EventArgs.Empty);
        }

        #endregion

        /// <summary>
        /// Decides iPod handling in three stages. A CAP device is never treated as one. A USB VID
        /// that is present but not 05ac, compared lower-cased, rejects it. Otherwise, including
        /// when no VID is known, the first storage must contain iTunesCDB or iTunesDB under the
        /// iTunes folder path of some registered SharePodLib file system.
        /// </summary>
        private static bool IsIPod(IPortableDevice device)
        {
            if (device.ApplicationProtocol == ApplicationProtocol.CommonAccessoryProtocol)
            {
                return false;
            }

            if (device.UsbInfo != null && !string.IsNullOrEmpty(device.UsbInfo.VID))
            {
                if (!device.UsbInfo.VID.ToLower().Equals("05ac"))
                {
                    return false;
                }
            }

            // Only the first storage is inspected; a device with no storages yields false.
            var storage = GetFirstStorage(device);

            if (storage != null)
            {
                foreach (var fileSystem in SharePodLib.SharePodLib.RegisteredFileSystems)
                {
                    var iTunesFolderPath = fileSystem.ITunesFolderPath;

                    // Drop everything up to the first colon and switch to forward slashes, so the
                    // path is relative to the storage root. For example, C:\a\b becomes /a/b
                    // before the file name is appended.
                    var colonIndex = iTunesFolderPath.IndexOf(':');

                    if (colonIndex >= 0)
                    {
                        iTunesFolderPath = iTunesFolderPath.Substring(colonIndex + 1);
                    }

                    iTunesFolderPath = iTunesFolderPath.Replace('\\', '/');

                    // iTunesCDB is probed before iTunesDB; finding either one is enough.
                    var path = Path.Combine(iTunesFolderPath, "iTunesCDB");
                    if (DevicePath.FileExists(storage.RootFolder, path))
                    {
                        return true;
                    }

                    path = Path.Combine(iTunesFolderPath, "iTunesDB");
                    if (DevicePath.FileExists(storage.RootFolder, path))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the first storage the enumeration yields, or null when it yields none.
        /// </summary>
        private static IStorage GetFirstStorage(IPortableDevice device)
        {
            IStorage storage = null;

            foreach (var storageOnDevice in device.GetStorages())
            {
                storage = storageOnDevice;
                break;
            }

            return storage;
        }

        public event ArrivedDelegate ArrivedEvent
        {
            add { _arrivedEvent += value; }
            remove { _arrivedEvent -= value; }
        }

        public event DepartedDelegate DepartedEvent
        {
            add { _departedEvent += value; }
            remove { _departedEvent -= value; }
        }

        #region Event handlers

        /// <summary>
        /// A null repository means the device was rejected, unsupported or failed; in that case
        /// nothing is recorded or announced.
        /// </summary>
        private void DeviceArrived(IPortableDevice device)
        {
            var iMediaRepository = CreateDeviceRepository(device);

            if (iMediaRepository != null)
            {
                lock(that)
                {
                    // cache DNTP Gadget ID
                    var origSerial = Hardware.ExtractOriginalDeviceSerial(iMediaRepository.InstanceId);
                    // Keyed by repository ID, so a repeated arrival with the same repository ID
                    // overwrites the earlier entry instead of throwing. The entry is written
                    // before subscribers are called.
                    idMap[iMediaRepository.ID] = Tuple.Create(device.ID, origSerial);
                }
            }

            // Copy the delegate to a local so an unsubscribe between the null test and the call
            // cannot leave it null.
            var callback = _arrivedEvent;

            if (iMediaRepository != null && callback != null)
            {
                callback(iMediaRepository);
            }
        }

        /// <summary>
        /// Removal arrives with the device manager's ID, but subscribers were given repository IDs
        /// on arrival. The map is scanned for the entry whose device ID matches. On a hit, deviceId
        /// is replaced by the repository key and the entry is removed; on a miss, the raw device ID
        /// is passed through. Example: with the map {R1 → (D7, S)}, a removal of D7 raises
        /// DepartedEvent with R1 and empties the map.
        /// </summary>
        private void DeviceRemoved(string deviceId)
        {
            var callback = _departedEvent;

            string idToRemove;

            lock(that)
            {
                idToRemove = null;
                foreach (var key in idMap.Keys)
                {
                    if (idMap[key].Item1 == deviceId)
                    {
                        deviceId = key;
                        idToRemove = key;
                        break;
                    }
                }

                // We'll keep our map up to date on device removal
                if (idToRemove != null)
                {
                    idMap.Remove(idToRemove);
                }
            }

            if (callback != null)
            {
                callback(deviceId);
            }
        }

        #endregion

        /// <summary>
        /// Turns a device into a repository, or returns null. Order matters here. The local adapter
        /// set is reloaded first so binding sees current adapters, iPods return before any adapter
        /// work, and adapter persistence is initialized before BindAdapter. A sync lock, taken when
        /// the repository needs one to read its database, is held through the hidden and duplicate
        /// checks. It is released in finally, including after a successful return.
        /// </summary>
        private IMediaRepository CreateDeviceRepository(IPortableDevice device)
        {
            Adapter adapter = null;
            IDisposable acquiredSyncLock = null;
            var deviceName = string.Empty;
            var deviceSerial = string.Empty;
            
            try
            {
                LocalAdapterSet.Instance.Reload();

                // check for ipod
                if (IsIPod(device))
                {
                    return CreateIPodRepository(device);
                }

                var instanceId = Identifiers.InstanceId(device);

                AdapterPersistence.Init(device, instanceId);

                adapter = BindAdapter(device, instanceId);

                // This one adapter GUID yields a PspRepository, returned without the mount, hidden
                // or duplicate checks below.
                if (adapter.Guid.Equals("E244DA40-BA9A-43b7-AE29-3EF73F82BADF"))
                {
                    return new PspRepository(device, adapter);
                }

                // A device bound to the default adapter is ignored while it is not mounted.
                if (IsDefaultAdapter(adapter.Guid))
                {
                    if (!device.IsMounted)
                    {
                        return null;
                    }
                }

                deviceName = device.Name;
                deviceSerial = device.SerialNumber;

                // retrieve our custom data from unmanaged storage
                var adapterBinding = AdapterPersistence.Get(device, instanceId);

                ErrorLog.Default.WriteMessage(string.Format("Adapter for {0}: {1}", deviceName, adapter.Guid));

                // Settings migration is raised only for CAP devices and only when there is a
                // subscriber.
                if ((deviceSettingsMigration != null) && (device.ApplicationProtocol == ApplicationProtocol.CommonAccessoryProtocol))
                {
                    deviceSettingsMigration(this, new DeviceInfoEventArgs(device));
                }

                var repository = new DeviceRepository(device, adapter, adapterBinding);

                // Process SyncLockDb if it exists.
                if (repository.SyncLockIsRequiredToReadDatabaseFile())
                {
                    using (new TimeLogger("Time to acquire sync lock"))
                    {
                        acquiredSyncLock = repository.AcquireSyncLock();
                    }
                }

                if (repository.IsHidden)
                {
                    ErrorLog.Default.WriteWarning(string.Format("{0}: ignoring hidden storage ({1})", deviceName, deviceSerial));
                    return null;
                }

                // A repository whose original serial is already tracked is rejected. The rejection
                // event is queued to the thread pool, so subscribers run on a pool thread rather
                // than inside the arrival path.
                if (IsRepoAlreadyMounted(repository, device.ApplicationProtocol))
                {
                    var message = string.Format("Rejecting the {0} device because another repo is already mounted with serial {1}", device.ApplicationProtocol, deviceSerial);
                    ErrorLog.Default.WriteWarning(message);
                    ThreadPool.QueueUserWorkItem(x =>
                    {
                        var rejected = deviceRejected;
                        if (rejected != null)
                        {
                            rejected(this, new DeviceInfoEventArgs(device.ID, device.ApplicationProtocol));
                        }
                    });
                    return null;
                }

                // The proxy's client upgrade requests are forwarded through ClientUpgradeRequest
                // with this object as sender.
                if (proxyDevices)
                {
                    var proxyMediaRepository = new ProxyMediaRepository(repository, CommonFunctions.GetUserAppDataPath());
                    proxyMediaRepository.ClientUpgradeRequest += OnClientUpgradeRequest;

                    return proxyMediaRepository;
                }

                return repository;
            }
            catch (DTDBVersionMismatch e)
            {
                // A version mismatch reports PlayerVersionTooHigh with the adapter name. A failed
                // sync lock reports PlayerVersionTooLowForMTPSupport with the device name. Any
                // other exception is only logged, and all three fall through to return null.
                ErrorLog.Default.WriteError(e, "Failed to create device repository");
                deviceNotSupported(this, new DeviceInfoEventArgs(adapter.Name, deviceSerial, DeviceStatus.PlayerVersionTooHigh));
            }
            catch (FailedToAcquireSyncLock e)
            {
                ErrorLog.Default.WriteError(e, "Failed to create device repository");
                deviceNotSupported(this, new DeviceInfoEventArgs(deviceName, deviceSerial, DeviceStatus.PlayerVersionTooLowForMTPSupport));
            }
            catch (Exception e)
            {
                ErrorLog.Default.WriteError(e, "Failed to create device repository");
            }
            finally
            {
                if (acquiredSyncLock != null)
                {
                    acquiredSyncLock.Dispose();
                }
            }

            return null;
        }

        private void OnClientUpgradeRequest(object sender, DeviceInfoEventArgs e)
        {
            clientUpgradeRequest(this, e);
        }

        /// <summary>
        /// Create the iPodRepository and bind it to an adapter.
        /// </summary>
        private static IMediaRepository CreateIPodRepository(IPortableDevice device)
        {
            // Only MSC devices yield a repository, built from the drive's device info and an iPod
            // loaded with IPodLoadAction.None. Any other device type, or a SharePodLib
            // ParseException, gives null, which DeviceArrived treats as no repository.
            IMediaRepository repository = null;

            try
            {
                if (device is MSCDevice)
                {
                    var drive = ((MSCDevice)device).Drive;
                    var deviceInfo = DeviceInfo.TryGetDeviceInfo(drive);
                    var iPod = IPod.GetiPodByDrive(drive, IPodLoadAction.None);
                    repository = new iPodRepository(iPod, deviceInfo);
                }
            }
            catch (SharePodLib.Exceptions.ParseException)
            { }

            return repository;
        }

        /// <summary>
        /// Prefers a binding saved in AdapterRegistry for this device GUID, but only if the local
        /// adapter set still contains that adapter. That adapter is replaced by a linked adapter
        /// when AdapterUtilities finds one for the device. Without a usable binding, the most
        /// compatible adapter is chosen. Whenever the result has a LinkedAdapter, the binding is
        /// saved again, keeping the earlier ManualBinding flag, or false when no binding was found.
        /// </summary>
        public static Adapter BindAdapter(IPortableDevice device, string deviceGuid)
        {
            Adapter adapter = null;
            var adapterRegistry = AdapterRegistry.Instance;
            var adapterSet = LocalAdapterSet.Instance;

            AdapterBinding adapterBinding;
            if (adapterRegistry.TryGetBinding(deviceGuid, out adapterBinding) && adapterSet.Contains(adapterBinding.Guid))
            {
                adapter = adapterSet.Get(adapterBinding.Guid);

                adapter = AdapterUtilities.TryGetLinkedAdapter(adapter, device) ?? adapter;
            }

            if (adapter == null)
            {
                adapter = GetMostCompatibleAdapter(device, adapterSet);
            }

            if (adapter.LinkedAdapter != null)
            {
                // Save the adapter binding so we will have the same linked adapter and dynamic audio/video support on next connect
                adapterBinding = new AdapterBinding(adapter.Guid, adapterBinding != null ? adapterBinding.ManualBinding : false);
                AdapterPersistence.Save(adapterBinding, adapter.LinkedAdapter, device, deviceGuid);
            }

            return adapter;
        }

        /// <summary>
        /// Walks the compatible adapters in the order the set returns them and stops at the first
        /// non-class adapter; if all are class adapters, the last one wins. For [classA, classB,
        /// specificC, classD] the result is specificC. For [classA, classB] it is classB, and for
        /// an empty list it is the default adapter.
        /// </summary>
        private static Adapter GetMostCompatibleAdapter(IPortableDevice device, IAdapterSet adapterSet)
        {
            Adapter adapter = null;
            var compatibleAdapters = adapterSet.GetCompatibleAdapters(device);
            foreach (var compatibleAdapter in compatibleAdapters)
            {
                adapter = compatibleAdapter;
                if (!compatibleAdapter.IsClass)
                {
                    break;
                }
            }
            if (adapter == null)
            {
                adapter = adapterSet.Get(DefaultAdapterGuid);
            }

            return adapter;
        }

        /// <summary>
        /// Constructs one manager and adds it to the list. If the constructor throws, the error is
        /// logged, nothing is added and default(T) is returned.
        /// </summary>
        static T CreateDeviceManager<T>(ICollection<IDeviceManager> deviceManagers) where T : IDeviceManager, new()
        {
            var device = default(T);
            try
            {
                device = new T();
                deviceManagers.Add(device);
            }
            catch (Exception e)
            {
                ErrorLog.Default.WriteError(e, "MediaRepositoryManager.CreateDeviceManager()");
            }
            return device;
        }

        /// <summary>
        /// Checks whether another tracked repository shares this repository's original serial. From
        /// CreateDeviceRepository it runs before the new repository is recorded in idMap, so only
        /// earlier arrivals are compared. On a match, a CAP arrival is detached and rejected at
        /// once. Otherwise the earlier device is looked up in the DNTP manager and detached if it
        /// exists but is not yet mounted. The result is whether that earlier device is mounted, so
        /// it is false when the DNTP manager is absent or returns no device.
        /// </summary>
        public bool IsRepoAlreadyMounted(IMediaRepository repository, ApplicationProtocol protocol)
        {
            lock(that)
            {
                var origSerial = Hardware.ExtractOriginalDeviceSerial(repository.InstanceId);
                foreach (var key in idMap.Keys)
                {
                    if (idMap[key].Item2 == origSerial)
                    {
                        if (protocol == ApplicationProtocol.CommonAccessoryProtocol)
                        {
                            // Immediately reject any new arriving CAP devices since user plugged it in while
                            // app was running
                            ErrorLog.Default.WriteWarning("Rejecting arriving airsync device. Same device appears to be connected over wire already: " + origSerial);
                            _dntpDeviceManager.RequestDetachDevice(repository.ID);

                            return true;
                        }

                        // Item1 is the device manager's ID of the earlier arrival.
                        var arrivedId = idMap[key].Item1;
                        var device = _dntpDeviceManager != null ? _dntpDeviceManager.GetDevice(arrivedId) : null;
                        var isDeviceMounted = device != null && device.IsMounted; 
                        if (device != null && !isDeviceMounted)
                        {
                            // device is waiting to get mounted so attempt to cancel it
                            _dntpDeviceManager.RequestDetachDevice(arrivedId);
                        }

                        return isDeviceMounted;
                    }
                }
            }

            return false;
        }

        #endregion

        /// <summary>
        /// Case-sensitive comparison under the invariant culture, so a GUID string that differs
        /// from DefaultAdapterGuid only in letter case does not match.
        /// </summary>
        public static bool IsDefaultAdapter(string adapterGuid)
        {
            return adapterGuid.Equals(DefaultAdapterGuid, StringComparison.InvariantCulture);
        }
    }
}
