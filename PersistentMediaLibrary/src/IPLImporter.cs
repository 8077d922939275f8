/*
 * An import source that reports a Description, answers CanImport, scans with progress, and
 * reimports playlists through a handler for modified ones.
 */
using Solbenex.Components.Common;

namespace Solbenex.PersistentMediaLibrary {
  public interface IPLImporter {
    void Scan(PLProgress plProgress);
    void ReimportPlaylists(PLProgress plProgress, OverwriteModifiedPlaylistHandler overwriteModifiedPlaylist);
    string Description { get;}
    bool CanImport();
  }
}
