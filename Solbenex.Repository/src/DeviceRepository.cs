/*
 * Presents a connected portable device as a media repository: it lists, inserts and describes
 * media and playlists on the device's storage and forwards device events to its own listeners. The
 * constructor stores the device and its adapter, builds the storage members and a fixed list of
 * browse folders, and subscribes to mount and controller events. Reads and writes go through
 * syncStorage, the storage obtained from recordStorage when the device is mounted; playlist and
 * insert paths come from the adapter's folder settings, with an extra prefix on some FTP devices.
 * Transcoding decisions compare media metadata with the adapter's decoder capabilities and turn
 * its encode profiles into transcode profiles. A reference-counted sync lock starts and stops
 * device sync and refreshes or narrows the record storage around it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Drawing;

using Solbenex.Components.Common;
using Solbenex.Components.Device;
using Solbenex.Components.DeviceAdapters;
using Solbenex.Components.DeviceUtilities;
using Solbenex.Components.Transcode;
using Solbenex.Repository.Properties;
using IMetadata=Solbenex.Components.Common.IMetadata;

namespace Solbenex.Repository
{
    public class DeviceRepository : IMediaRepository, IDeviceInformation, IProtocolStack, IRecordStorage,
                                    IAuthentication, IObservableRepository
    {
        #region Fields
        /// <summary>
        /// Path prefix put in front of insert and playlist folders only when the device speaks FTP
        /// and the record storage reports IsKitKat.
        /// </summary>
        private const string KitKatFolderPrefix = "Android/data/com.lanviRo.androidPlayer/files";
        /// <summary>
        /// Cache for HasEncryptedArtwork: null until the thumbnail folder has been scanned once,
        /// then fixed at true or false for the life of this object.
        /// </summary>
        private bool? hasEncryptedArtwork;
        /// <summary>
        /// Starts as the device serial number and is replaced by Identifiers.InstanceId once the
        /// device is present (constructor or mount event); it is also the key used to persist
        /// adapter bindings.
        /// </summary>
        protected string instanceId;
        /// <summary>
        /// Starts as device.ID and is only filled from Identifiers.Guid when it is still null or
        /// empty while the device is present.
        /// </summary>
        protected string deviceId;
        protected IPortableDevice device;
        protected Adapter adapter;
        /// <summary>
        /// Per-device overrides of encode profiles; null means the adapter defaults apply, and a
        /// binding with ManualBinding set is what HasAdapterBinding reports.
        /// </summary>
        protected AdapterBinding adapterBinding;
        /// <summary>
        /// Storage that media paths, inserts and playlists are resolved against; it stays null
        /// until the device is present, so capacity reads return 0 and ReadOnly is true before
        /// mounting.
        /// </summary>
        protected IStorage syncStorage;
        /// <summary>
        /// Record storage for the device; rebuilt by RefreshRecordStorage and narrowed by
        /// LimitRecordStorageAccess when a sync lock is acquired or released.
        /// </summary>
        protected DeviceRecordStorage recordStorage;
        /// <summary>
        /// Folders scanned by the Media enumeration, computed once in the constructor from the
        /// adapter held at that time; BindAdapter and ResetAdapterBinding leave it unchanged.
        /// </summary>
        private readonly string[] uniqueBrowseFolders;
        /// <summary>
        /// Current shared sync lock, or null when no caller holds one; guarded by syncThreadLock
        /// together with its Count.
        /// </summary>
        private SyncLock syncLock;
        private readonly object syncThreadLock = new object();
        #endregion

        #region Constructor
        /// <summary>
        /// The adapter is used directly by many members (folders, decoders, encode profiles,
        /// icons), so callers pass a non-null one; adapterBinding may be null and then only adapter
        /// defaults are used.
        /// </summary>
        public DeviceRepository(IPortableDevice device, Adapter adapter,
                                AdapterBinding adapterBinding)
        {
            this.device = device;
            this.adapter = adapter;
            this.adapterBinding = adapterBinding;

            // Initial identifiers from the device itself; InitializeStorageDependentMembers below
            // may replace instanceId right away if the device is already mounted.
            instanceId = device.SerialNumber;
            deviceId = device.ID;

            // Must run before anything touches syncStorage or recordStorage; on a device that is
            // not mounted it does nothing and device_MountEvent repeats it later.
            InitializeStorageDependentMembers();

            // Depends only on the adapter, so it can run whether or not the device is present.
            uniqueBrowseFolders = GetUniqueBrowseFolders();

            device.MountEvent += device_MountEvent;

            // Controller events are optional: devices that do not implement IDeviceController
            // never raise NameChanged, SyncCanceled, Refreshed or AuthenticationChanged through
            // this repository.
            IDeviceController controller = device as IDeviceController;
            if (controller != null)
            {
                controller.NameChanged += controller_NameChanged;
                controller.SyncCanceled += controller_SyncCanceled;
                controller.MediaChanged += controller_MediaChanged;
                controller.AuthenticationChanged += controller_AuthenticationChanged;
            }
        }

        internal IStorage SyncStorage
        {
            get { return syncStorage; }
        }
        #endregion

        #region IMediaRepository Members

        public string ID
        {
            get { return deviceId; }
        }

        public string InstanceId
        {
            get { return instanceId; }
        }

        public string Kind
        {
            get { return "";}
        }

        public string Name
        {
            // Picks the first non-empty source: device name for Airsync devices, then adapter
            // name, then device name, then a vendor and product combination, then the generic
            // resource string.
            get
            {
                // Because of limitations in the lanviRo phone client, we need to fetch the Android device name
                if (device.ApplicationProtocol == ApplicationProtocol.Airsync && !string.IsNullOrEmpty(device.Name))
                    return device.Name;

                if (adapter != null && !String.IsNullOrEmpty(adapter.Name))
                    return adapter.Name;

                if (!String.IsNullOrEmpty(device.Name))
                    return device.Name;

                String vendorName = device.Vendor;
                String product = device.Product;
                if (!String.IsNullOrEmpty(product))
                {
                    // Vendors of 16 characters or more are not combined; the bare product is
                    // returned instead.
                    if(!String.IsNullOrEmpty(vendorName) && vendorName.Length < 16)
                    {
                        // The product name in many cases includes the vendor name so we need to strip that out for the formatting below
                        if(product.StartsWith(vendorName))
                            product = product.Substring(vendorName.Length).Trim();
                        // device.Vendor comes back from the manufacturer capitalized as needed - don't mess with that
                        if (Char.IsLetter(vendorName[0]) && Char.IsLower(vendorName[0]))
                            vendorName = Char.ToUpper(vendorName[0]) + vendorName.Substring(1); // Capitalize the vendor name
                        // Example: vendor "abc", product "abc Player 3" becomes product "Player
                        // 3", vendor "Abc", result "Abc Player 3".
                        return String.Format("{0} {1}", vendorName, product);
                    }
                    return product;
                }
                // Reached only when neither an adapter name, device name nor product is available.
                return Resources.GenericDevice;
            }
        }

        public bool Present
        {
            // Present decides whether storage members are built on mount and whether the mount
            // event is forwarded.
            get { return device != null && device.IsMounted; }
        }

        public event EventHandler PresentEvent;

        public ulong TotalCapacity
        {
            get { return syncStorage == null ? 0 : syncStorage.TotalCapacity; }
        }

        public ulong FreeCapacity
        {
            get { return syncStorage == null ? 0 : syncStorage.FreeCapacity; }
        }

        public IDictionary<MediaType, long> VolumeUsage
        {
            get { return null; }
        }

        public IDictionary<IIdHolder, Exception> Export(ExportTarget target,
                                                        IList<IMedia> items,
                                                        IList<IPlaylist> playlists,
                                                        IDictionary<string, string> idMap,
                                                        ProgressDelegate progress)
        {
            throw new NotSupportedException();
        }

        public bool ReadOnly
        {
            // Read-only when there is no sync storage yet, when its root folder is read-only, or
            // when the device has no application protocol at all.
            get { return syncStorage == null || syncStorage.RootFolder.ReadOnly ||
                device.ApplicationProtocol == ApplicationProtocol.None; }
        }

        public System.Drawing.Image GetSmallIcon()
        {
            // An Airsync device that has not authenticated gets a dedicated icon instead of the
            // adapter or device icon.
            if (device.ApplicationProtocol == ApplicationProtocol.Airsync && !IsAuthenticated)
                return Resources.airsync_16;
            return GetDeviceIcon(adapter.SmallIcon, Resources.device_generic_16x16);
        }

        public Image GetMediumIcon()
        {
            return GetDeviceIcon(adapter.MediumIcon, Resources.device_generic_48x48);
        }

        /// <summary>
        /// Fallback chain: decode the adapter's image bytes, else use the device's own icon, else
        /// the supplied generic icon; corrupt bytes fall through to the next source instead of
        /// failing the call.
        /// </summary>
        private Image GetDeviceIcon(byte[] imageBytes, Image defaultIcon)
        {
            Image icon = null;
            if (imageBytes != null)
            {
                MemoryStream stream = new MemoryStream(imageBytes);
                try
                {
                    icon = Image.FromStream(stream);
                }
                catch (Exception) // image is corrupt so just fallback
                {}
            }

            // use what the device provides
            if (icon == null)
                icon = device.Icon;

            // fall back on generic device icon
            if (icon == null)
                icon = defaultIcon;

            return icon;
        }

        /// <summary>
        /// Resolves a media id back to a file on the sync storage and wraps it with CreateMedia;
        /// returns null when the file is missing, blacklisted, or its creation date no longer
        /// matches the date carried in the id.
        /// </summary>
        public IMedia GetMedia(string id)
        {
            IMedia media = null;
            IFile file;

            // Delorme needs a full path because PortableDevice treats all encodings as utf-8
            if (syncStorage.Device.SupportsFullPaths)
                file = syncStorage.Device.GetFile(syncStorage.ID + DeviceMedia.FilePathFromId(id));
            else
                file = DevicePath.GetFile(syncStorage.RootFolder, DeviceMedia.FilePathFromId(id));

            // Blacklisted files are treated as absent so ids from excluded folders do not resolve.
            if (file != null && !IsBlacklisted(file))
            {
                // as optimization, a file will can have a modify or creation date appended to id
                // e.g. ftp server that doesnt support modification dates doesnt need to enumerate all files just for id
                DateTime modifyDate = DeviceMedia.CreationDateFromId(id);
                // The file date is normalized so it can be compared with the date decoded from the
                // id at the same resolution.
                DateTime fileModifyDate = DateTimeUtility.NormalizeResolution(file.CreationDate);
                    
                // The date check applies only when both the id and the file carry a date; if
                // either is DateTime.MinValue the file is accepted on path alone.
                if (modifyDate != DateTime.MinValue && 
                    fileModifyDate != DateTime.MinValue)
                {
                    if (fileModifyDate.Equals(DeviceMedia.CreationDateFromId(id)))
                            media = CreateMedia(file);
                }
                else
                    media = CreateMedia(file);
            }
            return media;
        }

        public IAlbum GetAlbum(string albumId)
        {
            return null;
        }

        public IList<IAlbum> GetAlbums()
        {
            return null;
        }

        public event MediaInsertedEventHandler MediaInserted;

        public event MediaDeletedEventHandler MediaDeleted;

        public event MediaModifiedEventHandler MediaModified;

        public event PlaylistInsertedEventHandler PlaylistInserted;

        public event PlaylistDeletedEventHandler PlaylistDeleted;

        public event PlaylistModifiedEventHandler PlaylistModified;

        public void Update(IAlbum album)
        {}

        public bool IsArtworkSyncEnabled
        {
            get { return false; }
        }

        /// <summary>
        /// Reports whether any file name in the thumbnail folder has MD5 format; computed on first
        /// access only, and a missing thumbnail folder counts as false.
        /// </summary>
        public bool HasEncryptedArtwork
        {
            get
            {
                if (!hasEncryptedArtwork.HasValue)
                {
                    IFolder thumbnailFolder = GetThumbnailFolder();
                    if (thumbnailFolder != null)
                    {
                        foreach (IFile file in thumbnailFolder.GetFiles())
                        {
                            if (AlbumUtility.HasMD5Format(file.Name))
                            {
                                hasEncryptedArtwork = true;
                                break;
                            }
                        }
                    }
                    // Ensures the cache is set even when no match was found, so the scan is not
                    // repeated.
                    if (!hasEncryptedArtwork.HasValue)
                        hasEncryptedArtwork = false;
                }

                return hasEncryptedArtwork.Value;
            }
        }

        public void Insert(string name, Stream stream)
        {
        }

        public event EventHandler Refreshed;

        /// <summary>
        /// Builds one lazy enumeration over every storage and every unique browse folder; folder
        /// lookups happen here, while files are walked recursively only as the caller iterates.
        /// </summary>
        public IEnumerable<IMedia> Media
        {
            get
            {
                List<IEnumerator<IMedia>> enumerators = new List<IEnumerator<IMedia>>();

                // The device operation opened here is not disposed in this getter; it is passed
                // into the InitializedEnumerator below together with the aggregated enumerators.
                IDisposable operationDisposable = device.BeginOperation();

                foreach (IStorage storage in device.GetStorages())
                {
                    foreach (string folderPath in uniqueBrowseFolders)
                    {
                        // An empty browse folder path would resolve to the storage root, so it is
                        // skipped.
                        if (folderPath == "") continue; // protect against broken plugins

                        IFolder mediaFolder = DevicePath.GetFolder(storage.RootFolder, folderPath);

                        if (mediaFolder != null)
                        {
                            // Subfolders that IsBlacklisted rejects are not descended into.
                            RecursiveDeviceFileEnumerator fileEnumerator =
                                new RecursiveDeviceFileEnumerator(
                                    mediaFolder,
                                    subFolder => !IsBlacklisted(subFolder));

                            // Hook for subclasses to filter files before they become media; the
                            // base implementation passes every file through.
                            IEnumerator<IFile> filterEnumerator =
                                CreateMediaFilterEnumerator(fileEnumerator);

                            // Each surviving file is turned into media by CreateMedia, which
                            // subclasses can override.
                            FactoryEnumerator<IMedia, IFile> mediaEnumerator =
                                new FactoryEnumerator<IMedia, IFile>(filterEnumerator, CreateMedia);

                            enumerators.Add(mediaEnumerator);
                        }
                    }
                }
                // Enumerators are chained in storage order, then browse folder order.
                IEnumerator<IMedia> iterator =
                    new InitializedEnumerator<IMedia>(
                        new AggregateEnumerator<IMedia>(enumerators.ToArray()),
                        operationDisposable);
                return new Enumerable<IMedia>(iterator);
            }
        }

        /// <summary>
        /// Two sources: devices with native playlist support expose the playlists of the playlist
        /// folder lazily, other devices get playlist files found on the file system, read
        /// completely inside one device operation.
        /// </summary>
        public virtual IEnumerable<IPlaylist> Playlists
        {
            get
            {
                // Default result when native playlists are supported but the playlist folder does
                // not exist.
                IEnumerable<IPlaylist> playlists = new Enumerable<IPlaylist>(new EmptyEnumerator<IPlaylist>());
                if (device.SupportsPlaylists)
                {
                    IFolder playlistFolder = GetFolder(GetPlaylistFolderPath());
                    if (playlistFolder != null)
                        playlists =
                            new Enumerable<IPlaylist>(new FactoryEnumerator<IPlaylist, Solbenex.Components.Device.IPlaylist>
                                              (playlistFolder.GetPlaylists().GetEnumerator(),
                                               devicePlaylist =>
                                               new DevicePlaylistAdapter(devicePlaylist, this)));
                }
                else
                {
                    List<IPlaylist> playlists2 = new List<IPlaylist>();

                    // The list is filled inside the using block so the whole file scan happens
                    // within a single device operation, which is closed before the list is
                    // returned.
                    using (IDisposable ddisposable = device.BeginOperation())
                    {
                        foreach (IPlaylist playlist in GetPlaylistsFromFileSystem())
                        {
                            playlists2.Add(playlist);
                        }
                    }
                    playlists = playlists2;

                }
                return playlists;
            }
        }

        /// <summary>
        /// Collects playlist files from the storage root and from the playlist folder, keeps only
        /// .asx, .pla, .m3u and .m3u8 extensions (case-insensitive), and opens each through
        /// DevicePlaylistFactory.
        /// </summary>
        private IEnumerable GetPlaylistsFromFileSystem()
        {
            List<IEnumerator<IFile>> enumerators = new List<IEnumerator<IFile>>();

            // Root files come first, then playlist folder files; either source is left out when
            // its folder is missing.
            if (syncStorage.RootFolder != null)
                enumerators.Add(syncStorage.RootFolder.GetFiles().GetEnumerator());

            IFolder playlistFolder = GetPlaylistFolder();
            if (playlistFolder != null)
                enumerators.Add(playlistFolder.GetFiles().GetEnumerator());

            IEnumerator<IFile> fileEnumerator = new AggregateEnumerator<IFile>(enumerators.ToArray());
            fileEnumerator = new PredicateEnumerator<IFile>(fileEnumerator,
                                                            file =>
                                                            {
                                                                string extension = Path.GetExtension(file.Name).ToLower();
                                                                return extension == ".asx" ||
                                                                    extension == ".pla" ||
                                                                    extension == ".m3u" ||
                                                                    extension == ".m3u8";
                                                            });

            IEnumerator<IPlaylist> playlistEnumerator = new FactoryEnumerator<IPlaylist, IFile>(fileEnumerator,
                                                            file =>
                                                            DevicePlaylistFactory.OpenFilePlaylist(file, this));

            return new Enumerable<IPlaylist>(playlistEnumerator);
        }

        /// <summary>
        /// Chooses the playlist kind in priority order and returns null when the adapter declares a
        /// playlist folder whose file format is None.
        /// </summary>
        public virtual IPlaylist CreatePlaylist(string playlistName, MediaCollectionType type)
        {
            if (adapter.PlaylistFolder != null && 
                adapter.PlaylistFolder.FileFormat == PlaylistFileFormat.None)
                return null;

            IPlaylist playlist;
            string correctedPlaylistName = SanitizePlaylistName(playlistName);

            // An M3U file is chosen whenever reading the database file needs a sync lock or the
            // device supports M3U, even if native playlists exist.
            if (SyncLockIsRequiredToReadDatabaseFile() || device.SupportsM3UPlaylist)
            {
                playlist = DevicePlaylistFactory.CreateM3uPlaylist(
                    syncStorage.RootFolder, correctedPlaylistName,
                    GetM3uFilePath(correctedPlaylistName),
                    this);
            }
            else if (device.SupportsPlaylists)
            {
                // Native playlists are created in the playlist folder (creating it if needed);
                // Windows Mobile devices get the bare name, others a ".pla" suffix.
                playlist = new DevicePlaylistAdapter(
                    CreateFolder(
                        GetPlaylistFolderPath()).CreatePlaylist(
                            IsWindowsMobile ? correctedPlaylistName : correctedPlaylistName + ".pla"),
                    this);
            }
            else if (IsWindowsMobile
                     || adapter.PlaylistFolder != null
                     && adapter.PlaylistFolder.FileFormat == PlaylistFileFormat.Asx)
            {
                // ASX files are used on Windows Mobile or when the adapter's playlist format is
                // Asx.
                playlist = DevicePlaylistFactory.CreateAsxPlaylist(
                    syncStorage.RootFolder, correctedPlaylistName,
                    GetAsxFilePath(correctedPlaylistName),
                    this);
            }
            else
            {
                // Default for every remaining device: an M3U file under the playlist folder.
                playlist = DevicePlaylistFactory.CreateM3uPlaylist(
                    syncStorage.RootFolder, correctedPlaylistName,
                    GetM3uFilePath(correctedPlaylistName),
                    this);
            }
            // Applied to every created playlist, whatever branch produced it.
            playlist.CollectionType = type;
            return playlist;
        }

        public void ExportPlaylist(string id)
        {
        }

        public bool SupportsPodcasts
        {
            get { return adapter.PodcastFolder != null; }
        }

        public IPodcast GetPodcast(string podcastId)
        {
            throw new NotImplementedException();
        }

        public List<IPlaylist> GetPlaylistsBySignature(string signature)
        {
            return new List<IPlaylist>();
        }

        public List<IPodcast> GetPodcastsBySignature(string signature)
        {
            return new List<IPodcast>();
        }

        public IPodcast CreatePodcast(string podcastName)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Applies the adapter's invalid file name characters first, then the playlist-specific
        /// character filter.
        /// </summary>
        public string SanitizePlaylistName(string playlistName)
        {
            string filteredPlaylistName = StripInvalidPathChars(playlistName);
            // Filter out the chars the playlist is not intrerested in
            return Utilities.StripInvalidPlaylistChars(filteredPlaylistName);
        }

        public string StripInvalidPathChars(string path)
        {
            return Utilities.StripInvalidPathChars(path, adapter.InvalidFileNameChars);
        }

        /// <summary>
        /// Linear scan over the Playlists property; returns the first playlist whose Id equals the
        /// argument, or null, and may read the device file system on each call.
        /// </summary>
        public IPlaylist GetPlaylist(string playlistID)
        {
            IPlaylist playlist = null;
            foreach (IPlaylist iterPlaylist in Playlists)
            {
                if (iterPlaylist.Id.Equals(playlistID))
                {
                    playlist = iterPlaylist;
                    break;
                }
            }

            return playlist;
        }

        /// <summary>
        /// Copies media into the folder chosen by GetInsertFolderPath, optionally renaming it from
        /// an indexed template and adjusting case, skips the copy when an equal-sized file already
        /// exists, and returns a DeviceMedia for the result.
        /// </summary>
        public virtual IMedia Insert(IMedia media, string mediaName, ProgressDelegate progress)
        {
            // Non-music media start with ArtistAlbum, but GetInsertFolderPath ignores the
            // subfolder choice for them.
            MusicSubfolder musicSubfolder = MusicSubfolder.ArtistAlbum;
            if (media.Type == MediaType.Music)
            {
                musicSubfolder = adapter.MusicFolder.MusicSubfolder;
            }

            string folder = StripInvalidPathChars(GetInsertFolderPath(media, musicSubfolder));
            IFolder insertFolder = null;

            // At most two attempts: the first with the requested subfolder, the second with no
            // subfolder after a non-connection failure.
            for (int i = 0; insertFolder == null && i < 2; i++)
            {
                try
                {
                    insertFolder = DevicePath.CreateFolder(syncStorage.RootFolder, folder);
                }
                catch (ConnectionException)
                {
                    // Connection failures are rethrown at once since a retry with another folder
                    // cannot help.
                    throw;
                }
                catch (Exception)
                {
                    // if insert fails with user provided subfolder request, it may be because we were asked to create a 
                    // subfolder in a read only base folder (e.g. music index folder is read only but the adapter specifies
                    // creation of artist or album subfolders). fall back on no subfolder
                    if (musicSubfolder == MusicSubfolder.None)
                        throw;
                    else
                    {
                        // Falls back to the base folder only; a second failure with
                        // MusicSubfolder.None is rethrown by the check above.
                        musicSubfolder = MusicSubfolder.None;
                        folder = StripInvalidPathChars(GetInsertFolderPath(media, musicSubfolder));
                    }
                }
            }
            // A non-empty template means the device expects indexed file names; the original media
            // name is then replaced.
            string fileNameTemplate = GetBaseNameFormat(media);
            if (!string.IsNullOrEmpty(fileNameTemplate))
            {
                // Formatting with index 0 tests whether the template has an extension; if not, the
                // media name's extension is appended. Example: "IMG{0}" with media "photo.jpg"
                // becomes "IMG{0}.jpg", and index 4 gives "IMG4.jpg".
                if (!Path.HasExtension(string.Format(fileNameTemplate, 0)))
                {
                    fileNameTemplate += Path.GetExtension(mediaName);
                }
                // Index range defaults to 0 through UInt32.MaxValue unless the adapter folder
                // specifies limits.
                uint minFileIndex = GetBaseNameFormatMin(media);
                uint maxFileIndex = GetBaseNameFormatMax(media);
                string pathNameTemplate = folder + "/" + fileNameTemplate;
                // The binary search is tried first; -1 means it could not find a gap, and then a
                // linear scan from the minimum is used.
                int indexedFileName = BinarySearch(minFileIndex, maxFileIndex, pathNameTemplate);
                if (indexedFileName == -1)
                {
                    indexedFileName = LinearSearch(minFileIndex, maxFileIndex, pathNameTemplate);
                }
                if (indexedFileName == -1)
                {
                    throw new Exception("No free indexed file name is available.");
                }
                mediaName = String.Format(fileNameTemplate, indexedFileName);
            }
            // Case conversion runs after indexing so the indexed name is converted too.
            mediaName = Capitalize(media, mediaName);
            string insertFilePath = Path.Combine(folder, mediaName);
            IFile insertFile = GetFile(insertFilePath);
            // Copy is needed for unknown media types, missing files, or a size mismatch; an
            // existing file of equal size is reused and only logged.
            if (media.Type == MediaType.Unknown || insertFile == null || media.Size != insertFile.Size)
            {
                try
                {
                    // Copy errors are wrapped with the media id so callers can tell write failures
                    // apart.
                    Utilities.CopyMedia(media, insertFolder, mediaName, progress);
                }
                catch (Exception ex)
                {
                    const string errorMessage = "Failed to copy file to device: ";
                    throw new UnableToWriteFileException(errorMessage + media.Id, ex);
                }

                // The file is looked up again after copying to confirm it is visible on the
                // device.
                insertFile = GetFile(insertFilePath);
                if (insertFile == null)
                {
                    const string errorMessage = "Copied file not found on device: ";
                    throw new UnableToLocateWrittenFileException(errorMessage + insertFilePath);
                }

            }
            else
            {
                ErrorLog.Default.WriteMessage(insertFilePath + " exists already on device");
            }

            if (insertFile != null)
            {
                return new DeviceMedia(insertFile, this);
            }
            return null;
        }

        /// <summary>
        /// Looks for a free index assuming used names fill the range from first without gaps. If
        /// first is free it is returned; if mid is free the lower half is searched, else if last is
        /// free the upper half, else -1. Example with 0..9 and files 0 to 3 present: 0 used, 4
        /// free, search 1..4, then 3..4, then 4..4, returning 4.
        /// </summary>
        private int BinarySearch(uint first, uint last, string pathNameTemplate)
        {
            int index = (int)first;
            uint mid = (first + last) / 2;

            string firstFilePath = string.Format(pathNameTemplate, first);
            if (GetFile(firstFilePath) != null)
            {
                string midFilePath = string.Format(pathNameTemplate, mid);
                string lastFilePath = string.Format(pathNameTemplate, last);

                if (GetFile(midFilePath) == null)
                {
                    index = BinarySearch(first + 1, mid, pathNameTemplate);
                }
                else if (GetFile(lastFilePath) == null)
                {
                    index = BinarySearch(mid + 1, last, pathNameTemplate);
                }
                else
                {
                    index = -1;
                }
            }
            return index;
        }

        /// <summary>
        /// Checks every index from first to last in order and returns the first whose formatted
        /// path has no file, or -1 when all exist.
        /// </summary>
        private int LinearSearch(uint first, uint last, string fileNameTemplate)
        {
            int index = -1;
            for (uint i = first; i <= last; i++)
            {
                string filePath = string.Format(fileNameTemplate, i);
                if (GetFile(filePath) == null)
                {
                    index = (int) i;
                    break;
                }
            }
            return index;
        }

        /// <summary>
        /// True when an encode profile id is configured for the type; media types other than music,
        /// video and images make GetEncodeProfileID throw instead of returning false.
        /// </summary>
        public bool CanInsert(MediaType type)
        {
            return !String.IsNullOrEmpty(GetEncodeProfileID(type));
        }

        /// <summary>
        /// Copies artwork into the thumbnail folder under its own name and returns the new file's
        /// full path without leading slashes, for example "/Thumbs/a.jpg" becomes "Thumbs/a.jpg";
        /// null if the file is not found afterwards.
        /// </summary>
        internal string InsertThumbnail(IResource artwork, ProgressDelegate progress)
        {
            IFolder thumbnailFolder = GetThumbnailFolder();
            Utilities.CopyResource(artwork, thumbnailFolder, artwork.Name, progress);
            IFile newThumbnailFile = thumbnailFolder.GetFile(artwork.Name);
            if (newThumbnailFile != null)
                return newThumbnailFile.FullPath.TrimStart(new char[]{'/'});
            return null;
        }

        /// <summary>
        /// Builds the folder path relative to the sync storage root: optional prefix, then the
        /// podcast or media-type folder, then for music the artist and album subfolders.
        /// </summary>
        protected string GetInsertFolderPath(IMedia media, MusicSubfolder musicSubfolder)
        {
            string prefixPath = "";
            if (device.ApplicationProtocol == ApplicationProtocol.Ftp)
            {
                if (recordStorage != null && recordStorage.IsKitKat())
                {
                    prefixPath = KitKatFolderPrefix;
                }
            }

            // Podcast media goes to the podcast folder whenever the adapter defines one,
            // regardless of media type.
            if (media is IPodcastMedia && adapter.PodcastFolder != null)
            {
                return prefixPath + adapter.PodcastFolder.Value;
            }

            switch (media.Type)
            {
                case MediaType.Music:
                    {
                        prefixPath += adapter.MusicFolder.Value;

                        IMetadata metadata = media.Metadata;
                        switch (musicSubfolder)
                        {
                            // Any subfolder value outside the four handled cases raises
                            // ArgumentOutOfRangeException.
                            default:
                                throw new ArgumentOutOfRangeException();
                            case MusicSubfolder.None:
                                // do nothing
                                break;
                            // An empty artist leaves the path at the music folder itself.
                            case MusicSubfolder.Artist:
                                if (!String.IsNullOrEmpty(metadata.Artist))
                                    prefixPath = prefixPath + "/" + PathUtility.MakeValidFileName(metadata.Artist);
                                break;
                            case MusicSubfolder.Album:
                                if (!String.IsNullOrEmpty(metadata.Album))
                                    prefixPath = prefixPath + "/" + PathUtility.MakeValidFileName(metadata.Album);
                                break;
                            // Both artist and album must be present; otherwise no subfolder is
                            // added. Example: "/Music", artist "A", album "B" gives "/Music/A/B".
                            case MusicSubfolder.ArtistAlbum:
                                if (!String.IsNullOrEmpty(metadata.Artist) && !String.IsNullOrEmpty(metadata.Album))
                                {
                                    prefixPath = prefixPath + "/" + PathUtility.MakeValidFileName(metadata.Artist) + "/" +
                                                 PathUtility.MakeValidFileName(metadata.Album);
                                }
                                break;
                        }
                        break;
                    }
                case MediaType.Images:
                    prefixPath += adapter.ImageFolder.Value;
                    break;
                case MediaType.Video:
                    prefixPath += adapter.VideoFolder.Value;
                    break;
            }

            // Media types other than music, images and video return only the prefix, which may be
            // empty.
            return prefixPath;
        }

        /// <summary>
        /// Returns the file name template for the media's folder, with the podcast folder taking
        /// precedence; empty means no renaming.
        /// </summary>
        private string GetBaseNameFormat(IMedia media)
        {
            if (media is IPodcastMedia && adapter.PodcastFolder != null)
            {
                return adapter.PodcastFolder.FileNameTemplate;
            }

            string baseNameFormat = "";
            switch (media.Type)
            {
                case MediaType.Music:
                    baseNameFormat = adapter.MusicFolder.FileNameTemplate;
                    break;
                case MediaType.Images:
                    baseNameFormat = adapter.ImageFolder.FileNameTemplate;
                    break;
                case MediaType.Video:
                    baseNameFormat = adapter.VideoFolder.FileNameTemplate;
                    break;
            }

            return baseNameFormat;
        }

        /// <summary>
        /// The podcast folder's minimum is used only when it is specified there; otherwise the
        /// media type's folder decides, and 0 is the default.
        /// </summary>
        private uint GetBaseNameFormatMin(IMedia media)
        {
            uint minFileIndex = 0;
            if (media is IPodcastMedia && adapter.PodcastFolder != null &&
                  adapter.PodcastFolder.MinimumIndexSpecified)
            {
                minFileIndex = adapter.PodcastFolder.MinimumIndex;
            }
            else
            {
                switch (media.Type)
                {
                    case MediaType.Music:
                        if (adapter.MusicFolder.MinimumIndexSpecified)
                            minFileIndex = adapter.MusicFolder.MinimumIndex;
                        break;
                    case MediaType.Images:
                        if (adapter.ImageFolder.MinimumIndexSpecified)
                            minFileIndex = adapter.ImageFolder.MinimumIndex;
                        break;
                    case MediaType.Video:
                        if (adapter.VideoFolder.MinimumIndexSpecified)
                            minFileIndex = adapter.VideoFolder.MinimumIndex;
                        break;
                }
            }

            return minFileIndex;
        }

        /// <summary>
        /// Same precedence as the minimum, with UInt32.MaxValue as the default upper bound.
        /// </summary>
        private uint GetBaseNameFormatMax(IMedia media)
        {
            uint maxFileIndex = UInt32.MaxValue;
            if (media is IPodcastMedia && adapter.PodcastFolder != null &&
                  adapter.PodcastFolder.MaximumIndexSpecified)
            {
                maxFileIndex = adapter.PodcastFolder.MaximumIndex;
            }
            else
            {
                switch (media.Type)
                {
                    case MediaType.Music:
                        if (adapter.MusicFolder.MaximumIndexSpecified)
                            maxFileIndex = adapter.MusicFolder.MaximumIndex;
                        break;
                    case MediaType.Images:
                        if (adapter.ImageFolder.MaximumIndexSpecified)
                            maxFileIndex = adapter.ImageFolder.MaximumIndex;
                        break;
                    case MediaType.Video:
                        if (adapter.VideoFolder.MaximumIndexSpecified)
                            maxFileIndex = adapter.VideoFolder.MaximumIndex;
                        break;
                }
            }

            return maxFileIndex;
        }

        /// <summary>
        /// Upper or lower casing uses the current culture through ToUpper and ToLower; None and
        /// unknown values leave the name unchanged.
        /// </summary>
        private string Capitalize(IMedia media, string mediaName)
        {
            string capitalizedMediaName = mediaName;

            Capitalization capitalization = GetCapitalization(media);

            switch (capitalization)
            {
                default:
                case Capitalization.None:
                    break;
                case Capitalization.Upper:
                    capitalizedMediaName = mediaName.ToUpper();
                    break;
                case Capitalization.Lower:
                    capitalizedMediaName = mediaName.ToLower();
                    break;
            }

            return capitalizedMediaName;
        }

        /// <summary>
        /// Podcast capitalization applies only when the podcast folder specifies it; otherwise the
        /// media type's folder setting, defaulting to None.
        /// </summary>
        private Capitalization GetCapitalization(IMedia media)
        {
            Capitalization capitalization = Capitalization.None;

            if (media is IPodcastMedia && adapter.PodcastFolder != null &&
                  adapter.PodcastFolder.CapitalizationSpecified)
            {
                capitalization = adapter.PodcastFolder.Capitalization;
            }
            else
            {
                switch (media.Type)
                {
                    case MediaType.Music:
                        if (adapter.MusicFolder.CapitalizationSpecified)
                            capitalization = adapter.MusicFolder.Capitalization;
                        break;
                    case MediaType.Images:
                        if (adapter.ImageFolder.CapitalizationSpecified)
                            capitalization = adapter.ImageFolder.Capitalization;
                        break;
                    case MediaType.Video:
                        if (adapter.VideoFolder.CapitalizationSpecified)
                            capitalization = adapter.VideoFolder.Capitalization;
                        break;
                }
            }
            
            return capitalization;
        }

        /// <summary>
        /// Returns true when no adapter decoder accepts the media as it is; media of any other type
        /// is also reported as requiring transcode.
        /// </summary>
        public virtual bool RequiresTranscode(IMedia media)
        {
            bool requiresTranscode = false;

            // Library media without metadata gets it regenerated through the PLMedia cast before
            // the decoder checks run.
            if (media.Metadata == null && media.MediaRepository is IPersistentLibraryRepository)
            {
                // This can come up when an encode profile switch happens while executing a sync
                ((PLMedia) media).GenerateMetadata();
            }

            // Metadata is required by every decoder check below.
            if (media.Metadata == null)
                throw new ArgumentException("media");

            switch (media.Type)
            {
                case MediaType.Music:
                    requiresTranscode = CanDecode(media, adapter.AudioDecoders);
                    break;
                case MediaType.Video:
                    requiresTranscode = CanDecode(media, adapter.VideoDecoders);
                    break;
                case MediaType.Images:
                    requiresTranscode = CanDecode(media, adapter.ImageDecoders);
                    break;
            }

            return !requiresTranscode;
        }

        #region CanDecode(Audio)
        /// <summary>
        /// Succeeds when any one decoder accepts the metadata; an empty decoder list means not
        /// decodable.
        /// </summary>
        private static bool CanDecode(IMedia media, IEnumerable<AudioDecoder> decoders)
        {
            bool decodable = false;

            IMetadata metadata = media.Metadata;

            foreach (AudioDecoder decoder in decoders)
            {
                if (CanDecode(metadata, decoder))
                {
                    decodable = true;
                    break;
                }
            }

            return decodable;
        }

        /// <summary>
        /// Both the container file format and the audio capabilities must match.
        /// </summary>
        private static bool CanDecode(IMetadata metadata, AudioDecoder decoder)
        {
            bool canDecode = true;

            canDecode &= Array.IndexOf(FileFormatConverter.Convert(decoder.FileFormats), metadata.FileFormat) >= 0;

            canDecode &= CanDecode(metadata, decoder.Audio);

            return canDecode;
        }

        /// <summary>
        /// Encoding must be listed; bitrate, sample rate and channel count are checked only when
        /// the decoder gives them, and a zero bitrate skips the bitrate check.
        /// </summary>
        private static bool CanDecode(IMetadata metadata, AudioCapabilities audioCapabilities)
        {
            bool canDecode = true;

            IAudioMetadata audioMetadata = metadata.AudioMetadata;

            canDecode &= Array.IndexOf(AudioEncodingConverter.Convert(audioCapabilities.Encodings), audioMetadata.Encoding) >= 0;
            
            if (audioCapabilities.Bitrates != null && audioMetadata.Bitrate != 0)
            {
                // Ranges are inclusive, so a range of 64000 to 320000 accepts exactly 320000.
                canDecode &= RangeContains(audioCapabilities.Bitrates, (uint) audioMetadata.Bitrate);
            }

            if (audioCapabilities.SampleRates != null)
            {
                canDecode &= RangeContains(audioCapabilities.SampleRates, (uint)audioMetadata.SampleRate);
            }

            if (audioCapabilities.Channels != null)
            {
                // The metadata's channel value is turned into a count before it is looked up in
                // the decoder's list.
                canDecode &= (Array.IndexOf(audioCapabilities.Channels,
                                            CommonFunctions.ChannelCount(audioMetadata.Channels)) >= 0);
            }

            return canDecode;
        }
        #endregion

        #region CanDecode(Video)
        /// <summary>
        /// Any matching video decoder is enough; an empty list means not decodable.
        /// </summary>
        private static bool CanDecode(IMedia media, IEnumerable<VideoDecoder> decoders)
        {
            bool decodable = false;

            IMetadata metadata = media.Metadata;

            foreach (VideoDecoder decoder in decoders)
            {
                if (CanDecode(metadata, decoder))
                {
                    decodable = true;
                    break;
                }
            }

            return decodable;
        }

        /// <summary>
        /// File format and video encoding must match; width, height, average bitrate, frame rate,
        /// profile and level are checked only when the decoder lists them; the decoder's audio
        /// capabilities must also accept the sound track.
        /// </summary>
        private static bool CanDecode(IMetadata metadata, VideoDecoder decoder)
        {
            bool canDecode = true;

            VideoCapabilities videoCapabilities = decoder.Video;
            IVideoMetadata videoMetadata = metadata.VideoMetadata;

            canDecode &= Array.IndexOf(FileFormatConverter.Convert(decoder.FileFormats), metadata.FileFormat) >= 0;

            canDecode &= Array.IndexOf(VideoEncodingConverter.Convert(videoCapabilities.Encodings), videoMetadata.Encoding) >= 0;

            if (videoCapabilities.Widths != null)
            {
                canDecode &= RangeContains(videoCapabilities.Widths, (uint) videoMetadata.Width);
            }

            if (videoCapabilities.Heights != null)
            {
                canDecode &= RangeContains(videoCapabilities.Heights, (uint) videoMetadata.Height);
            }

            if (videoCapabilities.Bitrates != null)
            {
                // The container's average bitrate is compared here, not a video-track figure.
                canDecode &= RangeContains(videoCapabilities.Bitrates, (uint)metadata.AverageBitrate);
            }

            if (videoCapabilities.FrameRates != null)
            {
                canDecode &= RangeContains(videoCapabilities.FrameRates, (float) videoMetadata.FrameRate.FramesPerSecond);
            }

            if (videoCapabilities.Profiles != null)
            {
                canDecode &= Array.IndexOf(videoCapabilities.Profiles,
                                           (uint) videoMetadata.Profile) >= 0;
            }

            if (videoCapabilities.Levels != null)
            {
                canDecode &= Array.IndexOf(videoCapabilities.Levels,
                                           (uint) videoMetadata.Level) >= 0;
            }

            canDecode &= CanDecode(metadata, decoder.Audio);

            return canDecode;
        }
        #endregion

        #region CanDecode(Image)

        /// <summary>
        /// Any matching image decoder is enough; an empty list means not decodable.
        /// </summary>
        private static bool CanDecode(IMedia media, IEnumerable<ImageDecoder> decoders)
        {
            bool decodable = false;

            IMetadata metadata = media.Metadata;

            foreach (ImageDecoder decoder in decoders)
            {
                if (CanDecode(metadata, decoder))
                {
                    decodable = true;
                    break;
                }
            }

            return decodable;
        }

        /// <summary>
        /// Images are matched on encoding and optional width and height only; the file format is
        /// not compared.
        /// </summary>
        private static bool CanDecode(IMetadata metadata, ImageDecoder decoder)
        {
            bool canDecode = true;

            ImageCapabilities imageCapabilities = decoder.Image;
            IImageMetadata imageMetadata = metadata.ImageMetadata;

            canDecode &= Array.IndexOf(ImageEncodingConverter.Convert(imageCapabilities.Encodings), imageMetadata.Encoding) >= 0;

            if (imageCapabilities.Widths != null)
            {
                canDecode &= RangeContains(imageCapabilities.Widths, (uint) imageMetadata.Width);
            }

            if (imageCapabilities.Heights != null)
            {
                canDecode &= RangeContains(imageCapabilities.Heights, (uint) imageMetadata.Height);
            }

            return canDecode;
        }

        #endregion

        /// <summary>
        /// Inclusive on both ends: 8000 to 48000 contains 44100 and 48000 but not 48001.
        /// </summary>
        private static bool RangeContains(UIntRange range, uint value)
        {
            return (value >= range.Min && value <= range.Max);
        }


        private static bool RangeContains(FloatRange range, float value)
        {
            return (value >= range.Min && value <= range.Max);
        }

        /// <summary>
        /// Returns null when no file exists at the path relative to the sync storage root.
        /// </summary>
        public Stream OpenRead(string filePath)
        {
            Stream stream = null;

            IFile file = GetFile(filePath);
            if (file != null)
            {
                stream = file.OpenRead();
            }

            return stream;
        }

        /// <summary>
        /// Returns null when the configured id matches no adapter profile or the profile is of an
        /// unknown kind.
        /// </summary>
        public virtual Solbenex.Components.Transcode.Profile GetTranscodeProfile(IMedia media)
        {
            string profileId = GetEncodeProfileID(media.Type);
            return ConvertProfile(GetEncodeProfile(profileId));
        }

        public IList<IMedia> Delete(IList<IMedia> mediaList,
                                    DeleteMediaProgress progress)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// A non-empty override in adapterBinding wins; otherwise the adapter default for that
        /// media type is used.
        /// </summary>
        public string GetEncodeProfileID(MediaType mediaType)
        {
            string encodeProfile;
            switch (mediaType)
            {
                case MediaType.Music:
                    encodeProfile = adapterBinding != null && !string.IsNullOrEmpty(adapterBinding.AudioEncodeProfile)
                                        ? adapterBinding.AudioEncodeProfile
                                        : adapter.DefaultAudioEncodeProfile;
                    break;
                case MediaType.Video:
                    encodeProfile = adapterBinding != null && !string.IsNullOrEmpty(adapterBinding.VideoEncodeProfile)
                                        ? adapterBinding.VideoEncodeProfile
                                        : adapter.DefaultVideoEncodeProfile;
                    break;
                case MediaType.Images:
                    encodeProfile = adapterBinding != null && !string.IsNullOrEmpty(adapterBinding.ImageEncodeProfile)
                                        ? adapterBinding.ImageEncodeProfile
                                        : adapter.DefaultImageEncodeProfile;
                    break;
                default:
                    throw new UnsupportedMediaType();
            }
            return encodeProfile;
        }

        public bool SupportsFileCreationDates
        {
            get { return true; }
        }

        public void PackageDiagnostics(ZipFile zipFile, string tag,
            bool includeSensitiveInformation)
        {
            device.PackageDiagnostics(zipFile, tag, includeSensitiveInformation);
        }

        #endregion

        #region Private members

        /// <summary>
        /// Dispatches on the profile's runtime type; a null or unrecognized profile yields null.
        /// </summary>
        private static Solbenex.Components.Transcode.Profile ConvertProfile(EncodeProfile adapterProfile)
        {
            Solbenex.Components.Transcode.Profile profile = null;

            if (adapterProfile is AudioEncodeProfile)
            {
                profile = ConvertProfile(adapterProfile as AudioEncodeProfile);
            }
            else if (adapterProfile is VideoEncodeProfile)
            {
                profile = ConvertProfile(adapterProfile as VideoEncodeProfile);
            }
            else if (adapterProfile is ImageEncodeProfile)
            {
                profile = ConvertProfile(adapterProfile as ImageEncodeProfile);
            }

            return profile;
        }

        private static Solbenex.Components.Transcode.Profile ConvertProfile(AudioEncodeProfile adapterProfile)
        {
            Solbenex.Components.Transcode.Profile profile = new Solbenex.Components.Transcode.Profile();

            profile.FileFormat = FileFormatConverter.Convert(adapterProfile.FileFormat);

            ConvertAudioSettings(adapterProfile.AudioSettings, profile.AudioSettings);

            return profile;
        }

        private static Solbenex.Components.Transcode.Profile ConvertProfile(VideoEncodeProfile adapterProfile)
        {
            Solbenex.Components.Transcode.Profile profile = new Solbenex.Components.Transcode.Profile();

            profile.FileFormat = FileFormatConverter.Convert(adapterProfile.FileFormat);

            ConvertAudioSettings(adapterProfile.AudioSettings, profile.AudioSettings);
            ConvertVideoSettings(adapterProfile.VideoSettings, profile.VideoSettings);

            return profile;
        }

        /// <summary>
        /// The file format is derived from the image encoding since image profiles carry none
        /// directly.
        /// </summary>
        private static Solbenex.Components.Transcode.Profile ConvertProfile(ImageEncodeProfile adapterProfile)
        {
            Solbenex.Components.Transcode.Profile profile = new Solbenex.Components.Transcode.Profile();
            profile.ImageSettings.Encoding = ImageEncodingConverter.Convert(adapterProfile.ImageSettings.Encoding);
            profile.FileFormat = GetFileFormatFromImageEncoding(profile.ImageSettings.Encoding);

            if (adapterProfile.ImageSettings.WidthSpecified)
                profile.ImageSettings.FrameWidth = (int) adapterProfile.ImageSettings.Width;
            if (adapterProfile.ImageSettings.HeightSpecified)
                profile.ImageSettings.FrameHeight = (int) adapterProfile.ImageSettings.Height;

            return profile;
        }

         /// <summary>
         /// Only fields flagged as specified are copied, so the target keeps its own values for the
         /// rest; the bitrate uses the range's Default value.
         /// </summary>
         private static void ConvertAudioSettings(AudioEncodeSettings from,
                                                  Solbenex.Components.Transcode.AudioSettings to)
         {
             to.Encoding = AudioEncodingConverter.Convert(from.Encoding);
             if (from.Bitrate != null)
                 to.Bitrate = (int) from.Bitrate.Default;
             if (from.ChannelsSpecified)
                 to.Channels = CommonFunctions.ChannelEnum(from.Channels);
             if (from.SampleRateSpecified)
                 to.SamplingRate = (int) from.SampleRate;
             if (from.QualitySpecified)
                 to.Quality = (int) from.Quality;
         }

        /// <summary>
        /// Same rule as for audio: each optional setting is copied only when its Specified flag or
        /// a non-empty value says it was set.
        /// </summary>
        private static void ConvertVideoSettings(VideoEncodeSettings from,
                                                 Solbenex.Components.Transcode.VideoSettings to)
        {
            to.Encoding = VideoEncodingConverter.Convert(from.Encoding);
            if (from.Bitrate != null)
            {
                to.AverageBitrate = (int)from.Bitrate.Default;
                if (from.Bitrate.MaximumSpecified)
                    to.MaxBitrate = (int) from.Bitrate.Maximum;
            }
            if (from.WidthSpecified)
                to.FrameWidth = (int) from.Width;
            if (from.HeightSpecified)
                to.FrameHeight = (int) from.Height;
            if (from.FrameRateSpecified)
                to.FrameRate = (FrameRate) (double) from.FrameRate;
            if (from.VbvBufferSizeSpecified)
                to.VbvBufferSize = (int) from.VbvBufferSize;
            if (from.BFrameCountSpecified)
                to.BFrameCount = (int) from.BFrameCount;
            if (from.GopSizeSpecified)
                to.GopSize = (int) from.GopSize;
            if (from.CoderSpecified)
                to.Coder = (int) from.Coder;
            if (from.LevelSpecified)
                to.Level = (int) from.Level;
            if (from.QuantizerScaleSpecified)
                to.QuantizerScale = (int) from.QuantizerScale;
            if (from.MaxQuantizerScaleSpecified)
                to.MaxQuantizerScale = (int) from.MaxQuantizerScale;
            if (from.MinQuantizerScaleSpecified)
                to.MinQuantizerScale = (int) from.MinQuantizerScale;
            if (from.QuantizerScaleCompressionSpecified)
                to.QuantizerScaleCompression = (int) from.QuantizerScaleCompression;
            if (from.QuantizerScaleDifferenceSpecified)
                to.QuantizerScaleDifference = (int) from.QuantizerScaleDifference;
            if (!string.IsNullOrEmpty(from.MotionEstimationMethod))
                to.MotionEstimationMethod = from.MotionEstimationMethod;
            if (from.MotionVectorRangeSpecified)
                to.MotionVectorRange = (int) from.MotionVectorRange;
            if (from.RenderPaddingSpecified)
                to.RenderPadding = from.RenderPadding;
            if (from.RequiresAccompanyingAudioSpecified)
                to.RequiresAccompanyingAudio = from.RequiresAccompanyingAudio;
        }

        /// <summary>
        /// First profile whose Id equals the argument exactly, or null.
        /// </summary>
        private EncodeProfile GetEncodeProfile(string profileId)
        {
            EncodeProfile foundProfile = null;
            foreach (EncodeProfile profile in adapter.EncodeProfiles)
            {
                if (profile.Id == profileId)
                {
                    foundProfile = profile;
                    break;
                }
            }
            return foundProfile;
        }

        /// <summary>
        /// Maps the four handled encodings to file formats; anything else returns
        /// FileFormat.Unknown.
        /// </summary>
        private static Solbenex.Components.Common.FileFormat GetFileFormatFromImageEncoding(Solbenex.Components.Common.ImageEncoding encoding)
        {
            Solbenex.Components.Common.FileFormat fileFormat = Solbenex.Components.Common.FileFormat.Unknown;
            switch (encoding)
            {
                case Solbenex.Components.Common.ImageEncoding.JpegBaseline:
                    fileFormat = Solbenex.Components.Common.FileFormat.JPEG;
                    break;
                case Solbenex.Components.Common.ImageEncoding.JpegProgressive:
                    fileFormat = Solbenex.Components.Common.FileFormat.JPEG2000JFIF;
                    break;
                case Solbenex.Components.Common.ImageEncoding.Gif:
                    fileFormat = Solbenex.Components.Common.FileFormat.GIF;
                    break;
                case Solbenex.Components.Common.ImageEncoding.Png:
                    fileFormat = Solbenex.Components.Common.FileFormat.PNG;
                    break;
            }
            return fileFormat;
        }
        #endregion

        #region path helpers

        // Helper method to return an existing folder
        public IFolder GetFolder(string relativePath)
        {
            // Paths are relative to the sync storage root, so these helpers need the device to
            // have been mounted.
            return DevicePath.GetFolder(syncStorage.RootFolder, relativePath);
        }

        // Helper method to create the folder if it doesn't exist already
        public IFolder CreateFolder(string relativePath)
        {
            return DevicePath.CreateFolder(syncStorage.RootFolder, relativePath);
        }

        // Helper method to return an existing file
        public IFile GetFile(string relativePath)
        {
            return DevicePath.GetFile(syncStorage.RootFolder, relativePath);
        }

        /// <summary>
        /// Windows Mobile devices use ASX paths, all others M3U paths; with index -1 the name gets
        /// no numeric suffix.
        /// </summary>
        public string GetPlaylistID(string playlistName)
        {
            if (!IsWindowsMobile)
                return GetM3uFilePath(playlistName);
            else
                return GetAsxFilePath(playlistName);
        }
        #endregion

        #region Controller event handling
        /// <summary>
        /// The controller handlers re-raise events with this repository as sender and null event
        /// arguments.
        /// </summary>
        private void controller_AuthenticationChanged(object sender, EventArgs e)
        {
            if (AuthenticationChanged != null)
                AuthenticationChanged(this, null);
        }

        private void controller_MediaChanged(object sender, EventArgs e)
        {
            if (Refreshed != null)
                Refreshed(this, null);
        }

        private void controller_SyncCanceled(object sender, EventArgs e)
        {
            if (SyncCanceled != null)
                SyncCanceled(this, null);
        }

        private void controller_NameChanged(object sender, EventArgs e)
        {
            if (NameChanged != null)
                NameChanged(this, null);
        }
        #endregion

        #region IDeviceController Members
        /// <summary>
        /// Devices that are not controllers are assumed to allow auto sync.
        /// </summary>
        public bool CanAutoSync()
        {
            bool canAutoSync = true;

            IDeviceController controller = device as IDeviceController;
            if (controller != null)
            {
                canAutoSync = controller.CanAutoSync();
            }

            return canAutoSync;
        }

        public bool SyncLockIsRequiredToReadDatabaseFile()
        {
            bool syncIsRequired = false;

            IDeviceController controller = device as IDeviceController;
            if (controller != null)
            {
                syncIsRequired = controller.SyncLockIsRequiredToReadDatabaseFile();
            }

            return syncIsRequired;
        }

        /// <summary>
        /// Shared, reference-counted sync session: created by the first AcquireSyncLock caller,
        /// each later caller increments Count, and the session ends when Count drops back to zero
        /// on Dispose.
        /// </summary>
        private class SyncLock : IDisposable
        {
            private readonly DeviceRepository repository;
            private readonly IDeviceController deviceController;
            private bool disposed = false;

            public int Count { get; set; }

            public SyncLock(DeviceRepository repository)
            {
                this.repository = repository;
                // Sync starts as soon as the lock is built, then record storage is rebuilt so it
                // reflects the device in sync mode.
                deviceController = (IDeviceController)repository.device;
                deviceController.StartSync();
                repository.RefreshRecordStorage();
            }

            public void Dispose()
            {
                // Shares the repository's lock with AcquireSyncLock so counting and clearing the
                // shared instance cannot interleave with a new acquisition.
                lock (repository.syncThreadLock)
                {
                    Count--;
                    if (Count <= 0)
                    {
                        if (!disposed)
                        {
                            // Clearing the shared reference makes the next AcquireSyncLock start a
                            // fresh session.
                            repository.syncLock = null;
                            deviceController.StopSync();
                            // After sync ends, FTP devices keep only limited record storage access
                            // while other protocols rebuild the record storage.
                            if (repository.Application == ApplicationProtocol.Ftp)
                                repository.LimitRecordStorageAccess();
                            else
                                repository.RefreshRecordStorage();
                        }
                        // Further Dispose calls after the count has reached zero do nothing beyond
                        // decrementing.
                        disposed = true;
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when the device is not a controller; otherwise the shared lock, whose
        /// Dispose must be called once per acquisition.
        /// </summary>
        public IDisposable AcquireSyncLock()
        {
            IDisposable scopedLock = null;

            if (device is IDeviceController)
            {
                lock (syncThreadLock)
                {
                    if (syncLock == null)
                    {
                        try
                        {
                            // If construction fails, syncLock stays null, so a later call tries to
                            // start sync again.
                            syncLock = new SyncLock(this);
                        }
                        catch
                        {
                            // This assumes the throw will come from within syncLock.Controller.StartSync()
                            // so ensure that the use acknowledges the failure by reconnecting etc
                            // so that we can retry to acquire the lock.
                            throw new FailedToAcquireSyncLock();
                        }
                    }

                    // Each caller's acquisition is counted, matching one Count-- in Dispose.
                    syncLock.Count++;
                    scopedLock = syncLock;
                }
            }

            return scopedLock;
        }

        /// <summary>
        /// Falls back to the limited record storage when the full one reports it is not available.
        /// </summary>
        private void RefreshRecordStorage()
        {
            recordStorage = new DeviceRecordStorage(device, null);
            if (!recordStorage.IsAvailable)
                recordStorage = recordStorage.GetLimitedRecordStorage();
        }

        private void LimitRecordStorageAccess()
        {
            recordStorage = recordStorage.GetLimitedRecordStorage();
        }

        /// <summary>
        /// Returns false without doing anything for devices that are not controllers.
        /// </summary>
        public bool Refresh()
        {
            bool refreshed = false;
            IDeviceController controller = device as IDeviceController;
            if (controller != null)
            {
                controller.Remount();
                refreshed = true;
            }

            return refreshed;
        }
        #endregion

        #region Playlist helpers
        /// <summary>
        /// Playlist folder path: optional prefix, then the adapter's playlist folder, else its
        /// music folder, else "/Playlists"; for example no playlist folder and music folder
        /// "/Music" gives "/Music".
        /// </summary>
        protected string GetPlaylistFolderPath()
        {
            string folderPathPrefix = "";
            if (device.ApplicationProtocol == ApplicationProtocol.Ftp)
            {
                if (recordStorage != null && recordStorage.IsKitKat())
                {
                    folderPathPrefix = KitKatFolderPrefix;
                }
            }

            if (adapter.PlaylistFolder != null && !string.IsNullOrEmpty(adapter.PlaylistFolder.Value))
                return folderPathPrefix + adapter.PlaylistFolder.Value;
            else if (adapter.MusicFolder != null && !String.IsNullOrEmpty(adapter.MusicFolder.Value))
                return folderPathPrefix + adapter.MusicFolder.Value;
            return folderPathPrefix + "/Playlists";
        }

        protected IFolder GetPlaylistFolder()
        {
            return GetFolder(GetPlaylistFolderPath());
        }

        /// <summary>
        /// Index 0 or below adds no suffix, so "Mix" with index 0 gives "Mix.asx" and index 2 gives
        /// "Mix 2.asx"; the whole name including the extension is sanitized.
        /// </summary>
        protected string GetAsxFileName(string playlistName, int index)
        {
            string indexString = string.Empty;
            if (index > 0)
            {
                indexString = " " + index;
            }
            return SanitizePlaylistName(playlistName + indexString + ".asx");
        }

        protected string GetAsxFilePath(string playlistName)
        {
            return GetAsxFilePath(playlistName, -1);
        }

        /// <summary>
        /// Tries indices 0 to 99 and returns the first path with no file; if all exist it returns
        /// the path for index 99.
        /// </summary>
        protected string GetUniqueAsxFilePath(string playlistName)
        {
            string asxFilePath = string.Empty;
            for (int i = 0; i < 100; i++)
            {
                asxFilePath = GetAsxFilePath(playlistName, i);
                if (!DevicePath.FileExists(syncStorage.RootFolder, asxFilePath))
                {
                    break;
                }
            }
            return asxFilePath;
        }

        protected string GetAsxFilePath(string playlistName, int index)
        {
            return GetPlaylistFolderPath() + "/" + GetAsxFileName(playlistName, index);
        }

        protected string GetPlaFileName(string playlistName)
        {
            return SanitizePlaylistName(playlistName + ".pla");
        }

        protected string GetPlaFilePath(string playlistName)
        {
            return GetPlaylistFolderPath() + "/" + GetPlaFileName(playlistName);
        }

        protected string GetM3uFileName(string playlistName)
        {
            return GetM3uFileName(playlistName, -1);
        }

        /// <summary>
        /// Uses ".m3u8" only when the adapter's playlist folder declares that format; suffix rules
        /// match GetAsxFileName.
        /// </summary>
        protected string GetM3uFileName(string playlistName, int index)
        {
            string fileExtension = ".m3u";
            if (adapter.PlaylistFolder != null &&
                adapter.PlaylistFolder.FileFormat == PlaylistFileFormat.M3u8)
                fileExtension = ".m3u8";
            string indexString = string.Empty;
            if (index > 0)
            {
                indexString = " " + index;
            }
            return SanitizePlaylistName(playlistName + indexString + fileExtension);
        }

        /// <summary>
        /// Same search as GetUniqueAsxFilePath, returning the index 99 path when every candidate
        /// exists.
        /// </summary>
        protected string GetUniqueM3uFilePath(string playlistName)
        {
            string m3uFilePath = string.Empty;
            for (int i = 0; i < 100; i++)
            {
                m3uFilePath = GetM3uFilePath(playlistName, i);
                if (!DevicePath.FileExists(syncStorage.RootFolder, m3uFilePath))
                {
                    break;
                }
            }
            return m3uFilePath;
        }

        protected string GetM3uFilePath(string playlistName)
        {
            return GetM3uFilePath(playlistName, -1);
        }

        protected string GetM3uFilePath(string playlistName, int index)
        {
            return GetPlaylistFolderPath() + "/" + GetM3uFileName(playlistName, index);
        }

        private bool IsWindowsMobile
        {
            // Case-insensitive check for "windows" anywhere in the operating system name.
            get { return device.OperatingSystemName.ToLower().Contains("windows"); }
        }

        #endregion

        #region IDeviceInformation Members

        public string Manufacturer
        {
            get { return device.Vendor; }
        }

        public string Model
        {
            get { return device.Product; }
        }

        public string SerialNumber
        {
            get { return Identifiers.InstanceId(device); }
        }

        public bool Identifiable
        {
            // Devices bound to the default adapter are reported as not identifiable.
            get { return !MediaRepositoryManager.IsDefaultAdapter(adapter.Guid); }
        }

        public Adapter Adapter
        {
            get { return adapter; }
        }

        public virtual bool CanBindAdapters()
        {
            return true;
        }

        /// <summary>
        /// Removes the stored binding for the old adapter, switches to the linked adapter when one
        /// exists, and saves a new manual binding, which discards any per-type encode profile
        /// overrides.
        /// </summary>
        public virtual void BindAdapter(Adapter adapterToBind)
        {
            AdapterPersistence.Delete(adapter, device, instanceId);

            adapter = AdapterUtilities.TryGetLinkedAdapter(adapterToBind, device) ?? adapterToBind;
            adapterBinding = new AdapterBinding(adapter.Guid, true);
            AdapterPersistence.Save(adapterBinding, adapter.LinkedAdapter, device, instanceId);
        }

        /// <summary>
        /// After reset the manager chooses the adapter again and no binding remains, so encode
        /// profiles fall back to adapter defaults.
        /// </summary>
        public void ResetAdapterBinding()
        {
            AdapterPersistence.Delete(adapter, device, instanceId);
            adapter = MediaRepositoryManager.BindAdapter(device, instanceId);
            adapterBinding = null;
        }

        public virtual bool HasAdapterBinding()
        {
            return adapterBinding != null && adapterBinding.ManualBinding;
        }

        /// <summary>
        /// Creates a non-manual binding when none exists, so setting a profile does not make
        /// HasAdapterBinding true; the binding is persisted after each change.
        /// </summary>
        public void SetEncodeProfileID(string encodeProfileGuid, MediaType mediaType)
        {
            adapterBinding = adapterBinding ?? new AdapterBinding(adapter.Guid, false);
            switch (mediaType)
            {
                case MediaType.Video:
                    adapterBinding.VideoEncodeProfile = encodeProfileGuid;
                    break;
                case MediaType.Music:
                    adapterBinding.AudioEncodeProfile = encodeProfileGuid;
                    break;
                case MediaType.Images:
                    adapterBinding.ImageEncodeProfile = encodeProfileGuid;
                    break;
                default:
                    throw new UnsupportedMediaType();
            }

            AdapterPersistence.Save(adapterBinding, adapter.LinkedAdapter, device, instanceId);
        }

        public PhysicalProtocol Physical
        {
            get { return device.PhysicalProtocol; }
        }

        public ApplicationProtocol Application
        {
            get { return device.ApplicationProtocol; }
        }

        public UsbInfo UsbInfo
        {
            get { return device.UsbInfo; }
        }

        /// <summary>
        /// Depends on recordStorage, which is only built once the device is present.
        /// </summary>
        public IFolder GetThumbnailFolder()
        {
            return recordStorage.GetThumbnailFolder();
        }
        #endregion

        #region IRecordStorage Members

        void IRecordStorage.Set(string key, Stream stream, ProgressDelegate progress)
        {
            recordStorage.Set(key, stream, progress);
        }

        /// <summary>
        /// The Get overloads return null when there is no record storage yet; Set, Delete, Exists
        /// and Keys use it directly.
        /// </summary>
        Stream IRecordStorage.Get(string key)
        {
            if (recordStorage != null)
                return recordStorage.Get(key);
            return null;
        }

        Stream IRecordStorage.Get(string key, out string checksum)
        {
            checksum = null;
            if (recordStorage != null)
            {
                return recordStorage.Get(key, out checksum);
            }
            return null;
        }

        void IRecordStorage.Delete(string key)
        {
            recordStorage.Delete(key);
        }

        bool IRecordStorage.Exists(string key)
        {
            return recordStorage.Exists(key);
        }

        IEnumerable<string> IRecordStorage.Keys
        {
            get { return recordStorage.Keys; }
        }

        bool IRecordStorage.IsReadOnly
        {
            get { return recordStorage.IsReadOnly || Kind == "motorola:razr:v9"; }
        }

        /// <summary>
        /// A missing record storage counts as not hidden.
        /// </summary>
        public bool IsHidden
        {
            get
            {
                if (recordStorage == null)
                    return false;
                return recordStorage.IsHidden;
            }
        }

        #endregion

        #region IAuthentication

        /// <summary>
        /// All authentication members delegate to IDeviceAuthentication when the device implements
        /// it; otherwise they report false or null and ignore calls and assignments.
        /// </summary>
        public bool RequiresAuthentication
        {
            get
            {
                bool requiresAuthentication = false;
                IDeviceAuthentication authDevice = device as IDeviceAuthentication;
                if (authDevice != null)
                    requiresAuthentication = authDevice.RequiresAuthentication;
                return requiresAuthentication;
            }
        }

        public bool IsAuthenticated
        {
            get
            {
                bool isAuthenticated = false;

                IDeviceAuthentication authDevice = device as IDeviceAuthentication;
                if (authDevice != null)
                    isAuthenticated = authDevice.IsAuthenticated;
                return isAuthenticated;
            }
        }

        public void Authenticate(string username, string password)
        {
            IDeviceAuthentication authDevice = device as IDeviceAuthentication;
            if (authDevice != null)
                authDevice.Authenticate(username, password);
        }

        public string AuthToken
        {
            get
            {   
                string authToken = null;
                IDeviceAuthentication authDevice = device as IDeviceAuthentication;
                if (authDevice != null)
                    authToken = authDevice.AuthToken;
                return authToken;
            }
            set
            {
                IDeviceAuthentication authDevice = device as IDeviceAuthentication;
                if (authDevice != null)
                    authDevice.AuthToken = value;
            }
        }

		#endregion

        /// <summary>
        /// Extension point used by Media; subclasses may wrap the enumerator to drop files.
        /// </summary>
        protected virtual IEnumerator<IFile> CreateMediaFilterEnumerator(IEnumerator<IFile> fileEnumerator)
        {
            return fileEnumerator;
        }

        /// <summary>
        /// Used by Media and GetMedia to build media objects, so an override changes both.
        /// </summary>
        protected virtual IMedia CreateMedia(IFile file)
        {
            return new DeviceMedia(file, this);
        }

        // when a device is mounted, must fixup the serial number and base repository,
        // which may have referred to the unconnected device serial number
        protected void device_MountEvent()
        {
            // Builds storage members and the instance id once the device is present, then notifies
            // listeners.
            InitializeStorageDependentMembers();

            // A present MTP device whose record storage is hidden does not raise PresentEvent.
            if (Present && device.ApplicationProtocol == ApplicationProtocol.Mtp && recordStorage.IsHidden)
                return; // hide from media library until authenticated

            if (PresentEvent != null)
                PresentEvent(this, EventArgs.Empty);
        }

        /// <summary>
        /// Does nothing while the device is absent; record storage and sync storage are created
        /// only if still null, so a remount keeps the existing ones while instanceId is recomputed
        /// each time.
        /// </summary>
        protected void InitializeStorageDependentMembers()
        {
            if (Present)
            {
                instanceId = Identifiers.InstanceId(device);
                if (recordStorage == null)
                    RefreshRecordStorage();
                if (syncStorage == null)
                    syncStorage = recordStorage.GetStorage();

                if (String.IsNullOrEmpty(deviceId))
                    deviceId = Identifiers.Guid(device);
            }
        }

        /// <summary>
        /// Adapter whitelist entries first, followed by the music, image, video and podcast folders
        /// that are non-empty.
        /// </summary>
        private string[] GetSearchWhitelist()
        {
            List<string> searchFolders = new List<string>(adapter.SearchWhitelist);

            if (!String.IsNullOrEmpty(adapter.MusicFolder.Value))
            {
                searchFolders.Add(adapter.MusicFolder.Value);
            }
            if (!String.IsNullOrEmpty(adapter.ImageFolder.Value))
            {
                searchFolders.Add(adapter.ImageFolder.Value);
            }
            if (!String.IsNullOrEmpty(adapter.VideoFolder.Value))
            {
                searchFolders.Add(adapter.VideoFolder.Value);
            }
            if (adapter.PodcastFolder != null &&
                !String.IsNullOrEmpty(adapter.PodcastFolder.Value))
            {
                searchFolders.Add(adapter.PodcastFolder.Value);
            }

            return searchFolders.ToArray();
        }

        /// <summary>
        /// Removes folders that lie strictly inside an adapter whitelist entry and exact
        /// duplicates, so no folder is enumerated twice. Example: whitelist "/Media" and music
        /// folder "/Media/Music" keeps only "/Media".
        /// </summary>
        private string[] GetUniqueBrowseFolders()
        {
            List<string> whiteListFolders = new List<string>();

            foreach (string whiteListFolder in GetSearchWhitelist())
            {
                if (IsSubBrowseFolder(whiteListFolder)) continue;

                // Avoid adding the same white list folder twice
                if (whiteListFolders.Contains(whiteListFolder))
                    continue;
                
                whiteListFolders.Add(whiteListFolder);
            }
            return whiteListFolders.ToArray();
        }

        /// <summary>
        /// True when the full path starts with any browse folder, ignoring case, and the object is
        /// not blacklisted.
        /// </summary>
        private bool IsWhitelisted(IStorageObject file)
        {
            bool whitelisted = false;
            foreach (String segment in uniqueBrowseFolders)
            {
                if (file.FullPath.StartsWith(segment, StringComparison.InvariantCultureIgnoreCase) &&
                    !IsBlacklisted(file))
                {
                    whitelisted = true;
                    break;
                }
            }
            return whitelisted;
        }

        /// <summary>
        /// When the adapter has a blacklist, an object is excluded if its full path begins with an
        /// entry, ignoring case, or its name begins with a dot; with no adapter or no blacklist
        /// nothing is excluded.
        /// </summary>
        private bool IsBlacklisted(IStorageObject file)
        {
            bool blacklisted = false;
            if (adapter != null && adapter.SearchBlacklist != null)
            {
                List<string> blacklistFolders = new List<string>(adapter.SearchBlacklist);
                foreach (String segment in blacklistFolders)
                {
                    if (file.FullPath.StartsWith(segment, StringComparison.InvariantCultureIgnoreCase) ||
                        file.Name.StartsWith("."))
                    {
                        blacklisted = true;
                        break;
                    }
                }
            }
            return blacklisted;
        }

        /// <summary>
        /// Only the adapter's own whitelist entries are used as parents, not the media folders
        /// added by GetSearchWhitelist.
        /// </summary>
        private bool IsSubBrowseFolder(string candidateFolderPath)
        {
            bool isSubFolder = false;
            foreach (string parentCandidate in adapter.SearchWhitelist)
            {
                if (IsSubfolder(parentCandidate, candidateFolderPath))
                {
                    isSubFolder = true;
                    break;
                }
            }
            return isSubFolder;
        }

        /// <summary>
        /// Strict, case-insensitive component comparison: "/Media/" splits into "", "Media" and
        /// "/Media/Music" into "", "Media", "Music", so the second is a subfolder; equal paths are
        /// not.
        /// </summary>
        private static bool IsSubfolder(string parentCandidate, string childCandidate)
        {
            bool isSubFolder = false;
            string[] parentCandidateComponents = GetPathComponents(parentCandidate);
            string[] childCandidateComponents = GetPathComponents(childCandidate);

            if (parentCandidateComponents.Length < childCandidateComponents.Length)
            {
                isSubFolder = true;
                for (int i = 0; i < parentCandidateComponents.Length; i++)
                {
                    if (parentCandidateComponents[i].ToLower() != childCandidateComponents[i].ToLower())
                    {
                        isSubFolder = false;
                        break;
                    }
                }
            }
            return isSubFolder;
        }

        private static string[] GetPathComponents(string folderPath)
        {
            // Trailing slashes are removed so "/Media" and "/Media/" compare the same.
            string normalizedFolderPath = folderPath.TrimEnd(new char[]{'/'});
            return normalizedFolderPath.Split('/');
        }

        #region  Thumbnail methods

        /// <summary>
        /// Only the file name part of the path is used; an empty path, a missing thumbnail folder
        /// or a missing file leaves nothing to delete.
        /// </summary>
        internal void DeleteThumbnail(string path)
        {
            if (String.IsNullOrEmpty(path))
                return;

            IFolder thumbnailFolder = GetThumbnailFolder();
            if (thumbnailFolder != null)
            {
                IFile thumbnailFile = thumbnailFolder.GetFile(Path.GetFileName(path));
                if (thumbnailFile != null)
                {
                    CommonFunctions.Try(() => thumbnailFile.Delete());
                }
            }
        }

        #endregion

        #region Event declarations
        public event EventHandler AuthenticationChanged;

        public event EventHandler SyncCanceled;

        public event EventHandler NameChanged;

        #endregion
    }
}
