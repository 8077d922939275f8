/*
 * Adds subscription-specific options to the inherited SyncSetting: an episode filter switch, its
 * option, and an export-all flag.
 */
using System;
using LanviRo.Model.Implementation;
using LanviRo.Model.Interfaces;
using LanviRo.Infrastructure;

namespace LanviRo.Model.Implementation
{
    [Serializable]
    public class SyncSubscriptionSetting : SyncSetting, ISyncSubscriptionSetting
    {
        public bool EpisodeFilterEnabled { get; set; }

        /// <summary>
        /// Kept even when EpisodeFilterEnabled is false; the two are not linked here.
        /// </summary>
        public Interfaces.EpisodeFilterOption EpisodeFilterOption { get; set; }

        public bool ExportAll { get; set; }
    }
}
