/*
 * Adapts the persistent media library model to the sync engine's IMediaRepository interface. Id
 * lookups, filtered media and playlist views, and playlist creation go through the model. Deletion
 * uses the batch delete utility, and most other members forward to the model's underlying
 * MediaRepository. Sync locking, auto-sync and refresh are answered with fixed values. The
 * repository's PresentEvent is re-raised with this wrapper as sender.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

using Solbenex.Components.Common;
using Solbenex.Components.Transcode;
using Solbenex.Repository;

using LanviRo.Model.Interfaces;

namespace LanviRo.Model.Implementation
{
    // This class wraps the persistent media library so that sync runs okay.
    public class PLRepositoryForSyncing : Solbenex.Repository.IMediaRepository
    {
        /// <summary>
        /// Library model used for filtered media and playlist queries, id lookups and playlist
        /// creation.
        /// </summary>
        private readonly IPersistentMediaLibraryModel model;
        /// <summary>
        /// Underlying repository taken from the model, which receives most of the remaining
        /// forwarded calls.
        /// </summary>
        private readonly Solbenex.Repository.IMediaRepository repository;

        /// <summary>
        /// Starts as an empty handler, so repository_PresentEvent can invoke it without a null
        /// check even when nobody has subscribed.
        /// </summary>
        private EventHandler internalPresentEvent = (sender, args) => { };

        public PLRepositoryForSyncing(IPersistentMediaLibraryModel model)
        {
            this.model = model;
            // The explicit cast makes the constructor throw InvalidCastException unless the model
            // is a PersistentMediaLibraryModel.
            repository = ((PersistentMediaLibraryModel) model).MediaRepository;
            // Hooked so that presence changes on the wrapped repository reach subscribers of this
            // wrapper's PresentEvent.
            repository.PresentEvent += repository_PresentEvent;
        }

        #region IMediaRepository Members

        public string ID { get { return repository.ID; } }

        public string InstanceId { get { return repository.InstanceId; } }

        public string Name { get { return repository.Name; } }

        public bool Present { get { return repository.Present; } }

        /// <summary>
        /// Custom accessors keep subscribers in internalPresentEvent instead of attaching them to
        /// the wrapped repository, so handlers see this wrapper as sender.
        /// </summary>
        public event EventHandler PresentEvent
        {
            add { internalPresentEvent += value; }
            remove { internalPresentEvent -= value; }
        }

        public ulong TotalCapacity { get { return repository.TotalCapacity; } }

        public ulong FreeCapacity { get { return repository.FreeCapacity; } }

        /// <summary>
        /// Used to find bytes of audio, video and photo uses
        /// </summary>
        /// <returns>IDictionary of MediaType to long uses in bytes </returns>
        public IDictionary<MediaType, long> VolumeUsage { get { return repository.VolumeUsage; } }

        public bool ReadOnly { get { return repository.ReadOnly; } }

        public Image GetSmallIcon()
        {
            return repository.GetSmallIcon();
        }

        public Image GetMediumIcon()
        {
            return repository.GetMediumIcon();
        }

        /// <summary>
        /// Lets the Synchronizer find all the media in a repository for syncing.
        /// </summary>
        /// <remarks>
        /// Since repositories must have media objects contain unique repo media ids, we want to make sure that all media objects need that requirements.
        /// Some media objects may not have a location - check for that and filter out as they can not be synced.
        /// </remarks>
        public IEnumerable<IMedia> Media
        {
            get
            {
                List<Predicate<IMedia>> predicates = new List<Predicate<IMedia>>();
                predicates.Add(media => media.Location != null);

                // Can not copy podcasts with CopyTo method
                predicates.Add(media => !(media is IPodcastMedia));

                return model.GetFilteredMedia(predicates, null, null);
            }
        }

        public IMedia GetMedia(string id)
        {
            // Id lookups go through the model, while the signature-based lookups below go to the
            // repository.
            return model.GetMediaById(id);
        }

        public IEnumerable<IPlaylist> Playlists
        {
            get
            {
                IList<Predicate<IPlaylist>> predicates = new List<Predicate<IPlaylist>>();
                // Podcasts are kept out of the playlist view because they are served through the
                // separate podcast members.
                predicates.Add(playlist => !(playlist is IPodcast));

                return model.GetFilteredPlaylists(predicates, null);
            }
        }

        public IPlaylist GetPlaylist(string playlistID)
        {
            return model.GetPlaylist(playlistID);
        }

        public IPlaylist CreatePlaylist(string playlistName, Solbenex.Components.Common.MediaCollectionType type)
        {
            return model.CreatePlaylist(playlistName, type);
        }

        /// <summary>
        /// Returns all playlists for the given signature.
        /// </summary>
        /// <param name="signature">
        /// A <see cref="System.String"/>
        /// </param>
        /// <returns>
        /// IPlaylist list
        /// </returns>
        public List<IPlaylist> GetPlaylistsBySignature(string signature)
        {
            return repository.GetPlaylistsBySignature(signature);
        }

        #region Podcast

        public bool SupportsPodcasts { get { return repository.SupportsPodcasts; } }

        public IPodcast GetPodcast(String podcastId)
        {
            return repository.GetPodcast(podcastId);
        }

        public List<IPodcast> GetPodcastsBySignature(string signature)
        {
            return repository.GetPodcastsBySignature(signature);
        }

        public IPodcast CreatePodcast(String podcastName)
        {
            return repository.CreatePodcast(podcastName);
        }

        #endregion

        public IMedia Insert(IMedia source, string name, ProgressDelegate progress)
        {
            return repository.Insert(source, name, progress);
        }

        public bool CanInsert(MediaType type)
        {
            return repository.CanInsert(type);
        }

        public bool RequiresTranscode(IMedia media)
        {
            return repository.RequiresTranscode(media);
        }

        public Profile GetTranscodeProfile(IMedia media)
        {
            return repository.GetTranscodeProfile(media);
        }

        public IList<IMedia> Delete(IList<IMedia> mediaList, DeleteMediaProgress progress)
        {
            // Deletion bypasses both the model and the wrapped repository and uses the batch
            // delete utility, whose returned list is passed back unchanged.
            return Utilities.BatchDeleteMedia(mediaList, progress);
        }

        public bool CanAutoSync()
        {
            // Always reports that the library can be auto-synced.
            return true;
        }

        public bool SyncLockIsRequiredToReadDatabaseFile()
        {
            // Reports that no sync lock is needed to read the database file, which matches
            // AcquireSyncLock returning no lock.
            return false;
        }

        public IDisposable AcquireSyncLock()
        {
            // Returns null instead of a lock object; a using block over the result still works,
            // since using skips disposal of null.
            return null;
        }

        public bool Refresh()
        {
            // Does nothing and always returns false.
            return false;
        }

        public IAlbum GetAlbum(string albumId)
        {
            return repository.GetAlbum(albumId);
        }

        public IList<IAlbum> GetAlbums()
        {
            return repository.GetAlbums();
        }

        public void Update(IAlbum album)
        {
            repository.Update(album);
        }

        public bool IsArtworkSyncEnabled { get { return repository.IsArtworkSyncEnabled; } }

        public bool HasEncryptedArtwork { get { return repository.HasEncryptedArtwork; } }

        public void Insert(string name, Stream stream)
        {
            repository.Insert(name, stream);
        }

        public IDictionary<IIdHolder, Exception> Export(ExportTarget target, IList<IMedia> items, IList<IPlaylist> playlists, IDictionary<string, string> idMap, ProgressDelegate progress)
        {
            return repository.Export(target, items, playlists, idMap, progress);
        }

        #endregion

        private void repository_PresentEvent(object sender, EventArgs e)
        {
            // Passes the original event args through unchanged but replaces the sender with this
            // wrapper.
            internalPresentEvent(this, e);
        }
    }
}
