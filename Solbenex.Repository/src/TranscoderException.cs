using System;

namespace Solbenex.Repository {
    /// <summary>
    /// Raised when transcoding a media item fails; the cause is logged where it is caught.
    /// </summary>
    public class TranscoderException : Exception {
        public TranscoderException()
            : base() {
        }
    }
}
