/*
 * Captures a media item, its loading state and the callback to inform, so the notification can run
 * later. DoNotify invokes the callback with the captured values.
 */
namespace LanviRo.Model.Implementation {
	
	using Solbenex.Repository;
	
	internal class MediaNotifierWork : IPLNotifierWork {
		private readonly MediaChangedDelegate mediaChangedDelegate;
		private readonly IMedia media;
		private readonly LoadingState loadingState;
		
		public MediaNotifierWork(MediaChangedDelegate mediaChangedDelegate, IMedia media, LoadingState loadingState) {
			this.mediaChangedDelegate = mediaChangedDelegate;
			this.media = media;
			this.loadingState = loadingState;
		}
		
		public void DoNotify() {
			this.mediaChangedDelegate(this.media, this.loadingState);
		}
	}
}
