/*
 * Keeps the sidebar's device list in step with the device model and starts automatic syncs for the
 * devices shown there. The constructor subscribes to the media library's loading changes and
 * starts a periodic timer. Start then resets the view, starts the sync observer, subscribes to
 * model and view events, and runs a device-list command on the thread pool; each device it returns
 * goes through AddDevice. Devices that are added, authenticated or picked up by the timer pass
 * through QueueDeviceForAutoSync, which syncs them at once or parks them in pendingSyncDevices
 * until the library's loading state is high enough. Sync completion and cancellation handlers
 * detach themselves and hand results to SyncDeviceController, while drops on a device node filter
 * clipboard media by the device's allowed types and queue a copy command.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Timers;
using System.Windows.Forms;
using LanviRo.Desktop.Classes;
using LanviRo.Desktop.Forms.Properties;
using LanviRo.Desktop.Interfaces;
using LanviRo.Model.Implementation;
using LanviRo.Model.Interfaces;
using Solbenex.Components.Common;
using Solbenex.Repository;
using Ninject.Core;

namespace LanviRo.Desktop.Controllers
{
    /// <summary>
    /// Stop only stops the sync observer; Dispose unregisters the model and view handlers and
    /// disposes the observer.
    /// </summary>
    class SideBarDeviceController : DisposableBase, IController
    {
        private readonly IContainer container;
        private readonly IDeviceModel deviceModel;
        private readonly ISidebarDeviceView sidebarDeviceView;
        private readonly ICommandLine commandLine;
        private readonly IDTClipboard dtClipboard;
        private readonly SyncExecutorObserver syncObserver;
        private readonly SyncExecutor syncExecutor;
        private readonly IUserPreferencesModel userPreferencesModel;
        private readonly IPersistentMediaLibraryModel persistentMediaLibraryModel;
        /// <summary>
        /// Devices whose auto sync waits for the media library to load. Entries are added without a
        /// duplicate check and are released together by
        /// persistentMediaLibraryModel_LoadingStateChange.
        /// </summary>
        private readonly IList<IDevice> pendingSyncDevices = new List<IDevice>();
        /// <summary>
        /// When true, pending devices need LoadingState.Done instead of LoadingDone. It is set when
        /// a device was parked while the library had no playlists, and nothing in this class sets
        /// it back to false.
        /// </summary>
        private bool waitForImportDone;

        /// <summary>
        /// Guards RegisterEvents so repeated calls do not attach the same handlers twice.
        /// </summary>
        private bool registered;
        /// <summary>
        /// Starts as an empty delegate so it can be raised without a null check, even after every
        /// handler is removed.
        /// </summary>
        private EventHandler<DeviceEventArgs> deviceRemoved = delegate { };
        public event EventHandler<DeviceEventArgs> DeviceRemoved
        {
            add { deviceRemoved += value; }
            remove { deviceRemoved -= value; }
        }
        private EventHandler deviceDeselecting = delegate { };
        /// <summary>
        /// Drives periodic auto sync of wifi devices, using the interval computed in the
        /// constructor.
        /// </summary>
        private readonly System.Timers.Timer autoSyncTimer = new System.Timers.Timer();
            
        public event EventHandler DeviceDeselecting
        {
            add { deviceDeselecting += value; }
            remove { deviceDeselecting -= value; }
        }

        /// <summary>
        /// The constructor has side effects: it shows the initial view, hooks the library's loading
        /// events and starts the timer, so the timer can fire before Start has run.
        /// </summary>
        [Inject]
        public SideBarDeviceController(IContainer container, IDeviceModel deviceModel, ISidebarDeviceView sidebarDeviceView, ICommandLine commandLine, IDTClipboard dtClipboard, SyncExecutorObserver syncObserver, SyncExecutor syncExecutor)
        {
            this.container = container;
            this.deviceModel = deviceModel;
            this.sidebarDeviceView = sidebarDeviceView;
            this.commandLine = commandLine;
            this.dtClipboard = dtClipboard;
            this.syncObserver = syncObserver;
            this.syncExecutor = syncExecutor;

            // Preferences and the media library come from the DtModel singleton, not from the
            // injected arguments.
            userPreferencesModel = DtModel.Instance.UserPreferences;
            persistentMediaLibraryModel = DtModel.Instance.MediaLibrary;
            persistentMediaLibraryModel.LoadingStateChange += persistentMediaLibraryModel_LoadingStateChange;

            container.Get<IViewManager>().ShowInitialView();
            autoSyncTimer.Elapsed += new System.Timers.ElapsedEventHandler(autoSyncTimer_Elapsed);
            int ActualWifiAutoSyncInterval = DtModel.Instance.UserPreferences.WifiAutoSyncInterval;
            // A zero or negative preference falls back to 3600000 ms, one hour, because
            // Timer.Interval does not accept values of zero or less.
            if (ActualWifiAutoSyncInterval <= 0)
            {
                ActualWifiAutoSyncInterval = 3600000;
            }
            autoSyncTimer.Interval = ActualWifiAutoSyncInterval;
            // AutoReset is left at its default of true, so Elapsed repeats every interval until
            // the timer is stopped.
            autoSyncTimer.Enabled = true;
        }

        /// <summary>
        /// System.Timers.Timer raises this on a thread-pool thread because no SynchronizingObject
        /// is set. Only SDTv2 devices are queued here, and QueueDeviceForAutoSync applies its own
        /// further checks.
        /// </summary>
        void autoSyncTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Queue any wifi connected devices for auto sync.
            foreach(IDevice device in deviceModel.ConnectedDevices)
            {
                if (device.Application == ApplicationProtocol.SDTv2)
                {
                    QueueDeviceForAutoSync(device);
                }
            }

        }

        public void Start()
        {
            sidebarDeviceView.Reset();
            var syncDeviceView = container.Get<ISyncDeviceView>();
            if (syncDeviceView != null)
            {
                syncDeviceView.Hide();
            }
            // The observer is started and events are registered before the scan is queued, so
            // arrivals during the scan reach OnDeviceArrived.
            syncObserver.Start();
            RegisterEvents();

            // start device scan only after the event channel has been set up
            var cmd = container.Get<Command.IDeviceListCommand>();
            cmd.DeviceModel = deviceModel;
            cmd.Completed += OnDeviceListCompleted;
            // The scan runs off the calling thread, and OnDeviceListCompleted runs wherever the
            // command raises Completed.
            System.Threading.ThreadPool.QueueUserWorkItem(o => cmd.Execute());
        }

        /// <summary>
        /// Adds every listed device without selecting it, then selects the last present device that
        /// was actually added. For example, with A present and B absent, A is selected; with both
        /// present, the later one in the list wins.
        /// </summary>
        private void OnDeviceListCompleted(object sender, EventArgs e)
        {
            var cmd = (Command.IDeviceListCommand)sender;
            IDevice dev2select = null;
            if (cmd.Devices != null)
            {
                foreach (var device in cmd.Devices)
                {
                    //Skip displaying the staging repo
                    // as device - DO NOT use constant
                    if (device.Id.ToUpperInvariant() != "ITUNESREPOSITORY" &&
                        AddDevice(device, false))
                    {
                        if (device.Present)
                        {
                            dev2select = device;
                        }
                    }
                }
            }
            if (dev2select != null)
            {
                sidebarDeviceView.SelectDevice(dev2select);
            }
            // Set even when no devices were found or none were selected.
            commandLine.WasDeviceDisplayed = true;
        }

        /// <summary>
        /// Returns true when a node was added to the sidebar. Absent devices and unauthenticated
        /// mobile devices get a bare node. Only present, usable devices get media subnodes, a view
        /// refresh and an auto-sync request.
        /// </summary>
        private bool AddDevice(IDevice device, bool selectMe)
        {
            bool mobileDevice = device.Application == ApplicationProtocol.SDTv2;
            // We need to take charge when the user doesn't have a device paired.
            // Otherwise, they can get themselves into a rut where they can not get to the help nodes because
            // we automatically show the unpaired device.
            selectMe = selectMe && (!mobileDevice || Need2Switch2Device(device));

            if (!device.Present)
            {
                // A non-mobile absent device is skipped unless the theme flag is exactly true. An
                // absent mobile device is always listed.
                if (Themes.ThemeManager.Instance.GetBoolean("ShowDeviceInstructions") != true &&
                    !mobileDevice)
                {
                    return false;
                }
                sidebarDeviceView.Add(device, null, selectMe);
                return true;
            }

            // An unauthenticated mobile device is shown without subnodes and is not queued for
            // sync until OnDeviceAuthenticated runs.
            if (mobileDevice && (!device.IsAuthenticated || !device.Present ))
            {
                sidebarDeviceView.Add(device, null, selectMe);
                return true;
            }

            sidebarDeviceView.Add(device, CreateMediaSubnodes(device), selectMe);
            UpdateDeviceView(device);

            QueueDeviceForAutoSync(device);

            return true;
        }

        /// <summary>
        /// Returns true while Getting Started is selected, or for the first unauthenticated device
        /// seen while the preference is unset. That first case writes DontSwitchToUnpairedDevice,
        /// so it switches automatically only once.
        /// </summary>
        private bool Need2Switch2Device(IDevice device)
        {
            IUserPreferencesModel model = DtModel.Instance.UserPreferences;
            bool firstMobilePairing = !model.DontSwitchToUnpairedDevice && !device.IsAuthenticated;

            if (sidebarDeviceView.IsGettingStartedSelected || firstMobilePairing)
            {
                if (firstMobilePairing)
                {
                    model.DontSwitchToUnpairedDevice = true;
                    model.SaveAndNotifyIfDirty();
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Rebuilds the device's node and requests an auto sync. It always returns true.
        /// </summary>
        public bool OnDeviceAuthenticated(IDevice device)
        {
            UpdateDevice(device);
            QueueDeviceForAutoSync(device);
            return true;
        }

        /// <summary>
        /// Skips read-only devices, devices that cannot auto sync, and users who turned off sync on
        /// app start. For example, at LoadingDone with 0 playlists the device is parked and must
        /// wait for Done, while at LoadingDone with 3 playlists it syncs at once.
        /// </summary>
        private void QueueDeviceForAutoSync(IDevice device)
        {
            if (!device.ReadOnlyMode &&
                !userPreferencesModel.DontSyncOnAppStart &&
                device.CanAutoSync())
            {
                // The handlers are attached only when the executor is idle. Both handlers remove
                // themselves when a sync completes or is canceled.
                if (!syncExecutor.Running)
                {
                    syncExecutor.SyncCompleted += syncExecutor_SyncCompleted;
                    syncExecutor.SyncCanceled += syncExecutor_SyncCanceled;
                }
                // The filtered playlist list is only used for its count.
                var playlists = persistentMediaLibraryModel.GetFilteredPlaylists(null, null);
                int playlistCount = playlists.Count;
                // The library counts as not ready while still loading, or while it has no
                // playlists and is not yet imported; such devices are parked in pendingSyncDevices
                // and synced from persistentMediaLibraryModel_LoadingStateChange instead of now.
                if (persistentMediaLibraryModel.LoadingState < LoadingState.LoadingDone ||
                    (playlistCount == 0 && persistentMediaLibraryModel.LoadingState < LoadingState.Done))
                {
                    // Assume the library is unloaded, we remember 
                    // this sync device request until the model has decided to load
                    pendingSyncDevices.Add(device);
                    //If there are no playlists, all media is going to get added. We can't do this until
                    // the database is loaded.
                    if (playlistCount == 0)
                    {
                        waitForImportDone = true;
                    }
                }
                else
                {
                    // A library that is ready syncs the device straight away.
                    syncExecutor.Sync(device);
                }
            }
        }

        /// <summary>
        /// Builds fresh Music, Pictures and Videos nodes, in that order, on every call, each with
        /// the device as its Data.
        /// </summary>
        private IList<ISidebarLibraryItem> CreateMediaSubnodes(IDevice device)
        {
            IList<ISidebarLibraryItem> subnodes = new List<ISidebarLibraryItem>();
            var music = CreateSidebarLibraryItem(device, LibraryNodeType.Music, Resources.MusicCaption);
            subnodes.Add(music);
            var pictures = CreateSidebarLibraryItem(device, LibraryNodeType.Pictures, Resources.PicturesCaption);
            subnodes.Add(pictures);
            var videos = CreateSidebarLibraryItem(device, LibraryNodeType.Videos, Resources.VideosCaption);
            subnodes.Add(videos);
            return subnodes;
        }

        /// <summary>
        /// The executor forgets the device before DeviceRemoved is raised. A still-mounted device
        /// keeps its node and loses only its subnodes, and only when the theme flag is true;
        /// OnDeviceDeparted passes false, so departed devices are always removed.
        /// </summary>
        private void RemoveDevice(IDevice device, bool stillMounted)
        {
            syncExecutor.RemoveDevice(device);
            deviceRemoved(this, new DeviceEventArgs(device));

            if (stillMounted && Themes.ThemeManager.Instance.GetBoolean("ShowDeviceInstructions") == true)
            {
                // if the device is still mounted, remove all subnodes
                sidebarDeviceView.RemoveChildren(device);
            }
            else
            {
                sidebarDeviceView.Remove(device);
            }
        }

        /// <summary>
        /// An absent device that requires authentication gets an empty child list if authenticated,
        /// and loses its children otherwise. Every other device gets its media subnodes rebuilt.
        /// </summary>
        private void UpdateDevice(IDevice device)
        {
            syncExecutor.UpdateDevice(device);
            if (device.RequiresAuthentication && !device.Present)
            {
                if (device.RequiresAuthentication && device.IsAuthenticated)
                {
                    sidebarDeviceView.SetChildren(device, null);
                }
                else
                {
                    sidebarDeviceView.RemoveChildren(device);
                }
            }
            else
            {
                // always update subnodes because we cannot know how the library and playlists have changed
                // might not be present (wifi case);
                sidebarDeviceView.SetChildren(device, CreateMediaSubnodes(device));
            }
            sidebarDeviceView.UpdateDevice(device);
            UpdateDeviceView(device);
        }

        /// <summary>
        /// Resolves SyncDeviceController from DTInject.Kernel, not from the injected container, and
        /// refreshes it only for present devices.
        /// </summary>
        private static void UpdateDeviceView(IDevice device)
        {
            SyncDeviceController controller = DTInject.Kernel.Get<SyncDeviceController>();
            if (device.Present)
            {
                controller.RefreshDeviceView(device);
            }
        }

        private void OnDeviceUpdated(object sender, DeviceEventArgs e)
        {
            UpdateDevice(e.Device);
        }

        // whenever a sync is done, update the device sidebar node to show new stats
        void syncExecutor_SyncCompleted(object sender, SyncResultEventArgs e)
        {
            // Detaching both handlers lets the next QueueDeviceForAutoSync call attach them again,
            // which it does only while the executor is not running.
            syncExecutor.SyncCompleted -= syncExecutor_SyncCompleted;
            syncExecutor.SyncCanceled -= syncExecutor_SyncCanceled;
            SyncDeviceController controller = container.Get<SyncDeviceController>();
            controller.AddSyncResult(e);
            UpdateDevice(e.Device);
        }

        void syncExecutor_SyncCanceled(object sender, DeviceEventArgs e)
        {
            syncExecutor.SyncCompleted -= syncExecutor_SyncCompleted;
            syncExecutor.SyncCanceled -= syncExecutor_SyncCanceled;

            // Reset any asynch sync results
            SyncDeviceController controller = container.Get<SyncDeviceController>();
            // Clears the stored result by device id, so a canceled sync leaves no partial result
            // behind.
            controller.RemoveSyncResult(e.Device.Id);
        }


        /// <summary>
        /// Each call resolves a new item from the container. The device stored in Data links the
        /// node back to its device.
        /// </summary>
        private ISidebarLibraryItem CreateSidebarLibraryItem(IDevice device, LibraryNodeType nodeType, string text)
        {
            ISidebarLibraryItem libraryItem = container.Get<ISidebarLibraryItem>();
            libraryItem.Text = text;
            libraryItem.CanDeleteItems = true;
            libraryItem.Data = device;
            libraryItem.NodeType = nodeType;
            libraryItem.Selectable = true;
            return libraryItem;
        }

        private void sideBarDeviceView_OnDeviceDeselecting(object sender, EventArgs e)
        {
            // Re-raises the view's event with the view's original sender and arguments.
            deviceDeselecting(sender, e);
        }

        /// <summary>
        /// The checks run in order. A null device shows Getting Started, and an absent non-mobile
        /// device shows its device instructions. A device needing authentication shows the pairing
        /// view, and any other device shows the sync view. For example, an absent but authenticated
        /// SDTv2 device reaches the sync view.
        /// </summary>
        private void sideBarDeviceView_DeviceSelected(object sender, DeviceEventArgs e)
        {
            if (e.Device == null)
            {
                container.Get<IViewManager>().ShowGettingStarted();
            }
            else if (!e.Device.Present && (e.Device.Application != ApplicationProtocol.SDTv2))
            {
                container.Get<IViewManager>().ShowDeviceGettingStarted(e);
            }
            else if (e.Device.RequiresAuthentication && !e.Device.IsAuthenticated)
            {
                container.Get<IViewManager>().ShowDeviceAuthenticationView(e);
            }
            else
            {
                container.Get<IViewManager>().ShowSyncView(e);
            }
        }

        private void persistentMediaLibraryModel_LoadingStateChange(object sender, LoadingStateEventArgs e)
        {
            // Returns early when nothing is parked, which is the common case on library loading
            // events.
            if (pendingSyncDevices.Count == 0)
            {
                return;
            }
            var loadingState = waitForImportDone ?
                LoadingState.Done :
                LoadingState.LoadingDone;
            // Below the threshold the pending list is kept for a later state change. Once the
            // threshold is reached, only parked devices whose Id still matches a connected device
            // are synced, and the whole list is cleared, so disconnected ones are dropped.
            if (persistentMediaLibraryModel.LoadingState >= loadingState)
            {
                var devices = deviceModel.ConnectedDevices;
                foreach (IDevice pending in pendingSyncDevices)
                {
                    foreach (IDevice device in devices)
                    {
                        if (device.Id == pending.Id)
                        {
                            syncExecutor.Sync(pending);
                            break;
                        }
                    }
                }
                pendingSyncDevices.Clear();
            }
        }

        /// <summary>
        /// DragEnterTree and DragOverTree share OnDragging, so entering and moving over the tree
        /// give the same feedback.
        /// </summary>
        private void RegisterEvents()
        {
            if (!registered)
            {
                registered = true;
                deviceModel.DeviceArrived += OnDeviceArrived;
                deviceModel.DeviceDeparted += OnDeviceDeparted;
                deviceModel.DeviceMounted += OnDeviceMounted;
                deviceModel.DeviceUnmounted += OnDeviceUnmounted;
                deviceModel.DeviceUpdated += OnDeviceUpdated;
                sidebarDeviceView.DeviceSelected += sideBarDeviceView_DeviceSelected;
                sidebarDeviceView.DeviceDeselecting += sideBarDeviceView_OnDeviceDeselecting;
                sidebarDeviceView.DragEnterTree += OnDragging;
                sidebarDeviceView.DragDropTree += OnDragDrop;
                sidebarDeviceView.DragOverTree += OnDragging;
                sidebarDeviceView.ConnectDeviceManually += sidebarDeviceView_ConnectDeviceManually;
                sidebarDeviceView.RefreshDevices += sidebarDeviceView_RefreshDevices;
            }
        }

        void sidebarDeviceView_RefreshDevices(object sender, EventArgs e)
        {
            // Reconnecting persisted devices runs on the thread pool, off the thread that raised
            // the view event.
            System.Threading.ThreadPool.QueueUserWorkItem(_ => deviceModel.ConnectPersistedDntpDevices());
        }

        void sidebarDeviceView_ConnectDeviceManually(object sender, EventArgs e)
        {
            // Opens the manual connection dialog through a static call; nothing else in this
            // controller changes.
            ManualDeviceConnectController.PresentAirSyncDialog();
        }

        private void UnRegisterEvents()
        {
            if (registered)
            {
                deviceModel.DeviceArrived -= OnDeviceArrived;
                deviceModel.DeviceDeparted -= OnDeviceDeparted;
                deviceModel.DeviceMounted -= OnDeviceMounted;
                deviceModel.DeviceUnmounted -= OnDeviceUnmounted;
                deviceModel.DeviceUpdated -= OnDeviceUpdated;
                sidebarDeviceView.DeviceSelected -= sideBarDeviceView_DeviceSelected;
                sidebarDeviceView.DeviceDeselecting -= sideBarDeviceView_OnDeviceDeselecting;
                sidebarDeviceView.DragEnterTree -= OnDragging;
                sidebarDeviceView.DragDropTree -= OnDragDrop;
                sidebarDeviceView.DragOverTree -= OnDragging;
                sidebarDeviceView.ConnectDeviceManually -= sidebarDeviceView_ConnectDeviceManually;
                sidebarDeviceView.RefreshDevices -= sidebarDeviceView_RefreshDevices;
            }
        }


        //===================================================================
        // model handler
        //-------------------------------------------------------------------
        private void OnDeviceArrived(object sender, DeviceEventArgs e)
        {
            //Present checked in caller
            AddDevice(e.Device, true);
        }

        /// <summary>
        /// Passes stillMounted as false, so the device's whole node is removed.
        /// </summary>
        private void OnDeviceDeparted(object sender, DeviceEventArgs e)
        {
            RemoveDevice(e.Device, false);
        }

        private void OnDeviceMounted(object sender, DeviceEventArgs e)
        {
            //Present checked in caller
            AddDevice(e.Device, true);
        }

        /// <summary>
        /// An unmounted device is updated rather than removed, so its node stays and its children
        /// are reset by UpdateDevice.
        /// </summary>
        private void OnDeviceUnmounted(object sender, DeviceEventArgs e)
        {
            UpdateDevice(e.Device);
        }
        //===================================================================
        // media dragging
        // to be inserted into a device sidebar node targeted by the drag
        //-------------------------------------------------------------------

        private void OnDragging(object sender, SidebarDragEventArgs e)
        {
            // Handled stays false unless the pointer is over a device node, leaving other drags to
            // the view.
            e.Handled = false;
            Infragistics.Win.UltraWinTree.UltraTreeNode node = sidebarDeviceView.HoveredDeviceNode(e.DragEventArgs);
            if (node != null)
            {
                e.Handled = true;
                // Copy is offered only when at least one clipboard item survives filtering for
                // this device.
                e.DragCount = FilteredClipboardMedia(node, e.DragEventArgs).Count;
                if (e.DragCount > 0)
                {
                    e.Effect = DragDropEffects.Copy;
                    sidebarDeviceView.HighlightHoveredNode(node);
                }
                else
                {
                    e.Effect = DragDropEffects.None;
                }
            }
        }

        /// <summary>
        /// Drops on a device node queue a CopyToDeviceCommand with the filtered media and the
        /// clipboard playlist. The last argument is true when exactly Shift is held during the
        /// drop.
        /// </summary>
        private void OnDragDrop(object sender, SidebarDragEventArgs e)
        {
            e.Handled = false;
            Infragistics.Win.UltraWinTree.UltraTreeNode node = sidebarDeviceView.HoveredDeviceNode(e.DragEventArgs);
            if (node != null)
            {
                e.Handled = true;
                IList<IMedia> filteredDraggedMedia = FilteredClipboardMedia(node, e.DragEventArgs);
                e.DragCount = filteredDraggedMedia.Count;

                IDevice device = (IDevice)node.Tag;
                CopyToDeviceCommand syncCommand = new CopyToDeviceCommand(device, filteredDraggedMedia, dtClipboard.Playlist, Control.ModifierKeys == Keys.Shift);
                syncExecutor.QueueSyncCommand(syncCommand);
                sidebarDeviceView.SelectNode(node);
            }
        }

        /// <summary>
        /// Returns an empty list when the node carries no device. Here deviceRepository holds the
        /// media item's repository and mediaRepository holds the device's repository.
        /// </summary>
        private IList<IMedia> FilteredClipboardMedia(Infragistics.Shared.SubObjectBase nodeAtPoint, DragEventArgs e)
        {
            IList<IMedia> filteredDragMedia = new List<IMedia>();
            IDevice device = nodeAtPoint.Tag as IDevice;
            if (device == null)
            {
                return filteredDragMedia;
            }

            //Filter the drag media based on the device's forbidden content
            bool noPhotos = device.CanInsertImages() == false;
            bool noVideo = device.CanInsertVideo() == false;
            bool noAudio = device.CanInsertAudio() == false;

          
            foreach (IMedia media in dtClipboard.ClipboardMediaItems(e))
            {
                IMediaRepository deviceRepository = media.MediaRepository;
                IMediaRepository mediaRepository = device.MediaRepository;
                // Items already in the device's own repository, matched by ID, are skipped.
                if (deviceRepository != null && mediaRepository != null && deviceRepository.ID.Equals(mediaRepository.ID))
                {
                    continue;
                }
                // Types other than video, audio and image are never kept. For example, a device
                // that rejects video, dragged 2 audio items and 1 video, yields 2.
                switch (media.Type)
                {
                    case MediaType.Video:
                        if (!noVideo)
                        {
                            filteredDragMedia.Add(media);
                        }
                        break;
                    case MediaType.Audio:
                        if (!noAudio)
                        {
                            filteredDragMedia.Add(media);
                        }
                        break;
                    case MediaType.Image:
                        if (!noPhotos)
                        {
                            filteredDragMedia.Add(media);
                        }
                        break;
                    default:
                        break;
                }
            }
            return filteredDragMedia;
        }

        /// <summary>
        /// The model and view handlers and the timer are left as they are; only the observer stops.
        /// </summary>
        public void Stop()
        {
            syncObserver.Stop();
        }

        /// <summary>
        /// Unregistering and disposing the observer happen only on the disposing path.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                UnRegisterEvents();
                syncObserver.Dispose();
            }
        }
    }
}
