/*
 * Prepares and runs the media library database update. It takes the iTunes XML library path from
 * user preferences and, when that file is missing, asks iTunes for the path, telling the user
 * iTunes is being launched if one comes back. Both playlist import conflict handlers are set
 * before UpdateDatabase, so conflicts raised during that import reach them.
 */
using System.IO;
using System.Windows.Forms;
using Solbenex.Components.iTunes;
using LanviRo.Infrastructure;
using LanviRo.Model.Implementation;
using LanviRo.Desktop.Forms.Properties;
using Solbenex.Repository;

namespace LanviRo.Desktop.Command
{
	public class UpdateDatabaseCommand : CancelableCommandBase
	{
		protected override void ExecuteCommand()
		{
			XmlLibrary.XmlLibraryFilePath = DtModel.Instance.UserPreferences.iTunesXmlFilePath;
			if (!File.Exists(XmlLibrary.XmlLibraryFilePath))
			{
				XmlLibrary.XmlLibraryFilePath = iTunesUtility.GetXmlLibraryFilePathFromITunes();

				if (XmlLibrary.XmlLibraryFilePath != null)
				{
					MessageBox.Show(Resources.LaunchingITunesDialogMessage, Resources.LaunchingITunesDialogTitle);
				}
			}
			PersistentMediaLibraryModel model = (PersistentMediaLibraryModel)DtModel.Instance.MediaLibrary;
			model.ITunesPlaylistImportConflictHandler = new OnPlaylistImportConflictHandler(RefreshPlaylistsCommand.OnITunesPlaylistImportConflict);
			model.WmpPlaylistImportConflictHandler = new OnPlaylistImportConflictHandler(RefreshPlaylistsCommand.OnWmpPlaylistImportConflict);
			model.UpdateDatabase();
		}
	}
}
