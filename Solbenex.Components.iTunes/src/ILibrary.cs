using System;
using System.Collections.Generic;

namespace Solbenex.Components.iTunes
{
    /// <summary>
	/// Represents the iTunes library, holding all playlists
	/// </summary>
    public interface ILibrary
    {
        #region Properties

        /// <summary>
        /// Determines whether the iTunes library is installed (even if there are is no content), or if
        /// there is a problem parsing the XML
        /// </summary>
        bool Installed { get; }

        /// <summary>
        /// Determines if there an error loading iTunes.  This is relatively rare and is generally
        /// caused by a situation where the iTunes library is corrupt
        /// </summary>
        bool LoadError { get; }

		///<summary>
		///Version of iTunes (may be an empty string if not supported)
		///</summary>
        String Version { get; }

		///<summary>
		///Path to library data file, e.g. the iTunes XML file
		///</summary>
        String LibraryXmlPath { get; }

        #endregion

        #region Public Methods

		///<summary>
		///Get the master playlist in the library (represents all tracks)
		///</summary>
        IPlaylist GetMasterPlaylist();
        ///<summary>
        ///Returns the Purchased Music playlist, if it exists
        ///</summary>
        IPlaylist GetPurchasedPlaylist();

        /// <summary>
        /// Retrieves the iTunes Podcasts playlist
        /// </summary>
        /// <returns>The Podcasts playlist.  This value is never null, unless there is an error loading iTunes 
        /// or the library file could not be read</returns>
        IPlaylist GetPodcastPlaylist();

        /// <summary>
        /// Returns a list of all available playlists in the library
        /// </summary>
        List<IPlaylist> GetPlaylists();

        /// <summary>
        /// Creates a new playlist with the given name in the specified folder
        /// </summary>
        /// <param name="name">Name of the playlist</param>
        /// <param name="folder">Playlist folder</param>
        /// <returns>The IPlaylist object that was created</returns>
        IPlaylist CreatePlaylist(String name, String folder);

        #endregion
    }
}
