/*
 * Checks rules of model classes, one at a time: command-line parsing, the navigation history, the
 * sorted tree node, the migration of device files, library-source checks and how the prefs file
 * stores tokens. Each test builds its own object. The prefs tests use a fresh NewUser, so each
 * writes its own prefs file, and they read that file back through a second UserPreferencesModel to
 * prove the round trip. The fixture is read only for its Root folder. Being in the "Model"
 * collection, these tests never run in parallel with the others there.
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
        /// Shared with the whole collection; only its Root is read here, as the parent of a path
        /// that must not exist.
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
            // ParseCommandLine is non-public, so reflection reaches it.
            MethodInfo parse = typeof(CommandLine).GetMethod("ParseCommandLine", BindingFlags.NonPublic | BindingFlags.Instance);

            // The whole argument array, executable name first, is wrapped in an object[] so Invoke
            // passes it as the one parameter. The flag switch comes first and is read. The
            // subscribe switch is the first device-or-subscription switch, so the deviceId after
            // it stays unread, as the asserts show.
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
            // The three GoBack calls below match the count of 3 asserted at the end, so adding
            // steps raises none of them.
            history.HistoryNavigated += (sender, e) => navigated++;
            history.AddNewStep("a");
            history.AddNewStep("b");
            history.AddNewStep("c");

            history.GoBack();
            // Two steps back from "c" lands on "a". Adding "d" there cuts "b" and "c", leaving the
            // history as a, d.
            history.GoBack();
            history.AddNewStep("d");

            Assert.Equal("d", history.CurrentHistoryValue);
            Assert.False(history.CanGoForward);
            // Back from "d" gives "a", the first step, so there is nothing further back.
            history.GoBack();
            Assert.Equal("a", history.CurrentHistoryValue);
            Assert.False(history.CanGoBack);
            Assert.Equal(3, navigated);
        }

        [Fact]
        public void FastTreeNodeKeepsChildrenSortedAndRefusesDuplicatesAndCycles()
        {
            // The root's children are kept in the order CompareTitle gives, so "Alpha" is listed
            // before "beta" though added after it.
            FastTreeNode<IUPnPTreeValue> root = new FastTreeNode<IUPnPTreeValue>(new UPnPTreeValue("Root", "object.container", "0"), UPnPTreeValueComparer.CompareTitle, false);
            // Children.Add returns the node it added, which lets the test keep beta and leaf.
            FastTreeNode<IUPnPTreeValue> beta = root.Children.Add(new FastTreeNode<IUPnPTreeValue>(new UPnPTreeValue("beta", "object.container", "B")));
            root.Children.Add(new FastTreeNode<IUPnPTreeValue>(new UPnPTreeValue("Alpha", "object.container", "A")));
            FastTreeNode<IUPnPTreeValue> leaf = beta.Children.Add(new FastTreeNode<IUPnPTreeValue>(new UPnPTreeValue("leaf", "object.container", "L")));

            Assert.Equal(new[] { "Alpha", "beta" }, root.Children.Select(n => n.Value.Title));
            // Depth counts from the root as 0: root 0, beta 1, leaf 2.
            Assert.Equal(2, leaf.Depth);
            // Refused because it has the same id "A" as Alpha under the same parent, even though
            // its title differs.
            Assert.Throws<InvalidOperationException>(() => root.Children.Add(new FastTreeNode<IUPnPTreeValue>(new UPnPTreeValue("again", "object.container", "A"))));
            // Putting the root under its own grandchild would close a cycle.
            Assert.Throws<InvalidOperationException>(() => leaf.Children.Add(root, true));
            // Depth first gives the children before their parent, the root last.
            List<string> order = new List<string>();
            IEnumerator<FastTreeNode<IUPnPTreeValue>> nodes = root.GetDepthFirstEnumerator();
            while (nodes.MoveNext())
                order.Add(nodes.Current.Value.Id);
            // Alpha sorts first and has no children. Then comes beta's subtree, leaf "L" before
            // "B", and the root "0" last.
            Assert.Equal(new[] { "A", "L", "B", "0" }, order);
        }

        [Fact]
        public void MigrationRenamesTheOldDeviceFilesAfterTheSerialOnce()
        {
            // Unique names, so files left in the shared app-data folder by other runs cannot
            // match.
            string serial = "SER" + Guid.NewGuid().ToString("N");
            string volumeId = "VOL" + Guid.NewGuid().ToString("N");
            string appData = CommonFunctions.GetUserDesktopAppDataPath();
            // Only the database file under the old volume-id name is seeded; the migration has to
            // move it to the serial's name.
            File.WriteAllText(Path.Combine(appData, volumeId + ".sync.sqlite3"), "database");

            Assert.False(MigrationUtil.IsMigrationComplete(serial));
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
            // NewUser gives this prefs model its own user id, so no other test's sources are in
            // it.
            UserPreferencesModel prefs = new UserPreferencesModel(new NewUser());

            Assert.Equal(LibrarySourceError.PathMissing, prefs.SetLibrarySource(MediaType.Audio, Path.Combine(fixture.Root, "nowhere")));
            // The list still holds one source after the refusal, so the missing folder was not
            // added.
            Assert.Single(prefs.GetLibrarySourcesFor(MediaType.Audio));
        }

        [Fact]
        public void TheTokensAreKeptEncryptedInThePrefsFileAndReadBack()
        {
            NewUser user = new NewUser();
            UserPreferencesModel prefs = new UserPreferencesModel(user);
            // All four values are set, including the username, and each must come out encrypted.
            prefs.YouTubeToken = "yt-token-1";
            prefs.YouTubeUsername = "yt-name-1";
            prefs.FlickrToken = "flickr-token-1";
            prefs.AmazonToken = "amazon-token-1";

            // Setting the properties has made the prefs dirty, so this call writes the file that
            // is read next.
            prefs.SaveAndNotifyIfDirty();

            string file = File.ReadAllText(PrefsFile(user));
            foreach (string plain in new[] { "yt-token-1", "yt-name-1", "flickr-token-1", "amazon-token-1" })
            {
                Assert.DoesNotContain(plain, file);
            }
            // Each value must sit under an "Encrypted"-prefixed element, with no element of the
            // plain name left.
            foreach (string name in new[] { "YouTubeToken", "YouTubeUsername", "FlickrToken", "AmazonToken" })
            {
                Assert.Contains("<Encrypted" + name + ">", file);
                Assert.DoesNotContain("<" + name + ">", file);
            }
            // A second instance for the same user has to load and decrypt the values from the
            // file.
            UserPreferencesModel read = new UserPreferencesModel(user);
            Assert.Equal("yt-token-1", read.YouTubeToken);
            Assert.Equal("yt-name-1", read.YouTubeUsername);
            Assert.Equal("flickr-token-1", read.FlickrToken);
            Assert.Equal("amazon-token-1", read.AmazonToken);
        }

        [Fact]
        public void APrefsFileWithPlainTokensStillLoadsAndItsNextSaveEncryptsThem()
        {
            NewUser user = new NewUser();
            // As the prefs file was written while the tokens went into it in plain text.
            Directory.CreateDirectory(Path.GetDirectoryName(PrefsFile(user)));
            // Three of the four tokens are written as plain elements; AmazonToken is absent, so it
            // reads as null.
            File.WriteAllText(PrefsFile(user),
                "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n" +
                "<UserPreferencesModel xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">\n" +
                "  <HideAirSyncAlerts>false</HideAirSyncAlerts>\n" +
                "  <YouTubeToken>old-yt-token</YouTubeToken>\n" +
                "  <YouTubeUsername>old-yt-name</YouTubeUsername>\n" +
                "  <FlickrToken>old-flickr-token</FlickrToken>\n" +
                "</UserPreferencesModel>\n");

            UserPreferencesModel prefs = new UserPreferencesModel(user);

            Assert.Equal("old-yt-token", prefs.YouTubeToken);
            Assert.Equal("old-yt-name", prefs.YouTubeUsername);
            Assert.Equal("old-flickr-token", prefs.FlickrToken);
            Assert.Null(prefs.AmazonToken);

            // Changing a setting makes the prefs dirty, so the save runs and rewrites the plain
            // tokens in encrypted form along with it.
            prefs.HideAirSyncAlerts = true;
            prefs.SaveAndNotifyIfDirty();

            string file = File.ReadAllText(PrefsFile(user));
            Assert.DoesNotContain("old-yt-token", file);
            Assert.DoesNotContain("old-yt-name", file);
            Assert.DoesNotContain("old-flickr-token", file);
            UserPreferencesModel read = new UserPreferencesModel(user);
            Assert.Equal("old-yt-token", read.YouTubeToken);
            Assert.Equal("old-flickr-token", read.FlickrToken);
            Assert.True(read.HideAirSyncAlerts);
        }

        /// <summary>
        /// The prefs file is user.config in the local data folder named by the user's Id, so each
        /// NewUser has a file of its own.
        /// </summary>
        private static string PrefsFile(IUserModel user)
        {
            return Path.Combine(CommonFunctions.LocalDataFolderPath(user.Id), "user.config");
        }

        /// <summary>
        /// A user seen for the first time.
        /// </summary>
        private sealed class NewUser : IUserModel
        {
            /// <summary>
            /// A new Guid for each instance; the two models in one test share one NewUser, so they
            /// share its file.
            /// </summary>
            public string Id { get; } = Guid.NewGuid().ToString();
            public bool StopDrmNotifications { get; set; }
            public string LastNotice { get; set; }
            public int WindowHandleId { get; set; }
            /// <summary>
            /// Each event starts with an empty handler, so raising it never meets a null delegate.
            /// </summary>
            public event EventHandler Shutdown = (sender, e) => { };
            public event EventHandler PrepareForShutdown = (sender, e) => { };
            public event EventHandler DrmNotificationChanged = (sender, e) => { };
            public void PrepareModelForShutdown() { }
            public void ShutdownModel() { }
            public void LoadMediaPaths() { }
            /// <summary>
            /// No media roots are given to the prefs model.
            /// </summary>
            public string PicturesRootPath { get { return null; } }
            public string MusicRootPath { get { return null; } }
            public string VideosRootPath { get { return null; } }
            public string DownloadFoldername { get { return null; } }
        }
    }
}
