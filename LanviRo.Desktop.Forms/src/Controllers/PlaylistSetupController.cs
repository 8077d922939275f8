/*
 * Connects the playlist setup view to the media library. A loading indicator stays on while the
 * library's loading state is below Done. Import requests flag the chosen sources in preferences
 * and queue a playlist refresh, and create requests are passed to the sidebar library controller.
 * Only Start with a view does any wiring; the parameterless Start and Stop are empty.
 */
using System;
using System.Collections.Generic;
using LanviRo.Desktop.Classes;
using LanviRo.Desktop.Command;
using LanviRo.Desktop.Interfaces;
using LanviRo.Desktop.Views;
using LanviRo.Model.Implementation;
using LanviRo.Model.Interfaces;
using LanviRo.Services;
using Solbenex.Components.Common;
using Solbenex.PersistentMediaLibrary;
using Solbenex.Repository;


namespace LanviRo.Desktop.Controllers
{
    class PlaylistSetupController : IController
    {
        #region Event handlers

        /// <summary>
        /// Refresh flags are set and saved only when at least one source is chosen. The
        /// RefreshPlaylistsCommand is queued in every case, even with an empty source list.
        /// </summary>
        static void OnPlaylistSetupImport(object sender, PlaylistSetupImportEventArgs e)
        {
            IList<PLImporterID> argDataSources = new List<PLImporterID>();
            IUserPreferencesModel preferencesModel = DtModel.Instance.UserPreferences;
            if (e.ITunesImport || e.WMPImport)
            {
                if (e.ITunesImport)
                {
                    argDataSources.Add(PLImporterID.ITunes);
                    preferencesModel.RefreshITunesPlaylists = true;
                }
                if (e.WMPImport)
                {
                    argDataSources.Add(PLImporterID.WMP);
                    preferencesModel.RefreshWmpPlaylists = true;
                }
                preferencesModel.SaveAndNotifyIfDirty();
            }

            DTInject.Kernel.Get<AsyncExecutor>().AddCommand(new RefreshPlaylistsCommand(argDataSources));
        }

        static void OnPlaylistSetupCreate(object sender, EventArgs e)
        {
            DTInject.Kernel.Get<SidebarLibraryController>().CreatePlaylist();
        }

        /// <summary>
        /// Reads the model's current state instead of the event arguments. This relies on the
        /// LoadingState values before Done comparing lower.
        /// </summary>
        void OnLoadingStateChange(object sender, LoadingStateEventArgs e)
        {
            playlistSetupView.ShowLoading(persistentMediaLibraryModel.LoadingState < LoadingState.Done);
        }

        bool registered;
        PlaylistSetupView playlistSetupView;

        IPersistentMediaLibraryModel persistentMediaLibraryModel;
        #endregion

        public void Start()
        {
        }

        public void Stop()
        {
        }

        /// <summary>
        /// The model reference is taken again on every call, but the view and the event handlers
        /// are bound only on the first. Views passed later are ignored and handlers are never
        /// subscribed twice.
        /// </summary>
        public void Start(PlaylistSetupView newPlaylistSetupView)
        {
            persistentMediaLibraryModel = DtModel.Instance.MediaLibrary;
            if (!registered)
            {
                playlistSetupView = newPlaylistSetupView;
                persistentMediaLibraryModel.LoadingStateChange +=
                    OnLoadingStateChange;

                playlistSetupView.ShowLoading(persistentMediaLibraryModel.LoadingState < LoadingState.Done);
                playlistSetupView.PlaylistSetupImport += OnPlaylistSetupImport;
                playlistSetupView.PlaylistSetupCreate += OnPlaylistSetupCreate;

                registered = true;
            }
        }
    }
}
