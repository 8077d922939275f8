using System;
using System.IO;
using Xunit;

// The program's data folders, the stick's folder and the adapters folder are process-wide, so
// the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Solbenex.Repository.Tests
{
	/// <summary>
	/// Points the user's application data folders (where the program keeps its databases,
	/// thumbnail caches and artwork) at a temp folder for this test run.
	/// </summary>
	internal static class TestEnvironment
	{
		public static readonly string Root = Path.Combine(Path.GetTempPath(), "repository-" + Guid.NewGuid().ToString("N"));

		static TestEnvironment()
		{
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, "config"));
			Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Root, "data"));
			AppDomain.CurrentDomain.ProcessExit += delegate
			{
				try
				{
					Directory.Delete(Root, true);
				}
				catch (Exception)
				{
					// Files still held by background threads of the tests stay behind.
				}
			};
		}

		/// <summary>
		/// A new empty folder under the run's temp folder.
		/// </summary>
		public static string NewFolder(string name)
		{
			string folder = Path.Combine(Root, name + "-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			return folder;
		}

		/// <summary>
		/// Writes a short MP3 (ten silent MPEG-1 layer III frames, 128 kbit/s, 44.1 kHz) with
		/// ID3v2 tags.
		/// </summary>
		public static string WriteMp3(string path, string title, string artist, string album)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			byte[] frame = new byte[417];
			frame[0] = 0xFF;
			frame[1] = 0xFB;
			frame[2] = 0x90;
			using (FileStream stream = File.Create(path))
			{
				for (int i = 0; i < 10; i++)
					stream.Write(frame, 0, frame.Length);
			}
			using (TagLib.File file = TagLib.File.Create(path))
			{
				file.Tag.Title = title;
				file.Tag.Performers = new[] { artist };
				file.Tag.Album = album;
				file.Save();
			}
			return path;
		}

		/// <summary>
		/// Waits up to 20 seconds for the condition, which background loaders make true.
		/// </summary>
		public static void WaitFor(Func<bool> condition)
		{
			DateTime end = DateTime.Now.AddSeconds(20);
			while (!condition())
			{
				Assert.True(DateTime.Now < end, "timed out");
				System.Threading.Thread.Sleep(50);
			}
		}
	}
}
