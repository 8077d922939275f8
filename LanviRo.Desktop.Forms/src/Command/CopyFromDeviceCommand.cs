/*
 * Copies a chosen set of device media through the sync engine, planning a copy to the desktop and
 * then executing it. The constructor snapshots the media. ExecuteCommand wraps them in a source
 * set, builds a synchronizer for Device, and runs planning and execution while the device
 * repository's indexing is suspended, storing the outcome in EngineResult. Both phases report
 * through DeviceProgress, which raises Progress and is also where cancellation takes effect.
 */
using System;
using System.Collections.Generic;
using LanviRo.Infrastructure;
using LanviRo.Model.Implementation;
using LanviRo.Model.Interfaces;
using Solbenex.Components.Common;
using Solbenex.Repository;
using Solbenex.SyncEngine;
using static Solbenex.SyncEngine.Synchronizer;

namespace LanviRo.Desktop.Command
{
	internal class CopyFromDeviceCommand : CancelableCommandBase, IExecuteSyncCommand
	{
		/// <summary>
		/// Each event starts with an empty delegate, so raising it needs no null check even when
		/// nothing has subscribed.
		/// </summary>
		public event EventHandler<SyncProgressEventArgs> Progress = delegate { };
		public event EventHandler<SyncPhaseEventArgs> PhaseStarted = delegate { };
		public event EventHandler<ResolveConflictsEventArgs> ResolvePlaylistConflict = delegate { };
		public event TaskStartedHandler<IMedia> MediaTaskStarted = delegate { };
		public event TaskStartedHandler<IPlaylist> PlaylistTaskStarted = delegate { };
		public event TaskStartedHandler<IPlaylist> PodcastTaskStarted = delegate { };

		/// <summary>
		/// Filled once in the constructor, so later changes to the caller's sequence do not alter
		/// what is copied or counted.
		/// </summary>
		private readonly IList<IMedia> mediaList = new List<IMedia>();

		public CopyFromDeviceCommand(IDevice device, IEnumerable<IMedia> mediaToCopy)
		{
			Device = device;
			foreach ( IMedia m in mediaToCopy )
				mediaList.Add(m);
		}

		public IDevice Device { get; set; }
		public SyncResult EngineResult { get; private set; }

		/// <summary>
		/// Recounts the list on every read; TotalVideo and TotalImages do the same for their types.
		/// </summary>
		public int TotalAudio
		{
			get
			{
				int total = 0;
				foreach ( var m in mediaList)
					if ( m.Type == Solbenex.Components.Common.MediaType.Audio )
						total++;

				return total;
			}
		}

		public int TotalVideo
		{
			get
			{
				int total = 0;
				foreach ( var m in mediaList )
					if ( m.Type == Solbenex.Components.Common.MediaType.Video )
						total++;

				return total;
			}
		}

		public int TotalImages
		{
			get
			{
				int total = 0;
				foreach ( var m in mediaList )
					if ( m.Type == Solbenex.Components.Common.MediaType.Image )
						total++;

				return total;
			}
		}

		protected override void ExecuteCommand()
		{
			var sourceSet = new SyncSourceSet();
			sourceSet.Add(mediaList);

			Synchronizer engine = DtModel.Instance.CreateSynchronizer(Device, sourceSet);

			// Planning gets the 0 to .1 slice and execution the .1 to .9 slice of the same
			// DeviceProgress callback.
			ProgressDelegate refreshProgress = new SubProgress(DeviceProgress, 0, .1).OnProgress;
			ProgressDelegate executeProgress = new SubProgress(DeviceProgress, .1, .9).OnProgress;
			SyncPlan plan;
			using ( new SuspendRepositoryIndexing(Device.MediaRepository) )
			{
				plan= PlanSyncExecutor.PlanCopyToDesktop(engine, refreshProgress);
				EngineResult = engine.Execute(plan, executeProgress);
			}

		}

		private void DeviceProgress(double percentComplete)
		{
			// Throwing from the callback is how a cancel interrupts the engine mid-phase; the
			// using block still ends the indexing suspension, and EngineResult is left unassigned.
			if ( Status == ExecutionStatus.Canceled )
				throw new CancelException();

			// The fraction is scaled to a whole percent, e.g. 0.456 becomes 46.
			int progress = Convert.ToInt32(100 * percentComplete);
			Progress(this, new SyncProgressEventArgs(Device, progress));
		}
	}
}
