using System;

namespace Solbenex.Repository {
    /// <summary>
    /// Raised when a file to be added already exists at its target path.
    /// </summary>
    public class FileExistsException : Exception {
        public FileExistsException()
            : base() {
        }
    }
}
