/*
 * Keeps a MediaListView's column headers in step with a ColumnInfo layout list, and handles
 * sorting, resizing, reordering, showing and hiding columns from a context menu, and star-rating
 * edits in Rating cells in Details view. SetColumnLayout must run before anything else: it stores
 * the layout and builds one header per entry. Every later change edits ColumnLayout and
 * MediaListView.Columns at the same index, so both lists keep one order. ContextMenuOpening
 * records an insert position that the show/hide handler reads later. A mouse-down on a Rating cell
 * starts StarRatings tracking, and the commit saves the media.
 */
namespace LanviRo.Desktop.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using System.Drawing.Design;
    using System.Windows.Forms;
    using Solbenex.Components.Common;
    using Solbenex.Repository;
    using LanviRo.Model.Implementation;
    using LanviRo.Model.Interfaces;
    using LanviRo.Desktop.Controls.Properties;

    /// <summary>
    /// IMouseHook is implemented explicitly, so callers reach the hook methods through the
    /// MouseHook property or a cast.
    /// </summary>
    public sealed class ThumbnailViewerColumns : IMouseHook
    {
        #region Variables
        /// <summary>
        /// The list view whose Columns collection mirrors ColumnLayout entry for entry. Header
        /// index i always describes ColumnLayout[i].
        /// </summary>
        private readonly MediaListView MediaListView;
        readonly StarRatings starRatings = new StarRatings (true);
        /// <summary>
        /// Written by FillColumnsMenu when the menu opens, and read later by OnShowHideColumn when
        /// a menu entry is clicked.
        /// </summary>
        private int columnInsertIndex;
        /// <summary>
        /// True while OnColumnReordered moves a header by removing and reinserting it. This makes
        /// OnColumnWidthChanged ignore the width events that the move raises.
        /// </summary>
        private bool isReorderingColumns;
        #endregion

        #region Public Properties
        /// <summary>
        /// Each event starts with an empty delegate, so raising it with no subscribers does not
        /// throw.
        /// </summary>
        public event EventHandler<ColumnCountChangedArgs> ColumnCountChanged = delegate { };
        public event EventHandler<ListViewSortingChangedEventArgs> ListViewSortingChanged = delegate { };
        public event ColumnReorderedEventHandler ColumnReordered = delegate { };

        /// <summary>
        /// Null until SetColumnLayout runs. It holds the caller's list itself, so reorders and
        /// show/hide edits change that same list.
        /// </summary>
        public IList<ColumnInfo> ColumnLayout { get; private set; }
        /// <summary>
        /// A ColumnId flag set of columns that may appear. It starts as all columns and is replaced
        /// by SetColumnLayout.
        /// </summary>
        private ColumnId AvailableColumns { get; set; }
        public StarRatings StarRatings { get { return starRatings; } }
        public IMouseHook MouseHook { get { return this; } }
        #endregion

        #region Constructor
        /// <summary>
        /// Subscribes to the list view's header events. The handlers index ColumnLayout, which is
        /// safe because headers exist only after SetColumnLayout has added them.
        /// </summary>
        public ThumbnailViewerColumns(MediaListView mediaListView)
        {
            MediaListView = mediaListView;
            AvailableColumns = ColumnId.AllColumns;
            MediaListView.ColumnWidthChanged += OnColumnWidthChanged;
            MediaListView.ColumnReordered += OnColumnReordered;
            MediaListView.ColumnWidthChanging += OnColumnWidthChanging;
            MediaListView.ColumnClick += OnColumnClick;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Rebuilds the headers from scratch: it clears the list view's columns, adds one header
        /// per layout entry in order, then applies the stored widths and stretches the last column.
        /// </summary>
        public void SetColumnLayout(IList<ColumnInfo> newColumnLayout, ColumnId availableColumns)
        {
            AvailableColumns = availableColumns;

            // Turns Scrollable off and then back to its previous value before the columns are
            // replaced.
            var scrollable = MediaListView.Scrollable;
            MediaListView.Scrollable = false;
            MediaListView.Scrollable = scrollable;
            
            ColumnLayout = newColumnLayout;

            MediaListView.Columns.Clear();
            AddColumns();
            
            ResizeColumns();
        }

        /// <summary>
        /// Widens the last column to take whatever display width the other columns leave. For
        /// example, with a display width of 600 and the other columns summing to 450, the last
        /// column gets 150, but only if 150 exceeds its minimum. If the others already fill the
        /// display, nothing changes.
        /// </summary>
        public void SetLastColumnWidthToFill()
        {
            if (MediaListView.Columns.Count == 0)
                return;

            int widthToFill = 0;
            // The loop stops one short of the end, so only the columns before the last are summed.
            for (int f=0; f<MediaListView.Columns.Count-1; f++)
                widthToFill += MediaListView.Columns[f].Width;

            if (widthToFill < MediaListView.DisplayRectangle.Width)
            {
                int lastColumnIndex = MediaListView.Columns.Count - 1;
                int width = MediaListView.DisplayRectangle.Width - widthToFill;
                // When the remaining space is not larger than the minimum (110 for date columns),
                // the width is left alone. If the list is scrollable, Scrollable is switched off
                // and on again.
                if (width > MinimumFillColumnWidth (lastColumnIndex))
                {
                    MediaListView.Columns[lastColumnIndex].Width = width;
                }
                else
                {
                    if (MediaListView.Scrollable)
                    {
                        MediaListView.Scrollable = false;
                        MediaListView.Scrollable = true;
                    }
                }
            }
        }

        /// <summary>
        /// Before any sort has been set, columnId is the enum's default value. sortAscending is
        /// true only when Sorting is exactly Ascending, so None reports false.
        /// </summary>
        public void GetSorting(out ColumnId columnId, out bool sortAscending)
        {
            columnId = sortColumnID;
            sortAscending = (MediaListView.Sorting == SortOrder.Ascending);
        }

        /// <summary>
        /// Looks up the layout position of the requested column. If the column is not in the
        /// layout, index stays 0 and the first column becomes the sort column.
        /// </summary>
        public void SetSorting(ColumnId columnIDSort, bool sortAscending)
        {
            var index = 0;
            for (var i = 0; i < ColumnLayout.Count; i++)
            {
                if (ColumnLayout[i].ColumnId != columnIDSort)
                    continue;
                index = i;
                break;
            }
            
            SetSortingCommon(index, sortAscending ? SortOrder.Ascending : SortOrder.Descending);
        }

        /// <summary>
        /// The clicked column's index plus one makes new columns insert to the right of the clicked
        /// header. A click outside every header gives -1 + 1 = 0, which FillColumnsMenu raises to
        /// its minimum.
        /// </summary>
        public void ContextMenuOpening(ContextMenuOpeningEventArgs e)
        {
            var index = GetColumnIndex(e.Location) + 1;
            FillColumnsMenu(e.ContextMenu.Items, index);   
        }

        /// <summary>
        /// Returns null when the factory hits one of the exceptions it catches.
        /// </summary>
        public MediaListViewItem CreateMediaListViewItem(IMedia media)
        {
            return MediaListViewItemFactory.CreateMediaListViewItem (media, ShowItemTitle (), ColumnLayout);
        }

        public bool UpdateMediaListViewItem(MediaListViewItem mediaListViewItem, IMedia media)
        {
            return MediaListViewItemFactory.UpdateMediaListViewItem (mediaListViewItem, media, ShowItemTitle (), ColumnLayout);
        }

        public void UpdateMediaListViewSubItems(MediaListViewItem item)
        {
            MediaListViewItemFactory.UpdateMediaListViewSubItems (item, ColumnLayout);
        }

        public bool ShowItemTitle(View viewMode)
        {
            // The item title shows only in Details view and only when the first column is not the
            // UserOrdering column.
            return ((viewMode == View.Details) && (ColumnLayout[0].ColumnId != ColumnId.UserOrdering));
        }

        private bool ShowItemTitle()
        {
            return ShowItemTitle(MediaListView.View);
        }
        #endregion

        #region Columns Context Menu
        /// <summary>
        /// Clamps the insert position past the fixed leading columns, then adds one checkable entry
        /// per toggleable available column. Example: with UserOrdering and Indicator both
        /// available, the minimum is 3, so a request for index 1 is stored as 3.
        /// </summary>
        private void FillColumnsMenu (ToolStripItemCollection contextMenuItems, int insertIndex)
        {
            int minInsertIndex = 1;    
            var available = (int) AvailableColumns;
            if ((available & (int) ColumnId.UserOrdering) != 0)
                ++minInsertIndex;
            if ((available & (int) ColumnId.Indicator) != 0)
                ++minInsertIndex;
            // Stored for OnShowHideColumn, which inserts the chosen column at this position.
            columnInsertIndex = Math.Max (insertIndex, minInsertIndex);

            // UserOrdering, Indicator and Name can never be toggled, so they never get menu entries.
            available &= ~((int) ColumnId.UserOrdering | (int) ColumnId.Indicator | (int) ColumnId.Name);
            // bit starts at the lowest flag and doubles each pass. Only bits set in the reduced
            // available mask produce entries.
            var bit = 1;
            var all = (int) ShownColumns;
            // Walks each flag bit up to Indicator, so columns with higher bits never reach the menu.
            for (; bit <= (int) ColumnId.Indicator; bit <<= 1)
            {
                if ((available & bit) == 0)
                    continue;
                var columnId = (ColumnId)bit;
                var shown = (bit & all) != 0;
                // The entry is checked when the column is already in the layout. Clicking it calls
                // OnShowHideColumn, which toggles the column.
                var toolStripMenuItem = CommonControlsFunctions.CreateMenuItemCheckable (ColumnIdToName (columnId), columnId, OnShowHideColumn, shown);
                InsertSorted (contextMenuItems, toolStripMenuItem);
            }
        }

        /// <summary>
        /// Inserts before the first existing item whose Name is greater in a case-insensitive
        /// comparison, and otherwise appends. Calling it for each entry keeps the new entries in
        /// order among the existing items.
        /// </summary>
        private static void InsertSorted (ToolStripItemCollection contextMenuItems, ToolStripItem showHideColumn)
        {
            var index = 0;
            foreach (ToolStripItem menuItem in contextMenuItems)
            {
                if (String.Compare (menuItem.Name, showHideColumn.Name, true) > 0)
                {
                    contextMenuItems.Insert (index, showHideColumn);
                    return;
                }
                ++index;
            }
            contextMenuItems.Add (showHideColumn);
        }
        #endregion

        #region Imagery
        /// <summary>
        /// Header image indexes set by SetupColumnImages. Setting -1 leaves a header without an
        /// image.
        /// </summary>
        private const int ascendingImageIndex = 3;
        private const int descendingImageIndex = 4;
        private const int orderedImageIndex = 5;
        private const int messyImageIndex = 6;
        private const int noImageIndex = -1;
        #endregion

        #region ListView Sorting
        /// <summary>
        /// The ColumnId of the current sort column. Besides sorting, MinimumColumnWidth and
        /// OnColumnClick read it.
        /// </summary>
        private ColumnId sortColumnID;

        /// <summary>
        /// Records the sort column, sets the header images, resets Sorting to force a redraw,
        /// installs a comparer when not in virtual mode, raises ListViewSortingChanged and
        /// refreshes. Sorting still receives newSortOrder even when the UserOrdering rule below
        /// forces sortAscending to true.
        /// </summary>
        private void SetSortingCommon(int columnIndex, SortOrder newSortOrder)
        {
            var sortAscending = (newSortOrder == SortOrder.Ascending);
            sortColumnID = ColumnLayout[columnIndex].ColumnId;

            // The UserOrdering column has only one order, so it is always treated as ascending.
            if (sortColumnID == ColumnId.UserOrdering)
                sortAscending = true;

            MediaListView.BeginUpdate();

            // BeginUpdate and EndUpdate wrap the image changes, so all headers change in one
            // repaint.
            SetupColumnImages (columnIndex, sortAscending);

            MediaListView.EndUpdate();

            // force columns redraw when only sorting order is changed (colum ID remains the same)
            MediaListView.Sorting = SortOrder.None;
            MediaListView.Sorting = newSortOrder;

            // In virtual mode no ListViewItemSorter is set.
            if (!MediaListView.VirtualMode)
                MediaListView.ListViewItemSorter = new MediaListviewComparer(sortColumnID, sortAscending);

            // Subscribers get the adjusted direction, so a UserOrdering sort always reports
            // ascending.
            ListViewSortingChanged (this, new ListViewSortingChangedEventArgs (sortColumnID, sortAscending));
            
            // refresh the view after sorting
            MediaListView.Refresh();
        }
        #endregion

        #region ListView Resizing

        /// <summary>
        /// Copies a user's width change into ColumnLayout and then refits the last column. It
        /// returns early when the stored width already matches, which covers the widths that
        /// SetLastColumnWidthToFill and ResizeColumns write themselves.
        /// </summary>
        void OnColumnWidthChanged(object sender, ColumnWidthChangedEventArgs e)
        {
            if (isReorderingColumns)
                return;
            if (ColumnLayout[e.ColumnIndex].Width == MediaListView.Columns[e.ColumnIndex].Width)
                return;
            ColumnLayout[e.ColumnIndex].Width = MediaListView.Columns[e.ColumnIndex].Width;
            SetLastColumnWidthToFill();
        }

        /// <summary>
        /// The header text width in an 8-point font of the list's family, plus 5. The sort column
        /// gets 18 more, which is where SetupColumnImages puts the sort image. For example, text 40
        /// pixels wide gives 45, or 63 on the sort column.
        /// </summary>
        private int MinimumColumnWidth(int columnIndex)
        {
            const int extra = 18;
            var hdr = MediaListView.Columns[columnIndex];
            int width;
            using (var font = new Font(MediaListView.Font.FontFamily, 8))
                width = TextRenderer.MeasureText(hdr.Text, font).Width;
            if (sortColumnID == ColumnLayout[columnIndex].ColumnId)
                width += extra;
            return width + 5;
        }

        /// <summary>
        /// Date columns need at least 110 pixels before the last column is widened to fill. Other
        /// columns use their header-text minimum.
        /// </summary>
        private int MinimumFillColumnWidth(int columnIndex)
        {
            var columnID = ColumnLayout[columnIndex].ColumnId;

            // To allow the dates to be drawn, only show
            // if more space left
            if ((columnID == ColumnId.CreationDate) || (columnID == ColumnId.DateAdded) || (columnID == ColumnId.LastPlayedDate))
                return 110;
            return MinimumColumnWidth(columnIndex);
        }

        /// <summary>
        /// Blocks every resize of the last column and of the fixed columns by restoring the stored
        /// width. For other columns it clamps a drag below the text minimum to that minimum.
        /// </summary>
        void OnColumnWidthChanging(object sender, ColumnWidthChangingEventArgs e)
        {
            var columnId = ColumnLayout[e.ColumnIndex].ColumnId;
            // The last column, which fills the remaining space, and the fixed UserOrdering,
            // Indicator and Rating columns cannot be resized by the user.
            if (e.ColumnIndex == (ColumnLayout.Count - 1) ||
                columnId == ColumnId.UserOrdering ||
                columnId == ColumnId.Indicator ||
                columnId == ColumnId.Rating)
            {
                e.NewWidth = ColumnLayout[e.ColumnIndex].Width;
                e.Cancel = true;
                return;
            }

            // Cancel is set together with NewWidth, so a too-narrow drag stops at the minimum
            // instead of shrinking further.
            var minimumColumnWidth = MinimumColumnWidth(e.ColumnIndex);
            if (e.NewWidth < minimumColumnWidth)
            {
                e.NewWidth = minimumColumnWidth;
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Performs the reorder by hand and then cancels the native one. Because the native reorder
        /// is always cancelled, display index equals collection index, and both lists can be edited
        /// at the same positions. Moves into or out of the first two positions are refused.
        /// </summary>
        void OnColumnReordered(object sender, ColumnReorderedEventArgs e)
        {
            if (e.OldDisplayIndex == 0 || e.NewDisplayIndex == 0 ||
                e.OldDisplayIndex == 1 || e.NewDisplayIndex == 1)
            {
                e.Cancel = true;
                return;
            }

            // Removing and inserting a header raises width events. The flag keeps
            // OnColumnWidthChanged from writing those events into ColumnLayout while it is
            // mid-move.
            isReorderingColumns = true;

            var columnInfo = ColumnLayout[e.OldDisplayIndex];
            ColumnLayout.RemoveAt(e.OldDisplayIndex);
            ColumnLayout.Insert(e.NewDisplayIndex, columnInfo);

            // The header is moved in the same way as its ColumnInfo and then given its stored
            // width back.
            var columnHeader = MediaListView.Columns[e.OldDisplayIndex];
            MediaListView.Columns.RemoveAt(e.OldDisplayIndex);
            MediaListView.Columns.Insert(e.NewDisplayIndex, columnHeader);
            columnHeader.Width = columnInfo.Width;

            isReorderingColumns = false;

            ColumnReordered(this, e);

            // Cancelled even on success, because the header has already been moved by removal and
            // insertion.
            e.Cancel = true;
        }

        /// <summary>
        /// Clicking the current sort column flips its direction, and clicking any other column
        /// sorts it ascending. Indicator headers ignore clicks.
        /// </summary>
        void OnColumnClick(object sender, ColumnClickEventArgs e)
        {
            if (ColumnLayout[e.Column].ColumnId == ColumnId.Indicator)
                return;

            SortOrder newSortOrder;
            if (ColumnLayout[e.Column].ColumnId == sortColumnID)
            {
                newSortOrder = (MediaListView.Sorting == SortOrder.Ascending
                                    ? SortOrder.Descending
                                    : SortOrder.Ascending);
            }
            else
            {
                newSortOrder = SortOrder.Ascending;
            }

            SetSortingCommon(e.Column, newSortOrder);
        }

        /// <summary>
        /// Adds HorizontalScrollPosition to X, then returns the first header whose rectangle spans
        /// that X. It returns -1 when none does.
        /// </summary>
        private int GetColumnIndex(Point pt)
        {
            pt.X += MediaListView.HorizontalScrollPosition;

            for (int f = 0; f < MediaListView.Columns.Count; f++)
            {
                var rect = MediaListView.GetHeaderItemRect(f);
                if (pt.X >= rect.X && pt.X < rect.X + rect.Width)
                    return f;
            }
            return -1;
        }
        #endregion

        #region Column helper methods
        /// <summary>
        /// The ColumnId flags of every column in the layout, combined with OR.
        /// </summary>
        ColumnId ShownColumns
        {
            get
            {
                var shownColumns = (ColumnId) 0;
                foreach (ColumnInfo columnInfo in ColumnLayout)
                    shownColumns |= columnInfo.ColumnId;
                return shownColumns;
            }
        }

        /// <summary>
        /// Applies the stored widths to the headers, then stretches the last column to fill.
        /// </summary>
        private void ResizeColumns()
        {
            int startIndex = 0;

            // A leading Indicator or UserOrdering column gets a fixed 20 pixel width instead of its
            // stored width.
            var firstColumnId = ColumnLayout[0].ColumnId;
            if (firstColumnId == ColumnId.Indicator ||
                firstColumnId == ColumnId.UserOrdering)
            {
                startIndex = 1;
                MediaListView.Columns[0].Width = 20;
            }

            // Starts at 1 when the first column had its width fixed above, so its stored width is
            // not applied.
            for (int f = startIndex; f < ColumnLayout.Count; f++)
                MediaListView.Columns[f].Width = ColumnLayout[f].Width;

            SetLastColumnWidthToFill();
        }

        /// <summary>
        /// Every UserOrdering header that is not sorted shows the unsorted-order image, and the
        /// others are cleared. The sorted header shows the ordered image if it is UserOrdering, and
        /// otherwise the ascending or descending image.
        /// </summary>
        private void SetupColumnImages(int columnIndex, bool ascending)
        {
            //set image of sorted column to ascending or descending and others to none
            foreach (ColumnHeader colHeader in MediaListView.Columns)
                if (colHeader.Index != columnIndex)
                    colHeader.ImageIndex = (IsPlayListUserOrderingColumn (colHeader.Index) ? messyImageIndex : noImageIndex);

            int imageIndex;
            if (IsPlayListUserOrderingColumn (columnIndex))
                imageIndex = orderedImageIndex;
            else
                imageIndex = ascending ? ascendingImageIndex : descendingImageIndex;

            MediaListView.Columns[columnIndex].ImageIndex = imageIndex;
        }

        private bool IsPlayListUserOrderingColumn(int columnIndex)
        {
            return (ColumnLayout[columnIndex].ColumnId == ColumnId.UserOrdering);
        }

        /// <summary>
        /// Adds one header per layout entry in layout order. This sets up the index-for-index match
        /// the other methods rely on.
        /// </summary>
        void AddColumns()
        {
            foreach (ColumnInfo columnInfo in ColumnLayout)
            {
                var columnHeader = CreateColumn(columnInfo);
                MediaListView.Columns.Add(columnHeader);
            }
        }

        /// <summary>
        /// Builds a header titled with the column's display name and right-aligns Size and
        /// Duration.
        /// </summary>
        private static ColumnHeader CreateColumn(ColumnInfo columnInfo)
        {
            var columnHeader = new ColumnHeader { Text = ColumnIdToName (columnInfo.ColumnId) };
            if ((columnInfo.ColumnId == ColumnId.Size) ||
                columnInfo.ColumnId == ColumnId.Duration)
            {
                // HACK: add some space to make header text align correctly when set to right alignment
                columnHeader.Text += "   ";
                columnHeader.TextAlign = HorizontalAlignment.Right;
            }

            // MouseDownHook reads the ColumnId from Tag to find Rating columns.
            columnHeader.Tag = columnInfo.ColumnId;
            columnHeader.Width = columnInfo.Width;

            return columnHeader;
        }

        /// <summary>
        /// UserOrdering and Indicator get empty header text. Any ColumnId without a case throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        internal static string ColumnIdToName (ColumnId columnId)
        {
            switch (columnId)
            {
                case ColumnId.Name:
                    return Resources.Name;
                case ColumnId.Artist:
                    return Resources.Artist;
                case ColumnId.Album:
                    return Resources.Album;
                case ColumnId.Genre:
                    return Resources.Genre;
                case ColumnId.AlbumArtist:
                    return Resources.AlbumArtist;
                case ColumnId.Size:
                    return Resources.Size;
                case ColumnId.CreationDate:
                    return Resources.DateCreated;
                case ColumnId.TrackNumber:
                    return Resources.TrackNumber;
                case ColumnId.UserOrdering:
                    return String.Empty;
                case ColumnId.Composer:
                    return Resources.Composer;
                case ColumnId.DateAdded:
                    return Resources.DateAdded;
                case ColumnId.DiscNumber:
                    return Resources.DiscNumber;
                case ColumnId.FileFormat:
                    return Resources.FileFormat;
                case ColumnId.LastPlayedDate:
                    return Resources.LastPlayedDate;
                case ColumnId.PlayCount:
                    return Resources.PlayCount;
                case ColumnId.SkipCount:
                    return Resources.SkipCount;
                case ColumnId.Rating:
                    return Resources.Rating;
                case ColumnId.Year:
                    return Resources.Year;
                case ColumnId.BPM:
                    return Resources.BPM;
                case ColumnId.Duration:
                    return Resources.Time;
                case ColumnId.Indicator:
                    return String.Empty;
                default:
                    throw new ArgumentOutOfRangeException("columnId");
            }
        }
        #endregion

        #region Event handlers
        /// <summary>
        /// Adds the clicked column if the layout lacks it, and removes it otherwise. It then refits
        /// the last column and raises ColumnCountChanged with the direction taken.
        /// </summary>
        private void OnShowHideColumn(object sender, EventArgs e)
        {
            var columnID = (ColumnId)((ToolStripDropDownItem)sender).Tag;

            // The column counts as shown when its bit is present in the layout's combined flags.
            var show = (int)(columnID & ShownColumns) == 0;

            if (show)
            {
                // Reset the last column width to make room for new column
                var lastColumnIndex = MediaListView.Columns.Count - 1;
                if (lastColumnIndex >= 0)
                {
                    // Shrinks the last column back to its default width, so the inserted column is
                    // not pushed out by a stretched last column.
                    var width = ColumnInfo.GetDefaultWidth(ColumnLayout[lastColumnIndex].ColumnId);
                    ColumnLayout[lastColumnIndex].Width = width;
                    MediaListView.Columns[lastColumnIndex].Width = width;
                }

                var columnInfo = new ColumnInfo(columnID);
                // Uses the position FillColumnsMenu recorded when the menu opened. ColumnLayout,
                // the existing items' subitems and the headers are all changed at that same index.
                ColumnLayout.Insert(columnInsertIndex, columnInfo);
                // Only non-virtual items hold subitems, so only they get a new cell for the
                // column.
                if (!MediaListView.VirtualMode)
                    MediaListViewItemFactory.InsertColumn (MediaListView, columnInsertIndex, columnInfo);
                MediaListView.Columns.Insert(columnInsertIndex, CreateColumn(columnInfo));
            }
            else
            {
                // Finds the column's layout index, which is also its header index and subitem
                // index, and removes it from each list.
                for (var i = 0; i < ColumnLayout.Count; i++)
                {
                    if (ColumnLayout[i].ColumnId != columnID)
                        continue;
                    MediaListView.Columns.RemoveAt (i);
                    ColumnLayout.RemoveAt (i);
                    if (MediaListView.VirtualMode)
                        break;
                    MediaListViewItemFactory.RemoveColumn (MediaListView, i);
                    break;
                }
            }

            // Runs after both adding and removing, so the last column takes up the changed space.
            SetLastColumnWidthToFill();
            ColumnCountChanged(this, new ColumnCountChangedArgs(columnID, show));
        }

        /// <summary>
        /// Claims a left-button press only in Details view, on an item, in a Rating column after
        /// the first. It selects just that item, works out the cell's bounds and hands the press to
        /// StarRatings. It returns true once tracking begins.
        /// </summary>
        bool IMouseHook.MouseDownHook(Message message)
        {
            if (MediaListView.View != View.Details)
                return false;
            var wpt = CommonFunctions.PointFromLParam (message.LParam);
            var mediaListViewItem = (MediaListViewItem) MediaListView.GetItemAt (wpt.X, wpt.Y);
            var columnIndex = GetColumnIndex (wpt);
            // A columnIndex of -1 (no header under the pointer) and 0 are both rejected here.
            if ((mediaListViewItem == null) 
                || (columnIndex <= 0) 
                || (columnIndex >= ColumnLayout.Count)
                || ((ColumnId) MediaListView.Columns[columnIndex].Tag != ColumnId.Rating)
                )
                return false;

            // Clears all other selections, so the rating edit targets only the clicked item.
            foreach (int itemIndex in MediaListView.SelectedIndices)
                MediaListView.Items[itemIndex].Selected = false;
            mediaListViewItem.Selected = true;

            // The cell takes the row's vertical span and the header's horizontal span. For
            // example, a header at X 300 with a scroll of 100 gives X 200. When X is below the
            // scroll, the scroll is taken from the width instead, if the width is large enough.
            var hScrollPosition = MediaListView.HorizontalScrollPosition;
            var columnHeaderBounds = MediaListView.GetHeaderItemRect (columnIndex);
            var itemBounds = MediaListView.GetItemRect(mediaListViewItem.Index);
            itemBounds.Width = columnHeaderBounds.Width;
            itemBounds.X = columnHeaderBounds.X;
            if (itemBounds.X >= hScrollPosition)
                itemBounds.X -= hScrollPosition;
            else if (itemBounds.Width >= hScrollPosition) 
                itemBounds.Width -= hScrollPosition;
            
            // The handlers are attached on each press, and starRatingControl_CommitRatingsChange
            // detaches them.
            starRatings.RatingChanged += starRatingControl_RatingChanged;
            starRatings.CommitRatingsChange += starRatingControl_CommitRatingsChange;
            starRatings.TrackMouseDown (wpt, itemBounds, MediaListView, mediaListViewItem);
            
            return true;
        }

        /// <summary>
        /// Forwards to StarRatings only while it is tracking a press that MouseDownHook started.
        /// </summary>
        bool IMouseHook.MouseUpHook(Message message)
        {
            return starRatings.Tracking && starRatings.MouseUp(message);
        }

        bool IMouseHook.MouseMoveHook(Message message)
        {
            return starRatings.Tracking && starRatings.MouseMove(message);
        }

        /// <summary>
        /// The star count is scaled by 20 before it is stored, so 3 stars store 60. The row is then
        /// redrawn to show the new value.
        /// </summary>
        private void RatingsChange(RatingChangedEventArgs e)
        {
            var item = (MediaListViewItem)e.Tag;

            // Don't call save here, since this may get called many times while
            // dragging the star ratings
            var media = new Media(item.Media);
            // The change is applied through a new Media wrapping the item's media, inside
            // BeginUpdateMetadata.
            media.BeginUpdateMetadata(() => { media.Rating = e.Rating * 20; });
            MediaListView.RedrawItems(item.Index, item.Index, false);
        }

        void starRatingControl_RatingChanged(object sender, RatingChangedEventArgs e)
        {
            RatingsChange(e);
        }

        /// <summary>
        /// Applies the final rating, detaches both handlers so the next press starts fresh, and
        /// saves the item's media.
        /// </summary>
        void starRatingControl_CommitRatingsChange(object sender, RatingChangedEventArgs e)
        {
            RatingsChange(e);

            var ctrl = (StarRatings)sender;
            ctrl.RatingChanged -= starRatingControl_RatingChanged;
            ctrl.CommitRatingsChange -= starRatingControl_CommitRatingsChange;

            // Commit changes
            ((MediaListViewItem)e.Tag).Media.Save();
        }
        #endregion

        /// <summary>
        /// Builds and refreshes list items from media. Item Text stands for the first layout
        /// column, and each later column becomes one subitem.
        /// </summary>
        static class MediaListViewItemFactory
        {
            /// <summary>
            /// Returns null instead of an item when the update fails.
            /// </summary>
            public static MediaListViewItem CreateMediaListViewItem(IMedia media, bool showItemTitle, IList<ColumnInfo> columnLayout)
            {
                var mediaListViewItem = new MediaListViewItem();
                return UpdateMediaListViewItem (mediaListViewItem, media, showItemTitle, columnLayout) ? mediaListViewItem : null;
            }

            /// <summary>
            /// Clears and refills the item from the media. It returns false when a
            /// NullReferenceException, FileNotFoundException or other IOException is thrown, which
            /// can leave the item partly filled.
            /// </summary>
            public static bool UpdateMediaListViewItem(MediaListViewItem mediaListViewItem, IMedia media, bool showItemTitle, IList<ColumnInfo> columnLayout)
            {
                try
                {
                    mediaListViewItem.SubItems.Clear();
                    mediaListViewItem.Media = media;

                    // A single space stands in for the title when titles are hidden or the first
                    // column is UserOrdering.
                    mediaListViewItem.Text = (showItemTitle && columnLayout[0].ColumnId != ColumnId.UserOrdering)
                                                 ? media.Title
                                                 : " ";

                    mediaListViewItem.Name = media.Id;

                    // Missing media gets image index 7 and a "not found" tooltip. Other statuses
                    // clear the image only by not setting it here.
                    if (media.Status == MediaStatus.Missing)
                    {
                        mediaListViewItem.ImageIndex = 7;
                        mediaListViewItem.ToolTipText = String.Format("{0} ({1})", media.Title, Resources.FileNotFound);
                    }
                    else if (media.Status == MediaStatus.Downloading)
                    {
                        mediaListViewItem.ToolTipText = String.Format("{0} (Downloading...)", media.Title);
                    }
                    else
                    {
                        mediaListViewItem.ToolTipText = null;
                    }

                    // A null layout leaves the item with its text and no subitems.
                    if (columnLayout != null)
                        AddSubItems(mediaListViewItem, media, columnLayout);

                    return true;
                }
                catch (NullReferenceException)
                {
                }
                catch (FileNotFoundException)
                {
                }
                catch (IOException)
                {
                }

                return false;
            }

            /// <summary>
            /// Refreshes the text and the subitems from the media already attached to the item.
            /// </summary>
            public static void UpdateMediaListViewSubItems(MediaListViewItem item, IList<ColumnInfo> columnLayout)
            {
                item.SubItems.Clear();
                item.Text = columnLayout[0].ColumnId != ColumnId.UserOrdering ? item.Media.Title : " ";
                if (columnLayout != null)
                    AddSubItems (item, item.Media, columnLayout);
            }

            /// <summary>
            /// Skips the first layout entry because the item's Text holds it. An empty layout adds
            /// nothing, since both MoveNext calls return false.
            /// </summary>
            private static void AddSubItems(ListViewItem listViewMediaItem, IMedia media, IEnumerable<ColumnInfo> columnLayout)
            {
                var enumerator = columnLayout.GetEnumerator();
                enumerator.MoveNext();

                while (enumerator.MoveNext())
                {
                    var column = enumerator.Current;
                    AddSubItem(column, media, listViewMediaItem);
                }
            }

            private static void AddSubItem (ColumnInfo columnInfo, IMedia media, ListViewItem listViewMediaItem)
            {
                // Besides the formatted text, a Size cell keeps the raw size in Tag.
                var sValue = ViewSettings.MediaFieldToString (columnInfo.ColumnId, media);
                var subitem = new ListViewItem.ListViewSubItem {Text = sValue};
                if (columnInfo.ColumnId == ColumnId.Size)
                    subitem.Tag = media.Size;
                listViewMediaItem.SubItems.Add (subitem);
            }

            /// <summary>
            /// Inserts one formatted cell per item at the given index. Subitem 0 is the item text,
            /// so subitem indexes line up with header indexes.
            /// </summary>
            public static void InsertColumn(MediaListView mediaListView, int columnInsertIndex, ColumnInfo columnInfo)
            {
                foreach (MediaListViewItem item in mediaListView.Items)
                {
                    var sValue = ViewSettings.MediaFieldToString (columnInfo.ColumnId, item.Media);
                    var subitem = new ListViewItem.ListViewSubItem {Text = sValue};
                    item.SubItems.Insert (columnInsertIndex, subitem);
                }
            }

            /// <summary>
            /// Removes the cell at the header's index from every item.
            /// </summary>
            public static void RemoveColumn(MediaListView mediaListView, int columnRemovalIndex)
            {
                foreach (MediaListViewItem item in mediaListView.Items)
                    item.SubItems.RemoveAt (columnRemovalIndex);
            }
        }
    }

    /// <summary>
    /// Added is true when a column was shown and false when it was hidden.
    /// </summary>
    public class ColumnCountChangedArgs : EventArgs
    {
        public ColumnId ColumnId { get; private set; }
        public bool Added { get; private set; }

        public ColumnCountChangedArgs(ColumnId columnId, bool added)
        {
            ColumnId = columnId;
            Added = added;
        }
    }

    /// <summary>
    /// Carries the whole media list, the selected subset and a start index.
    /// </summary>
    public class ViewMediaEventArgs : EventArgs
    {
        public IList<IMedia> AllMedia { get; private set; }
        public IList<IMedia> SelectedMedia { get; private set; }
        public int StartIndex { get; private set; }

        public ViewMediaEventArgs(IList<IMedia> allMedia, IList<IMedia> selectedMedia, int startIndex)
        {
            AllMedia = allMedia;
            SelectedMedia = selectedMedia;
            StartIndex = startIndex;
        }
    }

    /// <summary>
    /// Ascending reflects the adjusted direction, so it is always true for UserOrdering.
    /// </summary>
    public class ListViewSortingChangedEventArgs : EventArgs
    {
        public ColumnId ColumnID { get; private set; }
        public bool Ascending { get; private set; }

        public ListViewSortingChangedEventArgs(ColumnId columnId, bool ascending)
        {
            ColumnID = columnId;
            Ascending = ascending;
        }
    }
}
