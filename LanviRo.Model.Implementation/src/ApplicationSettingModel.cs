using System.Globalization;
using LanviRo.Infrastructure.Data;
using LanviRo.Model.Implementation.Properties;
using LanviRo.Model.Interfaces;

namespace LanviRo.Model.Implementation
{
    /// <summary>
    /// Application settings that older versions kept in the signed-in user's local database: the
    /// publishing tokens and the longest audio and video, in minutes, that may be shared. Load
    /// reads them; the update methods change them and write them back when that database exists.
    /// </summary>
    public class ApplicationSettingModel : IApplicationSettingModel
    {
        // Row ids in the ApplicationSetting table.
        internal const string YouTubeTokenId = "8fbed2b3-99d5-4206-b82b-e4442c0bce60";
        internal const string YouTubeUsernameId = "f0184ccb-9b97-4705-9d86-afa1ff305211";
        internal const string FlickrTokenId = "12ab2713-b501-43fe-a84b-ecf68c08c35b";
        internal const string AmazonTokenId = "655cfc7c-3feb-4ba8-9e0a-ba88f725460c";
        internal const string MaxVideoDurationId = "5217e38e-6e57-4cd3-b018-611c16dff2d0";
        internal const string MaxAudioDurationId = "46d46a50-6fa4-4a5d-92cf-1bf684fa60ec";

        private const int DefaultMaxDuration = 10;

        public ApplicationSettingModel()
        {
            MaxVideoDuration = DefaultMaxDuration;
            MaxAudioDuration = DefaultMaxDuration;
        }

        public string YouTubeToken { get; private set; }

        public string YouTubeUsername { get; private set; }

        public string FlickrToken { get; private set; }

        public string AmazonToken { get; private set; }

        public int MaxVideoDuration { get; private set; }

        public int MaxAudioDuration { get; private set; }

        /// <summary>
        /// Without a local database for the user every value keeps what it had; a duration that is
        /// missing or not a number keeps its default.
        /// </summary>
        public void Load()
        {
            ILocalDatabase database = LocalDatabase.Instance;
            if (!database.SetDBConnectionString(Settings.Default.LoggedInUserId))
                return;

            YouTubeToken = database.GetApplicationSetting(YouTubeTokenId);
            YouTubeUsername = database.GetApplicationSetting(YouTubeUsernameId);
            FlickrToken = database.GetApplicationSetting(FlickrTokenId);
            AmazonToken = database.GetApplicationSetting(AmazonTokenId);
            MaxVideoDuration = ReadMinutes(database, MaxVideoDurationId, MaxVideoDuration);
            MaxAudioDuration = ReadMinutes(database, MaxAudioDurationId, MaxAudioDuration);
        }

        public void UpdateYouTubeSettings(string newYouTubeToken, string newYouTubeUsername)
        {
            YouTubeToken = newYouTubeToken;
            YouTubeUsername = newYouTubeUsername;
            Store(YouTubeTokenId, "YouTubeToken", newYouTubeToken);
            Store(YouTubeUsernameId, "YouTubeUsername", newYouTubeUsername);
        }

        public void UpdateFlickrSettings(string newFlickrToken)
        {
            FlickrToken = newFlickrToken;
            Store(FlickrTokenId, "FlickrToken", newFlickrToken);
        }

        public void UpdateAmazonSettings(string token)
        {
            AmazonToken = token;
            Store(AmazonTokenId, "AmazonToken", token);
        }

        private static int ReadMinutes(ILocalDatabase database, string settingId, int defaultValue)
        {
            int minutes;
            return int.TryParse(database.GetApplicationSetting(settingId), NumberStyles.Integer, CultureInfo.InvariantCulture, out minutes)
                ? minutes
                : defaultValue;
        }

        private static void Store(string settingId, string settingName, string value)
        {
            ILocalDatabase database = LocalDatabase.Instance;
            if (database.SetDBConnectionString(Settings.Default.LoggedInUserId))
                database.UpdateApplicationSetting(settingId, value ?? string.Empty, settingName);
        }
    }
}
