/*
 * Links a song-list container control to previewing and purchasing. The constructor wires the
 * control's events once for the controller's lifetime. Start with results re-subscribes to
 * download progress, creates a new preview playback controller and shows the page. Buy, album and
 * page events are re-raised as the controller's own events, the page event carrying the stored
 * search term. Stop detaches download progress and stops preview, and acts only after a Start.
 */
using System;
using System.Windows.Forms;
using LanviRo.Desktop.Classes;
using LanviRo.Desktop.Controls;
using LanviRo.Desktop.Interfaces;
using LanviRo.Desktop.Forms.Properties;
using static LanviRo.Infrastructure.Themes.ThemeManager;
using LanviRo.Model.Interfaces;
using LanviRo.Publishing.Plugins;
using Solbenex.Components.Common;
using Solbenex.Repository;
using Track = LanviRo.Infrastructure.Themes.ThemeManager.Track;

namespace LanviRo.Desktop.Controllers
{
    class SongListController : IController, IPlayerController
    {
        /// <summary>
        /// Empty default handlers let these events be raised without a null check.
        /// </summary>
        public event EventHandler<TrackEventArgs> BuyTrack = (d, e) => { };
        public event EventHandler<GoToPageEventArgs> GoToPage = (d, e) => { };
        public event EventHandler<AlbumASINEventArgs> AlbumClick = (d, e) => { };
        private string SearchTerm { get; set; }
        private readonly SonglistContainerControl songlistContainerControl;
        private readonly PurchaseManager purchaseManager;
        /// <summary>
        /// Makes Stop do nothing unless a Start has run since the last Stop.
        /// </summary>
        private bool started;
        private StorePlaybackController playbackController;

        public SongListController(SonglistContainerControl songlistContainerControl, PurchaseManager purchaseManager)
        {
            this.songlistContainerControl = songlistContainerControl;
            this.purchaseManager = purchaseManager;

            songlistContainerControl.GoToPage += OnGoToPage;
            songlistContainerControl.TermsOfUseClicked += OnTermsOfUseClicked;
            songlistContainerControl.BuyTrack += OnBuyTrack;
            songlistContainerControl.PreviewTrack += OnPreviewTrack;
            songlistContainerControl.AlbumClick += OnAlbumClick;
        }

        #region IController Members

        /// <summary>
        /// Only the overload taking search results can start this controller.
        /// </summary>
        public void Start()
        {
            throw new NotSupportedException();
        }

        public void Start(SearchResults<Track> tracksFound, string searchTerm, int pageNumber, int pageCount)
        {
            // Stopping first keeps repeated Starts from adding DownloadProgress twice, and ends
            // any running preview before its controller is replaced.
            Stop();

            SearchTerm = searchTerm;
            purchaseManager.DownloadProgress += purchaseManager_DownloadProgress;
            playbackController = new StorePlaybackController(songlistContainerControl.PlayerView);

            songlistContainerControl.ShowSearchResults(tracksFound, pageNumber, pageCount);

            started = true;
        }

        public void Stop()
        {
            if (started)
            {
                purchaseManager.DownloadProgress -= purchaseManager_DownloadProgress;
                StopPlayback();
                started = false;
            }
        }

        #endregion




        #region Playback Members

        /// <summary>
        /// playbackController stays null until the first Start.
        /// </summary>
        public void StopPlayback()
        {
            if (playbackController != null)
            {
                playbackController.Stop();
            }
        }

        #endregion

        public static void OnTermsOfUseClicked(object sender, EventArgs e)
        {
            if (!CommonFunctions.OpenBrowser(Resources.TermsOfUseLink))
                MessageBox.Show(String.Format(System.Globalization.CultureInfo.CurrentUICulture, Resources.UnableToOpenLink, Resources.TermsOfUseLink));
        }

        /// <summary>
        /// Passes the search term stored by the last Start along with the requested page.
        /// </summary>
        private void OnGoToPage(object sender, PaginatorEventArgs e)
        {
            GoToPage(this, new GoToPageEventArgs(e.Page, SearchTerm));
        }

        #region Purchase Progress Members

        /// <summary>
        /// Redraws the track row for the purchase whose download progressed.
        /// </summary>
        void purchaseManager_DownloadProgress(object sender, PurchaseDownloadEventArgs e)
        {
            songlistContainerControl.UpdateTrackDisplay(e.Purchase);
        }

        #endregion

        /// <summary>
        /// Depends on Start having created playbackController.
        /// </summary>
        private void OnPreviewTrack(object sender, TrackPlaybackEventArgs e)
        {
            playbackController.Playback(e.Track);
        }

        private void OnBuyTrack(object sender, TrackEventArgs e)
        {
            BuyTrack(this, e);
        }

        private void OnAlbumClick(object sender, AlbumASINEventArgs e) {
            AlbumClick(this, e);
        }
    }
}
