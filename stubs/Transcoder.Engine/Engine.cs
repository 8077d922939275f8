// Stands in for the native transcoding engine that the transcoding server loads, handing the work on to
// Debian's ffmpeg 5 (the ffmpeg package, with ffprobe). A probe runs ffprobe on the file and gives what it
// finds in the engine's codes; a transcode runs ffmpeg with the arguments it is given, translating only the
// forms ffmpeg 5 no longer accepts, reports ffmpeg's progress (its output time over the input's duration),
// kills ffmpeg when the callback asks to stop and returns ffmpeg's exit code. A source stream is copied to
// a temporary file first (for a transcode it is the first input). The engine's log lines go to the log file.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace TranscodeEngine
{
	public delegate bool ProgressCallback(float fraction);

	public static class Engine
	{
		/// <summary>Returned when the progress callback asked the engine to stop.</summary>
		public const int Stopped = 255;

		static readonly object sLogLock = new object();
		static string sLogFilePath;

		// ffprobe's container and codec names -> engine codes
		static readonly Dictionary<string, int> sFormats = new Dictionary<string, int>
		{
			{ "avi", 0 }, { "asf", 2 }, { "ogg", 7 }, { "mpeg", 4 }, { "mpegts", 4 }, { "mpegvideo", 4 },
			{ "matroska", 5 }, { "mp3", 6 },
		};

		static readonly Dictionary<string, int> sVideoCodecs = new Dictionary<string, int>
		{
			{ "mpeg1video", 0 }, { "mpeg2video", 1 }, { "mpeg4", 2 }, { "mjpeg", 5 }, { "rv30", 6 }, { "rv40", 7 },
			{ "msmpeg4v3", 8 }, { "h264", 9 }, { "h263", 10 }, { "wmv1", 11 }, { "wmv2", 11 }, { "wmv3", 11 },
			{ "vc1", 11 }, { "png", 13 },
		};

		static readonly Dictionary<string, int> sAudioCodecs = new Dictionary<string, int>
		{
			{ "dts", 0 }, { "ac3", 1 }, { "eac3", 1 }, { "mp2", 2 }, { "mp3", 3 }, { "vorbis", 4 }, { "flac", 6 },
			{ "aac", 7 }, { "wmav1", 9 }, { "wmav2", 9 }, { "wmapro", 9 }, { "amr_nb", 10 }, { "amr_wb", 10 },
		};

		public static void SetLogFile(string filePath)
		{
			sLogFilePath = filePath;
		}

		public static MediaInfo Probe(string inputFilePath, string extension)
		{
			if (!File.Exists(inputFilePath))
				throw new FileNotFoundException("The engine can't open the input", inputFilePath);

			string error;
			var info = ProbeFile(inputFilePath, out error);
			if (info == null)
				throw new InvalidDataException("The engine can't read the input: " + error);

			Log("probe " + inputFilePath + ": media type " + info.MediaType + ", " + info.Duration + " s");
			return info;
		}

		/// <summary>Null when ffprobe can't read the file.</summary>
		static MediaInfo ProbeFile(string inputFilePath, out string error)
		{
			var found = new Dictionary<string, string>();
			var code = Run("ffprobe", new[] { "-v", "error", "-of", "flat", "-show_entries",
				"format=format_name,duration,bit_rate:stream=codec_type,codec_name,codec_tag_string,width,height,avg_frame_rate,sample_rate,channels:stream_disposition=attached_pic",
				inputFilePath }, line =>
				{
					var equals = line.IndexOf('=');
					if (equals > 0)
						found[line.Substring(0, equals)] = line.Substring(equals + 1).Trim('"');
					return true;
				}, out error);
			if (code != 0)
				return null;

			var info = new MediaInfo();
			string video = null, audio = null;
			for (var i = 0; found.ContainsKey("streams.stream." + i + ".codec_type"); i++)
			{
				var stream = "streams.stream." + i + ".";
				if (found[stream + "codec_type"] == "video" && video == null && Value(found, stream + "disposition.attached_pic") != "1")
					video = stream;
				else if (found[stream + "codec_type"] == "audio" && audio == null)
					audio = stream;
			}

			info.MediaType = video != null ? (audio != null ? 1 : 0) : (audio != null ? 2 : -1);
			info.Duration = Number(Value(found, "format.duration"));
			info.Bitrate = (long)Number(Value(found, "format.bit_rate"));

			int engineCode;
			var format = (Value(found, "format.format_name") ?? "").Split(',')[0];
			// An Ogg with video is OGM, an ASF without video WMA.
			if (sFormats.TryGetValue(format, out engineCode))
				info.FileFormat = video != null && engineCode == 7 ? 3 : video == null && engineCode == 2 ? 8 : engineCode;

			if (video != null)
			{
				var tag = (Value(found, video + "codec_tag_string") ?? "").ToUpperInvariant();
				info.VideoEncoding = tag == "DIVX" || tag == "DX50" ? 3 : tag == "XVID" ? 4
					: sVideoCodecs.TryGetValue(Value(found, video + "codec_name") ?? "", out engineCode) ? engineCode : 14;
				info.Width = (int)Number(Value(found, video + "width"));
				info.Height = (int)Number(Value(found, video + "height"));
				var rate = (Value(found, video + "avg_frame_rate") ?? "").Split('/');
				if (rate.Length == 2 && Number(rate[1]) > 0)
					info.FramesPerSecond = Number(rate[0]) / Number(rate[1]);
			}

			if (audio != null)
			{
				var codec = Value(found, audio + "codec_name") ?? "";
				info.AudioEncoding = codec.StartsWith("pcm_") ? 5 : codec.StartsWith("adpcm_") ? 8
					: sAudioCodecs.TryGetValue(codec, out engineCode) ? engineCode : 11;
				info.SampleRate = (int)Number(Value(found, audio + "sample_rate"));
				info.Channels = (int)Number(Value(found, audio + "channels"));
			}

			return info;
		}

		public static MediaInfo Probe(Stream inputStream, string extension)
		{
			var path = CopyToTemporaryFile(inputStream, extension);
			try
			{
				return Probe(path, extension);
			}
			finally
			{
				File.Delete(path);
			}
		}

		/// <summary>
		/// Returns ffmpeg's exit code: 0 when the transcode is done, <see cref="Stopped"/> when the callback
		/// stopped it.
		/// </summary>
		public static int Transcode(string[] args, Stream[] inputs, ProgressCallback progress)
		{
			Log("transcode " + string.Join(" ", args));

			string sourcePath = null;
			if (inputs != null && inputs.Length > 0 && inputs[0] != null)
				sourcePath = CopyToTemporaryFile(inputs[0], "");

			try
			{
				string error;
				var ffmpegArgs = new List<string> { "-nostdin", "-y", "-nostats", "-progress", "pipe:1" };
				if (sourcePath != null)
					ffmpegArgs.AddRange(new[] { "-i", sourcePath });
				ffmpegArgs.AddRange(Translate(args));
				Log("ffmpeg " + string.Join(" ", ffmpegArgs));

				// The share done is ffmpeg's output time over the first input's duration, or over -t when shorter.
				var inputIndex = ffmpegArgs.IndexOf("-i");
				var input = inputIndex >= 0 && inputIndex + 1 < ffmpegArgs.Count ? ProbeFile(ffmpegArgs[inputIndex + 1], out error) : null;
				var duration = input != null ? input.Duration : 0;
				var limitIndex = ffmpegArgs.IndexOf("-t");
				if (limitIndex >= 0 && (duration <= 0 || Number(ffmpegArgs[limitIndex + 1]) < duration))
					duration = Number(ffmpegArgs[limitIndex + 1]);

				var stopped = false;
				var result = Run("ffmpeg", ffmpegArgs, line =>
				{
					if (line.StartsWith("out_time_us=") && duration > 0 && progress != null)
					{
						var fraction = (float)Math.Max(0, Math.Min(1, Number(line.Substring(12)) / 1000000 / duration));
						stopped = !progress(fraction);
					}
					return !stopped;
				}, out error);

				if (stopped)
					result = Stopped;
				else if (result == 0 && progress != null)
					progress(1.0f);
				else if (result != 0)
					Log("ffmpeg: " + error);

				Log("transcode ended with code " + result);
				return result;
			}
			finally
			{
				if (sourcePath != null)
					File.Delete(sourcePath);
			}
		}

		/// <summary>
		/// Turns the argument forms of the engine's ffmpeg that ffmpeg 5 no longer accepts into today's: the
		/// padding options into scale and pad filters, -loop_input into -loop 1, -shortest (an output option
		/// now) before the sink, the libx264 settings -directpred and -flags2 into its own options, and the
		/// libfaac encoder into ffmpeg's aac encoder.
		/// </summary>
		static List<string> Translate(string[] args)
		{
			var result = new List<string>();
			var pads = new Dictionary<string, int>();
			int sizeIndex = -1;
			var shortest = false;
			for (var i = 0; i < args.Length; i++)
			{
				var arg = args[i];
				if (arg.StartsWith("-pad") && i + 1 < args.Length)
					pads[arg.Substring(4)] = (int)Number(args[++i]);
				else if (arg == "-loop_input")
					result.AddRange(new[] { "-loop", "1" });
				else if (arg == "-shortest")
					shortest = true;
				else if (arg == "-directpred")
					result.Add("-direct-pred");
				else if (arg == "-flags2" && i + 1 < args.Length)
				{
					foreach (Match flag in Regex.Matches(args[++i], @"([+-]?)(\w+)"))
					{
						var on = flag.Groups[1].Value == "-" ? "0" : "1";
						result.AddRange(flag.Groups[2].Value == "wpred" ? new[] { "-weightb", on }
							: flag.Groups[2].Value == "dct8x8" ? new[] { "-8x8dct", on } : new[] { "-flags2", flag.Value });
					}
				}
				else if (arg == "libfaac" && i > 0 && args[i - 1] == "-acodec")
					result.Add("aac");
				else
				{
					if (arg == "-s")
						sizeIndex = result.Count;
					result.Add(arg);
				}
			}

			if (pads.Count > 0 && sizeIndex >= 0)
			{
				var size = result[sizeIndex + 1].Split('x');
				int width = int.Parse(size[0]), height = int.Parse(size[1]);
				int top = Pad(pads, "top"), bottom = Pad(pads, "bottom"), left = Pad(pads, "left"), right = Pad(pads, "right");
				result[sizeIndex] = "-vf";
				result[sizeIndex + 1] = string.Format("scale={0}:{1},pad={2}:{3}:{4}:{5}", width, height,
					width + left + right, height + top + bottom, left, top);
			}

			if (shortest)
				result.Insert(result.Count - 1, "-shortest");
			return result;
		}

		static int Pad(Dictionary<string, int> pads, string side)
		{
			int value;
			return pads.TryGetValue(side, out value) ? value : 0;
		}

		static string CopyToTemporaryFile(Stream input, string extension)
		{
			var path = Path.Combine(Path.GetTempPath(), "engine-" + Guid.NewGuid().ToString("N") + extension);
			using (var file = File.Create(path))
				input.CopyTo(file);
			return path;
		}

		/// <summary>
		/// Runs the program, handing each line it prints to the reader; the reader's false kills it. Gives the
		/// last lines of its error output and returns its exit code.
		/// </summary>
		static int Run(string program, IEnumerable<string> args, Func<string, bool> reader, out string error)
		{
			var info = new ProcessStartInfo(program, string.Join(" ", args.Select(Quote)))
			{
				UseShellExecute = false,
				CreateNoWindow = true,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
			};

			var errorLines = new Queue<string>();
			using (var process = new Process { StartInfo = info })
			{
				process.ErrorDataReceived += (sender, e) =>
				{
					lock (errorLines)
					{
						if (e.Data != null)
							errorLines.Enqueue(e.Data);
						if (errorLines.Count > 5)
							errorLines.Dequeue();
					}
				};
				process.Start();
				process.BeginErrorReadLine();

				string line;
				while ((line = process.StandardOutput.ReadLine()) != null)
				{
					if (!reader(line))
					{
						try
						{
							process.Kill();
						}
						catch (InvalidOperationException)
						{
							// it ended meanwhile
						}
						break;
					}
				}

				process.WaitForExit();
				lock (errorLines)
					error = string.Join(" | ", errorLines);
				return process.ExitCode;
			}
		}

		static string Quote(string arg)
		{
			return "\"" + arg.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
		}

		static string Value(Dictionary<string, string> found, string key)
		{
			string value;
			return found.TryGetValue(key, out value) ? value : null;
		}

		static double Number(string text)
		{
			double value;
			return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0;
		}

		static void Log(string line)
		{
			var path = sLogFilePath;
			if (string.IsNullOrEmpty(path))
				return;

			lock (sLogLock)
			{
				File.AppendAllText(path, DateTime.Now.ToString("s") + " " + line + Environment.NewLine);
			}
		}
	}
}
