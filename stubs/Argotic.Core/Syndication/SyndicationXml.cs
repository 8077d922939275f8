// Stand-in for the Argotic syndication framework (Argotic.Syndication): reading and writing
// feed documents, and the plain values (text, URIs, languages) feed elements hold.
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace Argotic.Syndication
{
    internal static class SyndicationXml
    {
        /// <summary>
        /// Reads a document from a stream in the given encoding (a byte order mark wins), leaving
        /// the stream open. DTDs are skipped and nothing external is fetched.
        /// </summary>
        internal static XDocument Load(Stream stream, Encoding encoding)
        {
            using (StreamReader text = new StreamReader(stream, encoding ?? Encoding.UTF8, true, 4096, true))
            using (XmlReader reader = XmlReader.Create(text, ReaderSettings()))
            {
                return XDocument.Load(reader);
            }
        }

        /// <summary>
        /// Reads a document from a stream whose encoding the document itself declares.
        /// </summary>
        internal static XDocument Load(Stream stream)
        {
            using (XmlReader reader = XmlReader.Create(stream, ReaderSettings()))
            {
                return XDocument.Load(reader);
            }
        }

        /// <summary>
        /// Writes a document to a stream in the given encoding, leaving the stream open.
        /// </summary>
        internal static void Save(XDocument document, Stream stream, Encoding encoding)
        {
            XmlWriterSettings settings = new XmlWriterSettings { Encoding = encoding ?? Encoding.UTF8 };
            using (XmlWriter writer = XmlWriter.Create(stream, settings))
            {
                document.Save(writer);
            }
        }

        private static XmlReaderSettings ReaderSettings()
        {
            return new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
        }

        /// <summary>
        /// The trimmed text of an element, or null when it is missing.
        /// </summary>
        internal static string Text(XElement element)
        {
            return element == null ? null : element.Value.Trim();
        }

        /// <summary>
        /// A URI (absolute or relative) from text, or null when missing or not a URI.
        /// </summary>
        internal static Uri ToUri(string text)
        {
            Uri uri;
            if (string.IsNullOrEmpty(text) || !Uri.TryCreate(text.Trim(), UriKind.RelativeOrAbsolute, out uri))
                return null;
            return uri;
        }

        /// <summary>
        /// A culture from a language tag such as "en-us", or null when missing or unknown.
        /// </summary>
        internal static CultureInfo ToCulture(string text)
        {
            if (string.IsNullOrEmpty(text))
                return null;
            try
            {
                return CultureInfo.GetCultureInfo(text.Trim());
            }
            catch (ArgumentException)
            {
                return null;
            }
        }
    }
}
