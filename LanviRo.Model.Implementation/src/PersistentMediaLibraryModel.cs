/*
 * Keeps an in-memory cache of media, playlists and import infos for a persistent library
 * repository, answers queries from that cache, and relays the repository's change callbacks to
 * registered listeners. Start must run first: it builds the repository and hands it this object.
 * Until Start runs, and after Dispose, the repository field is null and the delegating members
 * fail. Each Created/Updated/Deleted callback updates the cache under objectLock. It then queues a
 * work item on plNotifier carrying the matching Notify method, which copies the listener list
 * under the lock and calls each listener outside it. iTunes and WMP reimports run on the thread
 * pool and share the importInProgress flag with ReimportPlaylists.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Solbenex.Components.Common;
using Solbenex.PersistentMediaLibrary;
using Solbenex.Repository;

using Solbenex.SyncEngine;

using System.Collections.ObjectModel;
using LanviRo.Model.Implementation.Properties;

using LanviRo.Model.Interfaces;

using PLAlbum = Solbenex.Repository.IAlbum;
using PLMedia = Solbenex.Repository.IMedia;
using PLPlaylist = Solbenex.Repository.IPlaylist;

namespace LanviRo.Model.Implementation
{
    public class PersistentMediaLibraryModel : DisposableBase, IPodcastModel, IPersistentMediaLibraryModel, IPLChangeListener, ILoadingStatus
    {

        #region Member Variables

        /// <summary>
        /// Guards the folder tree, the playlist and import info caches and the three listener
        /// lists; every method here that reads or writes them takes this lock first, including the
        /// Notify methods when they copy listeners.
        /// </summary>
        private readonly object objectLock = new object();
        /// <summary>
        /// Used only by UpdateSubscription, so subscription updates run one at a time without
        /// holding objectLock, which cache queries and callbacks need.
        /// </summary>
        private readonly object updateLock = new object();

        /// <summary>
        /// Every media item known to the library, looked up by id, enumerated for counts, distinct
        /// values and reimport snapshots, and queried by folder path.
        /// </summary>
        private readonly IMediaFolderTree mediaFolderTree = new MediaFolderTree();
        /// <summary>
        /// Cached playlists, podcasts included (items that are IPodcast), filled and replaced by
        /// the playlist callbacks.
        /// </summary>
        private readonly PlaylistCollection playlistCollection = new PlaylistCollection();
        /// <summary>
        /// Cached import infos, kept current by the import info callbacks and handed out by
        /// GetImportInfos.
        /// </summary>
        private readonly ImportInfoCollection importInfoCollection = new ImportInfoCollection();
        /// <summary>
        /// Listener lists; registration skips null and duplicates, so each listener is called at
        /// most once per change.
        /// </summary>
        private readonly ICollection<IMediaChangeListener> mediaChangeListeners = new Collection<IMediaChangeListener>();
        private readonly ICollection<IImportInfoChangeListener> importInfoChangeListeners = new Collection<IImportInfoChangeListener>();
        private readonly ICollection<IAlbumChangeListener> albumChangeListeners = new Collection<IAlbumChangeListener>();

        /// <summary>
        /// Queue of pending listener notifications, filled by every change callback and disposed in
        /// Dispose.
        /// </summary>
        private readonly PLNotifier plNotifier = new PLNotifier();

        /// <summary>
        /// Null until Start succeeds and again after Dispose.
        /// </summary>
        private PersistentLibraryRepository persistentLibraryRepository;

        /// <summary>
        /// Set when an iTunes reimport is requested while an import is running; only the iTunes
        /// worker loop reads it and runs another pass when it finds it set. Volatile because the
        /// caller's thread writes it and a pool thread reads it.
        /// </summary>
        private volatile bool iTunesLibraryChanged;
        /// <summary>
        /// Shared by both background reimports and ReimportPlaylists; a request that finds it set
        /// is not started.
        /// </summary>
        private volatile bool importInProgress;
        /// <summary>
        /// Modification time of the iTunes XML library as last seen; AdobtITunesChanges compares
        /// new readings against it. MinValue until UpdateDatabase or ImportFromITunesAsync sets it.
        /// </summary>
        private DateTime iTunesXmlLibraryFileModDate = DateTime.MinValue;

        /// <summary>
        /// Listener exceptions counted by NotifyMediaCreated and NotifyPlaylistCreated;
        /// LoadingStatus turns a nonzero count into a statistics flag.
        /// </summary>
        private int mediaLoadFailures;
        private int playlistLoadFailures;

        #endregion

        #region ILoadingStatus Members

        /// <summary>
        /// Starts with an empty handler so LoadingStatus can raise it without a null check.
        /// </summary>
        public event EventHandler<LoadingStateEventArgs> LoadingStateChange = delegate { };

        public void Start()
        {
            ErrorLog.Default.WriteMessage("Started media library");

            // Ties this model's lifetime to the user model: its Shutdown event disposes this
            // object.
            DtModel.Instance.User.Shutdown += userModel_Shutdown;

            IUserPreferencesModel prefs = DtModel.Instance.UserPreferences;
            // Library folders kept by older versions are taken over before the paths are read.
            SQLCERetirement.Migrate(prefs);

            // The scan flags are the inverse of the Dont* preferences; the playlist refresh flags
            // are copied as they are.
            PLRepositoryCreateInfo createInfo = new PLRepositoryCreateInfo {
                VideosPath = prefs.GetDefaultPathFor(MediaType.Video),
                ImagesPath = prefs.GetDefaultPathFor(MediaType.Image),
                MusicPath = prefs.GetDefaultPathFor(MediaType.Audio),
                ScanITunes = !prefs.DontScanITunes,
                RefreshITunesPlaylists = prefs.RefreshITunesPlaylists,
                ScanWmp = !prefs.DontScanWmp,
                RefreshWMPPlaylists = prefs.RefreshWmpPlaylists
            };

            try {
                // The upgrade controller is disposed as soon as the repository constructor
                // returns, so it lives only through construction.
                using (UpgradeDbController upgradeDbController = new UpgradeDbController())
                {
                    // The repository gets this object for two of its arguments.
                    persistentLibraryRepository = new PersistentLibraryRepository(DtModel.Instance.User.Id, this, this, createInfo,
                                                                                  upgradeDbController);
                }
            }
            catch (DTDBVersionMismatch e) {
                // The repository field stays null on this path, and the caller gets
                // IncompatibleDatabaseException with the original exception as its inner
                // exception.
                ErrorLog.Default.WriteError(e, e.Message);

                throw new IncompatibleDatabaseException(e.Message, e);
            }

            ErrorLog.Default.WriteMessage("Media library started");
        }

        /// <summary>
        /// Exposes the repository object itself, so this is null before Start and after Dispose.
        /// </summary>
        public Solbenex.Repository.IMediaRepository MediaRepository
        {
            get { return persistentLibraryRepository; }
        }

        /// <summary>
        /// Used by background iTunes reimports and by UpdateDatabase; while it is null,
        /// AdobtITunesChanges does nothing.
        /// </summary>
        public OnPlaylistImportConflictHandler ITunesPlaylistImportConflictHandler
        {
            get; set;
        }

        /// <summary>
        /// Passed to UpdateDatabase and to the WMP background reimport.
        /// </summary>
        public OnPlaylistImportConflictHandler WmpPlaylistImportConflictHandler
        {
            get; set;
        }

        public void UpdateDatabase()
        {
            // Records the current XML time as the baseline, so AdobtITunesChanges only reacts to
            // later edits. If the time cannot be read (MinValue), the current time is used
            // instead. Example: file written at 10:00 and update at 10:05 gives baseline 10:00; an
            // unreadable file gives 10:05.
            iTunesXmlLibraryFileModDate = iTunesUtility.TryGetXmlLibraryFileModDate();
            if( iTunesXmlLibraryFileModDate == DateTime.MinValue )
                iTunesXmlLibraryFileModDate = DateTime.Now;

            persistentLibraryRepository.UpdateDatabase(ITunesPlaylistImportConflictHandler, WmpPlaylistImportConflictHandler);
        }

        /// <summary>
        ///   Try to adobt changes from iTunes if new data is available.
        /// </summary>
        public void AdobtITunesChanges()
        {
            // only proceed if we are initialized or better
            if( ITunesPlaylistImportConflictHandler != null && (int) LoadingState >= (int) LoadingState.LoadingDone )
            {
                // Only a strictly newer time triggers work, so an unchanged file or an unreadable
                // one (MinValue) queues nothing.
                DateTime fileModDate = iTunesUtility.TryGetXmlLibraryFileModDate();
                if( fileModDate > iTunesXmlLibraryFileModDate )
                {
                    // Advancing the baseline before queuing means further calls for the same file
                    // version return without queuing again.
                    iTunesXmlLibraryFileModDate = fileModDate;
                    AdobtITunesChangesAsync();
                }
            }
        }

        /// <summary>
        /// Unlike AdobtITunesChanges, this ignores the handler and the loading state and always
        /// requests an import, after resetting the baseline to the file's current time (MinValue if
        /// it cannot be read).
        /// </summary>
        public void ImportFromITunesAsync()
        {
            iTunesXmlLibraryFileModDate = iTunesUtility.TryGetXmlLibraryFileModDate();
            AdobtITunesChangesAsync();
        }

        public void ImportFromWMPAsync()
        {
            AdobtWmpChangesAsync();
        }

        /// <summary>
        /// Coalesces requests: while any import runs, the request only sets iTunesLibraryChanged.
        /// The iTunes worker checks the flag after each pass, so several requests during one pass
        /// produce one extra pass. The WMP worker never reads the flag.
        /// </summary>
        private void AdobtITunesChangesAsync()
        {
            // if an import is already in progress, remember the result
            // for change result we need to re-import when off of the back burner
            if( importInProgress )
            {
                iTunesLibraryChanged = true;
                return;
            }

            importInProgress = true;
            ThreadPool.QueueUserWorkItem(delegate
            {
                try
                {
                    do
                    {
                        // Cleared at the start of each pass, so a request that arrives during
                        // ReimportFromITunes sets it again and causes another pass.
                        iTunesLibraryChanged = false;
                        List<PLMedia> mediaToRefresh = new List<PLMedia>();
                        // Takes a snapshot of the cache under the lock so the long reimport call
                        // runs without holding objectLock, which queries and cache callbacks need
                        // meanwhile.
                        lock( objectLock )
                        {
                            foreach( PLMedia media in mediaFolderTree )
                                mediaToRefresh.Add(media);
                        }

                        // The refresh preference and the handler are read again on every pass, so
                        // changes made between passes take effect.
                        persistentLibraryRepository.ReimportFromITunes(mediaToRefresh, DtModel.Instance.UserPreferences.RefreshITunesPlaylists, ITunesPlaylistImportConflictHandler);
                    }
                    while( iTunesLibraryChanged );
                }
                catch( AppShutdownException ) { }
                catch( CancelException) { }
                catch( Exception e ) { ErrorLog.Default.WriteError(e, "Unable to import from iTunes"); }
                finally
                {
                    // Runs on every exit, including shutdown and cancel, so a later request can
                    // start a new import.
                    importInProgress = false;
                }
            });
        }

        /// <summary>
        /// Unlike the iTunes path, a request made while any import runs is dropped and nothing
        /// records it for later.
        /// </summary>
        private void AdobtWmpChangesAsync()
        {
            if( importInProgress )
            {
                return;
            }

            importInProgress = true;
            ThreadPool.QueueUserWorkItem(delegate
            {
                try
                {
                    List<PLMedia> mediaToRefresh = new List<PLMedia>();
                    lock( objectLock )
                    {
                        foreach( PLMedia media in mediaFolderTree )
                            mediaToRefresh.Add(media);
                    }

                    // Gets the same kind of media snapshot as the iTunes path, taken under the
                    // lock just before the call.
                    persistentLibraryRepository.ReimportFromWMP(mediaToRefresh, DtModel.Instance.UserPreferences.RefreshWmpPlaylists, WmpPlaylistImportConflictHandler);
                }
                catch( AppShutdownException ) { }
                catch( CancelException ) { }
                catch( Exception e ) { ErrorLog.Default.WriteError(e, "Unable to import from WMP"); }
                finally
                {
                    importInProgress = false;
                }
            });
        }

        /// <summary>
        /// Read from the repository on each access; the change callbacks capture it when they queue
        /// notifications.
        /// </summary>
        public LoadingState LoadingState
        {
            get { return persistentLibraryRepository.LoadingState; }
        }

        /// <summary>
        /// Flags built up by LoadingStatus over the whole run.
        /// </summary>
        public LibraryStatistics LibraryStats
        {
            get; private set;
        }

        public void LoadingStatus(LoadingState state, string item, int percent, LibraryStatistics stats)
        {
            // Statistics flags only accumulate and are never cleared here. Load-failure flags are
            // added once loading reaches LoadingDone or later, based on failures counted by the
            // notifiers.
            LibraryStats |= stats;
            // The enum is compared as int, so LoadingDone and every later state add the failure
            // flags. Example: mediaLoadFailures 2 and playlistLoadFailures 0 at LoadingDone adds
            // only MediaLoadFailure.
            if( (int) state >= (int) LoadingState.LoadingDone )
            {
                if( mediaLoadFailures > 0 )
                    LibraryStats |= LibraryStatistics.MediaLoadFailure;
                if( playlistLoadFailures > 0 )
                    LibraryStats |= LibraryStatistics.PlaylistLoadFailure;
            }

            // Raised after LibraryStats is updated, so handlers already see the flags for this
            // state.
            LoadingStateChange(this, new LoadingStateEventArgs(state, item, percent));
        }

        #endregion

        #region IMediaLibraryModel Members

        /// <summary>
        /// This and the following members up to GetMediaById pass straight to the repository; their
        /// results come from it, not from the cache.
        /// </summary>
        public ICollection<PLMedia> AddFiles(ICollection<string> filePaths, PLProgress plProgress)
        {
            return persistentLibraryRepository.AddFiles(filePaths, plProgress);
        }

        public PLMedia CreateShallowMedia(string applicationId, MediaType mediaType, IMetadata metadata)
        {
            return persistentLibraryRepository.CreateShallowMedia(applicationId, mediaType, metadata);
        }

        public ICollection<PLMedia> GetDeletedMedia()
        {
            return persistentLibraryRepository.GetDeletedMedia();
        }

        public void RestoreDeletedMedia(ICollection<PLMedia> mediaList, PLProgress plProgress)
        {
            persistentLibraryRepository.RestoreDeletedMedia(mediaList, plProgress);
        }

        /// <summary>
        /// Returns the cached instance, the same object that playlists and import infos point to
        /// after ReplaceWithCachedMedia.
        /// </summary>
        public PLMedia GetMediaById(string mediaId)
        {
            lock( objectLock )
            {
                return mediaFolderTree.GetById(mediaId);
            }
        }

        public void CountMediaTypes(out int audio, out int video, out int image)
        {
            lock( objectLock )
            {
                // Counters start at zero inside the lock, so an empty library gives zeros, and
                // media of any other type are not counted.
                audio = video = image = 0;
                foreach( PLMedia media in mediaFolderTree )
                    switch( media.Type )
                    {
                        case MediaType.Video: ++video; break;
                        case MediaType.Audio: ++audio; break;
                        case MediaType.Image: ++image; break;
                    }
            }
        }

        /// <summary>
        /// Registers the listener if it is new and not null, then returns a new collection built
        /// from the cache. Both steps happen under the same lock, so no import info change falls
        /// between them.
        /// </summary>
        public ImportInfoCollection GetImportInfos(IImportInfoChangeListener importInfoChangeListener)
        {
            lock( objectLock )
            {
                if( importInfoChangeListener != null && !importInfoChangeListeners.Contains(importInfoChangeListener) )
                    importInfoChangeListeners.Add(importInfoChangeListener);

                // The returned object is a separate ImportInfoCollection, not the cache field
                // itself.
                return new ImportInfoCollection(importInfoCollection);
            }
        }

        /// <summary>
        ///   Try to create a new import into the library
        /// </summary>
        public bool AddOrUpdateImportInfo(IImportInfo importInfo)
        {
            // Success or failure is decided by the repository; the cache changes only when the
            // repository calls back through CreatedImportInfo or UpdatedImportInfo.
            return persistentLibraryRepository.AddOrUpdateImportInfo(importInfo);
        }

        public void Delete(IImportInfo importInfo)
        {
            persistentLibraryRepository.Delete(importInfo);
        }

        public IEnumerable<INode> GetNodes()
        {
            // Nodes are not cached here; each call returns the repository's Node sequence.
            return persistentLibraryRepository.Node;
        }

        public INode CreateNode(string name)
        {
            return persistentLibraryRepository.CreateNode(name);
        }

        public INode GetNodeByName(string name)
        {
            return persistentLibraryRepository.GetNodeByName(name);
        }

        #region update queries

        /// <summary>
        ///   Gets the current update for an id creating one if necessary.
        /// </summary>
        /// <param name="id">An (asset|node|playlist)id</param>
        /// <returns>The current update of the element.</returns>
        public int GetOrCreateUpdate(string id)
        {
            return persistentLibraryRepository.GetOrCreateUpdate(id);
        }

        /// <summary>
        ///   Increments and returns the update of for an id.
        /// </summary>
        /// <param name="id">An (asset|node|playlist)id</param>
        /// <returns>The incremented update of the element.</returns>
        public int IncrementUpdate(string id)
        {
            return persistentLibraryRepository.IncrementUpdate(id);
        }

        /// <summary>
        /// Batch form of IncrementUpdate, handled entirely by the repository.
        /// </summary>
        public void IncrementUpdate(IEnumerable<string> ids)
        {
            persistentLibraryRepository.IncrementUpdate(ids);
        }

        #endregion

        /// <summary>
        /// Selects media whose album id equals the album's id; media with no album data never
        /// match. Also registers the listener, because GetFilteredMedia takes the same lock again
        /// and C# locks are reentrant.
        /// </summary>
        public IEnumerable<PLMedia> GetMediaBy(PLAlbum album, IMediaChangeListener changeListener)
        {
            IList<Predicate<PLMedia>> predicates;
            lock( objectLock )
            {
                predicates = new List<Predicate<PLMedia>>(1) { media => media.AlbumData != null && media.AlbumData.AlbumId == album.AlbumId };

                return GetFilteredMedia(predicates, null, changeListener);
            }
        }

        public IList<IDictionary<string, int>> GetDistinctByType(ColumnId[] columnIds, MediaType mediaType)
        {
            // Builds one dictionary per requested column, in the same order as columnIds, mapping
            // each value to how many media of the given type have it.
            int count = columnIds.Length;
            IList<IDictionary<string, int>> distinctValues = new List<IDictionary<string, int>>(count);
            for( int i = 0; i < count; i++ )
                distinctValues.Add(new SortedDictionary<string, int>(StringComparer.CurrentCultureIgnoreCase));

            lock( objectLock )
            {
                foreach( PLMedia media in mediaFolderTree )
                {
                    if( media.Type == mediaType )
                    {
                        for( int i = 0; i < count; i++ )
                        {
                            IDictionary<string, int> values = distinctValues[i];

                            string value = ViewSettings.MediaFieldToString(columnIds[i], media);
                            // Null and empty values are counted under "Unknown", together with any
                            // media whose real value is "Unknown". Example: Artist values "A", "a"
                            // and "" give one entry for A with count 2 and "Unknown" with count 1.
                            value = string.IsNullOrEmpty(value) ? "Unknown" : value;
                            // Adds a new key with count 1 or raises the count of an existing one.
                            values[value] = values.ContainsKey(value) ? values[value] + 1 : 1;
                        }
                    }
                }
            }

            return distinctValues;
        }

        /// <summary>
        ///   Gets albums in the Music media library which have no music in them.
        /// </summary>
        public IEnumerable<PLAlbum> GetAlbumsWithoutMedia()
        {
            return persistentLibraryRepository.GetAlbumsWithoutMedia();
        }

        /// <summary>
        /// Thumbnail and media updates are applied by the repository; the cache follows through the
        /// UpdatedMedia callback.
        /// </summary>
        public void ApplyThumbnail(IList<PLMedia> mediaList, Thumbnail thumbnail)
        {
            persistentLibraryRepository.ApplyThumbnail(mediaList, thumbnail);
        }

        public void Update(PLMedia media, bool metadataUpdated)
        {
            persistentLibraryRepository.Update(media, metadataUpdated);
        }

        public void Update(ICollection<PLMedia> mediaList, bool metadataUpdated)
        {
            persistentLibraryRepository.Update(mediaList, metadataUpdated);
        }

        /// <summary>
        /// Deleting is done by the repository; cache entries leave through the DeletedMedia
        /// callback.
        /// </summary>
        public void Delete(ICollection<PLMedia> mediaToDelete, DeleteOption deleteOption, PLProgress plProgress)
        {
            persistentLibraryRepository.Delete(mediaToDelete, deleteOption, plProgress);
        }

        /// <summary>
        /// Folder queries are answered by the folder tree while objectLock is held.
        /// </summary>
        public IEnumerable<string> GetBasePaths(IEnumerable<Predicate<PLMedia>> predicates, IComparer<string> pathSorter)
        {
            lock( objectLock )
            {
                return mediaFolderTree.GetBasePaths(predicates, pathSorter);
            }
        }

        public IEnumerable<string> SubfoldersFromFolder(string folder, IEnumerable<Predicate<PLMedia>> predicates, IComparer<string> folderSorter)
        {
            lock( objectLock )
            {
                return mediaFolderTree.SubfoldersFromFolder(folder, predicates, folderSorter);
            }
        }

        #endregion

        #region IMediaAndPlaylistModel Members

        /// <summary>
        /// A null or empty folder filter means the whole tree; otherwise only media under that path
        /// are filtered. The listener is registered even when nothing matches.
        /// </summary>
        public MediaCollection GetFilteredMedia(IEnumerable<Predicate<PLMedia>> predicates, string folderFilter, IMediaChangeListener mediaChangeListener)
        {
            lock( objectLock )
            {
                IEnumerable<PLMedia> containsKeyCollection = string.IsNullOrEmpty(folderFilter) ? (IEnumerable<PLMedia>) mediaFolderTree : mediaFolderTree.GetMediaForPath(folderFilter);
                return GetFilteredMediaCommon(predicates, containsKeyCollection, mediaChangeListener);
            }
        }


        /// <summary>
        /// Returns the folder tree's media for the path, read under the lock.
        /// </summary>
        public MediaCollection GetMediaForPath(string folderFilter)
        {
            lock( objectLock )
            {
                return mediaFolderTree.GetMediaForPath(folderFilter);
            }
        }

        /// <summary>
        /// An unknown playlist id returns an empty collection without registering the listener.
        /// Otherwise playlist media are filtered by the predicates and then kept only if their id
        /// is in the folder set, which is the whole tree when there is no folder filter. So entries
        /// missing from the cache are dropped even without a folder. Example: m1 in folder X and m2
        /// elsewhere with filter X returns only m1.
        /// </summary>
        public MediaCollection GetFilteredPlaylistMedia(string playlistId, IEnumerable<Predicate<PLMedia>> predicates, string folderFilter, IMediaChangeListener mediaChangeListener)
        {
            lock( objectLock )
            {
                if( !playlistCollection.ContainsKey(playlistId) )
                    return new MediaCollection();

                IContainsKey containsKeyCollection = string.IsNullOrEmpty(folderFilter) ? (IContainsKey) mediaFolderTree : mediaFolderTree.GetMediaForPath(folderFilter);
                MediaCollection filteredMedia = GetFilteredMediaCommon(predicates, playlistCollection[playlistId].Media, mediaChangeListener);

                MediaCollection folderMedia = new MediaCollection();
                foreach( PLMedia media in filteredMedia )
                {
                    if( containsKeyCollection.ContainsKey(media.Id) )
                        folderMedia.Add(media);
                }

                return folderMedia;
            }
        }

        public bool ImportedPlaylistsHaveBeenModified()
        {
            // A constant false; no playlist state is consulted.
            return false;
        }


        #region filtering

        /// <summary>
        /// Callers hold objectLock, which Register needs because it writes the listener list
        /// without locking itself.
        /// </summary>
        private MediaCollection GetFilteredMediaCommon(IEnumerable<Predicate<PLMedia>> predicates, IEnumerable<PLMedia> mediaToFilter, IMediaChangeListener mediaChangeListener)
        {
            Register(mediaChangeListener);
            return FilterMediaUtil.FilterMediaCollection(predicates, mediaToFilter);
        }


        #endregion

        #endregion

        #region IPlaylistModel.Members

        public PLPlaylist GetPlaylist(string playlistId)
        {
            lock( objectLock )
            {
                // Serves the cached playlist when there is one and otherwise asks the repository,
                // still holding the lock; the repository's result is not added to the cache here.
                if( playlistCollection.ContainsKey(playlistId) )
                    return playlistCollection[playlistId];

                return persistentLibraryRepository.GetPlaylist(playlistId);
            }
        }

        /// <summary>
        /// Null predicates return the whole list; otherwise FilterMediaUtil applies them to it. The
        /// listener is registered before filtering.
        /// </summary>
        public PlaylistCollection GetFilteredPlaylists(IEnumerable<Predicate<PLPlaylist>> predicates, IMediaChangeListener mediaChangeListener)
        {
            lock( objectLock )
            {
                Register(mediaChangeListener);

                // The filter works on a new collection built from the cache, not on the cache
                // field itself.
                var fullList = new PlaylistCollection(this.playlistCollection);
                return predicates == null ? fullList : FilterMediaUtil.FilterPlaylistList(predicates, fullList);
                
            }
        }

        public PlaylistCollection GetPlaylists()
        {
            // Keeps every playlist that is not a podcast; no listener is registered.
            List<Predicate<PLPlaylist>> predicates = new List<Predicate<PLPlaylist>>() { playlist => !(playlist is IPodcast) };

            return GetFilteredPlaylists(predicates, null);
        }

        public PlaylistCollection GetPodcasts()
        {
            // The reverse of GetPlaylists: only podcasts, with no listener registered.
            List<Predicate<PLPlaylist>> predicates = new List<Predicate<PLPlaylist>>() { playlist => playlist is IPodcast };

            return GetFilteredPlaylists(predicates, null);
        }

        public void RegisterChangeListener(IMediaChangeListener mediaChangeListener)
        {
            lock( objectLock )
            {
                Register(mediaChangeListener);
            }
        }

        /// <summary>
        /// Caller must hold objectLock; the Contains check keeps each listener in the list once.
        /// </summary>
        private void Register(IMediaChangeListener changeListener)
        {
            if( changeListener != null && !mediaChangeListeners.Contains(changeListener) )
                mediaChangeListeners.Add(changeListener);
        }

        /// <summary>
        /// Removing a null or unknown listener does nothing.
        /// </summary>
        public void UnregisterChangeListener(IMediaChangeListener mediaChangeListener)
        {
            lock( objectLock )
            {
                if( mediaChangeListener != null && mediaChangeListeners.Contains(mediaChangeListener) )
                    mediaChangeListeners.Remove(mediaChangeListener);
            }
        }

        /// <summary>
        /// Album listeners are kept in their own list and are called only by the album Notify
        /// methods.
        /// </summary>
        public void RegisterChangeListener(IAlbumChangeListener listener)
        {
            lock( objectLock )
            {
                if( listener != null && !albumChangeListeners.Contains(listener) )
                    albumChangeListeners.Add(listener);
            }
        }

        public void UnregisterChangeListener(IAlbumChangeListener listener)
        {
            lock( objectLock )
            {
                if( listener != null && albumChangeListeners.Contains(listener) )
                    albumChangeListeners.Remove(listener);
            }
        }

        #endregion

        #region IMediaLibraryModel Members

        /// <summary>
        ///   Changes the locations of the root media folders and stores them in the local repository for later loads.
        /// </summary>
        public void ChangeRootDirectories(RootFolderChangeInfo picturesChangeInfo, RootFolderChangeInfo videosChangeInfo, RootFolderChangeInfo musicChangeInfo)
        {
            // Adds one entry for each root whose ItemChanged flag is set, in the order pictures,
            // videos, music; if none changed, the repository is not called.
            ICollection<RootDirectoryInfo> rootDirectoryInfo = new Collection<RootDirectoryInfo>();
            if( picturesChangeInfo.ItemChanged )
                rootDirectoryInfo.Add(new RootDirectoryInfo() { MediaType = MediaType.Image, Path = picturesChangeInfo.NewPath });
            if( videosChangeInfo.ItemChanged )
                rootDirectoryInfo.Add(new RootDirectoryInfo() { MediaType = MediaType.Video, Path = videosChangeInfo.NewPath });
            if( musicChangeInfo.ItemChanged )
                rootDirectoryInfo.Add(new RootDirectoryInfo() { MediaType = MediaType.Audio, Path = musicChangeInfo.NewPath });
            if( rootDirectoryInfo.Count > 0 )
                persistentLibraryRepository.ChangeRootDirectory(rootDirectoryInfo);
        }

        /// <summary>
        /// Runs on the caller's thread. It returns without any work or error if another import is
        /// running, and the finally block clears the flag even when the repository throws or the
        /// importer id is unknown.
        /// </summary>
        public void ReimportPlaylists(PLImporterID importerId, OnPlaylistImportConflictHandler onPlaylistImportConflict, PLProgress plProgress)
        {
            if( importInProgress )
                return;

            importInProgress = true;
            try
            {
                switch( importerId )
                {
                    case PLImporterID.ITunes:
                        // Only the iTunes path passes the cached media whose Protected flag is
                        // set; the WMP reimport gets no media list.
                        List<Predicate<PLMedia>> predicates = new List<Predicate<PLMedia>>(1) { media => media.Protected };
                        IList<PLMedia> protectedIPodMedia = GetFilteredMedia(predicates, null, null);
                        persistentLibraryRepository.ReimportITunesPlaylists(onPlaylistImportConflict, protectedIPodMedia, plProgress);
                        break;

                    case PLImporterID.WMP:
                        persistentLibraryRepository.ReimportWmpPlaylists(onPlaylistImportConflict, plProgress);
                        break;

                    default:
                        // An importer id other than ITunes or WMP throws here, and
                        // importInProgress is still reset by the finally block.
                        throw new ArgumentOutOfRangeException("importerID");
                }
            }
            finally
            {
                importInProgress = false;
            }
        }

        public void MigratePlaylists(ExportTarget target, string outputFolder)
        {
            try
            {
                // Turn on scanning for the import player
                if( target != ExportTarget.WMP )
                {
                    DtModel.Instance.UserPreferences.DontScanITunes = false;
                    DtModel.Instance.UserPreferences.RefreshITunesPlaylists = true;
                    DtModel.Instance.UserPreferences.SaveAndNotifyIfDirty();

                    // If the preference's XML path does not exist, the library path is asked from
                    // iTunes and stored on XmlLibrary.
                    if( !System.IO.File.Exists(DtModel.Instance.UserPreferences.iTunesXmlFilePath) )
                        Solbenex.Components.iTunes.XmlLibrary.XmlLibraryFilePath = iTunesUtility.GetXmlLibraryFilePathFromITunes();
                }
                else
                {
                    DtModel.Instance.UserPreferences.DontScanWmp = false;
                    DtModel.Instance.UserPreferences.RefreshWmpPlaylists = true;
                    DtModel.Instance.UserPreferences.SaveAndNotifyIfDirty();
                }

                // The id map returned by the repository is passed to both the sync databases and
                // the sync settings.
                IDictionary<string, string> playlistIdMap = persistentLibraryRepository.MigratePlaylists(target, outputFolder);
                Synchronizer.UpdatePlaylistIdsInSyncDatabases(playlistIdMap);
                SyncSettings.UpdateSyncSettings(playlistIdMap);
            }
            catch( Exception e )
            {
                ErrorLog.Default.WriteError(e, "Playlist export error");
                // Logged here and rethrown with plain throw, which keeps the original stack trace
                // for the caller.
                throw;
            }
        }

        #region playlist queries

        public void UpdatePlaylist(PLPlaylist playlist)
        {
            persistentLibraryRepository.UpdatePlaylist(playlist);
        }

        public PLPlaylist CreatePlaylist(string name, MediaCollectionType type)
        {
            return persistentLibraryRepository.CreatePlaylist(name, type);
        }

        public bool IsPersisted(PLPlaylist playlist)
        {
            return persistentLibraryRepository.IsPersisted(playlist);
        }

        #endregion

        #endregion

        protected override void Dispose(bool disposing)
        {
            // The notifier is disposed first, then the repository.
            plNotifier.Dispose();

            // The null check lets Dispose run again, for example after the Shutdown handler has
            // already disposed this object, without touching the repository a second time.
            if( persistentLibraryRepository != null )
            {
                persistentLibraryRepository.Dispose();
                persistentLibraryRepository = null;
            }
        }

        private void userModel_Shutdown(object sender, EventArgs e)
        {
            // Triggered by the user model's Shutdown event, which Start subscribes to.
            Dispose();
        }

        #region IPodcastModel Members

        public PlaylistCollection GetAllSubscriptions(IMediaChangeListener listener)
        {
            // Same podcast test as GetPodcasts, written as an as-cast; unlike GetPodcasts, it
            // registers the listener.
            IList<Predicate<PLPlaylist>> predicates = new List<Predicate<PLPlaylist>>() { playlist => playlist as IPodcast != null };

            return GetFilteredPlaylists(predicates, listener);
        }

        public IPodcast GetSubscriptionByEpisode(IPodcastMedia episode)
        {
            return persistentLibraryRepository.GetSubscriptionByEpisode(episode);
        }

        public SubscriptionStatus Subscribe(Uri podcastUri)
        {
            return persistentLibraryRepository.Subscribe(podcastUri);
        }

        public void Subscribe(IPodcast podcast)
        {
            persistentLibraryRepository.Subscribe(podcast);
        }

        public IPodcast GetSubscriptionPreview(Uri feedUri)
        {
            return persistentLibraryRepository.GetSubscriptionPreview(feedUri);
        }

        public bool Unsubscribe(IPodcast podcast, bool deleteEpisodeFiles)
        {
            return persistentLibraryRepository.Unsubscribe(podcast, deleteEpisodeFiles);
        }

        public bool UpdateSubscription(IPodcast podcast, bool downloadLatest)
        {
            // Serialized by updateLock only, so a subscription update can run while cache reads
            // proceed under objectLock.
            lock( updateLock )
            {
                return persistentLibraryRepository.UpdateSubscription(podcast, downloadLatest);
            }
        }

        public IPodcast GetPodcastByUri(Uri podcastUri)
        {
            lock( objectLock )
            {
                // Linear scan of the cached playlists. A podcast matches when its Url equals the
                // Uri's AbsoluteUri ignoring case; if none matches, the result is null.
                foreach( PLPlaylist playlist in playlistCollection )
                {
                    IPodcast podcast = playlist as IPodcast;
                    if( podcast != null && string.Equals(podcast.Url, podcastUri.AbsoluteUri, StringComparison.InvariantCultureIgnoreCase) )
                        return podcast;
                }
            }

            return null;
        }

        public bool HasSubscriptions
        {
            get
            {
                lock( objectLock )
                {
                    // Answered by the repository rather than the cache, though objectLock is held
                    // during the call.
                    return persistentLibraryRepository.HasSubscriptions();
                }
            }
        }

        #endregion

        #region IPLChangeListener Members

        /// <summary>
        /// Caller holds objectLock. Each playlist entry is replaced by the folder tree's instance
        /// with the same id, so playlists and the library share objects; entries for which GetById
        /// returns null are kept as given.
        /// </summary>
        private void ReplaceWithCachedMedia(PLPlaylist playlist)
        {
            List<PLMedia> cachedMedia = new List<PLMedia>(playlist.Media.Count);
            foreach( PLMedia media in playlist.Media )
            {
                PLMedia cached = mediaFolderTree.GetById(media.Id);
                cachedMedia.Add(cached ?? media);
            }

            playlist.Media = cachedMedia;
        }

        private void ReplaceWithCachedMedia(IImportInfo importInfo)
        {
            // An import info with no media is left unchanged.
            if( importInfo.Media != null )
            {
                PLMedia cached = mediaFolderTree.GetById(importInfo.Media.Id);
                importInfo.Media = cached ?? importInfo.Media;
            }
        }

        public void CreatedMedia(PLMedia media)
        {
            lock( objectLock )
            {
                // The cache is updated before the notification is queued, so a listener reacting
                // to the event already finds the media in the model.
                mediaFolderTree.Add(media);
            }

            // LoadingState is read when the work is queued, so listeners get the state at the time
            // of the change.
            plNotifier.AddLast(new MediaNotifierWork(NotifyMediaCreated, media, LoadingState));
        }

        internal void NotifyMediaCreated(PLMedia media, LoadingState loadingState)
        {
            IMediaChangeListener[] listeners;
            // Listeners are copied under the lock and called outside it, so a listener may
            // register, unregister or query the model during its callback without changing the
            // list being walked.
            lock( objectLock )
                listeners = MediaChangeListenersCopy();

            foreach( IMediaChangeListener listener in listeners )
            {
                try
                {
                    listener.CreatedMedia(media, loadingState);
                }
                catch( Exception e )
                {
                    // Counted once per throwing listener, not once per media; two listeners
                    // failing on one item add 2. LoadingStatus only checks whether the count is
                    // above zero.
                    mediaLoadFailures++;
                    ErrorLog.Default.WriteError(e, "CreatedMedia: " + media.Location);
                }
            }
        }

        public void UpdatedMedia(PLMedia media)
        {
            lock( objectLock )
            {
                // The value returned by Replace takes the place of the incoming object, so
                // listeners are notified with that instance.
                media = mediaFolderTree.Replace(media);
            }

            plNotifier.AddLast(new MediaNotifierWork(NotifyMediaUpdated, media, LoadingState));
        }

        internal void NotifyMediaUpdated(PLMedia media, LoadingState loadingState)
        {
            IMediaChangeListener[] listeners;
            lock( objectLock )
                listeners = MediaChangeListenersCopy();

            foreach( IMediaChangeListener listener in listeners )
            {
                try
                {
                    listener.UpdatedMedia(media, loadingState);
                }
                catch( Exception e )
                {
                    // Update failures are logged but not counted toward the load-failure flags.
                    ErrorLog.Default.WriteError(e, "UpdatedMedia: " + media.Location);
                }
            }
        }

        public void DeletedMedia(PLMedia media)
        {
            lock( objectLock )
            {
                // The media is removed from the cache before listeners hear of the deletion.
                mediaFolderTree.Remove(media);
            }

            plNotifier.AddLast(new MediaNotifierWork(NotifyMediaDeleted, media, LoadingState));
        }

        internal void NotifyMediaDeleted(PLMedia media, LoadingState loadingState)
        {
            IMediaChangeListener[] listeners;
            lock( objectLock )
                listeners = MediaChangeListenersCopy();

            foreach( IMediaChangeListener listener in listeners )
            {
                try
                {
                    listener.DeletedMedia(media, loadingState);
                }
                catch( Exception e )
                {
                    // Delete failures are only logged, like update failures.
                    ErrorLog.Default.WriteError(e, "DeletedMedia: " + media.Location);
                }
            }
        }

        public void CreatedPlaylist(PLPlaylist playlist)
        {
            lock( objectLock )
            {
                // Playlist entries are swapped for cached instances before the playlist is stored.
                ReplaceWithCachedMedia(playlist);
                // Acts as an upsert: a repeated create with a known id replaces the cached
                // playlist instead of adding a second one.
                if( playlistCollection.ContainsKey(playlist.Id) )
                    playlistCollection.Replace(playlist);
                else
                    playlistCollection.Add(playlist);
            }

            plNotifier.AddLast(new PlaylistNotifierWork(NotifyPlaylistCreated, playlist, LoadingState));
        }

        internal void NotifyPlaylistCreated(PLPlaylist playlist, LoadingState loadingState)
        {
            IMediaChangeListener[] listeners;
            lock( objectLock )
                listeners = MediaChangeListenersCopy();

            foreach( IMediaChangeListener listener in listeners )
            {
                try
                {
                    listener.CreatedPlaylist(playlist, loadingState);
                }
                catch( Exception e )
                {
                    // The playlist counterpart of mediaLoadFailures, also counted once per
                    // throwing listener.
                    playlistLoadFailures++;
                    ErrorLog.Default.WriteError(e, "CreatedPlaylist: " + playlist.Name);
                }
            }
        }

        public void UpdatedPlaylist(PLPlaylist playlist)
        {
            lock( objectLock )
            {
                ReplaceWithCachedMedia(playlist);
                // Always a replace; unlike CreatedPlaylist, there is no add path for an unknown
                // id.
                playlistCollection.Replace(playlist);
            }

            plNotifier.AddLast(new PlaylistNotifierWork(NotifyPlaylistUpdated, playlist, LoadingState));
        }

        internal void NotifyPlaylistUpdated(PLPlaylist playlist, LoadingState loadingState)
        {
            IMediaChangeListener[] listeners;
            lock( objectLock )
                listeners = MediaChangeListenersCopy();

            foreach( IMediaChangeListener listener in listeners )
            {
                try
                {
                    listener.UpdatedPlaylist(playlist, loadingState);
                }
                catch( Exception e )
                {
                    ErrorLog.Default.WriteError(e, "UpdatedPlaylist: " + playlist.Name);
                }
            }
        }

        public void DeletedPlaylist(PLPlaylist playlist)
        {
            lock( objectLock )
            {
                // Removed from the cache before the deletion is queued for listeners.
                playlistCollection.Remove(playlist);
            }

            plNotifier.AddLast(new PlaylistNotifierWork(NotifyPlaylistDeleted, playlist, LoadingState));
        }

        internal void NotifyPlaylistDeleted(PLPlaylist playlist, LoadingState loadingState)
        {
            IMediaChangeListener[] listeners;
            lock( objectLock )
                listeners = MediaChangeListenersCopy();

            foreach( IMediaChangeListener listener in listeners )
            {
                try
                {
                    listener.DeletedPlaylist(playlist, loadingState);
                }
                catch( Exception e )
                {
                    // Only logged; playlist deletion failures do not count toward the statistics.
                    ErrorLog.Default.WriteError(e, "DeletedPlaylist: " + playlist.Name);
                }
            }
        }

        public void CreatedImportInfo(IImportInfo importInfo)
        {
            lock( objectLock )
            {
                // Points the import info at the cached media instance, then upserts by id as
                // CreatedPlaylist does.
                ReplaceWithCachedMedia(importInfo);
                if( importInfoCollection.ContainsKey(importInfo.Id) )
                    importInfoCollection.Replace(importInfo);
                else
                    importInfoCollection.Add(importInfo);
            }

            plNotifier.AddLast(new ImportInfoNotifierWork(NotifyImportInfoCreated, importInfo, LoadingState));
        }

        internal void NotifyImportInfoCreated(IImportInfo importInfo, LoadingState loadingState)
        {
            IImportInfoChangeListener[] listeners;
            lock( objectLock )
                listeners = ImportDataChangeListenerCopy();

            foreach( IImportInfoChangeListener listener in listeners )
            {
                try
                {
                    // Import info listener exceptions are swallowed with no logging and no
                    // counting.
                    listener.CreatedImportInfo(importInfo);
                }
                catch( Exception ) { }
            }
        }

        public void UpdatedImportInfo(IImportInfo importInfo)
        {
            lock( objectLock )
            {
                ReplaceWithCachedMedia(importInfo);
                // Always a replace, with no add path.
                importInfoCollection.Replace(importInfo);
            }

            plNotifier.AddLast(new ImportInfoNotifierWork(NotifyImportInfoUpdated, importInfo, LoadingState));
        }

        internal void NotifyImportInfoUpdated(IImportInfo importInfo, LoadingState loadingState)
        {
            IImportInfoChangeListener[] listeners;
            lock( objectLock )
                listeners = ImportDataChangeListenerCopy();

            foreach( IImportInfoChangeListener listener in listeners )
            {
                try
                {
                    listener.UpdatedImportInfo(importInfo);
                }
                catch( Exception ) { }
            }
        }

        public void DeletedImportInfo(IImportInfo importInfo)
        {
            lock( objectLock )
            {
                // The import info is removed from the cache before listeners are told.
                importInfoCollection.Remove(importInfo);
            }

            plNotifier.AddLast(new ImportInfoNotifierWork(NotifyImportInfoDeleted, importInfo, LoadingState));
        }

        internal void NotifyImportInfoDeleted(IImportInfo importInfo, LoadingState loadingState)
        {
            IImportInfoChangeListener[] listeners;
            lock( objectLock )
                listeners = ImportDataChangeListenerCopy();

            foreach( IImportInfoChangeListener listener in listeners )
            {
                try
                {
                    // Exceptions here are swallowed silently, as in the other import info
                    // notifications.
                    listener.DeletedImportInfo(importInfo);
                }
                catch( Exception ) { }
            }
        }

        /// <summary>
        /// Album events touch no cache; they are only queued for the album listeners.
        /// </summary>
        public void CreatedAlbum(PLAlbum album)
        {
            plNotifier.AddLast(new AlbumNotifierWork(NotifyAlbumCreated, album, LoadingState));
        }

        internal void NotifyAlbumCreated(PLAlbum album, LoadingState loadingState)
        {
            IAlbumChangeListener[] listeners;
            lock( objectLock )
                listeners = AlbumChangeListenersCopy();

            foreach( IAlbumChangeListener listener in listeners )
            {
                try
                {
                    // Album listener exceptions are swallowed silently.
                    listener.CreatedAlbum(album, loadingState);
                }
                catch( Exception ) { }
            }
        }

        public void DeletedAlbum(PLAlbum album)
        {
            // Only queued, as with created albums.
            plNotifier.AddLast(new AlbumNotifierWork(NotifyAlbumDeleted, album, LoadingState));
        }

        internal void NotifyAlbumDeleted(PLAlbum album, LoadingState loadingState)
        {
            IAlbumChangeListener[] listeners;
            lock( objectLock )
                listeners = AlbumChangeListenersCopy();

            foreach( IAlbumChangeListener listener in listeners )
            {
                try
                {
                    listener.DeletedAlbum(album, loadingState);
                }
                catch( Exception ) { }
            }
        }

        public void Error(Exception e)
        {
            // The work is posted to DTGlobals.Context, so the message box is shown from there and
            // not on the reporting thread. Only DTDBVersionMismatch shows anything; every other
            // exception is ignored.
            DTGlobals.Context.Post(delegate
            {
                if( e is DTDBVersionMismatch )
                    MessageBox.Show(Resources.VersionMismatch, Resources.LanviRo, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }, null);
        }

        /// <summary>
        /// Caller must hold objectLock; the array is a fixed copy, so changes made to the list
        /// during notification do not affect the loop over it.
        /// </summary>
        private IMediaChangeListener[] MediaChangeListenersCopy()
        {
            IMediaChangeListener[] listeners = new IMediaChangeListener[mediaChangeListeners.Count];
            mediaChangeListeners.CopyTo(listeners, 0);
            return listeners;
        }

        /// <summary>
        /// Same copy pattern for import info listeners, also called with objectLock held.
        /// </summary>
        private IImportInfoChangeListener[] ImportDataChangeListenerCopy()
        {
            IImportInfoChangeListener[] listeners = new IImportInfoChangeListener[importInfoChangeListeners.Count];
            importInfoChangeListeners.CopyTo(listeners, 0);
            return listeners;
        }

        /// <summary>
        /// Same copy pattern for album listeners, also called with objectLock held.
        /// </summary>
        private IAlbumChangeListener[] AlbumChangeListenersCopy()
        {
            IAlbumChangeListener[] listeners = new IAlbumChangeListener[albumChangeListeners.Count];
            albumChangeListeners.CopyTo(listeners, 0);
            return listeners;
        }

        #endregion
    }
}
