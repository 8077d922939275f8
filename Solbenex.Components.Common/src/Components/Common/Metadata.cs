/*
 * Describes a media file as plain serializable property bags. A top-level record holds general
 * facts and text tags, and it owns separate image, video and audio records that its constructor
 * creates, so they are never null after construction. Text tags pass through a shared trim helper
 * when set. The video record computes its display aspect ratio from its own fields instead of
 * storing it.
 */
using System;

namespace Solbenex.Components.Common
{
    [Serializable]
    public class Metadata : IMetadata
    {
        private String title;
        private String artist;
        private string album;
        private String genre;
        private string albumArtist;

        #region Constructors

        /// <summary>
        /// Text fields start as empty strings, so getters return empty rather than null until a
        /// setter runs. Setting null still stores null, because CleanString passes null through.
        /// </summary>
        public Metadata()
        {
            Type = MediaType.Unknown;
            FileFormat = FileFormat.OCTETSTREAM;
            this.title = String.Empty;
            this.artist = String.Empty;
            this.album = String.Empty;
            this.genre = String.Empty;
            this.albumArtist = String.Empty;

            // These sub-records have private setters, so the same instances last for the object's
            // life and callers fill them in place.
            this.ImageMetadata = new ImageMetadata();
            this.VideoMetadata = new VideoMetadata();
            this.AudioMetadata = new AudioMetadata();
        }

        #endregion

        #region Metadata Properties

        public MediaType Type { get; set; }

        public FileFormat FileFormat { get; set; }

        public bool HasAudio { get; set; }

        public Time Duration { get; set; }

        public long AverageBitrate { get; set; }

        /// <summary>
        /// The setter trims leading and trailing whitespace, so "  Song " is stored as "Song".
        /// </summary>
        public String Title { get { return this.title; } set { this.title = CleanString(value); } }

        public String Artist { get { return this.artist; } set { this.artist = CleanString(value); } }

        public String Album { get { return this.album; } set { this.album = CleanString(value); } }

        public String Genre { get { return this.genre; } set { this.genre = CleanString(value); } }

        public String AlbumArtist { get { return this.albumArtist; } set { this.albumArtist = CleanString(value); } }

        #endregion

        #region IComposedMetadata

        public IImageMetadata ImageMetadata { get; private set; }

        public IVideoMetadata VideoMetadata { get; private set; }

        public IAudioMetadata AudioMetadata { get; private set; }

        #endregion

        /// <summary>
        /// Null and empty input is returned unchanged. Other input is trimmed, so an all-whitespace
        /// string becomes empty.
        /// </summary>
        internal static String CleanString(string s)
        {
            if (String.IsNullOrEmpty(s))
                return s;

            s = s.Trim();

            return s;
        }

    }

    [Serializable]
    public class ImageMetadata : IImageMetadata
    {
        public ImageMetadata()
        {
            // Defaults to square pixels. Here DisplayAspectRatio is stored as set, unlike the
            // video record, which computes it.
            PixelAspectRatio = 1.0f;
        }

        public ImageEncoding Encoding { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        public float PixelAspectRatio { get; set; }

        public float DisplayAspectRatio { get; set; }
    }

    [Serializable]
    public class VideoMetadata : IVideoMetadata
    {
        public VideoMetadata()
        {
            Encoding = VideoEncoding.Unknown;
        }

        public Time Duration { get; set; }

        public long AverageBitrate { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        public FrameRate FrameRate { get; set; }

        public float PixelAspectRatio { get; set; }

        public VideoEncoding Encoding { get; set; }

        public int Profile { get; set; }

        public int Level { get; set; }

        /// <summary>
        /// Width times the pixel aspect ratio, divided by height, in float arithmetic so nothing is
        /// truncated. A non-positive pixel ratio counts as 1. Example: width 720, height 576 and
        /// ratio 16/15 give 768/576 ≈ 1.333.
        /// </summary>
        public float DisplayAspectRatio
        {
            get
            {
                float ratio = 1.0f;
                if (PixelAspectRatio > 0)
                    ratio = PixelAspectRatio;

                return Width * ratio / Height;
            }
        }
    }

    [Serializable]
    public class AudioMetadata : IAudioMetadata
    {
        private String composer;

        #region Constructors

        public AudioMetadata()
        {
            Channels = Channels.Unknown;
            Encoding = AudioEncoding.Unknown;
        }

        #endregion

        #region Properties

        public Time Duration { get; set; }

        public long Bitrate { get; set; }

        public int SampleSize { get; set; }

        public int SampleRate { get; set; }

        public Channels Channels { get; set; }

        public AudioEncoding Encoding { get; set; }

        public int TrackNumber { get; set; }

        public int AlbumTrackCount { get; set; }

        /// <summary>
        /// Composer is trimmed by the same helper as Metadata's tags. Unlike those tags, it starts
        /// as null because the constructor never sets it.
        /// </summary>
        public String Composer { get { return this.composer; } set { this.composer = Metadata.CleanString(value); } }

        public int DiscNumber { get; set; }
        
        public int DiscCount { get; set; }
        
        public int Year { get; set; }
        
        public int BPM { get; set; }
        
        public bool Compilation { get; set; }

        public bool Gapless { get; set; }

        #endregion

    }
}
