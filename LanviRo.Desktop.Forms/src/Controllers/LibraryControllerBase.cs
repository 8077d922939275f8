/*
 * Base controller that ties a library view to the shared play queue, the user preferences and the
 * top menu commands. Start subscribes the view and play-queue handlers once. SidebarItemSelected
 * runs on the UI thread: it clears the view, records the clicked item, applies preferences, then
 * calls SetupViewColumns, SetupViewType, SetupViewMode and LoadMedia in that order. Selection
 * changes wait on a one-second timer before the Select All and Delete menu commands are rebuilt.
 * Play-queue loads run on the UI thread under a lock on the controller, and Dispose unsubscribes
 * the handlers and disposes the timer.
 */
#region Namespaces

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Solbenex.Components.Common;
using Solbenex.Repository;
using LanviRo.Desktop.Classes;
using LanviRo.Desktop.Command;
using LanviRo.Desktop.Command.Interfaces;
using LanviRo.Desktop.Controls;
using LanviRo.Desktop.Interfaces;
using LanviRo.Desktop.Themes;
using LanviRo.Desktop.Views;
using LanviRo.Model.Implementation;
using LanviRo.Model.Interfaces;
using Media=LanviRo.Model.Implementation.Media;
using Ninject.Core;
using Ninject.Core.Parameters;

#endregion

namespace LanviRo.Desktop.Controllers
{
	public abstract class LibraryControllerBase : DisposableBase, ILibraryControllerBase, IController
	{
		#region Constants and Fields
						
		/// <summary>
		/// The queue is shared through DtModel.Instance, so the handlers subscribed to it keep this
		/// controller referenced until UnRegisterEvents removes them.
		/// </summary>
		protected readonly PlayQueue playQueue = DtModel.Instance.PlayQueue;
		protected readonly IDTClipboard dtClipboard;
		
		/// <summary>
		/// Set only by SidebarItemSelected. ViewModeChange, SetupViewType, SetupViewMode and
		/// AnyAppropriateMediaToCopy dereference it, so a sidebar item must be selected before they
		/// run.
		/// </summary>
		private ISidebarLibraryItem currentItem;
		
		/// <summary>
		/// Middle position of the thumbnail slider, after OnLibraryView_ResizeItems divides the raw
		/// slider value by 10.
		/// </summary>
		private const int resizerMidValue = 5;
		
		/// <summary>
		/// Default thumbnail size, used when the slider sits exactly at the middle.
		/// </summary>
		private const int thumbnailWidthSettingConstant = 115;
		private const int thumbnailHeightSettingConstant = 140;
		
		/// <summary>
		/// Pixels added per slider step above the middle; the decrease constant is applied per step
		/// below it.
		/// </summary>
		private const int thumbnailSizeIncreaseConstant = 7;
		private const int thumbnailSizeDecreaseConstant = 8;
		
		/// <summary>
		/// Set true when the view is activated and false by CloseLibraryView. Deactivation clears
		/// the view only while it is false.
		/// </summary>
		private bool clearItems;
		
		/// <summary>
		/// Lets RegisterEvents and UnRegisterEvents run safely more than once without double
		/// subscribing or unsubscribing.
		/// </summary>
		private bool eventsRegistered;
		
		private readonly IUserPreferencesModel userPreferencesModel;
				
		// view modes for each library category
		protected ListViewMode picturesViewMode;
		/// <summary>
		/// ViewModeChange stores the user's choice per category and SetupViewMode restores it when
		/// that category is selected again.
		/// </summary>
		protected ListViewMode videosViewMode;
		protected ListViewMode musicViewMode;
		protected ListViewMode playlistViewMode;
		// Is used to determine ViewMode for libraries without userpreferences (like: Retail), so always default is List
		protected ListViewMode otherViewMode = ListViewMode.Detail;
		
		/// <summary>
		/// Reached through CurrentMediaSort, which also copies the value into PLTypeAhead so
		/// type-ahead matching follows the same order.
		/// </summary>
		private MediaComparer currentMediaSort;
		
		private readonly IContainer container;
		
		#endregion

		#region Constructors
		
		/// <summary>
		/// The selectionChangedTimer field initializer runs before this body, so the timer already
		/// exists when its interval and Tick handler are set here.
		/// </summary>
		protected LibraryControllerBase(ILibraryView libraryView, ListViewMode picturesViewMode, ListViewMode videosViewMode, ListViewMode musicViewMode, ListViewMode playlistViewMode)
		{
			LibraryView = libraryView;
			this.picturesViewMode = picturesViewMode;
			this.videosViewMode = videosViewMode;
			this.musicViewMode = musicViewMode;
			this.playlistViewMode = playlistViewMode;
			
			// The container resolved here also supplies the send and menu commands and the Sidebar
			// later on.
			container = DTInject.Kernel.Get<IContainer>();
			dtClipboard = container.Get<IDTClipboard>();
			
			userPreferencesModel = DtModel.Instance.UserPreferences;
			
			selectionChangedTimer.Interval = 1000; // one second delay to help reduce load
			selectionChangedTimer.Tick += timer_Tick;
		
			// Created here because the CurrentMediaSort setter writes to it.
			PLTypeAhead = new PLTypeAhead();
		}

		#endregion
		
		#region Properties
		
		protected ILibraryView LibraryView { get; private set; }
				
		protected ISidebarLibraryItem CurrentItem
		{
			get { return currentItem; }
		}
		
		protected MediaComparer CurrentMediaSort
		{
			get { return currentMediaSort; }
			set 
			{ 
				currentMediaSort = value;
				PLTypeAhead.CurrentMediaSort = value;
			}
		}
		
		protected PLTypeAhead PLTypeAhead { get; private set; }
		
		#endregion
		
		#region Abstract Methods
		
		protected abstract void LoadMedia();
		
		protected abstract void DragEnterView(DragEventArgs e);
		
		protected abstract void DragOverView(DragEventArgs e);
		
		protected abstract void DropMedia(DragEventArgs e);
		
		/// <summary>
		/// Decides whether Select All is enabled in SetTopMenuItem.
		/// </summary>
		protected abstract int MediaCount { get; }
		
		protected abstract IMediaRepository CurrentMediaRepository { get; }
				
		protected abstract void ShowPictures(IList<IMedia> allMedia, IList<IMedia> selectedMedia, IMedia startItem, bool canDelete);
		
		/// <summary>
		/// Compared with Equals against playQueue.SourceKey to tell whether the current queue was
		/// loaded from this view.
		/// </summary>
		protected abstract object GetPlayQueueSourceKey();
		
		protected abstract void ShowView();
		
		protected abstract IList<IMedia> GetVisibleMedia();
		
		protected abstract bool IsPlaylist();
	
		#endregion
	
		/// <summary>
		/// A Windows Forms timer, so Tick is raised on the UI thread and SetTopMenuItem can touch
		/// the view directly.
		/// </summary>
		private System.Windows.Forms.Timer selectionChangedTimer = new System.Windows.Forms.Timer();
			
		#region Protected Methods
		
		protected abstract void SetupViewColumns();

		#endregion

		/// <summary>
		/// Lets SidebarItemSelected re-post itself with BeginInvoke when called off the UI thread.
		/// </summary>
		private delegate void SidebarItemSelectedDelegate (LibraryItemEventArgs libraryItemEventArgs);

		#region Public Methods
		
		/// <summary>
		/// The Delete and Backspace keys, the view's DeleteItems event and the Delete menu command
		/// all end here through the parameterless DeleteMedia, so a subclass that enables deleting
		/// has to override this.
		/// </summary>
		public virtual void DeleteMedia(IList<IMedia> mediaToDelete)
		{
			throw new NotSupportedException();
		}
			
		/// <summary>
		/// Called from Start. Every subscription made here needs a matching removal in
		/// UnRegisterEvents.
		/// </summary>
		private void RegisterEvents()
		{
			// Efficiency hack not to register twice.
			if (!eventsRegistered)
			{
				LibraryView.SendMedia += OnLibraryView_SendMedia;
				LibraryView.PublishMediaItems += OnLibraryView_PublishMediaItems;
				LibraryView.DeleteItems += OnLibraryView_DeleteItems;
				LibraryView.ResizeItems += OnLibraryView_ResizeItems;
				LibraryView.ViewModeChange += OnLibraryView_ViewModeChange;	
				
				LibraryView.Deactivated += libraryView_Deactivated;
				LibraryView.KeyDownMedia += OnLibraryView_MediaItemsKeyDown;
				LibraryView.KeyUpMedia += OnLibraryView_MediaItemsKeyUp;
                LibraryView.ItemDragView += OnItemDrag;
				LibraryView.Activated += OnLibraryView_Activated;
				LibraryView.ViewMediaItems += OnLibraryView_ViewMediaItems;
				LibraryView.DragDropView += libraryView_DragDropView;
				LibraryView.DragEnterView += libraryView_DragEnterView;
				LibraryView.DragOverView += libraryView_DragOverView;
				
				LibraryView.SelectionChanged += libraryView_SelectionChanged;
				
				playQueue.IndexChanged += OnPlayQueueCurrentIndexChanged;
				playQueue.Player.PlayStateChanged += OnPlayQueuePlayStateChanged;
		
				LibraryView.KeyPressMedia += libraryView_KeyPressMedia;
		
				eventsRegistered = true;
			}
		}

		private void OnLibraryView_ViewMediaItems(object sender, ViewMediaEventArgs e)
		{
			// A negative StartIndex such as -1 becomes 0. The item's type then decides: photos
			// open in ShowPictures with deleting allowed, audio and video play from that index,
			// and any other type does nothing.
			int index = Math.Max(0, e.StartIndex);
			IMedia firstItem = e.AllMedia[index];
            switch (firstItem.Type)
            {
                case MediaType.Photo:
                    ShowPictures(e.AllMedia, e.SelectedMedia, firstItem, true);
                    break;
                case MediaType.Audio:
                case MediaType.Video:
                    PlayMediaItemFromPlayQueue(index);
                    break;
            }
		}
		
		private void OnPlayQueueCurrentIndexChanged(int index, Media media)
		{
			// Badges change only when the queue came from this view. A null media clears all
			// badges.
			if (playQueue.SourceKey != null && playQueue.SourceKey.Equals(GetPlayQueueSourceKey()))
			{
				if (media != null)
					LibraryView.SetPlaybackBadge(index, PlaybackBadge.Play);
				else
					LibraryView.ClearPlaybackBadges();
			}
		}		
		
		public void OnPlayQueuePlayStateChanged(object sender, PlayStateEventArgs playStateEventArgs)
		{
			if (IsPlayQueueSource())
			{
				// The badge shows the next action: Playing gives a Pause badge, Paused gives Play,
				// Stopped removes it, and other states leave badges alone.
				if (playStateEventArgs.PlayState == PlayState.Playing)
					LibraryView.SetPlaybackBadge(playQueue.CurrentIndex, PlaybackBadge.Pause);
				else if (playStateEventArgs.PlayState == PlayState.Paused)
					LibraryView.SetPlaybackBadge(playQueue.CurrentIndex, PlaybackBadge.Play);
				else if (playStateEventArgs.PlayState == PlayState.Stopped)
					LibraryView.SetPlaybackBadge(playQueue.CurrentIndex, PlaybackBadge.None);
			}
		}
		
		protected bool IsPlayQueueSource()
		{
			return playQueue.SourceKey != null && playQueue.SourceKey.Equals(GetPlayQueueSourceKey());
		}

        /// <summary>
        /// Posted to the UI thread, where it runs under the controller lock. The index is set only
        /// after the queue is loaded, so it refers to the newly loaded list.
        /// </summary>
        protected void PlayMediaItemFromPlayQueue(int index)
		{
			// Post the load so the caller does not wait for it.
			LibraryView.LibraryView.BeginInvoke(new MethodInvoker(delegate
			{
				// Shares the lock with InitializePlayQueue, so a load and its index change are not
				// interleaved with another load.
				lock(this)
				{
					LoadPlayQueue();
					playQueue.CurrentIndex = index;
				}
			}));
		}

        public void InitializePlayQueue()
        {
            if (LibraryView.LibraryView.InvokeRequired)
            {
                // Invoke waits for the UI thread, so the caller returns only after the queue is
                // loaded.
                LibraryView.LibraryView.Invoke(new MethodInvoker(InitializePlayQueue));
                return;
            }

            lock(this)
            {
                IList<int> indexes = LibraryView.SelectedMediaIndices;
                // With no selection, the queue keeps whatever current index it already had.
                if (indexes.Count > 0)
                {
                    playQueue.CurrentIndex = indexes[0];
                }
                LoadPlayQueue();
            }
        }
        
        protected void LoadPlayQueue()
        {
            playQueue.Load(GetVisibleMedia(), GetPlayQueueSourceKey(), ShowView);
            // A plain music library does not auto-advance. When IsPlaylist is true the ||
            // short-circuits and CurrentItem is not read.
            playQueue.PlayNextOnEndOfPresentation = IsPlaylist() || CurrentItem.MediaTypeFromNodeType() != MediaType.Audio; // Auto play for playlists and for video/photos.
        }        
			
		private void OnLibraryView_Activated(object sender, EventArgs e)
		{
			// Marks the view as active so the following deactivation does not wipe its items.
			clearItems = true;
		}
		
		protected void RemoveItemSelection(IMedia item)
		{
			LibraryView.RemoveSelection(item);
		}
				
		protected virtual void CloseLibraryView()
		{
			// Re-arms clearing for the next deactivation and passes null so the sidebar stops
			// notifying on clicks of the active node.
			clearItems = false;
			container.Get<Sidebar>().NotifyWhenActiveNodeClicked(null);
			LibraryView.SetFocus();
		}

		private void libraryView_Deactivated(object sender, EventArgs e)
		{
			if (!clearItems) ClearItems();
		}

		private void OnLibraryView_MediaItemsKeyDown(object sender, KeyEventArgs e)
		{
			// if the delete key is hit while in the list of media, delete the item
			if (e.KeyCode == Keys.Delete || e.KeyCode == Keys.Back)
				DeleteMedia();
		}

		private void OnLibraryView_MediaItemsKeyUp(object sender, KeyEventArgs e)
		{			
		}

		private void OnLibraryView_ViewModeChange(object sender, ViewModeEventArgs e)
		{
			ViewModeChange(e);
		}

		protected virtual void ViewModeChange(ViewModeEventArgs e)
		{			
			// save this so we can use it later
			switch (currentItem.NodeType)
			{
				case LibraryNodeType.Music:
					musicViewMode = e.NewViewMode;
					break;					
				case LibraryNodeType.Pictures:
					picturesViewMode = e.NewViewMode;
					break;					
				case LibraryNodeType.Videos:
					videosViewMode = e.NewViewMode;
					break;					
				case LibraryNodeType.Playlist:
					playlistViewMode = e.NewViewMode;
					break;					
				default:
					otherViewMode = e.NewViewMode;
					break;					
			}
			
			LibraryView.ViewMode = e.NewViewMode;
		}

		private void OnLibraryView_ResizeItems(object sender, ThumbnailResizeEventArgs e)
		{
			// The raw slider value is saved before the size is computed, so the next
			// SidebarItemSelected restores the slider position.
			userPreferencesModel.ThumbnailIconSize = e.ResizeValue;
			userPreferencesModel.SaveAndNotifyIfDirty();
			Size newIconSize = new Size();
			
			// Worked values: 30 gives 3, below the middle, so width 115 - (int)((3-5) * -8) = 99
			// and height 124. 50 gives the default 115x140. 70 gives 115 + 7*7 = 164 wide and 140
			// + 49 = 189 high.
			float resizeComputation = (e.ResizeValue / 10);
			if (resizeComputation < resizerMidValue) 
			{
				// make the icons smaller by decreasing both x and y
				newIconSize = new Size(thumbnailWidthSettingConstant - (int)((resizeComputation - resizerMidValue) * -thumbnailSizeDecreaseConstant),
										thumbnailHeightSettingConstant - (int)((resizeComputation - resizerMidValue) * -thumbnailSizeDecreaseConstant));
			
			} 
			else if (resizeComputation == resizerMidValue) 
			{
				// this will be our default
				newIconSize = new Size(thumbnailWidthSettingConstant, thumbnailHeightSettingConstant);
			} 
			else if (e.ResizeValue > resizerMidValue) 
			{
				// make the icons larger by increasing both x and y
				newIconSize = new Size(thumbnailWidthSettingConstant + (int)resizeComputation * thumbnailSizeIncreaseConstant,
										thumbnailHeightSettingConstant + (int)resizeComputation * thumbnailSizeIncreaseConstant);
			}			

			LibraryView.ResizeThumbnails(newIconSize);
		}

		private void OnLibraryView_DeleteItems(object sender, EventArgs e)
		{
			DeleteMedia();
		}

		private void OnLibraryView_SendMedia(object sender, MediaItemsEventArgs e)
		{
			// A fresh command is resolved for each send, so MediaItems set here does not carry
			// over to later sends.
			ISendMediaCommand sendCommand = container.Get<ISendMediaCommand>();
			sendCommand.MediaItems = e.MediaItems;
			sendCommand.Execute();
		}

		private static void OnLibraryView_PublishMediaItems(object sender, PublishMediaItemsEventArgs e)
		{
			PublishController.PublishMedia(e);
		}

		public void SelectAll()
		{
			LibraryView.SelectAllMedia();
		}

		protected virtual void ClearItems()
		{
			LibraryView.ClearLibraryItems();
		}

		public virtual void SidebarItemSelected(LibraryItemEventArgs libraryItemEventArgs)
		{
			if (LibraryView.LibraryView.InvokeRequired)
			{
				// BeginInvoke does not wait, so the rest of this method runs later on the UI
				// thread with the same arguments.
				LibraryView.LibraryView.BeginInvoke(new SidebarItemSelectedDelegate(SidebarItemSelected), libraryItemEventArgs);
				return;
			}
			
			if (libraryItemEventArgs == null) return;
			
			// Cleared while currentItem still refers to the previous item, so an overridden
			// ClearItems sees the old category.
			ClearItems();
			
			currentItem = libraryItemEventArgs.ClickedItem;

			// grab values from the preferences object
			LibraryView.SetThumbnailIconSize(userPreferencesModel.ThumbnailIconSize);			
			
			// this call decides whether the view thumbnail button appears
			LibraryView.SetViewPlayVisibleStatus(currentItem.MediaTypeFromNodeType());

			LibraryView.HeaderText = currentItem.Text;

			LibraryView.SetDeletingEnable(currentItem.CanDeleteItems);

			// Columns, media type and view mode are set before LoadMedia fills the view.
			SetupViewColumns();
			SetupViewType();
			SetupViewMode();
			LoadMedia();
		}

		protected virtual void SetupViewType()
		{			
			MediaType mediaType = currentItem.MediaTypeFromNodeType();

			LibraryView.SetMediaType(mediaType);
			// Sending is turned off for video, when CommonFunctions.InJapan is true, or when the
			// theme sets HideSendFeatures.
			LibraryView.SetSendEnabling(mediaType != MediaType.Video && !CommonFunctions.InJapan() && !(ThemeManager.Instance.GetBoolean("HideSendFeatures") == true));
		}

		protected virtual void SetupViewMode()
		{
			switch (currentItem.NodeType)
			{
				case LibraryNodeType.Playlist:
					LibraryView.ViewMode = playlistViewMode;
					break;
				case LibraryNodeType.Music:
					LibraryView.ViewMode = musicViewMode;
					break;
				case LibraryNodeType.Pictures:
					LibraryView.ViewMode = picturesViewMode;
					break;
				case LibraryNodeType.Videos:
					LibraryView.ViewMode = videosViewMode;
					break;
				default:
					LibraryView.ViewMode = otherViewMode;
					break;
			}
		}

		protected virtual void ItemDrag()
		{
			// The selected media are serialised by the clipboard helper, and that string is what
			// the drag carries.
			string mediaItemStr = dtClipboard.CopyMediaItems(LibraryView.SelectedMedia);
			
			// for some reason the view doesnt allow calling the effect we want directly, so in the Gui we 
			// expose DoDragDrop and call it from here
			LibraryView.DoDragDrop(mediaItemStr);
		}
		
		private void OnItemDrag(object sender, ItemDragEventArgs e)
		{
			ItemDrag();				
		}
				
		private void libraryView_SelectionChanged(object sender, EventArgs e)
		{
			// Restarting the timer on every change means SetTopMenuItem runs once, one second
			// after the last selection change.
			selectionChangedTimer.Stop();
			selectionChangedTimer.Start();
		}

		private void libraryView_KeyPressMedia(object sender, KeyPressEventArgs e)
		{
			// Returns the matching media item for the typed keys, or null, in which case the
			// selection is left as it is.
			IMedia target = PLTypeAhead.KeyPress(e);
			
			if (target != null)
			{
				LibraryView.SelectMedia(target);
			}
		}

		private void timer_Tick(object sender, EventArgs e)
		{
			// Stopped first so the timer fires only once for each burst of selection changes.
			selectionChangedTimer.Stop();
			SetTopMenuItem();
		}

		private void libraryView_DragDropView(object sender, DragEventArgs e)
		{
			DropMedia(e);
		}

        private void libraryView_DragEnterView(object sender, DragEventArgs e)
        {
            DragEnterView(e);
        }

        private void libraryView_DragOverView(object sender, DragEventArgs e)
        {
            DragOverView(e);
        }

		/// <summary>
		/// True when the dragged data holds at least one item of the current category's media type
		/// that is a file and comes from another repository, or whose repository is unknown on
		/// either side. Items dragged back into the same repository give false.
		/// </summary>
		protected bool AnyAppropriateMediaToCopy(DragEventArgs e)
		{
			if (!dtClipboard.ContainMediaItems(e)) return false;

			foreach (IMedia media in dtClipboard.ClipboardMediaItemsOfType(e, currentItem.MediaTypeFromNodeType()))
			{
				IMediaRepository sourceRepository = media.MediaRepository;
				if (sourceRepository == null || CurrentMediaRepository == null || !sourceRepository.ID.Equals(CurrentMediaRepository.ID))
					if (MediaUtil.IsFile(media)) return true;
			}

			return false;
		}
				
		public void Start()
		{
			RegisterEvents();
		}
		
		protected void SetTopMenuItem()
		{
			// When nothing applies, a disabled menu item still gets a non-null no-op target.
			Target emptyTarget = DummyTarget;
            Target selectAllTarget = MediaCount > 0 ? LibraryView.SelectAllMedia : emptyTarget;
            ITopMenuEditCommand selectAllItem = container.Get<ITopMenuEditCommand>(
                                With.Parameters
                                .ConstructorArgument("enable", MediaCount > 0)
                                .ConstructorArgument("target", selectAllTarget)
                                .ConstructorArgument("topMenuItem", TopMenuItem.SelectAll));
            selectAllItem.Execute();

            // The Delete target is the parameterless DeleteMedia, which reads the selection again
            // when it is invoked.
            Target deleteTarget = LibraryView.SelectedMedia.Count > 0 ? DeleteMedia : emptyTarget;
            ITopMenuEditCommand deleteItem = container.Get<ITopMenuEditCommand>(
                                With.Parameters
                                .ConstructorArgument("enable", LibraryView.SelectedMedia.Count > 0)
                                .ConstructorArgument("target", deleteTarget)
                                .ConstructorArgument("topMenuItem", TopMenuItem.Delete));
            deleteItem.Execute();
		}
        
        private static void DummyTarget()
        {
        }
        
		/// <summary>
		/// Does nothing with an empty selection; otherwise it passes the view's current selection
		/// to the overridable DeleteMedia.
		/// </summary>
		public void DeleteMedia()
		{
			if (LibraryView.SelectedMedia.Count > 0)
			{
				DeleteMedia(LibraryView.SelectedMedia);
			}
		}		
		
		protected override void Dispose(bool disposing)
		{			
			// Handlers are removed only on an explicit Dispose. The timer is disposed on both
			// paths, and nulling it stops a second Dispose from disposing it twice.
			if (disposing)
			{
				UnRegisterEvents();
			}
			
			if (selectionChangedTimer != null)
			{
				selectionChangedTimer.Dispose();
				selectionChangedTimer = null;
			}
		}
		
		protected virtual void UnRegisterEvents()
		{
			// Must stay in step with RegisterEvents. A handler left subscribed keeps firing into a
			// disposed controller.
			if (eventsRegistered)
			{	// EFFICIENCY: dont unregister unnecessarily
				
				LibraryView.SendMedia -= OnLibraryView_SendMedia;
				LibraryView.PublishMediaItems -= OnLibraryView_PublishMediaItems;
				LibraryView.DeleteItems -= OnLibraryView_DeleteItems;
				LibraryView.ResizeItems -= OnLibraryView_ResizeItems;
				LibraryView.ViewModeChange -= OnLibraryView_ViewModeChange;	
				
				LibraryView.Deactivated -= libraryView_Deactivated;
				LibraryView.KeyDownMedia -= OnLibraryView_MediaItemsKeyDown;
				LibraryView.KeyUpMedia -= OnLibraryView_MediaItemsKeyUp;
                LibraryView.ItemDragView -= OnItemDrag;
				LibraryView.Activated -= OnLibraryView_Activated;
				LibraryView.ViewMediaItems -= OnLibraryView_ViewMediaItems;
				LibraryView.DragDropView -= libraryView_DragDropView;
				LibraryView.DragEnterView -= libraryView_DragEnterView;
				LibraryView.DragOverView -= libraryView_DragOverView;
				
				LibraryView.SelectionChanged -= libraryView_SelectionChanged;
				
				playQueue.IndexChanged -= OnPlayQueueCurrentIndexChanged;
				playQueue.Player.PlayStateChanged -= OnPlayQueuePlayStateChanged;

				LibraryView.KeyPressMedia -= libraryView_KeyPressMedia;
				
				eventsRegistered = false;
			}
		}
		
		/// <summary>
		/// Does nothing. Handlers stay subscribed until Dispose calls UnRegisterEvents.
		/// </summary>
		public void Stop()
		{
		}

		#endregion
	}
}
