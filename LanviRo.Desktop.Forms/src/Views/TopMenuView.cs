/*
 * Builds the application's top menu bar as a MenuStrip and turns every menu click into one
 * TopMenuClicked event that carries a TopMenuItem value and, for some items, an ITopMenuCommand
 * read from the item's Tag. The constructor only sets painting, docking and font. The menu items
 * exist as fields from the start, but their names, captions, click handlers and dropdown contents
 * are set up only when ShowMenuItems runs. ShowDonateMenu and any ShowDebugMenu call shape which
 * headers appear on the bar. Other code then switches items on or off through
 * EnableDisableMenuItem, which moves the call onto the UI thread when needed, and attaches
 * commands to Select All and Delete with SetTag.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using LanviRo.Desktop.Classes;
using LanviRo.Desktop.Command.Interfaces;
using LanviRo.Desktop.Controls;
using LanviRo.Desktop.Forms.Properties;
using LanviRo.Desktop.Themes;

namespace LanviRo.Desktop.Views
{
    public class TopMenuView : MenuStrip
    {
        #region Private members

        /// <summary>
        /// File menu entries. ShowMenuItems sets them up and fills the File dropdown in the order
        /// of its array, not the order of these fields.
        /// </summary>
        private readonly ToolStripMenuItem fileHeaderMenuItem = new ToolStripMenuItem();
        private readonly ToolStripMenuItem activitiesMenuItem = new ToolStripMenuItem();
        private readonly ToolStripMenuItem importMenuItem = new ToolStripMenuItem();
        private readonly ToolStripMenuItem airSyncMenuItem = new ToolStripMenuItem();
        private readonly ToolStripMenuItem exitLanviRoMenuItem = new ToolStripMenuItem();

        /// <summary>
        /// Library menu entries. subscribeMenuItem also lives in the Library dropdown, while the
        /// debug header and its entry form a separate menu that is not on the bar unless
        /// ShowDebugMenu adds it.
        /// </summary>
        private readonly ToolStripMenuItem libraryHeaderMenuItem = new ToolStripMenuItem();
        private readonly ToolStripMenuItem newPlaylistMenuItem = new ToolStripMenuItem();
        private readonly ToolStripMenuItem addFileToLibraryMenuItem = new ToolStripMenuItem();
        private readonly ToolStripMenuItem addFolderToLibraryMenuItem = new ToolStripMenuItem();
        private readonly ToolStripMenuItem refreshITunesPlaylistsMenuItem = new ToolStripMenuItem();
        private readonly ToolStripMenuItem refreshWMPPlaylistsMenuItem = new ToolStripMenuItem();
        private readonly ToolStripMenuItem scanForMissingMediaMenuItem = new ToolStripMenuItem();
        private readonly ToolStripMenuItem restoreDeletedMediaMenuItem = new ToolStripMenuItem();
        private readonly ToolStripMenuItem subscribeMenuItem = new ToolStripMenuItem();
        private readonly ToolStripMenuItem debugHeaderMenuItem = new ToolStripMenuItem();
        private readonly ToolStripMenuItem debugSendLogFileMenuItem = new ToolStripMenuItem();

        /// <summary>
        /// Edit menu entries. Select All and Delete start disabled and are the only items whose
        /// command can be set through SetTag.
        /// </summary>
        private readonly ToolStripMenuItem editHeaderMenuItem = new ToolStripMenuItem();
        private readonly ToolStripMenuItem selectAllMenuItem = new ToolStripMenuItem();
        private readonly ToolStripMenuItem deleteMenuItem = new ToolStripMenuItem();
        private readonly ToolStripMenuItem preferencesMenuItem = new ToolStripMenuItem();

        /// <summary>
        /// Donate menu entries. They are added to the bar only when ShowDonateMenu is true at the
        /// time ShowMenuItems runs.
        /// </summary>
        private readonly ToolStripMenuItem donateHeaderMenuItem = new ToolStripMenuItem();
        private readonly ToolStripMenuItem bloodMenuItem = new ToolStripMenuItem();
        private readonly ToolStripMenuItem buyUsDrinkMenuItem = new ToolStripMenuItem();

        /// <summary>
        /// Help menu entries. The support item can be hidden by the theme, and the updates item is
        /// also exposed through UpdatesMenuItem.
        /// </summary>
        private readonly ToolStripMenuItem helpHeaderMenuItem = new ToolStripMenuItem();
        private readonly ToolStripMenuItem faqMenuItem = new ToolStripMenuItem();
        private readonly ToolStripMenuItem technicalSupportFeedBackMenuItem = new ToolStripMenuItem();
        private readonly ToolStripMenuItem checkForUpdatesMenuItem = new ToolStripMenuItem();
        private readonly ToolStripMenuItem aboutUsMenuItem = new ToolStripMenuItem();
        private readonly ToolStripMenuItem followUsMenuItem = new ToolStripMenuItem();

        #endregion

        #region Public properties

        /// <summary>
        /// Returns the same item that ShowMenuItems places in the Help dropdown, so changes made
        /// through this property show up in the menu itself.
        /// </summary>
        public ToolStripMenuItem UpdatesMenuItem { get { return checkForUpdatesMenuItem; } }

        /// <summary>
        /// Read only once, inside ShowMenuItems, when the top-level headers are added. Setting it
        /// after that call does not add or remove the Donate header.
        /// </summary>
        public Boolean ShowDonateMenu { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Turns on double buffering and AllPaintingInWmPaint so the custom background in OnPaint
        /// and the items are drawn in one pass. UpdateStyles applies the new style bits at once.
        /// The bar is docked to the left and lays items out horizontally, with overflow.
        /// </summary>
        public TopMenuView()
        {
            DoubleBuffered = true;
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            UpdateStyles();
            BackColor = Color.Transparent;
            Dock = DockStyle.Left;
            // Fixed font with character set 0, so captions do not follow the parent form's font.
            Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((Byte) (0)));
            LayoutStyle = ToolStripLayoutStyle.HorizontalStackWithOverflow;
            Location = new Point(0, 0);
            Name = "TopMenuStrip";
            TabIndex = 16;
            Visible = true;
        }

        public void ShowMenuItems()
        {
            // Layout is suspended while dozens of item properties and collections change. It is
            // resumed with ResumeLayout(false) at the end and followed by a single PerformLayout.
            // The method expects to be called once: each run adds the click handlers and dropdown
            // items again.
            SuspendLayout();

            // File dropdown order: Import, Activities, AirSync, a separator, then Exit.
            var filesItems =
                new ToolStripItem[]
                {importMenuItem, activitiesMenuItem, airSyncMenuItem, new ToolStripSeparator(), exitLanviRoMenuItem};
            fileHeaderMenuItem.DropDownItems.AddRange(filesItems);
            fileHeaderMenuItem.Name = @"fileHeaderMenuItem";
            fileHeaderMenuItem.Text = Resources.File;

            activitiesMenuItem.Name = @"activitiesMenuItem";
            activitiesMenuItem.Text = Resources.ActvitiesMenuCaption;
            activitiesMenuItem.Click += activitiesMenuItem_Click;

            importMenuItem.Name = @"importMenuItem";
            importMenuItem.Text = Resources.ImportMenuCaption;
            importMenuItem.Click += importMenuItem_Click;

            airSyncMenuItem.Name = @"airSyncMenuItem";
            airSyncMenuItem.Text = Resources.AirSyncAddAirSyncDevice;
            // AirSync uses an inline handler instead of a named method and, like most Library and
            // File items, passes no command.
            airSyncMenuItem.Click += (sender, e) => TopMenuClicked(this, new TopMenuItemEventArgs(TopMenuItem.AirSync, null));

            // Although set up alongside the File items, this entry is placed at the bottom of the
            // Library dropdown by libraryItems.
            subscribeMenuItem.Name = @"subscribeMenuItem";
            subscribeMenuItem.Text = Resources.SubscribeMenuCaption;
            subscribeMenuItem.Click += subscribeMenuItem_Click;
            // GetBoolean yields a nullable value. When the theme does not define
            // ShowPodcastFeature, the null falls back to true and the entry is shown.
            subscribeMenuItem.Visible = ThemeManager.Instance.GetBoolean("ShowPodcastFeature") ?? true;

            exitLanviRoMenuItem.Name = @"exitLanviRoMenuItem";
            // The Exit caption comes from the theme rather than from Resources, so it follows the
            // active theme.
            exitLanviRoMenuItem.Text = ThemeManager.Instance.GetString("QuitLanviRoCaption");
            exitLanviRoMenuItem.Click += exitLanviRoMenuItem_Click;

            // Edit dropdown order: Select All, Delete, Preferences, with no separators.
            var editItems = new ToolStripItem[] {selectAllMenuItem, deleteMenuItem, preferencesMenuItem};
            editHeaderMenuItem.DropDownItems.AddRange(editItems);

            editHeaderMenuItem.Name = @"editHeaderMenuItem";
            editHeaderMenuItem.Text = Resources.EditCaption;

            selectAllMenuItem.Name = @"selectAllMenuItem";
            selectAllMenuItem.Text = Resources.SelectAllCaption;
            // Disabled until a caller enables it with EnableDisableMenuItem(true,
            // TopMenuItem.SelectAll). Its click passes on whatever command SetTag stored.
            selectAllMenuItem.Enabled = false;
            selectAllMenuItem.Click += selectAllMenuItem_Click;

            deleteMenuItem.Name = @"deleteMenuItem";
            deleteMenuItem.Text = Resources.RemoveCaption;
            deleteMenuItem.Enabled = false;
            deleteMenuItem.Click += deleteMenuItem_Click;  

            // The Name string here differs from the field name, and lookups by key in a
            // ToolStripItemCollection go by this Name.
            preferencesMenuItem.Name = @"myPreferencesMenuItem";
            preferencesMenuItem.Text = Resources.Preferences;
            preferencesMenuItem.Click += preferencesMenuItem_Click;

            // The order of this array sets the Library menu layout, with separators grouping
            // playlist, add-media, refresh and repair, and subscribe entries.
            var libraryItems = new ToolStripItem[]
            {
                newPlaylistMenuItem, new ToolStripSeparator(),
                addFileToLibraryMenuItem, addFolderToLibraryMenuItem,
                new ToolStripSeparator(),
                refreshITunesPlaylistsMenuItem, refreshWMPPlaylistsMenuItem,
                scanForMissingMediaMenuItem, restoreDeletedMediaMenuItem,
                new ToolStripSeparator(), subscribeMenuItem
            };
            libraryHeaderMenuItem.DropDownItems.AddRange(libraryItems);
            libraryHeaderMenuItem.Name = @"libraryHeaderMenuItem";
            // The caption is rewritten as first letter upper case and the rest lower case, both
            // using the current UI culture. For example, "LIBRARY" becomes "Library" and "my
            // LIBRARY" becomes "My library". An empty caption would throw here, because index 0 is
            // read without a check.
            string libraryCaption = Resources.LibraryCaption;

            libraryHeaderMenuItem.Text = char.ToUpper(libraryCaption[0], System.Threading.Thread.CurrentThread.CurrentUICulture) + libraryCaption.Substring(1).ToLower(System.Threading.Thread.CurrentThread.CurrentUICulture);

            newPlaylistMenuItem.Name = @"newPlaylistMenuItem";
            newPlaylistMenuItem.Text = Resources.NewPlaylistCaption;
            newPlaylistMenuItem.Click += newPlaylistMenuItem_Click;

            addFileToLibraryMenuItem.Name = @"addFileToLibraryMenuItem";
            addFileToLibraryMenuItem.Text = Resources.AddFilesToLibrary;
            addFileToLibraryMenuItem.Click += addFileToLibraryMenuItem_Click;

            addFolderToLibraryMenuItem.Name = @"addFolderToLibraryMenuItem";
            addFolderToLibraryMenuItem.Text = Resources.AddFolderToLibrary;
            addFolderToLibraryMenuItem.Click += addFolderToLibraryMenuItem_Click;

            refreshITunesPlaylistsMenuItem.Name = @"refreshITunesPlaylistsMenuItem";
            refreshITunesPlaylistsMenuItem.Text = Resources.RefreshITunesPlaylists;
            refreshITunesPlaylistsMenuItem.Click += refreshITunesPlaylistsMenuItem_Click;

            refreshWMPPlaylistsMenuItem.Name = @"refreshWMPPlaylistsMenuItem";
            refreshWMPPlaylistsMenuItem.Text = Resources.RefreshWMPPlaylists;
            refreshWMPPlaylistsMenuItem.Click += refreshWMPPlaylistsMenuItem_Click;

            scanForMissingMediaMenuItem.Name = @"scanForMissingMediaMenuItem";
            scanForMissingMediaMenuItem.Text = Resources.ScanForMissingMedia;
            scanForMissingMediaMenuItem.Click += scanForMissingMediaMenuItem_Click;

            restoreDeletedMediaMenuItem.Name = @"restoreDeletedMediaMenuItem";
            restoreDeletedMediaMenuItem.Text = Resources.RestoreDeletedMedia;
            restoreDeletedMediaMenuItem.Click += restoreDeletedMediaMenuItem_Click;

            // The Debug dropdown is filled here, but the Debug header is never added to the bar in
            // this method unless ShowDebugMenu already put it there.
            var debugItems = new ToolStripItem[]
            {
                debugSendLogFileMenuItem
            };
            debugHeaderMenuItem.DropDownItems.AddRange(debugItems);
            debugHeaderMenuItem.Name = @"debugHeaderMenuItem";
            debugHeaderMenuItem.Text = Resources.DebugMenuItem;

            debugSendLogFileMenuItem.Name = @"debugSendLogFileMenuItem";
            debugSendLogFileMenuItem.Text = Resources.DebugSendLogFileMenuItem;
            debugSendLogFileMenuItem.Click += debugSendLogFileMenuItem_Click;

            // Donate dropdown: Blood, then Buy Us a Drink. The header itself is added further down
            // only when ShowDonateMenu is true.
            var donateItems = new ToolStripItem[]
            {
                bloodMenuItem, buyUsDrinkMenuItem
            };
            donateHeaderMenuItem.DropDownItems.AddRange(donateItems);
            donateHeaderMenuItem.Name = @"donateMenuItem";
            donateHeaderMenuItem.Text = Resources.DonateMenuItem;

            bloodMenuItem.Name = @"bloodMenuItem";
            bloodMenuItem.Text = Resources.DonateBloodMenuItem;
            bloodMenuItem.Click += bloodMenuItem_Click;

            buyUsDrinkMenuItem.Name = @"buyUsDrinkMenuItem";
            buyUsDrinkMenuItem.Text = Resources.DonateDrinkMenuItem;
            buyUsDrinkMenuItem.Click += buyUsDrinkMenuItem_Click;

            // Help dropdown order: FAQ, Support, Follow Us, a separator, Check for Updates, a
            // separator, About.
            var helpItems = new ToolStripItem[]
            {
                faqMenuItem, technicalSupportFeedBackMenuItem, followUsMenuItem, new ToolStripSeparator(),
                checkForUpdatesMenuItem, new ToolStripSeparator(), aboutUsMenuItem
            };
            helpHeaderMenuItem.DropDownItems.AddRange(helpItems);
            helpHeaderMenuItem.Name = @"helpMenuItem";
            helpHeaderMenuItem.Text = Resources.HelpCaption;

            faqMenuItem.Name = @"fAQMenuItem";
            faqMenuItem.Text = Resources.FaqCaption;
            faqMenuItem.Click += faqMenuItem_Click;

            technicalSupportFeedBackMenuItem.Name = @"technicalSupportFeedBackMenuItem";
            technicalSupportFeedBackMenuItem.Text = Resources.TechnicalSupportFeedback;
            technicalSupportFeedBackMenuItem.Click += technicalSupportFeedBackMenuItem_Click;
            // The support entry is visible only when the theme supplies a non-empty
            // TechnicalSupportUrl. A null or empty value hides it.
            technicalSupportFeedBackMenuItem.Visible =
                !string.IsNullOrEmpty(ThemeManager.Instance.GetString("TechnicalSupportUrl"));

            checkForUpdatesMenuItem.Name = @"checkForUpdatesMenuItem";
            checkForUpdatesMenuItem.Text = Resources.CheckForUpdates;
            checkForUpdatesMenuItem.Click += checkForUpdatesMenuItem_Click;

            aboutUsMenuItem.Name = @"aboutUsMenuItem";
            // Like Exit, the About caption comes from the theme.
            aboutUsMenuItem.Text = ThemeManager.Instance.GetString("AboutLanviRo");
            aboutUsMenuItem.Click += aboutUsMenuItem_Click;

            followUsMenuItem.Name = @"followUsMenuItem";
            followUsMenuItem.Text = Resources.FollowUsCaption;
            followUsMenuItem.Click += followUsMenuItem_Click;


            // Headers go left to right as File, Edit, Library, then Donate when enabled, and
            // finally Help.
            if (ShowDonateMenu)
            {
                Items.AddRange(new ToolStripItem[]
                               {fileHeaderMenuItem, editHeaderMenuItem, libraryHeaderMenuItem, donateHeaderMenuItem, helpHeaderMenuItem});
            }
            else
            {
                Items.AddRange(new ToolStripItem[] { fileHeaderMenuItem, editHeaderMenuItem, libraryHeaderMenuItem, helpHeaderMenuItem });
            }

            // If ShowDebugMenu ran before this method, the Debug header already sits at index 0.
            // Removing and adding it again moves it to the end. For example, [Debug] becomes
            // [Debug, File, Edit, Library, Help] after AddRange, and then [File, Edit, Library,
            // Help, Debug].
            if (Items.Contains(debugHeaderMenuItem))
            {
                Items.Remove(debugHeaderMenuItem);
                Items.Add(debugHeaderMenuItem);
            }
            // ResumeLayout(false) skips an immediate layout, so the explicit PerformLayout on the
            // next line is the only layout pass for all the changes above.
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// Appends the Debug header to the end of the bar. If this runs before ShowMenuItems, that
        /// method later moves the header back to the end after the other headers are added.
        /// </summary>
        public void ShowDebugMenu()
        {
            Items.Add(debugHeaderMenuItem);
        }

        /// <summary>
        /// Called from any thread. Off the UI thread, BeginInvoke queues the same call on the UI
        /// thread and returns at once, so the change takes effect later, without waiting. On the UI
        /// thread, the switch sets Enabled on the matching item. Any TopMenuItem value without a
        /// case, such as the Import, Activities or Library add entries, throws
        /// ArgumentOutOfRangeException. For a call queued from another thread, that exception is
        /// raised on the UI thread, not in the caller.
        /// </summary>
        public void EnableDisableMenuItem(Boolean enable, TopMenuItem topMenuItem)
        {
            if (this.InvokeRequired)
            {
                // The arguments are boxed into an object array in the order of the delegate's
                // parameters: enable, then topMenuItem.
                BeginInvoke(new EnableDisableMenuItemDelegate(this.EnableDisableMenuItem), new object[] {enable, topMenuItem});
                return;
            }

            switch (topMenuItem)
            {
                case TopMenuItem.FileHeader:
                    this.fileHeaderMenuItem.Enabled = enable;
                    break;
                case TopMenuItem.ExitLanviRo:
                    this.exitLanviRoMenuItem.Enabled = enable;
                    break;
                case TopMenuItem.EditHeader:
                    this.editHeaderMenuItem.Enabled = enable;
                    break;
                case TopMenuItem.SelectAll:
                    this.selectAllMenuItem.Enabled = enable;
                    break;
                case TopMenuItem.Delete:
                    this.deleteMenuItem.Enabled = enable;
                    break;
                case TopMenuItem.Preferences:
                    this.preferencesMenuItem.Enabled = enable;
                    break;
                case TopMenuItem.RefreshITunesPlaylists:
                    this.refreshITunesPlaylistsMenuItem.Enabled = enable;
                    break;
                case TopMenuItem.RefreshWMPPlaylists:
                    this.refreshWMPPlaylistsMenuItem.Enabled = enable;
                    break;
                case TopMenuItem.ScanForMissingMedia:
                    this.scanForMissingMediaMenuItem.Enabled = enable;
                    break;
                case TopMenuItem.DonateHeader:
                    this.donateHeaderMenuItem.Enabled = enable;
                    break;
                case TopMenuItem.Blood:
                    this.bloodMenuItem.Enabled = enable;
                    break;
                case TopMenuItem.BuyUsDrink:
                    this.buyUsDrinkMenuItem.Enabled = enable;
                    break;
                case TopMenuItem.HelpHeader:
                    this.helpHeaderMenuItem.Enabled = enable;
                    break;
                case TopMenuItem.Faq:
                    this.faqMenuItem.Enabled = enable;
                    break;
                case TopMenuItem.TechnicalSupportFeedback:
                    this.technicalSupportFeedBackMenuItem.Enabled = enable;
                    break;
                case TopMenuItem.CheckForUpdates:
                    this.checkForUpdatesMenuItem.Enabled = enable;
                    break;
                case TopMenuItem.AboutUs:
                    this.aboutUsMenuItem.Enabled = enable;
                    break;
                default:
                    // Raised only for values this switch does not map to an item.
                    throw new ArgumentOutOfRangeException("topMenuItem");
            }
        }

        /// <summary>
        /// Stores the command in the item's Tag, where the click handler reads it at click time, so
        /// a later SetTag replaces the command for later clicks. Only SelectAll and Delete are
        /// stored. Any other value is ignored and does not throw.
        /// </summary>
        public void SetTag(ITopMenuCommand topMenuCommand, TopMenuItem topMenuItem)
        {
            switch (topMenuItem)
            {
                case TopMenuItem.SelectAll:
                    this.selectAllMenuItem.Tag = topMenuCommand;
                    break;
                case TopMenuItem.Delete:
                    this.deleteMenuItem.Tag = topMenuCommand;
                    break;
                default:
                    break;
            }
        }

        #endregion

        #region Public Events

        /// <summary>
        /// Starts with an empty delegate, so the handlers below can raise it without a null check
        /// even when nothing has subscribed.
        /// </summary>
        public event EventHandler<TopMenuItemEventArgs> TopMenuClicked = delegate { };

        #endregion

        #region Event Members

        /// <summary>
        /// The updates click carries no command. Callers can also reach this item through
        /// UpdatesMenuItem.
        /// </summary>
        private void checkForUpdatesMenuItem_Click(object sender, EventArgs e)
        {
            TopMenuClicked(this, new TopMenuItemEventArgs(TopMenuItem.CheckForUpdates, null));
        }

        /// <summary>
        /// Exit only raises the event. Any closing of the application is left to subscribers.
        /// </summary>
        private void exitLanviRoMenuItem_Click(object sender, EventArgs e)
        {
            TopMenuClicked(this, new TopMenuItemEventArgs(TopMenuItem.ExitLanviRo, null));
        }

        /// <summary>
        /// Passes the command stored by SetTag, or null if none was set. The cast holds because
        /// SetTag stores only ITopMenuCommand values.
        /// </summary>
        private void selectAllMenuItem_Click(object sender, EventArgs e)
        {
            TopMenuClicked(this, new TopMenuItemEventArgs(TopMenuItem.SelectAll, (ITopMenuCommand)selectAllMenuItem.Tag));
        }

        /// <summary>
        /// Same pattern as Select All, using the command stored for Delete.
        /// </summary>
        private void deleteMenuItem_Click(object sender, EventArgs e)
        {
            TopMenuClicked(this, new TopMenuItemEventArgs(TopMenuItem.Delete, (ITopMenuCommand)deleteMenuItem.Tag));
        }

        /// <summary>
        /// SetTag does not cover this item, so the cast passes whatever Tag holds, null unless some
        /// other code sets it.
        /// </summary>
        private void bloodMenuItem_Click(object sender, EventArgs e)
        {
            TopMenuClicked(this, new TopMenuItemEventArgs(TopMenuItem.Blood, (ITopMenuCommand) bloodMenuItem.Tag));
        }

        /// <summary>
        /// Same as Blood: the Tag is passed through as a command and is null unless set elsewhere.
        /// </summary>
        private void buyUsDrinkMenuItem_Click(object sender, EventArgs e)
        {
            TopMenuClicked(this, new TopMenuItemEventArgs(TopMenuItem.BuyUsDrink, (ITopMenuCommand) buyUsDrinkMenuItem.Tag));
        }

        /// <summary>
        /// Reported as SendLogFile. This item is reachable only once the Debug header is on the
        /// bar.
        /// </summary>
        private void debugSendLogFileMenuItem_Click(object sender, EventArgs e)
        {
            TopMenuClicked(this, new TopMenuItemEventArgs(TopMenuItem.SendLogFile, (ITopMenuCommand) debugSendLogFileMenuItem.Tag));
        }

        /// <summary>
        /// The FAQ click forwards its Tag as the command, in the same way.
        /// </summary>
        private void faqMenuItem_Click(object sender, EventArgs e)
        {
            TopMenuClicked(this, new TopMenuItemEventArgs(TopMenuItem.Faq, (ITopMenuCommand) faqMenuItem.Tag));
        }

        /// <summary>
        /// Only reachable when the theme supplied a support URL, because otherwise the item is
        /// hidden.
        /// </summary>
        private void technicalSupportFeedBackMenuItem_Click(object sender, EventArgs e)
        {
            TopMenuClicked(this, new TopMenuItemEventArgs(TopMenuItem.TechnicalSupportFeedback, (ITopMenuCommand) technicalSupportFeedBackMenuItem.Tag));
        }

        /// <summary>
        /// The About click forwards its Tag as the command.
        /// </summary>
        private void aboutUsMenuItem_Click(object sender, EventArgs e)
        {
            TopMenuClicked(this, new TopMenuItemEventArgs(TopMenuItem.AboutUs, (ITopMenuCommand) aboutUsMenuItem.Tag));
        }

        /// <summary>
        /// Preferences forwards its Tag, which SetTag never fills, so the command is null unless
        /// set elsewhere.
        /// </summary>
        private void preferencesMenuItem_Click(object sender, EventArgs e)
        {
            TopMenuClicked(this, new TopMenuItemEventArgs(TopMenuItem.Preferences, (ITopMenuCommand) preferencesMenuItem.Tag));
        }

        /// <summary>
        /// Reported as ShowActivities, with no command.
        /// </summary>
        private void activitiesMenuItem_Click(object sender, EventArgs e)
        {
            TopMenuClicked(this, new TopMenuItemEventArgs(TopMenuItem.ShowActivities, null));
        }

        private void importMenuItem_Click(object sender, EventArgs e)
        {
            // Reported as ImportLanviRo.
            TopMenuClicked(this, new TopMenuItemEventArgs(TopMenuItem.ImportLanviRo, null));
        }

        /// <summary>
        /// Reported as SubscribePodcast, even though the entry sits in the Library menu.
        /// </summary>
        private void subscribeMenuItem_Click(object sender, EventArgs e)
        {
            TopMenuClicked(this, new TopMenuItemEventArgs(TopMenuItem.SubscribePodcast, null));
        }
        
        /// <summary>
        /// The Library entries from here down each raise the event with their own TopMenuItem value
        /// and a null command.
        /// </summary>
        private void newPlaylistMenuItem_Click(object sender, EventArgs e)
        {
            TopMenuClicked(this, new TopMenuItemEventArgs(TopMenuItem.NewPlaylist, null));
        }

        /// <summary>
        /// Reported as AddFileToLibrary, with no command.
        /// </summary>
        private void addFileToLibraryMenuItem_Click(object sender, EventArgs e)
        {
            TopMenuClicked(this, new TopMenuItemEventArgs(TopMenuItem.AddFileToLibrary, null));
        }

        /// <summary>
        /// Reported as AddFolderToLibrary, with no command.
        /// </summary>
        private void addFolderToLibraryMenuItem_Click(object sender, EventArgs e)
        {
            TopMenuClicked(this, new TopMenuItemEventArgs(TopMenuItem.AddFolderToLibrary, null));
        }

        /// <summary>
        /// Reported as RefreshITunesPlaylists. This item can be disabled through
        /// EnableDisableMenuItem.
        /// </summary>
        private void refreshITunesPlaylistsMenuItem_Click(object sender, EventArgs e)
        {
            TopMenuClicked(this, new TopMenuItemEventArgs(TopMenuItem.RefreshITunesPlaylists, null));
        }

        /// <summary>
        /// Reported as RefreshWMPPlaylists. It can also be switched off through
        /// EnableDisableMenuItem.
        /// </summary>
        private void refreshWMPPlaylistsMenuItem_Click(object sender, EventArgs e)
        {
            TopMenuClicked(this, new TopMenuItemEventArgs(TopMenuItem.RefreshWMPPlaylists, null));
        }

        /// <summary>
        /// Reported as ScanForMissingMedia, another item EnableDisableMenuItem can disable.
        /// </summary>
        private void scanForMissingMediaMenuItem_Click(object sender, EventArgs e)
        {
            TopMenuClicked(this, new TopMenuItemEventArgs(TopMenuItem.ScanForMissingMedia, null));
        }

        /// <summary>
        /// Reported as RestoreDeletedMedia. EnableDisableMenuItem has no case for it, so it cannot
        /// be disabled that way.
        /// </summary>
        private void restoreDeletedMediaMenuItem_Click(object sender, EventArgs e)
        {
            TopMenuClicked(this, new TopMenuItemEventArgs(TopMenuItem.RestoreDeletedMedia, null));
        }

        /// <summary>
        /// Reported as FollowUs, with no command.
        /// </summary>
        private void followUsMenuItem_Click( object sender, EventArgs e )
        {
            TopMenuClicked( this, new TopMenuItemEventArgs( TopMenuItem.FollowUs, null ) );
        }

        /// <summary>
        /// Draws the themed bar background over this control's Bounds first, then lets the base
        /// class paint the items on top. Reversing the two calls would cover the items with the
        /// background.
        /// </summary>
        protected override void OnPaint( PaintEventArgs e )
        {
            CommonItemsPaint.DrawMenuBarBackground( e.Graphics, this.Bounds );
            base.OnPaint( e );
        }

        #endregion

        #region Delegates

        /// <summary>
        /// Matches EnableDisableMenuItem's signature, so BeginInvoke can call that method back on
        /// the UI thread with the same arguments.
        /// </summary>
        private delegate void EnableDisableMenuItemDelegate(Boolean enable, TopMenuItem topMenuItem);

        #endregion
    }
}
