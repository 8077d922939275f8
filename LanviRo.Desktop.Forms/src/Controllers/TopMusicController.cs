/*
 * Drives the store's top music results view. It shows a page of albums and tracks, queues their
 * artwork for loading, plays previews, and reflects purchase download progress in the view. Most
 * view events are re-raised to the owner, and paging and see-all requests carry the current search
 * term. The parameterless Start throws, so callers use the overload. That overload first calls
 * Stop, so purchase progress handlers are not attached twice. Stop removes those handlers and
 * halts preview playback.
 */
using System;

using LanviRo.Desktop.Classes;
using LanviRo.Desktop.Controls;
using LanviRo.Desktop.Interfaces;

using LanviRo.Infrastructure.Themes;

using Solbenex.Components.Common;
using Solbenex.Repository;

namespace LanviRo.Desktop.Controllers
{
	public class TopMusicController : IController, IPlayerController
	{
		public event EventHandler<GoToPageEventArgs> GoToPage = delegate { };
		public event EventHandler<TrackEventArgs> BuyTrack = delegate { };
		public event EventHandler<AlbumEventArgs> BuyAlbum = delegate { };

		private readonly TopMusicControl topMusicControl;
		private StorePlaybackController playbackController;
		/// <summary>
		/// Set at the end of the Start overload. It guards Stop so handlers are removed only after
		/// they were added, and only once.
		/// </summary>
		private bool started;
		private string SearchTerm { get; set; }
		private readonly PurchaseManager purchaseManager;

		/// <summary>
		/// These are public delegate fields rather than events, so code outside the class can also
		/// invoke or reassign them.
		/// </summary>
		public EventHandler<SeeAllEventArgs> SeeAllAlbums = delegate { };
		public EventHandler<SeeAllEventArgs> SeeAllSongs = delegate { };
		public EventHandler<TrackEventArgs> SongClick = delegate { };
		public EventHandler<AlbumASINEventArgs> AlbumClick = delegate { };

		public TopMusicController( TopMusicControl topMusicControl, PurchaseManager purchaseManager )
		{
			this.topMusicControl = topMusicControl;
			this.purchaseManager = purchaseManager;

			topMusicControl.SeeTopAlbums += OnSeeTopAlbums;
			topMusicControl.SeeTopSongs += OnSeeTopSongs;
			topMusicControl.AlbumClick += OnAlbumClick;
			topMusicControl.SongClick += OnSongClick;
			topMusicControl.GoToPage += OnGoToPage;
			topMusicControl.BuyTrack += OnBuyTrack;
			topMusicControl.BuyAlbum += OnBuyAlbum;
			topMusicControl.PreviewTrack += OnPreviewTrack;
			// Terms-of-use clicks go straight to a static handler on SongListController.
			topMusicControl.TermsOfUseClicked += SongListController.OnTermsOfUseClicked;
        }

		public void Start()
		{
			throw new NotSupportedException();
		}

		public void Start( string searchTerm, ThemeManager.SearchResults<ThemeManager.Album> albumsToShow, ThemeManager.SearchResults<ThemeManager.Track> tracksToShow, int pageNumber, int pageCount, bool newReleases )
		{
			Stop();

			// The shared artwork queue is emptied before this page's items are added.
			AlbumArtworker.Instance.Clear();

			purchaseManager.AlbumDownloadProgress += OnAlbumDownloadProgress;
			purchaseManager.DownloadProgress += OnSongDownloadProgress;

			// A new playback controller is made for each page. The previous one is stopped by Stop
			// above when a session was running.
			playbackController = new StorePlaybackController( topMusicControl );

			SearchTerm = searchTerm;

			topMusicControl.ShowResults( searchTerm, albumsToShow, tracksToShow, pageNumber, pageCount, newReleases );

			// Either result set may be null. Each album and track is queued with its image and
			// ASIN, and ThumbnailUpdated hands the loaded thumbnail back to the view by ASIN.
			if ( albumsToShow != null )
			{
				foreach ( ThemeManager.Album album in albumsToShow )
				{
					AlbumArtworker.Instance.AddLast( new AlbumArtworkerInfo( album.Image, album.ASIN, ThumbnailUpdated ) );
				}
			}

			if ( tracksToShow != null )
			{
				foreach ( ThemeManager.Track track in tracksToShow )
				{
					AlbumArtworker.Instance.AddLast( new AlbumArtworkerInfo( track.Image, track.ASIN, ThumbnailUpdated ) );
				}
			}

			started = true;
		}

		public void Stop()
		{
			if ( started )
			{
				purchaseManager.AlbumDownloadProgress -= OnAlbumDownloadProgress;
				purchaseManager.DownloadProgress -= OnSongDownloadProgress;

				StopPlayback();
				started = false;
			}
		}

		public void StopPlayback()
		{
			if ( playbackController != null )
				playbackController.Stop();
		}

		private void OnBuyAlbum( object sender, AlbumEventArgs e )
		{
			BuyAlbum.Invoke( this, e );
		}

		private void OnPreviewTrack( object sender, TrackPlaybackEventArgs e )
		{
			// Relies on the Start overload having created playbackController.
			playbackController.Playback( e.Track );
		}

		private void OnBuyTrack( object sender, TrackEventArgs e )
		{
			BuyTrack.Invoke( this, e );
		}

		private void OnGoToPage( object sender, PaginatorEventArgs e )
		{
			// Paging passes on the requested page together with the search term saved in Start.
			GoToPage.Invoke( this, new GoToPageEventArgs( e.Page, SearchTerm ) );
		}

		private void OnSeeTopAlbums(object sender, EventArgs e)
		{
			// See-all requests keep the original sender and attach the saved search term.
			this.SeeAllAlbums( sender, new SeeAllEventArgs( this.SearchTerm ) );
		}

		private void OnSeeTopSongs(object sender, EventArgs e)
		{
			this.SeeAllSongs( sender, new SeeAllEventArgs( this.SearchTerm ) );
		}

		private void OnAlbumClick(object sender, AlbumASINEventArgs e)
		{
			AlbumClick( sender, e );
		}

		private void OnSongClick(object sender, TrackEventArgs e)
		{
			SongClick( sender, e );
		}

		private void OnAlbumDownloadProgress( object sender, AlbumPurchaseEventArgs e )
		{
			// Progress updates reach the view only between Start and Stop, while the handlers are
			// attached.
			topMusicControl.UpdateAlbumDisplay( e.Purchase );
		}

		private void OnSongDownloadProgress( object sender, PurchaseDownloadEventArgs e )
		{
			topMusicControl.UpdateSongDisplay( e.Purchase );
		}

		private void ThumbnailUpdated(Thumbnail thumbnail, string asin)
		{
			topMusicControl.ThumbnailUpdated( thumbnail, asin );
		}
	}
}
