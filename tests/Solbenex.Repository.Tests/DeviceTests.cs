/*
 * Tests a stick used as a media repository. Each test writes tagged MP3s with TestHelpers, opens
 * the stick with stick.Open and, where it reads the listing, first waits until the media show up
 * before acting on them. Songs from a TestLibrary are copied across with
 * Utilities.InsertMediaSansTranscode and checked two ways: as files under music/artist/album and
 * as rows read through RecordOf. xUnit builds a new instance per test, so each test gets its own
 * stick, which Dispose releases.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Solbenex.Components.Common;
using LanviRo.Tests;
using Xunit;

namespace Solbenex.Repository.Tests
{
	public class DeviceTests : IDisposable
	{
		private readonly TestStick stick = new TestStick();
		public void Dispose()
		{
			stick.Dispose();
		}

		/// <summary>
		/// The media's row in the stick's database, read under the repository's lock: the scan takes
		/// it too when it closes and reopens the database at its end.
		/// </summary>
		private static MediaRecord RecordOf(ProxyMediaRepository repository, string mediaId)
		{
			MediaRecord record = null;
			// The lambda assigns the captured local, so null comes back when no row matches, which
			// the delete test depends on.
			repository.Transact(session => record = repository.Database.GetByMediaId<MediaRecord>(session, mediaId));
			return record;
		}

		[Fact]
		public void StickOpensAsADeviceRepositoryListingItsMedia()
		{
			TestHelpers.WriteMp3(Path.Combine(stick.Folder, "music", "band", "record"), "tune.mp3", "Tune", "band", "record");

			ProxyMediaRepository repository = stick.Open();

			// Media fills in only after the scan, so the asserts below would race without this
			// wait, which gives up after 30 seconds.
			Assert.True(TestHelpers.WaitFor(() => repository.Media.Any()), "timed out");
			IMedia tune = repository.Media.Single();
			Assert.Equal("tune.mp3", tune.FileName);
			Assert.Equal(MediaType.Audio, tune.Type);
			Assert.IsType<DeviceRepository>(repository.RealRepository);
		}

		[Fact]
		public void PodcastWithoutArtworkIsSavedOnTheStick()
		{
			TestHelpers.WriteMp3(Path.Combine(stick.Folder, "music", "news", "news"), "episode.mp3", "Episode", "news", "news");
			ProxyMediaRepository repository = stick.Open();
			Assert.True(TestHelpers.WaitFor(() => repository.Media.Any()), "timed out");

			IPodcast podcast = repository.CreatePodcast("News");
			podcast.Url = "http://example.com/news.xml";
			podcast.Media = repository.Media.ToList();
			podcast.Save();

			IPodcast saved = repository.GetPodcastsBySignature("http://example.com/news.xml").Single();
			Assert.Equal("News", saved.Name);
			Assert.Equal(new[] { "episode.mp3" }, saved.Media.Select(media => media.FileName).ToArray());
		}

		[Fact]
		public void LibrarySongIsCopiedOntoTheStickAndDeletedAgain()
		{
			using (TestLibrary library = new TestLibrary())
			{
				library.WriteMp3("song.mp3", "Song", "singer", "album");
				IMedia song = library.Open().Media.Single();
				ProxyMediaRepository repository = stick.Open();

				IMedia copy = Utilities.InsertMediaSansTranscode(song, repository, null);

				// The expected path comes from the artist and album tags (singer, album), not from
				// where the library file lay.
				string file = Path.Combine(stick.Folder, "music", "singer", "album", "song.mp3");
				Assert.True(File.Exists(file));
				Assert.Same(copy, repository.GetMedia(copy.Id));
				MediaRecord record = RecordOf(repository, copy.Id);
				Assert.Equal("Song", record.Title);
				Assert.Equal("singer", record.ArtistRecord.Name);

				// Delete gives back the media it removed, here just the copy.
				Assert.Equal(new[] { copy }, repository.Delete(new List<IMedia> { copy }, null));
				Assert.False(File.Exists(file));
				Assert.Null(RecordOf(repository, copy.Id));
			}
		}

		[Fact]
		public void LibrarySongCopiedOntoTheStickKeepsItsDiscInTheTrackNumber()
		{
			using (TestLibrary library = new TestLibrary())
			{
				string path = library.WriteMp3("second.mp3", "Second", "duo", "double");
				using (TagLib.File file = TagLib.File.Create(path))
				{
					file.Tag.Disc = 2;
					file.Tag.Track = 3;
					file.Save();
				}
				IMedia song = library.Open().Media.Single();
				ProxyMediaRepository repository = stick.Open();

				IMedia copy = Utilities.InsertMediaSansTranscode(song, repository, null);

				// Disc 2 and track 3 are expected as 2003, with the disc in the thousands place
				// ahead of the track.
				Assert.Equal(2003, RecordOf(repository, copy.Id).TrackNumber);
			}
		}
	}
}
