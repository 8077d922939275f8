/*
 * Wraps a PersistentLibraryViewImpl user control, hands its child controls to LibraryViewBase
 * through overridden properties, and re-raises the control's search, filter, category,
 * deactivation and drag events as this object's own events. SetSearchItems fills the four category
 * list boxes, moving itself onto the UI thread when needed. Selection changes and mouse presses in
 * those boxes all go through HandleSearchCategorySelected, which uses previousIndex and
 * previousSearchCategory to drop repeated selections. SaveState and RestoreState bracket work that
 * alters the media list: SaveState can start a BeginUpdate that RestoreState always ends, and
 * together they reapply the top item, selection and focus.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Solbenex.Components.Common;
using Solbenex.Repository;
using LanviRo.Desktop.Classes;
using LanviRo.Desktop.Controls;
using LanviRo.Desktop.Forms;
using LanviRo.Desktop.Interfaces;
using LanviRo.Model.Interfaces;

namespace LanviRo.Desktop.Views
{
	/// <summary>
	/// Summary description for LibraryView.
	/// </summary>
	class PersistentLibraryView : LibraryViewBase, IPersistentLibraryView
	{
		#region Private and Protected members

		/// <summary>
		/// Index of the last category item reported through SearchCategorySelected, or -1 for none.
		/// SetSearchItems resets it to -1, so after a refill the first selection is reported even
		/// if it has the same index as before.
		/// </summary>
		private int previousIndex = -1;
		private readonly PersistentLibraryViewImpl libraryView;
		/// <summary>
		/// Built in the constructor with one list box per SearchCategory value. SetSearchItems
		/// looks boxes up here, so a category not in the map throws KeyNotFoundException.
		/// </summary>
		private readonly IDictionary<SearchCategory, ListBox> categoryToViewMap;
		/// <summary>
		/// Holds the enum's default value until the first selection. Because previousIndex starts
		/// at -1 and only indexes of 0 or more are handled, that first selection is never treated
		/// as a repeat.
		/// </summary>
		private SearchCategory previousSearchCategory;
		/// <summary>
		/// Prompt text shown in the search box for each filter. It is built once in the constructor
		/// and read by SetSearchFilter.
		/// </summary>
		private readonly IDictionary<FilterItems, string> searchPrompts;

		/// <summary>
		/// Each of these overrides returns one child control of the wrapped libraryView, so the
		/// base class reaches that control's children through these properties.
		/// </summary>
		protected override ExtendedPanel ThumbnailPane {
			get { return libraryView.thumbnailPane; }
		}

		protected override ExtendedPanel HeaderPane {
			get { return libraryView.headerPane; }
		}

		protected override ExtendedButton SendButton {
			get { return libraryView.sendButton; }
		}

		protected override ExtendedButton ViewButton {
			get { return libraryView.viewButton; }
		}

		protected override ExtendedButton ThumbnailViewModeButton {
			get { return libraryView.thumbnailViewModeButton; }
		}

		protected override Label ViewModeLabel {
			get { return libraryView.viewModeLabel; }
		}

		protected override Label ThumbnailSizeLabel {
			get { return libraryView.thumbnailSizeLabel; }
		}

		protected override Label FolderNameLabel {
			get { return libraryView.folderNameLabel; }
		}

		protected override ExtendedButton DeleteButton {
			get { return libraryView.deleteButton; }
		}

		protected override ExtendedPanel ThumbnailResizerPane {
			get { return libraryView.thumbnailResizerPane; }
		}

		protected override Infragistics.Win.UltraWinEditors.UltraTrackBar TrackBarPane {
			get { return libraryView.trackBarPane; }
		}

		protected override ExtendedPanel BottomPane {
			get { return libraryView.bottomPane; }
		}

		protected override ExtendedPanel ThumbTrackbarPane {
			get { return libraryView.thumbTrackbarPane; }
		}

		protected override ExtendedButton ListViewModeButton {
			get { return libraryView.listViewModeButton; }
		}

		protected override ExtendedFlowLayoutPanel FlowLayoutLeftPanel {
			get { return libraryView.flowLayoutLeftPanel; }
		}

		protected override ExtendedPanel LeftPanel {
			get { return libraryView.leftPanel; }
		}

		protected override ExtendedFlowLayoutPanel FlowLayoutRightPanel {
			get { return libraryView.flowLayoutRightPanel; }
		}

		protected override ExtendedButton MaximumResize {
			get { return libraryView.maximumResize; }
		}

		protected override ExtendedButton MinimumResize {
			get { return libraryView.minimumResize; }
		}

		protected override ExtendedButton YouTubeButton {
			get { return libraryView.youTubeButton; }
		}

		protected override ExtendedButton FlickrButton {
			get { return libraryView.flickrButton; }
		}

		protected override ExtendedDividerPanel ExtendedDividerPanel {
			get {  return libraryView.extendedDividerPanel; }
		}

		protected override Label ItemsCountLabel {
			get { return libraryView.itemsCountLabel; }
		}

		protected override ToolTip ToolTip {
			get { return libraryView.toolTip; }
		}

		#endregion

		#region Public properties

		/// <summary>
		/// The Control for this view.
		/// </summary>
		public override UserControl LibraryView {
			// The wrapped control is also the control SetSearchItems checks with InvokeRequired.
			get { return libraryView; }
		}

		#endregion

		#region Public and Protected Events

		#region SearchTextChanged 

		/// <summary>
		/// Each backing delegate starts as an empty lambda, so it can be invoked directly without a
		/// null check even when nobody has subscribed.
		/// </summary>
		private EventHandler searchTextChanged = (d, e) => { };

		public event EventHandler SearchTextChanged {
			add { searchTextChanged += value; }
			remove { searchTextChanged -= value; }
		}

		#endregion

		#region FileterSearch 

		private EventHandler<FilterItemEventArgs> filterSearch = (d, e) => { };

		public event EventHandler<FilterItemEventArgs> FilterSearch {
			add { filterSearch += value; }
			remove { filterSearch -= value; }
		}
		#endregion

		#region SearchCategorySelected 

		private EventHandler<SearchCategoryEventArgs> searchCategorySelected = (d, e) => { };

		public event EventHandler<SearchCategoryEventArgs> SearchCategorySelected {
			add { searchCategorySelected += value; }
			remove { searchCategorySelected -= value; }
		}

		#endregion

		#region Deactivated

		/// <summary>
		/// The custom add and remove accessors store handlers in this field instead of the base
		/// class's event storage.
		/// </summary>
		private EventHandler deactivated = (d, e) => {};
		
		public override event EventHandler Deactivated {
			add { deactivated += value; }
			remove { deactivated -= value; }
		}

		/// <summary>
		/// Passes the wrapped control's sender through unchanged, so subscribers see the inner
		/// control rather than this object as the sender.
		/// </summary>
		private void libraryView_Deactivated (object sender, EventArgs e)
		{
			deactivated(sender, e);
		}
		#endregion

		#region Media Browser Item Drag

		private EventHandler<MediaBrowserItemDragEventArgs> mediaBrowserItemDrag = (d, e) => { };

		public event EventHandler<MediaBrowserItemDragEventArgs> MediaBrowserItemDrag {
			add { mediaBrowserItemDrag += value; }
			remove { mediaBrowserItemDrag -= value; }
		}

		/// <summary>
		/// Forwards the inner control's drag arguments unchanged, including its list box and index.
		/// </summary>
		private void libraryView_MediaBrowserItemDrag (object sender, MediaBrowserItemDragEventArgs e)
		{
			mediaBrowserItemDrag(sender, e);
		}
		#endregion
		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="PersistentLibraryView"/> class.
		/// </summary>
		public PersistentLibraryView()
		{
			// The inner control must exist before RegisterEvents, because that method hooks
			// handlers onto its child controls.
			libraryView = new PersistentLibraryViewImpl();
			RegisterEvents();
			InitStrings();

			categoryToViewMap = new Dictionary<SearchCategory, ListBox> {
				{SearchCategory.CategoryList, libraryView.categoryList},
				{SearchCategory.SubCategory1, libraryView.subCategory1},
				{SearchCategory.SubCategory2, libraryView.subCategory2},
				{SearchCategory.SubCategory3, libraryView.subCategory3}
			};
			// Builds prompts from the SearchAny resource, a space and the menu item's text.
			// FilterItems.All uses the resource alone.
			const string searchPromptFormat = "{0} {1}";
			searchPrompts = new Dictionary<FilterItems, string> {
				{ FilterItems.All, Forms.Properties.Resources.SearchAny },
				{ FilterItems.Album, string.Format(CultureInfo.CurrentUICulture, searchPromptFormat,
													               Forms.Properties.Resources.SearchAny, libraryView.searchAlbumMenuItem.Text)},
				{ FilterItems.Artist, string.Format(CultureInfo.CurrentUICulture, searchPromptFormat,
													               Forms.Properties.Resources.SearchAny, libraryView.searchArtistMenuItem.Text)},
				{ FilterItems.Genre, string.Format(CultureInfo.CurrentUICulture, searchPromptFormat,
													               Forms.Properties.Resources.SearchAny, libraryView.searchGenreMenuItem.Text)},
				{ FilterItems.Name, string.Format(CultureInfo.CurrentUICulture, searchPromptFormat,
													               Forms.Properties.Resources.SearchAny, libraryView.searchNameMenuItem.Text)}
			};
		}

		/// <summary>
		/// Calls the base registration first, then wires the inner control. It ends with
		/// RegisterClickHandlers, which attaches the list box handlers that SetSearchItems later
		/// detaches and reattaches.
		/// </summary>
		private void RegisterEvents()
		{
			base.RegisterEvents();
			libraryView.searchTextBox.SearchTextChanged += searchTextBox_TextChanged;
			libraryView.searchTextBox.SearchMenuClicked += searchTextBox_SearchMenuClicked;

			libraryView.searchAllMenuItem.Click += allToolStripMenuItem_Click;
			libraryView.searchNameMenuItem.Click += nameToolStripMenuItem_Click;
			libraryView.searchArtistMenuItem.Click += artistToolStripMenuItem_Click;
			libraryView.searchAlbumMenuItem.Click += albumToolStripMenuItem_Click;
			libraryView.searchGenreMenuItem.Click += genreToolStripMenuItem_Click;

			libraryView.searchContextMenuStrip.Opening += searchContextMenuStrip_Opening;
			
			libraryView.Deactivated += libraryView_Deactivated;
			libraryView.MediaBrowserItemDrag += libraryView_MediaBrowserItemDrag;
			libraryView.Load += libraryView_Load;
			RegisterClickHandlers();
		}

		private void libraryView_Load (object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Sets us up in virtual mode
		/// </summary>
		/// <param name="retrieveVirtualItemEventHandler">RetrieveVirtualItemEventHandler</param>
		public void EnterVirtualMode(RetrieveVirtualItemEventHandler retrieveVirtualItemEventHandler) {
			// Showing the search box is tied to entering virtual mode.
			thumbnailViewer.EnterVirtualMode(retrieveVirtualItemEventHandler);
			libraryView.searchTextBox.Show();
		}

		/// <summary>
		/// Tells the listview the total number of items available when in virtual mode
		/// </summary>
		/// <param name="virtualListSize">int</param>
		public void SetVirtualListSize(int virtualListSize) {
			thumbnailViewer.SetVirtualListSize(virtualListSize, false);
		}

		/// <summary>
		/// Creates a MediaListViewItem representing media
		/// </summary>
		/// <param name="media">Media item</param>
		/// <returns>A MediaListViewItem representing media</returns>
		public MediaListViewItem CreateMediaListViewItem(IMedia media)
		{
			return thumbnailViewer.CreateMediaListViewItem(media);
		}

		/// <summary>
		/// Saves the state of the viewer.
		/// </summary>
		/// <param name="beginUpdate">When entering an operation that will manipulate the view, pass in true to suppress screen paints
		/// while the view's state is being saved, altered, then restored.</param>
		/// <returns>A PersistentLibraryState object</returns>
		public PersistentLibraryState SaveState(bool beginUpdate) {
			// When beginUpdate is true, the caller must later call RestoreState, because that is
			// where EndUpdate is called.
			if (beginUpdate) {
				thumbnailViewer.MediaListView.BeginUpdate();
			}

			var persistentLibraryState = new PersistentLibraryState();

			// The top item is captured only in Details view. In other views TopMedia is not set
			// here.
			if (thumbnailViewer.MediaListView.View == View.Details) {
				ListViewItem topItem = thumbnailViewer.MediaListView.TopItem;
				persistentLibraryState.TopMedia = topItem != null ? ((MediaListViewItem)topItem).Media : null;
			}

			persistentLibraryState.SelectedMedia = SelectedMedia;

			// FocusIndex records the position of the focused item, not its media, or -1 when
			// nothing has focus.
			var item = (MediaListViewItem)thumbnailViewer.MediaListView.FocusedItem;
			persistentLibraryState.FocusIndex = item != null ? item.Index : -1;

			return persistentLibraryState;
		}

		/// <summary>
		/// Restores the state of the viewer.
		/// </summary>
		/// <param name="persistentLibraryState">The view's current state, previouslly captured with <see cref="SaveState"/></param>
		/// <param name="restoreState">True to restore the whole state, false to simply end the update.</param>
		public void RestoreState(PersistentLibraryState persistentLibraryState, bool restoreState)
		{
			// The selection is reapplied while painting is still suspended, before EndUpdate.
			if (restoreState) {
				thumbnailViewer.SelectMediaList(persistentLibraryState.SelectedMedia);
			}

			// EndUpdate runs whether or not restoreState is true, which closes the BeginUpdate
			// begun by SaveState(true).
			thumbnailViewer.MediaListView.EndUpdate();

			if (restoreState) {
				IMedia topMedia = persistentLibraryState.TopMedia;
				// The saved top media is found again by its Id as the item key. The result is -1
				// if no top media was saved or the item is gone.
				int topIndex = topMedia != null ? thumbnailViewer.MediaListView.Items.IndexOfKey(topMedia.Id) : -1;
				if (topIndex >= 0) {
					thumbnailViewer.MediaListView.BeginUpdate();
					// The view is first scrolled to its last item, so assigning topItem afterwards
					// scrolls back up to the saved item. The assignment is made three times.
					thumbnailViewer.MediaListView.TopItem = thumbnailViewer.MediaListView.Items[thumbnailViewer.MediaListView.Items.Count - 1];
					ListViewItem topItem = thumbnailViewer.MediaListView.Items[topIndex];
					thumbnailViewer.MediaListView.TopItem = topItem;
				  thumbnailViewer.MediaListView.TopItem = topItem;
				  thumbnailViewer.MediaListView.TopItem = topItem;
					thumbnailViewer.MediaListView.EndUpdate();
				}

				// Picks the item to focus. For example, a FocusIndex of -1 with a topIndex of 5
				// gives 5; a FocusIndex of 12 with 10 items is clamped to 9; with an empty list
				// the result is -1 and no item gets focus.
				int focusIndex = persistentLibraryState.FocusIndex;
				// default to the top media if the focus index is -1
				if (focusIndex < 0) {
					focusIndex = topIndex;
				}
				// ensure focus index is a valid index but don't make it negative in that case
				focusIndex = Math.Min(focusIndex, thumbnailViewer.MediaListView.Items.Count - 1);

				if (focusIndex >= 0) {
					thumbnailViewer.MediaListView.FocusedItem = thumbnailViewer.MediaListView.Items[focusIndex];
				}
			}
		}

		/// <summary>
		/// Gets the user-reorderable list view helper.
		/// </summary>
		public UserReorderableListViewHelper UserReorderableListViewHelper {
			get { return thumbnailViewer.UserReorderableListViewHelper; }
		}

		#region ILibraryView Members

		public string SearchText {
			get { return libraryView.searchTextBox.SearchText; }
			set { libraryView.searchTextBox.SearchText = value; }
		}

		/// <summary>
		/// The loop casts each strip item to ToolStripMenuItem, so the strip must contain only menu
		/// items. Every item is unchecked before exactly one is checked again.
		/// </summary>
		public void SetSearchFilter(FilterItems filterItem)
		{
			foreach (ToolStripMenuItem menuItem in libraryView.searchContextMenuStrip.Items)
			{
				menuItem.Checked = false;
			}

			switch (filterItem)
			{
				case FilterItems.All:
					libraryView.searchAllMenuItem.Checked = true;
					break;
				case FilterItems.Name:
					libraryView.searchNameMenuItem.Checked = true;
					break;
				case FilterItems.Artist:
					libraryView.searchArtistMenuItem.Checked = true;
					break;
				case FilterItems.Album:
					libraryView.searchAlbumMenuItem.Checked = true;
					break;
				case FilterItems.Genre:
					libraryView.searchGenreMenuItem.Checked = true;
					break;
				// Only the five listed filters are accepted. Any other value throws before the
				// prompt is changed.
				default: 
					throw new InvalidOperationException("unexpected filterItem");
			}
			// The prompt comes from the table built in the constructor, so it matches the checked
			// item.
			libraryView.searchTextBox.PromptText = searchPrompts[filterItem];
		}
	
		public void SetSearchItems(SearchCategory searchCategory, int selectionIndex, IEnumerable<CategoryItem> categoryItems) {
			// On a non-UI thread the call is queued with BeginInvoke and returns at once, so the
			// caller does not wait for the list to be filled.
			if (LibraryView.InvokeRequired) {
				LibraryView.BeginInvoke(new SetSearchItemsDelegate(SetSearchItems), searchCategory, selectionIndex, categoryItems);
				return;
			}

            // Clears the repeat guard so that selections made after the refill are reported.
            previousIndex = -1;

			ListBox view = categoryToViewMap[searchCategory];

			// Prevent flashes
			view.BeginUpdate();
			// The old selection, item count and scroll position are read before the items are
			// cleared, so the top position can be restored afterwards.
			int oldSelectionIndex = view.SelectedIndex;
			int oldItemsCount = view.Items.Count;
			int topIndex = view.TopIndex;

			// Add the items and create the store selected item array
			view.Items.Clear();
			foreach (CategoryItem categoryItem in categoryItems) {
				view.Items.Add(categoryItem);
			}

			// Detaching the handlers keeps ClearSelected and SetSelected below from raising
			// SearchCategorySelected for this programmatic selection.
			UnRegisterClickHandlers();

			// Select the new index
			view.ClearSelected();

			// selectionIndex must be below the new item count; otherwise SetSelected throws
			// ArgumentOutOfRangeException.
			if (selectionIndex >= 0 && view.Items.Count > 0) {
				view.SetSelected(selectionIndex, true);
			}

			// Restore the top index position if possible
			if (selectionIndex == oldSelectionIndex &&
				view.Items.Count == oldItemsCount &&
				topIndex > 0 && topIndex < view.Items.Count) {
				// The scroll position is kept only when the selection and item count are
				// unchanged. For example, selection 3 with 50 items before and after and topIndex
				// 20 returns to 20. A topIndex of 0 is skipped.
				view.TopIndex = topIndex;
			}

			// Handlers are reattached before EndUpdate, so later user selections are reported
			// again.
			RegisterClickHandlers();
			view.EndUpdate();	// Allow rendering to continue!
		}

		/// <summary>
		/// Every call adds another copy of each handler. Each call must therefore be matched by one
		/// UnRegisterClickHandlers call, or selections get reported more than once.
		/// </summary>
		private void RegisterClickHandlers()
		{
			libraryView.categoryList.SelectedIndexChanged += categoryList_SelectedIndexChanged;
			libraryView.subCategory1.SelectedIndexChanged += subCategory1_SelectedIndexChanged;
			libraryView.subCategory2.SelectedIndexChanged += subCategory2_SelectedIndexChanged;
			libraryView.subCategory3.SelectedIndexChanged += subCategory3_SelectedIndexChanged;

			libraryView.categoryList.MouseDown += categoryList_MouseDown;
			libraryView.subCategory1.MouseDown += subCategory1_MouseDown;
			libraryView.subCategory2.MouseDown += subCategory2_MouseDown;
			libraryView.subCategory3.MouseDown += subCategory3_MouseDown;
		}

		private void UnRegisterClickHandlers()
		{
			libraryView.categoryList.SelectedIndexChanged -= categoryList_SelectedIndexChanged;
			libraryView.subCategory1.SelectedIndexChanged -= subCategory1_SelectedIndexChanged;
			libraryView.subCategory2.SelectedIndexChanged -= subCategory2_SelectedIndexChanged;
			libraryView.subCategory3.SelectedIndexChanged -= subCategory3_SelectedIndexChanged;

			libraryView.categoryList.MouseDown -= categoryList_MouseDown;
			libraryView.subCategory1.MouseDown -= subCategory1_MouseDown;
			libraryView.subCategory2.MouseDown -= subCategory2_MouseDown;
			libraryView.subCategory3.MouseDown -= subCategory3_MouseDown;
		}

		/// <summary>
		/// Both SelectedIndexChanged and MouseDown end here. Out-of-range indexes are ignored, such
		/// as the -1 IndexFromPoint gives when the press is not over an item. The event is raised
		/// only when the category or index differs from the last one reported.
		/// </summary>
		private void HandleSearchCategorySelected(SearchCategory searchCategory, ListBox listbox, int index)
		{
			if (index >= 0 && index < listbox.Items.Count)
			{
				if (index != previousIndex || searchCategory != previousSearchCategory) {
					previousSearchCategory = searchCategory;
					previousIndex = index;
					searchCategorySelected(this, new SearchCategoryEventArgs(searchCategory, index));
					listbox.Invalidate();
				}
			}
		}

		#endregion

		/// <summary>
		/// The index comes from the box's current selection. The MouseDown handlers below use the
		/// item under the pointer instead.
		/// </summary>
		private void categoryList_SelectedIndexChanged(object sender, EventArgs e)
		{
			HandleSearchCategorySelected(SearchCategory.CategoryList, libraryView.categoryList, libraryView.categoryList.SelectedIndex);
		}

		private void subCategory1_SelectedIndexChanged(object sender, EventArgs e)
		{
			HandleSearchCategorySelected(SearchCategory.SubCategory1, libraryView.subCategory1, libraryView.subCategory1.SelectedIndex);
		}

		private void subCategory2_SelectedIndexChanged(object sender, EventArgs e)
		{
			HandleSearchCategorySelected(SearchCategory.SubCategory2, libraryView.subCategory2, libraryView.subCategory2.SelectedIndex);
		}

		private void subCategory3_SelectedIndexChanged(object sender, EventArgs e)
		{
			HandleSearchCategorySelected(SearchCategory.SubCategory3, libraryView.subCategory3, libraryView.subCategory3.SelectedIndex);
		}

		/// <summary>
		/// A press on an item that was already reported is dropped by the repeat guard. After
		/// SetSearchItems resets previousIndex, pressing the still-selected item is reported again.
		/// </summary>
		private void categoryList_MouseDown(object sender, MouseEventArgs e)
		{
			HandleSearchCategorySelected(SearchCategory.CategoryList, libraryView.categoryList, libraryView.categoryList.IndexFromPoint(e.Location));
		}

		private void subCategory1_MouseDown(object sender, MouseEventArgs e)
		{
			HandleSearchCategorySelected(SearchCategory.SubCategory1, libraryView.subCategory1, libraryView.subCategory1.IndexFromPoint(e.Location));
		}

		private void subCategory2_MouseDown(object sender, MouseEventArgs e)
		{
			HandleSearchCategorySelected(SearchCategory.SubCategory2, libraryView.subCategory2, libraryView.subCategory2.IndexFromPoint(e.Location));
		}

		private void subCategory3_MouseDown(object sender, MouseEventArgs e)
		{
			HandleSearchCategorySelected(SearchCategory.SubCategory3, libraryView.subCategory3, libraryView.subCategory3.IndexFromPoint(e.Location));
		}

		/// <summary>
		/// The search box, not this object, is passed as the sender.
		/// </summary>
		private void searchTextBox_TextChanged(object sender, EventArgs e) {
			searchTextChanged(sender, e);
		}

		private void searchTextBox_SearchMenuClicked(object sender, EventArgs e)
		{
			// Opens the filter menu at the search box's left edge, just below its bottom.
			libraryView.searchContextMenuStrip.Show(libraryView.searchTextBox, 0, libraryView.searchTextBox.Height);
		}

		private void allToolStripMenuItem_Click(object sender, EventArgs e)
		{
			Filter(FilterItems.All);
		}

		private void nameToolStripMenuItem_Click(object sender, EventArgs e)
		{
			Filter(FilterItems.Name);
		}

		private void artistToolStripMenuItem_Click(object sender, EventArgs e)
		{
			Filter(FilterItems.Artist);
		}

		private void albumToolStripMenuItem_Click(object sender, EventArgs e)
		{
			Filter(FilterItems.Album);
		}

		private void genreToolStripMenuItem_Click(object sender, EventArgs e)
		{
			Filter(FilterItems.Genre);
		}

		/// <summary>
		/// Only raises FilterSearch. Checking the menu item and changing the prompt are left to
		/// SetSearchFilter.
		/// </summary>
		private void Filter(FilterItems filter)
		{
			filterSearch(this, new FilterItemEventArgs(filter));
		}

		/// <summary>
		/// Depending on the type of media, only certain search menu filters are available
		/// </summary>
		/// <param name="sender">The search context menu strip</param>
		/// <param name="e">A CancelEventArgs object</param>
		private void searchContextMenuStrip_Opening(object sender, CancelEventArgs e)
		{
			// mediaType is read each time the menu opens. Music and Speech show only
			// searchMenuItem plus the All and Name filters; Pictures and Video show every item;
			// any other type throws UnsupportedMediaType.
			switch (mediaType) {
				case MediaType.Music:
				case MediaType.Speech:
					foreach (ToolStripItem menuItem in libraryView.searchContextMenuStrip.Items)
					{
						menuItem.Visible = false;
					}
					libraryView.searchMenuItem.Visible = true;
					libraryView.searchAllMenuItem.Visible = true;
					libraryView.searchNameMenuItem.Visible = true;
					break;
				case MediaType.Pictures:
				case MediaType.Video:
					foreach (ToolStripItem menuItem in libraryView.searchContextMenuStrip.Items)
					{
						menuItem.Visible = true;
					}
					break;
				default:
					throw new UnsupportedMediaType();
			}
		}

		#region IDisposable Members

		/// <summary>
		/// The base class is disposed first, then the wrapped control.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			libraryView.Dispose();
		}

		#endregion

		/// <summary>
		/// Matches the signature of SetSearchItems, so BeginInvoke can pass the same three
		/// arguments back to it on the UI thread.
		/// </summary>
		private delegate void SetSearchItemsDelegate(SearchCategory searchCategory, int selectionIndex, IEnumerable<CategoryItem> categoryItems);
		
		/// <summary>
		/// Adds nothing beyond the base implementation.
		/// </summary>
		public override void ClearLibraryItems() {
			base.ClearLibraryItems();
		}

	}
}
