using System.Security.Cryptography;
using LanviRo.Infrastructure;
using Solbenex.Components.Common;
using LanviRo.Infrastructure.Data;
using LanviRo.Model.Interfaces;
using LanviRo.Services;
namespace LanviRo.Model.Implementation
{
	/// <summary>
	/// Implements the SQLCE retirement method.
	/// </summary>
	internal static class SQLCERetirement
	{
		/// <summary>
		/// Migrate old settings out of the SQLCE database
		/// </summary>
		public static void Migrate (IUserPreferencesModel userPrefs)
		{
			// bail out if we haven't run before (nothing to migrate then!)
			if (!LanviRo.Infrastructure.Data.LocalDatabase.Instance.LocalDatabaseExist(Model.Implementation.Properties.Settings.Default.LoggedInUserId))
			{
				// No local database for the logged-in user means there are no old settings to
				// move.
				return;
			}
			
			// attempt to migrate from the old settings database
			if (!LanviRo.Model.Implementation.Properties.Settings.Default.MigratedFromSQLCE)
			{
				ErrorLog.Default.WriteMessage("Attempting to migrate application settings from retired DB...");
				MigrateLibrarySources(userPrefs);
				MigrateApplicationSettings(userPrefs);

				// now save it
				userPrefs.SaveAndNotifyIfDirty();

				// complete!
				MigrationFromDBComplete();
			}
		}

		/// <summary>
		/// Migrate all the library sources into new model
		/// </summary>
		private static void MigrateLibrarySources (IUserPreferencesModel userPrefs)
		{
			// Fills a media type only when the user has no library source for it yet, so newer
			// settings are never overwritten.
			IUserModel model = DTInject.Kernel.Get<IUserModel>();
			model.LoadMediaPaths();

			if (userPrefs.GetLibrarySourcesFor(MediaType.Picture).Count == 0 &&
				!string.IsNullOrEmpty(model.PicturesRootPath))
			{
				userPrefs.SetLibrarySource(MediaType.Picture, model.PicturesRootPath);
			}

			if (userPrefs.GetLibrarySourcesFor(MediaType.Audio).Count == 0 &&
				!string.IsNullOrEmpty(model.MusicRootPath))
			{
				userPrefs.SetLibrarySource(MediaType.Audio, model.MusicRootPath);
			}

			if (userPrefs.GetLibrarySourcesFor(MediaType.Video).Count == 0 &&
				!string.IsNullOrEmpty(model.VideosRootPath))
			{
				userPrefs.SetLibrarySource(MediaType.Video, model.VideosRootPath);
			}
		}

		/// <summary>
		/// Migrate application settings values (like user tokens).
		/// </summary>
		private static void MigrateApplicationSettings (IUserPreferencesModel userPrefs)
		{
			IApplicationSettingModel model = DTInject.Kernel.Get<IApplicationSettingModel>();
			model.Load();

			// Each value is copied only when the preference is empty and the old value is not.
			if (string.IsNullOrEmpty(userPrefs.YouTubeUsername) && !string.IsNullOrEmpty(model.YouTubeUsername))
			{
				userPrefs.YouTubeUsername = model.YouTubeUsername;
			}

			if (string.IsNullOrEmpty(userPrefs.YouTubeToken) && !string.IsNullOrEmpty(model.YouTubeToken))
			{
				userPrefs.YouTubeToken = model.YouTubeToken;
			}

			if (string.IsNullOrEmpty(userPrefs.FlickrToken) && !string.IsNullOrEmpty(model.FlickrToken))
			{
				userPrefs.FlickrToken = model.FlickrToken;
			}

			if (string.IsNullOrEmpty(userPrefs.AmazonToken) && !string.IsNullOrEmpty(model.AmazonToken))
			{
				userPrefs.AmazonToken = model.AmazonToken;
			}
		}
	
		private static void MigrationFromDBComplete()
		{
			// Saves the flag at once so later starts skip migration.
			Model.Implementation.Properties.Settings.Default.MigratedFromSQLCE = true;
			Model.Implementation.Properties.Settings.Default.Save();
			ErrorLog.Default.WriteMessage("Migration of application settings from retired DB complete!");
		}
	}
}
