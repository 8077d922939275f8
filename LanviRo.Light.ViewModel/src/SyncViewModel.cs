/*
 * Drives the sync screen for one device. It forwards start, cancel and reset requests to the
 * shared SyncExecutor singleton and listens to that executor's events, turning them into status
 * text, progress, step selection and a Start/Cancel/Done label on a single action. Handlers filter
 * events by device Id and push state changes through Post. Phase, task and conflict events are
 * subscribed only while IsSyncInProgress is true. Playlist conflicts block the thread that raised
 * the event on a ManualResetEventSlim until the conflict view model's Resolved event releases it.
 * Cleanup must run to detach from the singleton.
 */
using GalaSoft.MvvmLight.Command;
using Solbenex.Repository;
using Solbenex.SyncEngine;
using static Solbenex.SyncEngine.Synchronizer;
using LanviRo.Infrastructure;
using LanviRo.Light.Command;
using LanviRo.Light.ViewModel.Properties;
using LanviRo.Model.Implementation;
using LanviRo.Model.Interfaces;
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace LanviRo.Light.ViewModel
{
    public class SyncViewModel : DtViewModelBase, ISettingsViewModel
    {
        /// <summary>
        /// Each event starts with an empty delegate, so raising it never needs a null check.
        /// </summary>
        public event EventHandler SyncStarted = delegate { };
        public event EventHandler SyncDismissed = delegate { };
        public event EventHandler<SyncStepEventArgs> SyncStepSelected = delegate { };
        public event EventHandler<SyncConflictEventArgs> SyncConflicts = delegate { };
        public event EventHandler UserActionChanged = delegate { };

        private const string IsSyncInProgressPropertyName = "IsSyncInProgress";
        private const string IsSyncCompletedPropertyName = "IsSyncCompleted";
        private const string StatusMessagePropertyName = "StatusMessage";
        private const string ProgressPropertyName = "Progress";

        /// <summary>
        /// The device this view model follows; every executor lifecycle handler ignores events
        /// whose device Id differs from this one.
        /// </summary>
        private IDevice device;
        /// <summary>
        /// Guards SubscribeSyncChanges so the detailed handlers are never attached twice or
        /// detached when not attached.
        /// </summary>
        private bool subscribed;
        /// <summary>
        /// Written by OnConflictResolved and read by the conflict loop, which waits on another
        /// thread. It is cleared at the end of each conflict batch.
        /// </summary>
        private volatile bool isConflictResolutionCanceled;
        /// <summary>
        /// These two hold a resolve-all choice across the remaining conflicts of one batch and are
        /// reset when the batch ends.
        /// </summary>
        private bool isConflictResolveAll;
        private Resolution selectedConflictResolution;
        /// <summary>
        /// Holds the conflict loop at each prompted conflict until OnConflictResolved sets it.
        /// </summary>
        readonly ManualResetEventSlim ConflictWaitHandle = new ManualResetEventSlim();
        /// <summary>
        /// These flags are volatile because the task handlers read them before posting, outside the
        /// posted action.
        /// </summary>
        private volatile bool isSyncInProgress;
        private volatile bool isSyncCompleted;
        private volatile bool isCanceling;
        private bool isAlreadyInSync;
        private string statusMessage = Resources.SyncProgressPlanningSync;
        private double progress;
        private ConflictResolutionViewModel conflict;

        /// <summary>
        /// The lifecycle events subscribed here stay attached for the object's lifetime; Cleanup
        /// removes them.
        /// </summary>
        public SyncViewModel(IDevice device, RelayCommand syncCommand, Dispatcher dispatcher)
            : base(dispatcher)
        {
            this.device = device;
            SyncSteps = new SyncStepsViewModel(dispatcher);
            SyncSteps.StepSelected += OnStepSelected;

            // A single command serves all three labels; Sync decides from the state flags what a
            // click means.
            UserAction = new LabeledActionViewModel { Label = Resources.SyncActionStart, ActionCommand = syncCommand };

            SyncExecutor.Instance.SyncStart += OnSyncStart;
            SyncExecutor.Instance.SyncCompleted += OnSyncCompleted;
            SyncExecutor.Instance.SyncCanceled += OnSyncCanceled;
            SyncExecutor.Instance.SyncError += OnSyncError;
            SyncExecutor.Instance.SyncProgress += OnSyncProgress;
            SyncExecutor.Instance.SyncWaiting += OnSyncWaiting;
        }

        /// <summary>
        /// One action maps onto three states. Idle (neither flag set) starts a sync, a finished
        /// sync is reset to idle, and a running sync is cancelled. The flags change only when
        /// executor events arrive through Post.
        /// </summary>
        internal void Sync()
        {
            if (!IsSyncInProgress && !IsSyncCompleted)
            {
                SyncExecutor.Instance.Sync(device);
            }
            else if (!IsSyncInProgress && IsSyncCompleted)
            {
                Reset();
            }
            else
            {
                CancelSync();
            }
        }

        internal void CancelSync()
        {
            // The flag is set before asking the executor to cancel, so the phase and task handlers
            // stop overwriting the canceling message while the executor winds down.
            IsCanceling = true;
            SyncExecutor.Instance.CancelSync(device);
        }

        /// <summary>
        /// Returns true only if a sync was running and removal of the device was queued; false
        /// means there was nothing to stop.
        /// </summary>
        internal bool EndSync()
        {
            if (IsSyncInProgress)
            {
                // remove device on thread pool so that we can close the app without hanging waiting for thread
                ThreadPool.QueueUserWorkItem(x => SyncExecutor.Instance.RemoveDevice(device));
                return true;
            }
            return false;
        }


        /// <summary>
        /// Returns to idle. Clearing IsSyncInProgress also detaches the detailed handlers.
        /// </summary>
        private void Reset()
        {
            IsSyncInProgress = false;
            IsSyncCompleted = false;
            IsAlreadyInSync = false;
            IsCanceling = false;
            UserAction.Label = Resources.SyncActionStart;

            // Listeners are told the sync was dismissed before the step list is cleared.
            SyncDismissed(this, EventArgs.Empty);
            SyncSteps.Reset();
        }

        /// <summary>
        /// Ends a run in the Done state. isEmpty comes from the engine result and marks the device
        /// as already in sync; error completions pass false.
        /// </summary>
        private void Complete(string message, bool isEmpty)
        {
            IsSyncInProgress = false;
            IsCanceling = false;
            IsSyncCompleted = true;
            IsAlreadyInSync = isEmpty;
            UserAction.Label = Resources.SyncActionDone;

            // update sync state
            StatusMessage = message;
        }

        /// <summary>
        /// The IsSyncInProgress setter zeroes Progress, clears StatusMessage and subscribes the
        /// detailed handlers. The planning message must therefore be assigned after it, or it would
        /// be wiped.
        /// </summary>
        private void Started()
        {
            IsSyncInProgress = true;
            IsSyncCompleted = false;
            IsAlreadyInSync = false;
            IsCanceling = false;

            UserAction.Label = Resources.SyncActionCancel;

            StatusMessage = Resources.SyncProgressPlanningSync;

            SyncStarted(this, EventArgs.Empty);
        }

        /// <summary>
        /// Idempotent in both directions because of the subscribed flag. Podcast task events share
        /// the playlist handler, so both produce the same adding/removing text.
        /// </summary>
        private void SubscribeSyncChanges(bool subscribe)
        {
            if (subscribe && !subscribed)
            {
                SyncExecutor.Instance.PhaseStarted += OnPhaseStarted;
                SyncExecutor.Instance.MediaTaskStarted += OnMediaTaskStarted;
                SyncExecutor.Instance.PlaylistTaskStarted += OnPlaylistTaskStarted;
                SyncExecutor.Instance.PodcastTaskStarted += OnPlaylistTaskStarted;
                SyncExecutor.Instance.ResolvePlaylistConflict += OnResolvePlaylistConflict;
                subscribed = true;
            }
            else if (!subscribe && subscribed)
            {
                SyncExecutor.Instance.PhaseStarted -= OnPhaseStarted;
                SyncExecutor.Instance.MediaTaskStarted -= OnMediaTaskStarted;
                SyncExecutor.Instance.PlaylistTaskStarted -= OnPlaylistTaskStarted;
                SyncExecutor.Instance.PodcastTaskStarted -= OnPlaylistTaskStarted;
                SyncExecutor.Instance.ResolvePlaylistConflict -= OnResolvePlaylistConflict;
                subscribed = false;
            }
        }

        private void OnStepSelected(object sender, SyncStepEventArgs e)
        {
            SyncStepSelected(this, e);
        }

        /// <summary>
        /// isCanceling is checked once before posting and again inside the posted action, because a
        /// cancel can begin between the two. Phases that set no message keep the previous one until
        /// a media task updates it.
        /// </summary>
        private void OnPhaseStarted(object sender, SyncPhaseEventArgs e)
        {
            if (isCanceling)
            {
                return;
            }
            Post(() =>
                {
                    if (isCanceling)
                    {
                        return;
                    }
                    // The plan and result are copied on every phase, so the step list always
                    // reflects the latest snapshot.
                    SyncSteps.Plan = e.Plan;
                    SyncSteps.Result = e.Result;

                    switch (e.Phase)
                    {
                        case SyncPhase.Planning:
                            StatusMessage = Resources.SyncProgressPlanningSync;
                            break;

                        case SyncPhase.ImportMedia:
                            SyncSteps.SetCurrentStep(SyncStep.Import);
                            break;

                        case SyncPhase.RemoveMedia:
                            SyncSteps.SetCurrentStep(SyncStep.Deletion);
                            break;

                        case SyncPhase.AddingMedia:
                            SyncSteps.SetCurrentStep(SyncStep.Addition);
                            break;

                        case SyncPhase.UpdatingMetadata:
                            SyncSteps.SetCurrentStep(SyncStep.Metadata);
                            StatusMessage = Resources.SyncProgressUpdatingMetadata;
                            break;

                        case SyncPhase.ExportMedia:
                            SyncSteps.SetCurrentStep(SyncStep.Export);
                            StatusMessage = Resources.SyncProgressExporting;
                            break;

                        case SyncPhase.Committing:
                            SyncSteps.SetCurrentStep(SyncStep.Finalizing);
                            StatusMessage = Resources.SyncProgressFinalizing;
                            break;
                    }
                });
        }

        /// <summary>
        /// Runs and blocks on the thread that raised the event. For each conflict it either prompts
        /// the user through a new ConflictResolutionViewModel and waits, or, once resolve-all was
        /// chosen, applies the stored resolution directly. Example: with 4 conflicts, if the user
        /// picks Use Desktop with resolve-all on conflict 2, then conflicts 3 and 4 get
        /// ResolveUsingDesktopChange with no prompt. A cancel stops the loop before the next
        /// conflict.
        /// </summary>
        private void OnResolvePlaylistConflict(object sender, ResolveConflictsEventArgs e)
        {
            var analyzer = e.ConflictAnalyzer;
            for (int i = 0; i < analyzer.Conflicts.Count && !isConflictResolutionCanceled; ++i)
            {
                // Reset before prompting, so a Set left over from the previous conflict cannot let
                // Wait return at once.
                ConflictWaitHandle.Reset();

                var conflict = analyzer.Conflicts[i];

                if (!isConflictResolveAll)
                {
                    Post(() =>
                    {
                        // The loop is blocked in Wait until the user answers, so i still holds
                        // this conflict's index when the action runs. The dialog shows it 1-based,
                        // for example 2 of 4.
                        ConflictVM = new ConflictResolutionViewModel(conflict, i + 1, analyzer.Conflicts.Count, device.Name);
                        SyncConflicts(this, new SyncConflictEventArgs(false));
                    });                    
                    ConflictWaitHandle.Wait();
                }
                else // resolve all with single resolution
                {
                    // Disables the dialog left over from the prompt where resolve-all was chosen,
                    // so it cannot raise Resolved again while the rest are applied.
                    Post(() => { ConflictVM.IsEnabled = false; });
                    switch (selectedConflictResolution)
                    {
                        case Resolution.None:
                            conflict.DisregardChanges();
                            break;
                        case Resolution.UseDesktop:
                            conflict.ResolveUsingDesktopChange();
                            break;
                        case Resolution.UseDevice:
                            conflict.ResolveUsingDeviceChange();
                            break;
                    }
                }
            }

            // Clearing ConflictVM also detaches its Resolved handler through the setter. The true
            // argument tells listeners the batch is over.
            Post(() =>
            {
                ConflictVM = null;
                SyncConflicts(this, new SyncConflictEventArgs(true));
            });
            // Reports the user's cancel back to the raiser. The three fields are then reset so the
            // next batch starts by prompting again.
            e.CancelSync = isConflictResolutionCanceled;
            isConflictResolutionCanceled = false;
            isConflictResolveAll = false;
            selectedConflictResolution = Resolution.None;
        }

        /// <summary>
        /// The choice is stored before Set, so the waiting loop sees it as soon as it wakes.
        /// </summary>
        private void OnConflictResolved(object sender, ResolutionEventArgs e)
        {
            isConflictResolutionCanceled = e.Cancel;
            isConflictResolveAll = e.ResolveAll;
            selectedConflictResolution = e.Resolution;
            ConflictWaitHandle.Set();
        }

        private void OnMediaTaskStarted(SyncTask task, IMedia element)
        {
            // A null element is ignored. A media task arriving after completion is also dropped,
            // so it cannot replace the final result message.
            if (element == null || isCanceling || isSyncCompleted)
            {
                return; 
            }

            Post(() =>
            {
                if (isCanceling || isSyncCompleted)
                {
                    return; 
                }
                // The text is the current step's label followed by the media title.
                StatusMessage = String.Format("{0} {1}", SyncSteps.CurrentStepLabel, element.Title);
            });
        }

        private void OnPlaylistTaskStarted(SyncTask task, IPlaylist element)
        {
            if (element == null || isCanceling)
            {
                return;
            }

            Post(() =>
            {
                if (isCanceling)
                {
                    return;
                }
                // Remove tasks use the removing text; every other task kind uses the adding text.
                StatusMessage = task == SyncTask.Remove
                    ? String.Format(Resources.SyncProgressRemoving, element.Name)
                    : String.Format(Resources.SyncProgressAdding, element.Name);
            });
        }

        public bool IsSyncInProgress
        {
            get { return isSyncInProgress; }
            // A repeated value does nothing. Switching on clears progress and the message, and
            // each switch attaches or detaches the detailed handlers.
            private set
            {
                if (isSyncInProgress == value) return;
                isSyncInProgress = value;

                if (isSyncInProgress)
                {
                    Progress = 0;
                    StatusMessage = string.Empty;
                }

                SubscribeSyncChanges(isSyncInProgress);
                RaisePropertyChanged(IsSyncInProgressPropertyName);
            }
        }

        public bool IsSyncCompleted
        {
            get { return isSyncCompleted; }
            private set
            {
                if (isSyncCompleted == value) return;
                isSyncCompleted = value;
                RaisePropertyChanged(IsSyncCompletedPropertyName);
            }
        }

        public bool IsCanceling
        {
            get { return isCanceling; }
            // This setter raises no PropertyChanged. Instead the command's CanExecute is
            // re-evaluated, and entering the canceling state shows the canceling message.
            private set
            {
                if (isCanceling == value) return;

                isCanceling = value;
                UserAction.ActionCommand.RaiseCanExecuteChanged();
                if (isCanceling) StatusMessage = Resources.SyncActionCanceling;
            }
        }

        public bool IsAlreadyInSync
        {
            get { return isAlreadyInSync; }
            private set
            {
                if (isAlreadyInSync == value) return;
                isAlreadyInSync = value;
                RaisePropertyChanged("IsAlreadyInSync");
            }
        }

        public LabeledActionViewModel UserAction { get; private set; }

        public string StatusMessage
        {
            get { return statusMessage; }
            private set
            {
                if (value == statusMessage) return;

                statusMessage = value;
                RaisePropertyChanged(StatusMessagePropertyName);
            }
        }

        public double Progress
        {
            get { return progress; }
            private set
            {
                if (value == progress) return;

                progress = value;
                RaisePropertyChanged(ProgressPropertyName);
            }
        }

        public SyncStepsViewModel SyncSteps { get; private set; }

        public ConflictResolutionViewModel ConflictVM
        {
            get { return conflict; }
            // Moves the Resolved subscription from the old conflict view model to the new one, so
            // only the dialog currently shown can release the wait handle.
            private set
            {
                if (value == conflict) return;

                if (conflict != null)
                    ConflictVM.Resolved -= OnConflictResolved;

                conflict = value;

                if (conflict != null)
                    ConflictVM.Resolved += OnConflictResolved;

                RaisePropertyChanged("ConflictVM");
            }
        }

        /// <summary>
        /// The device check runs inside the posted action; a null args or device skips it.
        /// </summary>
        private void OnSyncStart(object sender, DeviceEventArgs e)
        {
            Post(() =>
                {
                    if (e != null && device != null && e.Device.Id == device.Id)
                    {
                        Started();
                    }
                });
        }

        private void OnSyncCanceled(object sender, DeviceEventArgs e)
        {
            Post(() =>
                {
                    if (e != null && device != null && e.Device.Id == device.Id)
                    {
                        Reset();
                    }
                });
        }

        /// <summary>
        /// The message is built from the result's error and success counts, and an empty engine
        /// result flags the device as already in sync.
        /// </summary>
        private void OnSyncCompleted(object sender, SyncResultEventArgs e)
        {
            Post(() =>
                {
                    if (e != null && device != null && e.Device.Id == device.Id)
                    {
                        Complete(MessageFromSyncResult(e.EngineResult), e.EngineResult.IsEmpty);
                    }
                });
        }

        /// <summary>
        /// A fatal error still ends in the completed state with the Done label, not in a reset, so
        /// the failure message stays visible.
        /// </summary>
        private void OnSyncError(object sender, SyncErrorEventArgs e)
        {
            Post(() =>
                {
                    if (e != null && device != null && e.Device.Id == device.Id)
                    {
                        Complete(Resources.SyncResultFatal, false);
                    }
                });
        }

        private void OnSyncProgress(object sender, SyncProgressEventArgs e)
        {
            Post(() =>
                {
                    if (e != null && device != null && e.Device.Id == device.Id)
                    {
                        Progress = e.PercentageComplete;
                    }
                });
        }

        private void OnSyncWaiting(object sender, DeviceEventArgs e)
        {
            Post(() =>
            {
                if (e != null && device != null && e.Device.Id == device.Id)
                {
                    StatusMessage = "Waiting for other sync to complete";
                }
            });
        }

        #region ISettingsViewModel Members

        /// <summary>
        /// This view model takes part in the settings pages but contributes nothing. It returns no
        /// updated settings, reports sync and import as disabled and ignores Init and
        /// UpdateSyncSettings.
        /// </summary>
        public SettingType SettingType
        {
            get { return SettingType.Device; }
        }


        public ISyncSetting GetUpdatedSettings()
        {
            return null;
        }

        public void Init(bool hasDrm, bool isEmpty, bool libraryErrors)
        {
            // not doing anything in sync 
        }

        public void UpdateSyncSettings(ISyncSettings settings)
        {
            // not doing anything in sync 
        }

        public bool IsSyncEnabled
        {
            get { return false; }
        }

        public bool ImportEnabled
        {
            get { return false; }
        }

        #endregion

        #region ICleanup Members

        /// <summary>
        /// Detaches everything from the singleton executor. Without this the singleton would keep
        /// the view model reachable and its handlers would keep firing. SubscribeSyncChanges(false)
        /// covers a sync that is still running.
        /// </summary>
        public override void Cleanup()
        {

            // disconnect from sync
            SyncSteps.StepSelected -= OnStepSelected;
            SyncExecutor.Instance.SyncStart -= OnSyncStart;
            SyncExecutor.Instance.SyncCompleted -= OnSyncCompleted;
            SyncExecutor.Instance.SyncCanceled -= OnSyncCanceled;
            SyncExecutor.Instance.SyncError -= OnSyncError;
            SyncExecutor.Instance.SyncProgress -= OnSyncProgress;
            SyncExecutor.Instance.SyncWaiting -= OnSyncWaiting;
            SubscribeSyncChanges(false);
            base.Cleanup();
        }

        #endregion

        #region Utility methods

        /// <summary>
        /// The counts decide the message. Zero errors reports success even when nothing succeeded,
        /// errors with zero successes report failure, exactly one error uses the singular text, and
        /// more use the plural text. For example, 5 successes and 3 errors give SyncResultErrors
        /// formatted with 3.
        /// </summary>
        internal static string MessageFromSyncResult(SyncResult result)
        {
            var message = string.Empty;
            var errors = SyncResultUtil.SyncResultErrorCount(result);
            var success = SyncResultUtil.SyncResultSuccessCount(result);
            if (errors == 0)
            {
                message = Resources.SyncResultSuccess;
            }
            else if (success == 0)
            {
                message = Resources.SyncResultFailed;
            }
            else if (errors == 1)
            {
                message = string.Format(CultureInfo.CurrentUICulture, Resources.SyncResultError);
            }
            else
            {
                message = string.Format(CultureInfo.CurrentUICulture, Resources.SyncResultErrors, errors);
            }
            return message;
        }

        #endregion
    }

    /// <summary>
    /// Resolved is false when a conflict prompt is about to be shown and true once the whole batch
    /// has finished.
    /// </summary>
    public class SyncConflictEventArgs : EventArgs
    {
        public bool Resolved { get; private set; }

        public SyncConflictEventArgs(bool resolved)
        {
            Resolved = resolved;
        }
    }
}
