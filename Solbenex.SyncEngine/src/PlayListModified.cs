using Solbenex.Repository;

namespace Solbenex.SyncEngine
{
    /// <summary>
    /// This change represents a playlist that was modified in a database.
    /// </summary>
    public class PlaylistModified : PlaylistChange
    {
        /// <summary>
        /// A null playlist throws here because its Id is read before the body runs.
        /// </summary>
        public PlaylistModified(IPlaylist playlist) : base(playlist.Id, ChangeType.Modified)
        {
            Playlist = playlist;
        }
    }
}
