/*
 * Turns a point in time into a rough localized phrase, such as a number of minutes, hours, days,
 * months or years ago or from now. A static table maps upper bounds in minutes to formatting
 * functions. ToRelativeDate walks the table in ascending order and formats with the first bound
 * the elapsed time falls under.
 */
namespace Solbenex.Components.Common
{
	using System;

	public static class FuzzyTime
	{
		private static readonly System.Collections.Generic.Dictionary<double, Func<double, string, string>> mDict;
		static FuzzyTime()
		{
			mDict = new System.Collections.Generic.Dictionary<double, Func<double, string, string>>();
			mDict.Add(0.75, (mins, suffix) => Properties.Resources.FuzzyTimeJustNow);
			mDict.Add(1.5, (mins, suffix) => Properties.Resources.FuzzyTimeAboutAMinute + suffix);
			mDict.Add(45.0, (mins, suffix) => String.Format(Properties.Resources.FuzzyTimeXMinutes, Math.Round(mins)) + suffix);
			mDict.Add(90.0, (mins, suffix) => Properties.Resources.FuzzyTimeAboutAnHour + suffix);
			mDict.Add(1440.0, (mins, suffix) => String.Format(Properties.Resources.FuzzyTimeAboutXHours, Math.Round(Math.Abs(mins / 60))) + suffix);
			mDict.Add(2880.0, (mins, suffix) => Properties.Resources.FuzzyTimeADay + suffix);
			mDict.Add(43200.0, (mins, suffix) => String.Format(Properties.Resources.FuzzyTimeXDays, Math.Floor(Math.Abs(mins / 1440))) + suffix);
			mDict.Add(86400.0, (mins, suffix) => Properties.Resources.FuzzyTimeAboutAMonth + suffix);
			mDict.Add(525600.0, (mins, suffix) => String.Format(Properties.Resources.FuzzyTimeXMonths, Math.Floor(Math.Abs(mins / 43200))) + suffix);
			mDict.Add(1051200.0, (mins, suffix) => Properties.Resources.FuzzyTimeAboutAYear + suffix);
			mDict.Add(double.MaxValue, (mins, suffix) => String.Format(Properties.Resources.FuzzyTimeXYears, Math.Floor(Math.Abs(mins / 525600))) + suffix);
		}
		public static string ToRelativeDate(DateTime input)
		{
			// With the cutoff at double.MaxValue, the date format is never reached, because the
			// last bound catches any finite elapsed time first.
			return ToRelativeDate(input, double.MaxValue, String.Empty);
		}
		public static string ToRelativeDate(DateTime input, double cutoffMinutes, string cutoffDateformat)
		{
			string suffix;
			DateTime now = System.DateTime.Now;
			// Input is treated as UTC, and a local time would shift the result by the local
			// offset.
			TimeSpan elapsed = now.ToUniversalTime().Subtract(input);
			double mins = elapsed.TotalMinutes;
			if (mins < 0.0)
			{
				mins = Math.Abs(mins);
				suffix = " " + Properties.Resources.FuzzyTimeFromNow;
			}
			else
			{
				suffix = " " + Properties.Resources.FuzzyTimeAgo;
			}
			foreach (System.Collections.Generic.KeyValuePair<double, Func<double, string, string>> kvp in mDict)
			{
				// The bound is tested before the cutoff, so the entry whose key equals the cutoff
				// still applies; for example, with a cutoff of 1440 and mins 100, the 1440 entry
				// gives about 2 hours, while mins 3000 returns the formatted date.
				if (mins < kvp.Key)
				{
					return kvp.Value(mins, suffix);
				}
				if (kvp.Key >= cutoffMinutes)
				{
					return input.ToString(cutoffDateformat);
				}
			}
			return String.Empty;
		}
		
		public delegate TResult Func<T1, T2, TResult>(T1 arg1, T2 arg2);
	}
}
