/*
 * Wraps one media repository as a device: it reports the repository's identity, capacity and
 * protocol details, runs password authentication, forwards the repository's events and keeps the
 * device's sync settings. The constructor loads the sync settings, gives the repository the auth
 * token saved by an earlier authentication, and subscribes to the repository's events so they can
 * be raised again with this device as the sender. Authentication runs on at most one background
 * thread at a time, tracked by _authThread under _authLock. The token it yields is written to
 * DeviceSettings under _deviceSettingsLock, which DeAuthenticate also takes. Media insert and
 * modify events reach listeners only for the media type given at the latest RegisterForEvents
 * call.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using Solbenex.Components.Common;
using Solbenex.Components.DeviceAdapters;
using Solbenex.Repository;
using LanviRo.Model.Interfaces;

namespace LanviRo.Model.Implementation
{
    class Device :
        IDevice,
        IDisposable
    {
        /// <summary>
        /// Extension passed to Utilities.GetDatabaseFilename to name this repository's sync
        /// settings file in the user's local data folder.
        /// </summary>
        public const string SYNC_SETTINGS_EXT = "sync.settings";

        /// <summary>
        /// Set by each RegisterForEvents call and shared by all registered handlers, so a later
        /// registration changes the filter for earlier ones too.
        /// </summary>
        MediaType _mediaTypeToFilterIn;

        /// <summary>
        /// Both the authentication worker thread and DeAuthenticate write the token in
        /// _deviceSettings and save it, so both take this lock.
        /// </summary>
        readonly object _deviceSettingsLock = new object();
        readonly DeviceSettings _deviceSettings;

        /// <summary>
        /// Each handler field starts as an empty delegate, so it can be raised without a null check
        /// even after every subscriber is removed.
        /// </summary>
        EventHandler _authenticationChangedEventHandlers = ((sender, e) => { });
        EventHandler _nameChangedEventHandlers = ((sender, e) => { });
        EventHandler _refreshedEventHandlers = ((sender, e) => { });

        readonly object _authLock = new object();
        /// <summary>
        /// Non-null only while an authentication is running; read and written only under _authLock.
        /// </summary>
        Thread _authThread;

        public IMediaRepository MediaRepository { get; private set; }

        public Device(IMediaRepository mediaRepository)
        {
            MediaRepository = mediaRepository;
            // Can be null when neither the local file nor the device's record storage gives
            // settings.
            SyncSettings = LoadSyncSettings(mediaRepository);

            _deviceSettings = new DeviceSettings(mediaRepository);
            var authenticationRepository = mediaRepository as IAuthentication;
            if (authenticationRepository != null)
            {
                // Gives the repository the token cached by an earlier successful authentication.
                authenticationRepository.AuthToken = _deviceSettings.AuthToken;
            }

            var observableRepository = mediaRepository as IObservableRepository;
            if (observableRepository != null)
            {
                // Repositories that are not observable raise nothing, so this device's events then
                // never fire from the repository.
                observableRepository.MediaInserted += OnRepositoryMediaInserted;
                observableRepository.MediaDeleted += OnRepositoryMediaDeleted;
                observableRepository.MediaModified += OnRepositoryMediaModified;
                observableRepository.NameChanged += OnRepositoryNameChanged;
                observableRepository.AuthenticationChanged += OnRepositoryAuthenticationChanged;
                observableRepository.Refreshed += OnRepositoryRefreshed;
                observableRepository.SyncCanceled += OnRepositorySyncCanceled;
            }
        }

        public void Refresh()
        {
            // Replaces the settings object with a fresh load; a caller holding the earlier object
            // keeps the old one.
            SyncSettings = LoadSyncSettings(MediaRepository);
        }

        #region IDisposable

        // Implement IDisposable.
        public void Dispose()
        {
            // Only the repository is released, and only when it implements IDisposable.
            if (this.MediaRepository as IDisposable != null)
            {
                ((IDisposable)MediaRepository).Dispose();
            }
            GC.SuppressFinalize(this);
        }

        #endregion

        #region IPersistentMedia

        public string Id => MediaRepository.ID;

        public string Name => MediaRepository.Name;

        public Image GetSmallIcon()
        {
            return MediaRepository.GetSmallIcon();
        }

        public Image GetMediumIcon()
        {
            return MediaRepository.GetMediumIcon();
        }
        #endregion

        #region Device Information

        public string Manufacturer
        {
            get
            {
                // Empty when the repository gives no device information; Model below works the
                // same way.
                var manufacturer = "";
                var deviceInformationRepository = MediaRepository as IDeviceInformation;
                if (deviceInformationRepository != null)
                    manufacturer = deviceInformationRepository.Manufacturer;
                return manufacturer;
            }
        }

        public string Model
        {
            get
            {
                var model = "";
                var deviceInformationRepository = MediaRepository as IDeviceInformation;
                if (deviceInformationRepository != null)
                    model = deviceInformationRepository.Model;
                return model;
            }
        }

        public bool Present => MediaRepository.Present;

        public long TotalCapacity
        {
            get
            {
                try
                {
                    // Negative values are clamped to zero, so -1 reads as 0, and any exception
                    // while reading also gives 0.
                    return Math.Max((long)MediaRepository.TotalCapacity, 0);
                }
                catch (Exception)
                {
                }
                return 0;
            }
        }

        public long FreeCapacity
        {
            get
            {
                try
                {
                    // Same clamping and failure handling as TotalCapacity.
                    return Math.Max((long)MediaRepository.FreeCapacity, 0);
                }
                catch (Exception)
                {
                }
                return 0;
            }
        }

        public bool ReadOnlyMode
        {
            get
            {
                try
                {
                    return MediaRepository.ReadOnly;
                }
                catch (Exception)
                {
                }
                // A device whose read-only state cannot be read is treated as read-only, so
                // nothing gets written to it.
                return true;
            }
        }

        public PhysicalProtocol Physical
        {
            get
            {
                // Unknown when the repository does not describe its protocol stack; Application
                // below does the same.
                var physical = PhysicalProtocol.Unknown;
                var protocolInfoRepository = MediaRepository as IProtocolStack;
                if (protocolInfoRepository != null)
                    physical = protocolInfoRepository.Physical;
                return physical;
            }
        }

        public ApplicationProtocol Application
        {
            get
            {
                var application = ApplicationProtocol.Unknown;
                var protocolInfoRepository = MediaRepository as IProtocolStack;
                if (protocolInfoRepository != null)
                    application = protocolInfoRepository.Application;
                return application;
            }
        }

        public IDictionary<MediaType, long> VolumeUsage
        {
            get
            {
                try
                {
                    return MediaRepository.VolumeUsage;
                }
                catch { }
                // Any failure gives null, so callers must handle null as well as an empty
                // dictionary.
                return null;
            }
        }

        public UsbInfo UsbInfo
        {
            get
            {
                // Null when the repository does not describe its protocol stack.
                UsbInfo info = null;
                var protocolInfoRepository = MediaRepository as IProtocolStack;
                if (protocolInfoRepository != null)
                    info = protocolInfoRepository.UsbInfo;
                return info;
            }
        }

        public bool CanInsertAudio()
        {
            return MediaRepository.CanInsert(MediaType.Audio);
        }

        public bool CanInsertVideo()
        {
            return MediaRepository.CanInsert(MediaType.Video);
        }

        public bool CanInsertImages()
        {
            return MediaRepository.CanInsert(MediaType.Image);
        }
        #endregion

        #region Device Authentication Management

        public bool RequiresAuthentication
        {
            get
            {
                // Repositories without IAuthentication never require authentication and never
                // count as authenticated.
                var requiresAuthentication = false;
                var authenticationRepository = MediaRepository as IAuthentication;
                if (authenticationRepository != null)
                    requiresAuthentication = authenticationRepository.RequiresAuthentication;
                return requiresAuthentication;
            }
        }

        public bool IsAuthenticated
        {
            get
            {
                var isAuthenticated = false;
                var authenticationRepository = MediaRepository as IAuthentication;
                if (authenticationRepository != null)
                    isAuthenticated = authenticationRepository.IsAuthenticated;
                return isAuthenticated;
            }
        }

        // Called on the UI thread.
        public void Authenticate(string password, DeviceAuthenticationCompleteHandler complete)
        {
            // The check and the start happen under one lock, so only one thread runs; a call made
            // while one is running is ignored and its complete callback is never called.
            lock(_authLock) 
            {
                // If not already, then try to authenticate.
                if (_authThread == null)
                {
                    // Start an asynchronous authentication operation
                    _authThread = new Thread(AuthenticateAsync)
                        {
                            IsBackground = true,
                            Name = "Authenticate " + Id
                        };

                    // Password and callback go in one object because a parameterized thread start
                    // takes a single argument.
                    _authThread.Start(new AuthenticationData(password, complete));
                }
            }
        }

        // Called on the UI thread.
        public void DeAuthenticate()
        {
            // Clears the token both in the repository and in the saved device settings;
            // repositories without IAuthentication are left as they are.
            lock (_deviceSettingsLock)
            {
                var authenticationRepository = MediaRepository as IAuthentication;
                if (authenticationRepository != null)
                {
                    authenticationRepository.AuthToken = string.Empty;
                    _deviceSettings.AuthToken = string.Empty;
                    _deviceSettings.Save();
                }
            }
        }

        public bool IsAuthenticating
        {
            get
            {
                lock (_authLock)
                {
                    // True from the start of the worker thread until just before its callback
                    // runs.
                    return _authThread != null;
                }
            }
        }

        // Worker thread.
        void AuthenticateAsync(object obj)
        {
            // Authenticates with an empty user name and the password. Only if that returns without
            // throwing is the repository's new token cached and saved; an exception skips the save
            // and goes to the callback.
            var data = (AuthenticationData) obj;
            Exception exception = null;

            try
            {
                // Try to authenticate.
                var authenticationRepository = MediaRepository as IAuthentication;
                if (authenticationRepository != null)
                {
                    authenticationRepository.Authenticate(string.Empty, data.Password);

                    // Cache the successful password.
                    lock (_deviceSettingsLock)
                    {
                        _deviceSettings.AuthToken = authenticationRepository.AuthToken;
                        _deviceSettings.Save();
                    }
                }
            }
            catch (Exception ex)
            {
                exception = ex;
            }
            finally
            {
                lock (_authLock)
                {
                    // Cleared before the callback, so inside it IsAuthenticating reads false and a
                    // new Authenticate call can start another thread.
                    _authThread = null;
                }

                // Runs on the worker thread with a null exception on success, or when the
                // repository has no IAuthentication and nothing was tried.
                data.Complete(this, exception);
            }
        }

        public bool CanAutoSync()
        {
            return MediaRepository.CanAutoSync();
        }

        private class AuthenticationData
        {
            public AuthenticationData(string password, DeviceAuthenticationCompleteHandler complete)
            {
                Password = password;
                Complete = complete;
            }

            public string Password { get; private set; }
            public DeviceAuthenticationCompleteHandler Complete { get; private set; }
        }
        #endregion

        #region Dirty and Version Tracking
        /// <summary>
        /// Handlers added here get the repository's Refreshed events with this device as the
        /// sender.
        /// </summary>
        public event EventHandler Refreshed
        {
            add { _refreshedEventHandlers = (EventHandler) Delegate.Combine(_refreshedEventHandlers, value); }
            remove { _refreshedEventHandlers = (EventHandler) Delegate.Remove(_refreshedEventHandlers, value); }
        }
        #endregion

        #region Synchronization

        public event EventHandler AuthenticationChanged
        {
            add { _authenticationChangedEventHandlers = (EventHandler)Delegate.Combine(_authenticationChangedEventHandlers, value); }
            remove { _authenticationChangedEventHandlers = (EventHandler)Delegate.Remove(_authenticationChangedEventHandlers, value); }
        }

        public event EventHandler NameChanged
        {
            add { _nameChangedEventHandlers = (EventHandler)Delegate.Combine(_nameChangedEventHandlers, value); }
            remove { _nameChangedEventHandlers = (EventHandler)Delegate.Remove(_nameChangedEventHandlers, value); }
        }

        /// <summary>
        /// Raised again from OnRepositorySyncCanceled with this device as the sender.
        /// </summary>
        private EventHandler _syncCanceledEventHandlers = (sender, e) => { };

        public event EventHandler SyncCanceled
        {
            add { _syncCanceledEventHandlers = (EventHandler)Delegate.Combine(_syncCanceledEventHandlers, value); }
            remove { _syncCanceledEventHandlers = (EventHandler)Delegate.Remove(_syncCanceledEventHandlers, value); }
        }

        /// <summary>
        /// Null when the repository does not implement IDeviceInformation; Adapter,
        /// ResetAdapterBinding and BindAdapter all depend on it.
        /// </summary>
        public IDeviceInformation DeviceInformation => MediaRepository as IDeviceInformation;

        /// <summary>
        /// May be null; see LoadSyncSettings for the cases.
        /// </summary>
        public ISyncSettings SyncSettings { get; set; }

        #region Event Handling

        private EventHandler _eventHandlers;

        // Called on the UI thread.
        public void RegisterForEvents(EventHandler eventHandler, MediaType mediaType, bool fireInsertEventsForExistingItems)
        {
            _mediaTypeToFilterIn = mediaType;

            var repository = MediaRepository;

            // The handler is added whether or not existing items are replayed.
            _eventHandlers += eventHandler;

            // if the device is connected and fireEvents == true then fire the insert events
            if (fireInsertEventsForExistingItems && repository.Present)
            {
                // Indexable repositories are asked for just this type; otherwise every item is
                // walked and OnRepositoryMediaInserted drops the other types. The replay goes to
                // every registered handler, not only the new one.
                var mediaRepository = repository as IIndexableRepository;
                if (mediaRepository != null)
                {
                    foreach (var media in mediaRepository.GetMedia(mediaType))
                        OnRepositoryMediaInserted(media);
                }
                else
                {
                    foreach (var media in repository.Media)
                        OnRepositoryMediaInserted(media);
                }
            }
        }

        // Called on the UI thread.
        public void UnregisterForEvents(EventHandler eventHandler)
        {
            _eventHandlers -= eventHandler;
        }

        private void OnRepositoryMediaInserted(IMedia media)
        {
            // Insert and modify events for other media types are dropped; delete events carry only
            // an id, so they reach handlers unfiltered.
            if (_eventHandlers != null && media.Type == _mediaTypeToFilterIn)
                _eventHandlers(this, new MediaInsertEventArgs(media));
        }

        private void OnRepositoryMediaDeleted(string id)
        {
            if (_eventHandlers != null)
                _eventHandlers(this, new MediaDeleteEventArgs(id));
        }

        private void OnRepositoryMediaModified(IMedia media)
        {
            if (_eventHandlers != null && media.Type == _mediaTypeToFilterIn)
                _eventHandlers(this, new MediaUpdateEventArgs(media));
        }

        private void OnRepositorySyncCanceled(object sender, EventArgs e)
        {
            _syncCanceledEventHandlers(this, e);
        }

        /// <summary>
        /// Lazy: Present is checked for each item, so once the device goes away the rest of the
        /// walk yields nothing. MediaType.Any yields items of every type.
        /// </summary>
        internal IEnumerable<IMedia> DeviceMediaItems(MediaType mediaItemType)
        {
            foreach (var item in MediaRepository.Media)
            {
                if (MediaRepository.Present)
                {
                    if (mediaItemType == MediaType.Any || item.Type == mediaItemType)
                        yield return item;
                }
            }
        }

        private void OnRepositoryRefreshed(object sender, EventArgs e)
        {
            _refreshedEventHandlers(this, e);
        }

        private void OnRepositoryAuthenticationChanged(object sender, EventArgs e)
        {
            // The cached token is cleared first, so listeners are told about the change only once
            // the device counts as unauthenticated.
            DeAuthenticate();

            _authenticationChangedEventHandlers(this, e);
        }

        private void OnRepositoryNameChanged(object sender, EventArgs e)
        {
            _nameChangedEventHandlers(this, e);
        }

        #endregion

        #endregion

        #region Sync Settings
        public string GetSyncSettingsFilePath()
        {
            return GetSyncSettingsFilePath(MediaRepository);
        }

        /// <summary>
        /// Gets the file path where we store the device sync settings.
        /// </summary>
        /// <returns>The file path.</returns>
        public static string GetSyncSettingsFilePath(IMediaRepository mediaRepository)
        {
            // The path is the current user's local data folder plus a file name built from the
            // repository and the sync.settings extension.
            var folder = CommonFunctions.LocalDataFolderPath(DtModel.Instance.User.Id);
            var filename = Utilities.GetDatabaseFilename(mediaRepository, SYNC_SETTINGS_EXT);
            return Path.Combine(folder, filename);
        }

        static ISyncSettings LoadSyncSettings(IMediaRepository mediaRepository)
        {
            ISyncSettings syncSettings = null;

            // Declared outside the try so the error message can name the file; it stays null if
            // building the path threw.
            string filePath = null;
            try
            {
                filePath = GetSyncSettingsFilePath(mediaRepository);
                // The local file is tried first; when it is missing or unreadable, the device's
                // record storage is tried next.
                if (File.Exists(filePath))
                {
                    using (var s = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                    {
                        // The file is read back only as sync settings: any other type in it
                        // fails the read, which is logged below like any unreadable file.
                        var formatter = SyncSettingsBinder.CreateFormatter();
                        syncSettings = (ISyncSettings)formatter.Deserialize(s);
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.Default.WriteError(ex, string.Format("Failed to load local device sync settings: {0}", filePath));
            }

            if (syncSettings == null)
            {
                try
                {
                    var storage = mediaRepository as IRecordStorage;
                    if (storage != null)
                    {
                        var serializer = new RecordStorageSerializer(storage);
                        // Settings are stored per user id; when the storage holds none, fresh
                        // default settings are used. A repository without record storage leaves
                        // the result null.
                        syncSettings = serializer.Get<ISyncSettings>(DtModel.Instance.User.Id) ?? new SyncSettings();
                    }
                }
                catch (Exception ex)
                {
                    ErrorLog.Default.WriteError(ex, "Failed to load sync settings from device");
                }
            }

            return syncSettings;
        }

        #endregion

        public Adapter Adapter => DeviceInformation?.Adapter;

        public bool ResetAdapterBinding()
        {
            // False means the repository gives no device information, so nothing was reset.
            if (DeviceInformation == null)
                return false;

            DeviceInformation.ResetAdapterBinding();
            return true;
        }

        public bool BindAdapter(Adapter adapter)
        {
            // False means there is no device information to bind the adapter to; true means the
            // call was passed on.
            if (DeviceInformation == null)
                return false;

            DeviceInformation.BindAdapter(adapter);
            return true;
        }
    }
}
