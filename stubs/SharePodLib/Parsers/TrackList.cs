// Stand-in for SharePodLib: the tracks of an iPod database, held in memory.
using System;
using System.Collections.Generic;
using System.IO;

namespace SharePodLib.Parsers.iTunesDB
{
    public class TrackList
    {
        private readonly List<Track> tracks = new List<Track>();
        private int nextId = 1;

        public int Count
        {
            get { return tracks.Count; }
        }

        public Track this[int index]
        {
            get { return tracks[index]; }
        }

        /// <summary>The track with the given id, or null.</summary>
        public Track FindById(int id)
        {
            return tracks.Find(track => track.Id == id);
        }

        /// <summary>A track already in the database with the same title, artist, album and length, or null.</summary>
        public Track GetExistingTrack(NewTrack newTrack)
        {
            return tracks.Find(track =>
                track.Title == newTrack.Title &&
                track.Artist == newTrack.Artist &&
                track.Album == newTrack.Album &&
                track.Length.MilliSeconds == newTrack.Length);
        }

        /// <summary>Adds a track for the new track's file and returns it.</summary>
        public Track Add(NewTrack newTrack)
        {
            FileInfo file = new FileInfo(newTrack.FilePath);
            DateTime now = DateTime.Now;

            Track track = new Track(nextId++);
            track.FilePath = newTrack.FilePath;
            track.MediaType = newTrack.IsVideo ? MediaType.Video : MediaType.Audio;
            track.FileType = file.Extension.TrimStart('.').ToUpperInvariant() + " file";
            track.FileSize = new IPodFileSize(file.Exists ? (ulong)file.Length : 0);
            track.DateAdded = new IPodDateTime(now);
            track.DateLastModified = new IPodDateTime(now);
            track.Length = new IPodTrackLength(newTrack.Length);
            track.Title = newTrack.Title;
            track.Artist = newTrack.Artist;
            track.AlbumArtist = newTrack.AlbumArtist;
            track.Album = newTrack.Album;
            track.Genre = newTrack.Genre;
            tracks.Add(track);
            return track;
        }

        public void Remove(Track track)
        {
            tracks.Remove(track);
        }
    }
}
