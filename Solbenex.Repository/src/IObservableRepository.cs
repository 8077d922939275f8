/*
 * Declares repository change events. Media and playlists each get inserted, deleted and modified
 * events, and there are refresh, authentication, name and sync-cancel notices. Delete handlers
 * receive only a string id.
 */
namespace Solbenex.Repository
{
	using System;

	public interface IObservableRepository
	{
		event MediaInsertedEventHandler MediaInserted;

		event MediaDeletedEventHandler MediaDeleted;

		event MediaModifiedEventHandler MediaModified;

		event PlaylistInsertedEventHandler PlaylistInserted;

		event PlaylistDeletedEventHandler PlaylistDeleted;

		event PlaylistModifiedEventHandler PlaylistModified;

		event EventHandler Refreshed;
		
		event EventHandler AuthenticationChanged;
		
		event EventHandler NameChanged;

		event EventHandler SyncCanceled;
	}
}
