/*
 * Shuts the application down at most once, after an optional user confirmation. ExecuteCommand
 * guards against re-entry and asks for confirmation unless ForceExit is set. It then runs the
 * private Exit sequence, which disposes models, controllers and singleton workers and logs each
 * step. After that it tells the application to shut down. If the user declines, the command is
 * canceled instead.
 */
using System.Windows.Forms;
using System.Threading;
using Solbenex.Components.Common;
using Solbenex.Repository;
using LanviRo.Desktop.Classes;
using LanviRo.Desktop.Controllers;
using LanviRo.Desktop.Interfaces;
using LanviRo.Infrastructure;
using LanviRo.Model.Implementation;
using LanviRo.Model.Interfaces;

namespace LanviRo.Desktop.Command
{
	public class ExitCommand : CancelableCommandBase
	{
		/// <summary>
		/// Set before the confirmation prompt, so a repeated call on the same instance returns at
		/// once, even after the user declined.
		/// </summary>
		private bool started;

		public bool ForceExit { get; private set; }

		public ExitCommand(bool forceExit)
		{
			ForceExit = forceExit;
		}

		protected override void ExecuteCommand()
		{
			if (started || CommonFunctions.AppShutdown)
			{
				return;
			}
			started = true;

			ErrorLog.Default.WriteMessage(string.Format("ExitCommand triggered on thread: {0} {1} ",
			                                            System.Threading.Thread.CurrentThread.ManagedThreadId,
			                                            System.Threading.Thread.CurrentThread.Name));
			
			// Because of the short-circuit, the confirmation dialog is shown only when ForceExit
			// is false.
			if (ForceExit || CommonDesktopFunctions.ConfirmLogOff(Forms.Properties.Resources.ConfirmationDialogTitleQuit))
			{
				using (new TimeLogger("Application Pre-Shutdown Work"))
				{
					Exit();
				}
				using (new TimeLogger("Application Shutdown"))
				{
					DTGlobals.Application.Shutdown();
				}
			}
			else
			{
				Cancel();
			}
		}

		private static void Exit()
		{
			DtModel.Instance.Dispose();
			ErrorLog.Default.WriteMessage("Done disposing DtModel.");

			DTInject.Kernel.Get<IUserModel>().PrepareModelForShutdown();
			ErrorLog.Default.WriteMessage("Done preparing model shutdown.");
			// The shutdown flag is raised only after the user model has been prepared, and before
			// the UPnP controller and the worker singletons are torn down. From then on, any new
			// ExitCommand returns immediately.
			CommonFunctions.AppShutdown = true;
			DTInject.Kernel.Get<UPnPController>().Dispose();
			ErrorLog.Default.WriteMessage("Done disposing platinum.");
			ShutdownSignletonThreads();
			DTInject.Kernel.Get<IUserModel>().ShutdownModel();
			ErrorLog.Default.WriteMessage("UserModel shutdown done.");
			DTInject.Kernel.Get<ControllerManager>().StopAll();
			ErrorLog.Default.WriteMessage("Stopped all controllers.");
		}

		private static void ShutdownSignletonThreads()
		{
			// Each singleton is torn down inside its own CommonFunctions.Try call rather than in
			// one shared block.
			CommonFunctions.Try(() =>
			                    	{
			                    		Thumbnailer.Instance.Dispose();
			                    	});
			ErrorLog.Default.WriteMessage("Done disposing Thumbnailer.");

			CommonFunctions.Try(() =>
			                    	{
			                    		Utilities.ShutdownTranscoder();
			                    	});
			ErrorLog.Default.WriteMessage("Transcoder shutdown done.");

			CommonFunctions.Try(() =>
			                                  	{
			                                  		AlbumArtworker.Instance.Dispose();
			                                  	});
			ErrorLog.Default.WriteMessage("Done disposing AlbumArtworker.");
		}
	}
}
