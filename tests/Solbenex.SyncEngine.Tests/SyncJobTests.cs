/*
 * End-to-end sync tests, each inside a disposable SyncSetup that supplies a library, a device
 * stick and a database folder. Songs and playlists are added to the library before OpenDevice.
 * Then a Synchronizer is created, PlanSync builds a SyncPlan with desktop and device halves, and
 * Execute carries it out and reports successes. The tests cover a first full sync, a second sync
 * that applies only changes, a playlist conflict resolved through the ResolvePlaylistConflict
 * event, and recovery from a damaged sync database file. A new Synchronizer is created after each
 * library or device change, before planning again.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Solbenex.Components.Common;
using Solbenex.PersistentMediaLibrary;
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
                // The playlist order, three then one, is the reverse of the order in which the
                // songs were added.
                mix.Media = new List<IMedia> { three, one };
                mix.Save();
                setup.OpenDevice();
                Synchronizer synchronizer = setup.CreateSynchronizer();

                SyncPlan plan = synchronizer.PlanSync(false, null);

                // The playlist's songs go first (the last one handled in front).
                Assert.Equal(new[] { one.Id, three.Id, two.Id }, plan.DevicePlan.CatalogChanges.Insertions);
                // Only the device side gets work because the device starts empty; the desktop half
                // of the plan must have nothing to do.
                Assert.Equal(new[] { mix.Id }, plan.DevicePlan.PlaylistChanges.Insertions);
                Assert.True(plan.DesktopPlan.IsEmtpy);

                SyncResult result = synchronizer.Execute(plan, null);

                // All three songs must be inserted successfully on the device.
                Assert.Equal(3, result.Successes.DeviceSuccesses.CatalogSuccesses.InsertionSuccesses.Count);
                // Copied songs land under music/<artist>/<album>/ in lower case, so "Band" and
                // "Record" become "band/record".
                Assert.Equal(new[] { "music/band/record/one.mp3", "music/band/record/three.mp3", "music/band/record/two.mp3" }, setup.StickFiles("*.mp3"));
                IPlaylist copy = setup.Device.Playlists.Single();
                Assert.Equal("Mix", copy.Name);
                // The device copy keeps the library playlist's order.
                Assert.Equal(new[] { "Three", "One" }, copy.Media.Select(media => media.Title));
                // The "*.m3u*" pattern matches a playlist file with either an .m3u or .m3u8
                // extension.
                Assert.NotEmpty(setup.StickFiles("*.m3u*"));
            }
        }

        [Fact]
        public void SecondSyncCarriesOutOnlyWhatChangedInTheLibrary()
        {
            using (SyncSetup setup = new SyncSetup())
            {
                IMedia kept = setup.AddSong("kept.mp3", "Kept");
                IMedia removed = setup.AddSong("removed.mp3", "Removed");
                IMedia retagged = setup.AddSong("retagged.mp3", "Old title");
                setup.OpenDevice();
                SyncResult first = SyncAll(setup.CreateSynchronizer());
                // Each insertion success pairs the library item (Value1) with its device item
                // (Value2). The map lets the later checks express deletions and modifications in
                // device ids.
                Dictionary<string, string> deviceIds = first.Successes.DeviceSuccesses.CatalogSuccesses.InsertionSuccesses
                    .ToDictionary(pair => pair.Value1.Id, pair => pair.Value2.Id);

                // Three changes follow the first sync: one song is deleted, one is added and one
                // is retagged.
                setup.Library.Delete(new[] { removed }, DeleteOption.CompletelyFromLibrary, null);
                IMedia added = setup.AddSong("added.mp3", "Added");
                setup.Retag(retagged, "New title");
                Synchronizer synchronizer = setup.CreateSynchronizer();

                SyncPlan plan = synchronizer.PlanSync(false, null);

                SyncChangeSet changes = plan.DevicePlan.CatalogChanges;
                Assert.Equal(new[] { added.Id }, changes.Insertions);
                // The deletion names the device copy of the removed song, not the library id.
                Assert.Equal(new[] { deviceIds[removed.Id] }, changes.Deletions);
                // A retag appears as a modification from the library id to the matching device id,
                // and the metadata list stays empty.
                Assert.Equal(retagged.Id + " -> " + deviceIds[retagged.Id], changes.Modifications.Single().SourceId + " -> " + changes.Modifications.Single().TargetId);
                Assert.Empty(changes.Metadata);

                synchronizer.Execute(plan, null);

                Assert.Equal(new[] { "music/band/record/added.mp3", "music/band/record/kept.mp3", "music/band/record/retagged.mp3" }, setup.StickFiles("*.mp3"));
                Assert.Equal("New title", setup.Device.Media.Single(media => media.FileName == "retagged.mp3").Title);
                // Once executed, a fresh plan must be empty, so a repeated sync does nothing.
                Assert.True(setup.CreateSynchronizer().PlanSync(false, null).IsEmpty);
            }
        }

        [Fact]
        public void PlaylistChangedOnBothSidesIsAConflictThatTheChosenSideWins()
        {
            using (SyncSetup setup = new SyncSetup())
            {
                IMedia one = setup.AddSong("one.mp3", "One");
                IMedia two = setup.AddSong("two.mp3", "Two");
                IPlaylist mix = setup.Library.CreatePlaylist("Mix", MediaCollectionType.Playlist);
                mix.Media = new List<IMedia> { one, two };
                mix.Save();
                setup.OpenDevice();
                SyncAll(setup.CreateSynchronizer());

                // After the first sync both sides change the same playlist: the library drops
                // "Two" and the device reverses the order.
                mix.Media = new List<IMedia> { one };
                mix.Save();
                IPlaylist deviceMix = setup.Device.Playlists.Single();
                deviceMix.Media = new List<IMedia> { deviceMix.Media[1], deviceMix.Media[0] };
                deviceMix.Save();
                Synchronizer synchronizer = setup.CreateSynchronizer();
                List<PlaylistConflict> reported = new List<PlaylistConflict>();
                // The handler records the reported conflicts and expects exactly one, which it
                // resolves in favour of the device.
                synchronizer.ResolvePlaylistConflict += (sender, e) =>
                {
                    reported.AddRange(e.ConflictAnalyzer.Conflicts);
                    e.ConflictAnalyzer.Conflicts.Single().ResolveUsingDeviceChange();
                };

                SyncPlan plan = synchronizer.PlanSyncAndBackup(null, true, false, false, true);
                synchronizer.Execute(plan, null);

                PlaylistConflict conflict = reported.Single();
                Assert.Equal(mix.Id, conflict.DesktopPlaylist.Id);
                Assert.Equal(deviceMix.Id, conflict.DevicePlaylist.Id);
                Assert.Equal(ConflictResolution.UseDeviceChange, conflict.Resolution);
                // The device's order wins on both sides, so the library's removal of "Two" is
                // overwritten.
                Assert.Equal(new[] { "Two", "One" }, setup.Library.GetPlaylist(mix.Id).Media.Select(media => media.Title));
                Assert.Equal(new[] { "Two", "One" }, setup.Device.GetPlaylist(deviceMix.Id).Media.Select(media => media.Title));
            }
        }

        [Fact]
        public void DamagedSyncDatabaseIsSetAsideAndStartedAfresh()
        {
            using (SyncSetup setup = new SyncSetup())
            {
                IMedia song = setup.AddSong("one.mp3", "One");
                setup.OpenDevice();
                string path = Synchronizer.GetDatabaseFilePath(setup.DatabaseFolder, setup.Device);
                // The sync database file is overwritten with plain text before any Synchronizer
                // opens it.
                File.WriteAllText(path, "not a database");

                Synchronizer synchronizer = setup.CreateSynchronizer();

                // Creating the Synchronizer moves the damaged file to "<path>.bak" and starts a
                // fresh database, so the song is planned as a new insertion.
                Assert.Equal("not a database", File.ReadAllText(path + ".bak"));
                Assert.Equal(new[] { song.Id }, synchronizer.PlanSync(false, null).DevicePlan.CatalogChanges.Insertions);
            }
        }

        /// <summary>
        /// This helper plans and executes a full sync in one call, using the same arguments as the
        /// first-sync test.
        /// </summary>
        private static SyncResult SyncAll(Synchronizer synchronizer)
        {
            return synchronizer.Execute(synchronizer.PlanSync(false, null), null);
        }
    }
}
