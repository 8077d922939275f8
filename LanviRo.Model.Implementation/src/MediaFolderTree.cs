using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Solbenex.Repository;

namespace LanviRo.Model.Implementation
{
    /// <summary>
    /// The library's media by id and by the folder each file lies in, so the library can be
    /// browsed as folders. Folder names compare without regard to case. Media without a local file
    /// are kept by id only. Not thread safe; the library model locks around it.
    /// </summary>
    public class MediaFolderTree : IMediaFolderTree
    {
        private readonly Dictionary<string, IMedia> mediaById = new Dictionary<string, IMedia>();
        private readonly Dictionary<string, MediaCollection> mediaByFolder =
            new Dictionary<string, MediaCollection>(StringComparer.OrdinalIgnoreCase);
        // The folder each media was filed under: a download moves the media's file afterwards.
        private readonly Dictionary<string, string> folderById = new Dictionary<string, string>();

        public int MediaCount
        {
            get { return mediaById.Count; }
        }

        /// <summary>
        /// Returns how many of the media were added; media already held are skipped.
        /// </summary>
        public int BuildFolderTree(IEnumerable<IMedia> mediaCollection)
        {
            int added = 0;
            foreach (IMedia media in mediaCollection)
            {
                if (Add(media))
                    added++;
            }
            return added;
        }

        /// <summary>
        /// False when media with the same id is already held.
        /// </summary>
        public bool Add(IMedia media)
        {
            if (mediaById.ContainsKey(media.Id))
                return false;

            mediaById.Add(media.Id, media);
            string folder = FolderOf(media);
            if (folder != null)
            {
                folderById.Add(media.Id, folder);
                MediaCollection folderMedia;
                if (!mediaByFolder.TryGetValue(folder, out folderMedia))
                {
                    folderMedia = new MediaCollection();
                    mediaByFolder.Add(folder, folderMedia);
                }
                folderMedia.Add(media);
            }
            return true;
        }

        /// <summary>
        /// The media in the folder and in all folders below it.
        /// </summary>
        public MediaCollection GetMediaForPath(string directory)
        {
            MediaCollection result = new MediaCollection();
            foreach (KeyValuePair<string, MediaCollection> folder in mediaByFolder)
            {
                if (IsSameOrBelow(folder.Key, directory))
                    result.AddRange(folder.Value);
            }
            return result;
        }

        /// <summary>
        /// One path for each drive that holds media passing all predicates: the deepest folder
        /// that all of that media lies in.
        /// </summary>
        public IEnumerable<string> GetBasePaths(IEnumerable<Predicate<IMedia>> predicates, IComparer<string> pathSorter)
        {
            Dictionary<string, string> basePathByRoot = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string folder in FoldersWithMatchingMedia(predicates))
            {
                string root = Path.GetPathRoot(folder);
                string basePath;
                basePathByRoot[root] = basePathByRoot.TryGetValue(root, out basePath) ? CommonFolder(basePath, folder) : folder;
            }

            List<string> basePaths = new List<string>(basePathByRoot.Values);
            basePaths.Sort(pathSorter);
            return basePaths;
        }

        /// <summary>
        /// The names of the folders right below the folder that hold, themselves or further
        /// down, media passing all predicates.
        /// </summary>
        public IEnumerable<string> SubfoldersFromFolder(string folderPath, IEnumerable<Predicate<IMedia>> predicates, IComparer<string> folderSorter)
        {
            HashSet<string> names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (string folder in FoldersWithMatchingMedia(predicates))
            {
                if (folder.Length > folderPath.Length && IsSameOrBelow(folder, folderPath))
                {
                    string rest = folder.Substring(folderPath.Length).TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                    names.Add(rest.Split(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)[0]);
                }
            }

            List<string> subfolders = new List<string>(names);
            subfolders.Sort(folderSorter);
            return subfolders;
        }

        /// <summary>
        /// Each base path with the number of media below it.
        /// </summary>
        public FolderInfo[] RootFolderInfo()
        {
            List<FolderInfo> folderInfos = new List<FolderInfo>();
            foreach (string basePath in GetBasePaths(new Predicate<IMedia>[0], StringComparer.CurrentCultureIgnoreCase))
            {
                folderInfos.Add(new FolderInfo(basePath, GetMediaForPath(basePath).Count));
            }
            return folderInfos.ToArray();
        }

        public bool Contains(IMedia media)
        {
            return mediaById.ContainsKey(media.Id);
        }

        public bool ContainsKey(string key)
        {
            return mediaById.ContainsKey(key);
        }

        /// <summary>
        /// Null when no media has the id.
        /// </summary>
        public IMedia GetById(string key)
        {
            IMedia media;
            return mediaById.TryGetValue(key, out media) ? media : null;
        }

        /// <summary>
        /// Puts the media in place of the one with its id, or adds it, and returns it.
        /// </summary>
        public IMedia Replace(IMedia media)
        {
            Remove(media);
            Add(media);
            return media;
        }

        /// <summary>
        /// Removes the media with the id of the one given and returns it, or null when there is
        /// none.
        /// </summary>
        public IMedia Remove(IMedia media)
        {
            IMedia held;
            if (!mediaById.TryGetValue(media.Id, out held))
                return null;

            mediaById.Remove(media.Id);
            string folder;
            MediaCollection folderMedia;
            if (folderById.TryGetValue(media.Id, out folder) && folderById.Remove(media.Id) && mediaByFolder.TryGetValue(folder, out folderMedia))
            {
                folderMedia.Remove(held);
                if (folderMedia.Count == 0)
                    mediaByFolder.Remove(folder);
            }
            return held;
        }

        public IEnumerator<IMedia> GetEnumerator()
        {
            return mediaById.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public override string ToString()
        {
            return string.Format("{0} media in {1} folders", mediaById.Count, mediaByFolder.Count);
        }

        private IEnumerable<string> FoldersWithMatchingMedia(IEnumerable<Predicate<IMedia>> predicates)
        {
            return mediaByFolder.Where(folder => folder.Value.Any(media => FilterMediaUtil.IsMediaOk(predicates, media)))
                                .Select(folder => folder.Key);
        }

        /// <summary>
        /// The folder of the media's local file, or null.
        /// </summary>
        private static string FolderOf(IMedia media)
        {
            Uri location = media.Location;
            if (location == null || !location.IsFile)
                return null;
            return Path.GetDirectoryName(location.LocalPath);
        }

        private static bool IsSameOrBelow(string folder, string directory)
        {
            string parent = directory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            if (string.Equals(folder, parent, StringComparison.OrdinalIgnoreCase))
                return true;
            return folder.StartsWith(parent + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The deepest folder both folders lie in, compared name by name.
        /// </summary>
        private static string CommonFolder(string first, string second)
        {
            string common = first;
            while (!IsSameOrBelow(second, common))
            {
                string parent = Path.GetDirectoryName(common);
                if (parent == null)
                    break;
                common = parent;
            }
            return common;
        }
    }
}
