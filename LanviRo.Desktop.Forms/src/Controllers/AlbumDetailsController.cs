/*
 * Drives the album details screen. It hides the song list's Album column, re-raises buy-track,
 * album-click and buy-album requests from the control as its own events, plays track previews, and
 * keeps the shown purchase state in step with the purchase manager's download progress.
 * Start(album) ends any previous session, subscribes to download progress, and shows the album
 * with any existing purchase of it. Stop removes those subscriptions and stops preview playback.
 */
using System;
using System.Windows.Forms;
using System.Globalization;

using Solbenex.Components.Common;

using LanviRo.Desktop.Classes;
using LanviRo.Desktop.Controls;
using LanviRo.Desktop.Interfaces;
using LanviRo.Infrastructure.Themes;

using Properties = LanviRo.Desktop.Forms.Properties;

namespace LanviRo.Desktop.Controllers
{
    internal class AlbumDetailsController : IController, IPlayerController
    {
        private readonly PurchaseManager purchaseManager;
        private readonly AlbumDetailsControl albumDetailsControl;
        private StorePlaybackController playbackController;
        /// <summary>
        /// Set by Start(album) and cleared by Stop, so the purchase handlers are detached at most
        /// once per Start and a repeated Stop does nothing.
        /// </summary>
        private bool started;

        public event EventHandler<TrackEventArgs> BuyTrack = delegate {};
        public event EventHandler<AlbumASINEventArgs> AlbumClick = delegate {};
        public event EventHandler<AlbumEventArgs> BuyAlbum = delegate {};

        internal AlbumDetailsController(AlbumDetailsControl albumDetailsControl, PurchaseManager purchaseManager)
        {
            this.albumDetailsControl = albumDetailsControl;
            this.purchaseManager = purchaseManager;

            // The column lookup by name returns null when no column is named Album, and the check
            // keeps that case from throwing.
            DataGridViewColumn col = albumDetailsControl.SongListControl.dataGridView.Columns["Album"];
            if (col != null)
                col.Visible = false;

            albumDetailsControl.SongListControl.BuyTrack += OnBuyTrack;
            albumDetailsControl.SongListControl.PreviewTrack += OnPreviewTrack;
            albumDetailsControl.SongListControl.AlbumClick += OnAlbumClick;
            albumDetailsControl.BuyAlbum += OnBuyAlbum;
            albumDetailsControl.TermsOfUseClicked += OnTermsOfUseClicked;
        }

        #region IController Members

        public void Start()
        {
            throw new NotImplementedException();
        }

        public void Start(ThemeManager.Album album)
        {
            // Stopping first means that moving from one album to another never leaves the progress
            // handlers attached twice or the previous preview playing.
            Stop();

            albumDetailsControl.SongListControl.ClearTrackDisplay();
            purchaseManager.DownloadProgress += OnDownloadProgress;
            purchaseManager.AlbumDownloadProgress += OnAlbumDownloadProgress;
            // Each album gets a new playback controller; the one before it was stopped by the Stop
            // call above.
            playbackController = new StorePlaybackController(albumDetailsControl.SongListControl);
            albumDetailsControl.ShowResults(album);
            // The purchase is looked up by the album's ASIN; for an album never bought there is no
            // value, and the display stays as ShowResults drew it.
            AlbumPurchase? albumPurchase = purchaseManager.GetAlbumPurchase(album.ASIN);
            if (albumPurchase.HasValue)
                albumDetailsControl.UpdateDisplay(albumPurchase.Value);

            started = true;
        }

        public void Stop()
        {
            if (started)
            {
                purchaseManager.DownloadProgress -= OnDownloadProgress;
                purchaseManager.AlbumDownloadProgress -= OnAlbumDownloadProgress;
                StopPlayback();
                started = false;
            }
        }
        #endregion

        public void StopPlayback()
        {
            if (playbackController != null)
                playbackController.Stop();
        }

        /// <summary>
        /// Static because it uses no instance state; when the browser cannot be opened, the link
        /// text is formatted into the UnableToOpenLink message instead.
        /// </summary>
        static void OnTermsOfUseClicked(object sender, EventArgs e)
        {
            if (!CommonFunctions.OpenBrowser(Properties.Resources.TermsOfUseLink))
                MessageBox.Show(string.Format(CultureInfo.CurrentUICulture, Properties.Resources.UnableToOpenLink, Properties.Resources.TermsOfUseLink));
        }

        void OnBuyAlbum(object sender, AlbumEventArgs e)
        {
            BuyAlbum(this, e);
        }

        void OnPreviewTrack(object sender, TrackPlaybackEventArgs e)
        {
            // playbackController is created only in Start(album), so previews work only after an
            // album has been started.
            playbackController.Playback(e.Track);
        }

        void OnBuyTrack(object sender, TrackEventArgs e)
        {
            BuyTrack(this, e);
        }

        void OnAlbumClick(object sender, AlbumASINEventArgs e)
        {
            AlbumClick(this, e);
        }

        /// <summary>
        /// Both progress handlers pass the updated purchase straight to the control, which redraws
        /// that purchase's state.
        /// </summary>
        void OnDownloadProgress(object sender, PurchaseDownloadEventArgs e)
        {
            albumDetailsControl.UpdateDisplay(e.Purchase);
        }

        void OnAlbumDownloadProgress(object sender, AlbumPurchaseEventArgs e)
        {
            albumDetailsControl.UpdateDisplay(e.Purchase);
        }
    }
}
