/*
 * Default column choices and text formatting for media list views: the Name-only and default
 * column sets come both as ColumnId flags and as freshly built ColumnInfo lists, and
 * MediaFieldToString turns one column of one media item into display text.
 */
using System.Collections.Generic;

using Solbenex.Components.Common;
using Solbenex.Repository;

namespace LanviRo.Model.Interfaces
{
    public static class ViewSettings
    {
        public static ColumnId NameColumn
        {
            get { return ColumnId.Name; }
        }

        public static IList<ColumnInfo> NameColumnInfos()
        {
            // A new list is built per call, so callers may change it without affecting later
            // calls.
            var result = new List<ColumnInfo>();
            result.Add(new ColumnInfo(ColumnId.Name, 250));
            return result;
        }

        /// <summary>
        /// Name | Size | DateAdded gives 1 + 32 + 1024 = 1057.
        /// </summary>
        public static ColumnId DefaultColumns
        {
            // The default columns for media lists
            get { return ColumnId.Name | ColumnId.Size | ColumnId.DateAdded; }
        }

        public static IList<ColumnInfo>  DefaultColumnInfos()
        {
            IList<ColumnInfo> result = new List<ColumnInfo>();

            result.Add(new ColumnInfo(ColumnId.Name, 250));
            result.Add(new ColumnInfo(ColumnId.Size, 100));
            // Width 100 is given explicitly here, so DateAdded gets 100 rather than the 110 that
            // ColumnInfo.GetDefaultWidth would return.
            result.Add(new ColumnInfo(ColumnId.DateAdded, 100));

            return result;
        }

        public static string MediaFieldToString(ColumnId columnId, IMedia media)
        {
            // Starting empty means every failure path below still returns a string.
            var result = string.Empty;

            try
            {
                switch (columnId)
                {
                    case (ColumnId.Name): result = media.Title; break;
                    case (ColumnId.Artist): result = media.Artist; break;
                    case (ColumnId.Album): result = media.Album; break;
                    case (ColumnId.Genre): result = media.Genre; break;
                    case (ColumnId.AlbumArtist): result = media.AlbumArtist; break;
                    case (ColumnId.Size): result = MediaUtil.SizeString(media); break;
                    case (ColumnId.CreationDate): result = MediaUtil.CreationDateString(media); break;
                    case (ColumnId.TrackNumber): result = MediaUtil.TrackNumberString(media); break;
                    // UserOrdering has no text of its own, so it yields an empty string without
                    // reading the media.
                    case (ColumnId.UserOrdering): result = string.Empty; break;
                    case (ColumnId.Composer): result = MediaUtil.ComposerString(media); break;
                    case (ColumnId.DateAdded): result = MediaUtil.AddedDateString(media); break;
                    case (ColumnId.DiscNumber): result = MediaUtil.DiscNumberString(media); break;
                    case (ColumnId.FileFormat): result = MediaUtil.FileFormatString(media); break;
                    case (ColumnId.LastPlayedDate): result = MediaUtil.LastPlayedDateString(media); break;
                    case (ColumnId.PlayCount): result = MediaUtil.PlayCountString(media); break;
                    case (ColumnId.SkipCount): result = MediaUtil.SkipCountString(media); break;
                    // Rating is formatted with the current culture, so its text depends on the
                    // user's locale settings.
                    case (ColumnId.Rating): result = media.Rating.ToString(System.Globalization.CultureInfo.CurrentCulture); break;
                    case (ColumnId.Year): result = MediaUtil.YearString(media); break;
                    case (ColumnId.BPM): result = MediaUtil.BPMString(media); break;
                    case (ColumnId.Duration): result = MediaUtil.DurationString(media); break;
                    default:
                        // Indicator and any combined flag value reach here; the exception is
                        // caught below, so the caller gets an empty string.
                        throw new System.ArgumentOutOfRangeException("columnId");
                }
            }
            catch (System.Exception ex)
            {
                // Any exception thrown while reading the media is logged and swallowed rather than
                // passed to the caller.
                Solbenex.Components.Common.ErrorLog.Default.WriteError(ex, "");
            }

            return result;
        }
	}
}
