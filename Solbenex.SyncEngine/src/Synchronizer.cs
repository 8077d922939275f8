/*
 * Plans and runs a two-way media sync between a desktop repository and a device repository,
 * keeping a per-device SQLite sync database whose records pair desktop (Lhs) ids with device (Rhs)
 * ids. A Plan method first builds a SyncPlan inside a database query. It uses SyncPlanner for
 * catalog and playlist changes, then compares metadata dates and, on reverse sync, runs guided
 * playlist conflict resolution. Execute then applies that plan under the device sync lock, step by
 * step, filling a SyncResult with successes and errors and raising PhaseStarted and per-item task
 * events. Every insert, update or delete also updates the sync records, so the next plan can tell
 * what changed since this one. Static helpers look after the database files in the user's app data
 * folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using NHibernate;
using Solbenex.Components.Common;
using Solbenex.Repository;
using Solbenex.SyncEngine.Commands;

namespace Solbenex.SyncEngine
{
	/// <summary>
	/// The constructor opens or creates the sync database, so an instance can plan at once; Reset
	/// swaps that database for a fresh copy of the embedded template. The repositories and the
	/// desktop sync source are fixed per instance, and every plan method and Execute share the one
	/// database field.
	/// </summary>
	public class Synchronizer
	{
		/// <summary>
		/// Phases reported through PhaseStarted. Execute raises DesktopAdditions through
		/// FlushingDatabase in its own order, with device additions before device removals, and
		/// never raises Planning or DesktopRemovals.
		/// </summary>
		public enum SyncPhase
		{
			Planning,
			DesktopRemovals,
			DesktopAdditions,
			DesktopPlaylists,
			DeviceRemovals,
			DeviceAdditions,
			DevicePlaylists,
			Metadata,
			Exports,
			AnalyzingResults,
			FlushingDatabase,

			// Names the model and the views read for the phases above.
			Started = Planning,
			/// <summary>
			/// Each alias shares the integer value of its phase, so ImportMedia, CollectingMedia
			/// and DesktopAdditions are one value; a switch cannot list two of them as separate
			/// cases, and turning such a value into text may yield any of its names.
			/// </summary>
			ImportMedia = DesktopAdditions,
			CollectingMedia = DesktopAdditions,
			AddingMedia = DeviceAdditions,
			TransferringMedia = DeviceAdditions,
			RemoveMedia = DeviceRemovals,
			UpdatingMetadata = Metadata,
			ExportMedia = Exports,
			Committing = FlushingDatabase,
		}

		/// <summary>
		/// Signature of the per-item events: the kind of task and the media, playlist or podcast it
		/// concerns, which can be null when the lookup found nothing (for example a device playlist
		/// already gone before its deletion).
		/// </summary>
		public delegate void TaskStartedHandler<T>(SyncTask task, T element);
		/// <summary>
		/// As in SyncPhase, the trailing names reuse the first three values: UpdateMedia equals
		/// Modification, and Remove and RemoveMedia both equal Deletion.
		/// </summary>
		public enum SyncTask
		{
			Insertion,
			Modification,
			Deletion,

			// Names the views read for the tasks above.
			UpdateMedia = Modification,
			Remove = Deletion,
			RemoveMedia = Deletion,
		}

		/// <summary>
		/// Carries the very plan and result objects Execute is working on, so a handler sees the
		/// result as it is being filled in; both are null when the one-argument constructor is
		/// used.
		/// </summary>
		public class SyncPhaseEventArgs : EventArgs
		{
			public SyncPhase Phase { get; private set; }
			public SyncPlan Plan { get; private set; }
			public SyncResult Result { get; private set; }

			public SyncPhaseEventArgs (SyncPhase phase, SyncPlan plan, SyncResult result)
			{
				this.Result = result;
				this.Phase = phase;
				this.Plan = plan;
			}

			/// <summary>
			/// A phase raised before there is a plan or a result.
			/// </summary>
			public SyncPhaseEventArgs (SyncPhase phase) : this (phase, null, null)
			{
			}
		}

		/// <summary>
		/// Handed to ResolvePlaylistConflict handlers, which work through the analyzer's conflicts
		/// and may set CancelSync; ResolvePlaylistConflicts turns that flag into a CancelException
		/// once the handlers have returned.
		/// </summary>
		public class ResolveConflictsEventArgs : EventArgs
		{
			public ConflictAnalyzer ConflictAnalyzer { get; private set; }
			public bool CancelSync { get; set; }

			public ResolveConflictsEventArgs (ConflictAnalyzer analyzer)
			{
				this.ConflictAnalyzer = analyzer;
			}
		}

		/// <summary>
		/// Each event starts with an empty delegate, so it can be raised without a null check even
		/// when nobody has subscribed.
		/// </summary>
		public event EventHandler<SyncPhaseEventArgs> PhaseStarted = delegate { };
		public event TaskStartedHandler<IMedia> MediaTaskStarted = delegate { };
		public event TaskStartedHandler<IPlaylist> PlaylistTaskStarted = delegate { };
		public event TaskStartedHandler<IPlaylist> PodcastTaskStarted = delegate { };

		/// <summary>
		/// Raised only from ResolvePlaylistConflicts, which runs only during PlanSyncAndBackup with
		/// reverse sync and only when the analyzer reports conflicts.
		/// </summary>
		public event EventHandler<ResolveConflictsEventArgs> ResolvePlaylistConflict = delegate { };

		/// <summary>
		/// Suffixes that Utilities.GetDatabaseFilename appends to the per-device name, giving the
		/// sync database, the dumped plan and the dumped result side by side in the database
		/// folder.
		/// </summary>
		public const string SYNCDB_FILE_EXT = ".sync.sqlite3";
		public const string SYNCPLAN_FILE_EXT = ".sync_plan.xml";
		public const string SYNCRESULT_FILE_EXT = ".sync_result.xml";

		/// <summary>
		/// Name under which the exported podcast subscriptions file is inserted into the device
		/// repository.
		/// </summary>
		const string SUBSCRIPTION_EXPORT_FILE = "dt-subscriptions.opml";

		/// <summary>
		/// Not readonly because Reset disposes it and OpenDatabase assigns a new one; every
		/// planning and execution step reads and writes sync records through it.
		/// </summary>
		SyncDatabase database;
		readonly IMediaRepository desktopRepository;
		readonly IMediaRepository deviceRepository;
		/// <summary>
		/// Origin for eastward planning and for every device insert; ResolvePlaylistConflicts may
		/// subtract overridden elements from it.
		/// </summary>
		readonly ISyncSource desktopSyncSource;
		readonly string databaseFolderPath;

		/// <summary>
		/// When a flag is false, media of that type goes to the device through
		/// InsertMediaSansTranscode instead of InsertMedia; see IsTranscodeDisabled.
		/// </summary>
		readonly bool transcodeAudio;
		readonly bool transcodeVideo;

		/// <summary>
		/// Static, so it applies to every Synchronizer at once, and each constructor resets it from
		/// the error log's tracing flag. When true, plans and results are written next to the sync
		/// database.
		/// </summary>
		public static bool LogSyncPlan { get; set; }

		public Synchronizer (IMediaRepository desktopRepository, 
		                     IMediaRepository deviceRepository,
		                     ISyncSource desktopSyncSource, 
		                     string  databaseFolderPath,
		                     bool transcodeAudio,
		                     bool transcodeVideo)
		{
			this.desktopRepository = desktopRepository;
			this.deviceRepository = deviceRepository;
			this.desktopSyncSource = desktopSyncSource;
			this.databaseFolderPath = databaseFolderPath;
			this.transcodeAudio = transcodeAudio;
			this.transcodeVideo = transcodeVideo;

			LogSyncPlan = ErrorLog.Default.EnableTracing;

			// Opening here means a missing or unreadable database file is replaced from the
			// embedded template before any plan is made; a second failure to open propagates out
			// of the constructor.
			OpenDatabase ();
		}

		/// <summary>
		/// Plans a one-way desktop-to-device sync. Progress is split into three equal parts:
		/// CreateDeviceSyncSource, the device planner and the metadata pass. No conflict resolution
		/// happens here.
		/// </summary>
		public SyncPlan PlanSync (bool reverseSync, ProgressDelegate progress)
		{
			SyncPlan plan = new SyncPlan ();

			SubProgressFactory progressFactory = new SubProgressFactory (progress, 3);

			CreateDeviceSyncSource (false, false, false,
				reverseSync, progressFactory.Create ().OnProgress);

			database.Query (session => {

				// The eastward adapter is paired with the desktop source as origin and the device
				// repository as target; the westward one is used the other way round.
				SyncPlanner deviceSyncPlanner =
					new SyncPlanner (
						new PlannerDatabaseEastwardAdapter (database),
						desktopSyncSource,
						deviceRepository);

				plan.DevicePlan = deviceSyncPlanner.PlanSync (
					plan.DesktopPlan, 
					progressFactory.Create ().OnProgress);

				// Runs after catalog planning and walks every media sync record, adding
				// metadata-only changes toward whichever side is older.
				PlanMetadataModifications (plan, progressFactory.Create ().OnProgress);

				// HACK: this "early" determination is made in order to inform the conflict analyzer 
				//       about dirty playlists
				DetermineDirtyPlaylistsHack (plan);
			});

			DumpSyncPlan (plan);

			return plan;
		}

		/// <summary>
		/// Plans a two-way sync. Device media picked by the backup flags is planned westward onto
		/// the desktop first; then the desktop source is planned eastward onto the device, with
		/// that desktop plan as input. Progress has four equal parts: device source, backup
		/// planning, device planning and metadata; the conflict step uses a stationary
		/// sub-progress.
		/// </summary>
		public SyncPlan PlanSyncAndBackup (
			ProgressDelegate progress,
		    bool backupAudio,
		    bool backupImages,
		    bool backupVideo,
		    bool reverseSync)
		{
			SyncPlan plan = new SyncPlan ();

			SubProgressFactory progressFactory = new SubProgressFactory (progress, 4);

			// A filtered set of device media and, for reverse sync, device playlists; it is the
			// origin for the westward planner below.
			ISyncSource deviceSyncSource = CreateDeviceSyncSource (
				backupAudio, backupImages, backupVideo, reverseSync,
				progressFactory.Create ().OnProgress);

			database.Query (session => {

				SyncPlanner desktopSyncPlanner =
					new SyncPlanner (
						new PlannerDatabaseWestwardAdapter (database), 
						deviceSyncSource,
						desktopRepository);

				plan.DesktopPlan = desktopSyncPlanner.PlanBackup (progressFactory.Create ().OnProgress);

				SyncPlanner deviceSyncPlanner =
					new SyncPlanner (
						new PlannerDatabaseEastwardAdapter (database),
						desktopSyncSource, 
						deviceRepository);

				plan.DevicePlan = deviceSyncPlanner.PlanSync (
					plan.DesktopPlan,
					progressFactory.Create ().OnProgress);

				PlanMetadataModifications (plan, progressFactory.Create ().OnProgress);

				// HACK: this "early" determination is made in order to inform the conflict analyzer 
				//       about dirty playlists
				DetermineDirtyPlaylistsHack (plan);

				// Conflict resolution only happens on reverse sync. When conflicts were resolved,
				// overridden elements have been subtracted from the desktop source, so the device
				// catalog changes are recomputed against it. A cancel from a handler leaves as a
				// CancelException, and no plan is returned.
				if(reverseSync && ResolvePlaylistConflicts (plan)) {

					deviceSyncPlanner.UpdateDeviceCatalogChanges (
						plan, 
						progressFactory.CreateStationary ().OnProgress);
				}
			});

			DumpSyncPlan (plan);

			return plan;
		}

		// HACK: Since the SyncPlanner is way overloaded, this is a hack to determine
		//       playlists that are "dirty".  This really needs to be added to the
		//       SyncPlanner's responsibilities
		void DetermineDirtyPlaylistsHack (SyncPlan plan)
		{
			// For each device media modification, marks the desktop playlists and podcasts
			// containing that media as modified too, so the conflict analyzer and the executor
			// rewrite them on the device. A list is marked only if it already has a sync record
			// and is not yet listed. Because that check reads the list being appended to, a
			// playlist holding several modified items is added once. Each entry is
			// Modification(desktop id, device id) taken from the record.
			foreach(Modification deviceModification in plan.DevicePlan.CatalogChanges.Modifications) {
				// If the modified media is found in the playlist, but playlist hasn't been accounted for, 
				// it is dirty
				foreach(IPlaylist sourcePlaylist in desktopSyncSource.Playlists) {
					// One record lookup per source playlist per media modification: with 50
					// modifications and 20 playlists that is 1000 lookups.
					PlaylistSyncRecord playlistRecord = database.GetByLhsPlaylistId(sourcePlaylist.Id);
					if(playlistRecord != null 
					   && plan.DevicePlan.PlaylistChanges.Modifications.Any(playlistModification => 
				                                                             playlistModification.SourceId 
					                                                              == sourcePlaylist.Id)
					                      == false
					   && sourcePlaylist.Media.Any(media => 
					                               media.Id
					                               == deviceModification.SourceId)) 
					{
						plan.DevicePlan.PlaylistChanges.Modifications.Add(
							new Modification(playlistRecord.LhsPlaylistId, playlistRecord.RhsPlaylistId));
					}
				}

				// If the modified media is found in the podcast, but podcast hasn't been accounted for, 
				// it is dirty
				foreach(IPodcast sourcePodcast in desktopSyncSource.Podcasts) {
					PlaylistSyncRecord podcastRecord = database.GetByLhsPodcastId(sourcePodcast.Id);
					if(podcastRecord != null 
					   && plan.DevicePlan.PodcastChanges.Modifications.Any(playlistModification => 
					                                                    playlistModification.SourceId 
					                                                        == sourcePodcast.Id)
					                      == false
					   && sourcePodcast.Media.Any(media => 
					                              media.Id
					                              == deviceModification.SourceId)) 
					{
						plan.DevicePlan.PodcastChanges.Modifications.Add(
							new Modification(podcastRecord.LhsPlaylistId, podcastRecord.RhsPlaylistId));
						// Unlike the playlist loop, which keeps scanning, this stops at the first
						// podcast matched for the current media modification, so at most one
						// podcast is marked per modified item.
						break;
					}
				}
			}
		}

		/// <summary>
		/// Returns true only when the analyzer found conflicts and the handlers let the sync
		/// continue; false means the plan had no playlist conflicts and needs no replanning.
		/// </summary>
		bool ResolvePlaylistConflicts (SyncPlan plan)
		{
			ConflictAnalyzer analyzer = new ConflictAnalyzer (plan, deviceRepository, desktopRepository);

			if (analyzer.IsConflictFree == false) {

				ErrorLog.Default.Trace (string.Format ("*** SYNC: Starting guided resolution of {0} conflicts", 
					analyzer.Conflicts.Count), ErrorDomain.Undefined);

				ResolveConflictsEventArgs args = new ResolveConflictsEventArgs (analyzer);
				this.ResolvePlaylistConflict (this, args);

				// Checked after every handler has run, so cancelling aborts planning by exception
				// rather than through the return value.
				if(args.CancelSync) 
					throw new CancelException ();

				IList<Change> desktopOverrides = analyzer.GetDesktopOverrides ();

				// The ids of the changes the analyzer reports as desktop overrides are subtracted
				// from the desktop source, which the caller then replans against.
				this.desktopSyncSource.Subtract (desktopOverrides.Select (x => x.ElementId));

				return true;
			}

			ErrorLog.Default.Trace ("*** SYNC: Plan does not include playlist conflicts", ErrorDomain.Undefined);
			return false;
		}

		void DumpSyncPlan (SyncPlan plan)
		{
			if (LogSyncPlan) {
				plan.Dump (GetSyncPlanFilePath (this.databaseFolderPath, this.deviceRepository));
			}
		}

		/// <summary>
		/// Plans a plain copy of the desktop source onto the device, with no dirty-playlist
		/// detection, conflict resolution or plan dump. Progress is split in two, between the copy
		/// planner and the metadata pass.
		/// </summary>
		public SyncPlan PlanCopyToDevice (ProgressDelegate progress)
		{
			SyncPlan plan = new SyncPlan ();

			SubProgressFactory progressFactory = new SubProgressFactory (progress, 2);

			database.Query (session => {

				SyncPlanner syncPlanner =
					new SyncPlanner (
						new PlannerDatabaseEastwardAdapter (database),
						desktopSyncSource, 
						deviceRepository);

				plan.DevicePlan = syncPlanner.PlanCopy (progressFactory.Create ().OnProgress);

				PlanMetadataModifications (plan, progressFactory.Create ().OnProgress);
			});

			return plan;
		}

		/// <summary>
		/// Westward counterpart of PlanCopyToDevice: fills only DesktopPlan through the copy
		/// planner, then runs the metadata pass. The planner gets the desktop source and the
		/// desktop repository.
		/// </summary>
		public SyncPlan PlanCopyToDesktop (ProgressDelegate progress)
		{
			SyncPlan plan = new SyncPlan ();

			SubProgressFactory progressFactory = new SubProgressFactory (progress, 2);

			database.Query (session => {

				SyncPlanner syncPlanner =
					new SyncPlanner (
						new PlannerDatabaseWestwardAdapter (database), 
						desktopSyncSource,
						desktopRepository);

				plan.DesktopPlan = syncPlanner.PlanCopy (progressFactory.Create ().OnProgress);

				PlanMetadataModifications (plan, progressFactory.Create ().OnProgress);
			});

			return plan;
		}

		/// <summary>
		/// Compares each media sync record's stored dates with the current metadata dates on both
		/// sides and schedules a metadata copy from the newer side. A pair where either media can't
		/// be found is skipped but still counts toward progress.
		/// </summary>
		void PlanMetadataModifications (SyncPlan plan, ProgressDelegate progress)
		{
			using (new TimeLogger ("*** SYNC: PlanMetadataModifications")) {

				IList<MediaSyncRecord> mediaSyncRecords = database.GetMediaSyncRecords ();

				IIndexableRepository indexableDeviceRepository = this.deviceRepository as IIndexableRepository;

				int m = 0;
				foreach (MediaSyncRecord msr in mediaSyncRecords) {

					IMedia desktopMedia = desktopRepository.GetMedia (msr.LhsMediaId);

					// Indexable device repositories are read through GetIndexedMedia; any other
					// repository is read through GetMedia.
					IMedia deviceMedia = (indexableDeviceRepository == null)
						? this.deviceRepository.GetMedia (msr.RhsMediaId)
						: indexableDeviceRepository.GetIndexedMedia (msr.RhsMediaId);

					if (desktopMedia != null && deviceMedia != null) {
						// A side is dirty when its metadata changed after the date stored at the
						// last sync. Example: stored Lhs 10:00 and desktop metadata 10:05 make the
						// desktop dirty; stored Rhs 10:00 and device metadata 10:00 leave the
						// device clean.
						bool isDesktopDirty = (msr.LhsModificationDate < desktopMedia.MetadataModDate);
						bool isDeviceDirty = (msr.RhsModificationDate < deviceMedia.MetadataModDate);

						// If both are dirty, most recent wins
						if (isDesktopDirty && isDeviceDirty) {
							// When both changed, the later metadata date wins. On an exact tie the
							// test is false, so the device flag is dropped and the desktop wins.
							// Example: desktop 10:05 and device 10:07 clear the desktop flag, and
							// the device metadata goes to the desktop.
							if (desktopMedia.MetadataModDate < deviceMedia.MetadataModDate) {
								isDesktopDirty = false;
							} else {
								isDeviceDirty = false;
							}
						}

						// Modification takes the source id first: desktop changes go to DevicePlan
						// as (Lhs, Rhs), device changes to DesktopPlan as (Rhs, Lhs).
						if (isDesktopDirty) {
							plan.DevicePlan.CatalogChanges.Metadata.Add (
								new Modification (msr.LhsMediaId, msr.RhsMediaId));
						} else if (isDeviceDirty) {
							plan.DesktopPlan.CatalogChanges.Metadata.Add (
								new Modification (msr.RhsMediaId, msr.LhsMediaId));
						}
					}

					if (progress != null) {
						// Items done over record count, e.g. the 25th of 100 records reports 0.25;
						// the body only runs when there is at least one record, so the count is
						// never zero here.
						progress ((double)(++m) / (double)mediaSyncRecords.Count);
					}
				}
			}
		}

		/// <summary>
		/// Plans artwork copies between albums that share an AlbumId, but only when the device has
		/// artwork sync enabled and has albums. Each device album is matched to a desktop album,
		/// and progress is reported before that album is examined.
		/// </summary>
		void PlanAlbumModifications (SyncPlan plan, ProgressDelegate progress)
		{
			using (new TimeLogger ("*** SYNC: PlanAlbumModifications")) {

				if(!deviceRepository.IsArtworkSyncEnabled)
					return;

				IList<IAlbum> albums = deviceRepository.GetAlbums ();

				if(albums == null || albums.Count == 0)
					return;

				int progressCount=0;

				foreach (IAlbum deviceAlbum in albums) {

					if(progress != null) {

						progress ((double)(++progressCount) / (double)albums.Count);
					}

					IAlbum desktopAlbum = desktopRepository.GetAlbum (deviceAlbum.AlbumId);

					if (desktopAlbum != null) {

						IResource desktopResource = desktopAlbum.Artwork;
						IResource deviceResource = deviceAlbum.Artwork;

						bool desktopHasArt = (desktopResource != null);
						bool deviceHasArt = (deviceResource != null);
						// The device resource's IsEncrypted flag is read as newer artwork; it
						// feeds both the difference test and the branch where the desktop has no
						// art.
						bool containsMoreRecentArtwork = deviceHasArt && deviceResource.IsEncrypted;

						Modification desktopModification = new Modification(deviceAlbum.AlbumId, desktopAlbum.AlbumId);
						Modification deviceModification = new Modification(desktopAlbum.AlbumId, deviceAlbum.AlbumId);

						// First check that both have art.
						if (desktopHasArt && deviceHasArt) {

							// See if there are differences
							if (containsMoreRecentArtwork != desktopAlbum.Artwork.IsEncrypted
							    || deviceResource.Size != desktopResource.Size
							    || deviceResource.Name != desktopResource.Name) {

								// Go with the most recent
								if (deviceResource.ModificationDate >= desktopResource.ModificationDate) {
									plan.DesktopPlan.CatalogChanges.AlbumModifications.Add(desktopModification);
								} else {
									plan.DevicePlan.CatalogChanges.AlbumModifications.Add(deviceModification);
								}
							}

						} else if (!desktopHasArt && containsMoreRecentArtwork) {

							// The desktop doesn't have art, but the device does.

							if(desktopAlbum.ModificationDate > deviceAlbum.ModificationDate) {
								// The desktop has no art, but the device has flagged art. A newer
								// desktop album is copied to the device, and since its source has
								// no art, ExecuteAlbumModifications removes the device art;
								// otherwise the device art goes to the desktop. Device art without
								// the flag matches no branch and plans nothing.
								plan.DevicePlan.CatalogChanges.AlbumModifications.Add(deviceModification);
							} else {
								plan.DesktopPlan.CatalogChanges.AlbumModifications.Add(desktopModification);
							}
							
						} else if (desktopHasArt && !deviceHasArt) {

							// If the desktop has artwork, but the device does not, we should keep it.  It won't have
							// been encrypted, so won't matter.

							if(deviceAlbum.ModificationDate > desktopAlbum.ModificationDate) {
								// A newer device album is copied to the desktop, and since it has
								// no art, this removes the desktop art; otherwise the desktop art
								// is copied to the device.
								plan.DesktopPlan.CatalogChanges.AlbumModifications.Add(desktopModification);
							} else {
								plan.DevicePlan.CatalogChanges.AlbumModifications.Add(deviceModification);
							}								
						}
					}
				}
			}
		}

		/// <summary>
		/// Applies a plan and returns what happened. An empty plan returns a result marked IsEmpty
		/// without taking the device lock or touching either side. Otherwise the steps run in a
		/// fixed order: desktop media, desktop playlists, device media, device playlists and
		/// podcasts, device deletions, metadata both ways, exports, then result analysis. Per-item
		/// failures are recorded and the run goes on; only a CancelException or an error a step
		/// does not catch escapes.
		/// </summary>
		public SyncResult Execute (SyncPlan plan, ProgressDelegate progress)
		{
			SyncResult result = new SyncResult ();

			if(plan.IsEmpty) {

				result.IsEmpty = true;

			} else {
				using (IDisposable syncLock = deviceRepository.AcquireSyncLock ()) {

					// Sized by GetTotalFileCopyCount, which matches the one Create call made per
					// media insertion or modification on either side; every other step uses
					// CreateStationary.
					SubProgressFactory progressFactory = new SubProgressFactory (
						progress, 
						GetTotalFileCopyCount (plan));

					try {

						// Vector #1 Catalog Adds

						OnPhaseStarted (SyncPhase.DesktopAdditions, plan, result);

						// Device media is copied to the desktop before desktop playlists are
						// built, because those playlists are filled from the media sync records
						// written here.
						ExecuteDesktopCatalogChanges (plan, result, progressFactory);

						OnPhaseStarted (SyncPhase.DesktopPlaylists, plan, result);

						ExecuteDesktopPlaylistChanges (
							plan, 
							result,
							progressFactory.CreateStationary ().OnProgress);

						// Vector #2 Catalog Adds

						OnPhaseStarted (SyncPhase.DeviceAdditions, plan, result);

						// Device media is added before device playlists, so UpdateDevicePlaylist
						// can reach the new device items through their sync records.
						ExecuteDeviceCatalogChanges (plan, result, progressFactory);

						// Vector #2 Playlist Adds

						OnPhaseStarted (SyncPhase.DevicePlaylists, plan, result);

						ExecuteDevicePlaylistChanges (
							plan, 
							result, 
							progressFactory.CreateStationary ().OnProgress);

						ExecuteDevicePodcastChanges (
							plan, 
							result, 
							progressFactory.CreateStationary ().OnProgress);

						// Device deletions run after the playlist and podcast steps, although the
						// phase enum lists removals before additions.
						OnPhaseStarted (SyncPhase.DeviceRemovals, plan, result);

						// Vector #2 Catalog Deletes

						ExecuteDeviceCatalogDeletions (
							plan,
							result,
							progressFactory.CreateStationary ().OnProgress);

						OnPhaseStarted (SyncPhase.Metadata, plan, result);

						// Both metadata passes run after all copies, when records for this sync's
						// new media are already in place; each pass runs in a single Transact
						// call.
						ExecuteDesktopMetadataSync (
							plan, 
							result, 
							progressFactory.CreateStationary ().OnProgress);


						ExecuteDeviceMetadataSync (
							plan, 
							result,
							progressFactory.CreateStationary ().OnProgress);

						OnPhaseStarted (SyncPhase.Exports, plan, result);

						// Exports are built from the desktop successes recorded so far, so they
						// must follow the desktop catalog, playlist and metadata steps.
						ExecuteExports (
							plan, 
							result,
							progressFactory.CreateStationary ().OnProgress);

						OnPhaseStarted (SyncPhase.AnalyzingResults, plan, result);

						// Reads the sync records saved during the desktop playlist step to list
						// the desktop ids of imported playlists.
						AnalyzeResults (result, plan);

						// Raised just before the flush in the finally block, which also runs when
						// an earlier step throws or is cancelled.
						OnPhaseStarted (SyncPhase.FlushingDatabase, plan, result);

					} finally {

						// Flushing the database seems to be advised after having been doing a bunch of writes.
						FlushDeviceDatabase ();

						// The result is dumped even after a failure or cancel, so the file shows
						// everything recorded up to that point.
						if (LogSyncPlan) {
							result.Dump (GetSyncResultFilePath (this.databaseFolderPath, this.deviceRepository));
						}
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Each phase gets new event args, but all of them point at the same plan and result
		/// objects.
		/// </summary>
		void OnPhaseStarted (SyncPhase phase, SyncPlan plan, SyncResult result)
		{
			this.PhaseStarted (this, new SyncPhaseEventArgs (phase, plan, result));
		}

		/// <summary>
		/// Maps each device playlist id the desktop plan inserted to the desktop id stored in its
		/// sync record; ids without a record are skipped.
		/// </summary>
		void AnalyzeResults (SyncResult result, SyncPlan plan)
		{
			database.Query (session => {

				foreach (string deviceId in plan.DesktopPlan.PlaylistChanges.Insertions) {
					PlaylistSyncRecord record = database.GetByRhsPlaylistId (deviceId);
					if (record != null)
						result.ImportedPlaylistIds.Add (record.LhsPlaylistId);
				};
			});
		}

		/// <summary>
		/// Only indexable device repositories are flushed. Errors are logged and swallowed because
		/// this runs in Execute's finally block, where a throw would replace the exception already
		/// in flight.
		/// </summary>
		void FlushDeviceDatabase ()
		{
			using (new TimeLogger ("*** SYNC: FlushDeviceDatabase")) {
				try {
					IIndexableRepository indexableDeviceRepository = this.deviceRepository as IIndexableRepository;
					if (indexableDeviceRepository != null) {
						indexableDeviceRepository.Flush ();
					}
				} catch (Exception ex) {
					ErrorLog.Default.WriteError (ex, "Flush device repository after sync");
				}
			}
		}

		/// <summary>
		/// Special function to allow manual "resets" for syncing.  Tricks the next sync to do a replicate.
		/// </summary>
		public void ClearPlaylistBackupStatus(IEnumerable<string> playlistIds)
		{
			// Ids with no record keyed by that desktop playlist id are skipped without notice.
			SetPlaylistBackupStatus(playlistIds, SyncAlgorithm.Replicate);
		}

		void SetPlaylistBackupStatus(IEnumerable<string> playlistIds, SyncAlgorithm syncSet)
		{
			// Every id is handled inside one Transact call, with each found record updated through
			// that session.
			database.Transact(session =>
			{
				foreach(var id in playlistIds)
				{
					var playlist = database.GetByLhsPlaylistId(id);
					if(playlist != null)
					{
						playlist.SyncSet = syncSet;
						session.Update(playlist);
					}
				}
			});
		}

		/// <summary>
		/// Estimates the bytes the device gains or loses and stores the total in
		/// DevicePlan.StorageDelta. Each insertion adds its estimated post-insert size; each
		/// modification adds that estimate minus the current device size; each deletion subtracts
		/// the device item's size. Example: inserting a 5 MB item, replacing a 4 MB item with a 3
		/// MB estimate and deleting a 2 MB item gives 5 - 1 - 2 = 2 MB.
		/// </summary>
		public void EstimateDeviceStorageDelta (SyncPlan plan)
		{
			long delta = 0;

			// Compute space required to host files

			foreach (string mediaId in plan.DevicePlan.CatalogChanges.Insertions) {
				IMedia sourceMedia = desktopSyncSource.GetMedia (mediaId);
				delta += (long)Utilities.EstimateSizeAfterInsert (sourceMedia, deviceRepository);
			}

			foreach (Modification deviceModification in plan.DevicePlan.CatalogChanges.Modifications) {

				IMedia sourceMedia = desktopSyncSource.GetMedia (deviceModification.SourceId);
				IMedia targetMedia = deviceRepository.GetMedia (deviceModification.TargetId);

				// A device item that can't be found counts as size 0, so that modification costs
				// its full estimate.
				ulong targetSize = (ulong)((targetMedia != null) ? (long)targetMedia.Size : 0);

				delta += (long)(Utilities.EstimateSizeAfterInsert (sourceMedia, deviceRepository) - targetSize);
			}

			foreach (string mediaId in plan.DevicePlan.CatalogChanges.Deletions) {
				IMedia targetMedia = deviceRepository.GetMedia (mediaId);
				if (targetMedia != null) {
					delta -= (long)targetMedia.Size;
				}
			}

			plan.DevicePlan.StorageDelta = delta;
		}

		/// <summary>
		/// Desktop counterpart. It adds the device size of each item to be copied and, for each
		/// modification whose device source still exists, the device size minus the current desktop
		/// size. Desktop deletions are not part of the sum.
		/// </summary>
		public void EstimatDesktopStorageDelta (SyncPlan plan)
		{
			long delta = 0;

			// Compute space required to host files

			foreach (string mediaId in plan.DesktopPlan.CatalogChanges.Insertions) {
				IMedia targetMedia = deviceRepository.GetMedia (mediaId);
				if (targetMedia != null) {
					delta += (long)targetMedia.Size;
				}
			}

			foreach (Modification desktopModification in plan.DesktopPlan.CatalogChanges.Modifications) {

				IMedia sourceMedia = deviceRepository.GetMedia (desktopModification.SourceId);
				
				if (sourceMedia != null) {

					IMedia targetMedia = desktopRepository.GetMedia (desktopModification.TargetId);

					ulong targetSize = (ulong)((targetMedia != null) ? (long)targetMedia.Size : 0);

					delta += (long)(sourceMedia.Size - targetSize);
				}
			}

			plan.DesktopPlan.StorageDelta = delta;
		}

		/// <summary>
		/// Builds the set of device items the westward planner uses as its source. Audio and video
		/// are taken only when their flag is set and they are not podcast episodes; images need
		/// only their flag. Device playlists join only on reverse sync, and only audio or video
		/// playlists whose flag is set.
		/// </summary>
		ISyncSource CreateDeviceSyncSource (
			bool backupAudio, 
		    bool backupImages, 
		    bool backupVideo, 
			bool reverseSync, 
		    ProgressDelegate progress)
		{
			SyncSourceSet sourceSet = new SyncSourceSet();

			IEnumerable<IMedia> media = null;
			IIndexableRepository indexableDeviceRepository = this.deviceRepository as IIndexableRepository;
			if (indexableDeviceRepository != null) {
				var indexedMedia = indexableDeviceRepository.GetIndexedMedia ();
				media = indexedMedia;
			} else {
				media = deviceRepository.Media;
			}

			foreach (IMedia m in media) {
				if ((backupAudio && m.Type == MediaType.Audio && (!(m is IPodcastMedia))) 
				    || (backupImages && m.Type == MediaType.Image)
				    || (backupVideo && m.Type == MediaType.Video && (!(m is IPodcastMedia)))) {
					sourceSet.Add (m);
				}

				if (progress != null) {
					// Every item reports 0 and the final call reports 1.0; no fraction in between
					// is reported.
					progress (0);
				}
			}

			if (reverseSync) {
				foreach (IPlaylist playlist in deviceRepository.Playlists) {
					if ((backupAudio && MediaUtil.IsPlaylistOfType (playlist, MediaType.Audio))
					    || (backupVideo && MediaUtil.IsPlaylistOfType (playlist, MediaType.Video))) {
						sourceSet.Add (playlist);
					}

					if (progress != null) {
						progress (0);
					}
				}
			}

			if (progress != null) {
				progress (1.0);
			}

			return sourceSet;
		}

		/// <summary>
		/// Counts the media copies Execute will make: insertions and modifications on both
		/// catalogs, not metadata changes. Example: 3 + 1 on the desktop and 10 + 2 on the device
		/// give 16 progress slots.
		/// </summary>
		static int GetTotalFileCopyCount (SyncPlan plan)
		{
			return plan.DesktopPlan.CatalogChanges.Insertions.Count
				+ plan.DesktopPlan.CatalogChanges.Modifications.Count
				+ plan.DevicePlan.CatalogChanges.Insertions.Count
				+ plan.DevicePlan.CatalogChanges.Modifications.Count;
		}

		/// <summary>
		/// Copies device media to the desktop. Each insertion is inserted from the device file and
		/// gets a new sync record. Each modification deletes the existing desktop copy, inserts the
		/// device file again, then updates or creates the record. Items are handled one by one,
		/// with failures added to the desktop catalog errors; only CancelException stops the loop.
		/// </summary>
		void ExecuteDesktopCatalogChanges (SyncPlan plan, SyncResult syncResult, SubProgressFactory subProgressFactory)
		{
			SyncResult.ChangeSetSuccesses<IMedia> successes = syncResult.Successes.DesktopSuccesses.CatalogSuccesses;
			SyncResult.ChangeSetErrors<IMedia> errors = syncResult.Errors.DesktopErrors.CatalogErrors;

			// Process insertions

			using (new TimeLogger ("*** SYNC: ExecuteDesktopCatalogChanges - Insertions")) {

				foreach (string mediaId in plan.DesktopPlan.CatalogChanges.Insertions) {

					IMedia deviceMedia = null;

					try {
						deviceMedia = deviceRepository.GetMedia (mediaId);
						if (deviceMedia == null) {
							// A device item that can't be found, or one with no file path, is
							// turned into an exception so it lands in the error list like any
							// other failure.
							throw new MediaNotFoundException (mediaId);
						}

						MediaTaskStarted (SyncTask.Insertion, deviceMedia);

						string deviceFilePath = deviceMedia.FileName;
						if (string.IsNullOrEmpty (deviceFilePath)) {
							throw new MediaNotAccessibleException (mediaId);
						}

						IMedia desktopMedia = desktopRepository.Insert (
							deviceMedia,
							deviceFilePath,
							subProgressFactory.Create ().OnProgress);

						// InsertMediaSyncRecord saves nothing if either id is already in a record.
						InsertMediaSyncRecord (desktopMedia, deviceMedia, plan.DesktopPlan.Set);

						MediaType type = GetMediaType (deviceMedia, mediaId);

						successes.InsertionSuccesses.Add (
							new DTuple<IMedia, IMedia> (deviceMedia, desktopMedia),
							type);

						ErrorLog.Default.Trace (string.Format (
							"*** SYNC: Added {0} <- {1}", desktopMedia.Id, mediaId), ErrorDomain.Undefined);

					} catch (CancelException) {

						// Rethrown ahead of the general catch, so a cancel ends the whole sync
						// instead of being logged as an item error.
						throw;

					} catch (Exception ex) {

						errors.InsertionErrors.Add (
							new DTuple<IMedia, Exception> (deviceMedia, ex));

						ErrorLog.Default.WriteError (ex, "ExecuteDesktopCatalogChanges | insertion");
					}
				}
			}

			// Process modifications

			using (new TimeLogger ("*** SYNC: ExecuteDesktopCatalogChanges - Modifications")) {

				foreach (Modification deviceModification in plan.DesktopPlan.CatalogChanges.Modifications) {

					IMedia deviceMedia = null;
					IMedia desktopMedia = null;

					try {
						deviceMedia = deviceRepository.GetMedia (deviceModification.SourceId);
						if (deviceMedia == null) {
							throw new MediaNotFoundException (deviceModification.SourceId);
						}

						MediaTaskStarted (SyncTask.Modification, deviceMedia);

						desktopMedia = desktopRepository.GetMedia (deviceModification.TargetId);

						string deviceFilePath = deviceMedia.FileName;
						if (string.IsNullOrEmpty (deviceFilePath)) {
							throw new MediaNotAccessibleException (deviceModification.SourceId);
						}

						// The old desktop copy is deleted before its replacement is inserted; a
						// failed delete is only logged, and the insert still goes ahead.
						IMedia oldDesktopMedia = desktopMedia;
						if(oldDesktopMedia != null) {
							try {
								oldDesktopMedia.Delete ();
							} catch(Exception e) {
								ErrorLog.Default.WriteError (e, "media id = " + oldDesktopMedia.Id);
							}
						}

						desktopMedia = desktopRepository.Insert (
							deviceMedia,
							deviceFilePath,
							subProgressFactory.Create ().OnProgress);

						// Found by the device id; UpdateMediaSyncRecord then points it at the new
						// desktop id and drops any other record that held either id.
						MediaSyncRecord oldRecord = database.GetByRhsMediaId(deviceModification.SourceId);
						if(oldRecord != null) {
							UpdateMediaSyncRecord(oldRecord, desktopMedia, deviceMedia, plan.DesktopPlan.Set);
						} else {
							InsertMediaSyncRecord(desktopMedia, deviceMedia, plan.DesktopPlan.Set);
						}

						MediaType type = GetMediaType (deviceMedia, deviceModification.SourceId);

						successes.ModificationSuccesses.Add (
							new DTuple<IMedia, IMedia> (deviceMedia, desktopMedia), 
							type);

						ErrorLog.Default.Trace (string.Format (
							"*** SYNC: Modified {0} <- {1}", deviceModification.TargetId, deviceModification.SourceId), ErrorDomain.Undefined);

					} catch (CancelException) {

						throw;

					} catch (Exception ex) {

						errors.ModificationErrors.Add (
							new DTuple<IMedia, IMedia, Exception> (deviceMedia, desktopMedia, ex));

						ErrorLog.Default.WriteError (ex, "ExecuteDesktopCatalogChanges | modification");
					}
				}
			}
		}
		
		/// <summary>
		/// Uses the media's own type, or derives one from the id through PathUtility when the
		/// lookup returned null, so the typed success and error lists always get a type.
		/// </summary>
		static MediaType GetMediaType(IMedia media, string mediaId)
		{
			// Handle situations where the media record is null for some reason
			return media == null
				? PathUtility.GetMediaTypeFromMediaId(mediaId)
				: media.Type;
		}
		
		/// <summary>
		/// Applies artwork changes from a source repository to a target: source art is copied over
		/// the target's, and a source without art removes the target's. A per-album failure is
		/// recorded with whatever albums were fetched and logged with the modification;
		/// CancelException stops the loop.
		/// </summary>
		void ExecuteAlbumModifications(IMediaRepository sourceRepository, 
			IMediaRepository targetRepository,
			IList<Modification> albumModifications, 
			List<DTuple<IAlbum, IAlbum>> successes, 
			List<DTuple<IAlbum, IAlbum, Exception>> errors, 
			string logMessage,
			SubProgressFactory subProgressFactory)
		{
			using(new TimeLogger (logMessage)) {

				foreach (Modification albumModification in albumModifications) {

					IAlbum sourceAlbum = null;
					IAlbum targetAlbum = null;

					try {
						sourceAlbum = sourceRepository.GetAlbum (albumModification.SourceId);
						targetAlbum = targetRepository.GetAlbum (albumModification.TargetId);

						IResource image = sourceAlbum.Artwork;

						// Will delete old art if it exists, and replace with new
						if (image != null) {
							targetAlbum.CopyArtwork (image, null);
						} else {
							targetAlbum.RemoveArtwork ();
						}

						successes.Add (new DTuple<IAlbum, IAlbum> (sourceAlbum, targetAlbum));

					}  catch (CancelException) {
						throw;

					} catch (Exception ex) {
						errors.Add(new DTuple<IAlbum, IAlbum, Exception> (sourceAlbum, targetAlbum, ex));
						ErrorLog.Default.WriteError (ex, string.Format ("{0}, {1}", logMessage, albumModification.ToString()));
					}
				}
			}
		}

		/// <summary>
		/// Brings device playlists to the desktop. Modifications update or create the desktop
		/// playlist from the device playlist's contents, and insertions create new desktop
		/// playlists; each is saved with its sync record in one Transact call. Progress is the
		/// share of modifications plus insertions handled so far: after 3 of 4 modifications and
		/// none of 6 insertions it reports 0.3.
		/// </summary>
		void ExecuteDesktopPlaylistChanges (
			SyncPlan plan,
			SyncResult syncResult,
			ProgressDelegate progress)
		{
			SyncResult.ChangeSetSuccesses<IPlaylist> successes = syncResult.Successes.DesktopSuccesses.PlaylistSuccesses;
			SyncResult.ChangeSetErrors<IPlaylist> errors = syncResult.Errors.DesktopErrors.PlaylistErrors;

			// Calculate the total list of playlists to process
			int playlistCount = plan.DesktopPlan.PlaylistChanges.Modifications.Count + plan.DesktopPlan.PlaylistChanges.Insertions.Count;
			double countDone = 0;

			// Process modifications

			using (new TimeLogger ("*** SYNC: ExecuteDesktopPlaylistChanges - Modifications")) {

				foreach (Modification playlistModification in plan.DesktopPlan.PlaylistChanges.Modifications) {

					SyncDatabase.LogicalUnitOfWorkHandler unitOfWork = null;

					IPlaylist desktopPlaylist = null;
					IPlaylist sourcePlaylist = null;

					try {
						desktopPlaylist = desktopRepository.GetPlaylist (playlistModification.TargetId);
						sourcePlaylist = deviceRepository.GetPlaylist (playlistModification.SourceId);

						PlaylistTaskStarted (SyncTask.Modification, sourcePlaylist);

						if (unitOfWork == null) {
							// The callback assigns desktopPlaylist, a captured local, so a newly
							// created playlist is the one added to successes and logged below.
							unitOfWork = delegate(ISession session) {

								// Records are matched by the device playlist id; a playlist seen
								// for the first time gets a new record.
								PlaylistSyncRecord record = database.GetByRhsPlaylistId (playlistModification.SourceId);
								if (record == null) {
									record = CreatePlaylistSyncRecord (plan.DevicePlan.Set);
								}

								// Rebuilds the record's items from the device media that already
								// have sync records; any other device media is left out.
								UpdatePlaylistRecordRhs (sourcePlaylist, record);

								// Create playlist if it doesn't yet exist
								if (desktopPlaylist != null) {
									UpdateDesktopPlaylist (desktopPlaylist, record);
								} else {
									// CreateDesktopPlaylist resolves each record item to desktop
									// media by LhsMediaId, so only media already on the desktop
									// appear.
									desktopPlaylist = CreateDesktopPlaylist (record);
								}

								desktopPlaylist.Save ();

								// The record takes the desktop id only after the playlist has been
								// saved.
								record.LhsPlaylistId = desktopPlaylist.Id;

								session.SaveOrUpdate (record);
							};
						}

						database.Transact (unitOfWork);

						successes.ModificationSuccesses.Add (
							new DTuple<IPlaylist, IPlaylist> (sourcePlaylist, desktopPlaylist));

						ErrorLog.Default.Trace (string.Format (
							"*** SYNC: Playlist {0}: {1} <- {2}", desktopPlaylist.Name, playlistModification.TargetId, playlistModification.SourceId), ErrorDomain.Undefined);

					} catch (CancelException) {

						throw;

					} catch (Exception ex) {
						errors.ModificationErrors.Add (
							new DTuple<IPlaylist, IPlaylist, Exception> (sourcePlaylist, desktopPlaylist, ex));

						ErrorLog.Default.WriteError (ex, "ExecuteDesktopPlaylistChanges | modifications");
					}

					countDone++;
					if(null != progress) {
						progress(countDone / playlistCount);
					}
				}
			}

			// Process insertions

			using (new TimeLogger ("*** SYNC: ExecuteDesktopPlaylistChanges - Insertions")) {

				foreach (string playlistId in plan.DesktopPlan.PlaylistChanges.Insertions) {

					IPlaylist sourcePlaylist = null;

					try {
						sourcePlaylist = deviceRepository.GetPlaylist (playlistId);

						PlaylistTaskStarted(SyncTask.Insertion, sourcePlaylist);

						// The record starts with only the device id; the desktop id is filled in
						// once the desktop playlist exists inside the transaction.
						PlaylistSyncRecord playlistSyncRecord = new PlaylistSyncRecord {
							RhsPlaylistId = playlistId,
							LhsCreationDate = DateTime.Now,
							LhsModificationDate = DateTime.Now,
							RhsCreationDate = DateTime.Now,
							RhsModificationDate = DateTime.Now,
							PlaylistName = sourcePlaylist.Name,
							SyncSet = plan.DesktopPlan.Set,

							// NB: Set explicitly here as not all playlist implementation will update this property on copy.
							MediaCollectionType = sourcePlaylist.CollectionType
						};

						// Building the items, creating the desktop playlist, saving the record and
						// recording the success all happen inside one Transact callback.
						database.Transact (session => {

							IList<MediaSyncRecord> itemList = new List<MediaSyncRecord> ();
							playlistSyncRecord.Items = itemList;

							// Keeps only device media that already have a sync record, in playlist
							// order; a 10-track device playlist with 2 tracks never synced yields
							// 8 items.
							foreach (IMedia media in sourcePlaylist.Media) {
								MediaSyncRecord mediaProxy = database.GetByRhsMediaId (media.Id);

								if(mediaProxy != null) {
									itemList.Add(mediaProxy);
								}
							}

							IPlaylist desktopPlaylist = CreateDesktopPlaylist (playlistSyncRecord);
							playlistSyncRecord.LhsPlaylistId = desktopPlaylist.Id;
							session.Save (playlistSyncRecord);

							successes.InsertionSuccesses.Add (
								new DTuple<IPlaylist, IPlaylist> (sourcePlaylist, desktopPlaylist));

							ErrorLog.Default.Trace (string.Format (
								"*** SYNC: Playlist {0}: {1} <- {2}", desktopPlaylist.Name, desktopPlaylist.Id, playlistId), ErrorDomain.Undefined);

						});

					} catch (CancelException) {

						throw;

					} catch (Exception ex) {
						errors.InsertionErrors.Add (
							new DTuple<IPlaylist, Exception> (sourcePlaylist, ex));

						ErrorLog.Default.WriteError (ex, "ExecuteDesktopPlaylistChanges | insertions");
					}

					countDone++;
					if(null != progress) {
						progress(countDone / playlistCount);
					}
				}					
			}
		}

		/// <summary>
		/// Deletes each planned device item through DeleteDeviceMedia, which also removes its sync
		/// record. The item is fetched first only to report it, so an item already gone still
		/// counts as a success, with its type taken from the id. Progress reports 0 after each
		/// item.
		/// </summary>
		void ExecuteDeviceCatalogDeletions (SyncPlan plan, SyncResult syncResult, ProgressDelegate progress)
		{
			using (new TimeLogger ("*** SYNC: ExecuteDeviceCatalogDeletions")) {

				foreach (string id in plan.DevicePlan.CatalogChanges.Deletions) {

					IMedia mediaToDelete = null;

					try {
						mediaToDelete = deviceRepository.GetMedia (id);

						// Delete it from the device
						DeleteDeviceMedia(id);

						MediaType type = GetMediaType (mediaToDelete, id);

						syncResult.Successes.DeviceSuccesses.CatalogSuccesses.DeletionSuccesses.Add (
							new DTuple<IMedia> (mediaToDelete), type);

						ErrorLog.Default.Trace ("*** SYNC: Deleted " + id, ErrorDomain.Undefined);

					} catch (CancelException) {

						throw;

					} catch (Exception ex) {

						syncResult.Errors.DeviceErrors.CatalogErrors.DeletionErrors.Add (
							new DTuple<IMedia, Exception> (mediaToDelete, ex));

						ErrorLog.Default.WriteError (ex, "ExecuteDeviceCatalogDeletions");
					}

					progress (0);
				}
			}
		}

		/// <summary>
		/// Pushes desktop playlists to the device in three passes: deletions, then modifications,
		/// then insertions. Progress is items done over the total of all three lists, and each
		/// item's device change and record write go through one Transact call.
		/// </summary>
		void ExecuteDevicePlaylistChanges (
			SyncPlan plan, 
			SyncResult syncResult,
			ProgressDelegate progress)
		{
			SyncResult.ChangeSetSuccesses<IPlaylist> successes = syncResult.Successes.DeviceSuccesses.PlaylistSuccesses;
			SyncResult.ChangeSetErrors<IPlaylist> errors = syncResult.Errors.DeviceErrors.PlaylistErrors;

			// Calculate the total list of playlists to process
			int playlistCount = plan.DevicePlan.PlaylistChanges.Deletions.Count +
								plan.DevicePlan.PlaylistChanges.Modifications.Count + 
								plan.DevicePlan.PlaylistChanges.Insertions.Count;
			double countDone = 0;

			// Process deletions

			using (new TimeLogger ("*** SYNC: ExecuteDevicePlaylistChanges - Deletions")) {

				foreach (string playlistId in plan.DevicePlan.PlaylistChanges.Deletions) {

					SyncDatabase.LogicalUnitOfWorkHandler unitOfWork = null;

					IPlaylist playlist = null;

					try {
						// The device playlist is fetched, announced and deleted inside the
						// transaction callback, then its record is deleted by device id. A
						// playlist already gone still has its record deleted and is reported as a
						// null success.
						unitOfWork = delegate(ISession session) {
							playlist = deviceRepository.GetPlaylist (playlistId);

							// Fire deletion event
							PlaylistTaskStarted (SyncTask.Deletion, playlist);

							if (playlist != null) {
								playlist.Delete ();
							}

							PlaylistSyncRecord record = database.GetByRhsPlaylistId (playlistId);

							session.Delete (record);
							successes.DeletionSuccesses.Add (new DTuple<IPlaylist> (playlist));

							ErrorLog.Default.Trace (string.Format (
							"*** SYNC: Deleted playlist {0} from device", playlistId), ErrorDomain.Undefined);
						};

						database.Transact (unitOfWork);

					} catch (CancelException) {
						throw;
					} catch (Exception ex) {
						errors.DeletionErrors.Add (
							new DTuple<IPlaylist, Exception> (playlist, ex));

						ErrorLog.Default.WriteError (ex, "ExecuteDevicePlaylistChanges | deletion");
					}

					countDone++;
					if(null != progress) {
						progress(countDone / playlistCount);
					}
				}
			}

			// Process modifications

			using (new TimeLogger ("*** SYNC: ExecuteDevicePlaylistChanges - Modifications")) {

				foreach (Modification playlistModification in plan.DevicePlan.PlaylistChanges.Modifications) {

					SyncDatabase.LogicalUnitOfWorkHandler unitOfWork = null;

					IPlaylist sourcePlaylist = null;
					IPlaylist targetPlaylist = null;

					try {
						sourcePlaylist = desktopSyncSource.GetPlaylist (
							playlistModification.SourceId);

						PlaylistTaskStarted (SyncTask.Modification, sourcePlaylist);

						// If the device playlist named in the plan is gone, a new one is created
						// with the desktop name and type, and its id is written back to the
						// record.
						targetPlaylist = deviceRepository.GetPlaylist (playlistModification.TargetId)
							?? deviceRepository.CreatePlaylist (sourcePlaylist.Name, sourcePlaylist.CollectionType);

						if (unitOfWork == null) {
							unitOfWork = delegate(ISession session) {
								// Matched by desktop id here, whereas the desktop-side
								// modification step matches by device id.
								PlaylistSyncRecord record = database.GetByLhsPlaylistId (playlistModification.SourceId);
								if (record == null) {
									record = CreatePlaylistSyncRecord (plan.DevicePlan.Set);
								}

								// Rebuilds the record from the desktop playlist's media through
								// their Lhs ids; UpdateDevicePlaylist then maps those records to
								// device media through Rhs ids, so only media already on the
								// device are included.
								UpdatePlaylistRecordLhs (sourcePlaylist, record, plan.DevicePlan.Set);
								UpdateDevicePlaylist (targetPlaylist, record);
								targetPlaylist.Save ();

								record.RhsPlaylistId = targetPlaylist.Id;
								session.SaveOrUpdate (record);
							};
						}

						database.Transact (unitOfWork);

						successes.ModificationSuccesses.Add (
							new DTuple<IPlaylist, IPlaylist> (sourcePlaylist, targetPlaylist));

						ErrorLog.Default.Trace (string.Format (
							"*** SYNC: Modified playlist {0}: {1} -> {2}",
							sourcePlaylist.Name,
							playlistModification.SourceId,
							playlistModification.TargetId), ErrorDomain.Undefined);

					} catch (CancelException) {

						throw;

					} catch (Exception ex) {
						errors.ModificationErrors.Add (
							new DTuple<IPlaylist, IPlaylist, Exception> (sourcePlaylist, targetPlaylist, ex));

						ErrorLog.Default.WriteError (ex, "ExecuteDevicePlaylistChanges | modification");
					}

					countDone++;
					if(null != progress) {
						progress(countDone / playlistCount);
					}
				}
			}

			// Process insertions

			using (new TimeLogger ("*** SYNC: ExecuteDevicePlaylistChanges - Insertions")) {

				foreach (string playlistId in plan.DevicePlan.PlaylistChanges.Insertions) {
					IPlaylist sourcePlaylist = null;

					try {
						sourcePlaylist = desktopSyncSource.GetPlaylist (playlistId);

						PlaylistTaskStarted (SyncTask.Insertion, sourcePlaylist);

						MediaCollectionType playlistType = sourcePlaylist.CollectionType;

						// Created before the transaction starts, so the device playlist exists on
						// the device even if saving the record then throws.
						IPlaylist devicePlaylist = deviceRepository.CreatePlaylist (sourcePlaylist.Name, playlistType);

						database.Transact (session => {

							PlaylistSyncRecord record = CreatePlaylistSyncRecord (plan.DevicePlan.Set);
							UpdatePlaylistRecordLhs (sourcePlaylist, record, plan.DevicePlan.Set);
							UpdateDevicePlaylist (devicePlaylist, record);
							devicePlaylist.Save ();

							record.RhsPlaylistId = devicePlaylist.Id;
							session.Save (record);
						});

						successes.InsertionSuccesses.Add (
							new DTuple<IPlaylist, IPlaylist> (sourcePlaylist, devicePlaylist));

						ErrorLog.Default.Trace (string.Format (
							"*** SYNC: Added playlist {0}: {1} -> {2}", sourcePlaylist.Name, playlistId, devicePlaylist.Id), ErrorDomain.Undefined);

					} catch (CancelException) {

						throw;

					} catch (Exception ex) {

						errors.InsertionErrors.Add (
							new DTuple<IPlaylist, Exception> (sourcePlaylist, ex));

						ErrorLog.Default.WriteError (ex, "ExecuteDevicePlaylistChanges | insertion");
					}

					countDone++;
					if(null != progress) {
						progress(countDone / playlistCount);
					}
				}
			}
		}

		/// <summary>
		/// Podcasts are stored as PlaylistSyncRecord too, marked with the Podcast collection type.
		/// </summary>
		static PlaylistSyncRecord CreateNewPodcastSyncRecord (SyncAlgorithm syncAlgorithm)
		{
			PlaylistSyncRecord record = CreatePlaylistSyncRecord (syncAlgorithm);

			record.MediaCollectionType = MediaCollectionType.Podcast;

			return record;
		}

		/// <summary>
		/// Sets only the creation dates and sync set; ids, items and modification dates come from
		/// the UpdatePlaylistRecord methods or the caller.
		/// </summary>
		static PlaylistSyncRecord CreatePlaylistSyncRecord (SyncAlgorithm syncAlgorithm)
		{
			return new PlaylistSyncRecord {
				LhsCreationDate = DateTime.Now,
				RhsCreationDate = DateTime.Now,
				SyncSet = syncAlgorithm
			};
		}

		/// <summary>
		/// Runs the same three passes as device playlists, but for podcasts, through
		/// GetTargetPodcast and CreateTargetPodcast, so devices without podcast support get plain
		/// playlists. Afterwards, if the plan asks for it, the desktop subscriptions are exported
		/// and copied to the device.
		/// </summary>
		void ExecuteDevicePodcastChanges (
			SyncPlan plan,
			SyncResult syncResult,
			ProgressDelegate progress)
		{
			SyncResult.ChangeSetSuccesses<IPlaylist> successes = syncResult.Successes.DeviceSuccesses.PodcastSuccesses;
			SyncResult.ChangeSetErrors<IPlaylist> errors = syncResult.Errors.DeviceErrors.PodcastErrors;

			// Calculate the total list of podcasts to process
			int podcastCount = plan.DevicePlan.PodcastChanges.Deletions.Count +
								plan.DevicePlan.PodcastChanges.Modifications.Count + 
								plan.DevicePlan.PodcastChanges.Insertions.Count;

			double countDone = 0;

			// Process deletions

			using (new TimeLogger ("*** SYNC: ExecuteDevicePodcastChanges - Deletions")) {

				foreach (string podcastId in plan.DevicePlan.PodcastChanges.Deletions) {

					SyncDatabase.LogicalUnitOfWorkHandler unitOfWork = null;

					IPlaylist podcast = null;

					try {
						unitOfWork = delegate(ISession session) {
							// Records for podcasts are then found by device podcast id through
							// GetByRhsPodcastId.
							podcast = GetTargetPodcast(podcastId);
							
							// Fire deletion event
							PodcastTaskStarted (SyncTask.Deletion, podcast);

							if (podcast != null) {
								podcast.Delete ();
							}

							PlaylistSyncRecord record = database.GetByRhsPodcastId (podcastId);

							session.Delete (record);
							successes.DeletionSuccesses.Add (new DTuple<IPlaylist> (podcast));

							ErrorLog.Default.Trace (string.Format (
								"*** SYNC: Deleted podcast  {0} from device", podcastId), ErrorDomain.Undefined);
						};

						database.Transact (unitOfWork);

					} catch (CancelException) {
						throw;
					} catch (Exception ex) {
						errors.DeletionErrors.Add (
							new DTuple<IPlaylist, Exception> (podcast, ex));

						ErrorLog.Default.WriteError (ex, "ExecuteDevicePodcastChanges | deletion");
					}

					countDone++;
					if(null != progress) {
						progress(countDone / podcastCount);
					}
				}
			}

			// Process modifications

			using (new TimeLogger ("*** SYNC: ExecuteDevicePodcastChanges - Modifications")) {

				foreach (Modification podcastModification in plan.DevicePlan.PodcastChanges.Modifications) {

					IPodcast sourcePodcast = null;
					IPlaylist devicePodcast = null;

					SyncDatabase.LogicalUnitOfWorkHandler unitOfWork = null;

					try {
						sourcePodcast = desktopSyncSource.GetPodcast (
							podcastModification.SourceId);

						PodcastTaskStarted (SyncTask.Modification, sourcePodcast);

						// A device podcast that no longer exists is recreated under the desktop
						// podcast's name.
						devicePodcast = GetTargetPodcast(podcastModification.TargetId)
							?? CreateTargetPodcast(sourcePodcast.Name);

						if (unitOfWork == null) {
							unitOfWork = delegate(ISession session) {
								PlaylistSyncRecord record 
									= database.GetByLhsPodcastId (podcastModification.SourceId);
								if (record == null) {
									record = CreateNewPodcastSyncRecord (plan.DevicePlan.Set);
								}

								UpdatePlaylistRecordLhs (sourcePodcast, record, plan.DevicePlan.Set);
								// Copies items and name as for a playlist, then podcast fields
								// when the device object is an IPodcast.
								UpdateDevicePodcast (sourcePodcast, devicePodcast, record);
								devicePodcast.Save ();

								record.RhsPlaylistId = devicePodcast.Id;
								session.SaveOrUpdate (record);
							};
						}

						database.Transact (unitOfWork);

						successes.ModificationSuccesses.Add (
							new DTuple<IPlaylist, IPlaylist> (sourcePodcast, devicePodcast));

						ErrorLog.Default.Trace (string.Format (
							"*** SYNC: Modified podcast {0}: {1} -> {2}",
							sourcePodcast.Name,
							podcastModification.SourceId,
							podcastModification.TargetId), ErrorDomain.Undefined);

					} catch (CancelException) {

						throw;

					} catch (Exception ex) {
						errors.ModificationErrors.Add (
							new DTuple<IPlaylist, IPlaylist, Exception> (sourcePodcast, devicePodcast, 
							                                             ex));

						ErrorLog.Default.WriteError (ex, "ExecuteDevicePodcastChanges | modification");
					}

					countDone++;
					if(null != progress) {
						progress(countDone / podcastCount);
					}
				}
			}

			// Process insertions
			using (new TimeLogger ("*** SYNC: ExecuteDevicePodcastChanges - Insertions")) {

				foreach (string podcastId in plan.DevicePlan.PodcastChanges.Insertions) {
					IPodcast sourcePodcast = null;
					try {
						sourcePodcast = desktopSyncSource.GetPodcast (podcastId);

						PodcastTaskStarted (SyncTask.Insertion, sourcePodcast);

						IPlaylist devicePodcast = CreateTargetPodcast(sourcePodcast.Name);

						database.Transact (session => {

							PlaylistSyncRecord record = CreateNewPodcastSyncRecord (plan.DevicePlan.Set);
							UpdatePlaylistRecordLhs (sourcePodcast, record, plan.DevicePlan.Set);
							UpdateDevicePodcast (sourcePodcast, devicePodcast, record);
							devicePodcast.Save ();

							record.RhsPlaylistId = devicePodcast.Id;
							session.Save (record);
						});

						successes.InsertionSuccesses.Add (
							new DTuple<IPlaylist, IPlaylist> (sourcePodcast, devicePodcast));

						ErrorLog.Default.Trace (string.Format (
							"*** SYNC: Added podcast {0}: {1} -> {2}",
							sourcePodcast.Name, 
							podcastId, 
							devicePodcast.Id), ErrorDomain.Undefined);

					} catch (CancelException) {

						throw;

					} catch (Exception ex) {

						errors.InsertionErrors.Add (
							new DTuple<IPlaylist, Exception> (sourcePodcast, ex));

						ErrorLog.Default.WriteError (ex, "ExecuteDevicePodcastChanges | insertion");
					}

					countDone++;
					if(null != progress) {
						progress(countDone / podcastCount);
					}
				}
			}

			// Runs after all podcast items whatever their outcome; a failure here is logged but
			// not added to the result's error lists.
			if (plan.DevicePlan.PodcastChanges.Export) {
				try {
					string opmlFile
						= Utilities.ExportSubscriptions (desktopSyncSource.AllSubscriptions);

					// An empty or null path skips the copy, yet ExportSuccessful is still set to
					// true.
					if (!string.IsNullOrEmpty (opmlFile)) {
						using (Stream stream = new FileStream (opmlFile, FileMode.Open)) {
							deviceRepository.Insert (SUBSCRIPTION_EXPORT_FILE, stream);
						}
					}
					successes.ExportSuccessful = true;

				} catch(Exception ex) {
					ErrorLog.Default.WriteError (ex, "ExecuteDevicePodcastChanges | opml export");
				}
			}
		}

		/// <summary>
		/// Devices without podcast support keep podcasts as playlists, so the id is looked up as a
		/// playlist.
		/// </summary>
		IPlaylist GetTargetPodcast (string podcastId)
		{
			if (deviceRepository.SupportsPodcasts)
				return deviceRepository.GetPodcast (podcastId);
			else
				return deviceRepository.GetPlaylist (podcastId);
		}

		/// <summary>
		/// On devices without podcast support the fallback playlist gets collection type Unknown.
		/// </summary>
		IPlaylist CreateTargetPodcast (string name)
		{
			if (deviceRepository.SupportsPodcasts)
				return deviceRepository.CreatePodcast (name);
			else
				return deviceRepository.CreatePlaylist (name, MediaCollectionType.Unknown);
		}

		/// <summary>
		/// Turns the device catalog insertions and modifications into commands, insertions first.
		/// Each command gets this Synchronizer, the desktop source media and the device sync set;
		/// update commands also get the current device media, which can be null.
		/// </summary>
		List<ICommand> CreateDeviceInsertCommands (SyncPlan plan)
		{
			List<ICommand> commands = new List<ICommand>();

			foreach (string mediaId in plan.DevicePlan.CatalogChanges.Insertions) {
				commands.Add(new InsertMediaCommand(this, desktopSyncSource.GetMedia(mediaId), plan.DevicePlan.Set));
			}
			foreach (Modification mod in plan.DevicePlan.CatalogChanges.Modifications) {
				commands.Add(new UpdateMediaCommand(this, 
				                                    desktopSyncSource.GetMedia(mod.SourceId), 
				                                    deviceRepository.GetMedia(mod.TargetId),
				                                    mod,
				                                    plan.DevicePlan.Set));
			}
			return commands;
		}

		void ExecuteDeviceCatalogChanges (SyncPlan plan, SyncResult syncResult, SubProgressFactory subProgressFactory)
		{
			using (new TimeLogger ("*** SYNC: ExecuteDeviceCatalogChanges")) {

				List<ICommand> commands = CreateDeviceInsertCommands(plan);

				ExecuteCommands (commands, syncResult, subProgressFactory);
			}
		}

		/// <summary>
		/// Runs the commands in order and sorts each outcome by command type. A DiskFullException
		/// marks the failing command and every later one as out of space and stops, so failing at
		/// the 7th of 10 commands lists 4 items. Any other failure is recorded and the loop goes
		/// on.
		/// </summary>
		void ExecuteCommands (
			IList<ICommand> commands,
			SyncResult result,
			SubProgressFactory subProgressFactory)
		{
			for (int i = 0; i < commands.Count; i++) {
				ICommand command = commands [i];

				try {
					// One sub-progress slot per command, matching one of the GetTotalFileCopyCount
					// slots.
					command.Execute (subProgressFactory.Create ().OnProgress);

					MediaType type = GetMediaType (command);

					DTuple<IMedia, IMedia> media
						= new DTuple<IMedia, IMedia> (command.SourceMedia, command.TargetMedia);

					if (command is InsertMediaCommand) {
						result.Successes.DeviceSuccesses.CatalogSuccesses.InsertionSuccesses.Add (media, type);
					} else if (command is UpdateMediaCommand) {
						result.Successes.DeviceSuccesses.CatalogSuccesses.ModificationSuccesses.Add (media, type);
					}

				} catch (CancelException) {

					throw;

				} catch (DiskFullException de) {
					
					ErrorLog.Default.WriteError (de, "*** SYNC: Device storage is full (< 100 MB)");

					// Starts at i so the command that hit the full disk is included; commands
					// without source media are left out.
					for (int j = i; j < commands.Count; j++) {
						if (commands [j].SourceMedia != null) {
							result.Errors.DeviceErrors.CatalogErrors.OutOfSpaceMedia.Add (
								new DTuple<IMedia> (commands[j].SourceMedia));
						}
					}
					break;

				} catch (Exception ioe) {
					
					ErrorLog.Default.WriteError (ioe, "*** SYNC: Failed to add file to device");

					if (command is InsertMediaCommand) {
						result.Errors.DeviceErrors.CatalogErrors.InsertionErrors.Add (
							new DTuple<IMedia, Exception> (command.SourceMedia, ioe));
					} else if (command is UpdateMediaCommand) {
						result.Errors.DeviceErrors.CatalogErrors.ModificationErrors.Add (
							new DTuple<IMedia, IMedia, Exception> (command.SourceMedia, command.TargetMedia, ioe));
					}
				}
			}
		}

		/// <summary>
		/// Command version of the media overload: uses the source media's type, or the type derived
		/// from MediaId when the source is null.
		/// </summary>
		static MediaType GetMediaType (ICommand command)
		{
			// Handle situations where the media record is null for some reason
			return command.SourceMedia == null 
				? PathUtility.GetMediaTypeFromMediaId(command.MediaId)
				: command.SourceMedia.Type;
		}

		/// <summary>
		/// Copies mutable metadata from device to desktop for each planned pair. It then stamps the
		/// sync record with both sides' current dates, so the next PlanMetadataModifications finds
		/// the pair clean. The whole loop runs in one Transact call, and a pair with a side that
		/// can't be found is skipped without an error.
		/// </summary>
		void ExecuteDesktopMetadataSync (
			SyncPlan plan,
			SyncResult syncResult,
			ProgressDelegate progress)
		{
			List<DTuple<IMedia, IMedia>> successes = syncResult.Successes.DesktopSuccesses.CatalogSuccesses.MetadataSuccesses;
			List<DTuple<IMedia, IMedia, Exception>> errors = syncResult.Errors.DesktopErrors.CatalogErrors.MetadataErrors;

			this.database.Transact (session => {

				using (new TimeLogger ("*** SYNC: ExecuteDesktopMetadataSync")) {

					int metadataCount = plan.DesktopPlan.CatalogChanges.Metadata.Count;
					int metadataCounter = 0;

					foreach (Modification metadataChange in plan.DesktopPlan.CatalogChanges.Metadata) {

						IMedia deviceMedia = null;
						IMedia desktopMedia = null;

						try {
							desktopMedia = desktopRepository.GetMedia (metadataChange.TargetId);
							deviceMedia = deviceRepository.GetMedia (metadataChange.SourceId);

							try {
								if (deviceMedia != null && desktopMedia != null) {

									Utilities.CopyMutableMetadata (deviceMedia, desktopMedia);

									MediaSyncRecord mediaSyncRecord = database.GetByLhsMediaId (metadataChange.TargetId);
									// The record found by desktop id is reloaded through this
									// session by its record id before being changed. If no record
									// exists, reading its Id throws and the pair is recorded as an
									// error.
									mediaSyncRecord = database.GetByRecordId<MediaSyncRecord> (session, mediaSyncRecord.Id);

									// The desktop date is the later of metadata and file dates,
									// matching what InsertMediaSyncRecord stores.
									mediaSyncRecord.LhsModificationDate = GetLatestModificationDate (desktopMedia);
									mediaSyncRecord.RhsModificationDate = deviceMedia.MetadataModDate;

									session.Update (mediaSyncRecord);

									successes.Add (
										new DTuple<IMedia, IMedia> (deviceMedia, desktopMedia));
								}
							} catch (CancelException) {

								throw;

							} catch (Exception ioe3) {
								errors.Add (
									new DTuple<IMedia, IMedia, Exception> (deviceMedia, desktopMedia, ioe3));

								ErrorLog.Default.WriteError (ioe3, string.Format (
									"desktopMedia.Id={0} deviceMedia.Id={1}", 
									desktopMedia == null 
										? "null" 
										: desktopMedia.Id, 
									deviceMedia == null 
										? "null" 
										: deviceMedia.Id));
							}
						} catch (CancelException) {

							throw;

						} catch (Exception ex) {
							// Reached when a GetMedia call throws; unlike the inner catch, this
							// path records the error without logging it.
							errors.Add (
								new DTuple<IMedia, IMedia, Exception> (deviceMedia, desktopMedia,  ex));						}

						metadataCounter++;
						if (progress != null) {
							progress ((double)metadataCounter / (double)metadataCount);
						}
					}
				}
			});
		}

		/// <summary>
		/// Mirror of the desktop pass: copies desktop metadata onto device media, finds the record
		/// by the desktop source id, and stores the same pair of dates.
		/// </summary>
		void ExecuteDeviceMetadataSync (SyncPlan plan, SyncResult syncResult, ProgressDelegate progress)
		{
			List<DTuple<IMedia, IMedia>> successes = syncResult.Successes.DeviceSuccesses.CatalogSuccesses.MetadataSuccesses;
			List<DTuple<IMedia, IMedia, Exception >> errors = syncResult.Errors.DeviceErrors.CatalogErrors.MetadataErrors;

			this.database.Transact (session => {

				using (new TimeLogger ("*** SYNC: ExecuteDeviceMetadataSync")) {

					int metadataCount = plan.DevicePlan.CatalogChanges.Metadata.Count;
					int metadataCounter = 0;

					foreach (Modification metadataChange in plan.DevicePlan.CatalogChanges.Metadata) {

						IMedia desktopMedia = null;
						IMedia deviceMedia = null;

						try {
							desktopMedia = desktopRepository.GetMedia (metadataChange.SourceId);
							deviceMedia = deviceRepository.GetMedia (metadataChange.TargetId);

							try {
								if (desktopMedia != null && deviceMedia != null) {

									Utilities.CopyMutableMetadata (desktopMedia, deviceMedia);

									MediaSyncRecord mediaSyncRecord = database.GetByLhsMediaId (metadataChange.SourceId);
									mediaSyncRecord = database.GetByRecordId<MediaSyncRecord> (session, mediaSyncRecord.Id);
									mediaSyncRecord.LhsModificationDate = GetLatestModificationDate (desktopMedia);
									mediaSyncRecord.RhsModificationDate = deviceMedia.MetadataModDate;

									session.Update (mediaSyncRecord);

									successes.Add (
										new DTuple<IMedia, IMedia> (desktopMedia, deviceMedia));
								}
							} catch (CancelException) {

								throw;

							} catch (Exception ioe3) {
								errors.Add (
									new DTuple<IMedia, IMedia, Exception> (desktopMedia, deviceMedia, ioe3));

								ErrorLog.Default.WriteError (ioe3, string.Format (
									"desktopMedia.Id={0} deviceMedia.Id={1}",
									desktopMedia == null 
										? "null"
										: desktopMedia.Id, 
									deviceMedia == null 
										? "null" 
										: deviceMedia.Id));
							}
						} catch (CancelException) {

							throw;

						} catch (Exception ex) {
							errors.Add (
								new DTuple<IMedia, IMedia, Exception> (desktopMedia, deviceMedia, ex));
						}

						metadataCounter++;
						if (progress != null) {
							progress ((double)metadataCounter / (double)metadataCount);
						}
					}
				}
			});
		}

		/// <summary>
		/// Sends the desktop items changed in this sync to the desktop repository's iTunes export.
		/// These are playlists inserted or modified on the desktop, and media inserted, replaced or
		/// given new metadata. If the export changes playlist ids, the sync database is updated
		/// with them.
		/// </summary>
		void ExecuteExports (SyncPlan plan, SyncResult result, ProgressDelegate progress)
		{
			using (new TimeLogger ("*** SYNC: ExecuteExports")) {

				// Create a list of playlists to "export" (which really means we avoid repeating all the
				// work done in a first sync)

				MediaCountingList<DTuple<IPlaylist, IPlaylist>> playlistInserts
					= result.Successes.DesktopSuccesses.PlaylistSuccesses.InsertionSuccesses;

				MediaCountingList<DTuple<IPlaylist, IPlaylist>> playlistModifications
					= result.Successes.DesktopSuccesses.PlaylistSuccesses.ModificationSuccesses;

				// Union drops duplicate playlists, while the media list below is built with
				// AddRange and can hold an item more than once.
				var playlists = playlistInserts.Select (x => x.Value2)
									           .Union (playlistModifications.Select (x => x.Value2))
									           .ToList ();

				// Create a list of media to "export".  Basically, throw it at the device and let it decide to
				// ignore (most likely causing another copy).

				// Alternatively, if the device doesn't support backup, there will be copies for anything deleted.

				MediaCountingList<DTuple<IMedia, IMedia>> mediaInserts
					= result.Successes.DesktopSuccesses.CatalogSuccesses.InsertionSuccesses;

				MediaCountingList<DTuple<IMedia, IMedia>> mediaModifications
					= result.Successes.DesktopSuccesses.CatalogSuccesses.ModificationSuccesses;

				IList<DTuple<IMedia, IMedia>> metadataChanges
					= result.Successes.DesktopSuccesses.CatalogSuccesses.MetadataSuccesses;

				var mediaItems = mediaInserts.Select (x => x.Value2)
								      		 .ToList ();
				
				mediaItems.AddRange (mediaModifications.Select (x => x.Value2)
										               .ToList ());

				mediaItems.AddRange (metadataChanges.Select (x => x.Value2)
										             .ToList ());

				var playlistExportErrors = result.Errors.DesktopErrors.PlaylistErrors.ExportErrors;

				// These ids might need to change.
				var idChanges = new Dictionary<string, string>();
				try {
					// Export gets idChanges to fill; a non-empty map is passed on to the sync
					// database.
					var errorDictionary = desktopRepository.Export (
						ExportTarget.ITunes, mediaItems, playlists, idChanges, progress);
					if(idChanges.Count > 0 ) {
						this.database.UpdatePlaylistIds(idChanges);
					}
					if(null == errorDictionary)
						return;

					// A null dictionary returns early with no export errors; otherwise each
					// entry's key is cast to IPlaylist and stored with its exception.
					foreach(var kvp in errorDictionary) {
						playlistExportErrors.Add(new DTuple<IPlaylist, Exception>((IPlaylist)kvp.Key, kvp.Value));
					}

				} catch(CancelException) {

					throw;

				} catch(ITunesLaunchException iel) {

					// Every playlist in this export is reported as failed with the launch
					// exception; the media get no error entries.
					foreach(IPlaylist pl in playlists) {
						playlistExportErrors.Add(new DTuple<IPlaylist, Exception>(pl, iel));
					}

				} catch(Exception ex) {
					// Any other failure is only logged; nothing is added to the result.
					ErrorLog.Default.WriteError (ex, "Exports failed");
				}
			}
		}

		/// <summary>
		/// The later of metadata and file modification date; used as the desktop-side date in every
		/// media sync record.
		/// </summary>
		static DateTime GetLatestModificationDate (IMedia media)
		{
			return Max (media.MetadataModDate, media.ModificationDate);
		}

		/// <summary>
		/// Returns v1 only when it is strictly greater, so equal values return v2.
		/// </summary>
		static T Max<T> (T v1, T v2) where T : struct, IComparable <T>
		{
			return (v1.CompareTo (v2) > 0) ? v1 : v2;
		}

		/// <summary>
		/// Creates and saves a desktop playlist named and typed from the record, filled with the
		/// desktop media each record item points to. Null items and items whose desktop media is
		/// gone are dropped.
		/// </summary>
		IPlaylist CreateDesktopPlaylist (PlaylistSyncRecord playlistSyncRecord)
		{
			IPlaylist desktopPlaylist = desktopRepository.CreatePlaylist (
				playlistSyncRecord.PlaylistName, playlistSyncRecord.MediaCollectionType);

			List<IMedia> itemList = new List<IMedia> ();
			foreach (MediaSyncRecord msr in playlistSyncRecord.Items) {
				if (msr != null) {
					IMedia deviceMedia = desktopRepository.GetMedia (msr.LhsMediaId);
					if (deviceMedia != null) itemList.Add (deviceMedia);
				}
			}

			desktopPlaylist.Media = itemList;

			desktopPlaylist.Save ();

			return desktopPlaylist;
		}

		/// <summary>
		/// Rebuilds a record from a desktop playlist. Items are the media sync records found by
		/// desktop id, both modification dates are set to now, and name, type, desktop id and sync
		/// set are copied in; the device id is left to the caller.
		/// </summary>
		void UpdatePlaylistRecordLhs (IPlaylist sourcePlaylist,
		                              PlaylistSyncRecord playlistSyncRecord,
		                              SyncAlgorithm algorithm)
		{
			using (new TimeLogger ("*** SYNC: UpdatePlaylistRecord")) {

				List<MediaSyncRecord> itemList = new List<MediaSyncRecord> ();
				foreach (IMedia media in sourcePlaylist.Media) {
					MediaSyncRecord mediaSyncRecord = database.GetByLhsMediaId (media.Id);
					if (mediaSyncRecord != null) {
						itemList.Add (mediaSyncRecord);
					}
				}

				playlistSyncRecord.Items = itemList;
				playlistSyncRecord.LhsPlaylistId = sourcePlaylist.Id;
				playlistSyncRecord.LhsModificationDate = DateTime.Now;
				playlistSyncRecord.RhsModificationDate = DateTime.Now;
				playlistSyncRecord.PlaylistName = sourcePlaylist.Name;
				playlistSyncRecord.SyncSet = algorithm;
				playlistSyncRecord.MediaCollectionType = sourcePlaylist.CollectionType;
			}
		}

		/// <summary>
		/// Used to update sync record based on rhs playlist when sync'ing playlists rhs -> lhs
		/// </summary>
		void UpdatePlaylistRecordRhs (IPlaylist rhsPlaylist,
		                              PlaylistSyncRecord playlistSyncRecord)
		{
			using (new TimeLogger ("*** SYNC: UpdatePlaylistRecordRhs")) {

				List<MediaSyncRecord> itemList = new List<MediaSyncRecord> ();
				// Same as the Lhs version, except items are found by device id and LhsPlaylistId
				// and the sync set are left unchanged.
				foreach (IMedia media in rhsPlaylist.Media) {
					MediaSyncRecord mediaSyncRecord = database.GetByRhsMediaId (media.Id);
					if (mediaSyncRecord != null) {
						itemList.Add (mediaSyncRecord);
					}
				}

				playlistSyncRecord.Items = itemList;
				playlistSyncRecord.RhsPlaylistId = rhsPlaylist.Id;
				playlistSyncRecord.LhsModificationDate = DateTime.Now;
				playlistSyncRecord.RhsModificationDate = DateTime.Now;
				playlistSyncRecord.PlaylistName = rhsPlaylist.Name;

				// The sync set is not overwritten here - it might have been set by eastward logic.
				playlistSyncRecord.MediaCollectionType = rhsPlaylist.CollectionType;
			}
		}

		/// <summary>
		/// Replaces the desktop playlist's contents with the desktop media of each record item and
		/// sets its type, leaving saving to the caller. The warning compares items found with
		/// records held: 8 items from 10 records means two desktop media could not be found.
		/// </summary>
		void UpdateDesktopPlaylist (IPlaylist desktopPlaylist, PlaylistSyncRecord playlistSyncRecord)
		{
			using (new TimeLogger ("*** SYNC: UpdateDesktopPlaylist")) {

				List<IMedia> itemList = new List<IMedia> ();
				foreach (MediaSyncRecord msr in playlistSyncRecord.Items) {
					if (msr != null) {
						IMedia deviceMedia = desktopRepository.GetMedia (msr.LhsMediaId);
						if (deviceMedia != null) itemList.Add (deviceMedia);
					}
				}

				desktopPlaylist.Media = itemList;

				desktopPlaylist.CollectionType = playlistSyncRecord.MediaCollectionType;

				var msg = string.Format("Updating desktop playlist '{0}' with {1} items. {2} media sync records present.", playlistSyncRecord.PlaylistName,
					itemList.Count, playlistSyncRecord.Items.Count);
				ErrorLog.Default.WriteWarning(msg);
			}
		}

		/// <summary>
		/// Device counterpart of UpdateDesktopPlaylist: resolves items by RhsMediaId, also renames
		/// the playlist to the record's name, and leaves saving to the caller.
		/// </summary>
		void UpdateDevicePlaylist (IPlaylist devicePlaylist, PlaylistSyncRecord playlistSyncRecord)
		{
			using (new TimeLogger ("*** SYNC: UpdateDevicePlaylist")) {

				List<IMedia> itemList = new List<IMedia> ();
				foreach (MediaSyncRecord msr in playlistSyncRecord.Items) {
					if (msr != null) {
						IMedia deviceMedia = deviceRepository.GetMedia (msr.RhsMediaId);
						if (deviceMedia != null) itemList.Add (deviceMedia);
					}
				}

				devicePlaylist.Media = itemList;
				devicePlaylist.Name = playlistSyncRecord.PlaylistName;

				devicePlaylist.CollectionType = playlistSyncRecord.MediaCollectionType;

				var msg = string.Format("Updating device playlist '{0}' with {1} items. {2} media sync records present.", playlistSyncRecord.PlaylistName,
					itemList.Count, playlistSyncRecord.Items.Count);
				ErrorLog.Default.WriteWarning(msg);
			}
		}

		void UpdateDevicePodcast (IPodcast sourcePodcast, IPlaylist devicePodcast, 
			PlaylistSyncRecord playlistSyncRecord)
		{
			// Contents and name go through the playlist path first, so a podcast kept as a plain
			// playlist still gets its items.
			UpdateDevicePlaylist (devicePodcast, playlistSyncRecord);

			IPodcast realDevicePodcast = devicePodcast as IPodcast;
			if (realDevicePodcast != null) {
				realDevicePodcast.Homepage = sourcePodcast.Homepage;
				realDevicePodcast.Language = sourcePodcast.Language;
				realDevicePodcast.LastUpdate = sourcePodcast.LastUpdate;
				realDevicePodcast.Author = sourcePodcast.Author;
				realDevicePodcast.Description = sourcePodcast.Description;
				realDevicePodcast.Url = sourcePodcast.Url;
				realDevicePodcast.SetThumbnail (sourcePodcast.GetThumbnail (null));
			}
		}

		/// <summary>
		/// Deletes a database file under the old naming scheme if present, creates the database
		/// from the embedded template when the current file is missing, then opens it. If opening
		/// throws, the file is replaced with a fresh template, the old one kept as .bak, and opened
		/// once more; a second failure propagates.
		/// </summary>
		void OpenDatabase ()
		{
			string dbFilePath = GetDatabaseFilePath (this.databaseFolderPath, this.deviceRepository);
			// Null when no old name applies; File.Exists returns false for null, so the migration
			// step is then skipped.
			string oldDbFilePath = GetOldDatabaseFilePath (this.databaseFolderPath);

			// Migration
			if (File.Exists (oldDbFilePath)) {
				try {
					File.Delete (oldDbFilePath);
				} catch (Exception e) {
					ErrorLog.Default.WriteError (e, "");
				}
			}

			if (!File.Exists (dbFilePath)) {
				CreateNewDatabase (dbFilePath);
			}

			SyncDatabase db;
			try {
				db = new SyncDatabase (dbFilePath, this.deviceRepository);
			} catch (Exception ex) {
				ErrorLog.Default.WriteError (ex, "Error opening sync database.  Generating a new one.");

				CreateNewDatabase (dbFilePath);

				db = new SyncDatabase (dbFilePath, this.deviceRepository);
			}

			this.database = db;
		}

		/// <summary>
		/// Disposes the open database, moves its file aside as .bak, writes a fresh template and
		/// reopens it, so every pairing recorded for this device is gone from the live file.
		/// </summary>
		public void Reset ()
		{
			if (this.database != null) {
				this.database.Dispose ();
				this.database = null;
			}

			CreateNewDatabase (GetDatabaseFilePath (this.databaseFolderPath, this.deviceRepository));
			OpenDatabase ();
		}

		/// <summary>
		/// Keeps one backup: any existing .bak is deleted and the current file renamed to it. If
		/// that fails the error is logged, and FileMode.Create then truncates the existing file in
		/// place. The new file is a byte copy of the SQLite template embedded in the assembly.
		/// </summary>
		static void CreateNewDatabase (string databaseFilePath)
		{
			if (File.Exists (databaseFilePath)) {
				try {
					string backupFilePath = databaseFilePath + ".bak";
					if (File.Exists (backupFilePath)) {
						File.Delete (backupFilePath);
					}

					File.Move (databaseFilePath, backupFilePath);
				} catch (Exception e) {
					ErrorLog.Default.WriteError (e, "");
				}
			}

			Assembly myAssembly = Assembly.GetExecutingAssembly ();

			using (Stream source = myAssembly.GetManifestResourceStream ("SyncEngine.SyncDatabase.sqlite3")) {
				using (Stream dest = new FileStream (databaseFilePath, FileMode.Create, FileAccess.Write)) {
					StreamUtility.CopyStream (source, dest, 0, null);
				}
			}
		}

		#region Database file paths

		/// <summary>
		/// The three path methods differ only in the extension passed to
		/// Utilities.GetDatabaseFilename.
		/// </summary>
		public static string GetDatabaseFilePath (
			string dbFolderPath,
			IMediaRepository repository)
		{
			string filename = Utilities.GetDatabaseFilename (repository, SYNCDB_FILE_EXT);

			return Path.Combine (dbFolderPath, filename);
		}

		public static string GetSyncPlanFilePath (
			string dbFolderPath,
			IMediaRepository repository)
		{
			string filename = Utilities.GetDatabaseFilename (repository, SYNCPLAN_FILE_EXT);

			return Path.Combine (dbFolderPath, filename);
		}

		public static string GetSyncResultFilePath (
			string dbFolderPath,
			IMediaRepository repository)
		{
			string filename = Utilities.GetDatabaseFilename (repository, SYNCRESULT_FILE_EXT);

			return Path.Combine (dbFolderPath, filename);
		}

		/// <summary>
		/// Returns null when Utilities has no old file name for this device repository.
		/// </summary>
		string GetOldDatabaseFilePath (string parentFolderPath)
		{
			string filename = Utilities.GetOldDatabaseFilename (deviceRepository, SYNCDB_FILE_EXT);
			if (filename == null) {
				return null;
			}

			return Path.Combine (parentFolderPath, filename);
		}

		#endregion

		#region Delegated methods from ICommand classes

		/// <summary>
		/// Copies one desktop source item to the device and records the pairing. It first keeps a
		/// free reserve of 10% of capacity, capped at 104857600 bytes (100 MiB): a 512 MiB device
		/// reserves about 51 MiB, a 32 GB device the full 100 MiB. If the estimated size plus the
		/// reserve exceeds free space it throws DiskFullException, which makes ExecuteCommands stop
		/// all further copies.
		/// </summary>
		internal IMedia InsertDeviceMedia (string mediaId, SyncAlgorithm syncSet, ProgressDelegate progress)
		{
			if (null != progress) {
				progress (0);
			}

			IMedia sourceMedia = desktopSyncSource.GetMedia(mediaId);
			MediaTaskStarted (SyncTask.Insertion, sourceMedia);
			
			ulong reservedSpace = Math.Min((ulong)(deviceRepository.TotalCapacity * 0.1), 104857600UL);
			
			// Determine the size that will be consumed by this media
			ulong sizeAfterInsert = Utilities.EstimateSizeAfterInsert(sourceMedia, deviceRepository);
			
			// If the media and the reserved space don't fit, don't bother
			if (sizeAfterInsert + reservedSpace > deviceRepository.FreeCapacity) {
				// Thrown before anything is written for this item.
				throw new DiskFullException();
			}

			IMedia deviceMedia;

			// Transcoding is skipped for audio or video when its flag is off; all other types
			// always go through InsertMedia.
			if (IsTranscodeDisabled (sourceMedia)) {
				deviceMedia = Utilities.InsertMediaSansTranscode (sourceMedia, deviceRepository, progress);
			}
			else {
				deviceMedia = Utilities.InsertMedia (sourceMedia, deviceRepository, progress);
			}

			InsertMediaSyncRecord (sourceMedia, deviceMedia, syncSet);

			ErrorLog.Default.Trace (string.Format (
				"*** SYNC: Added {0} -> {1}", mediaId, deviceMedia == null ? "failed" : deviceMedia.Id), ErrorDomain.Undefined);

			return deviceMedia;
		}

		/// <summary>
		/// Replaces a device item with a fresh copy of the desktop media. The old device item is
		/// deleted first, with failures only logged; the new one is inserted with or without
		/// transcoding. Then the record found by desktop id is pointed at the new device id, or a
		/// record is created.
		/// </summary>
		internal void UpdateDeviceMedia (IMedia desktopMedia, IMedia deviceMedia, 
			SyncAlgorithm syncSet, ProgressDelegate progress)
		{
			if (null != progress) {
				progress (0);
			}

			try {
				if (deviceMedia != null) {
					deviceMedia.Delete ();
				}
			} catch (Exception e) {
				ErrorLog.Default.WriteError (e, "Solbenex.SyncEngine.Synchronizer.UpdateDeviceMedia()" );
			}

			MediaTaskStarted (SyncTask.Modification, desktopMedia);

			IMedia newDeviceMedia;

			if (IsTranscodeDisabled (desktopMedia)) {
				newDeviceMedia = Utilities.InsertMediaSansTranscode (
					desktopMedia, deviceRepository, progress);
			} else {
				newDeviceMedia = Utilities.InsertMedia (
					desktopMedia, deviceRepository, progress);
			}

			MediaSyncRecord masterRecord = database.GetByLhsMediaId (desktopMedia.Id);
			if (masterRecord != null) {
				UpdateMediaSyncRecord (masterRecord, desktopMedia, newDeviceMedia, syncSet);
			} else {
				InsertMediaSyncRecord (desktopMedia, newDeviceMedia, syncSet);
			}

			ErrorLog.Default.Trace (string.Format (
				"*** SYNC: Modified {0} -> {1}", desktopMedia.Id, 
				newDeviceMedia == null ? "failed" : newDeviceMedia.Id), ErrorDomain.Undefined);
		}

		/// <summary>
		/// Example: audio with transcodeAudio false returns true, while an image returns false
		/// whatever the flags.
		/// </summary>
		bool IsTranscodeDisabled(IMedia media)
		{
			return ((media.Type == MediaType.Audio) && !this.transcodeAudio)
					|| ((media.Type == MediaType.Video) && !this.transcodeVideo);
		}

		/// <summary>
		/// Builds a record pairing desktop and device media with their dates, type and whether they
		/// share one file location. It is saved in its own transaction only when neither id is in
		/// any record yet; otherwise nothing is written and the existing records stay as they are.
		/// </summary>
		void InsertMediaSyncRecord (IMedia lhsMedia, IMedia rhsMedia, SyncAlgorithm syncSet)
		{
			MediaSyncRecord record = new MediaSyncRecord {
				LhsMediaId = lhsMedia.Id,
				RhsMediaId = rhsMedia.Id,
				LhsCreationDate = lhsMedia.CreationDate,
				LhsModificationDate = GetLatestModificationDate (lhsMedia),
				RhsCreationDate = rhsMedia.CreationDate,
				RhsModificationDate = rhsMedia.MetadataModDate,
				SyncSet = syncSet,
				IsSharedResource = SharesMediaResource (lhsMedia, rhsMedia),
				MediaType = lhsMedia.Type
			};

			if (database.GetByLhsMediaId (lhsMedia.Id) == null && 
				database.GetByRhsMediaId (rhsMedia.Id) == null) {

				database.Transact (session => session.Save (record));
			}
		}

		/// <summary>
		/// Both media must be locatable with non-null locations; equal URIs mean both sides point
		/// at the same file.
		/// </summary>
		static bool SharesMediaResource (IMedia lhs, IMedia rhs)
		{
			bool shares = false;

			if (lhs.CanLocate == true && rhs.CanLocate == true) {

				Uri lhsUri = lhs.Location;
				Uri rhsUri = rhs.Location;

				if (lhsUri != null && rhsUri != null) {
					shares = lhsUri == rhsUri;
				}
			}

			return shares;
		}

		/// <summary>
		/// Points a record at a new pair. Any other record holding the desktop or the device id is
		/// deleted first, and the session is flushed so those deletes are sent before the update.
		/// The kept record then gets both ids, both dates, type and sync set.
		/// </summary>
		void UpdateMediaSyncRecord (
			MediaSyncRecord mediaSyncRecord,
			IMedia lhsMedia,
			IMedia rhsMedia,
			SyncAlgorithm syncSet)
		{
			database.Transact (session => {
				bool didDelete = false;

				MediaSyncRecord oldRecord = database.GetByLhsMediaId (lhsMedia.Id);
				if (oldRecord != null && oldRecord.Id != mediaSyncRecord.Id) {
					session.Delete (oldRecord);
					didDelete = true;
				}

				oldRecord = database.GetByRhsMediaId(rhsMedia.Id);
				if (oldRecord != null && oldRecord.Id != mediaSyncRecord.Id) {
					session.Delete (oldRecord);
					didDelete = true;
				}

				if (didDelete) {
					session.Flush ();
				}

				mediaSyncRecord.LhsMediaId = lhsMedia.Id;
				mediaSyncRecord.RhsMediaId = rhsMedia.Id;
				mediaSyncRecord.RhsModificationDate = rhsMedia.MetadataModDate;
				mediaSyncRecord.LhsModificationDate = GetLatestModificationDate (lhsMedia);
				mediaSyncRecord.MediaType = lhsMedia.Type;
				mediaSyncRecord.SyncSet = syncSet;

				session.Update (mediaSyncRecord);
			});
		}

		/// <summary>
		/// Deletes a device item if it exists, then, in a separate transaction, the sync record
		/// holding its device id. The task event fires before the delete, with null when the item
		/// is already gone, and the fetched item is returned.
		/// </summary>
		internal IMedia DeleteDeviceMedia (string deviceMediaId)
		{
			IMedia deviceMedia = deviceRepository.GetMedia (deviceMediaId);
			MediaTaskStarted(SyncTask.Deletion, deviceMedia);

			if (deviceMedia != null) {
				deviceMedia.Delete ();
			}

			database.Transact (session => {
				
				MediaSyncRecord mediaSyncRecord = database.GetByRhsMediaId (deviceMediaId);
				if (mediaSyncRecord != null) {
					session.Delete (mediaSyncRecord);
				}
				
			});

			return deviceMedia;
		}

		#endregion

		/// <summary>
		/// Applies a playlist id map to every sync database file in the user's app data folder,
		/// opening each without a repository. A file that fails is logged and skipped; a failure to
		/// list the folder is logged and ends the method.
		/// </summary>
		public static void UpdatePlaylistIdsInSyncDatabases(IDictionary<string,string> idMap)
		{
			var userDesktopAppPath = CommonFunctions.GetUserDesktopAppDataPath();
			
			if(!Directory.Exists(userDesktopAppPath)) 
				return;
			
			try
			{			
				var files = Directory.GetFiles(userDesktopAppPath, "*" + SYNCDB_FILE_EXT);
				
				foreach(var file in files)
				{
					try 
					{
						using(var db = new SyncDatabase(file, null))
						{
							db.UpdatePlaylistIds(idMap);
						}
					} catch(Exception ex)
					{
						ErrorLog.Default.WriteError(ex, "Unable to update Sync DB at " + file);
					}
				}
			} catch(Exception ex)
			{
				ErrorLog.Default.WriteError(ex, "Unable to update Sync DBs");
			}
		}
		
		/// <summary>
		/// There are some betas where in certain cases multiple sync databases were possible for
		/// a particular device.  The longer names were fixed, but the original names remained, 
		/// and then two files would be matched on startup.  This method "consolidates the db files
		/// each time desktop starts up.  With time this could be removed.
		/// </summary>
		public static void ConsolidateSyncDBs()
		{
			// For each sync database file, takes the name up to its first dot as a prefix and
			// gathers every file matching prefix*.sync.sqlite3. The newest by last write time is
			// kept and renamed to prefix.sync.sqlite3, and the rest are deleted. Example:
			// abc.sync.sqlite3 and abc-long.sync.sqlite3 leave whichever was written last, named
			// abc.sync.sqlite3.
			ErrorLog.Default.WriteMessage("Consolidating sync db files: " + SYNCDB_FILE_EXT);
			var userDesktopAppPath = CommonFunctions.GetUserDesktopAppDataPath();
			
			if(!Directory.Exists(userDesktopAppPath)) 
				return;
			
			try
			{
				var di = new DirectoryInfo(userDesktopAppPath);
				// The list is read once up front, so files deleted while handling an earlier entry
				// still appear; the File.Exists check skips them.
				var files = Directory.GetFiles(userDesktopAppPath, "*" + SYNCDB_FILE_EXT);
				
				foreach(var file in files)  
				{
					if(!String.IsNullOrEmpty(file) && File.Exists(file))
					{
						string desiredPrefix = null;
						int start = file.LastIndexOf(Path.DirectorySeparatorChar) + 1;
						if(start > -1) { // which it must be
							if(start >= file.Length - 1)
								continue;
							
							var nameAndExt = file.Substring(start);
							
							int dot = nameAndExt.IndexOf('.');
							// A dot at index 0 or 1, meaning a prefix under two characters, skips
							// the file, as does a name that ends at its first dot.
							if(dot > 1) 
							{
								if(dot >= nameAndExt.Length - 1)
									continue;
								
								desiredPrefix = nameAndExt.Substring(0, dot);
								
								var matchingDbs = di.GetFiles(desiredPrefix + "*" + SYNCDB_FILE_EXT);
								if(matchingDbs != null && matchingDbs.Length > 0)
								{
									var ordered = matchingDbs.OrderByDescending(f => f.LastWriteTime)
										.ToList();
									
									// take the latest one as the "good one" and rename it
									var goodDb = ordered[0];
									
									if(ordered.Count > 1)
									{
										// delete the rest
										for(int ind=1; ind< ordered.Count; ind++)
										{
											try
											{
												ordered[ind].Delete();
											} catch(Exception ex)
											{
												ErrorLog.Default.WriteError(ex, "Cannot delete sync db: " + ordered[ind].Name);
											}
										}
									}
									
									// now rename the "good one"
									try
									{
										// The prefix holds no dot, so ChangeExtension simply
										// appends the sync database extension.
										var desiredFullName = Path.ChangeExtension(desiredPrefix, SYNCDB_FILE_EXT);
										
										var newName = Path.Combine(userDesktopAppPath, desiredFullName);
										
										goodDb.MoveTo(newName);
									} catch(Exception ex)
									{
										ErrorLog.Default.WriteError(ex, "Cannot rename sync setting: " + goodDb.Name);
									}
								}	
							}				
						}
					}
				}
			} catch(Exception ex)
			{
				ErrorLog.Default.WriteError(ex, "Failed to consolidate sync settings");
			}
		}
	}
}
