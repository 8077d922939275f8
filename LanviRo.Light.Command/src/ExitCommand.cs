using System.Threading;
using System.Windows;
using LanviRo.Infrastructure;
using LanviRo.Model.Implementation;
using Solbenex.Components.Common;
using Solbenex.Repository;

namespace LanviRo.Light.Command
{
	/// <summary>
	/// Quits the Light program: the model and the worker threads are shut down, then the WPF
	/// application, whose exit handler releases the tray, the library watcher and the single
	/// instance lock. Light asks for no confirmation, so both values of forceExit quit at once.
	/// </summary>
	public class ExitCommand : CancelableCommandBase
	{
		private bool started;

		public bool ForceExit { get; private set; }

		public ExitCommand(bool forceExit)
		{
			ForceExit = forceExit;
		}

		protected override void ExecuteCommand()
		{
			// A second run, or a run after shutdown has begun, returns at once.
			if (started || CommonFunctions.AppShutdown)
			{
				return;
			}
			started = true;

			ErrorLog.Default.WriteMessage(string.Format("ExitCommand triggered on thread: {0} {1} ",
			                                            Thread.CurrentThread.ManagedThreadId,
			                                            Thread.CurrentThread.Name));
			using (new TimeLogger("Application Pre-Shutdown Work"))
			{
				Exit();
			}
			using (new TimeLogger("Application Shutdown"))
			{
				Application.Current.Shutdown();
			}
		}

		/// <summary>
		/// The model is disposed and the user model prepared before the shutdown flag is set; the
		/// user model shutdown comes last.
		/// </summary>
		private static void Exit()
		{
			DtModel.Instance.Dispose();
			ErrorLog.Default.WriteMessage("Done disposing DtModel.");

			DtModel.Instance.User.PrepareModelForShutdown();
			ErrorLog.Default.WriteMessage("Done preparing model shutdown.");
			CommonFunctions.AppShutdown = true;
			ShutdownSingletonThreads();
			DtModel.Instance.User.ShutdownModel();
			ErrorLog.Default.WriteMessage("UserModel shutdown done.");
		}

		/// <summary>
		/// Each dispose is wrapped separately so one failure does not stop the others.
		/// </summary>
		private static void ShutdownSingletonThreads()
		{
			CommonFunctions.Try(() => Thumbnailer.Instance.Dispose());
			ErrorLog.Default.WriteMessage("Done disposing Thumbnailer.");

			CommonFunctions.Try(() => Utilities.ShutdownTranscoder());
			ErrorLog.Default.WriteMessage("Transcoder shutdown done.");

			CommonFunctions.Try(() => AlbumArtworker.Instance.Dispose());
			ErrorLog.Default.WriteMessage("Done disposing AlbumArtworker.");
		}
	}
}
