/*
 * Wraps an IPlaylist so that each access first locks the shared LibraryRelay and calls
 * UpdateState, which refreshes the library and reloads the wrapped playlist by its saved ID if it
 * was dropped. When the library raises StateChanged, the relay disposes and clears its playlist
 * and forwards the event, so the next call reloads it. Tracks handed out are wrapped in TrackRelay
 * objects, and SetTracks unwraps them back to their Impl.
 */
using System;

namespace Solbenex.Components.iTunes {
class PlaylistRelay : Solbenex.Components.iTunes.IPlaylist, System.IDisposable {
	
	public delegate void StateChangedDelegate();
	
	public event Solbenex.Components.iTunes.PlaylistRelay.StateChangedDelegate StateChanged;
	
	/// <summary>
	/// Null after a library state change or an explicit Dispose, until UpdateState fetches it
	/// again.
	/// </summary>
	Solbenex.Components.iTunes.IPlaylist mPlaylist;
	
	Solbenex.Components.iTunes.LibraryRelay mLibraryRelay;
	
	/// <summary>
	/// Captured once at construction; State returns it unchanged.
	/// </summary>
	Solbenex.Components.iTunes.LibraryRelay.RelayState mState;
	
	/// <summary>
	/// Kept so the playlist can be looked up again after mPlaylist has been cleared.
	/// </summary>
	string mPlaylistID;
	
	bool disposed;
	
	public PlaylistRelay(Solbenex.Components.iTunes.IPlaylist playlist, Solbenex.Components.iTunes.LibraryRelay libraryRelay) {
		mPlaylist = playlist;
		mLibraryRelay = libraryRelay;
		mState = libraryRelay.State;
		mPlaylistID = playlist.ID;
		// Lets LibraryRelay_StateChanged drop the stale playlist when the library changes.
		mLibraryRelay.StateChanged += new Solbenex.Components.iTunes.LibraryRelay.StateChangedDelegate(LibraryRelay_StateChanged);
	}
	
	public System.Collections.Generic.List<Solbenex.Components.iTunes.ITrack> GetTracks() {
		// Locking on the library relay serializes this call with every other member here that
		// locks on the same object.
		lock (mLibraryRelay) {
			UpdateState();
			System.Collections.Generic.List<Solbenex.Components.iTunes.ITrack> r = new System.Collections.Generic.List<Solbenex.Components.iTunes.ITrack>();
			System.Collections.Generic.List<Solbenex.Components.iTunes.ITrack> tracks = mPlaylist.GetTracks();
			foreach (Solbenex.Components.iTunes.ITrack track in tracks) {
				// Each track gets its own wrapper, so three underlying tracks yield three new
				// TrackRelay objects tied to this relay.
				r.Add(new Solbenex.Components.iTunes.TrackRelay(track, this, mLibraryRelay));
			}
			return r;
		}
	}
	
	~PlaylistRelay() {
		Dispose(false);
	}
	
	public void SetTracks(System.Collections.Generic.List<Solbenex.Components.iTunes.ITrack> tracks) {
		lock (mLibraryRelay) {
			UpdateState();
			System.Collections.Generic.List<Solbenex.Components.iTunes.ITrack> impls = new System.Collections.Generic.List<Solbenex.Components.iTunes.ITrack>();
			foreach (Solbenex.Components.iTunes.ITrack track in tracks) {
				// Any ITrack that is not a TrackRelay aborts the whole call before the underlying
				// playlist is changed.
				Solbenex.Components.iTunes.TrackRelay relay = track as Solbenex.Components.iTunes.TrackRelay;
				if (relay == null) {
					throw new System.Exception("Internal error: invalid track type.");
				}
				impls.Add(relay.Impl);
			}
			mPlaylist.SetTracks(impls);
		}
	}
	
	public Solbenex.Components.iTunes.ITrack AddFile(string filePath) {
		lock (mLibraryRelay) {
			UpdateState();
			Solbenex.Components.iTunes.ITrack r = null;
			r = mPlaylist.AddFile(filePath);
			// A null result is passed back as null rather than wrapped.
			if (r != null) {
				r = new Solbenex.Components.iTunes.TrackRelay(r, this, mLibraryRelay);
			}
			return r;
		}
	}
	
	public Solbenex.Components.iTunes.ITrack GetTrack(string trackID, string trackName) {
		lock (mLibraryRelay) {
			UpdateState();
			Solbenex.Components.iTunes.ITrack r = null;
			if (r == null || r.ID != trackID) {
				System.Collections.Generic.List<Solbenex.Components.iTunes.ITrack> tracks = mPlaylist.GetTracks();
				// Keeps the first track whose ID matches and disposes every other disposable track
				// in the list; with no match the result is null.
				foreach (Solbenex.Components.iTunes.ITrack track in tracks) {
					if (r == null && track.ID == trackID) {
						r = track;
					}
					if (!object.ReferenceEquals(r, track) && track is System.IDisposable) {
						((System.IDisposable)track).Dispose();
					}
				}
			}
			return r;
		}
	}
	
	public string Name {
		get {
			lock (mLibraryRelay) {
				UpdateState();
				return mPlaylist.Name;
			}
		}
	}
	
	public string ID {
		get {
			lock (mLibraryRelay) {
				UpdateState();
				return mPlaylist.ID;
			}
		}
	}
	
	public string PersistentID {
		get {
			lock (mLibraryRelay) {
				UpdateState();
				return mPlaylist.PersistentID;
			}
		}
	}
	
	public bool IsMaster {
		get {
			lock (mLibraryRelay) {
				UpdateState();
				return mPlaylist.IsMaster;
			}
		}
	}
	
	public bool IsMusic {
		get {
			lock (mLibraryRelay) {
				UpdateState();
				return mPlaylist.IsMusic;
			}
		}
	}
	
	public bool IsFolder {
		get {
			lock (mLibraryRelay) {
				UpdateState();
				return mPlaylist.IsFolder;
			}
		}
	}
	
	public bool IsSmart {
		get {
			lock (mLibraryRelay) {
				UpdateState();
				return mPlaylist.IsSmart;
			}
		}
	}
	
	public bool IsPurchasedMusic {
		get {
			lock (mLibraryRelay) {
				UpdateState();
				return mPlaylist.IsPurchasedMusic;
			}
		}
	}
	
	public bool IsPodcasts {
		get {
			lock (mLibraryRelay) {
				UpdateState();
				return mPlaylist.IsPodcasts;
			}
		}
	}
	
	public void Delete() {
		lock (mLibraryRelay) {
			UpdateState();
			mPlaylist.Delete();
		}
	}
	
	public Solbenex.Components.iTunes.LibraryRelay.RelayState State {
		get {
			return mState;
		}
	}
	
	/// <summary>
	/// Must run before mPlaylist is used, since an earlier state change may have left it null.
	/// </summary>
	public void UpdateState() {
		mLibraryRelay.UpdateState();
		if (mPlaylist == null) {
			mPlaylist = mLibraryRelay.GetPlaylistImpl(mPlaylistID);
		}
	}
	
	void LibraryRelay_StateChanged() {
		// The stale playlist is disposed before the field is cleared, and subscribers are notified
		// afterwards.
		if (mPlaylist is System.IDisposable) {
			((System.IDisposable)mPlaylist).Dispose();
		}
		mPlaylist = null;
		if (StateChanged != null) {
			StateChanged();
		}
	}
	
	public void Dispose() {
		Dispose(true);
		System.GC.SuppressFinalize(this);
	}
	
	protected virtual void Dispose(bool disposing) {
		// Repeated calls do nothing once the flag is set.
		if (!disposed) {
			// From the finalizer only the flag is set; the wrapped playlist is released only on an
			// explicit Dispose.
			if (disposing) {
				if (mPlaylist is System.IDisposable) {
					((System.IDisposable)mPlaylist).Dispose();
				}
				mPlaylist = null;
			}
			disposed = true;
		}
	}
}
}
