using System;
using System.Threading;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;
using System.Windows.Media;
using Forms = System.Windows.Forms;
using System.Globalization;
using System.Security.Permissions;
using System.Security.Policy;
using System.Linq;
using System.ComponentModel;
using LanviRo.Desktop.Command;

using LanviRo.Model.Implementation;
using LanviRo.Model.Interfaces;

using Solbenex.Components.Common;
using Ninject.Core;
using Solbenex.SyncEngine;

namespace LanviRo.Desktop
{
	#region DtApplication class

	/// <summary>
	/// Application entry: it creates the hidden close-message window, captures the UI context and
	/// routes every close through ExitCommand.
	/// </summary>
	public class DtApplication : System.Windows.Application
	{
		/// <summary>
		/// A hidden window that receives close messages which never reach the main window.
		/// </summary>
		HiddenWindow hiddenWindow;

		MediaPlayerController mediaPlayerController;
		MenuBarController menuBarController;

		static WaitCallback CheckSync;

		public DtApplication()
		{
			hiddenWindow = new HiddenWindow();
			using (System.Windows.Forms.Form dummy = new System.Windows.Forms.Form()) // dummy form forces creation of synchronization context
			{
				// Creating a Form installs the Windows Forms synchronization context on this
				// thread, so Current is non-null here.
				DTGlobals.Context = SynchronizationContext.Current;

				ErrorLog.Default.WriteMessage("Starting lanviRo Version " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version);
				ErrorLog.Default.EnableTracing = DtModel.Instance.UserPreferences.LogTracing;
			}
			DTGlobals.Application = this;
		}

		#region Private Methods

		protected override void OnStartup(StartupEventArgs e)
		{
			base.OnStartup(e);

			ErrorLog.Default.WriteMessage("Application received startup event");
			// The rendering tier is in the high word of Tier, so shifting by 16 gives 0, 1 or 2.
			ErrorLog.Default.WriteMessage(string.Format(CultureInfo.InvariantCulture,
				"WPF render capability: {0} (SSE2: {1})",
				RenderCapability.Tier >> 16,
				RenderCapability.IsShaderEffectSoftwareRenderingSupported));

			// Create the window

			this.MainWindow = new MainWindow();
			MainWindow.Closing += new System.ComponentModel.CancelEventHandler(MainWindow_Closing);

			mediaPlayerController = new MediaPlayerController((MainWindow)MainWindow);
			menuBarController = new MenuBarController(MainWindow, ((MainWindow)MainWindow).TopMenuView);

			// Only Shift alone counts; Shift combined with Ctrl or Alt does not enable debug mode.
			if (System.Windows.Forms.Control.ModifierKeys == System.Windows.Forms.Keys.Shift)
			{
				ErrorLog.Default.EnableTracing = true;
				Synchronizer.LogSyncPlan = true;
				menuBarController.ShowDebugMenu();
			}

			ErrorLog.Default.WriteMessage("Main window ready to show");
			// The window is built and the debug menu added before it is shown, so the first frame
			// already has its final menu.
			MainWindow.Show();

			// count startups
			LanviRo.Model.Implementation.Properties.Settings.Default.StartupCount++;
			LanviRo.Model.Implementation.Properties.Settings.Default.Save();

			// update the database in the background
			System.Threading.ThreadPool.QueueUserWorkItem(delegate
			{
				UpdateDatabaseCommand updDbCommand = new UpdateDatabaseCommand();
				updDbCommand.Execute();
			});
		}


		static void MainWindow_Closing(object sender, CancelEventArgs e)
		{
			// Unless shutdown is already under way, the close is cancelled and ExitCommand closes
			// all windows.
			if (!CommonFunctions.AppShutdown)
			{
				ErrorLog.Default.WriteMessage("Main Window is closing!");
				e.Cancel = true;
				// we may have more than one window open. execute our command to make sure we close it all
				var exitCommand = new ExitCommand(false);
				exitCommand.Execute();
			}
		}

		#endregion

		protected override void OnActivated(EventArgs e)
		{
			base.OnActivated(e);
			DtModel.Instance.MediaLibrary.AdobtITunesChanges();
		}

		/// <summary>
		/// Some shutdowns won't reach our main window. In this case, we need to close from 
		/// the window received Close event.
		/// </summary>
		[PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
		class HiddenWindow : NativeWindow
		{
			const int WM_CLOSE = 0x0010;

			public HiddenWindow()
			{
				// Zero size keeps the window invisible; its only job is to receive WM_CLOSE sent
				// to the process.
				CreateParams cp = new CreateParams();
				cp.Caption = "lanviRo Hidden Window";
				// normally we'd try to put the window off screen, but because this is a hidden (child) window, putting
				// it off-screen with the WS_CHILD style causes a minimize-restore all top level windows, which messes up our
				// sizing of other windows.
				cp.X = 2;
				cp.Y = 2;
				cp.Height = 0;
				cp.Width = 0;

				this.CreateHandle(cp);
			}

			protected override void WndProc(ref System.Windows.Forms.Message m)
			{
				if (m.Msg == WM_CLOSE)
				{
					try
					{
						ErrorLog.Default.WriteMessage("WM_CLOSE received!");
						ExitCommand exitCommand = new ExitCommand(true);
						exitCommand.Execute();
					}
					catch { }
				}
				// The message is still passed on to the default handling after ExitCommand runs.
				base.WndProc(ref m);
			}
		}
	}

	#endregion
}
