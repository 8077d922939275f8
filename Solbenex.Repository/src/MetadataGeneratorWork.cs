/*
 * Abstract base for queued thumbnail and metadata work items, holding the session factory and
 * thumbnail cache that subclasses use. A subclass that calls Notify has a copy of its thumbnail
 * kept. DoPostWork later removes each queued item whose Id matches and hands DoNotify a fresh copy
 * of that thumbnail. The kept copy is released on disposal.
 */
using System.Collections.Generic;
using Solbenex.Components.Common;
using Solbenex.PersistentMediaLibrary;
using Wintellect.PowerCollections;

namespace Solbenex.Repository
{
    internal abstract class MetadataGeneratorWork : DisposableBase, IMetadataGeneratorWork
    {
        private Thumbnail notifyThumbnail;

        protected MetadataGeneratorWork(IPLSessionFactory sessionFactory, ThumbnailCache thumbnailCache)
        {
            SessionFactory = sessionFactory;
            this.ThumbnailCache = thumbnailCache;
        }

        public abstract string Id { get; }

        public abstract void GenerateThumbnail(Set<string> failedIds);

        public abstract void GenerateMetadata(Set<string> failedIds);

        public abstract void DoNotify(Thumbnail thumbnail);

        protected IPLSessionFactory SessionFactory { get; private set; }

        protected ThumbnailCache ThumbnailCache { get; private set; }

        public virtual void DoPostWork(IMetadataGeneratorWork data, LinkedList<IMetadataGeneratorWork> dataListToMassage)
        {
            // The next node is captured before any removal, so unlinking the current node does not
            // break the walk.
            LinkedListNode<IMetadataGeneratorWork> node = dataListToMassage.First;
            while (node != null)
            {
                LinkedListNode<IMetadataGeneratorWork> next = node.Next;
                IMetadataGeneratorWork work = node.Value;
                if (work == null)
                {
                    // A null entry ends the scan early and leaves the remaining nodes unprocessed.
                    return;
                }
                if (notifyThumbnail != null && work.Id.Equals(data.Id))
                {
                    dataListToMassage.Remove(node);
                    // Each removed item gets its own clone, so DoNotify can dispose what it
                    // receives without affecting the kept copy.
                    DoNotify((Thumbnail)notifyThumbnail.Clone());
                }
                node = next;
            }
        }

        protected void Notify(Thumbnail thumbnail)
        {
            // The copy is kept for DoPostWork, because DoNotify may dispose the thumbnail passed
            // to it.
            notifyThumbnail = (Thumbnail)thumbnail.Clone();
            DoNotify(thumbnail);
        }

        protected override void Dispose(bool disposing)
        {
            if (notifyThumbnail != null)
            {
                notifyThumbnail.Dispose();
            }
        }
    }
}
