/*
 * SQL templates whose {n} placeholders DataSource.FormatSql fills. Values are quote-escaped, and a
 * @NULL value turns '{n}' into bare null. Most placeholders sit inside quotes. Unquoted ones take
 * numeric text as is.
 */
namespace LanviRo.Infrastructure.Data
{
    static class Queries
    {
        //Application Setting
        public const string ApplicationSettingIsExists = "Select 1 IsExists From ApplicationSetting Where AS_ID = '{0}'";
        public const string ApplicationSettingLoadValue = "Select AS_Value From ApplicationSetting Where AS_ID = '{0}'";
        /// <summary>
        /// Arguments go id first, then value, although the value appears first in the text.
        /// </summary>
        public const string ApplicationSettingUpdate = "Update ApplicationSetting Set AS_Value = '{1}' Where AS_ID = '{0}'";
        public const string ApplicationSettingInsert = "Insert Into ApplicationSetting (AS_ID, AS_Name, AS_Value, AS_Description) values ('{0}', '{1}', '{2}', '{3}')";

        //dTUserDetail
        public const string dtUserDetailLoad = @"Select DUD_DTUserID, DUD_UserName, DUD_Email, DUD_Gender, DUD_Password, DUD_Thumbnail, 
                DUD_ThumbnailUpdatedOn, DUD_ThumbnailSourceID, DUD_AudioPath, DUD_VideoPath, DUD_PhotoPath, 
                DUD_IsAutoDownloadContent, DUD_LanguageID, DUD_ContentEmailNoticeInterval
            From dtUserDetail ";

        /// <summary>
        /// Eleven placeholders. {7} and {9} are unquoted, so they need numeric text, and the user
        /// id comes last as {10}.
        /// </summary>
        public const string dTUserDetailInsert = @" Insert Into dTUserDetail (DUD_UserName, DUD_Email, DUD_Gender, DUD_Password, DUD_AudioPath, DUD_VideoPath, 
            DUD_PhotoPath, DUD_IsAutoDownloadContent, DUD_LanguageID, DUD_ContentEmailNoticeInterval, DUD_DTUserID) 
            Values ( '{0}', '{1}', '{2}', '{3}', '{4}', '{5}', '{6}', {7}, '{8}', {9}, '{10}')";

        /// <summary>
        /// Matched on the culture name; the caller reads L_ID from the first row.
        /// </summary>
        public const string LanguageLoad = "Select L_ID From Language Where L_Culture = '{0}'";

        public const string dTUserSourceInsert = @" Insert Into dTUserSource (DUS_SourceUserID, DUS_MediaPath, DUS_SessionID, DUS_SourceID, DUS_SourceUserName) 
            Values ( '{0}', '{1}', '{2}', '{3}', '{4}')";

        public const string dTUserSourceList = @" Select DUS_SourceUserID, DUS_MediaPath, DUS_SessionID, DUS_SourceID, DUS_SourceUserName From dTUserSource ";

        public const string dTUserDetailUpdateMediaPath = @"Update dTUserDetail 
             Set DUD_AudioPath  = Case When '{1}' Is Null Then DUD_AudioPath Else '{1}' End, 
             DUD_VideoPath  = Case When '{2}' Is Null Then DUD_VideoPath Else '{2}' End, 
             DUD_PhotoPath  = Case When '{3}' Is Null Then DUD_PhotoPath Else '{3}' End 
             Where DUD_DTUserID  = '{0}'  ";
    }
}
