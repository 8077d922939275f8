using System;
using System.Collections.Generic;
using System.Threading;
using LanviRo.Model.Interfaces;
using Solbenex.Components.Common;
using Solbenex.Repository;
using System.Net;

namespace LanviRo.Model.Implementation
{
    /// <summary>
    /// This object encapsulates the MMD model in such a way that it basically
    /// involves only MMD data objects.
    /// </summary>
    public sealed class DeviceModel : DisposableBase, IDeviceModel
    {
        #region fields
        /// <summary>
        /// The currently connected devices, keyed by device id.
        /// </summary>
        private readonly IDictionary<string, IDevice> connectedDevicesList =
            new Dictionary<string, IDevice>();

        private MediaRepositoryManager mediaRepositoryManager;
        private bool eventsRegistered;
        #endregion

        private event EventHandler<DeviceEventArgs> deviceArrivedEvent = delegate { };
        public event EventHandler<DeviceEventArgs> DeviceArrived
        {
            add { deviceArrivedEvent += value; }
            remove { deviceArrivedEvent -= value; }
        }

        private event EventHandler<DeviceEventArgs> deviceDepartedEvent = delegate { };
        public event EventHandler<DeviceEventArgs> DeviceDeparted
        {
            add { deviceDepartedEvent += value; }
            remove { deviceDepartedEvent -= value; }
        }

        private event EventHandler<DeviceEventArgs> deviceMountedEvent = delegate { };
        public event EventHandler<DeviceEventArgs> DeviceMounted
        {
            add { deviceMountedEvent += value; }
            remove { deviceMountedEvent -= value; }
        }

        private event EventHandler<DeviceEventArgs> deviceUnmountedEvent = delegate { };
        public event EventHandler<DeviceEventArgs> DeviceUnmounted
        {
            add { deviceUnmountedEvent += value; }
            remove { deviceUnmountedEvent -= value; }
        }

        private event EventHandler<DeviceEventArgs> deviceUpdate = delegate { };
        public event EventHandler<DeviceEventArgs> DeviceUpdated
        {
            add { deviceUpdate += value; }
            remove { deviceUpdate -= value; }
        }

        private event EventHandler bonjourFailedToStart = delegate { };
        public event EventHandler BonjourFailedToStart
        {
            add { bonjourFailedToStart += value; }
            remove { bonjourFailedToStart -= value; }
        }

        private event EventHandler<DeviceInfoEventArgs> deviceNotSupported = delegate { };
        public event EventHandler<DeviceInfoEventArgs> DeviceNotSupported
        {
            add { deviceNotSupported += value; }
            remove { deviceNotSupported -= value; }
        }

        private event EventHandler<DeviceInfoEventArgs> clientUpgradeRequest = delegate { };
        public event EventHandler<DeviceInfoEventArgs> ClientUpgradeRequest
        {
            add { clientUpgradeRequest += value; }
            remove { clientUpgradeRequest -= value; }
        }

        private event EventHandler<DeviceInfoEventArgs> deviceRejected = delegate { };
        public event EventHandler<DeviceInfoEventArgs> DeviceRejected
        {
            add { deviceRejected += value; }
            remove { deviceRejected -= value; }
        }

        private event EventHandler modelLoaded = delegate {};
        public event EventHandler Loaded
        {
            add { modelLoaded += value; }
            remove { modelLoaded -= value; }
        }

        public bool IsLoaded
        {
            get { return eventsRegistered; }
        }

        private event EventHandler dntpScanStarted = delegate {};
        public event EventHandler DntpScanStarted
        {
            add { dntpScanStarted += value; }
            remove { dntpScanStarted -= value; }
        }

        private event EventHandler dntpScanStopped = delegate {};
        public event EventHandler DntpScanStopped
        {
            add { dntpScanStopped += value; }
            remove { dntpScanStopped -= value; }
        }

        private event ProgressDelegate dntpScanProgress = delegate {};
        public event ProgressDelegate DntpScanProgress
        {
            add { dntpScanProgress += value; }
            remove { dntpScanProgress -= value; }
        }

        private void OnMediaRepositoryManagerDntpScanProgress(double percentComplete)
        {
            dntpScanProgress(percentComplete);
        }

        /// <summary>
        /// Lock object used to avoid concurrent scans being started or different
        /// threads shutting down the scanning process before it's fully started.
        /// </summary>
        private readonly object scannerLock = new object();

        private void OnMediaRepositoryManagerDntpScanStarted(object sender, EventArgs e)
        {
            lock (scannerLock)
            {
                // The manager may report a start more than once; the flag makes subscribers see a
                // single DntpScanStarted per scan, and the lock keeps a concurrent stop from
                // interleaving with it.
                if (IsScanInProgress)
                    return;

                IsScanInProgress = true;
                dntpScanStarted(this, e);
            }
        }

        private void OnMediaRepositoryManagerDntpScanStopped(object sender, EventArgs e)
        {
            lock (scannerLock)
            {
                // Subscribers are notified while IsScanInProgress is still true and before another
                // start can get the lock, so a new scan cannot begin between the notification and
                // the reset.
                dntpScanStopped(this, e);
                IsScanInProgress = false;
            }
        }

        public bool IsScanInProgress { get; private set; }

        public DeviceModel()
        { }

        #region MD management
        /// <summary>
        /// Searches for any connected devices and populates the connected devices collection.
        /// Makes sure the event watcher for future device changes is set up.
        /// </summary>
        public void LoadConnectedDevices()
        {
            // Registration happens only on the first call, also when device lists are loaded on two
            // threads at once; later calls only re-announce connected repositories through the
            // existing manager.
            lock (this)
            {
                if (!eventsRegistered)
                    RegisterEvents();
            }

            try
            {
                mediaRepositoryManager.AnnounceConnectedRepositories();
            }
            catch (AppShutdownException)
            {
                // nop
            }
            catch (Exception e)
            {
                ErrorLog.Default.WriteError(e, "LanviRo.Model.Implementation.DeviceModel.ConnectedDevices()");
            }
        }

        /// <summary>
        /// Gets currently connected Media Devices.
        /// </summary>
        /// <value>The connected devices.</value>
        public IEnumerable<IDevice> ConnectedDevices
        {
            get
            {
                // A copy is returned under the lock so callers can enumerate while devices arrive
                // or depart on other threads.
                lock (connectedDevicesList)
                    return new List<IDevice>(connectedDevicesList.Values);
            }
        }

        /// <summary>
        /// Reloads the specified device.
        /// </summary>
        /// <param name="deviceId">The device to reload.</param>
        /// <returns>The Device object</returns>
        public IDevice ReloadDevice(string deviceId)
        {
            IDevice d = null;
            try
            {
                // Read without taking the list lock, unlike every other list access; a device that
                // is not listed yields null and no DeviceUpdated event.
                if (connectedDevicesList.ContainsKey(deviceId))
                {
                    d = connectedDevicesList[deviceId];
                    deviceUpdate(this, new DeviceEventArgs(d));
                }
            }
            catch (NullReferenceException nre)
            {
                ErrorLog.Default.WriteError(nre, "LanviRo.Model.Implementation.DeviceModel.ReloadDevice()");
                d = null;
            }
            return d;
        }

        private void RegisterEvents()
        {
            IUserPreferencesModel prefs = DtModel.Instance.UserPreferences;

            // create a new MediaRepositoryManager that will tell us about devices that arrived and
            // departed. This overrides any previous settings.
            mediaRepositoryManager = new MediaRepositoryManager(true, !prefs.DisableBonjour, prefs.DumpAirSyncFileSystem, !prefs.DontZipAirSyncFileSystem);
            mediaRepositoryManager.ArrivedEvent += OnDeviceArrived;
            mediaRepositoryManager.DepartedEvent += OnDeviceDeparted;
            mediaRepositoryManager.DntpScanStopped += OnMediaRepositoryManagerDntpScanStopped;
            mediaRepositoryManager.DntpScanStarted += OnMediaRepositoryManagerDntpScanStarted;
            mediaRepositoryManager.DntpScanProgress += OnMediaRepositoryManagerDntpScanProgress;
            mediaRepositoryManager.BonjourFailedToStart += OnBonjourFailedToStart;
            mediaRepositoryManager.DeviceNotSupported += OnDeviceNotSupported;
            mediaRepositoryManager.ClientUpgradeRequest += OnClientUpgradeRequest;
            mediaRepositoryManager.DeviceSettingsMigration += OnDeviceSettingsMigration;
            mediaRepositoryManager.DeviceRejected += OnDeviceRejected;

            // I'm listening
            DtModel.Instance.User.PrepareForShutdown += OnPrepareForShutdown;
            // The flag is set before Loaded is raised, so IsLoaded already reads true inside
            // Loaded handlers.
            eventsRegistered = true;
            modelLoaded(this, EventArgs.Empty);
        }

        private void UnregisterEvents()
        {
            // A no-op when nothing was registered, which lets both shutdown and Dispose call it.
            if (eventsRegistered && mediaRepositoryManager != null)
            {
                mediaRepositoryManager.ArrivedEvent -= OnDeviceArrived;
                mediaRepositoryManager.DepartedEvent -= OnDeviceDeparted;
                mediaRepositoryManager.DntpScanStopped -= OnMediaRepositoryManagerDntpScanStopped;
                mediaRepositoryManager.DntpScanStarted -= OnMediaRepositoryManagerDntpScanStarted;
                mediaRepositoryManager.DntpScanProgress -= OnMediaRepositoryManagerDntpScanProgress;
                mediaRepositoryManager.BonjourFailedToStart -= OnBonjourFailedToStart;
                mediaRepositoryManager.DeviceNotSupported -= OnDeviceNotSupported;
                mediaRepositoryManager.ClientUpgradeRequest -= OnClientUpgradeRequest;
                mediaRepositoryManager.DeviceSettingsMigration -= OnDeviceSettingsMigration;
                mediaRepositoryManager.DeviceRejected -= OnDeviceRejected;
                eventsRegistered = false;
            }
        }

        /// <summary>
        /// Static, so migrations are serialized across every DeviceModel instance, not only this
        /// one.
        /// </summary>
        private static readonly object migrationLock = new object();
        private void OnDeviceSettingsMigration(object sender, DeviceInfoEventArgs e)
        {
            // this flag will get set once we have completed migrating any device so we
            // can avoid paying any lock cost afterward.
            if (MigrationUtil.IsMigrationComplete(e.DeviceSerialNumber))
                return;

            lock (migrationLock)
            {
                // migration process set by one of the many threads that waited on the lock.
                // each thread has to recheck the condition since the 1st thread might have
                // migrated this device, and the flag might have been set by that point.
                if (MigrationUtil.IsMigrationComplete(e.DeviceSerialNumber))
                    return;

                // haven't completed migration yet - time to do it
                ErrorLog.Default.WriteMessage("Attempting to migrate AirSync device settings for " + e.DeviceName);
                MigrationUtil.MigrateDntpDeviceSettings(e.DeviceSerialNumber, e.VolumeId);
            }
        }

        private void OnDeviceRejected(object sender, DeviceInfoEventArgs e)
        {
            deviceRejected(this, e);
        }

        private void OnClientUpgradeRequest(object sender, DeviceInfoEventArgs e)
        {
            clientUpgradeRequest(this, e);
        }

        private void OnDeviceNotSupported(object sender, DeviceInfoEventArgs e)
        {
            deviceNotSupported(this, e);
        }

        private void OnBonjourFailedToStart(object sender, EventArgs e)
        {
            bonjourFailedToStart(this, EventArgs.Empty);
        }

        /// <summary>
        /// Reacts to the application's PrepareForShutdown event by disposing of all device objects and
        /// removing event listeners.
        /// </summary>
        /// <param name="sender">The event originator - always a <see cref="IApplicationModel"/> object.</param>
        /// <param name="e">Event arguments - always empty.</param>
        private void OnPrepareForShutdown(object sender, EventArgs e)
        {
            // Handlers are detached before the list is emptied so an arrival or departure raised
            // during shutdown does not touch the list while it is being cleared.
            UnregisterEvents();

            // bail quickly - we can't afford to wait
            if (!Monitor.TryEnter(connectedDevicesList, 100)) // 100ms spin timeout
                return;

            try
            {
                foreach (IDevice d in connectedDevicesList.Values)
                {
                    d.MediaRepository.PresentEvent -= OnDeviceMountEvent;
                    deviceDepartedEvent(this, new DeviceEventArgs(d));

                    // clean up this device asynchronously since it may take some time.
                    new Thread(() => d.Dispose()) { IsBackground = true, Name = "RemoveDevice" }.Start();
                }

                connectedDevicesList.Clear();
            }
            finally
            {
                Monitor.Exit(connectedDevicesList);
            }
        }

        /// <summary>
        /// Called on arrival of a media device
        /// </summary>
        /// <param name="mediaRepository"></param>
        private void OnDeviceArrived(IMediaRepository mediaRepository)
        {
            lock (connectedDevicesList)
            {
                // The same repository id can be announced again while the device is still listed;
                // the duplicate is only logged, so the existing Device keeps its mount
                // subscription and no second DeviceArrived is raised.
                if (!connectedDevicesList.ContainsKey(mediaRepository.ID))
                {
                    IDevice d = new Device(mediaRepository);
                    // Subscribed before the device is added and announced; every path that removes
                    // a device must unsubscribe this handler to avoid mount events for a disposed
                    // device.
                    mediaRepository.PresentEvent += OnDeviceMountEvent;
                    connectedDevicesList.Add(d.Id, d);
                    deviceArrivedEvent(this, new DeviceEventArgs(d));
                }
                else
                {
                    IDevice existingDevice = connectedDevicesList[mediaRepository.ID];
                    ErrorLog.Default.WriteMessage(String.Format("Device {0} is already connected (existing present = {1}; new present = {2})", mediaRepository.ID, existingDevice.Present, mediaRepository.Present));
                }
            }
        }

        /// <summary>
        /// Called on device mount or unmount
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnDeviceMountEvent(object sender, EventArgs e)
        {
            // The sender is always the repository the handler was attached to in OnDeviceArrived.
            IMediaRepository mediaRepository = (IMediaRepository)sender;

            lock (connectedDevicesList)
            {
                // A mount event can arrive after the device has departed or the list was cleared;
                // such events are ignored.
                if (connectedDevicesList.TryGetValue(mediaRepository.ID, out IDevice device))
                {
                    DeviceEventArgs args = new DeviceEventArgs(device);

                    if (mediaRepository.Present)
                    {
                        // by default, device.ResetAdapterBinding() will link to
                        // the same adapter object as the one we bind here.
                        device.ResetAdapterBinding();
                        device.Refresh();

                        ErrorLog.Default.WriteMessage(String.Format("Mounted '{0}' ({1}), bound to adapter {2}",
                            device.Name, device.Id, device.Adapter.Guid));
                        // Subscribers run while the device list lock is held, so a subscriber that
                        // waits for another thread needing this lock can stall it.
                        deviceMountedEvent(this, args); // this may cause lock starvation on the main thread
                    }
                    else
                    {
                        ErrorLog.Default.WriteMessage(String.Format("Unmounted '{0}'", device.Id));
                        deviceUnmountedEvent(this, args);
                    }
                }
            }
        }

        /// <summary>
        /// Called on device departure
        /// </summary>
        /// <param name="deviceId"></param>
        private void OnDeviceDeparted(string deviceId)
        {
            lock (connectedDevicesList)
            {
                if (connectedDevicesList.ContainsKey(deviceId))
                {
                    IDevice d = connectedDevicesList[deviceId];
                    // Removed from the list before subscribers are told, so a handler reading
                    // ConnectedDevices no longer sees the departing device.
                    connectedDevicesList.Remove(deviceId);

                    deviceDepartedEvent(this, new DeviceEventArgs(d));

                    // unregister events
                    d.MediaRepository.PresentEvent -= OnDeviceMountEvent;
                    // Disposed only after unsubscribing so a late mount event cannot reach a
                    // disposed device.
                    d.Dispose();
                }
            }
        }
        #endregion

        public IEnumerable<IMedia> MediaItems(IDevice device, MediaType mediaType)
        {
            // Only the concrete Device type can list media; any other IDevice yields an empty
            // sequence.
            if (device is Device d)
            {
                foreach (IMedia m in d.DeviceMediaItems(mediaType))
                    yield return m;
            }
        }

        #region IDisposable support
        public bool ConnectDntpDevice(IPAddress ipAddress)
        {
            // Returns false until LoadConnectedDevices has created the manager and after Dispose
            // has cleared it.
            return mediaRepositoryManager == null ? false : mediaRepositoryManager.ConnectDntpDevice(ipAddress);
        }

        public bool ConnectDntpDevice(IPAddress ipAddress, short port)
        {
            return mediaRepositoryManager == null ? false : mediaRepositoryManager.ConnectDntpDevice(ipAddress, port);
        }

        public void ConnectPersistedDntpDevices()
        {
            // Persisted devices are connected only once the arrival handlers exist, so none of
            // their arrivals are lost.
            if (!eventsRegistered)
                return;

            if (mediaRepositoryManager != null)
                mediaRepositoryManager.ConnectPersistedDntpDevices();
        }

        public void StartScanForDntpDevices()
        {
            if (mediaRepositoryManager != null)
                mediaRepositoryManager.StartScanForDntpDevices();
        }

        public void StopScanForDntpDevices()
        {
            if (mediaRepositoryManager != null)
                mediaRepositoryManager.StopScanForDntpDevices();
        }

        /// <summary>
        /// Dispose of the object, releasing all resources.
        /// </summary>
        /// <param name="disposing">Pass true if you are sure all your
        /// managed objects have no pending events and it's safe to
        /// free them, or false otherwise.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // kill event observation first since. We still won't remove the devices from the
                // list because we don't know which thread other event depends on so this could
                // cause lock starvation or deadlocks if we're not careful.
                UnregisterEvents();

                // Only the repositories are disposed; the Device objects stay in the list, and the
                // list is read without the lock.
                foreach (IDevice d in connectedDevicesList.Values)
                    if (d.MediaRepository is IDisposable dispose)
                        dispose.Dispose();
            }

            // The manager is disposed even when disposing is false, and the field is cleared so
            // the Connect and Scan methods become no-ops afterwards.
            if (mediaRepositoryManager != null)
            {
                mediaRepositoryManager.Dispose();
                mediaRepositoryManager = null;
            }
        }
        #endregion
    }
}
