/*
 * Gives access to one SQL Server Compact file per user through a lazily created shared Instance
 * and a DataSource. SetDBConnectionString or SetLocalDBPath must run first, since every other
 * member opens its own connection from the connection string they set. SetLocalDBPath also
 * upgrades a v3.1 file in place and then keeps a read handle on the file. Settings are rows in
 * ApplicationSetting keyed by GUID ids. All SQL is built by filling Queries templates through
 * DataSource.FormatSql.
 */
using System;
using System.IO;
using System.Data;
using System.Data.Common;
using System.Data.SqlServerCe;

using System.Globalization;


using Solbenex.Components.Common;
using Microsoft.Win32;

namespace LanviRo.Infrastructure.Data
{
    public class LocalDatabase : ILocalDatabase
    {
        /// <summary>
        /// Built into every connection string SetLocalDBPath creates, and used again by SqlCeEngine
        /// during an upgrade.
        /// </summary>
        const string DTApplicationDatabasePassword = "<database-password>";
        private readonly DataSource dataSource = new DataSource();
        /// <summary>
        /// Opened with FileShare.ReadWrite, so connections can still read and write the file. It is
        /// only released when SetLocalDBPath runs again.
        /// </summary>
        private FileStream fileLock;

        #region ILocalDatabase Members

        public static ILocalDatabase Instance
        {
            get
            {
                if (localDatabase == null)
                {
                    localDatabase = new LocalDatabase();
                }
                return localDatabase;
            }
        }

        /// <summary>
        /// The connection is not opened here: DbDataAdapter.Fill opens a closed connection and
        /// closes it again, and the using block disposes it afterwards.
        /// </summary>
        private DataSet ExecuteDataSet(string sql)
        {
            using (DbConnection connection = dataSource.CreateDBConnection())
            {
                return LocalDatabase.ExecuteDataSet(sql, connection);
            }
        }

        /// <summary>
        /// Works with a closed or an open connection. Fill leaves an already open connection open,
        /// so callers can run more statements on it.
        /// </summary>
        private static DataSet ExecuteDataSet(string sql, DbConnection connection)
        {
            if (connection == null)
            {
                throw new ArgumentNullException("connection");
            }
            DataSet dataSet;
            DbCommand command;
            DbDataAdapter adapter;
            dataSet = new DataSet { Locale = CultureInfo.CurrentCulture };
            command = connection.CreateCommand();
            try
            {
                adapter = DataSource.GetDataAdapter(command);
                try
                {
                    command.CommandText = sql;
                    adapter.Fill(dataSet);
                }
                finally
                {
                    if (adapter != null)
                        adapter.Dispose();
                }
            }
            finally
            {
                if (command != null)
                    command.Dispose();
            }
            return dataSet;
        }

        /// <summary>
        /// Unlike the query path, this must open the connection itself, because
        /// DbCommand.ExecuteNonQuery needs an open connection.
        /// </summary>
        private void ExecuteNonQuery(string sql)
        {
            using (DbConnection connection = dataSource.CreateDBConnection())
            {
                connection.Open();
                LocalDatabase.ExecuteNonQuery(sql, connection);
            }
        }

        /// <summary>
        /// Expects an open connection. Callers that run several statements pass the same one in.
        /// </summary>
        private static void ExecuteNonQuery(string sql, DbConnection connection)
        {
            if (connection == null)
            {
                throw new ArgumentNullException("connection");
            }
            DbCommand command = connection.CreateCommand();
            command.CommandText = sql;
            command.ExecuteNonQuery();
        }

        public const string LocalDatabaseName = "LanviRo20.sdf";
        private static LocalDatabase localDatabase = null;
        /// <summary>
        /// Row holding the number of the last applied SQL log; ApplySqlLog writes it and
        /// LocalScriptNumber reads it.
        /// </summary>
        const string LogSettingId = "97D7814A-8900-4597-8777-EFFE01F6EF46";
        /// <summary>
        /// Row holding the database version; LocalVersion returns it and UpdateLastLanviRoVersion
        /// copies it.
        /// </summary>
        public const string VersionSettingId = "ab81d3fe-0c8e-42d0-9895-3440552c8e0a";


        /// <summary>
        /// The log number is recorded only after the script succeeds, and on the same connection.
        /// The two statements are not wrapped in a transaction.
        /// </summary>
        public void ApplySqlLog(int logId, string sql)
        {
            DbConnection connection = dataSource.CreateDBConnection();
            connection.Open();
            try
            {
                ExecuteNonQuery(sql, connection);
                UpdateApplicationSetting(connection, LogSettingId, logId.ToString(CultureInfo.CurrentCulture));
            }
            finally
            {
                connection.Close();
            }
        }

        /// <summary>
        /// Copies the version setting's value into a second setting row. That row is only updated,
        /// never inserted. The copy throws when the version row is missing, because Rows[0] is read
        /// without a count check.
        /// </summary>
        public void UpdateLastLanviRoVersion()
        {
            DbConnection connection = dataSource.CreateDBConnection();
            try
            {
                connection.Open();
                // Load the current version from the database
                string sql = Queries.ApplicationSettingLoadValue;
                sql = DataSource.FormatSql(sql, VersionSettingId);
                DataSet resultDataSet = ExecuteDataSet(sql, connection);
                string settingValue = resultDataSet.Tables[0].Rows[0]["AS_Value"].ToString();
                // Update Application Version 
                UpdateApplicationSetting(connection, "43bf531f-bec1-4fc9-8233-513e1dae985b", settingValue);
            }
            finally
            {
                if (connection != null)
                    connection.Dispose();
            }
        }

        /// <summary>
        /// Update only. When no row has settingId, nothing changes and no error is raised.
        /// </summary>
        private static void UpdateApplicationSetting(DbConnection connection, string settingId, string settingValue)
        {
            string sql = Queries.ApplicationSettingUpdate;
            sql = DataSource.FormatSql(sql, settingId, settingValue);
            ExecuteNonQuery(sql, connection);
        }

        /// <summary>
        /// Upsert that checks for the row, then updates it or inserts it with an empty description.
        /// settingName is only used on insert. Any failure comes back as a DatabaseException
        /// carrying the setting id.
        /// </summary>
        public void UpdateApplicationSetting(string settingId, string settingValue, string settingName)
        {
            DbConnection connection = null;
            try
            {
                connection = dataSource.CreateDBConnection();
                connection.Open();

                string sql = Queries.ApplicationSettingIsExists;
                sql = DataSource.FormatSql(sql, settingId);
                DataSet resultDataSet = ExecuteDataSet(sql, connection);
                if (resultDataSet.Tables[0].Rows.Count > 0)
                {
                    // The setting already exists so update it
                    sql = Queries.ApplicationSettingUpdate;
                    sql = DataSource.FormatSql(sql, settingId, settingValue);
                    ExecuteNonQuery(sql, connection);
                }
                else
                {
                    // The setting doesn't exists so insert it
                    sql = Queries.ApplicationSettingInsert;
                    // Order follows the insert's columns: AS_ID, AS_Name, AS_Value,
                    // AS_Description.
                    sql = DataSource.FormatSql(sql, settingId, settingName, settingValue, string.Empty);
                    ExecuteNonQuery(sql, connection);
                }
            }
            catch (Exception e)
            {
                throw new DatabaseException("Failed to update application setting: " + settingId, e);
            }
            finally
            {
                if (connection != null)
                    connection.Dispose();
            }
        }

        /// <summary>
        /// Returns null when the row is missing. A database null in AS_Value comes back as an empty
        /// string, since DBNull.ToString yields one. Each of the two queries opens its own
        /// connection.
        /// </summary>
        public string GetApplicationSetting(string settingId)
        {
            string sql = Queries.ApplicationSettingIsExists;
            sql = DataSource.FormatSql(sql, settingId);
            DataSet resultDataSet = null;
            string settingValue = null;
            try
            {
                resultDataSet = this.ExecuteDataSet(sql);
                if (resultDataSet.Tables[0].Rows.Count > 0)
                {
                    sql = Queries.ApplicationSettingLoadValue;
                    sql = DataSource.FormatSql(sql, settingId);
                    resultDataSet = this.ExecuteDataSet(sql);
                    if (resultDataSet.Tables[0].Rows.Count > 0)
                        settingValue = resultDataSet.Tables[0].Rows[0]["AS_Value"].ToString();
                }
            }
            catch (Exception e)
            {
                throw new DatabaseException("Failed to get application setting: " + settingId, e);
            }
            return settingValue;
        }

        /// <summary>
        /// Any query failure is swallowed and gives null, just as an empty dtUserDetail does. Only
        /// the first row is read.
        /// </summary>
        public MediaPath LoadMediaPath()
        {
            MediaPath mediaPath = new MediaPath();
            DataSet resultDataSet = null;
            try
            {
                resultDataSet = this.ExecuteDataSet(DataSource.FormatSql(Queries.dtUserDetailLoad));
            }
            catch
            {

            }
            if (resultDataSet == null || resultDataSet.Tables.Count == 0 || resultDataSet.Tables[0].Rows.Count == 0)
            {
                return null;
            }
            else
            {
                // A column holding database null yields DBNull.Value, not null, so its ToString
                // stores an empty string.
                if (resultDataSet.Tables[0].Rows[0]["DUD_PhotoPath"] != null)
                    mediaPath.PhotoPath = resultDataSet.Tables[0].Rows[0]["DUD_PhotoPath"].ToString();

                if (resultDataSet.Tables[0].Rows[0]["DUD_AudioPath"] != null)
                    mediaPath.AudioPath = resultDataSet.Tables[0].Rows[0]["DUD_AudioPath"].ToString();

                if (resultDataSet.Tables[0].Rows[0]["DUD_VideoPath"] != null)
                    mediaPath.VideoPath = resultDataSet.Tables[0].Rows[0]["DUD_VideoPath"].ToString();

                return mediaPath;
            }
        }

        public void InsertOwnerDetail(string dtUserId, string userName, string email, string password, string audioPath, string videoPath, string photoPath, string languageId)
        {
            DataSet resultDataSet;
            DbConnection connection = dataSource.CreateDBConnection();
            try
            {
                if (audioPath == null)
                    audioPath = "@NULL";
                if (videoPath == null)
                    videoPath = "@NULL";
                if (photoPath == null)
                    photoPath = "@NULL";

                string sql = Queries.LanguageLoad;
                sql = DataSource.FormatSql(sql, languageId);
                // This connection is never opened explicitly. Fill opens and closes it for the
                // lookup, while the insert below runs on a separate connection.
                resultDataSet = LocalDatabase.ExecuteDataSet(sql, connection);

                if (resultDataSet.Tables[0].Rows.Count > 0)
                    languageId = resultDataSet.Tables[0].Rows[0]["L_ID"].ToString();
                else
                    languageId = "B4A21B52-5647-4B89-A769-CEB1C31A1DED"; // English Language ID

                sql = Queries.dTUserDetailInsert;
                // Gender is fixed to U, auto-download to 1 and the notice interval to 0; the last
                // two fill unquoted placeholders, and dtUserId lands in {10}.
                sql = DataSource.FormatSql(sql, userName, email, "U", password, audioPath, videoPath, photoPath, "1", languageId, "0", dtUserId);
                ExecuteNonQuery(sql);
            }
            finally
            {
                if (connection != null)
                    connection.Dispose();
            }
        }

        public void UpdatedTUserDetailMediaPath(string dtUserId, string audioPath, string videoPath, string photoPath)
        {
            if (audioPath == null)
                audioPath = "@NULL";
            if (videoPath == null)
                videoPath = "@NULL";
            if (photoPath == null)
                photoPath = "@NULL";

            string sql = Queries.dTUserDetailUpdateMediaPath;
            sql = DataSource.FormatSql(sql, dtUserId, audioPath, videoPath, photoPath);
            ExecuteNonQuery(sql);
        }

        public DataSet ListdTUserSource()
        {
            string sql = Queries.dTUserSourceList;
            sql = DataSource.FormatSql(sql);
            return this.ExecuteDataSet(sql);
        }

        /// <summary>
        /// The result of SetLocalDBPath is not passed on, so true means only that the file exists
        /// and the connection string was set.
        /// </summary>
        public bool SetDBConnectionString(string dtUserId)
        {
            return SetLocalDBConnection(dtUserId);
        }

        public string LocalVersion()
        {
            return GetApplicationSetting(VersionSettingId);
        }

        public string LocalScriptNumber()
        {
            return GetApplicationSetting(LogSettingId);
        }

        /// <summary>
        /// Looks for LanviRo20.sdf in the folder CommonFunctions.LocalDataFolderPath returns for
        /// this user.
        /// </summary>
        public bool LocalDatabaseExist(string userId)
        {
            string strPath = CommonFunctions.LocalDataFolderPath(userId);
            return File.Exists(Path.Combine(strPath, LocalDatabaseName));
        }

        private bool SetLocalDBConnection(string userId)
        {
            string strPath = CommonFunctions.LocalDataFolderPath(userId);
            if (!LocalDatabaseExist(userId))
            {
                return false;
            }
            SetLocalDBPath(strPath);
            return true;
        }

        /// <summary>
        /// The connection string is replaced before anything can fail, so it changes even when the
        /// upgrade or the lock fails. Those failures are logged and give false instead of an
        /// exception.
        /// </summary>
        public bool SetLocalDBPath(string folderPath)
        {
            string sdfPath = Path.Combine(folderPath, LocalDatabaseName);

            dataSource.ConnectionString = string.Format(CultureInfo.CurrentUICulture,
                                                        @"Data Source =""{0}"";ssce:max database size=4091;Password=""{1}""",
                                                        sdfPath, DTApplicationDatabasePassword);

            bool hasLock = false;
            try
            {
                // Any handle from an earlier call is released before the upgrade, which may
                // rewrite the file.
                if (fileLock != null)
                {
                    fileLock.Dispose();
                    fileLock = null;
                }

                // Errors here are caught below: a missing file, or one too short to read a version
                // from, and upgrade errors.
                UpgradeDBIfNeeded(sdfPath, dataSource.ConnectionString);

                // The handle is taken only after the upgrade has finished with the file.
                fileLock = File.Open(sdfPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                hasLock = true;
            }
            catch (Exception exc)
            {
                ErrorLog.Default.WriteError(exc, "unable to obtain db lock");
            }

            return hasLock;
        }

        internal enum SSCEVersion { Unknown, v3_1, v3_5 }

        /// <summary>
        /// Files of unknown version are logged and left untouched. Only v3.1 is upgraded in place,
        /// using the same connection string and password.
        /// </summary>
        private static void UpgradeDBIfNeeded(string databasePath, string connectionString)
        {
            switch (GetDatabaseVersion(databasePath))
            {
                case SSCEVersion.Unknown:
                    ErrorLog.Default.WriteMessage("Detected unkown SQLCE version!");
                    return;
                case SSCEVersion.v3_1:
                    ErrorLog.Default.WriteMessage("Detected SQLCE v3.1: performing upgrade!");
                    using (SqlCeEngine engine = new SqlCeEngine(connectionString))
                    {
                        engine.Upgrade();
                    }
                    break;
                case SSCEVersion.v3_5:
                default:
                    break;
            }
        }

        /// <summary>
        /// Reads the little-endian 32-bit value at byte offset 16 and matches it against two known
        /// values. Any other value gives Unknown, and a file shorter than 20 bytes makes ReadUInt32
        /// throw.
        /// </summary>
        internal static SSCEVersion GetDatabaseVersion(string path)
        {
            uint versionNumber;

            using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var br = new BinaryReader(fs))
            {
                fs.Seek(16, SeekOrigin.Begin);
                versionNumber = br.ReadUInt32();
            }

            const uint SSCE_V3_1_Ver = 0x002DDFA4; // 3004180 base 10
            const uint SSCE_V3_5_Ver = 0x003576A5; // 3505053 base 10

            switch (versionNumber)
            {
                case SSCE_V3_1_Ver:
                    return SSCEVersion.v3_1;
                case SSCE_V3_5_Ver:
                    return SSCEVersion.v3_5;
                default:
                    return SSCEVersion.Unknown;
            }
        }

        #endregion
    }
}
