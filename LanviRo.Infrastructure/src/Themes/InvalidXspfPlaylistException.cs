using System;
using System.Runtime.Serialization;

namespace LanviRo.Infrastructure.Themes
{
    /// <summary>
    /// Must stay serializable together with the protected constructor below, or it cannot cross
    /// process boundaries.
    /// </summary>
    [Serializable]
	public class InvalidXspfPlaylistException : Exception
	{
		public InvalidXspfPlaylistException()
		: base()
		{
		}

        public InvalidXspfPlaylistException(string errorMessage)
		: base(errorMessage)
		{
		}

        /// <summary>
        /// Keeps the underlying read or parse failure as the inner cause.
        /// </summary>
        public InvalidXspfPlaylistException(string errorMessage, Exception innerException)
		: base(errorMessage, innerException)
		{
		}

        //  Constructor need for serialization when exception propagates from a remoting server to 
        //  the client
        protected InvalidXspfPlaylistException(SerializationInfo info, StreamingContext context)
	    : base(info, context)
		{
		}
	}
}
