/*
 * Backs the subscription preferences page. It loads the download path, auto-download flag and
 * space-limit settings from user preferences, shows them in the view with the subscription list,
 * tracks the edits the view reports, and writes everything back in Save. Start must run before
 * Display, Save or Stop, because it fetches the preferences and podcast models; the constructor
 * only wires view events. Some view events are re-raised to the page's owner rather than handled
 * here. As a media change listener it adds a row for each podcast created while the page is open,
 * and Stop unregisters it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Solbenex.Components.Common;
using LanviRo.Desktop.Interfaces;
using Solbenex.Repository;
using LanviRo.Model.Interfaces;
using LanviRo.Model.Implementation;

namespace LanviRo.Desktop.Controllers
{
	public class SubscriptionPreferencesController : IController, IMediaChangeListener
	{
		public event EventHandler SubscriptionPathTextChanged = delegate { };
		public event EventHandler RestorePath = delegate { };
		public event EventHandler<KeyPressEventArgs> PathKeyPressed = delegate { };

		public ISubscriptionPreferencesView PreferencesView { get; private set; }
		public IUserPreferencesModel PreferencesModel { get; private set; }
		public IPodcastModel PodcastModel { get; private set; }

		/// <summary>
		/// Filled in Start by GetAllSubscriptions, which also receives this controller as the
		/// change listener. Display casts each entry to IPodcast.
		/// </summary>
		private PlaylistCollection subscriptions;

		public string DefaultSubscriptionPath { get; private set; }

		private string subscriptionDownloadPath;
		/// <summary>
		/// The space-limit fields are filled in Start and passed unchanged to the view. A failed
		/// disk query leaves a message in spaceLimitErrorMessage.
		/// </summary>
		private bool enableSpaceLimit = true;
		private long spaceLimit = 0;
		private string spaceLimitErrorMessage = null;
		private long usedSpace;
		private long freeSpace;

		private bool disableAutoDownload;

		public SubscriptionPreferencesController( ISubscriptionPreferencesView view )
		{
			// The default is a Subscriptions folder under the user's personal documents folder.
			DefaultSubscriptionPath = Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.Personal ), "Subscriptions" );

			this.PreferencesView = view;

			this.PreferencesView.DownloadPathChanged += this.PreferencesView_DownloadPathChanged;
			this.PreferencesView.RestoreSubscriptionDownloadPath += this.PreferencesView_RestoreSubscriptionDownloadPath;
			this.PreferencesView.AutoDownloadChanged += this.PreferencesView_AutoDownloadChanged;
			this.PreferencesView.PathKeyPressed += this.PreferencesView_PathKeyPressed;
		}

		private void PreferencesView_PathKeyPressed( object sender, KeyPressEventArgs e )
		{
			PathKeyPressed( sender, e );
		}

		public void Start()
		{
			this.PreferencesModel = DtModel.Instance.UserPreferences;
			this.PodcastModel = (IPodcastModel)DtModel.Instance.MediaLibrary;

			subscriptionDownloadPath = this.PreferencesModel.SubscriptionDownloadPath;
			// An empty or missing stored path falls back to the default, which is created if
			// needed and pushed to the view.
			if ( !IsDownloadPathValid( subscriptionDownloadPath ) )
				RestoreDefaultDownloadPath();
			enableSpaceLimit = this.PreferencesModel.EnableSubscriptionDownloadLimit;
			if ( enableSpaceLimit )
			{
				spaceLimit = this.PreferencesModel.SubscriptionDownloadLimit;
				DirectoryInfo downloadDirInfo = null;
				spaceLimitErrorMessage = null;

				try
				{
					downloadDirInfo = new DirectoryInfo( subscriptionDownloadPath );
					DriveInfo downloadDriveInfo = new DriveInfo( downloadDirInfo.Root.FullName );
					usedSpace = PathUtility.DirSize( downloadDirInfo );
					freeSpace = downloadDriveInfo.AvailableFreeSpace;

					// A stored limit of zero or less becomes the used space plus half the free
					// space. For example, 2 GB used and 10 GB free gives a limit of 7 GB.
					if ( spaceLimit <= 0 )
						spaceLimit = usedSpace + freeSpace / 2;
				}
				catch
				{
					enableSpaceLimit = false;
					spaceLimitErrorMessage = "Unable to determine available space on " + ( downloadDirInfo != null ? downloadDirInfo.Root.FullName : "" );
				}
			}
			disableAutoDownload = this.PreferencesModel.DisableAutoSubscriptionDownload;

			subscriptions = PodcastModel.GetAllSubscriptions( this );

			Display();
		}

		public void Stop()
		{
			PodcastModel.UnregisterChangeListener( this );
		}

		public void RestoreDefaultDownloadPath()
		{
			subscriptionDownloadPath = DefaultSubscriptionPath;
			if ( !Directory.Exists( subscriptionDownloadPath ) )
				Directory.CreateDirectory( subscriptionDownloadPath );
			PreferencesView.DownloadPath = subscriptionDownloadPath;
		}

		public void Save()
		{
			PreferencesModel.SubscriptionDownloadPath = subscriptionDownloadPath;
			PreferencesModel.DisableAutoSubscriptionDownload = disableAutoDownload;
			// After a failed disk query the stored enable flag keeps its old value, though the
			// limit value is still written.
			if ( spaceLimitErrorMessage == null )
				PreferencesModel.EnableSubscriptionDownloadLimit = enableSpaceLimit;
			PreferencesModel.SubscriptionDownloadLimit = spaceLimit;

			// Each subscription the view reports as changed is marked dirty, then passed to
			// UpdateSubscription with false.
			IList<IPodcast> changedSubscriptions = PreferencesView.GetChangedSubscriptions();
			foreach ( IPodcast subscription in changedSubscriptions )
			{
				subscription.SubscriptionPreference.IsDirty = true;
				PodcastModel.UpdateSubscription( subscription, false );
			}
		}

		public string SubscriptionPath
		{
			get
			{
				return PreferencesView.DownloadPath;
			}
		}

		private void Display()
		{
			IList<IPodcast> subscriptionsList = new List<IPodcast>( subscriptions.Count );
			foreach ( IPlaylist subscription in subscriptions )
				subscriptionsList.Add( subscription as IPodcast );

			// An empty list while the podcast model is still below LoadingDone shows a progress
			// wheel. Rows can then arrive later through CreatedPlaylist.
			if ( subscriptionsList.Count == 0 && PodcastModel.LoadingState < Solbenex.Repository.LoadingState.LoadingDone )
			{
				PreferencesView.ShowProgressWheel();
			}

			PreferencesView.DownloadPath = subscriptionDownloadPath;
			PreferencesView.ShowSpaceLimit( enableSpaceLimit, spaceLimit, usedSpace, freeSpace, spaceLimitErrorMessage );
			PreferencesView.ShowSubscriptions( subscriptionsList );
			PreferencesView.AutoDownloadEnabled = !disableAutoDownload;
			PreferencesView.EnableSubscriptionSettings( !disableAutoDownload );
		}

		private static bool IsDownloadPathValid( string path )
		{
			return !string.IsNullOrEmpty( path ) && Directory.Exists( path );
		}

		void PreferencesView_RestoreSubscriptionDownloadPath( object sender, EventArgs e )
		{
			// The restore request is only forwarded to the owner; RestoreDefaultDownloadPath is
			// public for that caller.
			RestorePath.Invoke( this, EventArgs.Empty );
		}

		private void PreferencesView_DownloadPathChanged( object sender, EventArgs args )
		{
			// The edited path is held here until Save writes it to preferences.
			subscriptionDownloadPath = PreferencesView.DownloadPath;
			SubscriptionPathTextChanged.Invoke( this, EventArgs.Empty );
		}

		private void PreferencesView_AutoDownloadChanged( object sender, EventArgs e )
		{
			// The stored flag is the inverse of the view's checkbox. The per-subscription settings
			// are enabled only while auto-download is on.
			disableAutoDownload = !PreferencesView.AutoDownloadEnabled;
			PreferencesView.EnableSubscriptionSettings( PreferencesView.AutoDownloadEnabled );
		}

		#region IMediaChangeListener Members

		public void CreatedMedia( IMedia media, LoadingState loadingState )
		{
		}

		public void UpdatedMedia( IMedia media, LoadingState loadingState )
		{
		}

		public void DeletedMedia( IMedia media, LoadingState loadingState )
		{
		}

		public void UpdatedPlaylist( IPlaylist playlist, LoadingState loadingState )
		{
		}

		public void DeletedPlaylist( IPlaylist playlist, LoadingState loadingState )
		{
		}

		public void CreatedPlaylist( IPlaylist playlist, LoadingState loadingState )
		{
			// Only podcasts get a row; other playlists are ignored.
			IPodcast podcast = playlist as IPodcast;
			if ( podcast != null )
			{
				PreferencesView.AddRow( podcast );
			}
		}
		#endregion
	}
}
