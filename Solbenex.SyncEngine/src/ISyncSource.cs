using System.Collections.Generic;
using Solbenex.Repository;

namespace Solbenex.SyncEngine
{
    /// <summary>
    /// The library content offered for sync. The count properties are used as denominators for
    /// progress, so each must match what its enumeration yields.
    /// </summary>
    public interface ISyncSource
    {
        IEnumerable<IMedia> Media
        {
            get;
        }

        /// <summary>
        /// Use this when you don't want to load any extra libraries or information just to
        /// determine the size of the catalog.
        /// </summary>
        int MediaCount
        {
            get;
        }

        IMedia GetMedia(string mediaId);
        IPlaylist GetPlaylist(string playlistId);
        IPodcast GetPodcast(string podcastId);
        IEnumerable<IPlaylist> Playlists
        {
            get;
        }

        int PlaylistCount
        {
            get;
        }

        IEnumerable<IPodcast> Podcasts
        {
            get;
        }

        int PodcastCount
        {
            get;
        }

        /// <returns><c>true</c> if every track in the media catalog will be synced, or <c>false</c> if only a subset of
        /// the catalog will be synced.</returns>
        bool IsEntireLibrary
        {
            get;
        }

        /// <returns><c>true</c> if subscriptions should be exported</returns>
        bool ExportSubscriptions
        {
            get;
        }

        /// <summary>
        /// Returns a collection of all podcast subscriptions
        /// </summary>
        IEnumerable<IPodcast> AllSubscriptions
        {
            get;
        }

        /// <summary>
        /// Takes the given playlists out of what this source offers.
        /// </summary>
        void Subtract(IEnumerable<string> playlistIds);
    }
}
