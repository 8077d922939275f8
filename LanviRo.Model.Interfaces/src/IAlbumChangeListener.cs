/*
 * Callback contract for album creation and deletion, each reported with the repository's loading
 * state.
 */
using Solbenex.Repository;

namespace LanviRo.Model.Interfaces
{
	public interface IAlbumChangeListener
	{
		void CreatedAlbum(IAlbum album, LoadingState loadingState);
		void DeletedAlbum(IAlbum album, LoadingState loadingState);
	}
}
