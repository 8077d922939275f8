/*
 * Finds the media item whose text in the current sort column starts with the characters typed so
 * far, for keyboard type-ahead. KeyPress adds each typed character to a shared prefix, and then
 * scans the list from the previous match in the direction of the current sort. Reset clears the
 * prefix and moves the scan position to the start of the sort order; it also runs when MediaList
 * or CurrentMediaSort changes. CurrentMediaSort must be set before KeyPress, because the scan
 * reads its Ascending flag and its ColumnID.
 */
using System.Text;
using Solbenex.Repository;
using System.Windows.Forms; 
using LanviRo.Desktop.Controls;
using System;
using LanviRo.Model.Interfaces;
using Solbenex.Components.Common;

namespace LanviRo.Desktop.Classes
{
    public class PLTypeAhead
    {
        /// <summary>
        /// Characters typed since the last reset; never empty while a scan runs, because KeyPress
        /// appends before searching.
        /// </summary>
        private readonly StringBuilder matchString = new StringBuilder();
        private DateTime lastCharTime = DateTime.MinValue;
        private MediaCollection mediaList = new MediaCollection();
        private MediaComparer currentMediaSort;
        /// <summary>
        /// Index of the last match. After Reset it is -1 for ascending order and MediaList.Count
        /// for descending order, just outside the list on the side where the scan begins.
        /// </summary>
        private int currentIndex;
        
        public MediaCollection MediaList
        {
            get { return mediaList; }
            set 
            { 
                mediaList = value;
                Reset();
            }
        }

        public MediaComparer CurrentMediaSort
        {
            get { return currentMediaSort; }
            set 
            {
                // The reset runs only when a different comparer is assigned; assigning the same
                // one again keeps the typed prefix.
                if (currentMediaSort != value)
                {
                    currentMediaSort = value;
                    Reset();
                }
            }
        }
        
        public IMedia KeyPress(KeyPressEventArgs e)
        {
            // If the last key was over a second ago, start a new prefix. lastCharTime is updated
            // on each key, so the window counts from the previous key.
            if (lastCharTime.AddMilliseconds(1000) < DateTime.Now)
                Reset();
            lastCharTime = DateTime.Now;

            matchString.Append(e.KeyChar); 
            return FindMatch();
        }

        private IMedia FindMatch()
        {
            if (!CurrentMediaSort.Ascending)
                return MatchDescending();
            else
                return MatchAscending();

        }

        private IMedia MatchDescending()
        {
            // Resumes at the previous match, or at the last item while currentIndex still holds
            // the Count left by Reset. Example: with five items, Reset sets 5 and the scan starts
            // at 4; if item 2 matches, the next key resumes at 2.
            int startIndex = currentIndex < MediaList.Count ? currentIndex : MediaList.Count - 1;

            for (int i = startIndex; i >= 0; i--)
            {
                string itemText = GetItemFromColumn(MediaList[i], CurrentMediaSort.ColumnID);

                if (itemText.StartsWith(matchString.ToString(), System.StringComparison.CurrentCultureIgnoreCase))
                {
                    currentIndex = i;
                    break;
                }
            }

            // When nothing matches, currentIndex keeps its old value. Count (left by a reset)
            // gives null, and an earlier match is returned again. An empty list gives startIndex
            // -1, no loop and null.
            if (currentIndex >= MediaList.Count)
                return null;

            return MediaList[currentIndex];
        }

        private IMedia MatchAscending()
        {
            // After Reset the scan starts at 0. Later keys resume at the previous match, so a
            // longer prefix never moves the selection backwards.
            int startIndex = currentIndex > 0 ? currentIndex : 0;

            for (int i = startIndex; i < MediaList.Count; i++)
            {
                string itemText = GetItemFromColumn(MediaList[i], CurrentMediaSort.ColumnID);

                if (itemText.StartsWith(matchString.ToString(), System.StringComparison.CurrentCultureIgnoreCase))
                {
                    currentIndex = i;
                    break;
                }
            }

            // currentIndex is still -1 only if nothing has matched since the reset.
            if (currentIndex < 0)
                return null;

            return MediaList[currentIndex];


        }

        public void Reset()
        {
            // Restarting the clock here makes the one-second window in KeyPress also count from a
            // list or sort change.
            lastCharTime = DateTime.Now;
            matchString.Length = 0;
            currentIndex = MediaList == null || CurrentMediaSort == null || CurrentMediaSort.Ascending
                ? -1
                : MediaList.Count;
        }

        /// <summary>
        /// Numbers are turned into text with ToString, so typing "1" matches a play count of 12.
        /// Track-only fields give an empty string for other media or missing metadata, and an empty
        /// string never matches. An unlisted column throws.
        /// </summary>
        private static string GetItemFromColumn(IMedia media, ColumnId columnId)
        {
            switch (columnId)
            {
                case ColumnId.Name:
                    return media.Title;
                case ColumnId.Artist:
                    return media.Artist;
                case ColumnId.Album:
                    return media.Album;
                case ColumnId.Genre:
                    return media.Genre;
                case ColumnId.AlbumArtist:
                    return media.AlbumArtist;
                case ColumnId.Size:
                    return media.Size.ToString();
                case ColumnId.CreationDate:
                    return MediaUtil.CreationDateString(media);
                case ColumnId.TrackNumber:
                    return media.Type == MediaType.Track && media.Metadata != null ? media.Metadata.AudioMetadata.TrackNumber.ToString() : String.Empty;
                case ColumnId.DateAdded:
                    return MediaUtil.AddedDateString(media);
                case ColumnId.FileFormat:
                    return MediaUtil.FileFormatString(media);
                case ColumnId.LastPlayedDate:
                    return MediaUtil.LastPlayedDateString(media);
                case ColumnId.PlayCount:
                    return media.PlayCount.ToString();
                case ColumnId.SkipCount:
                    return media.SkipCount.ToString();
                case ColumnId.Rating:
                    return media.Rating.ToString();
                case ColumnId.Duration:
                    return MediaUtil.DurationString(media);
                case ColumnId.Composer:
                    return media.Type == MediaType.Track && media.Metadata != null ? media.Metadata.AudioMetadata.Composer : String.Empty;
                case ColumnId.DiscNumber:
                    return media.Type == MediaType.Track && media.Metadata != null ? media.Metadata.AudioMetadata.DiscNumber.ToString() : String.Empty;
                case ColumnId.Year: 
                    return media.Type == MediaType.Track && media.Metadata != null ? media.Metadata.AudioMetadata.Year.ToString() : String.Empty; 
                case ColumnId.BPM:
                    return media.Type == MediaType.Track && media.Metadata != null ? media.Metadata.AudioMetadata.BPM.ToString() : String.Empty;
                default:
                    throw new ArgumentOutOfRangeException("columnId");
            }
        }
    }
}
