/*
 * Tests for thumbnails. Thumbnailer scales pictures and gives media without artwork a default
 * image. ThumbnailCache persists entries under a name across instances, and InMemoryThumbnailCache
 * evicts by recent use. ArtworkFileStore stores and deletes album artwork files. WritePicture
 * saves a blank PNG of a given size into this instance's folder as input.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Solbenex.Components.Common;
using Solbenex.PersistentMediaLibrary;
using LanviRo.Tests;
using Xunit;

namespace Solbenex.Repository.Tests
{
	public class ThumbnailTests
	{
		private readonly string folder = TestEnvironment.NewFolder("pictures");

		private string WritePicture(string name, int width, int height)
		{
			string path = Path.Combine(folder, name);
			// The bitmap is disposed after saving, leaving only the PNG file on disk.
			using (Bitmap bitmap = new Bitmap(width, height))
			{
				bitmap.Save(path, ImageFormat.Png);
			}
			return path;
		}

		[Fact]
		public void PictureThumbnailIsMadeAndKeptInTheCacheAcrossRuns()
		{
			Thumbnail thumbnail = Thumbnailer.Instance.GenerateThumbnail(new FileMedia(WritePicture("wide.png", 640, 320)));
			// A 640×320 picture becomes 160×80, which keeps the 2:1 ratio at a quarter of the
			// size.
			Assert.Equal(new Size(160, 80), thumbnail.Size);

			// A random cache name keeps runs from sharing or colliding with earlier caches.
			string name = "Test" + Guid.NewGuid().ToString("N");
			using (ThumbnailCache cache = new ThumbnailCache(name, false))
			{
				cache.Add("wide", thumbnail);
			}
			// The first cache is disposed before a second one opens under the same name, so the
			// checks below see what was persisted.
			using (ThumbnailCache cache = new ThumbnailCache(name, false))
			{
				Assert.True(cache.Contains("wide"));
				Assert.Equal(new Size(160, 80), cache.Get("wide").Size);
				cache.Invalidate("wide");
				Assert.False(cache.Contains("wide"));
			}
		}

		[Fact]
		public void SongWithoutArtworkShowsTheDefaultPicture()
		{
			FileMedia song = new FileMedia(TestHelpers.WriteMp3(folder, "song.mp3", "Song", "Band", "Record"));

			// The song was written without artwork, so a default thumbnail is expected.
			Thumbnail thumbnail = Thumbnailer.Instance.GetThumbnail(song, null);

			Assert.True(thumbnail.IsDefault);
			Assert.True(thumbnail.SameImage(Thumbnailer.Instance.GetDefaultForMedia(MediaType.Music)));
		}

		[Fact]
		public void InMemoryCacheDropsTheLeastRecentlyUsedThumbnail()
		{
			// Capacity is 2. Getting "a" after adding "a" and "b" makes "b" the least recently
			// used, so adding "c" evicts "b".
			InMemoryThumbnailCache cache = new InMemoryThumbnailCache(2);
			using (Thumbnail thumbnail = new Thumbnail(new Bitmap(4, 4)))
			{
				cache.Add("a", thumbnail);
				cache.Add("b", thumbnail);
				cache.Get("a");
				cache.Add("c", thumbnail);
			}

			Assert.True(cache.Contains("a"));
			Assert.False(cache.Contains("b"));
			Assert.Null(cache.TryGet("b"));
			Assert.Equal(new Size(4, 4), cache.Get("c").Size);
		}

		[Fact]
		public void AlbumArtworkIsStoredInTheArtworkFolderAndRemoved()
		{
			FileResource resource = new FileResource(WritePicture("cover.png", 8, 8), false);

			FileInfo stored = ArtworkFileStore.Instance.AddArtwork(resource);

			// The album refers to the stored artwork by file name only, and GetFullFilePath must
			// rebuild the stored file's full path from it.
			AlbumData album = new AlbumData { ArtworkUrl = stored.Name };
			Assert.Equal(stored.FullName, ArtworkFileStore.Instance.GetFullFilePath(album));
			Assert.True(File.Exists(stored.FullName));
			ArtworkFileStore.Instance.RemoveArtwork(album);
			Assert.False(File.Exists(stored.FullName));
		}
	}
}
