/*
 * A podcast is a playlist that is also a collection of PodcastEpisode items. It adds description,
 * homepage, author, language, image, feed URL, last update time and subscription preference.
 * AcceptUpdate hands the podcast to an IPodcastUpdater.
 */
using System;
using System.Collections.Generic;

namespace Solbenex.PersistentMediaLibrary {
  public interface IPodcastData : ICollection<PodcastEpisode>, IEnumerable<PodcastEpisode>, IPlaylistData {
    string Description { get; set; }
    string Homepage { get; set; }
    string Author { get; set; }
    string Lang { get; set; }
    PodcastThumbnail Image { get; set; }
    string Url { get; set; }
    DateTime LastUpdate { get; set; }
    SubscriptionPreference SubscriptionPreference { get; set; }
    void AcceptUpdate(IPodcastUpdater updater);
  }
}
