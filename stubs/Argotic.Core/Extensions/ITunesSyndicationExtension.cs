// Stand-in for the Argotic syndication framework (Argotic.Extensions, Argotic.Extensions.Core):
// feed extensions, of which the iTunes podcast one is read (its channel image).
using System;
using System.Xml.Linq;

namespace Argotic.Extensions
{
    public interface ISyndicationExtension
    {
        /// <summary>
        /// The prefix the extension's elements are written with.
        /// </summary>
        string XmlPrefix { get; }
    }
}

namespace Argotic.Extensions.Core
{
    public class ITunesSyndicationExtension : ISyndicationExtension
    {
        internal static readonly XNamespace Namespace = "http://www.itunes.com/dtds/podcast-1.0.dtd";

        internal ITunesSyndicationExtension(XElement parent)
        {
            XElement image = parent.Element(Namespace + "image");
            Context = new ITunesSyndicationExtensionContext
            {
                Image = image == null ? null : Syndication.SyndicationXml.ToUri((string)image.Attribute("href"))
            };
        }

        public string XmlPrefix
        {
            get { return "itunes"; }
        }

        public ITunesSyndicationExtensionContext Context { get; private set; }
    }

    public class ITunesSyndicationExtensionContext
    {
        /// <summary>
        /// From itunes:image href; null when not given.
        /// </summary>
        public Uri Image { get; internal set; }
    }
}
