// Stand-in for SQL Server Compact (System.Data.SqlServerCe): the connection.
// The code uses SQL Server Compact only to read settings out of a retired .sdf database. This
// engine cannot be had here, so opening a database fails with SqlCeException, which the callers
// already catch (a missing file is reported as such). Nothing is ever read or written.
using System.Data;
using System.Data.Common;
using System.IO;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeConnection : DbConnection
    {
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
            get { throw SqlCeException.NotOpen(); }
        }

        /// <summary>
        /// Always Closed: Open never succeeds.
        /// </summary>
        public override ConnectionState State
        {
            get { return ConnectionState.Closed; }
        }

        public override void Open()
        {
            throw SqlCeException.CannotOpen(connectionString);
        }

        public override void Close()
        {
        }

        public override void ChangeDatabase(string databaseName)
        {
            throw SqlCeException.NotOpen();
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            throw SqlCeException.NotOpen();
        }

        protected override DbCommand CreateDbCommand()
        {
            return new SqlCeCommand { Connection = this };
        }
    }

    [Serializable]
    public class SqlCeException : DbException
    {
        public SqlCeException(string message) : base(message)
        {
        }

        internal static SqlCeException CannotOpen(string connectionString)
        {
            string path = DataSourceOf(connectionString);
            if (!File.Exists(path))
            {
                return new SqlCeException("The database file cannot be found: " + path);
            }
            return new SqlCeException("SQL Server Compact is not available on this system; the database cannot be opened: " + path);
        }

        internal static InvalidOperationException NotOpen()
        {
            return new InvalidOperationException("The connection is not open.");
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
