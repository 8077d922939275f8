using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Solbenex.Components.Common;

namespace Solbenex.PersistentMediaLibrary
{
    /// <summary>
    /// Helpers the importers share: how files become media Uris and records, how a record is
    /// compared with a fresh scan of its file, how tags become PLMetadata and albums, and how a
    /// scan's results are written.
    /// </summary>
    public static class PLImporterUtil
    {
        /// <summary>
        /// Scheme of the placeholder Uri given to media that has no file yet (a podcast episode not
        /// downloaded); MediaData.Uri is unique, so each placeholder holds a new GUID.
        /// </summary>
        private const string FakeUriPrefix = "urn:uuid:";

        private static readonly string[] iTunesExtensions =
            { ".mp3", ".m4a", ".m4p", ".m4b", ".aac", ".wav", ".aif", ".aiff", ".mp4", ".m4v", ".mov" };

        #region Uris and files

        /// <summary>
        /// The Uri a media record is stored under: an absolute Uri stays as it is (file://, http://),
        /// a file path becomes a file Uri of its full path.
        /// </summary>
        public static Uri MakeMediaDataUri(string path)
        {
            Uri uri;
            if (Uri.TryCreate(path, UriKind.Absolute, out uri))
                return uri;
            return new Uri(Path.GetFullPath(path));
        }

        public static Uri MakeFakeMediaDataUri()
        {
            return new Uri(FakeUriPrefix + Guid.NewGuid().ToString("D"));
        }

        public static bool HasFakeUri(MediaData mediaData)
        {
            return mediaData.Uri != null && mediaData.Uri.StartsWith(FakeUriPrefix, StringComparison.OrdinalIgnoreCase);
        }

        public static Uri GetMediaUri(MediaData mediaData)
        {
            return new Uri(mediaData.Uri);
        }

        /// <summary>
        /// The local path of the media's file; for a Uri that is not a file, its unescaped form.
        /// </summary>
        public static string GetFilePath(MediaData mediaData)
        {
            return GetMediaUri(mediaData).LocalPath;
        }

        /// <summary>
        /// The file behind a file Uri, or null when the Uri is not a file or the file is gone.
        /// </summary>
        public static FileInfo GetLocalFileInfo(Uri location)
        {
            if (location == null || !location.IsFile || !File.Exists(location.LocalPath))
                return null;
            return new FileInfo(location.LocalPath);
        }

        public static Stream OpenRead(string path)
        {
            return new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        }

        /// <summary>
        /// Points the record at the file's new place and stores it at once.
        /// </summary>
        public static void UpdateUri(IPLSessionFactory sessionFactory, MediaData mediaData, Uri toLocation, Uri fromLocation)
        {
            if (!string.Equals(mediaData.Uri, fromLocation.ToString(), StringComparison.Ordinal))
                ErrorLog.Default.WriteWarning(string.Format("Moving media {0}: stored uri is {1}", fromLocation, mediaData.Uri));
            mediaData.Uri = toLocation.ToString();
            new MediaDataAccess(sessionFactory).SaveOrUpdate(mediaData);
        }

        /// <summary>
        /// The date as the database keeps it (whole seconds), so a file's date compares equal to
        /// the one stored at its last import.
        /// </summary>
        public static DateTime GetDBModificationDate(FileInfo fileInfo)
        {
            return GetDBModificationDate(fileInfo.LastWriteTime);
        }

        public static DateTime GetDBModificationDate(DateTime dateTime)
        {
            return dateTime.NormalizeResolution();
        }

        /// <summary>
        /// Whether iTunes can take the media's file: the formats it plays (MP3, AAC/MP4, WAV, AIFF,
        /// QuickTime), told by the extension.
        /// </summary>
        public static bool IsITunesSupported(MediaData mediaData)
        {
            if (mediaData == null || string.IsNullOrEmpty(mediaData.Uri) || HasFakeUri(mediaData))
                return false;
            string extension = Path.GetExtension(GetFilePath(mediaData));
            foreach (string supported in iTunesExtensions)
            {
                if (string.Equals(extension, supported, StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            return false;
        }

        #endregion

        #region Comparing and copying records

        /// <summary>
        /// Same file facts: location, type, protection, size and modification date.
        /// </summary>
        public static bool BaseMediaSame(MediaData stored, MediaData scanned)
        {
            return stored.Uri == scanned.Uri
                   && stored.Type == scanned.Type
                   && stored.Protected == scanned.Protected
                   && stored.Size == scanned.Size
                   && stored.ModificationDate == scanned.ModificationDate;
        }

        /// <summary>
        /// Takes over the file facts BaseMediaSame compares; identity, dates added and play data
        /// stay.
        /// </summary>
        public static void CopyBaseMedia(MediaData stored, MediaData scanned)
        {
            stored.Uri = scanned.Uri;
            stored.Type = scanned.Type;
            stored.Protected = scanned.Protected;
            stored.Size = scanned.Size;
            stored.ModificationDate = scanned.ModificationDate;
        }

        /// <summary>
        /// Same values for what the user changes in the player: play count and rating.
        /// </summary>
        public static bool MutableMetadataSame(MediaData stored, MediaData scanned)
        {
            return stored.PlayCount == scanned.PlayCount && stored.Rating == scanned.Rating;
        }

        public static void CopyMutableMetadata(MediaData stored, MediaData scanned)
        {
            stored.PlayCount = scanned.PlayCount;
            stored.Rating = scanned.Rating;
        }

        #endregion

        #region Metadata and albums

        /// <summary>
        /// Reads the tags and stream properties of the media's file. A file that can't be read
        /// gives an empty PLMetadata (HasMetadata false) rather than an error, so the import goes on.
        /// </summary>
        public static PLMetadata ExtractMetadata(MediaData mediaData)
        {
            var metadata = new Metadata { Type = mediaData.Type };
            try
            {
                string path = GetFilePath(mediaData);
                using (Stream stream = OpenRead(path))
                {
                    SetMetadataFromTagLib(stream, path, metadata);
                }
            }
            catch (Exception e)
            {
                ErrorLog.Default.WriteWarning(e, "Reading tags of " + mediaData.Uri);
                return new PLMetadata { FileFormat = metadata.FileFormat };
            }
            return IMetadataToMetaData(metadata, mediaData.Type);
        }

        /// <summary>
        /// Fills metadata from the tags and stream properties TagLib finds in the stream; the file
        /// name tells TagLib the format. The file format is set from the extension first, so it is
        /// known even when the tags can't be read (TagLib's exception is passed on).
        /// </summary>
        public static void SetMetadataFromTagLib(Stream stream, string fileName, IMetadata metadata)
        {
            metadata.FileFormat = FileFormatFromName(fileName);

            using (TagLib.File file = TagLib.File.Create(new StreamAbstraction(fileName, stream)))
            {
                TagLib.Tag tag = file.Tag;
                metadata.Title = tag.Title;
                metadata.Artist = tag.FirstPerformer;
                metadata.Album = tag.Album;
                metadata.Genre = tag.FirstGenre;
                metadata.AlbumArtist = tag.FirstAlbumArtist;

                TagLib.Properties properties = file.Properties;
                if (properties == null)
                    return;

                Time duration = new Time(properties.Duration.TotalSeconds);
                metadata.Duration = duration;
                metadata.HasAudio = (properties.MediaTypes & TagLib.MediaTypes.Audio) != 0;
                metadata.AverageBitrate = properties.AudioBitrate * 1000L;

                IAudioMetadata audio = metadata.AudioMetadata;
                if (audio != null)
                {
                    audio.Duration = duration;
                    audio.Bitrate = properties.AudioBitrate * 1000L;
                    audio.SampleRate = properties.AudioSampleRate;
                    audio.SampleSize = properties.BitsPerSample;
                    audio.Channels = ChannelsFromCount(properties.AudioChannels);
                    audio.Encoding = AudioEncodingFromFormat(metadata.FileFormat);
                    audio.TrackNumber = (int)tag.Track;
                    audio.AlbumTrackCount = (int)tag.TrackCount;
                    audio.Composer = tag.FirstComposer;
                    audio.DiscNumber = (int)tag.Disc;
                    audio.DiscCount = (int)tag.DiscCount;
                    audio.Year = (int)tag.Year;
                    audio.BPM = (int)tag.BeatsPerMinute;
                }

                IVideoMetadata video = metadata.VideoMetadata;
                if (video != null && (properties.MediaTypes & TagLib.MediaTypes.Video) != 0)
                {
                    video.Duration = duration;
                    video.Width = properties.VideoWidth;
                    video.Height = properties.VideoHeight;
                }

                IImageMetadata image = metadata.ImageMetadata;
                if (image != null && (properties.MediaTypes & TagLib.MediaTypes.Photo) != 0)
                {
                    image.Width = properties.PhotoWidth;
                    image.Height = properties.PhotoHeight;
                    image.Encoding = ImageEncodingFromFormat(metadata.FileFormat);
                }
            }
        }

        /// <summary>
        /// Copies a metadata block into the stored form; HasMetadata is set, as the block comes
        /// from a source that read the media.
        /// </summary>
        public static PLMetadata IMetadataToMetaData(IMetadata metadata, MediaType mediaType)
        {
            var plMetadata = new PLMetadata
            {
                HasMetadata = true,
                FileFormat = metadata.FileFormat,
                HasAudio = metadata.HasAudio,
                Duration = metadata.Duration,
                AverageBitrate = metadata.AverageBitrate,
                Title = metadata.Title,
                Artist = metadata.Artist,
                Album = metadata.Album,
                Genre = metadata.Genre,
                AlbumArtist = metadata.AlbumArtist,
            };

            IImageMetadata image = metadata.ImageMetadata;
            if (image != null)
            {
                plMetadata.Width = image.Width;
                plMetadata.Height = image.Height;
                plMetadata.PixelAspectRatio = image.PixelAspectRatio;
                plMetadata.ImageEncoding = image.Encoding;
                plMetadata.DisplayAspectRatio = image.DisplayAspectRatio;
            }

            IVideoMetadata video = metadata.VideoMetadata;
            if (video != null)
            {
                plMetadata.VideoEncoding = video.Encoding;
                plMetadata.VideoDuration = video.Duration;
                plMetadata.VideoAverageBitrate = video.AverageBitrate;
                plMetadata.FrameRate = video.FrameRate;
                plMetadata.Profile = video.Profile;
                plMetadata.Level = video.Level;
                // Video frames carry the picture size for video media; images keep theirs.
                if (mediaType == MediaType.Video)
                {
                    plMetadata.Width = video.Width;
                    plMetadata.Height = video.Height;
                    plMetadata.PixelAspectRatio = video.PixelAspectRatio;
                    plMetadata.DisplayAspectRatio = video.DisplayAspectRatio;
                }
            }

            IAudioMetadata audio = metadata.AudioMetadata;
            if (audio != null)
            {
                plMetadata.AudioEncoding = audio.Encoding;
                plMetadata.AudioDuration = audio.Duration;
                plMetadata.Bitrate = audio.Bitrate;
                plMetadata.SampleRate = audio.SampleRate;
                plMetadata.SampleSize = audio.SampleSize;
                plMetadata.Channels = audio.Channels;
                plMetadata.TrackNumber = audio.TrackNumber;
                plMetadata.AlbumTrackCount = audio.AlbumTrackCount;
                plMetadata.Composer = audio.Composer;
                plMetadata.DiscNumber = audio.DiscNumber;
                plMetadata.DiscCount = audio.DiscCount;
                plMetadata.Year = audio.Year;
                plMetadata.BPM = audio.BPM;
                plMetadata.Compilation = audio.Compilation;
                plMetadata.Gapless = audio.Gapless;
            }
            return plMetadata;
        }

        /// <summary>
        /// The reverse of IMetadataToMetaData: the stored block of a library record is copied into
        /// metadata, for records whose tags were read before.
        /// </summary>
        public static void ApplyExistingMetadata(MediaData mediaData, IMetadata metadata)
        {
            PLMetadata stored = mediaData.Metadata;
            metadata.Type = mediaData.Type;
            if (stored == null)
                return;

            metadata.FileFormat = stored.FileFormat;
            metadata.HasAudio = stored.HasAudio;
            metadata.Duration = stored.Duration;
            metadata.AverageBitrate = stored.AverageBitrate;
            metadata.Title = stored.Title;
            metadata.Artist = stored.Artist;
            metadata.Album = stored.Album;
            metadata.Genre = stored.Genre;
            metadata.AlbumArtist = stored.AlbumArtist;

            if (metadata.ImageMetadata != null)
            {
                metadata.ImageMetadata.Width = stored.Width;
                metadata.ImageMetadata.Height = stored.Height;
                metadata.ImageMetadata.PixelAspectRatio = stored.PixelAspectRatio;
                metadata.ImageMetadata.Encoding = stored.ImageEncoding;
                metadata.ImageMetadata.DisplayAspectRatio = stored.DisplayAspectRatio;
            }
            if (metadata.VideoMetadata != null)
            {
                metadata.VideoMetadata.Width = stored.Width;
                metadata.VideoMetadata.Height = stored.Height;
                metadata.VideoMetadata.PixelAspectRatio = stored.PixelAspectRatio;
                metadata.VideoMetadata.Encoding = stored.VideoEncoding;
                metadata.VideoMetadata.Duration = stored.VideoDuration;
                metadata.VideoMetadata.AverageBitrate = stored.VideoAverageBitrate;
                metadata.VideoMetadata.FrameRate = stored.FrameRate;
                metadata.VideoMetadata.Profile = stored.Profile;
                metadata.VideoMetadata.Level = stored.Level;
            }
            if (metadata.AudioMetadata != null)
            {
                metadata.AudioMetadata.Encoding = stored.AudioEncoding;
                metadata.AudioMetadata.Duration = stored.AudioDuration;
                metadata.AudioMetadata.Bitrate = stored.Bitrate;
                metadata.AudioMetadata.SampleRate = stored.SampleRate;
                metadata.AudioMetadata.SampleSize = stored.SampleSize;
                metadata.AudioMetadata.Channels = stored.Channels;
                metadata.AudioMetadata.TrackNumber = stored.TrackNumber;
                metadata.AudioMetadata.AlbumTrackCount = stored.AlbumTrackCount;
                metadata.AudioMetadata.Composer = stored.Composer;
                metadata.AudioMetadata.DiscNumber = stored.DiscNumber;
                metadata.AudioMetadata.DiscCount = stored.DiscCount;
                metadata.AudioMetadata.Year = stored.Year;
                metadata.AudioMetadata.BPM = stored.BPM;
                metadata.AudioMetadata.Compilation = stored.Compilation;
                metadata.AudioMetadata.Gapless = stored.Gapless;
            }
        }

        /// <summary>
        /// A new album for the track's tags. Its AlbumId is computed from the album artist and album
        /// tags as they are, the same key MediaImporterBase looks albums up by; a missing name or
        /// artist is stored as "&lt;unknown&gt;", which the album-artist fix-up later resolves.
        /// </summary>
        public static IAlbumData CreateAlbumData(PLMetadata metadata)
        {
            AlbumData albumData = (AlbumData)CreateAlbumData(metadata.Album, metadata.AlbumArtist, 0);
            albumData.AlbumId = AlbumUtility.ComputeAlbumId(metadata.AlbumArtist, metadata.Album);
            return albumData;
        }

        public static IAlbumData CreateAlbumData(string albumName, string artist, int trackCount)
        {
            DateTime now = DateTime.Now.NormalizeResolution();
            string name = AlbumUtility.IsUnknownValue(albumName) ? "<unknown>" : albumName;
            string albumArtist = AlbumUtility.IsUnknownValue(artist) ? "<unknown>" : artist;
            return new AlbumData
            {
                AlbumId = AlbumUtility.ComputeAlbumId(albumArtist, name),
                Name = name,
                Artist = albumArtist,
                TrackCount = trackCount,
                CreatedDate = now,
                ModificationDate = now,
            };
        }

        #endregion

        #region Saving scan results

        /// <summary>
        /// Writes one scan's results in a single transaction: the new albums (after the album-artist
        /// fix-up when fixMetadata is set), then the new media, then the changed media.
        /// </summary>
        public static void AddMediaLists(IPLSessionFactory sessionFactory, ICollection<MediaData> importList,
                                         ICollection<MediaData> updateList, ICollection<IAlbumData> albumList,
                                         bool fixMetadata)
        {
            if (importList.Count == 0 && updateList.Count == 0 && albumList.Count == 0)
                return;

            var albumDataAccess = new AlbumDataAccess(sessionFactory);
            var mediaDataAccess = new MediaDataAccess(sessionFactory);
            using (IPLTransaction transaction = new PLTransaction(sessionFactory))
            {
                ICollection<IAlbumData> albums = albumList;
                if (fixMetadata)
                {
                    var scanned = new List<MediaData>(importList);
                    scanned.AddRange(updateList);
                    albums = albumDataAccess.FixMissingAlbumArtist(albumList, scanned, transaction, true);
                }
                albumDataAccess.Save(albums, transaction);
                if (importList.Count > 0)
                    mediaDataAccess.Save(importList, transaction);
                if (updateList.Count > 0)
                    mediaDataAccess.Update(updateList, transaction);
                transaction.Commit();
            }
        }

        #endregion

        #region Import ids

        /// <summary>
        /// Import id of a playlist taken from a player by name: the importer, the running number
        /// that tells apart playlists of the same name, and the name, e.g. "WMP.1.Favorites".
        /// </summary>
        public static string MakePlaylistImportId(PLImporterID importerId, int dupeCount, string name)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}", importerId, dupeCount, name);
        }

        /// <summary>
        /// The part after the last dot: for an iTunes import id, the playlist's persistent ID.
        /// </summary>
        public static string GetLastPartOfImportId(string importId)
        {
            if (importId == null)
                return null;
            return importId.Substring(importId.LastIndexOf('.') + 1);
        }

        #endregion

        #region Formats

        private static FileFormat FileFormatFromName(string fileName)
        {
            switch ((Path.GetExtension(fileName) ?? string.Empty).ToLowerInvariant())
            {
                case ".mp3": return FileFormat.Mp3;
                case ".m4a":
                case ".m4p":
                case ".m4b":
                case ".aac": return FileFormat.M4A;
                case ".mp4":
                case ".mov": return FileFormat.Mp4;
                case ".m4v": return FileFormat.M4V;
                case ".wma":
                case ".wmv":
                case ".asf": return FileFormat.Asf;
                case ".wav": return FileFormat.Wav;
                case ".ogg":
                case ".oga": return FileFormat.Ogg;
                case ".avi":
                case ".divx": return FileFormat.Avi;
                case ".mpg":
                case ".mpeg": return FileFormat.Mpg;
                case ".mkv":
                case ".mka": return FileFormat.Mkv;
                case ".flv": return FileFormat.Flv;
                case ".3gp": return FileFormat.ThreeGp;
                case ".3g2": return FileFormat.ThreeG2;
                case ".jpg":
                case ".jpeg": return FileFormat.Jpeg;
                case ".gif": return FileFormat.Gif;
                case ".png": return FileFormat.Png;
                case ".bmp": return FileFormat.Bmp;
                default: return FileFormat.Unknown;
            }
        }

        private static AudioEncoding AudioEncodingFromFormat(FileFormat fileFormat)
        {
            switch (fileFormat)
            {
                case FileFormat.Mp3: return AudioEncoding.Mp3;
                case FileFormat.M4A: return AudioEncoding.Aac;
                case FileFormat.Wav: return AudioEncoding.Pcm;
                case FileFormat.Ogg: return AudioEncoding.Vorbis;
                case FileFormat.Asf: return AudioEncoding.Wma2;
                default: return AudioEncoding.Unknown;
            }
        }

        private static ImageEncoding ImageEncodingFromFormat(FileFormat fileFormat)
        {
            switch (fileFormat)
            {
                case FileFormat.Jpeg: return ImageEncoding.Jpg;
                case FileFormat.Gif: return ImageEncoding.Gif;
                case FileFormat.Png: return ImageEncoding.Png;
                case FileFormat.Bmp: return ImageEncoding.Bmp;
                default: return ImageEncoding.Unknown;
            }
        }

        private static Channels ChannelsFromCount(int count)
        {
            switch (count)
            {
                case 1: return Channels.Mono;
                case 2: return Channels.Stereo;
                case 6: return Channels.Surround_5_1;
                default: return Channels.Unknown;
            }
        }

        /// <summary>
        /// Lets TagLib read from a stream the caller owns; closing is left to the caller.
        /// </summary>
        private class StreamAbstraction : TagLib.File.IFileAbstraction
        {
            private readonly Stream stream;

            public StreamAbstraction(string name, Stream stream)
            {
                Name = name;
                this.stream = stream;
            }

            public string Name { get; private set; }

            public Stream ReadStream
            {
                get { return stream; }
            }

            public Stream WriteStream
            {
                get { return stream; }
            }

            public void CloseStream(Stream closingStream)
            {
            }
        }

        #endregion
    }
}
