/*
 * Starts a reimport of the media library from iTunes or Windows Media Player, chosen by the
 * importer id fixed at construction. For iTunes it first checks the stored path of the library XML
 * file. If that file is missing, it asks iTunes for the path, stores the result on XmlLibrary and
 * tells the user in a message box whether iTunes was found. The import runs through the model's
 * asynchronous methods, so Execute does not wait for it. Any other id does nothing.
 */
using System;
using System.IO;
using System.Windows;
using Solbenex.Components.iTunes;
using Solbenex.PersistentMediaLibrary;
using System.Windows.Input;
using LanviRo.Model.Implementation;
using LanviRo.Light.Command.Properties;

namespace LanviRo.Light.Command
{
    public class ReimportCommand : ICommand
    {
        PLImporterID importId;
        
        public ReimportCommand(PLImporterID id)
        {
            importId = id;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            if (importId == PLImporterID.ITunes)
            {
                if (!File.Exists(DtModel.Instance.UserPreferences.iTunesXmlFilePath))
                {
                    XmlLibrary.XmlLibraryFilePath = iTunesUtility.GetXmlLibraryFilePathFromITunes();
                    // A null result means iTunes could not be located. Any other result shows the
                    // launching message instead.
                    if (XmlLibrary.XmlLibraryFilePath != null)
                    {
                        MessageBox.Show(Resources.LaunchingITunesDialogMessage,
                            Resources.LaunchingITunesDialogTitle);
                    }
                    else
                    {
                        MessageBox.Show("Sorry, lanviRo is unable to locate iTunes",
                            Resources.DefaultBalloonTitle);
                    }
                }
                // The file is checked again after the lookup, so the import starts only if the
                // preference path names an existing file at this point. Otherwise only the message
                // above is shown.
                if (File.Exists(DtModel.Instance.UserPreferences.iTunesXmlFilePath))
                {
                    DtModel.Instance.MediaLibrary.ImportFromITunesAsync();
                }
            }
            else
            {
                if (importId == PLImporterID.WMP)
                {
                    DtModel.Instance.MediaLibrary.ImportFromWMPAsync();
                }
            }
        }
    }
}
