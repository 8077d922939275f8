using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using LanviRo.Tests;
using Solbenex.Components.Common;
using Xunit;

namespace Solbenex.Components.Transcode.Tests
{
	/// <summary>
	/// Starts the transcoding server once for the tests, logging the engine's arguments to a file.
	/// </summary>
	public sealed class TranscoderServer : IDisposable
	{
		public readonly string Folder = Path.Combine(Path.GetTempPath(), "transcode-" + Guid.NewGuid().ToString("N"));
		public readonly string LogPath;

		public TranscoderServer()
		{
			Directory.CreateDirectory(Folder);
			LogPath = Path.Combine(Folder, "engine.log");
			Transcoder.Initialize();

			// Mono's WaitForInputIdle does not wait for the server, so wait here until it answers.
			for (var attempt = 0; ; attempt++)
			{
				try
				{
					new Transcoder().SetLogFile(LogPath);
					break;
				}
				catch (Exception) when (attempt < 100)
				{
					Thread.Sleep(100);
				}
			}
		}

		public void Dispose()
		{
			Transcoder.Terminate();
			Directory.Delete(Folder, true);
		}
	}

	public class TranscoderTests : IClassFixture<TranscoderServer>
	{
		readonly TranscoderServer server;

		public TranscoderTests(TranscoderServer server)
		{
			this.server = server;
		}

		string WriteSource(string name, int size)
		{
			var path = Path.Combine(server.Folder, name);
			File.WriteAllBytes(path, Enumerable.Range(0, size).Select(i => (byte)i).ToArray());
			return path;
		}

		/// <summary>A mono 16-bit PCM WAV of a 440 Hz tone.</summary>
		string WriteWav(string name, int seconds)
		{
			const int rate = 22050;
			return Wav.Write(Path.Combine(server.Folder, name), rate, seconds, i => (short)(8000 * Math.Sin(2 * Math.PI * 440 * i / rate)));
		}

		static Profile Mp3Profile()
		{
			var profile = new Profile();
			profile.AudioSettings.Encoding = AudioEncoding.MpegAudio;
			profile.AudioSettings.Bitrate = 128000;
			profile.AudioSettings.SamplingRate = 44100;
			profile.AudioSettings.Channels = Channels.Stereo;
			return profile;
		}

		/// <summary>The arguments the engine got for the transcode into this sink.</summary>
		string EngineArgs(string sinkPath)
		{
			return File.ReadAllLines(server.LogPath).Last(line => line.Contains(" transcode ") && line.EndsWith(sinkPath));
		}

		[Fact]
		public void WavStreamIsTranscodedToMp3OnTheServerWithProgressToItsEnd()
		{
			var source = WriteWav("song.wav", 3);
			var sink = Path.Combine(server.Folder, "song-out.mp3");
			var transcoder = new Transcoder();
			var progress = new List<float>();

			using (var stream = File.OpenRead(source))
			{
				var metadata = transcoder.GetMetadata(stream, "song.wav");
				Assert.Equal(MediaType.Audio, metadata.Type);
				Assert.Equal(AudioEncoding.Pcm, metadata.AudioMetadata.Encoding);
				Assert.Equal(3.0, metadata.Duration.Seconds, 1);

				transcoder.Transcode(metadata, stream, sink, Mp3Profile(), p => { progress.Add(p); return true; });
			}

			Assert.Equal(progress.OrderBy(p => p), progress);
			Assert.Equal(1.0f, progress.Last());
			var output = TagLib.File.Create(sink);
			Assert.Equal(TagLib.MediaTypes.Audio, output.Properties.MediaTypes);
			Assert.IsType<TagLib.Mpeg.AudioHeader>(output.Properties.Codecs.Single());
			Assert.InRange(output.Properties.Duration.TotalSeconds, 2.8, 3.3);
		}

		[Fact]
		public void ProgressAnsweringFalseStopsTheTranscode()
		{
			var source = WriteWav("stop.wav", 3);
			var transcoder = new Transcoder();
			var metadata = transcoder.GetMetadata(source);

			var ex = Assert.Throws<InvalidOperationException>(() =>
				transcoder.Transcode(metadata, source, Path.Combine(server.Folder, "stop-out.mp3"), Mp3Profile(), p => false));
			Assert.Contains("engine code 255", ex.Message);
		}

		[Fact]
		public void AudioProfileGivesQualityOverBitrateAndTheDurationLimit()
		{
			var source = WriteWav("limit.wav", 1);
			var sink = Path.Combine(server.Folder, "limit-out.mp3");
			var profile = Mp3Profile();
			profile.AudioSettings.Quality = 4;
			profile.MaxDuration = new Time(30.0);
			var metadata = new Metadata { Type = MediaType.Audio, HasAudio = true };

			new Transcoder().Transcode(metadata, source, sink, profile, null);

			Assert.EndsWith(" transcode -i " + source + " -t 30 -acodec libmp3lame -aq 4 -ar 44100 -ac 2 " + sink, EngineArgs(sink));
		}

		[Fact]
		public void WideVideoIsLetterboxedOnEvenLinesIntoTheProfileFrame()
		{
			var source = WriteSource("wide.mp4", 1000);
			var sink = Path.Combine(server.Folder, "wide-out.mp4");
			var profile = new Profile { FileFormat = FileFormat.MpegFileFormat };
			profile.VideoSettings.Encoding = VideoEncoding.Mpeg4Video;
			profile.VideoSettings.FrameWidth = 320;
			profile.VideoSettings.FrameHeight = 250;
			var metadata = new Metadata { Type = MediaType.Video };
			metadata.VideoMetadata.Width = 1280;
			metadata.VideoMetadata.Height = 720;

			// The 1000 bytes are no video: ffmpeg refuses them after the engine has logged the arguments.
			Assert.Throws<InvalidOperationException>(() => new Transcoder().Transcode(metadata, source, sink, profile, null));

			Assert.Contains(" -f mp4 -vcodec mpeg4 -s 320x180 -padtop 34 -padbottom 36 -padleft 0 -padright 0 -aspect 1.28 " + sink, EngineArgs(sink));
		}
	}
}
