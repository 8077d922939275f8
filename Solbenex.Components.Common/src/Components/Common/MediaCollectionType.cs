namespace Solbenex.Components.Common
{
	/// <summary>
	/// Kind of a media collection in a repository.
	/// </summary>
	public enum MediaCollectionType
	{
		Unknown = 0,

		Playlist = 1,

		SmartPlaylist = 2,

		Podcast = 3,
		podcast = Podcast,

		Queue = 4,
	}
}
