/*
 * Tests the podcast parser in two ways: on feeds downloaded through PodcastDownloadService from a
 * local WebServer, and on RSS built in memory and handed straight to RSSPodcastFactory. ParseRss
 * wraps the given items in a minimal channel that has only a title, so rules about missing channel
 * data can be checked. Results that depend on time are bounded by ParserUtilities.Now taken before
 * the parse and DateTime.Now taken after it.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using LanviRo.PodcastClient.Parser;
using Solbenex.Components.Common;
using Solbenex.PersistentMediaLibrary;
using LanviRo.Tests;
using Xunit;

namespace LanviRo.PodcastClient.Tests
{
	public class ParserTests
	{
		/// <summary>
		/// The channel carries only a title and the given items, and a fixed base address is passed
		/// with the stream; the enclosure test expects relative urls to be passed over.
		/// </summary>
		private static IPodcastData ParseRss(string channelContent)
		{
			string rss = "<?xml version=\"1.0\" encoding=\"utf-8\"?><rss version=\"2.0\"><channel><title>Rules</title>" +
				channelContent + "</channel></rss>";
			using (Stream stream = new MemoryStream(Encoding.UTF8.GetBytes(rss)))
			{
				return new RSSPodcastFactory().CreatePodcast(stream, new Uri("http://127.0.0.1/rules.rss"));
			}
		}

		[Fact]
		public void AtomFeedBecomesAPodcastWithItsMediaEntries()
		{
			using (WebServer server = new WebServer())
			{
				// Taken before the download as the lower bound; Now drops milliseconds, so it
				// cannot lie after the parse's own timestamp.
				DateTime before = ParserUtilities.Now();
				IPodcastData podcast = PodcastDownloadService.DownloadPodcast(server.Add("talks.atom", Feeds.Atom(server.BaseUri)));

				Assert.Equal("Local Talks", podcast.Name);
				Assert.Equal("Ann", podcast.Author);
				// Only one entry has media; the page-only entry is dropped.
				PodcastEpisode episode = Assert.Single(podcast);
				// The summary's markup is stripped from the synopsis.
				Assert.Equal("The first talk", episode.Synopsis);
				Assert.Equal(server.BaseUri + "opening.mp3", episode.SourceUri);
				Assert.Equal(server.BaseUri + "opening.jpg", episode.ThumbnailUri);
				// The entry has no published date, so it takes the time of the parse.
				Assert.InRange(episode.PublicationDate, before, DateTime.Now);
			}
		}

		[Fact]
		public void DocumentThatIsNoFeedIsNotSupported()
		{
			using (WebServer server = new WebServer())
			{
				string page = server.Add("page.html", "<html><body>Not a feed</body></html>");

				// An HTML page is neither RSS nor Atom, so the service reports it unsupported and
				// the download yields null.
				Assert.False(PodcastDownloadService.IsSupported(new Uri(page)));
				Assert.Null(PodcastDownloadService.DownloadPodcast(page));
			}
		}

		[Fact]
		public void LargestAbsoluteMediaEnclosureBecomesTheEpisode()
		{
			// Only the first item gives an episode. Its relative 9000-byte enclosure is skipped,
			// leaving 100 and 500, so the 500-byte m4a wins. The picture-only and relative-only
			// items give no episode.
			IPodcastData podcast = ParseRss(
				"<item><title>Two sizes</title>" +
				"<enclosure url=\"media/huge.mp3\" length=\"9000\" type=\"audio/mpeg\"/>" +
				"<enclosure url=\"http://127.0.0.1/low.mp3\" length=\"100\" type=\"audio/mpeg\"/>" +
				"<enclosure url=\"http://127.0.0.1/high.m4a\" length=\"500\" type=\"audio/mp4\"/></item>" +
				"<item><title>Cover</title><enclosure url=\"http://127.0.0.1/cover.jpg\" length=\"50\" type=\"image/jpeg\"/></item>" +
				"<item><title>Relative only</title><enclosure url=\"media/only.mp3\" length=\"50\" type=\"audio/mpeg\"/></item>");

			PodcastEpisode episode = Assert.Single(podcast);
			Assert.Equal("http://127.0.0.1/high.m4a", episode.SourceUri);
			Assert.Equal(500, episode.Size);
			Assert.Equal("audio/mp4", episode.ContentType);
		}

		[Fact]
		public void RssDatesMissingFromTheChannelAreNowButItemDatesAreKept()
		{
			DateTime before = ParserUtilities.Now();
			IPodcastData podcast = ParseRss(
				"<item><title>Undated</title><enclosure url=\"http://127.0.0.1/a.mp3\" length=\"1\" type=\"audio/mpeg\"/></item>");

			// With no channel date, LastUpdate is the time of the parse, while the undated item
			// keeps MinValue.
			Assert.InRange(podcast.LastUpdate, before, DateTime.Now);
			Assert.Equal(DateTime.MinValue, podcast.Single().PublicationDate);
		}

		[Fact]
		public void NowDropsSubSecondsAndMinAndMaxAreNoDates()
		{
			// Now drops sub-seconds, so its milliseconds are always zero; MinValue and MaxValue
			// both count as no date.
			Assert.Equal(0, ParserUtilities.Now().Millisecond);
			Assert.False(ParserUtilities.IsValidDate(DateTime.MinValue));
			Assert.False(ParserUtilities.IsValidDate(DateTime.MaxValue));
			Assert.True(ParserUtilities.IsValidDate(new DateTime(2003, 6, 10)));
		}
	}
}
