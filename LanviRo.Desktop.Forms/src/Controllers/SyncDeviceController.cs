/*
 * Drives the device sync page: it binds one current device to the sync view, fills the picture,
 * video, music and subscription tabs from the media library and the device's saved sync settings,
 * and relays a SyncExecutor's start, progress, completion, cancel and error events to the view.
 * Start must follow SetDevice, because it reads the device directly, and the RegisterEvents call
 * inside it resolves the executor that later steps and handlers use. Work arrives on several
 * threads: thread-pool capacity queries, executor events, background settings saves and posted
 * playlist refreshes. Nearly every entry point takes threadLock, a reentrant Monitor, so nested
 * calls such as DeviceRemoved into SetDevice do not deadlock. Results are kept per device id, so
 * switching devices redisplays each device's last outcome. When the page stops, the device is
 * deselected or the application prepares to shut down, changed view settings are written back to
 * the device and saved on a background thread.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Threading;
using Solbenex.Components.Common;
using Solbenex.Repository;
using Solbenex.SyncEngine;
using static Solbenex.SyncEngine.Synchronizer;
using LanviRo.Desktop.Classes;
using LanviRo.Desktop.Command;
using LanviRo.Desktop.Controls;
using LanviRo.Desktop.Forms.Properties;
using LanviRo.Desktop.Interfaces;
using LanviRo.Desktop.Views;
using LanviRo.Infrastructure;
using LanviRo.Model.Implementation;
using LanviRo.Model.Interfaces;
using Ninject.Core;
using System.Windows.Forms;

namespace LanviRo.Desktop.Controllers
{
    /// <summary>
    /// As an IMediaChangeListener it reacts only to playlist creation and update; the media
    /// callbacks and the playlist-deletion callback have empty bodies.
    /// </summary>
    public class SyncDeviceController : DisposableBase, IController, IMediaChangeListener
    {
        private readonly IContainer container;
        private ISyncDeviceView syncDeviceView;
        private readonly AdapterBindingController adapterBinder;
        private readonly ModeSwitchingController modeController;
        private readonly IPersistentMediaLibraryModel persistentMediaLibraryModel;
        private SyncExecutor syncExecutor;
        private IDevice device;
        /// <summary>
        /// Non-generic view over a Dictionary&lt;string, SyncResultEventArgs&gt; keyed by device
        /// id. Its indexer returns null for an absent key instead of throwing, which ShowSyncResult
        /// depends on. Entries stay for devices that are not on screen, so switching back
        /// redisplays their last result.
        /// </summary>
        private readonly IDictionary syncResults;
        /// <summary>
        /// Guards RegisterEvents so that Start, which OnAdapterBound can call again, never
        /// subscribes the handlers twice.
        /// </summary>
        private bool eventsRegistered;
        /// <summary>
        /// The capacity query in flight, if any. Each UpdateDeviceCapacity replaces it, and
        /// SetDevice, Stop and the next update cancel it.
        /// </summary>
        private IDeviceUpdateCommand deviceUpdateCommand;
        private SyncResultsController syncResultsController;
        private readonly SyncOptionsController syncOptionsController;
        /// <summary>
        /// One background save thread per device id. An entry blocks a second save for that id
        /// until saveSettings_Completed removes it.
        /// </summary>
        Dictionary<String, Thread> saveSettingsThreads = new Dictionary<String,Thread>();

        /// <summary>
        /// Two lines shown under the progress bar: a changing status line at index 0 and the
        /// do-not-disconnect notice at index 1, which OnSyncProgress reads while analysing. The
        /// task handlers replace the whole array rather than editing it.
        /// </summary>
        string[] progressMessages;
        /// <summary>
        /// Last phase reported by PhaseStarted; the task-started handlers use it to choose the verb
        /// at the front of the status line.
        /// </summary>
        SyncPhase currentSyncPhase;

        /// <summary>
        /// Taken by nearly every public method and event handler. Monitor locks are reentrant, so
        /// Start calling RefreshDeviceView, or DeviceRemoved calling SetDevice, re-enters on the
        /// same thread without blocking.
        /// </summary>
        private readonly object threadLock = new object();

        /// <summary>
        /// Ninject supplies the collaborators, while the library model comes from the DtModel
        /// singleton. The binder receives the view's confirmation view before any device is set,
        /// and the options controller is built over the same view.
        /// </summary>
        [Inject]
        public SyncDeviceController(IContainer container, ISyncDeviceView syncDeviceView, AdapterBindingController bindingController, ModeSwitchingController modeController)
        {
            this.container = container;
            this.syncDeviceView = syncDeviceView;
            adapterBinder = bindingController;
            this.modeController = modeController;

            persistentMediaLibraryModel = DtModel.Instance.MediaLibrary;

            // pass on the confirmation view to the binding controller
            adapterBinder.DeviceConfirmationView = this.syncDeviceView.DeviceConfirmationView;
            syncOptionsController = new SyncOptionsController(syncDeviceView);

            syncResults = new Dictionary<string, SyncResultEventArgs>();
        }

        /// <summary>
        /// Switches the current device. The body runs when the reference changes, when either side
        /// is null, or when the ids differ. Passing the same instance again therefore does nothing,
        /// while a new object with the same id is still adopted. The null checks come before
        /// IsCurrentDevice, so a null argument never reaches it. Any capacity query for the old
        /// device is cancelled first.
        /// </summary>
        public void SetDevice(IDevice newDevice)
        {
            lock (threadLock)
            {
                if (device != newDevice || device == null || newDevice == null || !IsCurrentDevice(newDevice))
                {
                    CancelDeviceUpdate();
                    device = newDevice;

                    // Null means no device: the binder is stopped and the options controller is
                    // left untouched.
                    if (newDevice == null)
                    {
                        adapterBinder.Stop();
                    }
                    else
                    {
                        // The binder, the options controller and the device's own cancel event all
                        // get the new device. The view is not refreshed here; Start does that.
                        adapterBinder.SetDevice(device);
                        syncOptionsController.Start(device);
                        device.SyncCanceled += OnSyncCanceledFromDevice;
                    }
                }
            }
        }

        /// <summary>
        /// Compares by Id, not by reference, so an event or command result carrying another IDevice
        /// object for the same id still matches. Returns false when no device is current.
        /// </summary>
        private bool IsCurrentDevice(IDevice candidateDevice)
        {
            return device != null && device.Id.Equals(candidateDevice.Id);
        }

        /// <summary>
        /// Fills the whole view for the current device. RegisterEvents must run first: it resolves
        /// syncExecutor, which ShowSyncProgress dereferences and without which RefreshDeviceView
        /// returns early. ShowDeviceName reads device.Name, so SetDevice must have supplied a
        /// non-null device. RefreshDeviceView may only be queued from a background thread, and the
        /// capacity query is queued last and completes on a thread-pool thread.
        /// </summary>
        public void Start()
        {
            lock (threadLock)
            {
                RegisterEvents();
                ShowDeviceName();
                ShowDeviceImage();
                ShowSyncProgress();
                ShowSyncResult();
                ShowAdvancedOptions();
                RefreshDeviceView(device);
                UpdateDeviceCapacity();
            }
        }

        delegate void DeviceDelegate(IDevice d);
        /// <summary>
        /// Can be called from any thread. Off the UI thread it re-posts itself asynchronously with
        /// BeginInvoke, so the caller does not wait and may return before the view has changed.
        /// It posts through the main view, whose handle exists before any device is listed, where
        /// the sync view's handle may not yet.
        /// </summary>
        public void RefreshDeviceView(IDevice d)
        {
            Control c = (Control)container.Get<IMainFormView>();
            if (c.InvokeRequired)
            {
                c.BeginInvoke(new DeviceDelegate(RefreshDeviceView), new object[] { d });
            }
            else
            {
                lock (threadLock)
                {
                    // The check happens after marshalling, so a device that was switched or
                    // removed while the call was queued is ignored, as is a refresh before Start.
                    if (device == null || syncExecutor == null || !IsCurrentDevice(d))
                    {
                        return;
                    }

                    ShowDeviceCapacity();

                    // The unknown-device layout is used only in Japan; elsewhere an unrecognised
                    // device still gets the normal tabs.
                    if (!IsDeviceRecognized() && CommonFunctions.InJapan())
                    {
                        ShowUnknownDeviceOptions();
                    }
                    else
                    {
                        ShowKnownDeviceOptions();
                    }
                }
            }
        }

        /// <summary>
        /// A device counts as recognised when its information says adapters cannot be bound, when a
        /// binding already exists, or when it is identifiable. A missing device or missing
        /// information counts as unrecognised. For example, a device that supports binding, has
        /// none yet and is not identifiable returns false.
        /// </summary>
        private bool IsDeviceRecognized()
        {
            if (device != null)
            {
                IDeviceInformation deviceInformation = device.DeviceInformation;

                if (deviceInformation != null)
                {
                    if (!deviceInformation.CanBindAdapters()) return true;
                    if (deviceInformation.HasAdapterBinding()) return true;
                    if (deviceInformation.Identifiable) return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Rebuilds the normal layout. Non-podcast playlists feed the picture, video and music
        /// tabs, and podcasts feed the subscriptions tab. Each Setup call passes init true, so the
        /// saved selections and enabled states are applied to the view.
        /// </summary>
        private void ShowKnownDeviceOptions()
        {
            syncDeviceView.Clear();
            syncDeviceView.HideUnknownDeviceDialog();

            // A read-only device gets a reason formatted with its name; a writable one gets an
            // empty reason and enabled synchronisation.
            string disableReason = device.ReadOnlyMode ? string.Format(Resources.SynchDisabledReason, device.Name) : string.Empty;
            syncDeviceView.SetupSynchronizationEnabling(!device.ReadOnlyMode, disableReason);

            // The same filtered list is scanned once per media type, so a playlist mixing audio
            // and images appears on both the music and the pictures tab.
            var playlistsPredicates = new List<Predicate<IPlaylist>>
                {
                    playlist => !(playlist is IPodcast)
                };
            var filteredPlaylists = persistentMediaLibraryModel.GetFilteredPlaylists(playlistsPredicates, this);
            SetupPictures(filteredPlaylists, true);
            SetupVideos(filteredPlaylists, true);
            SetupMusic(filteredPlaylists, true);

            var subscriptionsPredicates = new List<Predicate<IPlaylist>>
                {
                    playlist => playlist is IPodcast
                };

            var subscriptions = persistentMediaLibraryModel.GetFilteredPlaylists(subscriptionsPredicates, this);

            SetupSubscriptions(subscriptions, true);

            // Import flags are applied only when saved settings exist; otherwise the view keeps
            // whatever Clear left.
            if (device.SyncSettings != null)
            {
                syncDeviceView.ImportPicturesSettingEnabled = device.SyncSettings.ImportDevicePictures;
                syncDeviceView.ImportMusicSettingEnabled = device.SyncSettings.ImportDeviceMusic;
                syncDeviceView.ImportVideosSettingEnabled = device.SyncSettings.ImportDeviceVideos;
            }

            // The feedback label is shown only for devices whose information is not identifiable.
            syncDeviceView.ShowDeviceFeedbackLabel = !device.DeviceInformation.Identifiable;
            // Binding reset is offered only in Japan, and only when a binding already exists.
            if (CommonFunctions.InJapan()) syncDeviceView.EnableBindingReset = device.DeviceInformation.HasAdapterBinding();
            else syncDeviceView.EnableBindingReset = false;
            syncOptionsController.ShowActivationOption();
        }

        /// <summary>
        /// Layout for an unrecognised device: the prompt is shown, sync is disabled without a
        /// reason, all four tabs are disabled, and both the feedback label and binding reset are
        /// turned off.
        /// </summary>
        private void ShowUnknownDeviceOptions()
        {
            syncDeviceView.Clear();
            syncDeviceView.ShowUnknownDeviceDialog();

            syncDeviceView.SetupSynchronizationEnabling(false, string.Empty);
            syncDeviceView.PicturesTabEnabled = false;
            syncDeviceView.VideoTabEnabled = false;
            syncDeviceView.MusicTabEnabled = false;
            syncDeviceView.SubscriptionsTabEnabled = false;
            syncDeviceView.ShowDeviceFeedbackLabel = false;
            syncDeviceView.EnableBindingReset = false;
        }

        /// <summary>
        /// Starts an asynchronous capacity query. The previous command is cancelled before the new
        /// one is stored, so at most one is tracked. The command captures the device at this
        /// moment. The queued lambda captures the local variable rather than the field, so a later
        /// replacement does not redirect this execution.
        /// </summary>
        private void UpdateDeviceCapacity()
        {
            CancelDeviceUpdate();

            IDeviceUpdateCommand command = container.Get<IDeviceUpdateCommand>();
            command.Device = device;
            command.Completed += deviceUpdateCommand_Completed;
            deviceUpdateCommand = command;

            ThreadPool.QueueUserWorkItem(state => command.Execute());
        }

        /// <summary>
        /// Runs on whatever thread the command raises Completed on. Capacity is shown only when the
        /// result has a non-empty id that matches the current device, and only then is the handler
        /// detached and the field cleared. A result for a device that is no longer current is
        /// ignored and leaves the field as it was.
        /// </summary>
        void deviceUpdateCommand_Completed(object sender, EventArgs e)
        {
            lock (threadLock)
            {
                IDeviceUpdateCommand command = (IDeviceUpdateCommand)sender;
                IDevice updatedDevice = command.UpdatedDevice;

                if (updatedDevice != null && !String.IsNullOrEmpty(updatedDevice.Id) && device != null && IsCurrentDevice(updatedDevice))
                {
                    ShowDeviceCapacity();
                    command.Completed -= deviceUpdateCommand_Completed;
                    deviceUpdateCommand = null;
                }
            }
        }

        private void ShowDeviceName()
        {
            syncDeviceView.ConnectedDeviceName = device.Name;
        }

        private void ShowDeviceImage()
        {
            syncDeviceView.ConnectedDeviceImage = device.GetMediumIcon();
        }

        /// <summary>
        /// The null checks matter because this is reached from background completions and from
        /// RefreshDeviceView, by which time the view may have been cleared by Stop or the device
        /// removed.
        /// </summary>
        private void ShowDeviceCapacity()
        {
            if (syncDeviceView != null && device != null)
            {
                syncDeviceView.ShowDeviceCapacity(device.TotalCapacity, device.FreeCapacity);
            }
        }

        /// <summary>
        /// Picks one of three states from the executor for the current device. While running, it
        /// shows the syncing and do-not-disconnect lines with the executor's current percentage.
        /// While waiting, it shows a single waiting line at 0%. Otherwise the progress control is
        /// hidden. Settings are disabled in the first two states and enabled in the third.
        /// </summary>
        private void ShowSyncProgress()
        {
            if (syncExecutor.IsRunning(device))
            {
                DisableSyncSettings();
                string msg1 = string.Format(CultureInfo.InvariantCulture, Resources.NowSyncing, device.Name);
                string msg2 = Resources.DoNotDisconnect;

                // Stored in the field so later OnSyncProgress updates keep these lines until a
                // phase or task handler replaces them.
                progressMessages = new[] { msg1, msg2 };

                syncDeviceView.ProgressView.ProgressCompletedMessage = String.Empty;
                syncDeviceView.ProgressView.SetProgressMessages(progressMessages);
                syncDeviceView.ProgressView.Start(syncExecutor.GetDeviceSyncProgress(device));
            }
            else if (syncExecutor.IsWaiting(device))
            {
                DisableSyncSettings();
                // Only the view gets this one-line array; progressMessages keeps its previous
                // value.
                syncDeviceView.ProgressView.SetProgressMessages(new[] { Resources.SyncWaitingCaption });
                syncDeviceView.ProgressView.Start(0);
            }
            else
            {
                EnableSyncSettings();
                syncDeviceView.ProgressView.HideControl();
            }
        }

        public void ShowGeneralTab()
        {
            syncDeviceView.ShowGeneralTab();
        }

        /// <summary>
        /// Picks the message for the current device's stored result, in priority order: cancelled
        /// first, then any errors (shown with the flag true), then the success count. For example,
        /// 0 errors and 12 successes shows the success text, 0 and 0 shows the no-files text, and a
        /// negative success count shows the failure text with the support-forum text inserted. With
        /// no stored result the area is cleared. It reads device.Id, so a device must be current.
        /// </summary>
        public void ShowSyncResult()
        {
            lock (threadLock)
            {
                // A missing key yields null through the non-generic indexer, which leads to the
                // else branch.
                SyncResultEventArgs e = syncResults[device.Id] as SyncResultEventArgs;
                if (e != null)
                {
                    if (e.Canceled)
                    {
                        syncDeviceView.ShowSyncResult(Resources.SyncCanceled, false);
                    }
                    else
                    {
                        long errorCount = SyncResultUtil.SyncResultErrorCount(e.EngineResult);
                        if (errorCount > 0)
                        {
                            syncDeviceView.ShowSyncResult(Resources.SyncErrors, true);
                        }
                        else
                        {
                            long successCount = SyncResultUtil.SyncResultSuccessCount(e.EngineResult);
                            string message;
                            if (successCount > 0)
                            {
                                message = Resources.SuccessfullySynced;
                            }
                            else if (successCount < 0)
                            {
                                message = String.Format(CultureInfo.CurrentUICulture, Resources.SyncFailedMessage, Resources.VisitSupportForum);
                            }
                            else
                            {
                                message = Resources.NoFilesSynced;
                            }
                            syncDeviceView.ShowSyncResult(message, false);
                        }
                    }
                }
                else
                {
                    syncDeviceView.ClearSyncResult();
                }
            }

        }

        /// <summary>
        /// Stores the chosen encode profile id for that media type on the device's information;
        /// does nothing when the device has no information.
        /// </summary>
        void syncDeviceView_SelectEncodeProfile(object sender, EncodeProfileEventArgs e)
        {
            lock (threadLock)
            {
                IDeviceInformation deviceInformation = device.DeviceInformation;

                if (deviceInformation != null)
                {
                    deviceInformation.SetEncodeProfileID(e.EncodeProfile.Id, e.MediaType);
                }
            }           
        }

        /// <summary>
        /// Static with an empty body; tab changes leave the controller's state untouched.
        /// </summary>
        static void syncDeviceView_TabChanged(object sender, TabChangedEventArgs e)
        {
        }

        /// <summary>
        /// All four advanced option panels start collapsed each time Start runs.
        /// </summary>
        private void ShowAdvancedOptions()
        {
            syncDeviceView.MusicOptionsShown = false;
            syncDeviceView.VideoOptionsShown = false;
            syncDeviceView.PictureOptionsShown = false;
            syncDeviceView.SubscriptionsOptionsShown = false;
        }

        /// <summary>
        /// Runs once until UnRegisterEvents resets the flag. It resolves syncExecutor from the
        /// container here, which is why Start calls it before anything that touches the executor.
        /// Besides executor and view events, it hooks the binder, the options controller, the
        /// sidebar and the user model. Their handlers rerun Start, switch mode, save settings or
        /// drop the device.
        /// </summary>
        private void RegisterEvents()
        {
            if (eventsRegistered == false)
            {
                eventsRegistered = true;
                syncExecutor = container.Get<SyncExecutor>();
                syncExecutor.SyncCompleted += OnSyncCompleted;
                syncExecutor.SyncCanceled += OnSyncCanceled;
                syncExecutor.SyncProgress += OnSyncProgress;
                
                syncExecutor.SyncWaiting += OnSyncWaiting;
                syncExecutor.SyncStart += OnSyncStart;
                syncExecutor.SyncError += OnSyncError;
              
                syncExecutor.PhaseStarted += syncExecutor_PhaseStarted;
              
                syncExecutor.MediaTaskStarted += syncExecutor_MediaTaskStarted;
              
                syncExecutor.PlaylistTaskStarted += syncExecutor_PlaylistTaskStarted;
              
                syncExecutor.PodcastTaskStarted += syncExecutor_PodcastTaskStarted;

                syncDeviceView.Synchronize += OnSynchronise;

                syncDeviceView.ProgressView.Cancel += ProgressView_Cancel;

                syncDeviceView.ShowDeviceFeedbackDialog += SyncDeviceView_ShowDeviceFeedbackDialog;
                syncDeviceView.ShowSyncResultsDialog += syncDeviceView_ShowSyncResultsDialog;
                syncDeviceView.SelectEncodeProfile += syncDeviceView_SelectEncodeProfile;
                syncDeviceView.TabChanged += syncDeviceView_TabChanged;

                adapterBinder.AdapterBound += OnAdapterBound;
                syncOptionsController.ActivateMode += syncOptionsController_ActivateMode;

                container.Get<SideBarDeviceController>().DeviceDeselecting += SyncDeviceController_OnDeviceDeselecting;
                container.Get<SideBarDeviceController>().DeviceRemoved += SyncDeviceController_DeviceRemoved;
                container.Get<IUserModel>().PrepareForShutdown += SyncDeviceController_PrepareForShutdown;
            }
        }
        /// <summary>
        /// Podcast and playlist tasks share one message builder; the flag only chooses the noun.
        /// </summary>
        void syncExecutor_PodcastTaskStarted(SyncTask task, IPlaylist playlist)
        {
            syncExecutor_MediaCollectionTaskStarted(task, playlist, true);
        }

        void syncExecutor_PlaylistTaskStarted(SyncTask task, IPlaylist playlist)
        {
            syncExecutor_MediaCollectionTaskStarted(task, playlist, false);
        }

        /// <summary>
        /// Builds the status line as verb, noun, then the quoted name. While collecting media the
        /// verb is the importing text. While transferring, it depends on the task: remove, update,
        /// or create for any other task. In other phases there is no verb, and a null playlist
        /// leaves out the quoted name. The result replaces index 0 of progressMessages and reaches
        /// the view at the next progress event.
        /// </summary>
        private void syncExecutor_MediaCollectionTaskStarted(SyncTask task, IPlaylist playlist, bool isPodcast)
        {
            StringBuilder builder = new StringBuilder();
            if (currentSyncPhase == SyncPhase.CollectingMedia)
            {
                builder.Append(Resources.SyncImporting);
            }
            else if (currentSyncPhase == SyncPhase.TransferringMedia)
            {
                if (task == SyncTask.RemoveMedia)
                {
                    builder.Append(Resources.SyncRemoving);
                }
                else if (task == SyncTask.UpdateMedia)
                {
                    builder.Append(Resources.SyncUpdating);
                }
                else
                {
                    builder.Append(Resources.SyncCreating);
                }
            }
            if (isPodcast)
            {
                builder.Append(Resources.SyncPodcast);
            }
            else
            {
                builder.Append(Resources.SyncPlaylist);
            }
            if (playlist != null)
            {
                builder.Append("\"");
                builder.Append(playlist.Name);
                builder.Append("\"");
            }

            SetFirstProgressMessage(builder.ToString());
        }

        /// <summary>
        /// Same pattern for single media items, except that during transfer every task other than
        /// removal uses the syncing verb.
        /// </summary>
        void syncExecutor_MediaTaskStarted(SyncTask task, IMedia media)
        {
            StringBuilder builder = new StringBuilder();
            if (currentSyncPhase == SyncPhase.CollectingMedia)
            {
                builder.Append(Resources.SyncImporting);
            }
            else if (currentSyncPhase == SyncPhase.TransferringMedia)
            {
                if (task == SyncTask.RemoveMedia)
                {
                    builder.Append(Resources.SyncRemoving);
                }
                else
                {
                    builder.Append(Resources.SyncSyncing);
                }
            }

            if (media != null)
            {
                builder.Append("\"");
                string name;
                // Falls back to the file name when the title is null or empty.
                if (!string.IsNullOrEmpty(media.Title))
                {
                    name = media.Title;
                }
                else
                {
                    name = media.FileName;
                }
                // Names over 50 characters are cut to 50, trimmed and given an ellipsis, so a
                // 64-character title becomes at most 50 characters followed by "...". The trim
                // shortens it further when the cut leaves trailing spaces.
                if (name.Length > 50)
                {
                    name = name.Substring(0, 50).Trim();
                    builder.Append(name);
                    builder.Append("...");
                }
                else
                {
                    builder.Append(name);
                }
                builder.Append("\"");
            }

            SetFirstProgressMessage(builder.ToString());
        }

        /// <summary>
        /// Always builds a fresh two-element array, so OnSyncProgress finds the notice at index 1.
        /// </summary>
        private void SetFirstProgressMessage(string value)
        {
            progressMessages = new[] { value, Resources.DoNotDisconnect };
        }

        /// <summary>
        /// Records every phase for the task handlers; only Planning also replaces the status line.
        /// Unlike most handlers, it takes no lock.
        /// </summary>
        void syncExecutor_PhaseStarted(object sender, SyncPhaseEventArgs e)
        {
            SyncPhase phase = e.Phase;
            currentSyncPhase = phase;
            if (phase == SyncPhase.Planning)
            {
                SetFirstProgressMessage(Resources.SyncPlanning);
            }
        }

        /// <summary>
        /// On shutdown, unsaved view changes go through the same save check as deselection.
        /// </summary>
        void SyncDeviceController_PrepareForShutdown(object sender, EventArgs e)
        {
            lock (threadLock)
            {
                DeviceNodeClosing();
            }
        }

        /// <summary>
        /// Starts the mode controller for the current device's application with the title carried
        /// by the options controller's event.
        /// </summary>
        void syncOptionsController_ActivateMode(object sender, ActivationModeEventArgs e)
        {
            lock (threadLock)
            {
                modeController.Start(device.Application, e.Title);
            }
        }

        /// <summary>
        /// A new adapter binding reruns Start to rebuild the view; the registration flag keeps each
        /// handler subscribed once.
        /// </summary>
        void OnAdapterBound(object sender, EventArgs e)
        {
            Start();
        }

        /// <summary>
        /// Opens the detailed results for the current device when one is stored. The results
        /// controller is created and started on first use, then reused for every later request
        /// until Dispose.
        /// </summary>
        void syncDeviceView_ShowSyncResultsDialog(object sender, EventArgs e)
        {
            lock (threadLock)
            {
                SyncResultEventArgs syncResultEventArgs = null;

                if (syncResults.Contains(device.Id))
                {
                    syncResultEventArgs = syncResults[device.Id] as SyncResultEventArgs;
                }

                if (syncResultEventArgs == null) return;

                if (syncResultsController == null)
                {
                    syncResultsController = new SyncResultsController();
                    syncResultsController.Start();
                }

                syncResultsController.Show(syncResultEventArgs, device);
            }
        }

        /// <summary>
        /// The guard covers the sync executor events and two view events listed here. The other
        /// view, binder, sidebar and user model subscriptions stay attached, and eventsRegistered
        /// is reset regardless.
        /// </summary>
        private void UnRegisterEvents()
        {
            if (eventsRegistered)
            {
                if (syncExecutor != null)
                {
                    syncExecutor.SyncCompleted -= OnSyncCompleted;
                    syncExecutor.SyncCanceled -= OnSyncCanceled;
                    syncExecutor.SyncProgress -= OnSyncProgress;
                    syncExecutor.SyncWaiting -= OnSyncWaiting;
                    syncExecutor.SyncStart -= OnSyncStart;
                    syncExecutor.SyncError -= OnSyncError;
                    syncExecutor.PhaseStarted -= syncExecutor_PhaseStarted;
                    syncExecutor.MediaTaskStarted -= syncExecutor_MediaTaskStarted;
                    syncExecutor.PlaylistTaskStarted -= syncExecutor_PlaylistTaskStarted;
                    syncExecutor.PodcastTaskStarted -= syncExecutor_PodcastTaskStarted;
                }

                if (syncDeviceView != null)
                {
                    syncDeviceView.Synchronize -= OnSynchronise;
                    syncDeviceView.ProgressView.Cancel -= ProgressView_Cancel;
                }
            }
            eventsRegistered = false;
        }
        
        /// <summary>
        /// Order matters. The capacity query is cancelled and handlers are detached, then
        /// DeviceNodeClosing saves changed settings while syncDeviceView still exists, because it
        /// returns early once the view is null. The progress control is hidden before the view is
        /// released. After that, posted playlist refreshes and later closing checks find the view
        /// null and stop.
        /// </summary>
        public void Stop()
        {
            lock (threadLock)
            {
                CancelDeviceUpdate();
                UnRegisterEvents();
                DeviceNodeClosing();
                syncDeviceView.ProgressView.HideControl();
                syncDeviceView = null;
            }
        }

        /// <summary>
        /// Cancels and forgets the tracked query; does nothing when none is tracked.
        /// </summary>
        private void CancelDeviceUpdate()
        {
            if (deviceUpdateCommand != null)
            {
                deviceUpdateCommand.Cancel();
                deviceUpdateCommand = null;
            }
        }

        /// <summary>
        /// Wraps each playlist that holds at least one item of the requested type; an empty
        /// playlist matches no type and is left out.
        /// </summary>
        private static IList<DeviceLibraryItem> LoadPlaylistsOfType(IEnumerable<IPlaylist> playlists, MediaType mediaType)
        {
            IList<DeviceLibraryItem> deviceNodes = new List<DeviceLibraryItem>();

            foreach (IPlaylist playlist in playlists)
            {
                if (IsPlaylistOfType(playlist, mediaType))
                {
                    deviceNodes.Add(new DeviceLibraryItem(playlist, mediaType));
                }
            }

            return deviceNodes;
        }

        /// <summary>
        /// Stops at the first item of the requested type and returns false only after checking
        /// every item.
        /// </summary>
        private static bool IsPlaylistOfType(IPlaylist playlist, MediaType mediaType)
        {
            var media = playlist.Media;
            foreach (IMedia m in media)
            {
                if (m.Type == mediaType)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Enables the pictures tab according to the device's image capability. When images are
        /// supported, it loads the image playlists and, with init true, applies the saved picture
        /// settings. When they are not, the picture setting is switched off in the view. It returns
        /// the capability so RefreshPlaylist can skip unsupported types.
        /// </summary>
        private bool SetupPictures(IEnumerable<IPlaylist> playlists, bool init)
        {
            bool result = device.CanInsertImages();
            syncDeviceView.PicturesTabEnabled = result;
            if (result)
            {
                IList<DeviceLibraryItem> imagePlaylists = LoadPlaylistsOfType(playlists, MediaType.Image);
                syncDeviceView.LoadPicturePlaylists(imagePlaylists);
                if (init)
                {
                    InitPictureSettings();
                }
            }
            else
            {
                syncDeviceView.PictureSettingEnabled = false;
            }
            return result;
        }

        /// <summary>
        /// Same steps for video, driven by the device's video capability.
        /// </summary>
        private bool SetupVideos(IEnumerable<IPlaylist> playlists, bool init)
        {
            bool result = device.CanInsertVideo();
            syncDeviceView.VideoTabEnabled = result;

            if (result)
            {
                IList<DeviceLibraryItem> videoPlaylists = LoadPlaylistsOfType(playlists, MediaType.Video);
                syncDeviceView.LoadVideoPlaylists(videoPlaylists);
                if (init)
                {
                    InitVideoSettings();
                }
            }
            else
            {
                syncDeviceView.VideoSettingEnabled = false;
            }

            return result;
        }

        /// <summary>
        /// Same steps for music, driven by the device's audio capability.
        /// </summary>
        private bool SetupMusic(IEnumerable<IPlaylist> playlists, bool init)
        {
            bool result = device.CanInsertAudio();
            syncDeviceView.MusicTabEnabled = result;

            if (result)
            {
                IList<DeviceLibraryItem> musicPlaylists = LoadPlaylistsOfType(playlists, MediaType.Audio);
                syncDeviceView.LoadMusicPlaylists(musicPlaylists);
                if (init)
                {
                    InitMusicSettings();
                }
            }
            else
            {
                syncDeviceView.MusicSettingEnabled = false;
            }
            return result;
        }

        /// <summary>
        /// The tab depends on audio capability alone. Each podcast needs at least one downloaded
        /// episode. Its type is judged by the first match in the order audio, video, image, and the
        /// device must be able to insert that type. For example, a podcast with only video episodes
        /// on a device that takes audio but not video is left out. Every included item is tagged as
        /// audio whatever its content.
        /// </summary>
        private bool SetupSubscriptions(IEnumerable<IPlaylist> subscriptions, bool init)
        {
            bool result = device.CanInsertAudio();
            syncDeviceView.SubscriptionsTabEnabled = result;

            if (result)
            {
                IList<DeviceLibraryItem> subscriptionPlaylists = new List<DeviceLibraryItem>();

                // The foreach casts each playlist to IPodcast; callers pass only podcasts,
                // filtered in ShowKnownDeviceOptions or checked in RefreshPlaylist.
                foreach(IPodcast p in subscriptions)
                {
                    if(SubscriptionHasDownloadedEpisodes(p))
                    {
                        bool include = false;
                        
                        if(IsPlaylistOfType(p, MediaType.Audio))
                        {
                            include = device.CanInsertAudio();
                        }
                        else if(IsPlaylistOfType(p, MediaType.Video))
                        {
                            include = device.CanInsertVideo();
                        }
                        else if(IsPlaylistOfType(p, MediaType.Image))
                        {
                            include = device.CanInsertImages();
                        }

                        if(include)
                        {
                            subscriptionPlaylists.Add(new DeviceLibraryItem(p, MediaType.Audio));
                        }
                    }
                }
                
                syncDeviceView.LoadSubscriptionPlaylists(subscriptionPlaylists);
                if (init)
                {
                    InitSubscriptionsSettings();
                }
            }
            else
            {
                syncDeviceView.SubscriptionSettingEnabled = false;
            }

            return result;
        }

        /// <summary>
        /// True as soon as one episode has Downloaded status; an empty subscription returns false.
        /// </summary>
        private static bool SubscriptionHasDownloadedEpisodes(IEnumerable<IPodcastMedia> subscription)
        {
            bool hasDownloaded = false;
            
            foreach (var m in subscription)
            {
                if (m.Status == MediaStatus.Downloaded)
                {
                    hasDownloaded = true;
                    break;
                }
            }
            
            return hasDownloaded;
        }

        /// <summary>
        /// An absent setting or an empty saved list means sync all photos; otherwise the saved ids
        /// are checked. For example, a setting saved with ids A and B sets SyncAllPhotos false and
        /// checks A and B. The sync button is recomputed from the executor and the view, and every
        /// Init method does this, so the one run last decides.
        /// </summary>
        private void InitPictureSettings()
        {
            ISyncSetting pictureSetting = device.SyncSettings != null ? device.SyncSettings.PictureSetting : null;
            syncDeviceView.SyncAllPhotos = pictureSetting == null || pictureSetting.SyncedPlayLists.Count <= 0;
            if (!syncDeviceView.SyncAllPhotos && pictureSetting != null)
            {
                syncDeviceView.CheckPicturePlaylists(CreateIdsFromSyncPlaylist(pictureSetting.SyncedPlayLists));
            }
            syncDeviceView.PictureSettingEnabled = pictureSetting != null && pictureSetting.Enabled;
            syncDeviceView.SyncButtonEnabled = !syncExecutor.IsSyncing(device) && syncDeviceView.IsSyncSet;
        }

        /// <summary>
        /// True only when picture sync is saved as enabled and the id is among its saved playlists;
        /// RefreshPlaylist uses it to restore the check on a changed playlist.
        /// </summary>
        private bool IsPictureChecked(string playlistId)
        {
            if (device.SyncSettings != null && device.SyncSettings.PictureSetting.Enabled)
            {
                foreach (ISyncPlaylist syncPlaylist in device.SyncSettings.PictureSetting.SyncedPlayLists)
                {
                    if (syncPlaylist.Id == playlistId)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Same steps for videos, from the saved video setting.
        /// </summary>
        private void InitVideoSettings()
        {
            ISyncSetting videoSetting = device.SyncSettings != null ? device.SyncSettings.VideoSetting : null;
            syncDeviceView.SyncAllVideos = videoSetting == null || videoSetting.SyncedPlayLists.Count <= 0;
            if (!syncDeviceView.SyncAllVideos && videoSetting != null)
            {
                syncDeviceView.CheckVideoPlaylists(CreateIdsFromSyncPlaylist(videoSetting.SyncedPlayLists));
            }
            syncDeviceView.VideoSettingEnabled = videoSetting != null && videoSetting.Enabled;
            syncDeviceView.SyncButtonEnabled = !syncExecutor.IsSyncing(device) && syncDeviceView.IsSyncSet;
        }

        /// <summary>
        /// Same test against the saved video setting.
        /// </summary>
        private bool IsVideoChecked(string playlistId)
        {
            if (device.SyncSettings != null && device.SyncSettings.VideoSetting.Enabled)
            {
                foreach (ISyncPlaylist item in device.SyncSettings.VideoSetting.SyncedPlayLists)
                {
                    if (item.Id == playlistId)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Same steps for music, from the saved audio setting.
        /// </summary>
        private void InitMusicSettings()
        {
            ISyncSetting musicSetting = device.SyncSettings != null ? device.SyncSettings.AudioSetting : null;
            syncDeviceView.SyncAllMusic = musicSetting == null || musicSetting.SyncedPlayLists.Count <= 0;
            if (!syncDeviceView.SyncAllMusic && musicSetting != null)
            {
                syncDeviceView.CheckMusicPlaylists(CreateIdsFromSyncPlaylist(musicSetting.SyncedPlayLists));
            }
            syncDeviceView.MusicSettingEnabled = musicSetting != null && musicSetting.Enabled;
            syncDeviceView.SyncButtonEnabled = !syncExecutor.IsSyncing(device) && syncDeviceView.IsSyncSet;
        }

        /// <summary>
        /// Same test against the saved audio setting.
        /// </summary>
        private bool IsMusicChecked(string playlistId)
        {
            if (device.SyncSettings != null && device.SyncSettings.AudioSetting.Enabled)
            {
                foreach (ISyncPlaylist syncPlaylist in device.SyncSettings.AudioSetting.SyncedPlayLists)
                {
                    if (syncPlaylist.Id == playlistId)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Starts by resetting the episode filter option to All. It stays All unless a setting
        /// exists and its filter is saved as on, in which case the saved option replaces it.
        /// Selection and enabled state follow the same empty-means-all rule as the other tabs.
        /// </summary>
        private void InitSubscriptionsSettings()
        {
            syncDeviceView.SetSubscriptionEpisodeFilterOption(EpisodeFilterOption.All);
            ISyncSubscriptionSetting subscriptionSetting = device.SyncSettings != null ? device.SyncSettings.SubscriptionSetting : null;
            
            syncDeviceView.SyncAllSubscriptions = subscriptionSetting == null || subscriptionSetting.SyncedPlayLists.Count <= 0;
  
            if (!syncDeviceView.SyncAllSubscriptions && subscriptionSetting != null)
            {
                syncDeviceView.CheckSubscriptionPlaylists(CreateIdsFromSyncPlaylist(subscriptionSetting.SyncedPlayLists));
            }

            syncDeviceView.CheckSubscriptionEpisodeFilter(subscriptionSetting != null ? subscriptionSetting.EpisodeFilterEnabled : false);
            if (syncDeviceView.SubscriptionEpisodeFilterEnabled() && subscriptionSetting != null)
            {
                syncDeviceView.SetSubscriptionEpisodeFilterOption(subscriptionSetting.EpisodeFilterOption);
            }

            syncDeviceView.SubscriptionSettingEnabled = subscriptionSetting != null && subscriptionSetting.Enabled;
            syncDeviceView.SyncButtonEnabled = !syncExecutor.IsSyncing(device) && syncDeviceView.IsSyncSet;
        }

        /// <summary>
        /// Same test against the saved subscription setting.
        /// </summary>
        private bool IsSubscriptionsChecked(string playlistId)
        {
            if (device.SyncSettings != null && device.SyncSettings.SubscriptionSetting.Enabled)
            {
                foreach (ISyncPlaylist syncPlaylist in device.SyncSettings.SubscriptionSetting.SyncedPlayLists)
                {
                    if (syncPlaylist.Id == playlistId)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Builds a new settings object from the view rather than editing the device's current one.
        /// Each media setting takes its enabled flag from the view. Its playlist list is filled
        /// only when that setting is enabled and sync-all is off, so an empty list means sync all
        /// or disabled, matching how the Init methods read it back.
        /// </summary>
        private ISyncSettings CreateSyncSettingsItem()
        {
            // The container supplies the settings object; only its four media settings and three
            // import flags are assigned here.
            ISyncSettings settings = container.Get<ISyncSettings>();

            ISyncSetting pictureSetting = new SyncSetting
                                              {
                                                  Enabled = syncDeviceView.PictureSettingEnabled
                                              };

            CreatePicturePlaylists(pictureSetting.SyncedPlayLists);

            ISyncSetting audioSetting = new SyncSetting
                                            {
                                                Enabled = syncDeviceView.MusicSettingEnabled
                                            };
            CreateMusicSelectedPlaylists(audioSetting.SyncedPlayLists);

            ISyncSetting videoSetting = new SyncSetting
                                            {
                                                Enabled = syncDeviceView.VideoSettingEnabled
                                            };
            CreateVideoPlaylists(videoSetting.SyncedPlayLists);

            ISyncSubscriptionSetting subscriptionSetting = new SyncSubscriptionSetting
                                                           {
                                                               Enabled = syncDeviceView.SubscriptionSettingEnabled,
                                                               EpisodeFilterEnabled = syncDeviceView.SubscriptionEpisodeFilterEnabled(),
                                                               EpisodeFilterOption = syncDeviceView.GetSubscriptionEpisodeFilterOption()
                                                           };
            CreateSubscriptionsPlaylists(subscriptionSetting.SyncedPlayLists);

            settings.PictureSetting = pictureSetting;
            settings.AudioSetting = audioSetting;
            settings.VideoSetting = videoSetting;
            settings.SubscriptionSetting = subscriptionSetting;

            settings.ImportDevicePictures = syncDeviceView.ImportPicturesSettingEnabled;
            settings.ImportDeviceMusic = syncDeviceView.ImportMusicSettingEnabled;
            settings.ImportDeviceVideos = syncDeviceView.ImportVideosSettingEnabled;

            return settings;
        }

        /// <summary>
        /// Ignored when no device is current; otherwise it starts a sync with the view's current
        /// choices.
        /// </summary>
        void OnSynchronise(object sender, EventArgs e)
        {
            lock (threadLock)
            {
                if (device == null)
                {
                    return;
                }
                ExecuteSyncCommand();
            }
        }

        /// <summary>
        /// Keeps one result per device id; a later result for the same id replaces the earlier one.
        /// </summary>
        public void AddSyncResult(SyncResultEventArgs e)
        {
            lock (threadLock)
            {
                if (syncResults.Contains(e.Device.Id))
                {
                    syncResults[e.Device.Id] = e;
                }
                else
                {
                    syncResults.Add(e.Device.Id, e);
                }
            }
        }

        /// <summary>
        /// Ids without a stored result are ignored.
        /// </summary>
        public void RemoveSyncResult(string deviceId)
        {
            lock (threadLock)
            {
                if (syncResults.Contains(deviceId))
                {
                    syncResults.Remove(deviceId);
                }
            }
        }

        /// <summary>
        /// The old result is removed and cleared first, so it cannot show during the new run. The
        /// view's choices are written to device.SyncSettings before Sync is called. The button is
        /// disabled and the bar started at 0 before any executor event arrives. This needs both
        /// device and syncExecutor, which OnSynchronise and Start provide.
        /// </summary>
        private void ExecuteSyncCommand()
        {
            RemoveSyncResult(device.Id);
            syncDeviceView.ClearSyncResult();
            device.SyncSettings = CreateSyncSettingsItem();
            syncDeviceView.SyncButtonEnabled = false;
            syncDeviceView.ProgressView.Start(0);
            syncExecutor.Sync(device);
        }

        /// <summary>
        /// Repeats the same reset when the executor reports a start for the current device, then
        /// ShowSyncProgress picks the running or waiting state from the executor. Starts for other
        /// devices are ignored.
        /// </summary>
        private void OnSyncStart(object sender, DeviceEventArgs e)
        {
            lock (threadLock)
            {
                if (device == null)
                {
                    return;
                }
                if (IsCurrentDevice(e.Device))
                {
                    RemoveSyncResult(device.Id);
                    syncDeviceView.ClearSyncResult();
                    syncDeviceView.SyncButtonEnabled = false;
                    syncDeviceView.ProgressView.Start(0);
                    ShowSyncProgress();
                }
            }
        }

        /// <summary>
        /// Only the current device's waiting state is shown, and ShowSyncProgress reads that state
        /// from the executor rather than from the event.
        /// </summary>
        private void OnSyncWaiting(object sender, DeviceEventArgs e)
        {
            lock (threadLock)
            {
                if (device == null)
                {
                    return;
                }
                if (IsCurrentDevice(e.Device))
                {
                    ShowSyncProgress();
                }
            }
        }

        /// <summary>
        /// The stored result is dropped for the cancelled device even when it is not on screen, so
        /// switching to it later shows no stale outcome. For the current device, the bar is hidden
        /// and the button and settings are re-enabled.
        /// </summary>
        private void OnSyncCanceled(object sender, DeviceEventArgs e)
        {
            lock (threadLock)
            {
                RemoveSyncResult(e.Device.Id);
                if (device == null)
                {
                    return;
                }
                if (IsCurrentDevice(e.Device))
                {
                    syncDeviceView.ProgressView.HideControl();
                    syncDeviceView.SyncButtonEnabled = true;
                    syncDeviceView.ClearSyncResult();
                    EnableSyncSettings();
                }
            }
        }

        /// <summary>
        /// A result is stored before the current-device check, so the failing device keeps an entry
        /// even while another is shown. The error event's own details are not copied into that
        /// entry; only its device is.
        /// </summary>
        private void OnSyncError(object sender, SyncErrorEventArgs e)
        {
            lock (threadLock)
            {
                SyncResultEventArgs syncResultEventArgs =
                    new SyncResultEventArgs(e.Device, false, false, 0, 0, 0, null);
            
                AddSyncResult(syncResultEventArgs);
                if (device == null)
                {
                    return;
                }
                if (IsCurrentDevice(e.Device))
                {
                    syncDeviceView.ProgressView.HideControl();
                    syncDeviceView.SyncButtonEnabled = true;
                    ShowSyncResult();
                    EnableSyncSettings();
                }
            }
        }

        private void OnSyncCompleted(object sender, SyncResultEventArgs e)
        {
            lock (threadLock)
            {
                // The result is stored for any device; everything below runs only for the current
                // one.
                AddSyncResult(e);

                if (device == null)
                {
                    return;
                }

                if (IsCurrentDevice(e.Device))
                {
                    // Adopts the event's device object, which shares the id, so later reads of
                    // settings and capacity use it.
                    device = e.Device;
                    // Update the music tab
                    if (syncDeviceView.MusicTabEnabled && e.EngineResult.ImportedPlaylistIds != null && e.EngineResult.ImportedPlaylistIds.Count > 0)
                    {
                        // Playlists imported from the device are enabled and checked on the music
                        // tab, but only when that tab is enabled and the engine reported at least
                        // one id.
                        syncDeviceView.MusicSettingEnabled = true;
                        syncDeviceView.CheckMusicPlaylists(e.EngineResult.ImportedPlaylistIds);
                    }
                    // Free space changes after a transfer, so a new capacity query is queued.
                    UpdateDeviceCapacity();
                    syncDeviceView.SyncButtonEnabled = true;
                    syncDeviceView.ProgressView.HideControl();
                    ShowSyncResult();
                    EnableSyncSettings();
                    // The DRM dialog controller is created only when protected media were skipped,
                    // and it receives forceDisplay as false.
                    ShowDRMDialog(e, false);
                }
            }
        }

        /// <summary>
        /// Needs no device null check because IsCurrentDevice returns false when no device is
        /// current. While analysing, the analysis phase is shown with the notice at index 1.
        /// Otherwise both stored lines and the percentage are pushed, which is how the task
        /// handlers' text reaches the view.
        /// </summary>
        private void OnSyncProgress(object sender, SyncProgressEventArgs e)
        {
            lock (threadLock)
            {
                if (IsCurrentDevice(e.Device))
                {
                    if (e.Analyzing)
                    {
                        syncDeviceView.ProgressView.ShowAnalysisProgress(e.AnalysisPhase, progressMessages[1]);
                    }
                    else
                    {
                        syncDeviceView.ProgressView.SetProgressMessages(progressMessages);
                        syncDeviceView.ProgressView.UpdateProgress(e.PercentageComplete);
                    }
                }
            }
        }

        /// <summary>
        /// The progress view's cancel button targets the current device.
        /// </summary>
        private void ProgressView_Cancel(object sender, EventArgs e)
        {
            DoCancel(device);
        }

        /// <summary>
        /// The device's own cancel event passes the device as the sender.
        /// </summary>
        private void OnSyncCanceledFromDevice(object sender, EventArgs e)
        {
            DoCancel((IDevice)sender);
        }

        /// <summary>
        /// The cancelling text is shown only when the device is current, but the executor is asked
        /// to cancel in every case. A cancel raised by a device that is not on screen therefore
        /// still reaches the executor.
        /// </summary>
        private void DoCancel(IDevice deviceToCancel)
        {
            lock (threadLock)
            {
                if (IsCurrentDevice(deviceToCancel))
                {
                    SetFirstProgressMessage(Resources.SyncCanceling);
                    syncDeviceView.ProgressView.SetProgressMessages(progressMessages);
                }
                syncExecutor.CancelSync(deviceToCancel);
            }
        }

        /// <summary>
        /// Each request creates and starts a new feedback controller for the current device.
        /// </summary>
        void SyncDeviceView_ShowDeviceFeedbackDialog(object sender, EventArgs e)
        {
            lock (threadLock)
            {
                SendDeviceInfoController sendDeviceInfoController = new SendDeviceInfoController(device);
                sendDeviceInfoController.Start();
            }
        }

        /// <summary>
        /// Copies the ids of the selected music playlists; a null selection adds nothing.
        /// </summary>
        private void CreateMusicSelectedPlaylists(ICollection<ISyncPlaylist> playLists)
        {
            // Only copy the play lists if sync all music is unchecked and music sync is enabled
            if (!syncDeviceView.MusicSettingEnabled || syncDeviceView.SyncAllMusic)
            {
                return;
            }
            IList<DeviceLibraryItem> selectedItems = syncDeviceView.SelectedPlayLists;

            if (selectedItems != null)
            {
                foreach (DeviceLibraryItem deviceLibraryItem in selectedItems)
                {
                    playLists.Add(new SyncPlaylist(deviceLibraryItem.Playlist.Id));
                }
            }
        }

        /// <summary>
        /// Same rule for pictures: nothing is added when picture sync is off or sync-all is on.
        /// </summary>
        private void CreatePicturePlaylists(ICollection<ISyncPlaylist> playLists)
        {
            if (!syncDeviceView.PictureSettingEnabled || syncDeviceView.SyncAllPhotos)
            {
                return;
            }

            IList<DeviceLibraryItem> selectedItems = syncDeviceView.SelectedPicturePlaylists;
            foreach (DeviceLibraryItem deviceLibraryItem in selectedItems)
            {
                playLists.Add(new SyncPlaylist(deviceLibraryItem.Playlist.Id));
            }
        }

        /// <summary>
        /// Same rule for videos.
        /// </summary>
        private void CreateVideoPlaylists(ICollection<ISyncPlaylist> playLists)
        {
            if (!syncDeviceView.VideoSettingEnabled || syncDeviceView.SyncAllVideos)
            {
                return;
            }
            IList<DeviceLibraryItem> selectedItems = syncDeviceView.SelectedVideoPlaylists;
            foreach (DeviceLibraryItem deviceLibraryItem in selectedItems)
            {
                playLists.Add(new SyncPlaylist(deviceLibraryItem.Playlist.Id));
            }
        }

        /// <summary>
        /// Same rule for subscriptions.
        /// </summary>
        private void CreateSubscriptionsPlaylists(ICollection<ISyncPlaylist> playLists)
        {
            if (!syncDeviceView.SubscriptionSettingEnabled || syncDeviceView.SyncAllSubscriptions)
            {
                return;
            }

            IList<DeviceLibraryItem> selectedItems = syncDeviceView.SelectedSubscriptionPlaylists;
            foreach (DeviceLibraryItem deviceLibraryItem in selectedItems)
            {
                playLists.Add(new SyncPlaylist(deviceLibraryItem.Playlist.Id));
            }
        }

        /// <summary>
        /// Projects the saved playlists to their ids, keeping their order.
        /// </summary>
        private static IList<string> CreateIdsFromSyncPlaylist(IEnumerable<ISyncPlaylist> syncPlayList)
        {
            IList<string> ids = new List<string>();
            foreach (ISyncPlaylist item in syncPlayList)
            {
                ids.Add(item.Id);
            }
            return ids;
        }

        /// <summary>
        /// Removal of the current device hides progress and clears the device through
        /// SetDevice(null), which stops the binder; removal of any other device is ignored.
        /// </summary>
        void SyncDeviceController_DeviceRemoved(object sender, DeviceEventArgs e)
        {
            lock (threadLock)
            {
                if (IsCurrentDevice(e.Device))
                {
                    syncDeviceView.ProgressView.HideControl();
                    SetDevice(null);
                }
            }
        }

        /// <summary>
        /// Deselecting the device node runs the same save check as shutdown and Stop.
        /// </summary>
        void SyncDeviceController_OnDeviceDeselecting(object sender, EventArgs e)
        {
            lock (threadLock)
            {
                DeviceNodeClosing();
            }
        }

        /// <summary>
        /// Decides whether the view differs from device.SyncSettings and, if so, saves the view in
        /// the background. Nothing happens without a view or device, or while the library model
        /// reports Init or Loading. Missing saved settings count as a change. Otherwise the checks
        /// run in order (import flags, pictures, videos, music, subscriptions, episode filter) and
        /// stop at the first difference.
        /// </summary>
        private void DeviceNodeClosing()
        {
            if (syncDeviceView == null || device == null || persistentMediaLibraryModel.LoadingState == LoadingState.Init || persistentMediaLibraryModel.LoadingState == LoadingState.Loading)
            {
                return;
            }

            bool saveSettings = device.SyncSettings == null;
            if (!saveSettings)
            {
                saveSettings = syncDeviceView.ImportPicturesSettingEnabled != device.SyncSettings.ImportDevicePictures ||
                               syncDeviceView.ImportMusicSettingEnabled != device.SyncSettings.ImportDeviceMusic ||
                               syncDeviceView.ImportVideosSettingEnabled != device.SyncSettings.ImportDeviceVideos;
                if (!saveSettings)
                {
                    saveSettings = SyncSettingChanged(syncDeviceView.PictureSettingEnabled, device.SyncSettings.PictureSetting.Enabled,
                                                      syncDeviceView.SyncAllPhotos, device.SyncSettings.PictureSetting.SyncedPlayLists,
                                                      syncDeviceView.SelectedPicturePlaylists);
                    if (!saveSettings)
                    {
                        saveSettings = SyncSettingChanged(syncDeviceView.VideoSettingEnabled, device.SyncSettings.VideoSetting.Enabled,
                                                          syncDeviceView.SyncAllVideos, device.SyncSettings.VideoSetting.SyncedPlayLists,
                                                          syncDeviceView.SelectedVideoPlaylists);
                        if (!saveSettings)
                        {
                            saveSettings = SyncSettingChanged(syncDeviceView.MusicSettingEnabled,
                                                              device.SyncSettings.AudioSetting.Enabled,
                                                              syncDeviceView.SyncAllMusic,
                                                              device.SyncSettings.AudioSetting.SyncedPlayLists,
                                                              syncDeviceView.SelectedPlayLists);
                            if (!saveSettings)
                            {
                                saveSettings = SyncSettingChanged(syncDeviceView.SubscriptionSettingEnabled,
                                                              device.SyncSettings.SubscriptionSetting.Enabled,
                                                              syncDeviceView.SyncAllSubscriptions,
                                                              device.SyncSettings.SubscriptionSetting.SyncedPlayLists,
                                                              syncDeviceView.SelectedSubscriptionPlaylists);

                                // The episode filter flag and option are compared only after every
                                // earlier check found no change.
                                saveSettings |= syncDeviceView.SubscriptionEpisodeFilterEnabled() != device.SyncSettings.SubscriptionSetting.EpisodeFilterEnabled;
                                saveSettings |= syncDeviceView.GetSubscriptionEpisodeFilterOption() != device.SyncSettings.SubscriptionSetting.EpisodeFilterOption;
                            }
                        }
                    }
                }
            }

            if (saveSettings)
            {
                // While a save for this id is still running, the new changes are not saved now;
                // the view keeps them until the next closing check.
                bool saveAlreadyInProgress = saveSettingsThreads.ContainsKey(device.Id);
                if (!saveAlreadyInProgress)
                {
                    ISaveSyncSettingCommand saveSettingsCommand = container.Get<ISaveSyncSettingCommand>();

                    // The device takes the new settings at once, so later comparisons treat them
                    // as saved even before the thread finishes.
                    device.SyncSettings = CreateSyncSettingsItem();
                    saveSettingsCommand.SyncSettings = device.SyncSettings;
                    saveSettingsCommand.Device = device;
                    saveSettingsCommand.Completed += saveSettings_Completed;

                    Thread thread = new Thread(saveSettingsCommand.Execute);
                    thread.Name = String.Format("Save Sync Settings for device {0}", device.Id);
                    // As a background thread it does not keep the process alive at exit.
                    thread.IsBackground = true;

                    // Registered before Start. Every caller holds threadLock and
                    // saveSettings_Completed takes it too, so the removal cannot run before this
                    // entry exists.
                    saveSettingsThreads[device.Id] = thread;
                    thread.Start();
                    ErrorLog.Default.WriteMessage("Saving sync settings async...");
                }
            }
        }

        /// <summary>
        /// Frees the device id so the next closing check can start another save.
        /// </summary>
        void saveSettings_Completed(object sender, EventArgs e)
        {
            lock (threadLock)
            {
                ISaveSyncSettingCommand saveSettingsCommand = (ISaveSyncSettingCommand)sender;
                saveSettingsThreads.Remove(saveSettingsCommand.Device.Id);
            }
        }

        /// <summary>
        /// Compares one media setting in the view with the saved one. Different enabled flags count
        /// as a change, and both off counts as none. With both on, view sync-all against a
        /// non-empty saved list is a change, and so is a specific selection against an empty saved
        /// list. Otherwise ids are compared from the larger side: view A,B,C against saved A,B
        /// finds C missing, view A against saved A,B finds B missing, and A,B against A,B returns
        /// false.
        /// </summary>
        private static bool SyncSettingChanged(bool deviceViewSettingEnabled, bool deviceSettingEnabled, bool deviceViewSyncAll, 
                                               ICollection<ISyncPlaylist> deviceSyncPlaylist, ICollection<DeviceLibraryItem> deviceViewSyncList)
        {
            bool result = false;
            if (deviceViewSettingEnabled && deviceSettingEnabled)
            {
                if (deviceViewSyncAll && deviceSyncPlaylist.Count > 0)
                {
                    result = true;
                }
                else if (!deviceViewSyncAll && deviceSyncPlaylist.Count > 0)
                {
                    if (deviceViewSyncList.Count >= deviceSyncPlaylist.Count)
                    {
                        foreach (DeviceLibraryItem deviceLibraryItem in deviceViewSyncList)
                        {
                            if (!SearchDeviceLibraryItem(deviceSyncPlaylist, deviceLibraryItem))
                            {
                                result = true;
                                break;
                            }
                        }
                    }
                    else
                    {
                        foreach (ISyncPlaylist syncPlayList in deviceSyncPlaylist)
                        {
                            if (!SearchSyncPlaylist(deviceViewSyncList, syncPlayList))
                            {
                                result = true;
                                break;
                            }
                        }
                    }
                }
                else if (!deviceViewSyncAll && deviceSyncPlaylist.Count == 0)
                {
                    result = true;
                }
            }
            else if (deviceViewSettingEnabled != deviceSettingEnabled)
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Linear search by playlist id; false for an empty list.
        /// </summary>
        private static bool SearchSyncPlaylist(IEnumerable<DeviceLibraryItem> deviceViewSyncList, ISyncPlaylist syncPlayList)
        {
            bool result = false;
            foreach (DeviceLibraryItem deviceLibraryItem in deviceViewSyncList)
            {
                result = syncPlayList.Id == deviceLibraryItem.Playlist.Id;
                if (result)
                {
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Same linear search in the other direction, looking for a view item among the saved
        /// playlists.
        /// </summary>
        private static bool SearchDeviceLibraryItem(IEnumerable<ISyncPlaylist> deviceSyncPlaylist, DeviceLibraryItem deviceLibraryItem)
        {
            bool result = false;
            foreach (ISyncPlaylist syncPlaylist in deviceSyncPlaylist)
            {
                result = syncPlaylist.Id == deviceLibraryItem.Playlist.Id;
                if (result)
                {
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Only the managed branch does work: handlers are detached and the results controller is
        /// disposed and forgotten.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                UnRegisterEvents();
                if (syncResultsController != null)
                {
                    syncResultsController.Dispose();
                    syncResultsController = null;
                }
            }
        }

        private void EnableSyncSettings()
        {
            syncDeviceView.EnableSyncSettings(true);
        }

        private void DisableSyncSettings()
        {
            syncDeviceView.EnableSyncSettings(false);
        }

        /// <summary>
        /// The protected media are copied into a new list for the dialog. The owner is the main
        /// form when it is a Form, else null.
        /// </summary>
        private void ShowDRMDialog(SyncResultEventArgs e, bool forceDisplay)
        {
            if (e.SkippedProtectedMedia)
            {
                Form owner = container.Get<IMainFormView>() as Form;
                RemoveDRMDialogController removeDRMDialogController = new RemoveDRMDialogController(owner, new List<IMedia>(e.EngineResult.GetProtectedMedia()), forceDisplay);
                removeDRMDialogController.Start();
            }
        }

        /// <summary>
        /// Media creation, update and deletion leave the sync tabs unchanged.
        /// </summary>
        public void CreatedMedia(IMedia media, LoadingState loadingState)
        {
        }

        public void UpdatedMedia(IMedia media, LoadingState loadingState)
        {
        }

        public void DeletedMedia(IMedia media, LoadingState loadingState)
        {
        }

        /// <summary>
        /// New and updated playlists refresh the tabs; deletion does nothing.
        /// </summary>
        public void CreatedPlaylist(IPlaylist playlist, LoadingState loadingState)
        {
            lock (threadLock)
            {
                RefreshPlaylist(playlist);
            }
        }

        public void UpdatedPlaylist(IPlaylist playlist, LoadingState loadingState)
        {
            lock (threadLock)
            {
                RefreshPlaylist(playlist);
            }
        }

        public void DeletedPlaylist(IPlaylist playlist, LoadingState loadingState)
        {
        }

        /// <summary>
        /// Updates the tabs for one changed playlist on the context's thread. The device is checked
        /// before posting and again inside the callback under the lock, because the device or the
        /// view may be gone by then. The Setup calls get a one-element array with init false, so
        /// only this playlist is loaded and saved selections are not re-applied wholesale. If the
        /// playlist was saved as checked, sync-all is recomputed from the saved list and just this
        /// id is checked.
        /// </summary>
        private void RefreshPlaylist(IPlaylist playlist)
        {
            if (device == null)
            {
                return;
            }
            IPlaylist[] playlists = new[] { playlist };
            string[] playlistIds = new[] { playlist.Id };
            // Post queues the callback and returns, so the caller does not wait for the view
            // update.
            DTGlobals.Context.Post(
                delegate
                {
                    lock (threadLock)
                    {
                    if (device == null || syncDeviceView == null)
                    {
                        return;
                    }
                    // A non-podcast may land on several media tabs; a podcast goes only to
                    // subscriptions.
                    if (!(playlist is IPodcast))
                    {
                        if (SetupPictures(playlists, false))
                        {
                            if (IsPictureChecked(playlist.Id))
                            {
                                syncDeviceView.SyncAllPhotos = device.SyncSettings.PictureSetting.SyncedPlayLists.Count <= 0;
                                syncDeviceView.CheckPicturePlaylists(playlistIds);
                            }
                        }
                        if (SetupVideos(playlists, false))
                        {
                            if (IsVideoChecked(playlist.Id))
                            {
                                syncDeviceView.SyncAllVideos = device.SyncSettings.VideoSetting.SyncedPlayLists.Count <= 0;
                                syncDeviceView.CheckVideoPlaylists(playlistIds);
                            }
                        }
                        if (SetupMusic(playlists, false))
                        {
                            if (IsMusicChecked(playlist.Id))
                            {
                                syncDeviceView.SyncAllMusic = device.SyncSettings.AudioSetting.SyncedPlayLists.Count <= 0;
                                syncDeviceView.CheckMusicPlaylists(playlistIds);
                            }
                        }
                    }
                    else
                    {
                        if (SetupSubscriptions(playlists, false))
                        {
                            if (IsSubscriptionsChecked(playlist.Id))
                            {
                                syncDeviceView.SyncAllSubscriptions = device.SyncSettings.SubscriptionSetting.SyncedPlayLists.Count <= 0;
                                syncDeviceView.CheckSubscriptionPlaylists(playlistIds);
                            }
                        }
                    }
                    // Settings are re-enabled unless this device is syncing or waiting, the same
                    // rule ShowSyncProgress applies.
                    if(!syncExecutor.IsRunning(device) && !syncExecutor.IsWaiting(device))
                    {
                        EnableSyncSettings();
                    }
                    }
                }, null);
        }

    }
}
