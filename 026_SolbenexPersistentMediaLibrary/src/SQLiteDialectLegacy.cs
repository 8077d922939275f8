using System.Data;
using NHibernate.Dialect;

namespace Solbenex.PersistentMediaLibrary
{
    /// <summary>
    /// The SQLite dialect with the column types the library's database was first created with:
    /// every integer and boolean column is INTEGER and every floating or decimal column NUMERIC.
    /// The provider hands such columns back as Int64 and Decimal, which is what the hand-written
    /// bulk queries (PLHelper.GetAllWhere, AlbumDataAccess.GetAllWithoutMedia) read, and columns
    /// added by SchemaUpdate to an existing database get the same types as the old ones.
    /// PLSessionFactory names this class in its dialect setting.
    /// </summary>
    public class SQLiteDialectLegacy : SQLiteDialect
    {
        public SQLiteDialectLegacy()
        {
            RegisterColumnType(DbType.Boolean, "INTEGER");
            RegisterColumnType(DbType.Byte, "INTEGER");
            RegisterColumnType(DbType.SByte, "INTEGER");
            RegisterColumnType(DbType.Int16, "INTEGER");
            RegisterColumnType(DbType.Int32, "INTEGER");
            RegisterColumnType(DbType.Int64, "INTEGER");
            RegisterColumnType(DbType.UInt16, "INTEGER");
            RegisterColumnType(DbType.UInt32, "INTEGER");
            RegisterColumnType(DbType.UInt64, "INTEGER");
            RegisterColumnType(DbType.Currency, "NUMERIC");
            RegisterColumnType(DbType.Decimal, "NUMERIC");
            RegisterColumnType(DbType.Double, "NUMERIC");
            RegisterColumnType(DbType.Single, "NUMERIC");
            RegisterColumnType(DbType.VarNumeric, "NUMERIC");
        }
    }
}
