using System.Collections.Generic;
using System.IO;
using System.Linq;
using Solbenex.Components.Common;
using Solbenex.Repository;
using Xunit;

namespace Solbenex.SyncEngine.Tests
{
    public class SyncJobTests
    {
        [Fact]
        public void FirstSyncCopiesEveryItemAndThePlaylistOntoTheStick()
        {
            using (SyncSetup setup = new SyncSetup())
            {
                IMedia one = setup.AddSong("one.mp3", "One");
                IMedia two = setup.AddSong("two.mp3", "Two");
                IMedia three = setup.AddSong("three.mp3", "Three");
                IPlaylist mix = setup.Library.CreatePlaylist("Mix", MediaCollectionType.Playlist);
                mix.Media = new List<IMedia> { three, one };
                mix.Save();
                setup.OpenDevice();
                Synchronizer synchronizer = setup.CreateSynchronizer();

                SyncPlan plan = synchronizer.PlanSync(false, null);

                Assert.Equal(new[] { one.Id, three.Id, two.Id }.OrderBy(id => id), plan.DevicePlan.CatalogChanges.Insertions.OrderBy(id => id));
                Assert.Equal(new[] { mix.Id }, plan.DevicePlan.PlaylistChanges.Insertions);
                Assert.True(plan.DesktopPlan.IsEmtpy);

                SyncResult result = synchronizer.Execute(plan, null);

                Assert.Equal(3, result.Successes.DeviceSuccesses.CatalogSuccesses.InsertionSuccesses.Count);
                Assert.Equal(new[] { "music/band/record/one.mp3", "music/band/record/three.mp3", "music/band/record/two.mp3" }, setup.StickFiles("*.mp3"));
                IPlaylist copy = setup.Device.Playlists.Single();
                Assert.Equal("Mix", copy.Name);
                Assert.Equal(new[] { "Three", "One" }, copy.Media.Select(media => media.Title));
                Assert.NotEmpty(setup.StickFiles("*.m3u*"));
            }
        }
    }
}
