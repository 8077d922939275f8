using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Solbenex.Components.Common;
using Solbenex.Components.Transcode;
using Solbenex.Repository.Properties;

namespace Solbenex.Repository
{
    /// <summary>
    /// Makes the thumbnails of media and albums that have no stored picture of their own: pictures
    /// are scaled down, songs show the artwork in their tags and videos a frame the transcoder
    /// decodes. Made thumbnails are kept in a cache on disk (Cache), album artwork in memory. When
    /// a caller passes a callback, the thumbnail is made on a background thread, the default
    /// picture of the media type is returned meanwhile, and the callback gets the made one.
    /// </summary>
    public sealed class Thumbnailer : IThumbnailer, IDisposable
    {
        /// <summary>
        /// Made thumbnails fit into this size, keeping their proportions.
        /// </summary>
        private static readonly Size ThumbnailSize = new Size(160, 160);

        private readonly ThumbnailCache cache;
        private readonly AlbumArtworkCache albumArtworkCache = new AlbumArtworkCache();
        private readonly Dictionary<MediaType, Thumbnail> defaults = new Dictionary<MediaType, Thumbnail>();
        private readonly Worker worker;

        private Thumbnailer()
        {
            cache = new ThumbnailCache("DeviceThumbnails", false);
            worker = new Worker(this);
        }

        private class Nested
        {
            // explicit static constructor keeps the type from being marked beforefieldinit
            static Nested()
            {
            }

            internal static readonly Thumbnailer instance = new Thumbnailer();
        }

        public static Thumbnailer Instance
        {
            get { return Nested.instance; }
        }

        /// <summary>
        /// Thumbnails of media, keyed by media id. Media types that find their picture themselves
        /// (device thumbnails, iPod artwork) store it here too.
        /// </summary>
        internal ThumbnailCache Cache
        {
            get { return cache; }
        }

        /// <summary>
        /// The cached thumbnail of the media, else one made now (no callback) or on the background
        /// thread (callback; the default picture is returned meanwhile). Media that cannot be read
        /// or gives no picture shows the default picture of its type.
        /// </summary>
        public Thumbnail GetThumbnail(IMedia media, ThumbnailUpdated<IMedia> thumbnailUpdated)
        {
            if (cache.Contains(media.Id))
            {
                return cache.Get(media.Id);
            }
            if (media.CanRead)
            {
                if (thumbnailUpdated != null)
                {
                    worker.AddLast(new Request(media, thumbnailUpdated));
                }
                else
                {
                    Thumbnail thumbnail = MakeAndCache(media);
                    if (thumbnail != null)
                    {
                        return thumbnail;
                    }
                }
            }
            return GetDefaultForMedia(media.Type);
        }

        /// <summary>
        /// A library podcast's picture, made from its feed image by the metadata generator (the
        /// default podcast picture is returned meanwhile).
        /// </summary>
        internal Thumbnail GetThumbnail(PLPodcast podcast, ThumbnailUpdated<IPlaylist> thumbnailUpdated)
        {
            return MetadataGenerator.Instance.GetThumbnail(podcast, thumbnailUpdated);
        }

        /// <summary>
        /// The album's artwork, cached in memory until the album changes; null when it has none.
        /// Encrypted artwork is read through GResourceAdapter.
        /// </summary>
        public Thumbnail GetThumbnail(IAlbum album)
        {
            Thumbnail thumbnail = albumArtworkCache.TryGet(album);
            if (thumbnail != null)
            {
                return thumbnail;
            }
            IResource artwork = album.Artwork;
            if (artwork == null)
            {
                return null;
            }
            if (artwork.IsEncrypted)
            {
                artwork = new GResourceAdapter(artwork);
            }
            try
            {
                Stream stream = artwork.OpenRead();
                if (stream == null)
                {
                    return null;
                }
                thumbnail = new Thumbnail(stream, ThumbnailSharing.Private);
            }
            catch (Exception ex)
            {
                ErrorLog.Default.WriteError(ex, "Thumbnailer: artwork of album " + album.AlbumId);
                return null;
            }
            albumArtworkCache.Add(album, thumbnail);
            return thumbnail;
        }

        /// <summary>
        /// Drops the album's cached artwork, so the next request reads it again.
        /// </summary>
        public void Invalidate(IAlbum album)
        {
            albumArtworkCache.Invalidate(album);
        }

        /// <summary>
        /// Makes a thumbnail from the media's content: a picture scaled down, a song's tag artwork
        /// or a video frame. Null when the media gives none or reading it fails (logged).
        /// </summary>
        public Thumbnail GenerateThumbnail(IMedia media)
        {
            try
            {
                switch (media.Type)
                {
                    case MediaType.Image:
                        using (Stream stream = media.OpenRead())
                        using (Image image = Image.FromStream(stream))
                        {
                            return new Thumbnail(CommonFunctions.ResizeImage(image, ThumbnailSize, true));
                        }
                    case MediaType.Audio:
                        return GetAudioThumbnailFromTaglib(media.OpenRead(), media.FileName);
                    case MediaType.Video:
                        return DecodeVideoThumbnail(media);
                }
            }
            catch (AppShutdownException)
            {
                throw;
            }
            catch (Exception ex)
            {
                ErrorLog.Default.WriteError(ex, "Thumbnailer.GenerateThumbnail: " + media.Id);
            }
            return null;
        }

        /// <summary>
        /// The default picture of a media type; each call returns a clone of one shared default,
        /// so SameImage tells a default apart from a media's own picture.
        /// </summary>
        public Thumbnail GetDefaultForMedia(MediaType mediaType)
        {
            switch (mediaType)
            {
                case MediaType.Video:
                case MediaType.Image:
                case MediaType.Podcast:
                case MediaType.Album:
                    return GetDefault(mediaType);
                default:
                    return GetDefault(MediaType.Audio);
            }
        }

        public Thumbnail GetDefaultForPodcast()
        {
            return GetDefault(MediaType.Podcast);
        }

        private Thumbnail GetDefault(MediaType mediaType)
        {
            lock (defaults)
            {
                Thumbnail thumbnail;
                if (!defaults.TryGetValue(mediaType, out thumbnail))
                {
                    thumbnail = new Thumbnail(GetDefaultImage(mediaType), ThumbnailSharing.Shared, true);
                    defaults[mediaType] = thumbnail;
                }
                return (Thumbnail)thumbnail.Clone();
            }
        }

        private static Bitmap GetDefaultImage(MediaType mediaType)
        {
            switch (mediaType)
            {
                case MediaType.Video:
                    return Resources.DefaultVideoThumbnail;
                case MediaType.Image:
                    return Resources.DefaultImageThumbnail;
                case MediaType.Podcast:
                    return Resources.DefaultPodcastThumbnail;
                case MediaType.Album:
                    return Resources.DefaultAlbumThumbnail;
                default:
                    return Resources.DefaultAudioThumbnail;
            }
        }

        /// <summary>
        /// Lets the user pick a picture, starting in the given folder; null when the user cancels.
        /// A file that is not a picture throws OutOfMemoryException, as GDI+ reports it.
        /// </summary>
        public static Thumbnail LoadThumbnailFile(string folder)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.InitialDirectory = folder;
                dialog.Filter = Resources.ThumbnailFileFilter;
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return null;
                }
                using (Image image = Image.FromFile(dialog.FileName))
                {
                    return new Thumbnail(new Bitmap(image));
                }
            }
        }

        /// <summary>
        /// The first picture in the tags of a song, read from the stream (the file name tells the
        /// format); null when it has none. The stream is closed.
        /// </summary>
        public static Thumbnail GetAudioThumbnailFromTaglib(Stream stream, string fileName)
        {
            using (stream)
            using (TagLib.File file = TagLib.File.Create(new TagLibStreamAbstraction(fileName, stream)))
            {
                TagLib.IPicture[] pictures = file.Tag.Pictures;
                if (pictures == null || pictures.Length == 0)
                {
                    return null;
                }
                return new Thumbnail(pictures[0].Data.Data);
            }
        }

        /// <summary>
        /// Has the transcoder decode a frame of the video into a file in the transcoder's temp
        /// folder and reads it back.
        /// </summary>
        private static Thumbnail DecodeVideoThumbnail(IMedia media)
        {
            string folder = TranscoderTempFolder.GetPath();
            Directory.CreateDirectory(folder);
            string filePath = Path.Combine(folder, Guid.NewGuid().ToString("N") + ".jpg");
            try
            {
                using (Stream stream = media.OpenRead())
                {
                    new Transcoder().DecodeThumbnail(media.Metadata, stream, filePath, ThumbnailSize.Width, ThumbnailSize.Height);
                }
                if (!File.Exists(filePath))
                {
                    return null;
                }
                return new Thumbnail(File.ReadAllBytes(filePath));
            }
            finally
            {
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
            }
        }

        private Thumbnail MakeAndCache(IMedia media)
        {
            Thumbnail thumbnail = GenerateThumbnail(media);
            if (thumbnail != null)
            {
                cache.Add(media.Id, thumbnail);
            }
            return thumbnail;
        }

        public void Dispose()
        {
            worker.Dispose();
            cache.Dispose();
        }

        /// <summary>
        /// A thumbnail asked for with a callback.
        /// </summary>
        private sealed class Request
        {
            public readonly IMedia Media;
            public readonly ThumbnailUpdated<IMedia> ThumbnailUpdated;

            public Request(IMedia media, ThumbnailUpdated<IMedia> thumbnailUpdated)
            {
                Media = media;
                ThumbnailUpdated = thumbnailUpdated;
            }
        }

        /// <summary>
        /// Makes the requested thumbnails at below-normal priority and hands each to its callback;
        /// media that gives none gets no callback and keeps its default picture.
        /// </summary>
        private sealed class Worker : LinkedListWorkThread<Request>
        {
            private readonly Thumbnailer thumbnailer;

            public Worker(Thumbnailer thumbnailer)
                : base(true, ThreadPriority.BelowNormal)
            {
                this.thumbnailer = thumbnailer;
            }

            protected override void DoWork(Request request)
            {
                Thumbnail thumbnail = thumbnailer.cache.Contains(request.Media.Id)
                    ? thumbnailer.cache.Get(request.Media.Id)
                    : thumbnailer.MakeAndCache(request.Media);
                if (thumbnail != null)
                {
                    request.ThumbnailUpdated(thumbnail, request.Media);
                }
            }
        }
    }
}
