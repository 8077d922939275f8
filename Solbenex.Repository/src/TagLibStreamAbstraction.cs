using System.IO;

namespace Solbenex.Repository
{
    /// <summary>
    /// Lets TagLib read and write the tags of a file given as an open stream; the name tells TagLib
    /// the format. The stream stays open: its owner closes it.
    /// </summary>
    internal class TagLibStreamAbstraction : TagLib.File.IFileAbstraction
    {
        private readonly Stream stream;

        public TagLibStreamAbstraction(string name, Stream stream)
        {
            Name = name;
            this.stream = stream;
        }

        public string Name { get; private set; }

        public Stream ReadStream
        {
            get { return stream; }
        }

        public Stream WriteStream
        {
            get { return stream; }
        }

        public void CloseStream(Stream closingStream)
        {
        }
    }
}
