/*
 * Runs Light's commands against the real model shared through LightFixture. Two tray preference
 * toggles are checked through the PreferencesSaved event they raise. A copy to a connected
 * mass-storage stick goes through SyncExecutor. Each handler is removed before the asserts, so
 * later tests on the shared model do not receive it.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using LanviRo.Model.Implementation;
using LanviRo.Model.Interfaces;
using Solbenex.Repository;
using LanviRo.Light.ViewModel.Tests;
using Xunit;

namespace LanviRo.Light.Command.Tests
{
    /// <summary>
    /// Light's commands, each driven as the tray menu or a device window drives it, on the real
    /// model.
    /// </summary>
    [Collection("Light")]
    public class CommandJobTests
    {
        private readonly LightFixture fixture;

        public CommandJobTests(LightFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void SyncAlertsMenuItemFlipsAndSavesThePreference()
        {
            IUserPreferencesModel prefs = fixture.Model.UserPreferences;
            // The current value is read first, because earlier tests on the shared fixture may
            // already have flipped it.
            bool hidden = prefs.HideSyncAlerts;
            long saved = 0;
            // Captures the dirty-item bits of the last save; 0 means no save was seen.
            EventHandler<PreferencesSavedEventArgs> onSaved = (sender, e) => saved = e.DirtyItems;
            prefs.PreferencesSaved += onSaved;

            var command = new TogglePrefsCommand(TogglePrefsCommand.SYNC_ALERTS);
            command.Execute(null);
            prefs.PreferencesSaved -= onSaved;

            Assert.Equal(!hidden, prefs.HideSyncAlerts);
            // CurrentValue reports the value after the flip.
            Assert.Equal(!hidden, command.CurrentValue);
            Assert.NotEqual(0, saved);
        }

        [Fact]
        public void LoadITunesPlaylistsItemIsSavedUnderTheBitTheLibraryUpdaterWatches()
        {
            IUserPreferencesModel prefs = fixture.Model.UserPreferences;
            long saved = 0;
            EventHandler<PreferencesSavedEventArgs> onSaved = (sender, e) => saved = e.DirtyItems;
            prefs.PreferencesSaved += onSaved;

            new TogglePrefsCommand(TogglePrefsCommand.LOAD_ITUNES).Execute(null);
            prefs.PreferencesSaved -= onSaved;

            // The save marks RefreshITunesPlaylists and leaves RefreshWmpPlaylists clear.
            Assert.NotEqual(0, saved & (long)DirtyUserPreferences.RefreshITunesPlaylists);
            Assert.Equal(0, saved & (long)DirtyUserPreferences.RefreshWmpPlaylists);
            // After the toggle, DontScanITunes reads as the opposite of RefreshITunesPlaylists.
            Assert.Equal(!prefs.RefreshITunesPlaylists, prefs.DontScanITunes);
        }

        [Fact]
        public async Task SongDroppedOnTheStickIsCopiedOntoIt()
        {
            string dropped = LightFixture.WriteMp3(fixture.NewFolder("dropped"), "drop.mp3", "Dropped", "Drop Artist", "Drop Album");
            string folder;
            IDevice stick = fixture.ConnectStick(out folder);
            SyncResultEventArgs result = null;
            var done = new ManualResetEventSlim();
            EventHandler<SyncResultEventArgs> onCompleted = (sender, e) => { result = e; done.Set(); };
            SyncExecutor.Instance.SyncCompleted += onCompleted;

            // Queued off the test thread: a command reports back through the synchronization
            // context it is built on, and xunit's would wait for that report to be withdrawn.
            await Task.Run(() => SyncExecutor.Instance.QueueSyncCommand(new CopyToDeviceCommand(stick, new IMedia[] { new FileMedia(dropped) })));
            // Waits up to a minute for SyncCompleted. The handler is detached before any assert
            // can fail.
            bool completed = done.Wait(60000);
            SyncExecutor.Instance.SyncCompleted -= onCompleted;

            Assert.True(completed, "the copy did not complete");
            Assert.False(result.Canceled);
            Assert.Equal(stick.Id, result.Device.Id);
            Assert.False(SyncExecutor.Instance.IsRunning(stick));
            // Exactly one mp3 must exist anywhere under the stick's folder: the dropped song.
            Assert.Single(Directory.GetFiles(folder, "*.mp3", SearchOption.AllDirectories));
        }
    }
}
