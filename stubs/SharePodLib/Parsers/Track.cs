// Stand-in for SharePodLib: a track of the iPod database, and the description of a track to add.
using System.Collections.Generic;
using SharePodLib.Parsers.Artwork;

namespace SharePodLib.Parsers.iTunesDB
{
    public class Track
    {
        private readonly List<IPodImageFormat> artwork = new List<IPodImageFormat>();

        internal Track(int id)
        {
            Id = id;
        }

        public int Id { get; private set; }
        /// <summary>Path of the track's file, relative to the iPod drive.</summary>
        public string FilePath { get; internal set; }
        public MediaType MediaType { get; internal set; }
        /// <summary>Description of the file type, e.g. "MPEG audio file".</summary>
        public string FileType { get; internal set; }
        public IPodFileSize FileSize { get; internal set; }
        public IPodDateTime DateAdded { get; internal set; }
        public IPodDateTime DateLastModified { get; internal set; }
        public IPodTrackLength Length { get; internal set; }
        /// <summary>Bit rate in kbit/s.</summary>
        public uint Bitrate { get; internal set; }
        /// <summary>Sample rate in Hz.</summary>
        public uint SampleRate { get; internal set; }
        public uint TrackNumber { get; internal set; }
        public uint AlbumTrackCount { get; internal set; }
        public uint DiscNumber { get; internal set; }
        public uint TotalDiscCount { get; internal set; }
        public uint Year { get; internal set; }
        public uint BPM { get; internal set; }
        public bool IsCompilation { get; internal set; }
        public bool Gapless { get; internal set; }
        public string Title { get; internal set; }
        public string Artist { get; internal set; }
        public string Album { get; internal set; }
        public string AlbumArtist { get; internal set; }
        public string Genre { get; internal set; }
        public string Composer { get; internal set; }

        /// <summary>The stored artwork images of the track, largest format first.</summary>
        public List<IPodImageFormat> Artwork
        {
            get { return artwork; }
        }
    }

    public class NewTrack
    {
        /// <summary>Path of the source file on the computer.</summary>
        public string FilePath { get; set; }
        public string Title { get; set; }
        public string Artist { get; set; }
        public string AlbumArtist { get; set; }
        public string Album { get; set; }
        public string Genre { get; set; }
        /// <summary>Play length in milliseconds.</summary>
        public uint Length { get; set; }
        public bool IsVideo { get; set; }
        /// <summary>Image file to store as artwork, or null for none.</summary>
        public string ArtworkFile { get; set; }
    }
}
