using System;

namespace Solbenex.Repository
{
	/// <summary>
	/// Summary description for FailedToAcquireSyncLock.
	/// </summary>
	public class FailedToAcquireSyncLock : Exception
	{
		/// <summary>
		/// Thrown when a synchronisation lock could not be acquired; carries no extra state beyond
		/// the message.
		/// </summary>
		public FailedToAcquireSyncLock()
		{
		}

		public FailedToAcquireSyncLock(string message)
			: base(message)
		{
		}
	}
}
