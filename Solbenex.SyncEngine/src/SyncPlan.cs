/*
 * Holds a two-sided sync plan, the planner that fills one side, and the XML-serializable result of
 * carrying a plan out. SyncPlanner walks an ISyncSource and compares each media item, playlist and
 * podcast with the sync records reached through IPlannerDatabase and with the target repository.
 * Untracked items become insertions or signature-matched modifications, changed items become
 * modifications, and tracked items gone from the source become deletions. The adapter's direction
 * decides which record side counts as source and which as target. SubProgressFactory splits
 * progress across the planning phases, and both SyncPlan and SyncResult can be written to a file
 * with Dump.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Solbenex.Repository;
using Solbenex.Components.Common;

namespace Solbenex.SyncEngine
{
    /// <summary>
    /// A sync plan that has to be conducted between the desktop database and the device database.
    /// It holds a desktop plan and a device plan containing the planning results for both sides,
    /// respectively.
    /// </summary>
    public class SyncPlan
    {
        /// <summary>
        /// Both sides start with empty library plans, so IsEmpty is true until a planner fills
        /// them.
        /// </summary>
        internal SyncPlan()
        {
            DesktopPlan = new LibraryPlan();
            DevicePlan = new LibraryPlan();
        }

        public LibraryPlan DesktopPlan { get; set; }
        public LibraryPlan DevicePlan { get; set; }

        /// <summary>
        /// Skips and the Export flag are not part of the change-set emptiness test, so a plan that
        /// only requests an export still reports empty.
        /// </summary>
        public bool IsEmpty
        {
            get { return DesktopPlan.IsEmtpy && DevicePlan.IsEmtpy; }
        }

        /// <summary>
        /// This method is used to dump the sync plan to a given file. This methods primarily
        /// exists to diagnose sync problems.
        /// </summary>
        /// <param name="filePath">Path to the file into which to dump the plan.</param>
        public void Dump(string filePath)
        {
            // An existing file at filePath is overwritten. Unlike SyncResult.Dump, exceptions from
            // writing or serializing reach the caller.
            using (StreamWriter writer = new StreamWriter(filePath))
            {
                // Serializes the runtime type of this plan, including both library plans and their
                // change lists.
                XmlSerializer ser = new XmlSerializer(GetType());
                ser.Serialize(writer, this);
            }
        }

    }

    /// <summary>
    /// Keeps only the three collaborators passed in. Each Plan method builds and returns a new
    /// LibraryPlan, while UpdateDeviceCatalogChanges rewrites part of an existing SyncPlan.
    /// </summary>
    class SyncPlanner
    {
        private IPlannerDatabase database;
        private ISyncSource syncSource;
        private IMediaRepository targetRepository;

        public SyncPlanner(IPlannerDatabase database, ISyncSource syncSource, IMediaRepository targetRepository)
        {
            this.database = database;
            this.syncSource = syncSource;
            this.targetRepository = targetRepository;
        }

        /// <summary>
        /// Runs six phases in a fixed order, each with its own sub-progress. At the
        /// catalog-deletion step the new plan's PlaylistChanges.Skips is still empty. Skips take
        /// effect when UpdateDeviceCatalogChanges replans the catalog of a device plan whose
        /// playlist skips are already recorded. The Set property is left at its default here.
        /// </summary>
        public LibraryPlan PlanSync(LibraryPlan backupPlan, ProgressDelegate progress)
        {
            LibraryPlan plan = new LibraryPlan();
            // One slice per phase; each call below takes the next slice via Create.
            SubProgressFactory progressFactory = new SubProgressFactory(progress, 6);
            PlanCatalogInsertions(plan, true, true, progressFactory.Create().OnProgress);
            PlanCatalogDeletions(plan, backupPlan, progressFactory.Create().OnProgress);
            PlanPlaylistInsertions(plan, true, true, progressFactory.Create().OnProgress);
            PlanPlaylistDeletions(plan, progressFactory.Create().OnProgress);
            PlanPodcastInsertions(plan, true, progressFactory.Create().OnProgress);
            PlanPodcastDeletions(plan, progressFactory.Create().OnProgress);

            // Only prioritize the catalog insertions if we're syncing the entire library
            // If we're syncing a subset of the catalog, the library ordering will make sure
            // the playlist items are at the beginning of the phone library.
            if (syncSource.IsEntireLibrary) {
                // Reorders only the catalog insertions and modifications already planned. It adds
                // or removes nothing.
                PrioritizeCatalogInsertions(plan);
            }

            return plan;
        }

        /// <summary>
        /// Catalog planning with doModifications off yields only insertions, and smart playlists
        /// are left out. Non-smart playlists can still produce insertions and modifications. No
        /// deletions and no podcast changes are planned, so nothing on the target is removed.
        /// </summary>
        public LibraryPlan PlanBackup(ProgressDelegate progress)
        {
            LibraryPlan plan = new LibraryPlan();
            plan.Set = SyncAlgorithm.Backup;
            SubProgressFactory progressFactory = new SubProgressFactory(progress, 2);
            PlanCatalogInsertions(plan, false, false, progressFactory.Create().OnProgress);
            PlanPlaylistInsertions(plan, false, false, progressFactory.Create().OnProgress);
            return plan;
        }

        /// <summary>
        /// Tagged Manual. It plans catalog insertions and modifications with the reinsertion check
        /// and all playlists including smart ones, but no deletions and no podcasts.
        /// </summary>
        public LibraryPlan PlanCopy(ProgressDelegate progress)
        {
            LibraryPlan plan = new LibraryPlan();
            plan.Set = SyncAlgorithm.Manual;
            SubProgressFactory progressFactory = new SubProgressFactory(progress, 2);
            PlanCatalogInsertions(plan, true, true, progressFactory.Create().OnProgress);
            PlanPlaylistInsertions(plan, true, true, progressFactory.Create().OnProgress);
            return plan;
        }

        /// <summary>
        /// Source media with no sync record become insertions, counted by media type. Tracked media
        /// become modifications only when doModifications is set and MediaHasChanged agrees; each
        /// modification pairs the source id with the record's target id.
        /// </summary>
        private void PlanCatalogInsertions(LibraryPlan plan, bool doModifications, bool doReinsertions, ProgressDelegate progress)
        {
            using (TimeLogger timeLogger = new TimeLogger("SYNC: PlanCatalogInsertions")) {
                SyncChangeSet catalogChanges = plan.CatalogChanges;
                int trackCount = syncSource.MediaCount;
                int progressTrack = 0;
                foreach (IMedia sourceMedia in syncSource.Media) {
                    MediaSyncRecord mediaSyncRecord = database.GetMediaRecord(sourceMedia.Id);
                    if (mediaSyncRecord == null) {
                        catalogChanges.Insertions.Add(sourceMedia.Id, sourceMedia.Type);
                    }
                    else {
                        if (doModifications && MediaHasChanged(sourceMedia, mediaSyncRecord, doReinsertions)) {
                            catalogChanges.Modifications.Add(
                                new Modification(sourceMedia.Id, database.GetTargetId(mediaSyncRecord)),
                                sourceMedia.Type);
                        }
                    }
                    ++progressTrack;
                    // Fraction of source media handled so far; for example, after 3 of 12 items it
                    // reports 0.25.
                    if (progress != null)
                        progress(((Double)(progressTrack)) / trackCount);
                }
            }
        }

        /// <summary>
        /// Media counts as changed when its normalized modification date is later than the source
        /// date stored in the record. If it has not changed and doReinsertions is set, it still
        /// counts as changed when the target repository no longer has the target media, or when the
        /// source is a podcast episode but the target media is not. Such media is then replanned as
        /// a modification.
        /// </summary>
        private bool MediaHasChanged(IMedia sourceMedia, MediaSyncRecord mediaSyncRecord, bool doReinsertions) {
            bool hasChanged = database.GetSourceModificationDate(mediaSyncRecord) <
                        sourceMedia.ModificationDate.NormalizeResolution();

            if(!hasChanged && doReinsertions) {
                //If the track is still on disk, install it
                IMedia targetMedia = targetRepository.GetMedia(database.GetTargetId(mediaSyncRecord));
                // the track is no longer in the catalog, but we were tracking it
                hasChanged = targetMedia == null
                    || sourceMedia is IPodcastMedia && !(targetMedia is IPodcastMedia);
            }
            return hasChanged;
        }

        /// <summary>
        /// For each Replicate-set media record whose source media is gone from the sync source,
        /// plans deletion of the target id, counted by the record's media type. Records are kept if
        /// they belong to a playlist listed in PlaylistChanges.Skips or their target id appears
        /// among the backup plan's playlist media.
        /// </summary>
        private void PlanCatalogDeletions(LibraryPlan plan, LibraryPlan backupPlan, ProgressDelegate progress)
        {
            using (TimeLogger timeLogger = new TimeLogger("SYNC: PlanCatalogDeletions")) {
                SyncChangeSet catalogChanges = plan.CatalogChanges;
                List<IMedia> backupMedia = GetBackupMedia(backupPlan);
                // Keyed by record Id, so media shared by several skipped playlists is stored once.
                Dictionary<int, MediaSyncRecord> plannedDeletionsSkips = new Dictionary<int, MediaSyncRecord>();
                foreach (string playlistId in plan.PlaylistChanges.Skips) {
                    PlaylistSyncRecord playlistSyncRecord = database.GetPlaylistRecord(playlistId);
                    if (playlistSyncRecord != null) {
                        foreach (MediaSyncRecord mediaSyncRecord in playlistSyncRecord.Items) {
                            plannedDeletionsSkips[mediaSyncRecord.Id] = mediaSyncRecord;
                        }
                    }
                }

                IList<MediaSyncRecord> mediaSyncRecords = database.GetReplicaMediaRecords();
                
                int progressTrack = 0;
                foreach (MediaSyncRecord mediaSyncRecord in mediaSyncRecords) {
                    // Linear scan of backupMedia for each record, matching on the record's target
                    // id.
                    bool backedUp = backupMedia.Exists(media => media.Id == database.GetTargetId(mediaSyncRecord));
                    bool belongsToSkippedPlaylist = plannedDeletionsSkips.ContainsKey(mediaSyncRecord.Id);
                    bool missingFromSource = syncSource.GetMedia(database.GetSourceId(mediaSyncRecord)) == null;
                    // Either protection keeps the target media even when its source is missing.
                    if (!belongsToSkippedPlaylist && !backedUp) {
                        if (missingFromSource) {
                            catalogChanges.Deletions.Add(
                                database.GetTargetId(mediaSyncRecord),
                                mediaSyncRecord.MediaType);
                        }
                    }

                    ++progressTrack;
                    if (progress != null)
                        progress(((Double)(progressTrack)) / mediaSyncRecords.Count);
                }
            }
        }

        /// <summary>
        /// Smart playlists are considered only when doSmartPlaylists is set. An untracked playlist
        /// whose Signature matches an existing target playlist becomes a modification onto the
        /// first match; otherwise it becomes an insertion. A tracked playlist becomes a
        /// modification onto the record's target id when PlaylistHasChanged reports a difference.
        /// </summary>
        private void PlanPlaylistInsertions(LibraryPlan plan, bool doReinsertions, bool doSmartPlaylists, ProgressDelegate progress)
        {
            using (TimeLogger timeLogger = new TimeLogger("SYNC: PlanPlaylistInsertions")) {
                SyncChangeSet playlistChanges = plan.PlaylistChanges;

                int progressTrack = 0;
                foreach (IPlaylist sourcePlaylist in syncSource.Playlists) {
                    if (doSmartPlaylists || sourcePlaylist.CollectionType != MediaCollectionType.SmartPlaylist) {
                        PlaylistSyncRecord playlistSyncRecord =
                            database.GetPlaylistRecord(sourcePlaylist.Id);

                        if (playlistSyncRecord == null) {
                            List<IPlaylist> playlistsBySignature =
                                targetRepository.GetPlaylistsBySignature(sourcePlaylist.Signature);

                            if (playlistsBySignature.Count > 0) {
                                playlistChanges.Modifications.Add(
                                    new Modification(sourcePlaylist.Id, playlistsBySignature[0].Id));
                            }
                            else {
                                // The single-argument Add is the base collection Add, so playlist
                                // insertions are not tallied in Counter.
                                playlistChanges.Insertions.Add(sourcePlaylist.Id);
                            }
                        }
                        else {
                            bool hasChanged = PlaylistHasChanged(sourcePlaylist, playlistSyncRecord);

                            if (hasChanged) {
                                playlistChanges.Modifications.Add(
                                    new Modification(sourcePlaylist.Id, database.GetTargetId(playlistSyncRecord)));
                            }
                        }

                        ++progressTrack;
                        // The divisor counts all source playlists, including smart playlists
                        // skipped above.
                        if (progress != null)
                            progress(((Double)(progressTrack)) / syncSource.PlaylistCount);
                    }
                }
            }
        }

        /// <summary>
        /// Each Replicate-set playlist record whose source playlist is missing from the sync source
        /// yields a deletion of its target id.
        /// </summary>
        private void PlanPlaylistDeletions(LibraryPlan plan, ProgressDelegate progress)
        {
            using (TimeLogger timeLogger = new TimeLogger("SYNC: PlanPlaylistDeletions")) {
                SyncChangeSet playlistChanges = plan.PlaylistChanges;
                IList<PlaylistSyncRecord> playlistSyncRecords = database.GetReplicaPlaylistRecords();
                int progressTrack = 0;
                foreach (PlaylistSyncRecord playlistSyncRecord in playlistSyncRecords) {
                    if (syncSource.GetPlaylist(database.GetSourceId(playlistSyncRecord)) == null) {
                        playlistChanges.Deletions.Add(
                            database.GetTargetId(playlistSyncRecord));
                    }

                    ++progressTrack;
                    if (progress != null)
                        progress(((Double)(progressTrack)) / playlistSyncRecords.Count);
                }
            }
        }

        /// <summary>
        /// Uses the same signature matching as playlists for untracked podcasts.
        /// </summary>
        private void PlanPodcastInsertions(LibraryPlan plan, bool doReinsertions, ProgressDelegate progress) {
            using (TimeLogger timeLogger = new TimeLogger("SYNC: PlanPodcastInsertions")) {
                SyncChangeSet podcastChanges = plan.PodcastChanges;

                int progressTrack = 0;
                foreach (IPodcast sourcePodcast in syncSource.Podcasts) {
                    PlaylistSyncRecord podcastSyncRecord =
                        database.GetPodcastRecord(sourcePodcast.Id);

                    if (podcastSyncRecord == null) {
                        List<IPodcast> podcastsBySignature =
                            targetRepository.GetPodcastsBySignature(sourcePodcast.Signature);

                        if (podcastsBySignature.Count > 0) {
                            podcastChanges.Modifications.Add(
                                new Modification(sourcePodcast.Id, podcastsBySignature[0].Id));
                        } else {
                            podcastChanges.Insertions.Add(sourcePodcast.Id);
                        }
                    }
                    else {
                        // A tracked podcast also counts as changed when the target has no podcast
                        // under that id and doReinsertions is set, or when the target's episode
                        // count differs from the record's Items. For example, 8 target episodes
                        // against 10 recorded items yields a modification.
                        bool hasChanged = PlaylistHasChanged(sourcePodcast, podcastSyncRecord);
                        if (!hasChanged) {
                            IPlaylist targetPodcast = targetRepository.GetPlaylist(
                                database.GetTargetId(podcastSyncRecord));
                            hasChanged = (doReinsertions && targetPodcast == null) ||
                                (targetPodcast != null &&
                                    targetPodcast.Media.Count != podcastSyncRecord.Items.Count);
                        }
                        if (hasChanged) {
                            podcastChanges.Modifications.Add(
                                new Modification(sourcePodcast.Id, database.GetTargetId(podcastSyncRecord)));
                        }
                    }

                    ++progressTrack;
                    if (progress != null)
                        progress(((Double)(progressTrack)) / syncSource.PodcastCount);
                }
                // Only ever set to true here; an earlier true value is never cleared.
                if (syncSource.ExportSubscriptions) {
                    podcastChanges.Export = true;
                }
            }
        }

        /// <summary>
        /// Podcast records in the Backup set are never deleted. Any other record whose source
        /// podcast is missing yields a deletion of its target id.
        /// </summary>
        private void PlanPodcastDeletions(LibraryPlan plan, ProgressDelegate progress) {
            using (TimeLogger timeLogger = new TimeLogger("SYNC: PlanPodcastDeletions")) {
                SyncChangeSet podcastChanges = plan.PodcastChanges;
                IList<PlaylistSyncRecord> podcastSyncRecords = database.GetPodcastRecords();
                int progressTrack = 0;
                foreach (PlaylistSyncRecord podcastSyncRecord in podcastSyncRecords) {
                    // we don't actually want subscriptions in the backup set
                    if (podcastSyncRecord.SyncSet != SyncAlgorithm.Backup &&
                        syncSource.GetPodcast(database.GetSourceId(podcastSyncRecord)) == null) {
                        podcastChanges.Deletions.Add(
                            database.GetTargetId(podcastSyncRecord));
                    }

                    ++progressTrack;
                    if (progress != null)
                        progress(((Double)(progressTrack)) / podcastSyncRecords.Count);
                }
            }
        }

        /// <summary>
        /// Looks up a podcast when the target repository supports podcasts, and otherwise falls
        /// back to a playlist lookup under the same id.
        /// </summary>
        private IPlaylist GetTargetPodcast(string podcastId)
        {
            return targetRepository.SupportsPodcasts ? 
                targetRepository.GetPodcast(podcastId)
                : (IPlaylist)targetRepository.GetPlaylist(podcastId);
        }

        /// <summary>
        /// Checks the cheap differences first: item count, name compared with the record's
        /// PlaylistName, or a record not in the Replicate set. Only when all of these match are the
        /// items compared position by position, so a reorder counts as a change. For example,
        /// source [a,b] against record [b,a] fails at index 0. Equal counts keep the indexing
        /// inside both lists.
        /// </summary>
        private bool PlaylistHasChanged(IPlaylist playlist, PlaylistSyncRecord playlistSyncRecord)
        {
            IList<IMedia> sourcePlaylistMedia = playlist.Media;

            bool hasChanged =
                sourcePlaylistMedia.Count != playlistSyncRecord.Items.Count ||
                playlist.Name != playlistSyncRecord.PlaylistName ||
                playlistSyncRecord.SyncSet != SyncAlgorithm.Replicate;

            if (!hasChanged) {
                for (int i = 0; i < sourcePlaylistMedia.Count; ++i) {
                    IMedia sourceMedia = sourcePlaylistMedia[i];
                    MediaSyncRecord targetMediaSyncRecord = playlistSyncRecord.Items[i];

                    // A null item record or a mismatched source id stops the scan at the first
                    // difference.
                    if (targetMediaSyncRecord == null ||
                        database.GetSourceId(targetMediaSyncRecord) != sourceMedia.Id) {
                        hasChanged = true;
                        break;
                    }
                }
            }

            return hasChanged;
        }

        /// <summary>
        /// Sorted copies of the planned insertion ids and modification source ids allow
        /// binary-search membership tests. Playlists are walked first, then podcasts, so podcast
        /// media ends up ahead of playlist media.
        /// </summary>
        private void PrioritizeCatalogInsertions(LibraryPlan plan) {
            List<string> plannedInsertionsSorted = new List<string>(plan.CatalogChanges.Insertions);
            plannedInsertionsSorted.Sort();
            List<string> plannedModificationsSorted = plan.CatalogChanges.Modifications
                .Transform(modification => modification.SourceId);
            plannedModificationsSorted.Sort();
            PrioritizeCatalogInsertions(plan, syncSource.Playlists, 
                plannedInsertionsSorted, plannedModificationsSorted);
            PrioritizeCatalogInsertions(plan, syncSource.Podcasts.Covariant<IPodcast, IPlaylist>(),
                plannedInsertionsSorted, plannedModificationsSorted);
        }

        /// <summary>
        /// Each matching media item is moved to index 0, so items met later end up earlier. For
        /// example, insertions [x,a,b] with playlist [a,b] become [a,x,b] and then [b,a,x]. An id
        /// planned for insertion is never looked up among the modifications.
        /// </summary>
        private static void PrioritizeCatalogInsertions(LibraryPlan plan, IEnumerable<IPlaylist> playlists,
            List<string> plannedInsertionsSorted, List<string> plannedModificationsSorted) {
            foreach (IPlaylist playlist in playlists) {
                foreach (IMedia media in playlist.Media) {
                    string mediaId = media.Id;
                    if (plannedInsertionsSorted.BinarySearch(mediaId) >= 0) {
                        // The sorted list only confirms that the id was planned. IndexOf finds the
                        // id's current position, which shifts after every move.
                        int oldIndex = plan.CatalogChanges.Insertions.IndexOf(mediaId);
                        if (oldIndex >= 0) {
                            // the track is in the plan to be inserted into the catalog
                            plan.CatalogChanges.Insertions.MoveElement(oldIndex, 0);
                        }
                    }
                    else if (plannedModificationsSorted.BinarySearch(mediaId) >= 0) {
                        // the track is in the plan to be modified in the catalog
                        int oldIndex = plan.CatalogChanges.Modifications.Find(
                            modification => modification.SourceId == mediaId);
                        if (oldIndex >= 0) {
                            plan.CatalogChanges.Modifications.MoveElement(oldIndex, 0);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the device plan's catalog change set and replans it, using plan.DesktopPlan as
        /// the backup plan. The device playlist and podcast changes, including any Skips, are left
        /// in place, so PlanCatalogDeletions keeps media of skipped playlists.
        /// </summary>
        public void UpdateDeviceCatalogChanges(SyncPlan plan, ProgressDelegate progress) {
            plan.DevicePlan.CatalogChanges = new SyncChangeSet();
            SubProgressFactory progressFactory = new SubProgressFactory(progress, 2);
            PlanCatalogInsertions(plan.DevicePlan, true, true, progressFactory.Create().OnProgress);
            PlanCatalogDeletions(plan.DevicePlan, plan.DesktopPlan, progressFactory.Create().OnProgress);
        }

        /// <summary>
        /// Collects the media of each playlist the backup plan inserts or modifies, as found in the
        /// target repository. Insertions are looked up by their id and modifications by SourceId.
        /// Playlists that are not found are ignored, and duplicate media are kept.
        /// </summary>
        private List<IMedia> GetBackupMedia(LibraryPlan backupPlan) {
            List<IMedia> backupMedia = new List<IMedia>();
            foreach (string playlistId in backupPlan.PlaylistChanges.Insertions) {
                IPlaylist playlist = targetRepository.GetPlaylist(playlistId);
                if (playlist != null) {
                    backupMedia.AddRange(playlist.Media);
                }
            }
            foreach (Modification modification in backupPlan.PlaylistChanges.Modifications) {
                IPlaylist playlist = targetRepository.GetPlaylist(modification.SourceId);
                if (playlist != null) {
                    backupMedia.AddRange(playlist.Media);
                }
            }
            return backupMedia;
        }
    }

    /// <summary>
    /// Records the outcome of a sync: for each side and for catalog, playlists and podcasts, the
    /// successes and errors per kind of change.
    /// </summary>
    [Serializable()]
    public class SyncResult {
        /// <summary>
        /// Excluded from the XML written by Dump.
        /// </summary>
        [XmlIgnore]
        public bool IsEmpty { get; set; }

        [Serializable()]
        public class SyncSuccesses {
            public LibrarySuccesses DesktopSuccesses = new LibrarySuccesses();
            public LibrarySuccesses DeviceSuccesses = new LibrarySuccesses();
        }

        [Serializable()]
        public class LibrarySuccesses {
            public ChangeSetSuccesses<IMedia> CatalogSuccesses = new ChangeSetSuccesses<IMedia>();
            public ChangeSetSuccesses<IPlaylist> PlaylistSuccesses = new ChangeSetSuccesses<IPlaylist>();
            public ChangeSetSuccesses<IPlaylist> PodcastSuccesses = new ChangeSetSuccesses<IPlaylist>();
        }

        [Serializable()]
        public class ChangeSetSuccesses<T> {
            [XmlIgnore]
            public bool ExportSuccessful { get; set; }
            /// <summary>
            /// Counter only changes through Add or Remove with a MediaType. Plain Add leaves the
            /// per-type counts at zero.
            /// </summary>
            public MediaCountingList<DTuple<T, T>> InsertionSuccesses = new MediaCountingList<DTuple<T, T>>();
            public MediaCountingList<DTuple<T>> DeletionSuccesses = new MediaCountingList<DTuple<T>>();
            public MediaCountingList<DTuple<T, T>> ModificationSuccesses = new MediaCountingList<DTuple<T, T>>();
            public List<DTuple<T, T>> MetadataSuccesses = new List<DTuple<T, T>>();
            public List<DTuple<IAlbum, IAlbum>> AlbumModificationSuccesses = new List<DTuple<IAlbum, IAlbum>>();
        }

        [Serializable()]
        public class SyncErrors {
            public LibraryErrors DesktopErrors = new LibraryErrors();
            public LibraryErrors DeviceErrors = new LibraryErrors();
        }

        [Serializable()]
        public class LibraryErrors {
            public ChangeSetErrors<IMedia> CatalogErrors = new ChangeSetErrors<IMedia>();
            public ChangeSetErrors<IPlaylist> PlaylistErrors = new ChangeSetErrors<IPlaylist>();
            public ChangeSetErrors<IPlaylist> PodcastErrors = new ChangeSetErrors<IPlaylist>();
        }

        [Serializable()]
        public class ChangeSetErrors<T> {
            public ObservableCollection<DTuple<T, Exception>> InsertionErrors = new ObservableCollection<DTuple<T, Exception>>();
            public ObservableCollection<DTuple<T, Exception>> DeletionErrors = new ObservableCollection<DTuple<T, Exception>>();
            public ObservableCollection<DTuple<T, T, Exception>> ModificationErrors = new ObservableCollection<DTuple<T, T, Exception>>();
            public ObservableCollection<DTuple<T, Exception>> ExportErrors = new ObservableCollection<DTuple<T, Exception>>();
            // Can't be an ObservableCollection, because ObservableCollection is not serializable
            public List<DTuple<T, T, Exception>> MetadataErrors = new List<DTuple<T, T, Exception>>();
            public List<DTuple<IAlbum, IAlbum, Exception>> AlbumModificationErrors = new List<DTuple<IAlbum, IAlbum, Exception>>();
            /// <summary>
            /// Media the device had no space for, kept apart from the per-change errors.
            /// </summary>
            public ObservableCollection<DTuple<T>> OutOfSpaceMedia = new ObservableCollection<DTuple<T>>();
        }

        public SyncSuccesses Successes = new SyncSuccesses();
        public SyncErrors Errors = new SyncErrors();

        /// <summary>
        /// Unlike SyncPlan.Dump, any failure is logged to ErrorLog.Default and swallowed.
        /// </summary>
        public void Dump(string filePath) {
            try {
                using (StreamWriter sw = new StreamWriter(filePath)) {
                    XmlSerializer serializer = new XmlSerializer(GetType());
                    serializer.Serialize(sw, this);
                }
            }
            catch (Exception exception) {
                ErrorLog.Default.WriteError(exception, "Failed to dump sync result!");
            }
        }

        public IEnumerable<IMedia> GetProtectedMedia()
        {
            // Evaluated lazily, so the result reflects the insertion errors present when it is
            // enumerated.
            return Errors.DeviceErrors.CatalogErrors.InsertionErrors.Where(error => 
                error.Value2 is ProtectedMediaException).Select(error => error.Value1);
        }

        /// <summary>
        /// Collects the ids of the second playlist in each desktop playlist modification success,
        /// skipping entries whose second value is null. A new list is built on every call.
        /// </summary>
        public IEnumerable<string> ModifiedPlaylistIds {
            get {
                MediaCountingList<DTuple<IPlaylist, IPlaylist>> modificationSuccesses = Successes.DesktopSuccesses.PlaylistSuccesses.ModificationSuccesses;
                IList<string> modifiedPlaylistIds = new List<string>(modificationSuccesses.Count);
                foreach (DTuple<IPlaylist, IPlaylist> pair in modificationSuccesses) {
                    if (pair.Value2 != null)
                        modifiedPlaylistIds.Add(pair.Value2.Id);
                }
                return modifiedPlaylistIds;
            }
        }

        /// <summary>
        /// Collects the ids of deleted desktop playlists, skipping null entries. A new list is
        /// built on every call.
        /// </summary>
        public IEnumerable<string> RemovedPlaylistIds {
            get {
                MediaCountingList<DTuple<IPlaylist>> deletionSuccesses = Successes.DesktopSuccesses.PlaylistSuccesses.DeletionSuccesses;
                IList<string> removedPlaylistIds = new List<string>(deletionSuccesses.Count);
                foreach (DTuple<IPlaylist> item in deletionSuccesses) {
                    if (item.Value != null)
                        removedPlaylistIds.Add(item.Value.Id);
                }
                return removedPlaylistIds;
            }
        }

        /// <summary>
        /// As a public field it is written by Dump along with the successes and errors.
        /// </summary>
        public List<string> ImportedPlaylistIds = new List<string>();
    }
}
