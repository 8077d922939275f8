/*
 * Declares a repository backed by a persistent library. It supports queries by media type and
 * adding files by path. Single or batched updates carry a metadataUpdated flag. Deletion takes a
 * DeleteOption, and deleted media can be listed and restored. Root directories can be changed, and
 * shallow media can be created or made. Playlists can be reimported from iTunes or WMP through
 * conflict callbacks, and import info can be added or removed. Companion delegates and the
 * IPLChangeListener callback interface are declared beside it.
 */
namespace Solbenex.Repository
{
	using System;
	using System.Collections.Generic;
	
	using Solbenex.Components.Common;
	using Solbenex.PersistentMediaLibrary;
	
	/// <summary>
	/// Flag values are distinct powers of two, so they combine. DrmFound | VideoFound gives 0x01 |
	/// 0x04 = 0x05, and None (0) means no flag is set.
	/// </summary>
	[Flags]
	public enum
	LibraryStatistics
	{
		None = 0x00,
		DrmFound = 0x01,
		MusicFound = 0x02,
		VideoFound = 0x04,
		PhotoFound = 0x08,
		MediaLoadFailure = 0x10,
		PlaylistLoadFailure = 0x20,
	}
	
	public interface IPersistentLibraryRepository : IMediaRepository
	{
		IEnumerable<IMedia> GetMediaByType(MediaType mediaType);
	
		ICollection<IMedia> AddFiles(ICollection<String> filePaths, PLProgress plProgress);
	
		/// <summary>
		/// Takes two separate conflict callbacks, one for iTunes playlist imports and one for WMP
		/// playlist imports.
		/// </summary>
		void UpdateDatabase(OnPlaylistImportConflictHandler onITunesPlaylistImportConflict,
							OnPlaylistImportConflictHandler onWmpPlaylistImportConflict);

		void UpdatePlaylist(IPlaylist playlist);

		void Update(IMedia media, bool metadataUpdated);
	
		void Update(ICollection<IMedia> mediaList, bool metadataUpdated);
	
		/// <summary>
		/// Overloads the inherited Delete. This one takes an ICollection, a DeleteOption and a
		/// PLProgress, and returns nothing.
		/// </summary>
		void Delete(ICollection<IMedia> mediaToDelete, DeleteOption deleteOption, PLProgress plProgress);
	
		void ChangeRootDirectory(ICollection<RootDirectoryInfo> rootDirectoryInfos);
	
		/// <summary>
		/// Builds an item from an application id, a media type and an IMetadata rather than from a
		/// file path.
		/// </summary>
		IMedia CreateShallowMedia(string applicationId, MediaType mediaType, IMetadata metadata);
	
		void MakeShallow(IMedia media);

		void ReimportFromITunes(IList<IMedia> existingMedia, bool refreshPlaylists, OnPlaylistImportConflictHandler importConflictHandler);

		void ReimportITunesPlaylists(OnPlaylistImportConflictHandler onITunesPlaylistImportConflict, IList<IMedia> existingProtectedMedia, PLProgress plProgress);

		void ReimportWmpPlaylists(OnPlaylistImportConflictHandler onWmpPlaylistImportConflict, PLProgress plProgress);
	
		void ApplyThumbnail(IList<IMedia> mediaList, Thumbnail thumbnail);
	
		bool AddOrUpdateImportInfo(IImportInfo importInfo);
	
		void Delete(IImportInfo importInfo);
	
		ICollection<IMedia> GetDeletedMedia();
	
		void RestoreDeletedMedia(ICollection<IMedia> mediaList, PLProgress plProgress);
	
		bool IsPersisted(IPlaylist playlist);
	
		/// <summary>
		/// Returns a LibraryStatistics value whose flags may be combined.
		/// </summary>
		LibraryStatistics GetBasicAnalytics();
	
		IEnumerable<IAlbum> GetAlbumsWithoutMedia();
	}
	
	/// <summary>
	/// Describes an event indicating that a media item has been inserted into a repository.
	/// </summary>
	public delegate void MediaInsertedEventHandler(IMedia media);
	
	public delegate void MediaModifiedEventHandler(IMedia media);
	
	/// <summary>
	/// Media and playlist delete handlers receive only a string id, while insert and modify
	/// handlers receive the object.
	/// </summary>
	public delegate void MediaDeletedEventHandler(string id);
	
	public delegate void PlaylistInsertedEventHandler(IPlaylist media);
	
	public delegate void PlaylistModifiedEventHandler(IPlaylist media);
	
	public delegate void PlaylistDeletedEventHandler(string id);

	/// <summary>
	/// Callback interface with create, update and delete notices for media, playlists and import
	/// info. Albums have only create and delete notices, and there is an Error(Exception) hook.
	/// </summary>
	public interface IPLChangeListener
	{
		void CreatedMedia(IMedia media);
	
		void UpdatedMedia(IMedia media);

		void DeletedMedia(IMedia media);

		void CreatedPlaylist(IPlaylist playlist);

		void UpdatedPlaylist(IPlaylist playlist);

		void DeletedPlaylist(IPlaylist playlist);

		void CreatedImportInfo(IImportInfo importInfo);

		void UpdatedImportInfo(IImportInfo importInfo);

		void DeletedImportInfo(IImportInfo importInfo);

		void CreatedAlbum(IAlbum album);

		void DeletedAlbum(IAlbum album);

		void Error(Exception e);
	}
	
	/// <summary>
	/// Receives the conflicting PlaylistData and returns a bool for the import to act on.
	/// </summary>
	public delegate bool OnPlaylistImportConflictHandler(PlaylistData playlistData);
}
