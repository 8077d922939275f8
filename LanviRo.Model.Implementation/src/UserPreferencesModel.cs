using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using LanviRo.Model.Interfaces;
using Solbenex.Components.Common;
using Solbenex.Components.Crypto;
using Solbenex.Components.iTunes;
using LibrarySource = LanviRo.Model.Interfaces.LibrarySource;

namespace LanviRo.Model.Implementation
{
    /// <summary>
    ///   Stores and Loads the preferences based on a user id derived from the user's login email.
    ///   This will be used as the root folder under the local datafolder.
    /// </summary>
    [Serializable]
    public struct UserPreferencesModel : IUserPreferencesModel
    {
        public event EventHandler<PreferencesSavedEventArgs> PreferencesSaved;
        public event EventHandler<RootFolderChangedEventArgs> RootFolderChanged;

        // user id is derived from hashed email
        #region Member Variables

        private string userId;

        private bool dontScanITunes;
        private bool dontScanWmp;
        private bool refreshITunesPlaylists;
        private bool refreshWMPPlaylists;
        private bool hideSyncAlerts;
        private bool dontSyncOnAppStart;
        private int wifiAutoSyncInterval;
        private bool dontShowMusicLoadError;
        private bool dontShowDRMDialogOnSync;
        private bool showAdvanceSyncOptions;
        private bool showTopNewReleases;
        private string purchasePlaylist;
        private bool purchaseWithoutConfirmation;
        private string subscriptionDownloadPath;
        private long subscriptionDownloadLimit;
        private bool enableSubscriptionDownloadLimit;
        private bool disableAutoSubscriptionDownload;
        private bool showActivitiesViewAtStartup;
        private string ui;
        private bool mediaPlayerOpen;
        private bool logTracing;
        private bool disableBonjour;
        private bool dumpAirSyncFileSystem;
        private bool dontZipAirSyncFileSystem;
        private bool dontSwitchToUnpairedDevice;
        private bool shareOverUpnp;
        private string friendlyUpnpName;
        private string lastValidManualConnectIP;
        private uint logDomains;
        private bool hideAirSyncAlerts;
        private string airSyncSerials;
        private int mainFormSplitPosition;
        private int publishSplitPosition;
        private int mediaBrowserSplitPosition;
        private ColumnStateModel plPicturesColumnState;
        private ColumnStateModel plVideosColumnState;
        private ColumnStateModel plMusicColumnState;
        private ColumnStateModel plPlaylistColumnState;
        private ListViewMode picturesViewMode;
        private ListViewMode videosViewMode;
        private ListViewMode musicViewMode;
        private ListViewMode playlistViewMode;
        private ListViewMode episodesViewMode;
        private ColumnStateModel devicePicturesColumnState;
        private ColumnStateModel deviceVideosColumnState;
        private ColumnStateModel deviceMusicColumnState;
        private int musicPlayerVolume;
        private bool musicPlayerVolumeMute;
        private int thumbnailIconSize;
        private SyncResultsShowOption syncResultsShowOption;

        // new encrypted properties
        private string youTubeToken;
        private string youTubeUsername;
        private string flickrToken;
        private string amazonToken;

        private string iTunesXmlFilePathImpl;

        // for sync preferences
        private bool isLanviRoSync;
        private bool isSyncSettingsReusable;

        // maps to string key in ISettingsManager
        private SerializableDictionary<string, FormStateModel> formStateModels;

        // sources for the media
        // library crawler and ui must only scan added path for images, videos and music
        private SerializableDictionary<string, List<LibrarySource>> librarySources;
        
        // only save when the dirty item is non zero
        // value: bit field of what values are changed
        // we only save if anything is flagged as dirty
        private long dirtyItems;
#endregion

        [NonSerialized]
        private static XmlSerializer xmlSerializer;

        [NonSerialized]
        private object locker;

        // signals notification of path change is needed
        [NonSerialized]
        private bool photoRootChanged;

        [NonSerialized]
        private bool audioRootChanged;

        [NonSerialized]
        private bool videoRootChanged;

        public UserPreferencesModel(IUserModel userModel)
        {
            locker = new object();

            userId = userModel.Id;

            dontScanITunes = false;
            dontScanWmp = false;
            refreshITunesPlaylists = true; // default true, The ui will draw the itunes playlists
            refreshWMPPlaylists = true; // default true
            hideSyncAlerts = false;
            dontSyncOnAppStart = false;
            wifiAutoSyncInterval = 0;
            dontShowMusicLoadError = false;
            dontShowDRMDialogOnSync = false;
            showAdvanceSyncOptions = false;
            showTopNewReleases = false;
            purchasePlaylist = string.Empty;
            purchaseWithoutConfirmation = false;
            subscriptionDownloadPath = string.Empty;
            subscriptionDownloadLimit = 0;
            enableSubscriptionDownloadLimit = false;
            disableAutoSubscriptionDownload = false;
            showActivitiesViewAtStartup = false;
            ui = string.Empty;
            mediaPlayerOpen = false;  // default false 
            logTracing = false;
            disableBonjour = false;
            dumpAirSyncFileSystem = false;
            dontZipAirSyncFileSystem = false;
            dontSwitchToUnpairedDevice = false;
            shareOverUpnp = false;
            friendlyUpnpName = string.Empty;
            lastValidManualConnectIP = string.Empty;
            logDomains = 2u;
            hideAirSyncAlerts = false;
            isLanviRoSync = false;
            isSyncSettingsReusable = false;
            airSyncSerials = string.Empty;

            mainFormSplitPosition = 200;
            publishSplitPosition = 300;
            mediaBrowserSplitPosition = 99;
            plPicturesColumnState = null;  
            plVideosColumnState = null;
            plMusicColumnState = null;
            plPlaylistColumnState = null;
            picturesViewMode = ListViewMode.Thumbnail;
            videosViewMode = ListViewMode.Thumbnail;
            musicViewMode = ListViewMode.Thumbnail;
            playlistViewMode = ListViewMode.Detail;
            episodesViewMode = ListViewMode.Detail;
            devicePicturesColumnState = null;
            deviceVideosColumnState = null;
            deviceMusicColumnState = null;
            musicPlayerVolume = 50;  //Default is 50 percent
            musicPlayerVolumeMute = false;
            thumbnailIconSize = 50;
            syncResultsShowOption = SyncResultsShowOption.ShowErrors;

            formStateModels = null;
            dirtyItems = 0;

            photoRootChanged = false;
            audioRootChanged = false;
            videoRootChanged = false;
            PreferencesSaved = null;
            RootFolderChanged = null;

            librarySources = null; //in the persistence layer, we check for null

            youTubeToken = null;
            youTubeUsername = null;
            flickrToken = null;
            amazonToken = null;

            iTunesXmlFilePathImpl = string.Empty;

            Init(userId);
            // This reads LogDomains only after Init and FixupDefaults have run, so the value
            // already includes bit 2 set by FixupDefaults.
            ErrorLog.Default.LogDomains = (ErrorDomain)LogDomains;
            ErrorLog.Default.EnableTracing = true;
            ErrorLog.Default.WriteMessage("User preferences loaded");
        }

        #region Special

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void Init(string id)
        {
            ErrorLog.Default.WriteMessage("Initializing user prefs...");
            try
            {
                // The serializer is static and shared by every instance. SaveAndNotifyIfDirty
                // writes only when this field is set, so if construction throws here, later saves
                // are skipped.
                xmlSerializer = new XmlSerializer(typeof(UserPreferencesModel));

                if (File.Exists(this.PrefsPath()))
                {
                    using (Stream reader = new FileStream(this.PrefsPath(), FileMode.Open, FileAccess.Read))
                    {
                        using (var textReader = new StreamReader(reader))
                        {
                            // copy state
                            var userPreferences = ((UserPreferencesModel)xmlSerializer.Deserialize(textReader));
                            // Assigning to this replaces every field of the struct with the
                            // deserialized copy, including locker, the root-change flags and the
                            // events. The lines after it restore the values that must not come
                            // from the file.
                            this = userPreferences;
                            // The user id is kept from the caller, not from the file, so PrefsPath
                            // always points at the folder of the signed-in user.
                            this.userId = id;
                            // Whatever dirty bits were serialized with the file are dropped. A
                            // freshly loaded file therefore never triggers a save or a
                            // notification.
                            this.dirtyItems = 0;
                            this.photoRootChanged = false;
                            this.audioRootChanged = false;
                            this.videoRootChanged = false;
                            // The deserialized copy carries no usable lock object. Without a new
                            // one here, the lock statements in GetLibrarySourcesFor and
                            // SetLibrarySource would fail.
                            this.locker = new object();
                        }
                    }
                }
                else
                {
                    // On first run there is no prefs file, so the per-user data folder is created
                    // now. The first save can then open user.config in it.
                    var localDir = CommonFunctions.LocalDataFolderPath(userId);
                    if (!Directory.Exists(localDir))
                    {
                        Directory.CreateDirectory(localDir);
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.Default.WriteError(ex, "Failed to load UserPreferences from file!");
            }
            finally
            {
                // This runs on every path: when the file is missing, when it loaded, and when
                // loading threw. Either way the struct ends up with column states, view modes,
                // paths and library sources filled in.
                FixupDefaults();
            }
        }

        private void FixupDefaults()
        {
            if (!ColumnStateModel.IsVald(plPicturesColumnState))
                plPicturesColumnState = new ColumnStateModel();

            if (!ColumnStateModel.IsVald(plVideosColumnState))
                plVideosColumnState = new ColumnStateModel();

            if (!ColumnStateModel.IsVald(plMusicColumnState))
                plMusicColumnState = new ColumnStateModel();

            if (!ColumnStateModel.IsVald(plPlaylistColumnState))
            {
                plPlaylistColumnState = new ColumnStateModel();
                plPlaylistColumnState.SortColumn = ColumnId.TrackNumber;
            }
            if (!ColumnStateModel.IsVald(devicePicturesColumnState))
                devicePicturesColumnState = new ColumnStateModel();
            if (!ColumnStateModel.IsVald(deviceVideosColumnState))
                deviceVideosColumnState = new ColumnStateModel();
            if (!ColumnStateModel.IsVald(deviceMusicColumnState))
                deviceMusicColumnState = new ColumnStateModel();

            // A zero splitter position read from the file is treated as unset and falls back to
            // the constructor default of 99.
            if (mediaBrowserSplitPosition == 0)
                mediaBrowserSplitPosition = 99;

            if (!Enum.IsDefined(typeof(ListViewMode), picturesViewMode))
                picturesViewMode = ListViewMode.Thumbnail;
            if (!Enum.IsDefined(typeof(ListViewMode), videosViewMode))
                videosViewMode = ListViewMode.Thumbnail;
            if (!Enum.IsDefined(typeof(ListViewMode), musicViewMode))
                musicViewMode = ListViewMode.Detail;
            if (!Enum.IsDefined(typeof(ListViewMode), playlistViewMode))
                playlistViewMode = ListViewMode.Detail;
            if (!Enum.IsDefined(typeof(ListViewMode), episodesViewMode))
                episodesViewMode = ListViewMode.Detail;

            if (String.IsNullOrEmpty(subscriptionDownloadPath))
            {
                subscriptionDownloadPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Subscriptions");
            }

            // A stored NotSet is mapped to the same value the constructor uses,
            // ShowErrors.
            if (syncResultsShowOption == SyncResultsShowOption.NotSet)
            {
                syncResultsShowOption = SyncResultsShowOption.ShowErrors;
            }

            if (String.IsNullOrEmpty(friendlyUpnpName))
            {
                friendlyUpnpName = "lanviRo";
            }

            if (string.IsNullOrEmpty(airSyncSerials))
            {
                // A null value read from the file becomes an empty string. AddAirSyncSerial and
                // ContainsAirSyncSerial call Contains on this field and need a non-null string.
                airSyncSerials = string.Empty;                
            }

            // Bit 2 is forced on after every load, so a saved file cannot clear it. This is also
            // why the constructor default is 2.
            logDomains |= 2u;

            // This must run after the fields are restored from the file. Otherwise saved library
            // sources would be replaced by the default folders.
            InitLibrarySources();
            InitITunesXMLFilePath();
        }

        // if there is no itunes file path saved preferences, set the default path, update static class and dirty flag
        private void InitITunesXMLFilePath()
        {
            // A saved path that no longer exists on disk is replaced by the library default. The
            // chosen path is then pushed into the static XmlLibrary setting.
            if (String.IsNullOrEmpty(iTunesXmlFilePath) || !System.IO.File.Exists(iTunesXmlFilePath))
            {
                iTunesXmlFilePath = XmlLibrary.DefaultXmlLibraryFilePath;
            }
            XmlLibrary.XmlLibraryFilePath = iTunesXmlFilePath;
        }

        // if there are no library sources saved in preferences, use the default system paths and setup models
        private void InitLibrarySources()
        {
            // if no library source save loaded from xml prefs file
            if (librarySources == null)
            {
                // This is only built when the file had no library sources. All three media keys
                // are added so that the indexers in GetLibrarySourcesFor and SetLibrarySource find
                // them.
                librarySources = new SerializableDictionary<string, List<LibrarySource>>(3);
                librarySources.Add(MediaType.Image.ToString(), new List<LibrarySource>(1));
                librarySources.Add(MediaType.Audio.ToString(), new List<LibrarySource>(1));
                librarySources.Add(MediaType.Video.ToString(), new List<LibrarySource>(1));
            }

            // Each empty media type gets its system default folder. SetLibrarySource skips the add
            // if that folder is missing or longer than 240 characters, so a type can still be left
            // empty.
            if (GetLibrarySourcesFor(MediaType.Image).Count < 1)
                this.SetLibrarySource(MediaType.Image, System.Environment.GetFolderPath(Environment.SpecialFolder.MyPictures));

            if (GetLibrarySourcesFor(MediaType.Audio).Count < 1)
                this.SetLibrarySource(MediaType.Audio, System.Environment.GetFolderPath(Environment.SpecialFolder.MyMusic));

            if (GetLibrarySourcesFor(MediaType.Video).Count < 1)
                this.SetLibrarySource(MediaType.Video, SafeNativeMethods.GetOrMakeVideoFolderPath());

            // reset dirty vars
            this.photoRootChanged = false;
            this.audioRootChanged = false;
            this.videoRootChanged = false;
            this.dirtyItems = 0;
        }

        #endregion

        #region IUserPreferencesModel Members

        /// <summary>
        /// Get/Set Don't Scan iTunes Library Preference
        /// </summary>
        public bool DontScanITunes
        {
            get { return dontScanITunes; }
            set
            {
                if (dontScanITunes != value)
                {
                    dontScanITunes = value;
                    dirtyItems |= (long)UserPreferenceItem.DontScanITunes;
                }
            }
        }

        /// <summary>
        /// Get/Set Don't Sync WMP Library Preference
        /// </summary>
        public bool DontScanWmp
        {
            get { return dontScanWmp; }
            set
            {
                if (dontScanWmp != value)
                {
                    dontScanWmp = value;
                    dirtyItems |= (long)UserPreferenceItem.DontScanWmp;
                }
            }
        }

        /// <summary>
        /// Get/Set Refresh iTunes Playlists Preference
        /// </summary>
        public bool RefreshITunesPlaylists
        {
            get { return refreshITunesPlaylists; }
            set
            {
                if (refreshITunesPlaylists != value)
                {
                    refreshITunesPlaylists = value;
                    dirtyItems |= (long)UserPreferenceItem.RefreshITunesPlaylists;
                }
            }
        }

        /// <summary>
        /// Get/Set Refresh WMP Playlists Preference
        /// </summary>
        public bool RefreshWmpPlaylists
        {
            get { return refreshWMPPlaylists; }
            set
            {
                if (refreshWMPPlaylists != value)
                {
                    refreshWMPPlaylists = value;
                    dirtyItems |= (long)UserPreferenceItem.RefreshWmpPlaylists;
                }
            }
        }
        
        /// <summary>
        /// Get/Set Hide Sync Alerts Preference
        /// </summary>
        public bool HideSyncAlerts
        {
            get { return hideSyncAlerts; }
            set
            {
                if (hideSyncAlerts != value)
                {
                    hideSyncAlerts = value;
                    dirtyItems |= (long)UserPreferenceItem.HideSyncAlerts;
                }
            }
        }

        /// <summary>
        /// Get/Set Don't Sync on Appstart Preference
        /// </summary>
        public bool DontSyncOnAppStart
        {
            get { return dontSyncOnAppStart; }
            set
            {
                if (dontSyncOnAppStart != value)
                {
                    dontSyncOnAppStart = value;
                    dirtyItems |= (long)UserPreferenceItem.DontSyncOnAppStart;
                }
            }
        }

        /// <summary>
        /// Get/Set WiFi Auto Sync Preference
        /// </summary>
        public int WifiAutoSyncInterval
        {
            get { return wifiAutoSyncInterval; }
            set
            {
                if (wifiAutoSyncInterval != value)
                {
                    wifiAutoSyncInterval = value;
                    // Each property owns its own UserPreferenceItem flag.
                    dirtyItems |= (long)UserPreferenceItem.WifiAutoSyncInterval;
                }
            }
        }

        /// <summary>
        /// Get/Set Don't Show Music Loading Error Preference
        /// </summary>
        public bool DontShowMusicLoadError
        {
            get { return dontShowMusicLoadError; }
            set
            {
                if (dontShowMusicLoadError != value)
                {
                    dontShowMusicLoadError = value;
                    dirtyItems |= (long)UserPreferenceItem.DontShowMusicLoadError;
                }
            }
        }

        /// <summary>
        /// Get/Set Dont Show DRM Dialog On Sync Preference
        /// </summary>
        public bool DontShowDRMDialogOnSync
        {
            get { return dontShowDRMDialogOnSync; }
            set
            {
                if (dontShowDRMDialogOnSync != value)
                {
                    dontShowDRMDialogOnSync = value;
                    dirtyItems |= (long)UserPreferenceItem.DontShowDRMDialogOnSync;
                }
            }
        }

        /// <summary>
        /// Get/Set Show Advance Sync Options Preference
        /// </summary>
        public bool ShowAdvanceSyncOptions
        {
            get { return showAdvanceSyncOptions; }
            set
            {
                if (showAdvanceSyncOptions != value)
                {
                    showAdvanceSyncOptions = value;
                    dirtyItems |= (long)UserPreferenceItem.ShowAdvanceSyncOptions;
                }
            }
        }

        /// <summary>
        /// Get/Set Show Top New Releases Preference
        /// </summary>
        public bool ShowTopNewReleases
        {
            get { return showTopNewReleases; }
            set
            {
                if (showTopNewReleases != value)
                {
                    showTopNewReleases = value;
                    dirtyItems |= (long)UserPreferenceItem.ShowTopNewReleases;
                }
            }
        }

        /// <summary>
        /// Get/Set Purchase Playlist Id Preference
        /// </summary>
        public string PurchasePlaylist
        {
            get { return purchasePlaylist; }
            set
            {
                if (purchasePlaylist != value)
                {
                    purchasePlaylist = value;
                    dirtyItems |= (long)UserPreferenceItem.PurchasePlaylist;
                }
            }
        }

        /// <summary>
        /// Get/Set Purchase Without Confirmation Preference
        /// </summary>
        public bool PurchaseWithoutConfirmation
        {
            get { return purchaseWithoutConfirmation; }
            set
            {
                if (purchaseWithoutConfirmation != value)
                {
                    purchaseWithoutConfirmation = value;
                    dirtyItems |= (long)UserPreferenceItem.PurchaseWithoutConfirmation;
                }
            }
        }

        /// <summary>
        /// Get/Set Subscription Download Path Preference
        /// </summary>
        public string SubscriptionDownloadPath
        {
            get { return subscriptionDownloadPath; }
            set
            {
                if (subscriptionDownloadPath != value)
                {
                    subscriptionDownloadPath = value;
                    dirtyItems |= (long)UserPreferenceItem.SubscriptionDownloadPath;
                }
            }
        }

        public long SubscriptionDownloadLimit
        {
            get { return subscriptionDownloadLimit; }
            set
            {
                if (subscriptionDownloadLimit != value)
                {
                    subscriptionDownloadLimit = value;
                    // This shares bit 31 with SubscriptionDownloadPath, so listeners cannot tell
                    // these two changes apart.
                    dirtyItems |= (long)UserPreferenceItem.SubscriptionDownloadPath;
                }
            }
        }

        public bool EnableSubscriptionDownloadLimit
        {
            get { return enableSubscriptionDownloadLimit; }
            set
            {
                if (enableSubscriptionDownloadLimit != value)
                {
                    enableSubscriptionDownloadLimit = value;
                    dirtyItems |= (long)UserPreferenceItem.EnableSubscriptionDownloadLimit;
                }
            }
        }

        public bool DisableAutoSubscriptionDownload
        {
            get { return disableAutoSubscriptionDownload; }
            set 
            {
                if (disableAutoSubscriptionDownload != value)
                {
                    disableAutoSubscriptionDownload = value;
                    dirtyItems |= (long)UserPreferenceItem.DisableAutoSubscriptionDownload;
                }
            }
        }

        public bool ShowActivitiesViewAtStartup
        {
            get { return showActivitiesViewAtStartup; }
            set
            {
                if (showActivitiesViewAtStartup != value)
                {
                    showActivitiesViewAtStartup = value;
                    dirtyItems |= (long)UserPreferenceItem.ShowActivitiesViewAtStartup;
                }
            }
        }

        /// <summary>
        /// Get/Set UI Preference
        /// </summary>
        public string Ui
        {
            get { return ui; }
            set
            {
                if (ui != value)
                {
                    ui = value;
                    dirtyItems |= (long)UserPreferenceItem.Ui;
                }
            }
        }

        /// <summary>
        /// Get/Set MediaPlayerDrawerOpen Preference
        /// </summary>
        public bool MediaPlayerDrawerOpen
        {
            get { return mediaPlayerOpen; }
            set
            {
                if (mediaPlayerOpen != value)
                {
                    mediaPlayerOpen = value;
                    dirtyItems |= (long)UserPreferenceItem.MediaPlayerDrawerOpen;
                }
            }
        }

        /// <summary>
        /// Get/Set LogTracing Preference
        /// </summary>
        public bool LogTracing
        {
            get { return logTracing; }
            set
            {
                if (logTracing != value)
                {
                    logTracing = value;
                    dirtyItems |= (long)UserPreferenceItem.LogTracing;
                }
            }
        }

        /// <summary>
        /// Get/Set Disable Bonjour Preference
        /// </summary>
        public bool DisableBonjour
        {
            get { return disableBonjour; }
            set
            {
                if (disableBonjour != value)
                {
                    disableBonjour = value;
                    dirtyItems |= (long)UserPreferenceItem.DislabeBonjour;
                }
            }
        }

        /// <summary>
        /// Get/Set Dump AirSyncFileSystem to AppData Local Folder Preference
        /// </summary>
        public bool DumpAirSyncFileSystem
        {
            get { return dumpAirSyncFileSystem; }
            set
            {
                if (dumpAirSyncFileSystem != value)
                {
                    dumpAirSyncFileSystem = value;
                    dirtyItems |= (long)UserPreferenceItem.DumpAirSyncFileSystem;
                }
            }
        }

        /// <summary>
        /// Get/Set Don't Zip AirSyncFileSystem to AppData Local Folder Preference
        /// Warning: Minute Sync Optimization!
        /// </summary>
        public bool DontZipAirSyncFileSystem
        {
            get { return dontZipAirSyncFileSystem; }
            set
            {
                // This setter never sets a dirty bit. A change is saved only if another preference
                // is dirty at the same time.
                dontZipAirSyncFileSystem = value;
            }
        }

        /// <summary>
        /// Get/Set DontSwitchToUnpairedDevice Preference
        /// </summary>
        public bool DontSwitchToUnpairedDevice
        {
            get { return dontSwitchToUnpairedDevice; }
            set
            {
                if (dontSwitchToUnpairedDevice != value)
                {
                    dontSwitchToUnpairedDevice = value;
                    dirtyItems |= (long)UserPreferenceItem.DontSwitchToUnpairedDevice;
                }
            }
        }

        /// <summary>
        /// Get/Set Main Form Splitter Position Preference
        /// </summary>
        public int MainFormSplitPositionV26
        {
            get { return mainFormSplitPosition; }
            set
            {
                if (mainFormSplitPosition != value)
                {
                    mainFormSplitPosition = value;
                    dirtyItems |= (long)UserPreferenceItem.MainFormSplitPosition;
                }
            }
        }

        /// <summary>
        /// Get/Set Publish PopUp Form Splitter Position Preference
        /// </summary>
        public int PublishSplitPosition
        {
            get { return publishSplitPosition; }
            set
            {
                if (publishSplitPosition != value)
                {
                    publishSplitPosition = value;
                    dirtyItems |= (long)UserPreferenceItem.PublishSplitPosition;
                }
            }
        }

        /// <summary>
        /// Media Browser Right Pane Splitter Position Preference
        /// </summary>
        public int MediaBrowserSplitPosition
        {
            get { return mediaBrowserSplitPosition; }
            set
            {
                if (mediaBrowserSplitPosition != value)
                {
                    mediaBrowserSplitPosition = value;
                    dirtyItems |= (long)UserPreferenceItem.MediaBrowserSplitPosition;
                }
            }
        }

        /// <summary>
        /// Get/Set Column State Model All Items Preference
        /// </summary>
        public ColumnStateModel PLPicturesColumnState
        {
            get { return plPicturesColumnState; }
            set
            {
                // The column state setters mark dirty on every assignment, even when the same
                // object is assigned again.
                plPicturesColumnState = value;
                dirtyItems |= (long)UserPreferenceItem.PLPicturesColumnState;
            }
        }

        /// <summary>
        /// Get/Set Column State Model All Items Preference
        /// </summary>
        public ColumnStateModel PLVideosColumnState
        {
            get { return plVideosColumnState; }
            set
            {
                plVideosColumnState = value;
                dirtyItems |= (long)UserPreferenceItem.PLVideosColumnState;
            }
        }

        /// <summary>
        /// Get/Set Column State Model All Items Preference
        /// </summary>
        public ColumnStateModel PLMusicColumnState
        {
            get { return plMusicColumnState; }
            set
            {
                plMusicColumnState = value;
                dirtyItems |= (long)UserPreferenceItem.PLMusicColumnState;
            }
        }

        /// <summary>
        /// Get/Set Playlist Column State Preference
        /// </summary>
        public ColumnStateModel PLPlaylistColumnState
        {
            get { return plPlaylistColumnState; }
            set
            {
                plPlaylistColumnState = value;
                dirtyItems |= (long)UserPreferenceItem.PLPlaylistColumnState;
            }
        }

        /// <summary>
        /// Get/Set Pictures ListView Mode Preference
        /// </summary>
        public ListViewMode PicturesViewMode
        {
            get { return picturesViewMode; }
            set
            {
                if (picturesViewMode != value)
                {
                    picturesViewMode = value;
                    dirtyItems |= (long)UserPreferenceItem.PicturesViewMode;
                }
            }
        }

        /// <summary>
        /// Get/Set Videos ListView Mode Preference
        /// </summary>
        public ListViewMode VideosViewMode
        {
            get { return videosViewMode; }
            set
            {
                if (videosViewMode != value)
                {
                    videosViewMode = value;
                    dirtyItems |= (long)UserPreferenceItem.VideosViewMode;
                }
            }
        }

        /// <summary>
        /// Get/Set Music ListView Mode Preference
        /// </summary>
        public ListViewMode MusicViewMode
        {
            get { return musicViewMode; }
            set
            {
                if (musicViewMode != value)
                {
                    musicViewMode = value;
                    dirtyItems |= (long)UserPreferenceItem.MusicViewMode;
                }
            }
        }

        /// <summary>
        /// Get/Set Playlist ListView Mode
        /// </summary>
        public ListViewMode PlaylistViewMode
        {
            // The getter always returns Detail. The stored playlistViewMode is still saved and
            // compared, but it is never read back.
            get { return ListViewMode.Detail; }
            set
            {
                if (playlistViewMode != value)
                {
                    playlistViewMode = value;
                    dirtyItems |= (long)UserPreferenceItem.PlaylistViewMode;
                }
            }
        }

        /// <summary>
        /// Get/Set Episodes ListView Mode
        /// </summary>
        public ListViewMode EpisodesViewMode
        {
            get { return episodesViewMode; }
            set
            {
                if (episodesViewMode != value)
                {
                    episodesViewMode = value;
                    dirtyItems |= (long)UserPreferenceItem.EpisodesViewMode;
                }
            }
        }

        /// <summary>
        /// Get/Set Column State Model All Items Preference
        /// </summary>
        public ColumnStateModel DevicePicturesColumnState
        {
            get { return devicePicturesColumnState; }
            set
            {
                devicePicturesColumnState = value;
                dirtyItems |= (long)UserPreferenceItem.DevicePicturesColumnState;
            }
        }

        /// <summary>
        /// Get/Set Column State Model All Items Preference
        /// </summary>
        public ColumnStateModel DeviceVideosColumnState
        {
            get { return deviceVideosColumnState; }
            set
            {
                deviceVideosColumnState = value;
                dirtyItems |= (long)UserPreferenceItem.DeviceVideosColumnState;
            }
        }

        /// <summary>
        /// Get/Set Column State Model All Items Preference
        /// </summary>
        public ColumnStateModel DeviceMusicColumnState
        {
            get { return deviceMusicColumnState; }
            set
            {
                deviceMusicColumnState = value;
                dirtyItems |= (long)UserPreferenceItem.DeviceMusicColumnState;
            }
        }

        /// <summary>
        /// Get/Set Music Player Volume Preference
        /// </summary>
        public int MusicPlayerVolume
        {
            get { return musicPlayerVolume; }
            set
            {
                if (musicPlayerVolume != value)
                {
                    musicPlayerVolume = value;
                    dirtyItems |= (long)UserPreferenceItem.MusicPlayerVolume;
                }
            }
        }

        /// <summary>
        /// Get/Set Music Player Volume Mute Preference
        /// </summary>
        public bool MusicPlayerVolumeMute
        {
            get { return musicPlayerVolumeMute; }
            set
            {
                if (musicPlayerVolumeMute != value)
                {
                    musicPlayerVolumeMute = value;
                    dirtyItems |= (long)UserPreferenceItem.MusicPlayerVolumeMute;
                }
            }
        }

        /// <summary>
        /// Get/Set Thumbnail Icon Size Preference
        /// </summary>
        public int ThumbnailIconSize
        {
            get { return thumbnailIconSize; }
            set
            {
                if (thumbnailIconSize != value)
                {
                    thumbnailIconSize = value;
                    dirtyItems |= (long)UserPreferenceItem.ThumbnailIconSize;
                }
            }
        }

        /// <summary>
        /// Get/Set Sync Results Dialog Show Option Preference
        /// </summary>
        public SyncResultsShowOption SyncResultsShowOption
        {
            get { return syncResultsShowOption; }
            set
            {
                if (syncResultsShowOption != value)
                {
                    syncResultsShowOption = value;
                    dirtyItems |= (long)UserPreferenceItem.SyncResultsShowOption;
                }
            }
        }

        /// <summary>
        /// Get/Set Share media over UPnP
        /// </summary>
        public bool ShareOverUpnp
        {
            get { return shareOverUpnp; }
            set
            {
                if (shareOverUpnp != value)
                {
                    shareOverUpnp = value;
                    dirtyItems |= (long)UserPreferenceItem.ShareOverUpnp;
                }
            }
        }

        /// <summary>
        /// Get/Set FriendlyUpnpName
        /// </summary>
        public string FriendlyUpnpName
        {
            get { return friendlyUpnpName; }
            set
            {
                if (friendlyUpnpName != value)
                {
                    friendlyUpnpName = value;
                    dirtyItems |= (long)UserPreferenceItem.FriendlyUpnpName;
                }
            }
        }

        /// <summary>
        /// Get/Set Last Valid Manual Connect IP
        /// </summary>
        public string LastValidManualConnectIP
        {
            get { return lastValidManualConnectIP; }
            set
            {
                if (lastValidManualConnectIP != value)
                {
                    lastValidManualConnectIP = value;
                    dirtyItems |= (long)UserPreferenceItem.LastValidManualConnectIP;
                }
            }
        }

        /// <summary>
        /// Get/Set Log Domains
        /// </summary>
        public uint LogDomains
        {
            get { return logDomains; }
            set
            {
                if (logDomains != value)
                {
                    logDomains = value;
                    dirtyItems |= (long)UserPreferenceItem.LogDomains;
                }
            }
        }

        public bool HideAirSyncAlerts
        {
            get { return hideAirSyncAlerts; }
            set
            {
                if (hideAirSyncAlerts != value)
                {
                    hideAirSyncAlerts = value;
                    dirtyItems |= (long)UserPreferenceItem.HideAirSyncAlerts;
                }
            }
        }

        public string YouTubeToken
        {
            get
            {
                // The field keeps only the encrypted form, and that is what goes into the XML
                // file, as EncryptedYouTubeToken; this plain form is read from older files but
                // never written. Null stays null and is never passed to encryption.
                return youTubeToken != null ? Utility.DecryptString(youTubeToken) : null;
            }
            set
            {
                string newValue = value != null ? Utility.EncryptString(value) : null;
                // The comparison is between encrypted strings. Whether setting the same token
                // again counts as unchanged depends on EncryptString giving the same output for
                // the same input.
                if (youTubeToken != newValue)
                {
                    youTubeToken = newValue;
                    dirtyItems |= (long)UserPreferenceItem.YouTubeToken;
                }
            }
        }

        /// <summary>
        /// Keeps the plain YouTubeToken out of the prefs file, which holds EncryptedYouTubeToken
        /// instead. A file written before then still has the plain element: it is read, and the
        /// value encrypted as it is set.
        /// </summary>
        public bool ShouldSerializeYouTubeToken()
        {
            return false;
        }

        /// <summary>
        /// YouTubeToken encrypted for the current user, as the prefs file keeps it; for the XML
        /// serializer.
        /// </summary>
        public string EncryptedYouTubeToken
        {
            get { return youTubeToken; }
            set
            {
                if (youTubeToken != value)
                {
                    youTubeToken = value;
                    dirtyItems |= (long)UserPreferenceItem.YouTubeToken;
                }
            }
        }

        public string YouTubeUsername
        {
            get
            {
                return youTubeUsername != null ? Utility.DecryptString(youTubeUsername) : null;
            }
            set
            {
                string newValue = value != null ? Utility.EncryptString(value) : null;
                if (youTubeUsername != newValue)
                {
                    youTubeUsername = newValue;
                    dirtyItems |= (long)UserPreferenceItem.YouTubeUsername;
                }
            }
        }

        /// <summary>
        /// Keeps the plain YouTubeUsername out of the prefs file, which holds EncryptedYouTubeUsername
        /// instead. A file written before then still has the plain element: it is read, and the
        /// value encrypted as it is set.
        /// </summary>
        public bool ShouldSerializeYouTubeUsername()
        {
            return false;
        }

        /// <summary>
        /// YouTubeUsername encrypted for the current user, as the prefs file keeps it; for the XML
        /// serializer.
        /// </summary>
        public string EncryptedYouTubeUsername
        {
            get { return youTubeUsername; }
            set
            {
                if (youTubeUsername != value)
                {
                    youTubeUsername = value;
                    dirtyItems |= (long)UserPreferenceItem.YouTubeUsername;
                }
            }
        }

        public string FlickrToken
        {
            get
            {
                return flickrToken != null ? Utility.DecryptString(flickrToken) : null;
            }
            set
            {
                string newValue = value != null ? Utility.EncryptString(value) : null;
                if (flickrToken != newValue)
                {
                    flickrToken = newValue;
                    dirtyItems |= (long)UserPreferenceItem.FlickrToken;
                }
            }
        }

        /// <summary>
        /// Keeps the plain FlickrToken out of the prefs file, which holds EncryptedFlickrToken
        /// instead. A file written before then still has the plain element: it is read, and the
        /// value encrypted as it is set.
        /// </summary>
        public bool ShouldSerializeFlickrToken()
        {
            return false;
        }

        /// <summary>
        /// FlickrToken encrypted for the current user, as the prefs file keeps it; for the XML
        /// serializer.
        /// </summary>
        public string EncryptedFlickrToken
        {
            get { return flickrToken; }
            set
            {
                if (flickrToken != value)
                {
                    flickrToken = value;
                    dirtyItems |= (long)UserPreferenceItem.FlickrToken;
                }
            }
        }

        public string AmazonToken
        {
            get
            {
                return amazonToken != null ? Utility.DecryptString(amazonToken) : null;
            }
            set
            {
                string newValue = value != null ? Utility.EncryptString(value) : null;
                if (amazonToken != newValue)
                {
                    amazonToken = newValue;
                    dirtyItems |= (long)UserPreferenceItem.AmazonToken;
                }
            }
        }

        /// <summary>
        /// Keeps the plain AmazonToken out of the prefs file, which holds EncryptedAmazonToken
        /// instead. A file written before then still has the plain element: it is read, and the
        /// value encrypted as it is set.
        /// </summary>
        public bool ShouldSerializeAmazonToken()
        {
            return false;
        }

        /// <summary>
        /// AmazonToken encrypted for the current user, as the prefs file keeps it; for the XML
        /// serializer.
        /// </summary>
        public string EncryptedAmazonToken
        {
            get { return amazonToken; }
            set
            {
                if (amazonToken != value)
                {
                    amazonToken = value;
                    dirtyItems |= (long)UserPreferenceItem.AmazonToken;
                }
            }
        }

        public string iTunesXmlFilePath
        {
            get { return iTunesXmlFilePathImpl; }
            set
            {
                // Unlike most setters, this one sets no dirty bit. A change here is written to
                // disk only when some other preference also makes the save happen.
                iTunesXmlFilePathImpl = value;
            }
        }

        public bool IsLanviRoSync
        {
            get { return isLanviRoSync; }
            set
            {
                if (isLanviRoSync != value)
                {
                    isLanviRoSync = value;
                    dirtyItems |= (long)UserPreferenceItem.IsLanviRoSync;
                }
            }
        }

        public bool IsSyncSettingsReusable
        {
            get { return isSyncSettingsReusable; }
            set
            {
                if (isSyncSettingsReusable != value)
                {
                    isSyncSettingsReusable = value;
                    dirtyItems |= (long)UserPreferenceItem.IsSyncSettingsReusable;
                }
            }
        }

        public string AirSyncSerials
        {
            get { return airSyncSerials; }
            set
            {
                if (airSyncSerials != value)
                {
                    airSyncSerials = value;
                    dirtyItems |= (long)UserPreferenceItem.AirSyncSerials;
                }
            }
        }

        #region Form State

        /// <summary>
        /// Get Form State Model
        /// </summary>
        public SerializableDictionary<string, FormStateModel> FormStateModels
        {
            get { return formStateModels; }
            // Assigning directly sets no dirty bit. The XML serializer uses this property on load.
            set { formStateModels = value; }
        }

        public IFormStateModel GetFormStateModel(string formKey)
        {
            if (formStateModels == null || !formStateModels.ContainsKey(formKey))
            {
                return null;
            }

            return formStateModels[formKey];
        }

        public void SetFormStateModel(string formKey, IFormStateModel formStateModel)
        {
            if (formStateModels == null)
            {
                formStateModels = new SerializableDictionary<string, FormStateModel>();
            }

            // The cast throws if the caller passes an IFormStateModel that is not a
            // FormStateModel.
            formStateModels[formKey] = (FormStateModel)formStateModel;
            // This marks dirty on every call, even when the stored state did not change.
            dirtyItems |= (long)UserPreferenceItem.FormState;
        }

        #endregion

        #region Library Sources

        /// <summary>
        /// Access to the library source storage
        /// </summary>
        public SerializableDictionary<string, List<LibrarySource>> LibrarySources
        {
            get { return librarySources; }
            // Setting this directly skips the dirty bits and root-changed flags.
            set { librarySources = value; }
        }

        /// <summary>
        /// Gets a list of library sources marked for a given media type
        /// </summary>
        /// <returns>enumerable interface of sorted (by date added) library sources</returns>
        [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "type")]
        public IList<LibrarySource> GetLibrarySourcesFor(MediaType type)
        {
            lock (locker)
            {
                // This throws if the dictionary lacks the key for the type. InitLibrarySources
                // makes sure the Image, Audio and Video keys exist.
                var sources = librarySources[type.ToString()];
                // The result is a new list sorted newest first. Changes made to it do not reach
                // the stored sources.
                return sources.OrderByDescending(x => x.AddedTimeStamp).ToList();
            }
        }

        /// <summary>
        /// Used as the default target path on new imports
        /// </summary>
        /// <returns>default path string based on latest added source path</returns>
        [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "type")]
        public string GetDefaultPathFor(MediaType type)
        {
            // get prioritized list of library source paths for the type
            var sources = GetLibrarySourcesFor(type);

            // only 1 source
            if (sources.Count == 1)
                return sources[0].Path;

            // mutiple sources --> choose latest added
            if (sources.Count > 1) // use this as the target path of new assets
            {
                // assume that we are sorted on latest added
                var path = sources.Aggregate((x, y) => x.AddedTimeStamp > y.AddedTimeStamp ? x : y);
                return path.Path;
            }

            // no error? still no sources
            throw new InvalidOperationException("Missing default path for media type!");
        }

        /// <summary>
        /// Adds or updates an existing library source path
        /// used to add new library source paths
        /// </summary>
        /// <param name="type">media type</param>
        /// <param name="path">library source path</param>
        [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "type")]
        public LibrarySourceError SetLibrarySource(MediaType type, string path)
        {
            lock (locker)
            {
                var sources = librarySources[type.ToString()];

                // remove current first if there is a match
                var find = sources.FindIndex(x => x.Path.Equals(path, StringComparison.OrdinalIgnoreCase));
                // Matching ignores case, so setting an existing path again moves it to the newest
                // slot instead of adding a duplicate.
                if (find >= 0)
                {
                    // The match is removed before the path is verified. If verification then
                    // fails, the path is gone and nothing replaces it.
                    sources.RemoveAt(find);
                }

                // verify we can access the path
                LibrarySourceError error = VerifyPath(path);
                if (error == LibrarySourceError.None)
                {
                    // add the new item
                    sources.Add(new LibrarySource
                                    {
                                        MediaType = type,
                                        AddedTimeStamp = DateTime.Now.Ticks,
                                        Path = path
                                    });

                    // limit history
                    if (sources.Count > 3)
                    {
                        var last = sources.Aggregate((x,y) => x.AddedTimeStamp < y.AddedTimeStamp ? x : y);
                        sources.Remove(last);
                    }
                }

                // track for notify needs on next save
                if (type == MediaType.Image)
                {
                    photoRootChanged = true;
                }
                else if (type == MediaType.Audio)
                {
                    audioRootChanged = true;
                }
                else if (type == MediaType.Video)
                {
                    videoRootChanged = true;
                }

                // mark as dirty
                dirtyItems |= (long)UserPreferenceItem.LibrarySources;

                return error;
            }
        }

        /// <summary>
        /// Test to see if we can read folder at a given path
        /// </summary>
        /// <param name="path">path to folder</param>
        /// <returns>NoError or an error type</returns>
        private static LibrarySourceError VerifyPath(string path)
        {
            var err = LibrarySourceError.None;

            if (!Directory.Exists(path))
            {
                err = LibrarySourceError.AccessError;
            }
            else if (path.Length > 240)  // keep some room for <newfoldername> in //?/ path
            {
                err = LibrarySourceError.PathTooLong;
            }
            return err;
        }

        #endregion

        /// <summary>
        /// Conditional write if it is dirty
        /// After write, fireoff events for anything that changed
        /// </summary>
        public void SaveAndNotifyIfDirty()
        {
            // only save if a change was made (avoids unneeded file syncs)
            if (dirtyItems != 0 && xmlSerializer != null)
            {
                // write file
                lock (locker)
                {
                    // FileMode.Create truncates the file, so the whole struct is rewritten on each
                    // save.
                    using (var writer = new FileStream(this.PrefsPath(), FileMode.Create, FileAccess.Write))
                    {
                        using (var textWriter = new StreamWriter(writer))
                        {
                            // The struct is boxed for serialization, so the file holds a snapshot
                            // taken at this moment.
                            xmlSerializer.Serialize(textWriter, this);
                        }
                    }
                }

                // signal that the dirty flags are about to be cleared
                if (PreferencesSaved != null)
                {
                    // Handlers receive the dirty bits that caused this save, before they are
                    // cleared below. Because this is a struct, the sender is a boxed copy.
                    PreferencesSaved(this, new PreferencesSavedEventArgs(dirtyItems));
                }

                // check for library location changes
                if ((dirtyItems & (long)UserPreferenceItem.LibrarySources) != 0)
                {
                    OnRootFolderChanged(this.photoRootChanged, this.audioRootChanged, this.videoRootChanged);
                }

                // clear dirty flags
                dirtyItems = 0;

                // reset change flag for notify
                photoRootChanged = false;
                audioRootChanged = false;
                videoRootChanged = false;
            }
        }

        /// <summary>
        /// Generate path to preferences file nased on the user id
        /// </summary>
        /// <returns>path string</returns>
        private string PrefsPath()
        {
            var localDir = CommonFunctions.LocalDataFolderPath(userId);
            return Path.Combine(localDir, "user.config");
        }

        private void OnRootFolderChanged(bool photoPathChanged, bool audioPathChanged, bool videoPathChanged)
        {
            if (RootFolderChanged != null) 
            {
                // Bit 47 may be set while every type flag is false, and then no event is raised.
                if (!photoPathChanged && !audioPathChanged && !videoPathChanged)
                {
                    return;
                }

                RootFolderChangeInfo videoInfo;
                RootFolderChangeInfo audioInfo;
                RootFolderChangeInfo photoInfo;

                // pull out the current default paths for triggered types
                lock (locker)
                {
                    // GetDefaultPathFor is called for all three types, not only the changed ones,
                    // and it throws for any type that has no sources.
                    videoInfo = new RootFolderChangeInfo(videoPathChanged, GetDefaultPathFor(MediaType.Video));
                    audioInfo = new RootFolderChangeInfo(audioPathChanged, GetDefaultPathFor(MediaType.Audio));
                    photoInfo = new RootFolderChangeInfo(photoPathChanged, GetDefaultPathFor(MediaType.Image));
                }

                RootFolderChanged(this, new RootFolderChangedEventArgs(videoInfo, audioInfo, photoInfo));
            }
        }

        public void AddAirSyncSerial(string serial)
        {
            if (String.IsNullOrEmpty(serial))
                return;

            // This is a substring test on the joined string, so a serial contained in a longer
            // stored serial counts as already present.
            if (airSyncSerials.Contains(serial))
                return;

            // Entries are joined with ';'. The first entry starts with a leading separator because
            // the string begins empty.
            AirSyncSerials = String.Format(CultureInfo.InvariantCulture, "{0};{1}", airSyncSerials, serial);
            // The save happens right away instead of waiting for the next SaveAndNotifyIfDirty
            // call.
            SaveAndNotifyIfDirty();
        }

        public bool ContainsAirSyncSerial(string serial)
        {
            return (!String.IsNullOrEmpty(serial)) && airSyncSerials.Contains(serial);
        }
        #endregion
    }
}
