/*
 * Runs the UPnP media server in step with the user's sharing preference and the media library's
 * loading state. Start launches the server only when sharing is on and the library has reached
 * Done; otherwise it waits on LoadingStateChange and that handler calls Start again. Saved
 * preferences that touch sharing or the friendly name restart or stop the server. One lock
 * serializes Start and Stop, and IsStarted records whether the server is running.
 */
using System;
using Solbenex.Components.Common;
using LanviRo.Model.Interfaces;
using LanviRo.Model.Implementation;
using Solbenex.Repository;
using LanviRo.UPnP;

namespace LanviRo.Desktop.Controllers
{
	public class UPnPController : DisposableBase
	{
		private UPnPServer server;
		private IPersistentMediaLibraryModel libraryModel;
		private IUserPreferencesModel userPrefs;
	    /// <summary>
	    /// Guards Start and Stop so each check of IsStarted and the matching server start or stop
	    /// happen together.
	    /// </summary>
	    private readonly object lockObject = new object();
        public bool IsStarted { get; private set; }

		[Ninject.Core.Inject]
		public UPnPController()
		{
			this.libraryModel = DtModel.Instance.MediaLibrary;
			this.userPrefs = DtModel.Instance.UserPreferences;
			userPrefs.PreferencesSaved += OnPreferencesSaved;
		}

		public void Start()
		{
		    lock (lockObject)
		    {
                // Returns early when the server is already running or sharing is off, so repeated
                // calls do not restart it.
                if (IsStarted || !userPrefs.ShareOverUpnp)
                {
                    return;
                }

                // Subscribe before checking the state, so a change to Done between the check and
                // the subscription still reaches OnLoadingStateChange, which calls Start again.
                server = UPnPServer.Instance;
                libraryModel.LoadingStateChange += OnLoadingStateChange;
                if (libraryModel.LoadingState == LoadingState.Done)
                {
                    // The library is already loaded, so the handler is no longer needed; leaving
                    // it attached would call Start again on a later Done event.
                    libraryModel.LoadingStateChange -= OnLoadingStateChange;
                    server.Start(userPrefs.FriendlyUpnpName);
                    IsStarted = true;
                }
		    }
		}

		public void Stop()
		{
		    lock (lockObject)
		    {
                if (!IsStarted)
                {
                    return;
                }

                server.Stop();
                IsStarted = false;
		    }
		}

		private void OnLoadingStateChange(object sender, LoadingStateEventArgs e)
		{
			// Only Done triggers a start, after the handler is detached; the other known states
			// are ignored and any other value throws.
			switch (e.LoadingState)
			{
				case LoadingState.Done:
					libraryModel.LoadingStateChange -= OnLoadingStateChange;
					Start();
					break;
				case LoadingState.Init:
				case LoadingState.Loading:
				case LoadingState.LoadingDone:
				case LoadingState.ScanningLibraries:
				case LoadingState.ImportingFileSystem:
					break;
				default:
					throw new ArgumentOutOfRangeException("e");
			}
		}


		private void OnPreferencesSaved(object sender, PreferencesSavedEventArgs e)
		{
			// DirtyItems is a bit mask of changed preferences, and each flag is tested by AND with
			// that item's value.
			bool friendlyNameChanged = (e.DirtyItems & (long)UserPreferenceItem.FriendlyUpnpName) != 0; ;
			bool shareOverUpnpChanged = (e.DirtyItems & (long)UserPreferenceItem.ShareOverUpnp) != 0;
			if (shareOverUpnpChanged || friendlyNameChanged)
			{
				// With sharing on, Stop then Start restarts the server so a new name takes effect,
				// for example when only the name bit is set; Stop does nothing if the server was
				// not running. With sharing off, only a change to the sharing flag stops the
				// server, and a name change alone is ignored.
				if (userPrefs.ShareOverUpnp)
				{
					Stop();
					Start();
				}
				else if (shareOverUpnpChanged)
				{
					Stop();
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (this.libraryModel != null)
				{
					this.libraryModel = null;
				}
				if (this.server != null)
				{
					this.server.Dispose();
					this.server = null;
				}
				if (this.userPrefs != null)
				{
					this.userPrefs.PreferencesSaved -= OnPreferencesSaved;
					this.userPrefs = null;
				}
			}
		}
	}
}
