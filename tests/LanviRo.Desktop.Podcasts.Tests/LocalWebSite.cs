using System;
using System.Text;
using LanviRo.Tests;

namespace LanviRo.Desktop.Podcasts.Tests
{
    /// <summary>
    /// Serves podcast feeds and their MP3 enclosures by path from 127.0.0.1 on a free port; other
    /// paths answer 404.
    /// </summary>
    internal sealed class LocalWebSite : WebServer
    {
        /// <summary>
        /// Serves (or serves anew) an RSS feed at the path whose items each carry an MP3 enclosure
        /// (TestHelpers.Mp3) served here; returns the feed's address.
        /// </summary>
        public string AddFeed(string path, string title, params string[] episodes)
        {
            StringBuilder items = new StringBuilder();
            for (int i = 0; i < episodes.Length; i++)
            {
                string media = Add(path + "-" + i + ".mp3", null, TestHelpers.Mp3());
                items.Append("<item><title>" + episodes[i] + "</title><guid>" + media + "</guid><pubDate>" +
                    new DateTime(2020, 1, 1 + i).ToString("r") + "</pubDate><enclosure url=\"" + media +
                    "\" length=\"4170\" type=\"audio/mpeg\"/></item>");
            }
            return Add(path, null, "<?xml version=\"1.0\" encoding=\"utf-8\"?><rss version=\"2.0\"><channel><title>" +
                title + "</title><link>" + BaseUri + "</link><description>" + title + "</description>" + items + "</channel></rss>");
        }
    }
}
