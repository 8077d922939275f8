/*
 * Runs one download item: Execute reports success, cancellation or failure, and the flag passed to
 * Cancel marks a shutdown cancel.
 */
namespace LanviRo.Importers
{
    using Solbenex.Repository;

    public interface IMediaDownload
    {
        IDownloadItem DownloadItem { get; }
        IImportInfo ImportInfo { get; }
        void Cancel(bool shutdownCancel);
        MediaDownloadResult Execute();
    }

    public enum MediaDownloadResult
    {
        Succeeded,
        Canceled,
        Failed
    }
}
