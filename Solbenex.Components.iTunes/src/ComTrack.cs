/*
 * Presents one player track as an ITrack and reads almost every property straight from the wrapped
 * COM track on each access. Values therefore reflect the player's current state, and each read is
 * a COM call. Play count, rating and play date are writable, and writes go through to the player.
 * Values not taken from the track return fixed defaults. The wrapper gives itself a new GUID as
 * its ID and releases the COM track once, on Dispose or finalization.
 */
using System;
using Solbenex.Components.Common;
using iTunesLib;
using System.Runtime.InteropServices;

namespace Solbenex.Components.iTunes
{
    internal class ComTrack : ITrack, IDisposable
    {
        #region IFileMetadata Properties

        /// <summary>
        /// The GUID is made when this wrapper is constructed, so two wrappers over the same track
        /// report different IDs, and the value is not stable across separate reads of a playlist.
        /// </summary>
        public string ID { get { return mTrackID; } }
        public string Name { get { return miTunesTrack.Name; } }
        public DateTime ModificationDate { get { return miTunesTrack.ModificationDate; } }
        public DateTime AddedDate { get { return miTunesTrack.DateAdded; } }
        public long Size { get { return miTunesTrack.Size; } }


        public string Artist { get { return miTunesTrack.Artist; } }
        public string AlbumArtist { get { return null; } }
        public string Album { get { return miTunesTrack.Album; } }
        public string Genre { get { return miTunesTrack.Genre; } }
        public long Bitrate { get { return miTunesTrack.BitRate; } }

        public int PlayCount { get { return miTunesTrack.PlayedCount; } set { miTunesTrack.PlayedCount = value; } }
        public int Rating { get { return miTunesTrack.Rating; } set { miTunesTrack.Rating = value; } }
        public DateTime PlayDate { get { return miTunesTrack.PlayedDate; } set { miTunesTrack.PlayedDate = value; } }

        #endregion



        #region ITrack  Properties

        /// <summary>
        /// File and CD tracks give their file location and URL tracks give their URL; any other
        /// track type gives an empty string rather than null.
        /// </summary>
        public string Location
        {
            get
            {
                string result = "";

                if (miTunesTrack is IITFileOrCDTrack)
                {
                    result = ((IITFileOrCDTrack)miTunesTrack).Location;
                }
                else if (miTunesTrack is IITURLTrack)
                {
                    result = ((IITURLTrack)miTunesTrack).URL;
                }

                return result;
            }
        }

        /// <summary>
        /// Detected by a case-insensitive search for "protected" in the kind description; a null or
        /// empty kind counts as unprotected.
        /// </summary>
        public bool Protected
        {
            get
            {
                bool result = false;
                string kind = miTunesTrack.KindAsString;
                if (!String.IsNullOrEmpty(kind))
                {
                    result = kind.ToLower().Contains("protected");
                }
                return result;
            }
        }

        public void Delete()
        {
            miTunesTrack.Delete();
        }

        /// <summary>
        /// ComPlaylist.GetTracks filters on this same string to keep only audio, video and movie
        /// tracks.
        /// </summary>
        public string Kind { get { return miTunesTrack.KindAsString; } }

        /// <summary>
        /// Duration in milliseconds
        /// </summary>
        public long Duration { get { return miTunesTrack.Duration * 1000; } }//iTunes only returns duration in seconds.
        /// <summary>
        /// Passed through as the track reports it, with no unit conversion, unlike Duration, where
        /// a 245-second track reads as 245000.
        /// </summary>
        public long SampleRate { get { return miTunesTrack.SampleRate; } }

        /// <summary>
        /// Only file or CD tracks carry a video kind. Movie, music video and TV show map across,
        /// and every other value, or a track of another type, yields None.
        /// </summary>
        public VideoKind VideoKind
        {
            get
            {
                VideoKind result = VideoKind.None;
                IITFileOrCDTrack track = miTunesTrack as IITFileOrCDTrack;
                if (track != null)
                {
                    switch (track.VideoKind)
                    {
                        case ITVideoKind.ITVideoKindMovie:
                            result = VideoKind.Movie;
                            break;
                        case ITVideoKind.ITVideoKindMusicVideo:
                            result = VideoKind.MusicVideo;
                            break;
                        case ITVideoKind.ITVideoKindTVShow:
                            result = VideoKind.TVShow;
                            break;
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// album track number
        /// </summary>
        public int TrackNumber { get { return miTunesTrack.TrackNumber; } }

        /// <summary>
        /// album track count
        /// </summary>
        public int AlbumTrackCount { get { return miTunesTrack.TrackCount; } }

        /// <summary>
        /// Hands out the raw COM track so a playlist can add it elsewhere; the reference stays
        /// owned by this wrapper, whose Dispose releases it.
        /// </summary>
        public IITTrack iTunesTrack { get { return miTunesTrack; } }

        public int SkipCount { get { return 0; } }

        /// <summary>
        /// Not read from the player either: the persistent ID of a track needs the application
        /// object, which this wrapper does not hold, and the frame size is not exposed. The values
        /// are the ones an XML track without those keys gives.
        /// </summary>
        public string PersistentID { get { return String.Empty; } }
        public long FrameWidth { get { return 0; } }
        public long FrameHeight { get { return 0; } }

        #endregion

        #region IMetadata

        public string Composer { get { return miTunesTrack.Composer; } }

        public int DiscNumber { get { return miTunesTrack.DiscNumber; } }
        public int DiscCount { get { return miTunesTrack.DiscCount; } }
        public int Year { get { return miTunesTrack.Year; } }
        public int BPM { get { return miTunesTrack.BPM; } }


        public bool Compilation { get { return miTunesTrack.Compilation; } }
        public bool Gapless { get { return false; } }

        #endregion

        #region Imports

        /// <summary>
        /// Readonly, so the wrapper refers to the same track for its whole life; it is released
        /// only in Dispose.
        /// </summary>
        private readonly IITTrack miTunesTrack = null;
        private readonly string mTrackID = Guid.NewGuid().ToString();

        #endregion

        #region Constructor

        /// <summary>
        /// Takes over the given COM track reference, which Dispose later releases with
        /// FinalReleaseComObject.
        /// </summary>
        public ComTrack(IITTrack iTunesTrack)
        {
            miTunesTrack = iTunesTrack;
        }

        #endregion

        #region Destructor/Disposal Handling

        ~ComTrack() { Dispose(false); }

        public void Dispose()
        {
            // Dispose of the instance
            Dispose(true);

            // Tell the GC this object no longer needs finalized
            GC.SuppressFinalize(this);
        }

        private bool mDisposed;

        /// <summary>
        /// Releases the COM track at most once, guarded by mDisposed, on either the Dispose or the
        /// finalizer path.
        /// </summary>
        private void Dispose(bool disposing)
        {
            // Ensure resources are only cleaned up once
            if (!mDisposed)
            {
                // Release the control from custody and allow it to be garbage collected.
                Marshal.FinalReleaseComObject(miTunesTrack);

                mDisposed = true;
            }
        }

        #endregion
    }
}
