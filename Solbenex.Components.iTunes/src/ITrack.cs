using System;

namespace Solbenex.Components.iTunes
{
	/// <summary>
	/// Classifies a track's video content. XmlTrack decides on key presence in the order
	/// MusicVideo, then TVShow, then Movie, so the first match wins.
	/// </summary>
	public enum VideoKind
	{
		/// <summary>
		/// Default for tracks with none of the video keys, including all audio-only tracks.
		/// </summary>
		None,
		/// <summary>
		/// Assigned to any track marked as having video that is neither a music video nor a TV
		/// show. It is the fallback category for video.
		/// </summary>
		Movie,
		/// <summary>
		/// Takes priority over TVShow and Movie when a track carries more than one video key.
		/// </summary>
		MusicVideo,
		/// <summary>
		/// Wins over Movie but loses to MusicVideo when both keys are present.
		/// </summary>
		TVShow
	}
	
	///<summary>
	///Represents a track in iTunes.  Track can either represent an audio file, for which all values
	///on this interface apply, or a video file, for which the values in ITrackVideo also apply
	///</summary>
	public interface ITrack
    {
        #region Public Properties

		///<summary>
		///This should only be used for debugging, as IDs can be unreliable
		///</summary>
		String ID { get; }
		///<summary>
		///A unique ID, which is unique across the session that this file exists in
		///</summary>
        String PersistentID { get; }
		///<summary>
		///The name of the track
		///</summary>
        String Name { get; }
		///<summary>
		///The date the file was last modified
		///</summary>
		DateTime ModificationDate { get; }
		///<summary>
		///Date the track was added to the library
		///</summary>
		DateTime AddedDate { get; }
		///<summary>
		///Size of the file (in bytes)
		///</summary>
		Int64 Size { get; }
		///<summary>
		///The track's artist
		///</summary>
        String Artist { get; }
		///<summary>
		///Track's album
		///</summary>
        String Album { get; }
		///<summary>
		///Track's genre
		///</summary>
        String Genre { get; }
		///<summary>
		///Track's album artist
		///</summary>
        String AlbumArtist { get; }
		///<summary>
		///Media kind (Movie, Music Video, TV Show etc.)
		///</summary>
        String Kind { get; }

		///<summary>
		///Duration of track (in milliseconds)
		///</summary>
		Int64 Duration { get; }
		///<summary>
		///Bit rate the track is encoded at (in bits per second)
		///</summary>
		Int64 Bitrate { get; }
		///<summary>
		///Audio sample rate
		///</summary>
		Int64 SampleRate { get; }

		///<summary>
		///Video type (TV show, music video etc.)
		///</summary>
		VideoKind VideoKind { get; }
		///<summary>
		///Width in pixels
		///</summary>
		Int64 FrameWidth { get; }
		///<summary>
		///Height in pixels
		///</summary>
		Int64 FrameHeight { get; }

		///<summary>
		///Track's number in the album
		///</summary>
        int TrackNumber { get; }

		///<summary>
		///The number of tracks in the album
		///</summary>
        int AlbumTrackCount { get; }
        
	    ///<summary>
    	///Number of times the track has been played
    	///</summary>
        int PlayCount { get; set; }
		///<summary>
    	///Number of times the track has been skipped
    	///</summary>
        int SkipCount { get; }
		///<summary>
    	///User-defined rating
    	///</summary>
        int Rating { get; set; }
		///<summary>
    	///Date the track was last played
    	///</summary>
        DateTime PlayDate { get; set; }

		///<summary>
    	///Track's composer
    	///</summary>
        String Composer { get; }
		///<summary>
    	///Number of the disc this track is on (if in a multi-disc set)
    	///</summary>
        int DiscNumber { get; }
		///<summary>
    	///Max number of discs in the set
    	///</summary>
        int DiscCount { get; }
		///<summary>
		///Year the track was released
		///</summary>
        int Year { get; }
		///<summary>
    	///Beats per minute
    	///</summary>
        int BPM { get; }

		///<summary>
    	///True if the track is a compilation
    	///</summary>
        bool Compilation { get; }
		///<summary>
    	///True if the track was part of a gapless album (and is therefore meant to be played gapless
    	///for best experience)
    	///</summary>
        bool Gapless { get; }
		
		///<summary>
    	///File path to the track (in file:// format)
    	///</summary>
        String Location { get; }
		///<summary>
    	///True if the track is DRM protected
    	///</summary>
        bool Protected { get; }

        #endregion

        #region Public Methods

		///<summary>
		///Delete the track from the library
		///</summary>
        void Delete();

        #endregion
    }
}
