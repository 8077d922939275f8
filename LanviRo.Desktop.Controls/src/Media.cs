/*
 * Models a track's store purchase state, orders podcast list items by publication date and draws
 * one song row with art, labels and a buy control. The SongControl constructor reads a theme track
 * once to fill labels and lay out the purchase area, depending on explicit, release, album-only
 * and free flags. Later, callers push a thumbnail through SetImage, purchase progress as an
 * IPurchase such as TrackPurchase through UpdateDisplay, and streaming state through
 * PlaybackStatus. Clicks on the labels, buy button and art become typed events carrying the same
 * track.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using LanviRo.Desktop.Controls.Properties;
using LanviRo.Infrastructure.Themes;
using Solbenex;
using Solbenex.Components;
using Solbenex.Components.Common;
using LanviRo.Model.Implementation;
using Solbenex.Repository;

namespace LanviRo.Desktop.Controls {
	public struct TrackPurchase : IPurchase {
		private readonly string trackId;
		private readonly PurchaseTransactionState purchaseState;
		private readonly int downloadProgress;

		public TrackPurchase(string trackId, PurchaseTransactionState state) {
			this.trackId = trackId;
			this.purchaseState = state;
			// Progress is 100 only for DownloadComplete; every other state starts at 0.
			this.downloadProgress = state == PurchaseTransactionState.DownloadComplete ? 100 : 0;
		}

		/// <summary>
		/// Always yields the Downloading state; the progress value is stored unchecked.
		/// </summary>
		public TrackPurchase(string trackId, int downloadProgress) {
			this.downloadProgress = downloadProgress;
			this.trackId = trackId;
			this.purchaseState = PurchaseTransactionState.Downloading;
		}

		/// <summary>
		/// Gives status text for in-flight or failed states; DownloadComplete and any other state
		/// yield an empty string.
		/// </summary>
		public override string ToString() {
			switch (purchaseState) {
				case PurchaseTransactionState.Downloading:
					return Resources.MusicStoreDownloadingTrack;
				case PurchaseTransactionState.Purchasing:
					return Resources.MusicStorePurchasing;
				case PurchaseTransactionState.PendingDownload:
					return Resources.MusicStorePendingDownload;
				case PurchaseTransactionState.DownloadFailed:
					return Resources.MusicStoreDownloadFailed;
				default:
					return string.Empty;
			}
		}

		#region IPurchase Members

		public string Id {
			get { return trackId; }
		}

		public PurchaseTransactionState PurchaseState {
			get { return purchaseState; }
		}

		public int Progress {
			get { return downloadProgress; }
		}

		#endregion
	}

	public class PodcastListViewItemComparer : IComparer {
		#region IComparer Members

		/// <summary>
		/// Both arguments must be MediaListViewItem or the casts throw; if either holds non-podcast
		/// media, the result is -1.
		/// </summary>
		public int Compare(object x, object y) {
			int ret = -1;
			IPodcastMedia podcastMediaX = ((MediaListViewItem)x).Media as IPodcastMedia;
			IPodcastMedia podcastMediaY = ((MediaListViewItem)y).Media as IPodcastMedia;
			if (podcastMediaX == null || podcastMediaY == null)
				return ret;
			try {
				// Arguments are swapped to sort newest first: if X was published after Y, the
				// result is negative and X comes first; any exception leaves -1.
				ret = DateTime.Compare(podcastMediaY.PublicationDate, podcastMediaX.PublicationDate);
			}
			catch {
			}
			return ret;
		}

		#endregion
	}


	public partial class SongControl : UserControl {
		StreamingPlaybackStatus playbackStatus;

		[Category("Action")]
		[Description("Fires when the song info portion is clicked")]
		public event EventHandler<TrackEventArgs> SongClick = delegate { };
		[Category("Action")]
		[Description("Fires when the album info portion is clicked")]
		public event EventHandler<AlbumASINEventArgs> AlbumClick = delegate { };
		[Category("Action")]
		[Description("Fires when the buy button is clicked")]
		public event EventHandler<TrackEventArgs> BuyTrack = delegate { };
		[Category("Action")]
		[Description("Fires when the album art is clicked or tapped")]
		public event EventHandler<TrackEventArgs> PreviewClick = delegate { };

		/// <summary>
		/// Kept so click handlers can hand the same track to subscribers.
		/// </summary>
		private readonly LanviRo.Infrastructure.Themes.ThemeManager.Track Track;

		public StreamingPlaybackStatus PlaybackStatus {
			get { return playbackStatus; }
			// Pushes the status to the art control and recomputes whether its overlay shows.
			set {
				playbackStatus = value;
				albumArt.PlaybackStatus = value;
				UpdateShowPlayback();
			}
		}

		public SongControl(LanviRo.Infrastructure.Themes.ThemeManager.Track track) {
			Track = track;
			DoubleBuffered = true;
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
			UpdateStyles();
			InitializeComponent();
			// Right edge is saved before the purchase control is resized so it can be
			// right-aligned again below.
			int right = purchaseControl.Right;

			albumArt.Thumbnail = Solbenex.Repository.Thumbnailer.Instance.GetDefaultForMedia(Solbenex.Components.Common.MediaType.Music);
			title.Text = track.Title;
			artist.Text = track.Creator;
			explicitText.Visible = track.IsExplicit;
			// Without the explicit tag, the buy control is centred vertically in the row.
			if (!track.IsExplicit)
				purchaseControl.Top = (Height - purchaseControl.Height) / 2;
			// Purchasable only when released, purchasable, and not restricted to album purchase.
			purchaseControl.IsAvailable = track.IsReleased && track.CanPurchase && !track.IsForAlbumOnly;
			if (!purchaseControl.IsAvailable) {
				string text;
				if (!track.IsReleased)
					text = string.Format(Resources.AvailableDate, Environment.NewLine, track.ReleaseDate.ToString(Resources.AvailableDateFormatShort));
				else if (track.IsForAlbumOnly)
					text = Resources.BuyButtonColumnAlbumOnly;
				else
					text = string.Format(Resources.TemporarilyUnavailable, Environment.NewLine);
				purchaseControl.AvailableText = text;
				// move up because there are two lines in the text
				purchaseControl.Top -= 13;
				// Height grows by the same 13 that Top moved, so the bottom edge stays put; 23
				// becomes 36.
				purchaseControl.Height += 13;
			} else {
				if (track.IsFree) {
					purchaseControl.BuyButtonText = Resources.FreeDownload;
					// free stuff has less space for the free text
					title.Size = new Size(title.Size.Width - 10, title.Size.Height);
					artist.Size = new Size(artist.Size.Width - 10, artist.Size.Height);
				} else {
					purchaseControl.BuyButtonText = string.Format(Resources.BuyFor, track.Price);
				}
			}
			// Right-aligns to the saved edge: with right 315 and width 95, Left becomes 220.
			purchaseControl.Left = right - purchaseControl.Width;
			// Puts the explicit tag's right edge under the buy button's right edge.
			explicitText.Left = purchaseControl.Left + purchaseControl.ButtonWidth - explicitText.Width;

			toolTip.SetToolTip(albumArt, title.Text);
			toolTip.SetToolTip(title, title.Text);
			toolTip.SetToolTip(artist, artist.Text);
		}

		public void SetImage(Solbenex.Components.Common.Thumbnail thumbnail) {
			albumArt.Thumbnail = thumbnail;
			// Invalidate forces a repaint with the new art.
			albumArt.Invalidate();
		}

		public void UpdateDisplay(IPurchase purchase) {
			purchaseControl.UpdateDisplay(purchase);
		}

		private void Song_Click(object sender, EventArgs e) {
			SongClick(this, new TrackEventArgs(Track));
		}

		private void Buy_Click(object sender, EventArgs e) {
			// Album-only tracks send the buy click to AlbumClick with the album ASIN instead of
			// BuyTrack.
			if (Track.IsForAlbumOnly) {
				AlbumClick(this, new AlbumASINEventArgs(Track.AlbumASIN));
			} else {
				BuyTrack(this, new TrackEventArgs(Track));
			}
		}

		private void albumArt_MouseEnter(object sender, EventArgs e) {
			// Streamable tracks show the playback overlay on hover; others only show a hand
			// cursor.
			if (Track.CanStream)
				albumArt.ShowPlaybackStatus = true;
			else
				Cursor = Cursors.Hand;
		}

		private void albumArt_MouseLeave(object sender, EventArgs e) {
			// On leave, the overlay stays only if playback is running.
			if (Track.CanStream)
				UpdateShowPlayback();
			else
				Cursor = Cursors.Default;
		}

		private void UpdateShowPlayback() {
			// Overlay is visible while Playing or Starting, hidden for any other status.
			albumArt.ShowPlaybackStatus = ((PlaybackStatus == StreamingPlaybackStatus.Playing) || (PlaybackStatus == StreamingPlaybackStatus.Starting));
		}

		private void albumArt_Click(object sender, EventArgs e) {
			// Clicking art of a non-streamable track does nothing.
			if (Track.CanStream)
				PreviewClick(this, new TrackEventArgs(Track));
		}
	}
}
