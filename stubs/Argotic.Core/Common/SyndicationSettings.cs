// Stand-in for the Argotic syndication framework (Argotic.Common): load/save settings, the
// feed formats and the resource contract shared by RSS and Atom feeds.
using System.IO;
using System.Text;

namespace Argotic.Common
{
    public enum SyndicationContentFormat
    {
        None,
        Atom,
        Rss
    }

    /// <summary>
    /// A feed document that can be written out.
    /// </summary>
    public interface ISyndicationResource
    {
        void Save(Stream stream, SyndicationResourceSaveSettings settings);
    }

    public class SyndicationResourceLoadSettings
    {
        /// <summary>
        /// The encoding a stream is read in when it has no byte order mark. UTF-8 when not set.
        /// </summary>
        public Encoding CharacterEncoding { get; set; } = Encoding.UTF8;
    }

    public class SyndicationResourceSaveSettings
    {
        /// <summary>
        /// The encoding the document is written in. UTF-8 when not set.
        /// </summary>
        public Encoding CharacterEncoding { get; set; } = Encoding.UTF8;
    }
}
