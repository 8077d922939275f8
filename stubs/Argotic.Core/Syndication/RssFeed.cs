// Stand-in for the Argotic syndication framework (Argotic.Syndication): RSS 2.0 feeds.
// Load reads an <rss> document into the channel, its items, enclosures and image, and the
// channel's iTunes extension; Save writes the loaded document back out.
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Argotic.Common;
using Argotic.Extensions;
using Argotic.Extensions.Core;

namespace Argotic.Syndication
{
    public class RssFeed : ISyndicationResource
    {
        private XDocument document = new XDocument(new XElement("rss", new XAttribute("version", "2.0")));

        /// <summary>
        /// The feed's channel; null until a feed with a channel is loaded.
        /// </summary>
        public RssChannel Channel { get; private set; }

        public void Load(Stream stream, SyndicationResourceLoadSettings settings)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");
            Load(SyndicationXml.Load(stream, settings == null ? null : settings.CharacterEncoding));
        }

        internal void Load(XDocument source)
        {
            if (source.Root == null || source.Root.Name != "rss")
                throw new FormatException("The document is not an RSS feed.");

            XElement channel = source.Root.Element("channel");
            Channel = channel == null ? null : new RssChannel(channel);
            document = source;
        }

        public void Save(Stream stream, SyndicationResourceSaveSettings settings)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");
            SyndicationXml.Save(document, stream, settings == null ? null : settings.CharacterEncoding);
        }

        internal static DateTime ToDate(XElement element)
        {
            string text = SyndicationXml.Text(element);
            DateTime date;
            if (SyndicationDateTimeUtility.TryParseRfc822DateTime(text, out date) ||
                SyndicationDateTimeUtility.TryParseRfc3339DateTime(text, out date))
                return date;
            return DateTime.MinValue;
        }
    }

    public class RssChannel
    {
        private readonly Collection<ISyndicationExtension> extensions = new Collection<ISyndicationExtension>();

        internal RssChannel(XElement channel)
        {
            Title = SyndicationXml.Text(channel.Element("title"));
            Link = SyndicationXml.ToUri(SyndicationXml.Text(channel.Element("link")));
            Description = SyndicationXml.Text(channel.Element("description"));
            Language = SyndicationXml.ToCulture(SyndicationXml.Text(channel.Element("language")));
            ManagingEditor = SyndicationXml.Text(channel.Element("managingEditor"));
            PublicationDate = RssFeed.ToDate(channel.Element("pubDate"));

            XElement image = channel.Element("image");
            if (image != null && SyndicationXml.ToUri(SyndicationXml.Text(image.Element("url"))) != null)
                Image = new RssImage(image);

            Items = new Collection<RssItem>(channel.Elements("item").Select(item => new RssItem(item)).ToList());

            if (channel.Elements().Any(element => element.Name.Namespace == ITunesSyndicationExtension.Namespace))
                extensions.Add(new ITunesSyndicationExtension(channel));
        }

        public string Title { get; private set; }

        public Uri Link { get; private set; }

        public string Description { get; private set; }

        /// <summary>
        /// Null when the channel names no language or one that is not known.
        /// </summary>
        public CultureInfo Language { get; private set; }

        public string ManagingEditor { get; private set; }

        /// <summary>
        /// DateTime.MinValue when the channel has no readable date.
        /// </summary>
        public DateTime PublicationDate { get; private set; }

        /// <summary>
        /// Null when the channel has no image with a URL.
        /// </summary>
        public RssImage Image { get; private set; }

        public Collection<RssItem> Items { get; private set; }

        /// <summary>
        /// True when the channel carries elements of a known extension (iTunes).
        /// </summary>
        public bool HasExtensions
        {
            get { return extensions.Count > 0; }
        }

        public ISyndicationExtension FindExtension(Predicate<ISyndicationExtension> match)
        {
            if (match == null)
                throw new ArgumentNullException("match");
            return extensions.FirstOrDefault(extension => match(extension));
        }
    }

    public class RssImage
    {
        internal RssImage(XElement image)
        {
            Url = SyndicationXml.ToUri(SyndicationXml.Text(image.Element("url")));
            Title = SyndicationXml.Text(image.Element("title"));
            Description = SyndicationXml.Text(image.Element("description"));
            Link = SyndicationXml.ToUri(SyndicationXml.Text(image.Element("link")));
        }

        public Uri Url { get; private set; }

        public string Title { get; private set; }

        public string Description { get; private set; }

        public Uri Link { get; private set; }
    }

    public class RssItem
    {
        internal RssItem(XElement item)
        {
            Title = SyndicationXml.Text(item.Element("title"));
            Description = SyndicationXml.Text(item.Element("description"));
            Author = SyndicationXml.Text(item.Element("author"));
            PublicationDate = RssFeed.ToDate(item.Element("pubDate"));
            Enclosures = new Collection<RssEnclosure>(item.Elements("enclosure").Select(enclosure => new RssEnclosure(enclosure)).ToList());
        }

        public string Title { get; private set; }

        public string Description { get; private set; }

        public string Author { get; private set; }

        /// <summary>
        /// DateTime.MinValue when the item has no readable date.
        /// </summary>
        public DateTime PublicationDate { get; private set; }

        public Collection<RssEnclosure> Enclosures { get; private set; }
    }

    public class RssEnclosure
    {
        internal RssEnclosure(XElement enclosure)
        {
            Url = SyndicationXml.ToUri((string)enclosure.Attribute("url"));
            ContentType = (string)enclosure.Attribute("type");
            long length;
            if (long.TryParse((string)enclosure.Attribute("length"), NumberStyles.Integer, CultureInfo.InvariantCulture, out length))
                Length = length;
        }

        /// <summary>
        /// Null when the enclosure has no URL.
        /// </summary>
        public Uri Url { get; private set; }

        /// <summary>
        /// Declared size in bytes; 0 when not given.
        /// </summary>
        public long Length { get; private set; }

        public string ContentType { get; private set; }
    }
}
