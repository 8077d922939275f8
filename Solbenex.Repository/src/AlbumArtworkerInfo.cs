/*
 * Fetches one album thumbnail. DoWork serves it from the shared AlbumArtworker cache, keyed by the
 * URI string, or starts an asynchronous download whose completion caches it and calls
 * ThumbnailUpdated with the tag. DoCancel and the completion handler share the Cancel flag under a
 * lock on the instance.
 */
using System;
using System.Net;
using Solbenex.Components.Common;

namespace Solbenex.Repository {
	public class AlbumArtworkerInfo : IAlbumArtworkerInfo {
		#region Properties
		public Uri ImageUri { get; private set; }

		public string Tag { get; private set; }

		public ThumbnailUpdated<string> ThumbnailUpdated { get; private set; }

		private WebClient WebClient { get; set; }

		internal bool Cancel { get; set; }
		#endregion Properties

		#region Constructors

		public AlbumArtworkerInfo(Uri imageUri, string tag, ThumbnailUpdated<string> thumbnailUpdated) {
			this.ImageUri = imageUri;
			this.Tag = tag;
			this.ThumbnailUpdated = thumbnailUpdated;
			this.WebClient = null;
			this.Cancel = false;
		}
		#endregion Constructors

		#region IAlbumArtworkerInfo Methods

		void IAlbumArtworkerInfo.DoWork() {
			if (AlbumArtworker.Cache.Contains(this.ImageUri.ToString())) {
				this.ThumbnailUpdated(AlbumArtworker.Cache.Get(this.ImageUri.ToString()), this.Tag);
				return;
			}

			WebClient webClient;
			// Checking Cancel and storing the client under the same lock as DoCancel means a
			// cancel either stops the download from starting or finds the client to cancel.
			lock (this) {
				if (this.Cancel)
					return;

				webClient = new System.Net.WebClient();
				webClient.DownloadDataCompleted += new DownloadDataCompletedEventHandler(OnDownloadDataCompleted);
				webClient.UseDefaultCredentials = true;
				// The instance itself is passed as user state so that the static completion
				// handler can recover it.
				webClient.DownloadDataAsync(this.ImageUri, this);

				this.WebClient = webClient;
			}
		}

		bool IAlbumArtworkerInfo.DoCancel() {
			lock (this) {
				this.Cancel = true;

				if (this.WebClient != null) {
					this.WebClient.CancelAsync();
					return true;
				} else {
					return false;
				}
			}
		}

		private static void OnDownloadDataCompleted(object sender, DownloadDataCompletedEventArgs e) {
			var userObject = (AlbumArtworkerInfo)e.UserState;
			lock (userObject) {
				// A download that was cancelled or that failed is dropped without caching or
				// notifying.
				if (userObject.Cancel || e.Cancelled || e.Error != null)
					return;

				var thumbnail = new Thumbnail(e.Result);
				AlbumArtworker.Cache.Add(userObject.ImageUri.ToString(), thumbnail);
				userObject.ThumbnailUpdated(thumbnail, userObject.Tag);
			}
		}
		#endregion IAlbumArtworkerInfo Methods
	}
}
