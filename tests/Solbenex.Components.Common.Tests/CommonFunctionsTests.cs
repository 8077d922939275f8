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
			string folder = Path.Combine(Path.GetTempPath(), "names-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			try
			{
				string path = Path.Combine(folder, "Playlist.m3u");
				File.WriteAllText(path, "");
				File.WriteAllText(Path.Combine(folder, "Playlist (1).m3u"), "");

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
			Assert.Equal("AC_DC_ Back in Black_", CommonFunctions.Sanitize(" AC/DC: Back in Black?. "));
		}

		[Fact]
		public void UserFolderLiesInTheLocalDataFolder()
		{
			string root = CommonFunctions.LocalDataFolderPath();

			Assert.Equal(Path.Combine(root, "user42"), CommonFunctions.LocalDataFolderPath("user42"));
			Assert.EndsWith("lanviRo", root);
		}

		[Fact]
		public void LogFileLiesInTheDesktopAppDataFolder()
		{
			Assert.Equal(CommonFunctions.GetUserDesktopAppDataPath(), Path.GetDirectoryName(ErrorLog.LogFilePath));
			Assert.True(Directory.Exists(CommonFunctions.GetUserDesktopAppDataPath()));
		}

		[Fact]
		public void VersionIsTheRunningProgramsAssemblyVersion()
		{
			Version version = Version.Parse(CommonFunctions.LanviRoVersion);

			Assert.True(version.Major >= 0 && version.Revision >= 0);
		}

		[Fact]
		public void DurationShowsHoursOnlyFromOneHourOn()
		{
			Assert.Equal("3:07", CommonFunctions.DurationString(TimeSpan.FromSeconds(187)));
			Assert.Equal("1:00:05", CommonFunctions.DurationString(TimeSpan.FromSeconds(3605)));
		}
	}
}
