using System.Collections.Generic;
using System;

namespace Solbenex.Components.iTunes
{
	///<summary>
	///Represents a single iTunes playlist
	///</summary>
    public interface IPlaylist
    {
		///<summary>
		///The name of the playlist
		///</summary>
        String Name { get; }
        
		///<summary>
		///Returns a unique ID for the playlist, or String.Empty if unsupported
		///</summary>
		String ID { get; }

		///<summary>
		///Returns an ID associated with the playlist that is unique across app restarts,
		///or String.Empty if not supported
		///</summary>
		String PersistentID { get; }

		///<summary>
		///Returns true if the playlist is the master playlist in iTunes, which contains
		///all music in the library
		///</summary>
        bool IsMaster { get; }
        ///<summary>
		///Returns true if the playlist represents a user-defined playlist which represents
		///music
		///</summary>
        bool IsMusic { get; }
        ///<summary>
		///Returns true if the playlist is actually a folder of playlists (this happens when the user drags
		///playlists into other playlists within iTunes
		///</summary>
        bool IsFolder { get; }
        ///<summary>
		///Returns true if the playlist is a smart playlist
		///</summary>
        bool IsSmart { get; }
        ///<summary>
        ///Returns true if the playlist is the Purchased Music playlist
        ///</summary>
        bool IsPurchasedMusic { get; }
        ///<summary>
        ///Returns a boolean indicating whether or not the playlist is the Podcast playlist.
        ///</summary>
        bool IsPodcasts { get; }

        #region Public Methods

		///<summary>
		///Returns the list of tracks currently in the playlist
		///</summary>
        List<ITrack> GetTracks();

		///<summary>
		///Sets the list of tracks in the playlist
		///</summary>
        void SetTracks(List<ITrack> tracks);
        
		///<summary>
		///Add a file to a playlist
		///</summary>
		///<param name="filePath">Fully qualified path to the file</param>
		///<returns>An object representing the track we just added</returns>
		ITrack AddFile(string filePath);

		///<summary>
		///Delete the playlist
		///</summary>
		void Delete();

        #endregion
    }
}
