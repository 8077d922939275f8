/*
 * Runs the model's jobs end to end against the kernel and model held by ModelFixture. The jobs are
 * importing songs into the persistent media library, filtering them, watching a folder come and go
 * as a mass-storage device, saving sync settings and running a sync, and migrating old settings.
 * Tests in the "Model" collection share one fixture and run one at a time, so the library keeps
 * songs from earlier tests and most checks look for items rather than exact counts. ConnectStick
 * sets environment variables before the device model loads, and background work is awaited with
 * ModelFixture.WaitFor.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using LanviRo.Infrastructure.Data;
using LanviRo.Model.Implementation.Properties;
using LanviRo.Model.Interfaces;
using Ninject.Core;
using Ninject.Core.Parameters;
using Solbenex.Components.Common;
using Solbenex.PersistentMediaLibrary;
using Solbenex.Repository;
using LanviRo.Tests;
using Xunit;

namespace LanviRo.Model.Implementation.Tests
{
    /// <summary>
    /// The jobs the model does for both programs, each through the real classes of a kernel and
    /// model built as Program.Main builds them.
    /// </summary>
    [Collection("Model")]
    public class ModelJobTests
    {
        /// <summary>
        /// Shared by the collection; its kernel, model and root folder persist across tests.
        /// </summary>
        private readonly ModelFixture fixture;

        public ModelJobTests(ModelFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// Each call goes back to the fixture's model, so all tests work on the same library.
        /// </summary>
        private IPersistentMediaLibraryModel Library
        {
            get { return fixture.Model.MediaLibrary; }
        }

        private ICollection<IMedia> ImportSongs(params string[] titles)
        {
            // Each title yields a file and names derived from it; for example, "Travel" becomes
            // Travel.mp3 by "Artist of Travel" on "Album of Travel". Later tests search and sync
            // by these names.
            string folder = fixture.NewFolder("songs");
            List<string> files = new List<string>();
            foreach (string title in titles)
                files.Add(ModelFixture.WriteMp3(folder, title + ".mp3", title, "Artist of " + title, "Album of " + title));
            // The progress callback ignores every report. The returned media may not yet be found
            // by id, which is why callers wait on GetMediaById.
            return Library.AddFiles(files, new PLProgress((progress, message, index, total) => { }));
        }

        [Fact]
        public void LibraryStartsOnAnEmptyDataFolderImportsAFolderAndReportsItsStateAndItems()
        {
            List<LoadingState> states = new List<LoadingState>();
            // Locked because the checks below read the list from the test thread while the event
            // may come from another thread.
            Library.LoadingStateChange += (sender, e) => { lock (states) states.Add(e.LoadingState); };

            ((PersistentMediaLibraryModel)Library).UpdateDatabase();
            ICollection<IMedia> imported = ImportSongs("Morning", "Evening");

            // A LoadingDone change must have been raised at some point, and the state must have
            // settled on Done.
            Assert.Contains(LoadingState.LoadingDone, states);
            Assert.Equal(LoadingState.Done, Library.LoadingState);
            Assert.Equal(2, imported.Count);
            Assert.True(ModelFixture.WaitFor(() => imported.All(m => Library.GetMediaById(m.Id) != null)));
            // The one predicate keeps audio only; the two nulls leave the other filter arguments
            // unset.
            MediaCollection songs = Library.GetFilteredMedia(new Predicate<IMedia>[] { m => m.Type == MediaType.Audio }, null, null);
            Assert.Contains("Morning", songs.Select(m => m.Title));
            Assert.Contains("Evening", songs.Select(m => m.Title));
        }

        [Fact]
        public void SearchTextFiltersTheLibraryItems()
        {
            ICollection<IMedia> imported = ImportSongs("Blue Moon", "Red Sun");
            Assert.True(ModelFixture.WaitFor(() => imported.All(m => Library.GetMediaById(m.Id) != null)));

            // Matching looks inside the text without regard to case: "moon" finds "Blue Moon", and
            // "of red" finds the artist "Artist of Red Sun".
            var byName = new SearchTextPredicate("moon", FilterItems.Name);
            var byArtist = new SearchTextPredicate("of red", FilterItems.Artist);
            // An empty search text matches every item.
            var noText = new SearchTextPredicate("", FilterItems.Artist);

            Assert.Equal(new[] { "Blue Moon" }, Library.GetFilteredMedia(new Predicate<IMedia>[] { byName.Match }, null, null).Select(m => m.Title));
            Assert.Equal(new[] { "Red Sun" }, Library.GetFilteredMedia(new Predicate<IMedia>[] { byArtist.Match }, null, null).Select(m => m.Title));
            Assert.True(imported.All(noText.Match));
        }

        /// <summary>
        /// Names a new folder as the mass-storage device, lets the device model watch for it and
        /// makes the folder, with one song on it, appear; returns the device the model reports.
        /// </summary>
        private IDevice ConnectStick(string folder, List<IDevice> departed)
        {
            // The device model finds the stick through these variables, so they must be set before
            // LoadConnectedDevices.
            Environment.SetEnvironmentVariable("LANVIRO_MSC_FOLDER", folder);
            Environment.SetEnvironmentVariable("LANVIRO_MSC_VENDOR", "Acme");
            Environment.SetEnvironmentVariable("LANVIRO_MSC_PRODUCT", "Acme Player");
            IDeviceModel devices = fixture.Kernel.Get<IDeviceModel>();
            List<IDevice> arrived = new List<IDevice>();
            // Both lists are locked because WaitFor reads them while the events can be raised
            // elsewhere.
            devices.DeviceArrived += (sender, e) => { lock (arrived) arrived.Add(e.Device); };
            devices.DeviceDeparted += (sender, e) => { lock (departed) departed.Add(e.Device); };
            // The folder does not exist yet, so the stick arrives only once it is created below.
            devices.LoadConnectedDevices();

            // The song goes under music/artist/album, so the stick holds one audio file before any
            // sync.
            string album = Path.Combine(folder, "music", "stick artist", "stick album");
            Directory.CreateDirectory(album);
            ModelFixture.WriteMp3(album, "onstick.mp3", "On Stick", "stick artist", "stick album");
            Assert.True(ModelFixture.WaitFor(() => { lock (arrived) return arrived.Count > 0; }), "the stick did not arrive");
            // The first device reported is the one returned.
            return arrived[0];
        }

        [Fact]
        public void DeviceModelSeesAMassStorageFolderConnectAndDisconnect()
        {
            // A new folder name each time, so each test connects a stick the model has not seen.
            string folder = Path.Combine(fixture.Root, "stick-" + Guid.NewGuid().ToString("N"));
            List<IDevice> departed = new List<IDevice>();

            IDevice stick = ConnectStick(folder, departed);

            IDeviceModel devices = fixture.Kernel.Get<IDeviceModel>();
            // The kernel hands out the same device model the model holds.
            Assert.Same(fixture.Model.DeviceManager, devices);
            Assert.True(devices.IsLoaded);
            Assert.Contains(stick, devices.ConnectedDevices);
            // Arrival and mounting are separate steps, so Present is awaited on its own.
            Assert.True(ModelFixture.WaitFor(() => stick.Present), "the stick was not mounted");
            Assert.False(stick.ReadOnlyMode);
            Assert.True(stick.CanInsertAudio());

            // Deleting the folder is what disconnects the stick.
            Directory.Delete(folder, true);
            Assert.True(ModelFixture.WaitFor(() => { lock (departed) return departed.Contains(stick); }), "the stick did not depart");
            Assert.DoesNotContain(stick, devices.ConnectedDevices);
        }

        [Fact]
        public void SyncSettingsAreSavedReadBackAndASyncRunsFromThem()
        {
            // Commands keep an open operation on the synchronization context they are made on;
            // made without one, they do not hold up the end of the test.
            SynchronizationContext.SetSynchronizationContext(null);
            // Imports "Travel" by "Artist of Travel", the artist the sync below selects.
            ICollection<IMedia> songs = ImportSongs("Travel");
            string folder = Path.Combine(fixture.Root, "stick-" + Guid.NewGuid().ToString("N"));
            IDevice stick = ConnectStick(folder, new List<IDevice>());

            // Sync the songs of one artist.
            ISyncSettings settings = fixture.Kernel.Get<ISyncSettings>();
            // The same settings object goes onto the stick and into the save command.
            settings.AudioSetting.Enabled = true;
            settings.AudioSetting.SyncedArtists.Add(new SyncPlaylist("Artist of Travel"));
            stick.SyncSettings = settings;
            ISaveSyncSettingCommand save = fixture.Kernel.Get<ISaveSyncSettingCommand>();
            save.SyncSettings = settings;
            save.Device = stick;
            // Saving and then refreshing makes the stick reload its settings from what was saved,
            // which is why it holds a new object below.
            save.Execute();
            stick.Refresh();

            Assert.NotSame(settings, stick.SyncSettings);
            Assert.True(stick.SyncSettings.AudioSetting.Enabled);
            Assert.Equal("Artist of Travel", stick.SyncSettings.AudioSetting.SyncedArtists.Single().Id);

            // The kernel fills the command's constructor arguments by name; the stick's reloaded
            // settings are passed.
            IExecuteSyncCommand sync = fixture.Kernel.Get<IExecuteSyncCommand>(
                With.Parameters.ConstructorArgument("device", stick).ConstructorArgument("syncSettings", stick.SyncSettings));
            // Execute returns with EngineResult and the counts filled, so they are checked right
            // after.
            sync.Execute();

            Assert.NotNull(sync.EngineResult);
            // Only "Travel" matches the chosen artist, even though the shared library holds other
            // songs.
            Assert.Equal(1, sync.TotalAudio);
            // Some MP3 other than the staged onstick.mp3 must now be on the stick.
            Assert.Contains(Directory.GetFiles(folder, "*.mp3", SearchOption.AllDirectories), f => Path.GetFileName(f) != "onstick.mp3");
            Directory.Delete(folder, true);
        }

        [Fact]
        public void MigratingThePlaylistsKeepsADevicesOtherSyncSettings()
        {
            // Settings beyond the playlists are switched on so the test can see they survive the
            // migration.
            SyncSettings settings = new SyncSettings { ReverseSync = true, TranscodeMusic = true };
            settings.AudioSetting.Enabled = true;
            settings.AudioSetting.SyncedArtists.Add(new SyncPlaylist("Artist of Travel"));
            settings.PictureSetting.Enabled = true;
            settings.PictureSetting.SyncedAlbums.Add(new SyncPlaylist("Holidays"));
            // The file goes into the user's local data folder with the device sync-settings
            // extension and a unique name.
            string file = Path.Combine(CommonFunctions.LocalDataFolderPath(fixture.Model.User.Id), Guid.NewGuid().ToString("N") + "." + Device.SYNC_SETTINGS_EXT);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            using (FileStream stream = new FileStream(file, FileMode.Create, FileAccess.Write))
                new BinaryFormatter().Serialize(stream, settings);

            // The migration runs with NoExport and a new folder as the export target.
            Library.MigratePlaylists(ExportTarget.NoExport, fixture.NewFolder("export"));

            ISyncSettings read;
            // Read back after the migration to see what the file holds now.
            using (FileStream stream = new FileStream(file, FileMode.Open, FileAccess.Read))
                read = (ISyncSettings)new BinaryFormatter().Deserialize(stream);
            // Deleted before asserting, so a failing assert leaves no file behind for later tests.
            File.Delete(file);
            Assert.True(read.ReverseSync);
            Assert.True(read.TranscodeMusic);
            Assert.Equal("Artist of Travel", read.AudioSetting.SyncedArtists.Single().Id);
            Assert.True(read.PictureSetting.Enabled);
            Assert.Equal("Holidays", read.PictureSetting.SyncedAlbums.Single().Id);
        }

        [Fact]
        public void OldSettingsAreMigratedOutOfTheSqlServerCompactDatabaseOnce()
        {
            string userId = Settings.Default.LoggedInUserId;
            // The database goes where the logged-in user's local data lives, under the name
            // LocalDatabase uses.
            string sdfPath = Path.Combine(CommonFunctions.LocalDataFolderPath(userId), LocalDatabase.LocalDatabaseName);
            Directory.CreateDirectory(Path.GetDirectoryName(sdfPath));
            File.Create(sdfPath).Dispose();
            using (SqlCeConnection connection = new SqlCeConnection("Data Source=\"" + sdfPath + "\""))
            {
                connection.Open();
                // Two tables in the old layout; the token rows use the ids that
                // ApplicationSettingModel defines.
                Sql.Execute(connection, "Create Table ApplicationSetting (AS_ID nvarchar(36) primary key, AS_Name nvarchar(100), AS_Value ntext, AS_Description ntext)");
                Sql.Execute(connection, "Create Table dtUserDetail (DUD_DTUserID nvarchar(36), DUD_AudioPath ntext, DUD_VideoPath ntext, DUD_PhotoPath ntext)");
                Sql.Execute(connection, "Insert Into ApplicationSetting (AS_ID, AS_Name, AS_Value) Values (@id, 'YouTubeToken', 'old-token')", "@id", ApplicationSettingModel.YouTubeTokenId);
                Sql.Execute(connection, "Insert Into ApplicationSetting (AS_ID, AS_Name, AS_Value) Values (@id, 'FlickrToken', 'old-flickr')", "@id", ApplicationSettingModel.FlickrTokenId);
            }
            IUserPreferencesModel prefs = fixture.Model.UserPreferences;
            // Both tokens are cleared and the done flag is reset, so the first run has something
            // to bring over.
            prefs.YouTubeToken = null;
            prefs.FlickrToken = null;
            Settings.Default.MigratedFromSQLCE = false;

            SQLCERetirement.Migrate(prefs);
            // Cleared between runs: if the second run migrated again, the YouTube token would come
            // back.
            prefs.YouTubeToken = null;
            SQLCERetirement.Migrate(prefs);

            Assert.True(Settings.Default.MigratedFromSQLCE);
            Assert.Equal("old-flickr", prefs.FlickrToken);
            // The second run found the migration done and brought nothing back.
            Assert.Null(prefs.YouTubeToken);
        }
    }
}
