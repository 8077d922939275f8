/*
 * Holds the sort order and column layout for each kind of library list. Four kinds (pictures,
 * videos, music and playlists) are read from user preferences when the object is built and written
 * back by Save. Any other node type gets fixed defaults that are never saved. The getters switch
 * on the node type and send unknown types to the "other" values. GetColumnInfo hands out the same
 * list instances that Save later passes to the preferences model.
 */
using System.Collections.Generic;
using LanviRo.Desktop.Classes;
using LanviRo.Desktop.Controls;
using LanviRo.Desktop.Interfaces;
using LanviRo.Model.Implementation;
using LanviRo.Model.Interfaces;
using Solbenex.Repository;

namespace LanviRo.Desktop.Controllers
{
    internal class PersistentLibraryColumns
    {
        /// <summary>
        /// These flags combine by OR, so naming Name twice adds nothing and the set is Name and
        /// CreationDate.
        /// </summary>
        const ColumnId DefaultSortItems = ColumnId.Name | ColumnId.CreationDate | ColumnId.Name;
        const ColumnId MusicSortItems = ColumnId.Name | ColumnId.Artist | ColumnId.AlbumArtist | ColumnId.Album | ColumnId.Year;
        /// <summary>
        /// Playlists can sort by every music column plus the user's manual ordering.
        /// </summary>
        const ColumnId PlaylistSortItems = MusicSortItems | ColumnId.UserOrdering;
        /// <summary>
        /// Preferences store a descending flag while the comparers take an ascending one. The
        /// constructor negates it on load and Save negates it back, so SortDescending true becomes
        /// Ascending false and is saved as true again.
        /// </summary>
        readonly MediaComparer currentPicturesSort;
        readonly MediaComparer currentVideosSort;
        readonly MediaComparer currentMusicSort;
        readonly MediaComparer currentPlaylistSort;
        readonly MediaComparer currentOtherSort;
        readonly List<ColumnInfo> picturesColumnLayout;
        readonly List<ColumnInfo> videosColumnLayout;
        readonly List<ColumnInfo> musicColumnLayout;
        readonly List<ColumnInfo> playlistColumnLayout;
        readonly List<ColumnInfo> otherColumnLayout;


        internal PersistentLibraryColumns()
        {
            IUserPreferencesModel prefs = DtModel.Instance.UserPreferences;

            ColumnStateModel currentPicturesSortState = prefs.PLPicturesColumnState;
            ColumnStateModel currentVideosSortState = prefs.PLVideosColumnState;
            ColumnStateModel currentMusicSortState = prefs.PLMusicColumnState;
            ColumnStateModel currentPlaylistSortState = prefs.PLPlaylistColumnState;

            // The third argument limits the columns this comparer works with: the default set for
            // pictures and videos, the music set for music, and the playlist set for playlists.
            currentPicturesSort = new MediaComparer(currentPicturesSortState.SortColumn, !currentPicturesSortState.SortDescending, DefaultSortItems);
            currentVideosSort = new MediaComparer(currentVideosSortState.SortColumn, !currentVideosSortState.SortDescending, DefaultSortItems);
            currentMusicSort = new MediaComparer(currentMusicSortState.SortColumn, !currentMusicSortState.SortDescending, MusicSortItems);
            currentPlaylistSort = new MediaComparer(currentPlaylistSortState.SortColumn, !currentPlaylistSortState.SortDescending, PlaylistSortItems);
            // The "other" sort is always Name ascending and is never saved.
            currentOtherSort = new MediaComparer(ColumnId.Name, true, ColumnId.Name);

            picturesColumnLayout = currentPicturesSortState.ColumnLayout;
            // A missing or empty saved layout falls back to the defaults, which already begin with
            // Indicator. A saved layout that does not start with Indicator gets a 20-wide one
            // inserted at index 0, in the list taken from the preferences state.
            if (picturesColumnLayout == null || picturesColumnLayout.Count == 0)
                picturesColumnLayout = DefaultPictureColumnInfos();
            //force it to always show
            else if (picturesColumnLayout[0].ColumnId != ColumnId.Indicator)
                picturesColumnLayout.Insert(0, new ColumnInfo(ColumnId.Indicator, 20));

            videosColumnLayout = currentVideosSortState.ColumnLayout;
            if (videosColumnLayout == null || videosColumnLayout.Count == 0)
                videosColumnLayout = DefaultVideoColumnInfos();
            // This check is not behind an else, but the video defaults already start with
            // Indicator, so after the fallback it inserts nothing.
            if (videosColumnLayout[0].ColumnId != ColumnId.Indicator)
                videosColumnLayout.Insert(0, new ColumnInfo(ColumnId.Indicator, 20));
                 

            musicColumnLayout = currentMusicSortState.ColumnLayout;
            if (musicColumnLayout == null || musicColumnLayout.Count == 0)
                musicColumnLayout = DefaultMusicColumnInfos();
            //force it to always show
            else if (musicColumnLayout[0].ColumnId != ColumnId.Indicator)
                musicColumnLayout.Insert(0, new ColumnInfo(ColumnId.Indicator, 20));

            // Playlists get no Indicator insertion; their default layout starts with the
            // UserOrdering column instead.
            playlistColumnLayout = currentPlaylistSortState.ColumnLayout;
            if (playlistColumnLayout == null || playlistColumnLayout.Count == 0)
                playlistColumnLayout = DefaultPlaylistColumnInfos();

            // Always the built-in layout; preferences have no entry for it.
            otherColumnLayout = DefaultOtherColumnInfos();
        }

        public int GetColumnCount(LibraryNodeType libraryNodeType)
        {
            return GetColumnInfo(libraryNodeType).Count;
        }

        public IList<ColumnInfo> GetColumnInfo(LibraryNodeType libraryNodeType)
        {
            switch (libraryNodeType)
            {
                case LibraryNodeType.Playlist:
                    return playlistColumnLayout;

                case LibraryNodeType.Music:
                    return musicColumnLayout;

                case LibraryNodeType.Pictures:
                    return picturesColumnLayout;

                case LibraryNodeType.Videos:
                    return videosColumnLayout;

                default:
                    return otherColumnLayout;
            }
        }

        /// <summary>
        /// Returns flag sets of the columns the user may pick for each kind of list. Playlists can
        /// use every column except Indicator, music every column except UserOrdering, and unknown
        /// types every column.
        /// </summary>
        public ColumnId GetAvailableColumns(LibraryNodeType libraryNodeType)
        {
            switch (libraryNodeType)
            {
                case LibraryNodeType.Playlist:
                    return ColumnId.AllColumns & ~ColumnId.Indicator;
                
                case LibraryNodeType.Music:
                    return ColumnId.AllColumns & ~ColumnId.UserOrdering;
                
                case LibraryNodeType.Pictures:
                    return ColumnId.PicturesColumns;
                
                case LibraryNodeType.Videos:
                    return ColumnId.VideoColumns;

                default:
                    return ColumnId.AllColumns;
            }
        }

        /// <summary>
        /// The playlist comparer is one shared instance, so the playlist from the most recent call
        /// (or SetPlaylist) is the one it uses. currentItem.Data must be an IPlaylist for playlist
        /// nodes.
        /// </summary>
        public MediaComparer GetMediaSort(ISidebarLibraryItem currentItem)
        {
            switch (currentItem.NodeType)
            {
                case LibraryNodeType.Playlist:
                    currentPlaylistSort.Playlist = ((IPlaylist)currentItem.Data);
                    return currentPlaylistSort;

                case LibraryNodeType.Music:
                    return currentMusicSort;

                case LibraryNodeType.Pictures:
                    return currentPicturesSort;

                case LibraryNodeType.Videos:
                    return currentVideosSort;

                default:
                    return currentOtherSort;
            }
        }

        /// <summary>
        /// Row dragging is allowed only for a playlist in Detail view that is currently sorted by
        /// the user-ordering column.
        /// </summary>
        public bool AllowRowReorder(ListViewMode viewMode, ISidebarLibraryItem currentItem)
        {
            return currentItem.NodeType == LibraryNodeType.Playlist &&
                   viewMode == ListViewMode.Detail &&
                   currentPlaylistSort.ColumnID == ColumnId.UserOrdering;
        }

        public void SetPlaylist(IPlaylist playlist)
        {
            currentPlaylistSort.Playlist = playlist;
        }

        private static List<ColumnInfo> DefaultPlaylistColumnInfos()
        {
            return new List<ColumnInfo>
                       {
                           new ColumnInfo(ColumnId.UserOrdering, 20),
                           new ColumnInfo(ColumnId.Name, 250),
                           new ColumnInfo(ColumnId.Duration, 60),
                           new ColumnInfo(ColumnId.Artist, 100),
                           new ColumnInfo(ColumnId.AlbumArtist, 100),
                           new ColumnInfo(ColumnId.Album, 100),
                           new ColumnInfo(ColumnId.CreationDate, 84),
                           new ColumnInfo(ColumnId.DateAdded, 110)
                       };
        }

        private static List<ColumnInfo> DefaultMusicColumnInfos()
        {
            return new List<ColumnInfo>
                       {
                           new ColumnInfo(ColumnId.Indicator, 20),
                           new ColumnInfo(ColumnId.Name, 250),
                           new ColumnInfo(ColumnId.Duration, 60),
                           new ColumnInfo(ColumnId.Artist, 100),
                           new ColumnInfo(ColumnId.AlbumArtist, 100),
                           new ColumnInfo(ColumnId.Album, 100),
                           new ColumnInfo(ColumnId.CreationDate, 84),
                           new ColumnInfo(ColumnId.DateAdded, 110)
                       };
        }

        private static List<ColumnInfo> DefaultVideoColumnInfos()
        {
            return new List<ColumnInfo>
                       {
                           new ColumnInfo(ColumnId.Indicator, 20),
                           new ColumnInfo(ColumnId.Name, 250),
                           new ColumnInfo(ColumnId.Duration, 60),
                           new ColumnInfo(ColumnId.CreationDate, 84),
                           new ColumnInfo(ColumnId.DateAdded, 110),
                       };
        }

        private static List<ColumnInfo> DefaultPictureColumnInfos()
        {
            return new List<ColumnInfo>
                       {
                           new ColumnInfo(ColumnId.Indicator, 20),
                           new ColumnInfo(ColumnId.Name, 250),
                           new ColumnInfo(ColumnId.CreationDate, 100),
                           new ColumnInfo(ColumnId.DateAdded, 110),
                       };
        }

        private static List<ColumnInfo> DefaultOtherColumnInfos()
        {
            return new List<ColumnInfo>
                       {
                           new ColumnInfo(ColumnId.Name, 250),
                           new ColumnInfo(ColumnId.CreationDate, 100),
                           new ColumnInfo(ColumnId.DateAdded, 100),
                       };
        }

        /// <summary>
        /// Only the four persisted kinds are written; the "other" sort and layout are left out.
        /// </summary>
        public void Save(IUserPreferencesModel userPreferencesModel)
        {
            userPreferencesModel.PLPicturesColumnState = new ColumnStateModel(currentPicturesSort.ColumnID, picturesColumnLayout, !currentPicturesSort.Ascending);
            userPreferencesModel.PLVideosColumnState = new ColumnStateModel(currentVideosSort.ColumnID, videosColumnLayout, !currentVideosSort.Ascending);
            userPreferencesModel.PLMusicColumnState = new ColumnStateModel(currentMusicSort.ColumnID, musicColumnLayout, !currentMusicSort.Ascending);
            userPreferencesModel.PLPlaylistColumnState = new ColumnStateModel(currentPlaylistSort.ColumnID, playlistColumnLayout, !currentPlaylistSort.Ascending);
        }
    }
}
