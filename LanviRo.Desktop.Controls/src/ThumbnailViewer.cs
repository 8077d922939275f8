using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using LanviRo.Model.Interfaces;
using Solbenex.Components.Common;
using Solbenex.Repository;

namespace LanviRo.Desktop.Controls
{
    /// <summary>
    /// The media list of the library, podcast, send and publish views: a MediaListView shown as
    /// thumbnails (drawn by ThumbnailRenderer) or as a details list (columns kept by
    /// ThumbnailViewerColumns), with a message in place of the list while it is empty or loading.
    /// It reports the user's keys, drags, drops, double-clicks and context menus over the media.
    /// </summary>
    public class ThumbnailViewer : UserControl
    {
        private const int MaxImageSize = 256;

        private readonly MediaListView mediaListView;
        private readonly Label warningLabel;
        private readonly ThumbnailViewerColumns columns;
        private readonly UserReorderableListViewHelper userReorderableListViewHelper;
        private readonly ImageList tileImageList = new ImageList { ColorDepth = ColorDepth.Depth32Bit };
        private readonly Dictionary<string, string> messages = new Dictionary<string, string>();
        private ListViewMode viewMode = ListViewMode.Thumbnail;
        private bool fadeThumbnails;
        private bool hideProgressIcon;

        public event ItemDragEventHandler ItemDragMedia = delegate { };
        public event KeyEventHandler KeyDownMedia = delegate { };
        public event KeyEventHandler KeyUpMedia = delegate { };
        public event KeyPressEventHandler KeyPressMedia = delegate { };
        public event EventHandler<ViewMediaEventArgs> ViewMedia = delegate { };
        public event EventHandler<ViewMediaEventArgs> DoubleClickMedia = delegate { };
        public event ListViewItemSelectionChangedEventHandler ListViewItemSelectionChanged = delegate { };
        public event DragEventHandler DragEnterMedia = delegate { };
        public event DragEventHandler DragOverMedia = delegate { };
        public event DragEventHandler DragDropMedia = delegate { };
        public event EventHandler<ContextMenuOpeningEventArgs> ContextMenuOpening = delegate { };
        public event EventHandler<MediaEventArgs> ItemButtonClick = delegate { };

        public ThumbnailViewer()
        {
            mediaListView = new MediaListView
            {
                Dock = DockStyle.Fill,
                BorderStyle = BorderStyle.None,
                HideSelection = false,
                ShowItemToolTips = true,
                AllowColumnReorder = true,
                LargeImageList = tileImageList,
                Name = "mediaListView"
            };
            warningLabel = new Label
            {
                Dock = DockStyle.Fill,
                TextAlign = ContentAlignment.MiddleCenter,
                ForeColor = Color.FromArgb(94, 94, 94),
                Visible = false,
                Name = "warningLabel"
            };
            Controls.Add(mediaListView);
            Controls.Add(warningLabel);

            columns = new ThumbnailViewerColumns(mediaListView);
            mediaListView.MouseHook = columns.MouseHook;
            userReorderableListViewHelper = new UserReorderableListViewHelper(mediaListView);

            mediaListView.ItemDrag += (sender, e) => ItemDragMedia(this, e);
            mediaListView.KeyDown += OnListKeyDown;
            mediaListView.KeyUp += (sender, e) => KeyUpMedia(this, e);
            mediaListView.KeyPress += (sender, e) => KeyPressMedia(this, e);
            mediaListView.ItemSelectionChanged += (sender, e) => ListViewItemSelectionChanged(this, e);
            mediaListView.DragEnter += (sender, e) => DragEnterMedia(this, e);
            mediaListView.DragOver += (sender, e) => DragOverMedia(this, e);
            mediaListView.DragDrop += (sender, e) => DragDropMedia(this, e);
            mediaListView.MouseDoubleClick += OnListDoubleClick;
            mediaListView.MouseUp += OnListMouseUp;

            TileImageListSize(new Size(100, 100));
            ViewMode = ListViewMode.Thumbnail;
            // The library views draw their tiles with it; the other views set their own.
            ThumbnailRenderer = new MediaThumbnailRenderer();
        }

        public event EventHandler<ListViewSortingChangedEventArgs> ListViewSortingChanged
        {
            add { columns.ListViewSortingChanged += value; }
            remove { columns.ListViewSortingChanged -= value; }
        }

        public event EventHandler<ColumnCountChangedArgs> ColumnCountChanged
        {
            add { columns.ColumnCountChanged += value; }
            remove { columns.ColumnCountChanged -= value; }
        }

        public event ColumnReorderedEventHandler ColumnReordered
        {
            add { columns.ColumnReordered += value; }
            remove { columns.ColumnReordered -= value; }
        }

        public MediaListView MediaListView
        {
            get { return mediaListView; }
        }

        public UserReorderableListViewHelper UserReorderableListViewHelper
        {
            get { return userReorderableListViewHelper; }
        }

        /// <summary>
        /// Draws the thumbnails; the viewer applies FadeThumbnails and HideProgressIcon to it.
        /// </summary>
        public ThumbnailRenderer ThumbnailRenderer
        {
            get { return mediaListView.ThumbnailRenderer; }
            set
            {
                mediaListView.ThumbnailRenderer = value;
                ApplyRendererSettings();
                mediaListView.Invalidate();
            }
        }

        public bool FadeThumbnails
        {
            get { return fadeThumbnails; }
            set
            {
                fadeThumbnails = value;
                ApplyRendererSettings();
                mediaListView.Invalidate();
            }
        }

        public bool HideProgressIcon
        {
            get { return hideProgressIcon; }
            set
            {
                hideProgressIcon = value;
                ApplyRendererSettings();
                mediaListView.Invalidate();
            }
        }

        /// <summary>
        /// Extra space between thumbnails, added to the thumbnail size.
        /// </summary>
        public int ListViewItemDefaultWidthSpacing { get; set; }

        public int ListViewItemDefaultHeightSpacing { get; set; }

        /// <summary>
        /// Shown in place of the list when it has no media.
        /// </summary>
        public string NoMediaWarningText { get; set; }

        /// <summary>
        /// Shown in place of the list while the media are still loading.
        /// </summary>
        public string LoadingWarningText { get; set; }

        public override bool AllowDrop
        {
            get { return mediaListView.AllowDrop; }
            set { mediaListView.AllowDrop = value; }
        }

        public ListViewMode ViewMode
        {
            get { return viewMode; }
            set
            {
                viewMode = value;
                mediaListView.BeginUpdate();
                mediaListView.View = value == ListViewMode.Detail ? View.Details : View.LargeIcon;
                mediaListView.FullRowSelect = value == ListViewMode.Detail;
                if (columns.ColumnLayout != null)
                    RefreshColumns();
                ApplySpacing();
                mediaListView.EndUpdate();
            }
        }

        public int MediaCount
        {
            get { return mediaListView.VirtualMode ? mediaListView.VirtualListSize : mediaListView.Items.Count; }
        }

        public int SelectedMediaCount
        {
            get { return mediaListView.SelectedIndices.Count; }
        }

        /// <summary>
        /// Sets the size of the thumbnails (at most 256 pixels a side), which the list's owner drawing
        /// reads as its tile size.
        /// </summary>
        public void TileImageListSize(Size size)
        {
            tileImageList.ImageSize = new Size(Math.Min(size.Width, MaxImageSize), Math.Min(size.Height, MaxImageSize));
            mediaListView.TileSize = tileImageList.ImageSize;
            ApplySpacing();
            mediaListView.Invalidate();
        }

        private void ApplySpacing()
        {
            if (mediaListView.View != View.LargeIcon || !mediaListView.IsHandleCreated)
                return;
            Size size = tileImageList.ImageSize;
            SafeNativeMethods.SetSpacing(size.Height + ListViewItemDefaultHeightSpacing, size.Width + ListViewItemDefaultWidthSpacing, mediaListView.Handle);
        }

        private void ApplyRendererSettings()
        {
            if (mediaListView.ThumbnailRenderer == null)
                return;
            mediaListView.ThumbnailRenderer.FadeThumbnail = fadeThumbnails;
            mediaListView.ThumbnailRenderer.HideProgressIcon = hideProgressIcon;
        }

        #region Media

        public MediaListViewItem CreateMediaListViewItem(IMedia media)
        {
            if (columns.ColumnLayout != null)
                return columns.CreateMediaListViewItem(media);
            return new MediaListViewItem { Media = media, Text = media.Title, Name = media.Id, ToolTipText = media.Title };
        }

        /// <summary>
        /// Adds the media; items that cannot be read are left out.
        /// </summary>
        public void AddRange(IEnumerable<IMedia> mediaList)
        {
            var items = new List<ListViewItem>();
            foreach (IMedia media in mediaList)
            {
                MediaListViewItem item = CreateMediaListViewItem(media);
                if (item != null)
                    items.Add(item);
            }
            mediaListView.BeginUpdate();
            mediaListView.Items.AddRange(items.ToArray());
            mediaListView.EndUpdate();
        }

        public void RemoveMedia(IEnumerable<IMedia> mediaList)
        {
            mediaListView.BeginUpdate();
            foreach (IMedia media in mediaList)
            {
                MediaListViewItem item = FindItem(media);
                if (item == null)
                    continue;
                DisposeThumbnail(item);
                mediaListView.Items.Remove(item);
                messages.Remove(media.Id);
            }
            mediaListView.EndUpdate();
        }

        public void ClearMedia()
        {
            if (!mediaListView.VirtualMode)
            {
                foreach (MediaListViewItem item in mediaListView.Items)
                    DisposeThumbnail(item);
                mediaListView.Items.Clear();
            }
            messages.Clear();
        }

        /// <summary>
        /// The media in list order.
        /// </summary>
        public IList<IMedia> GetMediaList()
        {
            var mediaList = new List<IMedia>();
            for (int i = 0; i < MediaCount; i++)
                mediaList.Add(((MediaListViewItem)mediaListView.Items[i]).Media);
            return mediaList;
        }

        /// <summary>
        /// Re-reads the media's row; the thumbnail is loaded again when asked.
        /// </summary>
        public void RefreshMedia(IMedia media, bool refreshThumbnail)
        {
            MediaListViewItem item = FindItem(media);
            if (item == null)
                return;
            if (refreshThumbnail)
                DisposeThumbnail(item);
            if (columns.ColumnLayout != null)
                columns.UpdateMediaListViewItem(item, media);
            else
                item.Media = media;
            mediaListView.RedrawItems(item.Index, item.Index, false);
        }

        /// <summary>
        /// Rebuilds every row's column texts, after the layout or the view changed.
        /// </summary>
        public void RefreshColumns()
        {
            if (mediaListView.VirtualMode || columns.ColumnLayout == null)
                return;
            mediaListView.BeginUpdate();
            foreach (MediaListViewItem item in mediaListView.Items)
                columns.UpdateMediaListViewSubItems(item);
            mediaListView.EndUpdate();
        }

        /// <summary>
        /// A status message for the media, shown as its tool tip.
        /// </summary>
        public void SetMessage(IMedia media, string message)
        {
            messages[media.Id] = message;
            MediaListViewItem item = FindItem(media);
            if (item != null)
                item.ToolTipText = message;
        }

        /// <summary>
        /// The list asks the handler for its items from now on.
        /// </summary>
        public void EnterVirtualMode(RetrieveVirtualItemEventHandler retrieveVirtualItemEventHandler)
        {
            ClearMedia();
            mediaListView.RetrieveVirtualItem += retrieveVirtualItemEventHandler;
            mediaListView.VirtualMode = true;
        }

        /// <summary>
        /// The number of items of the virtual list; the selection is cleared unless kept.
        /// </summary>
        public void SetVirtualListSize(int virtualListSize, bool keepSelection)
        {
            if (!keepSelection)
                mediaListView.SelectedIndices.Clear();
            mediaListView.VirtualListSize = virtualListSize;
            mediaListView.Invalidate();
        }

        #endregion

        #region Selection

        public IList<IMedia> SelectedMedia()
        {
            var selected = new List<IMedia>();
            foreach (int index in mediaListView.SelectedIndices)
                selected.Add(((MediaListViewItem)mediaListView.Items[index]).Media);
            return selected;
        }

        public IList<IMedia> SelectedMediaOfType(MediaType type)
        {
            var selected = new List<IMedia>();
            foreach (IMedia media in SelectedMedia())
            {
                if (media.Type == type)
                    selected.Add(media);
            }
            return selected;
        }

        public IList<int> SelectedMediaIndices()
        {
            var indices = new List<int>();
            foreach (int index in mediaListView.SelectedIndices)
                indices.Add(index);
            return indices;
        }

        public void SelectAll()
        {
            mediaListView.BeginUpdate();
            for (int i = 0; i < MediaCount; i++)
                mediaListView.Items[i].Selected = true;
            mediaListView.EndUpdate();
        }

        public void DeselectAll()
        {
            mediaListView.SelectedIndices.Clear();
        }

        public void DeselectMedia(IMedia media)
        {
            MediaListViewItem item = FindItem(media);
            if (item != null)
                item.Selected = false;
        }

        /// <summary>
        /// Selects the media alone and scrolls it into view; false when the list does not hold it.
        /// </summary>
        public bool SelectMedia(IMedia media)
        {
            MediaListViewItem item = FindItem(media);
            if (item == null)
                return false;
            DeselectAll();
            item.Selected = true;
            item.Focused = true;
            item.EnsureVisible();
            return true;
        }

        public void SelectMediaList(IEnumerable<IMedia> mediaList)
        {
            DeselectAll();
            MediaListViewItem first = null;
            foreach (IMedia media in mediaList)
            {
                MediaListViewItem item = FindItem(media);
                if (item == null)
                    continue;
                item.Selected = true;
                if (first == null)
                    first = item;
            }
            if (first != null)
            {
                first.Focused = true;
                first.EnsureVisible();
            }
        }

        public void SelectFirstItem()
        {
            DeselectAll();
            if (MediaCount == 0)
                return;
            mediaListView.Items[0].Selected = true;
            mediaListView.Items[0].Focused = true;
            mediaListView.Items[0].EnsureVisible();
        }

        public void EnsureVisible(IMedia media)
        {
            MediaListViewItem item = FindItem(media);
            if (item != null)
                item.EnsureVisible();
        }

        public void SetFocus()
        {
            mediaListView.Focus();
        }

        #endregion

        #region Sorting, columns, badges

        public void SetColumnLayout(IList<ColumnInfo> columnLayout, ColumnId availableColumns)
        {
            columns.SetColumnLayout(columnLayout, availableColumns);
            RefreshColumns();
        }

        public void SetSorting(ColumnId columnId, bool sortAscending)
        {
            columns.SetSorting(columnId, sortAscending);
        }

        /// <summary>
        /// Sorts by the comparer's order; the flag only marks the order as ascending or not.
        /// </summary>
        public void SetSorting(IComparer comparer, bool sortAscending)
        {
            mediaListView.Sorting = sortAscending ? SortOrder.Ascending : SortOrder.Descending;
            if (!mediaListView.VirtualMode)
                mediaListView.ListViewItemSorter = comparer;
        }

        public void GetSorting(out ColumnId columnId, out bool sortAscending)
        {
            columns.GetSorting(out columnId, out sortAscending);
        }

        /// <summary>
        /// Groups the media by type (music, pictures, videos ...), by title within a type.
        /// </summary>
        public void SetSortingOnMediaType()
        {
            SetSorting(new MediaTypeComparer(), true);
        }

        public void SetPlaybackBadge(int index, PlaybackBadge playbackBadge)
        {
            if (index < 0 || index >= MediaCount)
                return;
            ClearPlaybackBadges();
            ((MediaListViewItem)mediaListView.Items[index]).PlaybackBadge = playbackBadge;
        }

        public void ClearPlaybackBadges()
        {
            if (mediaListView.VirtualMode)
                return;
            foreach (MediaListViewItem item in mediaListView.Items)
                item.PlaybackBadge = PlaybackBadge.Stopped;
        }

        #endregion

        /// <summary>
        /// Shows the no-media text, or the loading text while loading, in place of the list.
        /// </summary>
        public void ShowNoMediaWarning(bool noMedia, bool loading)
        {
            string text = loading ? LoadingWarningText : (noMedia ? NoMediaWarningText : null);
            bool show = (noMedia || loading) && !string.IsNullOrEmpty(text);
            warningLabel.Text = show ? text : string.Empty;
            warningLabel.Visible = show;
            mediaListView.Visible = !show;
            if (show)
                warningLabel.BringToFront();
        }

        /// <summary>
        /// Drags the selected media, carrying the clipboard key. Inside a list whose rows the user
        /// may reorder, the drag also moves rows.
        /// </summary>
        public void DoDragDrop(string key)
        {
            if (userReorderableListViewHelper.AllowRowReorder)
                userReorderableListViewHelper.DoDragDrop(key);
            else
                mediaListView.DoDragDrop(key, DragDropEffects.Copy | DragDropEffects.Move);
        }

        private MediaListViewItem FindItem(IMedia media)
        {
            if (media == null || mediaListView.VirtualMode)
                return null;
            int index = mediaListView.Items.IndexOfKey(media.Id);
            return index >= 0 ? (MediaListViewItem)mediaListView.Items[index] : null;
        }

        private static void DisposeThumbnail(MediaListViewItem item)
        {
            if (item.Thumbnail != null)
            {
                item.Thumbnail.Dispose();
                item.Thumbnail = null;
            }
        }

        private ViewMediaEventArgs CreateViewMediaEventArgs(int startIndex)
        {
            return new ViewMediaEventArgs(GetMediaList(), SelectedMedia(), startIndex);
        }

        private void OnListKeyDown(object sender, KeyEventArgs e)
        {
            KeyDownMedia(this, e);
            if (!e.Handled && e.KeyCode == Keys.Enter && SelectedMediaCount > 0)
            {
                e.Handled = true;
                ViewMedia(this, CreateViewMediaEventArgs(mediaListView.SelectedIndices[0]));
            }
        }

        private void OnListDoubleClick(object sender, MouseEventArgs e)
        {
            ListViewItem item = mediaListView.GetItemAt(e.X, e.Y);
            if (e.Button == MouseButtons.Left && item != null)
                DoubleClickMedia(this, CreateViewMediaEventArgs(item.Index));
        }

        private void OnListMouseUp(object sender, MouseEventArgs e)
        {
            var item = mediaListView.GetItemAt(e.X, e.Y) as MediaListViewItem;
            if (e.Button == MouseButtons.Left && item != null && item.Media != null && mediaListView.View != View.Details &&
                ThumbnailRenderer.IsMouseOverButton(item, e.Location))
            {
                ItemButtonClick(this, new MediaEventArgs(item.Media));
                return;
            }
            if (e.Button == MouseButtons.Right)
                ShowContextMenu(item, e.Location);
        }

        private void ShowContextMenu(MediaListViewItem item, Point location)
        {
            if (item != null && !item.Selected)
            {
                DeselectAll();
                item.Selected = true;
            }
            bool columnsMenu = item == null && mediaListView.View == View.Details && columns.ColumnLayout != null;
            if (item == null && !columnsMenu)
                return;
            // Over an item the menu is the owner's; over the empty details list it shows or hides
            // columns.
            var contextMenu = new ContextMenuStrip();
            var args = new ContextMenuOpeningEventArgs(contextMenu, item != null ? item.Media : null, item != null ? item.Index : -1, location);
            if (columnsMenu)
                columns.ContextMenuOpening(args);
            else
                ContextMenuOpening(this, args);
            if (args.Cancel || contextMenu.Items.Count == 0)
            {
                contextMenu.Dispose();
                return;
            }
            contextMenu.Closed += (sender, e) => BeginInvoke(new MethodInvoker(contextMenu.Dispose));
            contextMenu.Show(mediaListView, location);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ClearMedia();
                userReorderableListViewHelper.Dispose();
                tileImageList.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Orders list items by media type, then by title.
        /// </summary>
        private sealed class MediaTypeComparer : IComparer
        {
            public int Compare(object x, object y)
            {
                IMedia mediaX = ((MediaListViewItem)x).Media;
                IMedia mediaY = ((MediaListViewItem)y).Media;
                int result = mediaX.Type.CompareTo(mediaY.Type);
                return result != 0 ? result : MediaComparer.CompareMedia(mediaX, mediaY, ColumnId.Name, true, null);
            }
        }
    }
}
