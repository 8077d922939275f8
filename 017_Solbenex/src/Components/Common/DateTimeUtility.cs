using System;

namespace Solbenex.Components.Common
{
	public static class DateTimeUtility
	{
		private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		/// <summary>
		/// Turns a count of seconds since 1970-01-01 00:00 UTC into local time.
		/// </summary>
		public static DateTime FromUnixEpoch(long secondsSinceEpoch)
		{
			return UnixEpoch.AddSeconds(secondsSinceEpoch).ToLocalTime();
		}
	}
}
