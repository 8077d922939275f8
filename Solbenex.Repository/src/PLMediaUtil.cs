namespace Solbenex.Repository {
    using System;
    using System.Collections.Generic;

    using Solbenex.Components.Common;
    using Solbenex.PersistentMediaLibrary;

    /// <summary>
	/// Helper class for utility methods associated with PLMedia
	/// </summary>
	public static class PLMediaUtil {
		/// <summary>
		/// Copies the media data.
		/// </summary>
		/// <param name="fromMedia">From media.</param>
		/// <param name="toMedia">To media.</param>
		public static void CopyMediaData(IMedia fromMedia, IMedia toMedia) {
			((PLMedia) toMedia).CopyMediaDataFrom(fromMedia);
		}
		/// <summary>
		/// Checks and returns true if media belongs to persistent library
		/// </summary>
		public static bool IsPLMedia(IMedia media) {
			// True only for PLMedia instances; null gives false.
			return media is PLMedia;
		}
		/// <summary>
		/// Gets sorted podcasts episodes.
		/// </summary>
		/// <param name="podcast">The podcast.</param>
		/// <returns></returns>
		public static List<IPodcastMedia> GetSortedPodcastEpisodes(IPodcast podcast) {
			// Returns a new list on every call, so callers may change it. The podcast itself is
			// enumerated, with Media.Count used only to size the list.
			List<IPodcastMedia> episodes = new List<IPodcastMedia>(podcast.Media.Count);
			foreach(IPodcastMedia media in podcast) {
				episodes.Add(media);
			}
            // Orders the episodes with EpisodePublishDateSorter.
            episodes.Sort(new EpisodePublishDateSorter());
            return episodes;
		}
	}
}
