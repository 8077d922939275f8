/*
 * Owns the NHibernate setup for the SQLite media library file. It copies a template database into
 * place when none exists, and builds the Configuration and ISessionFactory lazily on first use.
 * OpenSession first runs CheckAndMigrateSchemaIfNeeded, which reads the SchemaVersion row. When
 * the stored version is older, it runs an NHibernate SchemaUpdate and rewrites the row; when
 * newer, it throws DTDBVersionMismatch. The schemaVersionChecked flag then lets later calls skip
 * the check. Each session opened that way is switched to truncate journaling and exclusive
 * locking. The factory also forwards caller-built post insert, update and delete events to the
 * listeners it was given.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Reflection;
using Solbenex.Components.Common;
using NHibernate;
using NHibernate.Cfg;
using NHibernate.Event;
using NHibernate.Tool.hbm2ddl;

namespace Solbenex.PersistentMediaLibrary {
  public class PLSessionFactory : DisposableBase, IPLSessionFactory {
    /// <summary>
    /// Guards the lazy build of the session factory and the template copy in CreateNewDb.
    /// </summary>
    private readonly object padlock = new object();
    /// <summary>
    /// The same file name is used for the template beside the application and for the copy under
    /// dbPath.
    /// </summary>
    public const string DBFileName = "DTMediaLibrary.sqlite3";
    private readonly string dbPath;
    private readonly PLEventListeners plEventListeners;
    private ISessionFactory sessionFactory;
    private Configuration configuration;
    /// <summary>
    /// Set once the stored version is found current or has been migrated; after that, both schema
    /// check methods return at once. Dispose does not reset it.
    /// </summary>
    private bool schemaVersionChecked;

    /// <summary>
    /// True only after this instance has run a migration in CheckAndMigrateSchemaIfNeeded.
    /// </summary>
    public bool SchemaUpdated { get; private set; }

    /// <summary>
    /// Set by CreateNewDb, which the constructor calls when the database file is missing.
    /// </summary>
    public bool IsNewDb { get; private set; }

    /// <summary>
    /// Always 17, the same value that stored versions are compared against.
    /// </summary>
    public int CurrentDbVersion {
      get { return DatabaseInfoSettings.SchemaVersionCorrino; }
    }

    /// <summary>
    /// A null or empty dbPath skips the file check and copy; otherwise a missing file is replaced
    /// by the template before anything else happens. Schema checking waits until a session is first
    /// opened.
    /// </summary>
    public PLSessionFactory(string dbPath, PLEventListeners plEventListeners) {
      this.dbPath = dbPath;
      if(!string.IsNullOrEmpty(dbPath)
        && !File.Exists(Path.Combine(dbPath, DBFileName)))
      {
        CreateNewDb();
      }
      this.plEventListeners = plEventListeners;
      SchemaUpdated = false;
    }

    /// <summary>
    /// Builds the ISessionFactory on first access under padlock, reading Configuration at that
    /// moment. Mappings and listeners, including those from AddPreInsertListener, therefore take
    /// effect only if they are in place before this first build.
    /// </summary>
    private ISessionFactory SessionFactory {
      get {
        lock(padlock) {
          if(sessionFactory == null) {
            using(new TimeLogger("BuildSessionFactory")) {
              sessionFactory = Configuration.BuildSessionFactory();
            }
          }
        }
        return sessionFactory;
      }
    }

    /// <summary>
    /// Built lazily and outside padlock. It takes properties from ConfigurationProperties and
    /// mappings from the assembly holding MediaData. Each non-null post insert, update or delete
    /// listener is registered with SetListener, which replaces NHibernate's list for that listener
    /// type.
    /// </summary>
    public Configuration Configuration {
      get {
        if(configuration == null) {
          configuration = new NHibernate.Cfg.Configuration {
            Properties = ConfigurationProperties
          };

          configuration.AddAssembly(typeof(MediaData).Assembly);

          if(plEventListeners != null) {
            // regsiter post event listeners
            if(plEventListeners.PostInsertEventListener != null) {
              configuration.SetListener(NHibernate.Event.ListenerType.PostInsert,
                                        plEventListeners.PostInsertEventListener);
            }
            if(plEventListeners.PostUpdateEventListener != null) {
              configuration.SetListener(NHibernate.Event.ListenerType.PostUpdate,
                                        plEventListeners.PostUpdateEventListener);
            }
            if(plEventListeners.PostDeleteEventListener != null) {
              configuration.SetListener(NHibernate.Event.ListenerType.PostDelete,
                                        plEventListeners.PostDeleteEventListener);
            }
          }
        }

        return configuration;
      }
    }

    /// <summary>
    /// Returns a new dictionary on every read. The separate Configuration built for migration also
    /// uses it, so both target the same file and dialect.
    /// </summary>
    private IDictionary<string, string> ConfigurationProperties {
      get {
        IDictionary<string, string> properties = new Dictionary<string, string>();
        properties.Add("connection.provider", "NHibernate.Connection.DriverConnectionProvider");
        // The dialect is given by assembly-qualified name and resolved from this library's own
        // assembly.
        properties.Add("dialect", "Solbenex.PersistentMediaLibrary.SQLiteDialectLegacy, PersistentMediaLibrary");
        properties.Add("connection.connection_string", DataSource);
        properties.Add("hibernate.use_reflection_optimizer", "true");
        // Lets NHibernate send up to 20 statements in one ADO.NET batch.
        properties.Add("adonet.batch_size", "20");
        return properties;
      }
    }

    /// <summary>
    /// The file path is wrapped in double quotes so that spaces in it survive. Only strings are
    /// formatted, so the culture argument has no effect on the result.
    /// </summary>
    private string DataSource {
      get {
        string dbFile = Path.Combine(dbPath, DBFileName);
        return string.Format(CultureInfo.CurrentUICulture, "Data Source=\"{0}\";Version=3;New=True;", dbFile);
      }
    }

    public bool IsSchemaUpdateRequired() {
      if(schemaVersionChecked) {
        return false;
      }

      using(ISession session = SessionFactory.OpenSession()) {
        DatabaseInfo sessionInfo = GetSchemaVersionInfo(session);
        if(!IsSchemaVersionCurrent(sessionInfo)) {
          return true;
        }
        schemaVersionChecked = true;
        return false;
      }
    }

    /// <summary>
    /// Opens its session from SessionFactory directly; going through OpenSession would call this
    /// method again before schemaVersionChecked is set.
    /// </summary>
    public void CheckAndMigrateSchemaIfNeeded() {
      if(schemaVersionChecked) {
        return;
      }

      using(ISession session = SessionFactory.OpenSession()) {
        ErrorLog.Default.WriteMessage("Schema update: Checking the schema version...");
        DatabaseInfo sessionInfo = GetSchemaVersionInfo(session);
        if(!IsSchemaVersionCurrent(sessionInfo)) {
          SchemaUpdated = true;
          ErrorLog.Default.WriteMessage("Schema update: Loading schema data");
          // Migration uses a fresh Configuration with the same properties and mappings but without
          // the event listeners.
          var mgr = new Configuration {Properties = ConfigurationProperties};
          mgr.AddAssembly(typeof(MediaData).Assembly);
          var su = new SchemaUpdate(mgr);
          ErrorLog.Default.WriteMessage("Schema update: Beginning schema update");
          // SchemaUpdate.Execute(true, true) writes out the DDL script and applies it to the
          // database, adding missing tables and columns.
          su.Execute(true, true);
          ErrorLog.Default.WriteMessage("Schema update: Schema update done");

          // The version row is rewritten only after SchemaUpdate returns. If the update throws,
          // the row keeps the old number, schemaVersionChecked stays false, and the next call
          // tries again.
          using(ITransaction transaction = session.BeginTransaction()) {
            sessionInfo.Value = DatabaseInfoSettings.SchemaVersionCorrino.ToString();
            session.SaveOrUpdate(sessionInfo);
            transaction.Commit();
            ErrorLog.Default.WriteMessage("Schema update: Schema info updated");
          }
        }
      }
      // Also reached when the version was already current, so later calls return at once.
      schemaVersionChecked = true;
    }

    /// <summary>
    /// Example: with no SchemaVersion row, the result is -1. With a Value such as "+17" or " 17",
    /// which NumberStyles.None rejects, TryParse fails and resets its out value to 0, so the result
    /// is 0. With "17", the result is 17.
    /// </summary>
    public int GetActualSchemaVersion() {
      int sessionSchemaVersion = -1;

      using(ISession session = SessionFactory.OpenSession()) {
        DatabaseInfo sessionInfo = GetSchemaVersionInfo(session);

        if(sessionInfo != null
           && int.TryParse(sessionInfo.Value,
                           NumberStyles.None,
                           CultureInfo.InvariantCulture,
                           out sessionSchemaVersion))
        {
          return sessionSchemaVersion;
        }
      }
      return sessionSchemaVersion;
    }

    /// <summary>
    /// Criteria query for the row whose Key equals the SchemaVersion key. UniqueResult returns null
    /// when no row matches and throws when more than one does.
    /// </summary>
    private static DatabaseInfo GetSchemaVersionInfo(ISession session) {
      var sessionInfo = session.CreateCriteria<DatabaseInfo>();
      sessionInfo = sessionInfo.Add(NHibernate.Criterion.Restrictions.Eq("Key", DatabaseInfoSettings.SchemaVersionKey));
      return sessionInfo.UniqueResult<DatabaseInfo>();
    }

    /// <summary>
    /// Example: a stored "16" gives false, so a migration runs; "17" gives true; "18" throws
    /// DTDBVersionMismatch. int.Parse throws on a non-numeric Value.
    /// </summary>
    private static bool IsSchemaVersionCurrent(DatabaseInfo schemaVersionInfo) {
      var physicalVersion = int.Parse(schemaVersionInfo.Value, CultureInfo.InvariantCulture);
      if(physicalVersion > DatabaseInfoSettings.SchemaVersionCorrino) {
        throw new DTDBVersionMismatch(physicalVersion, DatabaseInfoSettings.SchemaVersionCorrino);
      } else {
        return physicalVersion == DatabaseInfoSettings.SchemaVersionCorrino;
      }
    }

    public ISession OpenSession() {
      // Note: Check for schema migration here to override any operations that open
      // a session without using the Session factory (since it is now private)
      // This insures that Schema migration will ALWAYS take place before a Session is open by ANYONE,
      // having said that if the code open the Factory itself...then all bets are off
      CheckAndMigrateSchemaIfNeeded();

      ISession session = SessionFactory.OpenSession();

      // Runs on every session returned here. EXCLUSIVE locking mode makes the connection keep any
      // lock it takes until the connection closes, so the caller should dispose the session
      // promptly.
      using(IDbCommand command = session.Connection.CreateCommand()) {
        command.CommandText = "PRAGMA journal_mode=TRUNCATE; PRAGMA locking_mode=EXCLUSIVE;";
        command.ExecuteNonQuery();
      }

      return session;
    }

    /// <summary>
    /// Delivers caller-built events, such as those from MediaThumbnailAccess, to the matching
    /// listener in the order the collection enumerates them. It does nothing when no listener set
    /// was given.
    /// </summary>
    public void SendInsertEvent(ICollection<PostInsertEvent> postInsertEvents) {
      // send post insert events
      if(plEventListeners == null) {
        return;
      }
      foreach(PostInsertEvent postInsertEvent in postInsertEvents) {
        plEventListeners.PostInsertEventListener.OnPostInsert(postInsertEvent);
      }
    }

    /// <summary>
    /// Same delivery rule as SendInsertEvent, for update events.
    /// </summary>
    public void SendUpdateEvent(ICollection<PostUpdateEvent> postUpdateEvents) {
      // send post update events
      if(plEventListeners == null) {
        return;
      }
      foreach(PostUpdateEvent postUpdateEvent in postUpdateEvents) {
        plEventListeners.PostUpdateEventListener.OnPostUpdate(postUpdateEvent);
      }
    }

    /// <summary>
    /// Same delivery rule as SendInsertEvent, for delete events.
    /// </summary>
    public void SendDeleteEvent(ICollection<PostDeleteEvent> postDeleteEvents) {
      // send post delete events
      if(plEventListeners == null) {
        return;
      }
      foreach(PostDeleteEvent postDeleteEvent in postDeleteEvents) {
        plEventListeners.PostDeleteEventListener.OnPostDelete(postDeleteEvent);
      }
    }

    public ISession OpenSessionWithoutCheckingSchema() {
      return SessionFactory.OpenSession();
    }

    /// <summary>
    /// Appends to the existing pre-insert listeners instead of replacing them. For example, with
    /// two already present, a three-slot array receives those two and then the new one.
    /// </summary>
    public void AddPreInsertListener(IPreInsertEventListener listener) {
      int index = Configuration.EventListeners.PreInsertEventListeners.Length;
      var ls = new IPreInsertEventListener[index + 1];
      Configuration.EventListeners.PreInsertEventListeners.CopyTo(ls, 0);
      ls[index] = listener;
      Configuration.SetListeners(ListenerType.PreInsert, ls);
    }

    /// <summary>
    /// Under padlock, this creates dbPath if needed and copies the template from the application
    /// base directory, overwriting any file of that name. It then clears the read-only attribute so
    /// the copy is writable even when the template was read-only.
    /// </summary>
    public void CreateNewDb() {
      lock(padlock) {
        Directory.CreateDirectory(dbPath);
        string templateDBFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, DBFileName);
        string dbFile = Path.Combine(dbPath, DBFileName);
        File.Copy(templateDBFile, dbFile, true);
        new FileInfo(dbFile).IsReadOnly = false;
        IsNewDb = true;
      }
    }

    /// <summary>
    /// Disposes the built factory and drops the Configuration, so the lazy getters would rebuild
    /// both on next access. The disposing flag is not consulted.
    /// </summary>
    protected override void Dispose(bool disposing) {
      if(sessionFactory != null) {
        sessionFactory.Dispose();
        sessionFactory = null;
      }

      configuration = null;
    }
  }

  /// <summary>
  /// Thrown when the stored schema version is newer than the version this code expects. The string
  /// constructor takes a ready-made message.
  /// </summary>
  [Serializable()]
  public class DTDBVersionMismatch : Exception {
    public DTDBVersionMismatch(int physicalVersion, int currentVersion)
      : base(string.Format(CultureInfo.InvariantCulture,
                           "Found physical DB schema version ({0}) that is newer than the currently expected version ({1})",
                           physicalVersion, currentVersion)) {
    }

    public DTDBVersionMismatch(string message) : base(message) {}
  }
}
