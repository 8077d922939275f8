using System;
using System.Collections.Generic;
using System.IO;
using Solbenex.Components.Common;
using Solbenex.PersistentMediaLibrary;
using Xunit;

// The library serialises writers through one static lock and the iTunes XML path is static, so the
// tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PersistentMediaLibrary.Tests
{
	/// <summary>
	/// A new library (a copy of the shipped template) in a temp folder, with a folder for media
	/// files beside it.
	/// </summary>
	internal sealed class TestLibrary : IDisposable
	{
		public TestLibrary()
		{
			Root = Path.Combine(Path.GetTempPath(), "pml-" + Guid.NewGuid().ToString("N"));
			MediaFolder = Path.Combine(Root, "Media");
			Directory.CreateDirectory(MediaFolder);
			DbFolder = Path.Combine(Root, "Db");
			SessionFactory = new PLSessionFactory(DbFolder, null);
		}

		public string Root { get; private set; }
		public string MediaFolder { get; private set; }
		public string DbFolder { get; private set; }
		public PLSessionFactory SessionFactory { get; set; }

		/// <summary>
		/// Writes a short MP3 (ten silent MPEG-1 layer III frames, 128 kbit/s, 44.1 kHz) with
		/// ID3v2 tags.
		/// </summary>
		public string WriteMp3(string name, string title, string artist, string album)
		{
			string path = Path.Combine(MediaFolder, name);
			var frame = new byte[417];
			frame[0] = 0xFF;
			frame[1] = 0xFB;
			frame[2] = 0x90;
			using (var stream = File.Create(path))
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
		/// Stores audio records for the given files (which need not exist) and returns them.
		/// </summary>
		public List<MediaData> SaveMedia(params string[] names)
		{
			var media = new List<MediaData>();
			foreach (string name in names)
			{
				media.Add(new MediaData
				{
					Uri = PLImporterUtil.MakeMediaDataUri(Path.Combine(MediaFolder, name)).ToString(),
					Type = MediaType.Audio,
					AddedDate = DateTime.Now,
					ApplicationId = "File." + name,
				});
			}
			new MediaDataAccess(SessionFactory).Save(media);
			return media;
		}

		public void Dispose()
		{
			SessionFactory.Dispose();
			try
			{
				Directory.Delete(Root, true);
			}
			catch (IOException)
			{
			}
		}
	}
}
