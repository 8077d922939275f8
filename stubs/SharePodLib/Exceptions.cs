// Stand-in for SharePodLib: the error raised when an iPod database cannot be read.
using System;

namespace SharePodLib.Exceptions
{
    public class ParseException : Exception
    {
        public ParseException(string message) : base(message)
        {
        }

        public ParseException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
