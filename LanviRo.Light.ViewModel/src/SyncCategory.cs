/*
 * Sync grouping kinds; Playlist is pinned to 0 and the rest follow as 1 to 3.
 */
namespace LanviRo.Light.ViewModel
{
    public enum SyncCategory
    {
        Playlist = 0,
        Album,
        Genre,
        Artist
    }
}
