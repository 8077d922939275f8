// Stand-in for the Argotic syndication framework (Argotic.Common): RFC 822 dates (RSS, OPML)
// and RFC 3339 dates (Atom).
using System;
using System.Globalization;

namespace Argotic.Common
{
    public static class SyndicationDateTimeUtility
    {
        private static readonly string[] Months = { "jan", "feb", "mar", "apr", "may", "jun", "jul", "aug", "sep", "oct", "nov", "dec" };

        /// <summary>
        /// Writes a date as RFC 822 text in GMT, e.g. "Tue, 10 Jun 2003 04:00:00 GMT". A date of
        /// unspecified kind is taken as local time.
        /// </summary>
        public static string ToRfc822DateTime(DateTime dateTime)
        {
            return dateTime.ToUniversalTime().ToString("ddd, dd MMM yyyy HH:mm:ss", CultureInfo.InvariantCulture) + " GMT";
        }

        /// <summary>
        /// Reads RFC 822 text ("[Day,] dd Mon yy[yy] hh:mm[:ss] zone") into local time. Returns
        /// false for text that is not such a date.
        /// </summary>
        internal static bool TryParseRfc822DateTime(string text, out DateTime result)
        {
            result = DateTime.MinValue;
            if (string.IsNullOrEmpty(text))
                return false;

            string value = text.Trim();
            int comma = value.IndexOf(',');
            if (comma >= 0)
                value = value.Substring(comma + 1);

            string[] parts = value.Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length < 4)
                return false;

            int day, year;
            int month = Array.IndexOf(Months, parts[1].ToLowerInvariant().Substring(0, Math.Min(3, parts[1].Length))) + 1;
            if (!int.TryParse(parts[0], NumberStyles.None, CultureInfo.InvariantCulture, out day) || month == 0 ||
                !int.TryParse(parts[2], NumberStyles.None, CultureInfo.InvariantCulture, out year))
                return false;
            if (parts[2].Length <= 2)
                year += year < 50 ? 2000 : 1900;

            TimeSpan time;
            string[] clock = parts[3].Split(':');
            int hour, minute, second = 0;
            if (clock.Length < 2 || clock.Length > 3 ||
                !int.TryParse(clock[0], NumberStyles.None, CultureInfo.InvariantCulture, out hour) ||
                !int.TryParse(clock[1], NumberStyles.None, CultureInfo.InvariantCulture, out minute) ||
                (clock.Length == 3 && !int.TryParse(clock[2], NumberStyles.None, CultureInfo.InvariantCulture, out second)))
                return false;
            time = new TimeSpan(hour, minute, second);

            TimeSpan offset;
            if (!TryParseZone(parts.Length > 4 ? parts[4] : "GMT", out offset))
                return false;

            try
            {
                DateTimeOffset date = new DateTimeOffset(year, month, day, 0, 0, 0, offset).Add(time);
                result = date.LocalDateTime;
                return true;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        /// <summary>
        /// Reads RFC 3339 text ("2003-12-13T18:30:02Z", "2003-12-13T18:30:02.25+01:00") into
        /// local time. Returns false for text that is not such a date.
        /// </summary>
        internal static bool TryParseRfc3339DateTime(string text, out DateTime result)
        {
            result = DateTime.MinValue;
            DateTimeOffset date;
            if (string.IsNullOrEmpty(text) ||
                !DateTimeOffset.TryParse(text.Trim(), CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out date))
                return false;
            result = date.LocalDateTime;
            return true;
        }

        private static bool TryParseZone(string zone, out TimeSpan offset)
        {
            offset = TimeSpan.Zero;
            switch (zone.ToUpperInvariant())
            {
                case "GMT": case "UT": case "UTC": case "Z": return true;
                case "EST": offset = TimeSpan.FromHours(-5); return true;
                case "EDT": offset = TimeSpan.FromHours(-4); return true;
                case "CST": offset = TimeSpan.FromHours(-6); return true;
                case "CDT": offset = TimeSpan.FromHours(-5); return true;
                case "MST": offset = TimeSpan.FromHours(-7); return true;
                case "MDT": offset = TimeSpan.FromHours(-6); return true;
                case "PST": offset = TimeSpan.FromHours(-8); return true;
                case "PDT": offset = TimeSpan.FromHours(-7); return true;
            }

            int hhmm;
            if (zone.Length == 5 && (zone[0] == '+' || zone[0] == '-') &&
                int.TryParse(zone.Substring(1), NumberStyles.None, CultureInfo.InvariantCulture, out hhmm))
            {
                offset = new TimeSpan(hhmm / 100, hhmm % 100, 0);
                if (zone[0] == '-')
                    offset = offset.Negate();
                return true;
            }

            // Other zone names (military letters, local abbreviations) are read as GMT.
            return zone.Length > 0 && char.IsLetter(zone[0]);
        }
    }
}
