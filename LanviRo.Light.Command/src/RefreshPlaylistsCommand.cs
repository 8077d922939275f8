using System.Globalization;
using System.Windows;
using LanviRo.Light.Command.Properties;
using LanviRo.Model.Implementation;
using Solbenex.PersistentMediaLibrary;

namespace LanviRo.Light.Command
{
	/// <summary>
	/// Answers the library's question, during a playlist import, whether playlists changed in the
	/// library may be overwritten by the player's versions.
	/// </summary>
	public static class RefreshPlaylistsCommand
	{
		public static bool OnITunesPlaylistImportConflict(PlaylistData playlistData)
		{
			return OnPlaylistImportConflict(playlistData, "iTunes");
		}

		public static bool OnWmpPlaylistImportConflict(PlaylistData playlistData)
		{
			return OnPlaylistImportConflict(playlistData, "Windows Media Player");
		}

		/// <summary>
		/// Answering "no" turns off both the iTunes and the Windows Media Player refresh
		/// preferences, whichever source raised the conflict.
		/// </summary>
		private static bool OnPlaylistImportConflict(PlaylistData playlistData, string playlistSource)
		{
			var message = string.Format(CultureInfo.CurrentCulture, Resources.PlaylistImportConflictDialogMessage, playlistSource);
			bool overwrite = MessageBox.Show(message, Resources.PlaylistImportConflictDialogTitle, MessageBoxButton.YesNo) == MessageBoxResult.Yes;
			if (!overwrite)
			{
				DtModel.Instance.UserPreferences.RefreshITunesPlaylists = false;
				DtModel.Instance.UserPreferences.RefreshWmpPlaylists = false;
			}
			return overwrite;
		}
	}
}
