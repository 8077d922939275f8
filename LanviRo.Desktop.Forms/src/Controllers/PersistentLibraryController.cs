/*
 * Drives the persistent media library view: it shows the media of the selected sidebar node (a
 * library category or a playlist) in a virtual list view and handles its context menus, drag and
 * drop, row reordering, removal and playback. Data flows from a sidebar selection through
 * MediaFilterController into LoadFilteredMedia and then SetNewMediaList, which replaces mediaList.
 * The list view then pulls rows through OnRetrieveVirtualItem, which caches one MediaListViewItem
 * per media id. Library model changes arrive through IMediaChangeListener; created or deleted
 * media are batched by a thread-pool timer that reloads the list, while an updated item only
 * invalidates its cached row. Handlers that may run off the UI thread re-post themselves with
 * BeginInvoke before touching the view, and shutdown saves the column layout and view modes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Windows.Forms;
using LanviRo.Desktop.Classes;
using LanviRo.Desktop.Command;
using LanviRo.Desktop.Controls;
using LanviRo.Desktop.Forms.Properties;
using LanviRo.Desktop.Interfaces;
using LanviRo.Desktop.Themes;
using LanviRo.Desktop.Views;
using LanviRo.Model.Implementation;
using LanviRo.Model.Interfaces;
using Solbenex.Components.Common;
using Solbenex.Repository;
using Ninject.Core;
using Microsoft.VisualBasic;
using Solbenex.PersistentMediaLibrary;
using TriState = LanviRo.Desktop.Controls.TriState;

namespace LanviRo.Desktop.Controllers
{
	/// <summary>
	/// Registered with the library model as a change listener in its constructor, so model events
	/// can arrive on any thread while the view belongs to the UI thread.
	/// </summary>
	public sealed class PersistentLibraryController : LibraryControllerBase, IPersistentLibraryController, IMediaChangeListener, IMediaCollectionHolder
	{
		private readonly IPersistentLibraryView persistentLibraryView;
		private readonly IPersistentMediaLibraryModel persistentMediaLibraryModel;
		private readonly IUserPreferencesModel userPreferencesModel;
		private readonly UserReorderableListViewHelper userReorderableListViewHelper;
		private readonly MediaFilterController mediaFilterController;
		/// <summary>
		/// Created lazily by StartTimer and disposed by StopTimer; both steps, and every read of
		/// the two fields below, happen under timerLock.
		/// </summary>
		private System.Threading.Timer refreshTimer;
		/// <summary>
		/// Set when another change arrives while the timer is already running, and cleared on each
		/// tick; a tick that finds it false stops the timer after reloading once more.
		/// </summary>
		private bool continueTimer;
		/// <summary>
		/// Interval of the latest StartTimer request, used to decide whether a new request should
		/// shorten the running period.
		/// </summary>
		private long timerInterval;
		private bool disposed;
		private MediaType mediaType;

		public MediaCollection MediaList
		{
			get { return mediaList; }
		}

		/// <summary>
		/// The visible, filtered and sorted media in row order; row indexes from the virtual list
		/// view index straight into it. SetNewMediaList swaps in a new collection rather than
		/// editing this one.
		/// </summary>
		private MediaCollection mediaList = new MediaCollection();
		/// <summary>
		/// Built rows keyed by media id; entries are dropped when a media item changes or the
		/// columns change, and all are dropped (thumbnails disposed) when the list is replaced.
		/// </summary>
		private readonly Dictionary<string, MediaListViewItem> mediaListViewItemCache = new Dictionary<string, MediaListViewItem>();

		private readonly PersistentLibraryColumns persistentLibraryColumns = new PersistentLibraryColumns();

		private readonly object timerLock = new object();

		/// <summary>
		/// The base receives a new view plus the saved view mode for pictures, videos, music and
		/// playlists; the shutdown handler writes those modes back.
		/// </summary>
		[Inject]
		public PersistentLibraryController(IDTClipboard dtClipboard, IUserModel userModel)
			: base(
			new PersistentLibraryView(),
			DtModel.Instance.UserPreferences.PicturesViewMode,
			DtModel.Instance.UserPreferences.VideosViewMode,
			DtModel.Instance.UserPreferences.MusicViewMode,
			DtModel.Instance.UserPreferences.PlaylistViewMode)
		{
			persistentMediaLibraryModel = DtModel.Instance.MediaLibrary;
			userPreferencesModel = DtModel.Instance.UserPreferences;

			persistentMediaLibraryModel.RegisterChangeListener(this);

			// LibraryView is the view passed to the base constructor, so this cast always sees a
			// PersistentLibraryView.
			persistentLibraryView = (PersistentLibraryView)LibraryView;
			mediaFilterController = new MediaFilterController(persistentLibraryView, this);
			userReorderableListViewHelper = persistentLibraryView.UserReorderableListViewHelper;
			userReorderableListViewHelper.ReorderList += OnReorderList;
			persistentLibraryView.ContextMenuOpening += persistentLibraryView_ContextMenuOpening;
			persistentLibraryView.ColumnCountChanged += persistentLibraryView_ColumnCountChanged;
			persistentLibraryView.ColumnReordered += persistentLibraryView_ColumnReordered;
			persistentLibraryView.ListViewSortingChanged += LibraryView_ListViewSortingChanged;
			persistentLibraryView.Activated += LibraryView_VisibleChanged;
			persistentLibraryView.LibraryView.Load += LibraryView_Load;

			// In virtual mode the list view holds no items of its own and asks
			// OnRetrieveVirtualItem for each visible row by index.
			persistentLibraryView.EnterVirtualMode(OnRetrieveVirtualItem);

			RegisterEvents(userModel);

			ErrorLog.Default.WriteMessage("PersistentLibraryController created");
		}

		public IDTMediaPlayer MediaPlayer { get; set; }

		private void LibraryView_Load(object sender, EventArgs e)
		{
		}

		private void LibraryView_VisibleChanged(object sender, EventArgs e)
		{
		}

		private void RegisterEvents(IUserModel userModel)
		{
			userPreferencesModel.RootFolderChanged += RootFolderDidChange;
			userModel.Shutdown += userModel_Shutdown;
		}

		/// <summary>
		/// Persists the column layout and the four view modes, then saves the preferences; the
		/// final call only writes if something changed, judging by its name.
		/// </summary>
		private void userModel_Shutdown(object sender, EventArgs e)
		{
			persistentLibraryColumns.Save(userPreferencesModel);
			userPreferencesModel.PicturesViewMode = picturesViewMode;
			userPreferencesModel.VideosViewMode = videosViewMode;
			userPreferencesModel.MusicViewMode = musicViewMode;
			userPreferencesModel.PlaylistViewMode = playlistViewMode;
			userPreferencesModel.SaveAndNotifyIfDirty();
		}

		private void RootFolderDidChange(object sender, RootFolderChangedEventArgs e)
		{
			persistentMediaLibraryModel.ChangeRootDirectories(e.PicturesChangeInfo, e.VideosChangeInfo, e.MusicChangeInfo);
		}

		public UserControl ViewControl
		{
			get { return persistentLibraryView.LibraryView; }
		}

		/// <summary>
		/// A null argument clears the selection through the base. Reselecting the current node does
		/// nothing, so the list and filters are not rebuilt. Otherwise any pending batched refresh
		/// is dropped, mediaType is taken from the new node, the base handles the switch, and the
		/// filter controller is told the new media type.
		/// </summary>
		public override void SidebarItemSelected(LibraryItemEventArgs libraryItemEventArgs)
		{
			if (libraryItemEventArgs == null)
			{
				base.SidebarItemSelected(null);
				return;
			}
			if (CurrentItem == libraryItemEventArgs.ClickedItem)
				return;

			StopTimer();
			mediaType = libraryItemEventArgs.ClickedItem.MediaTypeFromNodeType();
			base.SidebarItemSelected(libraryItemEventArgs);
			mediaFilterController.SidebarItemSelected(mediaType);
		}

		/// <summary>
		/// Zeroing the virtual size first means no row index refers to the old list while its
		/// cached rows are emptied and their thumbnails disposed.
		/// </summary>
		protected override void ClearItems()
		{
			base.ClearItems();
			persistentLibraryView.SetVirtualListSize(0);
			foreach (MediaListViewItem mlvi in mediaListViewItemCache.Values)
			{
				if (mlvi.Thumbnail != null)
				{
					mlvi.Thumbnail.Dispose();
					mlvi.Thumbnail = null;
				}
			}
			mediaListViewItemCache.Clear();
			// Detaches the status handler attached in SetNewMediaList, so media no longer shown
			// stop triggering row refreshes.
			foreach (IMedia media in mediaList)
			{
				media.StatusChanged -= media_StatusChanged;
			}
			PLTypeAhead.Reset();
			PLTypeAhead.MediaList.Clear();
			mediaList.Clear();
		}

		/// <summary>
		/// With more than one item selected only the selection is shown, otherwise every item
		/// given; either way non-pictures are filtered out. IndexOf returns -1 when startItem was
		/// filtered out or is absent, and Math.Max turns that into 0, so the viewer starts at the
		/// first picture.
		/// </summary>
		protected override void ShowPictures(IList<IMedia> allMedia, IList<IMedia> selectedMedia, IMedia startItem, bool canDelete)
		{
			IList<IMedia> picturesToShow = selectedMedia.Count > 1 ? selectedMedia : allMedia;
			picturesToShow = MediaUtil.FilterByType(picturesToShow, mediaTestType => mediaTestType == MediaType.Picture);
			int startPicIndex = Math.Max(0, picturesToShow.IndexOf(startItem));
			Command.PictureViewer.Show(picturesToShow, startPicIndex, RemoveItemSelection, canDelete, DeleteMedia, CloseLibraryView);
			DTInject.Kernel.Get<Sidebar>().NotifyWhenActiveNodeClicked(CloseLibraryView);
		}

		/// <summary>
		/// When the view cannot select the item (for example because it is not in the shown list),
		/// the user may be asked about a missing file; nothing happens for media whose file still
		/// exists.
		/// </summary>
		public void SelectMedia(IMedia media)
		{
			if (LibraryView.SelectMedia(media))
				return;
			PromptToDeleteMissingMedia(media);
		}

		/// <summary>
		/// If the playlist is the node now shown, the play order is the visible list as filtered
		/// and sorted on screen; otherwise the model builds the playlist's media with an empty
		/// filter list.
		/// </summary>
		public void PlayPlaylist(string playlistId)
		{
			IList<IMedia> nowPlayingMediaList;
			if (CurrentItem != null && CurrentItem.NodeType == LibraryNodeType.Playlist &&
				((IPlaylist)CurrentItem.Data).Id == playlistId)
			{
				// The persistent playlist is currently selected
				nowPlayingMediaList = new List<IMedia>(mediaList);
			}
			else
			{
				List<Predicate<IMedia>> mediaFilters = new List<Predicate<IMedia>>();

				// The persistent playlist is NOT present in the Library controller object,
				// so create a new filtered MediaCollection from the IPlaylist object 
				// itself.
				nowPlayingMediaList = persistentMediaLibraryModel.GetFilteredPlaylistMedia(
					playlistId,
					mediaFilters,
					null,
					this);
			}
			int nVideo, nMusic, nPicture;
			MediaUtil.CountMediaTypes(nowPlayingMediaList, out nPicture, out nVideo, out nMusic);
			// A playlist holding only pictures opens in the picture viewer at its first item
			// instead of going through the play queue.
			if (nPicture > 0 && nMusic == 0 && nVideo == 0)
			{
				ShowPictures(nowPlayingMediaList, new List<IMedia>(), nowPlayingMediaList[0], false);
				return;
			}
			// The ViewState key records where the queue came from, so ShowView can later navigate
			// back to this node; Next starts the first item.
			playQueue.Load(nowPlayingMediaList, new ViewState(mediaType, playlistId), ShowView);
			playQueue.PlayNextOnEndOfPresentation = true;
			playQueue.Next();
		}

		/// <summary>
		/// Sending is offered only outside playlists, for non-audio media, when InJapan is false
		/// and the theme's HideSendFeatures flag is not true (a missing flag counts as false).
		/// </summary>
		protected override void SetupViewType()
		{
			LibraryView.SetMediaType(mediaType);
			LibraryView.SetSendEnabling(!IsPlaylist() &&
				mediaType != MediaType.Audio &&
				(!CommonFunctions.InJapan() && !(ThemeManager.Instance.GetBoolean("HideSendFeatures") ?? false)));
			// The sort comes from the saved column settings for this node and is applied to the
			// view only after row reordering has been set for the current view mode.
			CurrentMediaSort = persistentLibraryColumns.GetMediaSort(CurrentItem);
			SetAllowRowReorder(LibraryView.ViewMode);
			LibraryView.SetSorting(CurrentMediaSort.ColumnID, CurrentMediaSort.Ascending);
		}

		/// <summary>
		/// Only applies to playlists in detail view, and keeps the current sort direction.
		/// </summary>
		public void SortByTrack()
		{
			if (CurrentItem.NodeType == LibraryNodeType.Playlist &&
			    LibraryView.ViewMode == ListViewMode.Detail)
			{
				LibraryView.SetSorting(ColumnId.TrackNumber, CurrentMediaSort.Ascending);
			}
		}

		protected override void SetupViewColumns()
		{
			LibraryView.SetColumnLayout(persistentLibraryColumns.GetColumnInfo(CurrentItem.NodeType),
				persistentLibraryColumns.GetAvailableColumns(CurrentItem.NodeType));
		}

		protected override void ViewModeChange(ViewModeEventArgs e)
		{
			SetAllowRowReorder(e.NewViewMode);
			base.ViewModeChange(e);
		}

		protected override void SetupViewMode()
		{
			base.SetupViewMode();
			SetAllowRowReorder(LibraryView.ViewMode);
		}

		/// <summary>
		/// Whether rows can be dragged into a new order depends on the view mode and the current
		/// node; Dragging below also reads this flag.
		/// </summary>
		private void SetAllowRowReorder(ListViewMode viewMode)
		{
			userReorderableListViewHelper.AllowRowReorder =
				persistentLibraryColumns.AllowRowReorder(viewMode, CurrentItem);
		}

		protected override void LoadMedia()
		{
			persistentLibraryView.ClearSelection();
		}

		/// <summary>
		/// The selection is serialized through the clipboard helper and the resulting string is
		/// what the drag carries.
		/// </summary>
		protected override void ItemDrag()
		{
			string mediaItems = dtClipboard.CopyMediaItems(LibraryView.SelectedMedia);
			LibraryView.DoDragDrop(mediaItems);
		}

		protected override void DragEnterView(DragEventArgs e)
		{
			Dragging(e);
		}

		protected override void DragOverView(DragEventArgs e)
		{
			Dragging(e);
		}

		/// <summary>
		/// When row reordering is allowed the reorder helper handles the drag and this method does
		/// nothing. Otherwise it is an external drop: Copy with an "add to library" hint when the
		/// data holds suitable media, else no effect and an empty hint.
		/// </summary>
		private void Dragging(DragEventArgs e)
		{
			if (!userReorderableListViewHelper.AllowRowReorder)
			{
				LibraryView.SetFocus();

				string dropDesc;
				if (AnyAppropriateMediaToCopy(e))
				{
					e.Effect = DragDropEffects.Copy;
					dropDesc = Resources.AddToLibraryTip;
				}
				else
				{
					e.Effect = DragDropEffects.None;
					dropDesc = String.Empty;
				}
				SwfDataObjectExtensions.SetDropDescription(e.Data, e.Effect, dropDesc, String.Empty);
			}
		}

		/// <summary>
		/// Maps a drag inside the visible list onto the full playlist order. Example: playlist
		/// A,B,C,D all visible, A and B dragged onto D (drop index 3). toIndex starts at D's index
		/// 3; removing A (index 0 &lt; 3) gives 2, removing B (now index 0 &lt; 2) gives 1;
		/// inserting B then A at 1 yields C,A,B,D, so the moved items keep their order and land
		/// before D.
		/// </summary>
		private void OnReorderList(object sender, ReorderListEventArgs e)
		{
			IPlaylist playlist = (IPlaylist)CurrentItem.Data;
			IList<Predicate<IMedia>> mediaFilters = new List<Predicate<IMedia>>();
			MediaCollection plMediaSortedAndVisible = persistentMediaLibraryModel.GetFilteredPlaylistMedia(playlist.Id,
				mediaFilters, null, this);

			// A drop past the last row has no reference item, so the target is the end of the
			// playlist.
			IMedia refMedia = e.DropIndex < mediaList.Count ? mediaList[e.DropIndex] : null;
			int toIndex = refMedia != null
				? plMediaSortedAndVisible.FindItemIndex(refMedia)
				: plMediaSortedAndVisible.Count;
			IList<IMedia> mediaToMove = new List<IMedia>(e.IndecesToMove.Count);
			// Each index is looked up in the playlist as it stands after earlier removals, so
			// toIndex is lowered once for every moved item that sat before the target.
			foreach (int index in e.IndecesToMove)
			{
				if (plMediaSortedAndVisible.FindItemIndex(mediaList[index]) < toIndex)
					toIndex--;
				mediaToMove.Add(mediaList[index]);
				plMediaSortedAndVisible.Remove(mediaList[index]);
			}
			// Clamps the target in case it now lies past the shortened list.
			toIndex = Math.Min(toIndex, plMediaSortedAndVisible.Count);
			// Inserting from last to first at the same index leaves the moved items in their
			// original relative order.
			for (int i = mediaToMove.Count - 1; i >= 0; i--)
			{
				plMediaSortedAndVisible.Insert(toIndex, mediaToMove[i]);
			}
			// The new order is saved to the model; the model's playlist update notification
			// reloads the list, and the moved items are then reselected.
			playlist.Media = new List<IMedia>(plMediaSortedAndVisible);
			persistentMediaLibraryModel.UpdatePlaylist(playlist);

			persistentLibraryView.SelectMediaList(mediaToMove);
		}

		/// <summary>
		/// Only clipboard media matching the current node's media type are added, and the add is
		/// queued on the async executor with no playlist.
		/// </summary>
		protected override void DropMedia(DragEventArgs e)
		{
			IEnumerable<IMedia> media = dtClipboard.ClipboardMediaItemsOfType(e, CurrentItem.MediaTypeFromNodeType());
			AddToPersistentLibraryCommand addToPersistentLibraryCommand = new AddToPersistentLibraryCommand(media, null);
			DTInject.Kernel.Get<AsyncExecutor>().AddCommand(addToPersistentLibraryCommand);
		}

		protected override int MediaCount
		{
			get { return mediaList.Count; }
		}

		/// <summary>
		/// Only the concrete PersistentMediaLibraryModel exposes a repository; any other model
		/// implementation yields null.
		/// </summary>
		protected override IMediaRepository CurrentMediaRepository
		{
			get
			{
				if (persistentMediaLibraryModel is PersistentMediaLibraryModel)
					return (persistentMediaLibraryModel as PersistentMediaLibraryModel).MediaRepository;
				return null;
			}
		}

		private LoadingState LoadingState
		{
			get { return persistentMediaLibraryModel.LoadingState; }
		}

		/// <summary>
		/// Removal started from the picture viewer; a null remover means nothing was selected and
		/// an alert has already been shown.
		/// </summary>
		private void DeleteMedia(IMedia media)
		{
			RemovePLMediaController remover = CreateRemoveController(new IMedia[] { media });
			if (remover == null)
				return;

			remover.RemoveMediaResult += removeController_PictureViewRemove;
			remover.Start();
		}

		/// <summary>
		/// Left (removed from the library) and Middle (moved to the trash) both tell the picture
		/// viewer to move on; Right is the dialog's cancel. Any state outside the three known ones
		/// throws.
		/// </summary>
		private static void removeController_PictureViewRemove(object sender, TriStateEventArgs e)
		{
			switch (e.State)
			{
				case TriState.Left:
				case TriState.Middle:
					// Tell picture viewer
					Command.PictureViewer.MediaDeleted();
					break;
				case TriState.Right:
					break;
				default:
					throw new ArgumentOutOfRangeException("e");
			}
		}

		/// <summary>
		/// Removal of the given list from the library view; the result handler clears the selection
		/// after a removal and returns focus to the list in every case.
		/// </summary>
		public override void DeleteMedia(IList<IMedia> mediaToDelete)
		{
			RemovePLMediaController remover = CreateRemoveController(mediaToDelete);
			if (remover == null)
				return;

			remover.RemoveMediaResult += removeController_RemoveMediaResult;
			remover.Start();
		}

		private void removeController_RemoveMediaResult(object sender, TriStateEventArgs e)
		{
			switch (e.State)
			{
				case TriState.Left:
				case TriState.Middle:
					LibraryView.ClearSelection();
					LibraryView.SetFocus();
					break;
				case TriState.Right:
					LibraryView.SetFocus();
					break;
				default:
					throw new ArgumentOutOfRangeException("e");
			}
		}

		/// <summary>
		/// Shows an alert and returns null for an empty list. The subtitle uses the plural message
		/// with the count, so three items format RemoveMediaListMessage with 3. In a playlist the
		/// playlist is passed, otherwise null.
		/// </summary>
		private RemovePLMediaController CreateRemoveController(ICollection<IMedia> mediaToDelete)
		{
			string title = Resources.RemoveMediaTitle;
			int nDelete = mediaToDelete.Count;
			if (nDelete <= 0)
			{
				persistentLibraryView.ShowNoMediaSelectedToRemoveAlert(title);
				return null;
			}
			string subtitle;
			if (nDelete > 1)
			{
				subtitle = String.Format(CultureInfo.CurrentUICulture, Resources.RemoveMediaListMessage, nDelete);
			}
			else
			{
				subtitle = String.Format(CultureInfo.CurrentUICulture, Resources.RemoveMediaMessage);
			}
			IPlaylist playlist = IsPlaylist() ? CurrentItem.Data as IPlaylist : null;
			return new RemovePLMediaController(title, subtitle, playlist, mediaToDelete);
		}

		protected override void CloseLibraryView()
		{
			base.CloseLibraryView();
			DTInject.Kernel.Get<IViewManager>().ShowPersistentLibrary(null);
		}


		/// <summary>
		/// Detaches the reorder, context menu, column and sorting handlers attached in the
		/// constructor.
		/// </summary>
		protected override void UnRegisterEvents()
		{
			base.UnRegisterEvents();
			userReorderableListViewHelper.ReorderList -= OnReorderList;
			persistentLibraryView.ContextMenuOpening -= persistentLibraryView_ContextMenuOpening;
			persistentLibraryView.ColumnCountChanged -= persistentLibraryView_ColumnCountChanged;
			persistentLibraryView.ColumnReordered -= persistentLibraryView_ColumnReordered;
			persistentLibraryView.ListViewSortingChanged -= LibraryView_ListViewSortingChanged;
		}

		/// <summary>
		/// Cached rows hold one subitem per column, so any column change invalidates all of them
		/// before redrawing.
		/// </summary>
		private void persistentLibraryView_ColumnCountChanged(object sender, ColumnCountChangedArgs e)
		{
			mediaListViewItemCache.Clear();
			LibraryView.Refresh();
		}

		private void persistentLibraryView_ColumnReordered(object sender, ColumnReorderedEventArgs e)
		{
			mediaListViewItemCache.Clear();
			LibraryView.Refresh();
		}

		/// <summary>
		/// Builds the right-click menu only when something is selected, separating these entries
		/// from any items already in the menu.
		/// </summary>
		private void persistentLibraryView_ContextMenuOpening(object sender, ContextMenuOpeningEventArgs e)
		{
			int numSelected = LibraryView.SelectedMediaCount;
			if (numSelected <= 0)
				return;
			ToolStripItemCollection contextMenuItems = e.ContextMenu.Items;
			if (contextMenuItems.Count > 0)
				contextMenuItems.Add(new ToolStripSeparator());

			if (mediaType != MediaType.Picture)
			{
				ToolStripMenuItem addToPlaylist = CommonControlsFunctions.CreateMenuItem(Resources.AddToPlaylist, null, null);
				FillAddToPlaylistSubmenu(addToPlaylist);
				contextMenuItems.Add(addToPlaylist);
			}

			// Showing in a playlist or in Explorer needs a single item; the playlist submenu is
			// added only if another playlist contains that item.
			if (numSelected == 1)
			{
				ToolStripMenuItem showInPlaylist = CommonControlsFunctions.CreateMenuItem(Resources.ShowInPlaylist, null, null);
				FillShowInPlaylistSubmenu(showInPlaylist);
				if (showInPlaylist.DropDown.Items.Count > 0)
					contextMenuItems.Add(showInPlaylist);

				ToolStripMenuItem showInWindowsExplorer = CommonControlsFunctions.CreateMenuItem(Resources.ShowInWindowsExplorer,
					null, OnShowInWindowsExplorer);
				contextMenuItems.Add(showInWindowsExplorer);
				
				contextMenuItems.Add(new ToolStripSeparator());
			}
			string removeLabel = IsPlaylist() ? Resources.RemoveFromPlaylistMenuLabel : Resources.RemoveMediaTitle;
			ToolStripMenuItem removeMedia = CommonControlsFunctions.CreateMenuItem(removeLabel, null, OnDeleteMedia);
			contextMenuItems.Add(removeMedia);
			// Get Info covers only the audio items in the selection, and the menu item carries
			// that list as its tag.
			IList<IMedia> audioOnly = LibraryView.SelectedMediaOfType(MediaType.Audio);
			if (audioOnly.Count > 0)
			{
				ToolStripMenuItem trackProperties = CommonControlsFunctions.CreateMenuItem("Get Info", audioOnly,
					OnTrackProperties);
				contextMenuItems.Add(trackProperties);
			}
		}

		/// <summary>
		/// Lists every non-podcast playlist that does not yet contain the first selected item; only
		/// that first item is checked.
		/// </summary>
		private void FillAddToPlaylistSubmenu(ToolStripDropDownItem addToPlaylist)
		{
			PlaylistCollection pc = GetAllPlaylistsSorted();
			IMedia selMedia = LibraryView.SelectedMedia[0];
			foreach (IPlaylist p in pc)
			{
				if (MediaUtil.PlaylistContainsMedia(p, selMedia))
					continue;
				ToolStripMenuItem playlistMenuItem = CommonControlsFunctions.CreateMenuItem(p.Name, p, OnAddToPlaylist);
				addToPlaylist.DropDown.Items.Add(playlistMenuItem);
			}
			addToPlaylist.DropDown.Items.Add(new ToolStripSeparator());
			{
				// OnAddToNewPlaylist casts this tag to List<IMedia>, so SelectedMedia must be that
				// type here.
				ToolStripMenuItem newPlaylistMenuItem = CommonControlsFunctions.CreateMenuItem(Resources.AddToNewPlaylist,
					LibraryView.SelectedMedia, OnAddToNewPlaylist);
				addToPlaylist.DropDown.Items.Add(newPlaylistMenuItem);
			}
		}

		/// <summary>
		/// Lists playlists that already contain the selected item, leaving out the playlist
		/// currently shown; each entry carries the playlist and the item as its tag.
		/// </summary>
		private void FillShowInPlaylistSubmenu(ToolStripDropDownItem showInPlaylist)
		{
			PlaylistCollection pc = GetAllPlaylistsSorted();
			IMedia selMedia = LibraryView.SelectedMedia[0];
			string currentPlaylistId = IsPlaylist() ? ((IPlaylist)CurrentItem.Data).Id : string.Empty;
			foreach (IPlaylist p in pc)
			{
				if (!MediaUtil.PlaylistContainsMedia(p, selMedia) || p.Id == currentPlaylistId)
					continue;
				ToolStripMenuItem playlistMenuItem =
					CommonControlsFunctions.CreateMenuItem(p.Name, new Solbenex.Components.Common.Tuple<IPlaylist, IMedia>(p, selMedia), OnShowInPlaylist);
				showInPlaylist.DropDown.Items.Add(playlistMenuItem);
			}
		}

		/// <summary>
		/// Podcasts are excluded; PlaylistComparer sets the order the menus show.
		/// </summary>
		private PlaylistCollection GetAllPlaylistsSorted()
		{
			IList<Predicate<IPlaylist>> playlistFilters = new List<Predicate<IPlaylist>>
			{
				playlist => !(playlist is IPodcast)
			};
			PlaylistCollection pc = persistentMediaLibraryModel.GetFilteredPlaylists(playlistFilters, this);
			pc.Sort(new PlaylistComparer());
			return pc;
		}

		private void OnAddToPlaylist(object sender, EventArgs e)
		{
			ToolStripDropDownItem menuItem = (ToolStripDropDownItem)sender;
			IPlaylist playlist = (IPlaylist)menuItem.Tag;
			// A copy is handed to the command so later selection changes in the view do not alter
			// what gets added.
			IList<IMedia> copyableMedia = new List<IMedia>(LibraryView.SelectedMedia);
			AddToPersistentLibraryCommand addToPersistentLibraryCommand =
				new AddToPersistentLibraryCommand(copyableMedia, playlist);
			DTInject.Kernel.Get<AsyncExecutor>().AddCommand(addToPersistentLibraryCommand);
		}

		private void OnAddToNewPlaylist(object sender, EventArgs e)
		{
			SidebarLibraryController slc = DTInject.Kernel.Get<SidebarLibraryController>();
			// The new playlist is created through the sidebar controller, then filled and saved
			// through the model.
			var clipboardMedia = (List<IMedia>)((ToolStripDropDownItem)sender).Tag;
			IPlaylist pl = slc.CreatePlaylist();
			pl.Media = new List<IMedia>(clipboardMedia);
			persistentMediaLibraryModel.UpdatePlaylist(pl);
		}

		private void OnShowInPlaylist(object sender, EventArgs e)
		{
			ToolStripDropDownItem menuItem = (ToolStripDropDownItem)sender;
			var pm = (Solbenex.Components.Common.Tuple<IPlaylist, IMedia>)menuItem.Tag;
			// The item is selected only if the sidebar switched to that playlist.
			if (DTInject.Kernel.Get<SidebarLibraryController>().SelectPlaylistNode(pm.Value1.Id))
				SelectMedia(pm.Value2);
		}

		private void OnDeleteMedia(object sender, EventArgs e)
		{
			DeleteMedia(LibraryView.SelectedMedia);
		}

		private void OnTrackProperties(object sender, EventArgs e)
		{
			ToolStripDropDownItem menuItem = (ToolStripDropDownItem)sender;
			IList<IMedia> selectedMediaItems = (IList<IMedia>)menuItem.Tag;

			TrackPropertiesController trackPropertiesController =
				new TrackPropertiesController(selectedMediaItems);

			// The dialog returns the items to reselect once it closes.
			IList<IMedia> selectMedia = trackPropertiesController.ShowTrackProperties();
			persistentLibraryView.SelectMediaList(selectMedia);
		}

		/// <summary>
		/// Opens Explorer with the first selected file highlighted; with nothing selected it just
		/// beeps.
		/// </summary>
		private void OnShowInWindowsExplorer(object sender, EventArgs e)
		{
			if (LibraryView.SelectedMediaCount <= 0)
			{
				Interaction.Beep();
				return;
			}
			IMedia firstMedia = LibraryView.SelectedMedia[0];
			string filePath = null;
			if (MediaUtil.IsFile(firstMedia))
				filePath = MediaUtil.GetFile(firstMedia);
			// Non-file media leave filePath null, and an existing path whose file is gone also
			// falls through to the missing-file prompt.
			if (filePath != null && MediaUtil.IsExistingFile(firstMedia))
			{
				string selectFiles = String.Format("/select,\"{0}\"", filePath);
				Process.Start("explorer.exe", selectFiles);
				return;
			}
			PromptToDeleteMissingMedia(filePath, firstMedia);
		}

		/// <summary>
		/// Prompts only for file-backed media whose file no longer exists; for anything else it
		/// does nothing.
		/// </summary>
		private static void PromptToDeleteMissingMedia(IMedia mediaToDelete)
		{
			if (MediaUtil.IsFile(mediaToDelete) && !MediaUtil.IsExistingFile(mediaToDelete))
				PromptToDeleteMissingMedia(MediaUtil.GetFile(mediaToDelete), mediaToDelete);
		}

		private static void PromptToDeleteMissingMedia(string filePath, IMedia mediaToDelete)
		{
			string caption = Resources.MissingFileDialogTitle;
			// A null path is shown as an empty string; the second argument supplies the blank line
			// between the message parts.
			string text = String.Format(Resources.FileNotFoundMessage, filePath ?? String.Empty, "\n\n");
			bool deleteIt = CommonDesktopFunctions.ShowActionDialog(caption, text, Resources.RemoveCaption);
			// Confirming queues a delete that only marks the item as deleted; declining keeps the
			// item but sets its status to FileMissing.
			if (deleteIt)
			{
				//just removing the missing file
				DeletePLMediaCommand deletePlMediaCommand =
					new DeletePLMediaCommand(new[] { mediaToDelete }, DeleteOption.MarkAsDeletedOnly);
				DTInject.Kernel.Get<AsyncExecutor>().AddCommand(deletePlMediaCommand);
			}
			else
			{
				//marking it as missing
				mediaToDelete.Status = MediaStatus.FileMissing;
			}
		}

		/// <summary>
		/// Called by the virtual list view for each row it paints, so it must be fast and must only
		/// see indexes valid for mediaList.
		/// </summary>
		private void OnRetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e)
		{
			IMedia media = mediaList[e.ItemIndex];
			MediaListViewItem mediaListViewItem;
			// A cached row whose subitem count no longer matches the node's column count is thrown
			// away and rebuilt.
			if (mediaListViewItemCache.TryGetValue(media.Id, out mediaListViewItem) &&
				mediaListViewItem.SubItems.Count != persistentLibraryColumns.GetColumnCount(CurrentItem.NodeType))
			{
				mediaListViewItem = null;
			}
			if (mediaListViewItem == null)
			{
				mediaListViewItem = persistentLibraryView.CreateMediaListViewItem(media);
				mediaListViewItemCache[media.Id] = mediaListViewItem;
			}
			// The playback badge is recomputed on every request rather than cached: Playing or
			// Paused on the play queue's current row when this list is the queue's source, and
			// None everywhere else.
			if (IsPlayQueueSource() && playQueue.CurrentIndexIsValid() &&
				playQueue.CurrentIndex == e.ItemIndex)
			{
				mediaListViewItem.PlaybackBadge = playQueue.Player.PlayState == PlayState.Playing
					? PlaybackBadge.Playing : PlaybackBadge.Paused;
			}
			else
			{
				mediaListViewItem.PlaybackBadge = PlaybackBadge.None;
			}
			e.Item = mediaListViewItem;
		}

		/// <summary>
		/// Adds the clicked column to the sort, re-evaluates row reordering, re-sorts mediaList in
		/// place, resets type-ahead, and reloads the play queue if it came from this list so its
		/// order matches the screen.
		/// </summary>
		private void LibraryView_ListViewSortingChanged(object sender, ListViewSortingChangedEventArgs e)
		{
			CurrentMediaSort.AddSort(e.ColumnID, e.Ascending);
			if (CurrentItem.NodeType == LibraryNodeType.Playlist)
				persistentLibraryColumns.SetPlaylist((IPlaylist)CurrentItem.Data);
			SetAllowRowReorder(LibraryView.ViewMode);
			MediaComparer.Sort(CurrentMediaSort, mediaList);
			PLTypeAhead.Reset();
			RefreshPlayQueue();
		}

		private void RefreshPlayQueue()
		{
			if (mediaList.Count > 0 && IsPlayQueueSource())
			{
				LoadPlayQueue();
			}
		}

		/// <summary>
		/// The key matches the one built in PlayPlaylist, with an empty playlist id for library
		/// categories.
		/// </summary>
		protected override object GetPlayQueueSourceKey()
		{
			return new ViewState(mediaType, IsPlaylist() ? ((IPlaylist)CurrentItem.Data).Id : "");
		}

		/// <summary>
		/// May be called from the refresh timer or from model events; off the UI thread it re-posts
		/// itself through BeginInvoke and returns at once.
		/// </summary>
		public void LoadFilteredMedia(bool preserveState)
		{
			if (LibraryView.LibraryView.InvokeRequired)
			{
				LibraryView.LibraryView.BeginInvoke(new LoadFilteredMediaDelegate(LoadFilteredMedia), preserveState);
				return;
			}
			IPlaylist playlist = IsPlaylist() ? CurrentItem.Data as IPlaylist : null;
			SetNewMediaList(mediaFilterController.GetFilteredMedia(playlist), preserveState);
		}

		/// <summary>
		/// Saves the view's state (selection and scroll, judging by the names) first, and the
		/// finally block restores it even if rebuilding the list throws.
		/// </summary>
		private void SetNewMediaList(MediaCollection tempMediaList, bool preserveState)
		{
			PersistentLibraryState savedState;
			lock (this)
			{
				savedState = persistentLibraryView.SaveState(true);
				try
				{
					ClearItems();
					PLTypeAhead.MediaList = tempMediaList;
					mediaList = tempMediaList;
					foreach (IMedia media in mediaList)
					{
						media.StatusChanged += media_StatusChanged;
					}
					// The incoming list is sorted with the current sort before the view sees its
					// new size, so row indexes match the displayed order.
					if (CurrentMediaSort != null)
					{
						MediaComparer.Sort(CurrentMediaSort, mediaList);
					}
					persistentLibraryView.SetVirtualListSize(mediaList.Count);
					// The second argument is true only outside playlists while the model's loading
					// state has not moved past ImportingFileSystem in enum order.
					persistentLibraryView.SetCount(mediaList.Count,
						!IsPlaylist() && LoadingState <= LoadingState.ImportingFileSystem);
					RefreshPlayQueue();
				}
				finally
				{
					persistentLibraryView.RestoreState(savedState, preserveState);
				}
			}
		}

		private void media_StatusChanged(object sender, MediaStatusEventArgs e)
		{
			RefreshMedia((IMedia)sender);
		}

		/// <summary>
		/// Marshals to the UI thread like LoadFilteredMedia. A row is redrawn only if it had a
		/// cached item; media that were never built or are not shown cause no refresh.
		/// </summary>
		private void RefreshMedia(IMedia media)
		{
			if (LibraryView.LibraryView.InvokeRequired)
			{
				LibraryView.LibraryView.BeginInvoke(new RefreshMediaDelegate(RefreshMedia), media);
				return;
			}
			if (mediaListViewItemCache.Remove(media.Id))
				LibraryView.RefreshMedia(media, true);
		}

		/// <summary>
		/// Podcasts are playlists too but are handled as library content here.
		/// </summary>
		protected override bool IsPlaylist()
		{
			return CurrentItem.Data is IPlaylist && !(CurrentItem.Data is IPodcast);
		}

		/// <summary>
		/// A first request creates the timer without setting continueTimer, so it fires once and
		/// stops unless more changes arrive. Later requests mark continueTimer and shorten the
		/// period if asked: a 150 ms delete request during a 4000 ms create batch speeds up the
		/// pending reload.
		/// </summary>
		private void StartTimer(long interval)
		{
			lock (timerLock)
			{
				if (refreshTimer == null)
				{
					refreshTimer = new System.Threading.Timer(RefreshTimerProc, null, interval, interval);
				}
				else
				{
					if (interval < timerInterval)
					{
						refreshTimer.Change(interval, interval);
					}
					continueTimer = true;
				}
				timerInterval = interval;
			}
		}

		private void StopTimer()
		{
			lock (timerLock)
			{
				if (refreshTimer != null)
				{
					refreshTimer.Dispose();
					refreshTimer = null;
				}
			}
		}

		/// <summary>
		/// Runs on a thread-pool thread. Example: creates at 0 s and 1 s; the tick at 4 s sees
		/// continueTimer set, keeps running and reloads; the tick at 8 s finds no new change, stops
		/// the timer and reloads one final time.
		/// </summary>
		private void RefreshTimerProc(object state)
		{
			lock (timerLock)
			{
				if (!continueTimer)
					StopTimer();
				continueTimer = false;
				// With no node selected there is nothing to reload; LoadFilteredMedia itself moves
				// the work to the UI thread.
				if (CurrentItem != null)
					LoadFilteredMedia(true);
			}
		}

		protected override IList<IMedia> GetVisibleMedia()
		{
			return mediaList;
		}

		/// <summary>
		/// Navigates back to the view the playing item came from: by playlist id when there is one,
		/// else by the library node for the media type, with music used for any type other than
		/// video or pictures.
		/// </summary>
		protected override void ShowView()
		{
			var viewState = (ViewState)playQueue.SourceKey;
			if (viewState != null && playQueue.Player.Media != null)
			{
				IMedia media = playQueue.Player.Media.Impl;
				if (!string.IsNullOrEmpty(viewState.PlaylistId))
				{
					DTInject.Kernel.Get<Sidebar>().SelectPlaylistNode(viewState.PlaylistId);
				}
				else
				{
					string nodeKey;
					if (viewState.MediaType == MediaType.Video)
						nodeKey = "libraryvideonodekey";
					else if (viewState.MediaType == MediaType.Picture)
						nodeKey = "librarypicturesnodekey";
					else
						nodeKey = "librarymusicnodekey";
					DTInject.Kernel.Get<Sidebar>().SelectNode(nodeKey);
				}
				// If the current filter hides the playing item, the filter is reset for that
				// item's media type and selection is tried once more.
				if (!persistentLibraryView.SelectMedia(media))
				{
					mediaFilterController.SidebarItemSelected(media.Type);
					persistentLibraryView.SelectMedia(media);
				}
			}
		}

		/// <summary>
		/// Guarded so a repeated Dispose does not re-run the base; stopping the timer prevents a
		/// late tick from reloading a disposed view.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposed)
				return;
			disposed = true;
			StopTimer();
			base.Dispose(disposing);
		}

		#region Nested types

		/// <summary>
		/// Play queue source key holding the media type and playlist id of the view that loaded the
		/// queue.
		/// </summary>
		private class ViewState
		{
			public MediaType MediaType { get; private set; }
			public string PlaylistId { get; private set; }

			public ViewState(MediaType mediaType, string playlistId)
			{
				MediaType = mediaType;
				PlaylistId = playlistId;
			}

			/// <summary>
			/// Two keys are equal when both media type and playlist id match; anything that is not
			/// a ViewState is unequal.
			/// </summary>
			public override bool Equals(object obj)
			{
				var viewState = obj as ViewState;
				if (viewState == null)
					return false;
				return MediaType == viewState.MediaType && PlaylistId == viewState.PlaylistId;
			}

			public override int GetHashCode()
			{
				return base.GetHashCode();
			}
		}

		#endregion

		#region IMediaChangeListener handlers

		/// <summary>
		/// New media are batched: the list reloads after 4 seconds instead of once per created
		/// item.
		/// </summary>
		void IMediaChangeListener.CreatedMedia(IMedia media, LoadingState loadingState)
		{
			StartTimer(4000);
		}

		void IMediaChangeListener.UpdatedMedia(IMedia media, LoadingState loadingState)
		{
			RefreshMedia(media);
		}

		/// <summary>
		/// Only a deletion of something currently listed triggers a reload, after a short 150 ms
		/// delay so several deletions are gathered.
		/// </summary>
		void IMediaChangeListener.DeletedMedia(IMedia media, LoadingState loadingState)
		{
			if (mediaList.ContainsKey(media.Id))
				StartTimer(150);
		}

		void IMediaChangeListener.CreatedPlaylist(IPlaylist playlist, LoadingState loadingState)
		{
		}

		/// <summary>
		/// Reacts only when the updated playlist is the one shown, refreshing its column settings
		/// and reloading its media while keeping the view state.
		/// </summary>
		void IMediaChangeListener.UpdatedPlaylist(IPlaylist playlist, LoadingState loadingState)
		{
			if (CurrentItem == null || !IsPlaylist())
				return;

			IPlaylist currentPlaylist = (IPlaylist)CurrentItem.Data;
			if (currentPlaylist.Id.Equals(playlist.Id))
			{
				persistentLibraryColumns.SetPlaylist(playlist);
				LoadFilteredMedia(true);
			}
		}

		void IMediaChangeListener.DeletedPlaylist(IPlaylist playlist, LoadingState loadingState)
		{
		}

		#endregion

		#region Nested types

		/// <summary>
		/// Signatures used to re-post LoadFilteredMedia and RefreshMedia onto the UI thread with
		/// BeginInvoke.
		/// </summary>
		private delegate void LoadFilteredMediaDelegate(bool preserveState);
		private delegate void RefreshMediaDelegate(IMedia media);

		#endregion
	}
}
