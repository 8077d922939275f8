/*
 * A plain exception subtype that adds no data, only an optional message passed to Exception.
 */
using System;

namespace Solbenex.Repository {
    public class MissingRealMediaException : Exception {
        public MissingRealMediaException()
            : base() {
        }

        public MissingRealMediaException(string message)
            : base(message) {
        }
    }
}
