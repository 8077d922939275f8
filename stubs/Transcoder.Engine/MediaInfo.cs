// Stands in for the native transcoding engine's probe result: the media, container and codec codes in
// the engine's own numbering (the numbering RemoteTranscoder's maps translate), and the stream figures.
namespace TranscodeEngine
{
	public sealed class MediaInfo
	{
		/// <summary>0 video, 1 audio and video, 2 audio; -1 when unknown.</summary>
		public int MediaType = -1;

		/// <summary>0 AVI, 1 SVI, 2 WMV, 3 OGM, 4 MPG, 5 MKV, 6 MP3, 7 OGG, 8 WMA; -1 when unknown.</summary>
		public int FileFormat = -1;

		/// <summary>0 MPEG1 ... 9 H264, 10 H263, 11 WMV ... 14 unknown; -1 when there is no video.</summary>
		public int VideoEncoding = -1;

		/// <summary>0 DTS ... 3 MPEG layer 3, 4 Vorbis ... 7 AAC ... 9 WMA ... 11 unknown; -1 when there is no audio.</summary>
		public int AudioEncoding = -1;

		/// <summary>Seconds.</summary>
		public double Duration;
		public long Bitrate;
		public int Width;
		public int Height;
		public double FramesPerSecond;
		public int SampleRate;
		public int Channels;
	}
}
