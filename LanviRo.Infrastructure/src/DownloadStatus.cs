/*
 * Download states; Pending is zero, so default(DownloadStatus) means Pending.
 */
namespace LanviRo.Infrastructure
{
    public enum DownloadStatus
    {
        Pending = 0,
        InProgress,
        Completed,
        Failed
    }
}
