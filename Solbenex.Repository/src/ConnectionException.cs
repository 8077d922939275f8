using System;

namespace Solbenex.Repository {
    /// <summary>
    /// Raised when the connection to a device is lost during an operation.
    /// </summary>
    public class ConnectionException : Exception {
        public ConnectionException(string message)
            : base(message) {
        }
    }
}
