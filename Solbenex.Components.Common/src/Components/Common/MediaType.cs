namespace Solbenex.Components.Common
{
	/// <summary>
	/// Kind of a media item, playlist or library view. Callers written against different versions
	/// use other spellings for the same kind; each spelling is an alias of one value, so they
	/// compare equal.
	/// </summary>
	public enum MediaType
	{
		None = 0,
		Unknown = None,
		UnspecifiedMediaType = None,

		Audio = 1,
		AUDIO = Audio,
		Music = Audio,
		music = Audio,
		MUSIC = Audio,
		YourMusic = Audio,
		Track = Audio,

		Video = 2,
		VIDEO = Video,
		YourVideos = Video,

		Image = 3,
		IMAGE = Image,
		Images = Image,
		Picture = Image,
		Pictures = Image,
		Photo = Image,
		Photos = Image,
		PHOTO = Image,

		Podcast = 4,
		podcast = Podcast,

		Audiobook = 5,

		Speech = 6,

		Playlist = 7,

		Album = 8,

		/// <summary>
		/// The pictures view, which is browsed by folder.
		/// </summary>
		Folder = Image,

		/// <summary>
		/// Matches every kind in filters.
		/// </summary>
		Any = 10,
		All = Any,
		Asset = Any,

		Other = 11,

		PROGRAM_CONTENT = 12,

		/// <summary>
		/// A file that holds both an audio and a video stream: a video.
		/// </summary>
		AudioVideo = Video,
	}
}
