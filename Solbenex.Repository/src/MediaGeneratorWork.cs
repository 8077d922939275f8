/*
 * Produces and stores the thumbnail and metadata for one library media item as a unit of
 * background work. GenerateThumbnail first tries the stored thumbnail bytes. If there are none, it
 * renders a thumbnail from the file for pictures, video and music and saves a newly made one as
 * JPEG. It then adds the thumbnail to the shared ThumbnailCache and hands it to Notify.
 * GenerateMetadata fills in metadata once per item, and either method can add the item's Id to the
 * caller's failedIds set. DoNotify gives a finished thumbnail to the optional callback, or
 * disposes it when there is no callback.
 */
using System;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;

using Solbenex.Components.Common;
using Solbenex.PersistentMediaLibrary;

using Wintellect.PowerCollections;

namespace Solbenex.Repository
{
    class MediaGeneratorWork : MetadataGeneratorWork
    {
        /// <summary>
        /// Set only by the two-argument constructor; when true, GenerateThumbnail returns at once,
        /// so that work object produces metadata only.
        /// </summary>
        private bool skipThumbnailGeneration = false;
        internal PLMedia plMedia;
        /// <summary>
        /// Optional receiver for finished thumbnails; when it is null, DoNotify disposes the
        /// thumbnail instead.
        /// </summary>
        private ThumbnailUpdated<IMedia> ThumbnailUpdated { get; set; }

        /// <summary>
        /// Metadata-only variant: passes a null cache and callback to the full constructor and then
        /// turns thumbnail generation off, so GenerateThumbnail never reaches the null cache.
        /// </summary>
        internal MediaGeneratorWork(PLMedia plMedia, IPLSessionFactory sessionFactory) :
            this(plMedia, sessionFactory, null, null)
        {
            skipThumbnailGeneration = true;
        }

        internal MediaGeneratorWork(PLMedia plMedia, IPLSessionFactory sessionFactory, ThumbnailCache thumbnailCache, ThumbnailUpdated<IMedia> thumbnailUpdated) :
            base(sessionFactory, thumbnailCache)
        {
            this.plMedia = plMedia;
            this.ThumbnailUpdated = thumbnailUpdated;
        }

        public override string Id
        {
            get { return plMedia.Id; }
        }

        public override void GenerateThumbnail(Set<string> failedIds)
        {
            if (skipThumbnailGeneration)
                return;

            try
            {
                MediaThumbnailAccess mediaThumbnailAccess = new MediaThumbnailAccess(SessionFactory);
                Thumbnail thumbnail = null;
                // A stored thumbnail record is tried first; if its bytes come back null, thumbnail
                // stays null and the code falls through to generating one.
                if (plMedia.MediaData.Thumbnail != null)
                {
                    byte[] thumbnailBytes = mediaThumbnailAccess.GetById(plMedia.MediaData.Id);
                    if (thumbnailBytes != null)
                    {
                        thumbnail = new Thumbnail(thumbnailBytes);
                    } 
                }
                // Generation needs a readable item; types other than picture, video and music
                // leave thumbnail null, which takes the failure branch below.
                if (thumbnail == null && plMedia.CanRead)
                {
                    if (plMedia.Type == MediaType.Picture || plMedia.Type == MediaType.Video)
                    {
                        // we don't even bother checking the cache - it is only a cache of plMedia.MediaData.Thumbnail
                        thumbnail = Thumbnailer.Instance.GenerateThumbnail(plMedia);
                    }
                    else if(plMedia.Type == MediaType.Music)
                    {
                        thumbnail = GenerateAudioThumbnail(plMedia);
                    }
                }
                if (thumbnail != null)
                {
                    // The thumbnail is saved only when no record existed. If a record existed but
                    // its bytes were missing, the regenerated thumbnail is cached and announced
                    // but not saved again. The returned record's Thumbnail is copied back so the
                    // next run loads it instead of regenerating.
                    if (plMedia.MediaData.Thumbnail == null)
                    {
                        MediaData data = mediaThumbnailAccess.Add(plMedia.MediaData, MakeMediaThumbnail(thumbnail));
                        plMedia.MediaData.Thumbnail = data.Thumbnail;
                    }
                    ThumbnailCache.Add(Id, thumbnail);
                    Notify(thumbnail);
                }
                else
                {
                    // The failure is recorded both in the caller's set and on the stored MediaData
                    // through ThumbnailFailed, which is saved at once.
                    failedIds.Add(Id);
                    plMedia.MediaData.ThumbnailFailed = true;
                    MediaDataAccess mediaDataAccess = new MediaDataAccess(SessionFactory);
                    mediaDataAccess.SaveOrUpdate(plMedia.MediaData);
                }
            }
            catch (AppShutdownException)
            {
                // Expected when the app is shutting down
            }
            catch (Exception e)
            {
                // Unexpected errors are only logged; unlike the null-thumbnail case, the Id is not
                // added to failedIds here.
                ErrorLog.Default.WriteError(e, "Solbenex.Repository.MetadataGenerator.MediaGeneratorWork.GenerateThumbnail()");
            }
        }

        /// <summary>
        /// Tries an importer lookup first, but only when ApplicationId has exactly two
        /// dot-separated parts and the first is the expected prefix. A value with two dots gives
        /// three parts and skips the lookup. Otherwise, or when the lookup returns null, tag data
        /// is read from the media stream together with the file name.
        /// </summary>
        private static Thumbnail GenerateAudioThumbnail(IMedia media)
        {
            if (!string.IsNullOrEmpty(media.ApplicationId))
            {
                string[] sourceStrings = media.ApplicationId.Split('.');
                // for now only support itunes as a source.
                if (sourceStrings.Length == 2 && sourceStrings[0] == "itunes")
                {
                    string iTunesPersistentId = sourceStrings[1];
                    Thumbnail iTunesThumbnail = iTunesImporter.CreateThumbnail(iTunesPersistentId);
                    if (iTunesThumbnail != null)
                    {
                        return iTunesThumbnail;
                    }
                }
            }
            return Thumbnailer.GetAudioThumbnailFromTaglib(OpenMediaStream(media), media.FileName);
        }

        /// <summary>
        /// Opens the media with one retry: if the first OpenRead throws, it waits 100 ms, and if it
        /// returns null, it retries at once. The second attempt's result, including null or an
        /// exception, goes straight to the caller.
        /// </summary>
        private static Stream OpenMediaStream(IMedia media)
        {
            try
            {
                Stream ms = media.OpenRead();
                if (ms != null)
                    return ms;
            }
            catch (Exception)
            {
                Thread.Sleep(100);
            }
            return media.OpenRead();

        }

        public override void GenerateMetadata(Set<string> failedIds)
        {
            // Declared outside try so the catch block can log and record it; it is still null if
            // reading Id itself threw.
            string id = null;
            try
            {
                id = Id;
                if (plMedia.MediaData.Metadata != null && plMedia.MediaData.Metadata.HasMetadata)
                {
                    // Currently we can't determine metadata reader capabilities on a per-MediaData basis so that the lack
                    // of metadata may me caused by limitation of the metadata reader and not the actual file.
                    return;
                }

                plMedia.GenerateMetadata();
                // Music whose generated metadata reports no audio encoding counts as a failure
                // even though no exception occurred.
                if (plMedia.Type == MediaType.Music && plMedia.MediaData.Metadata != null && plMedia.MediaData.Metadata.AudioEncoding == AudioEncoding.None)
                {
                    failedIds.Add(id);
                }
            }
            catch (AppShutdownException)
            {
                // Expected when the app is shutting down
            }
            catch (Exception e)
            {
                // The Id is recorded as failed here too, so callers see both thrown errors and
                // music without a detected encoding.
                ErrorLog.Default.WriteError(e, "Failed to generate metadata for: " + id);
                failedIds.Add(id);
            }
        }

        /// <summary>
        /// Ownership of the thumbnail passes to the callback; with no callback it is disposed here
        /// so it is not left undisposed.
        /// </summary>
        public override void DoNotify(Thumbnail thumbnail)
        {
            if (ThumbnailUpdated != null)
            {
                ThumbnailUpdated(thumbnail, plMedia);
            }
            else
            {
                thumbnail.Dispose();
            }
        }

        /// <summary>
        /// Stored form of the thumbnail: JPEG-encoded bytes linked to this item's MediaData.
        /// </summary>
        private MediaThumbnail MakeMediaThumbnail(Thumbnail thumbnail)
        {
            return new MediaThumbnail
            {
                MediaData = plMedia.MediaData,
                Thumbnail = thumbnail.GetBytes(ImageFormat.Jpeg)
            };
        }
    }
}
