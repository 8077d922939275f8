/*
 * Holds the key names and integer schema version numbers kept in the database info table.
 * PLSessionFactory compares the stored version against SchemaVersionCorrino, 17, which is also the
 * value of SchemaVersionValue.
 */
namespace Solbenex.PersistentMediaLibrary {
  public static class DatabaseInfoSettings {
    /// <summary>
    /// This is the key of the DatabaseInfo row whose Value holds the schema version as an integer
    /// string.
    /// </summary>
    public const string SchemaVersionKey = "SchemaVersion";
    public const int SchemaVersionValue = SchemaVersionCorrino;
    public const int SchemaVersionAddedMetadata = 12;
    public const int SchemaVersionAddedAlbumTable = 16;
    public const int SchemaVersionCorrino = 17;
    public const string iTunesPlaylistsImportKey = "iTunesPlaylistsImport";
    public const string WmpPlaylistsImportKey = "WmpPlaylistsImport";
    public const string SchemaUpgradedToVersionValue = "SchemaUpgradedToVersion";
  }
}
