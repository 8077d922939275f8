/*
 * Exposes a running player's library through its COM application object. It lists the library
 * source's playlists and wraps each one with a hex persistent ID. It also creates playlists,
 * optionally inside a named folder that is found or created first. The constructor creates the
 * application object, logging and rethrowing any failure, and Dispose releases it. Intermediate
 * COM objects such as the library source, unmatched playlists and folder references are released
 * with FinalReleaseComObject once they are not needed, while the returned playlist wrappers keep
 * their own references.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using iTunesLib;

using Solbenex.Components.Common;

namespace Solbenex.Components.iTunes
{
    public class ComLibrary : ILibrary, IDisposable
    {

        #region ILibrary Implementation

        /// <summary>
        /// Reports true while the application object is held; Dispose clears it, so this turns
        /// false after disposal.
        /// </summary>
        public bool Installed
        {
            get { return miTunesApp != null; }
        }
        public bool LoadError
        {
            get { return false; }
        }

        public string Version
        {
            get { return miTunesApp.Version; }
        }

        public string LibraryXmlPath
        {
            get { return miTunesApp.LibraryXMLPath; }
        }

        /// <summary>
        /// Builds the full wrapped list and returns the first playlist whose Kind is the library
        /// kind, or null if none matches.
        /// </summary>
        public IPlaylist GetMasterPlaylist()
        {
            return GetPlaylists().Find(playlist => playlist.IsMaster);
        }

        public IPlaylist GetPurchasedPlaylist()
        {
            return GetPlaylists().Find(playlist => playlist.IsPurchasedMusic);
        }

        public IPlaylist GetPodcastPlaylist()
        {
            return GetPlaylists().Find(pls => pls.IsPodcasts);
        }

        /// <summary>
        /// Each non-null playlist gets its own wrapper, with its persistent ID read through the
        /// application object. The library source is released in finally even if enumeration
        /// throws, while the wrapped playlists belong to the returned list.
        /// </summary>
        public List<IPlaylist> GetPlaylists()
        {
            List<IPlaylist> result = new List<IPlaylist>();

            IITSource librarySource = miTunesApp.LibrarySource;
            try
            {
                IITPlaylistCollection playlists = librarySource.Playlists;
                foreach (IITPlaylist playlist in playlists)
                {
                    if (playlist != null)
                    {
                        result.Add(new ComPlaylist(playlist, GetPersistentId(playlist)));
                    }
                }
            }
            finally
            {
                Marshal.FinalReleaseComObject(librarySource);
            }

            return result;
        }

        /// <summary>
        /// A null or empty folder puts the playlist at the top level. Otherwise an existing folder
        /// with exactly that name is reused, or a folder with that name is created.
        /// </summary>
        public IPlaylist CreatePlaylist(string name, string folder)
        {
            IITPlaylist newPlaylist = null;
            IITUserPlaylist iTunesFolder = null;

            try
            {
                // Check if we need to create a folder for this playlist
                if (!String.IsNullOrEmpty(folder))
                {
                    iTunesFolder = GetFolderPlaylist(folder);
                    if (iTunesFolder == null)
                    {
                        iTunesFolder = CreateFolderPlaylist(folder);
                    }
                }
                newPlaylist = null;

                if (iTunesFolder != null)
                {
                    newPlaylist = iTunesFolder.CreatePlaylist(name);
                }
                else
                {
                    newPlaylist = miTunesApp.CreatePlaylist(name);
                }
            }
            finally
            {
                // Free COM reference from intermediate operations
                if (iTunesFolder != null)
                {
                    Marshal.FinalReleaseComObject(iTunesFolder);
                }
            }

            // The folder reference has already been released, but the new playlist is a separate
            // COM object kept alive by this wrapper.
            return new ComPlaylist(newPlaylist, GetPersistentId(newPlaylist));
        }

        #endregion

        #region Private Implementation

        /// <summary>
        /// Asks the application for the object's 64-bit persistent ID as two 32-bit halves and
        /// formats them as one hex string; the object goes by ref because the COM signature takes
        /// it that way.
        /// </summary>
        private string GetPersistentId(object iTunesObject)
        {
            int high = 0, low = 0;
            miTunesApp.GetITObjectPersistentIDs(ref iTunesObject, out high, out low);
            return ConvertToLongHex(high, low);
        }

        /// <summary>
        /// The low half is masked to its unsigned 32 bits so a negative int cannot sign-extend over
        /// the high half. For high = 1 and low = -1, the masked low is 0xFFFFFFFF and the result is
        /// "1FFFFFFFF"; without the mask it would be "FFFFFFFFFFFFFFFF".
        /// </summary>
        private static string ConvertToLongHex(long high, long low)
        {
            long persistentId = (high << 32) | (low & uint.MaxValue);
            return string.Format("{0:X}", persistentId);
        }
        
        /// <summary>
        /// Scans the library source for a user playlist whose name matches ordinally
        /// (case-sensitive) and whose special kind is folder; a same-named non-folder is released
        /// and the scan goes on. The match is returned unreleased, so the caller owns it. Returns
        /// null when no folder matches.
        /// </summary>
        private IITUserPlaylist GetFolderPlaylist(string name)
        {
            IITUserPlaylist result = null;

            IITSource librarySource = miTunesApp.LibrarySource;
            try
            {
                IITPlaylistCollection playlists = librarySource.Playlists;
                foreach (IITPlaylist playlist in playlists)
                {
                    if (playlist != null)
                    {
                        if (playlist.Name.Equals(name, StringComparison.Ordinal))
                        {
                            IITUserPlaylist userPlaylist = playlist as IITUserPlaylist;
                            if ((userPlaylist != null) && (userPlaylist.SpecialKind == ITUserPlaylistSpecialKind.ITUserPlaylistSpecialKindFolder))
                            {
                                result = userPlaylist;
                                break;
                            }
                        }
                        Marshal.FinalReleaseComObject(playlist);
                    }
                }
            }
            finally
            {
                Marshal.FinalReleaseComObject(librarySource);
            }

            return result;
        }

        private IITUserPlaylist CreateFolderPlaylist(string name)
        {
            // The cast to a user playlist throws InvalidCastException if the returned object does
            // not implement that interface.
            return (IITUserPlaylist)miTunesApp.CreateFolder(name);
        }

        #endregion

        #region Imports

        private IiTunes miTunesApp;

        #endregion

        #region Destructor/Disposal Handling

        ~ComLibrary() { Dispose(false); }

        public void Dispose()
        {
            // Dispose of the instance
            Dispose(true);

            // Tell the GC this object no longer needs finalized
            GC.SuppressFinalize(this);
        }

        private bool mDisposed;

        /// <summary>
        /// Releases the application object at most once, using mDisposed; the disposing flag is not
        /// consulted, so the finalizer path releases it too.
        /// </summary>
        private void Dispose(bool disposing)
        {
            // Ensure resources are only cleaned up once
            if (!mDisposed)
            {
                // Release the control from custody and allow it to be garbage collected.
                if (miTunesApp != null)
                {
                    Marshal.FinalReleaseComObject(miTunesApp);
                    miTunesApp = null;
                }

                mDisposed = true;
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// A failure creating the COM application object is logged and rethrown wrapped in
        /// ITunesLaunchException, so a constructed instance always starts with an application
        /// object.
        /// </summary>
        public ComLibrary()
        {
            try
            {
                miTunesApp = new iTunesAppClass();
            }
            catch (Exception e)
            {
                ErrorLog.Default.WriteError(e, "Failed to instantiate iTunesAppClass COM object");
                throw new ITunesLaunchException(e);
            }
        }

        #endregion
    }
}
