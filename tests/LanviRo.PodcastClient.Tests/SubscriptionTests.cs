/*
 * Checks subscribing to feeds through SubscriptionManager against a library database made for each
 * test in its own temp folder, with feeds served by a local WebServer. xunit builds a new instance
 * per test, so the constructor and Dispose run around every test. Dispose stops the server, closes
 * the session factory and only then deletes the folder. OPML files are read and written with
 * OpmlSerializer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LanviRo.PodcastClient.Parser;
using Solbenex.Components.Common;
using Solbenex.PersistentMediaLibrary;
using LanviRo.Tests;
using Xunit;

namespace LanviRo.PodcastClient.Tests
{
	/// <summary>
	/// Subscriptions stored in a library database made from the template in a temp folder, with
	/// feeds served from 127.0.0.1.
	/// </summary>
	public class SubscriptionTests : IDisposable
	{
		/// <summary>
		/// A unique folder per test instance, so each test starts with no subscriptions.
		/// </summary>
		private readonly string dbFolder = Path.Combine(Path.GetTempPath(), "podcastclient-" + Guid.NewGuid().ToString("N"));
		private readonly PLSessionFactory sessionFactory;
		private readonly SubscriptionManager manager;
		private readonly WebServer server = new WebServer();

		public SubscriptionTests()
		{
			// The session factory holds the database in dbFolder, and the manager stores
			// subscriptions through it.
			sessionFactory = new PLSessionFactory(dbFolder, null);
			manager = new SubscriptionManager(sessionFactory);
		}

		public void Dispose()
		{
			// The folder is deleted last, after the server and session factory that use it are
			// closed.
			server.Dispose();
			sessionFactory.Dispose();
			Directory.Delete(dbFolder, true);
		}

		[Fact]
		public void RssFeedIsSubscribedToAndItsEpisodesListed()
		{
			Uri feed = new Uri(server.Add("radio.rss", Feeds.Rss(server.BaseUri)));

			IPodcastData podcast;
			// A first subscribe fetches and parses the feed and returns the podcast.
			Assert.Equal(SubscriptionStatus.Successful, manager.Subscribe(feed, out podcast));
			Assert.Equal("Local Radio", podcast.Name);
			Assert.Equal(server.BaseUri + "cover.jpg", podcast.Image.ImageUrl.AbsoluteUri);
			// The media-less item is left out, and the first title's markup is stripped.
			Assert.Equal(new[] { "First show", "Second show" }, podcast.Select(episode => episode.Title).ToArray());
			// The description's "&amp;amp;" decodes once as XML to "&amp;" and once more to "&".
			Assert.Equal("Talk & music", podcast.First().Synopsis);
			Assert.Equal(new[] { MediaType.Audio, MediaType.Video }, podcast.Select(episode => episode.Type).ToArray());

			IPodcastData stored;
			// The same address again is refused as already subscribed, and the saved podcast is
			// returned with its episode addresses.
			Assert.Equal(SubscriptionStatus.AlreadySubscribed, manager.Subscribe(feed, out stored));
			Assert.Equal(new[] { server.BaseUri + "first.mp3", server.BaseUri + "second.mp4" },
				stored.Select(episode => episode.SourceUri).ToArray());
			Assert.True(manager.HasSubscriptions());
		}

		[Fact]
		public void MissingFeedIsAnInvalidFeed()
		{
			IPodcastData podcast;
			// The server has nothing at gone.rss, so the feed is invalid, nothing is returned and
			// nothing is stored.
			Assert.Equal(SubscriptionStatus.InvalidFeed, manager.Subscribe(new Uri(server.BaseUri + "gone.rss"), out podcast));
			Assert.Null(podcast);
			Assert.False(manager.HasSubscriptions());
		}

		[Fact]
		public void OpmlFileIsImportedIntoSubscriptionsAndExportedAgain()
		{
			string rss = server.Add("radio.rss", Feeds.Rss(server.BaseUri));
			string atom = server.Add("talks.atom", Feeds.Atom(server.BaseUri));
			// The OPML file lists both served feeds by their addresses.
			string import = Path.Combine(dbFolder, "import.opml");
			File.WriteAllText(import,
				"<?xml version=\"1.0\"?><opml version=\"1.0\" xmlns=\"http://www.lanviro.com/opml\">" +
				"<head><title>Feeds</title></head><body>" +
				"<outline type=\"rss\" text=\"Radio\" xmlUrl=\"" + rss + "\"/>" +
				"<outline type=\"rss\" text=\"Talks\" xmlUrl=\"" + atom + "\"/>" +
				"</body></opml>");

			foreach (Outline outline in OpmlSerializer.Deserialize(import).body)
			{
				IPodcastData podcast;
				Assert.Equal(SubscriptionStatus.Successful, manager.Subscribe(new Uri(outline.xmlUrl), out podcast));
			}

			// The export reads back as OPML. Its titles come from the feeds, not from the outline
			// text, and both lists are sorted so the export order does not matter.
			Opml exported = OpmlSerializer.Deserialize(SubscriptionManager.ExportSubscriptionsAsOpml(manager.GetAllSubscriptions()));
			Assert.Equal(new[] { rss, atom }, exported.body.Select(outline => outline.xmlUrl).OrderBy(url => url).ToArray());
			Assert.Equal(new[] { "Local Radio", "Local Talks" }, exported.body.Select(outline => outline.title).OrderBy(title => title).ToArray());
		}
	}
}
