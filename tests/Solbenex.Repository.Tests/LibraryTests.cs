using System;
using System.Linq;
using Solbenex.Components.Common;
using Xunit;

namespace Solbenex.Repository.Tests
{
	public class LibraryTests
	{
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
		public void PodcastUpdateAddsTheFeedsNewEpisodes()
		{
			using (FeedServer server = new FeedServer())
			using (TestLibrary library = new TestLibrary())
			{
				PersistentLibraryRepository repository = library.Open();
				Uri feed = new Uri(server.Add("show.rss", FeedServer.Rss(server.BaseUri, "first")));
				Assert.Equal(SubscriptionStatus.Successful, repository.Subscribe(feed));
				IPodcast podcast = library.CreatedPlaylists.OfType<IPodcast>().Single();
				Assert.Equal(new[] { "first" }, podcast.Select(episode => episode.Title).ToArray());

				server.Add("show.rss", FeedServer.Rss(server.BaseUri, "first", "second"));
				Assert.True(repository.UpdateSubscription(podcast, true));

				IPodcast updated = repository.GetSubscriptionByEpisode(podcast.First());
				Assert.Equal("Local Show", updated.Name);
				Assert.Equal(new[] { "first", "second" }, updated.Select(episode => episode.Title).OrderBy(title => title).ToArray());
			}
		}
	}
}
