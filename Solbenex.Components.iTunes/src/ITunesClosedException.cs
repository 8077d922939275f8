using System;

namespace Solbenex.Components.Common
{
	/// <summary>
	/// Thrown when iTunes quits while an export to it is still running. The error the closed
	/// application raised is kept as the inner exception.
	/// </summary>
	public class ITunesClosedException : Exception
	{
		public ITunesClosedException(Exception innerException) : base("iTunes was closed before the operation completed.", innerException) {}
	}
}
