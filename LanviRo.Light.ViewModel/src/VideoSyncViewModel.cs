/*
 * Sync settings page for videos. It fills video-specific strings, adds the library's video
 * playlists as a sync category once the library is initialised, and keeps the category's media
 * count in step with the library. The checkbox label switches to the "all videos" text whenever no
 * playlist selection is in effect, and it is re-evaluated after init, collection changes,
 * selection changes and category additions. ImportEnabled reads and writes
 * settings.ImportDeviceVideos directly.
 */
using System.Collections.Specialized;
using System.Windows.Threading;
using Solbenex.Components.Common;
using LanviRo.Light.ViewModel.Properties;
using LanviRo.Model.Interfaces;

namespace LanviRo.Light.ViewModel
{
    public class VideoSyncViewModel : SyncSettingsViewModel
    {
        /// <summary>
        /// Set only inside the posted initialisation, so the playlists are added once. Count
        /// updates are ignored until then.
        /// </summary>
        private bool initialized;

        public VideoSyncViewModel(ISyncSettings settings, LibraryViewModel library, Dispatcher dispatcher)
            : base(SettingType.Videos, settings, dispatcher)
        {
            // Strings must exist before Init(library), because adding a category calls
            // UpdateStrings, which writes to Strings.SyncCheckBox.
            Strings = new SyncSettingStrings
            {
                SyncAllRadio = Resources.SyncAllVideos,
                SyncSelectedItemsRadio = Resources.SyncPlaylistsVideos,
                SyncCheckBox = Resources.SyncCheckBoxVideos,
                SyncImport = Resources.SyncImportVideos,
                SyncImportedFilesTo = Resources.SyncImportVideosTo,
                ImportFolderPickerCaption = Resources.VideoFolderPickerDialogCaption,
                IsEmptyMessage = Resources.EmptyLibraryNoVideoMessage,
                EmptyLibraryHelp = Resources.EmptyLibraryHelp,
                EmptyLibraryHelpUrl = Resources.EmptyLibraryHelpUrl
            };
            Init(library);
        }

        void Init(LibraryViewModel library)
        {
            // Without a library no category is added and the media count is never set.
            if (library == null)
                return;

            library.Initialized += (sender, e) => OnLibraryInitialized((LibraryViewModel)sender);
            library.MediaCountsChanged += (sender, e) => OnLibraryMediaCountsChanged((LibraryViewModel)sender);

            // Covers a library that finished initialising before these handlers were attached. If
            // the Initialized event also arrives, the initialized flag turns the second call into
            // a no-op.
            if (library.IsInitialized)
            {
                OnLibraryInitialized(library);
            }
        }

        void OnLibraryMediaCountsChanged(LibraryViewModel libraryViewModel)
        {
            // The update is posted rather than applied inline, so it runs after any initialisation
            // that was queued earlier.
            Post(() =>
            {
                if (!initialized)
                    return;
                SyncCategories.MediaCount = libraryViewModel.VideoCount;
            });
        }

        void OnLibraryInitialized(LibraryViewModel library)
        {
            Post(() =>
            {
                // The flag is checked inside the posted action, so two queued initialisations
                // still add the playlists only once.
                if (!initialized)
                {
                    AddSyncCategory(library.VideoPlaylists);

                    SyncCategories.MediaCount = library.VideoCount;

                    initialized = true;
                }
            });
        }

        public override bool ImportEnabled
        {
            get { return settings.ImportDeviceVideos; }
            set
            {
                if (settings.ImportDeviceVideos == value) return;
                settings.ImportDeviceVideos = value;
                RaisePropertyChanged(ImportEnabledPropertyName);
            }
        }

        /// <summary>
        /// True when there is no playlist collection or when AllSelected is false. A partial
        /// selection has AllSelected null and gives false, so with some playlists ticked the normal
        /// label is kept.
        /// </summary>
        private bool NoPlaylistsSelected()
        {
            CategoryItemCollection playlistCollection = SyncCategories.Get(SyncCategory.Playlist);
            return (playlistCollection == null) ? true : ((playlistCollection.AllSelected != null) ? !(bool)playlistCollection.AllSelected : false);
        }
        
        public override void Init(bool hasDrm, bool isEmpty, bool libraryErrors)
        {
            // The base runs first, so the label reflects whatever state base.Init leaves behind.
            base.Init(hasDrm, isEmpty, libraryErrors);
            UpdateStrings();
        }

        protected override void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateStrings();
            base.OnCollectionChanged(sender, e);
        }

        protected override void OnItemSelectionChanged(object sender, ItemSelectionEventArgs e)
        {
            base.OnItemSelectionChanged(sender, e);
            UpdateStrings();
        }

        public override void AddSyncCategory(CategoryItemCollection collection)
        {
            base.AddSyncCategory(collection);
            UpdateStrings();
        }

        private void UpdateStrings()
        {
            Strings.SyncCheckBox = NoPlaylistsSelected() ? Resources.SyncCheckBoxAllVideos : Resources.SyncCheckBoxVideos;
        }

        protected override void OnImportFolderChanged(object sender, RootFolderChangedEventArgs e)
        {
            // Import locations are rebuilt only when the video folder itself changed; changes to
            // other media folders are ignored.
            if (!e.VideosChangeInfo.ItemChanged)
                return;
            PopulateImportLocations();
        }

        public override void UpdateSyncSettings(ISyncSettings settings)
        {
            // The sync setting is rebuilt from the supplied VideoSetting, while the import flag
            // goes through ImportEnabled. That copies the parameter's value into the held settings
            // and raises a notification only if it differs.
            SyncSetting = new Model.Implementation.SyncSetting(settings.VideoSetting);
            ImportEnabled = settings.ImportDeviceVideos;
        }
    }
}
