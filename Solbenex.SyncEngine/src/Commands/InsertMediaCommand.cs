/*
 * Wraps one device media insertion as a command. The constructor captures the synchronizer, source
 * media and sync set. Execute hands the source media id and the sync set to
 * Synchronizer.InsertDeviceMedia and stores whatever that returns as TargetMedia, so TargetMedia
 * stays unset until Execute has run.
 */
using Solbenex.Components.Common;
using Solbenex.Repository;

namespace Solbenex.SyncEngine.Commands
{
    /// <summary>
    /// This command inserts a new media object to the device.
    /// </summary>
    internal class InsertMediaCommand : ICommand
    {
        readonly Synchronizer synchronizer;
        
        public InsertMediaCommand(Synchronizer synchronizer, IMedia sourceMedia, SyncAlgorithm syncSet)
        {
            this.synchronizer = synchronizer;
            SourceMedia = sourceMedia;
            SyncSet = syncSet;
        }

        public void Execute(ProgressDelegate progress)
        {
            TargetMedia = synchronizer.InsertDeviceMedia(MediaId, SyncSet, progress);
        }

        /// <summary>
        /// The sync set
        /// </summary>
        public SyncAlgorithm SyncSet { get; private set; }

        /// <summary>
        /// Returns null when SourceMedia is null, so Execute then passes a null id.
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
        public IMedia SourceMedia { get; set; }
        public IMedia TargetMedia { get; set; }
    }
}
