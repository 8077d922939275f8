/*
 * The transfer types for an import: MediaDownload or HttpDownload.
 */
namespace Solbenex.PersistentMediaLibrary {
  public enum ImportType {
    MediaDownload,
    HttpDownload
  }
}
