  /*
   * A WinForms user control that shows a connected device's sync settings across a General tab and
   * one tab per media kind, and reports the user's choices to listeners through events. Presenter
   * code drives it through the ISyncDeviceView members: it loads playlist trees, ticks saved
   * playlists, fills encode-profile combos, shows capacity and results, and several of these calls
   * queue themselves onto the UI thread with BeginInvoke. User actions on checkboxes, option sets,
   * trees and combos run handlers that keep parent and child tree checks in step and enable
   * dependent controls. The same handlers raise SyncOptionChanged, SelectEncodeProfile or
   * TabChanged, then recompute syncButton.Enabled from IsSyncSet. The state shared across calls is
   * the two cancel flags that stop nested AfterCheck events from undoing each other, the device
   * name drawn at paint time, and showSubscriptions, which is fixed in the constructor and decides
   * whether tab index 4 exists.
   */
  #region Using Statements

using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using LanviRo.Desktop.Controls;
using LanviRo.Desktop.Interfaces;
using LanviRo.Desktop.Themes;
using LanviRo.Model.Interfaces;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinTree;
using LanviRo.Desktop.Forms.Properties;
using Timer = System.Windows.Forms.Timer;
using Solbenex.Components.DeviceAdapters;
using Solbenex.Components.Common;
using Solbenex.Repository;

#endregion

namespace LanviRo.Desktop.Views
{
    /// <summary>
    /// Tabs are addressed by index throughout. The AddRange order in InitializeComponent fixes them
    /// as 0 General, 1 Music, 2 Videos, 3 Pictures and 4 Subscriptions. Reordering the tabs changes
    /// what every Tabs[n] below refers to.
    /// </summary>
    internal sealed class SyncDeviceView : UserControl, ISyncDeviceView
    {
        #region Fields

        /// <summary>
        /// Set just before this class changes a parent node itself. The parent's AfterCheck that
        /// follows then skips pushing its state back down to the children.
        /// </summary>
        private bool cancelParentChecking;
        /// <summary>
        /// Set just before this class changes a child node itself. The child's AfterCheck that
        /// follows then skips recalculating the parent. The flag is set anew for each child because
        /// every nested AfterCheck clears it.
        /// </summary>
        private bool cancelChildChecking;
        /// <summary>
        /// Not shown through a label's Text. connectedDeviceLabel_Paint draws it, and it stays null
        /// until ConnectedDeviceName is first set.
        /// </summary>
        private string connectedDeviceName;
        /// <summary>
        /// Set once in the constructor from the theme. InitString and SubscriptionsTabEnabled test
        /// it before they touch Tabs[4], which exists only while it is true.
        /// </summary>
        private readonly bool showSubscriptions;

        #endregion

        #region Delegates

        /// <summary>
        /// Matches the Check*Playlists signatures, so those methods can queue themselves onto the
        /// UI thread with BeginInvoke.
        /// </summary>
        private delegate void CheckPlaylistsDelegate(IEnumerable<string> playlistIds);
        /// <summary>
        /// Lets EnableSyncSettings queue itself with its bool argument when called from another
        /// thread.
        /// </summary>
        private delegate void EnableSyncSettingsDelegate(bool enable);
        /// <summary>
        /// Returns a value, so GetSubscriptionEpisodeFilterOption uses it with the blocking Invoke
        /// and reads the result back.
        /// </summary>
        private delegate EpisodeFilterOption GetSubscriptionEpisodeFilterOptionDelegate();
        /// <summary>
        /// Carries both ShowSyncResult arguments through BeginInvoke.
        /// </summary>
        private delegate void ShowSyncResultDelegate(string resultMsg, bool addLink);

        #endregion

        #region Public Events

        /// <summary>
        /// Each event starts with an empty handler so it can be raised without a null check even
        /// when nothing has subscribed.
        /// </summary>
        public event EventHandler Synchronize = delegate { };
        /// <summary>
        /// Raised when the deviceFeedbackLabel link is clicked, with this view as sender and empty
        /// arguments.
        /// </summary>
        public event EventHandler ShowDeviceFeedbackDialog = delegate { };
        /// <summary>
        /// Raised by the picture, music and video encode-profile combos with the chosen profile and
        /// its media type. Its handlers are attached only by the Set*Options methods, so nothing is
        /// raised before a list is loaded.
        /// </summary>
        public event EventHandler<EncodeProfileEventArgs> SelectEncodeProfile = delegate { };
        /// <summary>
        /// Raised when the lnkDetectDevice link is clicked. EnableBindingReset shows or hides that
        /// link.
        /// </summary>
        public event EventHandler ResetAdapterBinding = delegate { };
        public event EventHandler ActivateMode = delegate { };
        /// <summary>
        /// Raised when the sync result link text is clicked, within the LinkArea that
        /// ShowSyncResult set.
        /// </summary>
        public event EventHandler ShowSyncResultsDialog = delegate { };
        /// <summary>
        /// Raised from the Set*Enabled setters, the sync checkboxes and the option sets.
        /// Subscription changes travel as Audio with the extra flag set.
        /// </summary>
        public event EventHandler<SyncOptionChangedEventArgs> SyncOptionChanged = delegate { };
        /// <summary>
        /// Carries the new and previous tab, each turned from its Tag string into SyncTab by
        /// GetTab.
        /// </summary>
        public event EventHandler<TabChangedEventArgs> TabChanged = delegate { };

        #endregion

        #region Constructor

        public SyncDeviceView()
        {
            // Creates every control and wires the designer event handlers, so it has to run before
            // any later line touches a control.
            InitializeComponent();

            var showPodcastFeature = ThemeManager.Instance.GetBoolean("ShowPodcastFeature");
            // A theme with no ShowPodcastFeature value keeps subscriptions shown.
            showSubscriptions = showPodcastFeature ?? true;
            // Index 4 is the Subscriptions tab. After it is removed Tabs[4] no longer exists, so
            // the members that use it check showSubscriptions first.
            if (!showSubscriptions && tabContainer.Tabs.Count == 5)
            {
                tabContainer.Tabs.RemoveAt(4);
            }

            // Must run after the tab removal because it touches Tabs[4] only when
            // showSubscriptions is true.
            InitString();
            // Filling the parent means the parent's size changes reach SyncDeviceView_Resize,
            // which recenters the tab strip.
            Dock = DockStyle.Fill;

            // The design-mode test keeps the designer showing the default colors. The TalvoZo
            // branch swaps in the theme's colors and leaves the divider panels visible.
            if (!IsDesignMode() && ThemeManager.Instance.ThemeName == "TalvoZo")
            {
                // Used for both gradient stops of the used-capacity fill, so the bar is a flat
                // color rather than a gradient.
                var accentColor = Color.FromArgb(232, 0, 116);
                tabContainer.SelectedTabAppearance.BackColor = Color.FromArgb(255, 255, 255);
                tabContainer.SelectedTabAppearance.BackColor2 = Color.FromArgb(255, 255, 255);
                tabContainer.ClientAreaAppearance.BorderColor = Color.Transparent;
                // Gray track behind the fill. The border color is a near match so the edge blends
                // in.
                deviceCapacityIndicator.GradientStartColor = Color.FromArgb(70, 70, 71);
                deviceCapacityIndicator.GradientStopColor = Color.FromArgb(73, 72, 72);
                deviceCapacityIndicator.RPBorderColor = Color.FromArgb(72, 72, 73);
                deviceCapacitypanel.GradientStartColor = accentColor;
                deviceCapacitypanel.GradientStopColor = accentColor;
                deviceCapacitypanel.RPHighlightRight = Color.Transparent;
                // White text on the sync button and every state of the result link, so none of the
                // link states changes color.
                syncButton.ForeColor = Color.White;
                showSyncResultsLink.ForeColor = Color.White;
                showSyncResultsLink.LinkColor = Color.White;
                showSyncResultsLink.VisitedLinkColor = Color.White;
                showSyncResultsLink.ActiveLinkColor = Color.White;

                // Shared by all four trees. The subscriptions tree is styled even when its tab was
                // removed, because the control itself still exists.
                var treeBackColor = Color.FromArgb(222, 230, 237);
                photoContentTree.Appearance.BackColor = treeBackColor;
                musicContentTree.Appearance.BackColor = treeBackColor;
                videoContentTree.Appearance.BackColor = treeBackColor;
                subscriptionsContentTree.Appearance.BackColor = treeBackColor;
            }
            else
            {
                // The divider panels are used only by the TalvoZo theme.
                extendedDividerPanel.Visible = false;
                extendedDividerPanel1.Visible = false;
            }
        }

        /// <summary>
        /// The designer host check covers sited instances, and LicenseManager covers the
        /// constructor, which runs before the control has a site.
        /// </summary>
        private bool IsDesignMode()
        {
            return GetService(typeof(System.ComponentModel.Design.IDesignerHost)) != null || System.ComponentModel.LicenseManager.UsageMode == System.ComponentModel.LicenseUsageMode.Designtime;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Returns the panel that ShowUnknownDeviceDialog brings forward.
        /// </summary>
        public IGenericDeviceConfirmationView DeviceConfirmationView
        {
            get{ return pnlConfirmationView;}
        }

        /// <summary>
        /// The panel whose visibility flags follow the *TabEnabled setters and whose Enabled
        /// follows EnableSyncSettings.
        /// </summary>
        public IMediaSyncSelectorPanel MediaSyncSelectorPanel
        {
            get { return pnlMediaSyncSelector; }
        }

        /// <summary>
        /// Audio goes to Subscriptions only when isSubscriptons is true. Other media types leave
        /// the selected tab unchanged.
        /// </summary>
        public void SelectTab(MediaType type, bool isSubscriptons)
        {
            // Picture goes to 3 and Video to 2, following the AddRange order, in which Videos
            // comes before Pictures.
            switch (type)
            {
                case MediaType.Picture:
                    tabContainer.SelectedTab = tabContainer.Tabs[3];
                    break;
                case MediaType.Audio:
                    tabContainer.SelectedTab = (isSubscriptons) ? tabContainer.Tabs[4] : tabContainer.Tabs[1];
                    break;
                case MediaType.Video:
                    tabContainer.SelectedTab = tabContainer.Tabs[2];
                    break;
            }
        }

        /// <summary>
        /// The getter reports whether the pane has a valid selection, not just the checkbox.
        /// Setting Checked to a new value also runs the CheckedChanged handler, which raises
        /// SyncOptionChanged too, so listeners can receive it twice.
        /// </summary>
        public bool PictureSettingEnabled
		{
			get {return ValidatePhotoPane();}
			set
			{
				syncPicturesCheck.Checked = value;
                // When the value already matches Checked, CheckedChanged does not fire, and this
                // is the only SyncOptionChanged listeners receive.
                SyncOptionChanged(this, new SyncOptionChangedEventArgs(value, MediaType.Picture));
			}
		}

		public bool MusicSettingEnabled
		{
			// Music is validated through SelectedMusicPlayList, which also counts checked children
			// under folder nodes. The other panes look at root nodes only.
			get { return ValidateMusicPane(); }
			set
			{
				syncMusicCheck.Checked = value;
			    SyncOptionChanged(this, new SyncOptionChangedEventArgs(value, MediaType.Audio));
			}
		}

		public bool VideoSettingEnabled
		{
			get {return ValidateVideoPane();}
			set
			{
				syncVideoCheck.Checked = value;
                SyncOptionChanged(this, new SyncOptionChangedEventArgs(value, MediaType.Video));
			}
		}

        public bool SubscriptionSettingEnabled
        {
            get { return ValidateSubscriptionPane(); }
            set
            {
                syncSubscriptionsCheck.Checked = value;
                // Subscriptions are reported as Audio with the extra flag set to true; listeners
                // tell them apart from music by that flag.
                SyncOptionChanged(this, new SyncOptionChangedEventArgs(value, MediaType.Audio, true));
            }
        }

        /// <summary>
        /// Setting one of these Import properties to a new value raises the checkbox's
        /// CheckedChanged, which recomputes syncButton.Enabled. Imports never raise
        /// SyncOptionChanged.
        /// </summary>
        public bool ImportPicturesSettingEnabled
        {
            get
            {
                return chkImportPictures.Checked;
            }
            set
            {
                chkImportPictures.Checked = value;
            }
        }

        public bool ImportMusicSettingEnabled
        {
            get
            {
                return chkImportMusic.Checked;
            }
            set
            {
                chkImportMusic.Checked = value;
            }
        }

        public bool ImportVideosSettingEnabled
        {
            get
            {
                return chkImportVideos.Checked;
            }
            set
            {
                chkImportVideos.Checked = value;
            }
        }

        /// <summary>
        /// Both panels sit in genContentPanel, so bringing the visible one to the front puts it
        /// above the other.
        /// </summary>
        public void ShowUnknownDeviceDialog()
		{
            // Hide Media ContentView Options
		    pnlMediaSyncSelector.Visible = false;

            //Show Unknow Device Dialog
		    pnlConfirmationView.Visible = true;

            //hide capacity indicator
            deviceCapacityIndicator.Visible = false;
            deviceCapacityLabel.Visible = false;
            deviceFreeCapacityLabel.Visible = false;

            pnlConfirmationView.BringToFront();
        }

		/// <summary>
		/// Undoes ShowUnknownDeviceDialog step for step, so calling the two in turn restores the
		/// layout.
		/// </summary>
		public void HideUnknownDeviceDialog()
        {
            // Hide Unknow Device Dialog
            pnlConfirmationView.Visible = false;

            // Show Media ContentView Options
            pnlMediaSyncSelector.Visible = true;

            //show capacity indicator
            deviceCapacityIndicator.Visible = true;
            deviceCapacityLabel.Visible = true;
            deviceFreeCapacityLabel.Visible = true;

            // Puts the selector above the confirmation panel, which shares genContentPanel with
            // it.
            pnlMediaSyncSelector.BringToFront();
        }

		/// <summary>
		/// Unlike the picture, video and subscription lists, this can be null, and it includes
		/// checked children of folder nodes.
		/// </summary>
		public IList<DeviceLibraryItem> SelectedPlayLists
		{
			get { return SelectedMusicPlayList(); }
		}

		/// <summary>
		/// Looks only at root nodes and returns an empty list, never null.
		/// </summary>
		public IList<DeviceLibraryItem> SelectedPicturePlaylists
		{
			get
			{
				IList<DeviceLibraryItem> playlists = new List<DeviceLibraryItem>();

				if (photoContentTree.Nodes.Count > 0)
				{
					foreach (UltraTreeNode ytn in photoContentTree.Nodes)
					{
						if (ytn.CheckedState == CheckState.Checked)
						{
							// FolderNodes adds each DeviceLibraryItem itself as the node, so this
							// cast gets the original item back.
							playlists.Add((DeviceLibraryItem) ytn);
						}
					}
				}
			    return playlists;
			}
		}

		/// <summary>
		/// Same rules as SelectedPicturePlaylists: it looks only at root nodes, ignores children
		/// and never returns null.
		/// </summary>
		public IList<DeviceLibraryItem> SelectedVideoPlaylists
		{
			get
			{
				IList<DeviceLibraryItem> playlists = new List<DeviceLibraryItem>();

				if (videoContentTree.Nodes.Count > 0)
				{
					foreach (UltraTreeNode ytn in videoContentTree.Nodes)
					{
						if (ytn.CheckedState == CheckState.Checked)
						{
							playlists.Add((DeviceLibraryItem) ytn);
						}
					}
				}
			    return playlists;
			}
		}

        /// <summary>
        /// Same rules as SelectedPicturePlaylists: root nodes only, empty list when nothing is
        /// checked.
        /// </summary>
        public IList<DeviceLibraryItem> SelectedSubscriptionPlaylists
        {
            get
            {
                IList<DeviceLibraryItem> playlists = new List<DeviceLibraryItem>();

                if (subscriptionsContentTree.Nodes.Count > 0)
                {
                    foreach (UltraTreeNode ytn in subscriptionsContentTree.Nodes)
                    {
                        if (ytn.CheckedState == CheckState.Checked)
                        {
                            playlists.Add((DeviceLibraryItem) ytn);
                        }
                    }
                }
                return playlists;
            }
        }

		/// <summary>
		/// Option index 0 is "all" and index 1 is "only selected", matching the captions built in
		/// InitString.
		/// </summary>
		public bool SyncAllPhotos
        {
            get { return photoSelectionOptions.CheckedIndex == 0; }
            set { photoSelectionOptions.CheckedIndex = value ? 0 : 1; }
        }

        public bool SyncAllMusic
        {
            get { return musicSelectionOptions.CheckedIndex == 0; }
            set { musicSelectionOptions.CheckedIndex = value ? 0 : 1; }
        }

        public bool SyncAllVideos
        {
            get { return videoSelectionOptions.CheckedIndex == 0; }
            set { videoSelectionOptions.CheckedIndex = value ? 0 : 1; }
        }

        public bool SyncAllSubscriptions
        {
            get { return subscriptionsSelectionOptions.CheckedIndex == 0; }
            set { subscriptionsSelectionOptions.CheckedIndex = value ? 0 : 1; }
        }

        public bool PictureOptionsShown
		{
			// Reports shown only when both controls are visible, which the setter keeps in step.
			// Control.Visible also reads false while a parent is hidden, so this can be false for
			// a tab that is not on screen.
			get { return picturesOptionsCombo.Visible && picturesOptionsLabel.Visible; }
			set
			{
			    picturesOptionsCombo.Visible = picturesOptionsLabel.Visible = value;
			}
		}

		public bool MusicOptionsShown
		{
			get { return musicOptionsCombo.Visible && musicOptionsLabel.Visible; }
			set
			{
                musicOptionsCombo.Visible = musicOptionsLabel.Visible = value;
			}
		}

		public bool VideoOptionsShown
		{
			get {return videoOptionsCombo.Visible && videoOptionsLabel.Visible;}
			set
			{
                videoOptionsCombo.Visible = videoOptionsLabel.Visible = value;
			}
		}

        public bool SubscriptionsOptionsShown
        {
            get { return subscriptionsOptionsCombo.Visible && subscriptionsOptionsLabel.Visible; }
            set
            {
                subscriptionsOptionsCombo.Visible = subscriptionsOptionsLabel.Visible = value;
            }
        }

		public bool SyncButtonEnabled
		{
			get {return syncButton.Enabled;}
			set
			{
                // Queued with BeginInvoke, so the getter can still return the old value right
                // after a set. BeginInvoke needs the control's handle to exist.
                BeginInvoke(new MethodInvoker(() => { syncButton.Enabled = value; }));
			}
		}

		public string ConnectedDeviceName
		{
			get {return connectedDeviceName;}
			set
			{
				connectedDeviceName = value;
				// The name is drawn in connectedDeviceLabel_Paint, so the label has to be
				// repainted to show it.
				connectedDeviceLabel.Invalidate();
			}
		}

		/// <summary>
		/// Passed straight through as an object to the picture box, with no type check here.
		/// </summary>
		public object ConnectedDeviceImage
		{
			get {return connectedDeviceImage.Image;}
			set {connectedDeviceImage.Image = value;}
		}

        public bool ShowDeviceFeedbackLabel
        {
            set
            {
                // When the label is hidden, AutoSize is turned off and the width set to 0, so it
                // takes no width in the device actions panel.
                deviceFeedbackLabel.AutoSize = value;
                if (!value)
                {
                    deviceFeedbackLabel.Width = 0;
                }
                deviceFeedbackLabel.Visible = value;
                // Repaints the whole view so the space the label gave up or took is redrawn.
                this.Invalidate();
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Nodes already present by id are kept rather than replaced. The "no playlists" label
        /// reflects the tree after the add, not the items passed in.
        /// </summary>
        void ISyncDeviceView.LoadPicturePlaylists(IEnumerable<DeviceLibraryItem> items)
		{
            List<UltraTreeNode> treeNodeCollection = FolderNodes(items);
			AddLibraryItems(treeNodeCollection, photoContentTree);
            // Shown over the tree when it has no root nodes.
            lblNoPicturePlaylists.Visible = photoContentTree.Nodes.Count <= 0;
		}
        
		void ISyncDeviceView.LoadVideoPlaylists(IEnumerable<DeviceLibraryItem> items)
		{
            List<UltraTreeNode> treeNodeCollection = FolderNodes(items);
			AddLibraryItems(treeNodeCollection, videoContentTree);
            lblNoVideoPlaylists.Visible = videoContentTree.Nodes.Count <= 0;
		}

		void ISyncDeviceView.LoadMusicPlaylists(IEnumerable<DeviceLibraryItem> items)
		{
            List<UltraTreeNode> treeNodeCollection = FolderNodes(items);
            AddLibraryItems(treeNodeCollection, musicContentTree);
            lblNoMusicPlaylists.Visible = musicContentTree.Nodes.Count <= 0;
		}

        void ISyncDeviceView.LoadSubscriptionPlaylists(IEnumerable<DeviceLibraryItem> items)
        {
            List<UltraTreeNode> treeNodeCollection = FolderNodes(items);
            AddLibraryItems(treeNodeCollection, subscriptionsContentTree);
            lblNoSubscriptionsPlaylists.Visible = subscriptionsContentTree.Nodes.Count <= 0;
        }

        /// <summary>
        /// Callers may be on any thread; the update is queued onto the UI thread. totalCapacity
        /// must be above zero because the percentage divides by it.
        /// </summary>
        void ISyncDeviceView.ShowDeviceCapacity(long totalCapacity, long freeCapacity)
		{
		    BeginInvoke(new MethodInvoker(() =>
                                   {
                                       // The usable width leaves out the border radius. For
                                       // example, a 206 px indicator with a radius of 6 gives 200
                                       // px.
                                       var width = deviceCapacityIndicator.Width - (int)deviceCapacityIndicator.RPBorderRadius;
                                       // The product is computed as a long before the cast, so
                                       // byte counts of many gigabytes do not overflow, and the
                                       // division is then done in double.
                                       var usedStorage = (double)((totalCapacity - freeCapacity) * 100) / totalCapacity;
                                       // Rounding up makes any used space show at least 1%. For
                                       // example, total 16 GB and free 4 GB gives 75, so the fill
                                       // is 200 * 75 / 100 = 150 px. The multiplication comes
                                       // before the integer division so the precision is kept.
                                       int storageMultiplier = (int)Math.Ceiling(usedStorage);
                                       deviceCapacitypanel.Width = width * storageMultiplier / 100;

                                       // Bytes to whole megabytes. For example, 4,294,967,296
                                       // bytes gives 4096.
                                       var freeMBytes = Math.Round(freeCapacity / 1024.0 / 1024.0);
                                       // For example, 4 GB free gives 4096 MB, then 4 GB, and the
                                       // label shows "4 GB". 500 MB free gives 0.49 GB, so the MB
                                       // branch shows "500 MB". A negative free value leaves the
                                       // label text unchanged.
                                       var freeGBytes = Math.Round(freeMBytes / 1024.0, 2);

                                       if (freeGBytes >= 1)
                                           deviceFreeCapacityLabel.Text = string.Format(CultureInfo.CurrentCulture, "{0} {1}", freeGBytes, Resources.DeviceCapacitySuffixGB);
                                       else if (freeMBytes >= 0)
                                           deviceFreeCapacityLabel.Text = string.Format(CultureInfo.CurrentCulture, "{0} {1}", freeMBytes, Resources.DeviceCapacitySuffixMB);
                                       // Refresh redraws the bar at once rather than waiting for a
                                       // later paint.
                                       deviceCapacitypanel.Refresh();
                                   }));

		}

		/// <summary>
		/// The casts are needed because the Clear* members are explicit interface implementations
		/// and cannot be called by name on this. The "no playlists" labels are not touched here;
		/// they change on the next Load call.
		/// </summary>
		void ISyncDeviceView.Clear()
		{
			((ISyncDeviceView)this).ClearPhotoTree();
			((ISyncDeviceView)this).ClearVideoTree();
			((ISyncDeviceView)this).ClearMusicTree();
            ((ISyncDeviceView)this).ClearSubscriptionsTree();
		}

		void ISyncDeviceView.ClearMusicTree()
		{
			ClearTree(musicContentTree);
		}

		void ISyncDeviceView.ClearVideoTree()
		{
			ClearTree(videoContentTree);
		}

		void ISyncDeviceView.ClearPhotoTree()
		{
			ClearTree(photoContentTree);
		}

        void ISyncDeviceView.ClearSubscriptionsTree()
        {
            ClearTree(subscriptionsContentTree);
        }

		/// <summary>
		/// Queues itself onto the UI thread when called from another thread. Only root nodes are
		/// looked up, and ids not in the tree are ignored. Checking a node raises AfterCheck, which
		/// updates its children and the sync button.
		/// </summary>
		void ISyncDeviceView.CheckPicturePlaylists(IEnumerable<string> playlistIds)
		{
            if (this.InvokeRequired)
            {
                // The queued call runs this same method again on the UI thread, where
                // InvokeRequired is false and the loop runs.
                this.BeginInvoke(new CheckPlaylistsDelegate(((ISyncDeviceView)this).CheckPicturePlaylists), new object[1] { playlistIds });   
            }
            else
            {
                foreach (string id in playlistIds)
                {
                    if(photoContentTree.Nodes.Exists(id))
                        photoContentTree.Nodes[id].CheckedState = CheckState.Checked;
                }
            }
		}

		void ISyncDeviceView.CheckVideoPlaylists(IEnumerable<string> playlistIds)
		{
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new CheckPlaylistsDelegate(((ISyncDeviceView)this).CheckVideoPlaylists), new object[1] { playlistIds });
            }
            else
            {

			    foreach (string id in playlistIds)
			    {
                    if (videoContentTree.Nodes.Exists(id))
                        videoContentTree.Nodes[id].CheckedState = CheckState.Checked; 
			    }
            }
		}

		void ISyncDeviceView.CheckMusicPlaylists(IEnumerable<string> playlistIds)
		{
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new CheckPlaylistsDelegate(((ISyncDeviceView)this).CheckMusicPlaylists), new object[1] { playlistIds });
            }
            else
            {
			    foreach (string id in playlistIds)
			    {
                    if (musicContentTree.Nodes.Exists(id))
                        musicContentTree.Nodes[id].CheckedState = CheckState.Checked; 
			    }
            }
		}

        /// <summary>
        /// Unlike the other Check*Playlists methods this does not marshal, so it must be called on
        /// the UI thread.
        /// </summary>
        void ISyncDeviceView.CheckSubscriptionPlaylists(IEnumerable<string> playlistIds)
        {
            foreach (var id in playlistIds)
            {
                if (subscriptionsContentTree.Nodes.Exists(id))
                    subscriptionsContentTree.Nodes[id].CheckedState = CheckState.Checked; 
            }
        }

        /// <summary>
        /// The handler is detached while the list is rebuilt and preselected, so filling the combo
        /// does not raise SelectEncodeProfile. With no matching id the index stays -1 and nothing
        /// is selected. When ids repeat, the last match wins.
        /// </summary>
        void ISyncDeviceView.SetPictureOptions(IList<EncodeProfile> pictureProfiles, string selectedProfileGuid)
		{
            picturesOptionsCombo.SelectedIndexChanged -= picturesOptionsCombo_SelectedIndexChanged;
			picturesOptionsCombo.Items.Clear();
			int index = 0;
			// Stays -1 when no profile id matches, and setting SelectedIndex to -1 leaves the
			// combo with no selection.
			int selectedOption = -1;
			foreach (EncodeProfile pictureProfile in pictureProfiles)
			{
				if (pictureProfile.Id == selectedProfileGuid)
				{
					selectedOption = index;
				}
				picturesOptionsCombo.Items.Add(pictureProfile);
				index++;
			}
			picturesOptionsCombo.SelectedIndex = selectedOption;
            // Reattached only after SelectedIndex is set, so only later user changes reach the
            // presenter.
            picturesOptionsCombo.SelectedIndexChanged += picturesOptionsCombo_SelectedIndexChanged;
		}

		/// <summary>
		/// Same rebuild and preselect steps as SetPictureOptions, for the video combo.
		/// </summary>
		void ISyncDeviceView.SetVideoOptions(IList<EncodeProfile> videoProfiles, string selectedProfileGuid)
		{
            videoOptionsCombo.SelectedIndexChanged -= videoOptionsCombo_SelectedIndexChanged;
            videoOptionsCombo.Items.Clear();
			int index = 0;
			int selectedOption = -1;
			foreach (EncodeProfile pictureProfile in videoProfiles)
			{
				if (pictureProfile.Id == selectedProfileGuid)
				{
					selectedOption = index;
				}
				videoOptionsCombo.Items.Add(pictureProfile);
				index++;
			}
			videoOptionsCombo.SelectedIndex = selectedOption;
            videoOptionsCombo.SelectedIndexChanged += videoOptionsCombo_SelectedIndexChanged;
		}

		/// <summary>
		/// Same rebuild and preselect steps as SetPictureOptions, for the music combo.
		/// </summary>
		void ISyncDeviceView.SetMusicOptions(IList<EncodeProfile> musicProfiles, string selectedProfileGuid)
		{
            musicOptionsCombo.SelectedIndexChanged -= musicOptionsCombo_SelectedIndexChanged;
            musicOptionsCombo.Items.Clear();
			int index = 0;
			int selectedOption = -1;
			foreach (EncodeProfile pictureProfile in musicProfiles)
			{
				if (pictureProfile.Id == selectedProfileGuid)
				{
					selectedOption = index;
				}
				musicOptionsCombo.Items.Add(pictureProfile);
				index++;
			}
			musicOptionsCombo.SelectedIndex = selectedOption;
            musicOptionsCombo.SelectedIndexChanged += musicOptionsCombo_SelectedIndexChanged;
		}

        /// <summary>
        /// Called from SetSubscriptionsSyncOptions, so the filter checkbox follows the subscription
        /// selection options.
        /// </summary>
        public void EnableSubscriptionEpisodeFilter(bool enable)
        {
            chkSubscriptionOptions.Enabled = enable;
            // The combo is usable only when the filter is enabled and its checkbox is ticked.
            comboSubscriptionsOptions.Enabled = enable && chkSubscriptionOptions.Checked;
        }

        /// <summary>
        /// A new value raises chkSubscriptionOptions_CheckedChanged, which sets the combo's Enabled
        /// from the checkbox alone, even if the checkbox itself is disabled.
        /// </summary>
        public void CheckSubscriptionEpisodeFilter(bool enable)
        {
            chkSubscriptionOptions.Checked = enable;
        }

        /// <summary>
        /// These indices must match the order of the comboSubscriptionsOptions.Items resource
        /// strings, and the reverse mapping in GetSubscriptionEpisodeFilterOption. Options not
        /// listed leave the selection unchanged.
        /// </summary>
        public void SetSubscriptionEpisodeFilterOption(EpisodeFilterOption option)
        {
            switch (option)
            {
                case EpisodeFilterOption.UnplayedOnly:
                    comboSubscriptionsOptions.SelectedIndex = 0;
                    break;
                case EpisodeFilterOption.PlayedOnly:
                    comboSubscriptionsOptions.SelectedIndex = 1;
                    break;
                    case EpisodeFilterOption.NotDownloaded:
                    comboSubscriptionsOptions.SelectedIndex = 2;
                    break;
                case EpisodeFilterOption.FavoritesOnly:
                    comboSubscriptionsOptions.SelectedIndex = 3;
                    break;
                case EpisodeFilterOption.Latest5:
                    comboSubscriptionsOptions.SelectedIndex = 4;
                    break;
                case EpisodeFilterOption.Latest10:
                    comboSubscriptionsOptions.SelectedIndex = 5;
                    break;
            }
        }

        /// <summary>
        /// Reads the checkbox directly without marshaling, unlike
        /// GetSubscriptionEpisodeFilterOption, so it must be called on the UI thread.
        /// </summary>
        public bool SubscriptionEpisodeFilterEnabled()
        {
           return chkSubscriptionOptions.Checked;
        }

        /// <summary>
        /// Uses the blocking Invoke because the caller needs the value back. With no selection
        /// (index -1) the result stays UnplayedOnly.
        /// </summary>
        public EpisodeFilterOption GetSubscriptionEpisodeFilterOption()
        {
            var option = EpisodeFilterOption.UnplayedOnly;

            if (InvokeRequired)
            {
                // The nested call runs on the UI thread, where InvokeRequired is false, and its
                // boxed result is unboxed back to the enum.
                option = (EpisodeFilterOption)Invoke(new GetSubscriptionEpisodeFilterOptionDelegate(GetSubscriptionEpisodeFilterOption));
            }
            else
            {
                switch (comboSubscriptionsOptions.SelectedIndex)
                {
                    case 0:
                        option = EpisodeFilterOption.UnplayedOnly;
                        break;
                    case 1:
                        option = EpisodeFilterOption.PlayedOnly;
                        break;
                    case 2:
                        option = EpisodeFilterOption.NotDownloaded;
                        break;
                    case 3:
                        option = EpisodeFilterOption.FavoritesOnly;
                        break;
                    case 4:
                        option = EpisodeFilterOption.Latest5;
                        break;
                    case 5:
                        option = EpisodeFilterOption.Latest10;
                        break;
                }
            }
            return option;
        }

        /// <summary>
        /// Forwards to Control.Hide, which sets Visible to false. The explicit implementation keeps
        /// the interface call from resolving to itself.
        /// </summary>
        void ISyncDeviceView.Hide()
        {
            Hide();
        }

        bool ISyncDeviceView.IsSyncSet
        {
            get
            {
                // True when any media pane has a valid selection or any import box is ticked. This
                // alone drives syncButton.Enabled.
                return ValidateMusicPane() || ValidateVideoPane() || ValidatePhotoPane() || ValidateSubscriptionPane() || ImportMusicSettingEnabled || ImportVideosSettingEnabled || ImportPicturesSettingEnabled;
            }
        }

        bool ISyncDeviceView.PicturesTabEnabled
		{
			// The getter reads Enabled only, while the setter changes Enabled and Visible
			// together.
			get { return tabContainer.Tabs[3].Enabled; }
			set
			{
				tabContainer.Tabs[3].Enabled = value;
                tabContainer.Tabs[3].Visible = value;
                // Keeps the selector panel's pictures entry in step with the tab.
                pnlMediaSyncSelector.PicturesVisible = value;
			}
		}

		bool ISyncDeviceView.MusicTabEnabled
		{
			get { return tabContainer.Tabs[1].Enabled; }
			set
			{
				tabContainer.Tabs[1].Enabled = value;
                tabContainer.Tabs[1].Visible = value;
                pnlMediaSyncSelector.MusicVisible = value;
			}
		}

		bool ISyncDeviceView.VideoTabEnabled
		{
			get { return tabContainer.Tabs[2].Enabled; }
			set
			{
				tabContainer.Tabs[2].Enabled = value;
                tabContainer.Tabs[2].Visible = value;
                pnlMediaSyncSelector.VideosVisible = value;
			}
		}

        /// <summary>
        /// When subscriptions are hidden, Tabs[4] does not exist, so the getter answers false
        /// without indexing it.
        /// </summary>
        bool ISyncDeviceView.SubscriptionsTabEnabled
        {
            get
            {
                if (!showSubscriptions)
                    return false;
                return tabContainer.Tabs[4].Enabled;
            }
            set
            {
                if (showSubscriptions)
                {
                    tabContainer.Tabs[4].Enabled = value;
                    tabContainer.Tabs[4].Visible = value;
                }
                // With the feature hidden, the selector's subscriptions entry stays off whatever
                // value is passed.
                pnlMediaSyncSelector.SubscriptionsVisible = showSubscriptions ? value : false;
            }
        }

		/// <summary>
		/// Enables tabs 1 to 3 only; the General tab stays usable.
		/// </summary>
		void ISyncDeviceView.SetupSynchronizationEnabling(bool enable, string reason)
		{
			tabContainer.Tabs[1].Enabled = enable;
			tabContainer.Tabs[2].Enabled = enable;
			tabContainer.Tabs[3].Enabled = enable;

			// Set directly. The next checkbox, option set or tree event recomputes the button from
			// IsSyncSet and can override this value.
			syncButton.Enabled = enable;
			// Shown as given in the status label on the General tab.
			statusInfoLabel.Text = reason;
		}

		/// <summary>
		/// Handed out so the presenter can drive progress in the bottom panel.
		/// </summary>
		ISyncProgressView ISyncDeviceView.ProgressView
		{
			get { return progressView; }
		}
		#endregion

		#region Private Methods

		/// <summary>
		/// Overrides the designer and resource texts with captions from Resources. The constructor
		/// calls it after the subscriptions tab may have been removed.
		/// </summary>
		private void InitString()
		{
			tabContainer.Tabs[0].Text = Resources.General;
			tabContainer.Tabs[1].Text = Resources.MusicCaption;
			tabContainer.Tabs[2].Text = Resources.VideosCaption;
			tabContainer.Tabs[3].Text = Resources.PicturesCaption;
            if (showSubscriptions)
                tabContainer.Tabs[4].Text = Resources.SubscriptionsCaption;
            
			// The feedback link's text. Its click raises ShowDeviceFeedbackDialog.
			deviceFeedbackLabel.Text = Resources.DeviceTellUsMore;

			syncPicturesCheck.Text = Resources.SyncPictures;
			// Item 0 reads two spaces, then "All", a space and the lowercased caption. Item 1
			// reads two spaces and then the "only selected" text.
			photoSelectionOptions.Items[0].DisplayText = string.Format(CultureInfo.CurrentCulture, "{0}{1}{2}{3}", "  ", Resources.AllCaption, " ", Resources.PicturesCaption.ToLower(CultureInfo.CurrentCulture));
			photoSelectionOptions.Items[1].DisplayText = string.Format(CultureInfo.CurrentCulture, "{0}{1}", "  ", Resources.OnlySelected);

			syncMusicCheck.Text = Resources.SyncMusic;
			musicSelectionOptions.Items[0].DisplayText = string.Format(CultureInfo.CurrentCulture, "{0}{1}{2}{3}", "  ", Resources.AllCaption, " ", Resources.MusicCaption.ToLower(CultureInfo.CurrentCulture));
			musicSelectionOptions.Items[1].DisplayText = string.Format(CultureInfo.CurrentCulture, "{0}{1}", "  ", Resources.OnlySelected);

			syncVideoCheck.Text = Resources.SyncVideos;
			videoSelectionOptions.Items[0].DisplayText = string.Format(CultureInfo.CurrentCulture, "{0}{1}{2}{3}", "  ", Resources.AllCaption, " ", Resources.Videos.ToLower(CultureInfo.CurrentCulture));
			videoSelectionOptions.Items[1].DisplayText = string.Format(CultureInfo.CurrentCulture, "{0}{1}", "  ", Resources.OnlySelected);

            syncSubscriptionsCheck.Text = Resources.SyncSubscriptions;
            subscriptionsSelectionOptions.Items[0].DisplayText = string.Format(CultureInfo.CurrentCulture, "{0}{1}{2}{3}", "  ", Resources.AllCaption, " ", Resources.SubscriptionsCaption.ToLower(CultureInfo.CurrentCulture));
            subscriptionsSelectionOptions.Items[1].DisplayText = string.Format(CultureInfo.CurrentCulture, "{0}{1}", "  ", Resources.OnlySelected);


		    // Caption beside the capacity bar. The free-space text next to it comes from
		    // ShowDeviceCapacity.
		    deviceCapacityLabel.Text = Resources.CapacityDevice;
			syncButton.Text = Resources.SyncCaption;
		}
        
        /// <summary>
        /// Every item must itself be an UltraTreeNode; otherwise ytn is null and the next line
        /// throws. The key is the playlist id so that the Check*Playlists methods can find nodes by
        /// id.
        /// </summary>
        private static List<UltraTreeNode> FolderNodes(IEnumerable<DeviceLibraryItem> items)
        {
            List<UltraTreeNode> treeNodeCollection = new List<UltraTreeNode>();
            foreach (DeviceLibraryItem content in items)
            {
                var ytn = content as UltraTreeNode;
                // Tag points back at the same object, so the node and its Tag are both the
                // DeviceLibraryItem.
                ytn.Tag = content;
                ytn.Key = content.Playlist.Id;
                ytn.Text = content.Playlist.Name;
                treeNodeCollection.Add(ytn);
            }
            return treeNodeCollection;
        }

        private static void AddLibraryItems(IEnumerable<UltraTreeNode> treeNodeCollection, UltraTree contentTree)
        {
            SafeAddRange(contentTree.Nodes, treeNodeCollection);
            // Expands every level, so the children of folder nodes are shown without a click.
            contentTree.ExpandAll();
        }

        /// <summary>
        /// Skips any node whose key is already in the collection. Duplicate ids, or loading again
        /// without Clear, therefore leave the existing node in place.
        /// </summary>
        private static void SafeAddRange(TreeNodesCollection parentNodes, IEnumerable<UltraTreeNode> treeNodeCollection)
        {
            foreach (UltraTreeNode treeNode in treeNodeCollection)
            {
                if (!parentNodes.Exists(treeNode.Key))
                    parentNodes.Add(treeNode);
            }
        }

        private static void ClearTree(UltraTree contentTree)
        {
            if (contentTree.Nodes.Count > 0)
                contentTree.Nodes.Clear();
        }

		/// <summary>
		/// For a root that has children, only its checked children are returned and the root itself
		/// is never added. A root with no children is returned when it is checked. Unlike the other
		/// Selected* members, this returns null rather than an empty list when nothing is checked.
		/// </summary>
		private IList<DeviceLibraryItem> SelectedMusicPlayList()
		{
			IList<DeviceLibraryItem> playlists = new List<DeviceLibraryItem>();

			if (musicContentTree.Nodes.Count > 0)
			{
				foreach (UltraTreeNode ytn in musicContentTree.Nodes)
				{
					// Checking a root pushes its state to its children, so a checked folder shows
					// up here as all of its children.
					if (ytn.Nodes.Count > 0)
					{
						foreach (UltraTreeNode subNode in ytn.Nodes)
						{
							if (subNode.CheckedState == CheckState.Checked)
							{
								playlists.Add((DeviceLibraryItem) subNode);
							}
						}
					}
					else
					{
						if (ytn.CheckedState == CheckState.Checked)
						{
							playlists.Add((DeviceLibraryItem) ytn);
						}
					}
				}
			}

			return playlists.Count > 0 ? playlists : null;
		}

		/// <summary>
		/// Keeps a parent and its children in step after a checkbox changes. A level 1 node
		/// recalculates its parent, and a level 0 node pushes its state down to its children.
		/// Deeper levels are ignored. Both cancel flags are cleared after every call, so a
		/// suppression lasts for one nested AfterCheck only.
		/// </summary>
		private void UpdateNodeCheckedState(UltraTreeNode checkedNode)
		{
            // For example, the user ticks a root. AfterCheck arrives at level 0 and each differing
            // child is set with cancelParentChecking true. Each child's AfterCheck then arrives at
            // level 1, skips the parent and clears the flag.
            if (checkedNode.Level == 1 && !cancelParentChecking)
            {
                UpdateParentNodeCheckeState(checkedNode);
            }
            else if (checkedNode.Level == 0 && !cancelChildChecking)
            {
                UpdateChildNodesCheckedState(checkedNode);
            }
            cancelParentChecking = false;
            cancelChildChecking = false;
		}

		/// <summary>
		/// Sets the parent from its children after a level 1 node changes. The count includes the
		/// changed node, because ParentNodesCollection is the collection the node sits in.
		/// </summary>
		private void UpdateParentNodeCheckeState(UltraTreeNode descendantNode)
		{
			UltraTreeNode parentNode = descendantNode.Parent;

			// A level 1 node always has a parent, so this test matters only for a call made with a
			// root.
			if (parentNode != null)
			{
				TreeNodesCollection nodes = descendantNode.ParentNodesCollection;

				int checkedSubnodes = 0;
				for (int i = 0; i < nodes.Count; i++)
				{
					UltraTreeNode node = nodes[i];

					if (node.CheckedState == CheckState.Checked)
					{
						checkedSubnodes++;
					}
				}

				// The parent is checked only when every sibling is checked, and is never set to
				// Indeterminate. For example, with 2 of 3 children checked the parent becomes
				// Unchecked.
				CheckState parentState = ((checkedSubnodes == nodes.Count) ? CheckState.Checked : CheckState.Unchecked);
				// The parent is assigned only when its state has to move.
				if (parentNode.CheckedState != parentState)
				{
                    // Without this, the parent's AfterCheck would copy Unchecked down to all
                    // children and wipe out the partial selection.
                    cancelChildChecking = true;
					parentNode.CheckedState = parentState;
				}
			}
		}

        /// <summary>
        /// Only direct children are set. A child's own AfterCheck arrives at level 1 and goes to
        /// the parent branch, so nothing is pushed further down.
        /// </summary>
        private void UpdateChildNodesCheckedState(UltraTreeNode parentNode)
        {
            for (int j = 0; j < parentNode.Nodes.Count; j++)
            {
                if (parentNode.Nodes[j].CheckedState != parentNode.CheckedState)
                {
                    // Set again on each pass because the child's own AfterCheck, raised by the
                    // next line, clears it. Only children whose state differs are touched, so
                    // unchanged children raise no event.
                    cancelParentChecking = true;
                    parentNode.Nodes[j].CheckedState = parentNode.CheckedState;
                }
            }
        }

        /// <summary>
        /// Valid when sync is checked and either "all" is chosen or at least one root playlist is
        /// checked.
        /// </summary>
        private bool ValidatePhotoPane()
        {
            bool isSelectionValid = false;
            if (syncPicturesCheck.Checked)
            {
                if (photoSelectionOptions.CheckedIndex == 1)
                {
                    // An empty list here means "only selected" with nothing ticked, which is not a
                    // valid selection.
                    var playlists = SelectedPicturePlaylists;
                    isSelectionValid = playlists.Count > 0;
                }
                else
                {
                    isSelectionValid = true;
                }
            }
            return isSelectionValid;
        }

        private bool ValidateMusicPane()
        {
            bool isSelectionValid = false;
            if (syncMusicCheck.Checked)
            {
                if (musicSelectionOptions.CheckedIndex == 1)
                {
                    // Folder roots count through their checked children, so ticking one song in a
                    // folder makes the pane valid.
                    var playlists = SelectedMusicPlayList();
                    // The null test is required because SelectedMusicPlayList returns null when
                    // nothing is selected.
                    isSelectionValid = playlists != null && playlists.Count > 0;
                }
                else
                {
                    isSelectionValid = true;
                }
            }
            return isSelectionValid;
        }

        private bool ValidateVideoPane()
        {
            bool isSelectionValid = false;
            if (syncVideoCheck.Checked)
            {
                if (videoSelectionOptions.CheckedIndex == 1)
                {
                    var playlists = SelectedVideoPlaylists;
                    isSelectionValid = playlists != null && playlists.Count > 0;
                }
                else
                {
                    isSelectionValid = true;
                }
            }
            return isSelectionValid;
        }

        private bool ValidateSubscriptionPane()
        {
            bool isSelectionValid = false;
            if (syncSubscriptionsCheck.Checked)
            {
                if (subscriptionsSelectionOptions.CheckedIndex == 1)
                {
                    var playlists = SelectedSubscriptionPlaylists;
                    isSelectionValid = playlists != null && playlists.Count > 0;
                }
                else
                {
                    isSelectionValid = true;
                }
            }
            return isSelectionValid;
        }
        #endregion

        #region DomainUI Events

        private void SyncDeviceView_Resize(object sender, EventArgs e)
        {
            // For example, a width of 900 gives SpaceBeforeTabs 100. Any width of 700 or less
            // gives 0.
            int difference = (this.Width - 700)/2;
            tabContainer.SpaceBeforeTabs = Math.Max(difference, 0);

        }

        /// <summary>
        /// Always reports true, whatever the checkbox state.
        /// </summary>
        private void photoSelectionOptions_ValueChanged(object sender, EventArgs e)
        {
            //radio buttons - all pictures vs only selected
            photoContentTree.Enabled = photoSelectionOptions.Enabled && photoSelectionOptions.CheckedIndex == 1;
            SyncOptionChanged(this, new SyncOptionChangedEventArgs(true, MediaType.Picture));
            // Picture selection can change which playlists count, so IsSyncSet is evaluated again.
            EnableSynchronizeButton();
        }

        private void EnableSynchronizeButton()
        {
            // Event handlers run on the UI thread, so the button is set directly rather than
            // through SyncButtonEnabled.
            syncButton.Enabled = ((ISyncDeviceView) this).IsSyncSet;
        }

        /// <summary>
        /// Forwards the button as sender, whereas the other events here pass this view.
        /// </summary>
        private void synchronizeButton_Click(object sender, EventArgs e)
        {
            Synchronize(sender, e);
        }

        private void syncPicturesCheck_CheckedChanged(object sender, EventArgs e)
        {
            // Runs first so the option set and tree are enabled or disabled before listeners hear
            // of the change and before IsSyncSet is read.
            var isChecked = SetPhotoSyncOptions();
            SyncOptionChanged(this, new SyncOptionChangedEventArgs(isChecked, MediaType.Picture));
            EnableSynchronizeButton();
        }

        /// <summary>
        /// UpdateNodeCheckedState may set other nodes, whose AfterCheck runs nested and recomputes
        /// the button too. This outer call runs last and sees the final states.
        /// </summary>
        private void musicContentTree_AfterCheck(object sender, NodeEventArgs e)
		{
            UpdateNodeCheckedState(e.TreeNode);
		    EnableSynchronizeButton();
		}
        
        private void photoContentTree_AfterCheck(object sender, NodeEventArgs e)
        {
            UpdateNodeCheckedState(e.TreeNode);
            EnableSynchronizeButton();
        }

        private void videoContentTree_AfterCheck(object sender, NodeEventArgs e)
        {
            UpdateNodeCheckedState(e.TreeNode);
		    EnableSynchronizeButton();
		}

        private void subscriptionsContentTree_AfterCheck(object sender, NodeEventArgs e)
        {
            UpdateNodeCheckedState(e.TreeNode);
            EnableSynchronizeButton();
        }

        private void syncVideoCheck_CheckedChanged(object sender, EventArgs e)
        {
            var isChecked = SetVideoSyncOptions();
		    SyncOptionChanged(this, new SyncOptionChangedEventArgs(isChecked, MediaType.Video));
            EnableSynchronizeButton();

		}

        /// <summary>
        /// The selection options are enabled only when the checkbox is enabled and checked and the
        /// tree has playlists. The return value is the box's own value: it ignores the playlist
        /// count, so a checked box with an empty tree still counts as sync on, with "all" forced
        /// below, and a box disabled while a sync runs reports the value it holds.
        /// </summary>
        private bool SetVideoSyncOptions()
        {
            // The checkbox must be enabled and ticked and the tree must have playlists before the
            // all or only-selected choice can be made.
            var isChecked = syncVideoCheck.Enabled && syncVideoCheck.Checked && videoContentTree.Nodes.Count > 0;
            videoSelectionOptions.Enabled = isChecked;

            // With no playlists on a visible tab, "all" is forced so that an empty "only selected"
            // choice cannot be left set.
            if (!isChecked && (videoContentTree.Nodes.Count <= 0 && tabVideo.Visible))
            {
                // disabled/no compatible media
                videoSelectionOptions.CheckedIndex = 0;
            }

            // enable media list if switching to specific playlists
            videoContentTree.Enabled = videoSelectionOptions.Enabled && videoSelectionOptions.CheckedIndex == 1;

            return syncVideoCheck.Checked;
        }

        private bool SetMusicSyncOptions()
        {
            // Same rules as SetVideoSyncOptions, applied to the music controls.
            var isChecked = syncMusicCheck.Enabled && syncMusicCheck.Checked && musicContentTree.Nodes.Count > 0;
            musicSelectionOptions.Enabled = isChecked;

            if (!isChecked && (musicContentTree.Nodes.Count <= 0 && tabMusic.Visible))
            {
                // disabled/no compatible media
                musicSelectionOptions.CheckedIndex = 0;
            }

            // enable media list if switching to specific playlists
            musicContentTree.Enabled = musicSelectionOptions.Enabled && musicSelectionOptions.CheckedIndex == 1;

            return syncMusicCheck.Checked;
        }

        private bool SetSubscriptionsSyncOptions()
        {
            // Same rules as SetVideoSyncOptions, plus the episode filter below.
            var isChecked = syncSubscriptionsCheck.Enabled && syncSubscriptionsCheck.Checked && subscriptionsContentTree.Nodes.Count > 0;
            subscriptionsSelectionOptions.Enabled = isChecked;

            if (!isChecked && (subscriptionsContentTree.Nodes.Count <= 0 && tabSubscriptions.Visible))
            {
                // disabled/no compatible media
                subscriptionsSelectionOptions.CheckedIndex = 0;
            }

            // enable media list if switching to specific playlists
            subscriptionsContentTree.Enabled = subscriptionsSelectionOptions.Enabled && subscriptionsSelectionOptions.CheckedIndex == 1;

            // The episode filter follows the same enabled state as the subscription selection
            // options.
            EnableSubscriptionEpisodeFilter(isChecked);

            return syncSubscriptionsCheck.Checked;
        }

        private bool SetPhotoSyncOptions()
        {
            var isChecked = syncPicturesCheck.Enabled && syncPicturesCheck.Checked && photoContentTree.Nodes.Count > 0;
            photoSelectionOptions.Enabled = isChecked;

            if (!isChecked && (photoContentTree.Nodes.Count <= 0 && tabPictures.Visible))
            {
                // disabled/no compatible media
                photoSelectionOptions.CheckedIndex = 0;
            }

            // enable media list if switching to specific playlists
            photoContentTree.Enabled = photoSelectionOptions.Enabled && photoSelectionOptions.CheckedIndex == 1;

            // Unlike the video, music and subscription versions, this also requires the checkbox
            // to be enabled, so a ticked but disabled pictures box reports false.
            return syncPicturesCheck.Enabled && syncPicturesCheck.Checked;
        }

        private void videoSelectionOptions_ValueChanged(object sender, EventArgs e)
        {
            //radio buttons - all videos vs only selected
            videoContentTree.Enabled = videoSelectionOptions.Enabled && videoSelectionOptions.CheckedIndex == 1;
            // As with pictures, this reports true whatever the checkbox state.
            SyncOptionChanged(this, new SyncOptionChangedEventArgs(true, MediaType.Video));
            EnableSynchronizeButton();
        }

        private void subscriptionsSelectionOptions_ValueChanged(object sender, EventArgs e)
        {
            //radio buttons - all subscriptions vs only selected
            subscriptionsContentTree.Enabled = subscriptionsSelectionOptions.Enabled && subscriptionsSelectionOptions.CheckedIndex == 1;
            // The extra true marks subscriptions, which are sent as Audio like music.
            SyncOptionChanged(this, new SyncOptionChangedEventArgs(true, MediaType.Audio, true));
            EnableSynchronizeButton();
        }

        private void syncSubscriptionsCheck_CheckedChanged(object sender, EventArgs e)
        {
            var isChecked = SetSubscriptionsSyncOptions();
            SyncOptionChanged(this, new SyncOptionChangedEventArgs(isChecked, MediaType.Audio, true));
            EnableSynchronizeButton();
        }

        private void musicSelectionOptions_ValueChanged(object sender, EventArgs e)
        {
            musicContentTree.Enabled = musicSelectionOptions.Enabled && musicSelectionOptions.CheckedIndex == 1;
            // Reports true whatever the music checkbox state, like the other option set handlers.
            SyncOptionChanged(this, new SyncOptionChangedEventArgs(true, MediaType.Audio));
            EnableSynchronizeButton();
        }

        private void syncMusicCheck_CheckedChanged(object sender, EventArgs e)
        {
            var isChecked = SetMusicSyncOptions();
            SyncOptionChanged(this, new SyncOptionChangedEventArgs(isChecked, MediaType.Audio));
            EnableSynchronizeButton();
        }

        private void chkImportMusic_CheckedChanged(object sender, EventArgs e)
        {
            // Import boxes affect only the sync button. IsSyncSet counts any ticked import box as
            // enough to sync.
            EnableSynchronizeButton();
        }

        private void chkImportVideos_CheckedChanged(object sender, EventArgs e)
        {
            EnableSynchronizeButton();
        }

        private void chkImportPictures_CheckedChanged(object sender, EventArgs e)
        {
            EnableSynchronizeButton();
        }

        #endregion

        #region Methods

        /// <summary>
        /// The Set*SyncOptions calls run after the checkboxes are enabled or disabled because their
        /// results depend on each checkbox's Enabled state.
        /// </summary>
        public void EnableSyncSettings(bool enable)
        {
            if (this.InvokeRequired)
            {
                // The queued call runs this same method again on the UI thread with the same flag.
                BeginInvoke(new EnableSyncSettingsDelegate(EnableSyncSettings), new object[] { enable });
            }
            else
            {
                syncPicturesCheck.Enabled = enable;
                syncMusicCheck.Enabled = enable;
                syncVideoCheck.Enabled = enable;
                syncSubscriptionsCheck.Enabled = enable;

                chkImportMusic.Enabled = enable;
                chkImportPictures.Enabled = enable;
                chkImportVideos.Enabled = enable;

                // The selector panel follows the same switch as the checkboxes.
                pnlMediaSyncSelector.Enabled = enable;

                SetPhotoSyncOptions();
                SetMusicSyncOptions();
                SetVideoSyncOptions();
                SetSubscriptionsSyncOptions();
            }
        }

        private void deviceFeedbackLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Raises ShowDeviceFeedbackDialog with this view as sender; the link click arguments
            // are not passed on.
            ShowDeviceFeedbackDialog(this, EventArgs.Empty);
        }

        private void connectedDeviceLabel_Paint(object sender, PaintEventArgs e)
        {
            // Draws within the label's client area, so long names are trimmed there with an
            // ellipsis by WordEllipsis.
            var drawArea = ((UltraLabel)sender).ClientRectangle;
            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

            // Falls back to 11 when the theme has no ConnectedDeviceLabelFontSize.
            var fontSize = float.Parse(ThemeManager.Instance.GetString("ConnectedDeviceLabelFontSize") ?? "11");
            
            // Fixed dark gray. The label's own ForeColor set in the designer is not used for this
            // text.
            Color color = Color.FromArgb(64, 64, 64);
            // The font is created on every paint and disposed when the paint ends.
            using (var font = new Font("Arial, MS Sans Serif", fontSize, FontStyle.Bold))
            {
                TextRenderer.DrawText(e.Graphics, connectedDeviceName, font, drawArea, color, (TextFormatFlags.VerticalCenter | TextFormatFlags.WordEllipsis));
            }
        }

        private void bottomPanel_Paint(object sender, PaintEventArgs e)
        {
            // A null result, meaning the theme has no such value, takes the else branch, the same
            // as false.
            var drawImageOnFooter = ThemeManager.Instance.GetBoolean("DrawImageOnDeviceSyncViewFooter");
            if (drawImageOnFooter != null && drawImageOnFooter.Value)
            {
                // The bitmap is disposed once it has been drawn on each paint.
                using (var bitmap = (Bitmap) ThemeManager.Instance.GetObject("DeviceSyncViewFooter"))
                {
                    e.Graphics.DrawImage(bitmap, 0, 0, bottomPanel.Width, bottomPanel.Height);
                }
            }
            else
            {
                // The default footer used when the theme does not supply an image.
                CommonItemsPaint.PaintFooterPane(e.Graphics, bottomPanel, false);
            }
        }

        /// <summary>
        /// Queues itself onto the UI thread. When the support forum phrase appears in the message,
        /// only that phrase is clickable. Otherwise the whole message is. With addLink false the
        /// link area is (0, 0) and the alert icon is hidden.
        /// </summary>
        public void ShowSyncResult(string resultMsg, bool addLink)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new ShowSyncResultDelegate(ShowSyncResult), new object[] {resultMsg, addLink});
                return;
            }

            var linkStart = 0;
            var linkLength = 0;
            // The phrase test runs only when addLink is true. With addLink false both link values
            // stay 0.
            if (addLink && resultMsg.Contains(Resources.VisitSupportForum))
            {
                // For example, in "Sync failed. Visit the support forum" the link starts at the
                // phrase's index and spans its length.
                linkStart = resultMsg.IndexOf(Resources.VisitSupportForum);
                linkLength = Resources.VisitSupportForum.Length;
            }
            else if(addLink)
            {
                linkStart = 0;
                linkLength = resultMsg.Length;
            }

            // The link is shown even without a clickable part, so plain messages appear in the
            // same place.
            showSyncResultsLink.Visible = true;
            showSyncResultsLink.Text = resultMsg;
            showSyncResultsLink.LinkArea = new LinkArea(linkStart, linkLength);
            // The alert icon appears only alongside a clickable message.
            alertButton.Visible = addLink;
        }

        public void ClearSyncResult()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(ClearSyncResult));
                return;
            }
            alertButton.Visible = false;
            showSyncResultsLink.Visible = false;
            showSyncResultsLink.Text = string.Empty;
            // Repaints genContentPanel immediately after the result controls are hidden.
            genContentPanel.Refresh();
        }

        public void ShowGeneralTab()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(ShowGeneralTab));
                return;
            }
            // Changing the selected tab raises SelectedTabChanged, so TabChanged reaches listeners
            // with General as the new tab.
            tabContainer.SelectedTab = tabContainer.Tabs[0];
        }


        private void showSyncResultsLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            ShowSyncResultsDialog(this, EventArgs.Empty);
        }

        private void lnkDetectDevice_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            ResetAdapterBinding(this, EventArgs.Empty);
        }

        /// <summary>
        /// Shows or hides the detect-device link whose click raises ResetAdapterBinding.
        /// </summary>
        public bool EnableBindingReset
        {
            get { return lnkDetectDevice.Visible; }
            set { lnkDetectDevice.Visible = value; }
        }

        private void picturesOptionsCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The SelectedIndex used here is set only after the handler is attached in
            // SetPictureOptions.
            var encodeProfile = (EncodeProfile)picturesOptionsCombo.Items[picturesOptionsCombo.SelectedIndex];
            SelectEncodeProfile(this, new EncodeProfileEventArgs(encodeProfile, MediaType.Picture));
        }

        private void musicOptionsCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Reached only after SetMusicOptions attached this handler, and only through later
            // user changes.
            var encodeProfile = (EncodeProfile)musicOptionsCombo.Items[musicOptionsCombo.SelectedIndex];
            SelectEncodeProfile(this, new EncodeProfileEventArgs(encodeProfile, MediaType.Audio));
        }

        private void videoOptionsCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Reached only after SetVideoOptions attached this handler, and only through later
            // user changes.
            var encodeProfile = (EncodeProfile)videoOptionsCombo.Items[videoOptionsCombo.SelectedIndex];
            SelectEncodeProfile(this, new EncodeProfileEventArgs(encodeProfile, MediaType.Video));
        }

        private void chkSubscriptionOptions_CheckedChanged(object sender, EventArgs e)
        {
            // Follows the checkbox only; EnableSubscriptionEpisodeFilter also takes the filter's
            // enabled state into account.
            comboSubscriptionsOptions.Enabled = chkSubscriptionOptions.Checked;
        }

        /// <summary>
        /// Both tabs go through GetTab, so a missing tab or unknown Tag reaches listeners as
        /// SyncTab.None rather than as an error.
        /// </summary>
        private void tabContainer_SelectedTabChanged(object sender, Infragistics.Win.UltraWinTabControl.SelectedTabChangedEventArgs e)
        {
            var previousTab = GetTab(e.PreviousSelectedTab);
            var selectedTab = GetTab(e.Tab);
            TabChanged(this, new TabChangedEventArgs(selectedTab, previousTab));
        }

        /// <summary>
        /// Converts the tab's Tag string ("General", "Music" and so on) to SyncTab. A null tab, a
        /// null Tag or a name that is not a SyncTab member gives None. A null Tag raises
        /// ArgumentNullException, which derives from ArgumentException, so the catch covers it.
        /// </summary>
        private static SyncTab GetTab(Infragistics.Shared.SubObjectBase tab)
        {
            var sTab = SyncTab.None;
            try
            {
                if (tab != null)
                    sTab = (SyncTab) Enum.Parse(typeof (SyncTab), (string) tab.Tag);
            }
            catch (ArgumentException) { }
            return sTab;
        }
        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Container created first in InitializeComponent. The tooltip is registered in it, and
        /// Dispose releases it.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Its Tabs are addressed by index everywhere, and the tab page controls are added to it in
        /// a different order from the Tabs list.
        /// </summary>
        private Infragistics.Win.UltraWinTabControl.UltraTabControl tabContainer;
        private Infragistics.Win.UltraWinTabControl.UltraTabSharedControlsPage tabSharedControlsPage;
        private Infragistics.Win.UltraWinTabControl.UltraTabPageControl tabMusic;
        private Infragistics.Win.UltraWinEditors.UltraOptionSet musicSelectionOptions;
        private Infragistics.Win.UltraWinTabControl.UltraTabPageControl tabPictures;
        private Infragistics.Win.UltraWinTabControl.UltraTabPageControl tabVideo;
        private Infragistics.Win.UltraWinTabControl.UltraTabPageControl tabGeneral;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor ultraCheckEditor2;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor ultraCheckEditor3;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor ultraCheckEditor1;
        private Infragistics.Win.UltraWinEditors.UltraPictureBox ultraPictureBox2;
        private Infragistics.Win.Misc.UltraLabel ultraLabel16;
        private Infragistics.Win.Misc.UltraLabel ultraLabel17;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor ultraCheckEditor5;
        private LanviRo.Desktop.Controls.ExtendedButton ultraButton10;
        private Infragistics.Win.Misc.UltraLabel ultraLabel59;
        private Infragistics.Win.Misc.UltraLabel ultraLabel56;
        /// <summary>
        /// Holds the sync button, progress view, result link and alert icon. Its Paint draws a
        /// theme image or the common footer.
        /// </summary>
        private LanviRo.Desktop.Controls.ExtendedPanel bottomPanel;
        private Infragistics.Win.Misc.UltraLabel deviceCapacityLabel;
        private LanviRo.Desktop.Controls.ExtendedButton syncButton;
        /// <summary>
        /// Hosts the capacity bar, the confirmation and selector panels, the device group box and
        /// the status label on the General tab.
        /// </summary>
        private LanviRo.Desktop.Controls.ExtendedPanel genContentPanel;
        private Infragistics.Win.Misc.UltraGroupBox genContentGroupBox;
        private Infragistics.Win.UltraWinEditors.UltraPictureBox connectedDeviceImage;
        private Infragistics.Win.Misc.UltraLabel connectedDeviceLabel;
        private System.Windows.Forms.CheckBox syncMusicCheck;
        private Infragistics.Win.Misc.UltraGroupBox musicGroupBox;
        private Infragistics.Win.UltraWinEditors.UltraOptionSet photoSelectionOptions;
        private System.Windows.Forms.CheckBox syncPicturesCheck;
        private Infragistics.Win.Misc.UltraGroupBox photoGroupBox;
        private Infragistics.Win.UltraWinEditors.UltraOptionSet videoSelectionOptions;
        private Infragistics.Win.Misc.UltraGroupBox videoGroupBox;
        private System.Windows.Forms.CheckBox syncVideoCheck;
        private Infragistics.Win.UltraWinTree.UltraTree photoContentTree;
        private Infragistics.Win.UltraWinTree.UltraTree videoContentTree;
        private Infragistics.Win.UltraWinTree.UltraTree musicContentTree;
        /// <summary>
        /// Text comes from the reason passed to SetupSynchronizationEnabling.
        /// </summary>
        private Infragistics.Win.Misc.UltraLabel statusInfoLabel;
        private LanviRo.Desktop.Controls.SyncProgressView progressView;
        /// <summary>
        /// Text is rewritten by ShowDeviceCapacity in GB or MB.
        /// </summary>
        private Infragistics.Win.Misc.UltraLabel deviceFreeCapacityLabel;
        private System.Windows.Forms.LinkLabel deviceFeedbackLabel;
        private MediaSyncSelectorPanel pnlMediaSyncSelector;
        private System.Windows.Forms.ToolTip toolTip;
        /// <summary>
        /// Holds the detect-device and feedback links, which ShowDeviceFeedbackLabel and
        /// EnableBindingReset size and show.
        /// </summary>
        private System.Windows.Forms.TableLayoutPanel pnlDeviceActions;
        private System.Windows.Forms.LinkLabel lnkDetectDevice;
        private System.Windows.Forms.ComboBox videoOptionsCombo;
        private Infragistics.Win.Misc.UltraLabel videoOptionsLabel;
        private System.Windows.Forms.ComboBox picturesOptionsCombo;
        private Infragistics.Win.Misc.UltraLabel picturesOptionsLabel;
        private System.Windows.Forms.ComboBox musicOptionsCombo;
        private Infragistics.Win.Misc.UltraLabel musicOptionsLabel;
        private System.Windows.Forms.Label lblNoVideoPlaylists;
        private System.Windows.Forms.Label lblNoPicturePlaylists;
        private System.Windows.Forms.Label lblNoMusicPlaylists;
        private GenericDeviceConfirmationView pnlConfirmationView;
        /// <summary>
        /// Hidden by the constructor for every theme except TalvoZo.
        /// </summary>
        internal LanviRo.Desktop.Controls.ExtendedDividerPanel extendedDividerPanel;
        internal LanviRo.Desktop.Controls.ExtendedDividerPanel extendedDividerPanel1;
        /// <summary>
        /// The used-space fill inside deviceCapacityIndicator. ShowDeviceCapacity sets its width
        /// and the right end is not rounded.
        /// </summary>
        private LanviRo.Desktop.Controls.RoundedBorderGradientPanel deviceCapacitypanel;
        /// <summary>
        /// The outer track of the capacity bar. Its width less the border radius is the full-scale
        /// width for the fill.
        /// </summary>
        private LanviRo.Desktop.Controls.RoundedBorderGradientPanel deviceCapacityIndicator;
        private Infragistics.Win.UltraWinTabControl.UltraTabPageControl tabSubscriptions;
        private Infragistics.Win.Misc.UltraLabel subscriptionsOptionsLabel;
        private System.Windows.Forms.CheckBox syncSubscriptionsCheck;
        private Infragistics.Win.UltraWinEditors.UltraOptionSet subscriptionsSelectionOptions;
        private System.Windows.Forms.Label lblNoSubscriptionsPlaylists;
        private Infragistics.Win.UltraWinTree.UltraTree subscriptionsContentTree;
        private Infragistics.Win.Misc.UltraGroupBox subscriptionsGroupBox;
        /// <summary>
        /// Turns the episode filter combo on or off through its CheckedChanged handler.
        /// </summary>
        private System.Windows.Forms.CheckBox chkSubscriptionOptions;
        /// <summary>
        /// Holds six resource strings whose positions map to EpisodeFilterOption in both filter
        /// methods.
        /// </summary>
        private System.Windows.Forms.ComboBox comboSubscriptionsOptions;
        private System.Windows.Forms.ComboBox subscriptionsOptionsCombo;
        /// <summary>
        /// The sync result message. ShowSyncResult sets its text and clickable range.
        /// </summary>
        private System.Windows.Forms.LinkLabel showSyncResultsLink;
        private System.Windows.Forms.CheckBox chkImportMusic;
        private System.Windows.Forms.CheckBox chkImportVideos;
        private System.Windows.Forms.CheckBox chkImportPictures;
        /// <summary>
        /// The alert icon beside a clickable result message, with its tooltip from resources.
        /// </summary>
        private LanviRo.Desktop.Controls.ExtendedButton alertButton;
        /// <summary>
        /// Hosts tabContainer over a patterned background image from Resources.
        /// </summary>
        private LanviRo.Desktop.Controls.ExtendedPanel extendedPanel1;

        /// <summary>
        /// The container holds the tooltip. Child controls are released by the base
        /// Control.Dispose, which disposes the controls in its Controls collection.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and lays out every control, applies localized resources and wires the handlers
        /// this class relies on: AfterCheck, CheckedChanged, ValueChanged, LinkClicked, Paint,
        /// Resize and SelectedTabChanged. The Tabs.AddRange order fixes the indexes used elsewhere.
        /// The encode-profile combos get no handler here, and the selector starts with
        /// subscriptions hidden until SubscriptionsTabEnabled is set.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SyncDeviceView));
            Infragistics.Win.Appearance appearance21 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance14 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance26 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance43 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance20 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance37 = new Infragistics.Win.Appearance();
            Infragistics.Win.ValueListItem valueListItem1 = new Infragistics.Win.ValueListItem();
            Infragistics.Win.ValueListItem valueListItem2 = new Infragistics.Win.ValueListItem();
            Infragistics.Win.Appearance appearance38 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance39 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance40 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinTree.Override override1 = new Infragistics.Win.UltraWinTree.Override();
            Infragistics.Win.UltraWinTree.Override override2 = new Infragistics.Win.UltraWinTree.Override();
            Infragistics.Win.Appearance appearance9 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance44 = new Infragistics.Win.Appearance();
            Infragistics.Win.ValueListItem valueListItem7 = new Infragistics.Win.ValueListItem();
            Infragistics.Win.ValueListItem valueListItem8 = new Infragistics.Win.ValueListItem();
            Infragistics.Win.Appearance appearance29 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance31 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance4 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinTree.Override override3 = new Infragistics.Win.UltraWinTree.Override();
            Infragistics.Win.UltraWinTree.Override override4 = new Infragistics.Win.UltraWinTree.Override();
            Infragistics.Win.Appearance appearance16 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance45 = new Infragistics.Win.Appearance();
            Infragistics.Win.ValueListItem valueListItem9 = new Infragistics.Win.ValueListItem();
            Infragistics.Win.ValueListItem valueListItem10 = new Infragistics.Win.ValueListItem();
            Infragistics.Win.Appearance appearance13 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance27 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance19 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinTree.Override override5 = new Infragistics.Win.UltraWinTree.Override();
            Infragistics.Win.UltraWinTree.Override override6 = new Infragistics.Win.UltraWinTree.Override();
            Infragistics.Win.Appearance appearance23 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance6 = new Infragistics.Win.Appearance();
            Infragistics.Win.ValueListItem valueListItem3 = new Infragistics.Win.ValueListItem();
            Infragistics.Win.ValueListItem valueListItem4 = new Infragistics.Win.ValueListItem();
            Infragistics.Win.Appearance appearance28 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance30 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance11 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinTree.Override override7 = new Infragistics.Win.UltraWinTree.Override();
            Infragistics.Win.UltraWinTree.Override override8 = new Infragistics.Win.UltraWinTree.Override();
            Infragistics.Win.Appearance appearance22 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance99 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinTabControl.UltraTab ultraTab6 = new Infragistics.Win.UltraWinTabControl.UltraTab();
            Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinTabControl.UltraTab ultraTab1 = new Infragistics.Win.UltraWinTabControl.UltraTab();
            Infragistics.Win.Appearance appearance25 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinTabControl.UltraTab ultraTab3 = new Infragistics.Win.UltraWinTabControl.UltraTab();
            Infragistics.Win.Appearance appearance108 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinTabControl.UltraTab ultraTab2 = new Infragistics.Win.UltraWinTabControl.UltraTab();
            Infragistics.Win.Appearance appearance24 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinTabControl.UltraTab ultraTab4 = new Infragistics.Win.UltraWinTabControl.UltraTab();
            Infragistics.Win.Appearance appearance41 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance17 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance18 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance12 = new Infragistics.Win.Appearance();
            this.tabGeneral = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
            this.genContentPanel = new LanviRo.Desktop.Controls.ExtendedPanel();
            this.deviceCapacityIndicator = new LanviRo.Desktop.Controls.RoundedBorderGradientPanel();
            this.deviceCapacitypanel = new LanviRo.Desktop.Controls.RoundedBorderGradientPanel();
            this.extendedDividerPanel1 = new LanviRo.Desktop.Controls.ExtendedDividerPanel();
            this.deviceFreeCapacityLabel = new Infragistics.Win.Misc.UltraLabel();
            this.deviceCapacityLabel = new Infragistics.Win.Misc.UltraLabel();
            this.extendedDividerPanel = new LanviRo.Desktop.Controls.ExtendedDividerPanel();
            this.genContentGroupBox = new Infragistics.Win.Misc.UltraGroupBox();
            this.pnlDeviceActions = new System.Windows.Forms.TableLayoutPanel();
            this.lnkDetectDevice = new System.Windows.Forms.LinkLabel();
            this.deviceFeedbackLabel = new System.Windows.Forms.LinkLabel();
            this.connectedDeviceImage = new Infragistics.Win.UltraWinEditors.UltraPictureBox();
            this.connectedDeviceLabel = new Infragistics.Win.Misc.UltraLabel();
            this.statusInfoLabel = new Infragistics.Win.Misc.UltraLabel();
            this.tabMusic = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
            this.chkImportMusic = new System.Windows.Forms.CheckBox();
            this.musicOptionsCombo = new System.Windows.Forms.ComboBox();
            this.musicOptionsLabel = new Infragistics.Win.Misc.UltraLabel();
            this.syncMusicCheck = new System.Windows.Forms.CheckBox();
            this.musicSelectionOptions = new Infragistics.Win.UltraWinEditors.UltraOptionSet();
            this.musicGroupBox = new Infragistics.Win.Misc.UltraGroupBox();
            this.lblNoMusicPlaylists = new System.Windows.Forms.Label();
            this.musicContentTree = new Infragistics.Win.UltraWinTree.UltraTree();
            this.tabVideo = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
            this.chkImportVideos = new System.Windows.Forms.CheckBox();
            this.videoOptionsCombo = new System.Windows.Forms.ComboBox();
            this.videoOptionsLabel = new Infragistics.Win.Misc.UltraLabel();
            this.syncVideoCheck = new System.Windows.Forms.CheckBox();
            this.videoSelectionOptions = new Infragistics.Win.UltraWinEditors.UltraOptionSet();
            this.videoGroupBox = new Infragistics.Win.Misc.UltraGroupBox();
            this.lblNoVideoPlaylists = new System.Windows.Forms.Label();
            this.videoContentTree = new Infragistics.Win.UltraWinTree.UltraTree();
            this.tabPictures = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
            this.chkImportPictures = new System.Windows.Forms.CheckBox();
            this.picturesOptionsCombo = new System.Windows.Forms.ComboBox();
            this.picturesOptionsLabel = new Infragistics.Win.Misc.UltraLabel();
            this.syncPicturesCheck = new System.Windows.Forms.CheckBox();
            this.photoSelectionOptions = new Infragistics.Win.UltraWinEditors.UltraOptionSet();
            this.photoGroupBox = new Infragistics.Win.Misc.UltraGroupBox();
            this.lblNoPicturePlaylists = new System.Windows.Forms.Label();
            this.photoContentTree = new Infragistics.Win.UltraWinTree.UltraTree();
            this.tabSubscriptions = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
            this.chkSubscriptionOptions = new System.Windows.Forms.CheckBox();
            this.comboSubscriptionsOptions = new System.Windows.Forms.ComboBox();
            this.subscriptionsOptionsCombo = new System.Windows.Forms.ComboBox();
            this.subscriptionsOptionsLabel = new Infragistics.Win.Misc.UltraLabel();
            this.syncSubscriptionsCheck = new System.Windows.Forms.CheckBox();
            this.subscriptionsSelectionOptions = new Infragistics.Win.UltraWinEditors.UltraOptionSet();
            this.subscriptionsGroupBox = new Infragistics.Win.Misc.UltraGroupBox();
            this.lblNoSubscriptionsPlaylists = new System.Windows.Forms.Label();
            this.subscriptionsContentTree = new Infragistics.Win.UltraWinTree.UltraTree();
            this.tabContainer = new Infragistics.Win.UltraWinTabControl.UltraTabControl();
            this.tabSharedControlsPage = new Infragistics.Win.UltraWinTabControl.UltraTabSharedControlsPage();
            this.bottomPanel = new LanviRo.Desktop.Controls.ExtendedPanel();
            this.alertButton = new LanviRo.Desktop.Controls.ExtendedButton();
            this.showSyncResultsLink = new System.Windows.Forms.LinkLabel();
            this.progressView = new LanviRo.Desktop.Controls.SyncProgressView();
            this.syncButton = new LanviRo.Desktop.Controls.ExtendedButton();
            this.ultraCheckEditor2 = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            this.ultraCheckEditor3 = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            this.ultraCheckEditor1 = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            this.ultraPictureBox2 = new Infragistics.Win.UltraWinEditors.UltraPictureBox();
            this.ultraLabel16 = new Infragistics.Win.Misc.UltraLabel();
            this.ultraLabel17 = new Infragistics.Win.Misc.UltraLabel();
            this.ultraCheckEditor5 = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            this.ultraLabel59 = new Infragistics.Win.Misc.UltraLabel();
            this.ultraLabel56 = new Infragistics.Win.Misc.UltraLabel();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.ultraButton10 = new LanviRo.Desktop.Controls.ExtendedButton();
            this.extendedPanel1 = new LanviRo.Desktop.Controls.ExtendedPanel();
            this.pnlConfirmationView = new GenericDeviceConfirmationView();
            this.pnlMediaSyncSelector = new MediaSyncSelectorPanel();
            this.tabGeneral.SuspendLayout();
            this.genContentPanel.SuspendLayout();
            this.deviceCapacityIndicator.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.genContentGroupBox)).BeginInit();
            this.genContentGroupBox.SuspendLayout();
            this.pnlDeviceActions.SuspendLayout();
            this.tabMusic.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.musicSelectionOptions)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.musicGroupBox)).BeginInit();
            this.musicGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.musicContentTree)).BeginInit();
            this.tabVideo.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.videoSelectionOptions)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.videoGroupBox)).BeginInit();
            this.videoGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.videoContentTree)).BeginInit();
            this.tabPictures.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.photoSelectionOptions)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.photoGroupBox)).BeginInit();
            this.photoGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.photoContentTree)).BeginInit();
            this.tabSubscriptions.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.subscriptionsSelectionOptions)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.subscriptionsGroupBox)).BeginInit();
            this.subscriptionsGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.subscriptionsContentTree)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tabContainer)).BeginInit();
            this.tabContainer.SuspendLayout();
            this.bottomPanel.SuspendLayout();
            this.extendedPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabGeneral
            // 
            resources.ApplyResources(this.tabGeneral, "tabGeneral");
            this.tabGeneral.Controls.Add(this.genContentPanel);
            this.tabGeneral.Name = "tabGeneral";
            // 
            // genContentPanel
            // 
            resources.ApplyResources(this.genContentPanel, "genContentPanel");
            this.genContentPanel.BackColor = System.Drawing.Color.Transparent;
            this.genContentPanel.Controls.Add(this.deviceCapacityIndicator);
            this.genContentPanel.Controls.Add(this.extendedDividerPanel1);
            this.genContentPanel.Controls.Add(this.pnlConfirmationView);
            this.genContentPanel.Controls.Add(this.pnlMediaSyncSelector);
            this.genContentPanel.Controls.Add(this.deviceFreeCapacityLabel);
            this.genContentPanel.Controls.Add(this.deviceCapacityLabel);
            this.genContentPanel.Controls.Add(this.extendedDividerPanel);
            this.genContentPanel.Controls.Add(this.genContentGroupBox);
            this.genContentPanel.Controls.Add(this.statusInfoLabel);
            this.genContentPanel.Name = "genContentPanel";
            // 
            // deviceCapacityIndicator
            // 
            resources.ApplyResources(this.deviceCapacityIndicator, "deviceCapacityIndicator");
            this.deviceCapacityIndicator.BackColor = System.Drawing.Color.Transparent;
            this.deviceCapacityIndicator.Controls.Add(this.deviceCapacitypanel);
            this.deviceCapacityIndicator.ForeColor = System.Drawing.Color.Transparent;
            this.deviceCapacityIndicator.GradientStartColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.deviceCapacityIndicator.GradientStopColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.deviceCapacityIndicator.Name = "deviceCapacityIndicator";
            this.deviceCapacityIndicator.RPBorderColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.deviceCapacityIndicator.RPBorderRadius = 6F;
            this.deviceCapacityIndicator.RPBorderWidth = 2F;
            this.deviceCapacityIndicator.RPFillColor = System.Drawing.Color.Transparent;
            this.deviceCapacityIndicator.RPHighlightLeft = System.Drawing.Color.Transparent;
            this.deviceCapacityIndicator.RPHighlightRight = System.Drawing.Color.Transparent;
            this.deviceCapacityIndicator.ShowShadow = false;
            // 
            // deviceCapacitypanel
            // 
            resources.ApplyResources(this.deviceCapacitypanel, "deviceCapacitypanel");
            this.deviceCapacitypanel.BackColor = System.Drawing.Color.Transparent;
            this.deviceCapacitypanel.ForeColor = System.Drawing.Color.Transparent;
            this.deviceCapacitypanel.GradientStartColor = System.Drawing.Color.FromArgb(14, 123, 156);
            this.deviceCapacitypanel.GradientStopColor = System.Drawing.Color.FromArgb(11, 87, 116);
            this.deviceCapacitypanel.Name = "deviceCapacitypanel";
            this.deviceCapacitypanel.RPBorderColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.deviceCapacitypanel.RPBorderRadius = 6F;
            this.deviceCapacitypanel.RPFillColor = System.Drawing.Color.Transparent;
            this.deviceCapacitypanel.RPHighlightLeft = System.Drawing.Color.Transparent;
            this.deviceCapacitypanel.RPHighlightRight = System.Drawing.Color.FromArgb(21, 145, 209);
            this.deviceCapacitypanel.RPRoundRight = false;
            this.deviceCapacitypanel.ShowShadow = false;
            // 
            // extendedDividerPanel1
            // 
            this.extendedDividerPanel1.Angle = 90F;
            this.extendedDividerPanel1.BackColor = System.Drawing.Color.Transparent;
            this.extendedDividerPanel1.Line1Color = System.Drawing.Color.FromArgb(183, 210, 231);
            this.extendedDividerPanel1.Line2Color = System.Drawing.Color.FromArgb(196, 220, 236);
            resources.ApplyResources(this.extendedDividerPanel1, "extendedDividerPanel1");
            this.extendedDividerPanel1.Name = "extendedDividerPanel1";
            // 
            // deviceFreeCapacityLabel
            // 
            resources.ApplyResources(this.deviceFreeCapacityLabel, "deviceFreeCapacityLabel");
            appearance21.BackColor = System.Drawing.Color.Transparent;
            appearance21.ForeColor = System.Drawing.Color.FromArgb(64, 64, 64);
            resources.ApplyResources(appearance21, "appearance21");
            resources.ApplyResources(appearance21.FontData, "appearance21.FontData");
            appearance21.ForceApplyResources = "FontData|";
            this.deviceFreeCapacityLabel.Appearance = appearance21;
            this.deviceFreeCapacityLabel.Name = "deviceFreeCapacityLabel";
            this.deviceFreeCapacityLabel.UseAppStyling = false;
            // 
            // deviceCapacityLabel
            // 
            resources.ApplyResources(this.deviceCapacityLabel, "deviceCapacityLabel");
            appearance14.BackColor = System.Drawing.Color.Transparent;
            appearance14.ForeColor = System.Drawing.Color.FromArgb(64, 64, 64);
            resources.ApplyResources(appearance14.FontData, "appearance14.FontData");
            resources.ApplyResources(appearance14, "appearance14");
            appearance14.ForceApplyResources = "FontData|";
            this.deviceCapacityLabel.Appearance = appearance14;
            this.deviceCapacityLabel.Name = "deviceCapacityLabel";
            this.deviceCapacityLabel.UseAppStyling = false;
            // 
            // extendedDividerPanel
            // 
            this.extendedDividerPanel.Angle = 90F;
            this.extendedDividerPanel.BackColor = System.Drawing.Color.Transparent;
            this.extendedDividerPanel.Line1Color = System.Drawing.Color.FromArgb(183, 210, 231);
            this.extendedDividerPanel.Line2Color = System.Drawing.Color.FromArgb(196, 220, 236);
            resources.ApplyResources(this.extendedDividerPanel, "extendedDividerPanel");
            this.extendedDividerPanel.Name = "extendedDividerPanel";
            // 
            // genContentGroupBox
            // 
            this.genContentGroupBox.BorderStyle = (Infragistics.Win.Misc.GroupBoxBorderStyle)4;
            this.genContentGroupBox.Controls.Add(this.pnlDeviceActions);
            this.genContentGroupBox.Controls.Add(this.connectedDeviceImage);
            this.genContentGroupBox.Controls.Add(this.connectedDeviceLabel);
            this.genContentGroupBox.HeaderBorderStyle = Infragistics.Win.UIElementBorderStyle.None;
            resources.ApplyResources(this.genContentGroupBox, "genContentGroupBox");
            this.genContentGroupBox.Name = "genContentGroupBox";
            this.genContentGroupBox.UseAppStyling = false;
            this.genContentGroupBox.ViewStyle = (Infragistics.Win.Misc.GroupBoxViewStyle)1;
            // 
            // pnlDeviceActions
            // 
            resources.ApplyResources(this.pnlDeviceActions, "pnlDeviceActions");
            this.pnlDeviceActions.BackColor = System.Drawing.Color.Transparent;
            this.pnlDeviceActions.Controls.Add(this.lnkDetectDevice, 0, 0);
            this.pnlDeviceActions.Controls.Add(this.deviceFeedbackLabel, 0, 0);
            this.pnlDeviceActions.Name = "pnlDeviceActions";
            // 
            // lnkDetectDevice
            // 
            this.lnkDetectDevice.ActiveLinkColor = System.Drawing.Color.DodgerBlue;
            resources.ApplyResources(this.lnkDetectDevice, "lnkDetectDevice");
            this.lnkDetectDevice.BackColor = System.Drawing.Color.Transparent;
            this.lnkDetectDevice.ForeColor = System.Drawing.Color.DodgerBlue;
            this.lnkDetectDevice.LinkColor = System.Drawing.Color.DodgerBlue;
            this.lnkDetectDevice.Name = "lnkDetectDevice";
            this.lnkDetectDevice.TabStop = true;
            this.lnkDetectDevice.VisitedLinkColor = System.Drawing.Color.DodgerBlue;
            this.lnkDetectDevice.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkDetectDevice_LinkClicked);
            // 
            // deviceFeedbackLabel
            // 
            this.deviceFeedbackLabel.ActiveLinkColor = System.Drawing.Color.DodgerBlue;
            resources.ApplyResources(this.deviceFeedbackLabel, "deviceFeedbackLabel");
            this.deviceFeedbackLabel.BackColor = System.Drawing.Color.Transparent;
            this.deviceFeedbackLabel.ForeColor = System.Drawing.Color.DodgerBlue;
            this.deviceFeedbackLabel.LinkColor = System.Drawing.Color.DodgerBlue;
            this.deviceFeedbackLabel.Name = "deviceFeedbackLabel";
            this.deviceFeedbackLabel.TabStop = true;
            this.deviceFeedbackLabel.VisitedLinkColor = System.Drawing.Color.DodgerBlue;
            this.deviceFeedbackLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.deviceFeedbackLabel_LinkClicked);
            // 
            // connectedDeviceImage
            // 
            resources.ApplyResources(this.connectedDeviceImage, "connectedDeviceImage");
            appearance26.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(appearance26.FontData, "appearance26.FontData");
            resources.ApplyResources(appearance26, "appearance26");
            appearance26.ForceApplyResources = "FontData|";
            this.connectedDeviceImage.Appearance = appearance26;
            this.connectedDeviceImage.BorderShadowColor = System.Drawing.Color.Empty;
            this.connectedDeviceImage.Name = "connectedDeviceImage";
            this.connectedDeviceImage.ScaleImage = (Infragistics.Win.ScaleImage)1;
            this.connectedDeviceImage.UseAppStyling = false;
            // 
            // connectedDeviceLabel
            // 
            resources.ApplyResources(this.connectedDeviceLabel, "connectedDeviceLabel");
            resources.ApplyResources(appearance43.FontData, "appearance43.FontData");
            appearance43.ForeColor = System.Drawing.Color.FromArgb(96, 96, 96);
            resources.ApplyResources(appearance43, "appearance43");
            appearance43.ForceApplyResources = "FontData|";
            this.connectedDeviceLabel.Appearance = appearance43;
            this.connectedDeviceLabel.Name = "connectedDeviceLabel";
            this.connectedDeviceLabel.Paint += new System.Windows.Forms.PaintEventHandler(this.connectedDeviceLabel_Paint);
            // 
            // statusInfoLabel
            // 
            resources.ApplyResources(this.statusInfoLabel, "statusInfoLabel");
            this.statusInfoLabel.Name = "statusInfoLabel";
            this.statusInfoLabel.UseAppStyling = false;
            // 
            // tabMusic
            // 
            this.tabMusic.Controls.Add(this.chkImportMusic);
            this.tabMusic.Controls.Add(this.musicOptionsCombo);
            this.tabMusic.Controls.Add(this.musicOptionsLabel);
            this.tabMusic.Controls.Add(this.syncMusicCheck);
            this.tabMusic.Controls.Add(this.musicSelectionOptions);
            this.tabMusic.Controls.Add(this.musicGroupBox);
            resources.ApplyResources(this.tabMusic, "tabMusic");
            this.tabMusic.Name = "tabMusic";
            // 
            // chkImportMusic
            // 
            resources.ApplyResources(this.chkImportMusic, "chkImportMusic");
            this.chkImportMusic.BackColor = System.Drawing.Color.Transparent;
            this.chkImportMusic.ForeColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.chkImportMusic.Name = "chkImportMusic";
            this.chkImportMusic.UseVisualStyleBackColor = false;
            this.chkImportMusic.CheckedChanged += new System.EventHandler(this.chkImportMusic_CheckedChanged);
            // 
            // musicOptionsCombo
            // 
            resources.ApplyResources(this.musicOptionsCombo, "musicOptionsCombo");
            this.musicOptionsCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.musicOptionsCombo.ForeColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.musicOptionsCombo.FormattingEnabled = true;
            this.musicOptionsCombo.Name = "musicOptionsCombo";
            // 
            // musicOptionsLabel
            // 
            resources.ApplyResources(this.musicOptionsLabel, "musicOptionsLabel");
            appearance20.ForeColor = System.Drawing.Color.FromArgb(64, 64, 64);
            resources.ApplyResources(appearance20.FontData, "appearance20.FontData");
            resources.ApplyResources(appearance20, "appearance20");
            appearance20.ForceApplyResources = "FontData|";
            this.musicOptionsLabel.Appearance = appearance20;
            this.musicOptionsLabel.Name = "musicOptionsLabel";
            // 
            // syncMusicCheck
            // 
            resources.ApplyResources(this.syncMusicCheck, "syncMusicCheck");
            this.syncMusicCheck.BackColor = System.Drawing.Color.Transparent;
            this.syncMusicCheck.ForeColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.syncMusicCheck.Name = "syncMusicCheck";
            this.syncMusicCheck.UseVisualStyleBackColor = false;
            this.syncMusicCheck.CheckedChanged += new System.EventHandler(this.syncMusicCheck_CheckedChanged);
            // 
            // musicSelectionOptions
            // 
            resources.ApplyResources(this.musicSelectionOptions, "musicSelectionOptions");
            appearance37.BackColorDisabled = System.Drawing.Color.Transparent;
            resources.ApplyResources(appearance37.FontData, "appearance37.FontData");
            appearance37.ForeColor = System.Drawing.Color.FromArgb(91, 91, 91);
            resources.ApplyResources(appearance37, "appearance37");
            appearance37.ForceApplyResources = "FontData|";
            this.musicSelectionOptions.Appearance = appearance37;
            this.musicSelectionOptions.BackColor = System.Drawing.Color.Transparent;
            this.musicSelectionOptions.BackColorInternal = System.Drawing.Color.Transparent;
            this.musicSelectionOptions.BorderStyle = Infragistics.Win.UIElementBorderStyle.None;
            valueListItem1.DataValue = "Default Item";
            valueListItem1.DisplayText = Resources.SyncViewBottomPanelColor;
            resources.ApplyResources(valueListItem1, "valueListItem1");
            valueListItem1.ForceApplyResources = "";
            valueListItem2.DataValue = "ValueListItem1";
            resources.ApplyResources(valueListItem2, "valueListItem2");
            valueListItem2.ForceApplyResources = "";
            this.musicSelectionOptions.Items.AddRange(new Infragistics.Win.ValueListItem[] {
            valueListItem1,
            valueListItem2});
            this.musicSelectionOptions.ItemSpacingVertical = 4;
            this.musicSelectionOptions.Name = "musicSelectionOptions";
            this.musicSelectionOptions.UseAppStyling = false;
            this.musicSelectionOptions.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
            this.musicSelectionOptions.ValueChanged += new System.EventHandler(this.musicSelectionOptions_ValueChanged);
            // 
            // musicGroupBox
            // 
            resources.ApplyResources(this.musicGroupBox, "musicGroupBox");
            appearance38.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(appearance38.FontData, "appearance38.FontData");
            resources.ApplyResources(appearance38, "appearance38");
            appearance38.ForceApplyResources = "FontData|";
            this.musicGroupBox.Appearance = appearance38;
            this.musicGroupBox.BorderStyle = (Infragistics.Win.Misc.GroupBoxBorderStyle)12;
            appearance39.BorderColor = System.Drawing.Color.FromArgb(167, 173, 176);
            resources.ApplyResources(appearance39.FontData, "appearance39.FontData");
            resources.ApplyResources(appearance39, "appearance39");
            appearance39.ForceApplyResources = "FontData|";
            this.musicGroupBox.ContentAreaAppearance = appearance39;
            this.musicGroupBox.Controls.Add(this.lblNoMusicPlaylists);
            this.musicGroupBox.Controls.Add(this.musicContentTree);
            this.musicGroupBox.HeaderBorderStyle = Infragistics.Win.UIElementBorderStyle.None;
            this.musicGroupBox.Name = "musicGroupBox";
            this.musicGroupBox.UseAppStyling = false;
            // 
            // lblNoMusicPlaylists
            // 
            resources.ApplyResources(this.lblNoMusicPlaylists, "lblNoMusicPlaylists");
            this.lblNoMusicPlaylists.BackColor = System.Drawing.Color.FromArgb(221, 228, 234);
            this.lblNoMusicPlaylists.ForeColor = System.Drawing.Color.FromArgb(156, 156, 156);
            this.lblNoMusicPlaylists.Name = "lblNoMusicPlaylists";
            // 
            // musicContentTree
            // 
            this.musicContentTree.AllowDrop = true;
            resources.ApplyResources(this.musicContentTree, "musicContentTree");
            appearance40.BackColor = System.Drawing.Color.FromArgb(221, 228, 234);
            resources.ApplyResources(appearance40.FontData, "appearance40.FontData");
            resources.ApplyResources(appearance40, "appearance40");
            appearance40.ForceApplyResources = "FontData|";
            this.musicContentTree.Appearance = appearance40;
            this.musicContentTree.BorderStyle = Infragistics.Win.UIElementBorderStyle.None;
            this.musicContentTree.DrawsFocusRect = Infragistics.Win.DefaultableBoolean.False;
            this.musicContentTree.ExpansionIndicatorPadding = 1;
            this.musicContentTree.ExpansionIndicatorSize = new System.Drawing.Size(18, 18);
            this.musicContentTree.HideExpansionIndicators = (Infragistics.Win.UltraWinTree.HideExpansionIndicators)1;
            this.musicContentTree.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.musicContentTree.Indent = 10;
            this.musicContentTree.Name = "musicContentTree";
            this.musicContentTree.NodeConnectorColor = System.Drawing.Color.Transparent;
            override1.NodeSpacingBefore = 2;
            override1.NodeStyle = (Infragistics.Win.UltraWinTree.NodeStyle)1;
            override1.SelectionType = (Infragistics.Win.UltraWinTree.SelectType)5;
            this.musicContentTree.NodeLevelOverrides.Add(override1);
            override2.HotTracking = Infragistics.Win.DefaultableBoolean.False;
            override2.SelectionType = (Infragistics.Win.UltraWinTree.SelectType)5;
            this.musicContentTree.Override = override2;
            this.musicContentTree.Scrollable = (Infragistics.Win.UltraWinTree.Scrollbar)4;
            this.musicContentTree.ShowLines = false;
            this.musicContentTree.ShowRootLines = false;
            this.musicContentTree.TabStop = false;
            this.musicContentTree.UseFlatMode = Infragistics.Win.DefaultableBoolean.True;
            this.musicContentTree.AfterCheck += new Infragistics.Win.UltraWinTree.AfterNodeChangedEventHandler(this.musicContentTree_AfterCheck);
            // 
            // tabVideo
            // 
            this.tabVideo.Controls.Add(this.chkImportVideos);
            this.tabVideo.Controls.Add(this.videoOptionsCombo);
            this.tabVideo.Controls.Add(this.videoOptionsLabel);
            this.tabVideo.Controls.Add(this.syncVideoCheck);
            this.tabVideo.Controls.Add(this.videoSelectionOptions);
            this.tabVideo.Controls.Add(this.videoGroupBox);
            resources.ApplyResources(this.tabVideo, "tabVideo");
            this.tabVideo.Name = "tabVideo";
            // 
            // chkImportVideos
            // 
            resources.ApplyResources(this.chkImportVideos, "chkImportVideos");
            this.chkImportVideos.BackColor = System.Drawing.Color.Transparent;
            this.chkImportVideos.ForeColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.chkImportVideos.Name = "chkImportVideos";
            this.chkImportVideos.UseVisualStyleBackColor = false;
            this.chkImportVideos.CheckedChanged += new System.EventHandler(this.chkImportVideos_CheckedChanged);
            // 
            // videoOptionsCombo
            // 
            resources.ApplyResources(this.videoOptionsCombo, "videoOptionsCombo");
            this.videoOptionsCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.videoOptionsCombo.ForeColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.videoOptionsCombo.FormattingEnabled = true;
            this.videoOptionsCombo.Name = "videoOptionsCombo";
            // 
            // videoOptionsLabel
            // 
            resources.ApplyResources(this.videoOptionsLabel, "videoOptionsLabel");
            appearance9.ForeColor = System.Drawing.Color.FromArgb(64, 64, 64);
            resources.ApplyResources(appearance9.FontData, "appearance9.FontData");
            resources.ApplyResources(appearance9, "appearance9");
            appearance9.ForceApplyResources = "FontData|";
            this.videoOptionsLabel.Appearance = appearance9;
            this.videoOptionsLabel.Name = "videoOptionsLabel";
            // 
            // syncVideoCheck
            // 
            resources.ApplyResources(this.syncVideoCheck, "syncVideoCheck");
            this.syncVideoCheck.BackColor = System.Drawing.Color.Transparent;
            this.syncVideoCheck.ForeColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.syncVideoCheck.Name = "syncVideoCheck";
            this.syncVideoCheck.UseVisualStyleBackColor = false;
            this.syncVideoCheck.CheckedChanged += new System.EventHandler(this.syncVideoCheck_CheckedChanged);
            // 
            // videoSelectionOptions
            // 
            resources.ApplyResources(this.videoSelectionOptions, "videoSelectionOptions");
            appearance44.BackColorDisabled = System.Drawing.Color.Transparent;
            resources.ApplyResources(appearance44.FontData, "appearance44.FontData");
            appearance44.ForeColor = System.Drawing.Color.FromArgb(91, 91, 91);
            resources.ApplyResources(appearance44, "appearance44");
            appearance44.ForceApplyResources = "FontData|";
            this.videoSelectionOptions.Appearance = appearance44;
            this.videoSelectionOptions.BackColor = System.Drawing.Color.Transparent;
            this.videoSelectionOptions.BackColorInternal = System.Drawing.Color.Transparent;
            this.videoSelectionOptions.BorderStyle = Infragistics.Win.UIElementBorderStyle.None;
            valueListItem7.DataValue = "Default Item";
            valueListItem7.DisplayText = Resources.SyncViewBottomPanelColor;
            resources.ApplyResources(valueListItem7, "valueListItem7");
            valueListItem7.ForceApplyResources = "";
            valueListItem8.DataValue = Resources.SyncViewBottomPanelColor;
            valueListItem8.DisplayText = Resources.SyncViewBottomPanelColor;
            resources.ApplyResources(valueListItem8, "valueListItem8");
            valueListItem8.ForceApplyResources = "";
            this.videoSelectionOptions.Items.AddRange(new Infragistics.Win.ValueListItem[] {
            valueListItem7,
            valueListItem8});
            this.videoSelectionOptions.ItemSpacingVertical = 4;
            this.videoSelectionOptions.Name = "videoSelectionOptions";
            this.videoSelectionOptions.UseAppStyling = false;
            this.videoSelectionOptions.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
            this.videoSelectionOptions.ValueChanged += new System.EventHandler(this.videoSelectionOptions_ValueChanged);
            // 
            // videoGroupBox
            // 
            resources.ApplyResources(this.videoGroupBox, "videoGroupBox");
            appearance29.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(appearance29.FontData, "appearance29.FontData");
            resources.ApplyResources(appearance29, "appearance29");
            appearance29.ForceApplyResources = "FontData|";
            this.videoGroupBox.Appearance = appearance29;
            this.videoGroupBox.BorderStyle = (Infragistics.Win.Misc.GroupBoxBorderStyle)12;
            appearance31.BorderColor = System.Drawing.Color.FromArgb(167, 173, 176);
            resources.ApplyResources(appearance31.FontData, "appearance31.FontData");
            resources.ApplyResources(appearance31, "appearance31");
            appearance31.ForceApplyResources = "FontData|";
            this.videoGroupBox.ContentAreaAppearance = appearance31;
            this.videoGroupBox.Controls.Add(this.lblNoVideoPlaylists);
            this.videoGroupBox.Controls.Add(this.videoContentTree);
            this.videoGroupBox.HeaderBorderStyle = Infragistics.Win.UIElementBorderStyle.None;
            this.videoGroupBox.Name = "videoGroupBox";
            this.videoGroupBox.UseAppStyling = false;
            // 
            // lblNoVideoPlaylists
            // 
            resources.ApplyResources(this.lblNoVideoPlaylists, "lblNoVideoPlaylists");
            this.lblNoVideoPlaylists.BackColor = System.Drawing.Color.FromArgb(221, 228, 234);
            this.lblNoVideoPlaylists.ForeColor = System.Drawing.Color.FromArgb(156, 156, 156);
            this.lblNoVideoPlaylists.Name = "lblNoVideoPlaylists";
            // 
            // videoContentTree
            // 
            this.videoContentTree.AllowDrop = true;
            resources.ApplyResources(this.videoContentTree, "videoContentTree");
            appearance4.BackColor = System.Drawing.Color.FromArgb(221, 228, 234);
            resources.ApplyResources(appearance4.FontData, "appearance4.FontData");
            resources.ApplyResources(appearance4, "appearance4");
            appearance4.ForceApplyResources = "FontData|";
            this.videoContentTree.Appearance = appearance4;
            this.videoContentTree.BorderStyle = Infragistics.Win.UIElementBorderStyle.None;
            this.videoContentTree.DrawsFocusRect = Infragistics.Win.DefaultableBoolean.False;
            this.videoContentTree.ExpansionIndicatorPadding = 1;
            this.videoContentTree.ExpansionIndicatorSize = new System.Drawing.Size(18, 18);
            this.videoContentTree.HideExpansionIndicators = (Infragistics.Win.UltraWinTree.HideExpansionIndicators)1;
            this.videoContentTree.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.videoContentTree.Indent = 10;
            this.videoContentTree.Name = "videoContentTree";
            this.videoContentTree.NodeConnectorColor = System.Drawing.Color.Transparent;
            override3.NodeSpacingBefore = 2;
            override3.NodeStyle = (Infragistics.Win.UltraWinTree.NodeStyle)1;
            override3.SelectionType = (Infragistics.Win.UltraWinTree.SelectType)5;
            this.videoContentTree.NodeLevelOverrides.Add(override3);
            override4.HotTracking = Infragistics.Win.DefaultableBoolean.False;
            override4.SelectionType = (Infragistics.Win.UltraWinTree.SelectType)5;
            this.videoContentTree.Override = override4;
            this.videoContentTree.Scrollable = (Infragistics.Win.UltraWinTree.Scrollbar)4;
            this.videoContentTree.ShowLines = false;
            this.videoContentTree.ShowRootLines = false;
            this.videoContentTree.TabStop = false;
            this.videoContentTree.UseFlatMode = Infragistics.Win.DefaultableBoolean.True;
            this.videoContentTree.AfterCheck += new Infragistics.Win.UltraWinTree.AfterNodeChangedEventHandler(this.videoContentTree_AfterCheck);
            // 
            // tabPictures
            // 
            this.tabPictures.Controls.Add(this.chkImportPictures);
            this.tabPictures.Controls.Add(this.picturesOptionsCombo);
            this.tabPictures.Controls.Add(this.picturesOptionsLabel);
            this.tabPictures.Controls.Add(this.syncPicturesCheck);
            this.tabPictures.Controls.Add(this.photoSelectionOptions);
            this.tabPictures.Controls.Add(this.photoGroupBox);
            resources.ApplyResources(this.tabPictures, "tabPictures");
            this.tabPictures.Name = "tabPictures";
            // 
            // chkImportPictures
            // 
            resources.ApplyResources(this.chkImportPictures, "chkImportPictures");
            this.chkImportPictures.BackColor = System.Drawing.Color.Transparent;
            this.chkImportPictures.ForeColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.chkImportPictures.Name = "chkImportPictures";
            this.chkImportPictures.UseVisualStyleBackColor = false;
            this.chkImportPictures.CheckedChanged += new System.EventHandler(this.chkImportPictures_CheckedChanged);
            // 
            // picturesOptionsCombo
            // 
            resources.ApplyResources(this.picturesOptionsCombo, "picturesOptionsCombo");
            this.picturesOptionsCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.picturesOptionsCombo.ForeColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.picturesOptionsCombo.FormattingEnabled = true;
            this.picturesOptionsCombo.Name = "picturesOptionsCombo";
            // 
            // picturesOptionsLabel
            // 
            resources.ApplyResources(this.picturesOptionsLabel, "picturesOptionsLabel");
            appearance16.ForeColor = System.Drawing.Color.FromArgb(64, 64, 64);
            resources.ApplyResources(appearance16.FontData, "appearance16.FontData");
            resources.ApplyResources(appearance16, "appearance16");
            appearance16.ForceApplyResources = "FontData|";
            this.picturesOptionsLabel.Appearance = appearance16;
            this.picturesOptionsLabel.Name = "picturesOptionsLabel";
            // 
            // syncPicturesCheck
            // 
            resources.ApplyResources(this.syncPicturesCheck, "syncPicturesCheck");
            this.syncPicturesCheck.BackColor = System.Drawing.Color.Transparent;
            this.syncPicturesCheck.ForeColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.syncPicturesCheck.Name = "syncPicturesCheck";
            this.syncPicturesCheck.UseVisualStyleBackColor = false;
            this.syncPicturesCheck.CheckedChanged += new System.EventHandler(this.syncPicturesCheck_CheckedChanged);
            // 
            // photoSelectionOptions
            // 
            resources.ApplyResources(this.photoSelectionOptions, "photoSelectionOptions");
            appearance45.BackColorDisabled = System.Drawing.Color.Transparent;
            resources.ApplyResources(appearance45.FontData, "appearance45.FontData");
            appearance45.ForeColor = System.Drawing.Color.FromArgb(91, 91, 91);
            resources.ApplyResources(appearance45, "appearance45");
            appearance45.ForceApplyResources = "FontData|";
            this.photoSelectionOptions.Appearance = appearance45;
            this.photoSelectionOptions.BackColor = System.Drawing.Color.Transparent;
            this.photoSelectionOptions.BackColorInternal = System.Drawing.Color.Transparent;
            this.photoSelectionOptions.BorderStyle = Infragistics.Win.UIElementBorderStyle.None;
            valueListItem9.DataValue = "Default Item";
            valueListItem9.DisplayText = Resources.SyncViewBottomPanelColor;
            resources.ApplyResources(valueListItem9, "valueListItem9");
            valueListItem9.ForceApplyResources = "";
            valueListItem10.DataValue = Resources.SyncViewBottomPanelColor;
            valueListItem10.DisplayText = Resources.SyncViewBottomPanelColor;
            resources.ApplyResources(valueListItem10, "valueListItem10");
            valueListItem10.ForceApplyResources = "";
            this.photoSelectionOptions.Items.AddRange(new Infragistics.Win.ValueListItem[] {
            valueListItem9,
            valueListItem10});
            this.photoSelectionOptions.ItemSpacingVertical = 4;
            this.photoSelectionOptions.Name = "photoSelectionOptions";
            this.photoSelectionOptions.UseAppStyling = false;
            this.photoSelectionOptions.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
            this.photoSelectionOptions.ValueChanged += new System.EventHandler(this.photoSelectionOptions_ValueChanged);
            // 
            // photoGroupBox
            // 
            resources.ApplyResources(this.photoGroupBox, "photoGroupBox");
            appearance13.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(appearance13.FontData, "appearance13.FontData");
            resources.ApplyResources(appearance13, "appearance13");
            appearance13.ForceApplyResources = "FontData|";
            this.photoGroupBox.Appearance = appearance13;
            this.photoGroupBox.BorderStyle = (Infragistics.Win.Misc.GroupBoxBorderStyle)12;
            appearance27.BorderColor = System.Drawing.Color.FromArgb(167, 173, 176);
            resources.ApplyResources(appearance27.FontData, "appearance27.FontData");
            resources.ApplyResources(appearance27, "appearance27");
            appearance27.ForceApplyResources = "FontData|";
            this.photoGroupBox.ContentAreaAppearance = appearance27;
            this.photoGroupBox.Controls.Add(this.lblNoPicturePlaylists);
            this.photoGroupBox.Controls.Add(this.photoContentTree);
            this.photoGroupBox.HeaderBorderStyle = Infragistics.Win.UIElementBorderStyle.None;
            this.photoGroupBox.Name = "photoGroupBox";
            this.photoGroupBox.UseAppStyling = false;
            // 
            // lblNoPicturePlaylists
            // 
            resources.ApplyResources(this.lblNoPicturePlaylists, "lblNoPicturePlaylists");
            this.lblNoPicturePlaylists.BackColor = System.Drawing.Color.FromArgb(221, 228, 234);
            this.lblNoPicturePlaylists.ForeColor = System.Drawing.Color.FromArgb(156, 156, 156);
            this.lblNoPicturePlaylists.Name = "lblNoPicturePlaylists";
            // 
            // photoContentTree
            // 
            this.photoContentTree.AllowDrop = true;
            resources.ApplyResources(this.photoContentTree, "photoContentTree");
            appearance19.BackColor = System.Drawing.Color.FromArgb(221, 228, 234);
            resources.ApplyResources(appearance19.FontData, "appearance19.FontData");
            resources.ApplyResources(appearance19, "appearance19");
            appearance19.ForceApplyResources = "FontData|";
            this.photoContentTree.Appearance = appearance19;
            this.photoContentTree.BorderStyle = Infragistics.Win.UIElementBorderStyle.None;
            this.photoContentTree.DrawsFocusRect = Infragistics.Win.DefaultableBoolean.False;
            this.photoContentTree.ExpansionIndicatorPadding = 1;
            this.photoContentTree.ExpansionIndicatorSize = new System.Drawing.Size(18, 18);
            this.photoContentTree.HideExpansionIndicators = (Infragistics.Win.UltraWinTree.HideExpansionIndicators)1;
            this.photoContentTree.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.photoContentTree.Indent = 10;
            this.photoContentTree.Name = "photoContentTree";
            this.photoContentTree.NodeConnectorColor = System.Drawing.Color.Transparent;
            override5.NodeSpacingBefore = 2;
            override5.NodeStyle = (Infragistics.Win.UltraWinTree.NodeStyle)1;
            override5.SelectionType = (Infragistics.Win.UltraWinTree.SelectType)5;
            this.photoContentTree.NodeLevelOverrides.Add(override5);
            override6.HotTracking = Infragistics.Win.DefaultableBoolean.False;
            override6.SelectionType = (Infragistics.Win.UltraWinTree.SelectType)5;
            this.photoContentTree.Override = override6;
            this.photoContentTree.Scrollable = (Infragistics.Win.UltraWinTree.Scrollbar)4;
            this.photoContentTree.ShowLines = false;
            this.photoContentTree.ShowRootLines = false;
            this.photoContentTree.TabStop = false;
            this.photoContentTree.UseFlatMode = Infragistics.Win.DefaultableBoolean.True;
            this.photoContentTree.AfterCheck += new Infragistics.Win.UltraWinTree.AfterNodeChangedEventHandler(this.photoContentTree_AfterCheck);
            // 
            // tabSubscriptions
            // 
            this.tabSubscriptions.Controls.Add(this.chkSubscriptionOptions);
            this.tabSubscriptions.Controls.Add(this.comboSubscriptionsOptions);
            this.tabSubscriptions.Controls.Add(this.subscriptionsOptionsCombo);
            this.tabSubscriptions.Controls.Add(this.subscriptionsOptionsLabel);
            this.tabSubscriptions.Controls.Add(this.syncSubscriptionsCheck);
            this.tabSubscriptions.Controls.Add(this.subscriptionsSelectionOptions);
            this.tabSubscriptions.Controls.Add(this.subscriptionsGroupBox);
            resources.ApplyResources(this.tabSubscriptions, "tabSubscriptions");
            this.tabSubscriptions.Name = "tabSubscriptions";
            // 
            // chkSubscriptionOptions
            // 
            resources.ApplyResources(this.chkSubscriptionOptions, "chkSubscriptionOptions");
            this.chkSubscriptionOptions.BackColor = System.Drawing.Color.Transparent;
            this.chkSubscriptionOptions.ForeColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.chkSubscriptionOptions.Name = "chkSubscriptionOptions";
            this.chkSubscriptionOptions.UseVisualStyleBackColor = false;
            this.chkSubscriptionOptions.CheckedChanged += new System.EventHandler(this.chkSubscriptionOptions_CheckedChanged);
            // 
            // comboSubscriptionsOptions
            // 
            resources.ApplyResources(this.comboSubscriptionsOptions, "comboSubscriptionsOptions");
            this.comboSubscriptionsOptions.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboSubscriptionsOptions.ForeColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.comboSubscriptionsOptions.FormattingEnabled = true;
            this.comboSubscriptionsOptions.Items.AddRange(new object[] {
            resources.GetString("comboSubscriptionsOptions.Items"),
            resources.GetString("comboSubscriptionsOptions.Items1"),
            resources.GetString("comboSubscriptionsOptions.Items2"),
            resources.GetString("comboSubscriptionsOptions.Items3"),
            resources.GetString("comboSubscriptionsOptions.Items4"),
            resources.GetString("comboSubscriptionsOptions.Items5")});
            this.comboSubscriptionsOptions.Name = "comboSubscriptionsOptions";
            // 
            // subscriptionsOptionsCombo
            // 
            resources.ApplyResources(this.subscriptionsOptionsCombo, "subscriptionsOptionsCombo");
            this.subscriptionsOptionsCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.subscriptionsOptionsCombo.ForeColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.subscriptionsOptionsCombo.FormattingEnabled = true;
            this.subscriptionsOptionsCombo.Name = "subscriptionsOptionsCombo";
            // 
            // subscriptionsOptionsLabel
            // 
            resources.ApplyResources(this.subscriptionsOptionsLabel, "subscriptionsOptionsLabel");
            appearance23.ForeColor = System.Drawing.Color.FromArgb(64, 64, 64);
            resources.ApplyResources(appearance23.FontData, "appearance23.FontData");
            resources.ApplyResources(appearance23, "appearance23");
            appearance23.ForceApplyResources = "FontData|";
            this.subscriptionsOptionsLabel.Appearance = appearance23;
            this.subscriptionsOptionsLabel.Name = "subscriptionsOptionsLabel";
            // 
            // syncSubscriptionsCheck
            // 
            resources.ApplyResources(this.syncSubscriptionsCheck, "syncSubscriptionsCheck");
            this.syncSubscriptionsCheck.BackColor = System.Drawing.Color.Transparent;
            this.syncSubscriptionsCheck.ForeColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.syncSubscriptionsCheck.Name = "syncSubscriptionsCheck";
            this.syncSubscriptionsCheck.UseVisualStyleBackColor = false;
            this.syncSubscriptionsCheck.CheckedChanged += new System.EventHandler(this.syncSubscriptionsCheck_CheckedChanged);
            // 
            // subscriptionsSelectionOptions
            // 
            resources.ApplyResources(this.subscriptionsSelectionOptions, "subscriptionsSelectionOptions");
            appearance6.BackColorDisabled = System.Drawing.Color.Transparent;
            resources.ApplyResources(appearance6.FontData, "appearance6.FontData");
            appearance6.ForeColor = System.Drawing.Color.FromArgb(91, 91, 91);
            resources.ApplyResources(appearance6, "appearance6");
            appearance6.ForceApplyResources = "FontData|";
            this.subscriptionsSelectionOptions.Appearance = appearance6;
            this.subscriptionsSelectionOptions.BackColor = System.Drawing.Color.Transparent;
            this.subscriptionsSelectionOptions.BackColorInternal = System.Drawing.Color.Transparent;
            this.subscriptionsSelectionOptions.BorderStyle = Infragistics.Win.UIElementBorderStyle.None;
            valueListItem3.DataValue = "Default Item";
            valueListItem3.DisplayText = Resources.SyncViewBottomPanelColor;
            resources.ApplyResources(valueListItem3, "valueListItem3");
            valueListItem3.ForceApplyResources = "";
            valueListItem4.DataValue = "ValueListItem1";
            resources.ApplyResources(valueListItem4, "valueListItem4");
            valueListItem4.ForceApplyResources = "";
            this.subscriptionsSelectionOptions.Items.AddRange(new Infragistics.Win.ValueListItem[] {
            valueListItem3,
            valueListItem4});
            this.subscriptionsSelectionOptions.ItemSpacingVertical = 4;
            this.subscriptionsSelectionOptions.Name = "subscriptionsSelectionOptions";
            this.subscriptionsSelectionOptions.UseAppStyling = false;
            this.subscriptionsSelectionOptions.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
            this.subscriptionsSelectionOptions.ValueChanged += new System.EventHandler(this.subscriptionsSelectionOptions_ValueChanged);
            // 
            // subscriptionsGroupBox
            // 
            resources.ApplyResources(this.subscriptionsGroupBox, "subscriptionsGroupBox");
            appearance28.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(appearance28.FontData, "appearance28.FontData");
            resources.ApplyResources(appearance28, "appearance28");
            appearance28.ForceApplyResources = "FontData|";
            this.subscriptionsGroupBox.Appearance = appearance28;
            this.subscriptionsGroupBox.BorderStyle = (Infragistics.Win.Misc.GroupBoxBorderStyle)12;
            appearance30.BorderColor = System.Drawing.Color.FromArgb(167, 173, 176);
            resources.ApplyResources(appearance30.FontData, "appearance30.FontData");
            resources.ApplyResources(appearance30, "appearance30");
            appearance30.ForceApplyResources = "FontData|";
            this.subscriptionsGroupBox.ContentAreaAppearance = appearance30;
            this.subscriptionsGroupBox.Controls.Add(this.lblNoSubscriptionsPlaylists);
            this.subscriptionsGroupBox.Controls.Add(this.subscriptionsContentTree);
            this.subscriptionsGroupBox.HeaderBorderStyle = Infragistics.Win.UIElementBorderStyle.None;
            this.subscriptionsGroupBox.Name = "subscriptionsGroupBox";
            this.subscriptionsGroupBox.UseAppStyling = false;
            // 
            // lblNoSubscriptionsPlaylists
            // 
            resources.ApplyResources(this.lblNoSubscriptionsPlaylists, "lblNoSubscriptionsPlaylists");
            this.lblNoSubscriptionsPlaylists.BackColor = System.Drawing.Color.FromArgb(221, 228, 234);
            this.lblNoSubscriptionsPlaylists.ForeColor = System.Drawing.Color.FromArgb(156, 156, 156);
            this.lblNoSubscriptionsPlaylists.Name = "lblNoSubscriptionsPlaylists";
            // 
            // subscriptionsContentTree
            // 
            this.subscriptionsContentTree.AllowDrop = true;
            resources.ApplyResources(this.subscriptionsContentTree, "subscriptionsContentTree");
            appearance11.BackColor = System.Drawing.Color.FromArgb(221, 228, 234);
            resources.ApplyResources(appearance11.FontData, "appearance11.FontData");
            resources.ApplyResources(appearance11, "appearance11");
            appearance11.ForceApplyResources = "FontData|";
            this.subscriptionsContentTree.Appearance = appearance11;
            this.subscriptionsContentTree.BorderStyle = Infragistics.Win.UIElementBorderStyle.None;
            this.subscriptionsContentTree.DrawsFocusRect = Infragistics.Win.DefaultableBoolean.False;
            this.subscriptionsContentTree.ExpansionIndicatorPadding = 1;
            this.subscriptionsContentTree.ExpansionIndicatorSize = new System.Drawing.Size(18, 18);
            this.subscriptionsContentTree.HideExpansionIndicators = (Infragistics.Win.UltraWinTree.HideExpansionIndicators)1;
            this.subscriptionsContentTree.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.subscriptionsContentTree.Indent = 10;
            this.subscriptionsContentTree.Name = "subscriptionsContentTree";
            this.subscriptionsContentTree.NodeConnectorColor = System.Drawing.Color.Transparent;
            override7.NodeSpacingBefore = 2;
            override7.NodeStyle = (Infragistics.Win.UltraWinTree.NodeStyle)1;
            override7.SelectionType = (Infragistics.Win.UltraWinTree.SelectType)5;
            this.subscriptionsContentTree.NodeLevelOverrides.Add(override7);
            override8.HotTracking = Infragistics.Win.DefaultableBoolean.False;
            override8.SelectionType = (Infragistics.Win.UltraWinTree.SelectType)5;
            this.subscriptionsContentTree.Override = override8;
            this.subscriptionsContentTree.Scrollable = (Infragistics.Win.UltraWinTree.Scrollbar)4;
            this.subscriptionsContentTree.ShowLines = false;
            this.subscriptionsContentTree.ShowRootLines = false;
            this.subscriptionsContentTree.TabStop = false;
            this.subscriptionsContentTree.UseFlatMode = Infragistics.Win.DefaultableBoolean.True;
            this.subscriptionsContentTree.AfterCheck += new Infragistics.Win.UltraWinTree.AfterNodeChangedEventHandler(this.subscriptionsContentTree_AfterCheck);
            // 
            // tabContainer
            // 
            this.tabContainer.AllowTabClosing = false;
            resources.ApplyResources(this.tabContainer, "tabContainer");
            resources.ApplyResources(appearance22.FontData, "appearance22.FontData");
            appearance22.ForeColor = System.Drawing.Color.FromArgb(62, 63, 66);
            resources.ApplyResources(appearance22, "appearance22");
            appearance22.ForceApplyResources = "FontData|";
            this.tabContainer.Appearance = appearance22;
            this.tabContainer.Controls.Add(this.tabSubscriptions);
            this.tabContainer.Controls.Add(this.tabSharedControlsPage);
            this.tabContainer.Controls.Add(this.tabGeneral);
            this.tabContainer.Controls.Add(this.tabMusic);
            this.tabContainer.Controls.Add(this.tabPictures);
            this.tabContainer.Controls.Add(this.tabVideo);
            this.tabContainer.InterTabSpacing = new Infragistics.Win.DefaultableInteger(5);
            this.tabContainer.Name = "tabContainer";
            this.tabContainer.NavigationStyle = (Infragistics.Win.UltraWinTabControl.NavigationStyle)2;
            appearance99.BackColor = System.Drawing.Color.FromArgb(233, 233, 233);
            appearance99.BackColor2 = System.Drawing.Color.FromArgb(233, 233, 233);
            resources.ApplyResources(appearance99.FontData, "appearance99.FontData");
            resources.ApplyResources(appearance99, "appearance99");
            appearance99.ForceApplyResources = "FontData|";
            this.tabContainer.SelectedTabAppearance = appearance99;
            this.tabContainer.SharedControlsPage = this.tabSharedControlsPage;
            this.tabContainer.SpaceAfterTabs = new Infragistics.Win.DefaultableInteger(0);
            this.tabContainer.SpaceBeforeTabs = new Infragistics.Win.DefaultableInteger(130);
            this.tabContainer.Style = (Infragistics.Win.UltraWinTabControl.UltraTabControlStyle)13;
            this.tabContainer.TabLayoutStyle = (Infragistics.Win.UltraWinTabs.TabLayoutStyle)1;
            appearance2.BackColor = System.Drawing.Color.FromArgb(193, 196, 199);
            appearance2.BackColor2 = System.Drawing.Color.FromArgb(115, 123, 127);
            appearance2.BackGradientStyle = (Infragistics.Win.GradientStyle)2;
            resources.ApplyResources(appearance2.FontData, "appearance2.FontData");
            resources.ApplyResources(appearance2, "appearance2");
            appearance2.ForceApplyResources = "FontData|";
            ultraTab6.Appearance = appearance2;
            ultraTab6.Key = "tabGeneral";
            ultraTab6.TabPage = this.tabGeneral;
            ultraTab6.Tag = "General";
            resources.ApplyResources(ultraTab6, "ultraTab6");
            ultraTab6.ForceApplyResources = "";
            appearance25.BackColor = System.Drawing.Color.FromArgb(193, 196, 199);
            appearance25.BackColor2 = System.Drawing.Color.FromArgb(115, 123, 127);
            appearance25.BackGradientStyle = (Infragistics.Win.GradientStyle)2;
            resources.ApplyResources(appearance25.FontData, "appearance25.FontData");
            resources.ApplyResources(appearance25, "appearance25");
            appearance25.ForceApplyResources = "FontData|";
            ultraTab1.Appearance = appearance25;
            ultraTab1.Key = "tabAudio";
            ultraTab1.TabPage = this.tabMusic;
            ultraTab1.Tag = "Music";
            resources.ApplyResources(ultraTab1, "ultraTab1");
            ultraTab1.ForceApplyResources = "";
            appearance108.BackColor = System.Drawing.Color.FromArgb(193, 196, 199);
            appearance108.BackColor2 = System.Drawing.Color.FromArgb(115, 123, 127);
            appearance108.BackGradientStyle = (Infragistics.Win.GradientStyle)2;
            resources.ApplyResources(appearance108.FontData, "appearance108.FontData");
            resources.ApplyResources(appearance108, "appearance108");
            appearance108.ForceApplyResources = "FontData|";
            ultraTab3.Appearance = appearance108;
            ultraTab3.Key = "tabVideo";
            ultraTab3.TabPage = this.tabVideo;
            ultraTab3.Tag = "Videos";
            resources.ApplyResources(ultraTab3, "ultraTab3");
            ultraTab3.ForceApplyResources = "";
            appearance24.BackColor = System.Drawing.Color.FromArgb(193, 196, 199);
            appearance24.BackColor2 = System.Drawing.Color.FromArgb(115, 123, 127);
            appearance24.BackGradientStyle = (Infragistics.Win.GradientStyle)2;
            resources.ApplyResources(appearance24.FontData, "appearance24.FontData");
            resources.ApplyResources(appearance24, "appearance24");
            appearance24.ForceApplyResources = "FontData|";
            ultraTab2.Appearance = appearance24;
            ultraTab2.Key = "tabPictures";
            ultraTab2.TabPage = this.tabPictures;
            ultraTab2.Tag = "Pictures";
            resources.ApplyResources(ultraTab2, "ultraTab2");
            ultraTab2.ForceApplyResources = "";
            appearance41.BackColor = System.Drawing.Color.FromArgb(193, 196, 199);
            appearance41.BackColor2 = System.Drawing.Color.FromArgb(115, 123, 127);
            appearance41.BackGradientStyle = (Infragistics.Win.GradientStyle)2;
            resources.ApplyResources(appearance41.FontData, "appearance41.FontData");
            resources.ApplyResources(appearance41, "appearance41");
            appearance41.ForceApplyResources = "FontData|";
            ultraTab4.Appearance = appearance41;
            ultraTab4.Key = "tabSubscriptions";
            ultraTab4.TabPage = this.tabSubscriptions;
            ultraTab4.Tag = "Subscriptions";
            resources.ApplyResources(ultraTab4, "ultraTab4");
            ultraTab4.ForceApplyResources = "";
            this.tabContainer.Tabs.AddRange(new Infragistics.Win.UltraWinTabControl.UltraTab[] {
            ultraTab6,
            ultraTab1,
            ultraTab3,
            ultraTab2,
            ultraTab4});
            this.tabContainer.TabSize = new System.Drawing.Size(105, 28);
            this.tabContainer.TabStop = false;
            this.tabContainer.UseAppStyling = false;
            this.tabContainer.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
            this.tabContainer.SelectedTabChanged += new Infragistics.Win.UltraWinTabControl.SelectedTabChangedEventHandler(this.tabContainer_SelectedTabChanged);
            // 
            // tabSharedControlsPage
            // 
            resources.ApplyResources(this.tabSharedControlsPage, "tabSharedControlsPage");
            this.tabSharedControlsPage.Name = "tabSharedControlsPage";
            // 
            // bottomPanel
            // 
            this.bottomPanel.BackColor = System.Drawing.Color.FromArgb(129, 133, 137);
            this.bottomPanel.Controls.Add(this.alertButton);
            this.bottomPanel.Controls.Add(this.showSyncResultsLink);
            this.bottomPanel.Controls.Add(this.progressView);
            this.bottomPanel.Controls.Add(this.syncButton);
            resources.ApplyResources(this.bottomPanel, "bottomPanel");
            this.bottomPanel.Name = "bottomPanel";
            this.bottomPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.bottomPanel_Paint);
            // 
            // alertButton
            // 
            this.alertButton.BackColor = System.Drawing.Color.Transparent;
            this.alertButton.BackColorEnd = System.Drawing.Color.FromArgb(184, 184, 184);
            this.alertButton.BackColorStart = System.Drawing.Color.FromArgb(254, 254, 254);
            this.alertButton.BorderColor = System.Drawing.Color.FromArgb(106, 106, 106);
            this.alertButton.ButtonType = (LanviRo.Desktop.Controls.ButtonType)8;
            this.alertButton.CornerRadius = 3F;
            this.alertButton.DisabledImage = null;
            this.alertButton.EmbossedText = false;
            this.alertButton.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(1, 254, 254, 254);
            this.alertButton.FlatAppearance.BorderSize = 0;
            this.alertButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.alertButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.alertButton, "alertButton");
            this.alertButton.ForeColor = System.Drawing.Color.Black;
            this.alertButton.Image = Resources.alert;
            this.alertButton.Name = "alertButton";
            this.alertButton.SquareLeft = false;
            this.alertButton.SquareRight = false;
            this.alertButton.TabStop = false;
            this.alertButton.ToggleState = (LanviRo.Desktop.Controls.State)0;
            this.toolTip.SetToolTip(this.alertButton, resources.GetString("alertButton.ToolTip"));
            this.alertButton.UseVisualStyleBackColor = false;
            // 
            // showSyncResultsLink
            // 
            this.showSyncResultsLink.ActiveLinkColor = System.Drawing.Color.FromArgb(60, 60, 60);
            resources.ApplyResources(this.showSyncResultsLink, "showSyncResultsLink");
            this.showSyncResultsLink.BackColor = System.Drawing.Color.Transparent;
            this.showSyncResultsLink.DisabledLinkColor = System.Drawing.Color.FromArgb(60, 60, 60);
            this.showSyncResultsLink.ForeColor = System.Drawing.Color.FromArgb(60, 60, 60);
            this.showSyncResultsLink.LinkColor = System.Drawing.Color.FromArgb(60, 60, 60);
            this.showSyncResultsLink.Name = "showSyncResultsLink";
            this.showSyncResultsLink.TabStop = true;
            this.showSyncResultsLink.VisitedLinkColor = System.Drawing.Color.FromArgb(60, 60, 60);
            this.showSyncResultsLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.showSyncResultsLink_LinkClicked);
            // 
            // progressView
            // 
            resources.ApplyResources(this.progressView, "progressView");
            this.progressView.BackColor = System.Drawing.Color.Transparent;
            this.progressView.Completed = true;
            this.progressView.IsBold = false;
            this.progressView.Maximum = 100;
            this.progressView.Minimum = 0;
            this.progressView.Name = "progressView";
            this.progressView.ProgressCompletedMessage = null;
            // 
            // syncButton
            // 
            resources.ApplyResources(this.syncButton, "syncButton");
            this.syncButton.BackColor = System.Drawing.Color.Transparent;
            this.syncButton.BackColorEnd = System.Drawing.Color.FromArgb(184, 184, 184);
            this.syncButton.BackColorStart = System.Drawing.Color.FromArgb(254, 254, 254);
            this.syncButton.BorderColor = System.Drawing.Color.FromArgb(106, 106, 106);
            this.syncButton.ButtonType = (LanviRo.Desktop.Controls.ButtonType)1;
            this.syncButton.CornerRadius = 3F;
            this.syncButton.DisabledImage = null;
            this.syncButton.EmbossedText = false;
            this.syncButton.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(1, 254, 254, 254);
            this.syncButton.FlatAppearance.BorderSize = 0;
            this.syncButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.syncButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.syncButton.ForeColor = System.Drawing.Color.Black;
            this.syncButton.Image = Resources.sync_fixed;
            this.syncButton.Name = "syncButton";
            this.syncButton.SquareLeft = false;
            this.syncButton.SquareRight = false;
            this.syncButton.TabStop = false;
            this.syncButton.ToggleState = (LanviRo.Desktop.Controls.State)0;
            this.toolTip.SetToolTip(this.syncButton, resources.GetString("syncButton.ToolTip"));
            this.syncButton.UseVisualStyleBackColor = false;
            this.syncButton.Click += new System.EventHandler(this.synchronizeButton_Click);
            // 
            // ultraCheckEditor2
            // 
            resources.ApplyResources(this.ultraCheckEditor2, "ultraCheckEditor2");
            this.ultraCheckEditor2.Name = "ultraCheckEditor2";
            // 
            // ultraCheckEditor3
            // 
            resources.ApplyResources(this.ultraCheckEditor3, "ultraCheckEditor3");
            this.ultraCheckEditor3.Name = "ultraCheckEditor3";
            // 
            // ultraCheckEditor1
            // 
            resources.ApplyResources(this.ultraCheckEditor1, "ultraCheckEditor1");
            this.ultraCheckEditor1.Name = "ultraCheckEditor1";
            // 
            // ultraPictureBox2
            // 
            resources.ApplyResources(this.ultraPictureBox2, "ultraPictureBox2");
            appearance17.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(appearance17.FontData, "appearance17.FontData");
            resources.ApplyResources(appearance17, "appearance17");
            appearance17.ForceApplyResources = "FontData|";
            this.ultraPictureBox2.Appearance = appearance17;
            this.ultraPictureBox2.BorderShadowColor = System.Drawing.Color.Empty;
            this.ultraPictureBox2.Image = resources.GetObject("ultraPictureBox2.Image");
            this.ultraPictureBox2.Name = "ultraPictureBox2";
            this.ultraPictureBox2.ScaleImage = (Infragistics.Win.ScaleImage)1;
            this.ultraPictureBox2.UseAppStyling = false;
            // 
            // ultraLabel16
            // 
            resources.ApplyResources(this.ultraLabel16, "ultraLabel16");
            this.ultraLabel16.Name = "ultraLabel16";
            this.ultraLabel16.UseAppStyling = false;
            // 
            // ultraLabel17
            // 
            resources.ApplyResources(appearance18.FontData, "appearance18.FontData");
            resources.ApplyResources(appearance18, "appearance18");
            appearance18.ForceApplyResources = "FontData|";
            this.ultraLabel17.Appearance = appearance18;
            resources.ApplyResources(this.ultraLabel17, "ultraLabel17");
            this.ultraLabel17.Name = "ultraLabel17";
            // 
            // ultraCheckEditor5
            // 
            resources.ApplyResources(this.ultraCheckEditor5, "ultraCheckEditor5");
            this.ultraCheckEditor5.Name = "ultraCheckEditor5";
            // 
            // ultraLabel59
            // 
            resources.ApplyResources(this.ultraLabel59, "ultraLabel59");
            this.ultraLabel59.Name = "ultraLabel59";
            this.ultraLabel59.UseAppStyling = false;
            // 
            // ultraLabel56
            // 
            resources.ApplyResources(appearance12.FontData, "appearance12.FontData");
            resources.ApplyResources(appearance12, "appearance12");
            appearance12.ForceApplyResources = "FontData|";
            this.ultraLabel56.Appearance = appearance12;
            resources.ApplyResources(this.ultraLabel56, "ultraLabel56");
            this.ultraLabel56.Name = "ultraLabel56";
            // 
            // ultraButton10
            // 
            resources.ApplyResources(this.ultraButton10, "ultraButton10");
            this.ultraButton10.BackColorEnd = System.Drawing.Color.FromArgb(206, 206, 208);
            this.ultraButton10.BackColorStart = System.Drawing.Color.FromArgb(236, 237, 239);
            this.ultraButton10.BorderColor = System.Drawing.Color.FromArgb(152, 156, 162);
            this.ultraButton10.ButtonType = (LanviRo.Desktop.Controls.ButtonType)0;
            this.ultraButton10.CornerRadius = 0F;
            this.ultraButton10.DisabledImage = null;
            this.ultraButton10.EmbossedText = false;
            this.ultraButton10.FlatAppearance.BorderSize = 0;
            this.ultraButton10.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.ultraButton10.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.ultraButton10.Image = null;
            this.ultraButton10.Name = "ultraButton10";
            this.ultraButton10.SquareLeft = false;
            this.ultraButton10.SquareRight = false;
            this.ultraButton10.ToggleState = (LanviRo.Desktop.Controls.State)0;
            // 
            // extendedPanel1
            // 
            resources.ApplyResources(this.extendedPanel1, "extendedPanel1");
            this.extendedPanel1.BackgroundImage = Resources.pattern;
            this.extendedPanel1.Controls.Add(this.tabContainer);
            this.extendedPanel1.Name = "extendedPanel1";
            // 
            // pnlConfirmationView
            // 
            this.pnlConfirmationView.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.pnlConfirmationView, "pnlConfirmationView");
            this.pnlConfirmationView.Name = "pnlConfirmationView";
            // 
            // pnlMediaSyncSelector
            // 
            resources.ApplyResources(this.pnlMediaSyncSelector, "pnlMediaSyncSelector");
            this.pnlMediaSyncSelector.BackColor = System.Drawing.Color.Transparent;
            this.pnlMediaSyncSelector.EnableActivationOption = false;
            this.pnlMediaSyncSelector.EnableMusic = true;
            this.pnlMediaSyncSelector.EnablePictures = true;
            this.pnlMediaSyncSelector.EnableSubscriptions = true;
            this.pnlMediaSyncSelector.EnableVideos = true;
            this.pnlMediaSyncSelector.MusicChecked = false;
            this.pnlMediaSyncSelector.MusicVisible = true;
            this.pnlMediaSyncSelector.Name = "pnlMediaSyncSelector";
            this.pnlMediaSyncSelector.PicturesChecked = false;
            this.pnlMediaSyncSelector.PicturesVisible = true;
            this.pnlMediaSyncSelector.SubscriptionsChecked = false;
            this.pnlMediaSyncSelector.SubscriptionsVisible = false;
            this.pnlMediaSyncSelector.VideosChecked = false;
            this.pnlMediaSyncSelector.VideosVisible = true;
            // 
            // SyncDeviceView
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.extendedPanel1);
            this.Controls.Add(this.bottomPanel);
            this.DoubleBuffered = true;
            resources.ApplyResources(this, "$this");
            this.Name = "SyncDeviceView";
            this.Resize += new System.EventHandler(this.SyncDeviceView_Resize);
            this.tabGeneral.ResumeLayout(false);
            this.genContentPanel.ResumeLayout(false);
            this.genContentPanel.PerformLayout();
            this.deviceCapacityIndicator.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.genContentGroupBox)).EndInit();
            this.genContentGroupBox.ResumeLayout(false);
            this.genContentGroupBox.PerformLayout();
            this.pnlDeviceActions.ResumeLayout(false);
            this.pnlDeviceActions.PerformLayout();
            this.tabMusic.ResumeLayout(false);
            this.tabMusic.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.musicSelectionOptions)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.musicGroupBox)).EndInit();
            this.musicGroupBox.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.musicContentTree)).EndInit();
            this.tabVideo.ResumeLayout(false);
            this.tabVideo.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.videoSelectionOptions)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.videoGroupBox)).EndInit();
            this.videoGroupBox.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.videoContentTree)).EndInit();
            this.tabPictures.ResumeLayout(false);
            this.tabPictures.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.photoSelectionOptions)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.photoGroupBox)).EndInit();
            this.photoGroupBox.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.photoContentTree)).EndInit();
            this.tabSubscriptions.ResumeLayout(false);
            this.tabSubscriptions.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.subscriptionsSelectionOptions)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.subscriptionsGroupBox)).EndInit();
            this.subscriptionsGroupBox.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.subscriptionsContentTree)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tabContainer)).EndInit();
            this.tabContainer.ResumeLayout(false);
            this.bottomPanel.ResumeLayout(false);
            this.bottomPanel.PerformLayout();
            this.extendedPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
