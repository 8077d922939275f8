/*
 * Builds the in-memory list of device declarations from one XML file, all at construction time.
 * The constructor hands each Device element under the root to ReadDeclaration. That method calls
 * ReadIdentifier, ReadDecoder, ReadProfile and ReadFolder for the parts of the element. All of
 * these are static and build new objects through the Children, Child and Attribute helpers and the
 * Parse helpers. The only state is the list the constructor fills, so the parsed objects share
 * nothing with the XmlDocument once loading ends. An attribute that is absent becomes null and is
 * then mapped to a per-field default. A value that is present but does not parse raises the
 * parser's exception (FormatException, OverflowException or ArgumentException), and that exception
 * leaves the constructor.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using Solbenex.Components.Common;
using Solbenex.Components.Device;
using Solbenex.Components.Transcode;

namespace Solbenex.Components.DeviceRepositories
{
    /// <summary>
    /// Reads a version 1 device declaration file, the format AdapterUpdaterV1 turns into adapters.
    /// The root element holds one Device element per declaration:
    /// <code>
    /// &lt;Device type="media_player" invalidFileNameChars=":*?"&gt;
    ///   &lt;Identifier manufacturer="..." model="..." deviceID="USB\VID_045E&amp;amp;PID_0713" usbVid="..." usbPid="..." operatingSystem="..." protocol="Mtp"/&gt;
    ///   &lt;Decoders&gt;
    ///     &lt;Decoder fileFormat="Mp4,ThreeGp"&gt;
    ///       &lt;Video encoding="H264" averageBitrate="0:768000" width="0:320" height="0:240" level="13" profile="66" frameRate="0:30"/&gt;
    ///       &lt;Audio encoding="Aac" bitrate="0:320000" channels="Mono,Stereo" sampleRate="8000,44100"/&gt;
    ///       &lt;Image encoding="Jpg" width="0:1600" height="0:1200"/&gt;
    ///     &lt;/Decoder&gt;
    ///   &lt;/Decoders&gt;
    ///   &lt;VideoEncodeProfile fileFormat="Mp4"&gt;&lt;Video encoding="H264" averageBitrate="500000" .../&gt;&lt;Audio .../&gt;&lt;/VideoEncodeProfile&gt;
    ///   &lt;AudioEncodeProfile fileFormat="Mp3"&gt;&lt;Audio encoding="Mp3" bitrate="128000"/&gt;&lt;/AudioEncodeProfile&gt;
    ///   &lt;ImageEncodeProfile&gt;&lt;Image encoding="Jpg" width="320" height="240"/&gt;&lt;/ImageEncodeProfile&gt;
    ///   &lt;MusicFolder path="Music" baseNameFormat="..." subfolderStructure="..." formatMin="0" formatMax="999" capitalization="Upper"/&gt;
    ///   &lt;VideoFolder path="Video"/&gt; &lt;ImageFolder path="Pictures"/&gt;
    ///   &lt;BrowseFolder&gt;Music&lt;/BrowseFolder&gt;
    /// &lt;/Device&gt;
    /// </code>
    /// Value lists are comma separated, ranges are "min:max"; enum values are the application's
    /// names, matched without regard to case. A malformed file throws from the constructor.
    /// </summary>
    public class DeviceRepositoryFactory
    {
        /// <summary>
        /// Filled only by the constructor, in file order, and never changed afterwards by this
        /// class.
        /// </summary>
        private readonly List<DeviceDeclaration> deviceDeclarations = new List<DeviceDeclaration>();

        /// <summary>
        /// All reading happens here and not later. If loading or any reader throws, the caller gets
        /// no factory object at all, so a half-read list is never visible.
        /// </summary>
        public DeviceRepositoryFactory(string filePath)
        {
            XmlDocument document = new XmlDocument();
            document.Load(filePath);
            // Only direct children of the root whose name is exactly "Device" are read. Other
            // elements and deeper Device elements are skipped, and a root with no Device child
            // gives an empty list.
            foreach (XmlElement deviceElement in Children(document.DocumentElement, "Device"))
            {
                deviceDeclarations.Add(ReadDeclaration(deviceElement));
            }
        }

        public IList<DeviceDeclaration> DeviceDeclarations
        {
            // Returns the internal list itself rather than a copy, so a caller that adds or
            // removes items changes what every later reader of this property sees.
            get { return deviceDeclarations; }
        }

        /// <summary>
        /// One device of the file. Missing folders are empty specs; Decoders is null when the
        /// declaration has no Decoders element, and each profile is null when it is not given.
        /// </summary>
        public class DeviceDeclaration
        {
            /// <summary>
            /// Null when the Device element has no type attribute; the text is kept as written,
            /// without trimming.
            /// </summary>
            public string Type;
            public List<DeviceIdentifier> DeviceIdentifiers = new List<DeviceIdentifier>();
            public List<DecoderCapabilites> Decoders;
            public Profile VideoEncodeProfile;
            public Profile AudioEncodeProfile;
            public Profile ImageEncodeProfile;
            /// <summary>
            /// ReadDeclaration always replaces these three with ReadFolder's result, so the initial
            /// empty specs matter only for a declaration built directly in code.
            /// </summary>
            public FolderSpec MusicFolder = new FolderSpec();
            public FolderSpec VideoFolder = new FolderSpec();
            public FolderSpec ImageFolder = new FolderSpec();
            /// <summary>
            /// Holds the InnerText of each BrowseFolder element in file order. An empty element
            /// adds an empty string, and duplicates are kept.
            /// </summary>
            public List<string> BrowseFolders = new List<string>();
            /// <summary>
            /// Raw attribute text, or null when the attribute is absent.
            /// </summary>
            public string InvalidFileNameChars;
        }

        /// <summary>
        /// What a device has to report to match; a value that is not given is null (Protocol None).
        /// DeviceID is a Windows device instance id that holds "VID_xxxx" and "PID_xxxx".
        /// </summary>
        public class DeviceIdentifier
        {
            public string Manufacturer;
            public string Model;
            public string DeviceID;
            public string UsbVid;
            public string UsbPid;
            public string OperatingSystem;
            public ApplicationProtocol Protocol = ApplicationProtocol.None;
        }

        /// <summary>
        /// Where one kind of media goes on the device and how its files are named.
        /// SubfolderStructure is null when not given and empty when given empty.
        /// </summary>
        public class FolderSpec
        {
            public enum CapitalizationType
            {
                None,
                Lower,
                Upper,
            }

            public const int DefaultFormatMin = 0;
            public const int DefaultFormatMax = Int32.MaxValue;

            /// <summary>
            /// Null when the folder element is missing or has no path attribute; an empty attribute
            /// stays an empty string.
            /// </summary>
            public string Path;
            public string BaseNameFormat;
            public string SubfolderStructure;
            public int FormatMin = DefaultFormatMin;
            public int FormatMax = DefaultFormatMax;
            public CapitalizationType Capitalization = CapitalizationType.None;

            /// <summary>
            /// Compares only the value, so this is also true when the file gives formatMin="0"
            /// explicitly.
            /// </summary>
            public bool IsFormatMinDefault()
            {
                return FormatMin == DefaultFormatMin;
            }

            /// <summary>
            /// Likewise true when formatMax is written as 2147483647 in the file.
            /// </summary>
            public bool IsFormatMaxDefault()
            {
                return FormatMax == DefaultFormatMax;
            }
        }

        private static DeviceDeclaration ReadDeclaration(XmlElement element)
        {
            DeviceDeclaration declaration = new DeviceDeclaration();
            declaration.Type = Attribute(element, "type");
            declaration.InvalidFileNameChars = Attribute(element, "invalidFileNameChars");

            // A declaration may carry any number of Identifier elements; each one becomes its own
            // DeviceIdentifier, in file order.
            foreach (XmlElement identifierElement in Children(element, "Identifier"))
            {
                declaration.DeviceIdentifiers.Add(ReadIdentifier(identifierElement));
            }

            // Only the first Decoders element is read. If it has no Decoder children the result is
            // an empty list, which differs from the null given when the element is absent.
            XmlElement decodersElement = Child(element, "Decoders");
            if (decodersElement != null)
            {
                declaration.Decoders = new List<DecoderCapabilites>();
                foreach (XmlElement decoderElement in Children(decodersElement, "Decoder"))
                {
                    declaration.Decoders.Add(ReadDecoder(decoderElement));
                }
            }

            // Child returns the first element of that name or null, and ReadProfile passes null
            // straight through, so a profile that is not given stays null. A second element of the
            // same name is ignored.
            declaration.VideoEncodeProfile = ReadProfile(Child(element, "VideoEncodeProfile"));
            declaration.AudioEncodeProfile = ReadProfile(Child(element, "AudioEncodeProfile"));
            declaration.ImageEncodeProfile = ReadProfile(Child(element, "ImageEncodeProfile"));

            // ReadFolder turns a missing element into a spec with every field at its default, so
            // these three are never null after reading.
            declaration.MusicFolder = ReadFolder(Child(element, "MusicFolder"));
            declaration.VideoFolder = ReadFolder(Child(element, "VideoFolder"));
            declaration.ImageFolder = ReadFolder(Child(element, "ImageFolder"));

            foreach (XmlElement browseElement in Children(element, "BrowseFolder"))
            {
                // InnerText joins all text below the element without trimming, so whitespace
                // around the folder name is kept.
                declaration.BrowseFolders.Add(browseElement.InnerText);
            }
            return declaration;
        }

        private static DeviceIdentifier ReadIdentifier(XmlElement element)
        {
            DeviceIdentifier identifier = new DeviceIdentifier();
            identifier.Manufacturer = Attribute(element, "manufacturer");
            identifier.Model = Attribute(element, "model");
            identifier.DeviceID = Attribute(element, "deviceID");
            identifier.UsbVid = Attribute(element, "usbVid");
            identifier.UsbPid = Attribute(element, "usbPid");
            identifier.OperatingSystem = Attribute(element, "operatingSystem");
            // Identifier attributes are stored verbatim; only protocol is parsed.
            string protocol = Attribute(element, "protocol");
            // protocol="" is not null, so it reaches ParseEnum, where an empty name throws
            // ArgumentException; only an absent attribute keeps Protocol at None.
            if (protocol != null)
            {
                identifier.Protocol = ParseEnum<ApplicationProtocol>(protocol);
            }
            return identifier;
        }

        private static DecoderCapabilites ReadDecoder(XmlElement element)
        {
            DecoderCapabilites decoder = new DecoderCapabilites();
            // With fileFormat="Mp4,ThreeGp" the list gets Mp4 and then ThreeGp. An absent or empty
            // attribute leaves the list as it was created.
            decoder.FileFormat.AddRange(ParseEnums<Common.FileFormat>(Attribute(element, "fileFormat")));

            XmlElement videoElement = Child(element, "Video");
            // A Decoder without a Video child never assigns decoder.Video; the same holds for
            // Audio and Image below.
            if (videoElement != null)
            {
                DecoderCapabilites.VideoCapabilities video = new DecoderCapabilites.VideoCapabilities();
                video.Encoding.AddRange(ParseEnums<Common.VideoEncoding>(Attribute(videoElement, "encoding")));
                // averageBitrate is the one range read as long; the other numeric ranges use int,
                // so a value above 2147483647 throws OverflowException for them.
                video.AverageBitrate = ParseRanges<long>(Attribute(videoElement, "averageBitrate"), ParseLong);
                video.Width = ParseRanges<int>(Attribute(videoElement, "width"), ParseInt);
                video.Height = ParseRanges<int>(Attribute(videoElement, "height"), ParseInt);
                video.Level = ParseRanges<int>(Attribute(videoElement, "level"), ParseInt);
                video.Profile = ParseRanges<int>(Attribute(videoElement, "profile"), ParseInt);
                // Frame rate bounds go through ParseFrameRate, so a value such as "0:29.97" can
                // hold fractions.
                video.FrameRate = ParseRanges<FrameRate>(Attribute(videoElement, "frameRate"), ParseFrameRate);
                decoder.Video = video;
            }

            XmlElement audioElement = Child(element, "Audio");
            if (audioElement != null)
            {
                DecoderCapabilites.AudioCapabilities audio = new DecoderCapabilites.AudioCapabilities();
                audio.Encoding.AddRange(ParseEnums<Common.AudioEncoding>(Attribute(audioElement, "encoding")));
                audio.Bitrate = ParseRanges<int>(Attribute(audioElement, "bitrate"), ParseInt);
                // channels is an enum list, not a range; "Mono,Stereo" gives Mono and then Stereo.
                audio.Channels.AddRange(ParseEnums<Channels>(Attribute(audioElement, "channels")));
                audio.SampleRate = ParseRanges<int>(Attribute(audioElement, "sampleRate"), ParseInt);
                decoder.Audio = audio;
            }

            XmlElement imageElement = Child(element, "Image");
            if (imageElement != null)
            {
                DecoderCapabilites.ImageCapabilities image = new DecoderCapabilites.ImageCapabilities();
                image.Encoding.AddRange(ParseEnums<Common.ImageEncoding>(Attribute(imageElement, "encoding")));
                image.Width = ParseRanges<int>(Attribute(imageElement, "width"), ParseInt);
                image.Height = ParseRanges<int>(Attribute(imageElement, "height"), ParseInt);
                decoder.Image = image;
            }
            return decoder;
        }

        /// <summary>
        /// An encoding or file format that is not given stays Unknown, and a video average
        /// bitrate or an audio bitrate that is not given is 0 (audio quality -1), so the updater can
        /// tell what is missing.
        /// </summary>
        private static Profile ReadProfile(XmlElement element)
        {
            // No element means no profile at all, which differs from a profile whose fields all
            // keep their defaults.
            if (element == null)
            {
                return null;
            }

            Profile profile = new Profile();
            string fileFormat = Attribute(element, "fileFormat");
            // fileFormat is read as a single name here, not as the comma list ReadDecoder accepts.
            profile.FileFormat = fileFormat != null ? ParseEnum<Common.FileFormat>(fileFormat) : Common.FileFormat.Unknown;

            VideoSettings video = profile.VideoSettings;
            // These defaults are written before the Video child is looked at, so they also hold
            // when the child is missing.
            video.Encoding = Common.VideoEncoding.Unknown;
            video.AverageBitrate = 0;
            XmlElement videoElement = Child(element, "Video");
            if (videoElement != null)
            {
                string encoding = Attribute(videoElement, "encoding");
                if (encoding != null)
                {
                    video.Encoding = ParseEnum<Common.VideoEncoding>(encoding);
                }
                // A missing or empty width or height gives 0, not null.
                video.FrameWidth = ParseOptionalInt(Attribute(videoElement, "width")) ?? 0;
                video.FrameHeight = ParseOptionalInt(Attribute(videoElement, "height")) ?? 0;
                string frameRate = Attribute(videoElement, "frameRate");
                // When frameRate is absent, FrameRate is not assigned and keeps whatever the
                // settings object already had.
                if (frameRate != null)
                {
                    video.FrameRate = ParseFrameRate(frameRate);
                }
                // Read as int, unlike the long ranges in ReadDecoder, so
                // averageBitrate="3000000000" throws OverflowException.
                video.AverageBitrate = ParseOptionalInt(Attribute(videoElement, "averageBitrate")) ?? 0;
                // These four optional values and GopSize stay null when absent or empty.
                video.MaxBitrate = ParseOptionalInt(Attribute(videoElement, "maxBitrate"));
                video.VbvBufferSize = ParseOptionalInt(Attribute(videoElement, "vbvBufferSize"));
                video.MinQuantizerScale = ParseOptionalInt(Attribute(videoElement, "minQuantizerScale"));
                video.MaxQuantizerScale = ParseOptionalInt(Attribute(videoElement, "maxQuantizerScale"));
                video.GopSize = ParseOptionalInt(Attribute(videoElement, "gopSize"));
                string renderPadding = Attribute(videoElement, "renderPadding");
                if (renderPadding != null)
                {
                    // Boolean.Parse accepts True or False in any letter case; any other text, such
                    // as "1" or "yes", throws FormatException.
                    video.RenderPadding = Boolean.Parse(renderPadding);
                }
                string requiresAudio = Attribute(videoElement, "requiresAccompanyingAudio");
                if (requiresAudio != null)
                {
                    video.RequiresAccompanyingAudio = Boolean.Parse(requiresAudio);
                }
            }

            AudioSettings audio = profile.AudioSettings;
            audio.Encoding = Common.AudioEncoding.Unknown;
            audio.Bitrate = 0;
            audio.Quality = -1;
            XmlElement audioElement = Child(element, "Audio");
            if (audioElement != null)
            {
                string encoding = Attribute(audioElement, "encoding");
                if (encoding != null)
                {
                    audio.Encoding = ParseEnum<Common.AudioEncoding>(encoding);
                }
                audio.Bitrate = ParseOptionalInt(Attribute(audioElement, "bitrate")) ?? 0;
                // A quality that is not given becomes -1, so 0 remains a real quality value; for
                // example, bitrate="128000" with no quality gives Bitrate 128000 and Quality -1.
                audio.Quality = ParseOptionalInt(Attribute(audioElement, "quality")) ?? -1;
                // The attribute name here is samplingRate, not the sampleRate used by decoder
                // Audio elements.
                audio.SamplingRate = ParseOptionalInt(Attribute(audioElement, "samplingRate"));
                string channels = Attribute(audioElement, "channels");
                if (channels != null)
                {
                    // channels is a single enum name here, such as "Stereo", not a list.
                    audio.Channels = ParseEnum<Channels>(channels);
                }
            }

            ImageSettings image = profile.ImageSettings;
            image.Encoding = Common.ImageEncoding.Unknown;
            XmlElement imageElement = Child(element, "Image");
            if (imageElement != null)
            {
                string encoding = Attribute(imageElement, "encoding");
                if (encoding != null)
                {
                    image.Encoding = ParseEnum<Common.ImageEncoding>(encoding);
                }
                image.FrameWidth = ParseOptionalInt(Attribute(imageElement, "width")) ?? 0;
                image.FrameHeight = ParseOptionalInt(Attribute(imageElement, "height")) ?? 0;
            }
            return profile;
        }

        private static FolderSpec ReadFolder(XmlElement element)
        {
            FolderSpec folder = new FolderSpec();
            // A missing element returns the spec with all defaults: Path, BaseNameFormat and
            // SubfolderStructure null, the range 0 to Int32.MaxValue, and Capitalization None.
            if (element != null)
            {
                folder.Path = Attribute(element, "path");
                folder.BaseNameFormat = Attribute(element, "baseNameFormat");
                folder.SubfolderStructure = Attribute(element, "subfolderStructure");
                // An empty attribute also falls back to the default. For example, formatMin=""
                // formatMax="999" gives the range 0 to 999.
                folder.FormatMin = ParseOptionalInt(Attribute(element, "formatMin")) ?? FolderSpec.DefaultFormatMin;
                folder.FormatMax = ParseOptionalInt(Attribute(element, "formatMax")) ?? FolderSpec.DefaultFormatMax;
                string capitalization = Attribute(element, "capitalization");
                if (capitalization != null)
                {
                    // Matched without regard to case, so capitalization="upper" gives Upper; an
                    // unknown name throws ArgumentException.
                    folder.Capitalization = ParseEnum<FolderSpec.CapitalizationType>(capitalization);
                }
            }
            return folder;
        }

        //
        // XML helpers
        //

        private static IEnumerable<XmlElement> Children(XmlElement parent, string name)
        {
            // A lazy iterator over direct children only. Text, comment and other non-element nodes
            // are skipped. Name is compared exactly and with case, and it includes any namespace
            // prefix, so "x:Device" does not match "Device".
            foreach (XmlNode node in parent.ChildNodes)
            {
                XmlElement element = node as XmlElement;
                if (element != null && element.Name == name)
                {
                    yield return element;
                }
            }
        }

        private static XmlElement Child(XmlElement parent, string name)
        {
            // Stops at the first match, so an element that is repeated where one is expected has
            // its later copies ignored.
            foreach (XmlElement element in Children(parent, name))
            {
                return element;
            }
            return null;
        }

        /// <summary>
        /// Null when the attribute is absent, so an attribute given empty can be told apart.
        /// </summary>
        private static string Attribute(XmlElement element, string name)
        {
            return element.HasAttribute(name) ? element.GetAttribute(name) : null;
        }

        private static T ParseEnum<T>(string value)
        {
            // The value is trimmed and matched without regard to case, so " mp4" gives Mp4. An
            // empty or unknown name throws ArgumentException. A digit string such as "3" is
            // accepted by Enum.Parse and gives that number even when it names no member.
            return (T)Enum.Parse(typeof(T), value.Trim(), true);
        }

        private static List<T> ParseEnums<T>(string values)
        {
            List<T> result = new List<T>();
            // Null and "" both give an empty list, but "Mp4,,Mp3" throws because its middle entry
            // is empty. Repeated names are kept as repeats.
            if (!String.IsNullOrEmpty(values))
            {
                foreach (string value in values.Split(','))
                {
                    result.Add(ParseEnum<T>(value));
                }
            }
            return result;
        }

        /// <summary>
        /// An absent or empty list gives the empty default, whose Count is 0.
        /// </summary>
        private static ListOfRanges<T> ParseRanges<T>(string value, ListOfRanges<T>.ParseDelegate parser) where T : IComparable
        {
            return String.IsNullOrEmpty(value) ? new ListOfRanges<T>() : ListOfRanges<T>.Parse(value, parser);
        }

        private static int? ParseOptionalInt(string value)
        {
            // Only null and "" count as not given. A value of only spaces is passed on, trims to
            // "", and Int32.Parse then throws FormatException.
            return String.IsNullOrEmpty(value) ? (int?)null : ParseInt(value);
        }

        private static int ParseInt(string value)
        {
            // Invariant culture makes the result the same on every machine; a leading sign is
            // accepted, but group separators such as "1,000" throw FormatException.
            return Int32.Parse(value.Trim(), CultureInfo.InvariantCulture);
        }

        private static long ParseLong(string value)
        {
            return Int64.Parse(value.Trim(), CultureInfo.InvariantCulture);
        }

        private static FrameRate ParseFrameRate(string value)
        {
            // The decimal separator is always ".", whatever the current culture, so "29.97" gives
            // 29.97 everywhere.
            return new FrameRate(Double.Parse(value.Trim(), CultureInfo.InvariantCulture));
        }
    }
}
