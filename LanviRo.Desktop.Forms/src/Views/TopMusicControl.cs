/*
 * Renders one store page: a header, a wrapping panel of album tiles, a song list, a pager and a
 * terms link, stacked in one column inside a scrolling panel. ShowResults rebuilds the page and
 * keeps the tiles in a dictionary keyed by ASIN, so later purchase and thumbnail updates can find
 * their tile. Calls from other threads are marshalled to the UI thread first: ShowResults waits
 * through Invoke, while the update methods queue through BeginInvoke. Clicks on tiles, songs and
 * links are raised again as this control's own events, with this control as sender, and previews
 * play through the song list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using LanviRo.Desktop.Interfaces;
using LanviRo.Infrastructure.Themes;
using LanviRo.Model.Interfaces;
using Solbenex.Components.Common;

namespace LanviRo.Desktop.Controls
{
    /// <summary>
    /// A store page of albums and songs: the front page, the search results or one page of the
    /// top albums. Albums are tiles, songs a list that previews and buys; the "see all" links,
    /// the pager and the terms-of-use link are passed on as events. Results arrive from the
    /// store's worker threads and are shown on the UI thread. It lives beside the store views
    /// because its pager reports the desktop's page event, and in this namespace because its
    /// controller looks for it beside the other store controls.
    /// </summary>
    public class TopMusicControl : UserControl, IPlayerView
    {
        /// <summary>
        /// Tiles of the page now shown, keyed by ASIN; purchase and thumbnail updates look them up
        /// here, and ClearAlbums empties it.
        /// </summary>
        private readonly Dictionary<string, AlbumControl> albumControls = new Dictionary<string, AlbumControl>();
        /// <summary>
        /// Kept from the last ShowResults so the pager links can ask for the neighbouring page
        /// within 1..pageCount.
        /// </summary>
        private int pageNumber;
        private int pageCount;

        private Panel pnlScroll;
        private TableLayoutPanel pnlContent;
        private Label lblHeader;
        private FlowLayoutPanel pnlAlbumsHeader;
        private Label lblAlbums;
        private LinkLabel lnkSeeAllAlbums;
        private FlowLayoutPanel pnlAlbums;
        private FlowLayoutPanel pnlSongsHeader;
        private Label lblSongs;
        private LinkLabel lnkSeeAllSongs;
        private SongListControl songList;
        private FlowLayoutPanel pnlPager;
        private LinkLabel lnkPrevious;
        private Label lblPage;
        private LinkLabel lnkNext;
        private LinkLabel lnkTermsOfUse;

        /// <summary>
        /// Every event starts with an empty handler, so raising them needs no null check.
        /// </summary>
        public event EventHandler SeeTopAlbums = delegate { };
        public event EventHandler SeeTopSongs = delegate { };
        public event EventHandler<AlbumASINEventArgs> AlbumClick = delegate { };
        public event EventHandler<TrackEventArgs> SongClick = delegate { };
        public event EventHandler<PaginatorEventArgs> GoToPage = delegate { };
        public event EventHandler<TrackEventArgs> BuyTrack = delegate { };
        public event EventHandler<AlbumEventArgs> BuyAlbum = delegate { };
        public event EventHandler<TrackPlaybackEventArgs> PreviewTrack = delegate { };
        public event EventHandler TermsOfUseClicked = delegate { };

        public TopMusicControl()
        {
            InitializeComponent();
            // The song list's events are raised again with this control as sender.
            songList.BuyTrack += (sender, e) => BuyTrack(this, e);
            songList.PreviewTrack += (sender, e) => PreviewTrack(this, e);
            songList.AlbumClick += (sender, e) => AlbumClick(this, e);
            // Double-clicks on the grid itself are handled here to raise SongClick.
            songList.dataGridView.CellDoubleClick += songList_CellDoubleClick;
        }

        /// <summary>
        /// Shows a page of results; either list may be null. A page count above one shows the
        /// pager, otherwise the "see all" links of the lists that have items.
        /// </summary>
        public void ShowResults(string searchTerm, ThemeManager.SearchResults<ThemeManager.Album> albums,
                                ThemeManager.SearchResults<ThemeManager.Track> tracks, int pageNumber, int pageCount, bool newReleases)
        {
            if (InvokeRequired)
            {
                // Invoke blocks the calling thread until the page is built.
                Invoke((MethodInvoker)(() => ShowResults(searchTerm, albums, tracks, pageNumber, pageCount, newReleases)));
                return;
            }

            this.pageNumber = pageNumber;
            this.pageCount = pageCount;
            // Example: a page count of 1 shows the "see all" links of lists that have items; a
            // count of 3 shows the pager and hides those links.
            bool paged = pageCount > 1;
            // A null list and an empty list both hide their section.
            bool hasAlbums = albums != null && albums.Count > 0;
            bool hasTracks = tracks != null && tracks.Count > 0;

            SuspendLayout();
            try
            {
                // The header looks only at whether each list is null, not whether it is empty; for
                // example, an empty album list with null tracks still reads "Top albums".
                lblHeader.Text = HeaderText(searchTerm, albums != null, tracks != null, newReleases);

                // Old tiles are removed and disposed before the new ones are added.
                ClearAlbums();
                if (hasAlbums)
                {
                    foreach (ThemeManager.Album album in albums)
                    {
                        var albumControl = new AlbumControl(album);
                        albumControl.BuyAlbum += (sender, e) => BuyAlbum(this, e);
                        // Turns the tile's album event into an event that carries only the ASIN.
                        albumControl.AlbumClick = (sender, e) => AlbumClick(this, new AlbumASINEventArgs(e.Album.ASIN));
                        albumControls[album.ASIN] = albumControl;
                        pnlAlbums.Controls.Add(albumControl);
                    }
                }
                pnlAlbumsHeader.Visible = hasAlbums;
                pnlAlbums.Visible = hasAlbums;
                lnkSeeAllAlbums.Visible = hasAlbums && !paged;

                // The list is cleared even when there are no tracks, so old songs do not stay
                // behind the hidden list.
                songList.ClearTrackDisplay();
                if (hasTracks)
                {
                    songList.ShowSearchResults(tracks, 1);
                }
                pnlSongsHeader.Visible = hasTracks;
                songList.Visible = hasTracks;
                lnkSeeAllSongs.Visible = hasTracks && !paged;

                pnlPager.Visible = paged;
                // Example: page 1 of 3 disables Previous, enables Next and shows "Page 1 of 3".
                lnkPrevious.Enabled = pageNumber > 1;
                lnkNext.Enabled = pageNumber < pageCount;
                lblPage.Text = string.Format(CultureInfo.CurrentUICulture, "Page {0} of {1}", pageNumber, pageCount);
            }
            finally
            {
                // In finally, so layout resumes even if building the page throws.
                ResumeLayout(true);
            }
            // Scrolls to the top after layout, so every new page starts at its header.
            pnlScroll.AutoScrollPosition = Point.Empty;
        }

        /// <summary>
        /// A search term takes priority, then new releases, then an albums-only page; anything else
        /// is "Top music".
        /// </summary>
        private static string HeaderText(string searchTerm, bool showsAlbums, bool showsTracks, bool newReleases)
        {
            if (!string.IsNullOrEmpty(searchTerm))
                return string.Format(CultureInfo.CurrentUICulture, "Results for \"{0}\"", searchTerm);
            if (newReleases)
                return "New releases";
            if (showsAlbums && !showsTracks)
                return "Top albums";
            return "Top music";
        }

        /// <summary>
        /// The dictionary is cleared only after the loop, because changing it during enumeration
        /// would throw.
        /// </summary>
        private void ClearAlbums()
        {
            foreach (AlbumControl albumControl in albumControls.Values)
            {
                pnlAlbums.Controls.Remove(albumControl);
                albumControl.Dispose();
            }
            albumControls.Clear();
        }

        /// <summary>
        /// Shows the progress of an album's purchase on its tile.
        /// </summary>
        public void UpdateAlbumDisplay(AlbumPurchase purchase)
        {
            if (InvokeRequired)
            {
                // BeginInvoke queues the call without making the worker thread wait.
                BeginInvoke((MethodInvoker)(() => UpdateAlbumDisplay(purchase)));
                return;
            }
            AlbumControl albumControl;
            // A purchase with a null Id, or for an album not on this page, is ignored.
            if (purchase.Id != null && albumControls.TryGetValue(purchase.Id, out albumControl))
                albumControl.UpdateDisplay(purchase);
        }

        /// <summary>
        /// Shows the progress of a song's purchase in the list.
        /// </summary>
        public void UpdateSongDisplay(TrackPurchase purchase)
        {
            if (InvokeRequired)
            {
                BeginInvoke((MethodInvoker)(() => UpdateSongDisplay(purchase)));
                return;
            }
            // Updates are skipped while the list is hidden, that is, when the page has no songs.
            if (songList.Visible)
                songList.UpdateTrackDisplay(purchase);
        }

        /// <summary>
        /// Puts the fetched cover on the tile of the album with that ASIN.
        /// </summary>
        public void ThumbnailUpdated(Thumbnail thumbnail, string asin)
        {
            if (InvokeRequired)
            {
                BeginInvoke((MethodInvoker)(() => ThumbnailUpdated(thumbnail, asin)));
                return;
            }
            AlbumControl albumControl;
            // A cover that arrives for an album no longer shown, for example after a page change,
            // is dropped.
            if (asin != null && albumControls.TryGetValue(asin, out albumControl))
                albumControl.SetImage(thumbnail);
        }

        #region IPlayerView Members

        /// <summary>
        /// Previews play through the song list, which shows their state.
        /// </summary>
        public IDTMediaPlayer CreatePlayerGraph(Uri sourceUri, double duration)
        {
            return songList.CreatePlayerGraph(sourceUri, duration);
        }

        public void SetPlaybackStatus(StreamingPlaybackStatus status)
        {
            songList.SetPlaybackStatus(status);
        }

        #endregion

        private void songList_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // Header cells report index -1 and are ignored.
            if (e.RowIndex < 0 || e.ColumnIndex < 0)
                return;
            // Only a double-click on the song name column opens the song.
            if (songList.dataGridView.Columns[e.ColumnIndex].Name != SongListControl.SongNameColumn)
                return;
            // Rows whose bound item is not a track are skipped by the as-cast.
            var track = songList.dataGridView.Rows[e.RowIndex].DataBoundItem as ThemeManager.Track;
            if (track != null)
                SongClick(this, new TrackEventArgs(track));
        }

        private void lnkSeeAllAlbums_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            SeeTopAlbums(this, EventArgs.Empty);
        }

        private void lnkSeeAllSongs_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            SeeTopSongs(this, EventArgs.Empty);
        }

        private void lnkPrevious_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Checked again even though the link is disabled on the first page.
            if (pageNumber > 1)
                GoToPage(this, new PaginatorEventArgs(pageNumber - 1));
        }

        private void lnkNext_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Checked again even though the link is disabled on the last page.
            if (pageNumber < pageCount)
                GoToPage(this, new PaginatorEventArgs(pageNumber + 1));
        }

        private void lnkTermsOfUse_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            TermsOfUseClicked(this, EventArgs.Empty);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Tiles created in ShowResults are disposed along with the control.
                ClearAlbums();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// pnlContent docks to the top and grows with its seven auto-sized rows, so pnlScroll
        /// scrolls once the page is taller than the control.
        /// </summary>
        private void InitializeComponent()
        {
            pnlScroll = new Panel();
            pnlContent = new TableLayoutPanel();
            lblHeader = new Label();
            pnlAlbumsHeader = new FlowLayoutPanel();
            lblAlbums = new Label();
            lnkSeeAllAlbums = new LinkLabel();
            pnlAlbums = new FlowLayoutPanel();
            pnlSongsHeader = new FlowLayoutPanel();
            lblSongs = new Label();
            lnkSeeAllSongs = new LinkLabel();
            songList = new SongListControl();
            pnlPager = new FlowLayoutPanel();
            lnkPrevious = new LinkLabel();
            lblPage = new Label();
            lnkNext = new LinkLabel();
            lnkTermsOfUse = new LinkLabel();
            pnlScroll.SuspendLayout();
            pnlContent.SuspendLayout();
            pnlAlbumsHeader.SuspendLayout();
            pnlSongsHeader.SuspendLayout();
            pnlPager.SuspendLayout();
            SuspendLayout();
            // 
            // pnlScroll
            // 
            pnlScroll.AutoScroll = true;
            pnlScroll.Controls.Add(pnlContent);
            pnlScroll.Dock = DockStyle.Fill;
            pnlScroll.Name = "pnlScroll";
            // 
            // pnlContent
            // 
            pnlContent.AutoSize = true;
            pnlContent.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            pnlContent.ColumnCount = 1;
            pnlContent.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            pnlContent.Controls.Add(lblHeader, 0, 0);
            pnlContent.Controls.Add(pnlAlbumsHeader, 0, 1);
            pnlContent.Controls.Add(pnlAlbums, 0, 2);
            pnlContent.Controls.Add(pnlSongsHeader, 0, 3);
            pnlContent.Controls.Add(songList, 0, 4);
            pnlContent.Controls.Add(pnlPager, 0, 5);
            pnlContent.Controls.Add(lnkTermsOfUse, 0, 6);
            pnlContent.Dock = DockStyle.Top;
            pnlContent.Name = "pnlContent";
            pnlContent.Padding = new Padding(10);
            pnlContent.RowCount = 7;
            for (int row = 0; row < 7; row++)
            {
                pnlContent.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            }
            // 
            // lblHeader
            // 
            lblHeader.AutoSize = true;
            lblHeader.Font = new Font("Microsoft Sans Serif", 14F, FontStyle.Bold, GraphicsUnit.Point, 0);
            lblHeader.ForeColor = Color.FromArgb(64, 64, 64);
            lblHeader.Margin = new Padding(3, 3, 3, 10);
            lblHeader.Name = "lblHeader";
            // 
            // pnlAlbumsHeader
            // 
            pnlAlbumsHeader.AutoSize = true;
            pnlAlbumsHeader.Controls.Add(lblAlbums);
            pnlAlbumsHeader.Controls.Add(lnkSeeAllAlbums);
            pnlAlbumsHeader.Name = "pnlAlbumsHeader";
            pnlAlbumsHeader.Visible = false;
            // 
            // lblAlbums
            // 
            lblAlbums.AutoSize = true;
            lblAlbums.Font = new Font("Microsoft Sans Serif", 10F, FontStyle.Bold, GraphicsUnit.Point, 0);
            lblAlbums.Name = "lblAlbums";
            lblAlbums.Text = "Albums";
            // 
            // lnkSeeAllAlbums
            // 
            lnkSeeAllAlbums.AutoSize = true;
            lnkSeeAllAlbums.Margin = new Padding(10, 3, 3, 0);
            lnkSeeAllAlbums.Name = "lnkSeeAllAlbums";
            lnkSeeAllAlbums.TabStop = true;
            lnkSeeAllAlbums.Text = "See all";
            lnkSeeAllAlbums.LinkClicked += lnkSeeAllAlbums_LinkClicked;
            // 
            // pnlAlbums
            // 
            pnlAlbums.AutoSize = true;
            pnlAlbums.Dock = DockStyle.Fill;
            pnlAlbums.Name = "pnlAlbums";
            pnlAlbums.Visible = false;
            pnlAlbums.WrapContents = true;
            // 
            // pnlSongsHeader
            // 
            pnlSongsHeader.AutoSize = true;
            pnlSongsHeader.Controls.Add(lblSongs);
            pnlSongsHeader.Controls.Add(lnkSeeAllSongs);
            pnlSongsHeader.Margin = new Padding(3, 15, 3, 3);
            pnlSongsHeader.Name = "pnlSongsHeader";
            pnlSongsHeader.Visible = false;
            // 
            // lblSongs
            // 
            lblSongs.AutoSize = true;
            lblSongs.Font = new Font("Microsoft Sans Serif", 10F, FontStyle.Bold, GraphicsUnit.Point, 0);
            lblSongs.Name = "lblSongs";
            lblSongs.Text = "Songs";
            // 
            // lnkSeeAllSongs
            // 
            lnkSeeAllSongs.AutoSize = true;
            lnkSeeAllSongs.Margin = new Padding(10, 3, 3, 0);
            lnkSeeAllSongs.Name = "lnkSeeAllSongs";
            lnkSeeAllSongs.TabStop = true;
            lnkSeeAllSongs.Text = "See all";
            lnkSeeAllSongs.LinkClicked += lnkSeeAllSongs_LinkClicked;
            // 
            // songList
            // 
            songList.Dock = DockStyle.Fill;
            songList.Name = "songList";
            songList.Visible = false;
            // 
            // pnlPager
            // 
            pnlPager.AutoSize = true;
            pnlPager.Controls.Add(lnkPrevious);
            pnlPager.Controls.Add(lblPage);
            pnlPager.Controls.Add(lnkNext);
            pnlPager.Margin = new Padding(3, 10, 3, 3);
            pnlPager.Name = "pnlPager";
            pnlPager.Visible = false;
            // 
            // lnkPrevious
            // 
            lnkPrevious.AutoSize = true;
            lnkPrevious.Name = "lnkPrevious";
            lnkPrevious.TabStop = true;
            lnkPrevious.Text = "Previous";
            lnkPrevious.LinkClicked += lnkPrevious_LinkClicked;
            // 
            // lblPage
            // 
            lblPage.AutoSize = true;
            lblPage.Margin = new Padding(10, 0, 10, 0);
            lblPage.Name = "lblPage";
            // 
            // lnkNext
            // 
            lnkNext.AutoSize = true;
            lnkNext.Name = "lnkNext";
            lnkNext.TabStop = true;
            lnkNext.Text = "Next";
            lnkNext.LinkClicked += lnkNext_LinkClicked;
            // 
            // lnkTermsOfUse
            // 
            lnkTermsOfUse.AutoSize = true;
            lnkTermsOfUse.Margin = new Padding(3, 15, 3, 3);
            lnkTermsOfUse.Name = "lnkTermsOfUse";
            lnkTermsOfUse.TabStop = true;
            lnkTermsOfUse.Text = "Terms of use";
            lnkTermsOfUse.LinkClicked += lnkTermsOfUse_LinkClicked;
            // 
            // TopMusicControl
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.White;
            Controls.Add(pnlScroll);
            Name = "TopMusicControl";
            Size = new Size(700, 500);
            pnlPager.ResumeLayout(false);
            pnlPager.PerformLayout();
            pnlSongsHeader.ResumeLayout(false);
            pnlSongsHeader.PerformLayout();
            pnlAlbumsHeader.ResumeLayout(false);
            pnlAlbumsHeader.PerformLayout();
            pnlContent.ResumeLayout(false);
            pnlContent.PerformLayout();
            pnlScroll.ResumeLayout(false);
            pnlScroll.PerformLayout();
            ResumeLayout(false);
        }

        #endregion
    }
}
