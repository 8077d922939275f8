/*
 * Checks smaller rules the library relies on. They cover set membership in BloomFilter, how
 * MediaArtistComparer handles null, and id matching in PLHelper. They also cover paging that
 * leaves out flagged media, how a reimport treats a playlist edited locally, and the refusal of a
 * database with a newer schema than the code. The last three use TestLibrary and real SQLite data.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Solbenex.Components.iTunes;
using Solbenex.PersistentMediaLibrary;
using NHibernate;
using Xunit;

namespace PersistentMediaLibrary.Tests
{
	/// <summary>
	/// The rules the library's jobs rest on.
	/// </summary>
	public class LibraryRuleTests
	{
		[Fact]
		public void BloomFilterFindsWhatWasAddedAndRejectsOthers()
		{
			// Each string is turned into its UTF-8 bytes for hashing. A Bloom filter can give
			// false positives, so the False result holds for these particular strings only.
			var filter = new BloomFilter<string>(300, s => Encoding.UTF8.GetBytes(s));
			filter.Add("file:///music/one.mp3");
			filter.Add("file:///music/two.mp3");

			Assert.True(filter.Contains("file:///music/one.mp3"));
			Assert.True(filter.Contains("file:///music/two.mp3"));
			Assert.False(filter.Contains("file:///music/three.mp3"));
		}

		[Fact]
		public void ArtistComparerSortsMissingArtistsFirstAndRefusesOneNull()
		{
			var noMetadata = new MediaData();
			var b = new MediaData { Metadata = new PLMetadata { Artist = "Beta" } };
			var a = new MediaData { Metadata = new PLMetadata { Artist = "Alpha" } };
			var list = new List<MediaData> { b, a, noMetadata };
			var comparer = new MediaArtistComparer();

			// In ascending order, an item with no Metadata comes before every named artist.
			list.Sort(comparer);

			Assert.Equal(new[] { noMetadata, a, b }, list);
			// Two nulls compare as equal, but a single null throws rather than being ordered.
			Assert.Equal(0, comparer.Compare(null, null));
			Assert.Throws<ArgumentNullException>(() => comparer.Compare(a, null));
		}

		[Fact]
		public void MatchingIdIsFoundByIdNotByInstance()
		{
			var stored = new List<MediaData> { new MediaData { Id = 4 }, new MediaData { Id = 9 } };

			// The match is found at index 1 although the argument is a new instance, because only
			// Id is compared.
			Assert.Equal(1, PLHelper.FindMatchingId(new MediaData { Id = 9 }, stored));
			// No stored item has Id 5, so the result is -1.
			Assert.Equal(-1, PLHelper.FindMatchingId(new MediaData { Id = 5 }, stored));
		}

		[Fact]
		public void PageAndTotalLeaveOutDeletedMedia()
		{
			using (var library = new TestLibrary())
			{
				List<MediaData> media = library.SaveMedia("a.mp3", "b.mp3", "c.mp3");
				var access = new MediaDataAccess(library.SessionFactory);
				// Only a is flagged as deleted, so two rows remain visible.
				access.Delete(media[0], DeleteOption.MarkAsDeletedOnly);

				long total;
				// The total comes back through the out parameter and, like the page, leaves out
				// the flagged row.
				IList<MediaData> page = access.GetPagedData<MediaData>(0, 10, out total);

				Assert.Equal(new[] { media[1].Id, media[2].Id }, page.Select(m => m.Id).OrderBy(id => id));
				Assert.Equal(2, total);
			}
		}

		[Fact]
		public void LocallyChangedPlaylistIsOverwrittenOnlyWhenTheHandlerAgrees()
		{
			using (var library = new TestLibrary())
			{
				XmlLibrary.XmlLibraryFilePath = LibraryJobTests.WriteITunesLibrary(library);
				var importer = new iTunesImporter(library.SessionFactory, null, null, null, null, null);
				importer.ReimportPlaylists(null, null);
				var playlists = new PlaylistDataAccess(library.SessionFactory);
				PlaylistData playlist = playlists.GetByImportId("ITunes.B0000000000000B1");
				// Dropping the first item and dating the change an hour ahead makes the stored
				// playlist look edited after the import.
				playlist.MediaDataList.RemoveAt(0);
				playlist.ModifiedDate = DateTime.Now.AddHours(1);
				playlists.SaveOrUpdate(playlist);
				var asked = new List<string>();

				// The handler is asked once, about Road Trip, and returns false, so the local
				// single-item list stays.
				importer.ReimportPlaylists(null, p => { asked.Add(p.Name); return false; });
				Assert.Single(playlists.GetById(playlist.Id).MediaDataList);

				// This time the handler agrees, so the reimport restores both tracks.
				importer.ReimportPlaylists(null, p => true);
				Assert.Equal(2, playlists.GetById(playlist.Id).MediaDataList.Count);
				// The second handler records nothing, so asked holds only the first call's one
				// question.
				Assert.Equal(new[] { "Road Trip" }, asked);
			}
		}

		[Fact]
		public void DatabaseNewerThanTheCodeIsRefused()
		{
			using (var library = new TestLibrary())
			{
				using (ISession session = library.SessionFactory.OpenSessionWithoutCheckingSchema())
				using (IDbCommand command = session.Connection.CreateCommand())
				{
					// Every DatabaseInfo row is set to a higher version, so the check throws
					// DTDBVersionMismatch rather than migrating.
					command.CommandText = "UPDATE DatabaseInfo SET Value = '18'";
					command.ExecuteNonQuery();
				}

				Assert.Throws<DTDBVersionMismatch>(() => library.SessionFactory.IsSchemaUpdateRequired());
			}
		}
	}
}
