namespace Solbenex.Repository
{
    /// <summary>
    /// The library statistics that mean the library did not load whole: media or playlists that
    /// failed to load.
    /// </summary>
    public static class LibraryStats
    {
        public const LibraryStatistics LOADED_BUT_CORRUPT = LibraryStatistics.MediaLoadFailure;
        public const LibraryStatistics UNKNOWN_STORE_TYPE = LibraryStatistics.PlaylistLoadFailure;
    }
}
