// Stand-in for SQL Server Compact (System.Data.SqlServerCe): the connection.
// An .sdf file here is an SQLite database: the connection hands on to System.Data.SQLite. Of the
// connection string only the Data Source is used; the size limit and the password are SQL Server
// Compact settings that SQLite has no counterpart for (Debian's SQLite does not encrypt). As with
// SQL Server Compact, opening a file that does not exist fails and creates nothing.
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeConnection : DbConnection
    {
        private readonly SQLiteConnection inner = new SQLiteConnection();
        private string connectionString;

        public SqlCeConnection(string connectionString)
        {
            this.connectionString = connectionString;
        }

        public override string ConnectionString
        {
            get { return connectionString; }
            set { connectionString = value; }
        }

        public override string Database
        {
            get { return string.Empty; }
        }

        public override string DataSource
        {
            get { return SqlCeException.DataSourceOf(connectionString); }
        }

        public override string ServerVersion
        {
            get { return inner.ServerVersion; }
        }

        public override ConnectionState State
        {
            get { return inner.State; }
        }

        internal SQLiteConnection Inner
        {
            get { return inner; }
        }

        public override void Open()
        {
            string path = DataSource;
            if (!File.Exists(path))
            {
                throw new SqlCeException("The database file cannot be found: " + path);
            }
            SQLiteConnectionStringBuilder builder = new SQLiteConnectionStringBuilder();
            builder.DataSource = path;
            builder.FailIfMissing = true;
            inner.ConnectionString = builder.ConnectionString;
            try
            {
                inner.Open();
            }
            catch (SQLiteException e)
            {
                throw new SqlCeException("The database cannot be opened: " + path, e);
            }
        }

        public override void Close()
        {
            inner.Close();
        }

        public override void ChangeDatabase(string databaseName)
        {
            throw new NotSupportedException("A SQL Server Compact database is one file; there is no other database to change to.");
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            return inner.BeginTransaction(isolationLevel);
        }

        protected override DbCommand CreateDbCommand()
        {
            return new SqlCeCommand { Connection = this };
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                inner.Dispose();
            }
            base.Dispose(disposing);
        }
    }

    [Serializable]
    public class SqlCeException : DbException
    {
        public SqlCeException(string message) : base(message)
        {
        }

        public SqlCeException(string message, Exception innerException) : base(message, innerException)
        {
        }

        internal static string DataSourceOf(string connectionString)
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            builder.ConnectionString = connectionString ?? string.Empty;
            object value;
            return builder.TryGetValue("Data Source", out value) ? Convert.ToString(value) : string.Empty;
        }
    }
}
