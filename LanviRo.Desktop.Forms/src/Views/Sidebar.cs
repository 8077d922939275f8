/*
 * Hosts the application's navigation sidebar, an UltraTree whose fixed group nodes are built in
 * InitializeComponent and whose visibility and default selection the constructor sets from
 * ThemeManager flags. Tree events become the view events declared here: activation changes raise
 * Selected and Deselecting events, right-clicks build a context menu on demand whose item clicks
 * raise further events, and drag events go through handler chains that can claim them by setting
 * Handled. Library and device node management is forwarded to SidebarLibraryView and
 * SidebarDeviceView, which work on the same tree. A one-shot timer turns a delayed click on a
 * playlist into an in-place rename, and double-clicks and drag starts cancel that timer.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using Infragistics.Shared;
using Infragistics.Win;
using Infragistics.Win.UltraWinTree;
using Infragistics.Win.UltraWinToolTip;
using Solbenex.Components.Common;
using Solbenex.Repository;
using LanviRo.Desktop.Classes;
using LanviRo.Desktop.Command;
using LanviRo.Desktop.Controls;
using LanviRo.Desktop.Interfaces;
using LanviRo.Desktop.Themes;
using LanviRo.Model.Interfaces;
using LanviRo.Model.Implementation;
using Ninject.Core;
using System.Runtime.InteropServices;
using Properties = LanviRo.Desktop.Forms.Properties;

namespace LanviRo.Desktop.Views
{
	/// <summary>
	/// Sidebar control
	/// </summary>
	public class Sidebar : UserControl, ISidebarLibraryView, ISidebarDeviceView, ISidebarClipboard, ISidebarUserProfileView, ISidebarPodcastView, ISidebarSearchView, ISidebarStoreView
	{
		#region Fields

        /// <summary>
        /// Main form view, used only to load the user-profile sidebar when that node is activated.
        /// </summary>
        private readonly IMainFormView mainFormView;

        /// <summary>
        /// Node currently painted with the drag-hover back color, or null when none is;
        /// SetHoveredNode and ClearHoveredNode use this field to keep at most one node highlighted.
        /// </summary>
        private UltraTreeNode lastDraggedOverNode;

        /// <summary>
        /// Helpers created in the constructor after InitializeComponent, both wrapping sideBarTree;
        /// the ISidebarLibraryView and ISidebarDeviceView members of this class forward to them.
        /// </summary>
        private readonly ISidebarLibraryView sidebarLibraryView = null;
        private readonly ISidebarDeviceView sidebarDeviceView = null;

        /// <summary>
        /// One-shot rename timer started by a left MouseDown on a playlist item, null when idle;
        /// StopTimer disposes it, and OnTimerElapsed begins label editing on the node passed as its
        /// state.
        /// </summary>
        private System.Threading.Timer timer;
        /// <summary>
        /// Milliseconds the rename timer waits, set to the system double-click time plus 100; with
        /// a 500 ms double-click time the rename starts after 600 ms, later than a double-click's
        /// second press, which stops the timer.
        /// </summary>
        private long renameDelay = 0;
        /// <summary>
        /// Set by BeforeActivate; the next MouseDown that lands on a node reads it to skip starting
        /// the rename timer and then clears it, so a press that follows an activation does not
        /// start a rename.
        /// </summary>
        private bool preventRename = false;
        /// <summary>
        /// Callback registered through NotifyWhenActiveNodeClicked and invoked by a left MouseDown
        /// on saveActiveNode.
        /// </summary>
        private ActiveNodeClickedDelegte activeNodeClicked;

        /// <summary>
        /// Node that was active when the callback was registered; AfterActivate and the callback
        /// call both clear it, so the callback fires at most once and only while that node stays
        /// active.
        /// </summary>
        private UltraTreeNode saveActiveNode = null;

        /// <summary>
        /// Container for the tooltip manager and context menu, both created with it in
        /// InitializeComponent, so Dispose releases them through it.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private UltraTree sideBarTree;
        private UltraToolTipManager toolTipManager;
        /// <summary>
        /// Single context menu shared by every node type; each Show method empties and refills it,
        /// then assigns it to the tree.
        /// </summary>
        private ContextMenuStrip sidebarContextMenu;

		#endregion // Fields

		#region Constructors

		/// <summary>
		/// Constructs Sidebar
		/// </summary>
        [Inject]
        public Sidebar(IMainFormView mainFormView)
        {
            this.mainFormView = mainFormView;
            // Builds the tree and its fixed nodes; every GetNodeByKey lookup below depends on the
            // keys assigned there.
            this.InitializeComponent();

            // Show gettingstarted, apps, or search by default
            UltraTreeNode firstDefaultNode = null;
            // Theme flags are nullable bools, and ?? true makes a missing setting count as
            // enabled. The first enabled candidate in the order getting started, apps, search,
            // store becomes the default node; e.g. with getting started switched off and ShowApps
            // unset, apps is chosen.
            if (ThemeManager.Instance.GetBoolean("ShowGettingStartedAtAppLaunch") ?? true)
            {
                firstDefaultNode = sideBarTree.GetNodeByKey("gettingstarteddevicesnodekey");
            }

            UltraTreeNode appsNode = sideBarTree.GetNodeByKey("appsnodekey");
            if (ThemeManager.Instance.GetBoolean("ShowApps") ?? true)
            {
                // The apps label is taken from the theme, replacing the text applied from the
                // resource file.
                appsNode.Text = ThemeManager.Instance.GetString("AndroidMarketNodeLabel");
                appsNode.Visible = true;

                if (firstDefaultNode == null)
                {
                    firstDefaultNode = appsNode;
                }
            }
            else
            {
                appsNode.Visible = false;
            }

            UltraTreeNode searchNode = sideBarTree.GetNodeByKey("searchnodekey");
            // Visibility of the search node follows the podcast feature flag.
            if (ThemeManager.Instance.GetBoolean("ShowPodcastFeature") ?? true)
            {
                searchNode.Visible = true;

                if (firstDefaultNode == null)
                {
                    firstDefaultNode = searchNode;
                }
            }
            else
            {
                searchNode.Visible = false;
            };

            UltraTreeNode storeNode = sideBarTree.GetNodeByKey("storenodekey");
            if (ThemeManager.Instance.GetBoolean("ShowMusicStore") ?? true)
            {
                storeNode.Visible = true;

                if (firstDefaultNode == null)
                {
                    firstDefaultNode = storeNode;
                }
            }
            else
            {
                storeNode.Visible = false; ;
            }

            UltraTreeNode userNode = sideBarTree.GetNodeByKey("userprofilenodekey");
            // The user-profile node always starts hidden, so it is never the default node.
            userNode.Visible = false;

            // The root is read from the top-level Nodes collection; ExpandAll reveals its apps,
            // search, store and profile children.
            UltraTreeNode dtNode = sideBarTree.Nodes["lanvironodekey"];
            dtNode.Visible = true;
            dtNode.ExpandAll();

            // When every flag is off, no default node is activated here.
            if (firstDefaultNode != null)
            {
                // Setting ActiveNode runs BeforeActivate and AfterActivate, but outside code
                // cannot have subscribed yet, so this first activation reaches no external
                // handler; the getting-started node, for instance, raises DeviceSelected to only
                // the empty delegate.
                firstDefaultNode.Selected = true;
                sideBarTree.ActiveNode = firstDefaultNode;
            }

			// Editing only on the active node is what lets OnTimerElapsed call BeginEdit on the
			// clicked playlist for an in-place rename.
			sideBarTree.ColumnSettings.AllowCellEdit = AllowCellEdit.WhenActive;
            sideBarTree.ColumnSettings.TabNavigation = TabNavigation.ActiveCellNavigation;
            // The library group is expanded here, and BeforeCollapse keeps it open afterwards.
            sideBarTree.Nodes["librarynodekey"].ExpandAll();

            // Both helpers operate on this same tree instance, so nodes they add are visible to
            // the activation, menu and drag handlers in this class.
            this.sidebarLibraryView = new SidebarLibraryView(sideBarTree);
            this.sidebarDeviceView = new SidebarDeviceView(sideBarTree);

            renameDelay = System.Windows.Forms.SystemInformation.DoubleClickTime + 100;
            // Forces the window handle to exist now so that InvokeRequired and BeginInvoke in
            // OnTimerElapsed can marshal to the UI thread even before the control is shown.
            this.CreateHandle();
        }

		#endregion // Constructors

		#region Events

		#region UserProfile

        /// <summary>
        /// Parameterless callback type accepted by NotifyWhenActiveNodeClicked.
        /// </summary>
        public delegate void ActiveNodeClickedDelegte();

        /// <summary>
        /// Registers or clears the one-shot callback: a delegate records the node active at this
        /// moment, null clears both fields. A new registration replaces the earlier one.
        /// </summary>
        public void NotifyWhenActiveNodeClicked(ActiveNodeClickedDelegte activeNodeClickedDelegate)
        {
            if (activeNodeClickedDelegate != null)
            {
                this.saveActiveNode = sideBarTree.ActiveNode;
                this.activeNodeClicked = activeNodeClickedDelegate;
            }
            else
            {
                this.saveActiveNode = null;
                this.activeNodeClicked = null;
            }
        }

        /// <summary>
        /// Every event starts with an empty delegate, so raising it needs no null check and
        /// GetInvocationList always holds that no-op first. UserProfileDeselecting subscribers can
        /// set Cancel to keep the profile node active.
        /// </summary>
        public event EventHandler<CancelEventArgs> UserProfileDeselecting = delegate { };
        public event EventHandler UserProfileSelected = delegate { };

		#endregion // UserProfile

		#region Drag and Drop

		/// <summary>
		/// <see cref="ISidebarClipboard.DragEnterTree"/>
		/// </summary>
        public event EventHandler<SidebarDragEventArgs> DragEnterTree = delegate { };

		/// <summary>
		/// <see cref="ISidebarClipboard.DragDropTree"/>
		/// </summary>
        public event EventHandler<SidebarDragEventArgs> DragDropTree = delegate { };

		/// <summary>
		/// <see cref="ISidebarClipboard.DragOverTree"/>
		/// </summary>
        public event EventHandler<SidebarDragEventArgs> DragOverTree = delegate { };

		/// <summary>
		/// <see cref="ISidebarClipboard.DragLeaveTree"/>
		/// </summary>
        public event EventHandler<SidebarEventArgs> DragLeaveTree = delegate { };

		#endregion // Drag and Drop

		#region Devices

		/// <summary>
		/// <see cref="ISidebarDeviceView.DeviceSelected"/> event
		/// </summary>
        public event EventHandler<DeviceEventArgs> DeviceSelected = delegate { };

		/// <summary>
		/// <see cref="ISidebarDeviceView.DeviceDeselecting"/> event
		/// </summary>
        public event EventHandler DeviceDeselecting = delegate { };

		#endregion // Devices

		#region Subscriptions

		/// <summary>
		/// <see cref="ISidebarLibraryView.ShowAllSubscriptions"/> event
		/// </summary>
        public event EventHandler ShowAllSubscriptions = delegate { };

		#endregion // Subscriptions

		#region Library Nodes

		/// <summary>
		/// <see cref="ISidebarLibraryView.NodeEdited"/> event
		/// </summary>
        public event EventHandler<ValidateLabelEditEventArgs> NodeEdited = delegate { };

		#endregion // Library Nodes

        #region Search Nodes

        /// <summary>
        /// <see cref="ISidebarSearchView.SearchSelected"/> event
        /// </summary>
        public event EventHandler SearchSelected = delegate { };

        #endregion // Search Nodes

        #region Store Nodes

        /// <summary>
        /// <see cref="ISidebarStoreView.StoreSelected"/> event
        /// </summary>
        public event EventHandler StoreSelected = delegate { };
        /// <summary>
        /// Raised from BeforeActivate when the store node is being left; a Cancel set by a
        /// subscriber refuses the change.
        /// </summary>
        public event EventHandler<CancelEventArgs> StoreDeselecting = delegate { };

        #endregion // Store Nodes

        #region Apps

        /// <summary>
        /// Raised after the apps node becomes active.
        /// </summary>
        public event EventHandler AppsSelected = delegate { };

        #endregion // Apps

        #region Library Items

        /// <summary>
        /// Raised by the three entries of the library context menu.
        /// </summary>
        public event EventHandler AddFilesToLibrary = delegate { };
        public event EventHandler AddFolderToLibrary = delegate { };
        public event EventHandler ScanForMissingMedia = delegate { };

        #endregion

        #region Playlists

        /// <summary>
        /// NewPlaylist is raised from both the playlists header menu and the playlist item menu.
        /// </summary>
        public event EventHandler NewPlaylist = delegate { };
        /// <summary>
        /// These two refresh entries are offered only once the media library has finished loading.
        /// </summary>
        public event EventHandler RefreshITunesPlaylists = delegate { };
        public event EventHandler RefreshWMPPlaylists = delegate { };

        /// <summary>
        /// Carries the chosen action and the playlist item for Play, Rename and Delete from the
        /// item menu.
        /// </summary>
        public event EventHandler<PlaylistItemContextEventArgs> PlaylistItemContext = delegate { };

        #endregion // Playlists

		/// <summary>
		/// <see cref="ISidebarLibraryView.SidebarLibraryItemSelected"/>
		/// </summary>
        public event EventHandler<LibraryItemEventArgs> SidebarLibraryItemSelected = delegate { };

		/// <summary>
		/// <see cref="ISidebarLibraryView.PlaylistSetupSelected"/>
		/// </summary>
        public event EventHandler PlaylistSetupSelected = delegate { };

        #region Movies/TV

        public event EventHandler SubscriptionsSelected = delegate { };

		#endregion // Movies/TV

		/// <summary>
		/// <see cref="ISidebarLibraryView.SidebarLibraryKeyDown"/> 
		/// </summary>
        public event EventHandler<SidebarLibraryKeyEventArgs> SidebarLibraryKeyDown = delegate { };

        #region GenieRhapsody

        /// <summary>
        /// Raised by the first entry of the subscriptions node menu.
        /// </summary>
        public event EventHandler ImportFromGR = delegate { };

        #endregion

        #region Podcasts

        /// <summary>
        /// Raised by the second entry of the subscriptions node menu.
        /// </summary>
        public event EventHandler SearchPodcasts = delegate { };

		#endregion // Podcasts

        #region WiFi

		/// <summary>
		/// <see cref="ISidebarDeviceView.ConnectDeviceManually"/> event
		/// </summary>
        public event EventHandler ConnectDeviceManually = delegate { };

		/// <summary>
		/// <see cref="ISidebarDeviceView.RefreshDevices"/> event
		/// </summary>
        public event EventHandler RefreshDevices = delegate { };

        #endregion WiFi

        #endregion // Events

        #region Event Handlers

        #region NodeActivation
		// on or before node activation

		/// <summary>
		/// Before a node is selected
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
        private void sideBarTree_BeforeActivate(object sender, CancelableNodeEventArgs e)
        {
            // A null target skips the checks on the node being activated; only the checks on the
            // node being left still run.
            if (e.TreeNode != null)
            {
                // Group headers can never become active, so clicking one leaves the current
                // selection in place.
                if (e.TreeNode.Key == "lanvironodekey" || e.TreeNode.Key == "devicesnodekey" || e.TreeNode.Key == "librarynodekey" || e.TreeNode.Key == "playlistsnodekey")
                {
                    e.Cancel = true;
                }

                // Library items carry their own Selectable flag; an item with Selectable false is
                // refused just like a header.
                if (!e.Cancel && e.TreeNode is ISidebarLibraryItem)
                {
                    e.Cancel = !((ISidebarLibraryItem)e.TreeNode).Selectable;
                }
            }

            // During BeforeActivate the tree's ActiveNode is still the node being left, which is
            // what the deselect checks inspect.
            UltraTreeNode currentActiveNode = sideBarTree.ActiveNode;
            // Deselect hooks run only when the change has not already been refused.
            if (!e.Cancel && currentActiveNode != null)
            {
                if (currentActiveNode.Key == "userprofilenodekey")
                {
                    // is activating userprofilenodekey canceled
                    var newEventArgs = new CancelEventArgs(false);
                    // Subscribers share one CancelEventArgs that starts at false; whatever Cancel
                    // holds after all of them ran decides whether the profile node stays active.
                    this.UserProfileDeselecting(this, newEventArgs);
                    e.Cancel = newEventArgs.Cancel;
                }
                else if (currentActiveNode.Key == "storenodekey")
                {
                    // is activating storenodekey canceled
                    var newEventArgs = new CancelEventArgs(false);
                    this.StoreDeselecting(this, newEventArgs);
                    e.Cancel = newEventArgs.Cancel;
                }
                else if (currentActiveNode.Parent != null && currentActiveNode.Parent.Key == "devicesnodekey" && currentActiveNode.Tag != null)
                {
                    // is deselecting device tree items allow ?
                    this.DeviceDeselecting(this, EventArgs.Empty);
                }
            }

            // Set on every activation attempt, refused ones included, so the next MouseDown on a
            // node skips the rename timer.
            this.preventRename = true;
		}

		/// <summary>
		/// After a node is selected
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
        private void sideBarTree_AfterActivate(object sender, NodeEventArgs e)
        {
            // Any activation closes the one-shot callback window opened by
            // NotifyWhenActiveNodeClicked.
            this.saveActiveNode = null;

			if (e.TreeNode == null)
				return;

			// Dispatch takes the first match: user profile, then library items, then children of
			// the devices node, then the fixed keys; any other node raises nothing.
			if (e.TreeNode.Key == "userprofilenodekey")
            {
                // The main form loads the profile sidebar before UserProfileSelected subscribers
                // are told.
                mainFormView.LoadUserProfileSideBar();
                this.UserProfileSelected(sender, e);
            }
			else if (e.TreeNode is ISidebarLibraryItem)
			{
                ISidebarLibraryItem treeNode = (ISidebarLibraryItem)e.TreeNode;
                var libraryItemEvent = new LibraryItemEventArgs(treeNode);

                e.TreeNode.DataKey = null;
				this.SidebarLibraryItemSelected(EventArgs.Empty, libraryItemEvent);
			}
			else if (e.TreeNode.Parent == sideBarTree.Nodes["devicesnodekey"])
			{
                // Children of the devices node include the getting-started node, which
                // InitializeComponent gives no Tag; a null Tag casts to a null device, while a Tag
                // that is not an IDevice makes this cast throw.
                this.DeviceSelected(sender, new DeviceEventArgs((IDevice)e.TreeNode.Tag));
			}
            else if (e.TreeNode.Key == "searchnodekey")
            {
                // These simple selection events pass null event args.
                this.SearchSelected(sender, null);
            }
            else if (e.TreeNode.Key == "storenodekey")
            {
                this.StoreSelected(sender, null);
            }
            else if (e.TreeNode.Key == "playlistsetupnodekey")
            {
                this.PlaylistSetupSelected(sender, null);
            }
            else if (e.TreeNode.Key == "appsnodekey")
            {
                this.AppsSelected(sender, null);
            }
		}

		#endregion // NodeActivation
		
		#region NodeCollapse

        /// <summary>
		/// Before a node is collapsed
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
        private void sideBarTree_BeforeCollapse(object sender, CancelableNodeEventArgs e)
        {
            // The root, library and devices groups can never be collapsed; the playlists header
            // can, through the mouse handlers.
            if (e.TreeNode.Key == "lanvironodekey" || e.TreeNode.Key == "librarynodekey" || e.TreeNode.Key == "devicesnodekey")
                e.Cancel = true;
        }

		#endregion // NodeCollapse

		#region Mouse Events

        /// <summary>
        /// A double-click cancels any pending rename and toggles the playlists header when it lands
        /// right of x = 18; e.X is relative to the tree.
        /// </summary>
        private void sideBarTree_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            var nodeAtPoint = sideBarTree.GetNodeFromPoint(e.Location);

            if (nodeAtPoint == null) return;

            // The first press of a double-click may have started the rename timer, so stopping it
            // here keeps a double-click from turning into a rename.
            StopTimer();

            if (nodeAtPoint.Key == "playlistsnodekey")
            {
                if (e.X > 18)
                {
                    CollapseExpandNode(nodeAtPoint);
                }
            }
        }

        /// <summary>
        /// Disposes and clears the rename timer; does nothing when none is pending.
        /// </summary>
        private void StopTimer()
        {
            if (timer != null)
            {
                timer.Dispose();
                timer = null;
            }
        }

        /// <summary>
        /// Toggles the playlists header when a button is released within its leftmost 16 pixels,
        /// e.g. a release at x = 10.
        /// </summary>
        private void sideBarTree_MouseUp(object sender, MouseEventArgs e)
        {
            var nodeAtPoint = sideBarTree.GetNodeFromPoint(e.Location);

            if (nodeAtPoint == null) return;

            if (nodeAtPoint.Key == "playlistsnodekey")
            {
                if (e.X < 16)
                {
                    CollapseExpandNode(nodeAtPoint);
                }
            }
        }

        /// <summary>
        /// Timer callback, first called on a thread-pool thread; it re-posts itself to the UI
        /// thread with BeginInvoke and returns, so the second, UI-thread call does the work.
        /// </summary>
        private void OnTimerElapsed(object state)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new TimerCallback(this.OnTimerElapsed), new object[] { state });
                return;
            }

            // The timer is one-shot, so it is disposed as soon as it fires.
            StopTimer();

            // The state is the playlist node that was pressed; editing begins only if that node is
            // not already in edit mode.
            if (state != null && state is UltraTreeNode)
            {
                UltraTreeNode node = (UltraTreeNode)state;
                if (!node.IsEditing)
                {
                    node.BeginEdit();
                }
            }
        }

        /// <summary>
        /// Flips Expanded; BeforeCollapse still refuses collapsing the root, library and devices
        /// groups.
        /// </summary>
        private static void CollapseExpandNode(UltraTreeNode node)
        {
            node.Expanded = !node.Expanded;
        }

        /// <summary>
        /// The tree's ContextMenuStrip is cleared first, so a node without its own menu shows none
        /// and an earlier menu never carries over to it.
        /// </summary>
        private void sideBarTree_MouseDown(object sender, MouseEventArgs e)
        {
            sideBarTree.ContextMenuStrip = null;

            var nodeAtPoint = sideBarTree.GetNodeFromPoint(e.X, e.Y);

            // Presses on empty space return before the flag reset at the end, so preventRename
            // stays set until a press lands on a node.
            if (nodeAtPoint == null) return;

            switch (e.Button)
            {
                case MouseButtons.Left:
                    // Fires the registered callback only when the press hits the node that was
                    // active at registration and no activation has happened since; clearing the
                    // node afterwards makes it fire once.
                    if (nodeAtPoint == saveActiveNode)
                    {
                        this.activeNodeClicked();
                        this.saveActiveNode = null;
                    }
                    break;
                
                case MouseButtons.Right:
                    // The library header and its direct children get the library menu, except the
                    // subscriptions node, which falls through to its own menu below.
                    if (nodeAtPoint.Key != "librarysubscriptionsnodekey")
                    {
                        if (nodeAtPoint.Key == "librarynodekey" || (nodeAtPoint.Parent != null && nodeAtPoint.Parent.Key == "librarynodekey"))
                        {
                            this.ShowLibraryNodeContextMenu();
                            break;
                        }
                    }

                    // Playlist children must be library items to get the item menu, because its
                    // entries carry the item in their Tag.
                    if (nodeAtPoint.Key == "playlistsnodekey")
                    {
                        ShowPlaylistNodeContextMenu();
                    }
                    else if (nodeAtPoint.Parent != null && nodeAtPoint.Parent.Key == "playlistsnodekey" && nodeAtPoint is ISidebarLibraryItem)
                    {
                        ShowPlaylistItemNodeContextMenu((ISidebarLibraryItem)nodeAtPoint);
                    }
                    else if (nodeAtPoint.Key == "librarysubscriptionsnodekey")
                    {
                        ShowSubscriptionsNodeContextMenu();
                    }
                    else if (nodeAtPoint.Key == "devicesnodekey")
                    {
                        // The devices header always gets its menu, unlike single devices below.
                        ShowDevicesNodeContextMenu(nodeAtPoint);
                    }
                    else if (nodeAtPoint.Parent != null && nodeAtPoint.Parent.Key == "devicesnodekey")
                    {
                        // Device children get a menu only when ShowDeviceNodeContextMenu finds an
                        // authenticated device; otherwise ContextMenuStrip stays null.
                        ShowDeviceNodeContextMenu(nodeAtPoint);
                    }
                    break;
            }

            // A left press on a playlist item other than the setup node starts the rename timer
            // unless BeforeActivate ran since the last press; e.g. pressing an already active
            // playlist once begins editing it after renameDelay unless a double-click or drag
            // stops the timer first.
            if (!preventRename && e.Button == MouseButtons.Left && nodeAtPoint != null && nodeAtPoint.Parent != null && nodeAtPoint.Parent.Key == "playlistsnodekey" && nodeAtPoint.Key != "playlistsetupnodekey")
            {
                timer = new System.Threading.Timer(OnTimerElapsed, nodeAtPoint, renameDelay, Timeout.Infinite);
            }

            // Reset on each press that hits a node, so the flag only affects the first such press
            // after an activation.
            preventRename = false;
        }

        /// <summary>
        /// Rebuilds the shared menu with the import and podcast search entries; the loop detaches
        /// the library click handler from the old items before Clear.
        /// </summary>
        private void ShowSubscriptionsNodeContextMenu()
        {
            for (int i = 0; i < sidebarContextMenu.Items.Count; i++)
            {
                sidebarContextMenu.Items[i].Click -= OnLibraryContextMenuClick;
            }

            sidebarContextMenu.Items.Clear();

            var refreshSubscriptionItems =
                CommonControlsFunctions.CreateMenuItem(Properties.Resources.ImportGRMenuCaption, null, OnImportFromGRContextMenuClick);

            sidebarContextMenu.Items.Add(refreshSubscriptionItems);
            sidebarContextMenu.Items.Add(CommonControlsFunctions.CreateMenuItem(Properties.Resources.SearchAny, null, OnSearchPodcastsContextMenuClick));

            sideBarTree.ContextMenuStrip = sidebarContextMenu;
        }

        /// <summary>
        /// Rebuilds the shared menu with the three library actions, which OnLibraryContextMenuClick
        /// tells apart by comparing each item's Name with these same resource strings.
        /// </summary>
        private void ShowLibraryNodeContextMenu()
        {
            for (int i = 0; i < sidebarContextMenu.Items.Count; i++)
            {
                sidebarContextMenu.Items[i].Click -= OnLibraryContextMenuClick;
            }

            sidebarContextMenu.Items.Clear();

            var addFiles =
                CommonControlsFunctions.CreateMenuItem(Properties.Resources.AddFilesToLibrary, null, OnLibraryContextMenuClick);

            sidebarContextMenu.Items.Add(addFiles);

            var addFolder =
                CommonControlsFunctions.CreateMenuItem(Properties.Resources.AddFolderToLibrary, null, OnLibraryContextMenuClick);

            sidebarContextMenu.Items.Add(addFolder);

            var scanForMissingMedia =
                CommonControlsFunctions.CreateMenuItem(Properties.Resources.ScanForMissingMedia, null, OnLibraryContextMenuClick);

            sidebarContextMenu.Items.Add(scanForMissingMedia);
            
            sideBarTree.ContextMenuStrip = sidebarContextMenu;
        }

        /// <summary>
        /// Menu for the playlists header: New Playlist always, the two refresh entries only when
        /// the library's LoadingState is at or past LoadingDone.
        /// </summary>
        private void ShowPlaylistNodeContextMenu()
        {
            for (int i = 0; i < sidebarContextMenu.Items.Count; i++)
            {
            sidebarContextMenu.Items[i].Click -= OnPlaylistContextMenuClick;
            }

            sidebarContextMenu.Items.Clear();

            var newPLItem =
                CommonControlsFunctions.CreateMenuItem(Properties.Resources.NewPlaylistCaption, null, OnPlaylistContextMenuClick);

            sidebarContextMenu.Items.Add(newPLItem);

            LoadingState ls = DtModel.Instance.MediaLibrary.LoadingState;

            // The comparison relies on the order of LoadingState values, so states declared after
            // LoadingDone also enable the refresh entries.
            if (ls >= LoadingState.LoadingDone)
            {
                var refreshItunesPLItems =
                    CommonControlsFunctions.CreateMenuItem(Properties.Resources.RefreshITunesPlaylists, null, OnPlaylistContextMenuClick);

                sidebarContextMenu.Items.Add(refreshItunesPLItems);

                var refreshWMPPLItems =
                    CommonControlsFunctions.CreateMenuItem(Properties.Resources.RefreshWMPPlaylists, null, OnPlaylistContextMenuClick);

                sidebarContextMenu.Items.Add(refreshWMPPLItems);
            }

            sideBarTree.ContextMenuStrip = sidebarContextMenu;
        }

        /// <summary>
        /// Play, Rename and Delete carry the clicked item in their Tag for
        /// OnPlaylistItemContextMenuClick; New Playlist carries null and sits below a separator.
        /// </summary>
        private void ShowPlaylistItemNodeContextMenu(ISidebarLibraryItem nodeAtPoint)
        {
            for (int i = 0; i < sidebarContextMenu.Items.Count; i++)
            {
                sidebarContextMenu.Items[i].Click -= OnPlaylistItemContextMenuClick;
            }

            sidebarContextMenu.Items.Clear();

            sidebarContextMenu.Items.Add(CommonControlsFunctions.CreateMenuItem(Properties.Resources.PlayCaption, nodeAtPoint, OnPlaylistItemContextMenuClick));

            var renameItem =
                CommonControlsFunctions.CreateMenuItem(Properties.Resources.PlaylistRename, nodeAtPoint, OnPlaylistItemContextMenuClick);

            sidebarContextMenu.Items.Add(renameItem);

            var deleteItem =
                CommonControlsFunctions.CreateMenuItem(Properties.Resources.PlaylistDelete, nodeAtPoint, OnPlaylistItemContextMenuClick);

            sidebarContextMenu.Items.Add(deleteItem);

            var newPLItem =
                CommonControlsFunctions.CreateMenuItem(Properties.Resources.NewPlaylistCaption, null, OnPlaylistItemContextMenuClick);

            sidebarContextMenu.Items.Add(new ToolStripSeparator());

            sidebarContextMenu.Items.Add(newPLItem);

            sideBarTree.ContextMenuStrip = sidebarContextMenu;
        }

        /// <summary>
        /// Shows a single Logout entry only for a device whose media repository implements
        /// IAuthentication, requires authentication and is currently authenticated; in every other
        /// case the menu stays unassigned and nothing appears.
        /// </summary>
        private void ShowDeviceNodeContextMenu(SubObjectBase deviceNode)
        {
            IDevice curDevice = deviceNode.Tag as IDevice;
            IAuthentication authRepo;
            if (null != curDevice && (curDevice.MediaRepository is IAuthentication))
            {
                authRepo = (IAuthentication)curDevice.MediaRepository;

                if (authRepo.RequiresAuthentication && authRepo.IsAuthenticated)
                {
                    for (int i = 0; i < sidebarContextMenu.Items.Count; i++)
                    {
                        sidebarContextMenu.Items[i].Click -= OnDeviceContextMenuClick;
                    }

                    sidebarContextMenu.Items.Clear();

                    // The device is stored as the entry's Tag so the click handler can log it out.
                    var LogoutItem = CommonControlsFunctions.CreateMenuItem(Properties.Resources.WifiDeviceLogout, curDevice, OnDeviceContextMenuClick);

                    sidebarContextMenu.Items.Add(LogoutItem);

                    sideBarTree.ContextMenuStrip = sidebarContextMenu;
                }
            }
        }

        private void ShowDevicesNodeContextMenu(UltraTreeNode devicesNode)
        {
            for (int i = 0; i < sidebarContextMenu.Items.Count; i++)
            {
                sidebarContextMenu.Items[i].Click -= OnDevicesNodeContextMenuClick;
            }

            sidebarContextMenu.Items.Clear();

            // The ellipsis is appended to the caption, which is why OnDevicesNodeContextMenuClick
            // matches with StartsWith rather than equality.
            sidebarContextMenu.Items.Add(CommonControlsFunctions.CreateMenuItem(Properties.Resources.AirSyncAddAirSyncDevice + "...", null, OnDevicesNodeContextMenuClick));
            sidebarContextMenu.Items.Add(CommonControlsFunctions.CreateMenuItem("Refresh devices", null, OnDevicesNodeContextMenuClick));
            sideBarTree.ContextMenuStrip = sidebarContextMenu;
        }

        /// <summary>
        /// Handles every playlist item entry; the Tag cast gives null for New Playlist, which
        /// returns before the item is used.
        /// </summary>
        private void OnPlaylistItemContextMenuClick(object sender, EventArgs e)
        {

            ToolStripDropDownItem curItem = (ToolStripDropDownItem)sender;
            ISidebarLibraryItem sb = (ISidebarLibraryItem)curItem.Tag;

            if (curItem.Name == Properties.Resources.NewPlaylistCaption)
            {
                this.NewPlaylist(this, EventArgs.Empty);
                return;
            }

            SidebarPlayListItemAction action;

            if (curItem.Name == Properties.Resources.PlayCaption)
            {
                action = SidebarPlayListItemAction.Play;
            }
            else if (curItem.Name == Properties.Resources.PlaylistRename)
            {
                action = SidebarPlayListItemAction.Rename;
            }
            else if (curItem.Name == Properties.Resources.PlaylistDelete)
            {
                action = SidebarPlayListItemAction.Delete;
            }
            else
            {
                // Any item other than the four created in ShowPlaylistItemNodeContextMenu is
                // rejected.
                throw new InvalidOperationException("Unexpected contect menu item");
            }

            // Subscribers carry out the action; this view only reports which entry was chosen and
            // for which item.
            this.PlaylistItemContext(this, new PlaylistItemContextEventArgs(action, sb));
        }

		#endregion // Mouse Events
		
		#region Misc

        /// <summary>
        /// Label edits, including renames started by the timer, reach NodeEdited with the tree's
        /// own args, so anything a subscriber sets on them goes back to the tree.
        /// </summary>
        private void sideBarTree_ValidateLabelEdit(object sender, ValidateLabelEditEventArgs e)
        {
            this.NodeEdited(this, e);
        }

        /// <summary>
        /// Matches the clicked entry's Name against the library menu captions; an unknown entry
        /// throws InvalidOperationException.
        /// </summary>
        private void OnLibraryContextMenuClick(object sender, EventArgs e)
        {
            ToolStripDropDownItem curItem = (ToolStripDropDownItem)sender;

            if (curItem.Name == Properties.Resources.AddFilesToLibrary)
            {
                this.AddFilesToLibrary(this, EventArgs.Empty);
            }
            else if (curItem.Name == Properties.Resources.AddFolderToLibrary)
            {
                this.AddFolderToLibrary(this, EventArgs.Empty);
            }
            else if (curItem.Name == Properties.Resources.ScanForMissingMedia)
            {
                this.ScanForMissingMedia(this, EventArgs.Empty);
            }
            else
            {
                throw new InvalidOperationException("Unexpected context menu item");
            }
        }

        /// <summary>
        /// Logs the device out on the UI thread, then runs a device update command, taken from the
        /// Ninject kernel and given the device, on a thread-pool thread so the update does not hold
        /// up the UI.
        /// </summary>
        private static void OnDeviceContextMenuClick(object sender, EventArgs e)
        {
            ToolStripDropDownItem curItem = (ToolStripDropDownItem)sender;

            if (curItem.Name == Properties.Resources.WifiDeviceLogout)
            {
                IDevice curDevice = (IDevice)curItem.Tag;
                curDevice.DeAuthenticate();

                IDeviceUpdateCommand userProfileUpdateCommand = DTInject.Kernel.Get<IDeviceUpdateCommand>();
                userProfileUpdateCommand.Device = curDevice;
                ThreadPool.QueueUserWorkItem(new WaitCallback(delegate { userProfileUpdateCommand.Execute(); }));
            }
            else
            {
                throw new InvalidOperationException("Unexpected context menu item");
            }
        }

        /// <summary>
        /// Unknown entries are ignored here, unlike the other menu handlers, which throw.
        /// </summary>
        private void OnDevicesNodeContextMenuClick(object sender, EventArgs e)
        {
            ToolStripDropDownItem curItem = (ToolStripDropDownItem)sender;

            if (curItem.Name.StartsWith(Properties.Resources.AirSyncRefreshDevices))
            {
                this.RefreshDevices(this, EventArgs.Empty);
            }
            else if (curItem.Name.StartsWith(Properties.Resources.AirSyncAddAirSyncDevice))
            {
                this.ConnectDeviceManually(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raises ImportFromGR for the subscriptions menu entry.
        /// </summary>
        private void OnImportFromGRContextMenuClick(object sender, EventArgs e)
        {
            this.ImportFromGR(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raises SearchPodcasts for the subscriptions menu entry.
        /// </summary>
        private void OnSearchPodcastsContextMenuClick(object sender, EventArgs e)
        {
            this.SearchPodcasts(this, EventArgs.Empty);
        }

        /// <summary>
        /// Same Name matching as the library menu, for the playlists header entries; an unknown
        /// entry throws.
        /// </summary>
        private void OnPlaylistContextMenuClick(object sender, EventArgs e)
        {
            ToolStripDropDownItem curItem = (ToolStripDropDownItem)sender;

            if (curItem.Name == Properties.Resources.NewPlaylistCaption)
            {
                this.NewPlaylist(this, EventArgs.Empty);
            }
            else if (curItem.Name == Properties.Resources.RefreshITunesPlaylists)
            {
                this.RefreshITunesPlaylists(this, EventArgs.Empty);
            }
            else if (curItem.Name == Properties.Resources.RefreshWMPPlaylists)
            {
                this.RefreshWMPPlaylists(this, EventArgs.Empty);
            }
            else
            {
                throw new InvalidOperationException("Unexpected context menu item");
            }
        }

        /// <summary>
        /// Leaving any UI element hides a visible tooltip and disables the manager; this handler
        /// does not enable it again.
        /// </summary>
        private void sideBarTree_MouseLeaveElement(object sender, UIElementEventArgs e)
        {
            if (toolTipManager.Enabled)
            {
                toolTipManager.HideToolTip();
                toolTipManager.Enabled = false;
            }
        }

		#endregion // Misc

		#endregion // Event Handlers

		#region ISidebarLibraryView Members

		/// <summary>
		/// <see cref="ISidebarLibraryView.AddRange"/> 
		/// </summary>
        void ISidebarLibraryView.AddRange(string parentNodeKey, IEnumerable<ISidebarLibraryItem> items, bool allowEdit, bool expandParent)
        {
            // Library members forward unchanged to SidebarLibraryView.
            this.sidebarLibraryView.AddRange(parentNodeKey, items, allowEdit, expandParent);
        }

		/// <summary>
		/// <see cref="ISidebarLibraryView.RemovePlaylist"/> 
		/// </summary>
        void ISidebarLibraryView.RemovePlaylist(string parentNodeKey, IPlaylist playlistToRemove)
        {
            // The parentNodeKey argument is not passed on; the playlists node key is used in its
            // place.
            this.sidebarLibraryView.RemovePlaylist("playlistsnodekey", playlistToRemove);
        }

		/// <summary>
		/// <see cref="ISidebarLibraryView.EditPlaylist"/> 
		/// </summary>
        void ISidebarLibraryView.EditPlaylist(ISidebarLibraryItem playlistItem)
        {
            this.sidebarLibraryView.EditPlaylist(playlistItem);
        }

        /// <summary>
		/// <see cref="ISidebarLibraryView.UpdatePlaylist"/> 
		/// </summary>
        void ISidebarLibraryView.UpdatePlaylist(Solbenex.Repository.IPlaylist playlist)
        {
            this.sidebarLibraryView.UpdatePlaylist(playlist);
        }

		/// <summary>
		/// <see cref="ISidebarLibraryView.PlaylistEdited"/> 
		/// </summary>
        void ISidebarLibraryView.PlaylistEdited(ISidebarLibraryItem playlistItem)
        {
            this.sidebarLibraryView.PlaylistEdited(playlistItem);
        }

		/// <summary>
		/// <see cref="ISidebarLibraryView.RemovePodcast"/> 
		/// </summary>
        void ISidebarLibraryView.RemovePodcast(IPodcast podcast)
        {
            this.sidebarLibraryView.RemovePodcast(podcast);
        }
		
		#endregion // ISidebarLibraryView Members
		
		#region Drag and Drop

		/// <summary>
		/// Raised when dragging enters the sidebar
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void sideBarTree_DragEnter(object sender, DragEventArgs e)
        {
            // process the event
            var dragEventArgs = new SidebarDragEventArgs(e);
            // True when some handler set Handled; with no taker the drag shows no effect and any
            // hover highlight is removed.
            bool cancel = InvokeHandleableEventDelegates(this.DragEnterTree.GetInvocationList(), sender, dragEventArgs);
            if (!cancel)
            {
                e.Effect = DragDropEffects.None;
                this.ClearHoveredNode();
            }

            // explorer-like drag/drop support
            try
            {
                // The drop-target helper receives the effect and the drag count as description
                // text; a COMException from it is ignored so the drag carries on.
                DropTargetHelper.DragEnter(sideBarTree, e.Data, new Point(e.X, e.Y), e.Effect, dragEventArgs.DragCount.ToString(), String.Empty);
            }
            catch (COMException) { }
        }

		/// <summary>
		/// Raised when dragging over the sidebar
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void sideBarTree_DragOver(object sender, DragEventArgs e)
        {
            // process the event
            var dragEventArgs = new SidebarDragEventArgs(e);
            // Same claim rule as DragEnter, applied on every move over the tree during the drag.
            bool cancel = InvokeHandleableEventDelegates(this.DragOverTree.GetInvocationList(), sender, dragEventArgs);
            if (!cancel)
            {
                e.Effect = DragDropEffects.None;
                this.ClearHoveredNode();
            }

            // explorer-like drag/drop support
            e.Data.SetDropDescription(e.Effect, dragEventArgs.DragCount.ToString(), String.Empty);
            // Description and position are passed on after the effect is decided, so the helper
            // gets the final effect for this move.
            DropTargetHelper.DragOver(new Point(e.X, e.Y), e.Effect);
        }

		/// <summary>
		/// Raised when the mouse button is released while dragging an item over the sidebar
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void sideBarTree_DragDrop(object sender, DragEventArgs e)
        {
            // process the event
            InvokeHandleableEventDelegates(this.DragDropTree.GetInvocationList(), sender, new SidebarDragEventArgs(e));

            // explorer-like drag/drop support
            e.Effect = DragDropEffects.None;
            // After the handlers have processed the drop, the effect is reset to None and the
            // highlight cleared before the helper is told the drop ended.
            this.ClearHoveredNode();
            DropTargetHelper.Drop(e.Data, new Point(e.X, e.Y), DragDropEffects.None);
        }

		/// <summary>
		/// Raised when dragging leaves the sidebar
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void sideBarTree_DragLeave(object sender, EventArgs e)
        {
            // process the event
            bool cancel = InvokeHandleableEventDelegates(this.DragLeaveTree.GetInvocationList(), sender, new SidebarEventArgs());
            // Leaving the tree clears the highlight unless a handler claimed the event.
            if (!cancel)
            {
                this.ClearHoveredNode();
            }

            // explorer-like drag/drop support
            DropTargetHelper.DragLeave(this);
        }

		/// <summary>
		/// Invoke all specified delegates until one of them sets the Handled property to true
		/// </summary>
		/// <param name="delegates">Delegates invoked in order. Should take the arguments (object sender, IHandleableEventArgs e)</param>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		/// <returns>Returns true if one of the delegates set the Handled property, false if it was never modified</returns>
        private static bool InvokeHandleableEventDelegates(IEnumerable<Delegate> delegates, object sender, IHandleableEventArgs e)
        {
            // Walks the invocation list in subscription order, the empty initial delegate first;
            // the first handler that sets Handled ends the walk and later ones are not called.
            // DynamicInvoke wraps a handler's exception in TargetInvocationException.
            foreach (var del in delegates)
            {
                del.DynamicInvoke(new object[] { sender, e });
                if (e.Handled)
                {
                    return true;
                }
            }

            // False means no handler claimed the event; the drag handlers then reset the effect to
            // None.
            return false;
        }

        #region ISidebarClipboard Members

		/// <summary>
		/// Get the hovered library node
		/// </summary>
		/// <param name="e"></param>
		/// <returns></returns>
        public UltraTreeNode HoveredLibraryNode(DragEventArgs e)
        {
            // DragEventArgs hold screen coordinates, so they are converted to tree client
            // coordinates before hit-testing.
            Point clientLocation = sideBarTree.PointToClient(new Point(e.X, e.Y));
            UltraTreeNode node = sideBarTree.GetNodeFromPoint(clientLocation);

            // make sure the target is somewhere we can paste

            // none
            if (node == null || node.Parent == null)
            {
                // Empty space and top-level group nodes are never drop targets.
                return null;
            }

            // playlist
            ISidebarLibraryItem item = node as ISidebarLibraryItem;
            // Nodes that are not library items fall through to null.
            if (item != null)
            {
                switch (item.NodeType)
                {
                    case (LibraryNodeType.Playlist):
                    case (LibraryNodeType.Subscriptions):
                        // Playlists and the subscriptions node accept the drop themselves.
                        return node;
                    case (LibraryNodeType.Music):
                    case (LibraryNodeType.Pictures):
                    case (LibraryNodeType.Videos):
                        // Persistent music, picture and video nodes redirect to the library
                        // header, so a drop on any of them targets the whole library; other
                        // categories of these types give null.
                        if (item.NodeCategory == LibraryNodeCategory.PersistentLibrary)
                            return sideBarTree.Nodes["librarynodekey"];
                        break;
                }
            }

            // not pasteable
            return null;
        }

		/// <summary>
		/// If the active node is not deactivated during the refresh things get screwed up
		/// </summary>
		public void ReSelectActiveNode()
		{
			// Clearing ActiveNode and then setting it again through SelectNode makes the tree
			// activate the same node anew, so AfterActivate raises its selection event again.
			UltraTreeNode selectedNode = sideBarTree.ActiveNode;
            if (selectedNode != null)
            {
                sideBarTree.ActiveNode = null;
                SelectNode(selectedNode);
            }
        }

		/// <summary>
		/// Selects the specified node in the sidebar, then refreshes the tree control
		/// </summary>
		/// <param name="node"></param>
		/// <remarks>This triggers the AfterActivate event</remarks>
        public void SelectNode(UltraTreeNode node)
        {
            // Focus comes first so GotFocus applies the strong active-node colors before the node
            // is activated.
            sideBarTree.Focus();
			sideBarTree.ActiveNode = node;
			// Reads ActiveNode back: if BeforeActivate refused the change, ActiveNode is still the
			// previous node, and that node is the one marked Selected.
			sideBarTree.ActiveNode.Selected = true;
        }

		/// <summary>
		/// Selects the specified node in the sidebar, then refreshes the tree control
		/// </summary>
		/// <param name="nodeKey"></param>
		/// <remarks>This triggers the AfterActivate event</remarks>
        public void SelectNode(string nodeKey)
        {
            // GetNodeByKey searches nested nodes too, as the constructor's lookup of child keys
            // such as appsnodekey shows.
            UltraTreeNode node = sideBarTree.GetNodeByKey(nodeKey);
            SelectNode(node);
        }

		/// <summary>
		/// Method to programatically select a node in the library subnodes
		/// </summary>
		/// <param name="nodeKey"></param>
        public bool SelectLibraryNode(string nodeKey)
        {
            return this.sidebarLibraryView.SelectLibraryNode(nodeKey);
        }

		/// <summary>
		/// Method to programatically select a playlist node in the playlist nodes
		/// </summary>
		/// <param name="playlistId"></param>
        public bool SelectPlaylistNode(string playlistId)
        {
            return this.sidebarLibraryView.SelectPlaylistNode(playlistId);
        }

        public void SelectPodcastNode(string playlistId)
        {
            this.sidebarLibraryView.SelectPodcastNode(playlistId);
        }

		/// <summary>
		/// Selects the apps node if it is visible
		/// </summary>
        public void SelectAppsNode()
        {
            // Does nothing when the ShowApps theme flag has hidden the apps node.
            UltraTreeNode appsNode = sideBarTree.GetNodeByKey("appsnodekey");
            if (appsNode != null && appsNode.Visible)
            {
                appsNode.Selected = true;
                sideBarTree.ActiveNode = appsNode;
            }
        }

		/// <summary>
		/// Sets appropriate highlighting to show a node is being hovered
		/// </summary>
		/// <param name="nodeAtPoint"></param>
		void ISidebarClipboard.HighlightHoveredNode(UltraTreeNode nodeAtPoint)
        {
            // A null node means nothing to highlight, so the current highlight is removed.
            if (nodeAtPoint != null)
            {
                SetHoveredNode(nodeAtPoint);
            }
            else
            {
                ClearHoveredNode();
            }
        }

        private void SetHoveredNode(UltraTreeNode nodeAtPoint)
        {
            // Repeated calls for the same node change nothing; moving to another node first
            // restores the previous one.
            if (lastDraggedOverNode != nodeAtPoint)
            {
                ClearHoveredNode();
                // Same blue as the focused active-node color, set on the node's own Override so
                // other nodes are untouched.
                nodeAtPoint.Override.NodeAppearance.BackColor = Color.FromArgb(130, 163, 220);
                lastDraggedOverNode = nodeAtPoint;
            }
        }

        public void ClearHoveredNode()
        {
            if (lastDraggedOverNode != null)
            {
                // Transparent lets the tree's own back color show through again.
                lastDraggedOverNode.Override.NodeAppearance.BackColor = Color.Transparent;
                lastDraggedOverNode = null;
            }
        }

		#endregion // ISidebarClipboard Members

		#endregion // Drag and Drop

		#region ISidebarDeviceView Members

		/// <summary>
		/// <see cref="ISidebarDeviceView.Add"/> 
		/// </summary>
        void ISidebarDeviceView.Add(IDevice device, ICollection<ISidebarLibraryItem> childItems, bool showDevice)
        {
            // Device members forward to SidebarDeviceView, which works on the device nodes under
            // the devices header.
            this.sidebarDeviceView.Add(device, childItems, showDevice);
        }

		/// <summary>
		/// <see cref="ISidebarDeviceView.SetChildren"/> 
		/// </summary>
        public void SetChildren(IDevice device, ICollection<ISidebarLibraryItem> childItems)
        {
            this.sidebarDeviceView.SetChildren(device, childItems);
        }

		/// <summary>
		/// <see cref="ISidebarDeviceView.Remove"/> 
		/// </summary>
        public void Remove(IDevice device)
        {
            this.sidebarDeviceView.Remove(device);
        }

		/// <summary>
		/// <see cref="ISidebarDeviceView.RemoveChildren"/> 
		/// </summary>
        public void RemoveChildren(IDevice device)
        {
            this.sidebarDeviceView.RemoveChildren(device);
        }

		/// <summary>
		/// <see cref="ISidebarDeviceView.UpdateDevice"/> 
		/// </summary>
        void ISidebarDeviceView.UpdateDevice(IDevice device)
        {
            this.sidebarDeviceView.UpdateDevice(device);
        }

		/// <summary>
		/// <see cref="ISidebarDeviceView.HighlightFirstDevice"/> 
		/// </summary>
        void ISidebarDeviceView.HighlightFirstDevice()
        {
            this.sidebarDeviceView.HighlightFirstDevice();
        }

		/// <summary>
		/// <see cref="ISidebarDeviceView.Reset"/> 
		/// </summary>
        void ISidebarDeviceView.Reset()
        {
            this.sidebarDeviceView.Reset();
        }

		/// <summary>
		/// <see cref="ISidebarDeviceView.HoveredDeviceNode"/> 
		/// </summary>
        UltraTreeNode ISidebarDeviceView.HoveredDeviceNode(DragEventArgs e)
        {
            return sidebarDeviceView.HoveredDeviceNode(e);
        }

		/// <summary>
		/// <see cref="ISidebarDeviceView.IsGettingStartedSelected"/>
		/// </summary>
        bool ISidebarDeviceView.IsGettingStartedSelected
        {
            get
            {
                return sidebarDeviceView.IsGettingStartedSelected;
            }
        }

		/// <summary>
		/// <see cref="ISidebarDeviceView.SelectDevice"/>
		/// </summary>
		void ISidebarDeviceView.SelectDevice(IDevice device)
        {
            sidebarDeviceView.SelectDevice(device);
        }

		/// <summary>
		/// <see cref="ISidebarDeviceView.SelectDeviceMusicNode"/>
		/// </summary>
		void ISidebarDeviceView.SelectDeviceMusicNode(IDevice device)
        {
            sidebarDeviceView.SelectDeviceMusicNode(device);
        }

		#endregion // ISidebarDeviceView Members

		#region ISidebarLibraryView Members

		/// <summary>
		/// Raised when one of the following keys hold down: delete, F2, F5
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void sideBarTree_KeyDown(object sender, KeyEventArgs e)
        {
            // make sure the active node is an item in the sidebar's library
            var ultraTreeNode = this.sideBarTree.ActiveNode;
            // Only library items not being edited are forwarded, so Delete or F2 typed during a
            // rename stays with the editor.
            var activeLibraryNode = ultraTreeNode as ISidebarLibraryItem;
            if (activeLibraryNode != null && !ultraTreeNode.IsEditing)
            {
                // send it to the event
                this.SidebarLibraryKeyDown(sender, new SidebarLibraryKeyEventArgs(activeLibraryNode, e));
            }
        }

		#endregion // ISidebarLibraryView Members
		
		#region Misc

		/// <summary>
		/// Raised when drag operation is about to start on the active node
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
        private void sideBarTree_SelectionDragStart(object sender, EventArgs e)
        {
            // A drag start stops a pending rename so the dragged playlist does not enter edit mode
            // afterwards.
            StopTimer();

            // dragging starting on active node
            if (sideBarTree.ActiveNode == null)
                return;

            UltraTreeNode curTreeNode = this.sideBarTree.ActiveNode;
            // Only direct children of the playlists header can be dragged, and only when their
            // Data is an IPlaylist.
            if (curTreeNode.Parent == null || curTreeNode.Parent.Key != "playlistsnodekey")
                return;

            // is drag starting on an active playlist node (not an item)?
            ISidebarLibraryItem curNode = curTreeNode as ISidebarLibraryItem;
            if (curNode == null || !(curNode.Data is IPlaylist))
                return;

            // add custom cursor for drag operation
			Image follwingImage;
			// The resource image is disposed after resizing; only the 80x80 copy is used as the
			// drag image.
			using(Image folderImage = Properties.Resources.ClosedFolder)
			{
				follwingImage = CommonFunctions.ResizeImage(folderImage, new Size(80, 80), true);
			}
			// The playlist's media items go through the clipboard service, and the text it returns
			// becomes the drag payload.
			string customData = DTInject.Kernel.Get<IDTClipboard>().CopyMediaItems(((IPlaylist)curNode.Data));
			// The drag is offered as a copy carrying that text, with the resized image passed to
			// the drag helper.
			DragSourceHelper.DoDragDrop(sideBarTree, follwingImage, new Point(), DragDropEffects.Copy, new KeyValuePair<string, object>(DataFormats.Text, customData));
        }

        private void sideBarTree_LostFocus(object sender, EventArgs e)
        {
            // Without focus the active node switches to a muted gradient; GotFocus restores the
            // blue gradient set in InitializeComponent.
            sideBarTree.Override.ActiveNodeAppearance.BackColor = Color.FromArgb(182, 190, 216);
            sideBarTree.Override.ActiveNodeAppearance.BackColor2 = Color.FromArgb(136, 149, 184);
        }

        private void sideBarTree_GotFocus(object sender, EventArgs e)
        {
            sideBarTree.Override.ActiveNodeAppearance.BackColor = Color.FromArgb(130, 163, 220);
			sideBarTree.Override.ActiveNodeAppearance.BackColor2 = Color.FromArgb(67, 104, 184);
        }

		#endregion // Misc

        #region Component Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Releases the tooltip manager and context menu, which InitializeComponent created
            // inside components.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the fixed tree: a root with apps, search, store and user-profile children; the
        /// library header; devices with its getting-started child; and a playlists header that
        /// starts hidden, with a hidden setup child. It also sets the blue active-node gradient,
        /// extended selection with drag, and the event wiring every handler above relies on.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            Infragistics.Win.Appearance appearance8 = new Infragistics.Win.Appearance();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Sidebar));
            Infragistics.Win.UltraWinTree.Override _override1 = new Infragistics.Win.UltraWinTree.Override();
            Infragistics.Win.UltraWinTree.UltraTreeNode ultraTreeNode1 = new Infragistics.Win.UltraWinTree.UltraTreeNode();
            Infragistics.Win.UltraWinTree.UltraTreeNode ultraTreeNode2 = new Infragistics.Win.UltraWinTree.UltraTreeNode();
            Infragistics.Win.UltraWinTree.UltraTreeNode ultraTreeNode3 = new Infragistics.Win.UltraWinTree.UltraTreeNode();
            Infragistics.Win.UltraWinTree.UltraTreeNode ultraTreeNode4 = new Infragistics.Win.UltraWinTree.UltraTreeNode();
            Infragistics.Win.UltraWinTree.UltraTreeNode ultraTreeNode5 = new Infragistics.Win.UltraWinTree.UltraTreeNode();
            Infragistics.Win.UltraWinTree.Override _override2 = new Infragistics.Win.UltraWinTree.Override();
            Infragistics.Win.Appearance appearance9 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinTree.UltraTreeNode ultraTreeNode6 = new Infragistics.Win.UltraWinTree.UltraTreeNode();
            Infragistics.Win.UltraWinTree.Override _override3 = new Infragistics.Win.UltraWinTree.Override();
            Infragistics.Win.Appearance appearance10 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinTree.UltraTreeNode ultraTreeNode7 = new Infragistics.Win.UltraWinTree.UltraTreeNode();
            Infragistics.Win.UltraWinTree.UltraTreeNode ultraTreeNode8 = new Infragistics.Win.UltraWinTree.UltraTreeNode();
            Infragistics.Win.UltraWinTree.Override _override4 = new Infragistics.Win.UltraWinTree.Override();
            Infragistics.Win.Appearance appearance11 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance12 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinTree.UltraTreeNode ultraTreeNode9 = new Infragistics.Win.UltraWinTree.UltraTreeNode();
            Infragistics.Win.UltraWinTree.UltraTreeNode ultraTreeNode10 = new Infragistics.Win.UltraWinTree.UltraTreeNode();
            Infragistics.Win.UltraWinTree.Override _override5 = new Infragistics.Win.UltraWinTree.Override();
            Infragistics.Win.Appearance appearance13 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinTree.Override _override6 = new Infragistics.Win.UltraWinTree.Override();
            Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
            this.sideBarTree = new Infragistics.Win.UltraWinTree.UltraTree();
            this.toolTipManager = new Infragistics.Win.UltraWinToolTip.UltraToolTipManager(this.components);
            this.sidebarContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.sideBarTree)).BeginInit();
            this.SuspendLayout();
            // 
            // sideBarTree
            // 
            this.sideBarTree.AllowDrop = true;
            appearance8.BackColor = System.Drawing.Color.FromArgb(224, 227, 234);
            resources.ApplyResources(appearance8.FontData, "appearance8.FontData");
            resources.ApplyResources(appearance8, "appearance8");
            appearance8.ForceApplyResources = "FontData|";
            this.sideBarTree.Appearance = appearance8;
            this.sideBarTree.BorderStyle = Infragistics.Win.UIElementBorderStyle.None;
            resources.ApplyResources(this.sideBarTree, "sideBarTree");
            this.sideBarTree.DrawsFocusRect = Infragistics.Win.DefaultableBoolean.False;
            this.sideBarTree.ExpansionIndicatorPadding = 2;
            this.sideBarTree.ExpansionIndicatorSize = new System.Drawing.Size(18, 18);
            this.sideBarTree.FullRowSelect = true;
            this.sideBarTree.HideExpansionIndicators = Infragistics.Win.UltraWinTree.HideExpansionIndicators.Never;
            this.sideBarTree.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.sideBarTree.Name = "sideBarTree";
            this.sideBarTree.NodeConnectorColor = System.Drawing.Color.Transparent;
            _override1.NodeSpacingBefore = 10;
            this.sideBarTree.NodeLevelOverrides.Add(_override1);
            ultraTreeNode1.Key = "lanvironodekey";
            ultraTreeNode2.Key = "appsnodekey";
            ultraTreeNode2.LeftImages.Add(resources.GetObject("ultraTreeNode2.LeftImages"));
            resources.ApplyResources(ultraTreeNode2, "ultraTreeNode2");
            ultraTreeNode3.Key = "searchnodekey";
            ultraTreeNode3.LeftImages.Add(resources.GetObject("ultraTreeNode3.LeftImages"));
            resources.ApplyResources(ultraTreeNode3, "ultraTreeNode3");
            ultraTreeNode4.Key = "storenodekey";
            ultraTreeNode4.LeftImages.Add(resources.GetObject("ultraTreeNode4.LeftImages"));
            resources.ApplyResources(ultraTreeNode4, "ultraTreeNode4");
            ultraTreeNode5.Key = "userprofilenodekey";
            ultraTreeNode5.LeftImages.Add(resources.GetObject("ultraTreeNode5.LeftImages"));
            resources.ApplyResources(ultraTreeNode5, "ultraTreeNode5");
            ultraTreeNode1.Nodes.AddRange(new Infragistics.Win.UltraWinTree.UltraTreeNode[] {
            ultraTreeNode2,
            ultraTreeNode3,
            ultraTreeNode4,
            ultraTreeNode5});
            resources.ApplyResources(appearance9.FontData, "appearance9.FontData");
            appearance9.ForeColor = System.Drawing.Color.FromArgb(142, 147, 159);
            appearance9.Image = resources.GetObject("appearance9.Image");
            resources.ApplyResources(appearance9, "appearance9");
            appearance9.ForceApplyResources = "FontData|";
            _override2.NodeAppearance = appearance9;
            _override2.NodeSpacingBefore = 10;
            ultraTreeNode1.Override = _override2;
            ultraTreeNode1.RightImagesAlignment = Infragistics.Win.VAlign.Top;
            resources.ApplyResources(ultraTreeNode1, "ultraTreeNode1");
            ultraTreeNode6.Key = "librarynodekey";
            resources.ApplyResources(appearance10.FontData, "appearance10.FontData");
            appearance10.ForeColor = System.Drawing.Color.FromArgb(141, 147, 160);
            appearance10.Image = resources.GetObject("appearance10.Image");
            resources.ApplyResources(appearance10, "appearance10");
            appearance10.ForceApplyResources = "FontData|";
            _override3.NodeAppearance = appearance10;
            ultraTreeNode6.Override = _override3;
            resources.ApplyResources(ultraTreeNode6, "ultraTreeNode6");
            ultraTreeNode7.Key = "playlistsnodekey";
            ultraTreeNode8.Key = "playlistsetupnodekey";
            ultraTreeNode8.LeftImages.Add(resources.GetObject("ultraTreeNode8.LeftImages"));
            resources.ApplyResources(ultraTreeNode8, "ultraTreeNode8");
            ultraTreeNode8.Visible = false;
            ultraTreeNode7.Nodes.AddRange(new Infragistics.Win.UltraWinTree.UltraTreeNode[] {
            ultraTreeNode8});
            appearance11.Image = resources.GetObject("appearance11.Image");
            resources.ApplyResources(appearance11.FontData, "appearance11.FontData");
            resources.ApplyResources(appearance11, "appearance11");
            appearance11.ForceApplyResources = "FontData|";
            _override4.ExpandedNodeAppearance = appearance11;
            resources.ApplyResources(appearance12.FontData, "appearance12.FontData");
            appearance12.ForeColor = System.Drawing.Color.FromArgb(141, 147, 160);
            appearance12.Image = resources.GetObject("appearance12.Image");
            resources.ApplyResources(appearance12, "appearance12");
            appearance12.ForceApplyResources = "FontData|";
            _override4.NodeAppearance = appearance12;
            ultraTreeNode7.Override = _override4;
            ultraTreeNode7.Tag = "playlists";
            resources.ApplyResources(ultraTreeNode7, "ultraTreeNode7");
            ultraTreeNode7.Visible = false;
            ultraTreeNode9.Key = "devicesnodekey";
            ultraTreeNode10.Key = "gettingstarteddevicesnodekey";
            ultraTreeNode10.LeftImages.Add(resources.GetObject("ultraTreeNode10.LeftImages"));
            resources.ApplyResources(ultraTreeNode10, "ultraTreeNode10");
            ultraTreeNode9.Nodes.AddRange(new Infragistics.Win.UltraWinTree.UltraTreeNode[] {
            ultraTreeNode10});
            resources.ApplyResources(appearance13.FontData, "appearance13.FontData");
            appearance13.ForeColor = System.Drawing.Color.FromArgb(142, 147, 159);
            appearance13.Image = resources.GetObject("appearance13.Image");
            resources.ApplyResources(appearance13, "appearance13");
            appearance13.ForceApplyResources = "FontData|";
            _override5.NodeAppearance = appearance13;
            ultraTreeNode9.Override = _override5;
            resources.ApplyResources(ultraTreeNode9, "ultraTreeNode9");
            this.sideBarTree.Nodes.AddRange(new Infragistics.Win.UltraWinTree.UltraTreeNode[] {
            ultraTreeNode1,
            ultraTreeNode6,
            ultraTreeNode9,
            ultraTreeNode7});
            _override6.HotTracking = Infragistics.Win.DefaultableBoolean.False;
            _override6.SelectionType = Infragistics.Win.UltraWinTree.SelectType.ExtendedAutoDrag;
            _override6.ActiveNodeAppearance = new Infragistics.Win.Appearance();
            _override6.ActiveNodeAppearance.ForeColor = System.Drawing.Color.White;
            _override6.ActiveNodeAppearance.BackColor = System.Drawing.Color.FromArgb(130, 163, 220);
            _override6.ActiveNodeAppearance.BackColor2 = System.Drawing.Color.FromArgb(67, 104, 184);
            _override6.ActiveNodeAppearance.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
            this.sideBarTree.Override = _override6;
            this.sideBarTree.Scrollable = Infragistics.Win.UltraWinTree.Scrollbar.ShowIfNeeded;
            this.sideBarTree.ShowLines = false;
            this.sideBarTree.ShowRootLines = false;
            this.sideBarTree.TabStop = false;
            this.sideBarTree.UseFlatMode = Infragistics.Win.DefaultableBoolean.True;
            this.sideBarTree.SelectionDragStart += new System.EventHandler(this.sideBarTree_SelectionDragStart);
            this.sideBarTree.DragLeave += new System.EventHandler(this.sideBarTree_DragLeave);
            this.sideBarTree.ValidateLabelEdit += new Infragistics.Win.UltraWinTree.ValidateLabelEditEventHandler(this.sideBarTree_ValidateLabelEdit);
            this.sideBarTree.DragEnter += new System.Windows.Forms.DragEventHandler(this.sideBarTree_DragEnter);
            this.sideBarTree.MouseDown += new System.Windows.Forms.MouseEventHandler(this.sideBarTree_MouseDown);
            this.sideBarTree.BeforeCollapse += new Infragistics.Win.UltraWinTree.BeforeNodeChangedEventHandler(this.sideBarTree_BeforeCollapse);
            this.sideBarTree.KeyDown += new System.Windows.Forms.KeyEventHandler(this.sideBarTree_KeyDown);
            this.sideBarTree.MouseUp += new System.Windows.Forms.MouseEventHandler(this.sideBarTree_MouseUp);
            this.sideBarTree.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.sideBarTree_MouseDoubleClick);
            this.sideBarTree.MouseLeaveElement += new Infragistics.Win.UIElementEventHandler(this.sideBarTree_MouseLeaveElement);
            this.sideBarTree.DragOver += new System.Windows.Forms.DragEventHandler(this.sideBarTree_DragOver);
            this.sideBarTree.DragDrop += new System.Windows.Forms.DragEventHandler(this.sideBarTree_DragDrop);
            this.sideBarTree.BeforeActivate += new Infragistics.Win.UltraWinTree.BeforeNodeChangedEventHandler(this.sideBarTree_BeforeActivate);
            this.sideBarTree.AfterActivate += new Infragistics.Win.UltraWinTree.AfterNodeChangedEventHandler(this.sideBarTree_AfterActivate);
            this.sideBarTree.GotFocus += new System.EventHandler(this.sideBarTree_GotFocus);
            this.sideBarTree.LostFocus += new System.EventHandler(this.sideBarTree_LostFocus);
            // 
            // toolTipManager
            // 
            this.toolTipManager.ContainingControl = this;
            this.toolTipManager.InitialDelay = 700;
            resources.ApplyResources(appearance2, "appearance2");
            resources.ApplyResources(appearance2.FontData, "appearance2.FontData");
            appearance2.ForceApplyResources = "FontData|";
            this.toolTipManager.ToolTipTitleAppearance = appearance2;
            this.toolTipManager.UseAppStyling = false;
            // 
            // sidebarContextMenu
            // 
            this.sidebarContextMenu.Name = "ctmsFriends";
            resources.ApplyResources(this.sidebarContextMenu, "sidebarContextMenu");
            // 
            // Sidebar
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.sideBarTree);
            resources.ApplyResources(this, "$this");
            this.Name = "Sidebar";
            ((System.ComponentModel.ISupportInitialize)(this.sideBarTree)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
