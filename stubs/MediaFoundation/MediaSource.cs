// Stands in for the Media Foundation source resolver and media source (Windows' playback pipeline;
// MediaFoundation.NET is not served on NuGet). A local media file TagLib# can read resolves to a source with
// one audio stream (and a video stream for a video file) and the duration from the file's tags and headers; a
// web address resolves to a source of unknown duration.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace MediaFoundation
{
    internal sealed class SourceResolver : IMFSourceResolver
    {
        private const int E_FILE_NOT_FOUND = unchecked((int)0x80070002);
        private const int MF_E_UNSUPPORTED_BYTESTREAM_TYPE = unchecked((int)0xC00D36C4);

        public void CreateObjectFromURL(string pwszURL, MFResolution dwFlags, object pProps, out MFObjectType pObjectType, out object ppObject)
        {
            var uri = new Uri(pwszURL);
            // A non-file address always succeeds here with a single audio stream and no duration,
            // without the address ever being opened; Media Foundation's resolver reads the stream
            // and fails when it cannot.
            if (!uri.IsFile)
            {
                pObjectType = MFObjectType.MediaSource;
                ppObject = new MediaSource(0, new[] { MFMediaType.Audio });
                return;
            }

            string path = uri.LocalPath;
            if (!File.Exists(path))
                throw new COMException("The system cannot find the file specified.", E_FILE_NOT_FOUND);

            long duration;
            var streams = new List<Guid>();
            try
            {
                using (TagLib.File file = TagLib.File.Create(path))
                {
                    TagLib.Properties properties = file.Properties;
                    duration = properties != null ? properties.Duration.Ticks : 0;
                    if (properties != null && (properties.MediaTypes & TagLib.MediaTypes.Video) != 0)
                        streams.Add(MFMediaType.Video);
                    if (properties == null || (properties.MediaTypes & TagLib.MediaTypes.Audio) != 0 || streams.Count == 0)
                        streams.Add(MFMediaType.Audio);
                }
            }
            catch (TagLib.UnsupportedFormatException)
            {
                throw new COMException("The byte stream type of the given URL is unsupported.", MF_E_UNSUPPORTED_BYTESTREAM_TYPE);
            }
            catch (TagLib.CorruptFileException)
            {
                throw new COMException("The byte stream type of the given URL is unsupported.", MF_E_UNSUPPORTED_BYTESTREAM_TYPE);
            }
            if (duration <= 0)
            {
                // No stated length: taken as 128 kbit/s audio.
                duration = new FileInfo(path).Length * 8 * TimeSpan.TicksPerSecond / 128000;
            }
            pObjectType = MFObjectType.MediaSource;
            ppObject = new MediaSource(duration, streams.ToArray());
        }
    }

    internal sealed class MediaSource : IMFMediaSource
    {
        private readonly long duration;
        private readonly Guid[] streamTypes;

        public MediaSource(long duration, Guid[] streamTypes)
        {
            this.duration = duration;
            this.streamTypes = streamTypes;
        }

        public void CreatePresentationDescriptor(out IMFPresentationDescriptor ppPresentationDescriptor)
        {
            ppPresentationDescriptor = new PresentationDescriptor(duration, streamTypes);
        }

        /// <summary>
        /// Does nothing here, so the source goes on answering afterwards; Media Foundation's source
        /// fails later calls with MF_E_SHUTDOWN.
        /// </summary>
        public void Shutdown()
        {
        }
    }

    internal sealed class PresentationDescriptor : IMFPresentationDescriptor
    {
        private readonly long duration;
        private readonly Guid[] streamTypes;

        public PresentationDescriptor(long duration, Guid[] streamTypes)
        {
            this.duration = duration;
            this.streamTypes = streamTypes;
        }

        public long Duration
        {
            get { return duration; }
        }

        public void GetUINT64(Guid guidKey, out long punValue)
        {
            // Only the duration attribute is known here; any other key throws as not found, even
            // one a Media Foundation descriptor carries.
            if (guidKey != MFAttributesClsid.MF_PD_DURATION)
                throw new COMException("The attribute was not found.", unchecked((int)0xC00D36E6));
            punValue = duration;
        }

        public void GetStreamDescriptorCount(out int pdwDescriptorCount)
        {
            pdwDescriptorCount = streamTypes.Length;
        }

        public void GetStreamDescriptorByIndex(int dwIndex, out bool pfSelected, out IMFStreamDescriptor ppDescriptor)
        {
            // Every stream is reported as selected in this stub.
            pfSelected = true;
            ppDescriptor = new StreamDescriptor(dwIndex, streamTypes[dwIndex]);
        }
    }

    internal sealed class StreamDescriptor : IMFStreamDescriptor, IMFMediaTypeHandler
    {
        private readonly int identifier;
        private readonly Guid majorType;

        public StreamDescriptor(int identifier, Guid majorType)
        {
            this.identifier = identifier;
            this.majorType = majorType;
        }

        public void GetStreamIdentifier(out int pdwStreamIdentifier)
        {
            pdwStreamIdentifier = identifier;
        }

        public void GetMediaTypeHandler(out IMFMediaTypeHandler ppMediaTypeHandler)
        {
            ppMediaTypeHandler = this;
        }

        public void GetMajorType(out Guid pguidMajorType)
        {
            pguidMajorType = majorType;
        }
    }

    /// <summary>
    /// A topology: the nodes added to it, and the duration of the source they play.
    /// </summary>
    internal sealed class Topology : IMFTopology
    {
        private readonly List<IMFTopologyNode> nodes = new List<IMFTopologyNode>();

        public long Duration
        {
            get
            {
                foreach (IMFTopologyNode node in nodes)
                {
                    var topologyNode = node as TopologyNode;
                    if (topologyNode != null && topologyNode.PresentationDescriptor != null)
                        return topologyNode.PresentationDescriptor.Duration;
                }
                return 0;
            }
        }

        public void AddNode(IMFTopologyNode pNode)
        {
            nodes.Add(pNode);
        }
    }

    internal sealed class TopologyNode : IMFTopologyNode
    {
        public PresentationDescriptor PresentationDescriptor { get; private set; }

        public void SetUnknown(Guid guidKey, object pUnknown)
        {
            if (guidKey == MFAttributesClsid.MF_TOPONODE_PRESENTATION_DESCRIPTOR)
                PresentationDescriptor = pUnknown as PresentationDescriptor;
        }

        /// <summary>
        /// Ignored in this stub: the node keeps neither the object nor the connection, whereas
        /// Media Foundation's topology node stores both.
        /// </summary>
        public void SetObject(object pObject)
        {
        }

        public void ConnectOutput(int dwOutputIndex, IMFTopologyNode pDownstreamNode, int dwInputIndexOnDownstreamNode)
        {
        }
    }

    /// <summary>
    /// Activation object of the silent audio renderer.
    /// </summary>
    internal sealed class AudioRendererActivate : IMFActivate
    {
    }
}
