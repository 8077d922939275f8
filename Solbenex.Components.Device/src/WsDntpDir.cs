using System.Xml.Serialization;

namespace Solbenex.Components.Device
{
    /// <summary>
    /// A folder of a DNTP device's file listing (the fs/list answer), with its files and sub
    /// folders: &lt;dir name="Music/"&gt;&lt;file name="a.mp3" size="1234" mod="1262304000"/&gt;&lt;dir .../&gt;&lt;/dir&gt;.
    /// Folder names may end in "/".
    /// </summary>
    [XmlRoot("dir")]
    public class WsDntpDir
    {
        [XmlAttribute]
        public string name;

        [XmlElement("file")]
        public WsDntpFile[] file;

        [XmlElement("dir")]
        public WsDntpDir[] dir;
    }

    /// <summary>
    /// A file of a DNTP device's file listing: name, size in bytes, and modification time in
    /// seconds since 1970-01-01 UTC.
    /// </summary>
    public class WsDntpFile
    {
        [XmlAttribute]
        public string name;

        [XmlAttribute]
        public long size;

        [XmlAttribute]
        public long mod;
    }
}
