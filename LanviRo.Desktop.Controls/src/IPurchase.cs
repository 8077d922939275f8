namespace LanviRo.Desktop.Controls
{
    using System;

    /// <summary>
    /// States run roughly from not bought through purchasing and downloading to complete;
    /// DownloadFailed sits between purchase and completion.
    /// </summary>
    public enum PurchaseTransactionState
    {
        /// <summary>
        /// Track has no disposition
        /// </summary>
        NotBought,

        /// <summary>
        /// Track is in a purchasing transaction
        /// </summary>
        Purchasing,

        /// <summary>
        /// Track has been purchased, but not downloaded
        /// </summary>
        PendingDownload,

        /// <summary>
        /// Track has been purchased, but download failed
        /// </summary>
		DownloadFailed,

        /// <summary>
        /// Track is being downloaded
        /// </summary>
        Downloading,

        /// <summary>
        /// Track has been downloaded
        /// </summary>
        DownloadComplete,

        /// <summary>
        /// Another name of NotBought.
        /// </summary>
        None = NotBought,

        /// <summary>
        /// The names the store screens use: not bought, download failed, download complete.
        /// </summary>
        NotPurchased = NotBought,
        ErrorOccurred = DownloadFailed,
        Completed = DownloadComplete,
    }

    /// <summary>
    /// Progress is read alongside PurchaseState, such as while a track is downloading.
    /// </summary>
    public interface IPurchase
    {
        string Id { get; }
        PurchaseTransactionState PurchaseState { get; }
        int Progress { get; }
    }
}
