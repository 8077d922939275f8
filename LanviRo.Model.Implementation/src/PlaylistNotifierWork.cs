/*
 * Stores a playlist, its loading state and the playlist-changed callback. DoNotify later calls
 * that callback with the stored playlist and state, without checks of its own.
 */
namespace LanviRo.Model.Implementation {
	
	using Solbenex.Repository;
	
	internal class PlaylistNotifierWork : IPLNotifierWork {
		private readonly PlaylistChangedDelegate playlistChangedDelegate;
		private readonly IPlaylist playlist;
		private readonly LoadingState loadingState;
		
		public PlaylistNotifierWork(PlaylistChangedDelegate playlistChangedDelegate, IPlaylist playlist, LoadingState loadingState) {
			this.playlistChangedDelegate = playlistChangedDelegate;
			this.playlist = playlist;
			this.loadingState = loadingState;
		}
		
		public void DoNotify() {
			this.playlistChangedDelegate(this.playlist, this.loadingState);
		}
	}
}
