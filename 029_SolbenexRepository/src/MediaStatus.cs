namespace Solbenex.Repository
{
	/// <summary>
	/// Transfer state of a media item.
	/// </summary>
	public enum MediaStatus
	{
		None,
		Downloading,
		Downloaded,
		Uploading,
		Uploaded,
		Failed,
		PendingUpload,
		PendingDownload,
		Missing,
		/// <summary>
		/// Other spellings of None: an episode not downloaded, a media item of no known state.
		/// </summary>
		NotDownloaded = None,
		Unknown = None,
	}
}
