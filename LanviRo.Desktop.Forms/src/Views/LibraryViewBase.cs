/*
 * Abstract base for a media library panel that hosts a thumbnail viewer inside panes and buttons
 * supplied by derived classes through abstract properties. A derived class builds its controls,
 * then calls RegisterEvents and InitStrings. After that, SetMediaType can be called, because it
 * reads the publishing media-type lists that InitStrings loads. Viewer and button events are
 * forwarded as this class's own events, with the viewer's current selection attached, so a
 * presenter can act on them. Calls that change the items or the count marshal themselves onto the
 * UI thread with BeginInvoke; most other members touch controls directly and expect to run on that
 * thread.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using System.Drawing;
using Ninject;
using Solbenex.Repository;
using Solbenex.Components.Common;
using Infragistics.Win.UltraWinEditors;
using LanviRo.Desktop.Interfaces;
using LanviRo.Desktop.Classes;
using LanviRo.Desktop.Controls;
using LanviRo.Model.Interfaces;
using LanviRo.Model.Implementation;
using LanviRo.Desktop.Forms.Properties;
using LanviRo.Publishing.Plugins;

namespace LanviRo.Desktop.Views
{
    // base class for content panels
    public abstract class LibraryViewBase : DisposableBase, ILibraryView
    {
		/// <summary>
		/// Delegate shapes used only to re-post AddRange, SetCount and RefreshMedia onto the UI
		/// thread through BeginInvoke.
		/// </summary>
		private delegate void AddRangeDelegate(IList<IMedia> items);
		private delegate void SetCountDelegate(int itemsCount, bool loading);
        private delegate void RefreshMediaDelegate(IMedia media, bool refreshThumbnail);

		/// <summary>
		/// Created in the constructor, added to ThumbnailPane on Load, and the source of every
		/// selection, count and sorting query in this class.
		/// </summary>
		protected ThumbnailViewer thumbnailViewer;				
		/// <summary>
		/// Tile size applied to the viewer once in RegisterEvents; ResizeThumbnails can replace it
		/// later.
		/// </summary>
		private readonly Size tileImageListSize = new Size(115, 140);
        protected MediaType mediaType;
        /// <summary>
        /// Filled from the publishing plugin attributes in InitStrings and read by SetMediaType to
        /// decide whether the YouTube button is shown.
        /// </summary>
        private Collection<MediaType> youTubeSupportedMediaTypes;
        /// <summary>
        /// Filled in InitStrings like the YouTube list, and read by SetMediaType to decide whether
        /// the Flickr button is shown.
        /// </summary>
        private Collection<MediaType> flickrSupportedMediaTypes;

        /// <summary>
        /// The hosting user control; its InvokeRequired and BeginInvoke are used for all thread
        /// marshaling here.
        /// </summary>
        public abstract UserControl LibraryView { get; }
        protected abstract ExtendedPanel ThumbnailPane { get; }		// thumbnail pane
        protected abstract ExtendedPanel HeaderPane { get; }		// header pane
        protected abstract ExtendedButton SendButton { get; }		// send button
        protected abstract ExtendedButton ViewButton { get; }		// view/play button
        protected abstract ExtendedButton ThumbnailViewModeButton { get; }
        protected abstract Label ViewModeLabel { get; }	// view mode caption
        protected abstract Label ThumbnailSizeLabel { get; }		// size of thumbnails caption
        protected abstract Label FolderNameLabel { get; }
        protected abstract ExtendedButton DeleteButton { get; }             // remove media from other folders (not filesystem)
        protected abstract ExtendedPanel ThumbnailResizerPane { get; }
        protected abstract UltraTrackBar TrackBarPane { get; }
        protected abstract ExtendedPanel BottomPane { get; }
        protected abstract ExtendedPanel ThumbTrackbarPane { get; }
        protected abstract ExtendedButton ListViewModeButton { get; }
        protected abstract ExtendedFlowLayoutPanel FlowLayoutLeftPanel { get; }
        protected abstract ExtendedPanel LeftPanel { get; }
        protected abstract ExtendedFlowLayoutPanel FlowLayoutRightPanel { get; }
        protected abstract ExtendedButton MaximumResize { get; }
        protected abstract ExtendedButton MinimumResize { get; }
        protected abstract ExtendedButton YouTubeButton { get; }
        protected abstract ExtendedButton FlickrButton { get; }
        protected abstract ExtendedDividerPanel ExtendedDividerPanel { get; }
        protected abstract Label ItemsCountLabel { get; }
        protected abstract ToolTip ToolTip { get; }

        /// <summary>
        /// Raised only by the derived class; this base class never raises or subscribes to it.
        /// </summary>
        public abstract event EventHandler Deactivated;

        protected LibraryViewBase()
        {
            // this needs to be done *before* InitComponents (designer creates instance during init)
            this.thumbnailViewer = new ThumbnailViewer();
        }

        /// <summary>
        /// Wires viewer, track bar, view, button and panel events to the handlers below. Every
        /// abstract control property is dereferenced here, so the derived class must call this
        /// after its controls exist. Calling it twice subscribes every handler twice.
        /// </summary>
        protected void RegisterEvents()
        {
            this.thumbnailViewer.Padding = new System.Windows.Forms.Padding(0, 0, 0, 0);
            this.thumbnailViewer.TileImageListSize(tileImageListSize);
            this.thumbnailViewer.ItemDragMedia += this.OnItemDrag;
            this.thumbnailViewer.KeyDownMedia += this.thumbnailViewer_KeyDownMedia;
            this.thumbnailViewer.KeyUpMedia += this.thumbnailViewer_KeyUpMedia;
            this.thumbnailViewer.KeyPressMedia += this.thumbnailViewer_KeyPressMedia;
            this.thumbnailViewer.ViewMedia += this.thumbnailViewer_OnViewMedia;
            // Double-clicking an item and the viewer's own view request both end in the same
            // ViewMediaItems event.
            this.thumbnailViewer.DoubleClickMedia += this.thumbnailViewer_OnViewMedia;
            this.thumbnailViewer.ListViewItemSelectionChanged += this.thumbnailViewer_ListViewItemSelectionChanged;
            this.thumbnailViewer.DragEnterMedia += this.thumbnailViewer_DragEnterMedia;
            this.thumbnailViewer.DragOverMedia += this.thumbnailViewer_DragOverMedia;
            this.thumbnailViewer.DragDropMedia += this.thumbnailViewer_DragDropMedia;
            this.thumbnailViewer.ListViewSortingChanged += thumbnailViewer_ListViewSortingChanged;
            this.thumbnailViewer.ContextMenuOpening += thumbnailViewer_ContextMenuOpening;
            this.thumbnailViewer.ColumnCountChanged += thumbnailViewer_ColumnCountChanged;
            this.thumbnailViewer.ColumnReordered += thumbnailViewer_ColumnReordered;

            this.TrackBarPane.ValueChanged += new EventHandler(this.trackBarPane_ValueChanged);
            this.TrackBarPane.MouseDown += this.trackBarPane_MouseDown;

            this.LibraryView.Load += new EventHandler(this.LibraryView_Load);
            this.LibraryView.VisibleChanged += new EventHandler(this.LibraryView_VisibleChanged);
            this.LibraryView.Layout += new LayoutEventHandler(LibraryView_Layout);

            this.MinimumResize.Click += this.minimumResize_Click;
            this.MaximumResize.Click += this.maximumResize_Click;
            this.SendButton.Click += new EventHandler(this.sendButton_Click);
            this.YouTubeButton.Click += this.youTubeButton_Click;
            this.FlickrButton.Click += this.flickrButton_Click;
            this.DeleteButton.Click += new EventHandler(this.deleteButton_Click);
            this.ThumbnailViewModeButton.Click += new EventHandler(this.thumbnailViewModeButton_Click);
            this.ListViewModeButton.Click += new EventHandler(this.listViewModeButton_Click);
            this.ViewButton.Click += new EventHandler(this.viewButton_Click);

            this.BottomPane.Click += new EventHandler(this.panel_Click);
            this.ThumbnailPane.Click += new EventHandler(this.panel_Click);
            this.ThumbnailResizerPane.Click += new EventHandler(this.panel_Click);
            this.ThumbTrackbarPane.Click += new EventHandler(this.panel_Click);
            this.FlowLayoutRightPanel.Click += new EventHandler(this.panel_Click);
            this.ExtendedDividerPanel.Click += new EventHandler(this.panel_Click);
            this.FlowLayoutLeftPanel.Click += new EventHandler(this.panel_Click);
            this.LeftPanel.Click += new EventHandler(this.panel_Click);
            // Every pane click moves focus back to the thumbnail viewer through SetFocus.
            this.HeaderPane.Click += new EventHandler(this.panel_Click);

            this.ThumbTrackbarPane.Paint += trackBarPane_Paint;
            this.FlowLayoutRightPanel.Paint += flowLayoutRightPanel_Paint;
            this.FlowLayoutLeftPanel.Paint += flowLayoutLeftPanel_Paint;
            this.BottomPane.Paint += BottomPane_Paint;
			HeaderPane.Paint += headerPane_Paint;
        }

        /// <summary>
        /// Sets captions from resources and asks the injected publishing plugin manager for the
        /// YouTube and Flickr attributes (name, icon and supported media types). The supported-type
        /// lists must be loaded before SetMediaType is called for Video or Picture.
        /// </summary>
        protected void InitStrings()
        {
            this.DeleteButton.Text = Resources.RemoveCaption;
            this.ViewModeLabel.Text = Resources.ViewModeCaption;
            this.SendButton.Text = Resources.SendCaption;
            this.ViewButton.Text = Resources.ViewCaption;
            ToolTip.SetToolTip(this.ViewButton, Resources.ViewCaption);
            this.ThumbnailSizeLabel.Text = Resources.ThumbnailSizeCaption;
            // YouTube
            IPublishingPluginManager manager = DTInject.Kernel.Get<IPublishingPluginManager>();
            IAttributes att = manager.GetAttributes(PublishType.YouTube);
            this.YouTubeButton.Text = att.Name;
            this.YouTubeButton.Image = att.Icon;
            youTubeSupportedMediaTypes = att.SupportedMediaTypes;
            // Flickr
            IAttributes attributes = manager.GetAttributes(PublishType.Flickr);
            this.FlickrButton.Text = attributes.Name;
            this.FlickrButton.Image = attributes.Icon;
            flickrSupportedMediaTypes = attributes.SupportedMediaTypes;
        }

        public void SetSendEnabling(bool enable)
        {
        }

        #region ILibraryView members

        public string HeaderText
        {
            get { return this.FolderNameLabel.Text; }
            set { this.FolderNameLabel.Text = value; }
        }

        /// <summary>
        /// Stores the media type and then adjusts the view button and bottom pane. The field is
        /// assigned before the switch, so an unsupported value is still stored when
        /// UnsupportedMediaType is thrown. Video and Audio hide the view button; only Picture shows
        /// it with the view caption, icon and tooltip.
        /// </summary>
        public void SetMediaType(MediaType type)
        {
            mediaType = type;
            switch (mediaType)
            {
                case MediaType.Unknown:
                case MediaType.Video:
                case MediaType.Audio:
                    ViewButton.Visible = false;
                    break;
                case MediaType.Picture:
                    ViewButton.Text = Resources.ViewCaption;
                    ViewButton.Image = Resources.view;
                    ViewButton.Visible = true;
                    ToolTip.SetToolTip(ViewButton, Resources.ViewPictures);
                    break;
                default:
                    throw new UnsupportedMediaType();
            }

            // Audio and Unknown hide the whole footer. Video and Picture show it, and each publish
            // button is visible only if its plugin lists the current type; for example, a Picture
            // library shows the Flickr button only if Flickr's supported types contain Picture.
            if (mediaType == MediaType.Audio || mediaType == MediaType.Unknown)
            {
                BottomPane.Hide();
            }
            else
            {
                BottomPane.Show();
                SetButtonVisible(YouTubeButton, youTubeSupportedMediaTypes.Contains(mediaType));
                SetButtonVisible(FlickrButton, flickrSupportedMediaTypes.Contains(mediaType));
            }
        }

        // get the number of selected items in the view
        public int SelectedMediaCount
        {
            get { return this.thumbnailViewer.SelectedMediaCount; }
        }

        // add the set of items to the thumbnail viewer
        public void AddRange(IList<IMedia> items)
        {
            // Off the UI thread the call is re-posted asynchronously and returns at once, so the
            // items may not be visible yet when the caller continues.
            if (LibraryView.InvokeRequired)
            {
                LibraryView.BeginInvoke(new AddRangeDelegate(AddRange), new object[] { items });
                return;
            }
            this.thumbnailViewer.AddRange(items);
            SetCount(this.thumbnailViewer.MediaCount, false);
        }

        // clear the set of items from the thumbnail viewer
        public virtual void ClearLibraryItems()
        {
            if (LibraryView.InvokeRequired)
            {
                LibraryView.BeginInvoke(new MethodInvoker(ClearLibraryItems));
                return;
            }
            ItemsCountLabel.Text = string.Empty;

            thumbnailViewer.ShowNoMediaWarning(false, false);			// clear out the warning text
            this.thumbnailViewer.ClearMedia();							// clear out the media list

            YouTubeButton.Enabled = false;
            FlickrButton.Enabled = false;
        }

        // update the count in the footer pane, and update the visibility of the 'no media' message as well
        public void SetCount(int itemsCount, bool loading)
        {
            if (LibraryView.InvokeRequired)
            {
                LibraryView.BeginInvoke(new SetCountDelegate(SetCount), new object[] { itemsCount, loading });
                return;
            }
            // The label is cleared first, so a count of zero leaves it empty, because the text is
            // only set again for a nonzero count.
            ItemsCountLabel.Text = string.Empty;
            
			bool noMedia = itemsCount == 0;						// no media selected
            ViewButton.Enabled = !noMedia;						// enalbe/disable the view button
            thumbnailViewer.ShowNoMediaWarning(noMedia, loading && itemsCount == 0);			// show/hide the 'no media selected' message

			if (!noMedia)
			{
				SetItemsCountLabelText(itemsCount);					// set the 'no of media' message in the footer panel
            }
        }

        // returns all of the media in the library that are selected
        public IList<IMedia> SelectedMedia
        {
            get { return this.thumbnailViewer.SelectedMedia(); }
        }

        // returns all of the media selected of the specified type
        public IList<IMedia> SelectedMediaOfType(MediaType type)
        {
            return this.thumbnailViewer.SelectedMediaOfType(type);
        }

        // returns the indices of the currently seleced media
        public IList<int> SelectedMediaIndices
        {
            get { return this.thumbnailViewer.SelectedMediaIndices(); }
        }

        // start a drag and drop operation
        public void DoDragDrop(string key)
        {
            thumbnailViewer.DoDragDrop(key);
        }

        // select all of the giles in the library
        public void SelectAllMedia()
        {
            thumbnailViewer.SelectAll();
        }

        // refresh the display for a single media item (if it's in the library)
        public void RefreshMedia(IMedia media, bool refreshThumbnail)
        {
            if (LibraryView.InvokeRequired)
            {
                LibraryView.BeginInvoke(new RefreshMediaDelegate(RefreshMedia), new object[] { media, refreshThumbnail });
                return;
            }
            this.thumbnailViewer.RefreshMedia(media, refreshThumbnail);
        }

        /// <summary>
        /// Removes the items and recomputes the footer and warning from the viewer's remaining
        /// count. It does not marshal, so it is meant to be called on the UI thread.
        /// </summary>
        public void RemoveMedia(ICollection<IMedia> mediaList)
        {
            thumbnailViewer.RemoveMedia(mediaList);
            SetCount(thumbnailViewer.MediaCount, false);			// refresh the UI display
        }

        // change the play/view caption and icon shown at the top of this panel, depending on the kind of item that is selected
        public void SetViewPlayVisibleStatus(MediaType mediaItemType)
        {
            if (mediaItemType == MediaType.Picture)
            {
                ToolTip.SetToolTip(ViewButton, Resources.ViewPictures);
                ViewButton.Text = Resources.ViewCaption;
            }
            else
            {
                ToolTip.SetToolTip(ViewButton, Resources.PlayMedia);
                ViewButton.Text = Resources.PlayCaption;
            }
        }

        /// <summary>
        /// Setting the track bar value raises ValueChanged whenever the value actually changes,
        /// which in turn raises ResizeItems.
        /// </summary>
        public void SetThumbnailIconSize(int size)
        {
            TrackBarPane.Value = size;
        }

        public void RemoveSelection(IMedia item)
        {
            thumbnailViewer.DeselectMedia(item);
        }

        public void ClearSelection()
        {
            thumbnailViewer.DeselectAll();
        }

        public void SetPlaybackBadge(int index, PlaybackBadge playState)
        {
            this.thumbnailViewer.SetPlaybackBadge(index, playState);
        }

        public void ClearPlaybackBadges()
        {
            this.thumbnailViewer.ClearPlaybackBadges();
        }

        // give the focus to the thumbnail viewer
        public void SetFocus()
        {
            Form parentForm = LibraryView.FindForm();
            if (parentForm != null) parentForm.ActiveControl = thumbnailViewer;
            thumbnailViewer.SetFocus();
        }

        public void SetDeletingEnable(bool deleting)
        {
            DeleteButton.Enabled = deleting;
        }

        #endregion

        #region event operations
        /// <summary>
        /// Each event starts with an empty handler, so the forwarding methods below can raise them
        /// without a null check.
        /// </summary>
        public event DragEventHandler DragEnterView = delegate { };
        public event DragEventHandler DragOverView = delegate { };
        public event DragEventHandler DragDropView = delegate { };
        public event ItemDragEventHandler ItemDragView = delegate { };
        public event EventHandler<MediaItemsEventArgs> SendMedia = delegate { };
        public event EventHandler<PublishMediaItemsEventArgs> PublishMediaItems = delegate { };
        public event EventHandler DeleteItems = delegate { };
        public event EventHandler<ThumbnailResizeEventArgs> ResizeItems = delegate { };
        public event EventHandler<ViewModeEventArgs> ViewModeChange = delegate { };
        public event EventHandler<KeyEventArgs> KeyDownMedia = delegate { };
        public event EventHandler<KeyEventArgs> KeyUpMedia = delegate { };
        public event KeyPressEventHandler KeyPressMedia = delegate { };
        public event EventHandler Activated = delegate { };
        public event EventHandler<ViewMediaEventArgs> ViewMediaItems = delegate { };
        public event EventHandler SelectionChanged = delegate { };
        public event EventHandler<ListViewSortingChangedEventArgs> ListViewSortingChanged = delegate { };
        public event EventHandler<ContextMenuOpeningEventArgs> ContextMenuOpening = delegate { };
        public event EventHandler<ColumnCountChangedArgs> ColumnCountChanged = delegate { };
        public event ColumnReorderedEventHandler ColumnReordered = delegate { }; 

        // fire the 'drag drop' event
        private void thumbnailViewer_DragDropMedia(object sender, DragEventArgs e)
        {
            DragDropView(sender, e);
        }

        // fire the 'drag enter' event
        private void thumbnailViewer_DragEnterMedia(object sender, DragEventArgs e)
        {
            DragEnterView(sender, e);
        }

        // propagate drag events
        private void thumbnailViewer_DragOverMedia(object sender, DragEventArgs e)
        {
            DragOverView(sender, e);
        }

        void thumbnailViewer_ListViewSortingChanged(object sender, ListViewSortingChangedEventArgs e)
        {
            ListViewSortingChanged(sender, e);
        }

        void thumbnailViewer_ContextMenuOpening(object sender, ContextMenuOpeningEventArgs e)
        {
            ContextMenuOpening(sender, e);
        }

        void thumbnailViewer_ColumnCountChanged(object sender, ColumnCountChangedArgs e)
        {
            ColumnCountChanged(sender, e);
        }

        void thumbnailViewer_ColumnReordered(object sender, ColumnReorderedEventArgs e)
        {
            ColumnReordered(sender, e);
        }

        private void thumbnailViewer_OnViewMedia(object sender, ViewMediaEventArgs e)
        {
            ViewMediaItems(sender, e);
        }

        // fire the 'selection changed' event
        private void thumbnailViewer_ListViewItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            bool enableUpload = thumbnailViewer.SelectedMediaCount > 0;
            YouTubeButton.Enabled = enableUpload;
            FlickrButton.Enabled = enableUpload;
            SelectionChanged(this, EventArgs.Empty);
        }
        
        // fire the key press events for thumbnail viewer

        private void thumbnailViewer_KeyPressMedia(object sender, KeyPressEventArgs e)
        {
            KeyPressMedia(sender, e);
        }

        private void thumbnailViewer_KeyDownMedia(object sender, KeyEventArgs e)
        {
            KeyDownMedia(sender, e);
        }

        private void thumbnailViewer_KeyUpMedia(object sender, KeyEventArgs e)
        {
            KeyUpMedia(sender, e);
        }


        #endregion

        #region control/panel level events

        // onload handler - do some form init
        void LibraryView_Load(object sender, System.EventArgs e)
        {
            // this is needed is there's a problem in the designer (it can fail to initainse thumnailViewer)
            if (thumbnailViewer == null) thumbnailViewer = new ThumbnailViewer();

            thumbnailViewer.Dock = System.Windows.Forms.DockStyle.Fill;
            ThumbnailPane.Controls.Add(this.thumbnailViewer);			// embed the thumbnail viewer in the panel on the left
            thumbnailViewer.NoMediaWarningText = string.Empty;			// don't show 'no media' warning
            thumbnailViewer.LoadingWarningText = Resources.LoadingWarningText;
        }

        // paint handler for footer
        private void BottomPane_Paint(object sender, PaintEventArgs e)
        {
            // paint the horizontal separators
            CommonItemsPaint.PaintFooterPane(e.Graphics, BottomPane, false);
        }
        // paint handler for header pane
        private void headerPane_Paint(object sender, PaintEventArgs e)
        {
            // paint the horizontal separators
            CommonItemsPaint.PaintHeaderPane(e.Graphics, HeaderPane, true);
        }


        // paint handler for the slider bar
        private void trackBarPane_Paint(object sender, PaintEventArgs e)
        {
            // Draws an outer stroke in mid-grey along a band 10 pixels high starting one pixel
            // below the top of the pane, across its full client width; the brush and pen are
            // disposed after each paint.
            Graphics g = e.Graphics;
            Control pane = (Control)sender;
            Rectangle backgroundRect = new Rectangle(0, 1, pane.ClientRectangle.Width, 10);
            using (SolidBrush backBrush = new SolidBrush(Color.FromArgb(132, 132, 132)))
            using (Pen penEdge = new Pen(backBrush))
            {
                ExtendedGraphics.DrawOuterStroke(g, backgroundRect, penEdge, 4f);							// upper stroke
            }
        }

        // update the footer pane with the item count
        private void SetItemsCountLabelText(int countItems)
        {
            // Counts above one use the plural resource and everything else uses the singular one.
            // SetCount never passes zero here, so the singular form is used only for one item. The
            // chosen resource is a format string that receives the count.
            string text;
            if (countItems > 1)
            {
                switch (mediaType)
                {
                    case MediaType.Video:
                        text = Resources.CountVideos;
                        break;
                    case MediaType.Audio:
                        text = Resources.CountAudioFiles;
                        break;
                    case MediaType.Picture:
                        text = Resources.CountPictures;
                        break;
                    case MediaType.Unknown:
                        text = Resources.CountFiles;
                        break;
                    default:
                        throw new UnsupportedMediaType();
                }
            }
            else
            {
                switch (mediaType)
                {
                    case MediaType.Video:
                        text = Resources.CountVideo;
                        break;
                    case MediaType.Audio:
                        text = Resources.CountAudioFile;
                        break;
                    case MediaType.Picture:
                        text = Resources.CountPicture;
                        break;
                    case MediaType.Unknown:
                        text = Resources.CountFile;
                        break;
                    default:
                        throw new UnsupportedMediaType();
                }
            }
            // The count is formatted with the current UI culture. The label and header are
            // refreshed at once so the new text is painted without waiting for the next paint
            // cycle.
            ItemsCountLabel.Text = string.Format(System.Globalization.CultureInfo.CurrentUICulture, text, countItems.ToString(System.Globalization.CultureInfo.CurrentUICulture));
            ItemsCountLabel.Refresh();
            HeaderPane.Refresh();
        }

        private void OnItemDrag(object sender, ItemDragEventArgs e)
        {
            ItemDragView(sender, e);
        }

        // process click on the send media to youtube button
        private void youTubeButton_Click(object sender, EventArgs e)
        {
            // Publishes the current selection to YouTube; the handler of PublishMediaItems decides
            // what to do with it.
            PublishMediaItemsEventArgs eventArg = new PublishMediaItemsEventArgs(thumbnailViewer.SelectedMedia(), PublishType.YouTube);
            PublishMediaItems(sender, eventArg);
        }

        // process click on the send media to flickr button
        private void flickrButton_Click(object sender, EventArgs e)
        {
            PublishMediaItemsEventArgs eventArg = new PublishMediaItemsEventArgs(thumbnailViewer.SelectedMedia(), PublishType.Flickr);
            PublishMediaItems(sender, eventArg);
        }

        // process click on the send button - fire a 'SendMedia' event passing the list of currently selected items
        private void sendButton_Click(object sender, EventArgs e)
        {
            // The selection is taken at click time, so handlers receive whatever is selected when
            // the button is pressed.
            MediaItemsEventArgs eventArg = new MediaItemsEventArgs(thumbnailViewer.SelectedMedia());
            SendMedia(sender, eventArg);
        }

        // process click on delete button - fire a 'DeleteItems' event
        private void deleteButton_Click(object sender, EventArgs e)
        {
            DeleteItems(sender, e);
        }

        // fire a 'ResizeItems' event when the value of the resize slider control is changed
        private void trackBarPane_ValueChanged(object sender, EventArgs e)
        {
            // Raised for every change of the slider value, whether it comes from dragging, the min
            // or max buttons, SetThumbnailIconSize or the mouse-down jump.
            ThumbnailResizeEventArgs arg = new ThumbnailResizeEventArgs();
            arg.ResizeValue = ((UltraTrackBar)sender).Value;
            ResizeItems(sender, arg);
        }

        // process click on the thumbnail view mode button
        private void thumbnailViewModeButton_Click(object sender, EventArgs e)
        {
            // Acts only if thumbnail mode is not already on: it switches the toggle pair, shows
            // the size slider and raises ViewModeChange. The viewer's own mode is not changed
            // here; that is left to whoever handles the event and sets ViewMode.
            if (ThumbnailViewModeButton.ToggleState == State.Off)
            {
                ThumbnailViewModeButton.ToggleState = State.On;
                ListViewModeButton.ToggleState = State.Off;
                ViewModeEventArgs viewModeArg = new ViewModeEventArgs(ListViewMode.Thumbnail);
                ThumbnailResizerPane.Visible = true;
                ViewModeChange(sender, viewModeArg);
            }
        }

        // get/set the view mode
        public ListViewMode ViewMode
        {
            get { return thumbnailViewer.ViewMode; }
            set
            {
                if (value == ListViewMode.Detail)
                {				// switch to list view
                    // Buttons are flipped only when they disagree with the requested mode, so
                    // setting the mode it is already in leaves the toggles as they are.
                    if (ListViewModeButton.ToggleState == State.Off)
                    {
                        ListViewModeButton.ToggleState = State.On;
                        ThumbnailViewModeButton.ToggleState = State.Off;
                    }
                    ThumbnailResizerPane.Visible = false;
                }
                else
                {															// switch to thumbnail view
                    if (ListViewModeButton.ToggleState == State.On)
                    {
                        ListViewModeButton.ToggleState = State.Off;
                        ThumbnailViewModeButton.ToggleState = State.On;
                    }
                    ThumbnailResizerPane.Visible = true;
                }

                thumbnailViewer.ViewMode = value;										// set the new view mode
            }
        }

        public void SetSorting(ColumnId columnId, bool sortAscending)
        {
            thumbnailViewer.SetSorting(columnId, sortAscending);
        }

        public void GetSorting(out ColumnId columnId, out bool sortAscending)
        {
            thumbnailViewer.GetSorting(out columnId, out sortAscending);
        }

        /// <summary>
        /// Hides any inherited Refresh; re-posts itself to the UI thread if needed and then
        /// refreshes the hosting control.
        /// </summary>
        public new void Refresh()
        {
            if (LibraryView.InvokeRequired)
            {
                LibraryView.BeginInvoke(new MethodInvoker(Refresh));
                return;
            }
            LibraryView.Refresh();
        }

        public void RefreshColumns()
        {
            thumbnailViewer.RefreshColumns();
        }

        // process click on the list view mode button
        private void listViewModeButton_Click(object sender, EventArgs e)
        {
            // Mirror of the thumbnail button: acts only when list mode is off, hides the size
            // slider because thumbnail size does not apply in detail view, and raises
            // ViewModeChange with Detail.
            if (ListViewModeButton.ToggleState == State.Off)
            {
                ThumbnailViewModeButton.ToggleState = State.Off;
                ListViewModeButton.ToggleState = State.On;
                ViewModeEventArgs viewModeArg = new ViewModeEventArgs(ListViewMode.Detail);
                ThumbnailResizerPane.Visible = false;
                ViewModeChange(sender, viewModeArg);
            }
        }

        private void flowLayoutRightPanel_Paint(object sender, PaintEventArgs e)
        {
            CommonItemsPaint.PaintFooterPane(e.Graphics, FlowLayoutRightPanel, false);
        }

        private void flowLayoutLeftPanel_Paint(object sender, PaintEventArgs e)
        {
            CommonItemsPaint.PaintFooterPane(e.Graphics, FlowLayoutLeftPanel, false);
        }

        // process mouse down on the slider control part
        private void trackBarPane_MouseDown(object sender, MouseEventArgs e)
        {
            // Maps the click x position onto the slider range with integer arithmetic. With Width
            // 200 and MaxValue 10 the divisor is 200*10/10 = 200, so a click at x = 150 gives
            // 1500/200 = 7. The result is capped at MaxValue.
            int oldValue = TrackBarPane.Value, maxValue = TrackBarPane.MaxValue, newValue = ((e.X * 10)) / (TrackBarPane.Width * 10 / maxValue);
            if (newValue > maxValue) newValue = maxValue;
            // Jumps only when the new value is at least 3 away from the current one. From 5, a
            // click giving 7 does nothing, while from 3 it moves to 7. Smaller moves are left to
            // the track bar's own handling.
            if (newValue <= oldValue - 3 || newValue >= oldValue + 3) TrackBarPane.Value = newValue;
        }

        // process the 'maximum resize' button event (set the icon size to max)
        private void maximumResize_Click(object sender, EventArgs e)
        {
            TrackBarPane.Value = TrackBarPane.MaxValue;
        }

        // process the 'minimum resize' button event (set the icon size to min)
        private void minimumResize_Click(object sender, EventArgs e)
        {
            TrackBarPane.Value = TrackBarPane.MinValue;
        }

		// process the 'view media' button click
		private void viewButton_Click(object sender, EventArgs e)
		{
            // Sends the full list, the selection and the position of the first selected item in
            // the full list. With items A, B, C and B selected the index is 1; with nothing
            // selected it stays -1.
            IList<IMedia> mediaList = thumbnailViewer.GetMediaList();
            IList<IMedia> selectedMedia = thumbnailViewer.SelectedMedia();
            int index = -1;
            if (selectedMedia.Count > 0) index = mediaList.IndexOf(selectedMedia[0]);
            // SelectedMedia is queried a second time here rather than reusing selectedMedia.
            this.ViewMediaItems(sender, new ViewMediaEventArgs(mediaList, thumbnailViewer.SelectedMedia(), index));
		}

        void LibraryView_VisibleChanged(object sender, EventArgs e)
        {
            // Raised on every visibility change, both when the view is shown and when it is
            // hidden.
            this.Activated(sender, e);
        }

		// onlayout handler - center resizer horizontally otherwise it stops being
		//									 centered ½ way thru a resize
        void LibraryView_Layout(object sender, LayoutEventArgs e)
        {
            // Layout is suspended while the resizer is moved, so moving it does not start nested
            // layout passes. The pane is centered under the footer and then shifted 40 pixels
            // left: with a footer 600 wide and a resizer 200 wide, x = 300 - 100 - 40 = 160.
            LibraryView.SuspendLayout();
            int xPos = (BottomPane.Width / 2) - (ThumbnailResizerPane.Width / 2) - 40;
            ThumbnailResizerPane.Location = new Point(xPos, ThumbnailResizerPane.Top);
            LibraryView.ResumeLayout(true);
            // Focus returns to the viewer after every layout pass of the view.
            thumbnailViewer.Focus();
        }

        // handle panel click (give the focus to this library view)
        private void panel_Click(object sender, EventArgs e)
        {
            SetFocus();
        }

        #endregion

        #region helper functions
        /// <summary>
        /// Sets one button's visibility, then shows the divider only if at least one of the Flickr,
        /// YouTube or Send buttons is visible.
        /// </summary>
        private void SetButtonVisible(Button button, bool visible)
        {
            button.Visible = visible;
            ExtendedDividerPanel.Visible = FlickrButton.Visible || YouTubeButton.Visible || SendButton.Visible;
        }

        #endregion
        #region IDisposable Members

        /// <summary>
        /// Disposes the thumbnail viewer on every call, whatever the value of disposing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            thumbnailViewer.Dispose();
        }

        #endregion

        /// <summary>
        /// More than one item uses the plural alert, formatted with the viewer's current selection
        /// count; otherwise the singular alert is used. It returns the result of the shared action
        /// dialog, whose confirm button uses the delete caption.
        /// </summary>
        public bool ShowRemoveMediaAlert(int removeCount)
        {
            string caption;
            if (removeCount > 1)
            {
                caption = string.Format(System.Globalization.CultureInfo.CurrentUICulture, Resources.RemoveItemsAlert, thumbnailViewer.SelectedMedia().Count);
            }
            else
            {
                caption = Resources.RemoveItemAlert;
            }
            string title = Resources.DeleteMediaTitle;
            return CommonDesktopFunctions.ShowActionDialog(title, caption, Resources.DeleteCaption);
        }

        /// <summary>
        /// Shows a modal OK message with a warning icon, using the caller's dialog caption as its
        /// title.
        /// </summary>
        public void ShowNoMediaSelectedToRemoveAlert(string dialogCaption)
        {
            string message = Resources.NoMediaSelectedToRemoveAlert;
            MessageBox.Show(message, dialogCaption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1, 0, false);
        }

        public void SelectMediaList(ICollection<IMedia> mediaList)
        {
            thumbnailViewer.SelectMediaList(mediaList);
        }

        /// <summary>
        /// Returns whatever the viewer reports for selecting the item.
        /// </summary>
        public bool SelectMedia(IMedia media)
        {
            return thumbnailViewer.SelectMedia(media);
        }

        /// <summary>
        /// Changes the viewer's tile size directly, without moving the track bar or raising
        /// ResizeItems.
        /// </summary>
        public void ResizeThumbnails(Size newSize)
        {
            thumbnailViewer.TileImageListSize(newSize);
        }

    	/// <summary>
    	/// Passes the column layout and the set of available columns straight to the viewer.
    	/// </summary>
    	public void SetColumnLayout(IList<ColumnInfo> columnLayout, ColumnId availableColumns)
    	{
    		thumbnailViewer.SetColumnLayout(columnLayout, availableColumns);
    	}
	}
}
