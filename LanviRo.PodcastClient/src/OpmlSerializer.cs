using System.IO;
using System.Xml.Serialization;

namespace LanviRo.PodcastClient
{
	/// <summary>
	/// Serializes and deserializes Opml instances.
	/// </summary>
    public static class OpmlSerializer
    {
		/// <summary>
		/// Deserializes the specified Opml file.
		/// </summary>
		/// <param name="filePath">The path to the file.</param>
		public static Opml Deserialize(string filePath)
        {
			// A missing file yields null rather than an exception, so callers must check the
			// result.
			if (! File.Exists(filePath))
            {
				return null;
			}

			Opml opml = null;

			// The stream is closed even when deserialization throws; a malformed file propagates
			// the serializer's exception.
			using (Stream stream = File.OpenRead(filePath))
			{
				XmlSerializer serializer = new XmlSerializer(typeof(Opml));
				opml = (Opml) serializer.Deserialize(stream);
			}

			return opml;
		}

		/// <summary>
		/// Serializes the Opml instance to the specified file path.
		/// </summary>
		/// <param name="filePath">The file path.</param>
		/// <param name="opml">The Opml instance.</param>
		public static void Serialize(string filePath, Opml opml)
		{
            // FileMode.Create truncates any existing file at the path, so earlier content is
            // replaced, not appended to.
            using (Stream stream = new FileStream(filePath, FileMode.Create, FileAccess.Write))
            {
				XmlSerializer serializer = new XmlSerializer(typeof(Opml));
				serializer.Serialize(stream, opml);
			}
		}
    }
}
