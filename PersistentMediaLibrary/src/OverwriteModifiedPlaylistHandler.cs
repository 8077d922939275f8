/*
 * A callback passed to IPLImporter.ReimportPlaylists that returns a bool for a given PlaylistData.
 */
namespace Solbenex.PersistentMediaLibrary {
  public delegate bool OverwriteModifiedPlaylistHandler(PlaylistData playlistData);
}
