/*
 * Round-trip tests for three playlist formats. Each test writes items to a MemoryStream, reads the
 * bytes back through a new stream, and compares paths, entry names and durations. M3U and PLA use
 * static Write/Read over item lists. ASX is an instance whose Title, Uppercase flag and Items are
 * set before Write, with the reader's Uppercase set before Read. Text checks replace CRLF with LF
 * so they pass whichever line ending the writer emits.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace Solbenex.Repository.Tests
{
	public class PlaylistFileTests
	{
		[Fact]
		public void M3uEntriesAreWrittenAndReadBack()
		{
			MemoryStream file = new MemoryStream();
			M3u.Write(new List<M3u.Item> { new M3u.Item(@"Music\a.mp3", "A song", 215), new M3u.Item("b.mp3", "", 0) }, file);

			// The first item's duration 215 and name "A song" become "#EXTINF:215,A song" on the
			// line above its path.
			Assert.Equal("#EXTM3U\n#EXTINF:215,A song\nMusic\\a.mp3\nb.mp3\n", Encoding.UTF8.GetString(file.ToArray()).Replace("\r\n", "\n"));
			// Reading from a new stream over the written bytes starts at position 0, whatever
			// position Write left the first stream at.
			List<M3u.Item> read = M3u.Read(new MemoryStream(file.ToArray()));
			Assert.Equal(new[] { @"Music\a.mp3", "b.mp3" }, read.Select(item => item.FilePath).ToArray());
			Assert.Equal(new[] { "A song", "" }, read.Select(item => item.EntryName).ToArray());
			Assert.Equal(new[] { 215, 0 }, read.Select(item => item.Duration).ToArray());
		}

		[Fact]
		public void FileWithoutM3uHeaderIsRejected()
		{
			// Text with no "#EXTM3U" header line must fail, and any exception type satisfies the
			// check.
			Assert.ThrowsAny<Exception>(() => M3u.Read(new MemoryStream(Encoding.UTF8.GetBytes("a.mp3\n"))));
		}

		[Fact]
		public void AsxEntriesAreWrittenInTheDevicesCaseAndReadBack()
		{
			// The title holds "&" so the expected output shows it escaped as "&amp;", and
			// Uppercase gives upper-case tag names.
			Asx asx = new Asx { Title = "Rock & Roll", Uppercase = true };
			asx.Items.Add(new Asx.Item(@"\Music\a&b.mp3", "A & B"));
			asx.Items.Add(new Asx.Item(@"\Music\c.mp3", ""));
			MemoryStream file = new MemoryStream();
			asx.Write(file);

			string text = Encoding.UTF8.GetString(file.ToArray());
			Assert.StartsWith("<ASX VERSION=\"3.0\"><TITLE>Rock &amp; Roll</TITLE>", text);
			Asx read = new Asx { Uppercase = true };
			read.Read(new MemoryStream(file.ToArray()));
			Assert.Equal("Rock & Roll", read.Title);
			Assert.Equal(new[] { @"\Music\a&b.mp3", @"\Music\c.mp3" }, read.Items.Select(item => item.FilePath).ToArray());
			Assert.Equal(new[] { "A & B", "" }, read.Items.Select(item => item.EntryName).ToArray());
		}

		[Fact]
		public void AsxInMediaPlayerCaseOnOneLineKeepsEveryEntry()
		{
			// The tags are mixed-case and sit on one line with no whitespace between entries, yet
			// both Ref hrefs must come back with their relative paths unchanged.
			string text = "<Asx version=\"3.0\"><Title>Mix</Title><Entry><Ref href=\"..\\Music\\a.mp3\"/></Entry><Entry><Ref href=\"..\\Music\\b.mp3\"/></Entry></Asx>";

			Asx read = new Asx();
			read.Read(new MemoryStream(Encoding.UTF8.GetBytes(text)));
			Assert.Equal("Mix", read.Title);
			Assert.Equal(new[] { @"..\Music\a.mp3", @"..\Music\b.mp3" }, read.Items.Select(item => item.FilePath).ToArray());
		}

		[Fact]
		public void PlaEntriesAreWrittenAndReadBack()
		{
			MemoryStream file = new MemoryStream();
			// PLA items carry only a file path, so paths are all that is compared.
			Pla.Write(new List<Pla.Item> { new Pla.Item(@"Music\a.mp3"), new Pla.Item(@"Music\b.mp3") }, file);

			List<Pla.Item> read = Pla.Read(new MemoryStream(file.ToArray()));
			Assert.Equal(new[] { @"Music\a.mp3", @"Music\b.mp3" }, read.Select(item => item.FilePath).ToArray());
		}
	}
}
