namespace LanviRo.Importers
{
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Net;
    using Solbenex.Components.Common;
    using Solbenex.Repository;

    /// <summary>
    /// Downloads a download item's source over HTTP into its temporary file, keeping the import
    /// info's progress, then gives the file its final name in the library.
    /// </summary>
    public class MediaDownload : IMediaDownload
    {
        private const int BufferSize = 64 * 1024;

        private volatile bool canceled;
        private volatile bool shutdownCanceled;
        private volatile WebRequest request;

        public MediaDownload(IDownloadItem downloadItem, IImportInfo importInfo)
        {
            this.DownloadItem = downloadItem;
            this.ImportInfo = importInfo;
        }

        public event EventHandler<MediaDownloadProgressChangedEventArgs> ProgressChanged = delegate { };

        public IDownloadItem DownloadItem { get; private set; }

        public IImportInfo ImportInfo { get; private set; }

        /// <summary>
        /// Stops a running download. A shutdown leaves the partial file where it is, as the program
        /// is closing; a user's cancel deletes it.
        /// </summary>
        public void Cancel(bool shutdownCancel)
        {
            this.shutdownCanceled = shutdownCancel;
            this.canceled = true;
            WebRequest current = this.request;
            if (current != null)
            {
                current.Abort();
            }
        }

        public MediaDownloadResult Execute()
        {
            try
            {
                this.Download();
                if (this.canceled)
                {
                    return this.Canceled();
                }
                this.DownloadItem.RestoreFilename(this.ImportInfo.ImportKind);
                return MediaDownloadResult.Succeeded;
            }
            catch (Exception ex)
            {
                if (this.canceled)
                {
                    return this.Canceled();
                }
                ErrorLog.Default.WriteError(ex, "Download failed: " + this.DownloadItem.SourceUri);
                this.DownloadItem.DeleteTempFile();
                return MediaDownloadResult.Failed;
            }
        }

        private MediaDownloadResult Canceled()
        {
            if (!this.shutdownCanceled)
            {
                this.DownloadItem.DeleteTempFile();
            }
            return MediaDownloadResult.Canceled;
        }

        private void Download()
        {
            HttpWebRequest webRequest = ImporterUtilities.CreateWebRequest(this.DownloadItem.SourceUri);
            this.request = webRequest;
            if (this.canceled)
            {
                return;
            }

            using (WebResponse response = webRequest.GetResponse())
            using (Stream source = response.GetResponseStream())
            {
                string folder = Path.GetDirectoryName(this.DownloadItem.TempFilename);
                if (!string.IsNullOrEmpty(folder) && !Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }

                this.ImportInfo.TotalDownload = response.ContentLength;
                this.ImportInfo.CurrentDownload = 0;
                using (FileStream target = new FileStream(this.DownloadItem.TempFilename, FileMode.Create, FileAccess.Write))
                {
                    byte[] buffer = new byte[BufferSize];
                    int read;
                    while (!this.canceled && (read = source.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        target.Write(buffer, 0, read);
                        this.ImportInfo.CurrentDownload += read;
                        if (this.ImportInfo.TotalDownload > 0)
                        {
                            int percent = (int)(this.ImportInfo.CurrentDownload * 100 / this.ImportInfo.TotalDownload);
                            if (percent != this.ImportInfo.DownloadPercent)
                            {
                                this.ImportInfo.DownloadPercent = percent;
                                this.ProgressChanged(this, new MediaDownloadProgressChangedEventArgs(this, percent));
                            }
                        }
                    }
                }
            }
            this.request = null;
        }
    }

    public class MediaDownloadEventArgs : EventArgs
    {
        public MediaDownloadEventArgs(IMediaDownload mediaDownload)
        {
            this.MediaDownload = mediaDownload;
        }

        public IMediaDownload MediaDownload { get; private set; }
    }

    public class MediaDownloadProgressChangedEventArgs : ProgressChangedEventArgs
    {
        public MediaDownloadProgressChangedEventArgs(IMediaDownload mediaDownload, int progressPercentage)
            : base(progressPercentage, null)
        {
            this.MediaDownload = mediaDownload;
        }

        public IMediaDownload MediaDownload { get; private set; }
    }
}
