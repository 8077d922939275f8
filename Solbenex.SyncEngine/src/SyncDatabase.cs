/*
 * Keeps a SQLite database, accessed through NHibernate, of records that pair media and playlist
 * ids on a left-hand side with ids on a right-hand side, and answers lookups from in-memory
 * dictionaries instead of the database. The constructor builds the session factory, upgrades the
 * stored schema and data to the current version, loads every record into the dictionaries, and
 * only then subscribes its own cache handlers. After that, every insert, update and delete written
 * through a session from this factory raises an NHibernate post-event, which the nested Listener
 * turns into C# events, and those keep the dictionaries in step. Writes go through Transact and
 * reads through Query, each opening its own session.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using Solbenex.Components.Common;
using Solbenex.Repository;
using NHibernate;
using NHibernate.Cfg;
using NHibernate.Criterion;
using NHibernate.Event;
using NHibernate.Tool.hbm2ddl;

namespace Solbenex.SyncEngine
{
	/// <summary>
	/// A sync database stores your record of previous synchs.  It
	/// is a SQLite-backed implementation.  This database maps between media records on your phone
	/// and records of your music database.
	/// </summary>
	internal class SyncDatabase : IDisposable
	{
		/// <summary>
		/// Built once in the constructor and shared by Query, Transact and the property helpers;
		/// each of them opens a short-lived session from it.
		/// </summary>
		private readonly ISessionFactory sessionFactory;
		private readonly Listener listener;
		/// <summary>
		/// Set by the first Dispose call so that the session factory is disposed at most once.
		/// </summary>
		private bool disposed;

		public delegate void PostInsertEventHandler<T>(T entity);
		public delegate void PostUpdateEventHandler<T>(T entity);
		public delegate void PostDeleteEventHandler<T>(T entity);
		public delegate void LogicalUnitOfWorkHandler(ISession session);
		public delegate T LogicalUnitOfWorkHandler<T>(ISession session);

		/// <summary>
		/// Each event starts with an empty delegate, so Listener can raise it without a null check,
		/// even during the schema upgrade before the cache handlers are attached.
		/// </summary>
		public event PostInsertEventHandler<MediaSyncRecord> PostInsertMediaEvent = delegate { };
		public event PostUpdateEventHandler<MediaSyncRecord> PostUpdateMediaEvent = delegate { };
		public event PostDeleteEventHandler<MediaSyncRecord> PostDeleteMediaEvent = delegate { };
		public event PostInsertEventHandler<PlaylistSyncRecord> PostInsertPlaylistEvent = delegate { };
		public event PostUpdateEventHandler<PlaylistSyncRecord> PostUpdatePlaylistEvent = delegate { };
		public event PostDeleteEventHandler<PlaylistSyncRecord> PostDeletePlaylistEvent = delegate { };

		/// <summary>
		/// Six caches, each keyed by one side's id. A playlist record goes into either the playlist
		/// pair or the podcast pair, chosen by its MediaCollectionType; a duplicate key overwrites,
		/// so the last record inserted wins.
		/// </summary>
		private readonly Dictionary<string, MediaSyncRecord> lhsMediaIdIndex = new Dictionary<string, MediaSyncRecord>();
		private readonly Dictionary<string, MediaSyncRecord> rhsMediaIdIndex = new Dictionary<string, MediaSyncRecord>();
		private readonly Dictionary<string, PlaylistSyncRecord> lhsPlaylistIdIndex = new Dictionary<string, PlaylistSyncRecord>();
		private readonly Dictionary<string, PlaylistSyncRecord> rhsPlaylistIdIndex = new Dictionary<string, PlaylistSyncRecord>();
		private readonly Dictionary<string, PlaylistSyncRecord> lhsPodcastIdIndex = new Dictionary<string, PlaylistSyncRecord>();
		private readonly Dictionary<string, PlaylistSyncRecord> rhsPodcastIdIndex = new Dictionary<string, PlaylistSyncRecord>();

		public SyncDatabase(string filePath, IMediaRepository rhsRepository)
		{
			var configuration = new Configuration();
			// The connection settings must be in place before BuildSessionFactory, and the
			// mappings are read from the assembly that holds MediaSyncRecord.
			configuration.Properties = GetConfigurationProperties(filePath);
			configuration.AddAssembly(typeof(MediaSyncRecord).Assembly);
			listener = new Listener(this);
			// Registering one Listener for all three post-events routes every write through the
			// cache handlers further down.
			configuration.SetListener(NHibernate.Event.ListenerType.PostInsert, listener);
			configuration.SetListener(NHibernate.Event.ListenerType.PostUpdate, listener);
			configuration.SetListener(NHibernate.Event.ListenerType.PostDelete, listener);
			sessionFactory = configuration.BuildSessionFactory();

			// Runs before the cache load, so the caches are filled from data already in the
			// current format.
			UpgradeSchemaIfNecessary(configuration, rhsRepository);

			// Fills the caches from a read-only session. No handlers are attached yet, but the
			// load only reads, so no post-events fire.
			Query(delegate(ISession session)
			  {
					foreach (MediaSyncRecord record in GetAllRecords<MediaSyncRecord>(session))
						CacheInsert(record);

					foreach (PlaylistSyncRecord record in GetAllRecords<PlaylistSyncRecord>(session))
						CacheInsert(record);
			  });

			// Subscribed last; writes made during the upgrade therefore leave the caches alone,
			// and the caches are built from the upgraded rows instead.
			PostInsertMediaEvent += OnPostInsertMediaEvent;
			PostUpdateMediaEvent += OnPostUpdateMediaEvent;
			PostDeleteMediaEvent += OnPostDeleteMediaEvent;
			PostInsertPlaylistEvent += OnPostInsertPlaylistEvent;
			PostUpdatePlaylistEvent += OnPostUpdatePlaylistEvent;
			PostDeletePlaylistEvent += OnPostDeletePlaylistEvent;
		}

		public IList<MediaSyncRecord> GetMediaSyncRecords()
		{
			// Returns a fresh list, so the caller may change it without touching the cache. It is
			// built from the lhs index, so two records sharing an lhs id show up once.
			return new List<MediaSyncRecord>(lhsMediaIdIndex.Values);
		}

		public IList<PlaylistSyncRecord> GetPlaylistRecords()
		{
			return new List<PlaylistSyncRecord>(lhsPlaylistIdIndex.Values);
		}

		public IList<PlaylistSyncRecord> GetPodcastRecords()
		{
			return new List<PlaylistSyncRecord>(lhsPodcastIdIndex.Values);
		}

		private static IList<T> GetAllRecords<T>(ISession session) where T: class
		{
			return session.CreateCriteria<T>().List<T>();
		}

		public IList<MediaSyncRecord> GetMediaRecordsOfSet(SyncAlgorithm syncSet)
		{
			// Reads the cache, not the database: the predicate picks records whose SyncSet equals
			// syncSet from the lhs index values.
			return lhsMediaIdIndex.Values.Filter(record => record.SyncSet == syncSet);
		}

		public IList<PlaylistSyncRecord> GetPlaylistRecordsOfSet(SyncAlgorithm syncSet)
		{
			return lhsPlaylistIdIndex.Values.Filter(record => record.SyncSet == syncSet);
		}

		public MediaSyncRecord GetByLhsMediaId(string mediaId)
		{
			MediaSyncRecord result;
			lhsMediaIdIndex.TryGetValue(mediaId, out result);	// works if not found
			return result;
		}

		public MediaSyncRecord GetByRhsMediaId(string mediaId)
		{
			MediaSyncRecord result;
			// Like the other lookups, returns null when the id is not cached; a null id makes the
			// dictionary throw ArgumentNullException.
			rhsMediaIdIndex.TryGetValue(mediaId, out result);
			return result;
		}

		public PlaylistSyncRecord GetByLhsPlaylistId(string playlistId)
		{
			PlaylistSyncRecord result;
			lhsPlaylistIdIndex.TryGetValue(playlistId, out result);
			return result;
		}

		public PlaylistSyncRecord GetByRhsPlaylistId(string playlistId)
		{
			PlaylistSyncRecord result;
			rhsPlaylistIdIndex.TryGetValue(playlistId, out result);
			return result;
		}

		public PlaylistSyncRecord GetByLhsPodcastId(string playlistId)
		{
			PlaylistSyncRecord result;
			lhsPodcastIdIndex.TryGetValue(playlistId, out result);
			return result;
		}

		public PlaylistSyncRecord GetByRhsPodcastId(string playlistId)
		{
			PlaylistSyncRecord result;
			rhsPodcastIdIndex.TryGetValue(playlistId, out result);
			return result;
		}

		// needs to be called within a session context
		public T GetByRecordId<T>(ISession session, int recordId) where T : class
		{
			// Unlike the cached lookups, this hits the database through the caller's session and
			// matches on the mapped Id property; UniqueResult returns null when no row matches.
			return session.CreateCriteria<T>()
				.Add(Restrictions.Eq("Id", recordId))
				.UniqueResult<T>();
		}

		/// <summary>
		/// Performs a read-only unit of work on the database.  The unit of work
		/// must not modify the database.
		/// </summary>
		public void Query(LogicalUnitOfWorkHandler luw)
		{
			// The session is disposed as soon as luw returns, so entities it loaded are detached
			// afterwards.
			using (ISession session = sessionFactory.OpenSession())
			{
				luw(session);
			}
		}

		/// <summary>
		/// Performs a transaction on the database.  The transaction may
		/// modify the database and will be comitted at the end.
		/// </summary>
		public void Transact(LogicalUnitOfWorkHandler luw)
		{
			using (ISession session = sessionFactory.OpenSession())
			{
				// If luw throws, Commit is never reached and nothing is committed. The post-events
				// that update the caches fire when NHibernate writes the changes, normally during
				// Commit.
				NHibernate.ITransaction transaction = session.BeginTransaction();
				luw(session);
				transaction.Commit();
			}
		}

		#region "Properties"

		private int GetIntProperty(string key, int defaultValue)
		{
			string value = GetProperty(key, null);
			if (value == null) return defaultValue;
			// A stored value that is not an integer makes int.Parse throw.
			return int.Parse(value);
		}

		private void SetIntProperty(ISession session, string key, int value)
		{
			SetProperty(session, key, value.ToString());
		}

		private string GetProperty(string key, string defaultValue)
		{
			PropertyRecord record = GetPropertyRecord(key);
			if (record == null) return defaultValue;
			return record.Value;
		}

		private PropertyRecord GetPropertyRecord(string key)
		{
			// Opens its own session, separate from any transaction in progress, so it only sees
			// committed rows.
			using (ISession session = sessionFactory.OpenSession())
			{
				return session.CreateCriteria<PropertyRecord>().Add(Restrictions.Eq("Key", key)).UniqueResult<PropertyRecord>();
			}
		}

		private void SetProperty(ISession session, string key, string value)
		{
			// An existing row is read in another session and then handed to the caller's session,
			// so SaveOrUpdate updates that row instead of adding a second one with the same key.
			PropertyRecord record = GetPropertyRecord(key) ?? new PropertyRecord();
			record.Key = key;
			record.Value = value;
			session.SaveOrUpdate(record);
		}

		#endregion "Properties"

		private static IDictionary<string, string> GetConfigurationProperties(string filePath)
		{
			Dictionary<string, string> properties = new Dictionary<string, string>();
			properties["connection.provider"] = "NHibernate.Connection.DriverConnectionProvider";
			properties["dialect"] = "NHibernate.Dialect.SQLiteDialect, NHibernate";
			// The path is quoted inside the connection string, and New=True is passed to the
			// SQLite driver; the culture argument does not change a plain path string.
			properties["connection.connection_string"] = String.Format(CultureInfo.CurrentUICulture, "Data Source=\"{0}\";Version=3;New=True;", filePath);
			properties["hibernate.use_reflection_optimizer"] = "false";
			return properties;
		}

		private const string SchemaVersionKey = "SchemaVersion";
		/// <summary>
		/// The version this code writes; the number stored under SchemaVersionKey says which
		/// migrations have already been applied.
		/// </summary>
		private const int SchemaVersionValue = 4;

		private void UpgradeSchemaIfNecessary(Configuration configuration, IMediaRepository rhsRepository)
		{
			{
				// A database with no SchemaVersion row counts as version 0.
				int dbVersion = GetIntProperty(SchemaVersionKey, 0);
				// A database written by a newer schema is refused instead of being downgraded.
				if (dbVersion > SchemaVersionValue)
					throw new Exception();
				if (dbVersion < SchemaVersionValue)
				{
					if (dbVersion == 0) // NHibernate doesn't automatically update uint to int columns
					{
						// SQLite cannot change a column's type in place, so each table is copied
						// to a temporary table, dropped, recreated with the new definition, and
						// refilled. The statements must run in this order, or rows are lost.
						Transact(delegate(ISession session)
						  {
							// alter PlaylistSyncItems table's Position column to be an integer instead of an unsigned integer
							session.CreateSQLQuery("CREATE TEMPORARY TABLE PlaylistSyncItems_temp (PlaylistSyncId NUMERIC REFERENCES PlaylistSyncs, Position NUMERIC, MediaSyncId NUMERIC REFERENCES MediaSyncs);").ExecuteUpdate();
							session.CreateSQLQuery("INSERT INTO PlaylistSyncItems_temp SELECT * FROM PlaylistSyncItems;").ExecuteUpdate();
							session.CreateSQLQuery("DROP TABLE PlaylistSyncItems;").ExecuteUpdate();
							// SELECT * copies columns by position, so the column order here has to
							// match the temporary table.
							session.CreateSQLQuery("CREATE TABLE PlaylistSyncItems (PlaylistSyncId INTEGER not null, Position INTEGER not null, MediaSyncId INTEGER not null, primary key (PlaylistSyncId, Position));").ExecuteUpdate();
							session.CreateSQLQuery("INSERT INTO PlaylistSyncItems SELECT * FROM PlaylistSyncItems_temp;").ExecuteUpdate();
							session.CreateSQLQuery("DROP TABLE PlaylistSyncItems_temp;").ExecuteUpdate();

							// remove unique constraint from PlaylistSyncs table's ID columns by creating a temp table then copying everything over
							session.CreateSQLQuery("CREATE TEMPORARY TABLE PlaylistSyncs_temp (RhsCreationDate DATETIME, LhsCreationDate DATETIME, PlaylistSyncId INTEGER PRIMARY KEY, LhsPlaylistId TEXT, RhsPlaylistId TEXT, LhsModificationDate DATETIME, RhsModificationDate DATETIME, PlaylistName TEXT);").ExecuteUpdate();
							session.CreateSQLQuery("INSERT INTO PlaylistSyncs_temp SELECT * FROM PlaylistSyncs;").ExecuteUpdate();
							session.CreateSQLQuery("DROP TABLE PlaylistSyncs;").ExecuteUpdate();
							session.CreateSQLQuery("CREATE TABLE PlaylistSyncs (RhsCreationDate DATETIME, LhsCreationDate DATETIME, PlaylistSyncId INTEGER PRIMARY KEY, LhsPlaylistId TEXT UNIQUE, RhsPlaylistId TEXT UNIQUE, LhsModificationDate DATETIME, RhsModificationDate DATETIME, PlaylistName TEXT);").ExecuteUpdate();
							session.CreateSQLQuery("INSERT INTO PlaylistSyncs SELECT * FROM PlaylistSyncs_temp;").ExecuteUpdate();
							session.CreateSQLQuery("DROP TABLE PlaylistSyncs_temp;").ExecuteUpdate();

							// drop MediaBackups table, since we no longer use it
							session.CreateSQLQuery("DROP TABLE IF EXISTS MediaBackups;").ExecuteUpdate();
						  });
					}

					// Execute(true, true) prints the update script and applies it, adding whatever
					// tables and columns the mappings need beyond the current schema.
					SchemaUpdate schemaUpdate = new SchemaUpdate(configuration);
					schemaUpdate.Execute(true, true);

					Transact(delegate(ISession session)
					  {
						// Data steps run in one transaction. For example, stored version 1 runs
						// UpdateDataFromVersion1, then 2, then 3; version 0 runs
						// UpdateDataFromVersion0, then 2 and 3; version 3 runs only 3.
						if (dbVersion < 1)
							UpdateDataFromVersion0(session);
						else if (dbVersion == 1)
							UpdateDataFromVersion1(session, rhsRepository);
						if (dbVersion < 3)
							UpdateDataFromVersion2(session, rhsRepository);
						if (dbVersion < 4)
							UpdateDataFromVersion3(session, rhsRepository);

						// Written in the same transaction, so the new version is stored only if
						// all the data steps commit.
						SetIntProperty(session, SchemaVersionKey, SchemaVersionValue);
					  });
				}
			}
		}

		private static void UpdateDataFromVersion0(ISession session)
		{
			// Every existing playlist row is marked as a plain playlist.
			IList<PlaylistSyncRecord> playlists = GetAllRecords<PlaylistSyncRecord>(session);
			foreach (PlaylistSyncRecord playlist in playlists)
			{
				playlist.MediaCollectionType = MediaCollectionType.Playlist;
				session.Update(playlist);
			}

			foreach (MediaSyncRecord mediaRecord in GetAllRecords<MediaSyncRecord>(session))
			{
				// Each rhs media id is rewritten with its tick suffix normalized by
				// DateTimeUtility.NormalizeResolution, for example "abc.12345" becomes "abc."
				// followed by the normalized ticks.
				DateTime creationDate = DateTimeUtility.NormalizeResolution(CreationDateFromMediaId(mediaRecord.RhsMediaId));
				mediaRecord.RhsMediaId = ReplaceDateInMediaId(mediaRecord.RhsMediaId, creationDate);
				session.Update(mediaRecord);
			}
		}

		private static void UpdateDataFromVersion1(ISession session, IMediaRepository rhsRepository)
		{
			// The podcast id correction runs only when the repository is a ProxyMediaRepository;
			// every record still gets SyncSet Replicate either way.
			ProxyMediaRepository rhsProxy = rhsRepository as ProxyMediaRepository;
			IList<PlaylistSyncRecord> playlists = GetAllRecords<PlaylistSyncRecord>(session);
			foreach (PlaylistSyncRecord record in playlists)
			{
				record.SyncSet = SyncAlgorithm.Replicate;
				session.Update(record);

				// if we're dealing with podcasts, the playlist IDs in db4o were changed to eliminate leading '/'
				if (rhsProxy != null && record.MediaCollectionType == MediaCollectionType.Podcast)
				{
					// The stored rhs id is looked up as a record id, and the podcast's Id replaces
					// it when a podcast is found; if none is found, the old value stays.
					IPodcast podcast = rhsProxy.GetPodcastByRecordId(record.RhsPlaylistId);
					if (podcast != null)
					{
						record.RhsPlaylistId = podcast.Id;
						session.Update(record);
					}
				}
			}

			IList<MediaSyncRecord> media = GetAllRecords<MediaSyncRecord>(session);
			foreach (MediaSyncRecord record in media)
			{
				record.SyncSet = SyncAlgorithm.Replicate;
				session.Update(record);
			}
		}

		private void UpdateDataFromVersion3(ISession session, IMediaRepository rhsRepository)
		{
			IList<MediaSyncRecord> mediaRecords = GetAllRecords<MediaSyncRecord>(session);
			foreach (MediaSyncRecord record in mediaRecords)
			{
				// The media type is derived from the rhs media id through PathUtility.
				record.MediaType = PathUtility.GetMediaTypeFromMediaId(record.RhsMediaId);
				session.Update(record);
			}
		}

		private static void UpdateDataFromVersion2(ISession session, IMediaRepository rhsRepository)
		{
			IDeviceInformation deviceInfo = rhsRepository as IDeviceInformation;
			// A repository that does not implement IDeviceInformation is treated as supporting
			// creation dates, so nothing is rewritten for it.
			bool supportsFileCreationDates = deviceInfo != null ? deviceInfo.SupportsFileCreationDates : true;
			if (!supportsFileCreationDates)
			{
				IList<MediaSyncRecord> mediaRecords = GetAllRecords<MediaSyncRecord>(session);
				foreach (MediaSyncRecord record in mediaRecords)
				{
					// Only records whose id actually changes are updated.
					string newRhsMediaId = Repository.Utilities.ZeroOutCreationDateInMediaId(record.RhsMediaId);
					if (newRhsMediaId != record.RhsMediaId)
					{
						record.RhsMediaId = newRhsMediaId;
						session.Update(record);
					}
				}
			}
		}

		private IList<string> GetLhsIds()
		{
			// A copy of the keys, so UpdatePlaylistIds can strike ids off it without touching the
			// index.
			List<string> list = new List<string>(lhsPlaylistIdIndex.Keys.Count);
			foreach (string lhsId in lhsPlaylistIdIndex.Keys)
				list.Add(lhsId);
			return list;
		}

		public void UpdatePlaylistIds(IDictionary<string, string> idMap)
		{
			Transact(delegate(ISession session)
			  {
				// Begins as every cached non-podcast lhs playlist id; each id found in idMap is
				// removed, and the rest get the leading '/' correction below.
				var unmappedPlaylistIds = GetLhsIds();

				// map ids
				if (idMap != null)
				{
					// A key that is not cached is still removed from the unmapped list. The
					// records come from the cache, outside this session, and SaveOrUpdate attaches
					// them.
					foreach (string fromId in idMap.Keys)
					{
						PlaylistSyncRecord playlistRecord = GetByLhsPlaylistId(fromId);
						if (playlistRecord != null)
						{
							string toId = idMap[fromId];
							if (!string.IsNullOrEmpty(toId))
							{
								// The new lhs id takes effect in the caches through the update
								// event, which finds the old key by reference.
								playlistRecord.LhsPlaylistId = toId;
								FixRhsPlaylistId(playlistRecord);
								session.SaveOrUpdate(playlistRecord);
							}
							else
							{
								// A null or empty target deletes the record. Items is cleared and
								// saved before the delete.
								playlistRecord.Items = null;
								session.SaveOrUpdate(playlistRecord);
								session.Delete(playlistRecord);
							}
						}
						unmappedPlaylistIds.Remove(fromId);
					}
				}

				// fix up unmapped ids (podcast playlists from older database versions)
				foreach(string unmappedId in unmappedPlaylistIds)
				{
					// The rest get only the '/' correction, and are saved only if it changed
					// something.
					PlaylistSyncRecord playlistRecord = GetByLhsPlaylistId(unmappedId);
					if (playlistRecord != null)
					{
						if (FixRhsPlaylistId(playlistRecord))
							session.SaveOrUpdate(playlistRecord);
					}
				}
			  });
		}

		/// <summary>
		/// Removes one leading '/' from the rhs id and reports whether it did: "/abc" becomes "abc"
		/// and returns true, "//abc" becomes "/abc", while "abc", null or empty return false.
		/// </summary>
		private static bool FixRhsPlaylistId(PlaylistSyncRecord playlistRecord)
		{
			// podcast IDs that don't match database4 go through a weird mangled process that
			// can't be predicted, but the only things is have to look out for is a leading '/'
			// that muckes with things
			string rhsPlaylistId = playlistRecord.RhsPlaylistId;
			if (!string.IsNullOrEmpty(rhsPlaylistId) && rhsPlaylistId.IndexOf('/', 0) == 0)
			{
				playlistRecord.RhsPlaylistId = rhsPlaylistId.Substring(1);
				return true;
			}
			return false;
		}

		// extract the date created out of the a media identifier
		private static DateTime CreationDateFromMediaId(string mediaId)
		{
			DateTime creationDate;
			// Reads the text after the last '.' as ticks, so "abc.12345" gives new
			// DateTime(12345). With no '.' the result is the default DateTime, and a suffix that
			// is not a number makes long.Parse throw.
			int pos = mediaId.LastIndexOf('.');
			if (pos >= 0)
				creationDate = new DateTime(long.Parse(mediaId.Substring(pos + 1)));
			else
				creationDate = new DateTime();
			return creationDate;
		}

		private static string ReplaceDateInMediaId(string mediaId, DateTime dateTime)
		{
			// strip the date created suffix off and the existing '.', if found
			// if not found, then simply append date created regardless
			int pos = mediaId.LastIndexOf('.');
			// Everything from the last '.' on is replaced: "abc.12345" and "abc" both give "abc."
			// followed by the ticks of dateTime.
			string rhsMediaId;
			if (pos >= 0)
				rhsMediaId = mediaId.Substring(0, pos);
			else
				rhsMediaId = mediaId;
			rhsMediaId = rhsMediaId + "." + dateTime.Ticks;
			return rhsMediaId;
		}

		#region IDisposable and finalizer

		/// <summary>
		/// The finalizer passes false, so other managed objects such as the session factory are not
		/// touched from the finalizer thread.
		/// </summary>
		~SyncDatabase()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		private void Dispose(bool disposing)
		{
			if (!disposed)
			{
				if (disposing)
				{
					// Only an explicit Dispose disposes the session factory; after that, Query and
					// Transact can no longer open sessions.
					sessionFactory.Dispose();
				}

				disposed = true;
			}
		}

		#endregion

		/// <summary>
		/// Passes NHibernate post-events to the owning database's C# events, sorted by entity type.
		/// Entities of other types, such as PropertyRecord, are ignored.
		/// </summary>
		private class Listener : IPostInsertEventListener, IPostUpdateEventListener, IPostDeleteEventListener
		{
			private readonly SyncDatabase database;

			public Listener(SyncDatabase database)
			{
				this.database = database;
			}

			public void OnPostInsert(PostInsertEvent e)
			{
				if (e.Entity is MediaSyncRecord)
					database.PostInsertMediaEvent((MediaSyncRecord)e.Entity);
				else if (e.Entity is PlaylistSyncRecord)
					database.PostInsertPlaylistEvent((PlaylistSyncRecord)e.Entity);
			}

			public void OnPostUpdate(PostUpdateEvent e)
			{
				if (e.Entity is MediaSyncRecord)
					database.PostUpdateMediaEvent((MediaSyncRecord)e.Entity);
				else if (e.Entity is PlaylistSyncRecord)
					database.PostUpdatePlaylistEvent((PlaylistSyncRecord)e.Entity);
			}

			public void OnPostDelete(PostDeleteEvent e)
			{
				if (e.Entity is MediaSyncRecord)
					database.PostDeleteMediaEvent((MediaSyncRecord)e.Entity);
				else if (e.Entity is PlaylistSyncRecord)
					database.PostDeletePlaylistEvent((PlaylistSyncRecord)e.Entity);
			}

			/// <summary>
			/// The async versions just call the sync ones and return a completed task.
			/// </summary>
			public System.Threading.Tasks.Task OnPostInsertAsync(PostInsertEvent e, System.Threading.CancellationToken cancellationToken)
			{
				OnPostInsert(e);
				return System.Threading.Tasks.Task.CompletedTask;
			}

			public System.Threading.Tasks.Task OnPostUpdateAsync(PostUpdateEvent e, System.Threading.CancellationToken cancellationToken)
			{
				OnPostUpdate(e);
				return System.Threading.Tasks.Task.CompletedTask;
			}

			public System.Threading.Tasks.Task OnPostDeleteAsync(PostDeleteEvent e, System.Threading.CancellationToken cancellationToken)
			{
				OnPostDelete(e);
				return System.Threading.Tasks.Task.CompletedTask;
			}
		}

		private void OnPostDeletePlaylistEvent(PlaylistSyncRecord entity)
		{
			// The record is removed from the pair chosen by its current MediaCollectionType and
			// ids.
			if (entity.MediaCollectionType != MediaCollectionType.Podcast)
			{
				lhsPlaylistIdIndex.Remove(entity.LhsPlaylistId);
				rhsPlaylistIdIndex.Remove(entity.RhsPlaylistId);
			}
			else
			{
				lhsPodcastIdIndex.Remove(entity.LhsPlaylistId);
				rhsPodcastIdIndex.Remove(entity.RhsPlaylistId);
			}
		}

		private void OnPostUpdatePlaylistEvent(PlaylistSyncRecord entity)
		{
			// All four indexes are searched by reference, because the record's ids or collection
			// type may have changed, so its old keys cannot be rebuilt from it.
			RemoveEntriesOf(lhsPlaylistIdIndex, entity);
			RemoveEntriesOf(rhsPlaylistIdIndex, entity);
			RemoveEntriesOf(lhsPodcastIdIndex, entity);
			RemoveEntriesOf(rhsPodcastIdIndex, entity);
			CacheInsert(entity);
		}

		private static void RemoveEntriesOf<T>(Dictionary<string, T> index, T entity) where T : class
		{
			// Keys are gathered first, because removing entries from a Dictionary while
			// enumerating it throws InvalidOperationException.
			List<string> keys = new List<string>();
			foreach (KeyValuePair<string, T> pair in index)
				if (ReferenceEquals(pair.Value, entity))
					keys.Add(pair.Key);
			foreach (string key in keys)
				index.Remove(key);
		}

		private void OnPostInsertPlaylistEvent(PlaylistSyncRecord entity)
		{
			CacheInsert(entity);
		}

		private void OnPostDeleteMediaEvent(MediaSyncRecord entity)
		{
			// Removes by the record's current ids; a null id makes Remove throw
			// ArgumentNullException.
			lhsMediaIdIndex.Remove(entity.LhsMediaId);
			rhsMediaIdIndex.Remove(entity.RhsMediaId);
		}

		private void OnPostUpdateMediaEvent(MediaSyncRecord entity)
		{
			RemoveEntriesOf(lhsMediaIdIndex, entity);
			RemoveEntriesOf(rhsMediaIdIndex, entity);
			CacheInsert(entity);
		}

		private void OnPostInsertMediaEvent(MediaSyncRecord entity)
		{
			CacheInsert(entity);
		}

		private void CacheInsert(MediaSyncRecord entity)
		{
			// The indexer overwrites an existing key, so a second record with the same id takes
			// its place.
			lhsMediaIdIndex[entity.LhsMediaId] = entity;
			rhsMediaIdIndex[entity.RhsMediaId] = entity;
		}

		private void CacheInsert(PlaylistSyncRecord entity)
		{
			// Podcasts and other playlists go to separate indexes, so GetByLhsPlaylistId never
			// returns a podcast record.
			if (entity.MediaCollectionType != MediaCollectionType.Podcast)
			{
				lhsPlaylistIdIndex[entity.LhsPlaylistId] = entity;
				rhsPlaylistIdIndex[entity.RhsPlaylistId] = entity;
			}
			else
			{
				lhsPodcastIdIndex[entity.LhsPlaylistId] = entity;
				rhsPodcastIdIndex[entity.RhsPlaylistId] = entity;
			}
		}
	}
}
