/*
 * Decides when to show a one-time prompt asking the user to follow on Twitter, and runs that
 * dialog. The prompt has two triggers. One is the update check finishing with no update notice
 * shown and at least 15 startups. The other is an error-free sync with at least 5 startups,
 * followed by a five-second delay and a post back through DTGlobals.Context. Start sets the
 * TwitterFollowRequested setting before showing the dialog, so both triggers find the flag set
 * afterwards and stop.
 */
using LanviRo.Desktop.Command;
using LanviRo.Desktop.Interfaces;
using LanviRo.Model.Implementation.Properties;
using LanviRo.Model.Implementation;
using System.Threading;
using LanviRo.Model.Interfaces;
using LanviRo.Desktop.Controls.WPF;
using System.Windows;
using LanviRo.Desktop.Forms.Properties;
using Solbenex.Components.Common;
using System;
using LanviRo.Desktop.Classes;
using Resources = LanviRo.Desktop.Forms.Properties.Resources;
using Settings = LanviRo.Model.Implementation.Properties.Settings;

namespace LanviRo.Desktop
{
	class FollowUsController : IController
	{
		/// <summary>
		/// Created only by Start; the button handlers rely on Start having run first.
		/// </summary>
		private FollowUsDialog dialog;
		private readonly Window ownerWindow;

		public FollowUsController(Window ownerWindow)
		{
			this.ownerWindow = ownerWindow;
			var updateCheckCommand = DTInject.Kernel.Get<UpdateCheckCommand>();
			updateCheckCommand.CheckForUpdateComplete += OnCheckForUpdateComplete;

			var syncExecutor = DTInject.Kernel.Get<SyncExecutor>();
			syncExecutor.SyncCompleted += OnSyncCompleted;
		}

		void OnNoClicked(object sender, EventArgs e)
		{
			dialog.Close();
		}

		void OnFollowClicked(object sender, EventArgs e)
		{
			// The buttons stay disabled while the browser opens on a pool thread, and are enabled
			// again only if opening it fails.
			dialog.EnableButtons(false);
			dialog.UpdateStatus(false, Resources.FollowUsOpeningBrowser, null);

			ThreadPool.QueueUserWorkItem(state =>
			                             	{
			                             		if (!CommonFunctions.OpenBrowser(Resources.FollowUsTwitterUrl))
			                             		{
			                             			dialog.UpdateStatus(true, Resources.FollowUsTryAgain,
			                             			                    string.Format(System.Globalization.CultureInfo.CurrentUICulture,
			                             			                                  Resources.FollowUsTryAgainDescription,
			                             			                                  "\n" + Resources.FollowUsTwitterUrl));
			                             			dialog.EnableButtons(true);
			                             			return;
			                             		}

			                             		// Keeps the opening-browser status on screen for
			                             		// half a second before the dialog closes.
			                             		Thread.Sleep(500);
			                             		dialog.BeginClose();
			                             	});
		}

		private void OnCheckForUpdateComplete(object sender, UpdateCheckCompletedEventArgs e)
		{
			((UpdateCheckCommand) sender).CheckForUpdateComplete -= OnCheckForUpdateComplete;

			if (!e.UpdateNoticePresented &&
				!Settings.Default.TwitterFollowRequested &&
				Settings.Default.StartupCount >= 15)
				Start();
		}

		private void OnSyncCompleted(object sender, SyncResultEventArgs e)
		{
			// Any sync error skips the prompt for this sync; a later error-free sync can still
			// trigger it.
			if (SyncResultUtil.SyncResultErrorCount(e.EngineResult) > 0)
				return;

			// Give the transfers time to settle, then show the message
			if (!Settings.Default.TwitterFollowRequested &&
				Settings.Default.StartupCount >= 5)
			{
				ThreadPool.QueueUserWorkItem(state1 =>
				                             	{
				                             		Thread.Sleep(5000);
				                             		DTGlobals.Context.Post(state2 =>
				                             		                       	{
				                             		                       		// Checked again after the delay because the
				                             		                       		// update-check trigger or an earlier sync may have
				                             		                       		// shown the prompt in the meantime.
				                             		                       		if (!Settings.Default.TwitterFollowRequested)
				                             		                       			Start();
				                             		                       	},
				                             		                       null);
				                             	});
			}
		}

		public void Start()
		{
			dialog = new FollowUsDialog();
			dialog.Owner = ownerWindow;
			dialog.FollowClicked += OnFollowClicked;
			dialog.NoClicked += OnNoClicked;

			// Saved before the dialog is shown, so the prompt counts as asked even if the user
			// closes it without choosing.
			Settings.Default.TwitterFollowRequested = true;
			Settings.Default.Save();

			dialog.ShowDialog();
		}

		public void Stop()
		{
		}
	}
}
