/*
 * Declares a store of media and playlists. It has identity and name, a presence flag with a
 * PresentEvent, capacity figures and a read-only flag. It supports lookup by id or by signature,
 * and creation of playlists and podcasts. Items can be inserted, deleted or exported, with
 * optional transcoding. A sync lock and a refresh operation are also declared, and album records
 * are reachable through GetAlbum, GetAlbums and Update.
 */
namespace Solbenex.Repository
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.IO;
	using Solbenex.PersistentMediaLibrary;
	using Solbenex.Components.Common;
	using Solbenex.Components.Transcode;

	/// <summary>
	/// An interface for repositories of media. 
	/// </summary>
	public interface IMediaRepository
	{
		string ID { get; }
		
		string InstanceId { get; }
		
		string Name { get; }

		bool Present { get; }

		event EventHandler PresentEvent;

		ulong TotalCapacity { get; }

		ulong FreeCapacity { get; }

		bool ReadOnly { get; }

		Image GetSmallIcon();
		Image GetMediumIcon();

		/// <summary>
		/// Contains all media that's in the repository.
		/// </summary>
		IEnumerable<IMedia> Media { get; }

		IMedia GetMedia(string id);

		IEnumerable<IPlaylist> Playlists { get; }

		IPlaylist GetPlaylist(string playlistID);

		List<IPlaylist> GetPlaylistsBySignature(string signature);

		IPlaylist CreatePlaylist(string playlistName, MediaCollectionType type);

		bool SupportsPodcasts { get; }

		IPodcast GetPodcast(string podcastId);

		List<IPodcast> GetPodcastsBySignature(string signature);

		IPodcast CreatePodcast(string podcastName);

		/// <summary>
		/// One Insert takes a source IMedia, a name and a ProgressDelegate and returns an IMedia.
		/// The overload taking a name and a Stream returns nothing.
		/// </summary>
		IMedia Insert(IMedia source, string name, ProgressDelegate progress);

		bool CanInsert(MediaType type);

		bool RequiresTranscode(IMedia media);

		Profile GetTranscodeProfile(IMedia media);

		/// <summary>
		/// Takes the items to delete and returns an IList&lt;IMedia&gt;. Progress goes through a
		/// DeleteMediaProgress delegate rather than a ProgressDelegate.
		/// </summary>
		IList<IMedia> Delete(IList<IMedia> mediaList, DeleteMediaProgress progress);

		bool CanAutoSync();

		bool SyncLockIsRequiredToReadDatabaseFile();

		/// <summary>
		/// Returns an IDisposable, so a caller can hold the lock inside a using block and release
		/// it by disposing.
		/// </summary>
		IDisposable AcquireSyncLock();

		bool Refresh();

		IAlbum GetAlbum(string albumId);

		IList<IAlbum> GetAlbums();

		void Update(IAlbum album);

		bool IsArtworkSyncEnabled { get; }

		bool HasEncryptedArtwork { get; }

		void Insert(String name, Stream stream);

		IDictionary<MediaType, long> VolumeUsage { get; }

		/// <summary>
		/// Returns a map from IIdHolder to Exception, keyed per exported item or playlist. idMap is
		/// a string-to-string dictionary passed in by the caller.
		/// </summary>
		IDictionary<IIdHolder, Exception> Export(ExportTarget target, IList<IMedia> items, IList<IPlaylist> playlists, IDictionary<String, String> idMap, ProgressDelegate progress);
	}
}
