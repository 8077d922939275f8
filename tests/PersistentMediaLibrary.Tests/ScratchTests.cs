using System;
using System.Collections.Generic;
using System.Linq;
using Solbenex.Components.Common;
using Solbenex.PersistentMediaLibrary;
using Xunit;
using Xunit.Abstractions;

namespace PersistentMediaLibrary.Tests
{
	public class ScratchTests
	{
		private readonly ITestOutputHelper output;
		public ScratchTests(ITestOutputHelper output) { this.output = output; }

		void Try(string name, Action a) { try { a(); output.WriteLine("OK   " + name); } catch (Exception e) { output.WriteLine("FAIL " + name + ": " + e.GetType().Name + " " + e.Message + (e.InnerException != null ? " / " + e.InnerException.Message : "")); } }

		[Fact]
		public void Scratch()
		{
			using (var library = new TestLibrary())
			{
				var sf = library.SessionFactory;
				List<MediaData> media = library.SaveMedia("a.mp3", "b.mp3");
				var nodes = new NodeDataAccess(sf);
				Try("node save", () => nodes.SaveOrUpdate(new NodeData { Name = "n1" }));
				Try("node any", () => Assert.True(nodes.Any()));
				Try("node notdeleted", () => Assert.Single(nodes.GetAllNotDeleted<NodeData>()));
				Try("node deleted", () => nodes.Delete(nodes.GetByName<NodeData>("n1"), DeleteOption.Deleted));
				Try("node getdeleted", () => Assert.Single(nodes.GetDeleted<NodeData>()));
				Try("node distinct", () => output.WriteLine(string.Join(",", nodes.GetDistinct("Name").Cast<object>())));
				var upnp = new UPnPContainerUpdateDataAccess(sf);
				Try("upnp save", () => upnp.SaveOrUpdate(new UPnPContainerUpdateData { Id = "c1", UpdateId = 3 }));
				Try("upnp save2", () => upnp.SaveOrUpdate(new UPnPContainerUpdateData { Id = "c1", UpdateId = 4 }));
				Try("upnp get", () => Assert.Equal(4, upnp.GetById<UPnPContainerUpdateData>("c1").UpdateId));
				Try("upnp delete", () => upnp.Delete(upnp.GetById<UPnPContainerUpdateData>("c1"), DeleteOption.DestroyRecord));
				Try("upnp gone", () => Assert.Null(upnp.GetById<UPnPContainerUpdateData>("c1")));
				var thumbs = new MediaThumbnailAccess(sf);
				Try("thumb add", () => thumbs.Add(media[0], new MediaThumbnail { Thumbnail = new byte[] { 1, 2, 3 } }));
				Try("thumb get", () => Assert.Equal(3, thumbs.GetById(media[0].Id).Length));
				Try("thumb replace", () => thumbs.Add(media[0], new MediaThumbnail { Thumbnail = new byte[] { 1, 2 } }));
				Try("thumb get2", () => Assert.Equal(2, thumbs.GetById(media[0].Id).Length));
				var mda = new MediaDataAccess(sf);
				Try("nothumbs", () => output.WriteLine("nothumb/meta " + mda.GetAllNotDeletedWithNoThumbnailsOrMetadata<MediaData>().Count));
				Try("nometa", () => output.WriteLine("nometa " + mda.GetAllNotDeletedWithoutMetadata<MediaData>().Count));
				Try("distinct", () => output.WriteLine(string.Join(",", mda.GetDistinct("Uri").Cast<object>())));
				Try("analytics", () => { bool a, b, c; mda.GetBasicAnalytics(out a, out b, out c); output.WriteLine(a + " " + b + " " + c); });
				Try("bytype", () => Assert.Equal(2, mda.GetByType<MediaData>(MediaType.Audio).Count));
				Try("byuri", () => Assert.NotNull(mda.GetByUri<MediaData>(new Uri(media[1].Uri))));
				Try("bulk", () => Assert.Equal(2, mda.GetBulkMediaByType<MediaData>(MediaType.Audio, "Deleted=0").Count));
				Try("existing meta", () => mda.CheckForExisting<MediaData>("x", "y", "z"));
				Try("delete with thumb", () => mda.Delete(media[0], DeleteOption.CompletelyFromLibrary));
				var imports = new ImportDataAccess(sf);
				Try("import save", () => imports.SaveOrUpdate(new ImportData { Uri = "http://x/y.mp3", MediaData = media[1], ImportKind = ImportKind.PodcastEpisode }));
				Try("import all", () => Assert.Single(imports.GetAll()));
				Try("media with import", () => Assert.NotNull(mda.GetById<MediaData>(media[1].Id).ImportData));
				Try("bulk import", () => Assert.NotNull(mda.GetAllNotDeleted<MediaData>().Single().ImportData));
				Try("delete with import", () => mda.Delete(media[1], DeleteOption.CompletelyFromLibrary));
				Try("import gone", () => Assert.Empty(imports.GetAll()));
				var albums = new AlbumDataAccess(sf);
				Try("albums all", () => output.WriteLine("albums " + albums.GetAll().Count));
				Try("albums nomedia", () => output.WriteLine("albums wm " + albums.GetAllWithoutMedia().Count));
				var pa = new PodcastAccess(sf);
				Try("podcast all", () => output.WriteLine("podcasts " + pa.GetAll().Count));
				Try("podcast has", () => output.WriteLine("has " + pa.HasExisting()));
				var pla = new PlaylistDataAccess(sf);
				var pl = new PlaylistData { Name = "P", ImportId = "x" };
				Try("pl save", () => pla.SaveOrUpdate(pl));
				Try("pl thumb", () => new PlaylistThumbnailAccess(sf).Add(pl, new PlaylistThumbnail { Thumbnail = new byte[] { 9 } }));
				Try("pl thumb2", () => new PlaylistThumbnailAccess(sf).Add(pl, new PlaylistThumbnail { Thumbnail = new byte[] { 9, 8 } }));
				Try("pl thumb get", () => Assert.Equal(2, new PlaylistThumbnailAccess(sf).Get(pl.Id).Length));
				Try("pl modified", () => output.WriteLine("mod " + pla.GetAllModified().Count));
				Try("pl itunes count", () => output.WriteLine("it " + pla.GetITunesPlaylistCount()));
				Try("dbinfo", () => new DatabaseInfoAccess(sf).SetPlaylistImportState("k", PlaylistImportState.PlaylistOnly));
				Try("dbinfo get", () => Assert.Equal(PlaylistImportState.PlaylistOnly, new DatabaseInfoAccess(sf).GetPlaylistImportState("k")));
			}
		}
	}
}
