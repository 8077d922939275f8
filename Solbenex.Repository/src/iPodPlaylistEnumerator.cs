/*
 * Enumerates an iPod's playlists, skipping the master playlist and any playlist with no tracks,
 * and builds a fresh iPodPlaylist for each read of Current.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using Solbenex.Components.Common;
using SharePodLib;
using SharePodLib.Parsers.iTunesDB;

namespace Solbenex.Repository
{
    class iPodPlaylistEnumerator : IEnumerator<IPlaylist>
    {
        private readonly IMediaRepository mediaRepository;
        private readonly IPod iPod;
        private readonly PlaylistList playlistList;
        private int index = -1;

        public iPodPlaylistEnumerator( IPod iPod, PlaylistList playlistList, IMediaRepository mediaRepository )
        {
            this.iPod = iPod;
            this.playlistList = playlistList;
            this.mediaRepository = mediaRepository;
        }

        public IPlaylist Current
        {
            get
            {
                if ( index < 0 || index >= playlistList.Count )
                    throw new InvalidOperationException();

                return new iPodPlaylist( iPod, playlistList[index], mediaRepository );
            }
        }

        object IEnumerator.Current
        {
            get { return Current; }
        }

        public bool MoveNext()
        {
            // The loop keeps advancing while the current entry is the master or empty. With
            // [master, empty, A], the first call moves the index to 0, 1 and then 2, and returns
            // true on A.
            for ( bool masterPlaylist = true; index < playlistList.Count && masterPlaylist != false; )
            {
                ++index;

                // Reaching Count ends the loop. The index then stays at Count, so later calls
                // return false without reading past the end.
                if ( index >= playlistList.Count )
                    break;

                Playlist currentPlaylist = playlistList[index];

                masterPlaylist = currentPlaylist.IsMaster || !( currentPlaylist.TrackCount > 0 );
            }

            return ( index < playlistList.Count );
        }

        public void Reset()
        {
            index = -1;
        }

        public void Dispose()
        {
        }
    }
}
