/*
 * Builds a download item from a link; YouTubeImporter returns null when it cannot.
 */
namespace LanviRo.Importers
{
    using System;

    public interface IImport
    {
        IDownloadItem CreateDownloadItem(Uri link);
    }
}
