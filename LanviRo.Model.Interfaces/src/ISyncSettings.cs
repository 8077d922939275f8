/*
 * Per-device sync configuration: one ISyncSetting each for audio, video and pictures plus a
 * subscription setting, with flags for importing from the device, automatic sync, transcoding,
 * auto show and reverse sync.
 */
namespace LanviRo.Model.Interfaces
{
    public interface ISyncSettings
    {
        ISyncSetting AudioSetting
        {
            get;
            set;
        }

        ISyncSetting VideoSetting
        {
            get;
            set;
        }

        ISyncSetting PictureSetting
        {
            get;
            set;
        }

        ISyncSubscriptionSetting SubscriptionSetting
        {
            get;
            set;
        }

        bool ImportDevicePictures
        {
            get;
            set;
        }

        bool ImportDeviceMusic
        {
            get;
            set;
        }

        bool ImportDeviceVideos
        {
            get;
            set;
        }

        /// <summary>
        /// Read-only, unlike the other flags here, so callers cannot set it directly.
        /// </summary>
        bool AllDisabled
        {
            get;
        }

        bool AutoSync
        {
            get;
            set;
        }

        bool TranscodeMusic
        {
            get;
            set;
        }

        bool TranscodeVideo
        {
            get;
            set;
        }

        bool AutoShow
        {
            get;
            set;
        }

        bool ReverseSync
        {
            get;
            set;
        }
    }
}
