/*
 * Library counts by category, each with protected and purchased subsets, plus podcast statistics.
 * The Windows implementation computes all of them once, from the library's playlists.
 */
namespace Solbenex.Components.SystemInformation
{
	public interface IiTunes : ISoftware
	{
		/// <summary>
		/// When false, the Windows implementation leaves every count and statistic at its default
		/// of zero.
		/// </summary>
		bool Present { get; } 
		
		int MusicCount { get; }
		int MusicVideoCount { get; }
		int MovieCount { get; }
		int TVShowCount { get; }

		int ProtectedMusicCount { get; }
		int ProtectedMusicVideoCount { get; }
		int ProtectedMovieCount { get; }
		int ProtectedTvShowCount { get; }
		
		int PurchasedMusicCount { get; }
		int PurchasedMusicVideoCount { get; }
		int PurchasedMovieCount { get; }
		int PurchasedTvShowCount { get; }
		
		int PodcastSubscriptionCount { get; }
		double PodcastEpisodesPerSubscriptionMean { get; }
		double PodcastEpisodesPerSubscriptionStdDev { get; }
		long PodcastEpisodeDurationMean { get; }
		long PodcastEpisodeDurationStdDev { get; }
		double PodcastAVRatio { get; }
	}
}
