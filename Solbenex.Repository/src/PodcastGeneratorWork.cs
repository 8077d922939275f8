/*
 * Loads or fetches a podcast's artwork as background work and stores it as the playlist thumbnail.
 * GenerateThumbnail reads the stored bytes when the record already has a thumbnail, and otherwise
 * downloads the feed image and resizes it. A thumbnail it obtains is saved, cached under the
 * podcast Id and passed to Notify. Metadata generation does nothing for podcasts, and failures are
 * logged but never added to failedIds.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

using Solbenex.Components.Common;
using Solbenex.PersistentMediaLibrary;
using Wintellect.PowerCollections;


namespace Solbenex.Repository
{
    class PodcastGeneratorWork : MetadataGeneratorWork
    {
        private readonly PLPodcast plPodcast;
        private readonly PlaylistData playlistData;
        private ThumbnailUpdated<IPlaylist> ThumbnailUpdated { get; set; }
        /// <summary>
        /// Downloaded images are resized to this 256 by 256 Size.
        /// </summary>
        private const int MaxThumbnailTileDimensions = 256;
        private static readonly Size ThumbnailSize = new Size(MaxThumbnailTileDimensions, MaxThumbnailTileDimensions);

        internal PodcastGeneratorWork(PLPodcast plPodcast, IPLSessionFactory sessionFactory, ThumbnailCache thumbnailCache, ThumbnailUpdated<IPlaylist> thumbnailUpdated) :
            base(sessionFactory, thumbnailCache)
        {
            this.plPodcast = plPodcast;
            this.ThumbnailUpdated = thumbnailUpdated;
            // The same record viewed as PlaylistData, the type the thumbnail data access and
            // stored thumbnail use.
            playlistData = plPodcast.PodcastData as PlaylistData;
        }

        public override string Id
        {
            get { return plPodcast.Id; }
        }

        public override void GenerateThumbnail(Set<string> failedIds)
        {
            // A single catch logs every exception, including the shutdown exception that
            // MediaGeneratorWork handles on its own.
            try
            {
                PlaylistThumbnailAccess playlistThumbnailAccess = new PlaylistThumbnailAccess(SessionFactory);
                Thumbnail thumbnail;
                if (playlistData.Thumbnail != null)
                {
                    byte[] thumbnailBytes = playlistThumbnailAccess.GetByImportId(plPodcast.PodcastData.ImportId);
                    thumbnail = new Thumbnail(thumbnailBytes);
                }
                else
                {
                    thumbnail = DownloadThumbnail();
                }
                // A null result, from a missing image URL or a download that returned nothing,
                // leaves nothing recorded.
                if (thumbnail != null)
                {
                    // Add is called whether the thumbnail came from storage or was just
                    // downloaded.
                    playlistThumbnailAccess.Add(playlistData, MakePodcastThumbnail(thumbnail));
                    ThumbnailCache.Add(Id, thumbnail);
                    Notify(thumbnail);
                }
            }
            catch (Exception e)
            {
                ErrorLog.Default.WriteError(e, "LanviRo.Desktop.Classes.MetadataGenerator.GenerateMetdata()");
            }
        }

        public override void GenerateMetadata(Set<string> failedIds)
        {
            // nothing to do - podcasts don't have metadata
        }

        /// <summary>
        /// Same ownership rule as the media work: the callback takes the thumbnail, and with no
        /// callback it is disposed.
        /// </summary>
        public override void DoNotify(Thumbnail thumbnail)
        {
            if (ThumbnailUpdated != null)
            {
                ThumbnailUpdated(thumbnail, plPodcast);
            }
            else
            {
                thumbnail.Dispose();
            }
        }

        /// <summary>
        /// The image bytes are JPEG; the image and anchor URIs are stored as absolute strings, or
        /// null when the feed image lacks them.
        /// </summary>
        private PlaylistThumbnail MakePodcastThumbnail(Thumbnail thumbnail)
        {
            return new PlaylistThumbnail
            {
                PlaylistData = playlistData,
                Thumbnail = thumbnail.GetBytes(ImageFormat.Jpeg),
                ThumbnailUri = plPodcast.PodcastData.Image.ImageUrl != null ? plPodcast.PodcastData.Image.ImageUrl.AbsoluteUri : null,
                Alt = plPodcast.PodcastData.Image.Alt,
                Anchor = plPodcast.PodcastData.Image.ImageAnchor != null ? plPodcast.PodcastData.Image.ImageAnchor.AbsoluteUri : null,
            };
        } 

        /// <summary>
        /// Returns null when the podcast yields no image; otherwise wraps it and resizes it to
        /// ThumbnailSize.
        /// </summary>
        private Thumbnail DownloadThumbnail()
        {
            Thumbnail thumbnail = null;
            Image image = plPodcast.DownloadThumbnail();
            if (image != null)
            {
                thumbnail = new Thumbnail(image);
                thumbnail.Resize(ThumbnailSize);
            }
            return thumbnail;
        }
    }
}
