/*
 * Runs the web import, store, send and publish jobs end to end on the shared desktop fixture. Each
 * test points the code at a local WebServer wherever it reads an address: a typed link, a settings
 * value, or the publishing plugins' settings set by reflection. It then opens the real view
 * through its menu, command or controller, catches the dialog with DialogHost, and calls the
 * view's private handlers by name through JobSteps. Work on controls goes through fixture.OnUi,
 * and results that arrive later are polled with DesktopFixture.WaitFor. As members of the
 * "Desktop" collection, all tests share one fixture, so the library and kernel carry over between
 * them.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using LanviRo.Desktop.Command;
using LanviRo.Desktop.Controllers;
using LanviRo.Desktop.Interfaces;
using LanviRo.Desktop.Views;
using LanviRo.Model.Interfaces;
using LanviRo.Publishing.Plugins;
using Ninject.Core;
using Solbenex.Repository;
using LanviRo.Tests;
using Xunit;

namespace LanviRo.Desktop.Forms.Tests
{
    /// <summary>
    /// Web import, store, send and publish jobs (J30, J33 to J35) from their controllers and
    /// commands, with their real views, down to what the user sees; the services are servers
    /// on 127.0.0.1 where the code takes their address from settings.
    /// </summary>
    [Collection("Desktop")]
    public class SharingJobTests
    {
        private readonly DesktopFixture fixture;

        public SharingJobTests(DesktopFixture fixture)
        {
            this.fixture = fixture;
        }

        private IPersistentMediaLibraryModel Library
        {
            get { return fixture.Model.MediaLibrary; }
        }

        private IMedia[] MediaAt(string file)
        {
            // Returns every library item stored at the file. CanLocate is tested first, so
            // Location is read only on media that have one. A duplicate import would give two
            // items and fail the caller's check for exactly one.
            return Library.GetFilteredMedia(new List<Predicate<IMedia>> { m => m.CanLocate && m.Location.LocalPath == file }, null, null).ToArray();
        }

        [Fact]
        public void J30_ImportFromAWebLink_DownloadsTheFileIntoTheLibrary()
        {
            // The import adds to the library, so the test waits for the loaded library first.
            JobSteps.WaitForLibrary(fixture);
            // Writes a tagged MP3 into a new folder and keeps its bytes. The server below answers
            // every request with these bytes, whatever path is asked for.
            byte[] song = File.ReadAllBytes(DesktopFixture.WriteMp3(fixture.NewFolder("web"), "clip.mp3", "Web song", "Band", "Web"));
            // The using blocks stop the server and release the dialog host even when an assertion
            // fails.
            using (WebServer server = new WebServer(request => song))
            using (DialogHost dialogs = new DialogHost(fixture, typeof(ImportView)))
            {
                TopMenuView menu = JobSteps.Menu(fixture);
                fixture.OnUi(() => JobSteps.Click(menu, "importMenuItem"));
                // DialogHost catches the ImportView as the menu opens it.
                ImportView view = dialogs.Dialog<ImportView>();
                fixture.OnUi(() =>
                {
                    // The link ends in clip.mp3, and the expected file below carries that name.
                    view.ImportLink = server.BaseUri + "clip.mp3";
                    JobSteps.Call(view, "importButton_Click", null, EventArgs.Empty);
                });

                // Expected under the fixture's root, in Music/Downloads.
                string file = Path.Combine(fixture.Root, "Music", "Downloads", "clip.mp3");
                // Both conditions are polled together, because the library entry and the file may
                // appear in either order.
                Assert.True(DesktopFixture.WaitFor(() => MediaAt(file).Length == 1 && File.Exists(file)), "the download is not in the library");
                // The stored file must match the served bytes exactly.
                Assert.Equal(song, File.ReadAllBytes(file));
            }
        }

        /// <summary>
        /// The program quits (every controller is stopped) while a typed link is still being turned
        /// into a download; the link's end then finds the import view closed.
        /// </summary>
        [Fact]
        public void J30_QuitWhileALinkIsBeingResolved_EndsTheLinkQuietly()
        {
            // Set on the command's thread and read by the poll below.
            bool ended = false;
            CreateDownloadItemCommand command = fixture.OnUi(() =>
            {
                // A fresh controller rather than the kernel's, so stopping it touches only this
                // test.
                ImportController controller = new ImportController(fixture.Kernel.Get<IContainer>(), fixture.Kernel.Get<ActivityController>());
                CreateDownloadItemCommand resolving = new CreateDownloadItemCommand { DownloadLink = new Uri("http://127.0.0.1/clip.mp3") };
                // As CreateDownload: the controller's handlers, then the command runs on another thread.
                JobSteps.Call(controller, "RegisterCommandEvents", resolving);
                resolving.Completed += delegate { ended = true; };
                // Stop comes before Execute, so the command's end always finds the controller
                // stopped.
                controller.Stop();
                return resolving;
            });
            // Runs outside OnUi, on the test's own thread.
            command.Execute();
            // A handler that throws keeps the ones after it from running.
            Assert.True(DesktopFixture.WaitFor(() => ended), "the link's end failed on the closed import view");
        }

        /// <summary>
        /// The store's search, sign-in and purchase services are at addresses fixed in the code, so
        /// only what runs before them is tested: a buy while signed out asks to sign in first.
        /// </summary>
        [Fact]
        public void J33_BuyWhileSignedOut_AsksToSignInAndCancelLeavesTheStoreSignedOut()
        {
            using (DialogHost dialogs = new DialogHost(fixture, typeof(StoreAuthDialog)))
            {
                Type type = typeof(StoreAuthDialog).Assembly.GetType("LanviRo.Desktop.Controllers.StoreAuthController");
                // Passing true lets Activator use the controller's non-public constructor.
                object auth = fixture.OnUi(() => Activator.CreateInstance(type, true));
                bool ended = false;
                // Subscribed before Start, so the cancel below is heard.
                type.GetEvent("AuthEnd").AddEventHandler(auth, (EventHandler)((sender, e) => ended = true));
                // StoreController.OnBuyTrack, signed out: Start with the track's ASIN.
                fixture.OnUi(() =>
                {
                    JobSteps.Call(auth, "Init");
                    type.GetMethod("Start", new[] { typeof(string) }).Invoke(auth, new object[] { "B000TRACK1" });
                });
                StoreAuthDialog dialog = dialogs.Dialog<StoreAuthDialog>();
                Assert.NotNull(dialog);

                fixture.OnUi(() => JobSteps.Call(dialog, "btnCancel_Click", null, EventArgs.Empty));
                // Checked without waiting, so AuthEnd must be raised inside the cancel handler
                // itself.
                Assert.True(ended);
                Assert.False((bool)type.GetProperty("IsAuthenticated").GetValue(auth));
            }
        }

        [Fact]
        public void J34_SendAPicture_ListsTheGmailFriendsAndAddressesTheChosenOne()
        {
            JobSteps.WaitForLibrary(fixture);
            // AddFiles returns the added media; Single requires exactly one.
            IMedia picture = Library.AddFiles(new List<string> { DialogHost.WriteJpeg(fixture.NewFolder("send"), "party.jpg") }, null).Single();
            // Every request gets the same two contact lines: one with a display name, one with a
            // bare address.
            using (WebServer server = new WebServer(request => Encoding.UTF8.GetBytes("Ann Lee <ann@example.com>\nbob@example.com\n")))
            using (DialogHost dialogs = new DialogHost(fixture, typeof(SendView)))
            {
                // The send view reads the contacts address from this setting.
                LanviRo.Model.Implementation.Properties.Settings.Default.GmailContactsAddress = server.BaseUri + "contacts";
                fixture.OnUi(() =>
                {
                    ISendMediaCommand send = fixture.Kernel.Get<ISendMediaCommand>();
                    send.MediaItems = new List<IMedia> { picture };
                    send.Execute();
                });
                SendView view = dialogs.Dialog<SendView>();
                FriendSelector selector = fixture.OnUi(() =>
                {
                    // Passes the button itself as sender, as a real click would.
                    JobSteps.Call(view, "selectFriendButton_Click", JobSteps.Field(view, "selectFriendButton"), EventArgs.Empty);
                    // Exactly one FriendSelector must be open after the click.
                    return Application.OpenForms.OfType<FriendSelector>().Single();
                });
                fixture.OnUi(() =>
                {
                    JobSteps.Call(selector, "pnlGoogleLogo_Click", null, EventArgs.Empty);
                    ((TextBox)JobSteps.Field(selector, "userName")).Text = "me@example.com";
                    ((TextBox)JobSteps.Field(selector, "password")).Text = "secret";
                    JobSteps.Call(selector, "loginButton_Click", null, EventArgs.Empty);
                });

                object picker = JobSteps.Field(selector, "friendPicker");
                // The friend list is filled later, so the field is polled until it is set.
                Assert.True(DesktopFixture.WaitFor(() => fixture.OnUi(() => JobSteps.Field(picker, "sourceFriendsList")) != null), "no friends were listed");
                IList<ISourceFriend> friends = (IList<ISourceFriend>)JobSteps.Field(picker, "sourceFriendsList");
                // Expects the name from the "Name <address>" line, and the bare address where no
                // name is given.
                Assert.Equal(new[] { "Ann Lee", "bob@example.com" }, friends.Select(f => f.DisplayName));
                // A left mouse-up near the table's top-left corner is expected to pick Ann Lee,
                // whose address must then appear in SendTo.
                fixture.OnUi(() => JobSteps.Call(picker, "friendSelectorTable_MouseUp", null, new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0)));
                Assert.Contains("ann@example.com", fixture.OnUi(() => view.SendTo));

                // The dialog hands the friends and the picture to SendCommand, which (as written)
                // only tells the user that sending does not work yet.
                fixture.OnUi(() => JobSteps.Call(view, "sendButton_Click", null, EventArgs.Empty));
                Form message = null;
                // Found by its type name, since the form's type is not referenced here.
                Assert.True(DesktopFixture.WaitFor(() => (message = fixture.OnUi(() => Application.OpenForms.OfType<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm"))) != null), "nothing was sent");
                Assert.Equal("Send command not currently working", JobSteps.Field(message, "msgbox_text"));
                // Closed through BeginInvoke on the form's own thread, without waiting.
                message.BeginInvoke((MethodInvoker)message.Close);
            }
        }

        [Fact]
        public void J35_PublishAPictureToFlickr_SignsInAndUploadsItToTheService()
        {
            JobSteps.WaitForLibrary(fixture);
            IMedia picture = Library.AddFiles(new List<string> { DialogHost.WriteJpeg(fixture.NewFolder("pictures"), "beach.jpg") }, null).Single();
            using (WebServer server = new WebServer(request => Encoding.UTF8.GetBytes("token-7")))
            using (DialogHost dialogs = new DialogHost(fixture, typeof(PublishView)))
            {
                // Sign-in and upload both go to the same server, which answers every request with
                // the token text.
                PublishingSetting("FlickrSignInUri", server.BaseUri + "signin");
                PublishingSetting("FlickrUploadUri", server.BaseUri + "upload");
                fixture.OnUi(() => PublishController.PublishMedia(new PublishMediaItemsEventArgs(new List<IMedia> { picture }, PublishType.Flickr)));
                PublishView view = dialogs.Dialog<PublishView>();
                // The action button starts the sign-in and upload.
                fixture.OnUi(() => JobSteps.Call(view, "actionButton_Click", null, EventArgs.Empty));

                Label status = (Label)JobSteps.Field(view, "status");
                // The status label reports the end of the publish; polled on the interface thread.
                Assert.True(DesktopFixture.WaitFor(() => fixture.OnUi(() => status.Text) == "Publish Complete"), "the publish did not end");
                // Exactly one upload request must reach the server.
                string upload = server.Requests.Single(r => r.StartsWith("/upload", StringComparison.Ordinal));
                // The recorded upload must begin with its path followed by the token the sign-in
                // returned.
                Assert.StartsWith("/upload token-7", upload);
                // The multipart body names the picture's file.
                Assert.Contains("filename=\"beach.jpg\"", upload);
            }
        }

        /// <summary>
        /// The publishing plugins' address settings (their Settings class is internal to them).
        /// </summary>
        private static void PublishingSetting(string name, string value)
        {
            // The Settings type is looked up by name in the plugins' assembly. Its Default
            // instance is changed through the ApplicationSettingsBase indexer, in memory only.
            Type settings = typeof(PublishingPluginModule).Assembly.GetType("LanviRo.Publishing.Plugins.Properties.Settings");
            ((ApplicationSettingsBase)settings.GetProperty("Default").GetValue(null))[name] = value;
        }
    }
}
