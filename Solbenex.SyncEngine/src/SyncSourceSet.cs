using System.Collections.Generic;
using Solbenex.Repository;
using Solbenex.Components.Common;

namespace Solbenex.SyncEngine
{
    /// <summary>
    /// This data structure is mostly just this: A set of pieces of media, all from the same source,
    /// i.e. the desktop or device.
    /// </summary>
    public class SyncSourceSet : ISyncSource
    {
        private readonly IDictionary<string, IMedia> mediaSet = new Dictionary<string, IMedia>();
        private readonly IDictionary<string, IPlaylist> playlistSet = new Dictionary<string, IPlaylist>();
        private readonly IDictionary<string, IPodcast> podcastSet = new Dictionary<string, IPodcast>();
        private IEnumerable<IPodcast> allSubscriptions;

        private bool isEntireLibrary;
        private bool exportSubscriptions;

        public void Add(IMedia media)
        {
            // The entry is keyed by id, so adding the same media again replaces it and never
            // counts twice.
            mediaSet[media.Id] = media;
        }

        /// <summary>
        /// Convenience method to add a collection of media assets (track, video) one by one.
        /// </summary>
        /// <param name="mediaCollection"></param>
        public void Add(IEnumerable<IMedia> mediaCollection)
        {
            foreach (var media in mediaCollection)
            {
                Add(media);
            }
        }

        /// <summary>
        /// Convenience method to add a collection of media assets (track, video) one by one but only if they exist on disk.
        /// </summary>
        /// <param name="mediaCollection"></param>
        public void AddIfExists(IList<IMedia> mediaCollection)
        {
            foreach (var media in mediaCollection)
            {
                // Media whose file is not found on disk is left out without any warning.
                if (MediaUtil.IsExistingFile(media))
                {
                    Add(media);
                }
            }
        }

        /// <summary>
        /// Adds a playlist to the collection and adds all songs and videos transitively referenced by the playlist
        /// to the collection as well. When the collection is ured via <see cref="SyncSourceSet.Subtract"/> these
        /// media assets are then subtracted from the overall song/video collection if this is an empty-only 
        /// (i.e. non-library) sync.
        /// </summary>
        /// <param name="playlist"></param>
        public void Add(IPlaylist playlist)
        {
            // The playlist's media is added as well, and Subtract relies on this to find which
            // media belongs only to removed playlists.
            playlistSet[playlist.Id] = playlist;
            Add(playlist.Media);
        }

        /// <summary>
        /// Adds a podcast to the collection and adds all episodes transitively referenced by the podcast
        /// to the collection as well. When the collection is used via <see cref="SyncSourceSet.Subtract"/> these
        /// podcast assets are then subtracted from the overall song/video collection if this is an empty-only 
        /// (i.e. non-library) sync.
        /// </summary>
        /// <param name="podcast"></param>
        public void Add(IPodcast podcast)
        {
            podcastSet[podcast.Id] = podcast;
            Add(podcast.Media);
        }

        public IEnumerable<IMedia> Media
        {
            get { return mediaSet.Values; }
        }

        public int MediaCount
        {
            get { return mediaSet.Count; }
        }

        public IEnumerable<IPlaylist> Playlists
        {
            get { return playlistSet.Values; }
        }

        public IEnumerable<IPodcast> Podcasts
        {
            get { return podcastSet.Values; }
        }

        public int PlaylistCount
        {
            get { return playlistSet.Count; }
        }

        public int PodcastCount
        {
            get { return podcastSet.Count; }
        }

        public IMedia GetMedia(string mediaId)
        {
            IMedia media;
            // Returns null for an unknown id instead of throwing. A null id still throws.
            mediaSet.TryGetValue(mediaId, out media);
            return media;
        }

        public IPlaylist GetPlaylist(string playlistId)
        {
            IPlaylist playlist;
            playlistSet.TryGetValue(playlistId, out playlist);
            return playlist;
        }

        public IPodcast GetPodcast(string podcastId)
        {
            IPodcast podcast;
            podcastSet.TryGetValue(podcastId, out podcast);
            return podcast;
        }

        public bool IsEntireLibrary
        {
            get { return isEntireLibrary; }
            set { isEntireLibrary = value; }
        }

        public bool ExportSubscriptions
        {
            get { return exportSubscriptions; }
            set { exportSubscriptions = value; }
        }

        /// <summary>
        /// All podcast subscriptions of the source.
        /// </summary>
        public IEnumerable<IPodcast> AllSubscriptions
        {
            get { return allSubscriptions; }
            set { allSubscriptions = value; }
        }

        /// <summary>
        /// Removes the media of the given playlists from the collection but only if 
        /// the media is not referenced by another playlist in the set. Intended to
        /// allow a sync of playlists without syncing the entire media library, but keeping
        /// all media referenced by the playlists.
        /// </summary>
        /// <param name="playlistIds"></param>
        public void Subtract(IEnumerable<string> playlistIds)
        {
            // First remove all playlists in the set and collect the media ids they contain.
            // Then omit those media ids from the resulting media set.
            IDictionary<string, IMedia> removedMediaIds = new Dictionary<string, IMedia>();
            // Ids not in the set are ignored. Media from the removed playlists is gathered before
            // any media is dropped.
            foreach (string playlistId in playlistIds)
            {
                if (playlistSet.ContainsKey(playlistId))
                {
                    foreach (IMedia media in playlistSet[playlistId].Media)
                    {
                        removedMediaIds[media.Id] = media;
                    }
                    playlistSet.Remove(playlistId);
                }
            }
            // When the entire library is synced, media stays even after its playlists are removed;
            // only the playlists go.
            if (!IsEntireLibrary) // subtract only in non-library mode
            {
                // Only the remaining playlists are checked, not podcasts. Example: if playlists A
                // and B both contain song s and A is removed, s stays; if only A had it, s is
                // removed. An episode that a removed playlist also contains is removed as well.
                IDictionary<string, IMedia> keepMediaIds = new Dictionary<string, IMedia>();
                foreach (IPlaylist playlist in playlistSet.Values)
                {
                    foreach (IMedia media in playlist.Media)
                    {
                        keepMediaIds[media.Id] = media;
                    }
                }

                foreach (IMedia media in removedMediaIds.Values)
                {
                    if (!keepMediaIds.ContainsKey(media.Id))
                    {
                        mediaSet.Remove(media.Id);
                    }
                }
            }
        }
    }
}
