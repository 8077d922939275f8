using System;

namespace Solbenex.Components.Common
{
	/// <summary>
	/// Thrown when media is moved to a location that another media item already holds.
	/// </summary>
	public class LocationExistsException : Exception
	{
		public LocationExistsException()
		{
		}

		public LocationExistsException(string message) : base(message)
		{
		}
	}
}
