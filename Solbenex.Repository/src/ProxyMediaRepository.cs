/*
 * Keeps a local SQLite copy of a connected device's media database and presents it through the
 * repository interfaces, forwarding device, protocol, storage and authentication calls to the
 * wrapped real repository. OpenDatabase downloads the database record from the device, checking an
 * MD5 checksum when one is available. LoadCache then fills the media, playlist and album proxy
 * dictionaries on a background thread and starts a scanner thread that reconciles the cache with
 * the media the real repository reports. Writes run through Transact under writeLock, and the
 * database's post-insert, post-update and post-delete events keep the dictionaries current and
 * raise the matching change events. Flush pauses the scanner, closes the database, uploads the
 * file with a checksum record to the device, and reopens the local file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using Solbenex.Components.Common;
using Solbenex.Components.Device;
using Solbenex.Components.DeviceAdapters;
using Solbenex.Components.DeviceUtilities;
using Solbenex.Components.Transcode;
using Solbenex.PersistentMediaLibrary;
using LanviRo.Services;
using NHibernate;
using NHibernate.Criterion;
using StreamUtility = Solbenex.Components.Common.StreamUtility;

#pragma warning disable 1591

namespace Solbenex.Repository
{
    /// <summary>
    /// Wraps the repository of a connected device and keeps a local copy of the device's
    /// metadata database, which is cached in memory and written back to the device on flush.
    /// </summary>
    public class ProxyMediaRepository : IMediaRepository, IDeviceInformation, IObservableRepository, IIndexableRepository, IAuthentication, IProtocolStack, IRecordStorage, IDisposable
    {
        /// <summary>
        /// Milliseconds between retries of Refresh after a Refreshed notification that could not be
        /// handled at once. The timer keeps firing at this period until a call reaches
        /// RefreshDatabaseIfDntp, which switches it off.
        /// </summary>
        private const int refreshDbTimerPeriod = 5000;
        /// <summary>
        /// Record names in the device's record storage. Flush writes the .new name when the stored
        /// player version is above zero or the device is Android MTP, and the plain name otherwise.
        /// OpenDatabase prefers the .new record where its rules allow.
        /// </summary>
        private const string databaseRecordName = "MediaDatabase.sqlite3";
        /// <summary>
        /// The .valid record holds the MD5 checksum of the uploaded database. Flush deletes it
        /// before writing the database record and writes it again afterwards, so a present .valid
        /// record follows a completed upload.
        /// </summary>
        private const string databaseValidFlagRecordName = "MediaDatabase.sqlite3.valid";
        private const string newDatabaseRecordName = "MediaDatabase.sqlite3.new";
        /// <summary>
        /// File name, under the user app-data folder, of the copy made by CreateDatabaseBackup.
        /// Each backup replaces the previous one.
        /// </summary>
        private const string backupDatabaseName = "Backup-MediaDatabase.sqlite3";
        /// <summary>
        /// Written to the .valid record when no checksum could be computed.
        /// GetChecksumFromValidFile treats it like a missing checksum, so a download is then
        /// accepted without verification.
        /// </summary>
        private const string validFileToken = "{}";
        /// <summary>
        /// Record key whose presence in the device's record storage, together with the MTP
        /// protocol, makes IsAndroidMTP true.
        /// </summary>
        private const string androidPlayerKey = "androidPlayer";
        /// <summary>
        /// Attempt limit shared by the reopen loop in RefreshDatabaseIfDntp and by the
        /// download-and-verify loop in OpenDatabase.
        /// </summary>
        private const int retryMaxCount = 3;
        /// <summary>
        /// Client revision threshold: below it, or with no revision recorded, IsArtworkSyncEnabled
        /// raises ClientUpgradeRequest for an unentitled account that has encrypted artwork.
        /// </summary>
        private const int artworkSyncClientRevision = 11818;

        private readonly IMediaRepository realRepository;
        private readonly string databaseFolderPath;
        /// <summary>
        /// Null while the device is absent and between CloseDatabase and OpenDatabase. A new
        /// instance replaces it on every open, so readers take writeLock before using it.
        /// </summary>
        private ProxyDatabase database;
        /// <summary>
        /// Thread running ScanForChanges. It is replaced on each StartIndexing, and IsIndexing
        /// needs it alive with indexingInProgress set.
        /// </summary>
        private Thread scanThread;
        /// <summary>
        /// Set by StopIndexing and polled in FirePeriodicEvent, which ends the scan by throwing
        /// CancelException.
        /// </summary>
        private bool stopIndexing;
        private bool indexingInProgress;
        private bool disposed;
        private readonly System.Threading.Timer refreshDbTimer;
        /// <summary>
        /// Read and written only while holding a lock on refreshDbTimer itself. True while the
        /// retry timer is running.
        /// </summary>
        private bool refreshDbTimerIsActive;
        /// <summary>
        /// Device name read from the database on open and overwritten on NameChanged. When it is
        /// empty, Name falls back to the real repository.
        /// </summary>
        private string repositoryName;
        /// <summary>
        /// Account data read from the database on open. CloseDatabase clears iabTids and email, but
        /// not clientRevision. They feed the entitlement check, and iabTids also decides whether
        /// LoadCacheAsync collects albums.
        /// </summary>
        private string iabTids;
        private string email;
        private int? clientRevision;
        /// <summary>
        /// Pause handshake with the scanner. pauseScanner asks the scanner to yield scannerLock at
        /// its next FirePeriodicEvent. pauseScannerCount counts nested pauses. scannerHoldsLock
        /// records whether the scanner owns the lock, so its finally block releases it only when
        /// owned.
        /// </summary>
        private bool pauseScanner;
        private int pauseScannerCount;
        private bool scannerHoldsLock;

        /// <summary>
        /// Guards database and the three proxy dictionaries, and is also handed to each
        /// ProxyDatabase. C# locks are re-entrant, so Transact can run inside code that already
        /// holds this lock, as ImportMediaIfNew does.
        /// </summary>
        private readonly object writeLock = new object();
        /// <summary>
        /// Keyed by ProxyMedia.Id. Lookups go through GetCachedMedia, which first maps the id with
        /// GetAndroidFriendlyMediaId.
        /// </summary>
        private readonly Dictionary<string, ProxyMedia> mediaProxies = new Dictionary<string, ProxyMedia>();
        /// <summary>
        /// Holds playlists and podcasts together. Podcasts are ProxyPodcast instances, excluded
        /// from the playlist views and selected by the podcast views.
        /// </summary>
        private readonly Dictionary<string, ProxyPlaylist> playlistProxies = new Dictionary<string, ProxyPlaylist>();
        /// <summary>
        /// LoadCacheAsync fills this only when iabTids is non-empty. OnPostInsert adds every
        /// inserted album record whatever iabTids holds.
        /// </summary>
        private readonly Dictionary<string, IAlbum> albumProxies = new Dictionary<string, IAlbum>();
        private readonly object pauseScannerCountLock = new object();
        /// <summary>
        /// Binary semaphore the scanner holds while working. The first PauseIndexing takes it,
        /// which blocks until the scanner yields it at FirePeriodicEvent.
        /// </summary>
        private readonly Semaphore scannerLock = new Semaphore(1, 1);
        /// <summary>
        /// Reset by the first PauseIndexing and set by the last ResumeIndexing. A paused scanner
        /// polls it every 500 ms.
        /// </summary>
        private readonly ManualResetEvent scannerResumeEvent = new ManualResetEvent(true);
        private ClientEntitlement clientEntitlement = new ClientEntitlement();

        public event EventHandler PresentEvent;
        /// <summary>
        /// Initialising each event with an empty delegate lets it be raised without a null check.
        /// PresentEvent has no such default, so RealRepository_PresentEvent copies it to a local
        /// and checks for null.
        /// </summary>
        public event EventHandler<DeviceInfoEventArgs> ClientUpgradeRequest = delegate { };
        public event MediaInsertedEventHandler MediaInserted = delegate { };
        public event MediaDeletedEventHandler MediaDeleted = delegate { };
        public event MediaModifiedEventHandler MediaModified = delegate { };
        public event PlaylistInsertedEventHandler PlaylistInserted = delegate { };
        public event PlaylistDeletedEventHandler PlaylistDeleted = delegate { };
        public event PlaylistModifiedEventHandler PlaylistModified = delegate { };
        public event EventHandler Refreshed = delegate { };
        public event EventHandler AuthenticationChanged = delegate { };
        public event EventHandler NameChanged = delegate { };
        public event EventHandler SyncCanceled = delegate { };
        public event EventHandler Started = delegate { };
        public event EventHandler Periodic = delegate { };
        public event EventHandler Completed = delegate { };

        /// <summary>
        /// Hooks the real repository's events, opens the database and starts the cache load. The
        /// load runs on another thread, so the cache may still be filling when the constructor
        /// returns. A Timer built from a callback alone has infinite due time and period, so the
        /// refresh timer starts stopped.
        /// </summary>
        public ProxyMediaRepository(IMediaRepository realRepository, string databaseFolderPath)
        {
            this.realRepository = realRepository;
            this.databaseFolderPath = databaseFolderPath;
            realRepository.PresentEvent += RealRepository_PresentEvent;
            IObservableRepository observableRepository = realRepository as IObservableRepository;
            if (observableRepository != null)
            {
                observableRepository.NameChanged += observableRepository_NameChanged;
                observableRepository.AuthenticationChanged += observableRepository_AuthenticationChanged;
                observableRepository.Refreshed += observableRepository_Refreshed;
                observableRepository.SyncCanceled += observableRepository_SyncCanceled;
            }
            OpenDatabase(false);
            LoadCache();
            refreshDbTimer = new System.Threading.Timer(RefreshDbTimerHandler);
        }

        internal ProxyDatabase Database
        {
            get { return database; }
        }

        /// <summary>
        /// Runs the unit of work against the current database while holding writeLock, which also
        /// serialises it with the cache reads below. database is not checked for null here.
        /// </summary>
        internal void Transact(ProxyDatabase.LogicalUnitOfWorkHandler luw)
        {
            lock (writeLock)
            {
                database.Transact(luw);
            }
        }

        internal IMediaRepository RealRepository
        {
            get { return realRepository; }
        }

        /// <summary>
        /// A PlayerVersion of zero or more makes this true. Flush uses the stricter test, above
        /// zero, to choose the .new record name.
        /// </summary>
        internal bool AndroidPlayerIsInstalled
        {
            get
            {
                lock (writeLock)
                {
                    return database.PlayerVersion >= 0;
                }
            }
        }

        public string ID
        {
            get { return realRepository.ID; }
        }

        public string InstanceId
        {
            get { return realRepository.InstanceId; }
        }

        /// <summary>
        /// The cached name wins over the real repository's, so a name stored in the device database
        /// or set through NameChanged is the one reported.
        /// </summary>
        public string Name
        {
            get
            {
                if (!string.IsNullOrEmpty(repositoryName))
                {
                    return repositoryName;
                }
                return realRepository.Name;
            }
        }

        public bool Present
        {
            get { return realRepository.Present; }
        }

        public ulong TotalCapacity
        {
            get { return realRepository.TotalCapacity; }
        }

        public ulong FreeCapacity
        {
            get { return realRepository.FreeCapacity; }
        }

        public bool ReadOnly
        {
            get { return realRepository.ReadOnly; }
        }

        public System.Drawing.Image GetSmallIcon()
        {
            return realRepository.GetSmallIcon();
        }

        public System.Drawing.Image GetMediumIcon()
        {
            return realRepository.GetMediumIcon();
        }

        public IEnumerable<IMedia> Media
        {
            get
            {
                lock (writeLock)
                {
                    return CollectionExtension.Covariant<ProxyMedia, IMedia>(mediaProxies.Values);
                }
            }
        }

        /// <summary>
        /// The cache answers first. Only while a scan is running, when the cache may lag the
        /// device, is the real repository asked as well. Media found on the device but not cached
        /// is imported on the spot and returned. Cached media no longer on the device is deleted
        /// and reported as null. Outside a scan the cached value is returned unchanged.
        /// </summary>
        public IMedia GetMedia(string id)
        {
            ProxyMedia proxyMedia;
            lock (writeLock)
            {
                proxyMedia = GetCachedMedia(id);
            }
            if (((IIndexableRepository)this).IsIndexing)
            {
                IMedia realMedia = realRepository.GetMedia(id);
                if (proxyMedia == null && realMedia != null)
                {
                    lock (writeLock)
                    {
                        ImportMedia(realMedia, null);
                        proxyMedia = GetCachedMedia(id);
                    }
                }
                else if (proxyMedia != null && realMedia == null)
                {
                    proxyMedia.Delete();
                    proxyMedia = null;
                }
            }
            return proxyMedia;
        }

        /// <summary>
        /// Linear pass over every cached item. Only audio whose AlbumData.AlbumId equals albumId is
        /// kept, in dictionary order.
        /// </summary>
        public IEnumerable<IMedia> GetMediaByAlbum(string albumId)
        {
            IList<IMedia> result = new List<IMedia>();
            lock (writeLock)
            {
                foreach (IMedia media in mediaProxies.Values)
                {
                    if (media.Type == MediaType.Audio && media.AlbumData != null && media.AlbumData.AlbumId == albumId)
                    {
                        result.Add(media);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns null for an unknown id. The result depends on what albumProxies holds, which at
        /// load time is only filled when iabTids is set.
        /// </summary>
        public IAlbum GetAlbum(string albumId)
        {
            IAlbum album = null;
            lock (writeLock)
            {
                albumProxies.TryGetValue(albumId, out album);
            }
            return album;
        }

        /// <summary>
        /// Returns a new list built under the lock, so the caller can enumerate it without holding
        /// writeLock.
        /// </summary>
        public IList<IAlbum> GetAlbums()
        {
            lock (writeLock)
            {
                return new List<IAlbum>(albumProxies.Values);
            }
        }

        public void Update(IAlbum album)
        {
        }

        /// <summary>
        /// Returns the entitlement result. Each read also raises ClientUpgradeRequest when the
        /// account is not entitled, the device has encrypted artwork and the recorded client
        /// revision is missing or below artworkSyncClientRevision. For example, a clientRevision of
        /// 11000 with encrypted artwork and no entitlement raises the event and returns false,
        /// while 12000 returns false without it.
        /// </summary>
        public bool IsArtworkSyncEnabled
        {
            get
            {
                bool entitled = clientEntitlement.IsAccountEntitled(iabTids, email);
                if (!entitled && (!clientRevision.HasValue || clientRevision.Value < artworkSyncClientRevision) && HasEncryptedArtwork)
                {
                    ClientUpgradeRequest(this, new DeviceInfoEventArgs(RealRepository.Name, RealRepository.InstanceId));
                }
                return entitled;
            }
        }

        public bool HasEncryptedArtwork
        {
            get { return realRepository.HasEncryptedArtwork; }
        }

        /// <summary>
        /// Stores the stream as a named device record through the explicit IRecordStorage.Set,
        /// which does nothing when the real repository has no record storage.
        /// </summary>
        public void Insert(string name, Stream stream)
        {
            ((IRecordStorage)this).Set(name, stream, null);
        }

        /// <summary>
        /// The transform returns null for every ProxyPodcast, so podcasts are not passed through as
        /// playlists.
        /// </summary>
        public IEnumerable<IPlaylist> Playlists
        {
            get
            {
                lock (writeLock)
                {
                    return CollectionExtension.Transform<ProxyPlaylist, IPlaylist>(playlistProxies.Values, playlistProxy =>
                    {
                        if (playlistProxy is ProxyPodcast)
                        {
                            return null;
                        }
                        return playlistProxy;
                    });
                }
            }
        }

        /// <summary>
        /// The dictionary holds podcasts too, so a podcast id also yields its ProxyPodcast here.
        /// Returns null for an unknown id.
        /// </summary>
        public IPlaylist GetPlaylist(string playlistId)
        {
            ProxyPlaylist playlist;
            lock (writeLock)
            {
                playlistProxies.TryGetValue(playlistId, out playlist);
            }
            return playlist;
        }

        /// <summary>
        /// Signatures are compared by exact string equality. Several playlists can share one, hence
        /// the list.
        /// </summary>
        public List<IPlaylist> GetPlaylistsBySignature(string signature)
        {
            lock (writeLock)
            {
                return CollectionExtension.Covariant<ProxyPlaylist, IPlaylist>(CollectionExtension.Filter<ProxyPlaylist>(playlistProxies.Values,
                    playlist => !(playlist is ProxyPodcast) && playlist.Signature == signature));
            }
        }

        public IPlaylist CreatePlaylist(string playlistName, MediaCollectionType type)
        {
            return CreateMediaCollection(playlistName, type);
        }

        public bool SupportsPodcasts
        {
            get { return realRepository.SupportsPodcasts; }
        }

        /// <summary>
        /// Returns null for an unknown id. If the id belongs to a plain playlist, the cast to
        /// IPodcast throws InvalidCastException.
        /// </summary>
        public IPodcast GetPodcast(string podcastId)
        {
            ProxyPlaylist playlist;
            lock (writeLock)
            {
                playlistProxies.TryGetValue(podcastId, out playlist);
            }
            return (IPodcast)playlist;
        }

        public List<IPodcast> GetPodcastsBySignature(string signature)
        {
            lock (writeLock)
            {
                return CollectionExtension.Covariant<ProxyPlaylist, IPodcast>(CollectionExtension.Filter<ProxyPlaylist>(playlistProxies.Values,
                    playlist => playlist is ProxyPodcast && playlist.Signature == signature));
            }
        }

        /// <summary>
        /// Reads the collection straight from the database by numeric record id rather than from
        /// the cache, and builds a new proxy on every call. int.Parse throws FormatException for a
        /// non-numeric id. The record must be a podcast collection for the final cast to succeed.
        /// </summary>
        public IPodcast GetPodcastByRecordId(string podcastRecordId)
        {
            IPlaylist podcast = null;
            lock (writeLock)
            {
                int recordId = int.Parse(podcastRecordId);
                MediaCollectionRecord record = database.Query<MediaCollectionRecord>(
                    new ProxyDatabase.LogicalUnitOfWorkHandler<MediaCollectionRecord>(session => database.GetByRecordId<MediaCollectionRecord>(session, recordId)));
                if (record != null)
                {
                    podcast = ConstructProxy(record);
                }
            }
            return (IPodcast)podcast;
        }

        public IPodcast CreatePodcast(string podcastName)
        {
            return (IPodcast)CreateMediaCollection(podcastName, MediaCollectionType.Podcast);
        }

        /// <summary>
        /// Builds an unsaved record with a fresh GUID signature and the current time as import and
        /// modification dates, then wraps it in a proxy. Nothing is written to the database or
        /// added to playlistProxies here.
        /// </summary>
        private IPlaylist CreateMediaCollection(string name, MediaCollectionType type)
        {
            MediaCollectionRecord record = new MediaCollectionRecord
            {
                Name = name,
                Signature = Guid.NewGuid().ToString(),
                MediaCollectionType = type,
                ImportDate = DateTime.Now,
                ModificationDate = DateTime.Now
            };
            return ConstructProxy(record);
        }

        /// <summary>
        /// Records of kind Podcast get a ProxyPodcastMedia and the rest a plain ProxyMedia. A
        /// failure while building the proxy is logged with the media id and yields null, so callers
        /// must skip nulls, as LoadCacheAsync and OnPostInsert do.
        /// </summary>
        private ProxyMedia ConstructProxy(MediaRecord mediaRecord)
        {
            ProxyMedia proxyMedia = null;
            try
            {
                if (mediaRecord != null)
                {
                    if (mediaRecord.Kind == MediaKind.Podcast)
                    {
                        proxyMedia = new ProxyPodcastMedia(mediaRecord, null, this);
                    }
                    else
                    {
                        proxyMedia = new ProxyMedia(mediaRecord, null, this);
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.Default.WriteError(ex, "MediaId = " + (mediaRecord != null ? mediaRecord.MediaId : "?"));
            }
            return proxyMedia;
        }

        /// <summary>
        /// A null record yields null. Unlike the media overload, exceptions from the proxy
        /// constructors propagate to the caller.
        /// </summary>
        internal ProxyPlaylist ConstructProxy(MediaCollectionRecord mediaCollectionRecord)
        {
            ProxyPlaylist proxyPlaylist = null;
            if (mediaCollectionRecord != null)
            {
                if (mediaCollectionRecord.MediaCollectionType == MediaCollectionType.Podcast)
                {
                    proxyPlaylist = new ProxyPodcast(this, mediaCollectionRecord);
                }
                else
                {
                    proxyPlaylist = new ProxyPlaylist(this, mediaCollectionRecord);
                }
            }
            return proxyPlaylist;
        }

        /// <summary>
        /// Checks for duplicates by artist, album and title. When the database already has a match,
        /// nothing is copied to the device and the existing proxy is returned. Otherwise the real
        /// repository stores the media and the result is imported with the source's metadata. The
        /// final lookup needs the record's MediaId in mediaProxies and throws KeyNotFoundException
        /// if it is absent.
        /// </summary>
        public IMedia Insert(IMedia source, string name, ProgressDelegate progress)
        {
            if (database == null)
            {
                ErrorLog.Default.WriteError("ProxyMediaRepository.Insert(): database is null!");
            }
            MediaRecord mediaRecord;
            lock (writeLock)
            {
                mediaRecord = database.CheckForExisting(source.Artist, source.Album, source.Title);
            }
            if (mediaRecord == null)
            {
                IMedia insertedMedia = realRepository.Insert(source, name, progress);
                mediaRecord = ImportOrUpdateMedia(insertedMedia, source);
            }
            lock (writeLock)
            {
                return mediaProxies[mediaRecord.MediaId];
            }
        }

        public bool CanInsert(MediaType type)
        {
            return realRepository.CanInsert(type);
        }

        /// <summary>
        /// Encrypted artwork is skipped and null returned unless artwork sync is enabled; that
        /// check can itself raise ClientUpgradeRequest. A GResourceAdapter is rejected with an
        /// ApplicationException. Only a DeviceRepository can store the thumbnail; any other real
        /// repository gives null.
        /// </summary>
        public string InsertThumbnail(IResource artwork, ProgressDelegate progress)
        {
            if (artwork.IsEncrypted && !IsArtworkSyncEnabled)
            {
                return null;
            }
            if (artwork is GResourceAdapter)
            {
                throw new ApplicationException("decrypted artwork");
            }
            DeviceRepository deviceRepository = RealRepository as DeviceRepository;
            if (deviceRepository != null)
            {
                return deviceRepository.InsertThumbnail(artwork, progress);
            }
            return null;
        }

        public bool RequiresTranscode(IMedia media)
        {
            return realRepository.RequiresTranscode(media);
        }

        public Profile GetTranscodeProfile(IMedia media)
        {
            return realRepository.GetTranscodeProfile(media);
        }

        /// <summary>
        /// All deletions share one unit of work. For each item the device copy is removed first,
        /// then its record, then any artist, album or genre it leaves orphaned. An item whose
        /// deletion throws is left out of the result but still counted, so three items report
        /// progress 1/3, 2/3 and 3/3 either way. Every element must be a ProxyMedia, or the loop's
        /// cast throws.
        /// </summary>
        public IList<IMedia> Delete(IList<IMedia> mediaList, DeleteMediaProgress progress)
        {
            List<IMedia> deletedMedia = new List<IMedia>();
            Transact(session =>
            {
                int count = 0;
                foreach (ProxyMedia media in mediaList)
                {
                    try
                    {
                        if (media.RealMedia != null)
                        {
                            media.RealMedia.Delete();
                        }
                        Delete(session, media.Record);
                        deletedMedia.Add(media);
                    }
                    catch (Exception)
                    {
                    }
                    if (progress != null)
                    {
                        progress(media, ++count, mediaList.Count);
                    }
                }
            });
            return deletedMedia;
        }

        public bool CanAutoSync()
        {
            return realRepository.CanAutoSync();
        }

        public bool SyncLockIsRequiredToReadDatabaseFile()
        {
            return realRepository.SyncLockIsRequiredToReadDatabaseFile();
        }

        /// <summary>
        /// Takes the device's sync lock and, while holding it, refreshes the local database when
        /// IsDntp is true. If the refresh throws, the lock is released before the exception is
        /// rethrown. On success the caller owns the returned lock and must dispose it.
        /// </summary>
        public IDisposable AcquireSyncLock()
        {
            IDisposable syncLock = realRepository.AcquireSyncLock();
            try
            {
                RefreshDatabaseIfDntp();
            }
            catch (Exception)
            {
                if (syncLock != null)
                {
                    syncLock.Dispose();
                }
                throw;
            }
            return syncLock;
        }

        /// <summary>
        /// Refreshes only when reading the database file needs no sync lock, or the device can
        /// auto-sync. Otherwise it returns false, and observableRepository_Refreshed arms the retry
        /// timer. A true result means the attempt was made, not that anything was reloaded, because
        /// RefreshDatabaseIfDntp only reloads when IsDntp is true.
        /// </summary>
        public bool Refresh()
        {
            if (!realRepository.SyncLockIsRequiredToReadDatabaseFile() || realRepository.CanAutoSync())
            {
                RefreshDatabaseIfDntp();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Stops the retry timer first, under the timer's lock, whether or not a reload follows, so
        /// any successful Refresh ends the retries. Refreshed is raised after writeLock is released
        /// but while the timer lock is still held.
        /// </summary>
        private void RefreshDatabaseIfDntp()
        {
            lock (refreshDbTimer)
            {
                refreshDbTimer.Change(Timeout.Infinite, Timeout.Infinite);
                refreshDbTimerIsActive = false;
                if (IsDntp)
                {
                    lock (writeLock)
                    {
                        // The cached file is discarded and a fresh copy downloaded from the
                        // device. The open is tried up to retryMaxCount times, each failure is
                        // logged, and the last failure propagates.
                        CloseDatabase(true);
                        bool opened = false;
                        int openAttempts = 0;
                        while (!opened)
                        {
                            try
                            {
                                OpenDatabase(false);
                                opened = true;
                            }
                            catch (Exception ex)
                            {
                                ErrorLog.Default.WriteError(ex, "ProxyMediaRepository.RefreshDatabaseIfDntp");
                                if (++openAttempts >= retryMaxCount)
                                {
                                    throw;
                                }
                            }
                        }
                        // LoadCache fills the cache on its own thread, which needs writeLock, so
                        // the cache may still be loading when Refreshed is raised below.
                        LoadCache();
                        realRepository.Refresh();
                    }
                    Refreshed(this, null);
                }
            }
        }

        /// <summary>
        /// True when the real repository speaks the Dntp application protocol. Also true for any
        /// real repository that needs the sync lock to read its database file, since &amp;&amp;
        /// binds tighter than ||.
        /// </summary>
        private bool IsDntp
        {
            get
            {
                IProtocolStack protocolStack = realRepository as IProtocolStack;
                return protocolStack != null && protocolStack.Application == ApplicationProtocol.Dntp
                    || realRepository != null && realRepository.SyncLockIsRequiredToReadDatabaseFile();
            }
        }

        /// <summary>
        /// Needs the MTP application protocol and the androidPlayer record. Each read queries the
        /// device through Exists.
        /// </summary>
        private bool IsAndroidMTP
        {
            get
            {
                IRecordStorage recordStorage = realRepository as IRecordStorage;
                IProtocolStack protocolStack = realRepository as IProtocolStack;
                return protocolStack != null && protocolStack.Application == ApplicationProtocol.Mtp
                    && recordStorage != null && recordStorage.Exists(androidPlayerKey);
            }
        }

        private void observableRepository_SyncCanceled(object sender, EventArgs e)
        {
            SyncCanceled(this, e);
        }

        /// <summary>
        /// Tries to refresh at once. When Refresh declines and no retry is scheduled, the timer
        /// starts and retries every refreshDbTimerPeriod ms. When the timer is already running the
        /// notification adds nothing, because the timer will retry anyway. Exceptions from Refresh
        /// propagate to whoever raised the event.
        /// </summary>
        private void observableRepository_Refreshed(object sender, EventArgs e)
        {
            lock (refreshDbTimer)
            {
                if (!refreshDbTimerIsActive && !Refresh())
                {
                    refreshDbTimer.Change(refreshDbTimerPeriod, refreshDbTimerPeriod);
                    refreshDbTimerIsActive = true;
                }
            }
        }

        private void RefreshDbTimerHandler(object obj)
        {
            lock (refreshDbTimer)
            {
                // The flag is checked because a callback may already be queued when the timer is
                // switched off. A refresh that fails is logged here, on the timer thread.
                if (refreshDbTimerIsActive)
                {
                    try
                    {
                        Refresh();
                    }
                    catch (Exception ex)
                    {
                        ErrorLog.Default.WriteError(ex, "ProxyMediaRepository.RefreshDbTimerHandler");
                    }
                }
            }
        }

        private void observableRepository_AuthenticationChanged(object sender, EventArgs e)
        {
            AuthenticationChanged(this, e);
        }

        /// <summary>
        /// Keeps the new name so Name reports it. The next OpenDatabase overwrites it with the name
        /// stored in the device database.
        /// </summary>
        private void observableRepository_NameChanged(object sender, EventArgs e)
        {
            repositoryName = realRepository.Name;
            NameChanged(this, e);
        }

        /// <summary>
        /// The device information members forward to the real repository when it implements
        /// IDeviceInformation. Otherwise they return an empty string, false or null, or do nothing.
        /// </summary>
        string IDeviceInformation.Manufacturer
        {
            get
            {
                if (!(realRepository is IDeviceInformation))
                {
                    return string.Empty;
                }
                return (realRepository as IDeviceInformation).Manufacturer;
            }
        }

        string IDeviceInformation.Model
        {
            get
            {
                if (!(realRepository is IDeviceInformation))
                {
                    return string.Empty;
                }
                return (realRepository as IDeviceInformation).Model;
            }
        }

        string IDeviceInformation.SerialNumber
        {
            get
            {
                if (!(realRepository is IDeviceInformation))
                {
                    return string.Empty;
                }
                return (realRepository as IDeviceInformation).SerialNumber;
            }
        }

        bool IDeviceInformation.Identifiable
        {
            get
            {
                if (!(realRepository is IDeviceInformation))
                {
                    return false;
                }
                return (realRepository as IDeviceInformation).Identifiable;
            }
        }

        Adapter IDeviceInformation.Adapter
        {
            get
            {
                if (!(realRepository is IDeviceInformation))
                {
                    return null;
                }
                return (realRepository as IDeviceInformation).Adapter;
            }
        }

        bool IDeviceInformation.CanBindAdapters()
        {
            if (!(realRepository is IDeviceInformation))
            {
                return false;
            }
            return (realRepository as IDeviceInformation).CanBindAdapters();
        }

        void IDeviceInformation.BindAdapter(Adapter adapter)
        {
            if (realRepository is IDeviceInformation)
            {
                (realRepository as IDeviceInformation).BindAdapter(adapter);
            }
        }

        bool IDeviceInformation.HasAdapterBinding()
        {
            if (!(realRepository is IDeviceInformation))
            {
                return false;
            }
            return (realRepository as IDeviceInformation).HasAdapterBinding();
        }

        void IDeviceInformation.ResetAdapterBinding()
        {
            if (realRepository is IDeviceInformation)
            {
                (realRepository as IDeviceInformation).ResetAdapterBinding();
            }
        }

        void IDeviceInformation.SetEncodeProfileID(string encodeProfileGuid, MediaType mediaType)
        {
            if (realRepository is IDeviceInformation)
            {
                (realRepository as IDeviceInformation).SetEncodeProfileID(encodeProfileGuid, mediaType);
            }
        }

        string IDeviceInformation.GetEncodeProfileID(MediaType mediaType)
        {
            if (!(realRepository is IDeviceInformation))
            {
                return string.Empty;
            }
            return (realRepository as IDeviceInformation).GetEncodeProfileID(mediaType);
        }

        /// <summary>
        /// Reported false whenever the Android player is installed, whatever the real repository
        /// says.
        /// </summary>
        bool IDeviceInformation.SupportsFileCreationDates
        {
            get { return !AndroidPlayerIsInstalled; }
        }

        /// <summary>
        /// Adds the real repository's diagnostics through CommonFunctions.Try. When sensitive data
        /// is allowed, the database is closed, which stops indexing, and the local file is added to
        /// the zip. The finally block reopens with OpenDatabase(false), which fetches the database
        /// from the device again, and reloads the cache even if adding the file threw.
        /// </summary>
        public void PackageDiagnostics(ZipFile zipFile, string tag, bool includeSensitiveInformation)
        {
            if (realRepository is IDeviceInformation)
            {
                CommonFunctions.Try(new MethodDelegate(() =>
                {
                    ((IDeviceInformation)realRepository).PackageDiagnostics(zipFile, tag, includeSensitiveInformation);
                }));
            }
            if (includeSensitiveInformation && File.Exists(GetDatabaseFilePath()))
            {
                lock (writeLock)
                {
                    CloseDatabase(true);
                    try
                    {
                        zipFile.TryAddFile(GetDatabaseFilePath(), null);
                    }
                    finally
                    {
                        OpenDatabase(false);
                        LoadCache();
                    }
                }
            }
        }

        /// <summary>
        /// The protocol members forward to the real repository when it implements IProtocolStack,
        /// and otherwise report Unknown or null.
        /// </summary>
        PhysicalProtocol IProtocolStack.Physical
        {
            get
            {
                IProtocolStack protocolStack = realRepository as IProtocolStack;
                if (protocolStack == null)
                {
                    return PhysicalProtocol.Unknown;
                }
                return protocolStack.Physical;
            }
        }

        ApplicationProtocol IProtocolStack.Application
        {
            get
            {
                IProtocolStack protocolStack = realRepository as IProtocolStack;
                if (protocolStack == null)
                {
                    return ApplicationProtocol.Unknown;
                }
                return protocolStack.Application;
            }
        }

        UsbInfo IProtocolStack.UsbInfo
        {
            get
            {
                IProtocolStack protocolStack = realRepository as IProtocolStack;
                if (protocolStack == null)
                {
                    return null;
                }
                return protocolStack.UsbInfo;
            }
        }

        /// <summary>
        /// The record storage members forward to the real repository's IRecordStorage. Without one
        /// they act as an empty store: Get returns null, Exists, IsReadOnly and IsHidden return
        /// false, Keys is null, and Set and Delete do nothing.
        /// </summary>
        void IRecordStorage.Set(string key, Stream stream, ProgressDelegate progress)
        {
            IRecordStorage recordStorage = realRepository as IRecordStorage;
            if (recordStorage != null)
            {
                recordStorage.Set(key, stream, progress);
            }
        }

        Stream IRecordStorage.Get(string key)
        {
            IRecordStorage recordStorage = realRepository as IRecordStorage;
            if (recordStorage == null)
            {
                return null;
            }
            return recordStorage.Get(key);
        }

        Stream IRecordStorage.Get(string key, out string checksum)
        {
            // The out parameter must be assigned before the early return, so it is set to null
            // first.
            checksum = null;
            IRecordStorage recordStorage = realRepository as IRecordStorage;
            if (recordStorage == null)
            {
                return null;
            }
            return recordStorage.Get(key, out checksum);
        }

        void IRecordStorage.Delete(string key)
        {
            IRecordStorage recordStorage = realRepository as IRecordStorage;
            if (recordStorage != null)
            {
                recordStorage.Delete(key);
            }
        }

        bool IRecordStorage.Exists(string key)
        {
            IRecordStorage recordStorage = realRepository as IRecordStorage;
            if (recordStorage == null)
            {
                return false;
            }
            return recordStorage.Exists(key);
        }

        bool IRecordStorage.IsReadOnly
        {
            get
            {
                IRecordStorage recordStorage = realRepository as IRecordStorage;
                if (recordStorage == null)
                {
                    return false;
                }
                return recordStorage.IsReadOnly;
            }
        }

        bool IRecordStorage.IsHidden
        {
            get
            {
                IRecordStorage recordStorage = realRepository as IRecordStorage;
                if (recordStorage == null)
                {
                    return false;
                }
                return recordStorage.IsHidden;
            }
        }

        IEnumerable<string> IRecordStorage.Keys
        {
            get
            {
                IRecordStorage recordStorage = realRepository as IRecordStorage;
                if (recordStorage == null)
                {
                    return null;
                }
                return recordStorage.Keys;
            }
        }

        /// <summary>
        /// Handler for the database's post-insert event. It builds a proxy for the new entity,
        /// stores it by id, replacing any entry with the same id, and raises MediaInserted or
        /// PlaylistInserted. Album records are cached without an event. Exceptions are logged
        /// through LogPostException and do not leave the handler.
        /// </summary>
        private void OnPostInsert(object entity)
        {
            try
            {
                if (entity is MediaRecord)
                {
                    ProxyMedia proxyMedia = ConstructProxy((MediaRecord)entity);
                    if (proxyMedia != null)
                    {
                        mediaProxies[proxyMedia.Id] = proxyMedia;
                        MediaInserted(proxyMedia);
                    }
                }
                else if (entity is MediaCollectionRecord)
                {
                    ProxyPlaylist proxyPlaylist = ConstructProxy((MediaCollectionRecord)entity);
                    playlistProxies[proxyPlaylist.Id] = proxyPlaylist;
                    PlaylistInserted(proxyPlaylist);
                }
                else if (entity is AlbumRecord)
                {
                    ProxyAlbum proxyAlbum = new ProxyAlbum((AlbumRecord)entity, this);
                    albumProxies[proxyAlbum.AlbumId] = proxyAlbum;
                }
            }
            catch (Exception ex)
            {
                LogPostException(ex, entity);
            }
        }

        /// <summary>
        /// Handler for post-update. An existing proxy is kept and given the new record, so
        /// references callers already hold see the change. An entity with no cached proxy gets a
        /// new one. Playlists are found by GetMediaCollectionId, which must match the key
        /// OnPostInsert used.
        /// </summary>
        private void OnPostUpdate(object entity)
        {
            try
            {
                if (entity is MediaRecord)
                {
                    MediaRecord mediaRecord = (MediaRecord)entity;
                    ProxyMedia proxyMedia = GetCachedMedia(mediaRecord.MediaId);
                    if (proxyMedia == null)
                    {
                        proxyMedia = ConstructProxy(mediaRecord);
                        if (proxyMedia != null)
                        {
                            mediaProxies[proxyMedia.Id] = proxyMedia;
                        }
                    }
                    else
                    {
                        proxyMedia.Record = mediaRecord;
                    }
                    MediaModified(proxyMedia);
                }
                else if (entity is MediaCollectionRecord)
                {
                    MediaCollectionRecord mediaCollectionRecord = (MediaCollectionRecord)entity;
                    ProxyPlaylist proxyPlaylist;
                    if (!playlistProxies.TryGetValue(GetMediaCollectionId(mediaCollectionRecord), out proxyPlaylist))
                    {
                        proxyPlaylist = ConstructProxy(mediaCollectionRecord);
                        playlistProxies[proxyPlaylist.Id] = proxyPlaylist;
                    }
                    else
                    {
                        proxyPlaylist.Record = mediaCollectionRecord;
                    }
                    PlaylistModified(proxyPlaylist);
                }
            }
            catch (Exception ex)
            {
                LogPostException(ex, entity);
            }
        }

        /// <summary>
        /// Handler for post-delete. It removes the entry by id and raises MediaDeleted or
        /// PlaylistDeleted with the id, not the proxy. The event is raised even when the id was not
        /// cached. For albums, a temporary ProxyAlbum is built only to work out the AlbumId key.
        /// </summary>
        private void OnPostDelete(object entity)
        {
            try
            {
                if (entity is MediaRecord)
                {
                    string mediaId = ((MediaRecord)entity).MediaId;
                    mediaProxies.Remove(mediaId);
                    MediaDeleted(mediaId);
                }
                else if (entity is MediaCollectionRecord)
                {
                    string mediaCollectionId = GetMediaCollectionId((MediaCollectionRecord)entity);
                    playlistProxies.Remove(mediaCollectionId);
                    PlaylistDeleted(mediaCollectionId);
                }
                else if (entity is AlbumRecord)
                {
                    string albumId = new ProxyAlbum((AlbumRecord)entity, this).AlbumId;
                    albumProxies.Remove(albumId);
                }
            }
            catch (Exception ex)
            {
                LogPostException(ex, entity);
            }
        }

        /// <summary>
        /// Only media and collection records are logged, each with its id. Other entity types, such
        /// as albums, produce no log entry.
        /// </summary>
        private static void LogPostException(Exception ex, object entity)
        {
            if (entity is MediaRecord)
            {
                MediaRecord mediaRecord = (MediaRecord)entity;
                ErrorLog.Default.WriteError(ex, "MediaId = " + mediaRecord.MediaId);
                return;
            }
            if (entity is MediaCollectionRecord)
            {
                MediaCollectionRecord mediaCollectionRecord = (MediaCollectionRecord)entity;
                ErrorLog.Default.WriteError(ex, "MediaCollectionId = " + GetMediaCollectionId(mediaCollectionRecord));
            }
        }

        /// <summary>
        /// Podcasts are keyed by Signature and other collections by
        /// ProxyPlaylist.GetMediaCollectionId. This must agree with the Id the proxies report, or
        /// the lookups in OnPostUpdate and OnPostDelete miss the cached entry.
        /// </summary>
        private static string GetMediaCollectionId(MediaCollectionRecord mediaCollectionRecord)
        {
            if (mediaCollectionRecord.MediaCollectionType != MediaCollectionType.Podcast)
            {
                return ProxyPlaylist.GetMediaCollectionId(mediaCollectionRecord);
            }
            return mediaCollectionRecord.Signature;
        }

        IList<IMedia> IIndexableRepository.GetIndexedMedia()
        {
            lock (writeLock)
            {
                return CollectionExtension.Covariant<ProxyMedia, IMedia>(mediaProxies.Values);
            }
        }

        IMedia IIndexableRepository.GetIndexedMedia(string mediaId)
        {
            lock (writeLock)
            {
                return GetCachedMedia(mediaId);
            }
        }

        /// <summary>
        /// Returns the cached media of the given type only.
        /// </summary>
        IList<IMedia> IIndexableRepository.GetMedia(MediaType mediaType)
        {
            lock (writeLock)
            {
                return CollectionExtension.Filter<ProxyMedia, IMedia>(mediaProxies.Values, media => media.Type == mediaType);
            }
        }

        /// <summary>
        /// Starts a scanner only for a present device that is neither Dntp nor Android MTP, and
        /// only when no scan is running. For those two kinds no scan takes place. The thread is a
        /// background thread, so it does not keep the process alive.
        /// </summary>
        void IIndexableRepository.StartIndexing()
        {
            if (Present && !((IIndexableRepository)this).IsIndexing)
            {
                try
                {
                    if (!IsDntp && !IsAndroidMTP)
                    {
                        stopIndexing = false;
                        scanThread = new Thread(ScanForChanges) { Name = "ScanForChanges" };
                        scanThread.IsBackground = true;
                        scanThread.Start();
                    }
                }
                catch (Exception ex)
                {
                    ErrorLog.Default.WriteError(ex, "Unable to start indexing connected device");
                }
            }
        }

        void IIndexableRepository.StopIndexing()
        {
            stopIndexing = true;
            // Sets the flag, which the scanner notices at its next FirePeriodicEvent, then waits
            // up to 2000 ms for the thread before aborting it. When no scan is in progress, only
            // the flag is set.
            if (((IIndexableRepository)this).IsIndexing && !scanThread.Join(2000))
            {
                scanThread.Abort();
            }
        }

        /// <summary>
        /// Nested calls are counted. Only the first requests the pause and then blocks on
        /// scannerLock until the scanner yields it or has finished, while still holding
        /// pauseScannerCountLock. Each call needs a matching ResumeIndexing: two pauses and one
        /// resume leave the count at 1 and the scanner still paused.
        /// </summary>
        void IIndexableRepository.PauseIndexing()
        {
            lock (pauseScannerCountLock)
            {
                if (pauseScannerCount == 0)
                {
                    scannerResumeEvent.Reset();
                    pauseScanner = true;
                    scannerLock.WaitOne();
                }
                pauseScannerCount++;
            }
        }

        /// <summary>
        /// The call that brings the count to zero releases scannerLock before setting the resume
        /// event, so the scanner can take the lock back as soon as it sees the event.
        /// </summary>
        void IIndexableRepository.ResumeIndexing()
        {
            lock (pauseScannerCountLock)
            {
                pauseScannerCount--;
                if (pauseScannerCount == 0)
                {
                    pauseScanner = false;
                    scannerLock.Release();
                    scannerResumeEvent.Set();
                }
            }
        }

        bool IIndexableRepository.IsIndexing
        {
            // ScanForChanges clears indexingInProgress before its final Flush, so this already
            // reads false while that flush runs.
            get { return scanThread != null && scanThread.IsAlive && indexingInProgress; }
        }

        /// <summary>
        /// Uploads the local database to the device. Indexing stays paused for the whole operation
        /// and orphaned thumbnails are purged first. Then, holding writeLock and the device's sync
        /// lock, it closes the database without stopping indexing, deletes the .valid record,
        /// writes the file under the chosen name and writes a new .valid record with its checksum.
        /// Devices without record storage get only the thumbnail cleanup.
        /// </summary>
        void IIndexableRepository.Flush()
        {
            using (new TimeLogger("ProxyMediaRepository.Flush"))
            {
                lock (writeLock)
                {
                    if (database == null)
                    {
                        return;
                    }
                }
                ((IIndexableRepository)this).PauseIndexing();
                try
                {
                    CleanUpOrphanedMediaThumbs();
                    IRecordStorage recordStorage = realRepository as IRecordStorage;
                    if (recordStorage != null)
                    {
                        string databaseFilePath = GetDatabaseFilePath();
                        if (File.Exists(databaseFilePath))
                        {
                            lock (writeLock)
                            {
                                // PlayerVersion is read before CloseDatabase, which sets database
                                // to null.
                                int playerVersion = database.PlayerVersion;
                                using (realRepository.AcquireSyncLock())
                                {
                                    CloseDatabase(false);
                                    try
                                    {
                                        recordStorage.Delete(databaseValidFlagRecordName);
                                        // A PlayerVersion of 3 selects MediaDatabase.sqlite3.new.
                                        // A version of 0 or -1 on a device that is not Android MTP
                                        // selects MediaDatabase.sqlite3.
                                        string recordName = playerVersion > 0 || IsAndroidMTP ? newDatabaseRecordName : databaseRecordName;
                                        FileInfo fileInfo = new FileInfo(databaseFilePath);
                                        string checksum = Solbenex.Components.Crypto.Utility.GetMD5Checksum(databaseFilePath);
                                        ErrorLog.Default.Trace(string.Format("To be written to device: db={0} size={1}, md5={2}", databaseFilePath, fileInfo.Length, checksum));
                                        ErrorLog.Default.Trace(string.Format("Creating {0} on device {1}", recordName, InstanceId));
                                        // An empty checksum is replaced by the token so the .valid
                                        // record always has content, which OpenDatabase later
                                        // reads as no checksum.
                                        if (string.IsNullOrEmpty(checksum))
                                        {
                                            checksum = validFileToken;
                                        }
                                        using (Stream fileStream = new FileStream(databaseFilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                                        {
                                            recordStorage.Set(recordName, fileStream, null);
                                        }
                                        MemoryStream validStream = new MemoryStream();
                                        StreamWriter writer = new StreamWriter(validStream);
                                        writer.Write(checksum);
                                        writer.Flush();
                                        // Rewound so Set reads the checksum from the start of the
                                        // stream.
                                        validStream.Position = 0L;
                                        recordStorage.Set(databaseValidFlagRecordName, validStream, null);
                                    }
                                    finally
                                    {
                                        // Reopens from the local file with no download, and also
                                        // runs when the upload throws. LoadCache is not called, so
                                        // the dictionaries keep their existing proxies across the
                                        // reopen.
                                        OpenDatabase(true);
                                    }
                                }
                            }
                        }
                    }
                }
                finally
                {
                    ((IIndexableRepository)this).ResumeIndexing();
                }
            }
        }

        /// <summary>
        /// The authentication members forward to the real repository when it implements
        /// IAuthentication. Otherwise they report false or an empty token and ignore calls.
        /// </summary>
        public bool RequiresAuthentication
        {
            get
            {
                if (!(realRepository is IAuthentication))
                {
                    return false;
                }
                return ((IAuthentication)realRepository).RequiresAuthentication;
            }
        }

        public bool IsAuthenticated
        {
            get
            {
                if (!(realRepository is IAuthentication))
                {
                    return false;
                }
                return ((IAuthentication)realRepository).IsAuthenticated;
            }
        }

        public void Authenticate(string username, string password)
        {
            if (realRepository is IAuthentication)
            {
                ((IAuthentication)realRepository).Authenticate(username, password);
            }
        }

        public string AuthToken
        {
            get
            {
                if (!(realRepository is IAuthentication))
                {
                    return "";
                }
                return ((IAuthentication)realRepository).AuthToken;
            }
            set
            {
                if (realRepository is IAuthentication)
                {
                    ((IAuthentication)realRepository).AuthToken = value;
                }
            }
        }

        /// <summary>
        /// Finds thumbnail records that no media row and no album row points to, using raw SQL
        /// conditions where this_ is NHibernate's alias for the root entity. For a
        /// DeviceRepository, each thumbnail's file under the sync root is deleted before the record
        /// is. Other real repositories lose only the record.
        /// </summary>
        private void CleanUpOrphanedMediaThumbs()
        {
            Transact(session =>
            {
                IList orphanedThumbnails = session.CreateCriteria(typeof(MediaThumbnailRecord))
                    .Add(Expression.Sql("NOT EXISTS (SELECT 1 FROM Media WHERE Media.ThumbnailId=this_._id)"))
                    .Add(Expression.Sql("NOT EXISTS (SELECT 1 FROM Albums WHERE Albums.ThumbnailId=this_._id)"))
                    .List();
                if (orphanedThumbnails.Count > 0)
                {
                    foreach (MediaThumbnailRecord thumbnail in orphanedThumbnails)
                    {
                        DeviceRepository deviceRepository = realRepository as DeviceRepository;
                        if (deviceRepository != null)
                        {
                            IFile file = DevicePath.GetFile(deviceRepository.SyncStorage.RootFolder, thumbnail.Location);
                            if (file != null)
                            {
                                file.Delete();
                            }
                        }
                        session.Delete(thumbnail);
                    }
                }
            });
        }

        /// <summary>
        /// Deletes the device's database record and the local file, then opens again and reloads
        /// the cache. OpenDatabase then downloads whatever record is left on the device, or falls
        /// back to the embedded empty template.
        /// </summary>
        void IIndexableRepository.ClearIndex()
        {
            lock (writeLock)
            {
                DeleteDatabase();
                OpenDatabase(false);
                LoadCache();
            }
        }

        /// <summary>
        /// Returns true when no scanner has ever been started. Otherwise it reports whether the
        /// thread ended within the timeout.
        /// </summary>
        bool IIndexableRepository.Join(int millisecondsTimeout)
        {
            bool joined = true;
            if (scanThread != null)
            {
                joined = scanThread.Join(millisecondsTimeout);
            }
            return joined;
        }

        /// <summary>
        /// Called by the scanner before each item, and the only point where it yields to
        /// PauseIndexing. When a pause is requested it releases scannerLock, polls every 500 ms
        /// until resumed or stopped, then polls until it has the lock again. A stop request makes
        /// it throw CancelException. When the stop comes during a pause, scannerHoldsLock is left
        /// false, so the finally in ScanForMediaChanges does not release the lock again.
        /// </summary>
        private void FirePeriodicEvent()
        {
            if (pauseScanner)
            {
                scannerHoldsLock = false;
                scannerLock.Release();
                while (!stopIndexing && !scannerResumeEvent.WaitOne(500))
                {
                }
                while (!stopIndexing)
                {
                    if (scannerLock.WaitOne(500))
                    {
                        scannerHoldsLock = true;
                        break;
                    }
                }
            }
            if (stopIndexing)
            {
                throw new CancelException();
            }
            Periodic(this, EventArgs.Empty);
        }

        /// <summary>
        /// Deletes one record and its orphaned artist, album and genre in a unit of work of its
        /// own.
        /// </summary>
        internal void Delete(MediaRecord mediaRecord)
        {
            Transact(session =>
            {
                Delete(session, mediaRecord);
            });
        }

        private void Delete(ISession session, MediaRecord mediaRecord)
        {
            // Reloads the record by id in this session before deleting it, so only a session-bound
            // instance reaches session.Delete. An id no longer in the database skips the deletion.
            mediaRecord = database.GetByRecordId<MediaRecord>(session, mediaRecord.Id);
            if (mediaRecord != null)
            {
                session.Delete(mediaRecord);
                // Each orphan check excludes the record being deleted by its Id, so that record is
                // not counted as a remaining user.
                RemoveArtistIfOrphaned(session, mediaRecord.ArtistRecord, mediaRecord);
                RemoveAlbumIfOrphaned(session, mediaRecord.AlbumRecord, mediaRecord);
                RemoveGenreIfOrphaned(session, mediaRecord.GenreRecord, mediaRecord);
            }
            // Every playlist's cached contents are cleared, deleted or not, so none keeps the
            // removed item.
            foreach (ProxyPlaylist playlist in playlistProxies.Values)
            {
                playlist.ClearCache();
            }
        }

        /// <summary>
        /// Queries the database. The artist stays while any other media record or any album refers
        /// to it. For example, artist media [A] with A being deleted and no albums removes the
        /// artist, while [A, B] keeps it.
        /// </summary>
        private void RemoveArtistIfOrphaned(ISession session, ArtistRecord record, MediaRecord recordBeingDeleted)
        {
            if (record != null)
            {
                IList<MediaRecord> artistMedia = database.GetMediaByArtist(session, record);
                if (artistMedia != null && (artistMedia.Count > 1 || artistMedia.Count == 1 && artistMedia[0].Id != recordBeingDeleted.Id))
                {
                    return;
                }
                IList<AlbumRecord> artistAlbums = database.GetAlbumByArtist(session, record);
                if (artistAlbums != null && artistAlbums.Count > 0)
                {
                    return;
                }
                database.RemoveArtist(session, record);
            }
        }

        /// <summary>
        /// Unlike the artist check, this one searches the in-memory cache rather than the database.
        /// The album is removed only when no other cached media still refers to it by record Id.
        /// </summary>
        private void RemoveAlbumIfOrphaned(ISession session, AlbumRecord record, MediaRecord recordBeingDeleted)
        {
            if (record != null)
            {
                ProxyMedia remaining = CollectionExtension.Find<ProxyMedia>(mediaProxies.Values, media =>
                    media.Record.Id != recordBeingDeleted.Id && media.Record.AlbumRecord != null && media.Record.AlbumRecord.Id == record.Id);
                if (remaining == null)
                {
                    database.RemoveAlbum(session, record);
                }
            }
        }

        /// <summary>
        /// Same cache-based test as for albums, applied to the genre record.
        /// </summary>
        private void RemoveGenreIfOrphaned(ISession session, GenreRecord record, MediaRecord recordBeingDeleted)
        {
            if (record != null)
            {
                ProxyMedia remaining = CollectionExtension.Find<ProxyMedia>(mediaProxies.Values, media =>
                    media.Record.Id != recordBeingDeleted.Id && media.Record.GenreRecord != null && media.Record.GenreRecord.Id == record.Id);
                if (remaining == null)
                {
                    database.RemoveGenre(session, record);
                }
            }
        }

        /// <summary>
        /// Thread body. It marks indexing as in progress, raises Started and runs the scan.
        /// Cancellation ends quietly and other errors are logged. The finally block clears the
        /// flag, raises Completed and flushes, so every scan, cancelled ones included, ends with an
        /// upload attempt; errors there are logged too.
        /// </summary>
        private void ScanForChanges()
        {
            try
            {
                try
                {
                    indexingInProgress = true;
                    Started(this, EventArgs.Empty);
                    ScanForMediaChanges();
                }
                catch (CancelException)
                {
                }
                catch (Exception ex)
                {
                    ErrorLog.Default.WriteError(ex, "ScanForChanges");
                }
            }
            finally
            {
                try
                {
                    indexingInProgress = false;
                    Completed(this, EventArgs.Empty);
                    ((IIndexableRepository)this).Flush();
                }
                catch (Exception ex)
                {
                    ErrorLog.Default.WriteError(ex, "ScanForChanges.flushing");
                }
            }
        }

        /// <summary>
        /// Two passes while holding scannerLock. The first, in one unit of work, deletes records
        /// whose media the real repository no longer returns. The second imports every real media
        /// item not yet cached, each through its own unit of work. An error on one item is logged
        /// and the scan continues.
        /// </summary>
        private void ScanForMediaChanges()
        {
            scannerLock.WaitOne();
            scannerHoldsLock = true;
            try
            {
                Transact(session =>
                {
                    using (new TimeLogger("Scanner - deletions"))
                    {
                        lock (writeLock)
                        {
                            // Records are copied into a list first because Delete can fire the
                            // post-delete handler, which removes entries from mediaProxies while
                            // this loop runs.
                            List<MediaRecord> records = CollectionExtension.Transform<ProxyMedia, MediaRecord>(mediaProxies.Values, media => media.Record);
                            foreach (MediaRecord record in records)
                            {
                                FirePeriodicEvent();
                                if (realRepository.GetMedia(record.MediaId) == null)
                                {
                                    try
                                    {
                                        Delete(session, record);
                                    }
                                    catch (Exception ex)
                                    {
                                        ErrorLog.Default.WriteError(ex, "ScanForChanges.mediaDeletion");
                                    }
                                }
                            }
                        }
                    }
                });
                using (new TimeLogger("Scanner - insertions"))
                {
                    foreach (IMedia media in realRepository.Media)
                    {
                        FirePeriodicEvent();
                        try
                        {
                            ImportMediaIfNew(media, null);
                        }
                        catch (Exception ex)
                        {
                            ErrorLog.Default.WriteError(ex, "ScanForChanges.mediaEnumeration");
                        }
                    }
                }
            }
            finally
            {
                if (scannerHoldsLock)
                {
                    scannerHoldsLock = false;
                    scannerLock.Release();
                }
            }
        }

        /// <summary>
        /// Finds the collection by path, using the playlist's Id, then creates or updates its
        /// record, rebuilds the item list and saves it, all in one unit of work. Returns the saved
        /// record.
        /// </summary>
        private MediaCollectionRecord ImportOrUpdatePlaylist(IPlaylist playlist)
        {
            MediaCollectionRecord result = null;
            Transact(session =>
            {
                MediaCollectionRecord record = database.GetByMediaCollectionPath<MediaCollectionRecord>(session, playlist.Id);
                if (record == null)
                {
                    record = ProxyUtility.CreateMediaCollectionRecord(playlist);
                }
                else
                {
                    ProxyUtility.UpdateMediaCollectionRecord(record, playlist);
                }
                UpdatePlaylist(session, playlist, record);
                result = record;
            });
            return result;
        }

        /// <summary>
        /// Replaces the whole item list in playlist order. Media with no database record for its
        /// MediaId are dropped, so the saved collection can be shorter than playlist.Media.
        /// </summary>
        private void UpdatePlaylist(ISession session, IPlaylist playlist, MediaCollectionRecord mediaCollectionRecord)
        {
            IList<MediaRecord> items = new List<MediaRecord>(playlist.Media.Count);
            foreach (IMedia media in playlist.Media)
            {
                MediaRecord mediaRecord = database.GetByMediaId<MediaRecord>(session, media.Id);
                if (mediaRecord != null)
                {
                    items.Add(mediaRecord);
                }
            }
            mediaCollectionRecord.Items = items;
            session.SaveOrUpdate(mediaCollectionRecord);
        }

        /// <summary>
        /// The finalizer path skips the timer, event and entitlement cleanup, which need disposing
        /// set, and only closes the database.
        /// </summary>
        ~ProxyMediaRepository()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Runs once. When disposing, it first stops the timer and unhooks from the real repository
        /// so no further notifications arrive, then closes the database, stopping indexing. The
        /// entitlement is disposed only after CloseDatabase, which still calls Reset on it.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    refreshDbTimer.Dispose();
                    realRepository.PresentEvent -= RealRepository_PresentEvent;
                    IObservableRepository observableRepository = realRepository as IObservableRepository;
                    if (observableRepository != null)
                    {
                        observableRepository.NameChanged -= observableRepository_NameChanged;
                        observableRepository.AuthenticationChanged -= observableRepository_AuthenticationChanged;
                        observableRepository.Refreshed -= observableRepository_Refreshed;
                        observableRepository.SyncCanceled -= observableRepository_SyncCanceled;
                    }
                }
                CloseDatabase(true);
                if (disposing && clientEntitlement != null)
                {
                    clientEntitlement.Dispose();
                    clientEntitlement = null;
                }
                disposed = true;
            }
        }

        /// <summary>
        /// Imports only when the media is not cached and its type is not Unknown. A cached proxy is
        /// left unchanged even if the device's metadata has changed.
        /// </summary>
        private void ImportMediaIfNew(IMedia media, IMedia sourceMedia)
        {
            MediaRecord mediaRecord = null;
            lock (writeLock)
            {
                ProxyMedia proxyMedia = GetCachedMedia(media.Id);
                if (proxyMedia != null)
                {
                    mediaRecord = proxyMedia.Record;
                }
                if (mediaRecord == null && media.Type != MediaType.Unknown)
                {
                    ImportMedia(media, sourceMedia);
                }
            }
        }

        /// <summary>
        /// A cached item has its record refreshed from the metadata, and a new item is imported.
        /// Returns the cached record, the imported one, or null for uncached media of Unknown type.
        /// </summary>
        private MediaRecord ImportOrUpdateMedia(IMedia media, IMedia sourceMedia)
        {
            MediaRecord mediaRecord = null;
            lock (writeLock)
            {
                ProxyMedia proxyMedia = GetCachedMedia(media.Id);
                if (proxyMedia != null)
                {
                    mediaRecord = proxyMedia.Record;
                }
                if (mediaRecord == null)
                {
                    if (media.Type != MediaType.Unknown)
                    {
                        mediaRecord = ImportMedia(media, sourceMedia);
                    }
                }
                else
                {
                    UpdateMediaData(media, sourceMedia);
                }
            }
            return mediaRecord;
        }

        /// <summary>
        /// Metadata comes from sourceMedia when given, otherwise from the media itself. The new
        /// record is built first and then matched against the database by media id and then by
        /// location. It is saved only when neither match exists. Otherwise the existing record is
        /// returned and the built one is discarded.
        /// </summary>
        private MediaRecord ImportMedia(IMedia media, IMedia sourceMedia)
        {
            IMetadata metadata;
            if (sourceMedia != null)
            {
                metadata = sourceMedia.Metadata;
            }
            else
            {
                metadata = media.Metadata;
            }
            MediaRecord mediaRecord = null;
            Transact(session =>
            {
                mediaRecord = ProxyUtility.CreateRecord(database, session, media, metadata, sourceMedia);
                MediaRecord existingRecord = database.GetByMediaId<MediaRecord>(session, media.Id);
                if (existingRecord == null)
                {
                    existingRecord = database.GetMediaByLocation(session, ProxyUtility.GetLocation(media));
                }
                if (existingRecord == null)
                {
                    session.SaveOrUpdate(mediaRecord);
                    return;
                }
                mediaRecord = existingRecord;
            });
            return mediaRecord;
        }

        /// <summary>
        /// Metadata is chosen as in ImportMedia. The cached record is reloaded by id inside the
        /// session before it is updated, and media that is not cached, or no longer in the
        /// database, is left alone.
        /// </summary>
        private void UpdateMediaData(IMedia media, IMedia sourceMedia)
        {
            IMetadata metadata;
            if (sourceMedia != null)
            {
                metadata = sourceMedia.Metadata;
            }
            else
            {
                metadata = media.Metadata;
            }
            Transact(session =>
            {
                MediaRecord mediaRecord = null;
                ProxyMedia proxyMedia = GetCachedMedia(media.Id);
                if (proxyMedia != null)
                {
                    mediaRecord = proxyMedia.Record;
                }
                if (mediaRecord != null)
                {
                    mediaRecord = database.GetByRecordId<MediaRecord>(session, mediaRecord.Id);
                    if (mediaRecord != null)
                    {
                        ProxyUtility.UpdateRecord(database, session, media, metadata, mediaRecord, sourceMedia);
                        session.Update(mediaRecord);
                    }
                }
            });
        }

        /// <summary>
        /// Converts the id with GetAndroidFriendlyMediaId before the lookup, matching the keys
        /// LoadCacheAsync rewrites on Android devices. Returns null when absent.
        /// </summary>
        private ProxyMedia GetCachedMedia(string id)
        {
            ProxyMedia proxyMedia;
            mediaProxies.TryGetValue(ProxyUtility.GetAndroidFriendlyMediaId(database, id), out proxyMedia);
            return proxyMedia;
        }

        /// <summary>
        /// Opens the database and starts a cache load when the device appears, and closes it,
        /// stopping indexing, when it goes away; then forwards the event. OpenDatabase does nothing
        /// when a database is already open, but LoadCache runs either way.
        /// </summary>
        private void RealRepository_PresentEvent(object sender, EventArgs e)
        {
            ErrorLog.Default.WriteMessage(string.Format("Repository present event: {0} (id = {1})", Present, ID));
            lock (writeLock)
            {
                if (Present)
                {
                    OpenDatabase(false);
                    LoadCache();
                }
                else
                {
                    CloseDatabase(true);
                }
            }
            EventHandler handler = PresentEvent;
            if (handler != null)
            {
                handler(this, e);
            }
            ErrorLog.Default.WriteMessage(string.Format("Repository present event handled (id = {0})", ID));
        }

        /// <summary>
        /// Removes the database on the device and locally, then opens again. LoadCache uses this as
        /// its fallback after a failed load.
        /// </summary>
        private void CreateDatabase()
        {
            DeleteDatabase();
            OpenDatabase(false);
        }

        /// <summary>
        /// Does nothing unless the device is present and no database is open. With useLocalCopy set
        /// and a local file present, that file is opened as it is. Otherwise the device record is
        /// downloaded into the local file, with a fallback to the embedded empty template. Opening
        /// then tries ProxyDatabase, vacuums and retries, recreates an empty file as a last resort,
        /// reads device name and account data, stores the protocol and subscribes the cache
        /// handlers.
        /// </summary>
        private void OpenDatabase(bool useLocalCopy)
        {
            if (realRepository.Present && database == null)
            {
                ErrorLog.Default.WriteMessage("Trying to open device database " + ID);
                string databaseFilePath = GetDatabaseFilePath();
                string recordName = null;
                if (!useLocalCopy || !File.Exists(databaseFilePath))
                {
                    try
                    {
                        // A file under the old name is renamed only when no file exists under the
                        // current name. A download below then overwrites it.
                        string oldDatabaseFilePath = GetOldDatabaseFilePath();
                        if (oldDatabaseFilePath != null && File.Exists(oldDatabaseFilePath) && !File.Exists(databaseFilePath))
                        {
                            File.Move(oldDatabaseFilePath, databaseFilePath);
                        }
                        IRecordStorage recordStorage = realRepository as IRecordStorage;
                        if (recordStorage != null)
                        {
                            // Android MTP devices use only the .new record. Other devices that are
                            // not Dntp prefer .new and fall back to the plain name. Dntp devices
                            // use only the plain name. An Android MTP device holding only
                            // MediaDatabase.sqlite3 gets no recordName and no download.
                            if (IsAndroidMTP)
                            {
                                if (recordStorage.Exists(newDatabaseRecordName))
                                {
                                    recordName = newDatabaseRecordName;
                                }
                            }
                            else if (!IsDntp && recordStorage.Exists(newDatabaseRecordName))
                            {
                                recordName = newDatabaseRecordName;
                            }
                            else if (recordStorage.Exists(databaseRecordName))
                            {
                                recordName = databaseRecordName;
                            }
                            if (recordName != null)
                            {
                                // The sync lock is taken only when the device needs it for
                                // reading, is held across all attempts, and is released in the
                                // finally block.
                                IDisposable syncLock = null;
                                if (realRepository.SyncLockIsRequiredToReadDatabaseFile())
                                {
                                    using (new TimeLogger("Time to acquire sync lock"))
                                    {
                                        syncLock = realRepository.AcquireSyncLock();
                                    }
                                }
                                ErrorLog.Default.WriteMessage("Opening database file " + recordName);
                                try
                                {
                                    int retryCount = 0;
                                    bool done = false;
                                    while (!done)
                                    {
                                        try
                                        {
                                            string checksum;
                                            using (Stream recordStream = recordStorage.Get(recordName, out checksum))
                                            {
                                                using (Stream fileStream = new FileStream(databaseFilePath, FileMode.Create, FileAccess.Write))
                                                {
                                                    StreamUtility.CopyStream(recordStream, fileStream, 0L, null);
                                                }
                                            }
                                            // Without a checksum from Get, the .valid record is
                                            // consulted.
                                            if (string.IsNullOrEmpty(checksum))
                                            {
                                                checksum = GetChecksumFromValidFile(recordStorage);
                                            }
                                            // With a checksum, a mismatch retries the download.
                                            // After retryMaxCount mismatches the last copy is kept
                                            // anyway: mismatches raise retryCount to 1, 2 and 3
                                            // and then stop with the unverified file. Without any
                                            // checksum the first download is accepted.
                                            if (!string.IsNullOrEmpty(checksum))
                                            {
                                                done = IsValidFileChecksum(databaseFilePath, checksum);
                                                if (!done && ++retryCount >= retryMaxCount)
                                                {
                                                    done = true;
                                                }
                                            }
                                            else
                                            {
                                                done = true;
                                            }
                                        }
                                        catch (WebException ex)
                                        {
                                            ErrorLog.Default.WriteError(ex, "retryCount=" + retryCount);
                                            retryCount++;
                                            if (retryCount >= retryMaxCount)
                                            {
                                                throw;
                                            }
                                        }
                                    }
                                }
                                finally
                                {
                                    if (syncLock != null)
                                    {
                                        syncLock.Dispose();
                                    }
                                }
                            }
                        }
                    }
                    catch (FailedToAcquireSyncLock)
                    {
                        throw;
                    }
                    catch (Exception ex)
                    {
                        ErrorLog.Default.WriteError(ex, "");
                    }
                    // Backs up the file only when the Database domain bit is set in the log's
                    // LogDomains mask.
                    if (((int)ErrorLog.Default.LogDomains & (int)ErrorDomain.Database) != 0)
                    {
                        CreateDatabaseBackup(databaseFilePath);
                    }
                    // The empty template is written when no file exists and either no record was
                    // found or the device is neither Dntp nor Android MTP. A Dntp or Android MTP
                    // device whose download failed gets no template here and is left to the open
                    // attempts below.
                    if (!File.Exists(databaseFilePath) && (recordName == null || !IsDntp && !IsAndroidMTP))
                    {
                        CreateEmptyDatabase(databaseFilePath);
                    }
                }
                else
                {
                    ErrorLog.Default.WriteMessage("Using local copy of device db: " + databaseFilePath);
                }
                database = null;
                try
                {
                    database = new ProxyDatabase(databaseFilePath, writeLock);
                }
                catch (DTDBVersionMismatch)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    ErrorLog.Default.WriteError(ex, "Initial device db open failed. Vacuuming and trying again.");
                }
                // Vacuums with the external tool and tries once more. For Dntp devices a second
                // failure propagates. For other devices the unreadable file is replaced by an
                // empty template below.
                if (database == null)
                {
                    try
                    {
                        VacuumDatabase(databaseFilePath);
                        database = new ProxyDatabase(databaseFilePath, writeLock);
                        ErrorLog.Default.Trace("Vacuum successful!");
                    }
                    catch (DTDBVersionMismatch)
                    {
                        throw;
                    }
                    catch (Exception ex)
                    {
                        ErrorLog.Default.WriteError(ex, "Vacuumed db still failed to open.");
                        if (IsDntp)
                        {
                            throw;
                        }
                    }
                }
                if (database == null)
                {
                    CreateEmptyDatabase(databaseFilePath);
                    database = new ProxyDatabase(databaseFilePath, writeLock);
                }
                // Failures are logged. The fields then keep their earlier values, which for
                // iabTids and email are null after CloseDatabase.
                try
                {
                    database.Query(new ProxyDatabase.LogicalUnitOfWorkHandler(session =>
                    {
                        repositoryName = database.GetDeviceName(session, "");
                        iabTids = database.GetIabTids(session);
                        email = database.GetEmail(session);
                        clientRevision = database.GetClientRevision(session);
                    }));
                }
                catch (Exception ex)
                {
                    ErrorLog.Default.WriteError(ex, "");
                }
                try
                {
                    string protocol = ((IProtocolStack)this).Application.ToString();
                    database.UpdateDeviceProtocol(protocol);
                }
                catch (Exception ex)
                {
                    ErrorLog.Default.WriteError(ex, "");
                }
                // Started without waiting for the result.
                clientEntitlement.CheckEntitlementAsync(iabTids, email);
                // Each open creates a new ProxyDatabase, so these handlers are attached once per
                // instance.
                database.PostInsertEvent += OnPostInsert;
                database.PostUpdateEvent += OnPostUpdate;
                database.PostDeleteEvent += OnPostDelete;
                ErrorLog.Default.WriteMessage("Succeeded to open database " + ID);
            }
        }

        /// <summary>
        /// Reads the .valid record as UTF-8. Empty content, the validFileToken placeholder, a null
        /// stream or a read failure all give null; read failures are also logged.
        /// </summary>
        private static string GetChecksumFromValidFile(IRecordStorage recordStorage)
        {
            string checksum = null;
            try
            {
                using (Stream stream = recordStorage.Get(databaseValidFlagRecordName))
                {
                    if (stream != null)
                    {
                        TextReader reader = new StreamReader(stream, Encoding.UTF8);
                        checksum = reader.ReadToEnd();
                        if (string.IsNullOrEmpty(checksum) || checksum == validFileToken)
                        {
                            return null;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.Default.WriteError(ex, "Cannot read checksum from .valid file");
            }
            return checksum;
        }

        /// <summary>
        /// Runs the sqlite3.exe that sits beside this assembly, hidden, with VACUUM on the file,
        /// and waits at most 20 seconds. The caller's second open attempt decides whether it
        /// worked. A path containing a double quote is skipped because it would break the quoted
        /// argument.
        /// </summary>
        private static void VacuumDatabase(string filePath)
        {
            if (filePath != null && filePath.IndexOf('"') >= 0)
            {
                return;
            }
            Assembly assembly = Assembly.GetAssembly(typeof(ProxyMediaRepository));
            string assemblyFolder = Path.GetDirectoryName(assembly.Location);
            string sqlitePath = Path.Combine(assemblyFolder, "sqlite3.exe");
            Process process = new Process
            {
                StartInfo =
                {
                    FileName = sqlitePath,
                    Arguments = string.Format("\"{0}\" \"VACUUM\"", filePath),
                    WindowStyle = ProcessWindowStyle.Hidden
                }
            };
            process.Start();
            process.WaitForExit(20000);
        }

        /// <summary>
        /// Compares the expected checksum with the file's MD5 without regard to case, and logs the
        /// outcome either way.
        /// </summary>
        private static bool IsValidFileChecksum(string filePath, string checksum)
        {
            string fileChecksum = Solbenex.Components.Crypto.Utility.GetMD5Checksum(filePath);
            if (!checksum.Equals(fileChecksum, StringComparison.InvariantCultureIgnoreCase))
            {
                ErrorLog.Default.WriteMessage(string.Format("Invalid checksum for {0}: {1}", filePath, checksum));
                return false;
            }
            ErrorLog.Default.Trace(string.Format("Valid checksum for {0}: {1}", filePath, checksum));
            return true;
        }

        /// <summary>
        /// Loads on a background thread under writeLock and returns at once. If the load fails on a
        /// device that is neither Dntp nor Android MTP, the database is deleted on the device and
        /// locally, recreated and loaded again. Indexing is started after the lock is released.
        /// </summary>
        private void LoadCache()
        {
            Thread loader = new Thread(() =>
            {
                lock (writeLock)
                {
                    try
                    {
                        LoadCacheAsync();
                    }
                    catch (Exception ex)
                    {
                        ErrorLog.Default.WriteError(ex, "ProxyMediaRepository.LoadCache");
                        if (!IsDntp && !IsAndroidMTP)
                        {
                            CreateDatabase();
                            LoadCacheAsync();
                        }
                    }
                }
                ((IIndexableRepository)this).StartIndexing();
            }) { IsBackground = true, Name = "Device Media Cache Loader" };
            loader.Start();
        }

        /// <summary>
        /// Rebuilds all three dictionaries from scratch in one unit of work, and does nothing while
        /// the database is closed.
        /// </summary>
        private void LoadCacheAsync()
        {
            if (database != null)
            {
                database.Transact(new ProxyDatabase.LogicalUnitOfWorkHandler(session =>
                {
                    mediaProxies.Clear();
                    playlistProxies.Clear();
                    albumProxies.Clear();
                    foreach (MediaRecord mediaRecord in database.GetAllMediaRecords(session))
                    {
                        ProxyMedia proxyMedia = ConstructProxy(mediaRecord);
                        if (proxyMedia != null)
                        {
                            mediaProxies[proxyMedia.Id] = proxyMedia;
                            // On Android devices a stored MediaId that differs from its
                            // Android-friendly form is migrated. The entry is removed under its
                            // old key, the record's MediaId rewritten and saved, and the proxy
                            // stored again under the Id it reports after the change.
                            if (database.IsAndroidDevice)
                            {
                                string androidMediaId = ProxyUtility.GetAndroidFriendlyMediaId(database, mediaRecord.MediaId);
                                if (androidMediaId != mediaRecord.MediaId)
                                {
                                    mediaProxies.Remove(proxyMedia.Id);
                                    mediaRecord.MediaId = androidMediaId;
                                    session.Update(mediaRecord);
                                    mediaProxies[proxyMedia.Id] = proxyMedia;
                                }
                            }
                            // Albums are collected only when iabTids is set. The first media item
                            // seen for an AlbumId supplies that album's entry.
                            if (!string.IsNullOrEmpty(iabTids))
                            {
                                IAlbum album = proxyMedia.AlbumData;
                                if (album != null && !albumProxies.ContainsKey(album.AlbumId))
                                {
                                    albumProxies[album.AlbumId] = album;
                                }
                            }
                        }
                    }
                    foreach (MediaCollectionRecord mediaCollectionRecord in database.Get<MediaCollectionRecord>(session))
                    {
                        ProxyPlaylist proxyPlaylist = ConstructProxy(mediaCollectionRecord);
                        playlistProxies[proxyPlaylist.Id] = proxyPlaylist;
                    }
                }));
            }
        }

        /// <summary>
        /// Copies the embedded template database to the path. FileMode.Create overwrites any
        /// existing file.
        /// </summary>
        private static void CreateEmptyDatabase(string databaseFilePath)
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            using (Stream resourceStream = assembly.GetManifestResourceStream("Solbenex.Repository.Proxy.MediaRepository.sqlite3"))
            {
                using (Stream fileStream = new FileStream(databaseFilePath, FileMode.Create, FileAccess.ReadWrite))
                {
                    StreamUtility.CopyStream(resourceStream, fileStream, 0L, null);
                }
            }
            ErrorLog.Default.WriteMessage("Created empty database file: " + databaseFilePath);
        }

        /// <summary>
        /// Keeps a single backup copy and traces the original's size and MD5. Failures are only
        /// traced, never thrown.
        /// </summary>
        private static void CreateDatabaseBackup(string databaseFilePath)
        {
            if (File.Exists(databaseFilePath))
            {
                string backupFilePath = Path.Combine(CommonFunctions.GetUserAppDataPath(), backupDatabaseName);
                try
                {
                    if (File.Exists(backupFilePath))
                    {
                        File.Delete(backupFilePath);
                    }
                    FileInfo fileInfo = new FileInfo(databaseFilePath);
                    string checksum = Solbenex.Components.Crypto.Utility.GetMD5Checksum(databaseFilePath);
                    ErrorLog.Default.Trace(string.Format("DB Backup: Original device db={0} size={1}, md5={2}", databaseFilePath, fileInfo.Length, checksum), ErrorDomain.Database);
                    File.Copy(databaseFilePath, backupFilePath);
                    fileInfo = new FileInfo(backupFilePath);
                    ErrorLog.Default.Trace(string.Format("DB Backup: Copy of device db={0} size={1}", backupFilePath, fileInfo.Length), ErrorDomain.Database);
                }
                catch (Exception ex)
                {
                    ErrorLog.Default.Trace("DB Backup: Failed to copy DB file: " + ex.Message, ErrorDomain.Database);
                }
            }
            else
            {
                ErrorLog.Default.Trace("DB Backup: DB file does not exist!", ErrorDomain.Database);
            }
        }

        /// <summary>
        /// Closes the database, then removes at most one device record: .new if it exists,
        /// otherwise the plain one. The local file goes last. CloseDatabase has just set database
        /// to null, so the device step depends only on Present.
        /// </summary>
        private void DeleteDatabase()
        {
            lock (writeLock)
            {
                CloseDatabase(true);
                if (realRepository.Present && database == null)
                {
                    IRecordStorage recordStorage = realRepository as IRecordStorage;
                    if (recordStorage != null)
                    {
                        if (recordStorage.Exists(newDatabaseRecordName))
                        {
                            recordStorage.Delete(newDatabaseRecordName);
                        }
                        else if (recordStorage.Exists(databaseRecordName))
                        {
                            recordStorage.Delete(databaseRecordName);
                        }
                    }
                }
                string databaseFilePath = GetDatabaseFilePath();
                if (File.Exists(databaseFilePath))
                {
                    File.Delete(databaseFilePath);
                }
            }
        }

        /// <summary>
        /// Account fields and the entitlement are cleared even when no database is open. With
        /// stopIndexingFirst false, as Flush passes, the scanner keeps running; Flush has paused it
        /// itself.
        /// </summary>
        private void CloseDatabase(bool stopIndexingFirst)
        {
            if (stopIndexingFirst)
            {
                ((IIndexableRepository)this).StopIndexing();
            }
            iabTids = null;
            email = null;
            clientEntitlement.Reset();
            lock (writeLock)
            {
                if (database != null)
                {
                    database.Dispose();
                    database = null;
                }
            }
        }

        private string GetDatabaseFilePath()
        {
            // The file name comes from the real repository through Utilities, so each device has
            // its own file in databaseFolderPath.
            string fileName = Utilities.GetDatabaseFilename(realRepository, ".sqlite3");
            return Path.Combine(databaseFolderPath, fileName);
        }

        private string GetOldDatabaseFilePath()
        {
            // Returns null when the repository has no old file name.
            string fileName = Utilities.GetOldDatabaseFilename(realRepository, ".sqlite3");
            if (fileName == null)
            {
                return null;
            }
            return Path.Combine(databaseFolderPath, fileName);
        }

        /// <summary>
        /// Detaches the thumbnail from the album and from the album's audio media, stamps the
        /// album's modification date, and removes the thumbnail record if nothing else uses it, all
        /// in one unit of work. The device file is deleted afterwards, and only for a
        /// DeviceRepository when the record was removed.
        /// </summary>
        internal void DeleteThumbnail(AlbumRecord albumRecord)
        {
            bool deleteFile = false;
            MediaThumbnailRecord thumbnailRecord = null;
            Transact(session =>
            {
                AlbumRecord album = session.Load<AlbumRecord>(albumRecord.Id);
                thumbnailRecord = album.Thumbnail;
                album.ModificationDate = DateTimeUtility.NormalizeResolution(DateTime.Now);
                album.Thumbnail = null;
                session.Update(album);
                IList<MediaRecord> albumMedia = database.GetMediaByAlbum(session, album);
                foreach (MediaRecord mediaRecord in albumMedia)
                {
                    if (mediaRecord.Type == MediaType.Audio)
                    {
                        mediaRecord.Thumbnail = null;
                        session.Update(mediaRecord);
                    }
                }
                deleteFile = database.RemoveThumbnailIfOrphaned(session, thumbnailRecord);
            });
            if (deleteFile)
            {
                DeviceRepository deviceRepository = RealRepository as DeviceRepository;
                if (deviceRepository != null)
                {
                    deviceRepository.DeleteThumbnail(thumbnailRecord.Location);
                }
            }
        }

        /// <summary>
        /// Null while the database is closed. Otherwise totals are given for audio, video and photo
        /// only.
        /// </summary>
        public IDictionary<MediaType, long> VolumeUsage
        {
            get
            {
                lock (writeLock)
                {
                    if (database != null)
                    {
                        IDictionary<MediaType, long> sizes = new Dictionary<MediaType, long>(3);
                        database.Query(new ProxyDatabase.LogicalUnitOfWorkHandler(session =>
                        {
                            sizes[MediaType.Audio] = database.GetVolumeBy(session, MediaType.Audio);
                            sizes[MediaType.Video] = database.GetVolumeBy(session, MediaType.Video);
                            sizes[MediaType.Photo] = database.GetVolumeBy(session, MediaType.Photo);
                        }));
                        return sizes;
                    }
                    return null;
                }
            }
        }

        /// <summary>
        /// The proxy does not support export, so every call throws NotSupportedException.
        /// </summary>
        public IDictionary<IIdHolder, Exception> Export(ExportTarget target, IList<IMedia> items, IList<IPlaylist> playlists, IDictionary<string, string> idMap, ProgressDelegate progress)
        {
            throw new NotSupportedException();
        }
    }
}
