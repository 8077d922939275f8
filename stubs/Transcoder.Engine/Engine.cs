// Stands in for the native transcoding engine that the transcoding server loads. It does not decode:
// a probe tells the media from the name's extension, and a transcode copies the first input (the first
// source stream, else the file after the first -i) unchanged to the sink, the last argument,
// reporting progress as the share of the input read. The engine's log lines go to the log file.
using System;
using System.Collections.Generic;
using System.IO;

namespace TranscodeEngine
{
	public delegate bool ProgressCallback(float fraction);

	public static class Engine
	{
		/// <summary>Returned when the progress callback asked the engine to stop.</summary>
		public const int Stopped = 255;

		const int BufferSize = 64 * 1024;

		static readonly object sLogLock = new object();
		static string sLogFilePath;

		// extension -> media type, container, video codec, audio codec (engine codes)
		static readonly Dictionary<string, int[]> sByExtension = new Dictionary<string, int[]>
		{
			{ ".mp3", new[] { 2, 6, -1, 3 } },
			{ ".wma", new[] { 2, 8, -1, 9 } },
			{ ".ogg", new[] { 2, 7, -1, 4 } },
			{ ".m4a", new[] { 2, -1, -1, 7 } },
			{ ".avi", new[] { 1, 0, 4, 3 } },
			{ ".divx", new[] { 1, 0, 3, 3 } },
			{ ".svi", new[] { 1, 1, 2, 3 } },
			{ ".wmv", new[] { 1, 2, 11, 9 } },
			{ ".asf", new[] { 1, 2, 11, 9 } },
			{ ".ogm", new[] { 1, 3, 2, 4 } },
			{ ".mpg", new[] { 1, 4, 1, 2 } },
			{ ".mpeg", new[] { 1, 4, 1, 2 } },
			{ ".mkv", new[] { 1, 5, 9, 7 } },
			{ ".mp4", new[] { 1, -1, 9, 7 } },
			{ ".m4v", new[] { 1, -1, 9, 7 } },
		};

		public static void SetLogFile(string filePath)
		{
			sLogFilePath = filePath;
		}

		public static MediaInfo Probe(string inputFilePath, string extension)
		{
			if (!File.Exists(inputFilePath))
				throw new FileNotFoundException("The engine can't open the input", inputFilePath);

			return Probe(extension);
		}

		public static MediaInfo Probe(Stream inputStream, string extension)
		{
			return Probe(extension);
		}

		static MediaInfo Probe(string extension)
		{
			var info = new MediaInfo();
			int[] codes;
			if (extension != null && sByExtension.TryGetValue(extension.ToLowerInvariant(), out codes))
			{
				info.MediaType = codes[0];
				info.FileFormat = codes[1];
				info.VideoEncoding = codes[2];
				info.AudioEncoding = codes[3];
			}

			Log("probe " + extension + ": media type " + info.MediaType);
			return info;
		}

		/// <summary>
		/// Returns 0 when the copy is done and <see cref="Stopped"/> when the callback stopped it.
		/// </summary>
		public static int Transcode(string[] args, Stream[] inputs, ProgressCallback progress)
		{
			Log("transcode " + string.Join(" ", args));

			var sinkPath = args[args.Length - 1];
			var ownsInput = inputs == null || inputs.Length == 0 || inputs[0] == null;
			var inputIndex = Array.IndexOf(args, "-i");

			Stream input;
			if (!ownsInput)
				input = inputs[0];
			else if (inputIndex >= 0 && inputIndex + 1 < args.Length)
				input = File.OpenRead(args[inputIndex + 1]);
			else
				throw new ArgumentException("The transcode has no input");

			var result = 0;
			try
			{
				long length = input.CanSeek ? input.Length : 0;
				long done = 0;
				var buffer = new byte[BufferSize];

				using (var sink = File.Create(sinkPath))
				{
					int read;
					while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
					{
						sink.Write(buffer, 0, read);
						done += read;
						if (length > 0 && progress != null && !progress((float)done / length))
						{
							result = Stopped;
							break;
						}
					}
				}

				if (result == 0 && progress != null)
					progress(1.0f);
			}
			finally
			{
				if (ownsInput)
					input.Dispose();
			}

			Log("transcode ended with code " + result);
			return result;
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
