namespace Solbenex.Repository
{
	using System;
	using System.Drawing;

	/// <summary>
	/// An podcast is an <see cref="IPlaylist">IPlaylist</see> with the extra
	/// responsibility of managing episodes (<see cref="IMedia">IMedia</see>).
	/// As a result the MediaType must always be Podcast.
	/// </summary>
	public interface IPodcast : IPlaylist, System.Collections.Generic.IEnumerable<IPodcastMedia>, IComparable<IPodcast>
	{
		/// <summary>
		/// A podcast is both a playlist and an enumerable of its episodes, and is comparable to
		/// other podcasts.
		/// </summary>
		string Description { get; set; }

		DateTime LastUpdate { get; set; }

		Image DownloadThumbnail();

		string Author { get; set; }

		string Language { get; set; }

		string Homepage { get; set; }

		string Url { get; set; }

		ISubscriptionPreference SubscriptionPreference { get; }

		/// <summary>
		/// Visitor style: the updater receives this podcast through IPodcastUpdater.Update.
		/// </summary>
		void AcceptUpdate(IPodcastUpdater updater);

		/// <summary>
		/// Episodes are passed as two lists: one to add and one to remove.
		/// </summary>
		void Update(bool updateMetadata, System.Collections.Generic.IList<Solbenex.PersistentMediaLibrary.PodcastEpisode> episodes2add, System.Collections.Generic.IList<Solbenex.PersistentMediaLibrary.PodcastEpisode> episodes2remove);
	}
}
