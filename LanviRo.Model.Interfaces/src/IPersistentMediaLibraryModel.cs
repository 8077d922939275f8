/*
 * Contract for the persistent media library: Start begins it, progress is reported through
 * LoadingStateChange and LoadingState, and it serves filtered media, playlists, albums, folders,
 * nodes and import infos. Filtering takes a sequence of IMedia or IPlaylist predicates, often with
 * a folder path, and many queries accept a change listener. Writes cover adding files, updating,
 * deleting and restoring media, playlists, thumbnails, root folders and imports from other
 * players, some with a PLProgress callback.
 */
using System.Collections.Generic;
using Solbenex.Components.Common;
using Solbenex.Repository;
using System;

using Solbenex.PersistentMediaLibrary;

namespace LanviRo.Model.Interfaces
{
    public interface IPersistentMediaLibraryModel
    {
        event EventHandler<LoadingStateEventArgs> LoadingStateChange;

        void Start();

        LoadingState LoadingState { get; }

        LibraryStatistics LibraryStats { get; }

        ICollection<IMedia> AddFiles(ICollection<string> filePaths, PLProgress plProgress);
        MediaCollection GetFilteredMedia(IEnumerable<Predicate<IMedia>> predicates,
                                         string folderFilter, IMediaChangeListener mediaChangeListener);

        MediaCollection GetFilteredPlaylistMedia(string playlistId, IEnumerable<Predicate<IMedia>> predicates,
                                                 string folderFilter,
                                                 IMediaChangeListener mediaChangeListener);

        /// <summary>
        /// Returns the three counts through out parameters rather than a result object.
        /// </summary>
        void CountMediaTypes(out int audio, out int video, out int image);

        void Update(IMedia media, bool metadataUpdated);
        void Update(ICollection<IMedia> mediaList, bool metadataUpdated);

        void Delete(ICollection<IMedia> mediaToDelete, DeleteOption deleteOption, PLProgress plProgress);

        IMedia CreateShallowMedia(string applicationId, MediaType mediaType, IMetadata metadata);

        ICollection<IMedia> GetDeletedMedia();
        void RestoreDeletedMedia(ICollection<IMedia> mediaList, PLProgress plProgress);

        IMedia GetMediaById(string mediaId);

        /// <summary>
        /// Takes several columns at once and returns a list of string-to-int dictionaries for the
        /// given media type.
        /// </summary>
        IList<IDictionary<string, int>> GetDistinctByType(ColumnId[] columnIds, MediaType mediaType);

        void ApplyThumbnail(IList<IMedia> mediaList, Thumbnail thumbnail);

        IEnumerable<IMedia> GetMediaBy(IAlbum album, IMediaChangeListener changeListener);
        IEnumerable<IAlbum> GetAlbumsWithoutMedia();

        IEnumerable<INode> GetNodes();
        INode CreateNode(string name);
        INode GetNodeByName(string name);

        /// <summary>
        /// Update counters are keyed by string id and returned as int; the collection overload of
        /// IncrementUpdate returns nothing.
        /// </summary>
        int GetOrCreateUpdate(string id);
        int IncrementUpdate(string id);
        void IncrementUpdate(IEnumerable<string> ids);

        PlaylistCollection GetFilteredPlaylists(IEnumerable<Predicate<IPlaylist>> predicates, IMediaChangeListener mediaChangeListener);

        IPlaylist GetPlaylist(string playlistId);

        void UpdatePlaylist(IPlaylist playlist);

        IPlaylist CreatePlaylist(string name, MediaCollectionType type);

        ImportInfoCollection GetImportInfos(IImportInfoChangeListener importInfoChangeListener);
        bool AddOrUpdateImportInfo(IImportInfo importInfo);
        /// <summary>
        /// There are two Delete overloads: this one removes an import info record, and the other
        /// removes media with a DeleteOption and progress callback.
        /// </summary>
        void Delete(IImportInfo importInfo);

        IEnumerable<string> GetBasePaths(IEnumerable<Predicate<IMedia>> predicates, IComparer<string> pathSorter);
        IEnumerable<string> SubfoldersFromFolder(string folder, IEnumerable<Predicate<IMedia>> predicates, IComparer<string> folderSorter);
        MediaCollection GetMediaForPath(string folderFilter);

        /// <summary>
        /// Media and album listeners have separate Register overloads, with matching Unregister
        /// overloads that take the same listener.
        /// </summary>
        void RegisterChangeListener(IMediaChangeListener mediaChangeListener);
        void UnregisterChangeListener(IMediaChangeListener mediaChangeListener);
        void RegisterChangeListener(IAlbumChangeListener listener);
        void UnregisterChangeListener(IAlbumChangeListener listener);

        /// <summary>
        /// Parameter order is pictures, videos, music, unlike the RootFolderChangedEventArgs
        /// constructor, which takes videos, music, pictures.
        /// </summary>
        void ChangeRootDirectories(RootFolderChangeInfo picturesChangeInfo, RootFolderChangeInfo videosChangeInfo,
                                   RootFolderChangeInfo musicChangeInfo);

        void ReimportPlaylists(PLImporterID importerId, OnPlaylistImportConflictHandler onPlaylistImportConflict, PLProgress plProgress);
        void AdobtITunesChanges();
        void ImportFromITunesAsync();
        void ImportFromWMPAsync();

        bool IsPersisted(IPlaylist playlist);


        bool HasSubscriptions
        {
            get;
        }
    
        void MigratePlaylists(ExportTarget target, string outputFolder);

    }
}
