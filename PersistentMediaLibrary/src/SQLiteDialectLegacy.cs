using System.Data;
using NHibernate.Dialect;

namespace Solbenex.PersistentMediaLibrary
{
    /// <summary>
    /// The SQLite dialect with the column types the library's database was first created with:
    /// dates are DATETIME columns and floating or decimal numbers NUMERIC columns (the current
    /// dialect makes them TEXT and REAL). The provider hands such columns back as DateTime and
    /// Decimal, which is what the hand-written bulk queries (PLHelper.GetAllWhere,
    /// AlbumDataAccess.GetAllWithoutMedia) read, and columns that SchemaUpdate adds to an existing
    /// database get the same types as the old ones. PLSessionFactory names this class in its
    /// dialect setting.
    /// </summary>
    public class SQLiteDialectLegacy : SQLiteDialect
    {
        /// <summary>
        /// Runs when the dialect is made and again when it is configured from the connection
        /// settings; the legacy types replace the base ones each time.
        /// </summary>
        protected override void RegisterColumnTypes()
        {
            base.RegisterColumnTypes();
            RegisterColumnType(DbType.Date, "DATETIME");
            RegisterColumnType(DbType.DateTime, "DATETIME");
            RegisterColumnType(DbType.Time, "DATETIME");
            RegisterColumnType(DbType.Currency, "NUMERIC");
            RegisterColumnType(DbType.Decimal, "NUMERIC");
            RegisterColumnType(DbType.Double, "NUMERIC");
            RegisterColumnType(DbType.Single, "NUMERIC");
            RegisterColumnType(DbType.VarNumeric, "NUMERIC");
        }
    }
}
