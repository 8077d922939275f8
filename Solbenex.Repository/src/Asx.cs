/*
 * Writes and reads a simple ASX playlist: a root `asx` element with a `title`, then one `entry`
 * per item holding an optional `title` and a `ref` whose `href` is the file path. Title and Items
 * are the state shared by both directions: Write serialises them and Read refills them. Uppercase
 * switches every tag and attribute name between lower and upper case on both sides. ReadEntry
 * consumes one entry's subtree for Read and leaves the reader on its end tag.
 */
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Web;

namespace Solbenex.Repository {
    class Asx {

        public string Title = "";
        public List<Item> Items = new List<Item>();
        /// <summary>
        /// One playlist entry: FilePath becomes the ref href, EntryName the entry title.
        /// </summary>
        public class Item {
            public string FilePath = "";
            public string EntryName = "";
            public Item() {;}
            public Item(string filePath, string entryName) {
                FilePath = filePath;
                EntryName = entryName;
            }
        }
        public bool Uppercase = false;
        /// <summary>
        /// Only tag text passes through here, never the values. The case change runs on the format
        /// string before string.Format inserts the encoded value, so a Title of "Trip" stays "Trip"
        /// inside "&lt;TITLE&gt;...&lt;/TITLE&gt;".
        /// </summary>
        private string CorrectCase(string inputString) {
            if (Uppercase) return inputString.ToUpper();
            else return inputString;
        }

        /// <summary>
        /// Values are HTML-encoded, so "&amp;" is written as "&amp;amp;". The writer is flushed but
        /// not closed, so the caller's stream stays open and owned by the caller.
        /// </summary>
        public void Write(System.IO.Stream stream) {
            TextWriter writer = new StreamWriter(stream);
            writer.WriteLine(string.Format(CorrectCase(
            "<asx version=\"3.0\"><title>{0}</title>"), HttpUtility.HtmlEncode(Title)));
            foreach (Item item in Items) {
                writer.Write(CorrectCase("<entry>"));
                // An empty name writes no title element, so reading it back leaves EntryName as
                // "".
                if (!string.IsNullOrEmpty(item.EntryName))
                    writer.Write(string.Format(CorrectCase("<title>{0}</title>"),
                                               HttpUtility.HtmlEncode(item.EntryName)));

                writer.WriteLine(string.Format(CorrectCase("<ref href=\"{0}\" /></entry>"),
                                               HttpUtility.HtmlEncode(item.FilePath)));
            }
            writer.WriteLine(CorrectCase("</asx>"));
            writer.Flush();
        }

        public void Read(System.IO.Stream stream)
        {
            // Items is replaced but Title is not reset, so a playlist without a title keeps the
            // previous Title.
            Items = new List<Item>();
            XmlReader reader = System.Xml.XmlReader.Create(stream);
            // Read followed by MoveToContent skips the XML declaration and whitespace to reach the
            // root element.
            reader.Read();
            reader.MoveToContent();
            while (reader.NodeType != XmlNodeType.None) {
                if (reader.NodeType == XmlNodeType.Element) {
                    // Names are lower-cased before CorrectCase, so reading accepts names in any
                    // case. The end-element check in ReadEntry does the same.
                    string elemName = CorrectCase(reader.Name.ToLower());
                    if (elemName == CorrectCase("title")) {
                        Title = HttpUtility.HtmlDecode(reader.ReadElementContentAsString());
                        // ReadElementContentAsString already moved past the end tag, so continue
                        // skips the extra Read that would otherwise pass over the next node.
                        reader.MoveToContent();
                        continue;
                    }
                    else if (elemName == CorrectCase("entry"))
                        Items.Add(ReadEntry(reader));
                }
                reader.Read();
                reader.MoveToContent();
            }
        }

        /// <summary>
        /// Entered positioned on an entry start tag. It stops at the matching entry end tag or at
        /// the end of the document, so the caller's Read steps past that end tag.
        /// </summary>
        private Item ReadEntry(XmlReader reader) {
            Item item = new Item();
            reader.Read();
            reader.MoveToContent();
            while (reader.NodeType != XmlNodeType.None) {
                if (reader.NodeType == XmlNodeType.EndElement && CorrectCase(reader.Name.ToLower()) == CorrectCase("entry")) break;
                if (reader.NodeType == XmlNodeType.Element) {
                    string elemName = CorrectCase(reader.Name.ToLower());
                    if (elemName == CorrectCase("title")) {
                        item.EntryName = HttpUtility.HtmlDecode(reader.ReadElementContentAsString());
                        reader.MoveToContent();
                        continue;
                    }
                    else if (elemName == CorrectCase("ref"))
                        item.FilePath = HttpUtility.HtmlDecode(reader.GetAttribute(CorrectCase("href")));
               }
               reader.Read();
               reader.MoveToContent();
            }
            return item;
        }
    }
}
