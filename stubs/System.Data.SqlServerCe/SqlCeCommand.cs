// Stand-in for SQL Server Compact (System.Data.SqlServerCe): command, data adapter and engine.
// A command hands its text, parameters and execution on to a System.Data.SQLite command on the
// connection's SQLite database; SQLite errors come back as SqlCeException.
using System.Data;
using System.Data.Common;
using System.Data.SQLite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeCommand : DbCommand
    {
        private readonly SQLiteCommand inner = new SQLiteCommand();
        private SqlCeConnection connection;

        /// <summary>
        /// SQLite runs the text exactly as given, so it must be SQL that SQLite accepts; nothing
        /// here translates SQL Server Compact syntax.
        /// </summary>
        public override string CommandText
        {
            get { return inner.CommandText; }
            set { inner.CommandText = value; }
        }

        public override int CommandTimeout
        {
            get { return inner.CommandTimeout; }
            set { inner.CommandTimeout = value; }
        }

        public override CommandType CommandType
        {
            get { return inner.CommandType; }
            set { inner.CommandType = value; }
        }

        public override UpdateRowSource UpdatedRowSource
        {
            get { return inner.UpdatedRowSource; }
            set { inner.UpdatedRowSource = value; }
        }

        public override bool DesignTimeVisible { get; set; }

        public new SqlCeConnection Connection
        {
            get { return connection; }
            set
            {
                connection = value;
                inner.Connection = value != null ? value.Inner : null;
            }
        }

        protected override DbConnection DbConnection
        {
            get { return Connection; }
            set { Connection = (SqlCeConnection)value; }
        }

        protected override DbParameterCollection DbParameterCollection
        {
            get { return inner.Parameters; }
        }

        protected override DbTransaction DbTransaction
        {
            get { return inner.Transaction; }
            set { inner.Transaction = (SQLiteTransaction)value; }
        }

        public override void Cancel()
        {
            inner.Cancel();
        }

        public override void Prepare()
        {
            Run(() => { inner.Prepare(); return 0; });
        }

        protected override DbParameter CreateDbParameter()
        {
            return inner.CreateParameter();
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            return Run(() => inner.ExecuteReader(behavior));
        }

        public override int ExecuteNonQuery()
        {
            return Run(() => inner.ExecuteNonQuery());
        }

        public override object ExecuteScalar()
        {
            return Run(() => inner.ExecuteScalar());
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                inner.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Only SQLiteException is turned into SqlCeException, carrying SQLite's message with the
        /// original as inner exception; any other exception passes through unchanged.
        /// </summary>
        private static T Run<T>(Func<T> execute)
        {
            try
            {
                return execute();
            }
            catch (SQLiteException e)
            {
                throw new SqlCeException(e.Message, e);
            }
        }
    }

    public sealed class SqlCeDataAdapter : DbDataAdapter
    {
        public SqlCeDataAdapter(SqlCeCommand selectCommand)
        {
            SelectCommand = selectCommand;
        }
    }

    /// <summary>
    /// Database engine operations on an .sdf file. An SQLite file has no older format to bring
    /// up to date, so Upgrade only checks that the database opens.
    /// </summary>
    public sealed class SqlCeEngine : IDisposable
    {
        private readonly string connectionString;

        public SqlCeEngine(string connectionString)
        {
            this.connectionString = connectionString;
        }

        public void Upgrade()
        {
            using (SqlCeConnection connection = new SqlCeConnection(connectionString))
            {
                connection.Open();
            }
        }

        public void Dispose()
        {
        }
    }
}
