// Stand-in for SQL Server Compact (System.Data.SqlServerCe): command, data adapter and engine.
// A command can only run on an open connection, and no SqlCeConnection ever opens, so every
// execution fails; the data adapter's Fill fails when it opens the connection.
using System.Data;
using System.Data.Common;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeCommand : DbCommand
    {
        public override string CommandText { get; set; }

        public override int CommandTimeout { get; set; }

        public override CommandType CommandType { get; set; } = CommandType.Text;

        public override UpdateRowSource UpdatedRowSource { get; set; }

        public override bool DesignTimeVisible { get; set; }

        public new SqlCeConnection Connection { get; set; }

        protected override DbConnection DbConnection
        {
            get { return Connection; }
            set { Connection = (SqlCeConnection)value; }
        }

        /// <summary>
        /// No parameters: none can be made (CreateDbParameter), and no command ever runs.
        /// </summary>
        protected override DbParameterCollection DbParameterCollection
        {
            get { return null; }
        }

        protected override DbTransaction DbTransaction { get; set; }

        public override void Cancel()
        {
        }

        public override void Prepare()
        {
            throw RequiresOpenConnection("Prepare");
        }

        protected override DbParameter CreateDbParameter()
        {
            throw new NotSupportedException("Parameters are not part of this SQL Server Compact stand-in.");
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            throw RequiresOpenConnection("ExecuteReader");
        }

        public override int ExecuteNonQuery()
        {
            throw RequiresOpenConnection("ExecuteNonQuery");
        }

        public override object ExecuteScalar()
        {
            throw RequiresOpenConnection("ExecuteScalar");
        }

        private static InvalidOperationException RequiresOpenConnection(string method)
        {
            return new InvalidOperationException(method + " requires an open connection.");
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
    /// Database engine operations on an .sdf file; upgrading needs the engine, so it fails like
    /// opening does.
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
            throw SqlCeException.CannotOpen(connectionString);
        }

        public void Dispose()
        {
        }
    }
}
