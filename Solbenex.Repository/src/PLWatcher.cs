using System;
using System.Collections.Generic;
using System.IO;
using Solbenex.Components.Common;
using Solbenex.PersistentMediaLibrary;

namespace Solbenex.Repository
{
    /// <summary>
    /// Watches the library's folder of each media type and adds a file of that type to the
    /// library when it appears in the folder or one of its subfolders, or is renamed into it.
    /// Files that disappear are left to the cleanup of the next library scan.
    /// </summary>
    public class PLWatcher : IPLWatcher
    {
        private readonly IPLSessionFactory sessionFactory;
        private readonly Dictionary<MediaType, FileSystemWatcher> watchers = new Dictionary<MediaType, FileSystemWatcher>();

        public PLWatcher(IPLSessionFactory sessionFactory)
        {
            this.sessionFactory = sessionFactory;
        }

        /// <summary>
        /// Watches path for media of the given type instead of the folder watched for it before; a
        /// null or empty path, or one that does not exist, stops watching for that type.
        /// </summary>
        public void SetDirectory(MediaType mediaType, string path)
        {
            lock (watchers)
            {
                FileSystemWatcher watcher;
                if (watchers.TryGetValue(mediaType, out watcher))
                {
                    watchers.Remove(mediaType);
                    watcher.Dispose();
                }
                if (string.IsNullOrEmpty(path) || !Directory.Exists(path))
                {
                    return;
                }

                watcher = new FileSystemWatcher(path) { IncludeSubdirectories = true };
                watcher.Created += (sender, e) => AddFile(mediaType, e.FullPath);
                watcher.Renamed += (sender, e) => AddFile(mediaType, e.FullPath);
                watcher.EnableRaisingEvents = true;
                watchers[mediaType] = watcher;
            }
        }

        /// <summary>
        /// Only files whose extension gives the folder's media type are added; a failing import is
        /// logged.
        /// </summary>
        private void AddFile(MediaType mediaType, string filePath)
        {
            try
            {
                if (File.Exists(filePath) && PathUtility.GetMediaType(Path.GetExtension(filePath)) == mediaType)
                {
                    FileSystemImporter.AddMediaDataFromFile(filePath, null, sessionFactory, false, null);
                }
            }
            catch (Exception ex)
            {
                ErrorLog.Default.WriteError(ex, "PLWatcher: " + filePath);
            }
        }

        public void Dispose()
        {
            lock (watchers)
            {
                foreach (FileSystemWatcher watcher in watchers.Values)
                {
                    watcher.Dispose();
                }
                watchers.Clear();
            }
        }
    }
}
