/*
 * Checks three helpers in CommonFunctions: numbering a taken file name, turning a title into a
 * file name, and formatting a duration.
 */
using System;
using System.IO;
using Solbenex.Components.Common;
using Xunit;

namespace Solbenex.Components.Common.Tests
{
	public class CommonFunctionsTests
	{
		[Fact]
		public void NextAvailableFileNameNumbersATakenName()
		{
			// A new folder per run is removed in finally, even when an assertion fails.
			string folder = Path.Combine(Path.GetTempPath(), "names-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			try
			{
				string path = Path.Combine(folder, "Playlist.m3u");
				File.WriteAllText(path, "");
				File.WriteAllText(Path.Combine(folder, "Playlist (1).m3u"), "");

				// Playlist and Playlist (1) both exist, so the next free number is 2, placed
				// before the extension.
				Assert.Equal(Path.Combine(folder, "Playlist (2).m3u"), CommonFunctions.GetNextAvailableFileName(path));
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}

		[Fact]
		public void SanitizeMakesAFileNameOfATitle()
		{
			// The slash, colon and question mark become underscores. The outer spaces are trimmed
			// and the trailing dot is dropped.
			Assert.Equal("AC_DC_ Back in Black_", CommonFunctions.Sanitize(" AC/DC: Back in Black?. "));
		}

		[Fact]
		public void DurationShowsHoursOnlyFromOneHourOn()
		{
			// 187 seconds is 3 minutes 7 seconds, shown without hours. 3605 seconds reaches an
			// hour and shows as 1:00:05, with the minutes padded.
			Assert.Equal("3:07", CommonFunctions.DurationString(TimeSpan.FromSeconds(187)));
			Assert.Equal("1:00:05", CommonFunctions.DurationString(TimeSpan.FromSeconds(3605)));
		}
	}
}
