// Stand-in for the Argotic syndication framework (Argotic.Syndication): Atom 1.0 feeds.
// Load reads an atom:feed document into the feed's texts, links, images, people and entries;
// Save writes the loaded document back out.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Argotic.Common;

namespace Argotic.Syndication
{
    public class AtomFeed : ISyndicationResource
    {
        internal static readonly XNamespace Namespace = "http://www.w3.org/2005/Atom";

        private XDocument document = new XDocument(new XElement(Namespace + "feed"));

        /// <summary>
        /// Setters are private in this stub, so these properties change only through Load. In the
        /// Argotic framework, callers can set them directly.
        /// </summary>
        public AtomTextConstruct Title { get; private set; }

        public AtomTextConstruct Subtitle { get; private set; }

        /// <summary>
        /// From the feed's xml:lang; null when not given or not known.
        /// </summary>
        public CultureInfo Language { get; private set; }

        public Collection<AtomLink> Links { get; private set; }

        public AtomLogo Logo { get; private set; }

        public AtomIcon Icon { get; private set; }

        /// <summary>
        /// DateTime.MinValue when the feed has no readable date.
        /// </summary>
        public DateTime UpdatedOn { get; private set; }

        public Collection<AtomPersonConstruct> Authors { get; private set; }

        public Collection<AtomPersonConstruct> Contributors { get; private set; }

        /// <summary>
        /// Null until a feed is loaded.
        /// </summary>
        public Collection<AtomEntry> Entries { get; private set; }

        public void Load(Stream stream, SyndicationResourceLoadSettings settings)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");
            Load(SyndicationXml.Load(stream, settings == null ? null : settings.CharacterEncoding));
        }

        internal void Load(XDocument source)
        {
            XElement feed = source.Root;
            if (feed == null || feed.Name != Namespace + "feed")
                throw new FormatException("The document is not an Atom feed.");

            Title = AtomTextConstruct.From(feed.Element(Namespace + "title"));
            Subtitle = AtomTextConstruct.From(feed.Element(Namespace + "subtitle"));
            Language = SyndicationXml.ToCulture((string)feed.Attribute(XNamespace.Xml + "lang"));
            Links = AtomLink.ListFrom(feed);
            Uri logo = SyndicationXml.ToUri(SyndicationXml.Text(feed.Element(Namespace + "logo")));
            Logo = logo == null ? null : new AtomLogo(logo);
            Uri icon = SyndicationXml.ToUri(SyndicationXml.Text(feed.Element(Namespace + "icon")));
            Icon = icon == null ? null : new AtomIcon(icon);
            UpdatedOn = ToDate(feed.Element(Namespace + "updated"));
            Authors = AtomPersonConstruct.ListFrom(feed, "author");
            Contributors = AtomPersonConstruct.ListFrom(feed, "contributor");
            Entries = new Collection<AtomEntry>(feed.Elements(Namespace + "entry").Select(entry => new AtomEntry(entry)).ToList());
            document = source;
        }

        public void Save(Stream stream, SyndicationResourceSaveSettings settings)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");
            // This stub writes the XDocument kept from the last Load, or an empty feed element if
            // nothing was loaded. Argotic instead writes the feed from its current properties.
            SyndicationXml.Save(document, stream, settings == null ? null : settings.CharacterEncoding);
        }

        internal static DateTime ToDate(XElement element)
        {
            DateTime date;
            return SyndicationDateTimeUtility.TryParseRfc3339DateTime(SyndicationXml.Text(element), out date) ? date : DateTime.MinValue;
        }
    }

    public class AtomEntry
    {
        internal AtomEntry(XElement entry)
        {
            Title = AtomTextConstruct.From(entry.Element(AtomFeed.Namespace + "title"));
            Summary = AtomTextConstruct.From(entry.Element(AtomFeed.Namespace + "summary"));
            PublishedOn = AtomFeed.ToDate(entry.Element(AtomFeed.Namespace + "published"));
            Links = AtomLink.ListFrom(entry);
            Authors = AtomPersonConstruct.ListFrom(entry, "author");
            Contributors = AtomPersonConstruct.ListFrom(entry, "contributor");
        }

        public AtomTextConstruct Title { get; private set; }

        public AtomTextConstruct Summary { get; private set; }

        /// <summary>
        /// DateTime.MinValue when the entry has no readable date.
        /// </summary>
        public DateTime PublishedOn { get; private set; }

        public Collection<AtomLink> Links { get; private set; }

        public Collection<AtomPersonConstruct> Authors { get; private set; }

        public Collection<AtomPersonConstruct> Contributors { get; private set; }
    }

    /// <summary>
    /// Human-readable text of an Atom element: plain text, escaped HTML as text, or the markup
    /// inside the XHTML div.
    /// </summary>
    public class AtomTextConstruct
    {
        private AtomTextConstruct(string content)
        {
            Content = content;
        }

        public string Content { get; private set; }

        internal static AtomTextConstruct From(XElement element)
        {
            if (element == null)
                return null;

            XElement div = element.Element(Xhtml + "div");
            if ((string)element.Attribute("type") == "xhtml" && div != null)
                return new AtomTextConstruct(string.Concat(div.Nodes().Select(node => WithoutXhtmlNamespace(node).ToString())).Trim());

            return new AtomTextConstruct(element.Value.Trim());
        }

        private static readonly XNamespace Xhtml = "http://www.w3.org/1999/xhtml";

        /// <summary>
        /// The markup as plain HTML: XHTML elements lose their namespace.
        /// </summary>
        private static XNode WithoutXhtmlNamespace(XNode node)
        {
            XElement element = node as XElement;
            if (element == null)
                return node;
            return new XElement(element.Name.Namespace == Xhtml ? element.Name.LocalName : element.Name,
                element.Attributes().Where(attribute => !attribute.IsNamespaceDeclaration),
                element.Nodes().Select(WithoutXhtmlNamespace));
        }
    }

    public class AtomPersonConstruct
    {
        private AtomPersonConstruct(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        internal static Collection<AtomPersonConstruct> ListFrom(XElement parent, string elementName)
        {
            IEnumerable<AtomPersonConstruct> people = parent.Elements(AtomFeed.Namespace + elementName)
                .Select(person => new AtomPersonConstruct(SyndicationXml.Text(person.Element(AtomFeed.Namespace + "name"))));
            return new Collection<AtomPersonConstruct>(people.ToList());
        }
    }

    public class AtomLink
    {
        private AtomLink(Uri uri, XElement link)
        {
            Uri = uri;
            ContentType = (string)link.Attribute("type");
            Title = (string)link.Attribute("title");
        }

        public Uri Uri { get; private set; }

        public string ContentType { get; private set; }

        public string Title { get; private set; }

        /// <summary>
        /// The parent's links that have an href.
        /// </summary>
        internal static Collection<AtomLink> ListFrom(XElement parent)
        {
            List<AtomLink> links = new List<AtomLink>();
            foreach (XElement link in parent.Elements(AtomFeed.Namespace + "link"))
            {
                Uri uri = SyndicationXml.ToUri((string)link.Attribute("href"));
                if (uri != null)
                    links.Add(new AtomLink(uri, link));
            }
            return new Collection<AtomLink>(links);
        }
    }

    public class AtomLogo
    {
        internal AtomLogo(Uri uri)
        {
            Uri = uri;
        }

        public Uri Uri { get; private set; }
    }

    public class AtomIcon
    {
        internal AtomIcon(Uri uri)
        {
            Uri = uri;
        }

        public Uri Uri { get; private set; }
    }
}
