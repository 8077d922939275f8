/*
 * Callback contract for media and playlist creation, update and deletion; each call carries the
 * loading state, and listeners are registered with
 * IPersistentMediaLibraryModel.RegisterChangeListener.
 */
using Solbenex.Repository;

namespace LanviRo.Model.Interfaces
{
	public interface IMediaChangeListener
	{
		void CreatedMedia(IMedia media, LoadingState loadingState);
		void UpdatedMedia(IMedia media, LoadingState loadingState);
		void DeletedMedia(IMedia media, LoadingState loadingState);

		void CreatedPlaylist(IPlaylist playlist, LoadingState loadingState);
		void UpdatedPlaylist(IPlaylist playlist, LoadingState loadingState);
		void DeletedPlaylist(IPlaylist playlist, LoadingState loadingState);
	}
}
