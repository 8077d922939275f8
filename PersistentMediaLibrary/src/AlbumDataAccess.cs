/*
 * Reads and writes album records through NHibernate sessions from the session factory, and repairs
 * albums whose artist is unknown. Most operations come in pairs: a wrapper opens its own session
 * or PLTransaction and commits, and an overload works inside the caller's session or transaction
 * so several steps can share one commit. Saving checks Name and Artist and fills AlbumId from
 * artist and name when it is empty. The artist repair groups media by album, lets the private
 * FixMissingAlbumArtist choose an album artist for each track, and moves tracks onto existing or
 * newly cloned albums; UpdateAndFixAlbumArtist then saves those albums, updates the media and
 * deletes albums left without media.
 */
using System;
using System.Collections.Generic;
using System.Data;
using NHibernate;
using Solbenex.Components.Common;
using Criterion = NHibernate.Criterion.Restrictions;

namespace Solbenex.PersistentMediaLibrary
{
	public class AlbumDataAccess
	{
		private readonly IPLSessionFactory sessionFactory;

		public AlbumDataAccess(IPLSessionFactory sessionFactory)
		{
			this.sessionFactory = sessionFactory;
		}

		#region Basic Access Methods
		public IAlbumData GetById(int id)
		{
			return PLHelper.GetById<AlbumData, int>(id, sessionFactory);
		}

		public IAlbumData GetByAlbumId(string albumId)
		{
            // Opens a short-lived session just for this lookup, so the returned album is detached
            // once the session is disposed.
            using (ISession session = sessionFactory.OpenSession())
			{
            	return GetByAlbumId(albumId, session);
			}
		}
		
        public IAlbumData GetByAlbumId(string albumId, ISession session)
        {
			// Null or empty ids are rejected with ArgumentException before any query runs.
			if (String.IsNullOrEmpty(albumId))
			{
				throw new ArgumentException("albumId cannot be null or empty!");
			}

			IAlbumData ad;
			
			// Matches on the AlbumId property, not the primary key; UniqueResult returns null when
			// no album matches and throws when more than one does.
			ad = session.CreateCriteria(typeof(AlbumData)).Add(Criterion.Eq("AlbumId", albumId)).UniqueResult<AlbumData>();
			
			return ad;
        }
		
		public IList<IAlbumData> GetAll()
		{
			return (IList<IAlbumData>)PLHelper.GetAll<IAlbumData>(sessionFactory);
		}

		/// <summary>
		/// Builds lightweight albums from one SQL query instead of loading media collections: each
		/// row gives an album's columns plus the number of its media rows of Type 2, and that
		/// number becomes TrackCount.
		/// </summary>
		public IList<IAlbumData> GetAllWithoutMedia()
		{
			List<IAlbumData> results = new List<IAlbumData>();
			using (ISession session = sessionFactory.OpenSession())
			{
				using (IDbCommand dbCmd = session.Connection.CreateCommand())
				{
					// The reader below reads columns strictly by position, so the SELECT order and
					// the sequence of reader[i++] calls must change together.
					dbCmd.CommandText = String.Format(
						@"SELECT AlbumData.AlbumDataId, AlbumData.AlbumId, AlbumData.Name, AlbumData.Artist, COUNT(MediaData.MediaDataId), AlbumData.ArtworkUrl,
									AlbumData.IsArtworkEncrypted, AlbumData.ModificationDate, AlbumData.CreatedDate
                    FROM MediaData left join AlbumData on MediaData.AlbumData=albumData.AlbumDataId
                    WHERE MediaData.Type = 2
                    GROUP BY AlbumData.AlbumId");
					using (IDataReader reader = dbCmd.ExecuteReader())
					{
						// Holds the most recent AlbumId read and is used only to label a failed
						// row in the log; if a row fails before its AlbumId is read, the message
						// shows the previous row's id.
						string album = null;
						while (reader.Read())
						{
							AlbumData ad = new AlbumData();
							try
							{
								int i = 0;
								// Integer columns are read as Int64 and narrowed to int.
								ad.Id = (int)PLHelper.Cast<Int64>(reader[i++]);
								album = PLHelper.Cast<string>(reader[i++]);
								ad.AlbumId = album;
								ad.Name = PLHelper.Cast<string>(reader[i++]);
								ad.Artist = PLHelper.Cast<string>(reader[i++]);
								ad.TrackCount = (int)PLHelper.Cast<Int64>(reader[i++]);
								ad.ArtworkUrl = PLHelper.Cast<string>(reader[i++]);
								ad.IsArtworkEncrypted = PLHelper.CastToBool(reader[i++]);
								ad.ModificationDate = PLHelper.Cast<DateTime>(reader[i++]);
								ad.CreatedDate = PLHelper.Cast<DateTime>(reader[i]);
								// Rows with a count of zero are dropped, so only albums with at
								// least one such media row are returned.
								if (ad.TrackCount > 0)
								{
									results.Add(ad);
								}
							}
							catch (Exception e)
							{
								// A row that fails to convert is logged and skipped, and the loop
								// goes on with the next row instead of failing the whole query.
								string message = String.Format("Failed to parse record from bulk album query: Last AlbumId = {0}", album);
								ErrorLog.Default.WriteError(e, message);
							}
						}
					}
				}
			}
			return results;
		}
		#endregion

        /// <summary>
        /// Runs the validating overload below in its own transaction and commits it.
        /// </summary>
        public void SaveOrUpdate(IAlbumData album)
        {
            using (IPLTransaction transaction = new PLTransaction(sessionFactory))
            {
                this.SaveOrUpdate(album, transaction);
                transaction.Commit();
            }
        }

        public void SaveOrUpdate(IAlbumData album, IPLTransaction transaction)
        {
            // The argument must be the concrete AlbumData type, because the checks and the session
            // call work on that class.
            AlbumData albumData = album as AlbumData;
            if (String.IsNullOrEmpty(albumData.Name))
            {
                throw new ArgumentException("Album Name cannot be null or empty!");
            }
            if (String.IsNullOrEmpty(albumData.Artist))
            {
                throw new ArgumentException("Album Aritst cannot be null or empty!");
            }
            // AlbumId must be filled before saving; an AlbumId that is already set is kept.
            this.SetAlbumId(albumData);

            transaction.Session.SaveOrUpdate(albumData);
        }

        /// <summary>
        /// Uses a raw SQL query that stops after the first match, so at most one row is read; the
        /// result is true when any MediaData row points at the album's Id.
        /// </summary>
        public bool HasMediaWith(IAlbumData album, ISession session)
        {
            string sql = string.Format("SELECT MediaDataId FROM MediaData WHERE AlbumData = {0} LIMIT 1", album.Id);
            object result = session.CreateSQLQuery(sql).UniqueResult();

            return (result != null);
        }

        /// <summary>
        /// Commits only when an album was actually deleted; otherwise the transaction is disposed
        /// without Commit being called.
        /// </summary>
        public bool DeleteIfObsolete(IAlbumData album)
        {
            using (IPLTransaction transaction = new PLTransaction(sessionFactory))
            {
                if (DeleteIfObsolete(transaction.Session, album))
                {
                    transaction.Commit();
                    return true;
                }
            }
            return false;
        }

        public bool DeleteIfObsolete(ISession session, IAlbumData album)
        {
            // A null album counts as not deleted. The album is reloaded by Id into this session so
            // that Delete gets an instance attached to it, whatever session the argument came
            // from; an Id with no stored row also returns false.
            if (null != album && !HasMediaWith(album, session))
            {
                AlbumData ad = session.Get<AlbumData>(album.Id);
                if (null != ad)
                {
                    session.Delete(ad);
                    return true;
                }
            }
            return false;

        }

        /// <summary>
        /// Deletes every album in the list that no media references, all in one transaction that is
        /// committed even when nothing was deleted, and returns the albums that were removed.
        /// </summary>
        public ICollection<IAlbumData> DeleteIfObsolete(ICollection<IAlbumData> albumList)
        {
            IList<IAlbumData> albumsDeleted = new List<IAlbumData>();
            using (IPLTransaction transaction = new PLTransaction(sessionFactory))
            {
                foreach (IAlbumData album in albumList)
                {
                    if (this.DeleteIfObsolete(transaction.Session, album))
                    {
                        albumsDeleted.Add(album);
                    }
                }
                transaction.Commit();
            }
            return albumsDeleted;
        }

        /// <summary>
        /// Derives AlbumId from Artist and Name only when it is null or empty, so an id set earlier
        /// is never overwritten.
        /// </summary>
        public void SetAlbumId(AlbumData album)
        {
            if (String.IsNullOrEmpty(album.AlbumId))
            {
                album.AlbumId = AlbumUtility.ComputeAlbumId(album.Artist, album.Name);
            }
        }

        /// <summary>
        /// Inserts a batch within the caller's transaction without committing. The session is
        /// flushed and cleared after the albums at index 0, 20, 40 and so on, and once more at the
        /// end; for 45 albums that means flushes after the 1st, 21st and 41st album plus a final
        /// one. Clearing evicts all entities, so albums saved earlier are no longer tracked by the
        /// session.
        /// </summary>
        public void Save(ICollection<IAlbumData> albums, IPLTransaction transaction)
        {
            if (albums.Count == 0) { return; } // avoid unnecessary commits

            int i = 0;
            // The foreach casts each element to AlbumData, so any other IAlbumData implementation
            // throws InvalidCastException.
            foreach (AlbumData album in albums)
            {
                this.Save(album, transaction);
                if ((i % 20) == 0)
                {
                    transaction.Session.Flush();
                    transaction.Session.Clear();
                }
                i++;
            }
            transaction.Session.Flush();
            transaction.Session.Clear();
        }

        /// <summary>
        /// Same checks as SaveOrUpdate, but Session.Save always treats the album as new and inserts
        /// it.
        /// </summary>
        internal void Save(IAlbumData album, IPLTransaction transaction)
        {
            AlbumData albumData = album as AlbumData;
            if (String.IsNullOrEmpty(albumData.Name))
            {
                throw new ArgumentException("Album Name cannot be null or empty!");
            }
            if (String.IsNullOrEmpty(albumData.Artist))
            {
                throw new ArgumentException("Album Aritst cannot be null or empty!");
            }
            this.SetAlbumId(albumData);

            transaction.Session.Save(albumData);
        }

        /// <summary>
        /// Given original AlbumData and its list of MediaData will try to determine
        /// AlbumArtist for this album.  AlbumArtist field is read by a couple of clients.
        /// Some files are tagged with AlbumArtist, while the rest requires processing.
        /// Here we check for presence of AlbumArtist for existing media, or infer it
        /// from the files in the album.
        /// </summary>
        /// <param name="albumList">All albums being imported in current session</param>
        /// <param name="mediaList">Media files being imported</param>
        /// <param name="tx">Transaction to use for update operations</param>
        /// <param name="checkDb">Check for existing albums in database or just within current batch</param>
        /// <returns>Collection of possibly new album items</returns>
        public ICollection<IAlbumData> FixMissingAlbumArtist(ICollection<IAlbumData> albumList, ICollection<MediaData> mediaList, IPLTransaction tx, bool checkDb)
        {
            using (TimeLogger fillin = new TimeLogger("Filling missing AlbumArtists for set of imported albums"))
            {
                // With no media there is nothing to group, so the input list is returned
                // unchanged.
                if (mediaList.Count == 0)
                {
                    return albumList;
                }

                // Keyed by AlbumId, this map collects the albums to return; entries of albumList
                // are never added directly, only albums reached through the media.
                IDictionary<string, IAlbumData> albumMap = new Dictionary<string, IAlbumData>(albumList.Count);
                
                IList<MediaData> mediaUpdated = new List<MediaData>();
                IDictionary<IAlbumData, List<MediaData>> albumMedia = new Dictionary<IAlbumData, List<MediaData>>();

                // group media by album
                foreach (MediaData md in mediaList)
                {
                    if (md.AlbumData != null)
                    {
                        bool missingArtist = AlbumUtility.IsUnknownValue(md.AlbumData.Artist);
                        // Only media on new albums (Id 0) or on albums with an unknown artist are
                        // considered; media on stored albums with a known artist are left alone.
                        if (md.AlbumData.Id == 0 || missingArtist)
                        {
                            // Albums with an unknown artist are grouped with their media for the
                            // repair pass below.
                            if (missingArtist)
                            {
                                if (!albumMedia.ContainsKey(md.AlbumData))
                                {
                                    albumMedia[md.AlbumData] = new List<MediaData>();
                                }
                                albumMedia[md.AlbumData].Add(md);
                            }
                            else if (!albumMap.ContainsKey(md.AlbumData.AlbumId))
                            {
                                // The first new album seen for an AlbumId is kept; later media
                                // whose new album has the same AlbumId are pointed at that first
                                // instance, so only one album per AlbumId ends up in the result.
                                albumMap[md.AlbumData.AlbumId] = md.AlbumData;
                            }
                            else
                            {
                                md.AlbumData = albumMap[md.AlbumData.AlbumId];
                            }
                        }
                    }
                }

                // deal with albums containing media with missing AlbumArtist meta data value
                foreach (KeyValuePair<IAlbumData, List<MediaData>> albumItem in albumMedia)
                {
                    bool isReplaced;
                    // albumMap is passed as the index, so albums created during the repair land in
                    // the result and are shared across groups; no cancellation callback is given.
                    FixMissingAlbumArtist(
                        albumItem.Key as AlbumData,
                        albumItem.Value,
                        albumMap,
                        mediaUpdated,
                        tx,
                        null,
                        out isReplaced,
                        checkDb);

                    // When at least one track kept the original AlbumId the original album stays;
                    // if it is new, it is added to the result under its AlbumId.
                    if (!isReplaced)
                    {
                        if (albumItem.Key.Id == 0)
                            albumMap[albumItem.Key.AlbumId] = albumItem.Key;
                    }
                }

                // The result is de-duplicated by AlbumId and can hold new corrected clones as well
                // as input albums.
                return albumMap.Values;
            }
        }

        /// <summary>
        /// Repairs albums with an unknown artist for media already in the library, in one
        /// transaction: group the affected media by album, pick album artists while checking the
        /// database for existing albums, insert newly created albums, update all the given media,
        /// then delete replaced albums that no longer have media. Null or empty input returns
        /// before any transaction is opened.
        /// </summary>
        public void UpdateAndFixAlbumArtist(ICollection<MediaData> mediaList)
        {
            if (mediaList == null || mediaList.Count == 0) return;

            using (TimeLogger fillin = new TimeLogger("Filling missing AlbumArtists for given media"))
            {
                AlbumDataAccess adao = new AlbumDataAccess(sessionFactory);
                MediaDataAccess mdao = new MediaDataAccess(sessionFactory);
                
                using (IPLTransaction tx = new PLTransaction(sessionFactory))
                {
                    // Starts empty, so after the repair it holds only albums created by
                    // FixMissingAlbumArtist, which is why they are inserted with Save rather than
                    // updated.
                    IDictionary<string, IAlbumData> albumMap = new Dictionary<string, IAlbumData>();
                    IDictionary<string, IAlbumData> obsoleteMap = new Dictionary<string, IAlbumData>();
                    ICollection<MediaData> mediaUpdated = new List<MediaData>();
                    IDictionary<IAlbumData, List<MediaData>> albumMedia = new Dictionary<IAlbumData, List<MediaData>>();

                    // group media by album
                    foreach (MediaData md in mediaList)
                    {
                        if (md.AlbumData != null && AlbumUtility.IsUnknownValue(md.AlbumData.Artist))
                        {
                            if (!albumMedia.ContainsKey(md.AlbumData))
                            {
                                albumMedia[md.AlbumData] = new List<MediaData>();
                            }
                            albumMedia[md.AlbumData].Add(md);
                        }
                    }

                    // deal with albums containing media with missing AlbumArtist meta data value
                    foreach (KeyValuePair<IAlbumData, List<MediaData>> albumItem in albumMedia)
                    {
                        bool isReplaced;
                        FixMissingAlbumArtist(
                            albumItem.Key as AlbumData,
                            albumItem.Value,
                            albumMap,
                            mediaUpdated,
                            tx,
                            null,
                            out isReplaced,
                            true);

                        // isReplaced means none of the album's tracks kept its original AlbumId,
                        // so the album becomes a candidate for deletion.
                        if (isReplaced)
                        {
                            obsoleteMap[albumItem.Key.AlbumId] = albumItem.Key;
                        }
                    }

                    adao.Save(albumMap.Values, tx);
                    // Every given media item is written, including those the repair did not touch.
                    mdao.Update<MediaData>(mediaList, tx);

                    // Deletion runs after the album saves and media updates so that the media
                    // check in DeleteIfObsolete comes after the tracks were moved to their
                    // corrected albums; a candidate that still has media is kept.
                    foreach(IAlbumData album in obsoleteMap.Values)
                    {
                        adao.DeleteIfObsolete(tx.Session, album);
                    }

                    tx.Commit();
                }
            }
        }

        /// <summary>
        /// One shared comparer, used to sort each album's tracks by Artist.
        /// </summary>
        static readonly MediaArtistComparer mediaArtistComparer = new MediaArtistComparer();

        /// <summary>
        /// Chooses an album artist for each track of one album and points the track at the matching
        /// album. A track without AlbumArtist looks at later tracks: another artist marks the album
        /// as Various Artists, otherwise its own artist is used. Example with tracks by A, A, B:
        /// the first track sees A then B, so both A|album and the album name map to Various
        /// Artists; the second reuses the A|album entry; B has no later track but the album name is
        /// marked, so all three get Various Artists. Returns false only when cancelled.
        /// </summary>
        private bool FixMissingAlbumArtist(
                        AlbumData albumData,
                        List<MediaData> albumMedia,
                        IDictionary<string, IAlbumData> indexedAlbums,
                        ICollection<MediaData> updatedMedia,
                        IPLTransaction tx,
                        IsCancelledDelegate isCancelled,
                        out bool isReplaced,
                        bool checkDb)
        {
            // Stays true unless some track ends up with the original AlbumId.
            isReplaced = true;
            albumMedia.Sort(mediaArtistComparer);
            // Decisions keyed either by lower-cased artist|album or by the lower-cased album name
            // alone; the album-name key means the album was found to have several artists.
            IDictionary<string, string> correction = new Dictionary<string, string>();

            for (int i = 0; albumMedia.Count > i; i++)
            {
                if (isCancelled != null && isCancelled())
                {
                    return false;
                }
                MediaData md = albumMedia[i];

                string albumArtist = md.Metadata.AlbumArtist;
                // Compilation tracks get Various Artists even when they carry their own
                // AlbumArtist.
                if (md.Metadata.Compilation)
                {
                    albumArtist = "Various Artists";
                }
                if (String.IsNullOrEmpty(albumArtist))
                {
                    String artist = md.Metadata.Artist;
                    if (String.IsNullOrEmpty(artist))
                    {
                        artist = "<unknown>";
                    }
                    String albumName = albumData.Name.ToLower();
                    String artistAlbum = artist.ToLower() + "|" + albumName;

                    if (correction.ContainsKey(artistAlbum))
                    {
                        albumArtist = correction[artistAlbum];
                    }
                    else
                    {
                        String fix = null;
                        int matches = 0;
                        // Scans only later tracks; two more tracks with the same artist end the
                        // scan with that artist, and the first track with a different artist ends
                        // it with Various Artists. The comparison ignores case, so Abc and ABC
                        // count as one artist.
                        for (int j = i + 1; j < albumMedia.Count; j++)
                        {
                            string albumTrackArtist = albumMedia[j].Metadata.Artist;
                            if (String.IsNullOrEmpty(albumTrackArtist))
                            {
                                albumTrackArtist = "<unknown>";
                            }
                            if (albumTrackArtist.Equals(artist, StringComparison.CurrentCultureIgnoreCase))
                            {
                                fix = artist;
                                if (++matches == 2)
                                {
                                    break;
                                }
                                correction[artistAlbum] = fix;
                                continue;
                            }
                            fix = "Various Artists";
                            correction[albumName] = fix;
                            correction[artistAlbum] = fix;
                            break;
                        }
                        // No later track to compare with (last or only track): use Various Artists
                        // if the album name was already marked as mixed, otherwise the track's own
                        // artist.
                        if (fix != null)
                        {
                            albumArtist = fix;
                        }
                        else if (correction.ContainsKey(albumName))
                        {
                            albumArtist = "Various Artists";
                        }
                        else
                        {
                            albumArtist = artist;
                        }
                    }
                }

                DateTime now = DateTimeUtility.NormalizeResolution(DateTime.Now);
                // The clone carries the chosen artist, a freshly computed AlbumId and new
                // timestamps; it is used only if no album with that AlbumId is found.
                AlbumData corrected = (albumData.Clone() as AlbumData);
                corrected.Artist = albumArtist;
                corrected.AlbumId = AlbumUtility.ComputeAlbumId(albumArtist, corrected.Name);
                corrected.CreatedDate = now;
                corrected.ModificationDate = now;

                bool updateMediaData = false;

                IAlbumData dbItem = null;
                // An unchanged AlbumId means the chosen artist keeps the track on its current
                // album.
                if (corrected.AlbumId == albumData.AlbumId)
                {
                    dbItem = albumData;
                    isReplaced = false;
                }
                else
                {
                    // Otherwise the target album is looked up first among albums already indexed
                    // in this run, then in the database when checkDb is set, using the caller's
                    // transaction session.
                    if (indexedAlbums.ContainsKey(corrected.AlbumId))
                    {
                        dbItem = indexedAlbums[corrected.AlbumId];
                    }
                    else if (checkDb)
                    {
                        dbItem = GetByAlbumId(corrected.AlbumId, tx.Session);
                    }
                    updateMediaData = true;
                }

                // No existing album was found, so the clone is registered in indexedAlbums and
                // later tracks and groups with the same AlbumId reuse it.
                if (dbItem == null)
                {
                    indexedAlbums[corrected.AlbumId] = corrected;
                    md.AlbumData = corrected;
                    updateMediaData = true;
                }
                else
                {
                    md.AlbumData = dbItem;
                }

                // The placeholder <unknown> is never written back into the track's AlbumArtist
                // metadata.
                if (!albumArtist.Equals("<unknown>", StringComparison.InvariantCultureIgnoreCase))
                {
                    md.Metadata.AlbumArtist = albumArtist;
                    updateMediaData = true;
                }

                // A changed track is stamped and added to updatedMedia; each track is visited once
                // per call, so it is added at most once.
                if (updateMediaData)
                {
                    md.MetadataModificationDate = now;
                    updatedMedia.Add(md);
                }
            }
            return true;
        }

    }
}
