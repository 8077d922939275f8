/*
 * Runs the update prompt. Start shows the version and release notes and, unless an update is
 * already in progress, stores the current UTC time as LastNotice. "Later" closes the view.
 * "Install" downloads the upgrader to a randomly named temp .exe on a thread-pool thread. On
 * success it sets two thumbnail-cache app settings to "true", launches the downloaded file and
 * exits the application; failures put an error message in the view. Download events may arrive off
 * the UI thread, so every view change is sent through DTGlobals.Context.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using LanviRo.Desktop.Command;
using LanviRo.Desktop.Forms.Properties;
using LanviRo.Desktop.Interfaces;
using LanviRo.Model.Implementation.Properties;
using Settings = LanviRo.Model.Implementation.Properties.Settings;
using LanviRo.Model.Interfaces;
using Solbenex.Components.Common;
using Ninject.Core;
using System.Threading;
using System.Windows.Forms;
using DTInject = Solbenex.Components.Common.DTInject;
namespace LanviRo.Desktop.Controllers
{
	public class UpdateInfoController : DisposableBase, IController 
	{
		private readonly IUpdateInfoView updateInfoView;
		private readonly IContainer container;
		private bool eventsRegistered;
		private string destinationPath;
    /// <summary>
    /// Holds the current download between the install click and its Completed or Canceled event;
    /// both handlers clear it.
    /// </summary>
    private IDownloadFileCommand downloadUpgraderCommand;
    private string upgraderURL;

		[Inject]
		public UpdateInfoController(IContainer container, IUpdateInfoView updateInfoView)
		{
			this.container = container;
			this.updateInfoView = updateInfoView;
		}

    #region IController Members

    public void Start()
    {
      throw new NotSupportedException("Only use the overloaded Start() Method!");
    }

    public void Start(string updateVersion, string releaseNotesURL, string myupgraderURL)
    {
      // Handlers are attached before the view is shown so a click is never missed.
      RegisterEvents();
      upgraderURL = myupgraderURL;
      updateInfoView.UpdateVersion = updateVersion;
      updateInfoView.Show(releaseNotesURL);

      if (!updateInfoView.Updating)
      {
        // The "s" format writes the UTC time as a sortable ISO 8601 string without an offset.
        Settings.Default.LastNotice = DateTime.Now.ToUniversalTime().ToString("s");
        Settings.Default.Save();
      }
    }

    public void Stop()
    {
      UnregisterEvents();
    }
    #endregion

    public void RegisterEvents()
    {
			if (!eventsRegistered)
			{
				updateInfoView.LaterClicked += OnLaterClicked;
				updateInfoView.InstallUpdateClicked += OnInstallUpdateClicked;
				eventsRegistered = true;
			}
    }

		public void UnregisterEvents()
		{
			if (eventsRegistered)
			{
				updateInfoView.LaterClicked -= OnLaterClicked;
				updateInfoView.InstallUpdateClicked -= OnInstallUpdateClicked;
				eventsRegistered = false;
			}
		}

    private void OnInstallUpdateClicked(object sender, EventArgs e)
    {
      // GetRandomFileName already returns a name with a random extension, so appending ".exe"
      // gives a name of the form name.ext.exe. A leftover file with that name is deleted first.
      destinationPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".exe");
      if (File.Exists(destinationPath))
      {
        File.Delete(destinationPath);
      }

      // A fresh command is resolved from the container for every install click.
      downloadUpgraderCommand = container.Get<IDownloadFileCommand>();
      downloadUpgraderCommand.Uri = new Uri(upgraderURL);
      downloadUpgraderCommand.DestinationPath = destinationPath;
      downloadUpgraderCommand.Completed += downloadUpgraderCommand_Completed;
      downloadUpgraderCommand.Canceled += downloadUpgraderCommand_Canceled;

      // Downloading is set on the UI thread before the work is queued, so the view is already busy
      // when the download starts.
      updateInfoView.Downloading = true;
      // Execute runs on a pool thread to keep the UI responsive during the download.
      ThreadPool.QueueUserWorkItem(state => downloadUpgraderCommand.Execute());
    }

    /// <summary>
    /// On cancel, the handlers are detached, the command is dropped and the view leaves its
    /// downloading state.
    /// </summary>
    void downloadUpgraderCommand_Canceled(object sender, EventArgs e)
    {
      downloadUpgraderCommand.Completed -= downloadUpgraderCommand_Completed;
      downloadUpgraderCommand.Canceled -= downloadUpgraderCommand_Canceled;
      downloadUpgraderCommand = null;
      DTGlobals.Context.Send(state =>
      {
        updateInfoView.Downloading = false;
      }, null);
    }

    void downloadUpgraderCommand_Completed(object sender, EventArgs e)
    {
      // Detaching first ensures a command that raises more than once runs this logic only once.
      downloadUpgraderCommand.Completed -= downloadUpgraderCommand_Completed;
      downloadUpgraderCommand.Canceled -= downloadUpgraderCommand_Canceled;
      DTGlobals.Context.Send(state =>
      {
        updateInfoView.Downloading = false;
      }, null);

      // Work continues only when a sender is present; a null Exception on the command means the
      // download succeeded.
      if (sender != null)
      {
        string errorMessage = null;
        if (downloadUpgraderCommand.Exception == null)
        {
          try
          {

            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            // If either key is missing, the indexer returns null, and the resulting exception is
            // caught below and reported as a process failure, just like a failed launch.
            config.AppSettings.Settings["NewPLThumbnailsCache"].Value = "true";
            config.AppSettings.Settings["NewThumbnailsCache"].Value = "true";
            config.Save();
            Process.Start(downloadUpgraderCommand.DestinationPath);

            // The application exits only after the downloaded upgrader has started.
            Application.Exit();
          }
          catch (Exception)
          {
            errorMessage = Desktop.Forms.Properties.Resources.LanviRoUpdateProcessFailure;
          }
        }
        else
        {
          errorMessage = Desktop.Forms.Properties.Resources.LanviRoUpdateDownloadFailure;
        }

        if (errorMessage != null)
        {
          DTGlobals.Context.Send(state =>
          {
            updateInfoView.ErrorMessage = errorMessage;
          }, null);
        }
      }
      
      // The command is cleared on every completion path, successful or not.
      downloadUpgraderCommand = null;
    }

		private void OnLaterClicked(object sender, EventArgs e)
		{
			updateInfoView.Close();
		}

		/// <summary>
		/// Disposal detaches the view's Later and Install handlers.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				UnregisterEvents();
			}
		}
	}
}
