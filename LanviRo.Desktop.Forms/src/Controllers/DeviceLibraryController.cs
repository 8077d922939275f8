/*
 * Shows the media on the device selected in the sidebar and keeps that list in step with the
 * insert, update and delete events the device raises. Loads run as DeviceMediaLoadCommand objects
 * on the thread pool. Only one is tracked as running, and a newer request waits as pending until
 * the running one completes, is canceled or fails. Inserted media go through a BufferedListAdder
 * into an ObservableCollection, whose change handler pushes additions and removals to the view and
 * to the type-ahead list. Column layout and sort come from DeviceLibraryColumns and are saved to
 * user preferences when the user model shuts down.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using Ninject.Core;
using Solbenex.Components.Common;
using Solbenex.Repository;
using LanviRo.Desktop.Classes;
using LanviRo.Desktop.Command;
using LanviRo.Desktop.Controls;
using LanviRo.Desktop.Forms.Properties;
using LanviRo.Desktop.Interfaces;
using LanviRo.Desktop.Views;
using LanviRo.Infrastructure;
using LanviRo.Model.Interfaces;
using LanviRo.Model.Implementation;

namespace LanviRo.Desktop.Controllers
{
    public class DeviceLibraryController : LibraryControllerBase, IDeviceLibraryController
    {
        /// <summary>
        /// The load currently executing, or null when none is. LoadMedia uses it to decide between
        /// starting a load at once and queuing one.
        /// </summary>
        private DeviceMediaLoadCommand runningLoadCommand;
        /// <summary>
        /// Holds at most one queued load. A newer LoadMedia call replaces an earlier pending
        /// command, and LibraryItemsLoadCommandEnded starts it once the running command ends.
        /// </summary>
        private DeviceMediaLoadCommand pendingLoadCommand;
        private readonly DeviceLibraryColumns deviceLibraryColumns = new DeviceLibraryColumns();
        
        private readonly IDeviceLibraryView deviceLibraryView;

        /// <summary>
        /// Recreated by ClearItems for each new listing. Its CollectionChanged handler mirrors
        /// changes into the view and the type-ahead list.
        /// </summary>
        private ObservableCollection<IMedia> libraryItemsCollection;
        /// <summary>
        /// Inserted media are added here first. DeviceMediaInserted flushes at once outside a load,
        /// and LibraryItemsLoadCommandEnded flushes what built up during a load.
        /// </summary>
        private BufferedListAdder<IMedia> bufferedLibraryItemsCollection;
        /// <summary>
        /// Media type of the selected sidebar node, set in SidebarItemSelected. It forms half of
        /// the play-queue source key.
        /// </summary>
        private MediaType mediaType;
        /// <summary>
        /// True from the start of a load command's Execute until the command ends, so inserts
        /// raised by the load are not flushed one at a time.
        /// </summary>
        private bool doBuffering = false;


        /// <summary>
        /// Passes a new DeviceLibraryView and the list view modes to the base class, then casts the
        /// base's LibraryView back to reach the device-specific events and calls.
        /// </summary>
        [Inject]
        public DeviceLibraryController() : base(new DeviceLibraryView(), ListViewMode.Detail, ListViewMode.Detail, ListViewMode.Thumbnail, ListViewMode.Thumbnail)
        {
            deviceLibraryView = (DeviceLibraryView)LibraryView;

            deviceLibraryView.ColumnCountChanged += deviceLibraryView_ColumnCountChanged;
            deviceLibraryView.ColumnReordered += deviceLibraryView_ColumnReordered;
            deviceLibraryView.ListViewSortingChanged += deviceLibraryView_ListViewSortingChanged;
            deviceLibraryView.ContextMenuOpening += deviceLibraryView_ContextMenuOpening;
            
            // To save preferences when the app is shut down
            DTInject.Kernel.Get<IUserModel>().Shutdown += userModel_Shutdown;
        }

        public UserControl ViewControl
        {
            get { return deviceLibraryView.LibraryView; }
        }

        /// <summary>
        /// Example: A is running and LoadMedia is called twice more. A gets Cancel calls, the first
        /// call's command becomes pending, then the second call replaces it. When A reports an end,
        /// LibraryItemsLoadCommandEnded runs only the last one.
        /// </summary>
        protected override void LoadMedia()
        {
            if (runningLoadCommand != null)
            {
                runningLoadCommand.Cancel();
                pendingLoadCommand = CreateLibraryItemsLoadCommand();
            }
            else
            {
                ExecuteLibraryItemsLoadCommand(CreateLibraryItemsLoadCommand());
            }
        }

        protected override void DropMedia(DragEventArgs e)
        {
            // we will never get a drop for device views for now.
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
        /// Shared by drag-enter and drag-over. Copy is offered only when AnyAppropriateMediaToCopy
        /// finds media, otherwise None. The drop description is set in both cases, so the tip is
        /// replaced or emptied at each position.
        /// </summary>
        private void Dragging(DragEventArgs e)
        {
            LibraryView.SetFocus();

            string tip;

            if (AnyAppropriateMediaToCopy(e))
            {
                e.Effect = DragDropEffects.Copy;
                tip = Resources.CopyToDeviceTip;
            }
            else
            {
                e.Effect = DragDropEffects.None;
                tip = string.Empty;
            }

            e.Data.SetDropDescription(e.Effect, tip, string.Empty);
        }

        protected override int MediaCount
        {
            get { return libraryItemsCollection.Count;  }
        }

        /// <summary>
        /// Null when the selected node's data is not an IDevice.
        /// </summary>
        protected override IMediaRepository CurrentMediaRepository
        {
            get
            {
                var device = CurrentItem.Data as IDevice;
                return (device == null) ? null : device.MediaRepository;
            }
        }

        /// <summary>
        /// An empty list shows an alert and stops. Otherwise the first item's CanDelete decides for
        /// the whole list. After the user confirms the count, the deletion runs as a
        /// DeleteDeviceMediaCommand queued on the AsyncExecutor.
        /// </summary>
        public override void DeleteMedia(IList<IMedia> mediaToDelete)
        {
            if (mediaToDelete.Count <= 0)
            {
                deviceLibraryView.ShowNoMediaSelectedToRemoveAlert(LanviRo.Desktop.Forms.Properties.Resources.DeleteMediaTitle);
                return;
            }

            if (mediaToDelete[0].CanDelete)
            {
                if (deviceLibraryView.ShowRemoveMediaAlert(mediaToDelete.Count))
                {
                    var deleteTheseMedia = new DeleteDeviceMediaCommand(mediaToDelete, deviceLibraryView);
                    DTInject.Kernel.Get<AsyncExecutor>().AddCommand(deleteTheseMedia);
                }
            }
        }

        /// <summary>
        /// Single-item delete handed to the picture viewer. It deletes on the caller's thread,
        /// removes the item from the view and tells the viewer.
        /// </summary>
        private void DeleteMedia(IMedia media)
        {
            if (media.CanDelete)
            {
                if (deviceLibraryView.ShowRemoveMediaAlert(1))
                {
                    media.Delete();
                    deviceLibraryView.RemoveMedia(new IMedia[] {media});
                    PictureViewer.MediaDeleted();
                }
            }
        }

        /// <summary>
        /// Uses the selection when more than one item is selected, otherwise all media, then keeps
        /// photos only. Example: selection [video, p1, p2] with startItem p2 gives [p1, p2] and
        /// index 1. A startItem not among the photos gives IndexOf -1, which Max clamps to 0.
        /// </summary>
        protected override void ShowPictures(IList<IMedia> allMedia, IList<IMedia> selectedMedia, IMedia startItem, bool canDelete)
        {
            IList<IMedia> photos = (selectedMedia.Count > 1) ? selectedMedia : allMedia;
            photos = MediaUtil.FilterByType(photos, delegate(MediaType mediaTestType)
                {
                    return mediaTestType == MediaType.Photo;
                });
            var startIndex = Math.Max(0, photos.IndexOf(startItem));

            PictureViewer.Show(photos, startIndex, RemoveItemSelection, canDelete, DeleteMedia, CloseLibraryView);
            // Clicking the active sidebar node then closes this view as well.
            DTInject.Kernel.Get<Sidebar>().NotifyWhenActiveNodeClicked(CloseLibraryView);
        }
        
        protected override void CloseLibraryView()
        {
            base.CloseLibraryView();
            // After the base closes the view, the view manager is told to show the device library
            // with a null argument.
            DTInject.Kernel.Get<IViewManager>().ShowDeviceLibrary(null);
        }

        /// <summary>
        /// The old collection is cleared while its CollectionChanged handler is still attached, and
        /// only then detached. The type-ahead and the view are then emptied directly, and a new
        /// collection and buffer are built.
        /// </summary>
        protected override void ClearItems()
        {
            base.ClearItems();

            if (libraryItemsCollection != null)
            {
                libraryItemsCollection.Clear();
                libraryItemsCollection.CollectionChanged -= OnLibraryItemsCollection_CollectionChanged;
            }

            PLTypeAhead.Reset();
            PLTypeAhead.MediaList.Clear();

            LibraryView.ClearLibraryItems();

            libraryItemsCollection = new ObservableCollection<IMedia>();
            libraryItemsCollection.CollectionChanged += OnLibraryItemsCollection_CollectionChanged;
            libraryItemsCollection.PropertyChanged += OnLibraryItemsCollection_PropertyChanged;

            bufferedLibraryItemsCollection = new BufferedListAdder<IMedia>(100, libraryItemsCollection);

            // Cancels a load that is still running. When it ends, its flush and any pending
            // command go through the new buffer and collection.
            if (runningLoadCommand != null)
            {
                runningLoadCommand.Cancel();
            }
        }

        /// <summary>
        /// Null arguments are ignored. The previous device stops sending change events to this
        /// controller before the selection moves. This assumes a current node's non-null Data is an
        /// IDevice, because the direct cast throws otherwise.
        /// </summary>
        public override void SidebarItemSelected(LibraryItemEventArgs libraryItemEventArgs)
        {
            if (libraryItemEventArgs == null)
            {
                return;
            }

            if (CurrentItem != null && CurrentItem.Data != null)
            {
                var device = (IDevice)CurrentItem.Data;
                device.UnregisterForEvents(MediaChangedEventHandler);
            }

            // Set before the base call, so the new media type is already current while the base
            // class handles the selection.
            mediaType = libraryItemEventArgs.ClickedItem.MediaTypeFromNodeType();
            base.SidebarItemSelected(libraryItemEventArgs);
        }

        protected override void ItemDrag()
        {
            // Copy the selected items in DT format to the clipboard
            // and then put the resulting DropMedia object into the drag data
            string transferDataType = dtClipboard.CopyMediaItems(LibraryView.SelectedMedia, CurrentItem.Data as IDevice);
            LibraryView.DoDragDrop(transferDataType);
        }

        /// <summary>
        /// Subscribed in the constructor on the user model's Shutdown event. Columns are written
        /// into preferences before the save, so the save includes them.
        /// </summary>
        void userModel_Shutdown(object sender, EventArgs e)
        {
            IUserPreferencesModel prefs = DtModel.Instance.UserPreferences;

            // Save our device library columns
            deviceLibraryColumns.Save(prefs);

            // Force the model to save to the serialization store
            prefs.SaveAndNotifyIfDirty();
        }

        /// <summary>
        /// The sort is looked up per node from deviceLibraryColumns after the base setup and pushed
        /// to the view, so the view's sorting matches CurrentMediaSort.
        /// </summary>
        protected override void SetupViewType()
        {
            base.SetupViewType();
            CurrentMediaSort = deviceLibraryColumns.GetMediaSort(CurrentItem);
            LibraryView.SetSorting(CurrentMediaSort.ColumnID, CurrentMediaSort.Ascending);
        }

        protected override void SetupViewColumns()
        {
            LibraryView.SetColumnLayout(deviceLibraryColumns.GetColumnInfo(CurrentItem.NodeType), 
										deviceLibraryColumns.GetAvailableColumns(CurrentItem.NodeType));
        }

        /// <summary>
        /// Chooses a branch by the runtime type of the event args, and ignores any other type. Each
        /// load command receives this handler, and SidebarItemSelected detaches it from the
        /// previous device.
        /// </summary>
        internal void MediaChangedEventHandler(object sender, EventArgs eventArgs)
        {
            if (eventArgs is MediaInsertEventArgs)
            {
                DeviceMediaInserted(((MediaInsertEventArgs)eventArgs).Media);
            }
            else if (eventArgs is MediaUpdateEventArgs)
            {
                DeviceMediaModified(((MediaUpdateEventArgs)eventArgs).Media);
            }
            else if (eventArgs is MediaDeleteEventArgs)
            {
                DeviceMediaDeleted(((MediaDeleteEventArgs)eventArgs).MediaId);
            }
        }

        /// <summary>
        /// The lookup is by Id, and an unknown Id is ignored. Removal goes through the collection,
        /// so its change handler updates the view and the type-ahead list.
        /// </summary>
        private void DeviceMediaDeleted(String id)
        {
            var media = libraryItemsCollection.Find(candidateMedia => candidateMedia.Id.Equals(id));

            if (media != null)
            {
                libraryItemsCollection.Remove(media);
            }
        }

        private void DeviceMediaModified(IMedia media)
        {
            LibraryView.RefreshMedia(media, false);
        }

        /// <summary>
        /// Outside a load each insert is flushed immediately. During a load, inserts accumulate
        /// until LibraryItemsLoadCommandEnded flushes them.
        /// </summary>
        private void DeviceMediaInserted(IMedia media)
        {
            bufferedLibraryItemsCollection.Add(media);

            if (!doBuffering)
            {
                bufferedLibraryItemsCollection.Flush();
            }
        }

        /// <summary>
        /// The handler is detached before Clear, so clearing here does not call the view's
        /// RemoveMedia.
        /// </summary>
        protected override void UnRegisterEvents()
        {
            base.UnRegisterEvents();
            if (libraryItemsCollection != null)
            {
                libraryItemsCollection.CollectionChanged -= OnLibraryItemsCollection_CollectionChanged;
                libraryItemsCollection.Clear();
            }
        }

        /// <summary>
        /// Records the new sort and resets type-ahead because the order changed. The play queue is
        /// then reloaded only if this view feeds it.
        /// </summary>
        void deviceLibraryView_ListViewSortingChanged(object sender, ListViewSortingChangedEventArgs e)
        {
            CurrentMediaSort.AddSort(e.ColumnID, e.Ascending);
            this.PLTypeAhead.Reset();
            RefreshPlayQueue();
        }

        void deviceLibraryView_ColumnCountChanged(object sender, ColumnCountChangedArgs e)
        {
            LibraryView.RefreshColumns();
        }

        void deviceLibraryView_ColumnReordered(object sender, ColumnReorderedEventArgs e)
        {
            LibraryView.RefreshColumns();
        }

        void deviceLibraryView_ContextMenuOpening(object sender, ContextMenuOpeningEventArgs e)
        {
            // Suppresses every context menu in the device view.
            e.Cancel = true;
        }

        private void RefreshPlayQueue()
        {
            // Reloads only when something is visible and this view is the play queue's source.
            if (GetVisibleMedia().Count > 0 && IsPlayQueueSource())
            {
                LoadPlayQueue();
            }
        }

        /// <summary>
        /// All three outcomes share one end handler. The command receives MediaChangedEventHandler,
        /// the same path that device change events take.
        /// </summary>
        private DeviceMediaLoadCommand CreateLibraryItemsLoadCommand()
        {
            var result = new DeviceMediaLoadCommand(CurrentItem, MediaChangedEventHandler);

            result.Canceled += libraryItemsLoadCommand_Canceled;
            result.Completed += libraryItemsLoadCommand_Completed;
            result.CommandError += libraryItemsLoadCommand_Error;
            return result;
        }

        private void libraryItemsLoadCommand_Error(object sender, ExceptionEventArgs e)
        {
            LibraryItemsLoadCommandEnded();
        }

        private void libraryItemsLoadCommand_Completed(object sender, EventArgs e)
        {
            LibraryItemsLoadCommandEnded();
        }

        private void libraryItemsLoadCommand_Canceled(object sender, EventArgs e)
        {
            LibraryItemsLoadCommandEnded();
        }

        /// <summary>
        /// Runs on completion, cancel or error. It stops buffering and flushes, then sets or clears
        /// the playback badge. The running slot is cleared before any pending command starts, and
        /// ExecuteLibraryItemsLoadCommand fills the slot again.
        /// </summary>
        private void LibraryItemsLoadCommandEnded()
        {
            doBuffering = false;
            bufferedLibraryItemsCollection.Flush();

            if (this.IsPlayQueueSource() && playQueue.CurrentIndexIsValid())
            {
                LibraryView.SetPlaybackBadge(playQueue.CurrentIndex, PlaybackBadge.Playing);
            }
            else
            {
                LibraryView.ClearPlaybackBadges();
            }

            runningLoadCommand = null;

            if (pendingLoadCommand != null)
            {
                var nextCommand = pendingLoadCommand;
                pendingLoadCommand = null;
                ExecuteLibraryItemsLoadCommand(nextCommand);
            }
        }

        /// <summary>
        /// Null when the node is not a device. Otherwise the key combines the device and the
        /// current media type.
        /// </summary>
        protected override object GetPlayQueueSourceKey()
        {
            var device = CurrentItem.Data as IDevice;
            if (device == null)
            {
                return null;
            }
            return new ViewState(device, this.mediaType);
        }

        /// <summary>
        /// Equals compares media type and device Id rather than references, so two keys built
        /// separately for the same device and type compare equal.
        /// </summary>
        private class ViewState
        {
            public IDevice Device { get; private set; }
            public MediaType MediaType { get; private set; }

            public ViewState(IDevice device, MediaType mediaType)
            {
                this.Device = device;
                this.MediaType = mediaType;
            }

            public override bool Equals(object obj)
            {
                var other = obj as ViewState;
                if (other == null)
                {
                    return false;
                }

                return this.MediaType == other.MediaType && this.Device.Id == other.Device.Id;
            }

            public override int GetHashCode()
            {
                return base.GetHashCode();
            }
        }

        /// <summary>
        /// Both OldItems and NewItems are copied to lists. Old items leave the view and the
        /// type-ahead map, keyed by Id, before new items are added to both. Events from any
        /// collection other than the current libraryItemsCollection are not applied.
        /// </summary>
        private void OnLibraryItemsCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
			var oldItems = new List<IMedia>();
			foreach (IMedia media in e.OldItems)
            {
                oldItems.Add(media);
            }

			if (sender == libraryItemsCollection) 
            {
                LibraryView.RemoveMedia(oldItems);
                foreach (var media in oldItems)
                {
                    if (this.PLTypeAhead.MediaList.ContainsKey(media.Id))
                    {
                        this.PLTypeAhead.MediaList.Remove(media.Id);
                    }
                }
            }

			var newItems = new List<IMedia>();
			foreach (IMedia i in e.NewItems)
            {
                newItems.Add(i);
            }

			if (sender == libraryItemsCollection) 
            {
                LibraryView.AddRange(newItems);
                this.PLTypeAhead.MediaList.AddRange(newItems);
            }
        }

        static private void OnLibraryItemsCollection_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// The command is stored as running before the work item is queued, so a LoadMedia call
        /// made right away sees it and queues instead of starting a second load. A
        /// FileNotFoundException is only logged.
        /// </summary>
        private void ExecuteLibraryItemsLoadCommand(DeviceMediaLoadCommand loadCommand)
        {
            runningLoadCommand = loadCommand;

            ThreadPool.QueueUserWorkItem(delegate(object state)
            {
                try
                {
                    // To start buffering. Done here because we're overriding the LoadCommand and BufferedListAdder.Flush will have been called.
                    doBuffering = true;   
                    runningLoadCommand.Execute();
                    SetTopMenuItem();
                }
                catch (FileNotFoundException ex)
                {
                    ErrorLog.Default.WriteError(ex, "LanviRo.Desktop.Controllers.DeviceLibraryController.ExecuteLibraryItemsLoadCommand()");
                }
            });
        }

        protected override bool IsPlaylist()
        {
            return false;
        }

        /// <summary>
        /// Uses the play queue's source key, cast to ViewState, to select the device's music node
        /// and the playing media. Nothing happens when there is no key or the device is no longer
        /// present. A key of another type makes the cast throw.
        /// </summary>
        protected
        override void ShowView()
        {
            var st = (ViewState) this.playQueue.SourceKey;
            if (st != null && st.Device != null && st.Device.Present)
            {
                var sidebar = DTInject.Kernel.Get<Sidebar>();
                ((ISidebarDeviceView)sidebar).SelectDeviceMusicNode(st.Device);

                if (this.playQueue.Player.Media != null)
                {
                    this.deviceLibraryView.SelectMedia(this.playQueue.Player.Media.Impl);
                }
            }
        }
        
        protected override IList<IMedia> GetVisibleMedia()
        {
            // Visible media is the view's sorted list, so a reloaded play queue follows the
            // current sort.
            return deviceLibraryView.SortedMedia;
        }
    }
}
