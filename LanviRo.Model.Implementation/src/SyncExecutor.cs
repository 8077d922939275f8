/*
 * Runs device synchronization commands one at a time on a thread-pool thread and keeps any others
 * waiting in a list. Sync builds a command from the device's settings and passes it to
 * QueueSyncCommand. That method subscribes the executor to the command's events, then either
 * starts the command or announces that it is waiting. When the running command completes, is
 * canceled or fails, the executor raises its own event, then under threadLock clears the current
 * command and starts the next one. The queue, the current command and its device are read and
 * changed under threadLock.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using LanviRo.Model.Implementation;
using LanviRo.Model.Interfaces;
using Ninject.Core.Parameters;
using LanviRo.Infrastructure;
using System.Runtime.CompilerServices;
using Solbenex.Components.Common;
using Solbenex.SyncEngine;
using Solbenex.Repository;
using SyncTask = Solbenex.SyncEngine.Synchronizer.SyncTask;

namespace LanviRo.Model.Implementation
{
	public class SyncExecutor
	{
		/// <summary>
		/// Created eagerly by the static initializer, so every caller of Instance shares one queue
		/// and one running command.
		/// </summary>
		private static readonly SyncExecutor instance = new SyncExecutor();

		/// <summary>
		/// The executor shared by every device view model of the Light program.
		/// </summary>
		public static SyncExecutor Instance
		{
			get { return instance; }
		}

		/// <summary>
		/// Waiting commands. ExecuteSync takes from the end, so the newest runs next: with C
		/// running and A then B queued, B runs after C and A runs last.
		/// </summary>
		private readonly List<IExecuteSyncCommand> syncCommands = new List<IExecuteSyncCommand>();
		private readonly object threadLock = new object();
		IDevice syncDevice;
		IExecuteSyncCommand executeSyncCommand;
		Thread syncThread;

		private int syncProgress; // percent 0 to 100

		#region Events

		/// <summary>
		/// Each event starts with an empty delegate so it can be raised without a null check, and
		/// the attribute serializes subscribing and unsubscribing.
		/// </summary>
		[method: MethodImpl( MethodImplOptions.Synchronized )]
		public event EventHandler<SyncResultEventArgs> SyncCompleted = delegate { };
		[method: MethodImpl( MethodImplOptions.Synchronized )]
		public event EventHandler<DeviceEventArgs> SyncCanceled = delegate { };
		[method: MethodImpl( MethodImplOptions.Synchronized )]
		public event EventHandler<SyncErrorEventArgs> SyncError = delegate { };
		[method: MethodImpl( MethodImplOptions.Synchronized )]
		public event EventHandler<SyncProgressEventArgs> SyncProgress = delegate { };
		[method: MethodImpl( MethodImplOptions.Synchronized )]
		public event EventHandler<DeviceEventArgs> SyncWaiting = delegate { };
		[method: MethodImpl( MethodImplOptions.Synchronized )]
		public event EventHandler<DeviceEventArgs> SyncStart = delegate { };
		[method: MethodImpl( MethodImplOptions.Synchronized )]
		public event EventHandler<Solbenex.SyncEngine.Synchronizer.SyncPhaseEventArgs> PhaseStarted = delegate { };
		[method: MethodImpl( MethodImplOptions.Synchronized )]
		public event EventHandler<Solbenex.SyncEngine.Synchronizer.ResolveConflictsEventArgs> ResolvePlaylistConflict = delegate { };
		[method: MethodImpl( MethodImplOptions.Synchronized )]
		public event Solbenex.SyncEngine.Synchronizer.TaskStartedHandler<IMedia> MediaTaskStarted = delegate { };
		[method: MethodImpl( MethodImplOptions.Synchronized )]
		public event Solbenex.SyncEngine.Synchronizer.TaskStartedHandler<IPlaylist> PlaylistTaskStarted = delegate { };
		[method: MethodImpl( MethodImplOptions.Synchronized )]
		public event Solbenex.SyncEngine.Synchronizer.TaskStartedHandler<IPlaylist> PodcastTaskStarted = delegate { };
		#endregion

		#region properties
		/// <summary>
		/// This is true only while the current command's status is Initialized or Executing. A
		/// finished command that has not been reset yet counts as not running.
		/// </summary>
		public bool Running
		{
			get
			{
				lock ( threadLock )
				{
					return executeSyncCommand != null && (executeSyncCommand.Status == ExecutionStatus.Initialized || executeSyncCommand.Status == ExecutionStatus.Executing);
				}
			}
		}
		#endregion

		#region public methods

		public bool IsRunning( IDevice aDevice )
		{
			// threadLock is a Monitor lock and is re-entrant, so Running and the other nested
			// calls can lock it again on the same thread without blocking.
			lock ( threadLock )
			{
				return Running && syncDevice != null && syncDevice.Id.Equals( aDevice.Id );
			}
		}

		public bool IsWaiting( IDevice aDevice )
		{
			lock ( threadLock )
			{
				return DeviceSyncPending( aDevice );
			}
		}

		public bool IsSyncing( IDevice aDevice )
		{
			lock ( threadLock )
			{
				return IsRunning( aDevice ) || IsWaiting( aDevice );
			}
		}

		public int GetDeviceSyncProgress( IDevice device )
		{
			lock ( threadLock )
			{
				// Only the device now syncing reports progress; a queued or idle device reads 0.
				return IsRunning( device ) ? syncProgress : 0;
			}
		}

		public void Sync( IDevice deviceToSync )
		{
			lock ( threadLock )
			{
				// A second request for a device that is already running or queued is ignored.
				if ( IsRunning( deviceToSync ) || DeviceSyncPending( deviceToSync ) )
					return;

				// With no settings or everything disabled, no command is created, and SyncCanceled
				// is raised on its own thread with a null sender.
				if ( deviceToSync.SyncSettings == null || deviceToSync.SyncSettings.AllDisabled )
				{
					new Thread( () => SyncCanceled( null, new DeviceEventArgs( deviceToSync ) ) ) { IsBackground = true, Name = "SyncExecutor.SyncCanceled event" }.Start();
					return;
				}
				// The command is resolved from the injection kernel, with the device and its
				// settings passed as named constructor arguments.
				IExecuteSyncCommand syncCommand =
					DTInject.Kernel.Get<IExecuteSyncCommand>(
						With.Parameters.ConstructorArgument( "device", deviceToSync ).ConstructorArgument( "syncSettings", deviceToSync.SyncSettings ) );
				QueueSyncCommand( syncCommand );
			}
		}

		public void QueueSyncCommand( IExecuteSyncCommand syncCommand )
		{
			lock ( threadLock )
			{
				syncCommand.Completed += OnSyncCompleted;
				syncCommand.Canceled += OnSyncCanceled;
				syncCommand.CommandError += OnSyncError;
				syncCommand.Progress += syncCommand_Progress;
				syncCommand.PhaseStarted += syncCommand_PhaseStarted;
				syncCommand.ResolvePlaylistConflict += syncCommand_ResolvePlaylistConflict;
				syncCommand.MediaTaskStarted += syncCommand_MediaTaskStarted;
				syncCommand.PlaylistTaskStarted += syncCommand_PlaylistTaskStarted;
				syncCommand.PodcastTaskStarted += syncCommand_PodcastTaskStarted;

				syncCommands.Add( syncCommand );

				// SyncWaiting is raised on a separate background thread, so subscribers do not run
				// while threadLock is held.
				if ( Running )
				{
					new Thread( () => SyncWaiting( this, new DeviceEventArgs( syncCommand.Device ) ) ) { IsBackground = true, Name = "SyncExecutor.SyncWaiting event" }.Start();
				}
				else
				{
					ExecuteSync();
				}
			}
		}

		/// <summary>
		/// These forwarders re-raise a command's task and phase events from the executor, on
		/// whichever thread the command raises them.
		/// </summary>
		void syncCommand_PodcastTaskStarted( SyncTask task, IPlaylist element )
		{
			PodcastTaskStarted( task, element );
		}
		void syncCommand_PlaylistTaskStarted( SyncTask task, IPlaylist element )
		{
			PlaylistTaskStarted( task, element );
		}
		void syncCommand_MediaTaskStarted( SyncTask task, IMedia element )
		{
			MediaTaskStarted( task, element );
		}


		void syncCommand_ResolvePlaylistConflict( object sender, Solbenex.SyncEngine.Synchronizer.ResolveConflictsEventArgs e )
		{
			ResolvePlaylistConflict( sender, e );
		}

		void syncCommand_PhaseStarted( object sender, Solbenex.SyncEngine.Synchronizer.SyncPhaseEventArgs e )
		{
			PhaseStarted( sender, e );
		}

		public void RemoveDevice( IDevice deviceToRemove )
		{
			lock ( threadLock )
			{
				if ( deviceToRemove == null ) return;
				if ( IsRunning( deviceToRemove ) )
				{
					// Only cancellation is requested here; the current command is cleared and the
					// next one started only from the completion, cancel or error handlers.
					executeSyncCommand.Cancel();
					if ( syncThread != null )
					{
						syncThread = null;
					}
					return;
				}

				// device is in the queue to be synced
				RemoveDeviceFromQueue( deviceToRemove );
			}
		}

		/// <summary>
		/// Same path as RemoveDevice, but without the null check on the device.
		/// </summary>
		public void CancelSync( IDevice deviceToCancel )
		{
			lock ( threadLock )
			{
				if ( IsRunning( deviceToCancel ) )
				{
					executeSyncCommand.Cancel();
					if ( syncThread != null )
					{
						syncThread = null;
					}
				}
				else
					RemoveDeviceFromQueue( deviceToCancel );
			}
		}
		#endregion

		private void ExecuteSync()
		{
			// Callers hold threadLock. Running is false when there is no current command or when
			// it is no longer Initialized or Executing.
			if ( !Running && syncCommands.Count > 0 )
			{
				// remove the last sync command in the list
				executeSyncCommand = syncCommands[syncCommands.Count - 1];
				syncCommands.RemoveAt( syncCommands.Count - 1 );

				// identify which the device being synced
				syncDevice = executeSyncCommand.Device;

				new Thread( () => SyncStart( this, new DeviceEventArgs( syncDevice ) ) ) { IsBackground = true, Name = "SyncExecutor.SyncStart event" }.Start();

				syncThread = null;

				ThreadPool.QueueUserWorkItem(
					state =>
					{
						// A thread's name can be set only once, so a pool thread that already has
						// a name keeps it.
						if ( Thread.CurrentThread.Name == null )
						{
							Thread.CurrentThread.Name = "Sync Executor";
						}

						syncThread = Thread.CurrentThread;
						// Execute runs on the pool thread; the command reports its result through
						// the events subscribed in QueueSyncCommand.
						executeSyncCommand.Execute();
					} );
			}
		}

		private void syncCommand_Progress( object sender, SyncProgressEventArgs e )
		{
			// Percentages from the analyzing phase are forwarded but not stored, so
			// GetDeviceSyncProgress keeps the last value from the copying phase.
			if ( !e.Analyzing )
			{
				syncProgress = e.PercentageComplete;
			}

			SyncProgress( this, e );
		}

		private void OnSyncCompleted( object sender, EventArgs e )
		{
			IExecuteSyncCommand command = (IExecuteSyncCommand)sender;
			bool forceScanForDevice = false;

			// If the command is a copy to device command then force a scan
			// for the device to make sure that disk size is updated since a
			// copy to device might be initiated by something other than
			// the media library manager.
			if ( command is CopyToDeviceCommand )
				forceScanForDevice = true;


			try
			{
				// The second argument is true for any status other than Completed. An exception
				// thrown by a subscriber is logged, so the queue still moves on.
				SyncCompleted( sender,
					new SyncResultEventArgs( 
						command.Device, 
						command.Status != ExecutionStatus.Completed, 
						forceScanForDevice,
						command.TotalAudio,
						command.TotalVideo,
						command.TotalImages,
					    command.EngineResult
						) );
			}
			catch ( Exception ex )
			{
				ErrorLog.Default.WriteError(ex, "");
			}

			lock ( threadLock )
			{
				// Only a notification from the current command clears state and starts the next
				// one. A notification from any other command leaves the running sync alone.
				if ( executeSyncCommand == command )
				{
					ResetSyncData();
					ExecuteSync();
				}
			}
		}

		private void OnSyncCanceled( object sender, EventArgs e )
		{
			// A null message means only SyncCanceled is raised; an error raises SyncError and then
			// SyncCanceled.
			SyncCancelOrError( (IExecuteSyncCommand)sender, null );
		}

		private void OnSyncError( object sender, ExceptionEventArgs e )
		{
			SyncCancelOrError( (IExecuteSyncCommand)sender, e.Exception.Message );
		}

		private void SyncCancelOrError( IExecuteSyncCommand command, string errorMessage )
		{
			try
			{
				if ( errorMessage != null )
				{
					SyncError( this, new SyncErrorEventArgs( command.Device, errorMessage ) );
				}

				SyncCanceled( this, new DeviceEventArgs( command.Device ) );
			}
			catch( Exception ex )
			{
				ErrorLog.Default.WriteError(ex, "");
			}

			lock ( threadLock )
			{
				if ( executeSyncCommand == command )
				{
					ResetSyncData();
					ExecuteSync();
				}
			}
		}

		/// <summary>
		/// Called only under threadLock, right before ExecuteSync, so the next command starts from
		/// zero progress.
		/// </summary>
		private void ResetSyncData()
		{
			syncDevice = null;
			executeSyncCommand = null;
			syncProgress = 0;
		}

		/// <summary>
		/// Callers hold threadLock. Only the first queued command for the device is removed, and
		/// SyncCanceled for it is raised on a pool thread.
		/// </summary>
		private void RemoveDeviceFromQueue( IDevice deviceToRemove )
		{
			for ( int commandIndex = 0; commandIndex < syncCommands.Count; commandIndex++ )
			{
				if ( syncCommands[commandIndex].Device.Id.Equals( deviceToRemove.Id ) )
				{
					syncCommands.RemoveAt( commandIndex );
					ThreadPool.QueueUserWorkItem( observer => SyncCanceled( this, new DeviceEventArgs( deviceToRemove ) ) );
					break;
				}
			}
		}

		/// <summary>
		/// Devices are matched by Id, not by reference, so a new IDevice object for the same device
		/// still counts as pending.
		/// </summary>
		private bool DeviceSyncPending( IDevice aDevice )
		{
			foreach ( var syncCommand in syncCommands )
			{
				if ( syncCommand.Device.Id.Equals( aDevice.Id ) )
					return true;
			}

			return false;
		}

		/// <summary>
		/// Replaces the device object on the first queued command with the same Id. A running
		/// command keeps the device it started with.
		/// </summary>
		public void UpdateDevice(IDevice deviceToUpdate)
		{
			lock (threadLock)
			{
				if (deviceToUpdate == null || IsRunning(deviceToUpdate))
				{
					return;
				}

				for (int commandIndex = 0; commandIndex < syncCommands.Count; commandIndex++)
				{
					if (syncCommands[commandIndex].Device.Id.Equals(deviceToUpdate.Id))
					{
						syncCommands[commandIndex].Device = deviceToUpdate;
						break;
					}
				}
			}
		}
	}
}
