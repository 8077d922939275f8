/*
 * Runs a single background worker, at below-normal thread priority, that fills in metadata and
 * thumbnails for library media. Callers reach it through the singleton Instance. A cached
 * thumbnail comes back at once; otherwise a work item is pushed to the head of the queue, carrying
 * any callback, and a type default is returned. Init must run first, because the caches and
 * data-access fields stay null until it does. Between items, DoPostWork applies media updates and
 * deletions recorded by UpdateMedia and DeleteMedia to the work still queued, and a static set of
 * failed media ids keeps known-bad items from being queued again.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Solbenex.Components.Common;
using Solbenex.PersistentMediaLibrary;
using Wintellect.PowerCollections;

namespace Solbenex.Repository
{
    // trivial lazily-initialized singleton pattern implementation based on this wikipedia article:
    // http://en.wikipedia.org/wiki/Singleton_pattern#C.23_implementation
    class MetadataGenerator : LinkedListWorkThread<IMetadataGeneratorWork>
    {
        // for tracking media id of bad media
        private static readonly Set<string> failedIds = new Set<string>();

        // pl stuff
        private PersistentLibraryRepository persistentLibraryRepository;
        /// <summary>
        /// Assigned only in Init, along with the fields around it; the constructor sets none of
        /// them.
        /// </summary>
        private IPLSessionFactory sessionFactory;
        private IMediaDataAccess mediaDataAccess;

        // thumbnail cache
        private ThumbnailCache mediaThumbnailCache;
        /// <summary>
        /// Media and podcast thumbnails live in separate caches, so their ids are looked up in
        /// different stores.
        /// </summary>
        private ThumbnailCache podcastThumbnailCache;

        // inner class provides the lazy instantiation for the outer class
        private class Nested
        {
            // explicit static constructor keeps the type from being marked beforefieldinit
            static Nested()
            {
            }

            internal static readonly MetadataGenerator instance = new MetadataGenerator();
        }

        public static MetadataGenerator Instance
        {
            get { return Nested.instance; }
        }

        private enum ChangeType { Update, Delete }
        /// <summary>
        /// A pending edit for one media item, recorded by UpdateMedia or DeleteMedia and applied to
        /// queued work in DoPostWork.
        /// </summary>
        private struct ListChange
        {
            public readonly IMedia media;
            public readonly ChangeType changeType;
            public ListChange(IMedia media, ChangeType changeType)
            {
                this.media = media;
                this.changeType = changeType;
            }
        }
        /// <summary>
        /// Keyed by media id, so a later UpdateMedia or DeleteMedia for the same id replaces the
        /// earlier pending change. Every access locks on the dictionary itself.
        /// </summary>
        private readonly IDictionary<string, ListChange> changeList = new Dictionary<string, ListChange>();

        private MetadataGenerator()
            : base(false, ThreadPriority.BelowNormal)
        {
        }

        public void Init(IPLSessionFactory theSessionFactory, PersistentLibraryRepository thePersistentLibraryRepository)
        {
            mediaThumbnailCache = new ThumbnailCache("MediaThumbnails", false, theSessionFactory.IsNewDb);
            podcastThumbnailCache = new ThumbnailCache("PlaylistThumbnails", false, theSessionFactory.IsNewDb);

            persistentLibraryRepository = thePersistentLibraryRepository;
            sessionFactory = theSessionFactory;
            mediaDataAccess = new MediaDataAccess(sessionFactory);
        }

        /// <summary>
        /// Force generation of thumbnail for a media item.
        /// This should be faster than FetchPlaylistThumbnail since the cache is retained under one transaction.
        /// </summary>
        /// <param name="media"></param>
        /// <param name="thumbnailUpdated"> </param>
        public Thumbnail GetThumbnail(PLMedia media, ThumbnailUpdated<IMedia> thumbnailUpdated)
        {
            // On a cache hit the thumbnail is returned without queuing any work.
            if (mediaThumbnailCache.Contains(media.Id))
            {
                return mediaThumbnailCache.Get(media.Id);
            }

            // if/when updates are disabled for the MediaGenerator, the thumb provider will be null
            if (media.Location != null && !failedIds.Contains(media.Id))
            {
                // Each uncached call queues another work item, even when one for the same media is
                // already waiting. Media without a Location and known-failed ids get only the
                // default.
                AddFirst(new MediaGeneratorWork(media, sessionFactory, mediaThumbnailCache, thumbnailUpdated));
            }

            // Returned whether or not work was queued; the generated thumbnail reaches the caller
            // only through the work item and the callback it was given.
            return Thumbnailer.Instance.GetDefaultForMedia(media.Type);
        }

        public PodcastGeneratorWork MakePodcastThumbnailWork(PLPodcast podcast)
        {
            // Builds a podcast work item without a callback and without queuing it; the caller
            // decides when it runs.
            return new PodcastGeneratorWork(podcast, sessionFactory, podcastThumbnailCache, null);
        }

        /// <summary>
        /// Force generation of a thumbnail for a playlist
        /// </summary>
        /// <param name="podcast"></param>
        /// <param name="thumbnailUpdated"> </param>
        public Thumbnail GetThumbnail(PLPodcast podcast, ThumbnailUpdated<IPlaylist> thumbnailUpdated)
        {
            if (podcastThumbnailCache.Contains(podcast.Id))
            {
                return podcastThumbnailCache.Get(podcast.Id);
            }

            // Unlike the media overload, no failed-id or location check guards podcast work.
            AddFirst(new PodcastGeneratorWork(podcast, sessionFactory, podcastThumbnailCache, thumbnailUpdated));

            return Thumbnailer.Instance.GetDefaultForPodcast();
        }

        public void AddWork(PLMedia media, bool invalidateThumbnailCache)
        {
            // Invalidating forces regeneration: the cached thumbnail is dropped and the failed-id
            // check is skipped, so even a previously failed item is queued again.
            if (invalidateThumbnailCache)
            {
                mediaThumbnailCache.Invalidate(media.Id);
            }
            else if (failedIds.Contains(media.Id))
            {
                return;
            }

            // audio generator work will generate metadata only
            if (media.Type == MediaType.AUDIO && !(media is PLPodcastMedia))
            {
                AddFirst(new MediaGeneratorWork(media, sessionFactory));
            }
            // everything else gets thumbnails too
            else
            {
                AddFirst(new MediaGeneratorWork(media, sessionFactory, mediaThumbnailCache, null));
            }
        }

        internal void InvalidateThumbnailCache(PLMedia plMedia)
        {
            mediaThumbnailCache.Invalidate(plMedia.Id);
        }

        public void ApplyThumbnail(IList<PLMedia> plMediaList, Thumbnail thumbnail)
        {
            // Applying one thumbnail to several media items goes through the same queue, at its
            // head.
            AddFirst(new ApplyThumbnailWork(plMediaList, thumbnail, sessionFactory, mediaThumbnailCache));
        }

        #region implementation methods

        /// <summary>
        /// process media to create a work item
        /// </summary>
        /// <param name="dataListToFill"></param>
        /// <param name="listLock"> </param>
        protected override void Bootstrap(LinkedList<IMetadataGeneratorWork> dataListToFill, object listLock)
        {
            // Loads every non-deleted media item that lacks metadata; TimeLogger times the query,
            // and the count is logged afterwards.
            IList<MediaData> list;
            using (new TimeLogger("Bootstrap MetadataGenerator"))
            {
                // generate metadata for files that don't have it.
                list = mediaDataAccess.GetAllNotDeletedWithoutMetadata<MediaData>();
            }
            ErrorLog.Default.WriteMessage("Bootstrap MetadataGenerator count: " + list.Count);

            lock (listLock)
            {
                foreach (var item in list)
                {
                    // metadata for fake profile song won't exist and will never be generated
                    if (PLImporterUtil.HasFakeUri(item) || item is IPodcastEpisodeData)
                        continue;
                    // AddFirst in a loop puts the items at the head of the list in reverse query
                    // order. Every item here, audio included, uses the constructor that also
                    // generates thumbnails.
                    dataListToFill.AddFirst(new MediaGeneratorWork(new PLMedia(item, persistentLibraryRepository), sessionFactory, mediaThumbnailCache, null));
                }
            }
        }

        /// <summary>
        /// do generator work
        /// </summary>
        /// <param name="data"></param>
        protected override void DoWork(IMetadataGeneratorWork data)
        {
            try
            {
                // The thumbnail step runs before the metadata step, so if it throws, metadata for
                // that item is skipped. The exception is logged and the worker goes on. Both calls
                // receive the shared failedIds set.
                data.GenerateThumbnail(failedIds);
                data.GenerateMetadata(failedIds);
            }
            catch (Exception ex)
            {
                ErrorLog.Default.WriteError(ex, "LanviRo.Desktop.Classes.MetadataGenerator.ExecuteCommand()");
            }
        }

        protected override void DoPostWork(IMetadataGeneratorWork data, LinkedList<IMetadataGeneratorWork> dataListToMassage)
        {
            // The finished work item runs its own post-work step before any pending changes are
            // applied.
            data.DoPostWork(data, dataListToMassage);

            lock (changeList)
            {
                // Each pending change scans the whole queue, so the cost grows with changes times
                // queued items.
                foreach (var change in changeList.Values)
                {
                    var current = dataListToMassage.First;
                    while (current != null)
                    {
                        // Next is read before a possible Remove, which would detach current from
                        // the list and end the walk.
                        var next = current.Next;

                        var value = current.Value;
                        // A null entry ends the method at once, still inside the lock and before
                        // Clear, so the pending changes remain for the next call.
                        if (value == null)
                            return;

                        var mediaWork = value as MediaGeneratorWork;
                        if (mediaWork != null)
                        {
                            // Only MediaGeneratorWork entries are matched; other work types are
                            // left alone. The pending media is cast to PLMedia and compared by Id.
                            var plMedia = (PLMedia)change.media;
                            if (plMedia != null && mediaWork.plMedia.Id.Equals(plMedia.Id))
                            {
                                switch (change.changeType)
                                {
                                    case ChangeType.Update:
                                        // Update swaps in the newer PLMedia so the queued work
                                        // runs against it; Delete drops the work item entirely.
                                        mediaWork.plMedia = plMedia;
                                        break;

                                    case ChangeType.Delete:
                                        dataListToMassage.Remove(current);
                                        break;

                                    default:
                                        throw new ArgumentOutOfRangeException();
                                }
                            }
                        }

                        current = next;
                    }
                }
                // Cleared after one pass, so each change applies only to work queued at that
                // moment and has no effect on later AddWork calls.
                changeList.Clear();
            }
        }

        public void UpdateMedia(IMedia media)
        {
            lock (changeList)
            {
                // May be called from other threads; the change is only recorded here and takes
                // effect at the next DoPostWork.
                changeList[media.Id] = new ListChange(media, ChangeType.Update);
            }
        }
        public void DeleteMedia(IMedia media)
        {
            lock (changeList)
            {
                changeList[media.Id] = new ListChange(media, ChangeType.Delete);
            }
        }
        #endregion
    }
}
