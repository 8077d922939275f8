/*
 * Three import states: Init, PlaylistOnly and PlaylistAndMedia.
 */
namespace Solbenex.PersistentMediaLibrary {
  public enum PlaylistImportState {
    Init,
    PlaylistOnly,
    PlaylistAndMedia
  }
}
