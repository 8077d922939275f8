namespace Solbenex.SyncEngine
{
    /// <summary>
    /// This change represents a playlist that was deleted in a database.
    /// It is assumed that the deleted playlist still exists in the desktop database.
    /// </summary>
    public class PlaylistDeleted : PlaylistChange
    {
        /// <summary>
        /// If the playlist was removed as document from a playlist library, this is true.
        /// </summary>
        public bool Deselected { get; private set; }

        /// <summary>
        /// Only the id is kept, so no playlist object has to exist for the deletion.
        /// </summary>
        public PlaylistDeleted(string playlistId, bool deselected) : base(playlistId, ChangeType.Deleted)
        {
            // Conflict resolution only uses the id and type; this flag is for callers.
            Deselected = deselected;
        }
    }
}
