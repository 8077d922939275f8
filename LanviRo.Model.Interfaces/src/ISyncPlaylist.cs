using System;


namespace LanviRo.Model.Interfaces
{
    public interface ISyncPlaylist 
    {
        ///
        /// The ID of the the thing.
        ///
        String Id {
            get;
            set;
        }

        ///
        /// The type of the Sync-point.
        ///
        SyncPlaylistType Type {
            get;
        }

    }
}
