/*
 * Checks single rules the model's jobs depend on, each on one class used directly. The rules cover
 * command-line parsing, navigation history, the sorted tree node, renaming of old device files and
 * refusing a library folder that does not exist. Only the migration test and the preferences test
 * touch the disk, in the user's app data folder and under the fixture root. The command-line
 * parser is private, so it is reached by reflection on a new instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using LanviRo.Model.Interfaces;
using LanviRo.Model.Implementation.PersistentMediaLibrary;
using Solbenex.Components.Common;
using Solbenex.Repository;
using Xunit;

namespace LanviRo.Model.Implementation.Tests
{
    /// <summary>
    /// The rules the model's jobs rest on.
    /// </summary>
    [Collection("Model")]
    public class ModelRuleTests
    {
        /// <summary>
        /// Used here only for its root folder.
        /// </summary>
        private readonly ModelFixture fixture;

        public ModelRuleTests(ModelFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void CommandLineStopsAtTheFirstDeviceOrSubscriptionSwitch()
        {
            CommandLine commandLine = new CommandLine();
            // The method is non-public, so reflection invokes it as an instance method with the
            // argument array as its single argument.
            MethodInfo parse = typeof(CommandLine).GetMethod("ParseCommandLine", BindingFlags.NonPublic | BindingFlags.Instance);

            // The first element is the program name. After /qaflag, the subscription switch is
            // read and parsing stops there, so /deviceId is never reached.
            parse.Invoke(commandLine, new object[] { new[] { "lanviRo.exe", "/qaflag", "/subscribe:podcast://feeds.example/show", "/deviceId:USB1" } });

            Assert.True(commandLine.Flag);
            Assert.Equal("podcast://feeds.example/show", commandLine.StartupSubscription);
            Assert.Null(commandLine.StartupDeviceId);
        }

        [Fact]
        public void HistoryDropsTheForwardStepsWhenAStepIsAddedAfterGoingBack()
        {
            HistoryController history = new HistoryController();
            int navigated = 0;
            // Only moves raise the event: adding steps does not, so the three GoBack calls give
            // three.
            history.HistoryNavigated += (sender, e) => navigated++;
            history.AddNewStep("a");
            history.AddNewStep("b");
            history.AddNewStep("c");

            // After two steps back the current value is "a"; adding "d" there drops "b" and "c".
            history.GoBack();
            history.GoBack();
            history.AddNewStep("d");

            Assert.Equal("d", history.CurrentHistoryValue);
            Assert.False(history.CanGoForward);
            history.GoBack();
            Assert.Equal("a", history.CurrentHistoryValue);
            Assert.False(history.CanGoBack);
            Assert.Equal(3, navigated);
        }

        [Fact]
        public void FastTreeNodeKeepsChildrenSortedAndRefusesDuplicatesAndCycles()
        {
            // The root keeps its children ordered by title through the comparer, so "Alpha" is
            // listed before "beta" even though "beta" is added first.
            FastTreeNode<IUPnPTreeValue> root = new FastTreeNode<IUPnPTreeValue>(new UPnPTreeValue("Root", "object.container", "0"), UPnPTreeValueComparer.CompareTitle, false);
            FastTreeNode<IUPnPTreeValue> beta = root.Children.Add(new FastTreeNode<IUPnPTreeValue>(new UPnPTreeValue("beta", "object.container", "B")));
            root.Children.Add(new FastTreeNode<IUPnPTreeValue>(new UPnPTreeValue("Alpha", "object.container", "A")));
            FastTreeNode<IUPnPTreeValue> leaf = beta.Children.Add(new FastTreeNode<IUPnPTreeValue>(new UPnPTreeValue("leaf", "object.container", "L")));

            Assert.Equal(new[] { "Alpha", "beta" }, root.Children.Select(n => n.Value.Title));
            // The root has depth 0, so beta's child has depth 2.
            Assert.Equal(2, leaf.Depth);
            // Refused because it has the same id "A" as Alpha under the same parent, even though
            // its title differs.
            Assert.Throws<InvalidOperationException>(() => root.Children.Add(new FastTreeNode<IUPnPTreeValue>(new UPnPTreeValue("again", "object.container", "A"))));
            // Putting the root under its own grandchild would make a cycle.
            Assert.Throws<InvalidOperationException>(() => leaf.Children.Add(root, true));
            // Depth first gives the children before their parent, the root last.
            List<string> order = new List<string>();
            // Walked by hand: "A", then "L" before its parent "B", and the root "0" last.
            IEnumerator<FastTreeNode<IUPnPTreeValue>> nodes = root.GetDepthFirstEnumerator();
            while (nodes.MoveNext())
                order.Add(nodes.Current.Value.Id);
            Assert.Equal(new[] { "A", "L", "B", "0" }, order);
        }

        [Fact]
        public void MigrationRenamesTheOldDeviceFilesAfterTheSerialOnce()
        {
            // A new serial and volume id, so no earlier run has marked them as migrated.
            string serial = "SER" + Guid.NewGuid().ToString("N");
            string volumeId = "VOL" + Guid.NewGuid().ToString("N");
            string appData = CommonFunctions.GetUserDesktopAppDataPath();
            // A file named after the volume id, in the place where the migration finds old device
            // files.
            File.WriteAllText(Path.Combine(appData, volumeId + ".sync.sqlite3"), "database");

            Assert.False(MigrationUtil.IsMigrationComplete(serial));
            // Renames volumeId.sync.sqlite3 to serial.sync.sqlite3 and records the serial as
            // migrated.
            MigrationUtil.MigrateDntpDeviceSettings(serial, volumeId);

            Assert.True(File.Exists(Path.Combine(appData, serial + ".sync.sqlite3")));
            Assert.False(File.Exists(Path.Combine(appData, volumeId + ".sync.sqlite3")));
            Assert.True(MigrationUtil.IsMigrationComplete(serial));
            // A device without a serial counts as migrated.
            Assert.True(MigrationUtil.IsMigrationComplete(""));
        }

        [Fact]
        public void ALibraryFolderThatDoesNotExistIsRefusedAndNotKept()
        {
            // A user with a new id, whose preferences start from their defaults.
            UserPreferencesModel prefs = new UserPreferencesModel(new NewUser());

            // The path under the fixture root is never created, so it is refused with PathMissing.
            Assert.Equal(LibrarySourceError.PathMissing, prefs.SetLibrarySource(MediaType.Audio, Path.Combine(fixture.Root, "nowhere")));
            // Audio still has its single default source, so the refused path was not kept.
            Assert.Single(prefs.GetLibrarySourcesFor(MediaType.Audio));
        }

        /// <summary>
        /// A user seen for the first time.
        /// </summary>
        private sealed class NewUser : IUserModel
        {
            /// <summary>
            /// A new id per instance, so each NewUser is a user not seen before.
            /// </summary>
            public string Id { get; } = Guid.NewGuid().ToString();
            public bool StopDrmNotifications { get; set; }
            public string LastNotice { get; set; }
            public int WindowHandleId { get; set; }
            /// <summary>
            /// The events start with empty handlers, so raising one never meets a null delegate.
            /// </summary>
            public event EventHandler Shutdown = (sender, e) => { };
            public event EventHandler PrepareForShutdown = (sender, e) => { };
            public event EventHandler DrmNotificationChanged = (sender, e) => { };
            public void PrepareModelForShutdown() { }
            public void ShutdownModel() { }
            public void LoadMediaPaths() { }
            public string PicturesRootPath { get { return null; } }
            public string MusicRootPath { get { return null; } }
            public string VideosRootPath { get { return null; } }
            public string DownloadFoldername { get { return null; } }
        }
    }
}
