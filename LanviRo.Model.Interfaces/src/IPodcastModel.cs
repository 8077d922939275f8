/*
 * Extends the library contract with podcast subscriptions: subscribing by feed URI returns a
 * SubscriptionStatus, and podcasts can be previewed, looked up by URI or episode, refreshed and
 * unsubscribed, optionally deleting episode files.
 */
using System;

using Solbenex.Components.Common;
using Solbenex.Repository;

namespace LanviRo.Model.Interfaces
{
    public interface IPodcastModel : IPersistentMediaLibraryModel
    {
        SubscriptionStatus Subscribe(Uri podcastUri);
        void Subscribe(IPodcast podcast);
        bool Unsubscribe(IPodcast podcast, bool deleteEpisodeFiles);
        bool UpdateSubscription(IPodcast podcast, bool downloadLatest);
        IPodcast GetSubscriptionPreview(Uri feedUri);
        IPodcast GetPodcastByUri(Uri podcastUri);

        IPodcast GetSubscriptionByEpisode(IPodcastMedia episode);

        PlaylistCollection GetAllSubscriptions(IMediaChangeListener listener);
    }
}
