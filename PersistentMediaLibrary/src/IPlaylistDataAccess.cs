/*
 * Data-access contract for playlists. It covers save, update and delete with an optional
 * IPLTransaction, lookups by id, import id and name, and adding, removing or listing a playlist's
 * media by playlist id.
 */
using System.Collections.Generic;

namespace Solbenex.PersistentMediaLibrary {
    public interface IPlaylistDataAccess {
        void SaveOrUpdate(PlaylistData playlist);
        void SaveOrUpdate(PlaylistData playlist, IPLTransaction transaction);
        void Delete(PlaylistData playlist);
        void Delete(PlaylistData playlist, IPLTransaction transaction);
        void Update(IPlaylistData playlist);
        /// <summary>
        /// Applies both additions and removals to the playlist with the given id in one call.
        /// </summary>
        void UpdatePlaylist<T>(int playlistId, ICollection<T> mediaToAdd, ICollection<T> mediaToRemove) where T : MediaData;
        PlaylistData GetById(int playlistId);
        /// <summary>
        /// Import id lookup; the overload runs on the caller's NHibernate session.
        /// </summary>
        PlaylistData GetByImportId(string importId);
        PlaylistData GetByImportId(string importId, NHibernate.ISession session);
        IList<PlaylistData> GetITunesPlaylists(NHibernate.ISession session);
        /// <summary>
        /// Returns a list, so several playlists can share one name.
        /// </summary>
        IList<PlaylistData> GetByName(string name);
        IList<PlaylistData> GetAll();
        void AddMedia(int playlistId, MediaData media);
        void AddMedia( int playlistId, ICollection<MediaData> media );
        void RemoveMedia( int playlistId, MediaData mediaToRemove );
        IList<MediaData> GetMedia(int playlistId);
    }
}
