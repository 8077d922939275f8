// Stand-in for the Argotic syndication framework (Argotic.Syndication): a feed of either format.
// Create fetches the document with the framework's WebRequest and loads it as RSS (root <rss>) or
// Atom (root atom:feed); any other document has format None and no resource. Network errors
// surface as WebException, malformed XML as XmlException.
using System;
using System.IO;
using System.Net;
using System.Xml.Linq;
using Argotic.Common;

namespace Argotic.Syndication
{
    public class GenericSyndicationFeed
    {
        private GenericSyndicationFeed()
        {
        }

        public SyndicationContentFormat Format { get; private set; }

        /// <summary>
        /// The loaded RssFeed or AtomFeed; null for format None.
        /// </summary>
        public ISyndicationResource Resource { get; private set; }

        public static GenericSyndicationFeed Create(Uri source)
        {
            if (source == null)
                throw new ArgumentNullException("source");

            XDocument document;
            WebRequest request = WebRequest.Create(source);
            using (WebResponse response = request.GetResponse())
            using (Stream stream = response.GetResponseStream())
            {
                document = SyndicationXml.Load(stream);
            }

            GenericSyndicationFeed feed = new GenericSyndicationFeed { Format = SyndicationContentFormat.None };
            XElement root = document.Root;
            if (root.Name == "rss")
            {
                RssFeed rss = new RssFeed();
                rss.Load(document);
                feed.Format = SyndicationContentFormat.Rss;
                feed.Resource = rss;
            }
            else if (root.Name == AtomFeed.Namespace + "feed")
            {
                AtomFeed atom = new AtomFeed();
                atom.Load(document);
                feed.Format = SyndicationContentFormat.Atom;
                feed.Resource = atom;
            }
            return feed;
        }
    }
}
