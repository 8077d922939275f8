/*
 * Re-imports playlists from each listed importer in turn through the media library model. It
 * reports progress as status text and asks the user what to do when an imported playlist conflicts
 * with an existing one. Progress callbacks raise AsyncProgress and copy the command's cancel state
 * back into the importer's progress object, so a cancellation reaches the running import through
 * these callbacks.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Solbenex.Components.Common;
using Solbenex.PersistentMediaLibrary;
using LanviRo.Desktop.Classes;
using LanviRo.Desktop.Controls;
using LanviRo.Infrastructure;
using LanviRo.Desktop.Interfaces;
using LanviRo.Model.Implementation;
using LanviRo.Model.Interfaces;
using Solbenex.Repository;

namespace LanviRo.Desktop.Command
{
    public class RefreshPlaylistsCommand : CancelableCommandBase, ICancelableAsyncCommand, IOperationFormatStrings
    {
        private readonly IList<PLImporterID> importerIDs;
        private readonly IPersistentMediaLibraryModel persistentMediaLibraryModel;

        public RefreshPlaylistsCommand(IList<PLImporterID> importerIDs)
        {
            this.importerIDs = importerIDs;
            persistentMediaLibraryModel = DtModel.Instance.MediaLibrary;
        }

        protected override void ExecuteCommand()
        {
            foreach (var importerID in importerIDs)
            {
                var importProgress = new PLProgress(ImportProgress);
                // Each importer gets a fresh progress object. The ITunes importer ID selects the
                // first conflict handler, and any other ID selects the second.
                persistentMediaLibraryModel.ReimportPlaylists(importerID, importerID == PLImporterID.ITunes ? (OnPlaylistImportConflictHandler)OnITunesPlaylistImportConflict : OnWmpPlaylistImportConflict, importProgress);
            }
        }

        public static bool OnITunesPlaylistImportConflict(PlaylistData playlistData)
        {
            return OnPlaylistImportConflict(playlistData, "iTunes");
        }

        public static bool OnWmpPlaylistImportConflict(PlaylistData playlistData)
        {
            return OnPlaylistImportConflict(playlistData, "Windows Media Player");
        }

        /// <summary>
        /// Returns true when the user picks the left (overwrite) button. Declining turns off
        /// automatic refresh for both playlist sources, whichever one raised the conflict.
        /// </summary>
        private static bool OnPlaylistImportConflict(PlaylistData playlistData, string playlistSource)
        {
            var message = string.Format(Forms.Properties.Resources.PlaylistImportConflictDialogMessage,
                                        playlistSource);
            bool overwrite = CommonDesktopFunctions.ShowTwoButtonDialog(Forms.Properties.Resources.PlaylistImportConflictDialogTitle,
                                                   message, Forms.Properties.Resources.PlaylistImportConflictDialogYes,
                                                   Forms.Properties.Resources.PlaylistImportConflictDialogNo) == BiState.Left;
            if (!overwrite)
            {
                DtModel.Instance.UserPreferences.RefreshITunesPlaylists = false;
                DtModel.Instance.UserPreferences.RefreshWmpPlaylists = false;
            }
            return overwrite;
        }

        private void ImportProgress(PLProgress plProgress, string message, int index, int total)
        {
            string status = string.Format(Forms.Properties.Resources.PlaylistReloading, message);
            // Reports only a status message; index and total are passed as -1, so no item counts
            // are given.
            AsyncProgress(this, new AsyncProgressEventArgs(status, -1, -1, this));
            // Copied on every progress call, so a cancellation reaches the importer only through
            // these callbacks.
            plProgress.Cancel = IsCanceled;
        }

        public string OperationOnItemXofYTotal
        {
            get { return Forms.Properties.Resources.ReloadPlaylistOperationOnItemXofYTotal; }
        }

        public event EventHandler<AsyncProgressEventArgs> AsyncProgress = delegate { };

        public IAsyncExecutorProgressView CreateAsyncExecutorProgressView()
        {
            // Use default view
            return null;
        }
    }
}
