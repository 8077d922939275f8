/*
 * Static helpers that read media fields and turn them into display strings, check whether an item
 * is a reachable file, and filter or count collections of media. Most audio string helpers share
 * one pattern: a private wrapper checks that the item is music with metadata, then calls a getter
 * delegate for the raw value. The wrappers return an empty string for missing values, and the
 * numeric ones also do so for zero or negative values. The file-existence checks update the item's
 * Status as a side effect. The drive checks limit which path roots count as local or network
 * files.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Text;

using Solbenex.Components.Common;
using Solbenex.PersistentMediaLibrary;

using LanviRo.PodcastClient.Parser;
using LanviRo.PodcastClient;

using Wintellect.PowerCollections;

namespace Solbenex.Repository
{
    public static class MediaUtil
    {
        public static string GetArtist(IMedia media)
        {
            return media.Artist;
        }

        public static string GetGenre(IMedia media)
        {
            return media.Genre;
        }

        /// <summary>
        /// The audio getters dereference Metadata.AudioMetadata directly, so they need both to be
        /// non-null; the string wrappers below check Type and Metadata but not AudioMetadata.
        /// </summary>
        public static string GetComposer(IMedia media)
        {
            return media.Metadata.AudioMetadata.Composer;
        }

        public static int GetTrackNumber(IMedia media)
        {
            return media.Metadata.AudioMetadata.TrackNumber;
        }

        public static int GetTrackCount(IMedia media)
        {
            return media.Metadata.AudioMetadata.AlbumTrackCount;
        }

        public static int GetDiscNumber(IMedia media)
        {
            return media.Metadata.AudioMetadata.DiscNumber;
        }

        public static int GetDiscCount(IMedia media)
        {
            return media.Metadata.AudioMetadata.DiscCount;
        }

        public static int GetYear(IMedia media)
        {
            return media.Metadata.AudioMetadata.Year;
        }

        public static int GetBPM(IMedia media)
        {
            return media.Metadata.AudioMetadata.BPM;
        }

        public static bool GetCompilation(IMedia media)
        {
            return media.Metadata.AudioMetadata.Compilation;
        }

        public static bool GetGapless(IMedia media)
        {
            return media.Metadata.AudioMetadata.Gapless;
        }

        public static string GetAlbumName(PLMetadata metadata)
        {
            return AlbumUtility.GetAlbumName(metadata.Album);
        }

        public static string GetAlbumArtist(PLMetadata metadata)
        {
            return AlbumUtility.GetAlbumArtist(metadata.AlbumArtist);
        }

        /// <summary>
        /// Returns the getter's value as text only for music with metadata and a positive value,
        /// calling the getter twice. For example, a year of 1999 gives "1999" and a year of 0 gives
        /// an empty string.
        /// </summary>
        private static string GetStringAudioMetadataFromInt(IMedia media, GetIntAudioMetadata getIntAudioMetadata)
        {
            return (media.Type == MediaType.Music && media.Metadata != null && getIntAudioMetadata(media) > 0) ? getIntAudioMetadata(media).ToString() : string.Empty;
        }

        /// <summary>
        /// String counterpart: the getter's value is returned as it is, with no check for null or
        /// empty.
        /// </summary>
        private static string GetStringAudioMetadataFromString(IMedia media, GetStringAudioMetadata getStringAudioMetadata)
        {
            return (media.Type == MediaType.Music && media.Metadata != null) ? getStringAudioMetadata(media) : string.Empty;
        }

        /// <summary>
        /// Builds "number of total" text from the ItemXofY resource. Traced: track 3 with a count
        /// of 12 formats both numbers; track 3 with a count of 0 gives just "3"; track 0 gives an
        /// empty string whatever the count.
        /// </summary>
        private static string GetXofYString(IMedia media, GetIntAudioMetadata getNumber, GetIntAudioMetadata getTotal)
        {
            if (media.Type != MediaType.Music || media.Metadata == null)
            {
                return string.Empty;
            }
            int number = getNumber(media);
            int total = getTotal(media);
            if (number <= 0)
            {
                return string.Empty;
            }
            else
            {
                return (total > 0) ? string.Format(Properties.Resources.ItemXofY, number, total) : number.ToString();
            }
        }

        /// <summary>
        /// Zero or negative counts show as blank rather than "0"; SkipCountString below does the
        /// same.
        /// </summary>
        public static string PlayCountString(IMedia media)
        {
            return (media.PlayCount > 0) ? media.PlayCount.ToString() : string.Empty;
        }

        public static string SkipCountString(IMedia media)
        {
            return (media.SkipCount > 0) ? media.SkipCount.ToString() : string.Empty;
        }

        /// <summary>
        /// Predicates supplied by callers of FilterByStatus and FilterByType.
        /// </summary>
        public delegate bool FilterByStatusDelegate(MediaStatus status);
        public delegate bool FilterByTypeDelegate(MediaType mediaType);

        /// <summary>
        /// No metadata gives an empty string. Any FileFormat value not listed below throws
        /// ArgumentOutOfRangeException, so a new enum member needs a case here.
        /// </summary>
        public static string FileFormatString(IMedia media)
        {
            if (media.Metadata == null)
            {
                return string.Empty;
            }
            string fileFormatString;
            switch (media.Metadata.FileFormat)
            {
                case FileFormat.None:
                    fileFormatString = string.Empty;
                    break;
                case FileFormat.Mp4:
                    fileFormatString = "MP4";
                    break;
                case FileFormat.ASF:
                    fileFormatString = "ASF";
                    break;
                case FileFormat.Avi:
                    fileFormatString = "AVI";
                    break;
                case FileFormat.Flv:
                    fileFormatString = "FLV";
                    break;
                case FileFormat.Mpeg:
                    // The same container value is shown as MP3 for music and MPEG for every other
                    // type.
                    fileFormatString = media.Type == MediaType.Music ? "MP3" : "MPEG";
                    break;
                case FileFormat._3gp:
                    fileFormatString = "3GP";
                    break;
                case FileFormat._3g2:
                    fileFormatString = "3G2";
                    break;
                case FileFormat.WAV:
                    fileFormatString = "WAV";
                    break;
                case FileFormat.Mkv:
                    fileFormatString = "MKV";
                    break;
                case FileFormat.Ogg:
                    fileFormatString = "OGG";
                    break;
                case FileFormat.Jpeg:
                    fileFormatString = "JPG";
                    break;
                case FileFormat.Gif:
                    fileFormatString = "GIF";
                    break;
                case FileFormat.Png:
                    fileFormatString = "PNG";
                    break;
                case FileFormat.Bmp:
                    fileFormatString = "BMP";
                    break;
                case FileFormat.Psp:
                    fileFormatString = "PSP";
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            return fileFormatString;
        }

        public static string SizeString(IMedia media)
        {
            return CommonFunctions.ConvertBytesToKBString(media.Size);
        }

        public static string CreationDateString(IMedia media)
        {
            return CommonFunctions.DateToString(media.CreationDate);
        }

        public static string AddedDateString(IMedia media)
        {
            return CommonFunctions.DateToString(media.AddedDate);
        }

        public static string LastPlayedDateString(IMedia media)
        {
            return CommonFunctions.DateToString(media.LastPlayDate);
        }

        public static string TrackNumberString(IMedia media)
        {
            return GetXofYString(media, new GetIntAudioMetadata(GetTrackNumber), new GetIntAudioMetadata(GetTrackCount));
        }

        public static string ComposerString(IMedia media)
        {
            return GetStringAudioMetadataFromString(media, new GetStringAudioMetadata(GetComposer));
        }

        public static string DiscNumberString(IMedia media)
        {
            return GetXofYString(media, new GetIntAudioMetadata(GetDiscNumber), new GetIntAudioMetadata(GetDiscCount));
        }

        public static string YearString(IMedia media)
        {
            return GetStringAudioMetadataFromInt(media, new GetIntAudioMetadata(GetYear));
        }

        public static string BPMString(IMedia media)
        {
            return GetStringAudioMetadataFromInt(media, new GetIntAudioMetadata(GetBPM));
        }

        /// <summary>
        /// GetDuration returns TimeSpan.MinValue when it found no usable metadata; that sentinel
        /// and a zero duration both display as the Unavailable resource.
        /// </summary>
        public static string DurationString(IMedia media)
        {
            TimeSpan duration = GetDuration(media);
            if (duration == TimeSpan.MinValue || duration.Ticks == 0)
                return Properties.Resources.Unavailable;
            return CommonFunctions.DurationString(duration);
        }

        /// <summary>
        /// CanLocate is checked before Location is read; a URI that is not a file URI gives false.
        /// </summary>
        public static bool IsFile(IMedia media)
        {
            if (!media.CanLocate)
                return false;

            Uri location = media.Location;
            return location != null && location.IsFile;
        }

        public static bool IsExistingFile(IMedia media)
        {
            return  IsFile(media) && FileMediaExists(media);
        }

        /// <summary>
        /// Requires a non-null Location, which callers ensure by testing IsFile or
        /// IsLocalOrNetworkFile first with short-circuit &amp;&amp;. Besides answering, it corrects
        /// Status. A found file marked Missing becomes Downloaded for podcast media and Unknown
        /// otherwise, and other statuses are left alone. A file that is not found marks the item
        /// Missing.
        /// </summary>
        private static bool FileMediaExists(IMedia media)
        {
            bool exists = File.Exists(media.Location.LocalPath);
            if (exists)
            {
                if (media.Status == MediaStatus.Missing)
                    media.Status = (media is PLPodcastMedia) ? MediaStatus.Downloaded : MediaStatus.Unknown;
            }
            else
                media.Status = MediaStatus.Missing;

            return exists;
        }

        /// <summary>
        /// Like IsFile, but the path's root must also be a drive of an accepted type.
        /// </summary>
        public static bool IsLocalOrNetworkFile(IMedia media)
        {
            if (!media.CanLocate)
                return false;

            Uri location = media.Location;
            return location != null && location.IsFile && IsValidDrive(location.LocalPath);
        }

        public static bool IsLocalOrNetworkExistingFile(IMedia media)
        {
            return IsLocalOrNetworkFile(media) && FileMediaExists(media);
        }

        /// <summary>
        /// Throws InvalidOperationException for anything IsFile rejects, so callers should test
        /// first.
        /// </summary>
        public static string GetFile(IMedia media)
        {
            if(! IsFile(media))
            {
                throw new InvalidOperationException("Media does not represent a local file");
            }
            return media.Location.LocalPath;
        }

        /// <summary>
        /// Fixed, network and CD drives are accepted; unknown, rootless, removable and RAM drives
        /// are rejected. Any other DriveType value throws.
        /// </summary>
        public static bool IsValidDriveType(DriveType driveType)
        {
            switch (driveType)
            {
                case DriveType.Fixed:
                case DriveType.Network:
                case DriveType.CDRom:
                    return true;
                case DriveType.Unknown:
                case DriveType.NoRootDirectory:
                case DriveType.Removable:
                case DriveType.Ram:
                    return false;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Relative paths are rejected outright. DriveInfo throws ArgumentException for roots it
        /// cannot take, such as a UNC share root, and that exception becomes false, so only
        /// drive-letter paths can pass.
        /// </summary>
        private static bool IsValidDrive(string filePath)
        {
            try
            {
                if(!Path.IsPathRooted(filePath)) 
                    return false;

                string pathRoot = Path.GetPathRoot(filePath);
                DriveInfo driveInfo = new DriveInfo(pathRoot);
                return IsValidDriveType(driveInfo.DriveType);
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        /// <summary>
        /// TimeSpan.MinValue marks "no duration". It is kept when the needed metadata is null and
        /// for types without a case, such as pictures. Music and video read their own metadata
        /// section, and Unknown falls back to the top-level Metadata duration.
        /// </summary>
        public static TimeSpan GetDuration(IMedia media)
        {
            TimeSpan mediaDuration = TimeSpan.MinValue;
            switch (media.Type)
            {
                case MediaType.Music:
                    if (media.Metadata != null && media.Metadata.AudioMetadata != null)
                    {
                        Time d = media.Metadata.AudioMetadata.Duration;
                        mediaDuration = TimeSpan.FromSeconds(d.Seconds);
                    }
                    break;
                case MediaType.Video:
                    if (media.Metadata != null && media.Metadata.VideoMetadata != null)
                    {
                        Time d = media.Metadata.VideoMetadata.Duration;
                        mediaDuration = TimeSpan.FromSeconds(d.Seconds);
                    }
                    break;
                case MediaType.Unknown:
                    if (media.Metadata != null)
                    {
                        mediaDuration = TimeSpan.FromSeconds(media.Metadata.Duration.Seconds);
                    }
                    break;
            }
            return mediaDuration;
        }

        /// <summary>
        /// Membership is decided by Id equality, not by reference, through a linear scan of the
        /// playlist.
        /// </summary>
        public static bool PlaylistContainsMedia(IPlaylist playlist, IMedia media)
        {
            foreach (IMedia mediaInPlaylist in playlist.Media)
            {
                if (mediaInPlaylist.Id.Equals(media.Id))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// True if any item has the type, not only when all do; an empty playlist gives false.
        /// </summary>
        public static bool IsPlaylistOfType(IPlaylist playlist, MediaType mediaType)
        {
            foreach (IMedia mediaInPlaylist in playlist.Media)
            {
                if (mediaInPlaylist.Type == mediaType)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The counters are reset first; items of other types, such as Unknown, are not counted
        /// anywhere.
        /// </summary>
        public static void CountMediaTypes(IEnumerable<IMedia> mediaItems, out int pictures, out int videos, out int music)
        {
            pictures = videos = music = 0;

            foreach (IMedia media in mediaItems)
            {
                switch (media.Type)
                {
                    case MediaType.Music:
                        music++;
                        break;
                    case MediaType.Video:
                        videos++;
                        break;
                    case MediaType.Picture:
                        pictures++;
                        break;
                }
            }
        }

        /// <summary>
        /// Returns a new list in source order and leaves the source unchanged; FilterByStatus below
        /// follows the same pattern on Status.
        /// </summary>
        public static IList<IMedia> FilterByType(IEnumerable<IMedia> mediaToFilter, FilterByTypeDelegate filterByTypeDelegate)
        {
            IList<IMedia> filteredMedia = new List<IMedia>();

            foreach (IMedia media in mediaToFilter)
            {
                if (filterByTypeDelegate(media.Type))
                    filteredMedia.Add(media);
            }
            return filteredMedia;
        }

        public static IList<IMedia> FilterByStatus(IEnumerable<IMedia> mediaToFilter, FilterByStatusDelegate filterByStatusDelegate)
        {
            IList<IMedia> filteredMedia = new List<IMedia>();

            foreach(IMedia media in mediaToFilter)
            {
                if (filterByStatusDelegate(media.Status))
                    filteredMedia.Add(media);
            }
            return filteredMedia;
        }

        /// <summary>
        /// Joins the non-empty Artist, Album and Title, using FileName when Title is empty, as
        /// "Artist - Album - Title". Trim removes only whitespace, so Artist "A" with no album,
        /// title or file name gives "A - " trimmed to "A -". Null media, or any exception while
        /// reading fields, returns null.
        /// </summary>
        public static string GetDescriptiveTitle(IMedia media)
        {
            string title = null;

            try
            {
                if (media != null)
                {
                    StringBuilder b = new StringBuilder();
                    if (!string.IsNullOrEmpty(media.Artist))
                    {
                        b.Append(media.Artist).Append(" - ");
                    }
                    if (!string.IsNullOrEmpty(media.Album))
                    {
                        b.Append(media.Album).Append(" - ");
                    }
                    if (!string.IsNullOrEmpty(media.Title))
                    {
                        b.Append(media.Title);
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(media.FileName))
                        {
                            b.Append(media.FileName);
                        }
                    }
                    title = b.ToString().Trim();
                }
            }
            catch (Exception)
            {
            }
            return title;
        }
    }
}
