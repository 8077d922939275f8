/*
 * Contract for a user's local database: selecting that user's file, reading and writing GUID-keyed
 * application settings and version values, and storing the owner's details and media paths.
 */
using System.Data;
using System.Data.SqlServerCe;




namespace LanviRo.Infrastructure.Data
{
    public interface ILocalDatabase
    {
        /// <summary>
        /// Must succeed before the other members can run, since they connect through the connection
        /// string it sets.
        /// </summary>
        bool SetDBConnectionString(string dtUserId);
        string LocalVersion();
        string LocalScriptNumber();
        void UpdateLastLanviRoVersion();
        void UpdateApplicationSetting(string settingId, string settingValue, string settingName);
        MediaPath LoadMediaPath();
        void UpdatedTUserDetailMediaPath(string dtUserId, string audioPath, string videoPath, string photoPath);
        DataSet ListdTUserSource();
        string GetApplicationSetting(string settingId);
        void InsertOwnerDetail(string dtUserId, string userName, string email, string password, string audioPath, string videoPath, string photoPath, string languageId);
        bool LocalDatabaseExist(string userId);
    }
}
