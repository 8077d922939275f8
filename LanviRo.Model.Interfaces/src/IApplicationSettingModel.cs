/*
 * Contract for application settings: a load step, update methods for the YouTube, Flickr and
 * Amazon credentials, read-only accessors for those values, and maximum video and audio durations.
 */
namespace LanviRo.Model.Interfaces {

     public interface IApplicationSettingModel {
          void Load();
          void UpdateYouTubeSettings(string newYouTubeToken, string newYouTubeUsername);
          void UpdateFlickrSettings(string newFlickrToken);
          void UpdateAmazonSettings(string token);
          string YouTubeToken { get; }
          string YouTubeUsername { get; }
          string FlickrToken { get; }
          string AmazonToken { get; }
          int MaxVideoDuration { get; }
          int MaxAudioDuration { get; }
     }

}
