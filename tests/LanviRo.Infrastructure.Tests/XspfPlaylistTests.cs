/*
 * Checks that XspfPlaylist reads a playlist embedded in a namespaced purchase response into its
 * title, creator and tracks. It also checks that a response lacking the playlist element throws
 * InvalidXspfPlaylistException.
 */
using System;
using System.IO;
using System.Xml.XPath;
using LanviRo.Infrastructure.Themes;
using Xunit;

namespace LanviRo.Infrastructure.Tests
{
	public class XspfPlaylistTests
	{
		/// <summary>
		/// Parses the string into a navigator at the document root, which is what the XspfPlaylist
		/// constructor takes.
		/// </summary>
		private static XPathNavigator Read(string xml)
		{
			return new XPathDocument(new StringReader(xml)).CreateNavigator();
		}

		// The playlist as a purchase response carries it: in the store's response namespace.
		private const string PurchaseResponse =
			@"<response xmlns='http://internal.amazon.com/digital/video/ucp'>
				<statusCode>SUCCESS</statusCode>
				<playlist>
					<title>Purchase</title>
					<creator>Music Store</creator>
					<trackList>
						<track>
							<location>http://127.0.0.1/get?id=7&amp;URL=http%3A%2F%2F127.0.0.1%2Ffiles%2Fsong1.mp3</location>
							<creator>The Band</creator>
							<album>First Album</album>
							<title>Opening</title>
							<duration>215000</duration>
							<trackNum>1</trackNum>
							<meta rel='http://www.amazon.com/dmusic/ASIN'>B0000TRACK1</meta>
							<meta rel='http://www.amazon.com/dmusic/albumASIN'>B0000ALBUM</meta>
							<meta rel='http://www.amazon.com/dmusic/fileSize'>5242880</meta>
						</track>
						<track>
							<location>http://127.0.0.1/files/song2.mp3</location>
							<title>Closing</title>
							<trackNum>2</trackNum>
						</track>
					</trackList>
				</playlist>
			</response>";

		[Fact]
		public void PurchasedPlaylistIsReadIntoTracks()
		{
			var playlist = new XspfPlaylist(Read(PurchaseResponse));

			Assert.Equal("Purchase", playlist.Title);
			Assert.Equal("Music Store", playlist.Creator);
			Assert.Equal(2, playlist.Tracks.Count);
			XspfTrack first = playlist.Tracks[0];
			Assert.Equal("Opening", first.Title);
			Assert.Equal("The Band", first.Creator);
			Assert.Equal("First Album", first.Album);
			// Duration and track number are unsigned and file size is a long, so the expected
			// literals carry u and L.
			Assert.Equal(215000u, first.Duration);
			Assert.Equal(1u, first.TrackNumber);
			Assert.Equal("B0000TRACK1", first.ASIN);
			Assert.Equal("B0000ALBUM", first.AlbumASIN);
			Assert.Equal(5242880L, first.FileSize);
			// The download address wrapped in the URL parameter replaces the location.
			Assert.Equal(new Uri("http://127.0.0.1/files/song1.mp3"), first.Location);
			// The second track has no URL parameter, so its location is used as written.
			Assert.Equal(new Uri("http://127.0.0.1/files/song2.mp3"), playlist.Tracks[1].Location);
			Assert.Equal(2u, playlist.Tracks[1].TrackNumber);
		}

		[Fact]
		public void ResponseWithoutPlaylistIsRefused()
		{
			// A SUCCESS status is not enough: without a playlist element, construction fails.
			const string failed = "<response xmlns='http://internal.amazon.com/digital/video/ucp'><statusCode>SUCCESS</statusCode></response>";

			Assert.Throws<InvalidXspfPlaylistException>(() => new XspfPlaylist(Read(failed)));
		}
	}
}
