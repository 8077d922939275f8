/*
 * Turns a SyncExecutor's completion and error events into taskbar notifications, unless the user
 * preference hides sync alerts. Start and Stop attach and detach the two handlers at most once
 * each, tracked by eventRegistered, and Dispose goes through Stop. Every notifier created is held
 * in notifiers until it raises NotificationDone. At that point it is unhooked and released, so its
 * bubble stays referenced for as long as it is on screen.
 */
using System.Collections;
using LanviRo.Desktop.Classes;
using LanviRo.Desktop.Forms.Properties;
using LanviRo.Desktop.Interfaces;
using LanviRo.Model.Implementation;
using LanviRo.Model.Interfaces;
using DTModel = LanviRo.Model.Implementation.DtModel;

using Solbenex.Components.Common;
using Ninject.Core;
using DTInject = Solbenex.Components.Common.DTInject;
namespace LanviRo.Desktop.Controllers
{
	public class SyncExecutorObserver : DisposableBase, IController
	{
		private bool eventRegistered;
		private readonly IUserPreferencesModel userPrefs;
		private readonly SyncExecutor syncExecutor;
		/// <summary>
		/// Holds each SyncNotifierController while its bubble is showing; entries are removed in
		/// notifyController_NotificationDone.
		/// </summary>
		private ArrayList notifiers = new ArrayList();

		[Inject]
		public SyncExecutorObserver(SyncExecutor executor)
		{
			// HideSyncAlerts is read when each event arrives, so a change to the preference
			// applies to the next sync.
			userPrefs = DtModel.Instance.UserPreferences;
			syncExecutor = executor;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				Stop();
				notifiers = null;
			}
		}

		private void RegisterEvents()
		{
			syncExecutor.SyncCompleted += syncExecutor_SyncCompleted;
			syncExecutor.SyncError += syncExecutor_SyncError;
		}

		private void UnregisterEvents()
		{
			syncExecutor.SyncCompleted -= syncExecutor_SyncCompleted;
			syncExecutor.SyncError -= syncExecutor_SyncError;
		}

		#region Implementation of IController

		public void Start()
		{
			// The flag prevents a second Start from subscribing the handlers twice and producing
			// duplicate bubbles.
			if (!eventRegistered)
			{
				RegisterEvents();
				eventRegistered = true;
			}
		}

		public void Stop()
		{
			if (eventRegistered)
			{
				UnregisterEvents();
				eventRegistered = false;
			}
		}
		#endregion

		private void syncExecutor_SyncCompleted(object sender, SyncResultEventArgs e)
		{
			if (!userPrefs.HideSyncAlerts)
			{
				SyncNotifierController notifyController = new SyncNotifierController();
				notifyController.NotificationDone += notifyController_NotificationDone;
        // The number of errors counted in the engine result is what the bubble reports as skipped
        // files.
        notifyController.ShowSyncCompleted(e.Device, SyncResultUtil.SyncResultErrorCount(e.EngineResult));
        notifiers.Add(notifyController);
			}

		}

		private void syncExecutor_SyncError(object sender, SyncErrorEventArgs e)
		{
			if (!userPrefs.HideSyncAlerts)
			{
				SyncNotifierController notifyController = new SyncNotifierController();
				notifyController.NotificationDone += notifyController_NotificationDone;
				notifyController.ShowSyncError(e.Device);
				notifiers.Add(notifyController);
			}
		}

		private void notifyController_NotificationDone(object sender, System.EventArgs e)
		{
			// The sender is the notifier controller itself, because TaskbarNotifierController
			// raises NotificationDone with this as sender.
			SyncNotifierController controller = (SyncNotifierController) sender;
			controller.NotificationDone -= notifyController_NotificationDone;
			notifiers.Remove(controller);
		}

	}
}
