// Stands in for WMPLib's WindowsMediaPlayerClass (the Windows Media Player automation object; not served).
// Windows Media Player can't be had here: the stand-in's media library holds no items and it has no playlists,
// so whatever reads it finds nothing to import.
using System;

namespace WMPLib
{
    public class WindowsMediaPlayerClass : WindowsMediaPlayer
    {
        private readonly EmptyMediaCollection mediaLibrary = new EmptyMediaCollection();
        private readonly EmptyPlaylistCollection playlists = new EmptyPlaylistCollection();

        public IWMPPlaylistCollection playlistCollection
        {
            get { return playlists; }
        }

        public IWMPMediaCollection mediaCollection
        {
            get { return mediaLibrary; }
        }

        private sealed class EmptyMediaCollection : IWMPMediaCollection
        {
            public IWMPPlaylist getAll()
            {
                return new EmptyPlaylist("All Media");
            }
        }

        private sealed class EmptyPlaylistCollection : IWMPPlaylistCollection
        {
            public IWMPPlaylistArray getAll()
            {
                return new EmptyPlaylistArray();
            }
        }

        private sealed class EmptyPlaylistArray : IWMPPlaylistArray
        {
            public int count
            {
                get { return 0; }
            }

            public IWMPPlaylist Item(int lIndex)
            {
                throw new ArgumentOutOfRangeException("lIndex");
            }
        }

        private sealed class EmptyPlaylist : IWMPPlaylist
        {
            private readonly string playlistName;

            public EmptyPlaylist(string playlistName)
            {
                this.playlistName = playlistName;
            }

            public string name
            {
                get { return playlistName; }
            }

            public int count
            {
                get { return 0; }
            }

            public IWMPMedia this[int lIndex]
            {
                get { throw new ArgumentOutOfRangeException("lIndex"); }
            }

            /// <summary>
            /// An attribute the playlist doesn't have reads as an empty string.
            /// </summary>
            public string getItemInfo(string bstrName)
            {
                return string.Empty;
            }
        }
    }
}
