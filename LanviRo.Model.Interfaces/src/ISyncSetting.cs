using System;
using System.Collections.Generic;

namespace LanviRo.Model.Interfaces
{
    ///
    /// This interface is generic enough to be used to represent the settings for anything in the media-type 
    /// heirarchy. (e.g., Audio, Video, Image).
    ///
    public interface ISyncSetting
    {
        ///
        /// Is the feature enabled.
        ///
        bool Enabled {
            get;
            set;
        }

        ///
        /// these are the currently synchronized Playlists.
        ///
        IList<ISyncPlaylist> SyncedPlayLists {
            get;
        }
        
        ///
        /// This is an Artist List to sync.
        ///
        IList<ISyncPlaylist> SyncedArtists {
            get;
        }

        ///
        /// these are the currently synchronized Albums.
        ///	
        IList<ISyncPlaylist> SyncedAlbums {
            get;
        }

        ///
        /// this is the list of genres which are synchronized
        ///
        IList<ISyncPlaylist> SyncedGenres {
            get;
        }

        ///
        /// Add a playlist.
        /// 
        ///   Returns "true", if success, "false" otherwise.
        ///
        bool AddPlaylist (String id);

        ///
        /// Remove a playlist.
        ///
        ///   Returns "true", if success, "false" otherwise.
        ///
        bool RemovePlaylist (String id);
    }
}
