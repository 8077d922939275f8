/*
 * Defines an exception built only from a message and an inner exception, both passed unchanged to
 * Exception.
 */
using System;

namespace Solbenex.PersistentMediaLibrary
{
    public class MediaRecordParsingException : Exception
    {
        public MediaRecordParsingException(string message, Exception innerException)
            : base(message, innerException)
        { 
        }
    }
}
