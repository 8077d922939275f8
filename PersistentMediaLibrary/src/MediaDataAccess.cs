/*
 * Reads and writes MediaData rows through NHibernate sessions opened from the injected factory.
 * Most write operations come in pairs: one overload opens its own PLTransaction, delegates and
 * commits, and the other takes the caller's transaction so several operations can share one
 * commit. Saves require a non-empty Uri and link and persist the thumbnail next to its owner.
 * Deletes first remove the media from every playlist, then flag or remove the row, and send the
 * collected playlist update events through the factory only after the commit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Solbenex.Components.Common;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.Event;

/************************************************************************/
/* Data access methods for MediaData tables                             */
/************************************************************************/
namespace Solbenex.PersistentMediaLibrary
{
    public class MediaDataAccess : IMediaDataAccess
    {
        /// <summary>
        /// Shared by every method; each overload without a session or transaction parameter opens
        /// and disposes its own session or transaction from it.
        /// </summary>
        private readonly IPLSessionFactory sessionFactory;

        public MediaDataAccess(IPLSessionFactory sessionFactory)
        {
            this.sessionFactory = sessionFactory;
        }

        public bool AnyMedia()
        {
            return PLHelper.AnyNotDeletedItems<MediaData>(sessionFactory);
        }

        private bool AnyDrmMedia(ISession session)
        {
            // CreateSQLQuery runs this text as native SQL, and LIMIT 1 stops at the first match,
            // so UniqueResult yields an id or null.
            const string hql = "SELECT MediaDataId FROM MediaData WHERE Deleted = 0 AND Protected = 1 LIMIT 1";
            IQuery query = session.CreateSQLQuery(hql);
            return query.UniqueResult() != null;
        }
            
        private bool AnyMediaBy(MediaType type, ISession session)
        {
            // The enum's integer value is formatted into the SQL, and protected rows are excluded,
            // so DRM items count only towards AnyDrmMedia.
            string hql = string.Format("SELECT MediaDataId FROM MediaData WHERE Deleted = 0 AND Protected = 0 AND Type = {0} LIMIT 1", (int)type);
            IQuery query = session.CreateSQLQuery(hql);
            return query.UniqueResult() != null;
        }

        public void GetBasicAnalytics(out bool hasDrmMedia, out bool hasMusic, out bool hasVideo)
        {
            // All three probes run on this one session, which is disposed when the block ends.
            using (ISession session = sessionFactory.OpenSession())
            {
                hasDrmMedia = AnyDrmMedia(session);
                hasMusic = AnyMediaBy(MediaType.Music, session);
                hasVideo = AnyMediaBy(MediaType.Video, session);
            }
        }
        
        /************************************************************************/
        /* Common methods shared by all tables                                  */
        /************************************************************************/
        public T CheckForExisting<T>(Uri uri) where T : MediaData
        {
            using (ISession session = sessionFactory.OpenSession())
                return CheckForExisting<T>(uri, session);
        }

        public T CheckForExisting<T>(Uri uri, ISession session) where T : MediaData
        {
            // An empty Uri string is rejected before querying; matching is on the Uri's string
            // form.
            if (String.IsNullOrEmpty(uri.ToString()))
                throw new ArgumentNullException("uri");

            var criteria = session.CreateCriteria(typeof(T))
                                 .Add(Restrictions.Eq("Uri", uri.ToString()));

            // Relies on Uri identifying at most one row; returns null when nothing matches.
            return criteria.UniqueResult<T>();
        }

        public T CheckForExisting<T>(string artist, string album, string title) where T : MediaData
        {
            using (ISession session = sessionFactory.OpenSession())
            {
                var criteria = session.CreateCriteria(typeof(T))
                                 .Add(Restrictions.Eq("Metadata.Artist", artist))
                                 .Add(Restrictions.Eq("Metadata.Album", album))
                                 .Add(Restrictions.Eq("Metadata.Title", title));

                // Several rows can share artist, album and title, so the first listed match is
                // returned instead of using UniqueResult; the result is null when the list is
                // empty.
                T existingItem = null;
                IList<T> existingItems = criteria.List<T>();
                if (existingItems.Count > 0)
                    existingItem = existingItems[0];
                return existingItem;
            }
        }
        
        public void SaveOrUpdate<T>(T mediaData) where T : MediaData
        {
            using (var transaction = new PLTransaction(sessionFactory))
            {
                SaveOrUpdate(mediaData, transaction);
                transaction.Commit();
            }
        }

        // assumption: do not call this as an overwrite to Save funtions!
        public void SaveOrUpdate<T>(T mediaData, IPLTransaction transaction) where T : MediaData
        {
            // Rows without a Uri are rejected before anything reaches the session.
            if (String.IsNullOrEmpty(mediaData.Uri))
                throw new ArgumentException("mediaData");

            ISession session = transaction.Session;
            session.SaveOrUpdate(mediaData);

            if (mediaData.Thumbnail != null)
            {
                // The back-reference is set before the thumbnail is saved, so the thumbnail row
                // points to its owning media.
                mediaData.Thumbnail.MediaData = mediaData;
                session.SaveOrUpdate(mediaData.Thumbnail);
            }
        }

        public void Update<T>(ICollection<T> mediaDataList) where T : MediaData
        {
            using (var transaction = new PLTransaction(sessionFactory))
            {
                Update(mediaDataList, transaction);
                transaction.Commit();
            }
        }

        public void Update<T>(ICollection<T> mediaDataList, IPLTransaction transaction) where T : MediaData
        {
            int i = 0;
            foreach (var mediaData in mediaDataList)
            {
                SaveOrUpdate(mediaData, transaction);
                // Flushes after indexes 0, 20, 40 and so on, and Clear evicts tracked entities so
                // a long batch does not keep growing the session cache. With 45 items, indexes 41
                // to 44 stay pending until a later flush.
                if (i % 20 == 0)
                {
                    transaction.Session.Flush();
                    transaction.Session.Clear();
                }
                i++;
            }
        }

        /// <summary>
        /// saves or updates
        /// </summary>
        /// <param name="mediaData"></param>
        /// <param name="transaction"></param>
        /// <typeparam name="T"></typeparam>
        public void Update<T>(T mediaData, IPLTransaction transaction) where T : MediaData
        {
            // Same as SaveOrUpdate with a caller transaction; it adds no separate update-only
            // path.
            SaveOrUpdate(mediaData, transaction);
        }

        public void Save<T>(ICollection<T> mediaDataList) where T : MediaData
        {
            using (var transaction = new PLTransaction(sessionFactory))
            {
                Save(mediaDataList, transaction);
                transaction.Commit();
            }
        }

        public void Save<T>(T mediaData, IPLTransaction transaction) where T : MediaData
        {
            if (String.IsNullOrEmpty(mediaData.Uri))
                throw new ArgumentException("mediaData");

            ISession session = transaction.Session;
            // Save treats the object as new, unlike SaveOrUpdate, which also accepts already
            // persisted objects.
            session.Save(mediaData);

            if (mediaData.Thumbnail != null)
            {
                mediaData.Thumbnail.MediaData = mediaData;
                session.Save(mediaData.Thumbnail);
            }
        }

        public void Save<T>(ICollection<T> mediaDataList, IPLTransaction transaction) where T : MediaData
        {
            int i = 0;
            foreach (var mediaData in mediaDataList)
            {
                Save(mediaData, transaction);
                // Same batching as Update: flush and clear after indexes 0, 20, 40 and so on.
                if (i % 20 == 0)
                {
                    transaction.Session.Flush();
                    transaction.Session.Clear();
                }
                i++;
            }
        }

        public void Delete<T>(T mediaToDelete, DeleteOption deleteOption) where T : MediaData
        {
            using (var transaction = new PLTransaction(sessionFactory))
            {
                // Every playlist is loaded so the media can be removed from each one in the same
                // transaction as the delete.
                IList<PlaylistData> playlistDataList = transaction.Session.CreateCriteria(typeof (PlaylistData)).List<PlaylistData>();
                ICollection<PostUpdateEvent> updateEvents = Delete(playlistDataList, mediaToDelete, deleteOption, transaction); 
                transaction.Commit();
                // Events are sent only after Commit, so nothing is announced for changes that were
                // never committed.
                sessionFactory.SendUpdateEvent(updateEvents);
            }
        }
        
        /// <summary>
        /// Static, so callers holding their own transaction and playlist list can reuse it.
        /// Playlists are handled before the media row is deleted, and a null result from
        /// RemoveMediaFromPlaylist adds no event.
        /// </summary>
        public static ICollection<PostUpdateEvent> Delete<T>(IEnumerable<PlaylistData> playlistDataList, T mediaData, DeleteOption deleteOption, IPLTransaction transaction) where T : MediaData
        {
            IList<PostUpdateEvent> updateEvents = new List<PostUpdateEvent>();
            foreach (PlaylistData playlist in playlistDataList)
            {
                PostUpdateEvent updateEvent = PLHelper.RemoveMediaFromPlaylist(mediaData, playlist, transaction);
                if (updateEvent != null)
                    updateEvents.Add(updateEvent);
            }

            Delete(mediaData, deleteOption, transaction);
            
            return updateEvents;
        }
        
        public static void Delete<T>(T mediaData, DeleteOption deleteOption, IPLTransaction transaction) where T : MediaData
        {
            //reattach object
            try
            {
                // Merge returns the session-bound copy of a possibly detached instance, and the
                // rest of the method works on that copy. If Merge throws, the error is logged and
                // the method returns without deleting, while playlist removals made earlier in the
                // same transaction remain in it.
                mediaData = transaction.Session.Merge(mediaData);
            }
            catch (Exception e)
            {
                ErrorLog.Default.WriteError(e, "Merge failed while attempting to delete MediaData.Id = '" + mediaData.Id + "'");
                return;
            }

            switch (deleteOption)
            {
                case DeleteOption.MarkAsDeletedOnly:
                    // Soft delete keeps the row with its Deleted flag set, so GetDeletedMedia can
                    // still find it.
                    mediaData.Deleted = true;
                    transaction.Session.SaveOrUpdate(mediaData);
                    break;
                case DeleteOption.CompletelyFromLibrary:
                    try
                    {
                        // The thumbnail is deleted before its owner. If its row is already gone,
                        // the error is logged and deletion continues.
                        if (mediaData.Thumbnail != null)
                            transaction.Session.Delete(mediaData.Thumbnail);
                    }
                    catch (ObjectNotFoundException e)
                    {
                        ErrorLog.Default.WriteError(e, "Failed to delete thumbnail before deleting MediaData!");
                    }
                    
                    // Clearing the reference and the failure flag keeps the media from pointing at
                    // the deleted thumbnail when it is deleted itself.
                    mediaData.Thumbnail = null;
                    mediaData.ThumbnailFailed = false;
                    
                    transaction.Session.Delete(mediaData);

                    break;
                default:
                    // Any other option throws, which only happens after the merge has succeeded.
                    throw new ArgumentOutOfRangeException("deleteOption");
            }
            // Runs after either delete mode, so import data is always removed even when the media
            // row is only flagged.
            if (mediaData.ImportData != null)
            {
                transaction.Session.Delete(mediaData.ImportData);
                mediaData.ImportData = null;
            }
        }
                  
        public void Delete<T>(ICollection<T> mediaToDelete, DeleteOption deleteOption, PLProgress plProgress) where T : MediaData
        {
            using (var transaction = new PLTransaction(sessionFactory))
            {
                IList<PlaylistData> playlistDataList = transaction.Session.CreateCriteria(typeof(PlaylistData)).List<PlaylistData>();
                
                var updateEvents = new List<PostUpdateEvent>();
                int i = 0;
                foreach (T mediaData in mediaToDelete)
                {
                    // Progress is reported before each item with its zero-based index. If
                    // cancelled, the method returns before Commit and sends no events.
                    if (!HandleProgress(plProgress, mediaData.Uri, i))
                        return; // cancel
                    i++;
                    ICollection<PostUpdateEvent> updateEvent = Delete(playlistDataList, mediaData, deleteOption, transaction);
                    updateEvents.AddRange(updateEvent);
                }

                // A final report with a null path and the total count gives the callback one more
                // chance to cancel before Commit.
                if (!HandleProgress(plProgress, null, i))
                    return; // cancel
                
                transaction.Commit();
                
                sessionFactory.SendUpdateEvent(updateEvents);
            }
        }
        private static bool HandleProgress(PLProgress plProgress, string uri, int currentIndex)
        {
            if (plProgress != null)
            {
                // Converts the stored URI string to a local file path for display; a null uri
                // reports a null path.
                string path = uri != null ? new Uri(uri).LocalPath : null;
                plProgress.OnProgress(path, currentIndex);
                // Cancel is read after OnProgress, so the callback itself can set it to stop the
                // operation.
                if (plProgress.Cancel)
                    return false;
            }
            return true;
        }


        public T GetById<T>(int mediaId) where T : MediaData
        {
            return PLHelper.GetById<T,int>(mediaId, sessionFactory);
        }
        
        public IList<T> GetByType<T>(MediaType mediaType) where T : MediaData
        {
            return PLHelper.GetByColumn<T>(mediaType, "Type", sessionFactory);
        }

        public T GetByUri<T>(Uri uri, ISession session) where T : MediaData
        {
            // Looks up by the unique Uri column in the caller's session; the overload below uses
            // the factory instead.
            return PLHelper.GetByUniqeKey<T>("Uri", uri.ToString(), session);
        }
        public T GetByUri<T>(Uri uri) where T : MediaData
        {
            return PLHelper.GetByUniqeKey<T>("Uri", uri.ToString(), sessionFactory);
        }

        public IList<MediaData> GetByAlbum(AlbumData album, ISession session)
        {
            // Matches the AlbumData association against the given album within the caller's
            // session.
            return PLHelper.GetByColumn<MediaData>(album, "AlbumData", session);
        }

        /// <summary>
        /// Get a distinct list of a column from MediaData table
        /// </summary>
        /// <param name="columnName">column name in MediaData table</param>
        /// <returns>list of the column values</returns>
        public IList GetDistinct(string columnName)
        {
            return GetDistinctByType(columnName, MediaType.All);
        }

        public IList GetDistinctByType(string columnName, MediaType mediaType)
        {
            using (ISession session = sessionFactory.OpenSession())
            {
                return GetDistinctByTypeCommon(session, columnName, mediaType);
            }
        }


        /// <summary>
        /// Returns one list per column, in the collection's enumeration order, all queried through
        /// one session.
        /// </summary>
        public IList<IList> GetDistinctByType(ICollection<string> columnNames, MediaType mediaType)
        {
            using (ISession session = sessionFactory.OpenSession())
            {
                int i = 0;
                var lists = new IList[columnNames.Count];
                foreach (string columnName in columnNames)
                {
                    lists[i] = GetDistinctByTypeCommon(session, columnName, mediaType);
                    i++;
                }
                return lists;
            }
        }

        private static IList GetDistinctByTypeCommon(ISession session, string columnName, MediaType mediaType)
        {
            // The column name is concatenated into SQL, so only identifier-shaped names pass: a
            // letter or underscore, then letters, digits or underscores. "Artist" passes, "Artist
            // Name" throws.
            if (columnName == null || !Regex.IsMatch(columnName, @"^[A-Za-z_][A-Za-z0-9_]*$"))
                throw new ArgumentException("columnName");

            // Manual flush mode stops the query from flushing pending changes. The setting stays
            // on the session afterwards, which matters when the session is shared.
            session.FlushMode = FlushMode.Manual;
            
            string hql = "SELECT DISTINCT " + columnName + " FROM MediaData "; 
            // Rows whose value is an empty string are excluded; the type filter is added only when
            // a specific type is asked for.
            hql += " WHERE " + columnName+ " != ''";
            if (mediaType != MediaType.All)
                hql += "AND Type=" + (int)mediaType;

            IQuery result = session.CreateSQLQuery(hql);
            return result.List();
        }

        public IList<T> GetPagedData<T>(int page, int pageSize, out long totalCount) where T : MediaData
        {
            return PLHelper.GetPagedData<T>(page, pageSize, out totalCount, sessionFactory);
        }

        public IList<T> GetAll<T>() where T : MediaData
        {
            return PLHelper.GetAll<T>(sessionFactory);
        }
        
        public IList<T> GetAllNotDeleted<T>() where T : MediaData
        {
            // The condition is a raw where fragment passed to PLHelper rather than a criteria
            // restriction.
            return PLHelper.GetAllWhere<T>(sessionFactory, "Deleted='0'");
        }

        public IList<T> GetDeletedMedia<T>() where T : MediaData
        {
            return PLHelper.GetAllWhere<T>(sessionFactory, "Deleted='1'");
        }

        public IList<T> GetDeletedMedia<T>(ISession session, string fileName, long size, bool isProtected) where T : MediaData
        {
            if (String.IsNullOrEmpty(fileName))
                throw new ArgumentNullException("fileName");

            // Finds a soft-deleted row with the same size and protection whose Uri ends with
            // fileName; SetMaxResults(1) limits the list to at most one item.
            var criteria = session.CreateCriteria(typeof(T))
                                  .Add(Restrictions.Eq("Deleted", true))
                                  .Add(Restrictions.Eq("Protected", isProtected))
                                  .Add(Restrictions.Eq("Size", size))
                                  .Add(Restrictions.Like("Uri", fileName, MatchMode.End));

            return criteria.SetMaxResults(1).List<T>();
        }
       
        public ICollection<T> GetBulkMediaByType<T>(MediaType mediaType, string where) where T : MediaData
        {
            // The optional where fragment is joined with AND. For example, Video with
            // "Deleted='0'" gives "MediaData.Type=<value> AND Deleted='0'", and a null or empty
            // where gives only the type condition.
            string query = string.Format("MediaData.Type={0}{1}", (int)mediaType, (!String.IsNullOrEmpty(where)) ? " AND " + where : String.Empty);
            return PLHelper.GetAllWhere<T>(sessionFactory, query);
        }

        public IList<T> GetAllNotDeletedWithNoThumbnailsOrMetadata<T>() where T : MediaData
        {
            using (ISession session = sessionFactory.OpenSession())
            {
                // Not(Eq(true)) does not match SQL NULL, so each flag test below adds an explicit
                // IsNull branch or another condition.
                AbstractCriterion thumbnailFailed = Restrictions.Not(Restrictions.Eq("ThumbnailFailed", true));
                AbstractCriterion noThumb = Restrictions.And(Restrictions.IsNull("Thumbnail"), thumbnailFailed); // NHibernate is failing on Thumbnail = null. this is the work around
                AbstractCriterion hasMeta = Restrictions.Not(Restrictions.Eq("Metadata.HasMetadata", true));
                AbstractCriterion noMeta = Restrictions.Or(Restrictions.IsNull("Metadata.HasMetadata"), hasMeta);
                // Selects non-deleted rows that either have no thumbnail and no recorded thumbnail
                // failure, or have HasMetadata null or not true.
                AbstractCriterion thumbnailOrMeta = Restrictions.Or(noThumb, noMeta);
                ICriteria criteria = session.CreateCriteria(typeof(T)).Add(thumbnailOrMeta).Add(Restrictions.Eq("Deleted", false));
                
                return criteria.List<T>();
            }
        }

        public IList<T> GetAllNotDeletedWithoutMetadata<T>() where T : MediaData
        {
            using (ISession session = sessionFactory.OpenSession())
            {
                AbstractCriterion hasMeta = Restrictions.Not(Restrictions.Eq("Metadata.HasMetadata", true));
                // HasMetadata that is NULL or anything other than true counts as missing metadata.
                AbstractCriterion noMeta = Restrictions.Or(Restrictions.IsNull("Metadata.HasMetadata"), hasMeta);
                ICriteria criteria = session.CreateCriteria(typeof(T)).Add(noMeta).Add(Restrictions.Eq("Deleted", false));

                return criteria.List<T>();
            }
        }

        public IList<T> GetAllMediaNotInList<T>(IDictionary<int, MediaData> mediaList) where T : MediaData
        {
            IList<T> resultList = new List<T>();
            IList<T> videoList = GetAllNotDeleted<T>();
            foreach (T video in videoList)
            {
                // Filtering is done in memory against the dictionary keys only; the dictionary
                // values are never read.
                if (!mediaList.ContainsKey(video.Id))
                    resultList.Add(video);
            }
            return resultList;
        }

        public static IList<MediaData> SortByArtist(IList<MediaData> unsortedMedia)
        {
            // Sorts a copy, so the caller's list keeps its order.
            var sortedList = new List<MediaData>(unsortedMedia);
            sortedList.Sort((x, y) =>
                                {
                                    string xArtist = x.Metadata.Artist;
                                    string yArtist = y.Metadata.Artist;

                                    // Blank artists sort first and compare equal to each other;
                                    // the rest use String.CompareTo. For example, "Beta", "",
                                    // "Alpha" becomes "", "Alpha", "Beta".
                                    if (String.IsNullOrEmpty(xArtist))
                                    {
                                        return String.IsNullOrEmpty(yArtist) ? 0 : -1;
                                    }
                                    return String.IsNullOrEmpty(yArtist) ? 1 : xArtist.CompareTo(yArtist);
                                });
            return sortedList;
        }
    }
}
