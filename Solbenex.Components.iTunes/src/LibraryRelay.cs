/*
 * Presents one ILibrary that forwards to a COM-backed library while the player process is in use,
 * or to an XML-backed library otherwise. Most members lock on the instance and call UpdateState
 * first, which falls back to XML when the recorded process has exited or lost its main window.
 * Returned playlists are wrapped in PlaylistRelay objects given this relay. LockState and
 * UnlockState pin the current state so that no switch, not even the automatic fallback, happens
 * between them. StateChanged fires after each switch, while the lock is still held.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Solbenex.Components.Common;

namespace Solbenex.Components.iTunes
{
    public class LibraryRelay : ILibrary, IDisposable
    {
        public enum RelayState { Com, Xml }

        // Defines the delegate to be specified as the StateChanged event's handler.
        // NOTE: We chose not to use EventArgs here to minimize dependency issues due to
        //       the foreward declaration of ILibrary.
        public delegate void StateChangedDelegate();

        #region ILibrary Implementation

        public bool Installed
        {
            get
            {
                // Monitor locks are re-entrant, so UpdateState and the State setter can lock again
                // on the same thread without deadlocking.
                lock(this)
                {
                    UpdateState();
                    return (mLibrary.Installed);
                }
            }
        }
        public bool LoadError
        {
            get
            {
                lock (this)
                {
                    // Unlike the other properties, this skips UpdateState and reports on whichever
                    // library is current.
                    return (mLibrary.LoadError);
                }
            }
        }

        public string Version
        {
            get 
            {
                lock (this)
                {
                    UpdateState();
                    return mLibrary.Version;
                }
            }
        }

        public string LibraryXmlPath
        {
            get
            {
                lock (this)
                {
                    UpdateState();
                    return mLibrary.LibraryXmlPath;
                }
            }
        }

        /// <summary>
        /// The inner result is wrapped even when it is null, so callers get a PlaylistRelay rather
        /// than null; the purchased and podcast lookups behave the same way.
        /// </summary>
        public IPlaylist GetMasterPlaylist()
        {
            lock (this)
            {
                UpdateState();
                return (new PlaylistRelay(mLibrary.GetMasterPlaylist(), this));
            }
        }

        public IPlaylist GetPurchasedPlaylist()
        {
            lock (this)
            {
                UpdateState();
                return (new PlaylistRelay(mLibrary.GetPurchasedPlaylist(), this));
            }
        }

        public IPlaylist GetPodcastPlaylist()
        {
            lock (this)
            {
                UpdateState();
                return (new PlaylistRelay(mLibrary.GetPodcastPlaylist(), this));
            }
        }

        /// <summary>
        /// Wraps each playlist of the current library in its own PlaylistRelay, keeping the
        /// original order.
        /// </summary>
        public List<IPlaylist> GetPlaylists()
        {
            lock (this)
            {
                UpdateState();
                List<IPlaylist> result = new List<IPlaylist>();
                List<IPlaylist> playlists = mLibrary.GetPlaylists();
                foreach (IPlaylist playlist in playlists)
                {
                    result.Add(new PlaylistRelay(playlist, this));
                }
                return result;
            }
        }

        public IPlaylist CreatePlaylist(string name, string folder)
        {
            lock (this)
            {
                UpdateState();
                return (new PlaylistRelay(mLibrary.CreatePlaylist(name, folder), this));
            }
        }

        /// <summary>
        /// Returns the unwrapped playlist whose ID equals playlistID, the first match winning, or
        /// null when none matches. Every other fetched playlist that is IDisposable is disposed at
        /// once so its COM reference is released. UpdateState is not called, so this reads from
        /// whichever library is current.
        /// </summary>
        internal IPlaylist GetPlaylistImpl(string playlistID)
        {
            IPlaylist result;

            lock (this)
            {
                result = null;
                IList<IPlaylist> playlists = mLibrary.GetPlaylists();
                foreach (IPlaylist playlist in playlists)
                {
                    if (result == null)
                    {
                        if (playlist.ID == playlistID)
                        {
                            result = playlist;
                        }
                    }
                    if (result != playlist)
                    {
                        if (playlist is IDisposable)
                        {
                            ((IDisposable)playlist).Dispose();
                        }
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Wraps only a found playlist, so a missing ID gives null here, unlike GetMasterPlaylist.
        /// </summary>
        public IPlaylist GetPlaylist(string playlistID)
        {
            IPlaylist result = GetPlaylistImpl(playlistID);
            if (result == null)
                return null;
            else
                return new PlaylistRelay(result, this);
        }

        /// <summary>
        /// Only the XML library can look up by XML persistent ID, so this returns null in the Com
        /// state; the result is returned unwrapped.
        /// </summary>
        public IPlaylist GetPlaylistByXmlID(string xmlPlaylistID)
        {
            IPlaylist result;

            lock (this)
            {
                result = null;
                if (mLibrary is XmlLibrary)
                {
                    result = ((XmlLibrary)mLibrary).GetPlaylistByPersistentID(xmlPlaylistID);
                }
                return result;
            }
        }

        #endregion

        #region Public Implementation

        public RelayState State
        {
            get
            {
                lock(this)
                {
                    return mState;
                }
            }
            // A change is ignored when the value is unchanged or the state is locked. Switching to
            // Com creates a ComLibrary and records the first process named "itunes"; if the
            // constructor throws, mState and mLibrary stay as they were. If no such process
            // exists, the field stays null, and the next UpdateState falls back to Xml unless the
            // state is locked. Switching to Xml disposes the current library before replacing it.
            set
            {
                lock (this)
                {
                    if ((mState != value) && (mStateLockCount == 0))
                    {
                        if (value == LibraryRelay.RelayState.Com)
                        {
                            mLibrary = new ComLibrary();

                            Process[] processes = Process.GetProcessesByName("itunes");
                            if (processes.Length > 0)
                            {
                                miTunesProcess = processes[0];
                            }
                        }
                        else
                        {
                            if (mLibrary is IDisposable)
                            {
                                ((IDisposable)mLibrary).Dispose();
                            }
                            mLibrary = new XmlLibrary();

                            miTunesProcess = null;
                        }

                        mState = value;

                        // Handlers run synchronously on the caller's thread while the relay's lock
                        // is held.
                        if (StateChanged != null)
                        {
                            StateChanged();
                        }
                    }
                }
            }
        }

	    // NOTE: This shouldn't really be used to manipulate state.  Rather use it
	    // to defer state changes for the duration of locks.
        public void LockState(LibraryRelay.RelayState state)
        {
            // Throws when already locked to a different state. Otherwise it switches first if
            // needed, which is only possible while the count is zero, then adds one to the count.
            // Each call needs a matching UnlockState; for example, two LockState(Com) calls
            // followed by one UnlockState leave the count at 1, so state changes are still
            // ignored.
            lock (this)
            {
                // Can't lock state more than once if states differ
                if ((mStateLockCount > 0) && (mState != state))
                {
                    throw new Exception();
                }

                if (mState != state)
                {
                    State = state;
                }
                mStateLockCount++;
            }
        }

        public void UnlockState()
        {
            lock (this)
            {
                mStateLockCount--;
            }
        }

        /// <summary>
        /// Throws ObjectDisposedException after Dispose. In the Com state, a missing process, an
        /// exited one or one with no main window handle switches to Xml, which the State setter
        /// ignores while the state is locked.
        /// </summary>
        public void UpdateState()
        {
            lock (this)
            {
                if (disposed)
                    throw new ObjectDisposedException("LibraryRelay");

                if (mState == LibraryRelay.RelayState.Com)
                {
                    if ((miTunesProcess == null) ||
                        (miTunesProcess.HasExited) ||
                        (miTunesProcess.MainWindowHandle == IntPtr.Zero))
                    {
                        State = LibraryRelay.RelayState.Xml;
                    }
                }
            }
        }

	    #endregion

        #region Private Implementation

        /// <summary>
        /// A new relay starts in Xml with an XmlLibrary and touches COM only once State is set to
        /// Com.
        /// </summary>
        private RelayState mState = RelayState.Xml;
        private ILibrary mLibrary = new XmlLibrary();
        private int mStateLockCount;
        private Process miTunesProcess;

        #endregion

        #region Imports

        public event StateChangedDelegate StateChanged;

        #endregion

        #region IDispose Implementation

        private bool disposed = false;

        public void Dispose()
        {
            // Dispose of the instance
            Dispose(true);

            // Tell the GC this object no longer needs finalized because it's already disposed
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Cleanup and the disposed flag happen only on the explicit Dispose path; after it,
        /// UpdateState and every member that calls it throw ObjectDisposedException.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Ensure instance has not been disposed previously.
            if (!disposed)
            {
                // Check that the caller is disposing us
                if (disposing)
                {
                    if (miTunesProcess != null)
                    {
                        miTunesProcess.Dispose();
                        miTunesProcess = null;
                    }

                    if ((mLibrary != null) && (mLibrary is IDisposable))
                    {
                        ((IDisposable)mLibrary).Dispose();
                        mLibrary = null;
                    }

                    disposed = true;
                }
            }
        }

        #endregion
    }
}
