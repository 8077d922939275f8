/*
 * Tests for media identity, track-number text, keyed media and playlist collections, and an M3U
 * playlist stored on a device. The Song helper writes a tagged MP3 into this instance's folder,
 * sets track and track count through TagLib, and wraps the file as FileMedia. The device test
 * mounts a TestStick and finds its drive among the ready mass-storage devices. It then checks that
 * the playlist file names its songs relative to the playlist's own folder and that reopening
 * resolves them back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Solbenex.Components.Common;
using Solbenex.Components.Device;
using LanviRo.Tests;
using Xunit;

namespace Solbenex.Repository.Tests
{
	public class RuleTests
	{
		/// <summary>
		/// This runs once per class instance, and xUnit creates a new instance for each test.
		/// </summary>
		private readonly string folder = TestEnvironment.NewFolder("rules");

		private FileMedia Song(string name, uint track, uint trackCount)
		{
			string path = TestHelpers.WriteMp3(folder, name, "Song", "Band", "Record");
			// The TagLib file is saved and disposed before the path is wrapped, so the new track
			// numbers are already written to disk.
			using (TagLib.File file = TagLib.File.Create(path))
			{
				file.Tag.Track = track;
				file.Tag.TrackCount = trackCount;
				file.Save();
			}
			return new FileMedia(path);
		}

		[Fact]
		public void CompositeIdsAreEqualByIdButIdenticalOnlyWithTypeAndSize()
		{
			FileMedia song = Song("a.mp3", 1, 0);
			CompositeMediaId file = new CompositeMediaId(song);
			// Both ids are built from the same media Id, but one comes from a FileMedia and the
			// other from a TempFileMedia.
			CompositeMediaId temp = new CompositeMediaId(new TempFileMedia(song.Id));

			Assert.True(file.Equals(temp));
			Assert.Equal(file.GetHashCode(), temp.GetHashCode());
			// Equals and GetHashCode agree, but == is false, so per the test name the == operator
			// also compares type and size.
			Assert.False(file == temp);
			// "a$b" yields the part after the "$", while a string with two separators yields null.
			Assert.Equal("b", CompositeMediaId.MediaIdFromCompositeId("a$b"));
			Assert.Null(CompositeMediaId.MediaIdFromCompositeId("a$b$c"));
		}

		[Fact]
		public void TrackNumberIsShownWithItsTotalOnlyWhenBothAreKnown()
		{
			// A track number with a known total gives "3 of 12", a total of 0 gives just "3", and
			// a track of 0 gives "" even when the total is 12.
			Assert.Equal("3 of 12", MediaUtil.TrackNumberString(Song("a.mp3", 3, 12)));
			Assert.Equal("3", MediaUtil.TrackNumberString(Song("b.mp3", 3, 0)));
			Assert.Equal("", MediaUtil.TrackNumberString(Song("c.mp3", 0, 12)));
		}

		[Fact]
		public void KeyedCollectionFindsItemsByKeyAndSkipsDuplicates()
		{
			FileMedia first = Song("a.mp3", 1, 0);
			// The third entry shares the first's Id, so it is skipped and Count stays 2.
			MediaCollection media = new MediaCollection(new IMedia[] { first, Song("b.mp3", 2, 0), new FileMedia(first.Id) });
			Assert.Equal(2, media.Count);

			FileMedia replacement = new FileMedia(first.Id);
			media.Replace(replacement);
			Assert.Same(replacement, media[first.Id]);
			// Remove is given yet another object with the same key and returns the stored
			// replacement.
			Assert.Same(replacement, media.Remove(new FileMedia(first.Id)));
			Assert.False(media.ContainsKey(first.Id));

			PlaylistCollection playlists = new PlaylistCollection();
			playlists.Replace(new BasicPlaylist("p", "Mix", MediaCollectionType.Playlist, new List<IMedia>()));
			Assert.True(playlists.ContainsKey("p"));
		}

		[Fact]
		public void M3uPlaylistOnTheDeviceRefersToItsSongsRelatively()
		{
			using (TestStick stick = new TestStick())
			{
				TestHelpers.WriteMp3(Path.Combine(stick.Folder, "music"), "a.mp3", "A", "Band", "Record");
				// The drive is compared after trimming a trailing '/', so a drive string ending in
				// a slash still matches the stick folder.
				IFolder root = MSCDevice.GetReadyDevices().Single(device => device.Drive.TrimEnd('/') == stick.Folder).GetStorages().Single().RootFolder;
				DeviceMedia song = new DeviceMedia(root.GetFolder("music").GetFile("a.mp3"), null);

				M3uDeviceFilePlaylist playlist = new M3uDeviceFilePlaylist(root, "mix", "/playlists/mix.m3u", null, "/", true);
				playlist.Media = new List<IMedia> { song };

				// No save call comes between setting Media and reading the file. The playlist
				// lives in /playlists, so the song in /music is written as "../music/a.mp3".
				Assert.Equal("#EXTM3U\n../music/a.mp3\n", File.ReadAllText(Path.Combine(stick.Folder, "playlists", "mix.m3u")).Replace("\r\n", "\n"));
				// The name passed here is empty, and after Open it is expected to be "mix", which
				// matches the file name.
				M3uDeviceFilePlaylist read = new M3uDeviceFilePlaylist(root, "", "/playlists/mix.m3u", null, "/", true);
				read.Open();
				Assert.Equal("mix", read.Name);
				// The relative entry must resolve back to the absolute device path "/music/a.mp3".
				Assert.Equal(new[] { "/music/a.mp3" }, read.Media.Cast<DeviceMedia>().Select(media => media.DeviceFile.FullPath).ToArray());
			}
		}
	}
}
