namespace LanviRo.Model.Interfaces
{
    ///
    /// This interface provides access to some additional settings pertaining to
    /// the [podcasts] subscriptions one can subscribe to with a device.
    ///
    public interface ISyncSubscriptionSetting : ISyncSetting
    {
        ///
        /// Determines if an Episode Filter is active.
        ///
        bool EpisodeFilterEnabled {
            get;
            set;
        }

        ///
        /// A predefined option for filtering which episode to export.
        ///
        EpisodeFilterOption EpisodeFilterOption {
            get;
            set;
        }

        ///
        /// Determines whether all un-played episodes get exported.
        ///
        bool ExportAll {
            get;
            set;
        }
    }
}
