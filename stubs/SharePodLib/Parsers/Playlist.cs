// Stand-in for SharePodLib: the playlists of an iPod database, held in memory.
using System.Collections.Generic;

namespace SharePodLib.Parsers.iTunesDB
{
    public class Playlist
    {
        private readonly List<Track> tracks = new List<Track>();

        internal Playlist(ulong id, string name, bool isMaster)
        {
            Id = id;
            Name = name;
            IsMaster = isMaster;
        }

        public ulong Id { get; private set; }
        public string Name { get; set; }
        /// <summary>True for the playlist that holds every track of the database.</summary>
        public bool IsMaster { get; private set; }

        public IEnumerable<Track> Tracks
        {
            get { return tracks.AsReadOnly(); }
        }

        public int TrackCount
        {
            get { return tracks.Count; }
        }

        public void AddTrack(Track track)
        {
            tracks.Add(track);
        }

        public void RemoveAllItems()
        {
            tracks.Clear();
        }

        internal List<Track> TrackItems
        {
            get { return tracks; }
        }
    }

    public class PlaylistList
    {
        private readonly List<Playlist> playlists = new List<Playlist>();
        private readonly TrackList trackList;
        private ulong nextId = 1;

        internal PlaylistList(TrackList trackList)
        {
            this.trackList = trackList;
        }

        public int Count
        {
            get { return playlists.Count; }
        }

        public Playlist this[int index]
        {
            get { return playlists[index]; }
        }

        public Playlist GetPlaylistById(ulong id)
        {
            return playlists.Find(playlist => playlist.Id == id);
        }

        public Playlist GetPlaylistByName(string name)
        {
            return playlists.Find(playlist => playlist.Name == name);
        }

        /// <summary>Adds an empty playlist with the given name and returns it.</summary>
        public Playlist Add(string name)
        {
            Playlist playlist = new Playlist(nextId++, name, false);
            playlists.Add(playlist);
            return playlist;
        }

        /// <summary>Removes the playlist; with deleteTracks its tracks are removed from the database too.</summary>
        public void Remove(Playlist playlist, bool deleteTracks)
        {
            playlists.Remove(playlist);
            if (deleteTracks)
            {
                foreach (Track track in playlist.TrackItems)
                {
                    trackList.Remove(track);
                }
            }
        }
    }
}
