/*
 * Translates library media and playlists into the record types stored by ProxyDatabase, and back
 * again. CreateRecord stamps a new signature and import date, then hands off to UpdateRecord.
 * UpdateRecord copies type, location, sizes and the type-specific metadata. It then either takes
 * user-editable fields from a source media item through CopyMutableMetadata or registers artist,
 * genre and album from the metadata. AsMetadata rebuilds an IMetadata from a record, GetLocation
 * derives the stored relative path from a media URI or its id, and the collection methods pair
 * create with update in the same way for playlists and podcasts.
 */
using System;
using System.Text.RegularExpressions;
using Solbenex.Components.Common;
using NHibernate;
using System.IO;
using System.Web;
using System.Drawing;
using Solbenex.PersistentMediaLibrary;
using System.Collections.Generic;

namespace Solbenex.Repository
{
    /// <summary>
    /// utility methods for proxy objects
    /// </summary>
    static class ProxyUtility
    {
        /// <summary>
        /// Create a new MediaRecord for this MediaRecord
        /// </summary>
        /// <param name="database"></param>
        /// <param name="session"></param>
        /// <param name="media"></param>
        /// <param name="metadata"></param>
        /// <param name="sourceMedia">Potential source of metadata</param>
        /// <returns></returns>
        public static MediaRecord CreateRecord(ProxyDatabase database, ISession session, IMedia media, IMetadata metadata, IMedia sourceMedia)
        {
            // Signature and ImportDate are set only here; UpdateRecord never touches them, so they
            // survive later updates.
            var record = new MediaRecord();
            record.Signature = Guid.NewGuid().ToString();
            record.ImportDate = DateTime.Now;

            UpdateRecord(database, session, media, metadata, record, sourceMedia);
            return record;
        }

        /// <summary>
        /// update a media record based on Media and Metadata
        /// </summary>
        /// <param name="database"></param>
        /// <param name="session"></param>
        /// <param name="media"></param>
        /// <param name="metadata"></param>
        /// <param name="mediaRecord"></param>
        /// <param name="sourceMedia"></param>
        public static void UpdateRecord(ProxyDatabase database, ISession session, IMedia media, IMetadata metadata, MediaRecord mediaRecord, IMedia sourceMedia)
        {
            mediaRecord.Type = media.Type;
            // On Android devices the stored id passes through ZeroOutCreationDateInMediaId;
            // otherwise the id is kept as it is.
            mediaRecord.MediaId = GetAndroidFriendlyMediaId(database, media.Id);
            mediaRecord.Location = GetLocation(media);
            mediaRecord.CreationDate = media.CreationDate;
            mediaRecord.ModificationDate = media.ModificationDate;
            mediaRecord.Size = (long)media.Size;

            mediaRecord.IsProtected = media.Protected;
            // A source item's title wins here. CopyMutableMetadata may later replace it with the
            // source metadata title when that title is non-empty.
            mediaRecord.Title = (sourceMedia != null) ? sourceMedia.Title : media.Title;

            mediaRecord.ContainerFormat = metadata.FileFormat;
            // The cast binds to Seconds before the multiply, so any fraction of a second is
            // dropped: if Seconds were 2.7, the stored value would be 2000, not 2700.
            mediaRecord.Duration = (long)metadata.Duration.Seconds * 1000;
            mediaRecord.AverageBitrate = (int)metadata.AverageBitrate;
            mediaRecord.HasAudio = metadata.HasAudio;

            // blank out the album and artist to start with (gets correct later)
            mediaRecord.Album = null;
            mediaRecord.Artist = null;
            mediaRecord.Genre = null;
            // Properties is cleared and not rebuilt anywhere in this method.
            mediaRecord.Properties = null;

            switch (media.Type)
            {
                case MediaType.VIDEO:
                    // Each branch reads only the metadata section for its own type; record fields
                    // that belong to other types keep whatever they held.
                    mediaRecord.VideoEncoding = metadata.VideoMetadata.Encoding;
                    mediaRecord.Width = metadata.VideoMetadata.Width;
                    mediaRecord.Height = metadata.VideoMetadata.Height;
                    mediaRecord.PixelAspectRatio = metadata.VideoMetadata.PixelAspectRatio;
                    mediaRecord.DisplayAspectRatio = metadata.VideoMetadata.DisplayAspectRatio;
                    mediaRecord.VideoDuration = (int)metadata.VideoMetadata.Duration.Seconds * 1000;
                    mediaRecord.TicksPerFrame = metadata.VideoMetadata.FrameRate.TicksPerFrame;
                    mediaRecord.VideoAverageBitrate = (int)metadata.VideoMetadata.AverageBitrate;
                    mediaRecord.Profile = metadata.VideoMetadata.Profile;
                    mediaRecord.Level = metadata.VideoMetadata.Level;
                    break;

                case MediaType.AUDIO:
                    mediaRecord.AudioDuration = (int)metadata.AudioMetadata.Duration.Seconds * 1000;
                    mediaRecord.AudioEncoding = metadata.AudioMetadata.Encoding;
                    mediaRecord.Bitrate = (int)metadata.AudioMetadata.Bitrate;
                    mediaRecord.SampleRate = metadata.AudioMetadata.SampleRate;
                    mediaRecord.SampleSize = metadata.AudioMetadata.SampleSize;
                    mediaRecord.Channels = metadata.AudioMetadata.Channels;

                    // track number includes a 3-digit hundreds number that encodes the actual disc number.
                    // This is necessary to avoid collisions between disc1/track3 and disc2/track3
                    // which both encode to "3" for track number.
                    var discNumber = Math.Min(metadata.AudioMetadata.DiscNumber, 9);
                    // Clamping keeps the disc digit in 1..9, so disc 0 becomes 1 and disc 12
                    // becomes 9. Disc 2 track 3 is stored as 2003, and disc 0 track 7 as 1007.
                    discNumber = Math.Max(discNumber, 1);
                    mediaRecord.TrackNumber = discNumber * 1000 + metadata.AudioMetadata.TrackNumber;
                    mediaRecord.AlbumTrackCount = metadata.AudioMetadata.AlbumTrackCount;
                    break;

                case MediaType.IMAGE:
                    mediaRecord.ImageEncoding = metadata.ImageMetadata.Encoding;
                    mediaRecord.Width = metadata.ImageMetadata.Width;
                    mediaRecord.Height = metadata.ImageMetadata.Height;
                    mediaRecord.PixelAspectRatio = metadata.ImageMetadata.PixelAspectRatio;
                    mediaRecord.DisplayAspectRatio = metadata.ImageMetadata.DisplayAspectRatio;
                    break;

                // Any other type, such as PROGRAM_CONTENT, throws here, after the common fields
                // have already been written to the record.
                default: throw new ArgumentOutOfRangeException("media");
            }

            if (sourceMedia != null)
            {
                // With a source item, title, artist, genre, album and play statistics come from
                // it. Without one, only video and audio get artist, genre and album from the
                // metadata, and images keep the nulls set above.
                CopyMutableMetadata(database, session, sourceMedia, mediaRecord);
            }
            else if (media.Type == MediaType.VIDEO || media.Type == MediaType.AUDIO)
            {
                mediaRecord.ArtistRecord = database.AddArtist(session, metadata.Artist);
                mediaRecord.GenreRecord = database.AddGenre(session, metadata.Genre);
                mediaRecord.AlbumRecord = database.AddAlbum(session, metadata.Album, metadata.AlbumArtist);
            }

            // fix podcast properties
            var podcastMedia = sourceMedia as IPodcastMedia;
            // Podcast fields come only from a source item that implements IPodcastMedia; the media
            // being recorded is not checked.
            if (podcastMedia != null)
            {
                mediaRecord.Synopsis = podcastMedia.Synopsis;
                mediaRecord.PublicationDate = podcastMedia.PublicationDate;
                mediaRecord.ThumbnailUrl = podcastMedia.ThumbnailUri;
                mediaRecord.Author = podcastMedia.Author;
                mediaRecord.ContentType = podcastMedia.ContentType;
                mediaRecord.SourceUri = podcastMedia.SourceUri;
                mediaRecord.Kind = MediaKind.Podcast;
            }
            else
            {
                // Without podcast source data, the location decides. The pattern needs a Podcasts/
                // folder followed by a final name with no further slash, matched
                // case-insensitively, so music/podcasts/ep1.mp3 counts as a podcast but
                // podcasts/show/ep1.mp3 does not.
                var podcastMatch = Regex.Match(mediaRecord.Location, @".*Podcasts/[^/]+$", RegexOptions.IgnoreCase);
                mediaRecord.Kind = podcastMatch.Success ? MediaKind.Podcast : MediaKind.Regular;
            }
        }

        internal static string GetAndroidFriendlyMediaId(ProxyDatabase database, string mediaId)
        {
            var androidFriendlyMediaId = mediaId;
            if (database.IsAndroidDevice)
            {
                androidFriendlyMediaId = Utilities.ZeroOutCreationDateInMediaId(androidFriendlyMediaId);
            }
            return androidFriendlyMediaId;
        }

        /// <summary>
        /// Copy mutable metadata from source media into target proxy media
        /// This should go away in the future. 
        /// </summary>
        /// <param name="sourceMedia"></param>
        /// <param name="targetMedia"></param>
        public static void CopyMutableMetadataHack(IMedia sourceMedia, ProxyMedia targetMedia)
        {
            // targetMedia must belong to a ProxyMediaRepository, or this cast throws.
            var mediaRepository = (ProxyMediaRepository)targetMedia.MediaRepository;

            // The reload, the copy and the Update all run in the one session that Transact passes
            // in.
            mediaRepository.Transact(delegate(ISession session)
            {
                var mediaRecord = targetMedia.Record;

                // update from session
                mediaRecord = mediaRepository.Database.GetByRecordId<MediaRecord>(session, mediaRecord.Id);

                if (mediaRecord == null) // ?? this should be overkill but there were instances where the record was not existing
                    return;
                // The freshly loaded record replaces the one held by targetMedia before copying,
                // so the in-memory object and the saved row match.
                targetMedia.Record = mediaRecord;

                // If the reload found nothing, nothing is copied or updated.
                CopyMutableMetadata(mediaRepository.Database, session, sourceMedia, mediaRecord);
                // Update hands the changed record to this session to be saved.
                session.Update(mediaRecord);
            });
        }

        /// <summary>
        /// copy mutable metadata from a media item to another
        /// </summary>
        /// <param name="database"></param>
        /// <param name="session"></param>
        /// <param name="sourceMedia"></param>
        /// <param name="mediaRecord">the media record that is the target of the copy</param>
        private static void CopyMutableMetadata(ProxyDatabase database, ISession session, IMedia sourceMedia, MediaRecord mediaRecord)
        {
            var sourceMetadata = sourceMedia.Metadata;

            // An empty source title never blanks an existing one.
            if (!String.IsNullOrEmpty(sourceMetadata.Title))
                mediaRecord.Title = sourceMetadata.Title;

            // Images and program content take only the title; artist, album, play counts and
            // rating are left as they were.
            if ((sourceMetadata.Type == MediaType.IMAGE) || (sourceMetadata.Type == MediaType.PROGRAM_CONTENT))
                return;

            mediaRecord.ArtistRecord = database.AddArtist(session, sourceMetadata.Artist);
            mediaRecord.GenreRecord = database.AddGenre(session, sourceMetadata.Genre);
            // Album data on the source media, when present, takes precedence over the album fields
            // in its metadata.
            mediaRecord.AlbumRecord = sourceMedia.AlbumData != null
                                          ? database.AddAlbum(session, sourceMedia.AlbumData.Name, sourceMedia.AlbumData.Artist)
                                          : database.AddAlbum(session, sourceMetadata.Album, sourceMetadata.AlbumArtist);
            // AlbumTrackCount is read from the audio section even when the source is a video.
            mediaRecord.AlbumTrackCount = sourceMetadata.AudioMetadata.AlbumTrackCount;

            // Last play date and play count only move forward: a record with 10 plays copied from
            // a source with 4 keeps 10. Play position and rating, by contrast, are always
            // overwritten.
            if (mediaRecord.LastPlayDate < sourceMedia.LastPlayDate)
                mediaRecord.LastPlayDate = sourceMedia.LastPlayDate;

            mediaRecord.LastPlayPosition = sourceMedia.LastPlayPosition;

            if (mediaRecord.PlayCount < sourceMedia.PlayCount)
                mediaRecord.PlayCount = sourceMedia.PlayCount;

            mediaRecord.Rating = sourceMedia.Rating;

            // Audio takes the disc-times-1000 encoding of UpdateRecord, so disc 2 track 3 stores
            // 2003 here too.
            mediaRecord.TrackNumber = (mediaRecord.Type == MediaType.AUDIO)
                ? Math.Max(Math.Min(sourceMetadata.AudioMetadata.DiscNumber, 9), 1) * 1000 + sourceMetadata.AudioMetadata.TrackNumber
                : sourceMetadata.AudioMetadata.TrackNumber;
        }

        public static IMetadata AsMetadata(MediaRecord mediaRecord)
        {
            IMetadata metadata = new Metadata();
            metadata.Type = mediaRecord.Type;
            metadata.FileFormat = mediaRecord.ContainerFormat;
            // Converts milliseconds back to seconds as a fractional value, so 2000 becomes 2.0.
            metadata.Duration = (Time)(mediaRecord.Duration / 1000.0);
            metadata.AverageBitrate = mediaRecord.AverageBitrate;
            metadata.HasAudio = mediaRecord.HasAudio;

            metadata.Title = mediaRecord.Title;
            // Artist, album and genre stay unset when their record links are null.
            if (mediaRecord.ArtistRecord != null)
                metadata.Artist = mediaRecord.ArtistRecord.Name;
            if (mediaRecord.AlbumRecord != null)
            {
                metadata.Album = mediaRecord.AlbumRecord.Name;
                // setting Album Artist only if it exists and is different from artist
                var albumArtist = mediaRecord.AlbumRecord.ArtistRecord;
                if (albumArtist != null && !AlbumUtility.IsUnknownValue(albumArtist.Name))
                {
                    metadata.AlbumArtist = albumArtist.Name;
                }
            }
            if (mediaRecord.GenreRecord != null)
                metadata.Genre = mediaRecord.GenreRecord.Name;

            switch (mediaRecord.Type)
            {
                case MediaType.VIDEO:
                    metadata.VideoMetadata.Encoding = mediaRecord.VideoEncoding;
                    metadata.VideoMetadata.Width = mediaRecord.Width;
                    metadata.VideoMetadata.Height = mediaRecord.Height;
                    metadata.VideoMetadata.PixelAspectRatio = mediaRecord.PixelAspectRatio;
                    metadata.VideoMetadata.Duration = (Time)(mediaRecord.VideoDuration / 1000.0);
                    metadata.VideoMetadata.FrameRate = (FrameRate)mediaRecord.TicksPerFrame;
                    metadata.VideoMetadata.AverageBitrate = mediaRecord.VideoAverageBitrate;
                    metadata.VideoMetadata.Profile = mediaRecord.Profile;
                    metadata.VideoMetadata.Level = mediaRecord.Level;
                    break;

                case MediaType.AUDIO:
                    metadata.AudioMetadata.Encoding = mediaRecord.AudioEncoding;
                    metadata.AudioMetadata.Duration = (Time)(mediaRecord.AudioDuration / 1000.0);
                    metadata.AudioMetadata.Bitrate = mediaRecord.Bitrate;
                    metadata.AudioMetadata.SampleRate = mediaRecord.SampleRate;
                    metadata.AudioMetadata.SampleSize = mediaRecord.SampleSize;
                    metadata.AudioMetadata.Channels = mediaRecord.Channels;
                    // The stored track number keeps its disc-times-1000 encoding, so 2003 comes
                    // back as 2003, not 3.
                    metadata.AudioMetadata.TrackNumber = mediaRecord.TrackNumber;
                    metadata.AudioMetadata.AlbumTrackCount = mediaRecord.AlbumTrackCount;
                    break;

                case MediaType.IMAGE:
                    metadata.ImageMetadata.Encoding = mediaRecord.ImageEncoding;
                    metadata.ImageMetadata.Width = mediaRecord.Width;
                    metadata.ImageMetadata.Height = mediaRecord.Height;
                    metadata.ImageMetadata.PixelAspectRatio = mediaRecord.PixelAspectRatio;
                    metadata.ImageMetadata.DisplayAspectRatio = mediaRecord.DisplayAspectRatio;
                    break;

                default:
                    // Matches UpdateRecord, which also accepts only video, audio and image.
                    throw new InvalidOperationException("unsupported mediaType");
            }
            return metadata;
        }

        /// <summary>
        /// get associated album for a media record
        /// </summary>
        /// <param name="mediaRecord">MediaRecord for which to retrieve the album</param>
        /// <param name="mediaRepository"></param>
        /// <returns>the album or null</returns>
        public static IAlbum GetAlbumFor(MediaRecord mediaRecord, ProxyMediaRepository mediaRepository)
        {
            if (mediaRecord.AlbumRecord == null)
                return null;

            // Each call wraps the album record in a new ProxyAlbum.
            return new ProxyAlbum(mediaRecord.AlbumRecord, mediaRepository);
        }

        /// <summary>
        /// Determine the file path of a media item to using only information contained in IMedia
        /// </summary>
        /// <param name="media"></param>
        /// <returns></returns>
        internal static string GetLocation(IMedia media)
        {
            // Stays null when neither branch below finds a path; the id fallback then decides.
            string location = null;

            // use the path or query.path
            if (media.CanLocate && !string.IsNullOrEmpty(media.Location.ToString()))
            {
                var uri = media.Location;
                // The query is lowercased before it is parsed, so both the key PATH and its value
                // come out lowercase.
                var query = uri.Query.ToLower();
                if (query.StartsWith("?"))
                {
                    query = query.Substring(1);
                }
                var queryParams = ParseQueryString(query);

                // When Uri is a rooted local file such as c:\messwith\your\taps.mp3,
                // use the LocalPath to compute media.Location
                if (uri.IsFile && Path.IsPathRooted(uri.LocalPath))
                {
                    var pathRoot = Path.GetPathRoot(uri.LocalPath);
                    location = uri.LocalPath.Substring(pathRoot.Length).Replace('\\', '/');
                    location = ProxyDatabase.ToLowerASCII(location);
                }
                else if (queryParams.ContainsKey("path"))
                {
                    // Example: ?Path=%2FShows%2FA.mp4 lowercases to path=%2fshows%2fa.mp4, decodes
                    // to /shows/a.mp4 and is trimmed to shows/a.mp4.
                    location = queryParams["path"];
                    // trim leading slashes "///foo/bar.txt" => "foo/bar.txt"
                    while (location.StartsWith("/")) location = location.Substring(1);
                }
            }

            if (string.IsNullOrEmpty(location))
            {
                // Also reached when a path query held nothing but slashes, because trimming leaves
                // it empty.
                location = DeviceMedia.FilePathFromId(media.Id);
                location = ProxyDatabase.ToLowerASCII(location);
                // trim leading slashes "///foo/bar.txt" => "foo/bar.txt"
                if (!string.IsNullOrEmpty(location))
                {
                    while (location.StartsWith("/")) location = location.Substring(1);
                }
            }

            return location;
        }

        static Dictionary<string, string> ParseQueryString(string queryString)
        {
            var queryParams = new Dictionary<string, string>();
            if (!string.IsNullOrEmpty(queryString))
            {
                // Pairs without '=' are dropped, a value is cut at its second '=' (a=b=c yields
                // b), and a repeated name keeps its last value.
                var nameValuePairs = queryString.Split('&');
                foreach (string pair in nameValuePairs)
                {
                    var nameValue = pair.Split('=');
                    if (nameValue.Length >= 2)
                        queryParams[nameValue[0]] = HttpUtility.UrlDecode(nameValue[1]);
                }
            }
            return queryParams;
        }

        public static MediaCollectionRecord CreateMediaCollectionRecord(IPlaylist playlist)
        {
            var record = new MediaCollectionRecord();
            record.ImportDate = DateTime.Now;
            // As with media records, Signature and ImportDate are stamped only on creation.
            record.Signature = Guid.NewGuid().ToString();

            // set the track metadata
            record.Path = ProxyDatabase.ToLowerASCII(playlist.Id);

            UpdateMediaCollectionRecord(record, playlist);

            return record;
        }

        public static void UpdateMediaCollectionRecord(MediaCollectionRecord mediaCollectionRecord, IPlaylist playlist)
        {
            mediaCollectionRecord.Path = ProxyDatabase.ToLowerASCII(playlist.Id);
            mediaCollectionRecord.Name = playlist.Name;
            // Every update stamps the current time and clears Thumbnail and Properties.
            mediaCollectionRecord.ModificationDate = DateTime.Now;

            // port from MediaCollectionRecord
            mediaCollectionRecord.MediaCollectionType = playlist.CollectionType;
            mediaCollectionRecord.Thumbnail = null;
            mediaCollectionRecord.Properties = null;

            var podcast = playlist as IPodcast;
            if (podcast != null)
            {
                // podcast overrides the MediaCollectionRecord type
                mediaCollectionRecord.MediaCollectionType = MediaCollectionType.Podcast;
                // Podcasts get the Podcast type whatever CollectionType the playlist reports, and
                // their feed fields are copied here; other playlists leave these fields untouched.
                mediaCollectionRecord.Description = podcast.Description;
                mediaCollectionRecord.Homepage = podcast.Homepage;
                mediaCollectionRecord.Author = podcast.Author;
                mediaCollectionRecord.Language = podcast.Language;
                mediaCollectionRecord.Url = podcast.Url;
                mediaCollectionRecord.LastUpdate = podcast.LastUpdate;
            }
        }
    }
}
