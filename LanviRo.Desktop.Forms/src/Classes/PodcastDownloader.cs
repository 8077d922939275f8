/*
 * Starts and cancels podcast episode downloads through the ActivityController, and turns the
 * controller's download events into episode status changes. StartDownload builds a target file
 * path under the subscription download folder and passes the episode, its source URI and that path
 * to CreateDownload. The constructor subscribes to five controller events. Each handler ignores
 * downloads that are not podcast episodes, sets the episode's Status (and, except on enqueue, its
 * DownloadPercentage), then raises EpisodeDownloadChanged.
 */
using System;
using LanviRo.Importers;
using Solbenex.Repository;
using LanviRo.Model.Interfaces;
using LanviRo.Desktop.Controllers;
using Solbenex.Components.Common;
using LanviRo.Model.Implementation;
using Ninject.Core;
using System.Globalization;
using Solbenex.PersistentMediaLibrary;
using System.IO;


namespace LanviRo.Desktop.Classes
{
    class PodcastDownloader
    {
        /// <summary>
        /// Starts with an empty handler, so it can be raised without a null check.
        /// </summary>
        public event EventHandler<EpisodeDownloadChangedEventArgs> EpisodeDownloadChanged = delegate { };
        public const int MAX_PODCAST_DIR_LENGHT = 26;
        public const int MIN_FILENAME_LENGTH = 4;
        public const int MAX_FILENAME_LENGTH = 36;

        private readonly ActivityController activityController;
        private readonly IUserPreferencesModel preferencesModel;

        [InjectAttribute]
        public PodcastDownloader()
        {
            // The dependencies come from DtModel.Instance and the DTInject kernel rather than from
            // constructor parameters.
            preferencesModel = DtModel.Instance.UserPreferences;
            activityController = DTInject.Kernel.Get<ActivityController>();            

            // These handlers receive every download the controller reports, not only those started
            // here; IsPodcastDownload does the filtering.
            activityController.ImportEnqueued += Download_Enqueued;
            activityController.ProgressChanged += Download_ProgressChanged;
            activityController.Canceled += Download_Canceled;
            activityController.Completed += Download_Completed;
            activityController.Error += Download_Error;
        }

        public void StartDownload(IPodcastMedia episode, IPodcast podcast)
        {
            StartDownload(episode, podcast, false);
        }

        public void StartDownload(IPodcastMedia episode, IPodcast podcast, bool isUserInitiated)
        {
            ErrorLog.Default.WriteMessage(string.Format(CultureInfo.InvariantCulture, "Starting {0} episode download: {1}",
                isUserInitiated ? "user initiated" : string.Empty, episode.SourceUri));

            // The flag only picks one of the two podcast import kinds, and IsPodcastDownload
            // accepts both. GetDownloadPath runs first, so a path that cannot fit throws before
            // any download is created.
            var importKind = isUserInitiated ? ImportKind.PodcastEpisodeUserInitiated : ImportKind.PodcastEpisode;
            activityController.CreateDownload(episode, new Uri(episode.SourceUri), GetDownloadPath(episode, podcast),
                                              importKind, false);
        }

        public void CancelDownload(IMedia episode)
        {
            activityController.DeleteImportInfo(episode);
        }

        private static bool IsPodcastDownload(IMediaDownload mediaDownload)
        {
            return mediaDownload.ImportInfo.ImportKind == ImportKind.PodcastEpisode ||
                mediaDownload.ImportInfo.ImportKind == ImportKind.PodcastEpisodeUserInitiated;
        }

        #region Download Event Handlers

        private void Download_Enqueued(object sender, MediaDownloadEventArgs e)
        {
            if (IsPodcastDownload(e.MediaDownload))
            {
                IMedia episode = e.MediaDownload.DownloadItem.Media;
                // Enqueue only marks the episode Updating and leaves DownloadPercentage untouched.
                episode.Status = MediaStatus.Updating;
                EpisodeDownloadChanged(this, new EpisodeDownloadChangedEventArgs(episode));
            }
        }

        private void Download_Completed(object sender, MediaDownloadEventArgs e)
        {
            if (IsPodcastDownload(e.MediaDownload))
            {
                OnUpdateEpisode(e.MediaDownload, 100f, MediaStatus.Complete);
            }
        }

        private void Download_Canceled(object sender, MediaDownloadEventArgs e)
        {
            if (IsPodcastDownload(e.MediaDownload))
            {
                OnUpdateEpisode(e.MediaDownload, 0f, MediaStatus.Normal);
            }
        }

        private void Download_ProgressChanged(object sender, MediaDownloadProgressChangedEventArgs e)
        {
            if (IsPodcastDownload(e.MediaDownload))
            {
                OnUpdateEpisode(e.MediaDownload, e.ProgressPercentage, MediaStatus.Downloading);
            }
        }

        private void Download_Error(object sender, MediaDownloadEventArgs e)
        {
            if (IsPodcastDownload(e.MediaDownload))
            {
                OnUpdateEpisode(e.MediaDownload, 0f, MediaStatus.Error);
            }
        }

        private void OnUpdateEpisode(IMediaDownload download, float p, MediaStatus newStatus)
        {
            // Drops any update whose whole-number percentage is odd: 37.5 truncates to 37 and is
            // skipped, while 38.2 becomes 38 and is applied. Completed, Canceled and Error pass
            // 100 or 0, both even, so final states always get through.
            if (download == null || ((int)p) % 2 != 0) 
                return; 

            IMedia episode = download.DownloadItem.Media;
            episode.DownloadPercentage = p;
            episode.Status = newStatus;
            EpisodeDownloadChanged(this, new EpisodeDownloadChangedEventArgs(episode));
        }

        #endregion

        private string GetDownloadPath(IPodcastMedia episode, IPodcast podcast)
        {
            // The name comes from the sanitized title. If that is empty, the name is built from
            // the podcast name and the short publication date in the UI culture. Either way it is
            // then cut to MAX_FILENAME_LENGTH characters.
            string downloadPath = CommonFunctions.Sanitize(episode.Title);
            if (string.IsNullOrEmpty(downloadPath))
                downloadPath = CommonFunctions.Sanitize(string.Format(CultureInfo.CurrentUICulture,
                    "{0}-{1}", podcast.Name, episode.PublicationDate.ToShortDateString()));

            if (downloadPath.Length > MAX_FILENAME_LENGTH)
                downloadPath = downloadPath.Substring(0, MAX_FILENAME_LENGTH);

            string ext = PathUtility.GetFileExtension(episode.SourceUri);
            if (string.IsNullOrEmpty(ext) && episode.Metadata != null)
                ext = PathUtility.GetFileExtension(episode.Type, episode.Metadata.FileFormat);

            // The trailing dot makes ChangeExtension treat the whole name as the stem, so "Ep. 5"
            // becomes "Ep. 5.mp3" instead of losing " 5".
            var fileName = Path.ChangeExtension(downloadPath + ".", ext);

            string podcastDir = GetPodcastDir(podcast);
            var basePath = Path.Combine(preferencesModel.SubscriptionDownloadPath, podcastDir);
            var filePath = Path.Combine(basePath, fileName);

            //shorten the filename if the path is too long
            int nameLength = downloadPath.Length;
            // 260 is the Windows MAX_PATH limit. The name shrinks by the overflow, but not below
            // MIN_FILENAME_LENGTH: a 36-character name in a 270-character path drops to 26. With a
            // 300-character path it stops at 4, which is still too long.
            if (filePath.Length > 260 &&
                downloadPath.Length >= MIN_FILENAME_LENGTH)
            {
                nameLength = Math.Max(MIN_FILENAME_LENGTH,
                    downloadPath.Length - (filePath.Length - 260));
            }
            if (nameLength != downloadPath.Length)
            {
                downloadPath = downloadPath.Substring(0, nameLength);
                fileName = Path.ChangeExtension(downloadPath + ".", ext);
                filePath = Path.Combine(basePath, fileName);
            }

            // Reached when even the shortest allowed name cannot fit, for example under a long
            // download folder.
            if (filePath.Length > 260)
                throw new PathTooLongException(string.Format("Fully qualified episode file path exceeds maximum length! (Podcast: {0})", podcast.Url));

            return filePath;
        }

        private string GetPodcastDir(IPodcast podcast)
        {
            // An empty directory name makes Path.Combine keep the base folder unchanged.
            if (podcast == null)
                return string.Empty;

            string podcastDir = CommonFunctions.Sanitize(podcast.Name);
            // Cut to MAX_PODCAST_DIR_LENGHT characters to keep the directory part of the path
            // short.
            if (podcastDir.Length > MAX_PODCAST_DIR_LENGHT)
                podcastDir = podcastDir.Substring(0, MAX_PODCAST_DIR_LENGHT);
            
            return podcastDir;
        }
    }

    /// <summary>
    /// Carries the episode whose Status, and possibly DownloadPercentage, has just changed.
    /// </summary>
    public class EpisodeDownloadChangedEventArgs : EventArgs
    {
        public IMedia Episode { get; private set; }
        
        public EpisodeDownloadChangedEventArgs(IMedia episode) { Episode = episode; }
    }
}
