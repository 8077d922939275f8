/*
 * Keeps, for each library kind (music, pictures, videos), the current sort comparer and column
 * layout for a device's library. The constructor loads them from user preferences and Save writes
 * them back. Each saved descending flag becomes the comparer's ascending flag. A built-in default
 * layout replaces any saved layout that is null or empty. GetColumnInfo and GetMediaSort hand out
 * the same list and comparer instances that Save later reads, so whatever callers change on those
 * objects is what gets stored.
 */
using System;
using System.Collections.Generic;
using LanviRo.Desktop.Controls;
using LanviRo.Desktop.Interfaces;
using LanviRo.Model.Implementation;
using LanviRo.Model.Interfaces;

namespace LanviRo.Desktop.Controllers
{
    internal class DeviceLibraryColumns
    {
        /// <summary>
        /// Sort-item values passed to each MediaComparer; pictures and videos share
        /// DefaultSortItems while music gets MusicSortItems.
        /// </summary>
        private const ColumnId DefaultSortItems = (ColumnId) 97;
        private const ColumnId MusicSortItems = (ColumnId) 143;

        /// <summary>
        /// Column sets offered per library kind, returned by GetAvailableColumns; AllColumns is the
        /// result for any other node type.
        /// </summary>
        private const ColumnId AvailableMusicColumns = (ColumnId) 357615;

        private const ColumnId AvailablePicturesColumns = (ColumnId) 70753;

        private const ColumnId AvailableVideoColumns = (ColumnId) 357483;

        private const ColumnId AllColumns = (ColumnId) 2097151;

        /// <summary>
        /// Created once in the constructor and never replaced, so Save reads whatever ColumnID and
        /// Ascending these comparers report at that time.
        /// </summary>
        private readonly MediaComparer currentPicturesSort;
        private readonly MediaComparer currentVideosSort;
        private readonly MediaComparer currentMusicSort;

        /// <summary>
        /// Never null or empty after construction: each holds either the saved layout or a fresh
        /// default list.
        /// </summary>
        private readonly List<ColumnInfo> picturesColumnLayout;
        private readonly List<ColumnInfo> videosColumnLayout;
        private readonly List<ColumnInfo> musicColumnLayout;

        internal DeviceLibraryColumns()
        {
            // Preferences are reached through the DtModel singleton, so it has to be set up before
            // this object is built.
            IUserPreferencesModel preferences = DtModel.Instance.UserPreferences;

            ColumnStateModel picturesState = preferences.DevicePicturesColumnState;
            ColumnStateModel videosState = preferences.DeviceVideosColumnState;
            ColumnStateModel musicState = preferences.DeviceMusicColumnState;

            // Preferences store a descending flag but MediaComparer takes an ascending one, hence
            // the negation; Save negates it back, so SortDescending true gives Ascending false and
            // is saved as descending true again.
            currentPicturesSort = new MediaComparer(picturesState.SortColumn,
                                                    !picturesState.SortDescending,
                                                    DefaultSortItems);
            currentVideosSort = new MediaComparer(videosState.SortColumn,
                                                    !videosState.SortDescending,
                                                    DefaultSortItems);
            currentMusicSort = new MediaComparer(musicState.SortColumn,
                                                !musicState.SortDescending,
                                                MusicSortItems);

            picturesColumnLayout = picturesState.ColumnLayout;
            // A missing or empty saved layout would show no columns, so the defaults are used
            // instead.
            if (picturesColumnLayout == null || picturesColumnLayout.Count == 0) {
                picturesColumnLayout = DefaultPictureColumnInfos();
            }

            videosColumnLayout = videosState.ColumnLayout;
            if (videosColumnLayout == null || videosColumnLayout.Count == 0) {
                videosColumnLayout = DefaultVideoColumnInfos();
            }

            musicColumnLayout = musicState.ColumnLayout;
            if (musicColumnLayout == null || musicColumnLayout.Count == 0) {
                musicColumnLayout = DefaultMusicColumnInfos();
            }
        }

        /// <summary>
        /// Returns the live layout list, not a copy, so edits made by the caller are what Save
        /// later stores; node types other than the three library kinds throw.
        /// </summary>
        public IList<ColumnInfo> GetColumnInfo(LibraryNodeType libraryNodeType)
        {
            switch (libraryNodeType) {
                case LibraryNodeType.Music:
                    return musicColumnLayout;
                case LibraryNodeType.Pictures:
                    return picturesColumnLayout;
                case LibraryNodeType.Videos:
                    return videosColumnLayout;
                default:
                    throw new ArgumentOutOfRangeException("libraryNodeType");
            }
        }

        /// <summary>
        /// Unlike GetColumnInfo and GetMediaSort, an unknown node type does not throw here but
        /// yields AllColumns.
        /// </summary>
        public ColumnId GetAvailableColumns(LibraryNodeType libraryNodeType)
        {
            switch (libraryNodeType) {
                case LibraryNodeType.Music:
                    return AvailableMusicColumns;
                case LibraryNodeType.Pictures:
                    return AvailablePicturesColumns;
                case LibraryNodeType.Videos:
                    return AvailableVideoColumns;
                default:
                    return AllColumns;
            }
        }

        /// <summary>
        /// Picks the comparer by the sidebar item's NodeType; currentItem must not be null, and
        /// other node types throw ArgumentOutOfRangeException.
        /// </summary>
        public MediaComparer GetMediaSort(ISidebarLibraryItem currentItem)
        {
            switch (currentItem.NodeType) {
                case LibraryNodeType.Music:
                    return currentMusicSort;
                case LibraryNodeType.Pictures:
                    return currentPicturesSort;
                case LibraryNodeType.Videos:
                    return currentVideosSort;
                default:
                    throw new ArgumentOutOfRangeException("currentItem");
            }
        }

        /// <summary>
        /// Default music layout in display order: Name at 250, Year at 84, every other column at
        /// 100.
        /// </summary>
        private static List<ColumnInfo> DefaultMusicColumnInfos()
        {
            return new List<ColumnInfo>
                       {
                           new ColumnInfo(ColumnId.Name, 250),
                           new ColumnInfo(ColumnId.Rating, 100),
                           new ColumnInfo(ColumnId.Artist, 100),
                           new ColumnInfo(ColumnId.Album, 100),
                           new ColumnInfo(ColumnId.Genre, 100),
                           new ColumnInfo(ColumnId.Year, 84),
                           new ColumnInfo(ColumnId.Duration, 100),
                           new ColumnInfo(ColumnId.FileFormat, 100)
                       };
        }

        /// <summary>
        /// The video default is the music layout without Artist and Album, with the same widths for
        /// the remaining columns.
        /// </summary>
        private static List<ColumnInfo> DefaultVideoColumnInfos()
        {
            return new List<ColumnInfo>
                       {
                           new ColumnInfo(ColumnId.Name, 250),
                           new ColumnInfo(ColumnId.Rating, 100),
                           new ColumnInfo(ColumnId.Genre, 100),
                           new ColumnInfo(ColumnId.Year, 84),
                           new ColumnInfo(ColumnId.Duration, 100),
                           new ColumnInfo(ColumnId.FileFormat, 100),
                       };
        }

        /// <summary>
        /// Pictures default to three columns: Name at 250, CreationDate and FileFormat at 100.
        /// </summary>
        private static List<ColumnInfo> DefaultPictureColumnInfos()
        {
            return new List<ColumnInfo>
                       {
                           new ColumnInfo(ColumnId.Name, 250),
                           new ColumnInfo(ColumnId.CreationDate, 100),
                           new ColumnInfo(ColumnId.FileFormat, 100)
                       };
        }

        /// <summary>
        /// Builds a new ColumnStateModel per library kind from the current comparer and layout,
        /// turning Ascending back into the stored descending flag, and assigns it to the matching
        /// preference property.
        /// </summary>
        public void Save(IUserPreferencesModel userPreferencesModel)
        {
            userPreferencesModel.DevicePicturesColumnState =
                new ColumnStateModel(currentPicturesSort.ColumnID,
                                     picturesColumnLayout, !currentPicturesSort.Ascending);
            userPreferencesModel.DeviceVideosColumnState =
                new ColumnStateModel(currentVideosSort.ColumnID,
                                     videosColumnLayout, !currentVideosSort.Ascending);
            userPreferencesModel.DeviceMusicColumnState =
                new ColumnStateModel(currentMusicSort.ColumnID,
                                     musicColumnLayout, !currentMusicSort.Ascending);
        }
    }
}
