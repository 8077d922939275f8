/*
 * Checks LocalDatabase against an old-format SQL Server Compact settings file, which each test
 * builds in its own temporary folder. MakeOldDatabase creates the two tables LocalDatabase reads:
 * an application-setting table and a user-detail table. It fills them and returns the folder.
 * SetLocalDBPath must be given that folder before any read or write.
 */
using System;
using System.Data.SqlServerCe;
using System.IO;
using LanviRo.Infrastructure.Data;
using LanviRo.Tests;
using Xunit;

namespace LanviRo.Infrastructure.Data.Tests
{
	public class LocalDatabaseTests
	{
		/// <summary>
		/// An id used only as a setting key in these tests.
		/// </summary>
		private const string YouTubeTokenId = "5f0c7a61-3d1e-4d8a-9a57-0c1f8e2b7d44";

		/// <summary>
		/// Makes a folder holding an old settings database written through the SQL Server Compact
		/// stand-in: one setting per (id, value) pair and one user with an audio folder.
		/// </summary>
		private static string MakeOldDatabase(string audioPath, params string[] settings)
		{
			// A fresh GUID-named folder per call keeps tests from sharing a database file.
			string folder = Path.Combine(Path.GetTempPath(), "LocalDatabaseTests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			// The file takes the name LocalDatabase looks for, so only the folder needs to be
			// passed later.
			string sdfPath = Path.Combine(folder, LocalDatabase.LocalDatabaseName);
			File.Create(sdfPath).Dispose();

			using (SqlCeConnection connection = new SqlCeConnection("Data Source=\"" + sdfPath + "\""))
			{
				connection.Open();
				Sql.Execute(connection, "Create Table ApplicationSetting (AS_ID nvarchar(36) primary key, AS_Name nvarchar(100), AS_Value ntext, AS_Description ntext)");
				Sql.Execute(connection, "Create Table dtUserDetail (DUD_DTUserID nvarchar(36), DUD_UserName nvarchar(100), DUD_Email nvarchar(100), DUD_Gender nchar(1), " +
					"DUD_Password nvarchar(100), DUD_Thumbnail image, DUD_ThumbnailUpdatedOn datetime, DUD_ThumbnailSourceID nvarchar(36), DUD_AudioPath ntext, " +
					"DUD_VideoPath ntext, DUD_PhotoPath ntext, DUD_IsAutoDownloadContent bit, DUD_LanguageID nvarchar(36), DUD_ContentEmailNoticeInterval int)");
				// Settings come as flat pairs: the even index is the id, which is also stored as
				// the name, and the odd index is the value. An odd count would index past the end.
				for (int i = 0; i < settings.Length; i += 2)
				{
					Sql.Execute(connection, "Insert Into ApplicationSetting (AS_ID, AS_Name, AS_Value) Values (@id, @id, @value)", "@id", settings[i], "@value", settings[i + 1]);
				}
				// One user row with a random id. Only the audio path column is filled, and it may
				// be null.
				Sql.Execute(connection, "Insert Into dtUserDetail (DUD_DTUserID, DUD_AudioPath) Values (@user, @audio)", "@user", Guid.NewGuid().ToString(), "@audio", audioPath);
			}
			return folder;
		}

		[Fact]
		public void OldSettingsAreReadFromTheSqlServerCompactDatabase()
		{
			string folder = MakeOldDatabase(@"C:\Music", LocalDatabase.VersionSettingId, "2.0.1", YouTubeTokenId, "yt-token");
			LocalDatabase database = new LocalDatabase();

			Assert.True(database.SetLocalDBPath(folder));
			Assert.Equal("2.0.1", database.LocalVersion());
			Assert.Equal("yt-token", database.GetApplicationSetting(YouTubeTokenId));
			// An id with no row reads as null rather than throwing.
			Assert.Null(database.GetApplicationSetting(Guid.NewGuid().ToString()));
			Assert.Equal(@"C:\Music", database.LoadMediaPath().AudioPath);
		}

		[Fact]
		public void UpdateApplicationSettingInsertsThenUpdates()
		{
			LocalDatabase database = new LocalDatabase();
			database.SetLocalDBPath(MakeOldDatabase(null));

			database.UpdateApplicationSetting(YouTubeTokenId, "first", "YouTubeToken");
			// The second call must update the row the first one inserted. The apostrophe checks
			// that the value goes through intact.
			database.UpdateApplicationSetting(YouTubeTokenId, "O'Brien", "YouTubeToken");

			Assert.Equal("O'Brien", database.GetApplicationSetting(YouTubeTokenId));
		}

		[Fact]
		public void MissingDatabaseGivesNoLockAndFailsToRead()
		{
			LocalDatabase database = new LocalDatabase();

			// A folder that was never created makes SetLocalDBPath return false, and later reads
			// throw DatabaseException.
			Assert.False(database.SetLocalDBPath(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))));
			Assert.Throws<DatabaseException>(() => database.GetApplicationSetting(LocalDatabase.VersionSettingId));
		}
	}
}
