/*
 * Runs one synchronization of a device against its sync source as a cancelable command, returning
 * at once when all sync settings are disabled. It saves the device's sync settings, counts source
 * media by type, logs, plans and executes the sync, then logs the result. Events raised by the
 * synchronizer are re-raised from this command, so listeners subscribe here rather than to the
 * engine. Cancellation is checked between steps and inside the progress callback. After execution,
 * imported or modified playlists are added to the device's audio or video settings, which are
 * saved again if anything changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanviRo.Infrastructure;
using LanviRo.Model.Interfaces;
using Solbenex.Components.Common;
using Solbenex.Repository;
using Solbenex.SyncEngine;
using static Solbenex.SyncEngine.Synchronizer;

namespace LanviRo.Model.Implementation
{
	public class ExecuteSyncCommand : CancelableCommandBase, IExecuteSyncCommand
	{
		/// <summary>
		/// Each event starts with an empty handler, so it can be raised without a null check even
		/// when nobody has subscribed.
		/// </summary>
		public event EventHandler<SyncProgressEventArgs> Progress = (sender, e) => { };
		public event EventHandler<SyncPhaseEventArgs> PhaseStarted = (sender, e) => { };
		public event TaskStartedHandler<IMedia> MediaTaskStarted = (task, element) => { };
		public event TaskStartedHandler<IPlaylist> PlaylistTaskStarted = (task, element) => { };
		public event TaskStartedHandler<IPlaylist> PodcastTaskStarted = (task, element) => { };
		public event EventHandler<ResolveConflictsEventArgs> ResolvePlaylistConflict = (sender, e) => { };

		public IDevice Device { get; set; }

		/// <summary>
		/// Null until the synchronizer has executed; Log uses this to choose between the starting
		/// line and the finished line.
		/// </summary>
		public SyncResult EngineResult { get; private set; }
		public int TotalAudio { get { return totalAudio; } }
		public int TotalVideo { get { return totalVideo; } }
		public int TotalImages { get { return totalImages; } }

		readonly ISyncSettings syncSettings;
		SyncSourceSet syncSource;
		int totalAudio = 0;
		int totalVideo = 0;
		int totalImages = 0;

		public ExecuteSyncCommand(IDevice device, ISyncSettings syncSettings)
		{
			Device = device;
			this.syncSettings = syncSettings;
		}

		protected override void ExecuteCommand()
		{
			if (syncSettings.AllDisabled)
			{
				return;
			}
			
			if (syncSettings == null)
			{
				throw new InvalidOperationException("syncSettings is null");
			}
			if (Device == null)
			{
				throw new InvalidOperationException("device is null");
			}

			syncSource = DtModel.Instance.CreateSyncSource(Device);
			// Settings are written to the device before counting and syncing start.
			SaveSyncSettings();
			
			Tally();
			Log();
			Sync();
			Log();
		}

		void Log()
		{
			string s = String.Format("*** SYNC: {0} with {1} ({2})",
				EngineResult == null ? "Starting sync" : "Done syncing",
				Device.Name, Device.Adapter.Guid);
			ErrorLog.Default.Trace(s, ErrorDomain.Sync);

			if (EngineResult == null)
				s = String.Format("*** SYNC: Sources: {0} audio, {1} images, {2} videos",
					totalAudio, totalImages, totalVideo);
			else
				s = String.Format("*** SYNC: Errors: {0}, Successes: {1}",
					SyncResultUtil.SyncResultErrorCount(EngineResult),
					SyncResultUtil.SyncResultSuccessCount(EngineResult));
			ErrorLog.Default.Trace(s, ErrorDomain.Sync);
		}

		void Tally()
		{
			if (Status == ExecutionStatus.Canceled)
				return;

			totalAudio = 0;
			totalImages = 0;
			totalVideo = 0;
			// Media of any type other than audio, image or video fall through the switch
			// uncounted.
			foreach (var media in syncSource.Media)
			{
				switch (media.Type)
				{
					case MediaType.Audio:
						totalAudio++;
						break;
					case MediaType.Image:
						totalImages++;
						break;
					case MediaType.Video:
						totalVideo++;
						break;
				}
			}
		}

		bool SaveSyncSettings()
		{
			if (Status == ExecutionStatus.Canceled)
				return false;

			var saveSyncSettingCommand = new SaveSyncSettingCommand(Device);
			saveSyncSettingCommand.Execute();
			return saveSyncSettingCommand.Status == ExecutionStatus.Completed;
		}

		private void Sync()
		{
			if (Status == ExecutionStatus.Canceled)
				return;

			ProgressDelegate synchronizerProgress =
				percentComplete =>
				{
					// Throwing here raises CancelException inside whichever synchronizer call
					// reported progress, so cancellation can act during planning or execution, not
					// only between steps.
					if (Status == ExecutionStatus.Canceled) {
						throw new CancelException();
					}					
					// Values above 1 are clamped, then scaled and rounded: 0.456 gives 46 and 1.2
					// gives 100.
					percentComplete = Math.Min(percentComplete, 1);
					Progress(this, new SyncProgressEventArgs(Device, Convert.ToInt32(percentComplete * 100)));
				};

			var synchronizer = DtModel.Instance.CreateSynchronizer(Device, syncSource);
			SyncPlan plan;

			// Planning and execution report through SubProgress wrappers given the ranges 0.0 to
			// 0.10 and 0.10 to 0.90 of the overall progress.
			ProgressDelegate onPlanProgress = new SubProgress(synchronizerProgress, 0.0, 0.10).OnProgress;
			ProgressDelegate onExecuteProgress = new SubProgress(synchronizerProgress, 0.10, 0.90).OnProgress;
			
			// Synchronizer events are forwarded to this command's own events through the handlers
			// at the end of the class.
			synchronizer.PhaseStarted += synchronizer_PhaseStarted;
			synchronizer.MediaTaskStarted += synchronizer_MediaTaskStarted;
			synchronizer.PlaylistTaskStarted += synchronizer_PlaylistTaskStarted;
			synchronizer.PodcastTaskStarted += synchronizer_PodcastTaskStarted;
			synchronizer.ResolvePlaylistConflict += synchronizer_ResolvePlaylistConflict;

			PhaseStarted(this, new SyncPhaseEventArgs(SyncPhase.Started));

			if (Status == ExecutionStatus.Canceled) {
				return;
			}

			// When any device import is on, planning uses PlanSyncAndBackup after waiting on the
			// repository's Join; otherwise planning runs inside a SuspendRepositoryIndexing scope.
			bool planBackups = 
				syncSettings.ImportDevicePictures ||
				syncSettings.ImportDeviceMusic ||
				syncSettings.ImportDeviceVideos;

			if (!planBackups) {
				using (new SuspendRepositoryIndexing(Device.MediaRepository)) {
					plan = PlanSyncExecutor.PlanSync(synchronizer, syncSettings, onPlanProgress);
				}
			} else {
				var repo2 = Device.MediaRepository as IIndexableRepository;
				if (repo2 != null) {
					// Analysis start and end are reported as an AnalysisPhase, which sets
					// Analyzing instead of a percentage.
					Progress(this, new SyncProgressEventArgs(Device, AnalysisPhase.Started));
					// Join is polled with 1000 until it returns true, with a cancel check between
					// tries, so a cancel during analysis leaves without planning or executing.
					while (!repo2.Join(1000)) {
						if (Status == ExecutionStatus.Canceled) {
							return;
						}
					}
					Progress(this, new SyncProgressEventArgs(Device, AnalysisPhase.JoinAnalysis));
				}
				plan = PlanSyncExecutor.PlanSyncAndBackup(synchronizer, syncSettings, onPlanProgress);
			}

			EngineResult = synchronizer.Execute(plan, onExecuteProgress);
			synchronizer.ClearPlaylistBackupStatus(EngineResult.ImportedPlaylistIds);
			UpdateSyncSettings();
		}

		void UpdateSyncSettings() {
			bool settingsChanged = false;
			var audioSettings = Device.SyncSettings.AudioSetting;
			var videoSettings = Device.SyncSettings.VideoSetting;

			// Union removes duplicates, so a playlist that was both imported and modified is
			// handled once.
			IEnumerable<String> ids = EngineResult.ImportedPlaylistIds.Union(EngineResult.ModifiedPlaylistIds);
			foreach (var id in ids) {
				IPlaylist list = DtModel.Instance.MediaLibrary.GetPlaylist(id);
				if (list != null) {
					// The audio and video checks are independent, so a playlist passing both goes
					// into both settings.
					if (MediaUtil.IsPlaylistOfType(list, MediaType.Audio)) {
						// Any AddPlaylist that returns true marks the settings to be saved
						// again.
						settingsChanged |= audioSettings.AddPlaylist(id);
					}
					if (MediaUtil.IsPlaylistOfType(list, MediaType.Video)) {
						settingsChanged |= videoSettings.AddPlaylist(id);
					}
				}
			}
			// Saving again is skipped when no AddPlaylist call returned true.
			if (settingsChanged) {
				SaveSyncSettings();
			}
		}

		void synchronizer_ResolvePlaylistConflict(object sender, ResolveConflictsEventArgs e) {
			ResolvePlaylistConflict(sender, e);
		}

		void synchronizer_PodcastTaskStarted(SyncTask task, IPlaylist element) {
			PodcastTaskStarted(task, element);
		}

		void synchronizer_PlaylistTaskStarted(SyncTask task, IPlaylist element) {
			PlaylistTaskStarted(task, element);
		}

		void synchronizer_MediaTaskStarted(SyncTask task, IMedia element) {
			MediaTaskStarted(task, element);
		}

		void synchronizer_PhaseStarted(object sender, SyncPhaseEventArgs e) {
			PhaseStarted(sender, e);
		}
	}

}
