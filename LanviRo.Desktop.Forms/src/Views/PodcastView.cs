/*
 * A Windows Forms control that shows either a grid of subscription tiles or one podcast's
 * episodes, with the episodes in a thumbnail viewer or a detail list. Public methods that move to
 * the UI thread through BeginInvoke fill the view by clearing both child controls, switching the
 * mode in SetPodcastViewMode, adding media through AddMediaList and then setting the warnings in
 * UpdateNoMediaWarning. Two fields, podcastViewMode and listViewMode, decide through
 * IsEpisodeListShowing which child is visible and which one supplies SelectedMedia. EnableControls
 * recomputes the footer buttons from that selection, downloadEnabled and unsubscribeInProgress
 * whenever one of them changes. User actions in the children and the buttons are passed on as the
 * view's own events, filtered by mode.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using LanviRo.Desktop.Classes;
using LanviRo.Desktop.Controls;
using LanviRo.Desktop.Interfaces;
using Solbenex.Repository;
using LanviRo.Model.Interfaces;
using LanviRo.Desktop.Forms.Properties;

namespace LanviRo.Desktop.Views
{
    /// <summary>
    /// Says whether the view shows subscription tiles or one podcast's episodes.
    /// </summary>
    enum PodcastViewMode
    {
        /// <summary>
        /// The default enum value, so podcastViewMode starts here before any mode is applied.
        /// </summary>
        ShowAllSubscriptions,
        ShowOnePodcast,
    }

    /// <summary>
    /// Shows either all subscriptions as tiles or one podcast's episodes as thumbnails or a list.
    /// Public members that may be called from worker threads re-post themselves through
    /// BeginInvoke.
    /// </summary>
    internal sealed class PodcastView : UserControl, IPodcastView
    {
        /// <summary>
        /// The loading argument decides whether an empty view shows the loading message instead of
        /// the empty warning until LoadingDone is called. The order matters: child controls must
        /// exist before handlers are attached and before the designer's renderer is captured.
        /// </summary>
        public PodcastView(bool loading)
        {
            // Stored first because UpdateNoMediaWarning reads it on the first fill of the view.
            this.loading = loading;
            
            // Double buffering and user painting reduce flicker while tiles redraw.
            DoubleBuffered = true;
            SetStyle(ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer, true);   
            UpdateStyles();

            InitializeComponent();
            this.thumbnailViewer.Padding = new System.Windows.Forms.Padding( 0, 0, 0, 0 );
            this.thumbnailViewer.SetColumnLayout(ViewSettings.NameColumnInfos(),
                                                 ViewSettings.NameColumn);
            // Selection changes from both children go to handlers that recompute the buttons
            // before passing SelectionChanged on.
            this.thumbnailViewer.ListViewItemSelectionChanged +=
                thumbnailViewer_ListViewItemSelectionChanged;
            // Both children share one context-menu handler, which drops the request while an
            // unsubscribe is running.
            this.thumbnailViewer.ContextMenuOpening += OnContextMenuOpening;
            this.thumbnailViewer.ItemButtonClick += thumbnailViewer_ItemButtonClick;
            this.thumbnailViewer.ViewMedia += thumbnailViewer_ViewMedia;
            this.thumbnailViewer.DoubleClickMedia += thumbnailViewer_DoubleClickMedia;
            // Drags from either child go through OnItemDragMedia, which passes them on only in
            // one-podcast mode.
            this.thumbnailViewer.ItemDragMedia += OnItemDragMedia;

            this.episodeListControl.PlayEpisode +=
                episodeListControl_PlayEpisode;
            this.episodeListControl.SelectionChanged +=
                episodeListControl_SelectionChanged;
            this.episodeListControl.ContextMenuOpening += OnContextMenuOpening;
            this.episodeListControl.DownloadEpisode +=
                episodeListControl_DownloadEpisode;
            this.episodeListControl.CancelDownloadEpisode +=
                episodeListControl_CancelDownloadEpisode;
            this.episodeListControl.ItemDragMedia += OnItemDragMedia;

            this.footerPanel.Paint += new PaintEventHandler(footerPanel_Paint);

            // Keeps the renderer built in InitializeComponent before SetPodcastViewMode swaps
            // renderers. EnableControls casts it to MediaThumbnailRenderer, so it must stay that
            // type.
            episodeRenderer = thumbnailViewer.ThumbnailRenderer;
            // Used for subscription tiles. It is created once and swapped in and out by
            // SetPodcastViewMode.
            podcastRenderer = new PlaylistThumbnailRenderer();

            // Runs after InitializeComponent, so these captions replace any text that
            // ApplyResources set there.
            InitStrings();

            // Creates the window handle now so that InvokeRequired and BeginInvoke work when the
            // first call arrives from a background thread before the control is shown. Without a
            // handle, InvokeRequired reports false and a worker thread would touch the controls
            // directly.
            this.CreateHandle();
        }

        private void InitStrings()
        {
            btnDelete.Text = Resources.RemoveCaption;
            downloadButton.Text = Resources.Download;
        }

        /// <summary>
        /// Clears the loading flag so an empty view switches from the loading message to the normal
        /// empty warning.
        /// </summary>
        public void LoadingDone()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(LoadingDone));
                return;
            }

            loading = false;
            UpdateNoMediaWarning();
        }

        /// <summary>
        /// Picks the warning texts for the current mode and then shows or hides them. In
        /// subscriptions mode the episode list gets an empty text because it is hidden there.
        /// Example: with loading true and no media, the viewer shows the loading message; once
        /// LoadingDone runs with still no media, it shows the no-media warning.
        /// </summary>
        private void UpdateNoMediaWarning()
        {
            thumbnailViewer.LoadingWarningText =
                podcastViewMode == PodcastViewMode.ShowOnePodcast ?
                    Resources.PodcastViewLoadingMessage :
                    Resources.SubscriptionViewLoadingMessage;

            thumbnailViewer.NoMediaWarningText =
                podcastViewMode == PodcastViewMode.ShowOnePodcast ?
                    Resources.PodcastViewNoEpisodeWarningMessage :
                    Resources.NoSubscriptionsYet;

            episodeListControl.NoMediaWarningText =
                podcastViewMode == PodcastViewMode.ShowOnePodcast ?
                    Resources.PodcastViewNoEpisodeWarningMessage :
                    string.Empty;

            // Both controls are judged by the thumbnail viewer's count, since it holds every item
            // in either mode, and in one-podcast mode the list holds the same items.
            bool empty = (thumbnailViewer.MediaCount == 0);

            // The loading message replaces the empty warning only while loading is still running
            // and nothing has arrived yet.
            thumbnailViewer.ShowNoMediaWarning(empty, loading && empty);
            episodeListControl.ShowNoMediaWarning(empty);
        }

        /// <summary>
        /// Does not marshal to the UI thread, so it must be called on that thread.
        /// </summary>
        public void ShowUnsubscribeProgress()
        {
            // Set before EnableControls, which reads it to disable the buttons.
            unsubscribeInProgress = true;
            EnableControls();
            ProgressWheel.ShowProgressWheel(unsubscribeWheel);
        }

        /// <summary>
        /// Clears the flag and recomputes the buttons, so each one returns to whatever the mode and
        /// selection allow rather than all turning on.
        /// </summary>
        public void HideUnsubscribeProgress()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(HideUnsubscribeProgress));
                return;
            }

            unsubscribeInProgress = false;
            EnableControls();
            ProgressWheel.HideProgressWheel(unsubscribeWheel);

        }

        /// <summary>
        /// Focus follows whichever child is visible. Setting ActiveControl on the form moves the
        /// form's own focus as well; without a form, only the child is selected.
        /// </summary>
        public void SetFocus()
        {
            Form f = FindForm();

            if (IsEpisodeListShowing())
            {
                if (f != null)
                    f.ActiveControl = episodeListControl;

                episodeListControl.Select();
            }
            else
            {
                if (f != null)
                    f.ActiveControl = thumbnailViewer;

                thumbnailViewer.SetFocus();
            }
        }

        /// <summary>
        /// Hands the key to the visible child, so the drag starts from the control the user sees.
        /// </summary>
        public void DoDragDrop(string key)
        {
            if (IsEpisodeListShowing())
            {
                episodeListControl.DoDragDrop(key);
            }
            else
            {
                thumbnailViewer.DoDragDrop(key);
            }
        }


        /// <summary>
        /// A typed delegate lets BeginInvoke carry the argument across threads.
        /// </summary>
        private delegate void DisplayPodcastDelegate(IPodcast podcast);

        /// <summary>
        /// The order is: fill the badge, clear both children, switch mode, sort, add, then set the
        /// warnings. The podcast is enumerated as its IPodcastMedia episodes.
        /// </summary>
        public void ShowOnePodcast(IPodcast podcast)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new DisplayPodcastDelegate(ShowOnePodcast), podcast);
                return;
            }

            podcastBadge.Init(podcast);

            // Clearing first means the renderer and tile-size change in SetPodcastViewMode is
            // applied to an empty viewer.
            ClearMedia();

            SetPodcastViewMode(PodcastViewMode.ShowOnePodcast);

            // Reverses the order EpisodePublishDateSorter produces. Both views receive episodes in
            // this order.
            List<IPodcastMedia> sortable = new List<IPodcastMedia>(podcast);
            sortable.Sort(new EpisodePublishDateSorter());
            // Example: if the sorter yields A, B, C, the views receive C, B, A.
            sortable.Reverse();

            // Copies the episodes into a new list because a List of IPodcastMedia cannot be passed
            // where an IList of IMedia is expected.
            List<IMedia> orig = new List<IMedia>();

            foreach (var m in sortable)
            {
                orig.Add(m);
            }

            AddMediaList(orig);

            // Runs after the add so the warning reflects the new count and the current loading
            // flag.
            UpdateNoMediaWarning();
        }

        private delegate void ShowAllSubscriptionsDelegate(IList<IMedia> mediaList);

        /// <summary>
        /// The list is added as given, with no type filter, unlike AddMedia, which keeps only
        /// playlists in this mode.
        /// </summary>
        public void ShowAllSubscriptions(IList<IMedia> mediaList)
        {
            if (InvokeRequired)
            {
                BeginInvoke(
                    new ShowAllSubscriptionsDelegate(ShowAllSubscriptions),
                    mediaList);
                return;
            }

            ClearMedia();

            SetPodcastViewMode(PodcastViewMode.ShowAllSubscriptions);

            AddMediaList(mediaList);

            UpdateNoMediaWarning();
        }

        private delegate void AddMediaDelegate(IMedia media);

        /// <summary>
        /// Adds a single item as it arrives. The item goes through AddMediaList, so the loading
        /// message is turned off even while loading is still set.
        /// </summary>
        public void AddMedia(IMedia media)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new AddMediaDelegate(AddMedia), media);
                return;
            }

            var mediaList = new IMedia[] { media };

            // Drops media that does not fit the current mode: only playlists among subscriptions,
            // only episodes in one-podcast mode.
            switch (podcastViewMode)
            {
                case PodcastViewMode.ShowAllSubscriptions:

                    if (media is IPlaylist)
                    {
                        AddMediaList(mediaList);
                    }
                    break;

                case PodcastViewMode.ShowOnePodcast:

                    if (media is IPodcastMedia)
                    {
                        AddMediaList(mediaList);
                    }
                    break;

                default:

                    // Reached only if podcastViewMode holds a value outside the enum.
                    throw new InvalidOperationException("unexpected podcastViewMode");
            }
        }

        private delegate void RemoveMediaDelegate(IMedia item);

        /// <summary>
        /// Removes one item from the children that can hold it, then refreshes the buttons and the
        /// empty warning.
        /// </summary>
        public void RemoveMedia(IMedia media)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new RemoveMediaDelegate(RemoveMedia), media);
                return;
            }

            // A null item is ignored.
            if (media != null)
            {
                var mediaList = new IMedia[] { media };

                // The episode list is filled only in one-podcast mode, so removal from it is
                // limited to that mode too.
                if (podcastViewMode == PodcastViewMode.ShowOnePodcast)
                {
                    episodeListControl.RemoveMedia(mediaList);
                }

                // The thumbnail viewer holds items in both modes, so removal from it is
                // unconditional.
                thumbnailViewer.RemoveMedia(mediaList);

                // The removed item may have been selected, which can change which buttons apply.
                EnableControls();

                // The loading message is never shown after a removal.
                thumbnailViewer.ShowNoMediaWarning(thumbnailViewer.MediaCount <= 0, false);
            }
        }

        /// <summary>
        /// Does not marshal; call it on the UI thread.
        /// </summary>
        public void SelectMedia(IMedia media)
        {
            // The list control takes a collection, so the single item is wrapped in an array.
            if (IsEpisodeListShowing())
            {
                episodeListControl.SelectMedia(
                    new IMedia[] { media });
            }
            else
            {
                thumbnailViewer.SelectMedia(media);
            }
        }

        /// <summary>
        /// Clears both children whatever the mode, so leftover episodes never stay in the hidden
        /// list.
        /// </summary>
        public void ClearMedia()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(ClearMedia));
                return;
            }

            episodeListControl.ClearMedia();
            thumbnailViewer.ClearMedia();
        }

        public delegate void SetViewModeDelegate(ListViewMode mode);

        /// <summary>
        /// Thread-safe entry point that forwards to the ViewMode setter on the UI thread.
        /// </summary>
        public void SetViewMode(ListViewMode mode)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new SetViewModeDelegate(SetViewMode), mode);
                return;
            }

            ViewMode = mode;
        }

        /// <summary>
        /// The getter reads the thumbnail viewer, which the setter keeps in step with listViewMode.
        /// </summary>
        public ListViewMode ViewMode
        {
            get
            {
                return thumbnailViewer.ViewMode;
            }

            set
            {
                // Read the selection before changing listViewMode. SelectedMedia picks its source
                // control through IsEpisodeListShowing, so after the change it would read the
                // control being hidden.
                var selected = SelectedMedia;

                this.listViewMode = value;

                // The toggle states mirror the mode, and the two click handlers read them to
                // decide whether to raise ViewModeChange.
                switch (this.listViewMode)
                {
                    case ListViewMode.Detail:

                        listViewModeButton.ToggleState = State.Pressed;
                        thumbnailViewModeButton.ToggleState = State.Normal;
                        break;

                    case ListViewMode.Thumbnail:

                        listViewModeButton.ToggleState = State.Normal;
                        thumbnailViewModeButton.ToggleState = State.Pressed;
                        break;

                    default:

                        throw new UnknownViewModeException();
                }

                // The viewer receives the mode even among subscriptions. There
                // IsEpisodeListShowing stays false, so the thumbnails remain on screen.
                thumbnailViewer.ViewMode = value;


                // Hides the outgoing control, carries the earlier selection into the incoming one,
                // then shows and repaints it. Example: switching to Detail while one podcast is
                // shown moves the thumbnail selection into the list.
                if (IsEpisodeListShowing())
                {
                    thumbnailViewer.Visible = false;
                    episodeListControl.SelectMedia(selected);
                    episodeListControl.Visible = true;
                    episodeListControl.Refresh();
                }
                else
                {
                    episodeListControl.Visible = false;
                    thumbnailViewer.SelectMediaList(selected);
                    thumbnailViewer.Visible = true;
                    thumbnailViewer.Refresh();
                }
            }
        }

        private delegate void SetControlsEnabledDelegate(bool enable);

        public void SetControlsEnabled(bool enable)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new SetControlsEnabledDelegate(SetControlsEnabled),
                            enable);
                return;
            }

            // Disabling touches only these four buttons. Enabling does not restore true but
            // recomputes everything, so an unsubscribe in progress still keeps its buttons
            // disabled.
            if (enable == false)
            {
                btnDelete.Enabled =
                btnUnsubscribe.Enabled =
                btnUpdate.Enabled =
                btnSubscriptions.Enabled =
                    false;
            }
            else
            {
                EnableControls();
            }
        }

        /// <summary>
        /// Has no InvokeRequired check, so the dialog opens on the calling thread.
        /// </summary>
        public void ShowWarningDialog(String title, String message)
        {
            CommonDesktopFunctions.ShowOneButtonDialog(title, message,
                Resources.OKCaption);
        }

        /// <summary>
        /// Reads from the visible child, so the result depends on both podcastViewMode and
        /// listViewMode at the moment of the call.
        /// </summary>
        public IList<IMedia> SelectedMedia
        {
            get
            {
                return IsEpisodeListShowing() ?
                    episodeListControl.SelectedMedia() :
                    thumbnailViewer.SelectedMedia();
            }
        }

        private delegate void UpdateViewDelegate(IMedia episode, bool refreshThumbnail);

        /// <summary>
        /// Both children refresh the item whatever the mode. A child that does not hold it has
        /// nothing to update.
        /// </summary>
        public void UpdateView(IMedia episode, bool refreshThumbnail)
        {
            if (InvokeRequired)
            {
                BeginInvoke(
                    new UpdateViewDelegate(UpdateView),
                    episode, refreshThumbnail);
                return;
            }

            episodeListControl.RefreshMedia(episode);
            thumbnailViewer.RefreshMedia(episode, refreshThumbnail);

            // Only a thumbnail refresh re-evaluates the buttons, since the episode's status may
            // have changed which actions apply.
            if (refreshThumbnail)
            {
                EnableControls();
            }

        }

        /// <summary>
        /// Passes on the button's sender and arguments, while the other footer handlers pass this
        /// and EventArgs.Empty.
        /// </summary>
        private void deleteButton_Click(object sender, EventArgs e)
        {
            DeleteItems(sender, e);
        }

        private void thumbnailViewModeButton_Click(object sender, System.EventArgs e)
        {
            // Raises a request only when the button is not already pressed. The toggle states
            // change only when the ViewMode setter runs.
            if (thumbnailViewModeButton.ToggleState == State.Normal)
            {
                ViewModeChange(this, new ViewModeEventArgs(ListViewMode.Thumbnail));
            }
        }

        private void listViewModeButton_Click(object sender, System.EventArgs e)
        {
            if (listViewModeButton.ToggleState == State.Normal)
            {
                ViewModeChange(this, new ViewModeEventArgs(ListViewMode.Detail));
            }
        }

        /// <summary>
        /// Applies everything that differs between the modes: renderer, spacing, tile size,
        /// sorting, and which header and footer parts are visible. It then recomputes the buttons.
        /// Callers clear media before calling it and add media afterwards.
        /// </summary>
        private void SetPodcastViewMode(PodcastViewMode newPodcastViewMode)
        {
            // podcastViewMode starts at ShowAllSubscriptions, its default value. Without the init
            // flag, a first request for that mode would return early and the renderer, spacing,
            // sorting and visibility would never be applied.
            if (init && newPodcastViewMode == this.podcastViewMode)
            {
                return;
            }

            init = true;

            this.podcastViewMode = newPodcastViewMode;

            bool isShowingPodcast = podcastViewMode == PodcastViewMode.ShowOnePodcast;

            // episodeRenderer is the MediaThumbnailRenderer that InitializeComponent installed.
            // podcastRenderer draws the subscription tiles.
            thumbnailViewer.ThumbnailRenderer = isShowingPodcast ? this.episodeRenderer :
                                                                   this.podcastRenderer;

            // Episodes use 25 px spacing both ways; subscriptions use 30 px across and none
            // vertically.
            thumbnailViewer.ListViewItemDefaultHeightSpacing = isShowingPodcast ? 25 : 0;
            thumbnailViewer.ListViewItemDefaultWidthSpacing = isShowingPodcast ? 25 : 30;

            // Subscription tiles are 115 by 172 px, 27 px taller than the 115 by 145 px episode
            // tiles.
            thumbnailViewer.TileImageListSize(isShowingPodcast ?
                this.episodeTileImageSize :
                this.subscriptionTileImageSize);

            if (isShowingPodcast)
            {
                // Episodes are sorted by PodcastListViewItemComparer and subscriptions by the name
                // column.
                thumbnailViewer.SetSorting(episodeComparer, false);
            }
            else
            {
                thumbnailViewer.SetSorting(ColumnId.Name, true);
            }

            // Layout is suspended so the visibility changes below cause one layout pass, at the
            // final PerformLayout.
            this.headerPanel.SuspendLayout();
            this.thumbnailViewer.SuspendLayout();
            this.SuspendLayout();

            // The badge header, the back button and the remove button appear only for one podcast.
            // The section title appears only for subscriptions.
            headerPanel.Visible = isShowingPodcast;
            lblSectionTitle.Visible = !isShowingPodcast;
            btnSubscriptions.Visible = isShowingPodcast;
            btnDelete.Visible = isShowingPodcast;

            // Must come after podcastViewMode is assigned, because IsEpisodeListShowing reads it.
            episodeListControl.Visible = IsEpisodeListShowing();
            thumbnailViewer.Visible = !IsEpisodeListShowing();

            // Download and the view-mode toggles exist only for episodes. Among subscriptions,
            // only thumbnails are used.
            downloadButton.Visible = isShowingPodcast;
            viewModePanel.Visible = isShowingPodcast;

            EnableControls();

            this.thumbnailViewer.ResumeLayout(false);
            this.headerPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Adds to the thumbnail viewer in both modes and to the episode list only when one podcast
        /// is shown.
        /// </summary>
        private void AddMediaList(IList<IMedia> mediaList)
        {
            thumbnailViewer.AddRange(mediaList);
            // Passes false for loading; the callers then run UpdateNoMediaWarning, which applies
            // the loading flag.
            thumbnailViewer.ShowNoMediaWarning(thumbnailViewer.MediaCount == 0, false);

            // The episode list holds only episodes, so it is filled only in one-podcast mode; the
            // thumbnail viewer holds both kinds.
            if (podcastViewMode == PodcastViewMode.ShowOnePodcast)
            {
                episodeListControl.AddMediaList(mediaList);
            }
        }

        /// <summary>
        /// Double-clicking plays an episode when one podcast is shown. In any other mode it raises
        /// PodcastSelected, whereas the ViewMedia handler does nothing in an unknown mode.
        /// </summary>
        private void thumbnailViewer_DoubleClickMedia(object sender, ViewMediaEventArgs e)
        {
            // StartIndex indexes into AllMedia; only that item is used.
            IMedia media = e.AllMedia[e.StartIndex];

            if (podcastViewMode == PodcastViewMode.ShowOnePodcast)
            {
                PlayEpisode(this, new MediaEventArgs(media));
            }
            else
            {
                var me1 = new MediaEventArgs(media);
                PodcastSelected(this, me1);
            }
        }

        private void thumbnailViewer_ViewMedia(object sender, ViewMediaEventArgs e)
        {
            IMedia media = e.AllMedia[e.StartIndex];

            // Has no default branch, so an unknown mode does nothing here, unlike AddMedia, which
            // throws.
            switch (podcastViewMode)
            {
                case PodcastViewMode.ShowAllSubscriptions:

                    var me1 = new MediaEventArgs(media);
                    PodcastSelected(this, me1);
                    break;

                case PodcastViewMode.ShowOnePodcast:

                    PlayEpisode(this, new MediaEventArgs(media));
                    break;
            }
        }

        private void OnItemDragMedia(object sender, ItemDragEventArgs e)
        {
            // Only episodes can be dragged out; drags on subscription tiles are ignored.
            if (podcastViewMode == PodcastViewMode.ShowOnePodcast)
            {
                ItemDragMedia(this, e);
            }
        }

        /// <summary>
        /// Passes the list's play request on with this view as sender.
        /// </summary>
        private void episodeListControl_PlayEpisode(object sender, MediaEventArgs e)
        {
            PlayEpisode(this, e);
        }

        /// <summary>
        /// The footer is drawn by the shared painter rather than by its own background.
        /// </summary>
        private void footerPanel_Paint(object sender, PaintEventArgs e)
        {
            CommonItemsPaint.PaintFooterPane(e.Graphics, footerPanel, false);
        }

        /// <summary>
        /// Buttons are recomputed first so handlers of SelectionChanged see the updated state. The
        /// sender is the child control, not this view.
        /// </summary>
        private void thumbnailViewer_ListViewItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            EnableControls();
            SelectionChanged(sender, e);
        }

        private void episodeListControl_SelectionChanged(object sender, EventArgs e)
        {
            EnableControls();
            SelectionChanged(sender, e);
        }

        /// <summary>
        /// Wraps the single episode in the list form that the Download event carries. No status
        /// check is made here.
        /// </summary>
        private void episodeListControl_DownloadEpisode(object sender, MediaEventArgs e)
        {
            Download(this, new MediaListEventArgs(new IMedia[] { e.Media }));
        }

        /// <summary>
        /// Same wrapping for cancel, raised as CancelDownload.
        /// </summary>
        private void episodeListControl_CancelDownloadEpisode(object sender, MediaEventArgs e)
        {
            CancelDownload(this, new MediaListEventArgs(new IMedia[] { e.Media }));
        }

        private void OnContextMenuOpening(object sender, ContextMenuOpeningEventArgs e)
        {
            // Context menus are suppressed while an unsubscribe runs, matching the disabled
            // buttons.
            if (unsubscribeInProgress)
            {
                return;
            }
            ContextMenuOpening(sender, e);
        }

        private void thumbnailViewer_ItemButtonClick(object sender, MediaEventArgs e)
        {
            // Toggles between download and cancel by status. Downloaded episodes and playlist
            // tiles do nothing.
            if (e.Media is IPodcastMedia)
            {
                if (e.Media.Status == MediaStatus.NotDownloaded ||
                e.Media.Status == MediaStatus.Failed)
                {
                    Download(this, new MediaListEventArgs(new IMedia[] { e.Media }));
                }
                else if (e.Media.Status == MediaStatus.Downloading ||
                e.Media.Status == MediaStatus.Queueing)
                {
                    CancelDownload(this, new MediaListEventArgs(new IMedia[] { e.Media }));
                }
            }
        }

        /// <summary>
        /// Recomputes every footer button from the mode, the selection, downloadEnabled and
        /// unsubscribeInProgress, so any caller can run it after a state change. In one-podcast
        /// mode, a Downloaded item allows remove and any other status allows download. Selecting
        /// one Downloaded and one NotDownloaded episode enables both buttons. In subscriptions
        /// mode, remove needs at least one selected tile.
        /// </summary>
        private void EnableControls()
        {
            bool canRemove = false;
            bool canDownload = false;

            // The selection comes from the visible child, through IsEpisodeListShowing.
            var selected = SelectedMedia;

            if (podcastViewMode == PodcastViewMode.ShowOnePodcast)
            {
                this.btnSubscriptions.Enabled = true;

                foreach (IMedia media in selected)
                {
                    if (media.Status == MediaStatus.Downloaded)
                    {
                        canRemove = true;
                    }
                    else
                    {
                        canDownload = true;
                    }
                }
            }
            else
            {
                // Among subscriptions the status is ignored: any selected tile counts.
                canRemove = selected.Count > 0;
            }

            // An unsubscribe in progress overrides every result computed above.
            btnDelete.Enabled = unsubscribeInProgress ? false : canRemove;
            // Unsubscribe is always available while one podcast is shown; among subscriptions it
            // needs a selection.
            this.btnUnsubscribe.Enabled = !unsubscribeInProgress && (
                (podcastViewMode == PodcastViewMode.ShowOnePodcast) ? true : canRemove );
            // Update needs only downloadEnabled, not a selection.
            this.btnUpdate.Enabled = !unsubscribeInProgress && this.downloadEnabled;
            this.downloadButton.Enabled = !unsubscribeInProgress && canDownload && this.downloadEnabled;
            this.episodeListControl.DownloadsEnabled = !unsubscribeInProgress && downloadEnabled;
            ((MediaThumbnailRenderer)this.episodeRenderer).EnableDownload = !unsubscribeInProgress && downloadEnabled;
            this.btnSubscriptions.Enabled = !unsubscribeInProgress;
            this.btnChangePrefs.Enabled = !unsubscribeInProgress;
        }

        /// <summary>
        /// The list view applies only to a single podcast; subscriptions are always shown as
        /// thumbnails, whatever listViewMode holds.
        /// </summary>
        private bool IsEpisodeListShowing()
        {
            return listViewMode == ListViewMode.Detail && podcastViewMode == PodcastViewMode.ShowOnePodcast;
        }

        /// <summary>
        /// Raises UpdatePodcast. The button stays disabled until EnableDownload has run.
        /// </summary>
        private void btnUpdate_Click(object sender, System.EventArgs e)
        {
            this.UpdatePodcast(this, System.EventArgs.Empty);
        }

        /// <summary>
        /// Wired to btnUnsubscribe and raises UnsubscribePodcast.
        /// </summary>
        private void btnSubscribe_Click(object sender, System.EventArgs e)
        {
            this.UnsubscribePodcast(this, System.EventArgs.Empty);
        }

        /// <summary>
        /// Wired to headerPane.Paint in InitializeComponent and drawn by the shared header painter.
        /// </summary>
        private void headerPane_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            CommonItemsPaint.PaintHeaderPane(e.Graphics, headerPane, false);
        }

        /// <summary>
        /// This back button is visible only in one-podcast mode. The listener of ShowSubscriptions
        /// handles the return.
        /// </summary>
        private void btnSubscriptions_Click(object sender, System.EventArgs e)
        {
            this.ShowSubscriptions(this, System.EventArgs.Empty);
        }

        /// <summary>
        /// Raises ShowPrefs. The button is disabled while an unsubscribe runs.
        /// </summary>
        private void btnChangePrefs_Click(object sender, System.EventArgs e)
        {
            this.ShowPrefs(this, System.EventArgs.Empty);
        }

        private void downloadButton_Click(object sender, System.EventArgs e)
        {
            // Only NotDownloaded and Failed items are sent. canDownload also counts Downloading or
            // Queueing items, so this list can be empty, and the event is raised anyway.
            var toDownload = MediaUtil.FilterByStatus(SelectedMedia,
                status =>
                    status == MediaStatus.NotDownloaded ||
                    status == MediaStatus.Failed);

            Download(this, new MediaListEventArgs(toDownload));
        }

        /// <summary>
        /// A one-way switch: no member of this class sets downloadEnabled back to false.
        /// </summary>
        public void EnableDownload()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(EnableDownload));
                return;
            }

            this.downloadEnabled = true;
            EnableControls();
        }

        /// <summary>
        /// The components container owns the tooltip, so disposing it releases the tooltip too.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the control tree: a header pane with the back and preferences buttons and the
        /// title, a header panel holding the badge, a footer with left and right flow panels, and
        /// both media controls. The designer's MediaThumbnailRenderer created here becomes
        /// episodeRenderer.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PodcastView));
            MediaThumbnailRenderer mediaThumbnailRenderer1 = new MediaThumbnailRenderer();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.episodeListControl = new EpisodeListControl();
            this.thumbnailViewer = new ThumbnailViewer();
            this.headerPanel = new ExtendedPanel();
            this.podcastBadge = new PodcastBadgeView();
            this.headerPane = new ExtendedPanel();
            this.btnSubscriptions = new ExtendedButton();
            this.btnChangePrefs = new ExtendedButton();
            this.lblSectionTitle = new System.Windows.Forms.Label();
            this.footerPanel = new ExtendedPanel();
            this.flowLayoutRightPanel = new ExtendedFlowLayoutPanel();
            this.btnUpdate = new ExtendedButton();
            this.extendedDividerPanel = new ExtendedDividerPanel();
            this.downloadButton = new ExtendedButton();
            this.flowLayoutLeftPanel = new ExtendedFlowLayoutPanel();
            this.btnDelete = new ExtendedButton();
            this.btnUnsubscribe = new ExtendedButton();
            this.pnlUnsubscribeWheel = new ExtendedPanel();
            this.unsubscribeWheel = new ProgressWheel();
            this.viewModePanel = new ExtendedPanel();
            this.thumbnailViewModeButton = new ExtendedButton();
            this.listViewModeButton = new ExtendedButton();
            this.viewModeLabel = new System.Windows.Forms.Label();
            this.headerPanel.SuspendLayout();
            this.headerPane.SuspendLayout();
            this.footerPanel.SuspendLayout();
            this.flowLayoutRightPanel.SuspendLayout();
            this.flowLayoutLeftPanel.SuspendLayout();
            this.pnlUnsubscribeWheel.SuspendLayout();
            this.viewModePanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // episodeListControl
            // 
            resources.ApplyResources(this.episodeListControl, "episodeListControl");
            this.episodeListControl.DownloadsEnabled = false;
            this.episodeListControl.Name = "episodeListControl";
            this.episodeListControl.NoMediaWarningText = null;
            // 
            // thumbnailViewer
            // 
            this.thumbnailViewer.AllowDrop = true;
            this.thumbnailViewer.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.thumbnailViewer, "thumbnailViewer");
            this.thumbnailViewer.FadeThumbnails = false;
            this.thumbnailViewer.HideProgressIcon = false;
            this.thumbnailViewer.ListViewItemDefaultHeightSpacing = 25;
            this.thumbnailViewer.ListViewItemDefaultWidthSpacing = 25;
            this.thumbnailViewer.LoadingWarningText = null;
            this.thumbnailViewer.Name = "thumbnailViewer";
            this.thumbnailViewer.NoMediaWarningText = null;
            mediaThumbnailRenderer1.EnableDownload = false;
            mediaThumbnailRenderer1.FadeThumbnail = false;
            mediaThumbnailRenderer1.HideProgressIcon = false;
            this.thumbnailViewer.ThumbnailRenderer = mediaThumbnailRenderer1;
            this.thumbnailViewer.ViewMode = ListViewMode.Thumbnail;
            // 
            // headerPanel
            // 
            resources.ApplyResources(this.headerPanel, "headerPanel");
            this.headerPanel.BackColor = System.Drawing.Color.FromArgb(241, 241, 241);
            this.headerPanel.Controls.Add(this.podcastBadge);
            this.headerPanel.Name = "headerPanel";
            // 
            // podcastBadge
            // 
            resources.ApplyResources(this.podcastBadge, "podcastBadge");
            this.podcastBadge.BackColor = System.Drawing.Color.Transparent;
            this.podcastBadge.Name = "podcastBadge";
            // 
            // headerPane
            // 
            this.headerPane.BackColor = System.Drawing.Color.FromArgb(174, 174, 174);
            this.headerPane.Controls.Add(this.btnSubscriptions);
            this.headerPane.Controls.Add(this.btnChangePrefs);
            this.headerPane.Controls.Add(this.lblSectionTitle);
            resources.ApplyResources(this.headerPane, "headerPane");
            this.headerPane.Name = "headerPane";
            this.headerPane.Paint += new System.Windows.Forms.PaintEventHandler(this.headerPane_Paint);
            // 
            // btnSubscriptions
            // 
            resources.ApplyResources(this.btnSubscriptions, "btnSubscriptions");
            this.btnSubscriptions.BackColor = System.Drawing.Color.Transparent;
            this.btnSubscriptions.BackColorEnd = System.Drawing.Color.FromArgb(200, 200, 200);
            this.btnSubscriptions.BackColorStart = System.Drawing.Color.FromArgb(240, 240, 240);
            this.btnSubscriptions.BorderColor = System.Drawing.Color.FromArgb(152, 156, 162);
            this.btnSubscriptions.ButtonType = ButtonType.BackArrow;
            this.btnSubscriptions.CornerRadius = 3F;
            this.btnSubscriptions.DisabledImage = null;
            this.btnSubscriptions.EmbossedText = true;
            this.btnSubscriptions.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(1, 240, 240, 240);
            this.btnSubscriptions.FlatAppearance.BorderSize = 0;
            this.btnSubscriptions.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnSubscriptions.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnSubscriptions.ForeColor = System.Drawing.Color.FromArgb(32, 32, 32);
            this.btnSubscriptions.Image = null;
            this.btnSubscriptions.Name = "btnSubscriptions";
            this.btnSubscriptions.SquareLeft = false;
            this.btnSubscriptions.SquareRight = false;
            this.btnSubscriptions.ToggleState = State.Normal;
            this.btnSubscriptions.UseVisualStyleBackColor = false;
            this.btnSubscriptions.Click += new System.EventHandler(this.btnSubscriptions_Click);
            // 
            // btnChangePrefs
            // 
            resources.ApplyResources(this.btnChangePrefs, "btnChangePrefs");
            this.btnChangePrefs.BackColor = System.Drawing.Color.Transparent;
            this.btnChangePrefs.BackColorEnd = System.Drawing.Color.FromArgb(200, 200, 200);
            this.btnChangePrefs.BackColorStart = System.Drawing.Color.FromArgb(240, 240, 240);
            this.btnChangePrefs.BorderColor = System.Drawing.Color.FromArgb(132, 132, 132);
            this.btnChangePrefs.ButtonType = ButtonType.Normal;
            this.btnChangePrefs.CornerRadius = 3F;
            this.btnChangePrefs.DisabledImage = null;
            this.btnChangePrefs.EmbossedText = true;
            this.btnChangePrefs.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(1, 240, 240, 240);
            this.btnChangePrefs.FlatAppearance.BorderSize = 0;
            this.btnChangePrefs.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnChangePrefs.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnChangePrefs.ForeColor = System.Drawing.Color.FromArgb(32, 32, 32);
            this.btnChangePrefs.Image = null;
            this.btnChangePrefs.Name = "btnChangePrefs";
            this.btnChangePrefs.SquareLeft = false;
            this.btnChangePrefs.SquareRight = false;
            this.btnChangePrefs.ToggleState = State.Normal;
            this.btnChangePrefs.UseVisualStyleBackColor = false;
            this.btnChangePrefs.Click += new System.EventHandler(this.btnChangePrefs_Click);
            // 
            // lblSectionTitle
            // 
            resources.ApplyResources(this.lblSectionTitle, "lblSectionTitle");
            this.lblSectionTitle.BackColor = System.Drawing.Color.Transparent;
            this.lblSectionTitle.ForeColor = System.Drawing.Color.FromArgb(79, 79, 79);
            this.lblSectionTitle.Name = "lblSectionTitle";
            // 
            // footerPanel
            // 
            this.footerPanel.BackColor = System.Drawing.Color.FromArgb(120, 126, 130);
            this.footerPanel.Controls.Add(this.flowLayoutRightPanel);
            this.footerPanel.Controls.Add(this.flowLayoutLeftPanel);
            resources.ApplyResources(this.footerPanel, "footerPanel");
            this.footerPanel.Name = "footerPanel";
            // 
            // flowLayoutRightPanel
            // 
            this.flowLayoutRightPanel.BackColor = System.Drawing.Color.Transparent;
            this.flowLayoutRightPanel.Controls.Add(this.btnUpdate);
            this.flowLayoutRightPanel.Controls.Add(this.extendedDividerPanel);
            this.flowLayoutRightPanel.Controls.Add(this.downloadButton);
            resources.ApplyResources(this.flowLayoutRightPanel, "flowLayoutRightPanel");
            this.flowLayoutRightPanel.MinimumSize = new System.Drawing.Size(0, 76);
            this.flowLayoutRightPanel.Name = "flowLayoutRightPanel";
            // 
            // btnUpdate
            // 
            this.btnUpdate.BackColorEnd = System.Drawing.Color.FromArgb(184, 184, 184);
            this.btnUpdate.BackColorStart = System.Drawing.Color.FromArgb(254, 254, 254);
            this.btnUpdate.BorderColor = System.Drawing.Color.FromArgb(106, 106, 106);
            this.btnUpdate.ButtonType = ButtonType.Footer;
            this.btnUpdate.CornerRadius = 3F;
            this.btnUpdate.DisabledImage = null;
            this.btnUpdate.EmbossedText = false;
            this.btnUpdate.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(1, 254, 254, 254);
            this.btnUpdate.FlatAppearance.BorderSize = 0;
            this.btnUpdate.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnUpdate.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.btnUpdate, "btnUpdate");
            this.btnUpdate.ForeColor = System.Drawing.Color.Black;
            this.btnUpdate.Image = Resources.refresh;
            this.btnUpdate.Name = "btnUpdate";
            this.btnUpdate.SquareLeft = false;
            this.btnUpdate.SquareRight = false;
            this.btnUpdate.ToggleState = State.Normal;
            this.btnUpdate.UseVisualStyleBackColor = true;
            this.btnUpdate.Click += new System.EventHandler(this.btnUpdate_Click);
            // 
            // extendedDividerPanel
            // 
            this.extendedDividerPanel.Angle = 90F;
            this.extendedDividerPanel.Line1Color = System.Drawing.Color.FromArgb(170, 170, 170);
            this.extendedDividerPanel.Line2Color = System.Drawing.Color.FromArgb(170, 170, 170);
            resources.ApplyResources(this.extendedDividerPanel, "extendedDividerPanel");
            this.extendedDividerPanel.Name = "extendedDividerPanel";
            // 
            // downloadButton
            // 
            this.downloadButton.BackColor = System.Drawing.Color.Transparent;
            this.downloadButton.BackColorEnd = System.Drawing.Color.FromArgb(184, 184, 184);
            this.downloadButton.BackColorStart = System.Drawing.Color.FromArgb(254, 254, 254);
            this.downloadButton.BorderColor = System.Drawing.Color.FromArgb(106, 106, 106);
            this.downloadButton.ButtonType = ButtonType.Footer;
            this.downloadButton.CornerRadius = 3F;
            this.downloadButton.DisabledImage = null;
            this.downloadButton.EmbossedText = false;
            resources.ApplyResources(this.downloadButton, "downloadButton");
            this.downloadButton.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(1, 254, 254, 254);
            this.downloadButton.FlatAppearance.BorderSize = 0;
            this.downloadButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.downloadButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.downloadButton.ForeColor = System.Drawing.Color.Black;
            this.downloadButton.Image = Resources.download3;
            this.downloadButton.Name = "downloadButton";
            this.downloadButton.SquareLeft = false;
            this.downloadButton.SquareRight = false;
            this.downloadButton.ToggleState = State.Normal;
            this.downloadButton.UseVisualStyleBackColor = false;
            this.downloadButton.Click += new System.EventHandler(this.downloadButton_Click);
            // 
            // flowLayoutLeftPanel
            // 
            this.flowLayoutLeftPanel.BackColor = System.Drawing.Color.Transparent;
            this.flowLayoutLeftPanel.Controls.Add(this.btnDelete);
            this.flowLayoutLeftPanel.Controls.Add(this.btnUnsubscribe);
            this.flowLayoutLeftPanel.Controls.Add(this.pnlUnsubscribeWheel);
            this.flowLayoutLeftPanel.Controls.Add(this.viewModePanel);
            resources.ApplyResources(this.flowLayoutLeftPanel, "flowLayoutLeftPanel");
            this.flowLayoutLeftPanel.Name = "flowLayoutLeftPanel";
            // 
            // btnDelete
            // 
            this.btnDelete.BackColor = System.Drawing.Color.Transparent;
            this.btnDelete.BackColorEnd = System.Drawing.Color.FromArgb(184, 184, 184);
            this.btnDelete.BackColorStart = System.Drawing.Color.FromArgb(254, 254, 254);
            this.btnDelete.BorderColor = System.Drawing.Color.FromArgb(106, 106, 106);
            this.btnDelete.ButtonType = ButtonType.Footer;
            this.btnDelete.CornerRadius = 3F;
            this.btnDelete.DisabledImage = null;
            this.btnDelete.EmbossedText = false;
            resources.ApplyResources(this.btnDelete, "btnDelete");
            this.btnDelete.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(1, 254, 254, 254);
            this.btnDelete.FlatAppearance.BorderSize = 0;
            this.btnDelete.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnDelete.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnDelete.ForeColor = System.Drawing.Color.Black;
            this.btnDelete.Image = Resources.trash_20x20;
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.SquareLeft = false;
            this.btnDelete.SquareRight = false;
            this.btnDelete.ToggleState = State.Normal;
            this.btnDelete.UseVisualStyleBackColor = false;
            this.btnDelete.Click += new System.EventHandler(this.deleteButton_Click);
            // 
            // btnUnsubscribe
            // 
            this.btnUnsubscribe.BackColor = System.Drawing.Color.Transparent;
            this.btnUnsubscribe.BackColorEnd = System.Drawing.Color.FromArgb(184, 184, 184);
            this.btnUnsubscribe.BackColorStart = System.Drawing.Color.FromArgb(254, 254, 254);
            this.btnUnsubscribe.BorderColor = System.Drawing.Color.FromArgb(106, 106, 106);
            this.btnUnsubscribe.ButtonType = ButtonType.Footer;
            this.btnUnsubscribe.CornerRadius = 3F;
            this.btnUnsubscribe.DisabledImage = null;
            this.btnUnsubscribe.EmbossedText = false;
            resources.ApplyResources(this.btnUnsubscribe, "btnUnsubscribe");
            this.btnUnsubscribe.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(1, 254, 254, 254);
            this.btnUnsubscribe.FlatAppearance.BorderSize = 0;
            this.btnUnsubscribe.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnUnsubscribe.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnUnsubscribe.ForeColor = System.Drawing.Color.Black;
            this.btnUnsubscribe.Image = Resources.unsubscribe;
            this.btnUnsubscribe.Name = "btnUnsubscribe";
            this.btnUnsubscribe.SquareLeft = false;
            this.btnUnsubscribe.SquareRight = false;
            this.btnUnsubscribe.ToggleState = State.Normal;
            this.btnUnsubscribe.UseVisualStyleBackColor = false;
            this.btnUnsubscribe.Click += new System.EventHandler(this.btnSubscribe_Click);
            // 
            // pnlUnsubscribeWheel
            // 
            this.pnlUnsubscribeWheel.Controls.Add(this.unsubscribeWheel);
            resources.ApplyResources(this.pnlUnsubscribeWheel, "pnlUnsubscribeWheel");
            this.pnlUnsubscribeWheel.Name = "pnlUnsubscribeWheel";
            // 
            // unsubscribeWheel
            // 
            this.unsubscribeWheel.CustomColor = System.Drawing.Color.White;
            resources.ApplyResources(this.unsubscribeWheel, "unsubscribeWheel");
            this.unsubscribeWheel.Name = "unsubscribeWheel";
            this.unsubscribeWheel.TabStop = false;
            // 
            // viewModePanel
            // 
            this.viewModePanel.BackColor = System.Drawing.Color.Transparent;
            this.viewModePanel.Controls.Add(this.thumbnailViewModeButton);
            this.viewModePanel.Controls.Add(this.listViewModeButton);
            this.viewModePanel.Controls.Add(this.viewModeLabel);
            resources.ApplyResources(this.viewModePanel, "viewModePanel");
            this.viewModePanel.Name = "viewModePanel";
            // 
            // thumbnailViewModeButton
            // 
            this.thumbnailViewModeButton.BackColor = System.Drawing.Color.Transparent;
            this.thumbnailViewModeButton.BackColorEnd = System.Drawing.Color.FromArgb(184, 184, 184);
            this.thumbnailViewModeButton.BackColorStart = System.Drawing.Color.FromArgb(254, 254, 254);
            this.thumbnailViewModeButton.BorderColor = System.Drawing.Color.FromArgb(106, 106, 106);
            this.thumbnailViewModeButton.ButtonType = ButtonType.Toggle;
            this.thumbnailViewModeButton.CornerRadius = 3F;
            this.thumbnailViewModeButton.DisabledImage = null;
            this.thumbnailViewModeButton.EmbossedText = false;
            this.thumbnailViewModeButton.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(1, 254, 254, 254);
            this.thumbnailViewModeButton.FlatAppearance.BorderSize = 0;
            this.thumbnailViewModeButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.thumbnailViewModeButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.thumbnailViewModeButton, "thumbnailViewModeButton");
            this.thumbnailViewModeButton.Image = Resources.thumbnail;
            this.thumbnailViewModeButton.Name = "thumbnailViewModeButton";
            this.thumbnailViewModeButton.SquareLeft = false;
            this.thumbnailViewModeButton.SquareRight = false;
            this.thumbnailViewModeButton.ToggleState = State.Pressed;
            this.thumbnailViewModeButton.UseVisualStyleBackColor = false;
            this.thumbnailViewModeButton.Click += new System.EventHandler(this.thumbnailViewModeButton_Click);
            // 
            // listViewModeButton
            // 
            this.listViewModeButton.BackColor = System.Drawing.Color.Transparent;
            this.listViewModeButton.BackColorEnd = System.Drawing.Color.FromArgb(184, 184, 184);
            this.listViewModeButton.BackColorStart = System.Drawing.Color.FromArgb(254, 254, 254);
            this.listViewModeButton.BorderColor = System.Drawing.Color.FromArgb(106, 106, 106);
            this.listViewModeButton.ButtonType = ButtonType.Toggle;
            this.listViewModeButton.CornerRadius = 3F;
            this.listViewModeButton.DisabledImage = null;
            this.listViewModeButton.EmbossedText = false;
            this.listViewModeButton.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(1, 254, 254, 254);
            this.listViewModeButton.FlatAppearance.BorderSize = 0;
            this.listViewModeButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.listViewModeButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.listViewModeButton, "listViewModeButton");
            this.listViewModeButton.Image = Resources.List;
            this.listViewModeButton.Name = "listViewModeButton";
            this.listViewModeButton.SquareLeft = false;
            this.listViewModeButton.SquareRight = false;
            this.listViewModeButton.ToggleState = State.Normal;
            this.listViewModeButton.UseVisualStyleBackColor = false;
            this.listViewModeButton.Click += new System.EventHandler(this.listViewModeButton_Click);
            // 
            // viewModeLabel
            // 
            resources.ApplyResources(this.viewModeLabel, "viewModeLabel");
            this.viewModeLabel.BackColor = System.Drawing.Color.Transparent;
            this.viewModeLabel.ForeColor = System.Drawing.Color.Black;
            this.viewModeLabel.Name = "viewModeLabel";
            // 
            // PodcastView
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.episodeListControl);
            this.Controls.Add(this.thumbnailViewer);
            this.Controls.Add(this.headerPanel);
            this.Controls.Add(this.headerPane);
            this.Controls.Add(this.footerPanel);
            this.Name = "PodcastView";
            resources.ApplyResources(this, "$this");
            this.headerPanel.ResumeLayout(false);
            this.headerPane.ResumeLayout(false);
            this.headerPane.PerformLayout();
            this.footerPanel.ResumeLayout(false);
            this.flowLayoutRightPanel.ResumeLayout(false);
            this.flowLayoutLeftPanel.ResumeLayout(false);
            this.pnlUnsubscribeWheel.ResumeLayout(false);
            this.viewModePanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Renderer for subscription tiles, assigned only in the constructor.
        /// </summary>
        private readonly ThumbnailRenderer podcastRenderer;
        /// <summary>
        /// Captured from InitializeComponent and cast back to MediaThumbnailRenderer in
        /// EnableControls.
        /// </summary>
        private readonly ThumbnailRenderer episodeRenderer;

        /// <summary>
        /// False until the first SetPodcastViewMode call, which must then apply its settings even
        /// for the default mode.
        /// </summary>
        private bool init;
        /// <summary>
        /// True from construction, when the caller passes true, until LoadingDone runs.
        /// </summary>
        private bool loading;
        /// <summary>
        /// Update and download stay disabled until EnableDownload is called.
        /// </summary>
        private bool downloadEnabled = false;
        /// <summary>
        /// True between ShowUnsubscribeProgress and HideUnsubscribeProgress. It disables the
        /// buttons and suppresses context menus.
        /// </summary>
        private bool unsubscribeInProgress;

        private System.ComponentModel.IContainer components;
        private ThumbnailViewer thumbnailViewer;
        private ExtendedPanel headerPanel;
        private ExtendedPanel footerPanel;
        internal PodcastBadgeView podcastBadge;
        private ExtendedFlowLayoutPanel flowLayoutLeftPanel;
        private ExtendedButton btnDelete;
        private ExtendedPanel viewModePanel;
        private ExtendedButton thumbnailViewModeButton;
        private ExtendedButton listViewModeButton;
        private System.Windows.Forms.Label viewModeLabel;
        private ExtendedFlowLayoutPanel flowLayoutRightPanel;
        private ExtendedButton btnUnsubscribe;
        private ExtendedButton btnUpdate;
        private ExtendedPanel headerPane;
        private System.Windows.Forms.Label lblSectionTitle;
        internal ExtendedButton btnChangePrefs;
        internal ExtendedButton btnSubscriptions;
        private EpisodeListControl episodeListControl;
        internal ExtendedDividerPanel extendedDividerPanel;
        internal System.Windows.Forms.ToolTip toolTip;
        private ExtendedButton downloadButton;
        private ProgressWheel unsubscribeWheel;
        private ExtendedPanel pnlUnsubscribeWheel;

        /// <summary>
        /// Defaults to ShowAllSubscriptions and is changed only in SetPodcastViewMode.
        /// </summary>
        private PodcastViewMode podcastViewMode { get; set; }

        /// <summary>
        /// Starts as List, while InitializeComponent sets the thumbnail viewer to Thumbnail; the
        /// ViewMode setter brings them into line.
        /// </summary>
        private ListViewMode listViewMode = ListViewMode.Detail;

        private readonly Size episodeTileImageSize = new Size(115, 145);

        private readonly Size subscriptionTileImageSize = new Size(115, 172);

        /// <summary>
        /// Sort comparer passed to the thumbnail viewer in one-podcast mode.
        /// </summary>
        private readonly IComparer episodeComparer = new PodcastListViewItemComparer();

        #region IPodcastView Members

        /// <summary>
        /// Every event starts with an empty handler, so raising one with no subscribers does not
        /// throw.
        /// </summary>
        public event EventHandler<ContextMenuOpeningEventArgs> ContextMenuOpening = delegate { };

        /// <summary>
        /// Raised by the toggle buttons only when the target mode's button is not already pressed.
        /// </summary>
        public event EventHandler<ViewModeEventArgs> ViewModeChange = delegate { };

        public event EventHandler DeleteItems = delegate { };

        public event EventHandler UpdatePodcast = delegate { };

        public event EventHandler UnsubscribePodcast = delegate { };

        /// <summary>
        /// Raised by the footer button, by a tile's item button and by the episode list. The footer
        /// path can carry an empty list.
        /// </summary>
        public event EventHandler<MediaListEventArgs> Download = delegate { };

        public event EventHandler<MediaListEventArgs> CancelDownload = delegate { };

        public event EventHandler ShowSubscriptions = delegate { };

        public event EventHandler ShowPrefs = delegate { };

        /// <summary>
        /// Raised when a tile is opened or double-clicked outside one-podcast mode.
        /// </summary>
        public event EventHandler<MediaEventArgs> PodcastSelected = delegate { };

        /// <summary>
        /// Raised from the list control, and from the thumbnail viewer when one podcast is shown.
        /// </summary>
        public event EventHandler<MediaEventArgs> PlayEpisode = delegate { };

        /// <summary>
        /// The sender is the child control whose selection changed.
        /// </summary>
        public event EventHandler SelectionChanged = delegate { };

        /// <summary>
        /// Raised only in one-podcast mode.
        /// </summary>
        public event ItemDragEventHandler ItemDragMedia = delegate { };

        #endregion IPodcastView Members
    }
}
