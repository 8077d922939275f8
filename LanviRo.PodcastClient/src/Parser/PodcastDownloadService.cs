using System;
using System.IO;
using System.Net;
using System.Text;
using Argotic.Common;
using Argotic.Syndication;
using System.Xml;
using System.Drawing;
using Solbenex.Components.Common;
using Solbenex.PersistentMediaLibrary;

namespace LanviRo.PodcastClient.Parser
{
    /// <summary>
    /// Podcast download service based on Argotic feed parser.
    /// </summary>
    public class PodcastDownloadService
    {
        /// <summary>
        /// Downloads podcast metadata given its URI as a string
        /// </summary>
        /// <param name="podcastUri">Podcast feed URI as a string</param>
        /// <returns>Podcast episode metadata or null if error downloading or parsing the podcast URI</returns>
        public static IPodcastData DownloadPodcast(string podcastUri)
        {
			Uri uri;
			// The return value is ignored; a failed parse leaves uri null, which the next check
			// turns into a null result.
			Uri.TryCreate(podcastUri, UriKind.Absolute, out uri);
            if (uri == null)
            {
                return null;
            }

            return DownloadPodcast(uri);
        }

        /// <summary>
        /// Tests if the target URI is a supported podcast URI, eg an ATOM or RSS podcast feed. We
        /// don't support other types of feeds.
        /// </summary>
        /// <param name="podcastUri">The URI to the podcast feed</param>
        /// <returns>True if we support the URI as a supported podcast feed</returns>
        public static bool IsSupported(Uri podcastUri)
        {
            // Fetches and parses the whole feed just to learn its format; any failure, including
            // network errors, counts as unsupported.
            try
            {
                Argotic.Syndication.GenericSyndicationFeed feed = Argotic.Syndication.GenericSyndicationFeed.Create(podcastUri);
                if (feed.Format == SyndicationContentFormat.Atom || feed.Format == SyndicationContentFormat.Rss)
                {
                    return true;
                }

                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Downloads podcast metadata given its URI
        /// </summary>
        /// <param name="podcastUri">The URI to the podcast feed</param>
        /// <returns>Podcast episode metadata or null if error downloading or parsing the podcast URI</returns>
        public static IPodcastData DownloadPodcast(Uri podcastUri)
        {
			// Only XML and web errors are caught here; other exceptions from the download reach
			// the caller.
			GenericSyndicationFeed feed = null;

            try
            {
                feed = Argotic.Syndication.GenericSyndicationFeed.Create(podcastUri);
            }
            catch (XmlException xmlEx)
            {
                Solbenex.Components.Common.ErrorLog.Default.WriteError(xmlEx, "The feed at " + podcastUri.OriginalString + " contains malformed XML!");
            }
            catch (WebException webEx)
            {
                Solbenex.Components.Common.ErrorLog.Default.WriteError(webEx, "The feed at " + podcastUri.OriginalString + " is temporarily unavailable!");
            }

            if (feed == null)
            {
				return null;
			}

            IPodcastFactory podcastFactory;
            // Formats other than Atom and RSS are not supported and give null.
            switch (feed.Format)
            {
                case SyndicationContentFormat.Atom:
                    podcastFactory = new ATOMPodcastFactory();
                    break;

                case SyndicationContentFormat.Rss:
                    podcastFactory = new RSSPodcastFactory();
                    break;

                default:
	                return null;
			}

            // The feed is written back out as UTF-8 so the format-specific factory can reload it
            // with matching encoding settings.
            using (Stream podcastStream = new MemoryStream())
            {
                SyndicationResourceSaveSettings saveSettings = new SyndicationResourceSaveSettings();
                saveSettings.CharacterEncoding = Encoding.UTF8;
                feed.Resource.Save(podcastStream, saveSettings);

                return podcastFactory.CreatePodcast(podcastStream, podcastUri);
            }
        }

        public static Image DownloadImage(Uri imageUri)
        {
            Image image = null;
            HttpWebResponse response = null;

            try
            {
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(imageUri);
                req.Method = "GET";
                // The connect timeout is 5 seconds and each read may take up to 20 seconds.
                req.Timeout = 5000; // 5 seconds
                req.ReadWriteTimeout = 20000; // 20 seconds
                response = (HttpWebResponse)req.GetResponse();

                Stream s = response.GetResponseStream();
                MemoryStream ms = new MemoryStream();
                // The response is copied into memory in 32 KB chunks because Bitmap needs a stream
                // it can seek in.
                byte[] buffer = new byte[32768];
                while (true)
                {
                    int read = s.Read(buffer, 0, buffer.Length);
                    if (read <= 0)
                    {
                        break;
                    }
                    ms.Write(buffer, 0, read);
                }

                image = new Bitmap(ms);
            }
            catch (Exception ex)
            {
                // Any failure is logged and yields null; the response is still closed in the
                // finally block.
                ErrorLog.Default.WriteError(ex, "Failed to download image of podcast episode!");
            }
            finally
            {
                if (response != null)
                {
                    response.Close();
                }
            }

            return image;
        }
    }
}
