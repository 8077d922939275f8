/*
 * Shows the store's pages in one panel, one at a time, through a map from page type to page
 * control that the constructor fills. The toolbar's back and forward buttons step the history
 * controller the view owns, and home, search and sign-in are raised as events for a listener to
 * handle. Both history events refresh the enabled state of back and forward on the UI thread, and
 * ShowStoreView refreshes it after each page switch. Calls from other threads are posted with
 * BeginInvoke, except the page switch, which waits with Invoke until it is done.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using LanviRo.Desktop.Controls;
using LanviRo.Desktop.Forms.Properties;
using LanviRo.Desktop.Interfaces;
using LanviRo.Model.Interfaces;

namespace LanviRo.Desktop.Views
{
    /// <summary>
    /// The music store pane: a bar with back, forward, home, the search box, a busy wheel and
    /// the sign-in link, above the store's pages, of which one shows at a time. Back and forward
    /// step through the page history; the other actions are passed on as events. The store's
    /// results arrive on worker threads, so the page switch and the wheel are moved to the UI
    /// thread.
    /// </summary>
    class StoreView : UserControl, IStoreView
    {
        /// <summary>
        /// Created and owned by the view, and handed out through HistoryController; the constructor
        /// subscribes to both of its events.
        /// </summary>
        private readonly IHistoryController historyController = new LanviRo.Model.Implementation.HistoryController();
        /// <summary>
        /// One entry per page type, filled in the constructor; GetControl and ShowStoreView throw
        /// KeyNotFoundException for a type that was never added.
        /// </summary>
        private readonly IDictionary<StoreViewType, Control> pages = new Dictionary<StoreViewType, Control>();

        private FlowLayoutPanel pnlToolbar;
        private Button btnBack;
        private Button btnForward;
        private Button btnHome;
        private TextBox txtSearch;
        private Button btnSearch;
        private ProgressWheel progressWheel;
        private LinkLabel lnkSignIn;
        private Panel pnlPages;
        private TopMusicControl frontPage;
        private TopMusicControl albumsPage;
        private TopMusicControl searchResultsPage;
        private AlbumDetailsControl albumDetailsPage;
        private SonglistContainerControl songListPage;

        /// <summary>
        /// Each event starts with an empty handler, so raising it needs no null check even when
        /// nothing is subscribed.
        /// </summary>
        public event EventHandler SignInSignOut = delegate { };
        public event EventHandler<SearchTextEventArgs> Search = delegate { };
        public event EventHandler Home = delegate { };

        public StoreView()
        {
            InitializeComponent();

            // Must run after InitializeComponent, because before it the page fields are still
            // null.
            pages[StoreViewType.FrontPage] = frontPage;
            pages[StoreViewType.Albums] = albumsPage;
            pages[StoreViewType.SearchResults] = searchResultsPage;
            pages[StoreViewType.AlbumDetails] = albumDetailsPage;
            pages[StoreViewType.SongList] = songListPage;

            // Both events go to one handler, which posts to the UI thread when raised from another
            // thread.
            historyController.HistoryStepAdded += OnHistoryChanged;
            historyController.HistoryNavigated += OnHistoryChanged;
        }

        #region IStoreView Members

        public IHistoryController HistoryController
        {
            get { return historyController; }
        }

        public void ShowProgress()
        {
            // Off the UI thread this is queued and returns before the wheel appears.
            OnUiThread(() => ProgressWheel.ShowProgressWheel(progressWheel));
        }

        public void HideProgress()
        {
            OnUiThread(() => ProgressWheel.HideProgressWheel(progressWheel));
        }

        public Control GetControl(StoreViewType type)
        {
            return pages[type];
        }

        public void SignInSignOutText(string text, bool enabled)
        {
            OnUiThread(() =>
                {
                    lnkSignIn.Text = text;
                    lnkSignIn.Enabled = enabled;
                });
        }

        /// <summary>
        /// Shows that page and hides the others; the search results page also puts its term in
        /// the search box.
        /// </summary>
        public void ShowStoreView(StoreViewType storeItemType, string searchTerm)
        {
            // Invoke blocks the calling thread until the switch has run, so the page is shown when
            // this returns; the re-entered call runs on the UI thread, where InvokeRequired is
            // false.
            if (InvokeRequired)
            {
                Invoke((MethodInvoker)(() => ShowStoreView(storeItemType, searchTerm)));
                return;
            }
            // Only the search results page writes to the search box; other pages leave what the
            // user typed.
            if (storeItemType == StoreViewType.SearchResults)
                txtSearch.Text = searchTerm;
            foreach (KeyValuePair<StoreViewType, Control> page in pages)
            {
                // Exactly one page ends up visible: for Albums, albumsPage is shown and the other
                // four are hidden.
                page.Value.Visible = page.Key == storeItemType;
            }
            // All pages are docked to fill pnlPages, so the shown page is also brought to the top
            // of the z-order.
            pages[storeItemType].BringToFront();
            UpdateHistoryButtons();
        }

        #endregion

        /// <summary>
        /// Runs the method directly on the UI thread; from another thread it is posted with
        /// BeginInvoke, and this returns without waiting.
        /// </summary>
        private void OnUiThread(MethodInvoker method)
        {
            if (InvokeRequired)
                BeginInvoke(method);
            else
                method();
        }

        private void OnHistoryChanged(object sender, EventArgs e)
        {
            OnUiThread(UpdateHistoryButtons);
        }

        private void UpdateHistoryButtons()
        {
            // The buttons mirror the controller's current state; both start disabled until the
            // history reports a step.
            btnBack.Enabled = historyController.CanGoBack;
            btnForward.Enabled = historyController.CanGoForward;
        }

        private void btnBack_Click(object sender, EventArgs e)
        {
            // The controller is asked again before stepping, so a click never calls GoBack when
            // there is nothing to go back to.
            if (historyController.CanGoBack)
                historyController.GoBack();
        }

        private void btnForward_Click(object sender, EventArgs e)
        {
            if (historyController.CanGoForward)
                historyController.GoForward();
        }

        private void btnHome_Click(object sender, EventArgs e)
        {
            Home(this, EventArgs.Empty);
        }

        private void btnSearch_Click(object sender, EventArgs e)
        {
            RunSearch();
        }

        private void txtSearch_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                // Keeps the Enter key press from going on to the text box after it starts the
                // search.
                e.SuppressKeyPress = true;
                RunSearch();
            }
        }

        /// <summary>
        /// An empty search box asks for nothing.
        /// </summary>
        private void RunSearch()
        {
            // Trimmed, so a box holding only spaces starts no search, and the event always gets
            // the trimmed term with false.
            string text = txtSearch.Text.Trim();
            if (text.Length > 0)
                Search(this, new SearchTextEventArgs(text, false));
        }

        private void lnkSignIn_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            SignInSignOut(this, EventArgs.Empty);
        }

        #region Component Designer generated code

        /// <summary>
        /// Builds the toolbar docked at the top and the page panel filling the rest; only the front
        /// page starts visible.
        /// </summary>
        private void InitializeComponent()
        {
            pnlToolbar = new FlowLayoutPanel();
            btnBack = new Button();
            btnForward = new Button();
            btnHome = new Button();
            txtSearch = new TextBox();
            btnSearch = new Button();
            progressWheel = new ProgressWheel();
            lnkSignIn = new LinkLabel();
            pnlPages = new Panel();
            frontPage = new TopMusicControl();
            albumsPage = new TopMusicControl();
            searchResultsPage = new TopMusicControl();
            albumDetailsPage = new AlbumDetailsControl();
            songListPage = new SonglistContainerControl();
            pnlToolbar.SuspendLayout();
            pnlPages.SuspendLayout();
            SuspendLayout();
            // 
            // pnlToolbar
            // 
            pnlToolbar.AutoSize = true;
            pnlToolbar.Controls.Add(btnBack);
            pnlToolbar.Controls.Add(btnForward);
            pnlToolbar.Controls.Add(btnHome);
            pnlToolbar.Controls.Add(txtSearch);
            pnlToolbar.Controls.Add(btnSearch);
            pnlToolbar.Controls.Add(progressWheel);
            pnlToolbar.Controls.Add(lnkSignIn);
            pnlToolbar.Dock = DockStyle.Top;
            pnlToolbar.Name = "pnlToolbar";
            pnlToolbar.Padding = new Padding(3);
            pnlToolbar.TabIndex = 0;
            // 
            // btnBack
            // 
            btnBack.AutoSize = true;
            btnBack.Enabled = false;
            btnBack.Name = "btnBack";
            btnBack.TabIndex = 0;
            btnBack.Text = "Back";
            btnBack.UseVisualStyleBackColor = true;
            btnBack.Click += btnBack_Click;
            // 
            // btnForward
            // 
            btnForward.AutoSize = true;
            btnForward.Enabled = false;
            btnForward.Name = "btnForward";
            btnForward.TabIndex = 1;
            btnForward.Text = "Forward";
            btnForward.UseVisualStyleBackColor = true;
            btnForward.Click += btnForward_Click;
            // 
            // btnHome
            // 
            btnHome.AutoSize = true;
            btnHome.Name = "btnHome";
            btnHome.TabIndex = 2;
            btnHome.Text = "Home";
            btnHome.UseVisualStyleBackColor = true;
            btnHome.Click += btnHome_Click;
            // 
            // txtSearch
            // 
            txtSearch.Margin = new Padding(15, 5, 3, 3);
            txtSearch.Name = "txtSearch";
            txtSearch.Size = new Size(200, 20);
            txtSearch.TabIndex = 3;
            txtSearch.KeyDown += txtSearch_KeyDown;
            // 
            // btnSearch
            // 
            btnSearch.AutoSize = true;
            btnSearch.Name = "btnSearch";
            btnSearch.TabIndex = 4;
            btnSearch.Text = Resources.SearchAny;
            btnSearch.UseVisualStyleBackColor = true;
            btnSearch.Click += btnSearch_Click;
            // 
            // progressWheel
            // 
            progressWheel.Grayscale = true;
            progressWheel.Margin = new Padding(6, 5, 3, 3);
            progressWheel.Name = "progressWheel";
            progressWheel.Size = new Size(20, 20);
            progressWheel.Visible = false;
            // 
            // lnkSignIn
            // 
            lnkSignIn.AutoSize = true;
            lnkSignIn.Margin = new Padding(15, 8, 3, 3);
            lnkSignIn.Name = "lnkSignIn";
            lnkSignIn.TabIndex = 5;
            lnkSignIn.TabStop = true;
            lnkSignIn.Text = Resources.LogIn;
            lnkSignIn.LinkClicked += lnkSignIn_LinkClicked;
            // 
            // pnlPages
            // 
            pnlPages.Controls.Add(frontPage);
            pnlPages.Controls.Add(albumsPage);
            pnlPages.Controls.Add(searchResultsPage);
            pnlPages.Controls.Add(albumDetailsPage);
            pnlPages.Controls.Add(songListPage);
            pnlPages.Dock = DockStyle.Fill;
            pnlPages.Name = "pnlPages";
            pnlPages.TabIndex = 1;
            // 
            // pages
            // 
            frontPage.Dock = DockStyle.Fill;
            frontPage.Name = "frontPage";
            albumsPage.Dock = DockStyle.Fill;
            albumsPage.Name = "albumsPage";
            albumsPage.Visible = false;
            searchResultsPage.Dock = DockStyle.Fill;
            searchResultsPage.Name = "searchResultsPage";
            searchResultsPage.Visible = false;
            albumDetailsPage.Dock = DockStyle.Fill;
            albumDetailsPage.Name = "albumDetailsPage";
            albumDetailsPage.Visible = false;
            songListPage.Dock = DockStyle.Fill;
            songListPage.Name = "songListPage";
            songListPage.Visible = false;
            // 
            // StoreView
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.White;
            Controls.Add(pnlPages);
            Controls.Add(pnlToolbar);
            Name = "StoreView";
            Size = new Size(700, 500);
            pnlPages.ResumeLayout(false);
            pnlToolbar.ResumeLayout(false);
            pnlToolbar.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
