using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using LanviRo.Desktop.Interfaces;
using LanviRo.Infrastructure.Themes;

namespace LanviRo.Desktop.Controls
{
    /// <summary>
    /// The store page that lists one page of songs, with a pager and the terms-of-use link. The
    /// song list previews and buys; its events and the pager's are passed on. Results arrive from
    /// the store's worker threads and are shown on the UI thread. It lives beside the store views
    /// because its pager reports the desktop's page event, and in this namespace because its
    /// controller looks for it beside the other store controls.
    /// </summary>
    public class SonglistContainerControl : UserControl
    {
        private int pageNumber;
        private int pageCount;

        private TableLayoutPanel pnlContent;
        private Label lblHeader;
        private SongListControl songList;
        private FlowLayoutPanel pnlPager;
        private LinkLabel lnkPrevious;
        private Label lblPage;
        private LinkLabel lnkNext;
        private LinkLabel lnkTermsOfUse;

        public event EventHandler<PaginatorEventArgs> GoToPage = delegate { };
        public event EventHandler TermsOfUseClicked = delegate { };
        public event EventHandler<TrackEventArgs> BuyTrack = delegate { };
        public event EventHandler<TrackPlaybackEventArgs> PreviewTrack = delegate { };
        public event EventHandler<AlbumASINEventArgs> AlbumClick = delegate { };

        public SonglistContainerControl()
        {
            InitializeComponent();
            songList.BuyTrack += (sender, e) => BuyTrack(this, e);
            songList.PreviewTrack += (sender, e) => PreviewTrack(this, e);
            songList.AlbumClick += (sender, e) => AlbumClick(this, e);
        }

        /// <summary>
        /// Previews play through the song list, which shows their state.
        /// </summary>
        public IPlayerView PlayerView
        {
            get { return songList; }
        }

        /// <summary>
        /// Shows a page of songs; the songs are numbered on from the songs of the pages before.
        /// </summary>
        public void ShowSearchResults(ThemeManager.SearchResults<ThemeManager.Track> tracks, int pageNumber, int pageCount)
        {
            if (InvokeRequired)
            {
                Invoke((MethodInvoker)(() => ShowSearchResults(tracks, pageNumber, pageCount)));
                return;
            }

            this.pageNumber = pageNumber;
            this.pageCount = pageCount;

            songList.ClearTrackDisplay();
            int sequenceStart = tracks != null && pageNumber > 0 ? (pageNumber - 1) * tracks.PageSize + 1 : 1;
            songList.ShowSearchResults(tracks != null ? (IList<ThemeManager.Track>)tracks : new List<ThemeManager.Track>(), sequenceStart);
            lblHeader.Text = tracks != null && tracks.TotalCount > 0
                ? string.Format(CultureInfo.CurrentUICulture, "{0} songs", tracks.TotalCount)
                : "No songs were found.";

            pnlPager.Visible = pageCount > 1;
            lnkPrevious.Enabled = pageNumber > 1;
            lnkNext.Enabled = pageNumber < pageCount;
            lblPage.Text = string.Format(CultureInfo.CurrentUICulture, "Page {0} of {1}", pageNumber, pageCount);
        }

        public void UpdateTrackDisplay(TrackPurchase purchase)
        {
            if (InvokeRequired)
            {
                BeginInvoke((MethodInvoker)(() => UpdateTrackDisplay(purchase)));
                return;
            }
            songList.UpdateTrackDisplay(purchase);
        }

        private void lnkPrevious_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (pageNumber > 1)
                GoToPage(this, new PaginatorEventArgs(pageNumber - 1));
        }

        private void lnkNext_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (pageNumber < pageCount)
                GoToPage(this, new PaginatorEventArgs(pageNumber + 1));
        }

        private void lnkTermsOfUse_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            TermsOfUseClicked(this, EventArgs.Empty);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            pnlContent = new TableLayoutPanel();
            lblHeader = new Label();
            songList = new SongListControl();
            pnlPager = new FlowLayoutPanel();
            lnkPrevious = new LinkLabel();
            lblPage = new Label();
            lnkNext = new LinkLabel();
            lnkTermsOfUse = new LinkLabel();
            pnlContent.SuspendLayout();
            pnlPager.SuspendLayout();
            SuspendLayout();
            // 
            // pnlContent
            // 
            pnlContent.AutoScroll = true;
            pnlContent.ColumnCount = 1;
            pnlContent.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            pnlContent.Controls.Add(lblHeader, 0, 0);
            pnlContent.Controls.Add(songList, 0, 1);
            pnlContent.Controls.Add(pnlPager, 0, 2);
            pnlContent.Controls.Add(lnkTermsOfUse, 0, 3);
            pnlContent.Dock = DockStyle.Fill;
            pnlContent.Name = "pnlContent";
            pnlContent.Padding = new Padding(10);
            pnlContent.RowCount = 5;
            pnlContent.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            pnlContent.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            pnlContent.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            pnlContent.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            pnlContent.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            // 
            // lblHeader
            // 
            lblHeader.AutoSize = true;
            lblHeader.Font = new Font("Microsoft Sans Serif", 14F, FontStyle.Bold, GraphicsUnit.Point, 0);
            lblHeader.ForeColor = Color.FromArgb(64, 64, 64);
            lblHeader.Margin = new Padding(3, 3, 3, 10);
            lblHeader.Name = "lblHeader";
            // 
            // songList
            // 
            songList.Dock = DockStyle.Fill;
            songList.Name = "songList";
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
            // SonglistContainerControl
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.White;
            Controls.Add(pnlContent);
            Name = "SonglistContainerControl";
            Size = new Size(700, 500);
            pnlPager.ResumeLayout(false);
            pnlPager.PerformLayout();
            pnlContent.ResumeLayout(false);
            pnlContent.PerformLayout();
            ResumeLayout(false);
        }

        #endregion
    }
}
