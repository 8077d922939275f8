using System;
using System.Globalization;
using System.IO;
using LanviRo.Importers;
using LanviRo.Infrastructure;
using Solbenex.Components.Common;

namespace LanviRo.Desktop.Command
{
    /// <summary>
    /// Turns a web link into a download item: a YouTube page through the YouTube importer, a link
    /// to a media file as a plain HTTP download. DownloadItem stays null for any other link.
    /// </summary>
    public class CreateDownloadItemCommand : CancelableCommandBase, ICreateDownloadItemCommand
    {
        public Uri DownloadLink { get; set; }

        public IDownloadItem DownloadItem { get; set; }

        /// <summary>
        /// Whether the link is one this command can make a download item of.
        /// </summary>
        public static bool CanImport(Uri link)
        {
            return IsYouTubeLink(link) || MediaTypeOfLink(link) != MediaType.None;
        }

        protected override void ExecuteCommand()
        {
            DownloadItem = null;
            if (IsYouTubeLink(DownloadLink))
            {
                DownloadItem = new YouTubeImporter().CreateDownloadItem(DownloadLink);
                return;
            }

            MediaType mediaType = MediaTypeOfLink(DownloadLink);
            if (mediaType != MediaType.None)
            {
                string filename = Path.GetFileName(Uri.UnescapeDataString(DownloadLink.AbsolutePath));
                DownloadItem = new HttpMediaItem(DownloadLink, filename, mediaType);
            }
        }

        private static bool IsYouTubeLink(Uri link)
        {
            string host = link.Host.ToLower(CultureInfo.InvariantCulture);
            return host == "youtube.com" || host.EndsWith(".youtube.com", StringComparison.Ordinal);
        }

        private static MediaType MediaTypeOfLink(Uri link)
        {
            return MetadataUtil.MediaTypeFromFile(link.AbsolutePath);
        }
    }
}
