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
		/// <summary>
		/// A media item sent to a device by a sync.
		/// </summary>
		Synced = Missing + 1,
		/// <summary>
		/// Another version's status of an item held only online; a status of its own.
		/// </summary>
		InCloudOnly,
		/// <summary>
		/// The names the desktop screens use: a present file (Normal), an episode to fetch
		/// (Undownloaded), a queued download (Updating, Queueing), a fetched item (Loaded,
		/// Complete), a failure (Error), a file gone (FileMissing), and a publishing upload being
		/// prepared, sent and done (Processing, Transferring, Completed).
		/// </summary>
		Normal = None,
		Undownloaded = None,
		Updating = PendingDownload,
		Queueing = PendingDownload,
		Loaded = Downloaded,
		Complete = Downloaded,
		Error = Failed,
		FileMissing = Missing,
		Processing = PendingUpload,
		Transferring = Uploading,
		Completed = Uploaded,
	}
}
