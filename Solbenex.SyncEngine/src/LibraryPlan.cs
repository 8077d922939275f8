namespace Solbenex.SyncEngine
{
    /// <summary>
    /// A sync plan contains change sets for both the desktop and the device databases.
    /// </summary>
    public class LibraryPlan
    {
        internal LibraryPlan()
        {
            // All three change sets start out empty, so IsEmtpy starts out true.
            CatalogChanges = new SyncChangeSet();
            PlaylistChanges = new SyncChangeSet();
            PodcastChanges = new SyncChangeSet();
        }

        public SyncChangeSet CatalogChanges { get; set; }
        public SyncChangeSet PlaylistChanges { get; set; }
        public SyncChangeSet PodcastChanges { get; set; }
        /// <summary>
        /// StorageDelta is a long, so totals larger than 2 GB do not overflow.
        /// </summary>
        public long StorageDelta { get; set; }
        public SyncAlgorithm Set { get; set; }

        /// <summary>
        /// True if none of the catalog, playlist and podcast change sets contains a change.
        /// </summary>
        public bool IsEmtpy
        {
            get
            {
                return
                    CatalogChanges.IsEmpty &&
                    PlaylistChanges.IsEmpty &&
                    PodcastChanges.IsEmpty;
            }
        }
    }
}
