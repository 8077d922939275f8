/*
 * Static helpers that run NHibernate reads and writes for the library's persisted types, each
 * opening its own session or transaction from an IPLSessionFactory unless the caller passes in a
 * transaction or session. Read helpers use short sessions with manual flushing and return lists
 * that are already loaded, so no session outlives the call. Write helpers either commit a
 * PLTransaction they create or leave committing to the caller that supplied one. GetAllWhere
 * bypasses the mapping with one raw joined SQL query and builds MediaData, PodcastEpisode,
 * ImportData and AlbumData objects by column position, using Cast, CastToBool, Deserialize and
 * ValuesAreNull. GetAllWithCleanup retries GetAll after deleting rows that point at missing
 * MediaData ids.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

using NHibernate;
using NHibernate.SqlCommand;
using NHibernate.Criterion;

using Solbenex.Components.Common;

namespace Solbenex.PersistentMediaLibrary
{
	static class PLHelper
	{
		/// <summary>
		/// Answers whether at least one T row has Deleted false; the query is capped at one result,
		/// so at most a single entity is loaded whatever the table size.
		/// </summary>
		public static bool AnyNotDeletedItems<T>(IPLSessionFactory sessionFactory)
			where T : IDeletableData
		{
			using (ISession session = sessionFactory.OpenSession())
			{
				// Manual flush mode means the session writes pending changes only when Flush is
				// called; this session only reads, so nothing needs flushing.
				session.FlushMode = FlushMode.Manual;
			
				var checkResults = session.CreateCriteria(typeof(T))
									.Add(Restrictions.Eq("Deleted", false))
									.SetFirstResult(0)
									.SetMaxResults(1)
									.List<T>();

				return (checkResults.Count > 0);
			}
		}

		/// <summary>
		/// Saves one item in a transaction of its own and commits it; if SaveOrUpdate throws,
		/// Commit is skipped and the using block only disposes the transaction.
		/// </summary>
		public static void SaveOrUpdate<T>(T item, IPLSessionFactory sessionFactory)
		{
			using (IPLTransaction transaction = new PLTransaction(sessionFactory))
			{
				transaction.Session.SaveOrUpdate(item);
				transaction.Commit();
			}
		}

		/// <summary>
		/// Queues every item on the caller's transaction session without committing, so several
		/// batches can share one transaction and the caller must call Commit; an empty collection
		/// does nothing.
		/// </summary>
		public static void SaveOrUpdate<T>(ICollection<T> itemList, IPLTransaction transaction)
		{
			var session = transaction.Session ;
			foreach (var item in itemList)
			{
				session.SaveOrUpdate(item);
			}
		}

		/// <summary>
		/// Wraps the overload above in a new transaction so the whole collection is committed
		/// together, and Commit is never reached if any item throws.
		/// </summary>
		public static void SaveOrUpdate<T>(ICollection<T> itemList, IPLSessionFactory sessionFactory)
		{
			using (IPLTransaction transaction = new PLTransaction(sessionFactory))
			{
				SaveOrUpdate(itemList, transaction);
				transaction.Commit();
			}
		}

		/// <summary>
		/// Deletes one item inside a transaction of its own and commits it.
		/// </summary>
		public static void Delete<T>(T item, IPLSessionFactory sessionFactory)
		{
			using (IPLTransaction transaction = new PLTransaction(sessionFactory))
			{
				transaction.Session.Delete(item);
				transaction.Commit();
			}
		}

		/// <summary>
		/// Returns one zero-based page of non-deleted T rows and, through totalCount, the number of
		/// non-deleted rows overall; both queries are sent as one multi-criteria batch. For page 2
		/// and pageSize 20 the first result is 40, so rows 40 to 59 come back.
		/// </summary>
		public static IList<T> GetPagedData<T>(int page, int pageSize, out long totalCount, IPLSessionFactory sessionFactory)
		{
			IList results;
			IList countList;
			IList<T> list;
			using (ISession session = sessionFactory.OpenSession())
			{
				session.FlushMode = FlushMode.Manual;

				// The IDistinctResultTransformer would be a better but it is slower than the IList wrapper.
				// See http://stackoverflow.com/questions/712362/given-n-executequery-in-an-imultiquery-how-do-i-get-the-nth-object
				results = session.CreateMultiCriteria()
							.Add(session.CreateCriteria(typeof(T))
								.Add(Restrictions.Eq("Deleted", false))
								.SetFirstResult(page * pageSize)
								.SetMaxResults(pageSize)
								.SetFetchSize(pageSize))
							.Add(session.CreateCriteria(typeof(T))
								.Add(Restrictions.Eq("Deleted", false))
								.SetProjection(Projections.RowCountInt64()))
							.List();
				// The second criteria applies the same Deleted filter, so totalCount counts the
				// same rows the pages are drawn from.
				countList = (IList)results[1];
				// The RowCountInt64 projection yields a single boxed Int64, so the unbox to long
				// matches its type.
				totalCount = (long)countList[0];
				// results[0] holds the page's entities as an untyped IList, wrapped here to
				// satisfy the IList<T> return type.
				list = new IListWrapper<T>((IList)results[0]);
			}
			return list;
		}

		/// <summary>
		/// Loads every T row, including rows marked Deleted, since no filter is added.
		/// </summary>
		public static IList<T> GetAll<T>(IPLSessionFactory sessionFactory)
		{
			using (ISession session = sessionFactory.OpenSession())
			{
				session.FlushMode = FlushMode.Manual;
				var list = session.CreateCriteria(typeof(T)).List<T>();

				return list;
			}
		}

		/// <summary>
		/// Keeps calling GetAll until it succeeds; each ObjectNotFoundException names a MediaData
		/// id that rows in table refer to, and those rows are deleted before the next try. If the
		/// cleanup finds no such row, the loop stops and null is returned instead of a list, so
		/// callers must handle null.
		/// </summary>
		public static IList<T> GetAllWithCleanup<T>(IPLSessionFactory sessionFactory, string table)
		{
			bool cleanup = true;
			IList<T> list;
			while (cleanup)
			{
				try
				{
					list = GetAll<T>(sessionFactory);
				}
				catch (NHibernate.ObjectNotFoundException e)
				{
					// Identifier is unboxed straight to int, so it must hold an int; a false
					// result ends the loop at the next check.
					cleanup = CleanupCollection(sessionFactory, (int)e.Identifier, table);
					continue;
				}
				return list;
			}

			return null;
		}

		/// <summary>
		/// Logs the id, then in a new transaction deletes the rows of table whose MediaDataId
		/// equals it and commits. When no such row exists it returns false without deleting or
		/// committing, which tells GetAllWithCleanup that retrying would fail the same way.
		/// </summary>
		private static bool CleanupCollection(IPLSessionFactory sessionFactory, int identifier, string table)
		{
			ErrorLog.Default.WriteMessage(string.Format("Yikes, cleaning up {0} with unknown MediaData id: {1}", table, identifier));
			using (IPLTransaction transaction = new PLTransaction(sessionFactory))
			{
				if (!ItemExists(transaction.Session, identifier, table))
				{
					return false;
				}

				using (IDbCommand command = transaction.Session.Connection.CreateCommand())
				{
					// MediaData may be on its own in cases where we migrate inadvertently.
					command.CommandText = string.Format("DELETE FROM {0} WHERE MediaDataId={1}", table, identifier);
					command.ExecuteNonQuery();
				}

				transaction.Commit();
			}

			return true;
		}

		/// <summary>
		/// Returns true as soon as table has any row whose MediaDataId equals identifier; the rest
		/// of the result set is read through before the reader is disposed.
		/// </summary>
		private static bool ItemExists(ISession session, int identifier, string table)
		{
			using (IDbCommand command = session.Connection.CreateCommand())
			{
				command.CommandText = string.Format("SELECT * FROM {0} WHERE MediaDataId={1}", table, identifier);
				using (IDataReader reader = command.ExecuteReader())
    			{
					if (reader.Read())
					{
						// We should never end up with more than one result, 
						// but we may as well be safe.
						while (reader.Read())
						{
						}
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Runs the same existence check against AlbumData by AlbumName, but passes the name as a
		/// parameter and sends a null name as DBNull.
		/// </summary>
		private static bool AlbumExists(ISession session, string name)
		{
			using (IDbCommand command = session.Connection.CreateCommand())
			{
				command.CommandText = string.Format("SELECT * FROM {0} WHERE AlbumName=@name", "AlbumData");
				IDbDataParameter nameParameter = command.CreateParameter();
				nameParameter.ParameterName = "@name";
				nameParameter.Value = (object)name ?? DBNull.Value;
				command.Parameters.Add(nameParameter);
				using (IDataReader reader = command.ExecuteReader())
				{
					if (reader.Read())
					{
						// We should never end up with more than one result, 
						// but we may as well be safe.
						while (reader.Read())
						{
						}
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Loads MediaData rows matching a raw SQL where clause with one left-joined query and
		/// builds the object graph by hand. The where text is appended after WHERE unchanged, so it
		/// must use the table names from the FROM clause. Rows sharing an AlbumDataId get the same
		/// AlbumData instance within one call. Each object is added with as, so a row whose object
		/// is not a T is added as null, e.g. a plain MediaData when T is PodcastEpisode.
		/// </summary>
		public static IList<T> GetAllWhere<T>(IPLSessionFactory sessionFactory, string where) where T : MediaData
		{
			List<T> dataList = new List<T>();
			using (ISession session = sessionFactory.OpenSession())
			{
				using (IDbCommand command = session.Connection.CreateCommand())
				{
					// This is the most effecient way I have been able to find to join multiple tables. We don't use
					// multiple HQL queries (6 total) like we used to because it can turn into 1+n queries, and the
					// paged query code that we use for non-detailed results doesn't work on joined query results.
					//
					// If this turns out to be a problem, we can run
					// multiple queries here, and join the results ourselves.
					command.CommandText = string.Format(@"SELECT 
					case when PodcastEpisode.MediaDataId is not null then 1 when MediaData.MediaDataId is not null then 0 end as IsPodcastEpisode,
					case when ImportData.MediaDataId is not null then 1 when MediaData.MediaDataId is not null then 0 end as HasImportData,
					case when AlbumData.AlbumDataId is not null then 1 when MediaData.MediaDataId is not null then 0 end as HasAlbumData, 

					MediaData.MediaDataId,MediaData.Uri,MediaData.ApplicationId,MediaData.Type,
					MediaData.Protected,MediaData.Size,MediaData.ModificationDate,MediaData.MetadataModificationDate,MediaData.AddedDate,MediaData.Deleted,MediaData.PlayCount,
					MediaData.SkipCount,MediaData.Rating,MediaData.LastPlayPosition,MediaData.LastPlayDate,MediaData.AllowAutoDelete,MediaData.ThumbnailFailed,

					MediaData.HasMetadata,MediaData.FileFormat,MediaData.HasAudio,MediaData.Duration,MediaData.AverageBitrate,MediaData.Title,
					MediaData.Artist,MediaData.Album,MediaData.Genre,MediaData.AlbumArtist,MediaData.Width,MediaData.Height,MediaData.PixelAspectRatio,
					MediaData.ImageEncoding,MediaData.DisplayAspectRatio,MediaData.VideoEncoding,MediaData.VideoDuration,MediaData.VideoAverageBitrate,
					MediaData.FrameRate,MediaData.Profile,MediaData.Level,MediaData.AudioEncoding,MediaData.AudioDuration,MediaData.Bitrate,
					MediaData.SampleRate,MediaData.SampleSize,MediaData.Channels,MediaData.TrackNumber,MediaData.AlbumTrackCount,MediaData.Composer,
					MediaData.DiscNumber,MediaData.DiscCount,MediaData.Year,MediaData.BPM,MediaData.Compilation,MediaData.Gapless,

					PodcastEpisode.Title, PodcastEpisode.Synopsis, PodcastEpisode.Duration, PodcastEpisode.PublicationDate,
					PodcastEpisode.ThumbnailUri, PodcastEpisode.Author, PodcastEpisode.ContentType, PodcastEpisode.SourceUri,
					ImportData.ImportType, ImportData.ImportKind, ImportData.Uri, ImportData.DownloadPercent,
					ImportData.DownloadFolder, ImportData.Filename, ImportData.Type,
					AlbumData.AlbumDataId, AlbumData.AlbumId, AlbumData.Name, AlbumData.Artist, AlbumData.TrackCount, AlbumData.ArtworkUrl,
					AlbumData.IsArtworkEncrypted, AlbumData.ModificationDate, AlbumData.CreatedDate 

					FROM MediaData 
					left outer join PodcastEpisode on MediaData.MediaDataId=podcastEpisode.MediaDataId 
					left outer join ImportData importData on MediaData.MediaDataId=importData.MediaDataId 
					left outer join AlbumData on MediaData.AlbumData=albumData.AlbumDataId 
					WHERE {0}", where);
					// The SELECT fixes the column order: three 0/1 flags at indexes 0 to 2, 17
					// MediaData columns at 3 to 19, 36 metadata columns at 20 to 55, 8
					// PodcastEpisode columns at 56 to 63, 7 ImportData columns at 64 to 70 and 9
					// AlbumData columns at 71 to 79. Every read below advances readerIndex by one,
					// so adding, removing or moving a column means changing the matching reads and
					// skip counts.
					using (IDataReader reader = command.ExecuteReader())
					{
						// Caches AlbumData objects by id for this reader only, so an album shared
						// by many rows is built once.
						IDictionary<int, IAlbumData> albumDictionary = new Dictionary<int, IAlbumData>();
						while (reader.Read())
						{
							MediaData mediaData = null;
							try
							{
								int readerIndex = 0;

								// Each CASE flag is 1 when its left join found a row and 0
								// otherwise; CastToBool turns these into true or false.
								bool isPodcastEpisode = CastToBool(reader[readerIndex++]);
								bool hasImportData = CastToBool(reader[readerIndex++]);
								bool hasAlbumData = CastToBool(reader[readerIndex++]);

								// A PodcastEpisode is created up front so the episode columns can
								// be copied into it later through a cast.
								mediaData = (isPodcastEpisode ? new PodcastEpisode() : new MediaData());
								// Integer columns are unboxed as long and then narrowed, so the
								// provider must return them as Int64; a boxed Int32 would throw
								// InvalidCastException.
								mediaData.Id = (int)Cast<long>(reader[readerIndex++]);
								mediaData.Uri = Cast<string>(reader[readerIndex++]);
								mediaData.ApplicationId = Cast<string>(reader[readerIndex++]);
								mediaData.Type = (MediaType)(int)Cast<long>(reader[readerIndex++]);
								mediaData.Protected = CastToBool(reader[readerIndex++]);
								mediaData.Size = Cast<long>(reader[readerIndex++]);
								mediaData.ModificationDate = Cast<DateTime>(reader[readerIndex++]);
								mediaData.MetadataModificationDate = Cast<DateTime>(reader[readerIndex++]);
								mediaData.AddedDate = Cast<DateTime>(reader[readerIndex++]);
								mediaData.Deleted = CastToBool(reader[readerIndex++]);
								mediaData.PlayCount = (int)Cast<long>(reader[readerIndex++]);
								mediaData.SkipCount = (int)Cast<long>(reader[readerIndex++]);
								mediaData.Rating = (int)Cast<long>(reader[readerIndex++]);
								mediaData.LastPlayPosition = (int)Cast<long>(reader[readerIndex++]);
								mediaData.LastPlayDate = Cast<DateTime>(reader[readerIndex++]);
								mediaData.AllowAutoDelete = CastToBool(reader[readerIndex++]);
								mediaData.ThumbnailFailed = CastToBool(reader[readerIndex++]);

								// Columns 20 to 55 are checked; if every one is DBNull, Metadata
								// is left unset and readerIndex jumps past them, which keeps the
								// later groups aligned.
								if (ValuesAreNull(reader, readerIndex, readerIndex + 36))
								{
									// Assume complete set of null values; this record has no metadata.
									readerIndex = readerIndex + 36;
								}
								else
								{
									PLMetadata metadata = new PLMetadata();
									metadata.HasMetadata = CastToBool(reader[readerIndex++]);
									metadata.FileFormat = (FileFormat)(int)Cast<long>(reader[readerIndex++]);
									metadata.HasAudio = CastToBool(reader[readerIndex++]);

									// Time and FrameRate values are stored as binary-serialized
									// blobs; a null column leaves the default value.
									metadata.Duration = Deserialize<Time>(reader[readerIndex++]);
									metadata.AverageBitrate = (int)Cast<long>(reader[readerIndex++]);
									metadata.Title = Cast<String>(reader[readerIndex++]);
									metadata.Artist = Cast<String>(reader[readerIndex++]);
									metadata.Album = Cast<String>(reader[readerIndex++]);
									metadata.Genre = Cast<String>(reader[readerIndex++]);
									metadata.AlbumArtist = Cast<String>(reader[readerIndex++]);

									metadata.Width = (int)Cast<long>(reader[readerIndex++]);
									metadata.Height = (int)Cast<long>(reader[readerIndex++]);
									// Aspect ratios arrive as Decimal and are converted to the
									// float property, keeping any fractional part, so 1.5 is
									// stored as 1.5.
									metadata.PixelAspectRatio = (float)Cast<Decimal>(reader[readerIndex++]);
									metadata.ImageEncoding = (ImageEncoding)(int)Cast<long>(reader[readerIndex++]);
									metadata.DisplayAspectRatio = (float)Cast<Decimal>(reader[readerIndex++]);

									metadata.VideoEncoding = (VideoEncoding)(int)Cast<long>(reader[readerIndex++]);
									metadata.VideoDuration = (Time)Deserialize<Time>(reader[readerIndex++]);
									metadata.VideoAverageBitrate = (int)Cast<long>(reader[readerIndex++]);
									metadata.FrameRate = Deserialize<FrameRate>(reader[readerIndex++]);
									metadata.Profile = (int)Cast<long>(reader[readerIndex++]);
									metadata.Level = (int)Cast<long>(reader[readerIndex++]);

									metadata.AudioEncoding = (AudioEncoding)(int)Cast<long>(reader[readerIndex++]);
									metadata.AudioDuration = Deserialize<Time>(reader[readerIndex++]);
									metadata.Bitrate = (int)Cast<long>(reader[readerIndex++]);
									metadata.SampleRate = (int)Cast<long>(reader[readerIndex++]);
									metadata.SampleSize = (int)Cast<long>(reader[readerIndex++]);
									metadata.Channels = (Channels)(int)Cast<long>(reader[readerIndex++]);
									metadata.TrackNumber = (int)Cast<long>(reader[readerIndex++]);
									metadata.AlbumTrackCount = (int)Cast<long>(reader[readerIndex++]);
									metadata.Composer = Cast<String>(reader[readerIndex++]);
									metadata.DiscNumber = (int)Cast<long>(reader[readerIndex++]);
									metadata.DiscCount = (int)Cast<long>(reader[readerIndex++]);
									metadata.Year = (int)Cast<long>(reader[readerIndex++]);
									metadata.BPM = (int)Cast<long>(reader[readerIndex++]);
									metadata.Compilation = CastToBool(reader[readerIndex++]);
									metadata.Gapless = CastToBool(reader[readerIndex++]);
									mediaData.Metadata = metadata;
								}

								if (isPodcastEpisode)
								{
									PodcastEpisode episode = (PodcastEpisode)mediaData;
									episode.Title = Cast<string>(reader[readerIndex++]);
									episode.Synopsis = Cast<string>(reader[readerIndex++]);
									episode.Duration = (int)Cast<long>(reader[readerIndex++]);
									episode.PublicationDate = Cast<DateTime>(reader[readerIndex++]);
									episode.ThumbnailUri = Cast<string>(reader[readerIndex++]);
									episode.Author = Cast<string>(reader[readerIndex++]);
									episode.ContentType = Cast<string>(reader[readerIndex++]);
									episode.SourceUri = Cast<string>(reader[readerIndex++]);
								}
								else
								{
									// Rows that are not episodes still carry 8 null PodcastEpisode
									// columns, skipped here so ImportData is read from index 64.
									readerIndex = readerIndex + 8;
								}

								if (hasImportData)
								{
									ImportData importData = new ImportData();
									// ImportData reuses the MediaData id and is linked in both
									// directions.
									importData.Id = mediaData.Id;
									importData.ImportType = (ImportType)(int)Cast<long>(reader[readerIndex++]);
									importData.ImportKind = (ImportKind)(int)Cast<long>(reader[readerIndex++]);
									importData.Uri = Cast<string>(reader[readerIndex++]);
									importData.DownloadPercent = (int)Cast<long>(reader[readerIndex++]);
									importData.DownloadFolder = Cast<string>(reader[readerIndex++]);
									importData.Filename = Cast<string>(reader[readerIndex++]);
									importData.Type = (MediaType)(int)Cast<long>(reader[readerIndex++]);
									importData.MediaData = mediaData;
									mediaData.ImportData = importData;
								}
								else
								{
									// Skips the 7 ImportData columns so the album columns start at
									// index 71.
									readerIndex = readerIndex + 7;
								}
								

								if (hasAlbumData)
								{
									int albumDataId = (int)Cast<long>(reader[readerIndex++]);
									// For a cached album only the id column is read; the remaining
									// album columns come last in the row, so leaving them unread
									// shifts nothing.
									if (albumDictionary.ContainsKey(albumDataId))
									{
										mediaData.AlbumData = albumDictionary[albumDataId];
									}
									else
									{
										AlbumData albumData = new AlbumData();
										albumData.Id = albumDataId;
										albumData.AlbumId = Cast<String>(reader[readerIndex++]);
										albumData.Name = Cast<String>(reader[readerIndex++]);
										albumData.Artist = Cast<String>(reader[readerIndex++]);
										albumData.TrackCount = (int)Cast<long>(reader[readerIndex++]);
										albumData.ArtworkUrl = Cast<String>(reader[readerIndex++]);
										albumData.IsArtworkEncrypted = CastToBool(reader[readerIndex++]);
										albumData.ModificationDate = Cast<DateTime>(reader[readerIndex++]);
										albumData.CreatedDate = Cast<DateTime>(reader[readerIndex++]);
										mediaData.AlbumData = albumData;
										albumDictionary.Add(albumDataId, albumData);
									}
								}
								dataList.Add(mediaData as T);
							}
							catch (Exception e)
							{
								// Any failure while parsing a row is logged and rethrown as
								// MediaRecordParsingException, which ends the whole load. The id
								// and Uri are added once the object exists, though Id may still be
								// 0 if its column had not been read yet.
								string errorString = "Parsing record from bulk query";
								if (mediaData != null)
									errorString = string.Format("{0} id {1}: {2}", errorString, mediaData.Id, mediaData.Uri);
								ErrorLog.Default.WriteError(e, errorString);
								throw new MediaRecordParsingException(errorString, e);
							}
						}
					}
				}
			}
			return dataList;
		}

		/// <summary>
		/// Returns default(T) for DBNull; otherwise it casts the value to T, and for value types T
		/// must match the boxed type exactly, so a boxed long works with T long but throws with T
		/// int.
		/// </summary>
		internal static T Cast<T>(object value)
		{
			return (T)(value.Equals(DBNull.Value) ? default(T) : value);
		}
				
		/// <summary>
		/// Treats DBNull as false and converts anything else with Convert.ToBoolean, so integer 1
		/// gives true and 0 gives false.
		/// </summary>
		internal static bool CastToBool(object value)
		{
			return Convert.ToBoolean(value.Equals(DBNull.Value) ? false : value);
				
		}

		
		/// <summary>
		/// Returns default(T) for null or DBNull; otherwise the value must be a byte array holding
		/// a BinaryFormatter stream of a T.
		/// </summary>
		private static T Deserialize<T>(object value)
		{
			T data = default(T);
			if (value != null && !value.Equals(DBNull.Value))
			{
				BinaryFormatter bf = new BinaryFormatter();
				MemoryStream ms = new MemoryStream((byte[])value);
				data = (T)bf.Deserialize(ms);
			}
			return data;
		}
		
		
		/// <summary>
		/// Checks indexes startIndex up to endIndex - 1; called with 20 and 56, it tests the 36
		/// metadata columns. An empty range returns true.
		/// </summary>
		private static bool ValuesAreNull(IDataRecord reader, int startIndex, int endIndex)
		{
			for (int i = startIndex; i < endIndex; i++)
			{
				if (!reader[i].Equals(DBNull.Value))
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Loads one T by primary key through session.Get, which returns null when no row matches.
		/// </summary>
		public static T GetById<T, TI>(TI id, IPLSessionFactory sessionFactory)
		{
			using (ISession session = sessionFactory.OpenSession())
			{
				session.FlushMode = FlushMode.Manual;
				return session.Get<T>(id);
			}
		}

		/// <summary>
		/// The three GetByUniqeKey overloads differ only in where the session comes from: this one
		/// opens and closes its own, and the others reuse the caller's.
		/// </summary>
		public static T GetByUniqeKey<T>(string key, object value, IPLSessionFactory sessionFactory)
			where T : class 
		{
			using (ISession session = sessionFactory.OpenSession())
			{
				session.FlushMode = FlushMode.Manual;
				return GetByUniqeKey<T>(key, value, session);
			}
		}

		public static T GetByUniqeKey<T>(string key, object value, IPLTransaction transaction)
			where T : class 
		{
			return GetByUniqeKey<T>(key, value, transaction.Session);
		}

		public static T GetByUniqeKey<T>(string key, object value, ISession session)
			where T : class 
		{
			// UniqueResult returns null when nothing matches and throws when more than one row
			// matches.
			return session.CreateCriteria<T>().Add(Restrictions.Eq(key, value)).UniqueResult<T>();
		}

		/// <summary>
		/// Returns every T whose mapped property named by columnName equals match, in a short-lived
		/// session; the two overloads below reuse a caller's transaction or session.
		/// </summary>
		public static IList<T> GetByColumn<T>(object match, string columnName, IPLSessionFactory sessionFactory)
		{
			using (ISession session = sessionFactory.OpenSession())
			{
				session.FlushMode = FlushMode.Manual;
				return GetByColumn<T>(match, columnName, session);
			}
		}

		public static IList<T> GetByColumn<T>(object match, string columnName, IPLTransaction transaction)
		{
			return GetByColumn<T>(match, columnName, transaction.Session);
		}

		public static IList<T> GetByColumn<T>(object match, string columnName, ISession session)
		{
			return session.CreateCriteria(typeof(T 	)).Add(Restrictions.Eq(columnName, match)).List<T>();
		}

		/// <summary>
		/// Searches linearly by Id and returns the index of the first match, or -1 when nothing
		/// matches or the list is empty.
		/// </summary>
		public static int FindMatchingId<T>(T itemToFind, IList<T> itemList)
			where T: IBaseData
		{
			for (int i = 0; i < itemList.Count; i++ )
			{
				if (itemList[i].Id == itemToFind.Id)
					return i;
			}
			return -1;
		}

		// Returns null if the specified media data is not in the playlist.
		public static NHibernate.Event.PostUpdateEvent RemoveMediaFromPlaylist<T>(T mediaToDelete, PlaylistData playlistData, IPLTransaction transaction)
			where T: MediaData
		{
			// Only the first entry with the same Id is removed, so an item listed twice in the
			// playlist stays in it once.
			int playlistIndex = PLHelper.FindMatchingId<MediaData>(mediaToDelete, playlistData.MediaDataList);
			if (playlistIndex < 0)
				return null;

			playlistData.MediaDataList.RemoveAt(playlistIndex);
			// The playlist is queued on the caller's transaction, and committing is left to the
			// caller.
			transaction.Session.SaveOrUpdate(playlistData);
			// The returned event carries only the playlist and its Id; state, old state, persister
			// and source are null.
			return new NHibernate.Event.PostUpdateEvent(playlistData, playlistData.Id, null, null, null, null);
		}
	}
}
