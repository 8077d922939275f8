/*
 * Two updaters apply a podcast's stored subscription preference to its episodes.
 * MissingEpisodesByPrefUpdater collects the episodes that still need downloading under the chosen
 * strategy into MissingEpisodes, which the caller reads after Update. EraseEpisodesByPrefUpdater
 * passes downloaded episodes that fall outside the strategy to MakeShallow(false). Both cast the
 * podcast's SubscriptionPreference to PLSubscriptionPreference to read the raw strategy and
 * StrategyQuantity, so any other preference type makes the cast throw. The quantity counts
 * episodes for KeepLatestEpisodes and counts days for KeepEpisodesYoungerThan.
 */
using System;
using System.Collections.Generic;

namespace Solbenex.Repository
{
    public class MissingEpisodesByPrefUpdater : IPodcastUpdater
    {
        /// <summary>
        /// The same list instance is cleared and refilled by each Update call, so a caller holding
        /// it sees it change on the next call.
        /// </summary>
        public IList<IPodcastMedia> MissingEpisodes { get; private set; }

        public MissingEpisodesByPrefUpdater()
        {
            this.MissingEpisodes = new List<IPodcastMedia>();
        }

        public void Update(IPodcast podcast)
        {
            // Cleared first, so an empty podcast returns early with an empty result.
            this.MissingEpisodes.Clear();

            if ((podcast.Media.Count < 1))
            {
                return;
            }

            PLSubscriptionPreference sp = (PLSubscriptionPreference)podcast.SubscriptionPreference;

            int maxNumEpisodeToKeep = sp.Data.StrategyQuantity;

            // Pass 1: find missing episodes to download
            IList<IPodcastMedia> episodes = null;
            switch (sp.Data.UpdateStrategy)
            {
                case PersistentMediaLibrary.UpdateStrategyData.KeepUnplayedEpisodes:
                    episodes = PLMediaUtil.GetSortedPodcastEpisodes(podcast);
                    // The last entry of the sorted list is taken as the latest episode and is
                    // added only if it has never been played.
                    IPodcastMedia latestEpisode = episodes[episodes.Count - 1];
                    if (RequiresDownload(latestEpisode) && latestEpisode.PlayCount == 0)
                    {
                        this.MissingEpisodes.Add(latestEpisode);
                    }
                    for (int i = episodes.Count - 2; 0 <= i; i--)
                    {
                        var episode = episodes[i];
                        if (RequiresDownload(episode))
                        {
                            // Older entries are added only when published at or after the
                            // podcast's CreatedDate, so episodes that predate the podcast's
                            // creation are not collected.
                            if (podcast.CreatedDate.CompareTo(episode.PublicationDate) <= 0 && latestEpisode.PlayCount == 0)
                            {
                                this.MissingEpisodes.Add(episode);
                            }
                        }
                    }
                    break;
                case PersistentMediaLibrary.UpdateStrategyData.KeepAll:
                    {
                        episodes = PLMediaUtil.GetSortedPodcastEpisodes(podcast);
                        // KeepAll adds the last sorted entry if it needs downloading, then applies
                        // the same CreatedDate cut-off to the rest without any play-count check.
                        var firstEpisode = episodes[episodes.Count - 1];
                        if (RequiresDownload(firstEpisode))
                        {
                            this.MissingEpisodes.Add(firstEpisode);
                        }

                        for (int i = episodes.Count - 2; 0 <= i; i--)
                        {
                            var episode = episodes[i];
                            if (RequiresDownload(episode))
                            {
                                if (podcast.CreatedDate.CompareTo(episode.PublicationDate) <= 0)
                                {
                                    this.MissingEpisodes.Add(episode);
                                }
                            }
                        }
                        break;
                    }
                case PersistentMediaLibrary.UpdateStrategyData.KeepLatestEpisodes:
                    episodes = PLMediaUtil.GetSortedPodcastEpisodes(podcast);
                    // Walks back from the end of the sorted list over at most StrategyQuantity
                    // entries. Example: 10 episodes with quantity 3 give the bound 10 - 4 = 6, so
                    // i runs 9, 8, 7. Quantity 0 gives the bound 9 and no entries. A quantity
                    // above the count is cut short by 0 <= i.
                    for (int i = episodes.Count - 1; (episodes.Count - (maxNumEpisodeToKeep + 1)) < i && (0 <= i); i--)
                    {
                        if (RequiresDownload(episodes[i]))
                        {
                            this.MissingEpisodes.Add(episodes[i]);
                        }
                    }
                    break;
                case PersistentMediaLibrary.UpdateStrategyData.KeepEpisodesYoungerThan:
                    {
                        // StrategyQuantity is read as days here. With 7, episodes published in the
                        // last 7 days of local time are collected, including one published exactly
                        // at the threshold.
                        TimeSpan span = new TimeSpan(maxNumEpisodeToKeep, 0, 0, 0);
                        DateTime timeThreshold = DateTime.Now.Subtract(span);
                        // Iterates the podcast itself rather than a sorted list, so entries are
                        // added in the podcast's enumeration order.
                        foreach (IPodcastMedia episode in podcast)
                        {
                            if (RequiresDownload(episode))
                            {
                                if (episode.PublicationDate.CompareTo(timeThreshold) >= 0)
                                {
                                    this.MissingEpisodes.Add(episode);
                                }
                            }
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Needs both a NotDownloaded status and AllowAutoDelete, so an episode with
        /// AllowAutoDelete off is not collected under any strategy.
        /// </summary>
        private static bool RequiresDownload(IPodcastMedia episode)
        {
            return (episode.Status == MediaStatus.NotDownloaded) && episode.AllowAutoDelete;
        }

    }

    public class EraseEpisodesByPrefUpdater : IPodcastUpdater
    {
        /// <summary>
        /// Serializes concurrent Update calls on the same instance. Separate instances do not share
        /// this lock.
        /// </summary>
        private readonly object updaterLock = new object();

        public void Update(IPodcast podcast)
        {
            lock (this.updaterLock)
            {
                if ((podcast.Media.Count < 1))
                {
                    return;
                }

                PLSubscriptionPreference sp = (PLSubscriptionPreference)podcast.SubscriptionPreference;

                // Pass 1: Remove old or played media
                // remove episodes that are: played AND (more than planned to keep OR older than the planed date to keep)
                if (sp.Data.UpdateStrategy == Solbenex.PersistentMediaLibrary.UpdateStrategyData.KeepAll)
                {
                    // KeepAll removes nothing, so the podcast is left untouched.
                    return;
                }

                // there is a deadlock between SharePod.LibraryCache.ProxyIndex.Remove and
                // SharePod.LibraryCache.ProxyIndex.UpdateHelper, so we'll apply update to
                // a copy since remove doesn't modify the collection
                var episodesCopy = new List<IPodcastMedia>(podcast.Media.Count);
                foreach (IMedia episode in podcast.Media)
                {
                    // The cast throws if any media item is not an IPodcastMedia.
                    episodesCopy.Add((IPodcastMedia)episode);
                }

                if (sp.Data.UpdateStrategy == PersistentMediaLibrary.UpdateStrategyData.KeepUnplayedEpisodes)
                {
                    foreach (var episode in episodesCopy)
                    {
                        // Under KeepUnplayedEpisodes, an episode is removed only if it is
                        // downloaded, allows auto-delete, has been played and has a saved play
                        // position above zero. The sort below is not reached for this strategy.
                        if (CanDelete(episode) && episode.PlayCount > 0 && episode.LastPlayPosition > 0)
                        {
                            episode.MakeShallow(false);
                        }
                    }
                    return;
                }

                int maxNumEpisodeToKeep = sp.Data.StrategyQuantity;

                // The order comes from EpisodePublishDateSorter and is then reversed.
                // KeepLatestEpisodes keeps the first entries of this reversed order.
                episodesCopy.Sort(new EpisodePublishDateSorter());
                episodesCopy.Reverse();

                if (sp.Data.UpdateStrategy == PersistentMediaLibrary.UpdateStrategyData.KeepLatestEpisodes)
                {
                    foreach (var episode in episodesCopy)
                    {
                        // The first StrategyQuantity entries are skipped whether or not they are
                        // deletable, so they use up the quota either way. Example: quantity 3 over
                        // 5 episodes leaves only the fourth and fifth as removal candidates.
                        if (0 < maxNumEpisodeToKeep)
                        {
                            maxNumEpisodeToKeep--;
                            continue;
                        }
                        if (CanDelete(episode))
                        {
                            episode.MakeShallow(false);
                        }
                    }
                }
                else if (sp.Data.UpdateStrategy == PersistentMediaLibrary.UpdateStrategyData.KeepEpisodesYoungerThan)
                {
                    DateTime timeThreshold = DateTime.Now.Subtract(new TimeSpan(maxNumEpisodeToKeep, 0, 0, 0));
                    foreach (var episode in episodesCopy)
                    {
                        if (CanDelete(episode))
                        {
                            // Episodes published at or before the threshold are removed. Example:
                            // quantity 7 removes deletable episodes published 7 or more days
                            // before now.
                            if (episode.PublicationDate.CompareTo(timeThreshold) <= 0)
                            {
                                episode.MakeShallow(false);
                            }
                        }
                    }
                }
            }
        }

        private static bool CanDelete(IPodcastMedia episode)
        {
            // Only a downloaded episode that allows auto-delete qualifies, so NotDownloaded
            // episodes and those with auto-delete off are left alone.
            return episode.AllowAutoDelete && (episode.Status == MediaStatus.Downloaded);
        }
    }
}
