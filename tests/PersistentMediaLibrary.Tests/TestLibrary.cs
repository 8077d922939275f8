using System;
using System.Collections.Generic;
using System.IO;
using Solbenex.Components.Common;
using Solbenex.PersistentMediaLibrary;
using LanviRo.Tests;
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

		public string WriteMp3(string name, string title, string artist, string album)
		{
			return TestHelpers.WriteMp3(MediaFolder, name, title, artist, album);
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
