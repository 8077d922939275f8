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
	}
}
