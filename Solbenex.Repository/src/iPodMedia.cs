/*
 * Adapts one SharePodLib track in an iPod database to the application's MediaBase media model.
 * Properties read the wrapped Track each time they are called, so they show the track's current
 * state. The only thing stored between calls is artwork placed in the shared Thumbnailer cache.
 * Reading a file goes through the IPod's file system. Deleting removes the track from the iPod's
 * track list and saves the changes at once.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Solbenex.Components.Common;
using SharePodLib;
using SharePodLib.Parsers.iTunesDB;
using SharePodLib.Exceptions;
using SharePodLib.Parsers.SysInfo;
using MediaType = Solbenex.Components.Common.MediaType;

namespace Solbenex.Repository
{
    class iPodMedia : MediaBase
    {
        private readonly IMediaRepository mediaRepository;
        private readonly IPod iPod;
        private readonly Track track;

        public iPodMedia( IPod iPod, Track track, IMediaRepository mediaRepository )
        {
            this.iPod = iPod;
            this.track = track;
            this.mediaRepository = mediaRepository;
        }

        public override string Id
        {
            // The track id as text; GetThumbnail also uses it as the cache key.
            get { return track.Id.ToString(); }
        }

        public override string FileName
        {
            // Only the last part of the track's path, so "a\b\c.mp3" gives "c.mp3".
            get { return Path.GetFileName( track.FilePath ); }
        }

        public override MediaType Type
        {
            get
            {
                return ConvertMediaType( track.MediaType );
            }
        }

        public override IMediaRepository MediaRepository
        {
            get { return mediaRepository; }
        }

        public override bool Protected
        {
            // Protection is inferred from the file type text containing "protected", compared
            // case-insensitively.
            get { return track.FileType.ToLower().Contains( "protected" ); }
        }

        public override ulong Size
        {
            get { return track.FileSize.ByteCount; }
        }

        public override DateTime ModificationDate
        {
            get { return DateTimeUtility.NormalizeResolution( track.DateLastModified.DateTime ); }
        }

        public override DateTime CreationDate
        {
            // CreationDate and AddedDate both come from DateAdded, so they are always equal.
            get { return DateTimeUtility.NormalizeResolution( track.DateAdded.DateTime ); }
        }

        public override DateTime AddedDate
        {
            get { return DateTimeUtility.NormalizeResolution( track.DateAdded.DateTime ); }
        }

        public override bool CanRead
        {
            // Reading is offered for every track; whether the file can actually be opened is found
            // out only in OpenRead.
            get { return true; }
        }

        public override Stream OpenRead()
        {
            // A local file location is preferred when there is one; otherwise the track's device
            // path is used.
            string path = track.FilePath;
            
            Uri location = Location;
            if ( location != null && location.IsFile )
                path = location.LocalPath;

            return iPod.FileSystem.OpenFile( path, FileAccess.Read );
        }

        public override bool CanDelete
        {
            get { return true; }
        }

        public override void Delete()
        {
            // Each call saves right after removing, so deleting many tracks saves the iPod once
            // per track.
            iPod.Tracks.Remove( track );
            iPod.SaveChanges();
        }

        public override bool CanLocate
        {
            // Works out Location on each call; see Location for when it is null.
            get { return Location != null; }
        }

        public override Uri Location
        {
            get
            {
                Uri location = null;
                // Only devices whose family id is below 2000 get a file Uri built from the drive
                // letter. Others return null, so CanLocate is false for them.
                if ( iPod.DeviceInfo.FamilyId < 2000 )
                {
                    // Path.Combine returns the track path alone when that path is already rooted.
                    // The Uri constructor throws UriFormatException when the combined path is not
                    // absolute, so this getter can throw as well as return null.
                    string path = Path.Combine( iPod.DriveLetter, track.FilePath );
                    location = new Uri( path );
                }
                return location;
            }
        }        

        protected override IMetadata MediaMetadata
        {
            get
            {
                IMetadata metadata = new Metadata();

                // Any failure while reading fields leaves the metadata partly filled, and it is
                // still returned rather than thrown.
                try
                {
                    IVideoMetadata video = metadata.VideoMetadata;
                    IAudioMetadata audio = metadata.AudioMetadata;

                    metadata.Type = ConvertMediaType( track.MediaType );
                    // Set for every track, video included.
                    metadata.HasAudio = true;

                    // A file type that matches none of the three tests leaves FileFormat and both
                    // encodings unset.
                    string fileType = track.FileType.ToLower();
                    // "mpeg-4" must be tested before "mpeg", because "mpeg" also matches MPEG-4
                    // file types.
                    if ( fileType.Contains( "mpeg-4" ) )
                    {
                        metadata.FileFormat = FileFormat.MPEG4;
                        video.Encoding = VideoEncoding.MPEG4;
                    }
                    else if ( fileType.Contains( "mpeg" ) )
                    {
                        metadata.FileFormat = FileFormat.MP3;
                        audio.Encoding = AudioEncoding.MP3;
                    }
                    else if ( fileType.Contains( "aac" ) )
                    {
                        metadata.FileFormat = FileFormat.MPEG4;
                        audio.Encoding = AudioEncoding.AAC;
                    }

                    // Length is in milliseconds; for example, 245000 ms becomes 245 s.
                    metadata.Duration = (Time) ( track.Length.MilliSeconds / 1000.0 );

                    // Video and audio get the same duration, even for a track with no video.
                    video.Duration = metadata.Duration;
                    audio.Duration = metadata.Duration;

                    // Is this really correct?
                    metadata.AverageBitrate = (long) (track.FileSize.ByteCount / metadata.Duration.Seconds * 8.0);
                    // The track's bitrate is multiplied by 1000, so 256 becomes 256000.
                    audio.Bitrate = track.Bitrate * 1000;
                    audio.SampleRate = (int) track.SampleRate;
                    // Always two channels; the track is not asked.
                    audio.Channels = Channels.Two;

                    //------------
                    // Tags
                    //------------
                    audio.TrackNumber = (int) track.TrackNumber;
                    audio.AlbumTrackCount = (int) track.AlbumTrackCount;

                    audio.Composer = track.Composer;
                    audio.DiscNumber = (int) track.DiscNumber;
                    audio.DiscCount = (int) track.TotalDiscCount;
                    audio.Year = (int) track.Year;
                    audio.BPM = (int) track.BPM;
                    audio.Compilation = track.IsCompilation;
                    audio.Gapless = track.Gapless;

                    metadata.Title = track.Title;
                    metadata.Artist = track.Artist;
                    metadata.Album = track.Album;
                    metadata.Genre = track.Genre;
                }
                catch ( Exception )
                {
                }

                return metadata;
            }
        }

        public override Thumbnail GetThumbnail( ThumbnailUpdated<IMedia> thumbnailUpdated )
        {
            // The cache is keyed by track id. Only artwork actually found on the track is cached,
            // and a track with none falls back to the shared thumbnailer.
            if( Thumbnailer.Instance.Cache.Contains( this.Id ) )
                    return Thumbnailer.Instance.Cache.Get( this.Id );

            Thumbnail thumbnail = null;

            List<SharePodLib.Parsers.Artwork.IPodImageFormat> images = track.Artwork;
            if( images.Count > 0 )
            {
                // Only the first artwork image is tried. If it loads as null, nothing is cached
                // and the shared thumbnailer is used instead.
                Image artwork = images[0].LoadFromFile();

                if( artwork != null )
                {
                    thumbnail = new Thumbnail( artwork, ThumbnailSharing.Individual, false );
                    Thumbnailer.Instance.Cache.Add( this.Id, thumbnail );
                }
            }

            // A fallback thumbnail is not added to the cache here, and thumbnailUpdated is passed
            // only to that fallback.
            return thumbnail ??
                Thumbnailer.Instance.GetThumbnail( this, thumbnailUpdated );
        }

        public override float DownloadPercentage
        {
            // Always throws NotSupportedException; this media has no download in progress.
            get { throw new NotSupportedException(); }
        }

        private static MediaType ConvertMediaType( SharePodLib.Parsers.iTunesDB.MediaType mediaType )
        {
            MediaType type = MediaType.None;

            // Only the low 8 bits select the kind; any kind not listed maps to None.
            SharePodLib.Parsers.iTunesDB.MediaType mt = mediaType & (SharePodLib.Parsers.iTunesDB.MediaType) 0xFF;
            switch ( mt )
            {
                // Audiobooks and podcasts count as audio, and every video kind listed below counts
                // as video.
                case SharePodLib.Parsers.iTunesDB.MediaType.Audio:
                case SharePodLib.Parsers.iTunesDB.MediaType.AudioBook:
                case SharePodLib.Parsers.iTunesDB.MediaType.Podcast:
                    type = MediaType.Audio;
                    break;

                case SharePodLib.Parsers.iTunesDB.MediaType.Video:
                case SharePodLib.Parsers.iTunesDB.MediaType.MovieVideo:
                case SharePodLib.Parsers.iTunesDB.MediaType.TVShowVideo:
                case SharePodLib.Parsers.iTunesDB.MediaType.MusicVideo:
                case SharePodLib.Parsers.iTunesDB.MediaType.VideoPodcast:
                case SharePodLib.Parsers.iTunesDB.MediaType.HDVideo:
                    type = MediaType.Video;
                    break;
            }

            return type;
        }

        public Track Track
        {
            // Gives callers the wrapped SharePodLib track itself, not a copy.
            get { return track; }
        }

        public override IAlbum AlbumData
        {
            // Album data is never available here: this returns null, and UpdateAlbum always throws
            // NotSupportedException.
            get { return null; }
        }

        public override void UpdateAlbum( IAlbum album )
        {
            throw new NotSupportedException();
        }
    }
}
