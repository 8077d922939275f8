/*
 * Wraps one update of existing device media as a command. The constructor captures the
 * synchronizer, the source and target media, the Modification pair and the sync set. Execute hands
 * the source media, target media and sync set to Synchronizer.UpdateDeviceMedia.
 */
using Solbenex.Components.Common;
using Solbenex.Repository;

namespace Solbenex.SyncEngine.Commands
{
    /// <summary>
    /// This command updates an existing media object on the device.
    /// </summary>
    internal class UpdateMediaCommand : ICommand
    {
        readonly Synchronizer synchronizer;

        public UpdateMediaCommand(Synchronizer synchronizer, IMedia sourceMedia, IMedia targetMedia, Modification modification, SyncAlgorithm syncSet)
        {
            this.synchronizer = synchronizer;
            Modification = modification;
            SourceMedia = sourceMedia;
            TargetMedia = targetMedia;
            SyncSet = syncSet;
        }

        public void Execute(ProgressDelegate progress)
        {
            // Unlike the insert command, this passes the media objects themselves rather than an
            // id, and stores no result.
            synchronizer.UpdateDeviceMedia(SourceMedia, TargetMedia, SyncSet, progress);
        }

        /// <summary>
        /// Returns null when SourceMedia is null and otherwise the source media's id. TargetMedia
        /// plays no part in this value.
        /// </summary>
        public string MediaId
        {
            get
            {
                if (SourceMedia == null)
                {
                    return null;
                }
                return SourceMedia.Id;
            }
        }

        public Modification Modification { get; set; }
        public IMedia SourceMedia { get; set; }
        public IMedia TargetMedia { get; set; }

        /// <summary>
        /// The sync set
        /// </summary>
        public SyncAlgorithm SyncSet { get; private set; }
    }
}
