using System.Collections.Generic;
using Solbenex.Components.Common;

namespace Solbenex.Components.Device
{
    /// <summary>
    /// What one decoder of a device plays: the file formats, and the audio, video or image streams
    /// in them. A video decoder has Video (and Audio for the sound track), an audio decoder only
    /// Audio, an image decoder only Image. Value lists are ranges ("min:max") or single values.
    /// </summary>
    public class DecoderCapabilites
    {
        public class AudioCapabilities
        {
            public List<AudioEncoding> Encoding = new List<AudioEncoding>();
            /// <summary>
            /// Bits per second.
            /// </summary>
            public ListOfRanges<int> Bitrate;
            public List<Channels> Channels = new List<Channels>();
            /// <summary>
            /// Samples per second.
            /// </summary>
            public ListOfRanges<int> SampleRate;
        }

        public class VideoCapabilities
        {
            public List<VideoEncoding> Encoding = new List<VideoEncoding>();
            /// <summary>
            /// Bits per second.
            /// </summary>
            public ListOfRanges<long> AverageBitrate;
            public ListOfRanges<int> Width;
            public ListOfRanges<int> Height;
            public ListOfRanges<int> Level;
            public ListOfRanges<int> Profile;
            public ListOfRanges<FrameRate> FrameRate;
        }

        public class ImageCapabilities
        {
            public List<ImageEncoding> Encoding = new List<ImageEncoding>();
            public ListOfRanges<int> Width;
            public ListOfRanges<int> Height;
        }

        public List<FileFormat> FileFormat = new List<FileFormat>();
        public AudioCapabilities Audio;
        public VideoCapabilities Video;
        public ImageCapabilities Image;

        public bool SupportsAudio
        {
            get { return Audio != null; }
        }

        public bool SupportsVideo
        {
            get { return Video != null; }
        }
    }
}
