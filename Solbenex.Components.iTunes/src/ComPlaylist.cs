/*
 * Wraps one playlist COM object as an IPlaylist and keeps a persistent ID supplied by whoever
 * creates the wrapper. It answers kind questions from the playlist's Kind and, for user playlists,
 * from its special kind. Track reads return ComTrack wrappers filtered to audio and video kinds.
 * SetTracks replaces the contents by deleting every track and re-adding the given ones, and
 * AddFile imports a file by polling the player's asynchronous operation status. Each temporary
 * collection or status object is released in a finally block, while the returned track wrappers
 * own their references.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using iTunesLib;
using Solbenex.Components.Common;
using System.Runtime.InteropServices;

namespace Solbenex.Components.iTunes
{
    internal class ComPlaylist : IPlaylist, IDisposable
    {
        #region IPlaylist Implementation

        /// <summary>
        /// COM track collections are 1-based, so loop index i maps to item i + 1, and the count is
        /// read once before the loop. A track whose kind contains none of "audio", "video" or
        /// "movie" (case-insensitive) is disposed and left out. A track that throws while being
        /// read is skipped silently, so the result can be shorter than Count.
        /// </summary>
        public List<ITrack> GetTracks()
        {
            List<ITrack> result = new List<ITrack>();

            IITTrackCollection tracks = miTunesPlaylist.Tracks;
            try
            {
                for (int count = tracks.Count, i = 0; i < count; i++)
                {
                    try
                    {
                        ComTrack track = new ComTrack(tracks[i+1]);
                        string kind = track.Kind.ToLower();
                        if (kind.Contains("audio") || kind.Contains("video") || kind.Contains("movie"))
                        {
                            result.Add(track);
                        }
                        else
                        {
                            track.Dispose();
                        }
                    }
                    catch
                    {
                    }
                }
            }
            finally
            {
                Marshal.FinalReleaseComObject(tracks);
            }

            return result;
        }

        /// <summary>
        /// Only user playlists are accepted; any other type throws before anything is changed. All
        /// existing tracks are removed first, then each ComTrack in the list is added in order
        /// through its underlying COM track. Items of any other ITrack implementation are skipped,
        /// and if an add throws, the playlist keeps only the tracks added so far.
        /// </summary>
        public void SetTracks(List<ITrack> tracks)
        {
            IITUserPlaylist userPlaylist = miTunesPlaylist as IITUserPlaylist;
            if (userPlaylist == null)
            {
                throw new Exception("Internal error: invalid playlist type.");
            }
            RemoveAllTracks();
            ComTrack track;
            object track2;
            foreach (ITrack itrack in tracks)
            {
                track = itrack as ComTrack;
                if (track != null)
                {
                    track2 = track.iTunesTrack;
                    userPlaylist.AddTrack(ref track2);
                }
            }
        }

        /// <summary>
        /// Returns null without throwing for an empty path, an unsupported playlist type, an
        /// exception from AddFile or a null status; every case except the empty path is logged.
        /// </summary>
        public ITrack AddFile(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
                return null;

            ITrack result = null;
            IITOperationStatus status = null;

            try
            {
                if (miTunesPlaylist is IITUserPlaylist)
                {
                    status = ((IITUserPlaylist)miTunesPlaylist).AddFile(filePath);
                }
                else if (miTunesPlaylist is IITLibraryPlaylist)
                {
                    status = ((IITLibraryPlaylist)miTunesPlaylist).AddFile(filePath);
                }
                else
                {
                    ErrorLog.Default.WriteWarning(" *** ITUNES: Unexpected playlist type: " + miTunesPlaylist.GetType());
                    return null;
                }
            }
            catch (Exception e)
            {
                ErrorLog.Default.WriteError(e, " *** ITUNES: Failed to add file: " + filePath);
                return null;
            }

            if (status == null)
            {
                ErrorLog.Default.WriteWarning(" *** ITUNES: Unable to add file: " + filePath);
                return null;
            }

            try
            {
                // Wait till the file has been added to library
                while (status.InProgress)
                {
                    // Polls every 100 ms on the calling thread, blocking it for as long as the
                    // status reports InProgress.
                    System.Threading.Thread.Sleep(100);
                }

                // Only the first added track is wrapped, at index 1 because the collection is
                // 1-based; if nothing was added the result stays null.
                if (status.Tracks.Count > 0)
                {
                    result = new ComTrack(status.Tracks[1]);
                }
            }
            finally
            {
                Marshal.FinalReleaseComObject(status);
            }

            return result;
        }

        /// <summary>
        /// Removes the playlist in the player; this wrapper still holds its COM reference until
        /// Dispose.
        /// </summary>
        public void Delete()
        {
            miTunesPlaylist.Delete();
        }

        #endregion

        #region Private Implementation

        /// <summary>
        /// Deletes the track at play-order position 1 repeatedly until Count reaches zero, relying
        /// on each Delete shrinking the live collection. A null collection means there is nothing
        /// to remove.
        /// </summary>
        private void RemoveAllTracks()
        {
            IITTrackCollection tracks = miTunesPlaylist.Tracks;
            if (tracks == null)
            {
                return;
            }
            
            try
            {
                // NOTE: We need to do this one track at a time because if we try to
                // remove the entire list in one go, the removed ones get misordered.
                // this is because iTunes lays out the existing tracks as it removes
                // thus corrupting the order of the new tracks.
                IITTrack track = null;
                while (tracks.Count > 0)
                {
                    try
                    {
                        track = tracks.get_ItemByPlayOrder(1);
                        if (track != null)
                        {
                            track.Delete();
                        }
                    }
                    finally
                    {
                        if (track != null)
                        {
                            Marshal.FinalReleaseComObject(track);
                        }
                    }
                }
            }
            finally
            {
                Marshal.FinalReleaseComObject(tracks);
            }
        }
	#endregion

        #region Imports

        private IITPlaylist miTunesPlaylist;

	#endregion

        #region Destructor/Disposal Handling

        ~ComPlaylist() { Dispose(false); }

        public void Dispose()
        {
            // Dispose of the instance
            Dispose(true);

            // Tell the GC this object no longer needs finalized
            GC.SuppressFinalize(this);
        }

        private bool mDisposed;

        /// <summary>
        /// Releases the playlist COM object at most once, on either the Dispose or the finalizer
        /// path.
        /// </summary>
        private void Dispose(bool disposing)
        {
            // Ensure resources are only cleaned up once
            if (!mDisposed)
            {
                // Release the control from custody and allow it to be garbage collected.
                Marshal.FinalReleaseComObject(miTunesPlaylist);

                mDisposed = true;
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// The persistent ID is stored as given and is also served as ID.
        /// </summary>
        public ComPlaylist(IITPlaylist iTunesPlaylist, string persistentId)
        {
            miTunesPlaylist = iTunesPlaylist;
            PersistentID = persistentId;
        }

        #endregion

        #region IPlaylist Wrapper Properties

        public string Name
        {
            get { return miTunesPlaylist.Name; }
        }

        /// <summary>
        /// ID and PersistentID return the same stored string, so lookups by ID compare the hex
        /// persistent ID.
        /// </summary>
        public string ID
        {
            get { return PersistentID; }
        }

        public string PersistentID
        {
            get;
            private set;
        }

        /// <summary>
        /// The main library playlist is recognised by its playlist Kind alone, without looking at a
        /// special kind.
        /// </summary>
        public bool IsMaster
        {
            get { return miTunesPlaylist.Kind == ITPlaylistKind.ITPlaylistKindLibrary; }
        }

        /// <summary>
        /// Folder, music, purchased and podcast checks all require a user-kind playlist and then
        /// compare SpecialKind, which reads None for any non-user playlist.
        /// </summary>
        public bool IsFolder
        {
            get
            {
                return (
                (miTunesPlaylist.Kind == ITPlaylistKind.ITPlaylistKindUser) &&
                (SpecialKind == ITUserPlaylistSpecialKind.ITUserPlaylistSpecialKindFolder)
                );
            }
        }

        /// <summary>
        /// Any kind other than user reports false before the smart flag is queried.
        /// </summary>
        public bool IsSmart
        {
            get
            {
                if (miTunesPlaylist.Kind != ITPlaylistKind.ITPlaylistKindUser)
                    return false;

                IITUserPlaylist userPlaylist = miTunesPlaylist as IITUserPlaylist;
                return (userPlaylist != null) && userPlaylist.Smart;
            }
        }

        public bool IsMusic
        {
            get
            {
                return ((miTunesPlaylist.Kind == ITPlaylistKind.ITPlaylistKindUser) &&
                       (SpecialKind == ITUserPlaylistSpecialKind.ITUserPlaylistSpecialKindMusic));
            }
        }

        public bool IsPurchasedMusic
        {
            get
            {
                return ((miTunesPlaylist.Kind == ITPlaylistKind.ITPlaylistKindUser) &&
                       (SpecialKind == ITUserPlaylistSpecialKind.ITUserPlaylistSpecialKindPurchases));
            }
        }

        public bool IsPodcasts
        {
            get
            {
                return ((miTunesPlaylist.Kind == ITPlaylistKind.ITPlaylistKindUser) &&
                       (SpecialKind == ITUserPlaylistSpecialKind.ITUserPlaylistSpecialKindPodcasts));
            }
        }

        /// <summary>
        /// Looks up by name through the collection's own lookup and wraps a match in a new
        /// ComTrack, returning null when none is found. The collection is released in finally
        /// either way.
        /// </summary>
        public ITrack GetTrackByName(string trackName)
        {
            ITrack iPodTrack = null;

            IITTrackCollection tracks = miTunesPlaylist.Tracks;
            try
            {
                IITTrack iTunesTrack = tracks.get_ItemByName(trackName);
                if (iTunesTrack != null)
                {
                    iPodTrack = new ComTrack(iTunesTrack);
                }
            }
            finally
            {
                Marshal.FinalReleaseComObject(tracks);
            }

            return iPodTrack;
        }

        /// <summary>
        /// Falls back to None when the playlist is not a user playlist, so the kind checks above
        /// can compare without a type test.
        /// </summary>
        private ITUserPlaylistSpecialKind SpecialKind
        {
            get
            {
                ITUserPlaylistSpecialKind result = ITUserPlaylistSpecialKind.ITUserPlaylistSpecialKindNone;
                IITUserPlaylist userPlaylist = miTunesPlaylist as IITUserPlaylist;
                if (userPlaylist != null)
                {
                    result = userPlaylist.SpecialKind;
                }
                return result;
            }
        }

        #endregion
    }
}
