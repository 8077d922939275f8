/*
 * Drives the tray icon: Start adds three context menu entries, wires the tray and update-command
 * events, then shows the icon. A left click starts a timer set to the system double-click time; if
 * it fires before a double click arrives, the context menu opens. A left double click shows the
 * main window instead, and any double click stops the timer. An update check runs the command on a
 * thread-pool thread. Its Begin event disables and relabels the menu entry, and Completed or
 * Canceled restores it.
 */
using System;
using System.Windows.Forms;
using LanviRo.Desktop.Classes;
using LanviRo.Desktop.Command;
using LanviRo.Desktop.Interfaces;
using LanviRo.Desktop.Themes;
using LanviRo.Model.Interfaces;
using Solbenex.Components.Common;
using Ninject.Core;
using Properties = LanviRo.Desktop.Forms.Properties;

namespace LanviRo.Desktop.Controllers
{
	internal class SystrayController : DisposableBase
	{
		readonly IContainer container;
		readonly ISystrayView systrayView;
		readonly IMainFormView mainFormView;
		/// <summary>
		/// Separates single from double clicks; Dispose sets it to null after unhooking and
		/// disposing it.
		/// </summary>
		System.Windows.Forms.Timer doubleClickTimer = new Timer();
		ICheckForUpdateCommand checkForUpdateCommand;
		/// <summary>
		/// Set only when CheckForUpdate queues the command, so Completed can notify the user about
		/// checks started here and stay silent for others.
		/// </summary>
		bool checkInvoked;

		[Inject]
		public SystrayController(IContainer container,
			ISystrayView systrayView,
			IMainFormView mainFormView)
		{
			this.container = container;
			this.systrayView = systrayView;
			this.mainFormView = mainFormView;
		}

		public void Start()
		{
			// The command is resolved here rather than in the constructor, and RegisterEvents
			// subscribes to it, so it must be assigned before that call.
			checkForUpdateCommand = container.Get<ICheckForUpdateCommand>();
			systrayView.AddContextMenuIem(SystrayItem.Quit, Properties.Resources.Quit);
			systrayView.AddContextMenuIem(SystrayItem.CheckForUpdate, Properties.Resources.CheckForUpdate);
			var strings = ThemeManager.Instance;
			string openStr = strings.GetString("OpenLanviRo");
			systrayView.AddContextMenuIem(SystrayItem.OpenlanviRo, openStr);
			RegisterEvents();
			systrayView.Show();
		}

		private void RegisterEvents()
		{
			doubleClickTimer.Tick += OnSystrayView_DoubleClickTimerExpired;
			checkForUpdateCommand.Completed += checkForUpdateCommand_Completed;
			checkForUpdateCommand.Canceled += checkForUpdateCommand_Canceled;
			checkForUpdateCommand.Begin += checkForUpdateCommand_Begin;
			systrayView.Clicked += OnSystrayView_Clicked;
			systrayView.DoubleClicked += OnSystrayView_DoubleClicked;
			systrayView.ContextItemClicked += OnSystrayView_ContextItemClicked;
		}

		void OnSystrayView_DoubleClickTimerExpired(Object sender, EventArgs e)
		{
			doubleClickTimer.Stop();
			systrayView.ShowContextMenu();
		}

		void OnSystrayView_Clicked(Object sender, NotifyContextMenuEventArgs e)
		{
			// Double click timer		
			if (e.MouseButton == MouseButtons.Left)
			{
				// Stopping first restarts the countdown, so each left click waits a full
				// double-click interval before the menu can open.
				doubleClickTimer.Stop();
				doubleClickTimer.Interval = SystemInformation.DoubleClickTime;
				doubleClickTimer.Start();
			}
		}

		void OnSystrayView_DoubleClicked(Object sender, NotifyContextMenuEventArgs e)
		{
			if (e.MouseButton == MouseButtons.Left)
			{
				mainFormView.Show();
			}
			// Stopped for every button, so a pending single-click timer cannot open the menu after
			// a double click.
			doubleClickTimer.Stop();				
		}

		void OnSystrayView_ContextItemClicked(Object sender, NotifyContextMenuEventArgs e)
		{
			switch (e.Key)
			{
				case SystrayItem.Quit:
					ErrorLog.Default.WriteMessage("Exit called in system menu.");
					var exitCommand = new ExitCommand(false);
					exitCommand.Execute();
					// The exit command can end up canceled; the tray icon closes only when it was
					// not.
					if (exitCommand.Status != Infrastructure.ExecutionStatus.Canceled)
					{
						systrayView.Close();
					}
					break;
				case SystrayItem.CheckForUpdate:
					CheckForUpdate();
					break;
				case SystrayItem.OpenlanviRo:
					OpenLanviRo();
					break;
			}
		}

		private void OpenLanviRo()
		{
			mainFormView.Show();
		}

		public void CheckForUpdate()
		{
			// Skips queuing while a run is still Executing, so repeated menu clicks do not start
			// overlapping checks.
			if (checkForUpdateCommand == null || checkForUpdateCommand.Status != Infrastructure.ExecutionStatus.Executing)
			{
				checkInvoked = true;
				System.Threading.ThreadPool.QueueUserWorkItem(state => checkForUpdateCommand.Execute());
			}
		}

		private void RestoreUpdateMenuItem()
		{
			// Clearing the flag keeps later completions that were not started from this menu from
			// showing notifications.
			checkInvoked = false;
			var item = systrayView.GetContextMenuItem(SystrayItem.CheckForUpdate);
			if (item != null)
			{
				item.Enabled = true;
				item.Text = Properties.Resources.CheckForUpdates;
			}
		}

		private void checkForUpdateCommand_Begin(object sender, EventArgs e)
		{
			var item = systrayView.GetContextMenuItem(SystrayItem.CheckForUpdate);
			if (item != null)
			{
				item.Enabled = false;
				item.Text = Properties.Resources.UpgradeChecking;
			}
		}

		private void checkForUpdateCommand_Canceled(object sender, EventArgs e)
		{
			RestoreUpdateMenuItem();
		}

		private void checkForUpdateCommand_Completed(object sender, EventArgs e)
		{
			//if true, CheckForUpdateCommand was invoked from the systray menu event handler
			//this handles notification of the result
			if (checkInvoked)
			{
				if (checkForUpdateCommand.UpdateAvailable)
				{
					var controller = container.Get<UpdateInfoController>();
					controller.Start(checkForUpdateCommand.UpdateVersion, checkForUpdateCommand.ReleaseNotesURL, checkForUpdateCommand.UpgraderURL);
				}
				else
				{
					// NoResponseOrError picks between the "currently not available" text and the
					// plain "not available" caption, shown with a timeout argument of 2000.
					var msg = checkForUpdateCommand.NoResponseOrError ? Properties.Resources.UpgradeCurrentlyNotAvailable :Properties.Resources.UpgradeNotAvailableCaption;
					systrayView.ShowNotification(msg, SystrayItem.UpdateNotAvailable, 2000);
				}
			}

			// Runs whether or not a notification was shown, so the menu entry is re-enabled after
			// every completion.
			RestoreUpdateMenuItem();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (doubleClickTimer != null)
				{
					doubleClickTimer.Tick -= OnSystrayView_DoubleClickTimerExpired;
					doubleClickTimer.Dispose();
					doubleClickTimer = null;
				}


				// Unhooks the tray events so the view no longer calls into this controller after
				// disposal.
				systrayView.Clicked -= OnSystrayView_Clicked;
				systrayView.DoubleClicked -= OnSystrayView_DoubleClicked;
				systrayView.ContextItemClicked -= OnSystrayView_ContextItemClicked;

			}
		}
	}
}
