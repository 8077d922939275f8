/*
 * Runs sync planning on a Synchronizer and recovers from unexpected failures. Each public method
 * wraps one planning call in a lambda and passes it to ExecuteSyncPlanning. That method runs the
 * lambda once. On any error other than cancellation, it logs the error, resets the synchronizer
 * and runs the same lambda a second time.
 */
using Solbenex.Components.Common;
using Solbenex.Repository;
using Solbenex.SyncEngine;
using LanviRo.Model.Interfaces;
using WinForms = System.Windows.Forms;
using System;

namespace LanviRo.Model.Implementation {
	public static class PlanSyncExecutor {
		public static SyncPlan PlanSync(Synchronizer synchronizer, ISyncSettings syncSettings, ProgressDelegate progress) {
			return ExecuteSyncPlanning(synchronizer, () => synchronizer.PlanSync(false, progress));
		}
		
		public static SyncPlan PlanSyncAndBackup(Synchronizer synchronizer, ISyncSettings syncSettings, ProgressDelegate progress) {
			return ExecuteSyncPlanning(synchronizer, () => 
				synchronizer.PlanSyncAndBackup(progress, syncSettings.ImportDeviceMusic, 
				syncSettings.ImportDevicePictures, syncSettings.ImportDeviceVideos, true));
		}
		
		public static SyncPlan PlanCopyToDevice(Synchronizer synchronizer, ProgressDelegate progress) {
			return ExecuteSyncPlanning(synchronizer, () => synchronizer.PlanCopyToDevice(progress));
		}
		
		public static SyncPlan PlanCopyToDesktop(Synchronizer synchronizer, ProgressDelegate progress) {
			return ExecuteSyncPlanning(synchronizer, () => synchronizer.PlanCopyToDesktop(progress));
		}
		
		/// <summary>
		/// A CancelException is rethrown untouched, so cancelling never resets the synchronizer. An
		/// exception from the second plan() call is not caught here and reaches the caller.
		/// </summary>
		private static SyncPlan ExecuteSyncPlanning(Synchronizer synchronizer, Func<SyncPlan> plan) {
			try {
				return plan();
			} catch (CancelException) {
				throw;
			} catch (Exception exception) {
				ErrorLog.Default.WriteError(exception, "Unexpected error during sync planning. Will reset sync database...");
				synchronizer.Reset();
				return plan();
			}
		}
	}
}
