/*
 * Holds the SQL Server Compact connection string, builds connections and data adapters from it,
 * and turns SQL templates with {n} placeholders into literal SQL text. FormatSql doubles quotes in
 * each value and writes the @NULL marker as bare null. FormatSqlWithoutEncoding fills the template
 * first and replaces the markers afterwards, and it never doubles quotes.
 */
using System;
using System.Data.Common;
using System.Data.SqlClient;
using System.Data.SqlServerCe;

using System.Globalization;


namespace LanviRo.Infrastructure.Data
{
    public sealed class DataSource
    {
        private string connectionString;

        public string ConnectionString
        {
            get { return connectionString; }
            set { connectionString = value; }
        }

        public DbConnection CreateDBConnection()
        {
            return new SqlCeConnection(connectionString);
        }

        public static DbDataAdapter GetDataAdapter(DbCommand command)
        {
            // The cast needs a SqlCeCommand, which is what commands from CreateDBConnection's
            // connections are; any other DbCommand throws InvalidCastException.
            return new SqlCeDataAdapter((SqlCeCommand)command);
        }

        public static string FormatSql(string sql, params string[] parameters)
        {
            if (parameters != null)
            {
                // Markers already in the template are replaced first. The quoted form goes before
                // the bare form, so '@NULL' becomes null and not 'null'.
                string template = sql.Replace("'@NULL'", "null").Replace("@NULL", "null");
                for (int i = 0; i < parameters.Length; i++)
                {
                    if (parameters[i] == "@NULL")
                    {
                        string placeholder = "{" + i.ToString(CultureInfo.InvariantCulture) + "}";
                        // If parameter 1 is "@NULL", '{1}' and then {1} become null. The array
                        // entry is left as is, but no placeholder refers to it any more.
                        template = template.Replace("'" + placeholder + "'", "null").Replace(placeholder, "null");
                    }
                    else if (parameters[i] != null)
                        parameters[i] = parameters[i].Replace("'", "''");
                    else
                        parameters[i] = null;
                }
                return string.Format(CultureInfo.CurrentCulture, template, parameters);
            }
            return sql;
        }

        public static string FormatSqlWithoutEncoding(string sql, params string[] parameters)
        {
            if (parameters != null)
            {
                return string.Format(CultureInfo.CurrentCulture, sql, parameters).Replace("'@NULL'", "null").Replace("@NULL", "null");
            }
            return sql;
        }
    }
}
