/*
 * Runs the library's jobs end to end on a TestLibrary: folder import with album inference,
 * playlist edits, the two delete modes, re-adding a deleted file, podcast storage, M3U export,
 * iTunes playlist import and schema migration. Each test gets a fresh SQLite database, media
 * folder and session factory, and disposes them at the end. Songs are written as tagged MP3 files.
 * Results are read back through the data-access classes on the same session factory, so each
 * assert checks what the database holds. WriteITunesLibrary and AppendTrack build the iTunes XML
 * file that the iTunes test points XmlLibrary at.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Solbenex.Components.Common;
using Solbenex.Components.iTunes;
using Solbenex.PersistentMediaLibrary;
using NHibernate;
using Xunit;

namespace PersistentMediaLibrary.Tests
{
	/// <summary>
	/// The jobs the library database serves, each through the real classes on a SQLite file.
	/// </summary>
	public class LibraryJobTests
	{
		[Fact]
		public void FolderImportStoresTheMediaWithTheirAlbum()
		{
			using (var library = new TestLibrary())
			{
				library.WriteMp3("one.mp3", "One", "Band", "Record");
				library.WriteMp3("two.mp3", "Two", "Band", "Record");
				// A non-media file: the progress counts it, yet only the two songs are stored.
				File.WriteAllText(Path.Combine(library.MediaFolder, "notes.txt"), "not media");
				// Collects the index argument of each progress report, in order.
				var reports = new List<int>();
				// Empty dictionaries are passed, so the importer starts with none of their media
				// or albums known.
				var importer = new FileSystemImporter(library.MediaFolder, library.SessionFactory, MediaType.Audio,
					new Dictionary<string, MediaData>(), null, null, new Dictionary<string, IAlbumData>());

				importer.Scan(new PLProgress((p, message, index, total) => reports.Add(index)));

				// The database was created by this TestLibrary, so the factory reports it as new.
				Assert.True(library.SessionFactory.IsNewDb);
				IList<MediaData> media = new MediaDataAccess(library.SessionFactory).GetAllNotDeleted<MediaData>();
				Assert.Equal(new[] { "One", "Two" }, media.Select(m => m.Metadata.Title).OrderBy(t => t));
				Assert.All(media, m => Assert.Equal(MediaType.Audio, m.Type));
				// Both tracks by one artist: the album artist is inferred and the album shared.
				Assert.Single(media.Select(m => m.AlbumData.Id).Distinct());
				Assert.Equal("Band", media[0].AlbumData.Artist);
				// Three files seen, then the final report fills the bar to the total.
				Assert.Equal(new[] { 0, 1, 2, 3 }, reports);
			}
		}

		[Fact]
		public void FolderImportPutsAnAlbumOfTwoArtistsUnderVariousArtists()
		{
			using (var library = new TestLibrary())
			{
				library.WriteMp3("one.mp3", "One", "Band", "Record");
				library.WriteMp3("two.mp3", "Two", "Band", "Record");
				// A third track on the same album "Record" by another artist, "Guest", so the
				// album has two artists.
				library.WriteMp3("three.mp3", "Three", "Guest", "Record");
				var importer = new FileSystemImporter(library.MediaFolder, library.SessionFactory, MediaType.Audio,
					new Dictionary<string, MediaData>(), null, null, new Dictionary<string, IAlbumData>());

				// Scan also runs with null for the progress.
				importer.Scan(null);

				IList<MediaData> media = new MediaDataAccess(library.SessionFactory).GetAllNotDeleted<MediaData>();
				Assert.Equal(3, media.Count);
				Assert.All(media, m => Assert.Equal("Various Artists", m.AlbumData.Artist));
			}
		}

		[Fact]
		public void PlaylistTakesAddsReordersAndRemovals()
		{
			using (var library = new TestLibrary())
			{
				// SaveMedia stores three media and returns them in the order given: a, b, c.
				List<MediaData> media = library.SaveMedia("a.mp3", "b.mp3", "c.mp3");
				var playlists = new PlaylistDataAccess(library.SessionFactory);
				var playlist = new PlaylistData { Name = "Mix", ImportId = Guid.NewGuid().ToString() };
				playlists.SaveOrUpdate(playlist);

				playlists.AddMedia(playlist.Id, media);
				PlaylistData stored = playlists.GetById(playlist.Id);
				MediaData first = stored.MediaDataList[0];
				// After AddMedia the list is a, b, c. Moving the first to the end gives b, c, a,
				// which is saved. Removing b then leaves c, a, that is media[2] and media[0].
				stored.MediaDataList.RemoveAt(0);
				stored.MediaDataList.Add(first);
				playlists.SaveOrUpdate(stored);
				playlists.RemoveMedia(playlist.Id, media[1]);

				Assert.Equal(new[] { media[2].Id, media[0].Id }, playlists.GetMedia(playlist.Id).Select(m => m.Id));
			}
		}

		[Fact]
		public void DeletedMediaIsGoneFromTheNextQuery()
		{
			using (var library = new TestLibrary())
			{
				List<MediaData> media = library.SaveMedia("keep.mp3", "hide.mp3", "drop.mp3");
				var playlists = new PlaylistDataAccess(library.SessionFactory);
				var playlist = new PlaylistData { Name = "All", ImportId = Guid.NewGuid().ToString() };
				playlists.SaveOrUpdate(playlist);
				playlists.AddMedia(playlist.Id, media);
				var access = new MediaDataAccess(library.SessionFactory);

				// "hide" is only marked deleted, while "drop" leaves the library. The marked one
				// then shows in GetDeletedMedia, the removed one is not found by id at all, and
				// the playlist drops both.
				access.Delete(media[1], DeleteOption.MarkAsDeletedOnly);
				access.Delete(new[] { media[2] }, DeleteOption.CompletelyFromLibrary, null);

				Assert.Equal(new[] { media[0].Id }, access.GetAllNotDeleted<MediaData>().Select(m => m.Id));
				Assert.Equal(new[] { media[1].Id }, access.GetDeletedMedia<MediaData>().Select(m => m.Id));
				Assert.Null(access.GetById<MediaData>(media[2].Id));
				Assert.Equal(new[] { media[0].Id }, playlists.GetMedia(playlist.Id).Select(m => m.Id));
			}
		}

		[Fact]
		public void DeletedMediaIsAddedAgainFromItsFile()
		{
			using (var library = new TestLibrary())
			{
				string path = library.WriteMp3("song.mp3", "Song", "Singer", "Record");
				var access = new MediaDataAccess(library.SessionFactory);
				// The first add returns the stored media, which is marked deleted at once, so the
				// database holds a deleted row for this path.
				access.Delete(FileSystemImporter.AddMediaDataFromFile(path, null, library.SessionFactory, false, null), DeleteOption.MarkAsDeletedOnly);

				// The re-add runs on another thread and is waited on for 30 seconds, so a hang
				// fails the test instead of blocking it.
				var adding = Task.Run(() => FileSystemImporter.AddMediaDataFromFile(path, null, library.SessionFactory, true, null));

				Assert.True(adding.Wait(TimeSpan.FromSeconds(30)), "the add never ended");
				// Only the media returned by the re-add is listed, and nothing is deleted, so no
				// deleted row is left beside it.
				Assert.Equal(new[] { adding.Result.Id }, access.GetAllNotDeleted<MediaData>().Select(m => m.Id));
				Assert.Empty(access.GetDeletedMedia<MediaData>());
				Assert.True(File.Exists(path));
			}
		}

		[Fact]
		public void PodcastIsStoredWithEpisodesAndPreference()
		{
			using (var library = new TestLibrary())
			{
				// The feed's AbsoluteUri is stored as the podcast's Url, and GetByUri finds the
				// podcast by it.
				var feed = new Uri("http://127.0.0.1/feed.xml");
				var podcast = new Podcast
				{
					Name = "<b>Morning</b> Show",
					ImportId = Guid.NewGuid().ToString(),
					Url = feed.AbsoluteUri,
					Image = new PodcastThumbnail(new Uri("http://127.0.0.1/cover.jpg"), "Cover", null),
					SubscriptionPreference = new SubscriptionPreference { StrategyQuantity = 5, UpdateStrategy = UpdateStrategyData.KeepUnplayedEpisodes },
				};
				foreach (string title in new[] { "Episode 1", "Episode 2" })
				{
					podcast.Add(new PodcastEpisode
					{
						Uri = PLImporterUtil.MakeFakeMediaDataUri().ToString(),
						Type = MediaType.Audio,
						Title = title,
						PublicationDate = new DateTime(2020, 5, 1),
					});
				}
				var access = new PodcastAccess(library.SessionFactory);

				access.Create(podcast);

				var stored = (Podcast)access.GetByUri(feed);
				// The markup in the name is gone once stored.
				Assert.Equal("Morning Show", stored.Name);
				Assert.Equal(new[] { "Episode 1", "Episode 2" }, stored.Select(e => e.Title));
				Assert.Equal(5, stored.SubscriptionPreference.StrategyQuantity);
				Assert.Equal(UpdateStrategyData.KeepUnplayedEpisodes, stored.SubscriptionPreference.UpdateStrategy);
				Assert.Equal("Cover", stored.Image.Alt);
				// An episode's id leads back to the podcast that holds it.
				Assert.Equal(stored.Id, access.GetPodcastIdByEpisodeId(stored.First().Id));
			}
		}

		[Fact]
		public void PlaylistIsExportedAsM3u()
		{
			using (var library = new TestLibrary())
			{
				string path = library.WriteMp3("song.mp3", "Song", "Singer", "Record");
				MediaData media = FileSystemImporter.AddMediaDataFromFile(path, null, library.SessionFactory, false, null);
				var playlists = new PlaylistDataAccess(library.SessionFactory);
				// The slash in the name cannot stand in a file name as it is; Single below asserts
				// that the export still writes exactly one .m3u file.
				var playlist = new PlaylistData { Name = "Road/Trip", ImportId = Guid.NewGuid().ToString() };
				playlist.MediaDataList.Add(media);
				playlists.SaveOrUpdate(playlist);
				string output = Path.Combine(library.Root, "Export");
				Directory.CreateDirectory(output);

				new M3UExporter(playlists, output).ExportPlaylists();

				string m3u = Directory.GetFiles(output, "*.m3u").Single();
				using (var stream = File.OpenRead(m3u))
				{
					// The one entry holds the song's full path and an "artist - title" name taken
					// from its tags.
					M3u.Item item = M3u.Read(stream).Single();
					Assert.Equal(path, item.FilePath);
					Assert.Equal("Singer - Song", item.EntryName);
				}
			}
		}

		[Fact]
		public void ITunesPlaylistsAreImportedFromTheLibraryFile()
		{
			using (var library = new TestLibrary())
			{
				// The path is set on XmlLibrary's static property before the importer is built and
				// run.
				XmlLibrary.XmlLibraryFilePath = WriteITunesLibrary(library);
				var importer = new iTunesImporter(library.SessionFactory, null, null, null, null, null);

				importer.ReimportPlaylists(null, null);

				// The playlist is found by "ITunes." plus its persistent id.
				PlaylistData playlist = new PlaylistDataAccess(library.SessionFactory).GetByImportId("ITunes.B0000000000000B1");
				Assert.Equal("Road Trip", playlist.Name);
				Assert.True(playlist.Imported);
				// The application ids are "itunes." plus each track's persistent id. Road Trip's
				// order, track 2 then track 1, is kept, and track 1's play count of 4 comes along
				// with it.
				Assert.Equal(new[] { "itunes.A0000000000000A2", "itunes.A0000000000000A1" }, playlist.MediaDataList.Select(m => m.ApplicationId));
				Assert.Equal(4, playlist.MediaDataList[1].PlayCount);
			}
		}

		[Fact]
		public void OlderSchemaIsFoundAndBroughtUpToDate()
		{
			using (var library = new TestLibrary())
			{
				// Opens a connection that skips the schema check, to alter the tables directly.
				using (ISession session = library.SessionFactory.OpenSessionWithoutCheckingSchema())
				using (IDbCommand command = session.Connection.CreateCommand())
				{
					// Drops the AlbumData table and sets the stored schema version back to 15, so
					// the file looks like an older database.
					command.CommandText = "DROP TABLE AlbumData; UPDATE DatabaseInfo SET Value = '15' WHERE \"Key\" = 'SchemaVersion';";
					command.ExecuteNonQuery();
				}
				library.SessionFactory.Dispose();
				// A new factory on the same folder checks the schema afresh; it is stored in the
				// library so that it is the one the library now holds.
				var sessionFactory = library.SessionFactory = new PLSessionFactory(library.DbFolder, null);

				Assert.True(sessionFactory.IsSchemaUpdateRequired());
				sessionFactory.CheckAndMigrateSchemaIfNeeded();

				// Migration sets the version to SchemaVersionCorrino. Saving an album and finding
				// it by its computed id shows the AlbumData table is back.
				Assert.True(sessionFactory.SchemaUpdated);
				Assert.Equal(DatabaseInfoSettings.SchemaVersionCorrino, sessionFactory.GetActualSchemaVersion());
				Assert.False(sessionFactory.IsSchemaUpdateRequired());
				var albums = new AlbumDataAccess(sessionFactory);
				albums.SaveOrUpdate(new AlbumData { Name = "Record", Artist = "Band" });
				Assert.Equal("Band", albums.GetByAlbumId(AlbumUtility.ComputeAlbumId("Band", "Record")).Artist);
			}
		}

		/// <summary>
		/// An iTunes Library XML file with two tracks in the test's media folder, the library
		/// playlist and a playlist "Road Trip" holding the second track, then the first.
		/// </summary>
		internal static string WriteITunesLibrary(TestLibrary library)
		{
			// Both songs are by Band on Record, in the test's media folder.
			string one = library.WriteMp3("one.mp3", "One", "Band", "Record");
			string two = library.WriteMp3("two.mp3", "Two", "Band", "Record");
			var xml = new StringBuilder();
			xml.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<plist version=\"1.0\"><dict>");
			xml.Append("<key>Application Version</key><string>9.2</string><key>Tracks</key><dict>");
			// Track 1 has 4 plays and track 2 none, so the import's play count can be checked on
			// one entry.
			AppendTrack(xml, 1, "A0000000000000A1", "One", one, 4);
			AppendTrack(xml, 2, "A0000000000000A2", "Two", two, 0);
			xml.Append("</dict><key>Playlists</key><array>");
			// The master "Library" playlist, holding both tracks in order 1, 2; the test looks up
			// only Road Trip.
			xml.Append("<dict><key>Name</key><string>Library</string><key>Master</key><true/>");
			xml.Append("<key>Playlist Persistent ID</key><string>B0000000000000B0</string>");
			xml.Append("<key>Playlist Items</key><array><dict><key>Track ID</key><integer>1</integer></dict>");
			xml.Append("<dict><key>Track ID</key><integer>2</integer></dict></array></dict>");
			// Road Trip lists track 2 before track 1.
			xml.Append("<dict><key>Name</key><string>Road Trip</string>");
			xml.Append("<key>Playlist Persistent ID</key><string>B0000000000000B1</string>");
			xml.Append("<key>Playlist Items</key><array><dict><key>Track ID</key><integer>2</integer></dict>");
			xml.Append("<dict><key>Track ID</key><integer>1</integer></dict></array></dict>");
			xml.Append("</array></dict></plist>");
			string path = Path.Combine(library.Root, "iTunes Music Library.xml");
			File.WriteAllText(path, xml.ToString());
			return path;
		}

		private static void AppendTrack(StringBuilder xml, int id, string persistentId, string name, string path, int playCount)
		{
			// The track id is both the key in the Tracks dict and the Track ID that playlist items
			// refer to.
			xml.AppendFormat("<key>{0}</key><dict><key>Track ID</key><integer>{0}</integer>", id);
			xml.AppendFormat("<key>Name</key><string>{0}</string><key>Artist</key><string>Band</string>", name);
			xml.Append("<key>Album</key><string>Record</string><key>Kind</key><string>MPEG audio file</string>");
			xml.AppendFormat("<key>Total Time</key><integer>261</integer><key>Play Count</key><integer>{0}</integer>", playCount);
			xml.AppendFormat("<key>Persistent ID</key><string>{0}</string>", persistentId);
			// The location is the file URI built from the song's path.
			xml.AppendFormat("<key>Location</key><string>{0}</string></dict>", new Uri(path).AbsoluteUri);
		}
	}
}
