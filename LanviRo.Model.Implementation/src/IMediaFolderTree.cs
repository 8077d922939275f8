/*
 * Declares a folder-organised media index that can be enumerated and queried by key. It is built
 * from a media collection and then queried for media per directory, filtered base paths,
 * subfolders and root folder info.
 */
using System;
using System.Collections.Generic;

using Solbenex.Repository;

namespace LanviRo.Model.Implementation
{
    public interface IMediaFolderTree : IEnumerable<IMedia>, IContainsKey
    {
        int BuildFolderTree(IEnumerable<IMedia> mediaCollection);

        bool Add(IMedia media);

        MediaCollection GetMediaForPath(string directory);

        /// <summary>
        /// Takes media predicates for filtering and a string comparer for ordering the returned
        /// paths.
        /// </summary>
        IEnumerable<string> GetBasePaths(IEnumerable<Predicate<IMedia>> predicates, IComparer<string> pathSorter);

        IEnumerable<string> SubfoldersFromFolder(string folderPath, IEnumerable<Predicate<IMedia>> predicates, IComparer<string> folderSorter);

        FolderInfo[] RootFolderInfo();

        int MediaCount { get; }

        bool Contains(IMedia media);

        IMedia GetById(string key);

        IMedia Replace(IMedia media);

        IMedia Remove(IMedia media);

        string ToString();
    }
}
