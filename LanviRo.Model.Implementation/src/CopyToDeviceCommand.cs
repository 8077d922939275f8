/*
 * Syncs a set of media, and optionally a playlist, to a device. It builds a sync source set, plans
 * a copy with PlanSyncExecutor and executes the plan with a Synchronizer. Both phases run while
 * indexing of the device repository is suspended, and their progress is mapped to one percentage
 * reported through the Progress event. The execution result is kept in EngineResult.
 */
using System.Collections.Generic;
using Solbenex.Components.Common;
using Solbenex.Repository;
using Solbenex.SyncEngine;
using LanviRo.Infrastructure;
using LanviRo.Model.Implementation;
using LanviRo.Model.Interfaces;

namespace LanviRo.Model.Implementation
{
    /// <summary>
    /// Copies media from one repository to another
    /// </summary>
    public class CopyToDeviceCommand : CancelableCommandBase, IExecuteSyncCommand
    {
        readonly IPlaylist playlist;
        /// <summary>
        /// When true, ExecuteCommand builds its own Synchronizer over the persistent library
        /// instead of the one DtModel creates for the device.
        /// </summary>
        readonly bool disableTranscoding;

        /// <summary>
        /// The media sequence is copied into mediaList at construction, so later changes to the
        /// caller's sequence do not affect what is synced. A null playlist means only the media are
        /// copied; null media means only the playlist is.
        /// </summary>
        public CopyToDeviceCommand(IDevice device, IEnumerable<IMedia> mediaToCopy, IPlaylist playlist = null, bool disableTranscoding = false)
        {
            Device = device;
            this.playlist = playlist;
            this.disableTranscoding = disableTranscoding;
            if (mediaToCopy != null)
            {
                foreach (var media in mediaToCopy)
                {
                    mediaList.Add(media);
                }
            }
        }

        public IDevice Device { get; set; }

        public SyncResult EngineResult { get; private set; }

        /// <summary>
        /// The count is recomputed from mediaList on each read; TotalVideo and TotalImages work the
        /// same way for Video and Photo.
        /// </summary>
        public int TotalAudio
        {
            get
            {
                var count = 0;
                foreach (var media in mediaList)
                {
                    if (media.Type == MediaType.Music)
                        count++;
                }
                return count;
            }
        }

        public int TotalVideo
        {
            get
            {
                var count = 0;
                foreach (var media in mediaList)
                {
                    if (media.Type == MediaType.Video)
                        count++;
                }
                return count;
            }
        }

        public int TotalImages
        {
            get
            {
                var count = 0;
                foreach (var media in mediaList)
                {
                    if (media.Type == MediaType.Photo)
                        count++;
                }
                return count;
            }
        }

        protected override void ExecuteCommand()
        {
            // The media list and, when present, the playlist form one source set handed to
            // whichever synchronizer is built.
            var sources = new SyncSourceSet();
            sources.Add(mediaList);
            if (playlist != null)
                sources.Add(playlist);

            // Transcoding follows the device's settings unless the caller turned it off.
            Synchronizer synchronizer = disableTranscoding
                ? new Synchronizer(new PLRepositoryForSyncing(DtModel.Instance.MediaLibrary), Device.MediaRepository, sources,
                                   CommonFunctions.GetUserDesktopAppDataPath(), false, false)
                : DtModel.Instance.CreateSynchronizer(Device, sources);
            
            //Define progress range
            ProgressDelegate planningProgress = new SubProgress(DeviceProgress, 0.0, 0.1).OnProgress;
            // Planning and execution each wrap DeviceProgress in a SubProgress with its own range,
            // so the two phases report into separate parts of one overall progress.
            ProgressDelegate executingProgress = new SubProgress(DeviceProgress, 0.1, 0.9).OnProgress;

            SyncPlan plan;

            // Indexing of the device repository is suspended for both planning and execution and
            // resumes when the scope is disposed, including when a phase throws.
            using (new SuspendRepositoryIndexing(Device.MediaRepository))
            {
                plan = PlanSyncExecutor.PlanCopyToDevice(synchronizer, planningProgress);
                EngineResult = synchronizer.Execute(plan, executingProgress);
            }
        }

        /// <summary>
        /// On cancel, throws CancelException from inside the progress callback instead of
        /// reporting. Otherwise it converts the fraction to a rounded percent, so 0.456 becomes 46.
        /// </summary>
        void DeviceProgress(double percentComplete)
        {
            if (Status == ExecutionStatus.Canceled)
                throw new CancelException();
            var percent = System.Convert.ToInt32(100.0 * percentComplete);
            Progress(this, new SyncProgressEventArgs(Device, percent));
        }

        #region event
        /// <summary>
        /// Each event starts with an empty delegate so it can be raised without a null check.
        /// </summary>
        public event System.EventHandler<SyncProgressEventArgs> Progress = 
            delegate { };
        public event System.EventHandler<Solbenex.SyncEngine.Synchronizer.SyncPhaseEventArgs> PhaseStarted = 
            delegate { };
        public event System.EventHandler<Solbenex.SyncEngine.Synchronizer.ResolveConflictsEventArgs> ResolvePlaylistConflict = 
            delegate { };
        public event Solbenex.SyncEngine.Synchronizer.TaskStartedHandler<IMedia> MediaTaskStarted = 
            delegate { };
        public event Solbenex.SyncEngine.Synchronizer.TaskStartedHandler<IPlaylist> PlaylistTaskStarted = 
            delegate { };
        public event Solbenex.SyncEngine.Synchronizer.TaskStartedHandler<IPlaylist> PodcastTaskStarted = 
            delegate { };

        #endregion

        /// <summary>
        /// Field initializers run before the constructor body, so this list already exists when the
        /// constructor fills it.
        /// </summary>
        readonly IList<IMedia> mediaList = new List<IMedia>();
    }
}
