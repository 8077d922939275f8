using System;

namespace Solbenex.Repository {
    /// <summary>
    /// Raised when protected (DRM) media is to be copied or transcoded.
    /// </summary>
    public class ProtectedMediaException : Exception {
        public ProtectedMediaException()
            : base() {
        }
    }
}
