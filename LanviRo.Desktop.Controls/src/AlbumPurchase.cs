/*
 * A value type that tracks an album purchase's download progress and transaction state, and turns
 * that state into a status string. Setting CompletedDownloadsCount to exactly the track count
 * moves the state to DownloadComplete. Progress reports a percentage capped at 100, and ToString
 * picks a resource text based on the state.
 */
using System;
using System.Globalization;

namespace LanviRo.Desktop.Controls
{
	public struct AlbumPurchase : IPurchase
	{
		private readonly string albumId;
		private int completedDownloadsCount;
		private readonly int trackCount;
		private PurchaseTransactionState purchaseState;

		public string Id
		{
			get { return albumId; }
		}

		public int CompletedDownloadsCount
		{
			get { return completedDownloadsCount; }
			set
			{
				// As with any struct, this setter changes only the copy it is called on. The state
				// switches only on exact equality, so a count that jumps past trackCount leaves
				// the state as it was.
				completedDownloadsCount = value;
				if (completedDownloadsCount == trackCount)
					purchaseState = PurchaseTransactionState.DownloadComplete;
			}
		}

		public int TrackCount
		{
			get { return trackCount; }
		}

		public PurchaseTransactionState PurchaseState
		{
			get { return purchaseState; }
		}

		public int Progress
		{
			get
			{
				// Integer division truncates, so 2 of 3 tracks gives 200 / 3 = 66. A track count
				// of zero yields 0 instead of dividing by zero.
				var progress = trackCount > 0 ? completedDownloadsCount * 100 / trackCount : 0;
				if (progress > 100) progress = 100;
				return progress;
			}
		}

		public AlbumPurchase(string albumId, int completedDownloads, int trackCount, PurchaseTransactionState purchaseState)
		{
			this.albumId = albumId;
			this.completedDownloadsCount = completedDownloads;
			this.trackCount = trackCount;
			this.purchaseState = purchaseState;
		}

		public override string ToString()
		{
			switch (purchaseState)
			{
				case PurchaseTransactionState.Purchasing:
					return Properties.Resources.MusicStorePurchasing;
				case PurchaseTransactionState.PendingDownload:
				case PurchaseTransactionState.Downloading:
					// Shows the track now being fetched, one past the completed count. For
					// example, 2 done of 10 passes 3 and 10.
					return String.Format(CultureInfo.CurrentUICulture, Properties.Resources.MusicStoreDownloading, completedDownloadsCount + 1, trackCount);
				case PurchaseTransactionState.DownloadFailed:
					return Properties.Resources.MusicStoreDownloadFailed;
			}
			// Any state not listed above, such as DownloadComplete, gives an empty string.
			return String.Empty;
		}
	}
}
