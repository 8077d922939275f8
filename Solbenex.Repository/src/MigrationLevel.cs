/*
 * Explicit values number the levels, from None as 0 to ModifiedPlaylists as 3.
 */
namespace Solbenex.Repository
{
	public enum MigrationLevel
	{
		None = 0,
		SyncDB = 1,
		ITunesPlaylists = 2,
		ModifiedPlaylists = 3
    }
}
