using System;
using System.Linq;
using Solbenex.SyncEngine ;

namespace LanviRo.Model.Interfaces
{
    /// <summary>
    /// Provide relavant info about a sync result.
    /// </summary>
    /// <remarks>result can be different depending on whether the sync was
    /// started as the result of a device drag and drop gesture or was started
    /// via the right-click menu gesture - these different behaviors must be 
    /// retained that we know which way the sync was started.
    /// </remarks>
    public class SyncResultEventArgs : EventArgs
    {
        /// <summary>
        /// All values are fixed at construction and can only be read afterwards.
        /// </summary>
        public IDevice Device { get; private set; }
        public SyncResult EngineResult { get; private set; }
        public bool Canceled {get; private set;}
        public int ImageCount { get; private set; }
        public int VideoCount { get; private set; }
        public int AudioCount { get; private set; }
        public bool DragDropSync {get; private set;}
        /// <summary>
        /// The counts arrive in the order audio, video, images, while the properties are declared
        /// in the reverse order. Callers must pass them in parameter order.
        /// </summary>
        public SyncResultEventArgs (IDevice device, bool canceled, bool dndSync, int totalAudio, int totalVideos, int totalImages, SyncResult syncResult)
        {
            Device = device;
            EngineResult = syncResult;
            Canceled = canceled;
            DragDropSync = dndSync;
            ImageCount = totalImages;
            VideoCount = totalVideos;
            AudioCount = totalAudio;
        }

        /// <summary>
        /// This indicates whether or not there were any skip DRM files as a result of a sync.
        /// </summary>
        public bool SkippedProtectedMedia
        {
            // A null engine result, for example after a cancel, reads as no skipped media.
            // Otherwise the whole protected-media sequence is counted just to test that it is not
            // empty.
            get { return EngineResult == null ? false : EngineResult.GetProtectedMedia().Count() > 0; }
        }
    }
}
