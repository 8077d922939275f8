/*
 * Builds command-line argument lists from Profile settings and media metadata, and sends them over
 * IPC remoting to a separate transcoding server process. Initialize reads the remoting config that
 * sits beside this assembly and restarts the server process. A static field tracks that process
 * until Terminate kills it, so Initialize must run before any Transcoder instance makes a remote
 * call. Profile holds one settings object each for video, audio and image, and ProfileToArgs turns
 * them into flags in a fixed order that ends with the sink path. Progress callbacks cross the
 * boundary as GCHandle pointers, which the Progress class turns back into TranscodeProgress
 * delegates inside this process.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using System.Diagnostics;
using System.Reflection;
using System.IO;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Remoting; 
using System.Runtime.InteropServices;

using System.Drawing;

using Solbenex.Components.Common;

namespace Solbenex.Components.Transcode
{
	public class Profile : ICloneable
	{
		public FileFormat			FileFormat;
		/// <summary>
		/// Only a positive tick count limits output length; ProfileToArgs then emits it as -t in
		/// seconds.
		/// </summary>
		public Time					MaxDuration;

		/// <summary>
		/// The three settings objects are cloned, so editing the copy's settings leaves the
		/// original's unchanged.
		/// </summary>
		public object Clone()
		{
			Profile profile = new Profile();

			profile.FileFormat = FileFormat;
			profile.MaxDuration = MaxDuration;
			profile.mVideoSettings = mVideoSettings.Clone() as VideoSettings;
			profile.mAudioSettings = mAudioSettings.Clone() as AudioSettings;
			profile.mImageSettings = mImageSettings.Clone() as ImageSettings;

			return profile;
		}
		
		public VideoSettings VideoSettings
		{
			get
			{
				return mVideoSettings;	
			}
		}

		public AudioSettings AudioSettings
		{
			get
			{
				return mAudioSettings;
			}
		}

		public ImageSettings ImageSettings
		{
			get
			{
				return mImageSettings;
			}
		}


		/// <summary>
		/// The extension follows the media type that the enabled encodings imply; see GetMediaType.
		/// </summary>
		public string GetFileExtension()
		{
			return PathUtility.GetFileExtension(GetMediaType(),FileFormat);
		}

		public string GetFileExtension(MediaType mediaType)
		{
			return PathUtility.GetFileExtension(mediaType,FileFormat);
		}
		
		/// <summary>
		/// The first enabled encoding in the order video, audio, image wins. For example, a profile
		/// with both H264 video and AAC audio reports Video. If no encoding is set, the result is
		/// UnspecifiedMediaType.
		/// </summary>
		MediaType GetMediaType()
		{
			MediaType mediaType;
            mediaType = MediaType.UnspecifiedMediaType;
			if (mVideoSettings != null && mVideoSettings.Encoding != VideoEncoding.NoEncoding)
				mediaType = MediaType.Video;
			else if (mAudioSettings != null && mAudioSettings.Encoding != AudioEncoding.NoEncoding)
				mediaType = MediaType.Audio;
			else if (mImageSettings != null && mImageSettings.Encoding != ImageEncoding.NoEncoding)
				mediaType = MediaType.Image;

			return mediaType;
		}
		
		/// <summary>
		/// These are created eagerly and have no setters, so callers edit them in place through the
		/// getters and they are never null.
		/// </summary>
		private VideoSettings			mVideoSettings = new VideoSettings();
		private AudioSettings			mAudioSettings = new AudioSettings();
		private ImageSettings			mImageSettings = new ImageSettings();
	}
	
	public class AudioSettings : ICloneable
	{
		public AudioEncoding				Encoding;
		public int?							SamplingRate;
		public int?							Bitrate;
		public int?							Quality;
		public Channels						Channels;

		public object Clone()
		{
			var result = new AudioSettings();

			result.Encoding = Encoding;
			result.SamplingRate = SamplingRate;
			result.Bitrate = Bitrate;
			result.Quality = Quality;
			result.Channels = Channels;

			return result;
		}
	}

	public class VideoSettings : ICloneable
	{
		public VideoEncoding				Encoding;
		public int							FrameWidth;
		public int							FrameHeight;
		public Common.FrameRate				FrameRate;
		public int?							AverageBitrate;
		public int?							MaxBitrate;
		public int?							VbvBufferSize;
		public int?							QuantizerScale;
		public int?							MinQuantizerScale;
		public int?							MaxQuantizerScale;
		public int?							QuantizerScaleDifference;
		public float?						QuantizerScaleCompression;
		public string						MotionEstimationMethod;
		public int?							MotionVectorRange;
		public int?							BFrameCount;
		public int?							GopSize;
		public int?							Coder;
		public int?							Level;
		/// <summary>
		/// Defaults to true, so unless cleared, video is fitted inside the frame and padded rather
		/// than stretched.
		/// </summary>
		public bool							RenderPadding = true;
		/// <summary>
		/// When the input has no audio, this makes ProfileToArgs add a bundled silence file as an
		/// extra input.
		/// </summary>
		public bool							RequiresAccompanyingAudio;


		public object Clone()
		{
			var result = new VideoSettings();

			result.Encoding = Encoding;
			result.FrameWidth = FrameWidth;
			result.FrameHeight = FrameHeight;
			result.FrameRate = FrameRate;
			result.AverageBitrate = AverageBitrate;
			result.MaxBitrate = MaxBitrate;
			result.VbvBufferSize = VbvBufferSize;
			result.QuantizerScale = QuantizerScale;
			result.MinQuantizerScale = MinQuantizerScale;
			result.MaxQuantizerScale = MaxQuantizerScale;
			result.QuantizerScaleDifference = QuantizerScaleDifference;
			result.QuantizerScaleCompression = QuantizerScaleCompression;
			result.MotionEstimationMethod = MotionEstimationMethod;
			result.MotionVectorRange = MotionVectorRange;
			result.BFrameCount = BFrameCount;
			result.GopSize = GopSize;
			result.Coder = Coder;
			result.Level = Level;
			result.RenderPadding = RenderPadding;
			result.RequiresAccompanyingAudio = RequiresAccompanyingAudio;

			return result;
		}
	}

	public class ImageSettings : ICloneable
	{
		public ImageEncoding				Encoding;
		public int							FrameWidth;
		public int							FrameHeight;

		public object Clone()
		{
			var result = new ImageSettings();
			result.Encoding = Encoding;
			result.FrameHeight = FrameHeight;
			result.FrameWidth = FrameWidth;
			return result;
		}
	}

	public sealed class Transcoder
	{
		/// <summary>
		/// The config is loaded before the server starts. Every Transcoder created afterwards gets
		/// a proxy to the IPC endpoint that this server is expected to serve.
		/// </summary>
		public static void Initialize()
		{
			var asm = Assembly.GetAssembly(typeof(Transcoder));
			var assemblyPath = Path.GetDirectoryName(asm.Location);
			var remotingConfigPath = Path.Combine(assemblyPath, "Transcoder.dll.config");

			RemotingConfiguration.Configure(remotingConfigPath, false);

			StartTranscoderServer();
		}

		public static void Terminate()
		{
			TerminateTranscoderServer();
		}
		
		public Transcoder()
		{
			// Creating the proxy does not call the server; the first remote method call does, so
			// the server must already be running by then.
			var remote = Activator.GetObject(typeof(ITranscoder), "ipc://DTTranscoder/Transcoder.rem");
			mRemoteTranscoder = (ITranscoder)remote;
		}

		public IMetadata GetMetadata(Stream inputStream, string streamName)
		{
			return mRemoteTranscoder.GetMetadata(inputStream, SafeGetExtension(streamName));
		}
		
		public IMetadata GetMetadata(string inputFilePath)
		{
			return mRemoteTranscoder.GetMetadata(inputFilePath, SafeGetExtension(inputFilePath));
		}

		/// <summary>
		/// Returns the lower-cased extension, or an empty string when the name is empty, holds
		/// invalid path characters, or makes any call throw. A null name throws inside the try and
		/// is swallowed, so it also yields an empty string.
		/// </summary>
		static string SafeGetExtension(string name)
		{
			var extension = string.Empty;
			try
			{
				if (name.IndexOfAny(Path.GetInvalidPathChars()) == -1 && !string.IsNullOrEmpty(name))
				{
					extension = Path.GetExtension(name).ToLower();
				}
			}
			catch (Exception)
			{
			}

			return extension;
		}

		public void Transcode(IMetadata metadata, Stream inputStream, string sinkFilePath, Profile profile, TranscodeProgress progress)
		{
			// When no metadata is given, it is read from the stream with an empty name, so no
			// extension hint is sent. The private Transcode overload rewinds the stream afterwards
			// because this read may have moved its position.
			metadata = metadata ?? GetMetadata(inputStream, "");
			// The null input path means no -i flag is written; the stream is passed to the server
			// separately.
			Transcode(inputStream, ProfileToArgs(null, metadata, sinkFilePath, profile), progress);
		}

		public void Transcode(IMetadata metadata, string inputFilePath, string sinkFilePath, Profile profile, TranscodeProgress progress)
		{
			// Metadata must be non-null here, because ProfileToArgs reads its type and audio flag
			// directly.
			Transcode(ProfileToArgs(inputFilePath, metadata, sinkFilePath, profile), progress);
		}

		public void DecodeThumbnail(IMetadata metadata, Stream inputStream, string sinkFilePath, int width, int height)
		{
			// For example, a 30-second clip gives min(15, 10) = 10, and an 8-second clip gives 4.
			// Fractional seconds are dropped by the int cast.
			var position = Math.Min((int)metadata.Duration.Seconds / 2, 10);

			var args = new List<string>();

			// Format
			args.Add("-f");
			args.Add("image2");

			// Skip to the middle of the media, at most 10 seconds in
			args.Add("-ss");
			args.Add(string.Format("{0}", position));

			// One Frame
			args.Add("-vframes");
			args.Add("1");

			// Exclude audio
			args.Add("-an");

			// Log level
			args.Add("-v");
			// The remote call gets a null progress callback, so it has no way of stopping early.
			args.Add("-1");

			// Resolution
			var rect = new Rectangle(0, 0, width, height);
			AddVideoResolutionArgs(metadata.VideoMetadata, rect, args);
				
			// Result
			args.Add(sinkFilePath);
		
			Transcode(inputStream, args.ToArray(), null);
		}

		public void SetLogFile(string filePath)
		{
			mRemoteTranscoder.SetLogFile(filePath);
		}

		/// <summary>
		/// The delegate is wrapped in a GCHandle so it can travel as an IntPtr, and Progress.Update
		/// recovers it by that pointer. The handle is freed in finally whether the remote call
		/// returns or throws, so it never outlives the call.
		/// </summary>
		void Transcode(string[] args, TranscodeProgress progress)
		{
			var progressPtr = IntPtr.Zero;
			GCHandle progressHandle = new GCHandle();
			if (progress != null)
			{
				progressHandle = GCHandle.Alloc(progress);
				progressPtr = GCHandle.ToIntPtr(progressHandle);
			}

			try
			{
				mRemoteTranscoder.Transcode(args, progressPtr);
			}
			finally
			{
				if (progressHandle.IsAllocated)
				{
					progressHandle.Free();
				}
			}
		}

		private void Transcode(Stream inputStream, string[] args, TranscodeProgress progress)
		{
			var progressPtr = IntPtr.Zero;
			GCHandle progressHandle = new GCHandle();
			if (progress != null)
			{
				progressHandle = GCHandle.Alloc(progress);
				progressPtr = GCHandle.ToIntPtr(progressHandle);
			}

			try
			{
				// Rewinds seekable streams that earlier metadata reads may have advanced.
				// Non-seekable streams are passed on at their current position.
				if (inputStream.CanSeek && inputStream.Position != 0)
					inputStream.Position = 0;
				mRemoteTranscoder.Transcode(new[] { inputStream }, args, progressPtr);
			}
			finally
			{
				if (progressHandle.IsAllocated)
				{
					progressHandle.Free();
				}
			}
		}

		/// <summary>
		/// Fits the source aspect ratio inside the target rectangle, centring it and keeping size
		/// and offset even. Differences within 10% of the source ratio leave the target unchanged.
		/// With source 2.0 and target 640x480 (1.33), the height becomes 320 and Y becomes 80. With
		/// source 2.0 and target 310x400, the height is 155, then 154; Y is 123, then 122.
		/// </summary>
		private static Rectangle CompensateForAspectRatio(float sourceDisplayAspectRatio, Rectangle targetRect)
		{
			var targetDisplayAspectRatio = (float)targetRect.Width / targetRect.Height;
			var outRect = targetRect;

			var epsilon = sourceDisplayAspectRatio * 0.1f;

			// The target is narrower than the source, so full width is kept and the height
			// shrinks, giving bars above and below.
			if (targetDisplayAspectRatio < sourceDisplayAspectRatio - epsilon)
			{
				outRect.Height = (int)(targetRect.Width / sourceDisplayAspectRatio);
				if ((outRect.Height % 2) != 0) outRect.Height -= 1;
				outRect.Y += (targetRect.Height - outRect.Height) / 2;
				if ((outRect.Y % 2) != 0) outRect.Y -= 1;

			}
			else if (targetDisplayAspectRatio > sourceDisplayAspectRatio + epsilon)
			{
				outRect.Width = (int)(targetRect.Height * sourceDisplayAspectRatio);
				if ((outRect.Width % 2) != 0) outRect.Width -= 1;
				outRect.X += (targetRect.Width - outRect.Width) / 2;
				if ((outRect.X % 2) != 0) outRect.X -= 1;
			}

			return outRect;
		}

		private static void AddVideoResolutionArgs(IVideoMetadata videoMetadata, Rectangle targetRect, IList<string> args)
		{
			// Padding is the gap between the fitted rectangle and the target on each side. In the
			// 640x480 example, top and bottom are each 80, and left and right are 0.
			var video = CompensateForAspectRatio(videoMetadata.DisplayAspectRatio, targetRect);

			args.Add("-s");
			args.Add(string.Format("{0}x{1}", video.Width, video.Height));

			args.Add("-padtop");
			args.Add(string.Format("{0}", (video.Y - targetRect.Y)));
			args.Add("-padbottom");
			args.Add(string.Format("{0}", (targetRect.Bottom - video.Bottom)));
			args.Add("-padleft");
			args.Add(string.Format("{0}", (video.X - targetRect.X)));
			args.Add("-padright");
			args.Add(string.Format("{0}", (targetRect.Right - video.Right)));
			args.Add("-aspect");
			// The invariant culture keeps the decimal separator a dot whatever the current locale.
			args.Add(string.Format(CultureInfo.InvariantCulture, "{0}", ((float)targetRect.Width / targetRect.Height)));
		}

		static void StartTranscoderServer()
		{
			try
			{
				//Kill server if it is currently running
				var processes = Process.GetProcessesByName("Transcoder.server");
				foreach(var proc in processes)
				{
					if(!proc.HasExited)
					{
						proc.Kill();
						proc.WaitForExit(3000);
					}
				}
			}
			catch
			{
				//Do nothing if we fail to kill process
			}

			var asm = Assembly.GetAssembly(typeof(Transcoder));
			var assemblyPath = Path.GetDirectoryName(asm.Location);
			var transcodeServerPath = Path.Combine(assemblyPath, "Transcoder.Server.exe");

			// Process.Start returns null when no new process was started, and that case is turned
			// into an exception.
			mServerProcess = Process.Start(transcodeServerPath);
			if (mServerProcess == null)
			{
				throw new InvalidOperationException("Can't start transcode server");
			}

			// Blocks until the new process reports it is idle, before Initialize returns.
			mServerProcess.WaitForInputIdle();
		}

		/// <summary>
		/// Only the process this class started is killed; the static field is cleared, so a later
		/// Initialize starts a fresh one.
		/// </summary>
		static void TerminateTranscoderServer()
		{
			if (mServerProcess != null)
			{
				if (!mServerProcess.HasExited)
				{
					mServerProcess.Kill();
				}
				mServerProcess = null;
			}
		}

		/// <summary>
		/// Argument order matters: inputs come first, then the container format and duration, then
		/// video and audio options, and the sink path is always last. User-set video values are
		/// added here after VideoEncodingToArgs, which adds its H264 defaults only for values left
		/// unset, so no flag appears twice.
		/// </summary>
		string[] ProfileToArgs(string inputFilePath, IMetadata metadata, string sinkFilePath, Profile profile)
		{
			var args = new List<string>();

			// The input file;  Undefined for thumbnails
			if (! string.IsNullOrEmpty(inputFilePath))
			{
				args.Add("-i");
				args.Add(inputFilePath);
			}

			// The silence input goes before any image input, so it is the second input when a file
			// path is given.
			if(!metadata.HasAudio && profile.VideoSettings.RequiresAccompanyingAudio)
			{
				var asm = Assembly.GetAssembly(typeof(Transcoder));
				var assemblyPath = Path.GetDirectoryName(asm.Location);
				var imagePath = Path.Combine(assemblyPath, "silence.mp4");

				args.Add("-i");
				args.Add(imagePath);
			}
			
			// accompanying image;  This is needed when encoding audio to a video format
			// The -shortest flag must be used to avoid encoding the video until the audio
			// has ended.  It is always either placed before the -t flags would mess it up
			if (metadata.Type == MediaType.Audio && profile.VideoSettings.Encoding != VideoEncoding.NoEncoding)
			{
				var asm = Assembly.GetAssembly(typeof(Transcoder));
				var assemblyPath = Path.GetDirectoryName(asm.Location);
				var imagePath = Path.Combine(assemblyPath, "dt-logo-176x144-black.jpg");

				args.Add("-loop_input");
				args.Add("-shortest");
				args.Add("-i");
				args.Add(imagePath);
			}

			// Container format
			if (profile.FileFormat != FileFormat.UnspecifiedFileFormat)
			{
				var fileFormat = FormatToArg(profile.FileFormat);
				if (fileFormat != "")
				{
					args.Add("-f");
					args.Add(fileFormat);
				}
			}

            // Duration
            if (profile.MaxDuration.Ticks > 0)
            {
                args.Add("-t");
                args.Add(profile.MaxDuration.Seconds.ToString(CultureInfo.InvariantCulture));
            }

			// Video profile
			if (metadata.Type == MediaType.Video || (metadata.Type == MediaType.Audio && profile.VideoSettings.Encoding != VideoEncoding.NoEncoding))
			{
				var videoSettings = profile.VideoSettings;
				var videoMetadata = metadata.VideoMetadata;

				if (videoSettings.Encoding != VideoEncoding.NoEncoding)
					args.AddRange(VideoEncodingToArgs(videoSettings));

				// With padding, the video is fitted and centred with bars, and the target's own
				// ratio is declared. Without it, the video is scaled straight to the frame size,
				// and the source's display aspect ratio is declared instead.
				if (videoSettings.RenderPadding)
				{
					var rect = new Rectangle(0, 0, videoSettings.FrameWidth, videoSettings.FrameHeight);
					AddVideoResolutionArgs(videoMetadata, rect, args);
				}
				else
				{
					args.Add("-s");
					args.Add(string.Format("{0}x{1}", videoSettings.FrameWidth, videoSettings.FrameHeight));
					args.Add("-aspect");
					args.Add(string.Format(CultureInfo.InvariantCulture, "{0}", videoMetadata.DisplayAspectRatio));
				}

				if (videoSettings.FrameRate.TicksPerFrame > 0)
				{
					args.Add("-r");
					args.Add(string.Format(CultureInfo.InvariantCulture, "{0:F}", videoSettings.FrameRate.FramesPerSecond));
				}

				// Bitrate and buffer flags are written only for positive values. The quantizer and
				// motion settings below are written whenever they are set, zero included.
				if (videoSettings.AverageBitrate.HasValue && videoSettings.AverageBitrate.Value > 0)
				{
					args.Add("-b");
					args.Add(string.Format("{0}", videoSettings.AverageBitrate.Value));
				}

				if (videoSettings.MaxBitrate.HasValue && videoSettings.MaxBitrate.Value > 0)
				{
					args.Add("-maxrate");
					args.Add(string.Format("{0}", videoSettings.MaxBitrate.Value));
				}

				if (videoSettings.VbvBufferSize.HasValue && videoSettings.VbvBufferSize.Value > 0)
				{
					args.Add("-bufsize");
					args.Add(string.Format("{0}", videoSettings.VbvBufferSize.Value));
				}

				if (videoSettings.QuantizerScale.HasValue)
				{
					args.Add("-qscale");
					args.Add(string.Format("{0}", videoSettings.QuantizerScale.Value));
				}

				if (videoSettings.MinQuantizerScale.HasValue)
				{
					args.Add("-qmin");
					args.Add(string.Format("{0}", videoSettings.MinQuantizerScale.Value));
				}

				if (videoSettings.MaxQuantizerScale.HasValue)
				{
					args.Add("-qmax");
					args.Add(string.Format("{0}", videoSettings.MaxQuantizerScale.Value));
				}

				if (videoSettings.QuantizerScaleDifference.HasValue)
				{
					args.Add("-qdiff");
					args.Add(string.Format("{0}", videoSettings.QuantizerScaleDifference.Value));
				}

				if (videoSettings.QuantizerScaleCompression.HasValue)
				{
					args.Add("-qcomp");
					args.Add(string.Format(CultureInfo.InvariantCulture, "{0}", videoSettings.QuantizerScaleCompression.Value));
				}

				if (! string.IsNullOrEmpty(videoSettings.MotionEstimationMethod))
				{
					args.Add("-me_method");
					args.Add(videoSettings.MotionEstimationMethod);
				}

				if (videoSettings.MotionVectorRange.HasValue)
				{
					args.Add("-me_range");
					args.Add(string.Format("{0}", videoSettings.MotionVectorRange.Value));
				}

				if (videoSettings.BFrameCount.HasValue)
				{
					args.Add("-bf");
					args.Add(string.Format("{0}", videoSettings.BFrameCount.Value));
				}

				if (videoSettings.GopSize.HasValue)
				{
					args.Add("-g");
					args.Add(string.Format("{0}", videoSettings.GopSize.Value));
				}

				if (videoSettings.Coder.HasValue)
				{
					args.Add("-coder");
					args.Add(string.Format("{0}", videoSettings.Coder.Value));
				}

				if (videoSettings.Level.HasValue)
				{
					args.Add("-level");
					args.Add(string.Format("{0}", videoSettings.Level.Value));
				}
			}

			// Audio profile
			if (metadata.HasAudio)
			{
				var audioSettings = profile.AudioSettings;

				if (audioSettings.Encoding != AudioEncoding.NoEncoding)
				{
					args.Add("-acodec");
					args.Add(AudioEncodingToArg(audioSettings.Encoding));
				}

				// Quality takes precedence; when both are set, Bitrate is ignored.
				if (audioSettings.Quality.HasValue)
				{
					args.Add("-aq");
					args.Add(string.Format("{0}", audioSettings.Quality.Value));
				}
				else if (audioSettings.Bitrate.HasValue && audioSettings.Bitrate.Value > 0)
				{
					args.Add("-ab");
					args.Add(string.Format("{0}", audioSettings.Bitrate.Value));
				}

				if (audioSettings.SamplingRate.HasValue && audioSettings.SamplingRate.Value > 0)
				{
					args.Add("-ar");
					args.Add(string.Format("{0}", audioSettings.SamplingRate.Value));
				}

				if(audioSettings.Channels != Common.Channels.UnspecifiedChannels)
				{
					args.Add("-ac");
					args.Add(ChannelsToArg(audioSettings.Channels));
				}
			}

			args.Add(sinkFilePath);

			return args.ToArray();
		}

		/// <summary>
		/// Unmapped formats, as well as UnspecifiedFileFormat, give an empty string, and the caller
		/// then leaves out -f.
		/// </summary>
		private static string FormatToArg(FileFormat format)
		{
			string result;
			var dic = new Dictionary<FileFormat, string>();
			dic[FileFormat.MpegFileFormat] = "mp4";
			dic[FileFormat.PsRecordingFileFormat] = "psp";
			dic[FileFormat.SwfFileFormat] = "flv";
			dic[FileFormat.MKVFileFormat] = "matroska";
			dic[FileFormat.ASFFileFormat] = "asf";

			if (!dic.TryGetValue(format, out result))
				result = "";

			return result;
		}

		/// <summary>
		/// An encoding missing from the table yields an empty array, so no -vcodec flag is written.
		/// Only H264 adds its fixed tuning flags, plus a default for each setting the profile
		/// leaves unset.
		/// </summary>
		private static string[] VideoEncodingToArgs(VideoSettings videoSettings)
		{
			var args = new List<string>();

			var dic = new Dictionary<VideoEncoding, string>();
			dic[VideoEncoding.Mpeg4Video] = "mpeg4";
			dic[VideoEncoding.H264] = "libx264";
			dic[VideoEncoding.H263] = "h263";
			dic[VideoEncoding.Wmv1] = "wmv1";
			dic[VideoEncoding.Wmv2] = "wmv2";
			dic[VideoEncoding.Wmv3] = "wmv3";
			dic[VideoEncoding.XVid] = "libxvid";
			dic[VideoEncoding.Theora] = "libtheora";

			string codec;
			if (dic.TryGetValue(videoSettings.Encoding, out codec))
			{
				args.Add("-vcodec");
				args.Add(codec);

				if (videoSettings.Encoding == VideoEncoding.H264)
				{
					args.AddRange(new[]
					{
						// Setup h.264 correctly, so that we will have a baseline profile by default

						// enable deblocking & partitions
						"-flags", "+loop",
						"-cmp", "+chroma",
						"-partitions", "+parti8x8+parti4x4+partp8x8+partb8x8",

						// h264 channel specific:
						"-subq", "6",
						"-keyint_min", "25",
						"-sc_threshold", "40",
						"-i_qfactor", "0.71",
						"-b_strategy", "1",
						"-directpred", "1",
						"-refs", "1",
						"-flags2", "-wpred-dct8x8"
					});

					if (string.IsNullOrEmpty(videoSettings.MotionEstimationMethod))
						args.AddRange(new[] { "-me_method", "hex" });

					if (!videoSettings.MotionVectorRange.HasValue)
						args.AddRange(new[] { "-me_range", "16" });

					if (!videoSettings.GopSize.HasValue)
						args.AddRange(new[] { "-g", "250" });

					if (!videoSettings.MinQuantizerScale.HasValue)
						args.AddRange(new[] { "-qmin", "10" });

					if (!videoSettings.MaxQuantizerScale.HasValue)
						args.AddRange(new[] { "-qmax", "51" });

					if (!videoSettings.QuantizerScaleDifference.HasValue)
						args.AddRange(new[] { "-qdiff", "4" });

					if (!videoSettings.QuantizerScaleCompression.HasValue)
						args.AddRange(new[] { "-qcomp", "0.6" });

					if (!videoSettings.BFrameCount.HasValue)
						args.AddRange(new[] { "-bf", "0" });

					if (!videoSettings.Coder.HasValue)
						args.AddRange(new[] { "-coder", "0" });

					if (!videoSettings.Level.HasValue)
						args.AddRange(new[] { "-level", "30" });

					args.AddRange(new[] { "-threads", "0" });
				}
			}

			return args.ToArray();
		}

		/// <summary>
		/// Returns null for encodings that are not in the table.
		/// </summary>
		private static string AudioEncodingToArg(AudioEncoding encoding)
		{
			string result;
			var dic = new Dictionary<AudioEncoding, string>();
			dic[AudioEncoding.Amr] = "libopencore_amrnb";
			dic[AudioEncoding.AAC] = "libfaac";
			dic[AudioEncoding.MpegAudio] = "libmp3lame";
			dic[AudioEncoding.WindowsMediaAudio1] = "wmav1";
			dic[AudioEncoding.WindowsMediaAudio2] = "wmav2";
			dic[AudioEncoding.Vorbis] = "libvorbis";

			dic.TryGetValue(encoding, out result);

			return result;
		}

		/// <summary>
		/// Only Mono and Stereo are mapped; any other value gives null.
		/// </summary>
		private static string ChannelsToArg(Channels channels)
		{
			string result;
			var dic = new Dictionary<Channels, string>();
			dic[Channels.Mono] = "1";
			dic[Channels.Stereo] = "2";
			dic.TryGetValue(channels, out result);
			return result;
		}
		
		readonly ITranscoder mRemoteTranscoder;
		/// <summary>
		/// Shared by every instance, since one server process serves the whole application.
		/// </summary>
		static Process mServerProcess = null;
	}

	class Progress : MarshalByRefObject, IProgress
	{
		/// <summary>
		/// A zero pointer means no callback was registered, and the answer is true, meaning
		/// continue. Otherwise the pointer must be a live handle from Transcode in this process,
		/// and the delegate's return value is passed back unchanged.
		/// </summary>
		public bool Update(float percentComplete, IntPtr progressCB)
		{
			var wantsToContinue = true;

			if (progressCB != IntPtr.Zero)
			{
				var handle = GCHandle.FromIntPtr(progressCB);
				var progress = (TranscodeProgress)handle.Target;
				wantsToContinue = progress(percentComplete);
			}

			return wantsToContinue;
		}
	}

	class DTAppInfo : MarshalByRefObject, IDTAppInfo
	{
		/// <summary>
		/// Being a MarshalByRefObject, the object stays in this process, so a remote caller gets
		/// this process's id.
		/// </summary>
		public int GetProcessID()
		{
			return Process.GetCurrentProcess().Id;
		}
	}
}
