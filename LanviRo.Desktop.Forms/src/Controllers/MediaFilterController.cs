/*
 * Drives a library browser's cascading filters: a top category list and up to three subcategory
 * lists, where each selection narrows the lists below it. View events (search text, category pick,
 * filter change, item drag) and SidebarItemSelected all funnel into SearchCategorySelected. It
 * stores the selection indices, asks the collection holder to reload, rebuilds the lower lists and
 * pushes them back to the view. In folder mode the lists hold path segments that
 * PathFromCategories joins; otherwise they hold grouped artist, album or genre names behind an
 * "all" header at index 0. Predicates built from the search text, media type and those indices
 * drive the model's filtering calls.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using LanviRo.Desktop.Classes;
using LanviRo.Desktop.Controls;
using LanviRo.Desktop.Interfaces;
using LanviRo.Desktop.Views;
using LanviRo.Model.Implementation;
using LanviRo.Model.Interfaces;
using Solbenex.Components.Common;
using Solbenex.Repository;
using Properties = LanviRo.Desktop.Forms.Properties;

namespace LanviRo.Desktop.Controllers
{
    /// <summary>
    /// Subscribes to four view events in the constructor; Dispose(true) removes the same four
    /// handlers.
    /// </summary>
    internal class MediaFilterController : DisposableBase
    {
        /// <summary>
        /// These values are positions in AudioCategoryList and AudioCategoryImages, and
        /// categoryIndex is compared against them. Index 3 (Folders) switches the audio browser
        /// into folder mode through IsFolderFilter.
        /// </summary>
        private const int ArtistCategoryIndex = 0;
        private const int AlbumCategoryIndex = 1;
        private const int GenreCategoryIndex = 2;
        private const int FolderCategoryIndex = 3;

        /// <summary>
        /// Resolved from the injection kernel when the controller is created. It is used only to
        /// turn dragged media into text drag data.
        /// </summary>
        private readonly IDTClipboard dtClipboard = DTInject.Kernel.Get<IDTClipboard>();

        private readonly IPersistentLibraryView persistentLibraryView;
        private readonly IPersistentMediaLibraryModel persistentMediaLibraryModel;
        private readonly IMediaCollectionHolder mediaCollectionHolder;

        /// <summary>
        /// Set by SidebarItemSelected. IsFolderFilter, Filter and the media-type predicate read it
        /// at the moment they run.
        /// </summary>
        private MediaType mediaType;
        /// <summary>
        /// The view's chosen search filter. Filter widens AllCategories into a flag combination
        /// before it reaches SearchTextPredicate.
        /// </summary>
        private FilterItems currentFilter;

        /// <summary>
        /// Order must match the index constants and AudioCategoryImages, because CategoryItems
        /// pairs names and images by position.
        /// </summary>
        private readonly IList<string> AudioCategoryList = new List<string>
        {
            Properties.Resources.Artist,
            Properties.Resources.Album,
            Properties.Resources.Genres,
            Properties.Resources.Folders
        };

        private readonly IList<Image> AudioCategoryImages = new List<Image>
        {
            Properties.Resources.ArtistImage,
            Properties.Resources.AlbumImage,
            Properties.Resources.GenreImage,
            Properties.Resources.ClosedFolder
        };

        /// <summary>
        /// The last selection is remembered so a search text or filter change can replay it and
        /// rebuild the lists.
        /// </summary>
        private SearchCategory lastSearchCategory;
        private int lastIndex;

        /// <summary>
        /// -1 means nothing is chosen at that level; it is set whenever a higher level changes. In
        /// non-folder mode, 0 is the "all" header, so CategoryPredicates filters only when an index
        /// is above 0.
        /// </summary>
        private int categoryIndex;
        private int subCategory1Index;
        private int subCategory2Index;
        private int subCategory3Index;

        /// <summary>
        /// The setup methods replace these lists rather than clear them; SetupCategoryList receives
        /// them by ref for that reason.
        /// </summary>
        private List<string> categoryList = new List<string>();
        private List<string> subCategory1List = new List<string>();
        private List<string> subCategory2List = new List<string>();
        private List<string> subCategory3List = new List<string>();

        internal MediaFilterController(IPersistentLibraryView persistentLibraryView, IMediaCollectionHolder mediaCollectionHolder)
        {
            // The library model comes from the shared model instance, not from the caller.
            persistentMediaLibraryModel = DtModel.Instance.MediaLibrary;

            this.persistentLibraryView = persistentLibraryView;
            this.mediaCollectionHolder = mediaCollectionHolder;

            // Handlers stay attached until Dispose(true) detaches them in UnRegisterEvents.
            persistentLibraryView.MediaBrowserItemDrag += OnMediaBrowserItemDrag;
            persistentLibraryView.SearchTextChanged += OnSearchTextChanged;
            persistentLibraryView.SearchCategorySelected += OnSearchCategorySelected;
            persistentLibraryView.FilterSearch += OnFilterChanged;
        }

        /// <summary>
        /// Resets everything for a new media type: clears the search text, sets the filter to
        /// AllCategories and selects CategoryList index 0, which sets all sub indices to -1 and
        /// rebuilds the sublists. It then fills the top list with either base folders or the four
        /// audio categories.
        /// </summary>
        internal void SidebarItemSelected(MediaType newMediaType)
        {
            mediaType = newMediaType;
            persistentLibraryView.SearchText = string.Empty;

            currentFilter = FilterItems.AllCategories;
            SearchCategorySelected(SearchCategory.CategoryList, 0);
            persistentLibraryView.SetSearchFilter(currentFilter);

            IEnumerable<CategoryItem> categories;
            if (IsFolderFilter)
            {
                // Base paths come from the current MediaList, filtered by search text, type,
                // location and podcast exclusion but never by category. The list gets the "all
                // folders" header at index 0, so a real base path starts at index 1.
                IList<string> basePaths = new List<string>(persistentMediaLibraryModel.GetBasePaths(GetMediaFilterPredicates(false, MediaList), StringComparer.CurrentCultureIgnoreCase));
                SetupCategoryList(basePaths, Properties.Resources.AllFolders, ref categoryList);
                categories = CategoryItems(categoryList, null, true);
            }
            else
            {
                categories = CategoryItems(AudioCategoryList, AudioCategoryImages, false);
            }
            persistentLibraryView.SetSearchItems(SearchCategory.CategoryList, 0, categories);
        }

        /// <summary>
        /// Read fresh on every access, so it reflects whatever the holder loaded last.
        /// </summary>
        private MediaCollection MediaList
        {
            get { return mediaCollectionHolder.MediaList; }
        }

        /// <summary>
        /// True for the Folder and YourVideos types, and also for other types when the Folders
        /// category (index 3) is chosen.
        /// </summary>
        private bool IsFolderFilter
        {
            get { return mediaType == MediaType.Folder || mediaType == MediaType.YourVideos || categoryIndex == FolderCategoryIndex; }
        }

        /// <summary>
        /// Outside folder mode, category predicates carry the artist, album or genre choice. In
        /// folder mode they are left out and the joined folder path does the narrowing instead.
        /// </summary>
        internal MediaCollection GetFilteredMedia(IPlaylist playlist)
        {
            IList<Predicate<IMedia>> predicates = GetPredicates(playlist, null);
            string folderFilter = IsFolderFilter ? PathFromCategories : null;
            return GetFilteredMedia(predicates, folderFilter, playlist);
        }

        /// <summary>
        /// Filters a list the caller already has, in memory. With a playlist, only the playlist's
        /// media pass. In folder mode, only media the model returns for the current path pass.
        /// Otherwise no membership check is added.
        /// </summary>
        internal MediaCollection FilteredMedia(IList<IMedia> mediaList, IPlaylist playlist)
        {
            MediaCollection mediaCollection = null;
            if (playlist != null)
            {
                mediaCollection = new MediaCollection(playlist.Media);
            }
            else if (IsFolderFilter)
            {
                string folderFilter = IsFolderFilter ? PathFromCategories : null;
                mediaCollection = persistentMediaLibraryModel.GetMediaForPath(folderFilter);
            }
            IList<Predicate<IMedia>> predicates = GetPredicates(playlist, mediaCollection);
            return FilterMediaUtil.FilterMediaCollection(predicates, mediaList);
        }

        /// <summary>
        /// Category predicates are added only outside folder mode. The playlist variant leaves out
        /// the media-type and podcast checks.
        /// </summary>
        private IList<Predicate<IMedia>> GetPredicates(IPlaylist playlist, IContainsKey mediaToConsider)
        {
            bool isAudio = !IsFolderFilter;

            return
                playlist == null
                    ? GetMediaFilterPredicates(isAudio, mediaToConsider)
                    : GetPlaylistFilterPredicates(isAudio, mediaToConsider);
        }

        /// <summary>
        /// Joins the chosen folder levels into one path. Example: Folder type, categoryList
        /// [header, "C:\Music"], categoryIndex 1, subCategory1List ["Rock"] at index 0, and sub2
        /// index -1, gives "C:\Music\Rock". With the audio Folders category, the path starts empty
        /// and subCategory1List already holds full base paths.
        /// </summary>
        private string PathFromCategories
        {
            get
            {
                string folder = string.Empty;
                if (mediaType == MediaType.Folder || mediaType == MediaType.YourVideos)
                {
                    // Index 0 is the "all folders" header, so it adds no segment.
                    if (categoryIndex > 0 && categoryList.Count > categoryIndex)
                    {
                        folder = categoryList[categoryIndex];
                    }
                }
                // An index of -1 or a list too short for it stops that level from adding a
                // segment. Folder sublists have no header, so index 0 is a real folder here.
                if (subCategory1Index >= 0 && subCategory1List.Count > subCategory1Index)
                {
                    folder = Path.Combine(folder, subCategory1List[subCategory1Index]);
                }
                if (subCategory2Index >= 0 && subCategory2List.Count > subCategory2Index)
                {
                    folder = Path.Combine(folder, subCategory2List[subCategory2Index]);
                }
                if (subCategory3Index >= 0 && subCategory3List.Count > subCategory3Index)
                {
                    folder = Path.Combine(folder, subCategory3List[subCategory3Index]);
                }
                return folder;
            }
        }

        /// <summary>
        /// When images is given, it must have at least as many entries as names. Every item gets
        /// the same fileItems flag, and the last argument is always true.
        /// </summary>
        private static IEnumerable<CategoryItem> CategoryItems(IList<string> names, IList<Image> images, bool fileItems)
        {
            IList<CategoryItem> items = new List<CategoryItem>(names.Count);
            for (int i = 0; i < names.Count; i++)
            {
                items.Add(new CategoryItem(names[i], images == null ? null : images[i], fileItems, true));
            }
            return items;
        }

        /// <summary>
        /// Central refresh. It records the selection, resets the indices below it to -1, reloads
        /// media, then rebuilds the lists below the changed level and sends all three sublists to
        /// the view. Every event handler ends up here.
        /// </summary>
        private void SearchCategorySelected(SearchCategory searchCategory, int index)
        {
            lastSearchCategory = searchCategory;
            lastIndex = index;

            // The chosen names are captured before the lists are rebuilt, so the selection can be
            // found again by value rather than by a possibly shifted index.
            string selectedSubCategory1Value = string.Empty;
            string selectedSubCategory2Value = string.Empty;
            string selectedSubCategory3Value = string.Empty;

            switch (searchCategory)
            {
                case SearchCategory.CategoryList:
                    categoryIndex = index;
                    subCategory1Index = -1;
                    subCategory2Index = -1;
                    subCategory3Index = -1;
                    break;
                case SearchCategory.SubCategory1:
                    subCategory1Index = index;
                    // Reads the list as it is before the rebuild, so the index must still be valid
                    // for the current list.
                    selectedSubCategory1Value = subCategory1List[subCategory1Index];

                    subCategory2Index = -1;
                    subCategory3Index = -1;
                    break;
                case SearchCategory.SubCategory2:
                    subCategory2Index = index;
                    selectedSubCategory1Value = subCategory1List[subCategory1Index];
                    selectedSubCategory2Value = subCategory2List[subCategory2Index];

                    subCategory3Index = -1;
                    break;
                case SearchCategory.SubCategory3:
                    subCategory3Index = index;
                    selectedSubCategory1Value = subCategory1List[subCategory1Index];
                    selectedSubCategory2Value = subCategory2List[subCategory2Index];
                    selectedSubCategory3Value = subCategory3List[subCategory3Index];
                    break;
                default:
                    // SearchCategory values other than these four are rejected.
                    throw new ArgumentOutOfRangeException("index");
            }
            // The holder reloads with the indices just stored, before the sublists are rebuilt
            // from MediaList.
            mediaCollectionHolder.LoadFilteredMedia(false);

            if (IsFolderFilter)
            {
                // Folder lists are filled from subfolders of the current path. The indices stay as
                // set above: -1 below the changed level.
                SetupFolderSubCategoryLists(searchCategory);
            }
            else
            {
                SetupSubCategoryLists(searchCategory);

                // FindIndex gives -1 for a missing or empty name, and Math.Max turns that into 0,
                // the "all" header. Example: "X" was chosen and the rebuilt list is [header, "W",
                // "X"], so the index becomes 2. An empty list also yields 0, which
                // CategoryPredicates ignores.
                subCategory1Index = Math.Max(0, subCategory1List.FindIndex(category => category.Equals(selectedSubCategory1Value)));
                subCategory2Index = Math.Max(0, subCategory2List.FindIndex(category => category.Equals(selectedSubCategory2Value)));
                subCategory3Index = Math.Max(0, subCategory3List.FindIndex(category => category.Equals(selectedSubCategory3Value)));
            }

            // Only the first sublist is flagged as file items, and only in folder mode.
            persistentLibraryView.SetSearchItems(SearchCategory.SubCategory1, subCategory1Index, CategoryItems(subCategory1List, null, IsFolderFilter));
            persistentLibraryView.SetSearchItems(SearchCategory.SubCategory2, subCategory2Index, CategoryItems(subCategory2List, null, false));
            persistentLibraryView.SetSearchItems(SearchCategory.SubCategory3, subCategory3Index, CategoryItems(subCategory3List, null, false));
        }

        /// <summary>
        /// Regenerates only the levels below the one just selected, using enum order: "&lt;
        /// SubCategory1" means the top list changed. Example with Genre: picking SubCategory1
        /// rebuilds artists and albums and keeps the genre list. Levels a category does not use are
        /// emptied.
        /// </summary>
        private void SetupSubCategoryLists(SearchCategory searchCategory)
        {
            ICollection<string> subCategory1Info = null;
            ICollection<string> subCategory2Info = null;
            ICollection<string> subCategory3Info = null;

            string subCategory1Format = null;
            string subCategory2Format = null;
            string subCategory3Format = null;

            switch (categoryIndex)
            {
                case ArtistCategoryIndex:
                    // A null group leaves the matching list as it was, so deeper selections keep
                    // their entries.
                    if (searchCategory < SearchCategory.SubCategory1)
                    {
                        subCategory1Info = FilterMediaUtil.GroupedMedia(MediaUtil.GetArtist, MediaList);
                        subCategory1Format = Properties.Resources.AllArtists;
                    }
                    if (searchCategory < SearchCategory.SubCategory2)
                    {
                        subCategory2Info = FilterMediaUtil.GroupedMedia(media => media.Album, MediaList);
                        subCategory2Format = Properties.Resources.AllAlbums;
                    }
                    subCategory3List = new List<string>();
                    break;
                case AlbumCategoryIndex:
                    if (searchCategory < SearchCategory.SubCategory1)
                    {
                        subCategory1Info = FilterMediaUtil.GroupedMedia(media => media.Album, MediaList);
                        subCategory1Format = Properties.Resources.AllAlbums;
                    }
                    subCategory2List = new List<string>();
                    subCategory3List = new List<string>();
                    break;
                case GenreCategoryIndex:
                    if (searchCategory < SearchCategory.SubCategory1)
                    {
                        subCategory1Info = FilterMediaUtil.GroupedMedia(MediaUtil.GetGenre, MediaList);
                        subCategory1Format = Properties.Resources.AllGenres;
                    }
                    if (searchCategory < SearchCategory.SubCategory2)
                    {
                        subCategory2Info = FilterMediaUtil.GroupedMedia(MediaUtil.GetArtist, MediaList);
                        subCategory2Format = Properties.Resources.AllArtists;
                    }
                    if (searchCategory < SearchCategory.SubCategory3)
                    {
                        subCategory3Info = FilterMediaUtil.GroupedMedia(media => media.Album, MediaList);
                        subCategory3Format = Properties.Resources.AllAlbums;
                    }
                    break;
                default:
                    // Index 3 never arrives here, because that category takes the folder branch.
                    throw new InvalidOperationException("unknown selectedCategoryIndex");
            }

            SetupCategoryList(subCategory1Info, subCategory1Format, ref subCategory1List);
            SetupCategoryList(subCategory2Info, subCategory2Format, ref subCategory2List);
            SetupCategoryList(subCategory3Info, subCategory3Format, ref subCategory3List);
        }

        /// <summary>
        /// A null group leaves the list untouched. Otherwise the list becomes the header, formatted
        /// with the group count, followed by the sorted names. Example: three albums give four
        /// entries, and a value at index i &gt; 0 is real.
        /// </summary>
        private static void SetupCategoryList(ICollection<string> group, string formatString, ref List<string> subCategoryList)
        {
            if (group != null)
            {
                subCategoryList = new List<string> {string.Format(formatString, group.Count)};
                subCategoryList.AddRange(MediaStringComparer.Sort(group));
            }
        }

        /// <summary>
        /// Each selection fills only the next level with subfolders of the path built so far. For
        /// the Folder and YourVideos types, the first sublist lists subfolders of the chosen base
        /// path and is empty when the header (index 0) is chosen. With the audio Folders category,
        /// the first sublist holds the base paths themselves.
        /// </summary>
        private void SetupFolderSubCategoryLists(SearchCategory searchCategory)
        {
            switch (searchCategory)
            {
                case SearchCategory.CategoryList:
                    if (mediaType == MediaType.Folder || mediaType == MediaType.YourVideos)
                    {
                        subCategory1List = new List<string>();
                        if (categoryIndex > 0)
                        {
                            subCategory1List.AddRange(persistentMediaLibraryModel.SubfoldersFromFolder(PathFromCategories, GetMediaFilterPredicates(false, MediaList), StringComparer.CurrentCultureIgnoreCase));
                        }
                    }
                    else
                    {
                        subCategory1List = new List<string>(persistentMediaLibraryModel.GetBasePaths(GetMediaFilterPredicates(false, MediaList), StringComparer.CurrentCultureIgnoreCase));
                    }
                    subCategory2List = new List<string>();
                    subCategory3List = new List<string>();
                    break;
                case SearchCategory.SubCategory1:
                    subCategory2List = new List<string>(persistentMediaLibraryModel.SubfoldersFromFolder(PathFromCategories, GetMediaFilterPredicates(false, MediaList), StringComparer.CurrentCultureIgnoreCase));
                    subCategory3List = new List<string>();
                    break;
                case SearchCategory.SubCategory2:
                    subCategory3List = new List<string>(persistentMediaLibraryModel.SubfoldersFromFolder(PathFromCategories, GetMediaFilterPredicates(false, MediaList), StringComparer.CurrentCultureIgnoreCase));
                    break;
                case SearchCategory.SubCategory3:
                    // The third level is the deepest, so nothing needs rebuilding.
                    break;
                default:
                    throw new ArgumentOutOfRangeException("searchCategory");
            }
        }

        /// <summary>
        /// A playlist is filtered by its Id inside the model; otherwise the whole library is
        /// filtered. The same predicates and folder filter apply in both cases.
        /// </summary>
        private MediaCollection GetFilteredMedia(
            IEnumerable<Predicate<IMedia>> predicates,
            string folderFilter,
            IIdHolder playlist)
        {
            MediaCollection mediaCollecton;
            if (playlist != null)
            {
                mediaCollecton = persistentMediaLibraryModel.GetFilteredPlaylistMedia(playlist.Id, predicates, folderFilter, null);
            }
            else
            {
                mediaCollecton = persistentMediaLibraryModel.GetFilteredMedia(predicates, folderFilter, null);
            }

            return mediaCollecton;
        }

        /// <summary>
        /// Keeps only media that match the search text and have a location, and that are in
        /// mediaToConsider when it is given.
        /// </summary>
        private IList<Predicate<IMedia>> GetPlaylistFilterPredicates(bool addCategoryPredicates, IContainsKey mediaToConsider)
        {
            var predicates = new List<Predicate<IMedia>>();

            predicates.Add(new SearchTextPredicate(persistentLibraryView.SearchText, Filter).Match);
            predicates.Add(media => media.Location != null);
            if (mediaToConsider != null)
            {
                predicates.Add(media => mediaToConsider.ContainsKey(media.Id));
            }

            if (addCategoryPredicates)
            {
                predicates.AddRange(CategoryPredicates);
            }

            return predicates;
        }

        /// <summary>
        /// The lambdas capture the controller, so mediaType and the search state are read when the
        /// predicates run, not when they are built.
        /// </summary>
        private IList<Predicate<IMedia>> GetMediaFilterPredicates(bool addCategoryPredicates, IContainsKey mediaToConsider)
        {
            var predicates = new List<Predicate<IMedia>>();

            predicates.Add(new SearchTextPredicate(persistentLibraryView.SearchText, Filter).Match);
            predicates.Add(media => (mediaType == MediaType.Any || media.Type == mediaType));
            predicates.Add(media => media.Location != null);
            // Podcast media never appear in library browsing.
            predicates.Add(media => (!(media is IPodcastMedia)));
            if (mediaToConsider != null)
            {
                predicates.Add(media => mediaToConsider.ContainsKey(media.Id));
            }

            if (addCategoryPredicates)
            {
                predicates.AddRange(CategoryPredicates);
            }

            return predicates;
        }

        /// <summary>
        /// The indices and lists are read when each predicate runs, so a later selection change
        /// alters predicates already handed out. Matching ignores case under the current culture,
        /// and indices at or below 0 (header or none) add no constraint. The Folders category adds
        /// nothing, because the path filter covers it.
        /// </summary>
        private IList<Predicate<IMedia>> CategoryPredicates
        {
            get
            {
                var predicates = new List<Predicate<IMedia>>();

                switch (categoryIndex)
                {
                    case ArtistCategoryIndex:
                        if (subCategory1Index > 0)
                        {
                            predicates.Add(media => media.Artist.Equals(subCategory1List[subCategory1Index], StringComparison.CurrentCultureIgnoreCase));
                        }
                        if (subCategory2Index > 0)
                        {
                            predicates.Add(media => media.Album.Equals(subCategory2List[subCategory2Index], StringComparison.CurrentCultureIgnoreCase));
                        }
                        break;
                    case AlbumCategoryIndex:
                        if (subCategory1Index > 0)
                        {
                            predicates.Add(media => media.Album.Equals(subCategory1List[subCategory1Index], StringComparison.CurrentCultureIgnoreCase));
                        }
                        break;
                    case GenreCategoryIndex:
                        if (subCategory1Index > 0)
                        {
                            predicates.Add(media => media.Genre.Equals(subCategory1List[subCategory1Index], StringComparison.CurrentCultureIgnoreCase));
                        }
                        if (subCategory2Index > 0)
                        {
                            predicates.Add(media => media.Artist.Equals(subCategory2List[subCategory2Index], StringComparison.CurrentCultureIgnoreCase));
                        }
                        if (subCategory3Index > 0)
                        {
                            predicates.Add(media => media.Album.Equals(subCategory3List[subCategory3Index], StringComparison.CurrentCultureIgnoreCase));
                        }
                        break;
                    case FolderCategoryIndex:
                        break;
                }

                return predicates;
            }
        }

        /// <summary>
        /// Replaying the last selection rebuilds every list under the new search text.
        /// </summary>
        private void OnSearchTextChanged(object sender, EventArgs e)
        {
            SearchCategorySelected(lastSearchCategory, lastIndex);
        }

        private void OnSearchCategorySelected(object sender, SearchCategoryEventArgs e)
        {
            SearchCategorySelected(e.SearchCategory, e.Index);
        }

        /// <summary>
        /// Dragging a sublist entry names the drag payload after that entry. Dragging from the top
        /// list copies MediaList as it is.
        /// </summary>
        private void OnMediaBrowserItemDrag(object sender, MediaBrowserItemDragEventArgs e)
        {
            string name = null;
            switch (e.SearchCategory)
            {
                case SearchCategory.SubCategory1:
                    name = subCategory1List[e.Index];
                    // Each sublist case records the entry name, then jumps to the shared drag code
                    // below.
                    goto case SearchCategory.CategoryList;
                case SearchCategory.SubCategory2:
                    name = subCategory2List[e.Index];
                    goto case SearchCategory.CategoryList;
                case SearchCategory.SubCategory3:
                    name = subCategory3List[e.Index];
                    goto case SearchCategory.CategoryList;
                case SearchCategory.CategoryList:
                    string data;
                    IPlaylist playlist;
                    if (name != null)
                    {
                        // Wraps the current MediaList in a playlist with a fresh GUID id and the
                        // dragged entry's name, so the drop target receives it as one named group.
                        playlist = new BasicPlaylist(Guid.NewGuid().ToString(), name, MediaCollectionType.Playlist, MediaList);
                        data = dtClipboard.CopyMediaItems(playlist);
                    }
                    else
                    {
                        data = dtClipboard.CopyMediaItems(MediaList);
                    }

                    Image image;
                    // The 80x80 copy is made inside the using block, so the base image is disposed
                    // once it has been resized.
                    using (Image baseImage = Properties.Resources.ClosedFolder)
                    {
                        image = CommonFunctions.ResizeImage(baseImage, new Size(80, 80), true);
                    }

                    // The payload is plain text from the clipboard service, and the drag offers
                    // only Copy.
                    DragSourceHelper.DoDragDrop(e.ListBox, image, new Point(0, 0), DragDropEffects.Copy, new KeyValuePair<string, object>(DataFormats.Text, data));
                    break;
                default:
                    throw new ArgumentOutOfRangeException("e");
            }
        }

        /// <summary>
        /// The view is updated first, then the last selection is replayed so the lists reflect the
        /// new filter.
        /// </summary>
        private void OnFilterChanged(object sender, FilterItemEventArgs e)
        {
            currentFilter = e.FilterItems;
            persistentLibraryView.SetSearchFilter(currentFilter);
            SearchCategorySelected(lastSearchCategory, lastIndex);
        }

        /// <summary>
        /// Widens AllCategories to tracks, artist, album and genre for Any and YourMusic. Single
        /// explicit flags pass through, and any other filter value throws. Folder and YourVideos
        /// always search tracks only, and other media types throw UnsupportedMediaType.
        /// </summary>
        private FilterItems Filter
        {
            get
            {
                FilterItems filterItems;
                switch (mediaType)
                {
                    case MediaType.Any:
                    case MediaType.YourMusic:
                        switch (currentFilter)
                        {
                            case FilterItems.AllCategories:
                                filterItems = FilterItems.AllTracks | FilterItems.Artist | FilterItems.Album | FilterItems.Genre;
                                break;
                            case FilterItems.Artist:
                            case FilterItems.Album:
                            case FilterItems.Genre:
                            case FilterItems.AllTracks:
                                filterItems = currentFilter;
                                break;
                            default:
                                throw new InvalidOperationException("invalid filter type");
                        }
                        break;
                    case MediaType.Folder:
                    case MediaType.YourVideos:
                        filterItems = FilterItems.AllTracks;
                        break;
                    default:
                        throw new UnsupportedMediaType();
                }

                return filterItems;
            }
        }

        /// <summary>
        /// Mirrors the constructor's four subscriptions, so the view stops calling back into this
        /// controller.
        /// </summary>
        private void UnRegisterEvents()
        {
            persistentLibraryView.MediaBrowserItemDrag -= OnMediaBrowserItemDrag;
            persistentLibraryView.SearchTextChanged -= OnSearchTextChanged;
            persistentLibraryView.SearchCategorySelected -= OnSearchCategorySelected;
            persistentLibraryView.FilterSearch -= OnFilterChanged;
        }

        /// <summary>
        /// Only a disposing call unhooks events; the finalizer path does nothing here.
        /// </summary>
        protected override void Dispose(Boolean disposing)
        {
            if (disposing)
            {
                UnRegisterEvents();
            }
        }
    }
}
