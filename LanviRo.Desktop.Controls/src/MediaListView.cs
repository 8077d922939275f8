/*
 * Sorts media lists, plain strings and playlists for the library views. MediaComparer holds a
 * chain of column and direction pairs: the chosen column comes first, then tie-breaker columns
 * taken from the flags in a default column mask, each ascending. Compare walks that chain until
 * one column tells the two items apart. The static CompareMedia does the single-column work and is
 * shared with the list-view comparer. KeyFor builds an article-free, upper-cased key that
 * name-like columns and MediaStringComparer compare on. For user-order sorts, Sort first writes
 * each playlist entry's position into SortIndex, which CompareUserOrder then reads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using LanviRo.Model.Interfaces;
using IMedia = Solbenex.Repository.IMedia;
using MediaCollection = Solbenex.Repository.MediaCollection;
using MediaType = Solbenex.Components.Common.MediaType;

namespace LanviRo.Desktop.Controls
{
    #region MediaViewListviewComparer

    /// <summary>
    /// Compares list-view rows on one column only, with no tie-breakers. Any argument that is not a
    /// MediaListViewItem is reported as ArgumentNullException, even if it is a non-null object of
    /// another type.
    /// </summary>
    public class MediaListviewComparer : IComparer
    {
        private ColumnId ColumnID { get; set; }
        private bool Ascending { get; set; }

        public MediaListviewComparer(ColumnId columnId, bool ascending)
        {
            ColumnID = columnId;
            Ascending = ascending;
        }

        public int Compare(object x, object y)
        {
            MediaListViewItem mediaX = x as MediaListViewItem;
            if (mediaX == null)
                throw new ArgumentNullException("x");

            MediaListViewItem mediaY = y as MediaListViewItem;
            if (mediaY == null)
                throw new ArgumentNullException("y");

            // No playlist is passed, and CompareMedia does not read it anyway; user-order sorting
            // here uses whatever SortIndex values the media already carry.
            return MediaComparer.CompareMedia(mediaX.Media, mediaY.Media, ColumnID, Ascending, null);
        }
    }
    #endregion MediaViewListviewComparer

    #region MediaListItem

    public class MediaComparerItem
    {
        public ColumnId ColumnID { get; set; }
        public bool Ascending { get; set; }

        public MediaComparerItem(ColumnId columnId, bool ascending)
        {
            ColumnID = columnId;
            Ascending = ascending;
        }
    }
    #endregion

    #region MediaStringComparer
    
    /// <summary>
    /// Orders plain strings by their KeyFor keys, so "The Beatles" sorts next to "Beatles". The
    /// keys are already upper-cased, so the default culture-sensitive compare is effectively
    /// case-insensitive.
    /// </summary>
    public class MediaStringComparer : IComparer<string>
    {
        /// <summary>
        /// Copies the input into a new list and sorts that list, leaving the caller's sequence
        /// untouched.
        /// </summary>
        public static IEnumerable<string> Sort(IEnumerable<string> unsortedList)
        {
            var sortList = new List<string>(unsortedList);
            sortList.Sort(new MediaStringComparer());
            return sortList;
        }

        public int Compare(string x, string y)
        {
            return string.Compare(MediaComparer.KeyFor(x), MediaComparer.KeyFor(y));
        }
    }
    #endregion


    #region MediaComparer

    public class MediaComparer : IComparer<IMedia>
    {
        /// <summary>
        /// The first node is the primary sort and the later nodes are tie-breakers in a fixed
        /// order. The constructor always adds one entry, so First is never null when ColumnID and
        /// Ascending read it.
        /// </summary>
        private readonly LinkedList<MediaComparerItem> CompareStack = new LinkedList<MediaComparerItem>();
        /// <summary>
        /// Treated as a bit mask of ColumnId flags that picks which tie-breaker columns AddSort
        /// appends.
        /// </summary>
        private readonly ColumnId defaultSortColumnID;

        /// <summary>
        /// This is also here to perform special sort on the playlist user order
        /// </summary>
        public static void Sort(MediaComparer mediaComparer, MediaCollection mediaList)
        {
            // Only a user-order primary sort with a playlist renumbers entries, to 0, 1, 2 in
            // playlist order. For example, playlist [A, B, C] gives SortIndex 0, 1, 2. Media that
            // are not in the playlist keep their old SortIndex.
            if (mediaComparer.Playlist != null && mediaComparer.ColumnID == ColumnId.UserOrdering)
            {
                int i = 0;
                foreach (var media in mediaComparer.Playlist.Media)
                {
                    media.SortIndex = i;
                    i++;
                }
            }

            mediaList.Sort(mediaComparer);
        }

        public ColumnId ColumnID { get { return CompareStack.First.Value.ColumnID; } }
        public bool Ascending { get { return CompareStack.First.Value.Ascending; } }
        public Solbenex.Repository.IPlaylist Playlist { get; set; }

        public MediaComparer(ColumnId columnId, bool ascending, ColumnId defaultSortColumnID)
        {
            this.defaultSortColumnID = defaultSortColumnID;
            AddSort(columnId, ascending);
        }

        /// <summary>
        /// Despite its name, this replaces the whole chain rather than adding to it. The primary
        /// entry comes first, then each flagged default column in the fixed order Artist, Album,
        /// TrackNumber, Name, Genre, AlbumArtist, Size, UserOrdering, skipping the primary column.
        /// Example: mask Artist|Album|TrackNumber with Name descending gives Name desc, Artist asc,
        /// Album asc, TrackNumber asc.
        /// </summary>
        public void AddSort(ColumnId columnId, bool ascending)
        {
            CompareStack.Clear();
            CompareStack.AddLast(new MediaComparerItem(columnId, ascending));
            if ((defaultSortColumnID & ColumnId.Artist) != 0 && columnId != ColumnId.Artist) // Cascade artist
                CompareStack.AddLast(new MediaComparerItem(ColumnId.Artist, true));
            if ((defaultSortColumnID & ColumnId.Album) != 0 && columnId != ColumnId.Album) // Cascade album
                CompareStack.AddLast(new MediaComparerItem(ColumnId.Album, true));
            if ((defaultSortColumnID & ColumnId.TrackNumber) != 0 && columnId != ColumnId.TrackNumber) // Cascade track number
                CompareStack.AddLast(new MediaComparerItem(ColumnId.TrackNumber, true));
            if ((defaultSortColumnID & ColumnId.Name) != 0 && columnId != ColumnId.Name) // Cascade title
                CompareStack.AddLast(new MediaComparerItem(ColumnId.Name, true));
            if ((defaultSortColumnID & ColumnId.Genre) != 0 && columnId != ColumnId.Genre) // Cascade genre
                CompareStack.AddLast(new MediaComparerItem(ColumnId.Genre, true));
            if ((defaultSortColumnID & ColumnId.AlbumArtist) != 0 && columnId != ColumnId.AlbumArtist) // Cascade album artist
                CompareStack.AddLast(new MediaComparerItem(ColumnId.AlbumArtist, true));
            if ((defaultSortColumnID & ColumnId.Size) != 0 && columnId != ColumnId.Size) // Cascade file size
                CompareStack.AddLast(new MediaComparerItem(ColumnId.Size, true));
            if ((defaultSortColumnID & ColumnId.UserOrdering) != 0 && columnId != ColumnId.UserOrdering) // Cascade playlist index
                CompareStack.AddLast(new MediaComparerItem(ColumnId.UserOrdering, true));
        }

        /// <summary>
        /// The first non-zero column result decides the order, and 0 is returned only when every
        /// column in the chain ties. Tie-breakers are always ascending, whatever direction the
        /// primary column has.
        /// </summary>
        public int Compare(IMedia x, IMedia y)
        {
            int result = 0;
            foreach (MediaComparerItem item in CompareStack)
            {
                result = CompareMedia(x, y, item.ColumnID, item.Ascending, Playlist);
                if (result != 0)
                    break;
            }

            return result;
        }

        /// <summary>
        /// Compares one column and then negates the result for descending order. Title, Artist,
        /// Album and AlbumArtist are compared by KeyFor key, ignoring case under the current
        /// culture, but Genre is compared as raw text. Any column missing from the switch throws
        /// InvalidOperationException, so every column that AddSort can put into the chain must have
        /// a case here. Null media throw ArgumentNullException.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId="playlist")]
        internal static int CompareMedia(IMedia x, IMedia y, ColumnId columnId, bool ascending, Solbenex.Repository.IPlaylist playlist)
        {
            if (x == null)
                throw new ArgumentNullException("x");
            if (y == null)
                throw new ArgumentNullException("y");

            int result;

            switch (columnId)
            {
                case ColumnId.Name:
                    result = string.Compare(KeyFor(x.Title), KeyFor(y.Title), true,
                        System.Globalization.CultureInfo.CurrentCulture);
                    break;
                case ColumnId.Artist:
                    result = string.Compare(KeyFor(x.Artist), KeyFor(y.Artist), true,
                        System.Globalization.CultureInfo.CurrentCulture);
                    break;
                case ColumnId.Album:
                    result = string.Compare(KeyFor(x.Album), KeyFor(y.Album), true,
                        System.Globalization.CultureInfo.CurrentCulture);
                    break;
                case ColumnId.Genre:
                    result = string.Compare(x.Genre, y.Genre, true,
                        System.Globalization.CultureInfo.CurrentCulture);
                    break;
                case ColumnId.AlbumArtist:
                    result = string.Compare(KeyFor(x.AlbumArtist), KeyFor(y.AlbumArtist), true,
                        System.Globalization.CultureInfo.CurrentCulture);
                    break;
                case ColumnId.Size:
                    // An explicit three-way test yields -1, 0 or 1 without subtracting the two
                    // sizes.
                    result = (x.Size == y.Size) ? 0 : ((x.Size < y.Size) ? -1 : 1);
                    break;
                case ColumnId.DateAdded:
                    result = DateTime.Compare(x.AddedDate, y.AddedDate);
                    break;
                case ColumnId.TrackNumber:
                    result = CompareIntAudioMetadata(x, y, Solbenex.Repository.MediaUtil.GetTrackNumber);
                    break;
                case ColumnId.UserOrdering:
                    result = CompareUserOrder(x, y);
                    break;
                case ColumnId.CreationDate:
                    result = DateTime.Compare(x.CreationDate, y.CreationDate);
                    break;
                case ColumnId.FileFormat:
                    result = string.Compare(Solbenex.Repository.MediaUtil.FileFormatString(x),
                                            Solbenex.Repository.MediaUtil.FileFormatString(y), true,
                                            System.Globalization.CultureInfo.CurrentCulture);
                    break;
                case ColumnId.LastPlayedDate:
                    result = DateTime.Compare(x.LastPlayDate, y.LastPlayDate);
                    break;

                case ColumnId.PlayCount:
                    result = (x.PlayCount == y.PlayCount) ? 0 : ((x.PlayCount < y.PlayCount) ? -1 : 1);
                    break;
                case ColumnId.SkipCount:
                    result = (x.SkipCount == y.SkipCount) ? 0 : ((x.SkipCount < y.SkipCount) ? -1 : 1);
                    break;
                case ColumnId.Rating:
                    result = (x.Rating == y.Rating) ? 0 : ((x.Rating < y.Rating) ? -1 : 1);
                    break;
                case ColumnId.Duration:
                    // If either item lacks metadata, the pair counts as equal, so the next column
                    // in the chain decides.
                    if (x.Metadata == null || y.Metadata == null)
                        result = 0;
                    else
                        result = (x.Metadata.Duration == y.Metadata.Duration) ? 0 : ((x.Metadata.Duration < y.Metadata.Duration) ? -1 : 1);
                    break;
                case ColumnId.Composer:
                    result = CompareStringAudioMetadata(x, y, Solbenex.Repository.MediaUtil.GetComposer);
                    break;
                case ColumnId.DiscNumber:
                    result = CompareIntAudioMetadata(x, y, Solbenex.Repository.MediaUtil.GetDiscNumber);
                    break;
                case ColumnId.Year:
                    result = CompareIntAudioMetadata(x, y, Solbenex.Repository.MediaUtil.GetYear);
                    break;
                case ColumnId.BPM:
                    result = CompareIntAudioMetadata(x, y, Solbenex.Repository.MediaUtil.GetBPM);
                    break;
 
                default:
                    throw new InvalidOperationException("Unexpected column sort type");
            }

            // Negation flips the sign for descending order, and a tie of 0 stays 0.
            if (!ascending)
                result = -result;

            return result;
        }

        /// <summary>
        /// A null or empty name gives an empty key, so such names sort before any non-empty key.
        /// The name is trimmed and upper-cased with the invariant culture. The prefix checks then
        /// run once each, in sequence: "The A Team" becomes "A TEAM" and then "TEAM". A trailing
        /// article after the last comma is also cut, so "Beatles, The" becomes "BEATLES". Text is
        /// not re-trimmed after a cut.
        /// </summary>
        public static string KeyFor(string name)
        {
            if (string.IsNullOrEmpty(name))
                return string.Empty;

            name = name.Trim().ToUpper(System.Globalization.CultureInfo.InvariantCulture);

            // Remove 'THE', 'AN', 'A'
            if (name.StartsWith("THE "))
                name = name.Substring(4);
            if (name.StartsWith("AN "))
                name = name.Substring(3);
            if (name.StartsWith("A "))
                name = name.Substring(2);

            // Remove ', THE', ', AN', ', A'
            if (name.EndsWith(", THE") || name.EndsWith(",THE")
                || name.EndsWith(", AN") || name.EndsWith(",AN")
                || name.EndsWith(", A") || name.EndsWith(",A"))
                name = name.Substring(0, name.LastIndexOf(','));

            return name;
        }

        /// <summary>
        /// Ascending by SortIndex, which Sort fills from the playlist position before a user-order
        /// sort.
        /// </summary>
        private static int CompareUserOrder(IMedia x, IMedia y)
        {
            int first = x.SortIndex;
            int second = y.SortIndex;

            if (first != second)
                return (first < second) ? -1 : 1;

            return 0;
        }

        /// <summary>
        /// Compares only when both items are audio and both have metadata. In every other case the
        /// pair counts as equal, leaving the order to later columns.
        /// </summary>
        private static int CompareStringAudioMetadata(IMedia x, IMedia y, Solbenex.Repository.GetStringAudioMetadata getStringAudioMetadata)
        {
            int result;
            if (x.Type == y.Type && x.Type == MediaType.Audio && x.Metadata != null && y.Metadata != null)
            {
                string first = getStringAudioMetadata(x);
                string second = getStringAudioMetadata(y);
                result = string.Compare(first, second, true,
                    System.Globalization.CultureInfo.CurrentCulture);
            }
            else
                result = 0;
            return result;
        }

        /// <summary>
        /// Uses the same audio-only rule as the string variant. The ints are compared three-way, so
        /// the result is -1, 0 or 1.
        /// </summary>
        private static int CompareIntAudioMetadata(IMedia x, IMedia y,Solbenex.Repository.GetIntAudioMetadata getIntAudioMetadata)
        {
            int result;
            if (x.Type == y.Type && x.Type == MediaType.Audio && x.Metadata != null && y.Metadata != null)
            {
                int first = getIntAudioMetadata(x);
                int second = getIntAudioMetadata(y);
                result = (first == second) ? 0 : ((first < second) ? -1 : 1); 
            }
            else 
                result = 0;
            
            return result;
        }
    }


    #endregion

    #region PlaylistComparer

    /// <summary>
    /// Orders playlists by name, ignoring case under the current culture. A null playlist throws
    /// ArgumentNullException.
    /// </summary>
    public class PlaylistComparer : IComparer<Solbenex.Repository.IPlaylist>
    {
        public int Compare(Solbenex.Repository.IPlaylist x, Solbenex.Repository.IPlaylist y)
        {
            if (x == null)
                throw new ArgumentNullException("x");

            if (y == null)
                throw new ArgumentNullException("y");

            return string.Compare(x.Name, y.Name, true, System.Globalization.CultureInfo.CurrentCulture);
        }
    }

    #endregion
}
