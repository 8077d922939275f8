/*
 * Wraps a track so that every read, write and Delete runs under a lock on the library relay, after
 * the playlist relay has been brought up to date. When the playlist relay raises StateChanged, the
 * wrapped track is disposed if it is disposable, then dropped. The next member call fetches a
 * replacement from the playlist relay, using the ID and name captured at construction. Callers
 * keep one stable wrapper while the underlying track object may be replaced.
 */
using iTunesLib;
using System;

namespace Solbenex.Components.iTunes
{
	internal class TrackRelay : ITrack
	{
		/// <summary>
		/// The ID and name are read once from the given track, so that track must be usable here.
		/// They are the lookup key for later reacquisition. The playlist relay must be non-null
		/// because its State is read.
		/// </summary>
		public TrackRelay(ITrack track, PlaylistRelay playlistRelay, LibraryRelay libraryRelay)
		{
			mTrack = track;
			mPlaylistRelay = playlistRelay;
			mLibraryRelay = libraryRelay;
			mState = playlistRelay.State;

			mTrackID = track.ID;
			mTrackName = track.Name;

			mPlaylistRelay.StateChanged += PlaylistRelay_StateChanged;
		}

		#region ITrack
		
		/// <summary>
		/// Each member below follows one pattern: lock the library relay, refresh through
		/// UpdateState, then delegate to the current track. These members of relays that share a
		/// library relay therefore do not run at the same time.
		/// </summary>
		public string ID { get { lock (mLibraryRelay) { UpdateState(); return mTrack.ID; } } }
		public string PersistentID { get { lock (mLibraryRelay) { UpdateState(); return mTrack.PersistentID; } } }
		public string Name { get { lock (mLibraryRelay) { UpdateState(); return mTrack.Name; } } }
		public DateTime ModificationDate { get { lock (mLibraryRelay) { UpdateState(); return mTrack.ModificationDate; } } }
		public DateTime AddedDate { get { lock (mLibraryRelay) { UpdateState(); return mTrack.AddedDate; } } }
		public long Size { get { lock (mLibraryRelay) { UpdateState(); return mTrack.Size; } } }
		public string Artist { get { lock (mLibraryRelay) { UpdateState(); return mTrack.Artist; } } }
		public string Album { get { lock (mLibraryRelay) { UpdateState(); return mTrack.Album; } } }
		public string Genre { get { lock (mLibraryRelay) { UpdateState(); return mTrack.Genre; } } }
		public string AlbumArtist { get { lock (mLibraryRelay) { UpdateState(); return mTrack.AlbumArtist; } } }
		public long Bitrate { get { lock (mLibraryRelay) { UpdateState(); return mTrack.Bitrate; } } }
		public string Location { get { lock (mLibraryRelay) { UpdateState(); return mTrack.Location; } } }
		public bool Protected { get { lock (mLibraryRelay) { UpdateState(); return mTrack.Protected; } } }
		public void Delete() { lock (mLibraryRelay) { UpdateState(); mTrack.Delete(); } }
		public string Kind { get { lock (mLibraryRelay) { UpdateState(); return mTrack.Kind; } } }
		public long Duration { get { lock (mLibraryRelay) { UpdateState(); return mTrack.Duration; } } }
		public long SampleRate { get { lock (mLibraryRelay) { UpdateState(); return mTrack.SampleRate; } } }
		public VideoKind VideoKind { get { lock (mLibraryRelay) { UpdateState(); return mTrack.VideoKind; } } }
		public long FrameWidth { get { lock (mLibraryRelay) { UpdateState(); return mTrack.FrameWidth; } } }
		public long FrameHeight { get { lock (mLibraryRelay) { UpdateState(); return mTrack.FrameHeight; } } }
		public int TrackNumber { get { lock (mLibraryRelay) { UpdateState(); return mTrack.TrackNumber; } } }
		public int AlbumTrackCount { get { lock (mLibraryRelay) { UpdateState(); return mTrack.AlbumTrackCount; } } }
		public int PlayCount { get { lock (mLibraryRelay) { UpdateState(); return mTrack.PlayCount; } } set { lock (mLibraryRelay) { UpdateState(); mTrack.PlayCount = value; } } }
		public int SkipCount { get { lock (mLibraryRelay) { UpdateState(); return mTrack.SkipCount; } } }
		public int Rating { get { lock (mLibraryRelay) { UpdateState(); return mTrack.Rating; } } set { lock (mLibraryRelay) { UpdateState(); mTrack.Rating = value; } } }
		public DateTime PlayDate { get { lock (mLibraryRelay) { UpdateState(); return mTrack.PlayDate; } } set { lock (mLibraryRelay) { UpdateState(); mTrack.PlayDate = value; } } }
		public string Composer { get { lock (mLibraryRelay) { UpdateState(); return mTrack.Composer; } } }
		public int DiscNumber { get { lock (mLibraryRelay) { UpdateState(); return mTrack.DiscNumber; } } }
		public int DiscCount { get { lock (mLibraryRelay) { UpdateState(); return mTrack.DiscCount; } } }
		public int Year { get { lock (mLibraryRelay) { UpdateState(); return mTrack.Year; } } }
		public int BPM { get { lock (mLibraryRelay) { UpdateState(); return mTrack.BPM; } } }
		public bool Compilation { get { lock (mLibraryRelay) { UpdateState(); return mTrack.Compilation; } } }
		public bool Gapless { get { lock (mLibraryRelay) { UpdateState(); return mTrack.Gapless; } } }
		
		/// <summary>
		/// Set once from the playlist relay at construction, so later state changes do not update
		/// it.
		/// </summary>
		public LibraryRelay.RelayState State { get { return mState; } }
		/// <summary>
		/// Returns the wrapped track without locking or refreshing. After a state change it is null
		/// until another member reacquires the track.
		/// </summary>
		public ITrack Impl { get { return mTrack; } }
		
		#endregion
		
		#region Private

		private void UpdateState()
		{
			// The playlist relay is updated before the null check. A track dropped by a
			// StateChanged event is then fetched again before the caller uses it.
			mPlaylistRelay.UpdateState();
			if (mTrack == null)
				mTrack = mPlaylistRelay.GetTrack(mTrackID, mTrackName);
		}
		
		private void PlaylistRelay_StateChanged()
		{
			if (mTrack is IDisposable)
			{
				((IDisposable)mTrack).Dispose();
			}
			// A null reference marks the track as stale, and UpdateState refetches it on the next
			// access.
			mTrack = null;
		}

		private ITrack mTrack;
		
		private readonly string mTrackID;
		private readonly string mTrackName;
		private readonly PlaylistRelay mPlaylistRelay;
		private readonly LibraryRelay mLibraryRelay;
		private readonly LibraryRelay.RelayState mState;

		#endregion
	}
}
