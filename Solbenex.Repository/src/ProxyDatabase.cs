/*
 * Wraps one SQLite media-library file behind NHibernate and adds in-memory caches for artists,
 * genres and albums. The constructor builds the session factory, registers a listener that
 * forwards post-insert, post-update and post-delete notifications to public events, and then
 * checks and upgrades the schema. Callers run their work through Query or Transact, which take a
 * caller-supplied lock and open a short-lived session for each call. The Add and Remove methods
 * for artists, genres and albums keep the caches in step with the tables. GetAllMediaRecords reads
 * media rows with raw SQL and links them to artist, genre, album and thumbnail records looked up
 * by id.
 */
using System;
using System.Collections.Generic;
using System.Text;
using NHibernate;
using NHibernate.Cfg;
using NHibernate.Criterion;
using NHibernate.Tool.hbm2ddl;
using System.IO;
using System.Data;
using Solbenex.Repository.Proxy;
using Solbenex.Components.Common;
using System.Globalization;
using Solbenex.Components.Device;
using Solbenex.PersistentMediaLibrary;
using NHibernate.Event;

namespace Solbenex.Repository
{
    /// <summary>
    /// Owns the session factory, so it must be disposed to release it. The finalizer never disposes
    /// the factory.
    /// </summary>
    public class ProxyDatabase : IDisposable
    {
        /// <summary>
        /// A unit of work receives a session that is disposed as soon as the handler returns, so
        /// the handler must not keep the session or use lazy members of entities after that.
        /// </summary>
        public delegate void LogicalUnitOfWorkHandler(ISession session);
        public delegate T LogicalUnitOfWorkHandler<T>(ISession session);
        public delegate void PostDeleteEventHandler(object entity);
        public delegate void PostInsertEventHandler(object entity);
        public delegate void PostUpdateEventHandler(object entity);

        /// <summary>
        /// Supplied by the caller, so several objects that share the same lock object are
        /// serialized together. Query and Transact hold it for the whole life of each session.
        /// </summary>
        private readonly object writeLock;
        private readonly ISessionFactory sessionFactory;
        /// <summary>
        /// Name-keyed caches that let Add reuse an existing row instead of inserting a duplicate.
        /// LoadNameIdTables fills them, Add extends them, and RemoveArtist and RemoveGenre prune
        /// them.
        /// </summary>
        private readonly NameIdCollection artists = new NameIdCollection();
        private readonly NameIdCollection genres = new NameIdCollection();
        /// <summary>
        /// Album cache keyed by GetAlbumCacheKey(name, artist name). It is filled by
        /// LoadNameIdTables and AddAlbum and pruned by RemoveAlbum.
        /// </summary>
        private readonly Dictionary<string, AlbumRecord> albums = new Dictionary<string, AlbumRecord>();
        private readonly Listener listener;
        private readonly string filePath;
        private bool disposed = false;
        /// <summary>
        /// Makes CheckAndMigrateSchemaIfNeeded run its body at most once per instance.
        /// </summary>
        private bool schemaVersionChecked = false;

        /// <summary>
        /// Stays -1 when the database has no AndroidPlayerVersion property. IsAndroidDevice depends
        /// on that value.
        /// </summary>
        private int playerVersion = -1;

		private const string AndroidPlayerBuildKey = "AndroidPlayerBuild";
		private const string ActualSchemaVersionKey = "ActualSchemaVersion";
		/// <summary>
		/// Tracked separately from SchemaVersionValue under its own property. Any stored value
		/// below this triggers UpgradeDatabase even when SchemaVersion is already current.
		/// </summary>
		private const int CurrentActualSchemaVersion = 2;

		private const string SchemaVersionKey = "SchemaVersion";
        /// <summary>
        /// Highest SchemaVersion this code accepts. A smaller stored value is upgraded, and a
        /// larger one makes CheckAndMigrateSchemaIfNeeded throw DTDBVersionMismatch.
        /// </summary>
        private const int SchemaVersionValue = 1;
        private const string AndroidPlayerVersion = "AndroidPlayerVersion";
        /// <summary>
        /// This property is deleted on every startup, after any upgrade has run.
        /// </summary>
        private const string SchemaUpdateTypeKey = "SchemaUpdateType";
        private const string DesktopClientVersionKey = "DesktopClientVersion";
        private const int DesktopClientVersionValue = 2;
        private const string DesktopClientOSKey = "DesktopClientOS";
        private const string DesktopClientOSWin = "Win";
		private const string DeviceNameKey = "AndroidDeviceName";
		private const string AndroidEmailKey = "GoogleUserAccount";
		private const string AndroidIABTIDSKey = "AndroidIABTIDS";
		private const string AndroidRevisionKey = "AndroidPlayerBuild";
		private const string DeviceProtocolKey = "DeviceProtocol";
		/// <summary>
		/// Stored as the name when Add receives a null or empty name, so media without an artist or
		/// genre share a single record.
		/// </summary>
		private const string UnknownItem = "<unknown>";

        /// <summary>
        /// Raised from Listener during the flush of whichever session inserted, updated or deleted
        /// the entity. Handlers therefore run on that thread, and usually while writeLock is held.
        /// </summary>
        public event PostInsertEventHandler PostInsertEvent = null;
        public event PostUpdateEventHandler PostUpdateEvent = null;
        public event PostDeleteEventHandler PostDeleteEvent = null;

        /// <summary>
        /// Bridges NHibernate post-event callbacks to the owning ProxyDatabase's events. A callback
        /// with no subscriber does nothing.
        /// </summary>
        private class Listener : IPostInsertEventListener, IPostUpdateEventListener, IPostDeleteEventListener
        {
            private readonly ProxyDatabase database;

            public Listener( ProxyDatabase database )
            {
                this.database = database;
            }

            public void OnPostInsert( PostInsertEvent e )
            {
                if ( database.PostInsertEvent != null )
                {
                    database.PostInsertEvent( e.Entity );
                }
            }

            public void OnPostUpdate( PostUpdateEvent e )
            {
                if ( database.PostUpdateEvent != null )
                {
                    database.PostUpdateEvent( e.Entity );
                }
            }

            public void OnPostDelete( PostDeleteEvent e )
            {
                if ( database.PostDeleteEvent != null )
                {
                    database.PostDeleteEvent( e.Entity );
                }
            }

            /// <summary>
            /// The async callbacks run the synchronous handler inline and return an already
            /// completed task, so subscribers are always invoked synchronously.
            /// </summary>
            public System.Threading.Tasks.Task OnPostInsertAsync( PostInsertEvent e, System.Threading.CancellationToken cancellationToken )
            {
                OnPostInsert( e );
                return System.Threading.Tasks.Task.CompletedTask;
            }

            public System.Threading.Tasks.Task OnPostUpdateAsync( PostUpdateEvent e, System.Threading.CancellationToken cancellationToken )
            {
                OnPostUpdate( e );
                return System.Threading.Tasks.Task.CompletedTask;
            }

            public System.Threading.Tasks.Task OnPostDeleteAsync( PostDeleteEvent e, System.Threading.CancellationToken cancellationToken )
            {
                OnPostDelete( e );
                return System.Threading.Tasks.Task.CompletedTask;
            }
        }

        /// <summary>
        /// The order matters. Listeners must be set on the configuration before
        /// BuildSessionFactory, and the schema check needs the finished factory. A version mismatch
        /// or a failed upgrade surfaces here as an exception from the constructor.
        /// </summary>
        public ProxyDatabase( string filePath, object writeLock )
        {
            this.filePath = filePath;
            this.writeLock = writeLock;
            listener = new Listener( this );

            // Loads the mappings from the assembly that holds MediaRecord, so every mapped record
            // type in that assembly is known to this factory.
            Configuration configuration = new Configuration { Properties = ConfigurationProperties };
            configuration.AddAssembly( typeof( MediaRecord ).Assembly );
            configuration.SetListener( ListenerType.PostInsert, listener );
            configuration.SetListener( ListenerType.PostUpdate, listener );
            configuration.SetListener( ListenerType.PostDelete, listener );
            sessionFactory = configuration.BuildSessionFactory();

            // Also fills PlayerVersion, AndroidPlayerBuild and the name caches, so those values
            // are only valid after construction.
            CheckAndMigrateSchemaIfNeeded();
        }

        /// <summary>
        /// Builds a new dictionary on each read. The constructor and UpgradeDatabase both use it so
        /// that both configurations point at the same file with the same SQLite dialect.
        /// </summary>
        private IDictionary<string, string> ConfigurationProperties
        {
            get
            {
                return new Dictionary<string, string>
                {
                    {
                        "connection.provider",
                        "NHibernate.Connection.DriverConnectionProvider"
                    },
                    {
                        "dialect",
                        "NHibernate.Dialect.SQLiteDialect, NHibernate"
                    },
                    {
                        "connection.connection_string",
                        String.Format( CultureInfo.CurrentUICulture, "Data Source=\"{0}\";Version=3;New=True;", filePath )
                    },
                    {
                        "hibernate.use_reflection_optimizer",
                        "true"
                    },
                };
            }
        }

        public int PlayerVersion
        {
            get { return playerVersion; }
        }

        public bool IsAndroidDevice
        {
            // True whenever the AndroidPlayerVersion property was present at startup, including a
            // stored value of 0.
            get { return PlayerVersion >= 0; }
        }

        /// <summary>
        /// Stays 0 when the build property is missing. If the property is present but not an
        /// integer, it is set to 13905.
        /// </summary>
        public int AndroidPlayerBuild { get; private set; }

        /// <summary>
        /// Returns whatever the handler returns. Entities in that result are detached once the
        /// session is disposed. Because C# locks are reentrant, calling this from inside another
        /// Query or Transact on the same thread does not deadlock.
        /// </summary>
        public T Query<T>( LogicalUnitOfWorkHandler<T> luw )
        {
            lock ( writeLock )
            {
                using ( ISession session = OpenSession() )
                {
                    return luw( session );
                }
            }
        }

        public void Query( LogicalUnitOfWorkHandler luw )
        {
            lock ( writeLock )
            {
                using ( ISession session = OpenSession() )
                {
                    luw( session );
                }
            }
        }

        /// <summary>
        /// Commits only if the handler returns normally. If the handler throws, Commit is skipped
        /// and disposing the uncommitted transaction rolls it back before the exception reaches the
        /// caller.
        /// </summary>
        public void Transact( LogicalUnitOfWorkHandler luw )
        {
            lock ( writeLock )
            {
                using ( ISession session = OpenSession() )
                {
                    using ( ITransaction tx = session.BeginTransaction() )
                    {
                        luw( session );
                        tx.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// Opens a plain session without taking writeLock. Internal callers either hold the lock or
        /// run during construction.
        /// </summary>
        private ISession OpenSession()
        {
            return sessionFactory.OpenSession();
        }

        /// <summary>
        /// Reads the version properties, refuses newer schemas, upgrades older ones, loads the
        /// caches for non-legacy files, and then stamps the desktop client properties. A file with
        /// no properties reads as SchemaVersion 0 and ActualSchemaVersion 0.
        /// </summary>
        private void CheckAndMigrateSchemaIfNeeded()
        {
            // Guards against a second run, because the steps after it rewrite properties and would
            // reload caches that are already filled.
            if ( schemaVersionChecked )
                return;

            schemaVersionChecked = true;
            int schemaVersion = 0;
            int actualSchemaVersion = 0;
            // Check DB properties
            using ( ISession session = sessionFactory.OpenSession() )
            {
                PropertyRecord playerVersionRecord = GetPropertyRecord( session, AndroidPlayerVersion );
                // A missing property leaves the value at -1. The stored value is parsed with the
                // current culture, unlike the invariant-culture parses below.
                playerVersion = playerVersionRecord == null ? -1 : int.Parse( playerVersionRecord.Value );

                PropertyRecord schemaVersionRecord = GetPropertyRecord( session, SchemaVersionKey );
                if ( schemaVersionRecord != null )
                    schemaVersion = int.Parse( schemaVersionRecord.Value, CultureInfo.InvariantCulture );

                PropertyRecord actualSchemaVersionRecord = GetPropertyRecord(session, ActualSchemaVersionKey);
                if (actualSchemaVersionRecord != null)
                    actualSchemaVersion = int.Parse(actualSchemaVersionRecord.Value, CultureInfo.InvariantCulture);

				// The same key is read again later by GetClientRevision, which returns null
				// instead of the fixed fallback used here.
				PropertyRecord playerBuildRecord = GetPropertyRecord( session, AndroidRevisionKey );
				if ( playerBuildRecord != null )
				{
					// Only the parse is guarded. A missing property skips this block, so
					// AndroidPlayerBuild keeps its default of 0.
					try
					{
                        AndroidPlayerBuild = int.Parse( playerBuildRecord.Value, CultureInfo.InvariantCulture);
					}
					catch
					{
						AndroidPlayerBuild = 13905;
					}
				}
            }

            // A file written by a newer schema is never touched. The exception propagates out of
            // the constructor before any upgrade or property write.
            if ( schemaVersion > SchemaVersionValue )
            {
                /// Desktop vs. android version mismatch
                throw new DTDBVersionMismatch( schemaVersion, SchemaVersionValue );
            }
            // Example: a file with SchemaVersion 1 and no ActualSchemaVersion gives (1, 0), which
            // is below 2, so UpgradeDatabase rebuilds Albums. A file with (1, 2) skips the
            // upgrade.
            if ( schemaVersion < SchemaVersionValue || actualSchemaVersion < CurrentActualSchemaVersion )
            {
                UpgradeDatabase( schemaVersion, actualSchemaVersion);
            }

            // Uses the version read before any upgrade. A legacy file (0) skips this load, so its
            // album cache stays empty, while UpgradeToVersion1 has already filled the artist and
            // genre caches through Add.
            if (schemaVersion > 0)
            {
                using (ISession session = sessionFactory.OpenSession())
                {
                    LoadNameIdTables(session);
                }
            }

            // Runs on every successful startup, whether or not an upgrade happened.
            using ( ISession session = sessionFactory.OpenSession() )
            {
                using ( ITransaction tx = session.BeginTransaction() )
                {
                    DeleteProperty( session, SchemaUpdateTypeKey );
                    SetProperty( session, DesktopClientVersionKey, DesktopClientVersionValue.ToString() );
                    SetProperty( session, DesktopClientOSKey, DesktopClientOSWin );
                    tx.Commit();
                }
                // Runs on the session connection after the transaction above has committed, so it
                // is not part of that transaction. IF EXISTS makes it harmless when the trigger is
                // absent.
                using (IDbCommand cmd = session.Connection.CreateCommand())
                { // remove the old trigger
                    cmd.CommandText = "DROP TRIGGER IF EXISTS MediaCollectionCleanup";
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Performs at most one raw SQL step: the legacy cleanup when dbVersion is 0, otherwise the
        /// Albums rebuild when actualSchemaVersion is 0. It then lets SchemaUpdate add mapped
        /// tables and columns, and finally writes both version properties at their current values
        /// in a single transaction. Example: (1, 1) runs no raw SQL, only SchemaUpdate and the
        /// version stamp.
        /// </summary>
        private void UpgradeDatabase(int dbVersion, int actualSchemaVersion)
        {
            // When dbVersion is 0 the Albums rebuild below is skipped, even though
            // actualSchemaVersion is also 0 in that case.
            if (dbVersion == 0)
            { 	// We're migrating legacy database that doesn't have any tag infos
                // therefore it's time to drop all tables that are not in 1st version of the schema
                using (ISession session = sessionFactory.OpenSession())
                {
                    using (ITransaction tx = session.BeginTransaction())
                    {
                        using (IDbCommand cmd = session.Connection.CreateCommand())
                        {
                            // Every statement uses IF EXISTS or IF NOT EXISTS, so running this
                            // again on a partly migrated file does not fail on tables that are
                            // already gone or already present.
                            cmd.CommandText = "DROP TABLE IF EXISTS MediaCollectionItems; DROP TABLE IF EXISTS Podcasts; CREATE TABLE IF NOT EXISTS MediaCollection_Media (_id integer, MediaCollectionId INTEGER not null, MediaId INTEGER not null, PlayOrder INTEGER not null, primary key (_id))";
                            cmd.ExecuteNonQuery();
                            tx.Commit();
                        }
                    }
                }
            }
			else if (actualSchemaVersion == 0)
			{
				// Only _id, Name and ArtistId are copied. Any other existing album data is lost by
				// this rebuild.
				using (ISession session = sessionFactory.OpenSession())
				{
					using (ITransaction tx = session.BeginTransaction())
					{
						using (IDbCommand cmd = session.Connection.CreateCommand())
						{
							// Rebuilds Albums through a temporary copy. Only _id, Name and ArtistId
							// are carried over. The other columns start empty, and any mapped column
							// missing from this layout is added by the SchemaUpdate run that
							// follows.
							cmd.CommandText = 
@"CREATE TEMPORARY TABLE Albums_Backup(_id, Name, ArtistId);
INSERT INTO Albums_Backup SELECT _id, Name, ArtistId FROM Albums;
DROP TABLE Albums;
CREATE TABLE Albums ( 
    _id         INTEGER,
    Name        TEXT,
    SortName    TEXT,
    Description TEXT,
    ArtistId    INTEGER,
    ThumbnailId INTEGER,
    PRIMARY KEY ( _id ) 
);
INSERT INTO Albums (_id, Name, ArtistId) SELECT _id, Name, ArtistId FROM Albums_Backup;
DROP TABLE Albums_Backup;";
							cmd.ExecuteNonQuery();
						}
						tx.Commit();
					}
				}
			}

            // Builds a separate configuration without the event listeners, used only to compare
            // the mappings with the live file.
            Configuration configuration = new Configuration { Properties = ConfigurationProperties };
            configuration.AddAssembly(typeof(MediaRecord).Assembly);
            SchemaUpdate schemaUpdate = new SchemaUpdate(configuration);
            // With both arguments true, SchemaUpdate prints the generated DDL and applies it. It
            // adds missing tables and columns but does not drop or retype existing ones.
            schemaUpdate.Execute(true, true);

            // Runs after SchemaUpdate because UpgradeToVersion1 relies on the Artists and Genres
            // tables and the link columns existing.
            using (ISession session = sessionFactory.OpenSession())
            using (ITransaction tx = session.BeginTransaction())
            {
                // The legacy path also links every media row to artist and genre records. Those
                // changes are saved by the tracked session when the transaction commits.
                if (dbVersion == 0)
                {
                    UpgradeToVersion1( session );
                }

                // An upsert: the existing property row is updated, or a new one is created when
                // the key is missing.
                PropertyRecord schemaVersionRecord = GetPropertyRecord( session, SchemaVersionKey ) ?? new PropertyRecord();
                schemaVersionRecord.Key = SchemaVersionKey;
                schemaVersionRecord.Value = SchemaVersionValue.ToString();
                session.SaveOrUpdate( schemaVersionRecord );

				PropertyRecord actualSchemaVersionRecord =
                    GetPropertyRecord(session, ActualSchemaVersionKey) ?? new PropertyRecord();
				actualSchemaVersionRecord.Key = ActualSchemaVersionKey;
				actualSchemaVersionRecord.Value = CurrentActualSchemaVersion.ToString();
				session.SaveOrUpdate(actualSchemaVersionRecord);

				tx.Commit();
            }
        }

        /// <summary>
        /// Loads all media and sets ArtistRecord and GenreRecord from the plain Artist and Genre
        /// text. Media with empty text are linked to the "&lt;unknown&gt;" record. The modified
        /// entities are tracked by the session and flushed when the caller commits.
        /// </summary>
        private void UpgradeToVersion1( ISession session )
        {
            IList<MediaRecord> mediaRecords = Get<MediaRecord>( session );
            foreach ( MediaRecord mediaRecord in mediaRecords )
            {
                mediaRecord.ArtistRecord = Add<ArtistRecord>( session, mediaRecord.Artist, artists );
                mediaRecord.GenreRecord = Add<GenreRecord>( session, mediaRecord.Genre, genres );
            }
        }

        /// <summary>
        /// Returns the cached or newly saved artist for the name. The row is only written when the
        /// caller's transaction commits.
        /// </summary>
        public ArtistRecord AddArtist( ISession session, string artist )
        {
            return Add<ArtistRecord>(session, artist, artists);
        }

        /// <summary>
        /// Concatenates the two strings and lowercases them with the current culture. Example:
        /// ("Blue", "Band") gives "blueband".
        /// </summary>
        private static string GetAlbumCacheKey(string albumName, string albumArtist)
        {
            return (albumName + albumArtist).ToLower();
        }

        /// <summary>
        /// Both inputs are normalized through AlbumUtility before the key is built, so RemoveAlbum
        /// and LoadNameIdTables must produce the same key from the stored record's name and artist
        /// name for the cache to stay consistent.
        /// </summary>
        public AlbumRecord AddAlbum(ISession session, string albumName, string albumArtist)
        {
            albumName = AlbumUtility.GetAlbumName(albumName);
            albumArtist = AlbumUtility.GetAlbumArtist(albumArtist);
            string cacheKey = GetAlbumCacheKey(albumName, albumArtist);
            // On a miss the album is created together with its artist, which may insert an artist
            // row as well. The modification date is stamped at creation.
            if (!albums.ContainsKey(cacheKey))
            {
                AlbumRecord albumRecord = new AlbumRecord();
                albumRecord.Name = albumName;
                albumRecord.ArtistRecord = AddArtist(session, albumArtist);
                albumRecord.ModificationDate = DateTimeUtility.NormalizeResolution(DateTime.Now);
                session.Save(albumRecord);
                albums[cacheKey] = albumRecord;
                return albumRecord;
            }
            else
            {
                // Returns the cached instance as it is, without merging it into the given session,
                // unlike Add, which merges cached artists and genres.
                return albums[cacheKey];
            }
        }

        public GenreRecord AddGenre(ISession session, string genre)
        {
            return Add<GenreRecord>(session, genre, genres);
        }

        /// <summary>
        /// Deletes through the session and removes the name from the cache right away, even though
        /// the delete only becomes permanent when the caller commits.
        /// </summary>
        public void RemoveArtist(ISession session, ArtistRecord artist)
        {
            session.Delete(artist);
            artists.Remove(artist.Name);
        }

        /// <summary>
        /// The cache key is rebuilt from the record, so an album with a null ArtistRecord throws
        /// here after Delete has already been called.
        /// </summary>
        public void RemoveAlbum(ISession session, AlbumRecord album)
        {
            session.Delete(album);
            string cacheKey = GetAlbumCacheKey(album.Name, album.ArtistRecord.Name);
            albums.Remove(cacheKey);
        }

        public void RemoveGenre(ISession session, GenreRecord genre)
        {
            session.Delete(genre);
            genres.Remove(genre.Name);
        }

        /// <summary>
        /// Looks the record up by name in the cache and otherwise creates and saves it. The cache
        /// therefore decides whether a row already exists, and the table is not queried again.
        /// </summary>
        private static T Add<T>( ISession session, string name, NameIdCollection nameIdCollection )
            where T : class, INameIdRecord, new()
        {
            // Maps null and empty names to "<unknown>", so they all resolve to one shared record.
            name = String.IsNullOrEmpty( name ) ? UnknownItem : name;

            if ( nameIdCollection.ContainsKey( name ) )
            {
                // Merge copies the cached state into the session and returns the session's own
                // persistent instance. That returned object, not the cached one, is what must be
                // attached to the entity being saved.
                return session.Merge( ( T ) nameIdCollection[ name ] );
            }
            T nameIdRecord = new T();
            nameIdRecord.Name = name;

            // The new instance is saved and then cached, so later calls with the same name reuse
            // it through Merge.
            session.Save( nameIdRecord );
            nameIdCollection.Add( nameIdRecord );

            return nameIdRecord;
        }

        /// <summary>
        /// Replaces the artist and genre caches from the tables and adds albums to the album cache.
        /// The album cache is not cleared first, so an existing key is overwritten by the last
        /// album that maps to it.
        /// </summary>
        private void LoadNameIdTables( ISession session )
        {
            LoadNameIdTable<ArtistRecord>( session, artists );
            LoadNameIdTable<GenreRecord>( session, genres );
            // Every album needs a non-null ArtistRecord, because the key is built from its name.
            IList<AlbumRecord> albumRecords = Get<AlbumRecord>( session );
            foreach ( AlbumRecord album in albumRecords )
            {
                string key = GetAlbumCacheKey(album.Name, album.ArtistRecord.Name);
                albums[ key ] = album;
            }
        }

        /// <summary>
        /// Clears the cache and refills it from every row of type T. When two rows share a name,
        /// the first one returned is kept and the rest are skipped.
        /// </summary>
        private void LoadNameIdTable<T>( ISession session, NameIdCollection nameIdCollection )
            where T : class, INameIdRecord
        {
            nameIdCollection.Clear();
            IList<T> nameIdRecords = Get<T>( session );
            foreach ( T nameIdRecord in nameIdRecords )
            {
                if ( !nameIdCollection.ContainsKey( nameIdRecord.Name ) )
                {
                    nameIdCollection.Add( nameIdRecord );
                }
            }
        }

        /// <summary>
        /// Returns every row of the mapped type, with no filter or ordering.
        /// </summary>
        public IList<T> Get<T>( ISession session ) where T : class
        {
            return session.CreateCriteria<T>().List<T>();
        }
        
        // Not including all columns intentionally because this is a bit faster
        public IList<MediaRecord> GetAllMediaRecords(ISession session)
        {
            // The lookups are built first because the album lookup needs the artist and thumbnail
            // dictionaries, and each media row is linked through all four by id.
            Dictionary<int, ArtistRecord> artistRecords = GetArtistRecords( session );
            Dictionary<int, GenreRecord> genreRecords = GetNameIdRecords<GenreRecord>( session, "Genres" );
            Dictionary<int, MediaThumbnailRecord> mediaThumbnailRecords = GetMediaThumbnailRecords( session );
            Dictionary<int, AlbumRecord> albumRecords = GetAlbumRecords( session, artistRecords, mediaThumbnailRecords );

            using ( IDbCommand cmd = session.Connection.CreateCommand() )
            {
                // Columns are read by position, so the order of this SELECT list must exactly
                // match the sequence of colIndex reads below. Inserting or removing a column here
                // shifts every later field.
                cmd.CommandText = @"SELECT Media._id, Media.MediaId, Media.Location, Media.Signature, Media.Type, Media.Kind, Media.Size, Media.CreationDate,
					Media.ModificationDate, Media.ImportDate, Media.IsProtected, Media.ContainerFormat, Media.Title, Media.SortTitle, Media.Artist, Media.ArtistId,
					Media.Album, Media.AlbumId, Media.Genre, Media.GenreId, Media.PlayCount, Media.Rating, Media.LastPlayPosition, Media.LastPlayDate,
					Media.ThumbnailId, Media.Properties, Media.ImageEncoding, Media.VideoEncoding, Media.VideoDuration, Media.VideoAverageBitrate,
					Media.TicksPerFrame, Media.Profile, Media.Level, Media.HasAudio, Media.Width, Media.Height, Media.PixelAspectRatio,
					Media.DisplayAspectRatio, Media.AudioEncoding, Media.AudioDuration, Media.Bitrate, Media.SampleRate, Media.SampleSize,
					Media.Channels, Media.TrackNumber, Media.AlbumTrackCount, Media.Duration, Media.AverageBitrate, Media.Synopsis,
					Media.PublicationDate, Media.ThumbnailUrl, Media.Author, Media.ContentType, Media.SourceUri FROM Media";
                using ( IDataReader reader = cmd.ExecuteReader() )
                {
                    List<MediaRecord> mediaRecords = new List<MediaRecord>();
                    while ( reader.Read() )
                    {
                        // Each row starts again at column 0. Every read advances the index by one,
                        // and the last read does not increment it.
                        int colIndex = 0;
                        MediaRecord mediaRecord = new MediaRecord();
                        // The id is read outside the try block, so a bad id aborts the whole
                        // listing instead of being logged.
                        mediaRecord.Id = ( int ) Cast<long>( reader[ colIndex++ ] );
                        // If any later column fails to convert, the error is logged and the record
                        // is still added, with the fields read before the failure set and the rest
                        // left at their defaults.
                        try
                        {
                            mediaRecord.MediaId = Cast<string>( reader[ colIndex++ ] );
                            mediaRecord.Location = Cast<string>( reader[ colIndex++ ] );
                            mediaRecord.Signature = Cast<string>( reader[ colIndex++ ] );
                            mediaRecord.Type = ( MediaType ) Cast<long>( reader[ colIndex++ ] );
                            mediaRecord.Kind = ( MediaKind ) Cast<long>( reader[ colIndex++ ] );
                            mediaRecord.Size = Cast<long>( reader[ colIndex++ ] );
                            mediaRecord.CreationDate = Cast<DateTime>( reader[ colIndex++ ] );
                            mediaRecord.ModificationDate = Cast<DateTime>( reader[ colIndex++ ] );
                            mediaRecord.ImportDate = Cast<DateTime>( reader[ colIndex++ ] );
                            mediaRecord.IsProtected = CastToBool( reader[ colIndex++ ] );
                            mediaRecord.ContainerFormat = ( FileFormat ) Cast<long>( reader[ colIndex++ ] );
                            mediaRecord.Title = Cast<string>( reader[ colIndex++ ] );
                            mediaRecord.SortTitle = Cast<string>( reader[ colIndex++ ] );
                            mediaRecord.Artist = Cast<string>( reader[ colIndex++ ] );
                            int artistId = ( int ) Cast<long>( reader[ colIndex++ ] );
                            // A NULL id becomes 0 through Cast and is skipped. An id missing from
                            // the lookup leaves the reference null, because TryGetValue outputs
                            // null on a miss.
                            if ( artistId > 0 )
                            {
                                ArtistRecord record;
                                artistRecords.TryGetValue( artistId, out record );
                                mediaRecord.ArtistRecord = record;
                            }
                            mediaRecord.Album = Cast<string>( reader[ colIndex++ ] );
                            int albumId = ( int ) Cast<long>( reader[ colIndex++ ] );
                            if ( albumId > 0 )
                            {
                                AlbumRecord record;
                                albumRecords.TryGetValue( albumId, out record );
                                mediaRecord.AlbumRecord = record;
                            }
                            mediaRecord.Genre = Cast<string>( reader[ colIndex++ ] );
                            int genreId = ( int ) Cast<long>( reader[ colIndex++ ] );
                            if ( genreId > 0 )
                            {
                                GenreRecord record;
                                genreRecords.TryGetValue( genreId, out record );
                                mediaRecord.GenreRecord = record;
                            }
                            // Integer columns are unboxed as long and then narrowed, because Cast
                            // requires the exact boxed type and SQLite integers arrive as Int64.
                            mediaRecord.PlayCount = ( int ) Cast<long>( reader[ colIndex++ ] );
                            mediaRecord.Rating = ( int ) Cast<long>( reader[ colIndex++ ] );
                            mediaRecord.LastPlayPosition = ( int ) Cast<long>( reader[ colIndex++ ] );
                            mediaRecord.LastPlayDate = Cast<DateTime>( reader[ colIndex++ ] );
                            int thumbnailId = ( int ) Cast<long>( reader[ colIndex++ ] );
                            if ( thumbnailId > 0 )
                            {
                                MediaThumbnailRecord record;
                                mediaThumbnailRecords.TryGetValue( thumbnailId, out record );
                                mediaRecord.Thumbnail = record;
                            }
                            mediaRecord.Properties = Cast<string>( reader[ colIndex++ ] );

                            mediaRecord.ImageEncoding = ( ImageEncoding ) Cast<long>( reader[ colIndex++ ] );
                            mediaRecord.VideoEncoding = ( VideoEncoding ) Cast<long>( reader[ colIndex++ ] );
                            mediaRecord.VideoDuration = ( int ) Cast<long>( reader[ colIndex++ ] );
                            mediaRecord.VideoAverageBitrate = ( int ) Cast<long>( reader[ colIndex++ ] );
                            mediaRecord.TicksPerFrame = ( long ) Cast<long>( reader[ colIndex++ ] );
                            mediaRecord.Profile = ( int ) Cast<long>( reader[ colIndex++ ] );
                            mediaRecord.Level = ( int ) Cast<long>( reader[ colIndex++ ] );
                            mediaRecord.HasAudio = CastToBool( reader[ colIndex++ ] );
                            mediaRecord.Width = ( int ) Cast<long>( reader[ colIndex++ ] );
                            mediaRecord.Height = ( int ) Cast<long>( reader[ colIndex++ ] );
                            mediaRecord.PixelAspectRatio = CastToFloat( reader[ colIndex++ ] );
                            mediaRecord.DisplayAspectRatio = CastToFloat( reader[ colIndex++ ] );

                            mediaRecord.AudioEncoding = ( AudioEncoding ) Cast<long>( reader[ colIndex++ ] );
                            mediaRecord.AudioDuration = Cast<long>( reader[ colIndex++ ] );
                            mediaRecord.Bitrate = ( int ) Cast<long>( reader[ colIndex++ ] );
                            mediaRecord.SampleRate = ( int ) Cast<long>( reader[ colIndex++ ] );
                            mediaRecord.SampleSize = ( int ) Cast<long>( reader[ colIndex++ ] );
                            mediaRecord.Channels = ( Channels ) Cast<long>( reader[ colIndex++ ] );
                            mediaRecord.TrackNumber = ( int ) Cast<long>( reader[ colIndex++ ] );
                            mediaRecord.AlbumTrackCount = ( int ) Cast<long>( reader[ colIndex++ ] );
                            mediaRecord.Duration = Cast<long>( reader[ colIndex++ ] );
                            mediaRecord.AverageBitrate = ( int ) Cast<long>( reader[ colIndex++ ] );

                            mediaRecord.Synopsis = Cast<string>( reader[ colIndex++ ] );
                            mediaRecord.PublicationDate = Cast<DateTime>( reader[ colIndex++ ] );
                            mediaRecord.ThumbnailUrl = Cast<string>( reader[ colIndex++ ] );
                            mediaRecord.Author = Cast<string>( reader[ colIndex++ ] );
                            mediaRecord.ContentType = Cast<string>( reader[ colIndex++ ] );
                            // The final column is read without incrementing, which leaves colIndex
                            // at the last position of the SELECT list.
                            mediaRecord.SourceUri = Cast<string>( reader[ colIndex ] );
                        }
                        catch ( Exception e )
                        {
                            // Logs the error and keeps going, so one malformed row does not stop
                            // the listing.
                            ErrorLog.Default.WriteError( e, "ProxyDatabase.GetAllMediaRecords" );
                        }
                        mediaRecords.Add( mediaRecord );
                    }
                    return mediaRecords;
                }
            }
        }

        /// <summary>
        /// Builds an id-to-thumbnail lookup from four columns. Type goes through CastToInt, so it
        /// accepts any numeric storage.
        /// </summary>
        private static Dictionary<int, MediaThumbnailRecord> GetMediaThumbnailRecords( ISession session )
        {
            Dictionary<int, MediaThumbnailRecord> thumbnailRecords = new Dictionary<int, MediaThumbnailRecord>();
            using ( IDbCommand cmd = session.Connection.CreateCommand() )
            {
                cmd.CommandText = "SELECT MediaThumbnails._id, MediaThumbnails.Location, MediaThumbnails.Type, MediaThumbnails.ModificationDate FROM MediaThumbnails";
                using ( IDataReader reader = cmd.ExecuteReader() )
                {
                    while ( reader.Read() )
                    {
                        int colIndex = 0;
                        MediaThumbnailRecord thumbnailRecord = new MediaThumbnailRecord
                        {
                            Id = ( int ) Cast<long>( reader[ colIndex++ ] ),
                            Location = Cast<string>( reader[ colIndex++ ] ),
                            Type = CastToInt( reader[ colIndex++ ] ),
                            ModificationDate = Cast<DateTime>( reader[ colIndex ] )
                        };
                        // Indexing by id means that a repeated id keeps the last row read.
                        thumbnailRecords[ thumbnailRecord.Id ] = thumbnailRecord;
                    }
                }
            }
            
            return thumbnailRecords;
        }

        /// <summary>
        /// The artist and thumbnail lookups must be built before this is called. An id of 0 or an
        /// unknown id leaves the reference null.
        /// </summary>
        private static Dictionary<int, AlbumRecord> GetAlbumRecords( ISession session,
            Dictionary<int, ArtistRecord> artistRecords, Dictionary<int, MediaThumbnailRecord> mediaThumbnailRecords )
        {
            Dictionary<int, AlbumRecord> albumRecords = new Dictionary<int, AlbumRecord>();
            using ( IDbCommand cmd = session.Connection.CreateCommand() )
            {
                cmd.CommandText = "SELECT Albums._id, Albums.Name, Albums.SortName, Albums.ModificationDate, Albums.Description, Albums.ArtistId, Albums.ThumbnailId FROM Albums";
                using ( IDataReader reader = cmd.ExecuteReader() )
                {
                    while ( reader.Read() )
                    {
                        int colIndex = 0;
                        AlbumRecord albumRecord = new AlbumRecord
                        {
                            Id = ( int ) Cast<long>( reader[ colIndex++ ] ),
                            Name = Cast<string>( reader[ colIndex++ ] ),
                            SortName = Cast<string>( reader[ colIndex++ ] ),
                            ModificationDate = Cast<DateTime>( reader[ colIndex++ ] ),
                            Description = Cast<string>( reader[ colIndex++ ] )
                        };
                        // The reads continue from the index left by the initializer, so ArtistId
                        // is column 5 and ThumbnailId is column 6, matching the SELECT order.
                        int artistId = ( int ) Cast<long>( reader[ colIndex++ ] );
                        if ( artistId > 0 )
                        {
                            ArtistRecord artistRecord;
                            artistRecords.TryGetValue( artistId, out artistRecord );
                            albumRecord.ArtistRecord = artistRecord;
                        }
                        int thumbnailId = ( int ) Cast<long>( reader[ colIndex ] );
                        if ( thumbnailId > 0 )
                        {
                            MediaThumbnailRecord thumbnailRecord;
                            mediaThumbnailRecords.TryGetValue( thumbnailId, out thumbnailRecord );
                            albumRecord.Thumbnail = thumbnailRecord;
                        }
                        albumRecords[ albumRecord.Id ] = albumRecord;
                    }
                }
            }

            return albumRecords;
        }

        /// <summary>
        /// Reads only the id, Name and SortName columns into new, detached ArtistRecord objects.
        /// </summary>
        private static Dictionary<int, ArtistRecord> GetArtistRecords( ISession session )
        {
            Dictionary<int, ArtistRecord> artistRecords = new Dictionary<int, ArtistRecord>();
            using ( IDbCommand cmd = session.Connection.CreateCommand() )
            {
                cmd.CommandText = "SELECT Artists._id, Artists.Name, Artists.SortName FROM Artists";
                using ( IDataReader reader = cmd.ExecuteReader() )
                {
                    while ( reader.Read() )
                    {
                        int colIndex = 0;
                        ArtistRecord artistRecord = new ArtistRecord
                        {
                            Id = ( int ) Cast<long>( reader[ colIndex++ ] ),
                            Name = Cast<string>( reader[ colIndex++ ] ),
                            SortName = Cast<string>( reader[ colIndex ] )
                        };
                        artistRecords[ artistRecord.Id ] = artistRecord;
                    }
                }
            }

            return artistRecords;
        }

        /// <summary>
        /// Reads the _id and Name columns of any name/id table into detached records. The table
        /// name is formatted directly into the SQL.
        /// </summary>
        private static Dictionary<int, T> GetNameIdRecords<T>( ISession session, string tableName )
            where T : INameIdRecord, new()
        {
            Dictionary<int, T> nameIdRecords = new Dictionary<int, T>();
            using ( IDbCommand cmd = session.Connection.CreateCommand() )
            {
                // Example: "Genres" produces SELECT Genres._id, Genres.Name FROM Genres.
                cmd.CommandText = String.Format( "SELECT {0}._id, {0}.Name FROM {0}", tableName );
                using ( IDataReader reader = cmd.ExecuteReader() )
                {
                    while ( reader.Read() )
                    {
                        T artistRecord = new T
                        {
                            Id = ( int ) Cast<long>( reader[ 0 ] ),
                            Name = Cast<string>( reader[ 1 ] )
                        };
                        nameIdRecords[ artistRecord.Id ] = artistRecord;
                    }
                }
            }

            return nameIdRecords;
        }

        /// <summary>
        /// Turns DBNull into default(T) and otherwise unboxes directly, so the stored value's
        /// runtime type must be exactly T. That is why callers read integers as long before
        /// narrowing. A null value, as opposed to DBNull, throws.
        /// </summary>
        private static T Cast<T>( object value )
        {
            return ( T ) ( value.Equals( DBNull.Value ) ? default(T) : value);
        }

        /// <summary>
        /// Uses Convert, so it accepts any numeric type or numeric string, and returns 0 for
        /// DBNull.
        /// </summary>
        private static int CastToInt(object value)
        {
            return value.Equals(DBNull.Value) ? 0 : Convert.ToInt32(value);
        }

        /// <summary>
        /// Converts through double and then narrows to float. DBNull becomes 0.
        /// </summary>
        private static float CastToFloat( object value )
        {
            return ( float ) ( value.Equals( DBNull.Value ) ? 0.0f : Convert.ToDouble( value ) );
        }

        /// <summary>
        /// DBNull becomes false. Integer values go through Convert.ToBoolean, where any nonzero
        /// number is true, which matches how SQLite stores booleans.
        /// </summary>
        private static bool CastToBool( object value )
        {
            return Convert.ToBoolean( value.Equals( DBNull.Value ) ? false : value );
        }

        /// <summary>
        /// Returns every media collection whose type is not Queue.
        /// </summary>
        public IList<MediaCollectionRecord> GetPlaylists( ISession session )
        {
            return session.CreateCriteria( typeof( MediaCollectionRecord ) )
                .Add( !Expression.Eq( "MediaCollectionType", MediaCollectionType.Queue ) ).List<MediaCollectionRecord>();
        }

        /// <summary>
        /// These lookups return null when no row matches, and NHibernate's UniqueResult throws when
        /// more than one row matches. Each filtered property should therefore be unique for type T.
        /// </summary>
        public T GetByRecordId<T>( ISession session, int recordId ) where T : class
        {
            return session.CreateCriteria<T>().Add(
                Expression.Eq( "Id", recordId ) ).UniqueResult<T>();
        }

        public T GetByMediaCollectionPath<T>( ISession session, string path ) where T : class
        {
            return session.CreateCriteria<T>().Add(
                Expression.Eq( "Path", path ) ).UniqueResult<T>();
        }

        public T GetByMediaCollectionSignature<T>( ISession session, string signature ) where T : class
        {
            return session.CreateCriteria<T>().Add(
                Expression.Eq( "Signature", signature ) ).UniqueResult<T>();
        }

        public T GetByMediaId<T>( ISession session, string guid ) where T : class
        {
            return session.CreateCriteria<T>().Add(
                Expression.Eq( "MediaId", guid ) ).UniqueResult<T>();
        }

        /// <summary>
        /// Unlike the lookups above, this returns every match, or an empty list.
        /// </summary>
        public IList<T> GetByMediaType<T>( ISession session, MediaType mediaType ) where T : class
        {
            return session.CreateCriteria<T>().Add(
                Expression.Eq( "Type", mediaType ) ).List<T>();
        }

        public IList<MediaRecord> GetMediaByArtist( ISession session, ArtistRecord record )
        {
            return session.CreateCriteria<MediaRecord>().Add(
                Expression.Eq( "ArtistRecord", record ) ).List<MediaRecord>();
        }

        public IList<MediaRecord> GetMediaByAlbum( ISession session, AlbumRecord record )
        {
            return session.CreateCriteria<MediaRecord>().Add(
                Expression.Eq( "AlbumRecord", record ) ).List<MediaRecord>();
        }

        public IList<MediaRecord> GetMediaByGenre( ISession session, GenreRecord record )
        {
            return session.CreateCriteria<MediaRecord>().Add(
                Expression.Eq( "GenreRecord", record ) ).List<MediaRecord>();
        }

        public IList<MediaRecord> GetMediaByThumbnail(ISession session, MediaThumbnailRecord record)
        {
            return session.CreateCriteria<MediaRecord>().Add(
                Expression.Eq("Thumbnail", record)).List<MediaRecord>();
        }

        public IList<AlbumRecord> GetAlbumByThumbnail(ISession session, MediaThumbnailRecord record)
        {
            return session.CreateCriteria<AlbumRecord>().Add(
                Expression.Eq("Thumbnail", record)).List<AlbumRecord>();
        }


        public IList<AlbumRecord> GetAlbumByArtist( ISession session, ArtistRecord record )
        {
            return session.CreateCriteria<AlbumRecord>().Add(
                Expression.Eq( "ArtistRecord", record ) ).List<AlbumRecord>();
        }

        public MediaThumbnailRecord GetThumbnailByLocation( ISession session, string location )
        {
            return session.CreateCriteria<MediaThumbnailRecord>().Add( 
                Expression.Eq( "Location", location ) ).UniqueResult<MediaThumbnailRecord>();
        }

        public MediaRecord GetMediaByLocation(ISession session, string location)
        {
            return session.CreateCriteria<MediaRecord>().Add(
                Expression.Eq("Location", location)).UniqueResult<MediaRecord>();
        }

        /// <summary>
        /// Sums the Size of all media of the given type in one aggregate query, without loading the
        /// rows.
        /// </summary>
        public long GetVolumeBy( ISession session, MediaType mediaType )
        {
            ICriteria criteria =  session.CreateCriteria(typeof(MediaRecord))
                .Add(Expression.Eq("Type", mediaType))
                .SetProjection(Projections.Sum("Size"));
            return criteria.UniqueResult<long>();
        }

        /// <summary>
        /// Returns defaultValue only when the property row is missing. A stored empty string is
        /// returned as it is.
        /// </summary>
        public string GetDeviceName( ISession session, string defaultValue )
        {
            string retVal = defaultValue;
            PropertyRecord propertyRecord = GetPropertyRecord( session, DeviceNameKey );
            if ( propertyRecord != null )
            {
                retVal = propertyRecord.Value;
            }

            return retVal;
        }

        /// <summary>
        /// Returns null when the property is missing.
        /// </summary>
        internal string GetIabTids(ISession session)
        {
            PropertyRecord propertyRecord = GetPropertyRecord(session, AndroidIABTIDSKey);
            return propertyRecord == null ? null : propertyRecord.Value;
        }

        /// <summary>
        /// Runs in its own Query, so it takes writeLock itself. It can be called on its own or from
        /// inside another Query or Transact on the same thread.
        /// </summary>
        public MediaRecord CheckForExisting( string artist, string album, string title )
        {
            MediaRecord foundMedia = null;

            Query( ( ISession session ) => 
            {
                // The aliases are inner joins, so media without an artist record or album record
                // never match. Names are compared exactly.
                ICriteria criteria = session.CreateCriteria(typeof(MediaRecord))
                    .CreateAlias("ArtistRecord", "ArtistRecord")
                    .CreateAlias("AlbumRecord", "AlbumRecord")
                    .Add(Expression.Eq("ArtistRecord.Name", artist))
                    .Add(Expression.Eq("AlbumRecord.Name", album))
                    .Add(Expression.Eq("Title", title));

                IList<MediaRecord> records = criteria.List<MediaRecord>();

                // When several media match, the first one in query order is returned. With no
                // match the result stays null.
                if ( records.Count > 0 )
                {
                    foundMedia = records[ 0 ];
                }
                
            } );

            return foundMedia;
        }

        /// <summary>
        /// A null protocol returns without opening a session. Any other value is upserted in its
        /// own committed transaction.
        /// </summary>
        public void UpdateDeviceProtocol( string protocol )
        {
            if ( protocol == null )
                return;

            // Uses the same upsert shape as SetProperty, but inside Transact so that writeLock is
            // taken.
            Transact( ( ISession session ) => 
            {
                PropertyRecord propertyRecord = GetPropertyRecord( session, DeviceProtocolKey ) ?? new PropertyRecord();
                propertyRecord.Key = DeviceProtocolKey;
                propertyRecord.Value = protocol;
                session.SaveOrUpdate( propertyRecord );
            } );
        }

        /// <summary>
        /// Keys are expected to be unique, because UniqueResult throws when two property rows share
        /// a key. Returns null when the key is missing.
        /// </summary>
        private static PropertyRecord GetPropertyRecord( ISession session, string key )
        {
            return session.CreateCriteria<PropertyRecord>().Add( Expression.Eq( "Key", key ) ).UniqueResult<PropertyRecord>();
        }

        /// <summary>
        /// Creates the row when the key is missing and overwrites its value otherwise. Nothing is
        /// persisted until the caller's transaction commits.
        /// </summary>
        private static void SetProperty( ISession session, string key, string value )
        {
            PropertyRecord propertyRecord = GetPropertyRecord( session, key ) ?? new PropertyRecord();
            propertyRecord.Key = key;
            propertyRecord.Value = value;
            session.SaveOrUpdate( propertyRecord );
        }

        /// <summary>
        /// A missing key is a no-op, so it is safe to call on every startup.
        /// </summary>
        private static void DeleteProperty( ISession session, string key )
        {
            PropertyRecord propertyRecord = GetPropertyRecord( session, key );
            if ( propertyRecord != null )
            {
                session.Delete( propertyRecord );
            }
        }

        /// <summary>
        /// Passes false, so the finalizer never touches the session factory, which may already have
        /// been finalized.
        /// </summary>
        ~ProxyDatabase()
        {
            Dispose( false );
        }

        public void Dispose()
        {
            Dispose( true );
            GC.SuppressFinalize( this );
        }

        /// <summary>
        /// The disposed flag makes repeated calls no-ops. Only an explicit Dispose call releases
        /// the session factory.
        /// </summary>
        private void Dispose( bool disposing )
        {
            if ( !disposed )
            {
                if ( disposing )
                {
                    sessionFactory.Dispose();
                }
                disposed = true;
            }
        }

        /// <summary>
        /// Lowercases only the characters A to Z and leaves every other character unchanged.
        /// Example: "C:\Música\ÄB" becomes "c:\música\Äb". Null and empty strings are returned as
        /// they are.
        /// </summary>
        public static string ToLowerASCII( string path )
        {
            if ( String.IsNullOrEmpty( path ) )
            {
                return path;
            }

            StringBuilder pathBuilder = new StringBuilder( path );
            int length = pathBuilder.Length;

            for ( int i = 0; i < length; i++ )
            {
                char c = pathBuilder[ i ];
                // Limiting the change to ASCII letters keeps the result the same under every
                // culture.
                if ( c >= 'A' && c <= 'Z' )
                {
                    pathBuilder[ i ] = char.ToLowerInvariant( c );
                }
            }

            return pathBuilder.ToString();
        }

        /// <summary>
        /// Returns true only when it deletes the thumbnail. The thumbnail is reloaded by id and
        /// deleted only when no media row and no album row points to it.
        /// </summary>
        internal bool RemoveThumbnailIfOrphaned(ISession session, MediaThumbnailRecord thumbnailRecord)
        {
            // A null record or an id of 0, which means the record was never saved, cannot be
            // orphaned in the database, so there is nothing to check.
            if ( thumbnailRecord == null || thumbnailRecord.Id == 0 )
                return false;

            MediaThumbnailRecord thumbnail = session.Get<MediaThumbnailRecord>(thumbnailRecord.Id);
            if (thumbnail == null)
                return false;

            IList<MediaRecord> media = GetMediaByThumbnail(session, thumbnail);
            IList<AlbumRecord> albums = GetAlbumByThumbnail(session, thumbnail);

            // Both lists must be empty. The local albums list here is separate from the album
            // cache field and is not used to update it.
            if ( media == null || media.Count == 0 )
            {
                if ( albums == null || albums.Count == 0 )
                {
                    ErrorLog.Default.WriteMessage( "Removing orphand MediaThumbnailRecord.Id = " + thumbnail.Id ); 
                    session.Delete( thumbnail );
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns null when the property is missing.
        /// </summary>
        internal string GetEmail( ISession session )
        {
            PropertyRecord propertyRecord = GetPropertyRecord( session, AndroidEmailKey );
            return propertyRecord == null ? null : propertyRecord.Value;
        }

        /// <summary>
        /// Reads the same build property as the startup check, but returns null when the value is
        /// missing, empty or not an integer, instead of using a fallback.
        /// </summary>
        internal int? GetClientRevision( ISession session )
        {
            PropertyRecord propertyRecord = GetPropertyRecord( session, AndroidRevisionKey );
            int revision;
            // Example: "abc" returns null, and "1502" returns 1502. TryParse uses the current
            // culture here.
            if(propertyRecord != null &&
                !string.IsNullOrEmpty( propertyRecord.Value ) &&
                int.TryParse( propertyRecord.Value, out revision))
            {
                return revision;
            }
            return null;
        }
    }
}
