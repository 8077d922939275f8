/*
 * Fixed display names paired with fixed string ids for three built-in playlists: all audio, all
 * pictures and all videos.
 */
namespace Solbenex.Repository
{
	public static class PlaylistConstants
	{
		public const string AllAudioName = "All Audio";
		public const string AllAudioId = "541A7E83-84EB-4412-ADDE-4C87918C51DC";

		public const string AllPicturesName = "All Pictures";
		public const string AllPicturesId = "DB2B5D45-FEFB-4b78-95C4-5251C4A8780A";

		public const string AllVideosName = "All Videos";
		public const string AllVideosId = "290E7D79-193B-473c-A878-C0309436F53A";
	}
}
