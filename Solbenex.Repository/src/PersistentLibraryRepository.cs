/*
 * Maintains a per-user media library stored through NHibernate and presents it as a media,
 * playlist, album, podcast and UPnP-counter repository. The constructor builds one session factory
 * with this object registered as its post-insert, post-update and post-delete listener, then runs
 * the schema upgrade while those callbacks are muted. UpdateDatabase then loads the stored rows
 * and announces each one to the change listener, runs the configured library and folder importers,
 * and starts folder watchers. It then deletes file-backed media that no import touched and starts
 * the metadata generator. After that, every write made through the factory reaches the OnPost*
 * callbacks, which turn entity changes into change-listener notifications and metadata work. The
 * watcher is created, re-pointed and disposed only under lock(this), and loading progress is
 * reported only when its state, item or percent changes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Principal;
using System.Linq;
using System.Threading;
using Solbenex.Components.Common;
using Solbenex.Components.Transcode;
using Solbenex.PersistentMediaLibrary;

namespace Solbenex.Repository
{
	public partial class PersistentLibraryRepository : DisposableBase, IPodcastRepository, IPersistentLibraryRepository, IMediaRepository, NHibernate.Event.IPostInsertEventListener, NHibernate.Event.IPostUpdateEventListener, NHibernate.Event.IPostDeleteEventListener
	{
		/// <summary>
		/// Per-user local data folder derived from the user id; the session factory is built on it
		/// and the capacity properties measure its volume.
		/// </summary>
		private readonly string dbFolder;
		/// <summary>
		/// Single factory shared by every data-access object, importer, exporter and transaction in
		/// this class, so all writes pass through the listeners registered in the constructor.
		/// </summary>
		private readonly IPLSessionFactory sessionFactory;
		private readonly IImportDataAccess importDataAccess;
		private readonly IMediaDataAccess mediaDataAccess;
		private readonly AlbumDataAccess albumDataAccess;
		private readonly INodeDataAccess nodeDataAccess;
		private readonly IUPnPContainerUpdateDataAccess upnpContainerUpdateDataAccess;
		private readonly PlaylistDataAccess playlistDataAccess;
		private readonly PlaylistThumbnailAccess playlistThumbnailAccess;
		/// <summary>
		/// Handles podcast subscriptions on the same session factory; subscription records are
		/// stored as playlist data, which is why podcast lookups below go through
		/// playlistDataAccess.
		/// </summary>
		private readonly LanviRo.PodcastClient.ISubscriptionManager subscriptionManager;
		/// <summary>
		/// Receives Created/Updated/Deleted notifications twice over: in bulk while UpdateDatabase
		/// loads existing rows, and one at a time from the NHibernate callbacks afterwards.
		/// </summary>
		private readonly IPLChangeListener changeListener;
		private readonly ILoadingStatus loadingStatus;
		/// <summary>
		/// Holds the scan flags and the three root paths; SaveRootPaths overwrites the paths in
		/// place, so later imports and insert-folder choices use the new values.
		/// </summary>
		private readonly PLRepositoryCreateInfo createInfo;
		/// <summary>
		/// Cleared by UpdateDatabase when it exits for any reason; Dispose waits on it only while
		/// it is non-null.
		/// </summary>
		private Thread updateDatabaseThread;
		/// <summary>
		/// True only while the constructor runs the upgrade controller; every OnPost* callback
		/// returns at once while it is set.
		/// </summary>
		private readonly bool dbUpgradeInProgress;
		/// <summary>
		/// Created lazily by StartWatcher; read, re-pointed and disposed under lock(this).
		/// </summary>
		private IPLWatcher watcher;
		private MetadataPatcher metadataPatcher;

		/// <summary>
		/// Last item text and percent sent to loadingStatus; SetLoadingState compares against them
		/// to drop repeats, and PLImportProgressDelegate reuses loadingItem so importer progress
		/// keeps the current label.
		/// </summary>
		private string loadingItem;
		private int loadingPercent;

		public LoadingState LoadingState { get; private set; }

		/// <summary>
		/// Shorthand overloads: an empty item and a percent of -1 (unknown), and no statistics
		/// unless given.
		/// </summary>
		private void SetLoadingState(LoadingState state)
		{
			this.SetLoadingState(state, string.Empty, -1, LibraryStatistics.None);
		}

		private void SetLoadingState(LoadingState state, LibraryStatistics stats)
		{
			this.SetLoadingState(state, string.Empty, -1, stats);
		}

		private void SetLoadingState(LoadingState state, string item, int percent)
		{
			this.SetLoadingState(state, item, percent, LibraryStatistics.None);
		}

		/// <summary>
		/// Reports only when state, item or percent differ from the last report. Statistics take no
		/// part in the test, so a call that differs only in stats is dropped. For example, two
		/// calls for ImportingFileSystem with the same label and -1 send one report.
		/// </summary>
		private void SetLoadingState(LoadingState state, string item, int percent, LibraryStatistics stats)
		{
			if (this.LoadingState != state || this.loadingItem != item || this.loadingPercent != percent)
			{
				this.LoadingState = state;
				this.loadingItem = item;
				this.loadingPercent = percent;
				this.loadingStatus.LoadingStatus(this.LoadingState, item, percent, stats);
			}
		}

		/// <summary>
		/// Null checks cover every argument except upgradeDbController. A failed upgrade throws
		/// ApplicationException out of the constructor, so no repository exists when the database
		/// cannot be upgraded.
		/// </summary>
		public PersistentLibraryRepository(string userId,
			IPLChangeListener changeListener,
			ILoadingStatus loadingStatus,
			PLRepositoryCreateInfo createInfo,
			IUpgradeDb upgradeDbController)
		{
			if (string.IsNullOrEmpty(userId))
				throw new ArgumentNullException("userId");

			if (changeListener == null)
				throw new ArgumentNullException("changeListener");

			if (loadingStatus == null)
				throw new ArgumentNullException("loadingStatus");

			if (createInfo == null)
				throw new ArgumentNullException("createInfo");

			// loadingStatus must be assigned before the Init report just below, since
			// SetLoadingState calls it directly.
			this.createInfo = createInfo;
			this.changeListener = changeListener;
			this.loadingStatus = loadingStatus;

			this.SetLoadingState(LoadingState.Init);

			dbFolder = CommonFunctions.LocalDataFolderPath(userId);
			Path.Combine(dbFolder, "DTMediaLibrary.sqlite3");
			ErrorLog.Default.WriteMessage("Creating data access components...");
			// Registering this object on all three event hooks makes every insert, update and
			// delete made through sessions from this factory call OnPostInsert, OnPostUpdate or
			// OnPostDelete.
			PLEventListeners eventListeners = new PLEventListeners();
			eventListeners.PostInsertEventListener = this;
			eventListeners.PostUpdateEventListener = this;
			eventListeners.PostDeleteEventListener = this;
			PLSessionFactory sf = new PLSessionFactory(dbFolder, eventListeners);
			sessionFactory = sf;
			// All data-access components share the one factory; none opens its own database.
			importDataAccess = new ImportDataAccess(sessionFactory);
			mediaDataAccess = new MediaDataAccess(sessionFactory);
			albumDataAccess = new AlbumDataAccess(sessionFactory);
			nodeDataAccess = new NodeDataAccess(sessionFactory);
			upnpContainerUpdateDataAccess = new UPnPContainerUpdateDataAccess(sessionFactory);
			playlistDataAccess = new PlaylistDataAccess(sessionFactory);
			playlistThumbnailAccess = new PlaylistThumbnailAccess(sessionFactory);
			subscriptionManager = new LanviRo.PodcastClient.SubscriptionManager(sessionFactory);
			metadataPatcher = new MetadataPatcher(this);

			// The flag is raised before the upgrade so the rows it writes do not produce change
			// notifications or metadata work. The finally lowers it even when the upgrade throws.
			try
			{
				this.dbUpgradeInProgress = true;

				if (!upgradeDbController.Start(sf, mediaDataAccess, albumDataAccess))
					throw new ApplicationException("Failed to upgrade database");
			}
			finally
			{
				this.dbUpgradeInProgress = false;
			}

			// The generator is only initialised here; UpdateDatabaseImpl starts it with Run once
			// the load and scans have finished.
			MetadataGenerator.Instance.Init(sessionFactory, this);

			ErrorLog.Default.WriteMessage("Done initializing library repository");
		}

		/// <summary>
		/// Entry point for the full load-and-scan pass. A DTDBVersionMismatch is passed to the
		/// change listener and logged, an AppShutdownException ends the pass without logging, and
		/// any other error is logged. In every case updateDatabaseThread is cleared on exit, so
		/// Dispose will not wait on a finished pass.
		/// </summary>
		public void UpdateDatabase(OnPlaylistImportConflictHandler onITunesPlaylistImportConflict, OnPlaylistImportConflictHandler onWmpPlaylistImportConflict)
		{
			try
			{
				this.UpdateDatabaseImpl(onITunesPlaylistImportConflict, onWmpPlaylistImportConflict);
			}
			catch (PersistentMediaLibrary.DTDBVersionMismatch e)
			{
				if (this.changeListener != null)
				{
					this.changeListener.Error(e);
				}
				ErrorLog.Default.WriteError(e, "UpdateDatabase");
			}
			catch (AppShutdownException)
			{
				// ignore this expected exception
			}
			catch (Exception e)
			{
				ErrorLog.Default.WriteError(e, "UpdateDatabase");
			}
			finally
			{
				this.updateDatabaseThread = null;
			}
		}

		/// <summary>
		/// Runs in fixed order: load stored rows, import from the two external libraries, scan the
		/// three folders and start their watchers, delete untouched media, report Done, and start
		/// metadata generation. AppShutdownException is rethrown at each stage so a shutdown
		/// abandons the rest of the pass.
		/// </summary>
		private void UpdateDatabaseImpl(OnPlaylistImportConflictHandler onITunesPlaylistImportConflict, OnPlaylistImportConflictHandler onWmpPlaylistImportConflict)
		{
			using (TimeLogger logger = new TimeLogger("UpdateDatabase", ErrorType.Info))
			{
				// protectedMedia and allMedia collect what the importers touch. They feed the
				// cleanup step below, so anything an importer adds, refreshes or finds unchanged
				// must land in one of them.
				Dictionary<string, MediaData> protectedMedia = new Dictionary<string, MediaData>();
				Dictionary<string, MediaData> allMedia = new Dictionary<string, MediaData>();

				// fileMedia is keyed by Uri and allProtectedMedia by ApplicationId. Both are
				// filled by LoadExistingMedia and let importers recognise rows that already exist
				// instead of inserting duplicates.
				IDictionary<string, MediaData> fileMedia = null;
				IDictionary<string, MediaData> allProtectedMedia;
				IDictionary<string, IAlbumData> allAlbums = null;

				// load
				using (new TimeLogger("Load from database", ErrorType.Info))
				{
					// Media must load first because the importers below need the three
					// dictionaries it fills; LoadingDone is reported only after media, import info
					// and playlists have all been announced.
					this.LoadExistingMedia(out fileMedia, out allProtectedMedia, out allAlbums);
					this.LoadExistingImportInfo();
					this.LoadExistingPlaylists();

					this.SetLoadingState(LoadingState.LoadingDone);
				}

				// import
				using (new TimeLogger("Import from iTunes", ErrorType.Info))
				{
					try
					{
						// Import already logs and swallows ordinary importer errors, so this outer
						// catch only sees failures raised before Scan, such as from building the
						// importer or reporting state.
						if (this.createInfo.ScanITunes)
						{
							//import new songs from iTunes
							this.SetLoadingState(LoadingState.ScanningLibraries, Properties.Resources.ITunesLoadingStatus, -1);

							this.Import(new iTunesImporter(this.sessionFactory, fileMedia, allMedia, protectedMedia, allProtectedMedia, allAlbums));
						}
					}
					catch (AppShutdownException)
					{
						throw;
					}
					catch (Exception e)
					{
						ErrorLog.Default.WriteError(e, "Import of iTunes songs");
					}

					//reimport songs that have changed in iTunes
					if (this.createInfo.RefreshITunesPlaylists)
					{
						// import existing playlists meta data
						PLProgressDelegate de = new PLProgressDelegate(this.PLImportProgressDelegate);
						// The playlist pass passes null for the two collections that feed the
						// cleanup step, so it adds nothing to the set of touched media. It is not
						// wrapped in a try here; ReimportPlaylists lets AppShutdownException and
						// CancelException through, and a cancel then ends the whole pass in
						// UpdateDatabase's general catch.
						this.SetLoadingState(LoadingState.ScanningLibraries, Properties.Resources.ITunesPlaylistLoadingStatus, -1);
						iTunesImporter importer = new iTunesImporter(sessionFactory, fileMedia, null, null, allProtectedMedia, allAlbums);
						PLProgress plProgress = new PLProgress(de);
						// Adapts the caller's conflict callback to the importer's handler type;
						// the callback is only invoked when the importer reports a conflict.
						OverwriteModifiedPlaylistHandler overwriteModifiedPlaylist = playlistData => onITunesPlaylistImportConflict(playlistData);
						ReimportPlaylists(importer, plProgress, overwriteModifiedPlaylist);
					}
				}

				using (new TimeLogger("Import from WMP", ErrorType.Info))
				{
					//import media from wmp if requested
					if (this.createInfo.ScanWmp)
					{
						try
						{
							this.SetLoadingState(LoadingState.ScanningLibraries, Properties.Resources.WMPLoadingStatus, -1);

							// Unlike iTunesImporter, WmpImporter takes no dictionary of existing
							// protected media.
							this.Import(new WmpImporter(this.sessionFactory, fileMedia, allMedia, protectedMedia, allAlbums));
						}
						catch (AppShutdownException)
						{
							throw;
						}
						catch (Exception e)
						{
							ErrorLog.Default.WriteError(e, "WMP media import");
						}
					}

					//remport playlists from wmp
					if (this.createInfo.RefreshWMPPlaylists)
					{
						try
						{
							this.SetLoadingState(LoadingState.ScanningLibraries, Properties.Resources.WMPPlaylistLoadingStatus, -1);

							// Same pattern as the iTunesImporter playlist pass: no touched-media
							// collections are passed, but here ordinary errors are also logged
							// locally.
							WmpImporter importer = new WmpImporter(this.sessionFactory, fileMedia, null, null, allAlbums);
							PLProgress plProgress = new PLProgress(PLImportProgressDelegate);
							OverwriteModifiedPlaylistHandler overwriteModifiedPlaylist = playlistData => onWmpPlaylistImportConflict(playlistData);
							PersistentLibraryRepository.ReimportPlaylists(importer, plProgress, overwriteModifiedPlaylist);
						}
						catch (AppShutdownException)
						{
							throw;
						}
						catch (Exception e)
						{
							ErrorLog.Default.WriteError(e, "WMP playlist import");
						}
					}
				}

				//import from File System
				using (new TimeLogger("Import from FileSystem", ErrorType.Info))
				{
					// Each root is scanned before its watcher is set. The arguments shift names on
					// the way in: fileMedia becomes the importer's allMedia, allMedia its
					// updatedMedia and protectedMedia its importedMedia. Only the music scan
					// shares allAlbums; video and image scans get a fresh album dictionary.
					this.SetLoadingState(LoadingState.ImportingFileSystem, Properties.Resources.VideosLoadingStatus, -1);
					this.ImportFileSystemDirectory(this.createInfo.VideosPath, MediaType.Video, fileMedia, allMedia, protectedMedia);
					this.StartWatcher(MediaType.Video, this.createInfo.VideosPath);

					this.SetLoadingState(LoadingState.ImportingFileSystem, Properties.Resources.ImagesLoadingStatus, -1);
					this.ImportFileSystemDirectory(this.createInfo.ImagesPath, MediaType.Image, fileMedia, allMedia, protectedMedia);
					this.StartWatcher(MediaType.Image, this.createInfo.ImagesPath);

					this.SetLoadingState(LoadingState.ImportingFileSystem, Properties.Resources.MusicLoadingStatus, -1);
					this.ImportFileSystemDirectory(this.createInfo.MusicPath, MediaType.Audio, fileMedia, allMedia, protectedMedia, allAlbums);
					this.StartWatcher(MediaType.Audio, this.createInfo.MusicPath);
				}

				// Cleanup media not touched by scan (i.e. deleted audio tracks, etc)
				Dictionary<int, MediaData> mediaTouchedByScan = new Dictionary<int, MediaData>();
				foreach (MediaData md in allMedia.Values)
					mediaTouchedByScan[md.Id] = md;
				foreach (MediaData md in protectedMedia.Values)
					mediaTouchedByScan[md.Id] = md;
				// Runs only after all importers, since any existing record that none of them
				// touched is treated as gone and deleted.
				this.CleanupMediaNotTouchedByScan(mediaTouchedByScan);

				// Done is the only state reported with statistics, gathered from the database
				// after cleanup.
				SetLoadingState(LoadingState.Done, this.GetBasicAnalytics());

				// Start the metadata gen thread after loading is complete so that we don't happen across files that got moved/deleted while we were
				// looking at the database above
				MetadataGenerator.Instance.Run();
			}
		}

		/// <summary>
		/// Asks the data layer for every record whose id is not among the touched keys. Only
		/// records whose Uri gives a non-empty local path are kept. They are deleted with
		/// DeleteMedia, which also removes audio albums left without media; nothing is deleted when
		/// the list is empty.
		/// </summary>
		private void CleanupMediaNotTouchedByScan(IDictionary<int, MediaData> mediaTouchedByScan)
		{
			IList<MediaData> allMedia = this.mediaDataAccess.GetAllMediaNotInList<MediaData>(mediaTouchedByScan);
			List<IMedia> deletableMedia = new List<IMedia>();
			foreach (MediaData md in allMedia)
			{
				string path = new Uri(md.Uri).LocalPath;
				// Only consider file-backed media
				if (!String.IsNullOrEmpty(path))
				{
					deletableMedia.Add(this.MakeMedia(md));
				}
			}
			if (deletableMedia.Count > 0)
				this.Delete(deletableMedia, DeleteOption.DeleteMedia, null);
		}

		/// <summary>
		/// Returns false without consulting any state.
		/// </summary>
		public bool ImportedPlaylistsHaveBeenModified()
		{
			return false;
		}

		/// <summary>
		/// An empty or null root path skips the scan without error.
		/// </summary>
		private void ImportFileSystemDirectory(string path, MediaType mediaType, IDictionary<string, MediaData> allMedia, IDictionary<string, MediaData> updatedMedia, IDictionary<string, MediaData> importedMedia, IDictionary<string, IAlbumData> allAlbums)
		{
			if (!string.IsNullOrEmpty(path))
				this.Import(new FileSystemImporter(path, this.sessionFactory, mediaType, allMedia, updatedMedia, importedMedia, allAlbums));
		}

		/// <summary>
		/// Audio-less overload: hands the importer a fresh album dictionary, so albums it builds
		/// are not shared with the caller.
		/// </summary>
		private void ImportFileSystemDirectory(string path, MediaType mediaType, IDictionary<string, MediaData> allMedia, IDictionary<string, MediaData> updatedMedia, IDictionary<string, MediaData> importedMedia)
		{
			this.ImportFileSystemDirectory(path, mediaType, allMedia, updatedMedia, importedMedia, new Dictionary<string, IAlbumData>());
		}

		/// <summary>
		/// Runs one importer's Scan with progress routed to PLImportProgressDelegate and timing
		/// logged under its Description. AppShutdownException is rethrown; any other error is
		/// logged with the importer's type name and swallowed, so the next import step still runs.
		/// </summary>
		private void Import(IPLImporter plImporter)
		{
			try
			{
				using (new TimeLogger(plImporter.Description, ErrorType.Info))
				{
					plImporter.Scan(new PLProgress(this.PLImportProgressDelegate));
				}
			}
			catch (AppShutdownException)
			{
				throw;
			}
			catch (Exception e)
			{
				ErrorLog.Default.WriteError(e, plImporter.GetType().ToString());
			}
		}

		/// <summary>
		/// Maps importer progress to a 0-100 percent under the current state and label. For
		/// example, index 3 of 8 gives 300 / 8 = 37, and index 10 of 8 gives 125, clamped to 100. A
		/// total of zero or less reports -1.
		/// </summary>
		private void PLImportProgressDelegate(PLProgress plProgress, string message, int index, int total)
		{
			int percent = total <= 0 ? -1 : index * 100 / total;
			percent = Math.Min(percent, 100);
			this.SetLoadingState(this.LoadingState, this.loadingItem, percent);
		}

		/// <summary>
		/// AppShutdownException and CancelException propagate so shutdown and user cancel stop the
		/// caller; any other failure is logged with the importer's type name and ends only this
		/// reimport.
		/// </summary>
		private static void ReimportPlaylists(IPLImporter plImporter, PLProgress plProgress, OverwriteModifiedPlaylistHandler overwriteModifiedPlaylist)
		{
			try
			{
				plImporter.ReimportPlaylists(plProgress, overwriteModifiedPlaylist);
			}
			catch (AppShutdownException)
			{
				throw;
			}
			catch (CancelException)
			{
				throw;
			}
			catch (Exception e)
			{
				ErrorLog.Default.WriteError(e, plImporter.GetType().ToString());
			}
		}

		/// <summary>
		/// Locks on this, the same monitor ChangeRootDirectory and Dispose use, so a watcher is
		/// never created twice or disposed mid-update. A failure to watch one root is logged and
		/// does not stop the remaining roots from being set.
		/// </summary>
		private void StartWatcher(MediaType mediaType, string path)
		{
			lock (this)
			{
				if (this.watcher == null)
					this.watcher = new PLWatcher(this.sessionFactory);

				try
				{
					this.watcher.SetDirectory(mediaType, path);
				}
				catch (Exception e)
				{
					ErrorLog.Default.WriteError(e, path);
				}
			}
		}

		#region IMediaRepository Members

		public string ID { get { return "PersistentLibraryRepository"; } }

		/// <summary>
		/// Combines a fixed prefix with the current Windows account's security identifier, so each
		/// account gets a distinct instance id.
		/// </summary>
		public string InstanceId { get { return "desktop." + WindowsIdentity.GetCurrent().User; } }

		public string Name { get { return "lanviRo Media Library"; } }

		public bool Present { get { return true; } }

		public bool ReadOnly { get { return false; } }

		/// <summary>
		/// No icon images are supplied; both icon getters return null.
		/// </summary>
		public System.Drawing.Image GetSmallIcon()
		{
			return null;
		}

		public System.Drawing.Image GetMediumIcon()
		{
			return null;
		}

		/// <summary>
		/// Starting from an empty delegate keeps the field non-null, so the event can be raised
		/// without a null check.
		/// </summary>
		private EventHandler presentEventHandler = delegate { };
		public event EventHandler PresentEvent
		{
			// Lock-free subscribe: build the combined delegate from the value read, and
			// CompareExchange stores it only if the field still holds that value. If another
			// thread changed it in between, the newer value comes back and the loop retries with
			// it.
			add
			{
				EventHandler existing, updated, captured = this.presentEventHandler;
				do
				{
					existing = captured;
					updated = (EventHandler)Delegate.Combine(existing, value);
					captured = System.Threading.Interlocked.CompareExchange(ref this.presentEventHandler, updated, existing);
				}
				while (captured != existing);
			}
			// Same compare-and-swap retry as add, using Delegate.Remove.
			remove
			{
				EventHandler existing, updated, captured = this.presentEventHandler;
				do
				{
					existing = captured;
					updated = (EventHandler)Delegate.Remove(existing, value);
					captured = System.Threading.Interlocked.CompareExchange(ref this.presentEventHandler, updated, existing);
				}
				while (captured != existing);
			}
		}

		/// <summary>
		/// Both capacity values come from DriveInfo on dbFolder, so they describe the volume that
		/// holds the library's data folder.
		/// </summary>
		public ulong TotalCapacity { get { DriveInfo driveInfo = new DriveInfo(this.dbFolder); return (ulong)driveInfo.TotalSize; } }

		public ulong FreeCapacity { get { DriveInfo driveInfo = new DriveInfo(this.dbFolder); return (ulong)driveInfo.AvailableFreeSpace; } }

		/// <summary>
		/// No per-type usage is computed; callers get null.
		/// </summary>
		public IDictionary<MediaType, long> VolumeUsage
		{
			get
			{
				return null;
			}
		}


		/// <summary>
		/// The full list is fetched from the database each time the property is read; PLMedia
		/// wrappers are created one at a time as the result is enumerated. Records come back as
		/// plain PLMedia, not through MakeMedia, so podcast episodes are not wrapped as
		/// PLPodcastMedia here.
		/// </summary>
		public IEnumerable<IMedia> Media
		{
			get
			{
				IList<MediaData> mediaList = this.mediaDataAccess.GetAll<MediaData>();

				return new Enumerable<IMedia>(new FactoryEnumerator<IMedia, MediaData>(mediaList.GetEnumerator(),
					delegate(MediaData mediaData)
					{
						return new PLMedia(mediaData, this);
					}));
			}
		}

		/// <summary>
		/// Same deferred-wrapping pattern as Media, with nodes wrapped around nodeDataAccess rather
		/// than this repository.
		/// </summary>
		public IEnumerable<INode> Node
		{
			get
			{
				IList<NodeData> nodeList = this.nodeDataAccess.GetAll<NodeData>();

				return new Enumerable<INode>(new FactoryEnumerator<INode, NodeData>(nodeList.GetEnumerator(),
					delegate(NodeData nodeData)
					{
						return new PLNode(nodeData, this.nodeDataAccess);
					}));
			}
		}

		/// <summary>
		/// Returns null when no node has that name.
		/// </summary>
		public INode GetNodeByName(string name)
		{
			NodeData nodeData = nodeDataAccess.CheckForExisting<NodeData>(name);
			if (nodeData == null)
				return null;
			return new PLNode(nodeData, nodeDataAccess);
		}

		/// <summary>
		/// Saves a new node immediately without checking for one of the same name; use
		/// GetNodeByName first to avoid duplicates.
		/// </summary>
		public INode CreateNode(string name)
		{
			NodeData nodeData = new NodeData();
			nodeData.Name = name;
			nodeDataAccess.SaveOrUpdate(nodeData);
			return new PLNode(nodeData, nodeDataAccess);
		}

		/// <summary>
		/// Reads the container's current update id, creating and saving a record with the type's
		/// default id when none exists; the counter is not incremented here.
		/// </summary>
		public int GetOrCreateUpdate(string id)
		{
			UPnPContainerUpdateData data = this.upnpContainerUpdateDataAccess.CheckForExisting<UPnPContainerUpdateData>(id);
			if (data == null)
			{
				return CreateUpdate(id).UpdateId;
			}
			else
			{
				return data.UpdateId;
			}
		}

		/// <summary>
		/// Creates the record when missing, adds one, saves and returns the new value; for example,
		/// a stored id of 4 becomes 5. The read and the save are separate calls, not one
		/// transaction.
		/// </summary>
		public int IncrementUpdate(string id)
		{
			UPnPContainerUpdateData data = this.upnpContainerUpdateDataAccess.CheckForExisting<UPnPContainerUpdateData>(id);
			if (data == null)
			{
				data = new UPnPContainerUpdateData();
				data.Id = id;
			}

			data.UpdateId += 1;
			this.upnpContainerUpdateDataAccess.SaveOrUpdate(data);

			return data.UpdateId;
		}

		/// <summary>
		/// Increments many containers in one transaction and commits once after the loop. Within
		/// the session, Get returns the same instance for an id already loaded or saved, so an id
		/// listed twice is incremented twice.
		/// </summary>
		public void IncrementUpdate(IEnumerable<string> ids)
		{
			using (IPLTransaction tx = new PLTransaction(this.sessionFactory))
			{
				foreach (string id in ids)
				{
					UPnPContainerUpdateData data = tx.Session.Get<UPnPContainerUpdateData>(id);
					if (data == null)
					{
						data = new UPnPContainerUpdateData();
						data.Id = id;
					}

					data.UpdateId += 1;
					tx.Session.SaveOrUpdate(data);
				}

				tx.Commit();
			}
		}

		/// <summary>
		/// Saves a record with only its Id set, leaving UpdateId at its default value.
		/// </summary>
		private UPnPContainerUpdateData CreateUpdate(string id)
		{
			UPnPContainerUpdateData data = new UPnPContainerUpdateData();
			data.Id = id;
			this.upnpContainerUpdateDataAccess.SaveOrUpdate(data);

			return data;
		}

		/// <summary>
		/// Every playlist row is wrapped as PLPlaylist, including subscription rows that
		/// MakePlaylist would turn into PLPodcast.
		/// </summary>
		public IEnumerable<IPlaylist> Playlists
		{
			get
			{
				IList<PlaylistData> plList = this.playlistDataAccess.GetAll();

				return new Enumerable<IPlaylist>(new FactoryEnumerator<IPlaylist, PlaylistData>(plList.GetEnumerator(),
					delegate(PlaylistData playlistData)
					{
						return new PLPlaylist(playlistData, this.playlistDataAccess, this.playlistThumbnailAccess, this);
					}));
			}

		}

		/// <summary>
		/// Looks up by ImportId, not by database Id; returns null when nothing matches.
		/// </summary>
		public IPlaylist GetPlaylist(string playlistID)
		{
			PlaylistData playlistData = playlistDataAccess.GetByImportId(playlistID);
			if (playlistData == null)
				return null;
			return new PLPlaylist(playlistData, this.playlistDataAccess, this.playlistThumbnailAccess, this);
		}

		/// <summary>
		/// Loads and wraps all playlists, then keeps those whose Signature equals the argument
		/// exactly.
		/// </summary>
		public List<IPlaylist> GetPlaylistsBySignature(string signature)
		{
			return Playlists.Filter((IPlaylist playlist) => playlist.Signature == signature);
		}

		/// <summary>
		/// A fresh GUID string becomes the ImportId, which is the key GetPlaylist searches by.
		/// </summary>
		public IPlaylist CreatePlaylist(string name, MediaCollectionType type)
		{
			return CreatePlaylist(Guid.NewGuid().ToString(), name, type);
		}

		private IPlaylist CreatePlaylist(string playlistId, string name, MediaCollectionType type)
		{
			PlaylistData playlistData = new PlaylistData();
			playlistData.Name = name;
			playlistData.ImportId = playlistId;
			playlistData.CollectionType = (int)type;

			playlistDataAccess.SaveOrUpdate(playlistData);

			return new PLPlaylist(playlistData, this.playlistDataAccess, this.playlistThumbnailAccess, this);
		}

		/// <summary>
		/// All deletions share one transaction and are committed together at the end.
		/// </summary>
		public void DeleteAllPlaylists()
		{
			using (IPLTransaction tx = new PLTransaction(this.sessionFactory))
			{
				foreach (PlaylistData pld in this.playlistDataAccess.GetAll())
				{
					this.playlistDataAccess.Delete(pld, tx);
				}
				tx.Commit();
			}
		}

		#endregion

		#region IPodcastRepository Members

		/// <summary>
		/// Reports no podcast support; GetPodcast and CreatePodcast throw NotImplementedException
		/// and GetPodcastsBySignature returns an empty list.
		/// </summary>
		public bool SupportsPodcasts { get { return false; } }

		public IPodcast GetPodcast(string podcastId)
		{
			throw new NotImplementedException();
		}

		public List<IPodcast> GetPodcastsBySignature(string signature)
		{
			return new List<IPodcast>();
		}

		public IPodcast CreatePodcast(string podcastName)
		{
			throw new NotImplementedException();
		}

		#endregion

		#region iTunes methods

		/// <summary>
		/// Rescans the library through iTunesImporter against only the caller's media. The typed
		/// foreach casts every element to PLMedia, so any other IMedia implementation throws
		/// InvalidCastException. Media are keyed by Uri, protected media with an ApplicationId by
		/// that id, and albums start empty. Playlists are reimported afterwards, with no progress
		/// reporting, only when refreshPlaylists is set.
		/// </summary>
		public void ReimportFromITunes(IList<IMedia> existingMedia, bool refreshPlaylists, OnPlaylistImportConflictHandler importConflictHandler)
		{
			IDictionary<string, MediaData> existingMD = new Dictionary<string, MediaData>(existingMedia.Count);
			Dictionary<string, MediaData> allMedia = new Dictionary<string, MediaData>();
			Dictionary<string, MediaData> protectedMedia = new Dictionary<string, MediaData>();
			IDictionary<string, MediaData> existingProtectedMD = new Dictionary<string, MediaData>();

			foreach (PLMedia plm in existingMedia)
			{
				existingMD[plm.MediaData.Uri] = plm.MediaData;
				if (plm.Protected && !string.IsNullOrEmpty(plm.ApplicationId))
					existingProtectedMD[plm.MediaData.ApplicationId] = plm.MediaData;
			}

			IDictionary<string, IAlbumData> existingAlbumsByAlbumId = new Dictionary<string, IAlbumData>();

			IPLImporter importer = new iTunesImporter(this.sessionFactory, existingMD, allMedia, protectedMedia, existingProtectedMD, existingAlbumsByAlbumId);
			this.Import(importer);
			if (refreshPlaylists)
				ReimportPlaylists(importer, null, (playlistData) => importConflictHandler(playlistData));
		}

		/// <summary>
		/// Playlist-only pass: the importer gets just the protected-media lookup, keyed by
		/// ApplicationId, with null for every other collection. Entries without an ApplicationId
		/// are left out.
		/// </summary>
		public void ReimportITunesPlaylists(OnPlaylistImportConflictHandler onITunesPlaylistImportConflict, IList<IMedia> existingProtectedMedia, PLProgress plProgress)
		{
			IDictionary<string, MediaData> existingProtectedMD = new Dictionary<string, MediaData>(existingProtectedMedia.Count);
			foreach (PLMedia plm in existingProtectedMedia)
			{
				if (!String.IsNullOrEmpty(plm.ApplicationId))
					existingProtectedMD[plm.MediaData.ApplicationId] = plm.MediaData;
			}

			IPLImporter importer = new iTunesImporter(this.sessionFactory, null, null, null, existingProtectedMD, null);
			ReimportPlaylists(importer, plProgress, (playlistData) => onITunesPlaylistImportConflict(playlistData));
		}
		#endregion

		#region WMP related methods

		/// <summary>
		/// Like ReimportFromITunes, but only a Uri lookup is built; protected media receive no
		/// separate lookup.
		/// </summary>
		public void ReimportFromWMP(IList<IMedia> existingMedia, bool refreshPlaylists, OnPlaylistImportConflictHandler importConflictHandler)
		{
			IDictionary<string, MediaData> existingMD = new Dictionary<string, MediaData>(existingMedia.Count);
			IDictionary<string, IAlbumData> existingAlbumsByAlbumId = new Dictionary<string, IAlbumData>();

			foreach (PLMedia plm in existingMedia)
			{
				existingMD[plm.MediaData.Uri] = plm.MediaData;
			}

			IPLImporter importer = new WmpImporter(this.sessionFactory, existingMD, null, null, existingAlbumsByAlbumId);
			this.Import(importer);
			if (refreshPlaylists)
				ReimportPlaylists(importer, null, playlistData => importConflictHandler(playlistData));
		}

		/// <summary>
		/// Runs a playlist-only WMP pass against empty media and album lookups.
		/// </summary>
		public void ReimportWmpPlaylists(OnPlaylistImportConflictHandler onWmpPlaylistImportConflict, PLProgress plProgress)
		{
			IDictionary<string, MediaData> existingMD = new Dictionary<string, MediaData>();
			IDictionary<string, IAlbumData> existingAlbumsByAlbumId = new Dictionary<string, IAlbumData>();
			PersistentLibraryRepository.ReimportPlaylists(new WmpImporter(this.sessionFactory, existingMD, null, null, existingAlbumsByAlbumId), plProgress, playlistData => onWmpPlaylistImportConflict(playlistData));
		}
		#endregion
		#region Playlist conversion

		/// <summary>
		/// Builds a map from old playlist id to new id, where a null value means the playlist was
		/// removed. NoExport deletes playlists not created by import and returns early when the
		/// iTunes library cannot be read. ITunes and M3U migrate the modified playlists after
		/// dropping empty ones, and any other target does neither. Finally, when the database holds
		/// iTunes playlists and the importer can read the library, the importer is given the map.
		/// </summary>
		public IDictionary<string, string> MigratePlaylists(ExportTarget target, string outputFolder)
		{
			Dictionary<string, string> idMap = new Dictionary<string, string>();

			iTunesImporter iti = new iTunesImporter(this.sessionFactory, null, null, null, null, null);
			bool canImport = iti.CanImport();

			if (target == ExportTarget.NoExport)
			{
				DeletePlaylistsCreatedWithDT(idMap);
				if (!canImport)
					// no export, no import, no "lanviRo" playlists -> done
					return idMap;
			}
			else if (target == ExportTarget.ITunes || target == ExportTarget.M3U)
			{
				IList<PlaylistData> modPlaylists = playlistDataAccess.GetAllModified();

				IEnumerable<PLPlaylist> plPlaylists = modPlaylists.Select(playlist => new PLPlaylist(playlist, playlistDataAccess, playlistThumbnailAccess, this));
				IList<IPlaylist> plp = plPlaylists.Covariant<PLPlaylist, IPlaylist>();
				this.DiscardEmptyPlaylists(plp, idMap);
				this.MigratePlaylists(target, plp, idMap, outputFolder);
			}

			if (playlistDataAccess.GetITunesPlaylistCount() > 0)
			{
				if (canImport)
					iti.UpdatePlaylistIds(idMap);
			}

			return idMap;
		}

		/// <summary>
		/// Playlists with no media are deleted, mapped to null and removed from the caller's list.
		/// The Where query is copied with ToList first, because removing from plPlaylists while the
		/// lazy query still enumerates it would disturb that enumeration.
		/// </summary>
		private void DiscardEmptyPlaylists(IList<IPlaylist> plPlaylists, IDictionary<string, string> idMap)
		{
			var query = plPlaylists.Where(playlist => playlist.Media.Count == 0);
			if (query == null)
				return;
			foreach (IPlaylist ip in query.ToList())
			{
				idMap[ip.Id] = null;
				ip.Delete();
				plPlaylists.Remove(ip);
			}
		}

		/// <summary>
		/// The ImportId is read before each delete because the map is keyed by it; all deletions
		/// commit in one transaction.
		/// </summary>
		private void DeletePlaylistsCreatedWithDT(IDictionary<string, string> idMap)
		{
			using (IPLTransaction tx = new PLTransaction(this.sessionFactory))
			{
				IList<PlaylistData> userCreatedPlaylists = this.playlistDataAccess.GetAllNotImported(tx.Session);
				for (int i = 0; i < userCreatedPlaylists.Count; ++i)
				{
					string importId = userCreatedPlaylists[i].ImportId;
					this.playlistDataAccess.Delete(userCreatedPlaylists[i], tx);
					idMap[importId] = null;
				}
				tx.Commit();
			}
		}

		/// <summary>
		/// Returns null when there is nothing to export or the target has no exporter here; only
		/// ITunes has one. Otherwise it returns a map of playlists to the exceptions they raised,
		/// which is empty when every export succeeded. The exporter is disposed on every path out.
		/// </summary>
		public IDictionary<IIdHolder, Exception> Export(ExportTarget target, IList<IMedia> items, IList<IPlaylist> playlists, IDictionary<string, string> idMap, ProgressDelegate progress)
		{
			if ((playlists == null || playlists.Count == 0) && (items == null || items.Count == 0))
				return null;

			IPLExporter exporter = null;
			if (target == ExportTarget.ITunes)
				exporter = new ITunesExporter(this.playlistDataAccess, this.mediaDataAccess, this.sessionFactory);

			if (exporter == null)
				return null;

			Dictionary<IIdHolder, Exception> failures = new Dictionary<IIdHolder, Exception>();

			try
			{
				// The media batch counts as one progress unit and each playlist as one more; for
				// example, three playlists plus media give a total of 4.
				int total = 0;
				if (playlists != null)
					total += playlists.Count;
				if (items != null)
					total++;

				int processed = 0;

				if (items != null)
				{
					// Non-library media and podcast episodes are skipped. This block has no catch,
					// so an ExportMedia failure leaves Export after disposing the exporter, and no
					// playlist is exported.
					try
					{
						IList<MediaData> mediaList = new List<MediaData>(items.Count);
						for (int i = 0; i < items.Count; i++)
						{
							PLMedia plm = items[i] as PLMedia;
							if (plm == null || plm is PLPodcastMedia)
								continue;
							mediaList.Add(plm.MediaData);
						}
						exporter.ExportMedia(mediaList);
					}
					finally
					{
						processed++;
						if (progress != null)
							progress(processed / total);
					}
				}

				// Each playlist is exported independently: an exception is recorded in failures
				// and the loop continues, while a null result is only logged and does not appear
				// in failures.
				for (int p = 0; playlists != null && p < playlists.Count; p++)
				{
					try
					{
						// keep track of old id, so that we can delete it from the mapping file
						string oldId = playlists[p].Id;
						string resultId = exporter.ExportPlaylist(oldId);
						if (resultId != null)
						{
							if (!oldId.Equals(resultId))
								// id change
								idMap[oldId] = resultId;
							ErrorLog.Default.WriteMessage(string.Format("Exported playlist '{0}' -> {1}", playlists[p].Name, resultId));
						}
						else
						{
							ErrorLog.Default.WriteError(string.Format("Failed to export playlist {0} {1}", playlists[p].Name, oldId));
						}
					}
					catch (Exception e)
					{
						failures[playlists[p]] = e;
					}
					finally
					{
						processed++;
						if (progress != null)
							progress(processed / total);
					}
				}
			}
			finally
			{
				exporter.Dispose();
			}
			return failures;
		}

		/// <summary>
		/// The exporter is chosen by target, and M3U writes into outputFolder. Media migrate first,
		/// then every playlist in one transaction. A null new id still goes into the map, as a
		/// deletion, and the playlist is queued for discard. Discards run after the commit, each in
		/// its own try, so one failure does not stop the others.
		/// </summary>
		private void MigratePlaylists(ExportTarget target, IList<IPlaylist> playlists, IDictionary<string, string> idMap, string outputFolder)
		{
			if (playlists == null || playlists.Count == 0)
				return;

			IPLExporter exporter = null;
			if (target == ExportTarget.ITunes)
				exporter = new ITunesExporter(this.playlistDataAccess, this.mediaDataAccess, this.sessionFactory);

			if (target == ExportTarget.M3U)
				exporter = new M3UExporter(this.playlistDataAccess, outputFolder);

			if (exporter == null)
				return;

			try
			{
				exporter.MigrateMedia();

				List<IPlaylist> discardList = new List<IPlaylist>();
				using (IPLTransaction tx = new PLTransaction(this.sessionFactory))
				{
					for (int i = 0; i < playlists.Count; ++i)
					{
						// keep track of old id, so that we can delete it from the mapping file
						string oldId = playlists[i].Id;
						string newId = exporter.MigratePlaylist(oldId, tx.Session);
						if (newId == null)
							discardList.Add(playlists[i]);
						idMap[oldId] = newId;
					}
					tx.Commit();
				}

				foreach (IPlaylist pl in discardList)
				{
					try
					{
						pl.Delete();
					}
					catch (Exception e)
					{
						ErrorLog.Default.WriteError(e, "Unable to discard playlist that could not be exported to iTunes");
					}
				}
			}
			finally
			{
				if (exporter != null)
					exporter.Dispose();
			}
		}

		#endregion

		/// <summary>
		/// Items that are not library media are skipped before the thumbnail is handed to the
		/// metadata generator.
		/// </summary>
		public void ApplyThumbnail(IList<IMedia> mediaList, Thumbnail thumbnail)
		{
			IList<PLMedia> plMediaList = new List<PLMedia>(mediaList.Count);
			foreach (IMedia media in mediaList)
			{
				PLMedia plm = media as PLMedia;
				if (plm == null)
					continue;
				plMediaList.Add(plm);
			}

			MetadataGenerator.Instance.ApplyThumbnail(plMediaList, thumbnail);
		}

		/// <summary>
		/// The cast throws InvalidCastException for any IImportInfo other than PLImportInfo; the
		/// result is true when the save returns an object.
		/// </summary>
		public bool AddOrUpdateImportInfo(IImportInfo importInfo)
		{
			PLImportInfo plArtInfoLogJob = (PLImportInfo)importInfo;
			return (this.importDataAccess.SaveOrUpdate(plArtInfoLogJob.ImportData) != null);
		}

		public void Delete(IImportInfo importInfo)
		{
			PLImportInfo plArtInfoLogJob = (PLImportInfo)importInfo;
			this.importDataAccess.Delete(plArtInfoLogJob.ImportData);
		}

		/// <summary>
		/// Wraps soft-deleted records through MakeMedia, so podcast episodes come back as
		/// PLPodcastMedia.
		/// </summary>
		public ICollection<IMedia> GetDeletedMedia()
		{
			IList<MediaData> mediaList = this.mediaDataAccess.GetDeletedMedia<MediaData>();
			IList<IMedia> result = new List<IMedia>(mediaList.Count);
			foreach (MediaData mediaData in mediaList)
			{
				result.Add(this.MakeMedia(mediaData));
			}
			return result;
		}

		/// <summary>
		/// Clears the Deleted flag on each library item in one transaction. Ids are parsed from
		/// plm.Id with int.Parse. Progress counts from 1, so the first item reports 1. A cancel
		/// returns before Commit and before any CreatedMedia notice is sent. After commit, each
		/// restored item is announced with CreatedMedia, in addition to what the update listener
		/// reports.
		/// </summary>
		public void RestoreDeletedMedia(ICollection<IMedia> mediaList, PLProgress plProgress)
		{
			ICollection<MediaData> mediaToRestore = new List<MediaData>(mediaList.Count);
			using (IPLTransaction tx = new PLTransaction(this.sessionFactory))
			{
				int processed = 1;
				foreach (IMedia media in mediaList)
				{
					PLMedia plm = media as PLMedia;
					if (plm == null)
						continue;

					MediaData md = tx.Session.Get<MediaData>(int.Parse(plm.Id));
					md.Deleted = false;
					tx.Session.Update(md);
					mediaToRestore.Add(md);

					if (plProgress != null)
					{
						plProgress.OnProgress(plm.Title, processed);
						if (plProgress.Cancel)
							return;
					}
					processed++;
				}
				tx.Commit();
			}

			foreach (MediaData md in mediaToRestore)
			{
				this.changeListener.CreatedMedia(this.MakeMedia(md));
			}
		}

		/// <summary>
		/// Delegates the file import to FileSystemImporter and wraps each returned record through
		/// MakeMedia.
		/// </summary>
		public ICollection<IMedia> AddFiles(ICollection<string> filePaths, PLProgress plProgress)
		{
			ICollection<MediaData> mediaList = FileSystemImporter.AddMediaDataFromFiles(filePaths, this.sessionFactory, true, plProgress);
			IList<IMedia> result = new List<IMedia>(mediaList.Count);
			foreach (MediaData mediaData in mediaList)
				result.Add(this.MakeMedia(mediaData));
			return result;
		}

		/// <summary>
		/// The new record takes its metadata from source rather than from the file alone.
		/// </summary>
		private IMedia AddFile(string filePath, IMedia source, PLProgress plProgress)
		{
			MediaData mediaData = Solbenex.PersistentMediaLibrary.FileSystemImporter.AddMediaDataFromFile(filePath, source.Metadata, this.sessionFactory, true, plProgress);
			return this.MakeMedia(mediaData);
		}

		/// <summary>
		/// Creates a record with no file behind it: a generated fake Uri, size 0 and both dates set
		/// to now. The insert reaches OnPostInsert, which announces the media;
		/// AddMetadataGeneratorWork sees the fake Uri and only invalidates its thumbnail cache.
		/// </summary>
		public IMedia CreateShallowMedia(string applicationId, MediaType mediaType, IMetadata metadata)
		{
			MediaData mediaData = new MediaData();
			mediaData.Uri = PLImporterUtil.MakeFakeMediaDataUri().ToString();
			mediaData.ApplicationId = applicationId;
			mediaData.Type = mediaType;
			mediaData.Protected = false;
			mediaData.Size = 0;
			mediaData.AddedDate = DateTime.Now;
			mediaData.Deleted = false;
			mediaData.ModificationDate = DateTime.Now;
			mediaData.Metadata = metadata != null ? PLImporterUtil.IMetadataToMetaData(metadata, mediaType) : null;
			mediaData.Thumbnail = null;

			this.mediaDataAccess.SaveOrUpdate(mediaData);

			IMedia media = this.MakeMedia(mediaData);
			media.ApplicationId = applicationId;
			return media;
		}

		/// <summary>
		/// Turns a file-backed record into a shallow one in place. The file path is read before the
		/// Uri is replaced, since afterwards the record no longer points at the file.
		/// AllowAutoDelete stays true only when both the stored flag and the item's flag are true.
		/// Linked import data is deleted with the record update. The file is removed last, after
		/// the commit and thumbnail cleanup, so an exception in the database step leaves the file
		/// on disk.
		/// </summary>
		public void MakeShallow(IMedia media)
		{
			PLMedia plm = media as PLMedia;
			if (plm == null)
				return;

			// don't delete the file if it's a remote file
			string filePath = null;
			if (MediaUtil.IsLocalOrNetworkExistingFile(media))
				filePath = MediaUtil.GetFile(media);

			using (IPLTransaction tx = new PLTransaction(this.sessionFactory))
			{
				MediaData md = tx.Session.Get<MediaData>(plm.MediaData.Id);
				md.Uri = PLImporterUtil.MakeFakeMediaDataUri().ToString();
				md.Size = 0;
				md.ModificationDate = DateTime.Now;
				md.AddedDate = DateTime.Now;
				md.Deleted = false;
				md.AllowAutoDelete = md.AllowAutoDelete ? media.AllowAutoDelete : false;
				if (md.ImportData != null)
				{
					tx.Session.Delete(md.ImportData);
					md.ImportData = null;
				}
				//Invalidate the transfer status of the item.
				media.Status = MediaStatus.None;
				plm.MediaData = md;

				tx.Session.SaveOrUpdate(md);
				tx.Commit();
			}

			MetadataGenerator.Instance.InvalidateThumbnailCache(plm);

			// Remove from thumbnail access
			MediaThumbnailAccess thumbAccess = new MediaThumbnailAccess(sessionFactory);
			thumbAccess.Delete(plm.MediaData);

			DeleteFile(filePath);
		}

		/// <summary>
		/// Tries up to three times, sleeping 250 ms after each failure, and clears the read-only
		/// attribute first because File.Delete refuses read-only files. After the third failure it
		/// stops without throwing; a missing file or an empty path returns immediately.
		/// </summary>
		private void DeleteFile(string file)
		{
			if (string.IsNullOrEmpty(file) || !File.Exists(file))
				return;

			bool deleted = false;
			for (int i = 0; !deleted && i < 3; i++)
			{
				try
				{
					FileInfo fileInfo = new FileInfo(file);
					if (fileInfo.IsReadOnly)
					{
						fileInfo.IsReadOnly = false;
					}

					File.Delete(file);
					deleted = true;
				}
				catch (Exception e)
				{
					//log exception and retry, as error may be transient
					ErrorLog.Default.WriteError(e, "Deleting file. Try #" + i);
					Thread.Sleep(250);
				}
			}
		}

		/// <summary>
		/// Writes the new Uri to the database, moves the file, then queues metadata work with
		/// thumbnail invalidation.
		/// </summary>
		internal void UpdateUri(PLMedia media, Uri toLocation, Uri fromLocation)
		{
			PLImporterUtil.UpdateUri(this.sessionFactory, media.MediaData, toLocation, fromLocation);
			File.Move(fromLocation.LocalPath, toLocation.LocalPath);
			AddMetadataGeneratorWork(media, invalidateThumbnailCache: true);
		}

		/// <summary>
		/// Casts to PLPlaylist, so any other IPlaylist throws InvalidCastException.
		/// </summary>
		public void UpdatePlaylist(IPlaylist playlist)
		{
			((PLPlaylist)playlist).Save();
		}

		/// <summary>
		/// Returns an existing library item when CheckForExisting finds one. Otherwise the source
		/// is copied into the library folder for its type, registered as a file, and given the
		/// source's mutable metadata.
		/// </summary>
		public IMedia Insert(IMedia source, string name, ProgressDelegate progress)
		{
			IMedia media = this.CheckForExisting(source, name);
			if (media != null)
				return media;

			string filePath = this.CopyMedia(source, name, progress);
			media = this.AddFile(filePath, source, null);

			Utilities.CopyMutableMetadata(source, media);
			return media;
		}

		/// <summary>
		/// Two lookups. First, a file already at the target path with the same byte size is matched
		/// by its Uri. Then, for audio, the data layer is searched by artist, album and title,
		/// where an unknown album or one named "music" in any case counts as empty.
		/// </summary>
		private IMedia CheckForExisting(IMedia media, string name)
		{
			IMedia existingMedia = null;
			string filePath = this.GetInsertFilePath(media, name);
			if (File.Exists(filePath))
			{
				FileInfo fileInfo = new FileInfo(filePath);
				if (fileInfo.Length == (long)media.Size)
				{
					// This only works if there is no resolution loss when writing to the database
					Uri fileUri = Solbenex.PersistentMediaLibrary.PLImporterUtil.MakeMediaDataUri(fileInfo.FullName);
					MediaData existingMediaData = this.mediaDataAccess.CheckForExisting<MediaData>(fileUri);
					if (existingMediaData != null)
					{
						existingMedia = new PLMedia(existingMediaData, this);
					}
				}
			}

			if (existingMedia == null && media.Type == MediaType.Audio)
			{
				IMetadata metadata = media.Metadata;
				string album = AlbumUtility.IsUnknownValue(metadata.Album) ? string.Empty : metadata.Album;
				if (album.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("music"))
					album = string.Empty;
				MediaData existingMediaData = this.mediaDataAccess.CheckForExisting<MediaData>(metadata.Artist, album, metadata.Title);
				if (existingMediaData != null)
				{
					existingMedia = new PLMedia(existingMediaData, this);
				}

				// Interop with Genesis. Image may have been copied to incorrect Artist\\Album localtion on device, so check
				// for a match on only Artist and Album
				if (existingMedia == null && metadata.Title == name)
				{
					existingMediaData = mediaDataAccess.CheckForExisting<MediaData>(metadata.Artist, album, string.Empty);
					if (existingMediaData != null)
					{
						existingMedia = new PLMedia(existingMediaData, this);
					}
				}
			}
			return existingMedia;
		}

		/// <summary>
		/// Target path is the type's insert folder plus the name made into a valid file name.
		/// </summary>
		private string GetInsertFilePath(IMedia mediaToCopy, string name)
		{
			string folderPath = GetInsertFolderPath(mediaToCopy);
			folderPath = Path.Combine(folderPath, PathUtility.MakeValidFileName(name));
			return folderPath;
		}

		/// <summary>
		/// Audio goes under the music root, then Artist, then Album, skipping either when empty.
		/// Video and images go under their root, then the creation year, then the month name in the
		/// current culture. A year of 1980 or earlier, such as an unset DateTime's year 1, skips
		/// the year and month folders. Any other type throws UnsupportedMediaType.
		/// </summary>
		private string GetInsertFolderPath(IMedia mediaToCopy)
		{
			string folderPath;
			switch (mediaToCopy.Type)
			{
				case MediaType.Audio:
					folderPath = createInfo.MusicPath;
					IMetadata metadata = mediaToCopy.Metadata;
					if (!string.IsNullOrEmpty(metadata.Artist))
					{
						folderPath = Path.Combine(folderPath, PathUtility.MakeValidFileName(metadata.Artist));
					}
					if (!string.IsNullOrEmpty(metadata.Album))
					{
						folderPath = Path.Combine(folderPath, PathUtility.MakeValidFileName(metadata.Album));
					}
					break;

				case MediaType.Video:
					folderPath = createInfo.VideosPath;
					DateTime creationDate = mediaToCopy.CreationDate;
					if (creationDate.Year > 1980)
					{
						folderPath = Path.Combine(folderPath, creationDate.Year.ToString());
						folderPath = Path.Combine(folderPath,
							System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(creationDate.Month));
					}
					break;

				case MediaType.Image:
					folderPath = createInfo.ImagesPath;
					DateTime capturedDate = mediaToCopy.CreationDate;
					if (capturedDate.Year > 1980)
					{
						folderPath = Path.Combine(folderPath, capturedDate.Year.ToString());
						folderPath = Path.Combine(folderPath,
							System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(capturedDate.Month));
					}
					break;

				default:
					throw new UnsupportedMediaType();
			}
			return PathUtility.MakeValidFolderPath(folderPath, "");
		}

		private string CopyMedia(IMedia media, string name, ProgressDelegate progress)
		{
			string folderPath = GetInsertFolderPath(media);
			return CopyMediaToFolder(media, name, folderPath, progress);
		}

		/// <summary>
		/// Creates the folder if needed, then looks for a free name: the plain name first, then
		/// "name 1.ext" up to "name 99.ext"; for example "song.mp3" then "song 1.mp3". If all
		/// hundred exist, FileExistsException is thrown. On UnauthorizedAccessException the
		/// folder's security descriptor is logged before rethrowing.
		/// </summary>
		private static string CopyMediaToFolder(IMedia media, string name, string folderPath, ProgressDelegate progress)
		{
			folderPath = PathUtility.MakeValidFolderPath(folderPath, "");
			Directory.CreateDirectory(folderPath);
			string fileName = PathUtility.MakeValidFileName(name);

			//find unused file name
			string filePath = string.Empty;
			const int maxNumberOfRenames = 100;
			for (int fileNameIndex = 0; fileNameIndex < maxNumberOfRenames; ++fileNameIndex)
			{
				string normalFilename = fileName;

				if (fileNameIndex > 0)
					normalFilename = Path.GetFileNameWithoutExtension(fileName) + " " + fileNameIndex + Path.GetExtension(fileName);

				filePath = Path.Combine(folderPath, normalFilename);

				if (!File.Exists(filePath))
					break;
			}

			if (File.Exists(filePath))
				throw new FileExistsException();

			try
			{
				using (FileStream writeStream = new FileStream(filePath, FileMode.Create))
				using (Stream readStream = media.OpenRead())
					StreamUtility.CopyStream(readStream, writeStream, (long)media.Size, progress);
			}
			catch (UnauthorizedAccessException)
			{
				System.Security.AccessControl.DirectorySecurity sec = System.IO.Directory.GetAccessControl(folderPath);
				ErrorLog.Default.WriteError(string.Format("UnauthorizedAccessException while creating FileStream for '{0}'!\nSecurityDescriptor of folder '{1}':\n{2}", filePath, folderPath, sec.GetSecurityDescriptorSddlForm(System.Security.AccessControl.AccessControlSections.All)));
				throw;
			}

			return filePath;
		}

		/// <summary>
		/// The repository offers no direct inserts or transcoding: CanInsert and RequiresTranscode
		/// return false and the profile is null.
		/// </summary>
		public bool CanInsert(MediaType type)
		{
			return false;
		}

		public bool RequiresTranscode(IMedia media)
		{
			return false;
		}

		public Profile GetTranscodeProfile(IMedia media)
		{
			return null;
		}

		/// <summary>
		/// The batch delete is done entirely by Utilities.BatchDeleteMedia.
		/// </summary>
		public IList<IMedia> Delete(IList<IMedia> mediaList, DeleteMediaProgress progress)
		{
			return Utilities.BatchDeleteMedia(mediaList, progress);
		}

		/// <summary>
		/// Fixed capability answers: auto sync allowed, no sync lock needed or provided, and
		/// Refresh always succeeds without doing work.
		/// </summary>
		public bool CanAutoSync() { return true; }

		public bool SyncLockIsRequiredToReadDatabaseFile() { return false; }

		public IDisposable AcquireSyncLock() { return null; }

		public bool Refresh() { return true; }

		/// <summary>
		/// Removes the record, then the file at the path computed from the in-memory record, then
		/// its album, which is deleted only if no longer in use.
		/// </summary>
		internal void Delete(MediaData mediaData)
		{
			mediaDataAccess.Delete(mediaData, DeleteOption.DeleteMedia);
			string fileName = PLMedia.GetFilePath(mediaData);
			DeleteFile(fileName);
			Delete(mediaData.AlbumData);
		}

		/// <summary>
		/// UpdatePLMetadata may return an album the item no longer points to. The item is saved
		/// first so, when the album's use is checked, this row no longer refers to it. Metadata
		/// work is queued without invalidating the thumbnail.
		/// </summary>
		public void Update(IMedia media, bool metadataUpdated)
		{
			PLMedia plMedia = media as PLMedia;
			if (plMedia == null)
				return;

			IAlbumData unreferencedAlbum = null;
			if (metadataUpdated)
				unreferencedAlbum = plMedia.UpdatePLMetadata();

			mediaDataAccess.SaveOrUpdate(plMedia.MediaData);

			if (metadataUpdated && unreferencedAlbum != null)
				Delete(new PLAlbum(unreferencedAlbum, this));

			AddMetadataGeneratorWork(plMedia, false);
		}

		/// <summary>
		/// Albums released by several items are gathered once each, keyed by AlbumId. Saving goes
		/// through UpdateAndFixAlbumArtist; unlike the single-item Update, no metadata generator
		/// work is queued.
		/// </summary>
		public void Update(ICollection<IMedia> mediaList, bool metadataUpdated)
		{
			ICollection<MediaData> mediaDataList = new List<MediaData>(mediaList.Count);
			IDictionary<string, IAlbumData> unreferencedAlbums = new Dictionary<string, IAlbumData>();

			foreach (IMedia medium in mediaList)
			{
				PLMedia plMedia = medium as PLMedia;
				if (plMedia == null)
					continue;

				if (metadataUpdated)
				{
					IAlbumData unreferencedAlbum = plMedia.UpdatePLMetadata();
					if (unreferencedAlbum != null)
						unreferencedAlbums[unreferencedAlbum.AlbumId] = unreferencedAlbum;
				}
				mediaDataList.Add(plMedia.MediaData);
			}

			this.albumDataAccess.UpdateAndFixAlbumArtist(mediaDataList);

			if (metadataUpdated && unreferencedAlbums.Count > 0)
				Delete(unreferencedAlbums.Values);
		}

		/// <summary>
		/// Non-library items are ignored. Album cleanup runs only for DeleteMedia and only for
		/// audio records with an album, each album once. An album still used by other media stays,
		/// because the album delete removes only obsolete albums.
		/// </summary>
		public void Delete(ICollection<IMedia> mediaToDelete, DeleteOption deleteOption, PLProgress plProgress)
		{
			IList<MediaData> mediaDataToDelete = new List<MediaData>(mediaToDelete.Count);
			foreach (IMedia media in mediaToDelete)
			{
				if (media is PLMedia)
					mediaDataToDelete.Add(((PLMedia)media).MediaData);
			}

			this.mediaDataAccess.Delete(mediaDataToDelete, deleteOption, plProgress);

			if (deleteOption != DeleteOption.DeleteMedia)
				return;

			IDictionary<string, IAlbumData> unreferencedAlbums = new Dictionary<string, IAlbumData>();
			foreach (MediaData mediaData in mediaDataToDelete)
			{
				if (mediaData.Type != MediaType.Audio || mediaData.AlbumData == null)
					continue;

				unreferencedAlbums[mediaData.AlbumData.AlbumId] = mediaData.AlbumData;
			}

			Delete(unreferencedAlbums.Values);
		}

		/// <summary>
		/// Saves the new roots under the lock. Only when something changed and a watcher exists,
		/// meaning the watchers have been started, a background thread named ImportNewRoot rescans
		/// every given root, not just the changed ones, and re-points the watcher. The rescan
		/// passes fresh dictionaries and null collections, so it feeds no cleanup. When no watcher
		/// exists, the paths are saved and nothing is scanned.
		/// </summary>
		public void ChangeRootDirectory(ICollection<RootDirectoryInfo> rootDirectoryInfos)
		{
			lock (this)
			{
				if (this.SaveRootPaths(rootDirectoryInfos) && this.watcher != null)
				{
					ThreadStart start = delegate()
					{
						foreach (RootDirectoryInfo rootInfo in rootDirectoryInfos)
						{
							try
							{
								ImportFileSystemDirectory(rootInfo.Path,
									rootInfo.MediaType,
									new Dictionary<string, MediaData>(),
									null,
									null);
								this.watcher.SetDirectory(rootInfo.MediaType, rootInfo.Path);
							}
							catch (Exception e)
							{
								ErrorLog.Default.WriteError(e, "Failed to import or watch " + rootInfo.Path);
							}
						}
					};

					Thread thread = new Thread(start);
					thread.IsBackground = true;
					thread.Name = "ImportNewRoot";
					thread.Start();
				}
			}
		}

		/// <summary>
		/// Paths are compared case-insensitively, so a change of letter case alone is not a change.
		/// An unsupported media type throws ArgumentOutOfRangeException after earlier entries have
		/// already been written to createInfo.
		/// </summary>
		private bool SaveRootPaths(IEnumerable<RootDirectoryInfo> rootDirectoryInfos)
		{
			bool anyChange = false;

			foreach (RootDirectoryInfo rootDirectoryInfo in rootDirectoryInfos)
			{
				string folderPath = rootDirectoryInfo.Path;
				switch (rootDirectoryInfo.MediaType)
				{
					case MediaType.Video:
						if (!string.Equals(this.createInfo.VideosPath, folderPath, StringComparison.OrdinalIgnoreCase))
						{
							this.createInfo.VideosPath = folderPath;
							anyChange = true;
						}
						break;

					case MediaType.Audio:
						if (!string.Equals(this.createInfo.MusicPath, folderPath, StringComparison.OrdinalIgnoreCase))
						{
							this.createInfo.MusicPath = folderPath;
							anyChange = true;
						}
						break;

					case MediaType.Image:
						if (!string.Equals(this.createInfo.ImagesPath, folderPath, StringComparison.OrdinalIgnoreCase))
						{
							this.createInfo.ImagesPath = folderPath;
							anyChange = true;
						}
						break;

					default:
						throw new ArgumentOutOfRangeException("rootDirectoryInfos");
				}
			}

			return anyChange;
		}

		#region Disposable Implementation

		/// <summary>
		/// Disposes the shared metadata generator first, whatever the value of disposing. Under the
		/// lock it then disposes the watcher and waits up to five seconds for an update thread
		/// before aborting it.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			MetadataGenerator.Instance.Dispose();

			lock (this)
			{
				if (this.watcher != null)
				{
					this.watcher.Dispose();
					this.watcher = null;
				}

				if (updateDatabaseThread != null)
				{
					// allow it to finish. Wait up to 5 seconds.
					if (!this.updateDatabaseThread.Join(5000))
					{
						// took too long. Abort.
						this.updateDatabaseThread.Abort();
						// Logged only after the abort, when the join timed out.
						ErrorLog.Default.WriteMessage("Unable to join with UpdateDatabaseThread");
					}
				}
			}
		}

		#endregion

		/// <summary>
		/// Like Media, it wraps records as plain PLMedia on enumeration after the whole list of
		/// that type is loaded.
		/// </summary>
		public IEnumerable<IMedia> GetMediaByType(MediaType mediaType)
		{
			IList<MediaData> mediaList = this.mediaDataAccess.GetByType<MediaData>(mediaType);

			return new Enumerable<IMedia>(new FactoryEnumerator<IMedia, MediaData>(mediaList.GetEnumerator(),
				mediaData => new PLMedia(mediaData, this)));
		}

		/// <summary>
		/// The id must parse as an int, or int.Parse throws; missing and soft-deleted records both
		/// give null.
		/// </summary>
		public IMedia GetMedia(string id)
		{
			IMedia media = null;
			int intId = int.Parse(id);

			MediaData mediaData = this.mediaDataAccess.GetById<MediaData>(intId);
			if (mediaData != null && !mediaData.Deleted)
			{
				media = new PLMedia(mediaData, this);
			}
			return media;
		}

		/// <summary>
		/// A new subscription with feed data gets its thumbnail generated at once, on the calling
		/// thread; an existing one, or a call with no data, skips that step. The subscription
		/// status is returned either way.
		/// </summary>
		public SubscriptionStatus Subscribe(Uri podcastUri)
		{
			IPodcastData podcastData;
			SubscriptionStatus subscribeResult = subscriptionManager.Subscribe(podcastUri, out podcastData);
			if (podcastData != null && subscribeResult != SubscriptionStatus.AlreadySubscribed)
			{
				PLPodcast plPodcast = new PLPodcast(podcastData, sessionFactory, this);
				PodcastGeneratorWork podcastGenWork = MetadataGenerator.Instance.MakePodcastThumbnailWork(plPodcast);
				podcastGenWork.GenerateThumbnail(null);
			}
			return subscribeResult;
		}

		/// <summary>
		/// Casts to PLPodcast, so any other IPodcast throws InvalidCastException.
		/// </summary>
		public void Subscribe(IPodcast podcast)
		{
			PLPodcast plPodcast = (PLPodcast)podcast;
			subscriptionManager.Subscribe(plPodcast.PodcastData);
		}

		/// <summary>
		/// Returns null when the subscription manager yields no feed data.
		/// </summary>
		public IPodcast GetSubscriptionPreview(Uri feedUri)
		{
			IPodcastData podcastData = subscriptionManager.GetSubscriptionPreview(feedUri);
			PLPodcast plPodcast = null;
			if (podcastData != null)
			{
				plPodcast = new PLPodcast(podcastData, sessionFactory, this);
			}
			return plPodcast;
		}

		/// <summary>
		/// Returns false for anything that is not a PLPodcast without asking the subscription
		/// manager.
		/// </summary>
		public bool Unsubscribe(IPodcast podcast, bool deleteEpisodeFiles)
		{
			PLPodcast plPodcast = podcast as PLPodcast;
			return (plPodcast != null && subscriptionManager.Unsubscribe(plPodcast.PodcastData, deleteEpisodeFiles));
		}

		/// <summary>
		/// downloadLatest picks the updater that fetches episodes; otherwise only preferences are
		/// updated. The podcast drives the updater through AcceptUpdate, and success is the inverse
		/// of its UpdateFailed flag.
		/// </summary>
		public bool UpdateSubscription(IPodcast podcast, bool downloadLatest)
		{
			SubscriptionUpdaterBase subscriptionUpdater = null;
			if (downloadLatest)
				subscriptionUpdater = new SubscriptionUpdater(sessionFactory);
			else
				subscriptionUpdater = new SubscriptionPreferencesUpdater(sessionFactory);

			podcast.AcceptUpdate(subscriptionUpdater);
			return !subscriptionUpdater.UpdateFailed;
		}

		/// <summary>
		/// Returns the episode only while it is not soft-deleted.
		/// </summary>
		public IPodcastMedia GetEpisodeByMediaId(int id)
		{
			PodcastEpisode episodeData = mediaDataAccess.GetById<PodcastEpisode>(id);
			if (!episodeData.Deleted)
			{
				return new PLPodcastMedia(episodeData, this);
			}
			return null;
		}

		/// <summary>
		/// The subscription whose feed the episode came from; null for media that is not a library
		/// episode or belongs to no subscription.
		/// </summary>
		public IPodcast GetSubscriptionByEpisode(IPodcastMedia episode)
		{
			PLMedia plMedia = episode as PLMedia;
			if (plMedia == null)
				return null;
			// A negative id means the media belongs to no subscription. The subscription itself is
			// stored as playlist data, so it is loaded through playlistDataAccess and must also be
			// IPodcastData.
			int podcastId = subscriptionManager.GetSubscriptionIdByMediaId(plMedia.MediaData.Id);
			if (podcastId < 0)
				return null;
			IPodcastData podcastData = playlistDataAccess.GetById(podcastId) as IPodcastData;
			if (podcastData == null)
				return null;
			return new PLPodcast(podcastData, sessionFactory, this);
		}

		/// <summary>
		/// Casts to PLPlaylist; a database id above zero counts as saved.
		/// </summary>
		public bool IsPersisted(IPlaylist playlist)
		{
			PLPlaylist pl = (PLPlaylist)playlist;
			return pl.PlaylistData.Id > 0;
		}

		/// <summary>
		/// Work is queued only when metadata is missing, reports none, or has no audio encoding, so
		/// media with complete metadata are left alone even when invalidation is requested. A
		/// record with a fake Uri has no file to read, so it only gets its thumbnail cache cleared,
		/// and only if requested.
		/// </summary>
		internal static void AddMetadataGeneratorWork(PLMedia plMedia, bool invalidateThumbnailCache)
		{
			MediaData mediaData = plMedia.MediaData;
			if (mediaData.Metadata == null ||
				!mediaData.Metadata.HasMetadata ||
				mediaData.Metadata.AudioEncoding == AudioEncoding.None)
			{
				if (PLImporterUtil.HasFakeUri(mediaData))
				{
					if (invalidateThumbnailCache)
						MetadataGenerator.Instance.InvalidateThumbnailCache(plMedia);
				}
				else
					MetadataGenerator.Instance.AddWork(plMedia, invalidateThumbnailCache);
			}
		}

		/// <summary>
		/// Announces every stored import record to the change listener during loading.
		/// </summary>
		private void LoadExistingImportInfo()
		{
			using (var logger = new TimeLogger("LoadExistingImportInfo"))
			{
				this.SetLoadingState(LoadingState.Loading, Properties.Resources.ImportInfoLoadingStatus, -1);

				IList<ImportData> importDataList = this.importDataAccess.GetAll();
				foreach (ImportData importData in importDataList)
				{
					this.changeListener.CreatedImportInfo(new PLImportInfo(importData, this));
				}
			}
		}

		/// <summary>
		/// Loads all non-deleted records and announces each one, building three lookups: by Uri,
		/// protected media by ApplicationId, and albums by AlbumId; for duplicate keys the last
		/// record wins.
		/// </summary>
		private void LoadExistingMedia(out IDictionary<string, MediaData> allMedia, out IDictionary<string, MediaData> protectedMedia, out IDictionary<string, IAlbumData> allAlbums)
		{
			using (var logger = new TimeLogger("LoadExistingMedia - all"))
			{
				this.SetLoadingState(LoadingState.Loading, Properties.Resources.MediaLoadingStatus, -1);

				// This might be a long list - would be more efficient to iterate through a cursor
				IList<MediaData> mediaList;
				using (new TimeLogger("GetAll media)"))
				{
					mediaList = this.mediaDataAccess.GetAllNotDeleted<MediaData>();
				}
				allMedia = new Dictionary<string, MediaData>(mediaList.Count);
				protectedMedia = new Dictionary<string, MediaData>();
				allAlbums = new Dictionary<string, IAlbumData>();

				using (new TimeLogger("Notify all media)"))
				{
					// total is a long so 100 * processed cannot overflow before dividing. A report
					// and a shutdown check happen only when the whole percent changes; for
					// example, with 250 records the percent first becomes 1 at processed 3 (300 /
					// 250). An empty list never enters the loop, so there is no division by zero.
					long total = mediaList.Count;
					int processed = 0;
					int percent = -1;
					foreach (MediaData mediaData in mediaList)
					{
						int newPercent = Convert.ToInt32((100 * processed) / total);
						if (newPercent != percent)
						{
							if (CommonFunctions.AppShutdown)
								throw new AppShutdownException();
							this.SetLoadingState(LoadingState.Loading, Properties.Resources.MediaLoadingStatus, newPercent);
							percent = newPercent;
						}

						this.changeListener.CreatedMedia(this.MakeMedia(mediaData));

						allMedia[mediaData.Uri] = mediaData;
						if (mediaData.Protected && !string.IsNullOrEmpty(mediaData.ApplicationId))
							protectedMedia[mediaData.ApplicationId] = mediaData;

						if (mediaData.AlbumData != null)
							allAlbums[mediaData.AlbumData.AlbumId] = mediaData.AlbumData;

						processed++;
					}
				}
			}
		}

		/// <summary>
		/// Uses MakePlaylist, so subscriptions are announced as podcasts rather than plain
		/// playlists.
		/// </summary>
		private void LoadExistingPlaylists()
		{
			using (new TimeLogger("LoadExistingPlaylists"))
			{
				this.SetLoadingState(LoadingState.Loading, "Playlists", -1);
				IList<PlaylistData> plList = this.playlistDataAccess.GetAll();
				foreach (PlaylistData playlistData in plList)
				{
					this.changeListener.CreatedPlaylist(this.MakePlaylist(playlistData));
				}
			}
		}

		/// <summary>
		/// A subscription's data gives a podcast, any other playlist data a plain playlist.
		/// </summary>
		private IPlaylist MakePlaylist(PlaylistData playlistData)
		{
			// Subscriptions are stored as playlist rows, so the concrete type decides which
			// wrapper is returned.
			IPodcastData podcastData = playlistData as IPodcastData;
			if (podcastData != null)
				return new PLPodcast(podcastData, sessionFactory, this);
			return new PLPlaylist(playlistData, this.playlistDataAccess, this.playlistThumbnailAccess, this);
		}

		/// <summary>
		/// Podcast episodes get the episode wrapper; every other record becomes a plain PLMedia.
		/// </summary>
		private PLMedia MakeMedia(MediaData mediaData)
		{
			if (mediaData is PodcastEpisode)
				return new PLPodcastMedia(mediaData as PodcastEpisode, this);
			else
				return new PLMedia(mediaData, this);
		}


		#region IPostInsertEventListener Members

		/// <summary>
		/// Called for every insert made through the factory, including rows the importers add
		/// during UpdateDatabase. Throwing on shutdown from inside NHibernate's flush unwinds
		/// whatever import or write caused it. Media inserted already marked deleted are not
		/// announced, and new media with incomplete metadata are queued for generation.
		/// </summary>
		public void OnPostInsert(NHibernate.Event.PostInsertEvent @event)
		{
			if (dbUpgradeInProgress)
				return;

			if (CommonFunctions.AppShutdown)
				throw new AppShutdownException();

			if (@event.Entity is MediaData)
			{
				MediaData mediaData = @event.Entity as MediaData;
				if (!mediaData.Deleted)
				{
					PLMedia plMedia = this.MakeMedia(mediaData);
					AddMetadataGeneratorWork(plMedia, true);
					this.changeListener.CreatedMedia(plMedia);
				}
			}
			else if (@event.Entity is AlbumData)
			{
				this.changeListener.CreatedAlbum(new PLAlbum(@event.Entity as IAlbumData, this));
			}
			else if (@event.Entity is PlaylistData)
			{
				this.changeListener.CreatedPlaylist(this.MakePlaylist(@event.Entity as PlaylistData));
			}
			else if (@event.Entity is ImportData)
			{
				this.changeListener.CreatedImportInfo(new PLImportInfo(@event.Entity as ImportData, this));
			}
		}

		#endregion

		#region IPostUpdateEventListener Members

		/// <summary>
		/// A soft delete arrives as an update with Deleted set, so it is announced as DeletedMedia
		/// rather than UpdatedMedia. The generator is told about the change in both cases. Album
		/// updates are not announced.
		/// </summary>
		public void OnPostUpdate(NHibernate.Event.PostUpdateEvent @event)
		{
			if (dbUpgradeInProgress)
				return;

			if (CommonFunctions.AppShutdown)
				throw new AppShutdownException();

			if (@event.Entity is MediaData)
			{
				MediaData mediaData = @event.Entity as MediaData;
				IMedia media = this.MakeMedia(mediaData);
				if (mediaData.Deleted)
					this.changeListener.DeletedMedia(media);
				else
					this.changeListener.UpdatedMedia(media);
				MetadataGenerator.Instance.UpdateMedia(media);
			}
			else if (@event.Entity is PlaylistData)
			{
				this.changeListener.UpdatedPlaylist(this.MakePlaylist(@event.Entity as PlaylistData));
			}
			else if (@event.Entity is ImportData)
			{
				this.changeListener.UpdatedImportInfo(new PLImportInfo(@event.Entity as ImportData, this));
			}
		}

		#endregion

		#region IPostDeleteEventListener Members

		/// <summary>
		/// A media row already flagged Deleted is not announced again here; when the flag was set
		/// through an update, OnPostUpdate already reported it. Physical deletes of live rows are
		/// announced and removed from the generator.
		/// </summary>
		public void OnPostDelete(NHibernate.Event.PostDeleteEvent @event)
		{
			if (dbUpgradeInProgress)
				return;

			if (CommonFunctions.AppShutdown)
				throw new AppShutdownException();

			if (@event.Entity is MediaData)
			{
				MediaData mediaData = @event.Entity as MediaData;
				if (!mediaData.Deleted)
				{
					IMedia media = this.MakeMedia(mediaData);
					this.changeListener.DeletedMedia(media);
					MetadataGenerator.Instance.DeleteMedia(media);
				}
			}
			else if (@event.Entity is AlbumData)
			{
				this.changeListener.DeletedAlbum(new PLAlbum(@event.Entity as IAlbumData, this));
			}
			else if (@event.Entity is PlaylistData)
			{
				this.changeListener.DeletedPlaylist(this.MakePlaylist(@event.Entity as PlaylistData));
			}
			else if (@event.Entity is ImportData)
			{
				this.changeListener.DeletedImportInfo(new PLImportInfo(@event.Entity as ImportData, this));
			}
		}

		/// <summary>
		/// The async callbacks run the synchronous handlers on the calling thread and return a
		/// completed task; the cancellation token is not consulted.
		/// </summary>
		public System.Threading.Tasks.Task OnPostInsertAsync(NHibernate.Event.PostInsertEvent @event, CancellationToken cancellationToken)
		{
			OnPostInsert(@event);
			return System.Threading.Tasks.Task.CompletedTask;
		}

		public System.Threading.Tasks.Task OnPostUpdateAsync(NHibernate.Event.PostUpdateEvent @event, CancellationToken cancellationToken)
		{
			OnPostUpdate(@event);
			return System.Threading.Tasks.Task.CompletedTask;
		}

		public System.Threading.Tasks.Task OnPostDeleteAsync(NHibernate.Event.PostDeleteEvent @event, CancellationToken cancellationToken)
		{
			OnPostDelete(@event);
			return System.Threading.Tasks.Task.CompletedTask;
		}

		#endregion

		/// <summary>
		/// Returns null when no album has that AlbumId.
		/// </summary>
		public IAlbum GetAlbum(string albumId)
		{
			IAlbumData albumData = albumDataAccess.GetByAlbumId(albumId);
			if (albumData == null)
				return null;
			return new PLAlbum(albumData, this);
		}

		public IList<IAlbum> GetAlbums()
		{
			return
				albumDataAccess.GetAll().Select<IAlbumData, IAlbum>(albumData => new PLAlbum(albumData, this)).ToList();
		}

		/// <summary>
		/// The album list is read when the method is called, but wrapping and sorting by Name
		/// happen only as the result is enumerated. These wrappers are built with a null
		/// repository.
		/// </summary>
		public IEnumerable<IAlbum> GetAlbumsWithoutMedia()
		{
			return
				albumDataAccess.GetAllWithoutMedia()
					.Select(albumData => (IAlbum)new PLAlbum(albumData, null))
					.OrderBy(albumData => albumData.Name);
		}

		/// <summary>
		/// Merge attaches the caller's album state to this session and returns the managed copy,
		/// which is what gets saved. The album and each of its media receive the same normalized
		/// timestamp and are committed in one transaction.
		/// </summary>
		public void Update(IAlbum album)
		{
			PLAlbum plAlbum = album as PLAlbum;
			using (IPLTransaction tx = new PLTransaction(this.sessionFactory))
			{
				DateTime now = DateTimeUtility.NormalizeResolution(DateTime.Now);
				AlbumData albumData = tx.Session.Merge((AlbumData)plAlbum.AlbumData);
				albumData.ModificationDate = now;
				this.albumDataAccess.SaveOrUpdate(albumData, tx);
				IList<MediaData> mediaList = this.mediaDataAccess.GetByAlbum(albumData, tx.Session);
				if (mediaList != null)
				{
					foreach (MediaData media in mediaList)
					{
						media.MetadataModificationDate = now;
					}
					this.mediaDataAccess.Update(mediaList, tx);
				}
				tx.Commit();
			}
		}

		public bool IsArtworkSyncEnabled { get { return false; } }

		public bool HasEncryptedArtwork { get { throw new NotSupportedException(); } }

		/// <summary>
		/// Wraps the transactional overload in its own transaction and commits before returning.
		/// </summary>
		internal IAlbumData CreateAlbumData(string albumName, string artist, int trackCount)
		{
			using (IPLTransaction tx = new PLTransaction(this.sessionFactory))
			{
				IAlbumData albumData = this.CreateAlbumData(albumName, artist, trackCount, tx);
				tx.Commit();
				return albumData;
			}
		}

		/// <summary>
		/// The AlbumId is computed from name, artist and track count. If an album with that id
		/// already exists in the session, it is returned instead of saving a duplicate.
		/// </summary>
		internal IAlbumData CreateAlbumData(string albumName, string artist, int trackCount, IPLTransaction tx)
		{
			IAlbumData albumData = PLImporterUtil.CreateAlbumData(albumName, artist, trackCount);
			IAlbumData existingAlbumData = this.albumDataAccess.GetByAlbumId(albumData.AlbumId, tx.Session);
			if (existingAlbumData != null)
				return existingAlbumData;
			this.albumDataAccess.SaveOrUpdate(albumData, tx);
			return albumData;
		}

		/// <summary>
		/// The typed foreach casts each album to PLAlbum, so any other IAlbum throws
		/// InvalidCastException.
		/// </summary>
		private void Delete(ICollection<IAlbum> albums)
		{
			ICollection<IAlbumData> albumDataList = new List<IAlbumData>();
			foreach (PLAlbum album in albums)
			{
				albumDataList.Add(album.AlbumData);
			}
			this.Delete(albumDataList);
		}

		public void Delete(IAlbum album)
		{
			PLAlbum plAlbum = album as PLAlbum;
			this.Delete(plAlbum.AlbumData);
		}

		/// <summary>
		/// Artwork is removed only when the data layer reports that it actually deleted the album,
		/// i.e. the album was obsolete; a null album is ignored.
		/// </summary>
		private void Delete(IAlbumData albumData)
		{
			if (albumData == null)
				return;
			if (albumDataAccess.DeleteIfObsolete(albumData))
				ArtworkFileStore.Instance.RemoveArtwork(albumData);
		}

		/// <summary>
		/// Artwork is removed only for the albums DeleteIfObsolete returns; a null or empty
		/// collection returns at once.
		/// </summary>
		private void Delete(ICollection<IAlbumData> albums)
		{
			if (albums == null || albums.Count == 0)
				return;

			ICollection<IAlbumData> deletedAlbums = albumDataAccess.DeleteIfObsolete(albums);
			foreach (IAlbumData album in deletedAlbums)
			{
				ArtworkFileStore.Instance.RemoveArtwork(album);
			}
		}

		/// <summary>
		/// The body is empty: the name is ignored and the stream is neither read nor closed.
		/// </summary>
		public void Insert(string name, Stream stream)
		{
		}

		public bool HasSubscriptions()
		{
			return subscriptionManager.HasSubscriptions();
		}

		/// <summary>
		/// Turns the three database checks into flags; for example, DRM and music files with no
		/// video give DrmFound | MusicFound.
		/// </summary>
		public LibraryStatistics GetBasicAnalytics()
		{
			bool hasDrmFile, hasMusicFile, hasVideoFile;
			this.mediaDataAccess.GetBasicAnalytics(out hasDrmFile, out hasMusicFile, out hasVideoFile);
			LibraryStatistics stats = LibraryStatistics.None;
			if (hasDrmFile) stats |= LibraryStatistics.DrmFound;
			if (hasMusicFile) stats |= LibraryStatistics.MusicFound;
			if (hasVideoFile) stats |= LibraryStatistics.VideoFound;
			return stats;
		}
	}
}
