using System;
using Solbenex.Components.Common;

namespace LanviRo.Model.Interfaces
{
    public interface IUserModel
    {
        string Id { get; }

        bool StopDrmNotifications { get; set; }

        string LastNotice { get; set; }

        int WindowHandleId { get; set; }

        event EventHandler Shutdown;
        event EventHandler PrepareForShutdown;

        event EventHandler DrmNotificationChanged;

        void PrepareModelForShutdown();
        void ShutdownModel();

        /// <summary>
        /// Reads the media root folders kept by older versions in the local database into the
        /// three root path properties.
        /// </summary>
        void LoadMediaPaths();

        string PicturesRootPath { get; }
        string MusicRootPath { get; }
        string VideosRootPath { get; }

        /// <summary>
        /// Name of the subfolder of each media type's folder that web downloads go into.
        /// </summary>
        string DownloadFoldername { get; }
    }
}
