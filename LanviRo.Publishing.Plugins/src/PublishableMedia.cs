using System;
using System.IO;
using Solbenex.Components.Common;

namespace LanviRo.Publishing.Plugins
{
    /// <summary>
    /// One item to upload: a file, or a stream with the name it goes by, with its metadata values.
    /// Id is the caller's own object for the item and comes back in every event about it.
    /// </summary>
    public class PublishableMedia : IDisposable
    {
        private Stream stream;

        public PublishableMedia(MediaType type, string file, MetadataValuesMap metadataValues, object id)
        {
            Type = type;
            File = file;
            FileName = Path.GetFileName(file);
            MetadataValues = metadataValues;
            Id = id;
        }

        public PublishableMedia(MediaType type, Stream stream, string fileName, MetadataValuesMap metadataValues, object id)
        {
            Type = type;
            this.stream = stream;
            FileName = fileName;
            MetadataValues = metadataValues;
            Id = id;
        }

        public MediaType Type { get; private set; }

        /// <summary>
        /// The file's path; null for an item given as a stream.
        /// </summary>
        public string File { get; private set; }

        public string FileName { get; private set; }

        public MetadataValuesMap MetadataValues { get; private set; }

        public object Id { get; private set; }

        /// <summary>
        /// The item's content: the file opened for reading, or the stream it was given. The caller
        /// closes a file stream; a given stream is closed by Dispose.
        /// </summary>
        public Stream OpenRead()
        {
            return stream ?? System.IO.File.OpenRead(File);
        }

        public void Dispose()
        {
            if (stream != null)
            {
                stream.Dispose();
                stream = null;
            }
        }
    }
}
