/*
 * Shared date helpers. Now drops sub-second precision, so 10:15:30.742 becomes 10:15:30, and
 * IsValidDate rejects DateTime.MinValue and MaxValue.
 */
using System;

namespace LanviRo.PodcastClient.Parser
{
    class ParserUtilities
    {
        internal static DateTime Now()
        {
            DateTime now = DateTime.Now;
            return new DateTime(now.Year, now.Month, now.Day, 
                now.Hour, now.Minute, now.Second);
        }

        internal static bool IsValidDate(DateTime date)
        {
            return (date != DateTime.MinValue) && (date != DateTime.MaxValue);
        }
    }
}
