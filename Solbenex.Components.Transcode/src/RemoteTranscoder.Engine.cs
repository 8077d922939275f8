using System;
using System.IO;

using Solbenex.Components.Common;
using TranscodeEngine;

namespace Solbenex.Components.Transcode
{
	/// <summary>
	/// The half of RemoteTranscoder that drives the engine: it runs in the transcoding server, hands
	/// the arguments and source streams to the engine, reports the engine's progress back to the
	/// client process and turns the engine's codes into managed metadata through the maps.
	/// </summary>
	public partial class RemoteTranscoder
	{
		/// <summary>
		/// Where the client process serves its progress callback (see Transcoder.dll.config).
		/// </summary>
		public const string ClientProgressUrl = "ipc://DTTranscoderClient/Progress.rem";

		/// <summary>
		/// Where the client process serves its process information (see Transcoder.dll.config).
		/// </summary>
		public const string ClientAppInfoUrl = "ipc://DTTranscoderClient/DTAppInfo.rem";

		public IMetadata GetMetadata(Stream inputStream, string extension)
		{
			return ToMetadata(Engine.Probe(inputStream, extension));
		}

		public IMetadata GetMetadata(string inputFilePath, string extension)
		{
			return ToMetadata(Engine.Probe(inputFilePath, extension));
		}

		public void SetLogFile(string filePath)
		{
			Engine.SetLogFile(filePath);
		}

		/// <summary>
		/// Runs the engine on the arguments, reading the source streams when there are any. Progress
		/// goes to the client's callback when the client gave one; a false from it stops the engine.
		/// Any engine code other than 0, a stop included, is a failed transcode.
		/// </summary>
		public void Transcode(Stream[] srcstreams, string[] transcodeArgs, IntPtr progress)
		{
			IProgress clientProgress = null;
			if (progress != IntPtr.Zero)
			{
				clientProgress = (IProgress)Activator.GetObject(typeof(IProgress), ClientProgressUrl);
			}

			var result = Engine.Transcode(transcodeArgs, srcstreams,
				fraction => clientProgress == null || clientProgress.Update(fraction, progress));

			if (result != 0)
			{
				throw new InvalidOperationException(string.Format("The transcode ended with engine code {0}", result));
			}
		}

		/// <summary>
		/// Codes the maps don't hold leave the metadata's defaults (unknown) in place.
		/// </summary>
		private static IMetadata ToMetadata(MediaInfo info)
		{
			var metadata = new Metadata();

			MediaType mediaType;
			if (sMediaTypeMap.TryGetValue(info.MediaType, out mediaType))
				metadata.Type = mediaType;

			metadata.HasAudio = info.MediaType == (int)PocketDVDMediaType.kMediaType_Audio
				|| info.MediaType == (int)PocketDVDMediaType.kMediaType_AudioVideo;

			FileFormat fileFormat;
			if (sFileFormatMap.TryGetValue(info.FileFormat, out fileFormat))
				metadata.FileFormat = fileFormat;

			metadata.Duration = new Time(info.Duration);
			metadata.AverageBitrate = info.Bitrate;

			VideoEncoding videoEncoding;
			if (sVideoEncodingMap.TryGetValue(info.VideoEncoding, out videoEncoding))
			{
				var video = metadata.VideoMetadata;
				video.Encoding = videoEncoding;
				video.Duration = metadata.Duration;
				video.Width = info.Width;
				video.Height = info.Height;
				if (info.FramesPerSecond > 0)
					video.FrameRate = new FrameRate(info.FramesPerSecond);
			}

			AudioEncoding audioEncoding;
			if (sAudioEncodingMap.TryGetValue(info.AudioEncoding, out audioEncoding))
			{
				var audio = metadata.AudioMetadata;
				audio.Encoding = audioEncoding;
				audio.Duration = metadata.Duration;
				audio.SampleRate = info.SampleRate;
				audio.Channels = (Channels)info.Channels;
			}

			return metadata;
		}
	}
}
