/*
 * Wraps one album change and its loading state so it can be delivered later. DoNotify hands the
 * stored album and state, unchanged, to the stored callback.
 */
namespace LanviRo.Model.Implementation {
	
	using Solbenex.Repository;
	
	internal class AlbumNotifierWork : IPLNotifierWork {
		private readonly AlbumChangedDelegate albumChangedDelegate;
		private readonly IAlbum album;
		private readonly LoadingState loadingState;
		
		public AlbumNotifierWork(AlbumChangedDelegate albumChangedDelegate, IAlbum album, LoadingState loadingState) {
			this.albumChangedDelegate = albumChangedDelegate;
			this.album = album;
			this.loadingState = loadingState;
		}
		
		public void DoNotify() {
			this.albumChangedDelegate(this.album, this.loadingState);
		}
	}
}
