using System;

namespace Solbenex.Repository {
    /// <summary>
    /// Raised when a file copied onto a device cannot be found there afterwards.
    /// </summary>
    public class UnableToLocateWrittenFileException : Exception {
        public UnableToLocateWrittenFileException(string message)
            : base(message) {
        }
    }
}
