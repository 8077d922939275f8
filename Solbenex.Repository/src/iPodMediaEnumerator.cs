/*
 * Enumerates an iPod's tracks by position, creating a fresh iPodMedia for each read of Current,
 * and keeps its position past the end once enumeration finishes.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using Solbenex.Components.Common;
using SharePodLib;
using SharePodLib.Parsers.iTunesDB;

namespace Solbenex.Repository
{
    class iPodMediaEnumerator : IEnumerator<IMedia>
    {
        private readonly IMediaRepository mediaRepository;
        private readonly IPod iPod;
        private int index = -1;

        public iPodMediaEnumerator( IPod iPod, IMediaRepository mediaRepository )
        {
            this.iPod = iPod;
            this.mediaRepository = mediaRepository;
        }

        public IMedia Current
        {
            get
            {
                // Current is valid only after a successful MoveNext; before the first call or
                // after the end it throws.
                if ( index < 0 || index >= iPod.Tracks.Count )
                    throw new InvalidOperationException();

                return new iPodMedia( iPod, iPod.Tracks[index], mediaRepository );
            }
        }

        object IEnumerator.Current
        {
            get { return Current; }
        }

        public bool MoveNext()
        {
            // The index stops at Count, so calls after the end keep returning false: with 2 tracks
            // it goes -1 to 0, 1 and 2, then stays at 2.
            if ( index < iPod.Tracks.Count )
                ++index;

            return ( index < iPod.Tracks.Count );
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
