/*
 * Queued work item that applies one supplied thumbnail to a batch of library media, or removes
 * their thumbnails, instead of generating anything. GenerateThumbnail first evicts every item from
 * the thumbnail cache. It then deletes the stored thumbnails when no thumbnail was given, or
 * caches the given one for each item and persists it as JPEG bytes. GenerateMetadata does nothing,
 * and DoNotify only disposes the thumbnail the base class hands it.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using Solbenex.Components.Common;
using Solbenex.PersistentMediaLibrary;
using Wintellect.PowerCollections;

namespace Solbenex.Repository
{
    internal class ApplyThumbnailWork : MetadataGeneratorWork
    {
        private readonly IList<PLMedia> plMediaList;
        private readonly Thumbnail updateThumbnail;
        /// <summary>
        /// Each instance gets its own GUID, so its Id differs from that of any other work built
        /// here.
        /// </summary>
        private readonly string id = Guid.NewGuid().ToString();

        internal ApplyThumbnailWork(IList<PLMedia> plMediaList, Thumbnail updateThumbnail, IPLSessionFactory sessionFactory, ThumbnailCache thumbnailCache) : base(sessionFactory, thumbnailCache)
        {
            this.plMediaList = plMediaList;
            this.updateThumbnail = updateThumbnail;
        }

        public override string Id
        {
            get { return id; }
        }

        public override void GenerateThumbnail(Set<string> failedIds)
        {
            try
            {
                MediaThumbnailAccess thumbnailAccess = new MediaThumbnailAccess(SessionFactory);
                List<MediaData> mediaDataList = new List<MediaData>(plMediaList.Count);

                foreach (PLMedia plMedia in plMediaList)
                {
                    // Invalidation runs for every item before either branch, so no stale cached
                    // thumbnail survives.
                    ThumbnailCache.Invalidate(plMedia.Id);

                    mediaDataList.Add(plMedia.MediaData);
                }

                if (updateThumbnail == null)
                {
                    // A null thumbnail means removal: the stored thumbnails for all collected
                    // media data are deleted in one call.
                    thumbnailAccess.Delete(mediaDataList);
                }
                else
                {
                    foreach (PLMedia plMedia in plMediaList)
                    {
                        ThumbnailCache.Add(plMedia.Id, updateThumbnail);
                    }
                    // The thumbnail is encoded to JPEG once, and the same bytes are stored for the
                    // whole list.
                    thumbnailAccess.Add(mediaDataList, updateThumbnail.GetBytes(ImageFormat.Jpeg));
                }
            }
            catch (AppShutdownException)
            {
            }
            catch (Exception ex)
            {
                // Other failures are logged and swallowed, so no exception reaches the caller and
                // failedIds stays untouched.
                ErrorLog.Default.WriteError(ex, "Solbenex.Repository.ApplyThumbnailWork.ApplyThumbnailWork.GenerateThumbnail()");
            }
        }

        public override void GenerateMetadata(Set<string> failedIds)
        {
        }

        public override void DoNotify(Thumbnail thumbnail)
        {
            thumbnail.Dispose();
        }
    }
}
