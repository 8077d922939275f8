/*
 * Tests the persistent media library on a new temp user with a temp music folder (TestLibrary),
 * and uses a local web server that serves RSS built by Rss for the podcast tests. The tests check
 * that tags are read from scanned MP3s and that media and playlists survive a reopen. They also
 * check that a song whose file is deleted leaves both the library and its playlist. The podcast
 * tests cover subscribing, updating a feed and the missing-episodes updater. Subscribed podcasts
 * are found through CreatedPlaylists, which the library's change listener fills.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Solbenex.Components.Common;
using LanviRo.Tests;
using Xunit;

namespace Solbenex.Repository.Tests
{
	public class LibraryTests
	{
		/// <summary>
		/// An RSS feed with one audio episode per title, each enclosure on the serving host.
		/// </summary>
		private static string Rss(string host, params string[] titles)
		{
			StringBuilder items = new StringBuilder();
			foreach (string title in titles)
			{
				// Each title becomes both the item title and the enclosure file name, with the
				// host put in front without a separator. For example, host "h/" and title "first"
				// give "h/first.mp3".
				items.Append("<item><title>" + title + "</title><pubDate>Mon, 09 Jun 2003 04:00:00 GMT</pubDate>" +
					"<enclosure url=\"" + host + title + ".mp3\" length=\"1000\" type=\"audio/mpeg\"/></item>");
			}
			// With no titles the channel has no items, which is how the quiet feed gets its empty
			// podcast.
			return "<?xml version=\"1.0\" encoding=\"utf-8\"?><rss version=\"2.0\"><channel>" +
				"<title>Local Show</title><link>" + host + "show</link><description>A local show</description>" +
				items + "</channel></rss>";
		}

		[Fact]
		public void MediaImportedFromTheMusicFolderCarryTheirTags()
		{
			using (TestLibrary library = new TestLibrary())
			{
				library.WriteMp3("song.mp3", "Blue Song", "The Band", "Blue Record");

				PersistentLibraryRepository repository = library.Open();

				IMedia song = repository.Media.Single();
				Assert.Equal(MediaType.Audio, song.Type);
				Assert.Equal("Blue Song", song.Title);
				Assert.Equal("The Band", song.Artist);
				Assert.Equal("Blue Record", song.Album);
				Assert.Equal("Blue Record", song.AlbumData.Name);
			}
		}

		[Fact]
		public void SongsAndPlaylistAreKeptFromOneStartToTheNextAndADeletedFilesSongGoes()
		{
			using (TestLibrary library = new TestLibrary())
			{
				library.WriteMp3("one.mp3", "One", "Band", "Record");
				string two = library.WriteMp3("two.mp3", "Two", "Band", "Record");
				PersistentLibraryRepository repository = library.Open();
				IPlaylist trip = repository.CreatePlaylist("Road trip", MediaCollectionType.Playlist);
				trip.Media = repository.Media.ToList();
				trip.Save();
				// Ids are taken in playlist order before the repository is closed, so they can be
				// compared after the reopen.
				string[] ids = trip.Media.Select(song => song.Id).ToArray();
				repository.Dispose();

				repository = library.Open();
				// The library's media order is not checked, so both sides are sorted, while the
				// playlist on the next line must keep its saved order.
				Assert.Equal(ids.OrderBy(id => id), repository.Media.Select(song => song.Id).OrderBy(id => id));
				Assert.Equal(ids, repository.Playlists.Single().Media.Select(song => song.Id));
				repository.Dispose();

				// Open scans again, so the missing file must take its song out of both the library
				// and the saved playlist.
				File.Delete(two);
				repository = library.Open();
				Assert.Equal(new[] { "One" }, repository.Media.Select(song => song.Title));
				Assert.Equal(new[] { "One" }, repository.Playlists.Single().Media.Select(song => song.Title));
			}
		}

		[Fact]
		public void PodcastUpdateAddsTheFeedsNewEpisodes()
		{
			using (WebServer server = new WebServer())
			using (TestLibrary library = new TestLibrary())
			{
				PersistentLibraryRepository repository = library.Open();
				Uri feed = new Uri(server.Add("show.rss", Rss(server.BaseUri, "first")));
				Assert.Equal(SubscriptionStatus.Successful, repository.Subscribe(feed));
				IPodcast podcast = library.CreatedPlaylists.OfType<IPodcast>().Single();
				Assert.Equal(new[] { "first" }, podcast.Select(episode => episode.Title).ToArray());

				// Serving new content under the same name adds a second episode to the subscribed
				// feed.
				server.Add("show.rss", Rss(server.BaseUri, "first", "second"));
				Assert.True(repository.UpdateSubscription(podcast, true));

				// The podcast is looked up again through one of its episodes, so the assertions
				// see what the repository now holds.
				IPodcast updated = repository.GetSubscriptionByEpisode(podcast.First());
				Assert.Equal("Local Show", updated.Name);
				Assert.Equal(new[] { "first", "second" }, updated.Select(episode => episode.Title).OrderBy(title => title).ToArray());
			}
		}

		[Fact]
		public void PodcastWithoutEpisodesLeavesNoEpisodeOfTheLastPodcastToDownload()
		{
			using (WebServer server = new WebServer())
			using (TestLibrary library = new TestLibrary())
			{
				PersistentLibraryRepository repository = library.Open();
				Assert.Equal(SubscriptionStatus.Successful, repository.Subscribe(new Uri(server.Add("show.rss", Rss(server.BaseUri, "first")))));
				Assert.Equal(SubscriptionStatus.Successful, repository.Subscribe(new Uri(server.Add("quiet.rss", Rss(server.BaseUri)))));
				// The two subscriptions are told apart only by their episode counts, one and zero.
				IPodcast show = library.CreatedPlaylists.OfType<IPodcast>().Single(podcast => podcast.Media.Count == 1);
				IPodcast quiet = library.CreatedPlaylists.OfType<IPodcast>().Single(podcast => podcast.Media.Count == 0);
				MissingEpisodesByPrefUpdater updater = new MissingEpisodesByPrefUpdater();

				show.AcceptUpdate(updater);
				Assert.Equal(new[] { "first" }, updater.MissingEpisodes.Select(episode => episode.Title).ToArray());
				// The same updater visits the empty podcast last, and its missing list must then
				// be empty instead of keeping "first".
				quiet.AcceptUpdate(updater);

				Assert.Empty(updater.MissingEpisodes);
			}
		}
	}
}
