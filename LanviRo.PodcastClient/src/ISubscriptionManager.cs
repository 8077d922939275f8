/*
 * Declares the operations for subscribing to podcast feeds by URI or from ready-made data,
 * previewing a feed, unsubscribing with optional episode file deletion, and querying stored
 * subscriptions.
 */
using System;
using System.Collections.Generic;
using Solbenex.PersistentMediaLibrary;
using Solbenex.Components.Common;

namespace LanviRo.PodcastClient
{
	/// <summary>
	/// Encapsulates methods for managing podcast subscriptions.
	/// </summary>
	public interface ISubscriptionManager
	{
		SubscriptionStatus Subscribe(Uri subscriptionUri, out IPodcastData podcastData);
		void Subscribe(IPodcastData podcastData);
		bool Unsubscribe(IPodcastData podcast, bool deleteEpisodeFiles);
        ICollection<IPodcastData> GetAllSubscriptions();
		IPodcastData GetSubscriptionPreview(Uri feedUri);
        int GetSubscriptionIdByMediaId(int id);
		bool HasSubscriptions();
	}
}
