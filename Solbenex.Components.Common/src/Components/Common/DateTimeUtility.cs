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

		/// <summary>
		/// Drops the fraction of a second, so a date read back from a database or a file system that
		/// keeps whole seconds compares equal to the one that was stored. The kind is kept.
		/// </summary>
		public static DateTime NormalizeResolution(this DateTime dateTime)
		{
			return new DateTime(dateTime.Ticks - dateTime.Ticks % TimeSpan.TicksPerSecond, dateTime.Kind);
		}
	}
}
