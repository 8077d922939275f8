/*
 * Stores and loads playlists through NHibernate sessions. Each public write either opens its own
 * PLTransaction and commits it, or works inside a caller's IPLTransaction and leaves the commit to
 * that caller. Reads open a short-lived session or use one passed in. The constructor registers
 * the instance as a pre-insert listener on the shared session factory, so OnPreInsert stamps the
 * creation time on each PlaylistData as it is inserted. UpdatePlaylist uses the MediaDataAccess
 * helpers to change a playlist's contents and delete removed media in one transaction, then sends
 * a single update event after the commit.
 */
using System.Collections.Generic;
using Solbenex.Components.Common;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.Event;

namespace Solbenex.PersistentMediaLibrary
{
    public class PlaylistDataAccess : IPlaylistDataAccess, IPreInsertEventListener
    {
        private readonly IPLSessionFactory sessionFactory;

        public PlaylistDataAccess(IPLSessionFactory sessionFactory)
        {
            this.sessionFactory = sessionFactory;
            // Registers this instance so every new PlaylistData gets a CreatedDate when it is
            // inserted.
            this.sessionFactory.AddPreInsertListener(this);
        }

        /// <summary>
        /// Unlike SaveOrUpdate, this calls Update directly and does not itself save a thumbnail or
        /// set its back reference.
        /// </summary>
        public void Update(IPlaylistData playlist)
        {
            using (var transaction = new PLTransaction(sessionFactory))
            {
                transaction.Session.Update(playlist);
                transaction.Commit();
            }
        }

        public void SaveOrUpdate(PlaylistData playlist)
        {
            using (var transaction = new PLTransaction(sessionFactory))
            {
                SaveOrUpdate(playlist, transaction.Session);
                transaction.Commit();
            }
        }
        
        /// <summary>
        /// Nothing is committed here; the caller owns the transaction and decides when to commit.
        /// </summary>
        public void SaveOrUpdate(PlaylistData playlist, IPLTransaction transaction)
        {
            SaveOrUpdate(playlist, transaction.Session);
        }
        
        public void Delete(PlaylistData playlist)
        {

            PLHelper.Delete(playlist, sessionFactory);
        }
        
        /// <summary>
        /// Only marks the playlist for deletion in the caller's transaction; the row goes when that
        /// transaction commits.
        /// </summary>
        public void Delete(PlaylistData playlist, IPLTransaction transaction)
        {
            transaction.Session.Delete(playlist);
        }
        
        /// <summary>
        /// The playlist is saved before its thumbnail, and the thumbnail gets a back reference
        /// first so its row points at this playlist.
        /// </summary>
        private static void SaveOrUpdate(PlaylistData playlistData, ISession session)
        {
            session.SaveOrUpdate(playlistData);

            if (playlistData.Thumbnail != null)
            {
                playlistData.Thumbnail.PlaylistData = playlistData;
                session.SaveOrUpdate(playlistData.Thumbnail);
            }
        }

        /// <summary>
        /// The media and the playlist are saved in the same transaction, so both are committed
        /// together or not at all.
        /// </summary>
        public void AddMedia(int playlistId, MediaData media)
        {
            using (var transaction = new PLTransaction(sessionFactory))
            {
                ISession session = transaction.Session;
                PlaylistData playlist = session.Get<PlaylistData>(playlistId);
                // A missing playlist id makes Get return null, so this line throws.
                playlist.MediaDataList.Add(media);
                session.SaveOrUpdate(media);
                session.SaveOrUpdate(playlist);
                transaction.Commit();
            }
        }
        
        /// <summary>
        /// A missing playlist id throws only once the loop reaches its first item; with an empty
        /// collection nothing changes and the commit still runs.
        /// </summary>
        public void AddMedia(int playlistId, ICollection<MediaData> mediaCollection)
        {
            using (var transaction = new PLTransaction(sessionFactory))
            {
                var playlist = transaction.Session.Get<PlaylistData>(playlistId);
                foreach (MediaData media in mediaCollection)
                {
                    transaction.Session.SaveOrUpdate(media);
                    // These media are saved but the playlist itself is not explicitly saved, so
                    // the change relies on dirty checking at commit.
                    playlist.MediaDataList.Add(media);
                }
                transaction.Commit();
            }
        }
        
        /// <summary>
        /// The media is only taken out of the playlist and stays in the library. The event returned
        /// by the helper is discarded, so no update event is sent.
        /// </summary>
        public void RemoveMedia(int playlistId, MediaData mediaToRemove)
        {
            using (var transaction = new PLTransaction(sessionFactory))
            {
                ISession session = transaction.Session;
                PlaylistData playlist = session.Get<PlaylistData>(playlistId);
                PLHelper.RemoveMediaFromPlaylist(mediaToRemove, playlist, transaction );
                transaction.Commit();
            }
        }

        /// <summary>
        /// Removals run first, then the new media are saved and added, then the removed media are
        /// deleted, all before a single commit.
        /// </summary>
        public void UpdatePlaylist<T>(int playlistId, ICollection<T> mediaToAdd, ICollection<T> mediaToRemove) where T : MediaData
        {
            // Only the batched Save uses this instance; Delete is called statically.
            MediaDataAccess mda = new MediaDataAccess(sessionFactory);
            using (var transaction = new PLTransaction(sessionFactory))
            {
                ISession session = transaction.Session;
                PlaylistData playlist = session.Get<PlaylistData>(playlistId);

                // remove items from playlist (if items in delete list appear in playlist, remove and delete them)
                foreach (T media in mediaToRemove)
                {
                    // Items are matched by id, so instances from other sessions still match. Each
                    // match removes only one occurrence.
                    var index = PLHelper.FindMatchingId<MediaData>(media, playlist.MediaDataList);
                    if (index >= 0)
                    {
                        playlist.MediaDataList.RemoveAt(index);
                    }
                }
                
                // New media must be saved before they are added so the playlist links to persisted
                // rows.
                if(mediaToAdd.Count > 0)
                    mda.Save(mediaToAdd, transaction);
                
                // add new items to playlist
                foreach (T media in mediaToAdd)
                {
                    playlist.MediaDataList.Add(media);
                }                
                
                // remove media from Library
                foreach (T media in mediaToRemove)
                {
                    // Removed media are deleted from the library entirely, not just detached from
                    // this playlist.
                    MediaDataAccess.Delete(media, DeleteOption.CompletelyFromLibrary, transaction);
                }
                
                // The batched Save flushes and clears the session after its first item, which
                // detaches the playlist loaded above. Saving it here attaches it again so the
                // removals and additions are written.
                transaction.Session.SaveOrUpdate(playlist);
                transaction.Commit();
                
                // One update event for the playlist is sent after commit, no matter how many items
                // changed.
                sessionFactory.SendUpdateEvent(new[] { new PostUpdateEvent(playlist, playlist.Id, null, null, null, null) });
            }
        }

        public PlaylistData GetById(int playlistId)
        {
            return PLHelper.GetById<PlaylistData, int>(playlistId, sessionFactory);
        }
        
        public PlaylistData GetByImportId(string importId)
        {
            using (ISession session = sessionFactory.OpenSession())
            {
                return GetByImportId(importId, session);
            }
        }

        /// <summary>
        /// Import ids are expected to be unique: no match gives null, and two or more matching
        /// playlists throw.
        /// </summary>
        public PlaylistData GetByImportId(string importId, ISession session)
        {
            IList<PlaylistData> list = PLHelper.GetByColumn<PlaylistData>(importId, "ImportId", session);
            if (list == null)
                return null;
            else if (list.Count > 1)
                throw new System.ArgumentException("importID not found", "importId");
            else if (list.Count == 1)
                return list[0];
            else
                return null;
        }

        public IList<PlaylistData> GetByName(string name)
        {
            return PLHelper.GetByColumn<PlaylistData>(name, "Name", sessionFactory);
        }

        public IList<PlaylistData> GetAll()
        {
            using (TimeLogger log = new TimeLogger("PlaylistDataAccess.GetAll"))
            {
                // GetAllWithCleanup is given "MEDIA_PLAYLIST" as an argument.
                return PLHelper.GetAllWithCleanup<PlaylistData>(sessionFactory, "MEDIA_PLAYLIST" );
            }
        }

        /// <summary>
        /// Compares two columns of the same row. A row where either date is NULL fails the SQL
        /// comparison and is not returned.
        /// </summary>
        public IList<PlaylistData> GetAllModified()
        {
            using (ISession session = sessionFactory.OpenSession())
            {
                var criteria = session.CreateCriteria(typeof(PlaylistData))
                    .Add(Restrictions.GtProperty("ModifiedDate", "ImportedDate"));
                
                return criteria.List<PlaylistData>();
            }
        }

        /// <summary>
        /// Matches import ids that start with "itunes" in any letter case, and counts them by
        /// loading every matching playlist into memory.
        /// </summary>
        public int GetITunesPlaylistCount()
        {
            using (ISession session = sessionFactory.OpenSession())
            {
                var criteria = session.CreateCriteria(typeof(PlaylistData))
                   .Add(Restrictions.InsensitiveLike("ImportId", "itunes%"));

                return criteria.List<PlaylistData>().Count;
            }
        }

        /// <summary>
        /// Uses the caller's session, so the returned playlists stay attached to it and the caller
        /// controls its lifetime.
        /// </summary>
        public IList<PlaylistData> GetITunesPlaylists(ISession session)
        {
           
            var criteria = session.CreateCriteria(typeof(PlaylistData))
                .Add(Restrictions.InsensitiveLike("ImportId", "itunes%")); 

            return criteria.List<PlaylistData>();
        }

        /// <summary>
        /// Returns only playlists whose Imported flag is false.
        /// </summary>
        public IList<PlaylistData> GetAllNotImported(ISession session)
        {
            var criteria = session.CreateCriteria(typeof(PlaylistData))
                .Add(Restrictions.Eq("Imported", false));

            return criteria.List<PlaylistData>();
        }
        
        public IList<MediaData> GetMedia(int playlistId)
        {
            using (ISession session = sessionFactory.OpenSession())
            {
                PlaylistData playlist = session.Get<PlaylistData>(playlistId);
                // The list is returned after the session closes, so a lazily loaded collection may
                // fail to load when it is read.
                return playlist.MediaDataList;
            }
        }

        /// <summary>
        /// NHibernate builds the insert from the event's State array, not from the entity, so the
        /// date is written into both. Without the State update the new date would not reach the
        /// row. If the mapping has no CreatedDate property, IndexOf gives -1 and only the entity is
        /// changed.
        /// </summary>
        public bool OnPreInsert(PreInsertEvent @event)
        {
            if (@event.Entity is PlaylistData)
            {
                PlaylistData pd = @event.Entity as PlaylistData;
                pd.CreatedDate = System.DateTime.Now;
                int index = System.Array.IndexOf(@event.Persister.PropertyNames, "CreatedDate");
                if (index >= 0)
                    @event.State[index] = pd.CreatedDate;
            }

            // Returning false lets the insert go ahead.
            return false;
        }

        /// <summary>
        /// Runs the synchronous handler and wraps its result in a completed task, so the
        /// cancellation token is never checked.
        /// </summary>
        public System.Threading.Tasks.Task<bool> OnPreInsertAsync(PreInsertEvent @event, System.Threading.CancellationToken cancellationToken)
        {
            return System.Threading.Tasks.Task.FromResult(OnPreInsert(@event));
        }
    }
}
