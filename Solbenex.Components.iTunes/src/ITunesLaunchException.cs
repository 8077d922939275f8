using System;

namespace Solbenex.Components.Common
{
	/// <summary>
	/// Thrown when the iTunes application object cannot be created (iTunes missing or failing to
	/// start). The cause is kept as the inner exception.
	/// </summary>
	public class ITunesLaunchException : Exception
	{
		public ITunesLaunchException(Exception innerException) : base("iTunes could not be launched.", innerException) {}
	}
}
