/*
 * Builds two feed documents as strings, one RSS and one Atom, with every link placed under the
 * given host so the tests' web server serves both the feed and the media it names. The host is
 * joined to the file names as it is, so it must end with a slash.
 */
namespace LanviRo.PodcastClient.Tests
{
	/// <summary>
	/// Feed documents the tests serve; media addresses point at the serving host.
	/// </summary>
	internal static class Feeds
	{
		/// <summary>
		/// The channel has three items: audio with an HTML-escaped title and a doubly escaped
		/// ampersand in its description, video, and one with no media, which the subscription test
		/// expects to be left out.
		/// </summary>
		public static string Rss(string host)
		{
			return "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
				"<rss version=\"2.0\" xmlns:itunes=\"http://www.itunes.com/dtds/podcast-1.0.dtd\"><channel>" +
				"<title>Local Radio</title><link>" + host + "radio</link><description>Shows from a local server</description>" +
				"<language>en-us</language><pubDate>Tue, 10 Jun 2003 04:00:00 GMT</pubDate>" +
				"<itunes:image href=\"" + host + "cover.jpg\"/>" +
				"<item><title>First &lt;b&gt;show&lt;/b&gt;</title><description>Talk &amp;amp; music</description>" +
				"<pubDate>Mon, 09 Jun 2003 04:00:00 GMT</pubDate>" +
				"<enclosure url=\"" + host + "first.mp3\" length=\"1000\" type=\"audio/mpeg\"/></item>" +
				"<item><title>Second show</title><enclosure url=\"" + host + "second.mp4\" length=\"2000\" type=\"video/mp4\"/></item>" +
				"<item><title>Notes only</title><description>No media</description></item>" +
				"</channel></rss>";
		}

		/// <summary>
		/// One entry links audio as its enclosure and a picture as related. The other links only a
		/// page, and the parser test expects it not to become an episode.
		/// </summary>
		public static string Atom(string host)
		{
			return "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
				"<feed xmlns=\"http://www.w3.org/2005/Atom\" xml:lang=\"en\">" +
				"<title>Local Talks</title><subtitle>Talks from a local server</subtitle>" +
				"<link href=\"" + host + "talks\"/><updated>2003-12-13T18:30:02Z</updated>" +
				"<author><name>Ann</name></author>" +
				"<entry><title>Opening talk</title><summary>The &lt;i&gt;first&lt;/i&gt; talk</summary>" +
				"<link rel=\"enclosure\" type=\"audio/mpeg\" href=\"" + host + "opening.mp3\"/>" +
				"<link rel=\"related\" href=\"" + host + "opening.jpg\"/></entry>" +
				"<entry><title>Article</title><link href=\"" + host + "article.html\"/></entry>" +
				"</feed>";
		}
	}
}
