using System;

namespace Solbenex.Repository {
    /// <summary>
    /// Raised when a media item cannot be handled by the repository or device it is meant for, for example when no transcode profile fits it.
    /// </summary>
    public class UnsupportedMediaType : Exception {
        public UnsupportedMediaType()
            : base() {
        }
    }
}
