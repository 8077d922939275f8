/*
 * Extends the persistent library repository with podcast subscriptions. It supports subscribing by
 * feed Uri or by IPodcast, unsubscribing with optional episode file deletion, updating, previews,
 * and mapping episodes to subscriptions.
 */
namespace Solbenex.Repository
{
	using System;

	using Solbenex.Components.Common;
	using Solbenex.PersistentMediaLibrary;

	public interface IPodcastRepository : IPersistentLibraryRepository
	{
		/// <summary>
		/// The Uri overload returns a SubscriptionStatus, while the IPodcast overload returns
		/// nothing.
		/// </summary>
		SubscriptionStatus Subscribe(Uri podcastUri);

		void Subscribe(IPodcast podcast);

		bool Unsubscribe(IPodcast podcast, bool deleteEpisodeFiles);

		bool UpdateSubscription(IPodcast podcast, bool downloadLatest);

		IPodcastMedia GetEpisodeByMediaId(int id);

		IPodcast GetSubscriptionByEpisode(IPodcastMedia episode);

		IPodcast GetSubscriptionPreview(Uri feedUri);

		bool HasSubscriptions();
	}
}
