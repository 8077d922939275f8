using System;

namespace Solbenex.Repository {
    /// <summary>
    /// Raised when copying a media file onto a device fails; the failure is the inner exception.
    /// </summary>
    public class UnableToWriteFileException : Exception {
        public UnableToWriteFileException(string message, Exception innerException)
            : base(message, innerException) {
        }
    }
}
