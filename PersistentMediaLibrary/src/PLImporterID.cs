/*
 * Names the three importer sources as enum values.
 */
namespace Solbenex.PersistentMediaLibrary {
  public enum PLImporterID {
    ITunes,
    WMP,
    FileSystem
  }
}
