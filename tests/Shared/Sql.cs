using System.Data.Common;

namespace LanviRo.Tests
{
    /// <summary>
    /// SQL the tests run to lay out old databases.
    /// </summary>
    public static class Sql
    {
        /// <summary>
        /// Runs the statement with its parameters, given as name and value pairs.
        /// </summary>
        public static void Execute(DbConnection connection, string sql, params string[] parameters)
        {
            using (DbCommand command = connection.CreateCommand())
            {
                command.CommandText = sql;
                for (int i = 0; i < parameters.Length; i += 2)
                {
                    DbParameter parameter = command.CreateParameter();
                    parameter.ParameterName = parameters[i];
                    parameter.Value = parameters[i + 1];
                    command.Parameters.Add(parameter);
                }
                command.ExecuteNonQuery();
            }
        }
    }
}
