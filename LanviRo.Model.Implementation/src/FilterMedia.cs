/*
 * Static helpers that keep media or playlists only when every predicate passes, and that gather
 * distinct group or album names. FolderInfo is a separate plain pairing of a folder name with a
 * media count.
 */
using System;
using System.Collections.Generic;
using Solbenex.Components.Common;
using Solbenex.Repository;
using Wintellect.PowerCollections;

namespace LanviRo.Model.Implementation
{
    /// <summary>
    /// A public-field pair; the constructor's rootName becomes FolderName.
    /// </summary>
    public class FolderInfo
    {
        public string FolderName;
        public int MediaCount;

        public FolderInfo(string rootName, int mediaCount)
        {
            this.FolderName = rootName;
            this.MediaCount = mediaCount;
        }
    }

    public static class FilterMediaUtil
    {
        public delegate string GetGroup(IMedia media);

        /// <summary>
        /// With no predicates, every item is kept. The order of mediaToFilter is followed, and a
        /// later duplicate is skipped.
        /// </summary>
        public static MediaCollection FilterMediaCollection(IEnumerable<System.Predicate<IMedia>> predicates, IEnumerable<IMedia> mediaToFilter)
        {
            MediaCollection filteredMedia = new MediaCollection();

            foreach (IMedia media in mediaToFilter)
            {
                if (IsMediaOk(predicates, media))
                {
                    try
                    {
                        filteredMedia.Add(media);
                    }
                    catch(System.ArgumentException dupx)
                    {
                        ErrorLog.Default.WriteError(dupx, "Yikes!, duplicate media found: " + media.Title);
                    }
                }
            }

            return filteredMedia;
        }

        /// <summary>
        /// Logical AND that stops at the first failing predicate; an empty sequence returns true.
        /// </summary>
        public static bool IsMediaOk(IEnumerable<Predicate<IMedia>> predicates, IMedia media)
        {
            foreach (Predicate<IMedia> predicate in predicates)
            {
                if (!predicate(media))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Same AND rule as for media, but a duplicate playlist is not caught here, so any
        /// exception from Add reaches the caller.
        /// </summary>
        public static PlaylistCollection FilterPlaylistList(IEnumerable<System.Predicate<IPlaylist>> predicates, IEnumerable<IPlaylist> playlists)
        {
            PlaylistCollection filteredPlaylists = new PlaylistCollection();

            foreach (IPlaylist playlist in playlists)
            {
                if (IsPlaylistOk(predicates, playlist))
                {
                    filteredPlaylists.Add(playlist);
                }
            }

            return filteredPlaylists;
        }

        public static bool IsPlaylistOk(IEnumerable<Predicate<IPlaylist>> predicates, IPlaylist playlist)
        {
            foreach (Predicate<IPlaylist> predicate in predicates)
            {
                if (!predicate(playlist))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The set ignores case under the current culture, so "Rock" and "rock" count as one group.
        /// Null or empty groups are skipped.
        /// </summary>
        public static ICollection<string> GroupedMedia(GetGroup getGroup, IEnumerable<IMedia> mediaToGroup)
        {
            Set<string> groupList = new Set<string>(System.StringComparer.CurrentCultureIgnoreCase);

            foreach (IMedia m in mediaToGroup)
            {
                string group = getGroup(m);

                if (!string.IsNullOrEmpty(group))
                {
                    groupList.Add(group);
                }
            }

            return groupList;
        }

        /// <summary>
        /// Uses the default comparer, so unlike GroupedMedia, album names that differ only in case
        /// stay separate entries.
        /// </summary>
        public static ICollection<string> GetAlbumNames(AlbumCollection AlbumList)
        {
            ICollection<string> retval = new Set<string>();
            foreach (IAlbum Album in AlbumList)
            {
                retval.Add(Album.Name);
            }
            return retval;
        }
    }
}
