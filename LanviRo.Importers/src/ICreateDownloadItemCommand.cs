namespace LanviRo.Importers
{
    using System;
    using LanviRo.Infrastructure;

    public interface ICreateDownloadItemCommand : ICancelableCommand
    {
        /// <summary>
        /// Gets or sets the download link.
        /// </summary>
        /// <value>The download link.</value>
        Uri DownloadLink { get; set; }

        /// <summary>
        /// Gets or sets the download item.
        /// </summary>
        /// <value>The download item.</value>
        IDownloadItem DownloadItem { get; set; }
    }
}
