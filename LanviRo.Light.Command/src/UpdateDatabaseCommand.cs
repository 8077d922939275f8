using LanviRo.Infrastructure;
using LanviRo.Model.Implementation;
using Solbenex.Components.iTunes;
using LanviRo.Light.Command.Properties;
using System.IO;
using System.Windows;

namespace LanviRo.Light.Command
{
    public class UpdateDatabaseCommand : CancelableCommandBase
    {

        protected override void ExecuteCommand()
        {
            //
            // Try to set the XML Library File Path if it is not set
            // 
            if (!File.Exists(DtModel.Instance.UserPreferences.iTunesXmlFilePath))
            {
                // File.Exists returns false for a null or empty path, so the lookup also runs when
                // no path was ever stored.
                XmlLibrary.XmlLibraryFilePath = iTunesUtility.GetXmlLibraryFilePathFromITunes();
                //
                // If we are finding the library for the first time, this can take a while, and
                // it might be confusing, so show a message telling the user what is going on
                //
                if (XmlLibrary.XmlLibraryFilePath != null)
                    MessageBox.Show(Resources.LaunchingITunesDialogMessage,Resources.LaunchingITunesDialogTitle);

            }

            // The cast throws InvalidCastException unless the model's media library is a
            // PersistentMediaLibraryModel.
            PersistentMediaLibraryModel mediaLibrary = (PersistentMediaLibraryModel)DtModel.Instance.MediaLibrary;

            // Handlers are assigned before UpdateDatabase so that playlist import conflicts raised
            // during the update are resolved by RefreshPlaylistsCommand.
            mediaLibrary.ITunesPlaylistImportConflictHandler = RefreshPlaylistsCommand.OnITunesPlaylistImportConflict;
            mediaLibrary.WmpPlaylistImportConflictHandler = RefreshPlaylistsCommand.OnWmpPlaylistImportConflict;

            mediaLibrary.UpdateDatabase();
        }

    }
}
