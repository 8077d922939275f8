/*
 * Presents a stored podcast subscription as a playlist, adding its feed fields, episode list,
 * thumbnail download and an update entry point. The feed properties read and write the
 * IPodcastData record in memory only. Update writes episode changes and metadata through the data
 * access object inherited from PLPlaylist. Episodes are wrapped as PLPodcastMedia and cached like
 * the base media list, and CompareTo orders podcasts by creation date, then by name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

using Solbenex.PersistentMediaLibrary;

using Solbenex.Components.Common;
using LanviRo.PodcastClient.Parser;

namespace Solbenex.Repository
{
    class PLPodcast : PLPlaylist, IPodcast, IEnumerable<IPodcastMedia>, IComparable<IPodcast>
    {
        private readonly IPodcastRepository podcastRepository;

        /// <summary>
        /// The record reaches the base through an as cast, so the base wraps null if the record is
        /// not a PlaylistData. The collection type is forced to Podcast on the record itself.
        /// </summary>
        internal PLPodcast(IPodcastData podcast, IPLSessionFactory sessionFactory, IPodcastRepository podcastRepository) :
            base(podcast as PlaylistData, new PlaylistDataAccess(sessionFactory), new PlaylistThumbnailAccess(sessionFactory), podcastRepository as PersistentLibraryRepository)
        {
            PodcastData = podcast;
            PodcastData.CollectionType = (int)MediaCollectionType.Podcast;
            this.podcastRepository = podcastRepository;
        }

        internal IPodcastData PodcastData { get; private set; }

        public override string Id
        {
            get
            {
                return PodcastData.ImportId;
            }
        }

        /// <summary>
        /// Two podcasts whose feed URLs differ only in letter case get the same signature; ToLower
        /// uses the current culture, and Url must be non-null.
        /// </summary>
        public override string Signature
        {
            get { return Url.ToLower(); }
        }

        public override MediaCollectionType CollectionType
        {
            get
            {
                return MediaCollectionType.Podcast;
            }
            // Assignments are ignored, so the type always reads as Podcast.
            set
            { 
                // not supported
            }
        }

        /// <summary>
        /// This Delete and the Media property below hide rather than override the base members, so
        /// which one runs depends on the static type of the reference used.
        /// </summary>
        public void Delete()
        {
            throw new NotSupportedException("Podcast should be deleted by unsubscribing through the PersistentLibraryRepository!");
        }

        /// <summary>
        /// Built lazily from the episodes enumerated from PodcastData, with capacity taken from its
        /// MediaDataList count. The setter stores into the same shared cache through the base
        /// setter.
        /// </summary>
        public IList<IMedia> Media
        {
            get
            {
                if (mediaList == null)
                {
                    mediaList = new List<IMedia>(PodcastData.MediaDataList.Count);
                    foreach (PodcastEpisode episode in PodcastData)
                    {
                        mediaList.Add(new PLPodcastMedia(episode, podcastRepository));
                    }
                }
                return mediaList;
            }

            set
            {
                base.Media = value;
            }
        }

        public string Description
        {
            get
            {
                return PodcastData.Description;
            }

            set
            {
                PodcastData.Description = value;
            }
        }

        public string Url
        {
            get
            {
                return PodcastData.Url;
            }

            set
            {
                PodcastData.Url = value;
            }
        }

        public DateTime LastUpdate
        {
            get
            {
                return PodcastData.LastUpdate;
            }

            set
            {
                PodcastData.LastUpdate = value;
            }
        }

        public string Language
        {
            get
            {
                return PodcastData.Lang;
            }

            set
            {
                PodcastData.Lang = value;
            }
        }

        public string Homepage
        {
            get
            {
                return PodcastData.Homepage;
            }

            set
            {
                PodcastData.Homepage = value;
            }
        }

        /// <summary>
        /// Reads PodcastData.Image, which must be non-null; a null ImageUrl gives null.
        /// </summary>
        public Uri ThumbnailUri
        {
            get
            {
                return PodcastData.Image.ImageUrl;
            }
        }

        public override Thumbnail GetThumbnail(ThumbnailUpdated<IPlaylist> thumbnailUpdated)
        {
            return Thumbnailer.Instance.GetThumbnail(this, thumbnailUpdated);
        }

        /// <summary>
        /// Returns null without downloading when the feed has no image URL.
        /// </summary>
        public Image DownloadThumbnail()
        {
            if (ThumbnailUri != null)
            {
                return PodcastDownloadService.DownloadImage(ThumbnailUri);
            }
            return null;
        }

        /// <summary>
        /// Items that are not IPodcastMedia are yielded as null rather than skipped.
        /// </summary>
        public IEnumerator<IPodcastMedia> GetEnumerator()
        {
            foreach (IMedia media in Media)
            {
                yield return media as IPodcastMedia;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return Media.GetEnumerator();
        }

        public string Author
        {
            get
            {
                return PodcastData.Author;
            }

            set
            {
                PodcastData.Author = value;
            }
        }

        /// <summary>
        /// Unlike the base count, only downloaded episodes with no plays are counted.
        /// </summary>
        public override int UnplayedMediaCount
        {
            get
            {
                int unplayedCount = 0;
                foreach (IMedia media in Media)
                {
                    if (media.Status == MediaStatus.Downloaded && media.PlayCount <= 0)
                    {
                        unplayedCount++;
                    }
                }
                return unplayedCount;
            }
        }

        public ISubscriptionPreference SubscriptionPreference
        {
            get
            {
                // A new wrapper is created on each read.
                return new PLSubscriptionPreference(PodcastData.SubscriptionPreference);
            }
        }

        public virtual void AcceptUpdate(IPodcastUpdater updater)
        {
            updater.Update(this);
        }

        public void Update(bool saveMetadata, IList<PodcastEpisode> episodes2add, IList<PodcastEpisode> episodes2remove)
        {
            // && binds tighter than ||, so the episode lists are written when either one is
            // non-null and non-empty; two empty or null lists skip the call.
            if (episodes2add != null && episodes2add.Count > 0 || episodes2remove != null && episodes2remove.Count > 0)
            {
                playlistDataAccess.UpdatePlaylist(PodcastData.Id, episodes2add, episodes2remove);
            }
            if (saveMetadata)
            {
                // The dirty flag is cleared on a freshly created wrapper before the podcast record
                // is updated.
                SubscriptionPreference.IsDirty = false;
                playlistDataAccess.Update(PodcastData);
            }
        }

        /// <summary>
        /// Sorts the podcasts into the order in which they were added.  Under rare circumstances this can
        /// result in a sort that is not stable because we really don't know the order in which they were added.
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public int CompareTo(IPodcast other)
        {
            // Equal Ids compare as 0 before any dates are read. Otherwise the earlier CreatedDate
            // sorts first, and a tie falls back to a culture-sensitive Name comparison; for
            // example, the same date with names "A" and "B" gives a negative result.
            if (Id == other.Id)
                return 0;

            int result = CreatedDate.CompareTo(other.CreatedDate);
            if (result == 0)
            {
                result = Name.CompareTo(other.Name);
            }
            return result;
        }
    }
}
