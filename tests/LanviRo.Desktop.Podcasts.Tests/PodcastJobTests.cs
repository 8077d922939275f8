using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using LanviRo.Desktop.Classes;
using LanviRo.Desktop.Controllers;
using LanviRo.Desktop.Controls;
using LanviRo.Desktop.Forms;
using LanviRo.Desktop.Forms.Tests;
using LanviRo.Desktop.Interfaces;
using LanviRo.Desktop.Views;
using LanviRo.Model.Interfaces;
using Ninject.Core;
using Solbenex.Components.Common;
using Solbenex.Repository;
using Xunit;

namespace LanviRo.Desktop.Podcasts.Tests
{
    /// <summary>
    /// The podcast jobs through PodcastController with its PodcastView and SubscriptionDialog,
    /// shown as the sidebar shows it (ViewManager.ShowPodcast), the PodcastDownloader and the
    /// ActivityController, on feeds served from 127.0.0.1.
    /// </summary>
    [Collection("Desktop")]
    public sealed class PodcastJobTests : IDisposable
    {
        private static bool started;
        private readonly DesktopFixture fixture;
        private readonly LocalWebSite site = new LocalWebSite();

        public PodcastJobTests(DesktopFixture fixture)
        {
            this.fixture = fixture;
        }

        public void Dispose()
        {
            site.Dispose();
        }

        private IPodcastModel Model
        {
            get { return (IPodcastModel)fixture.Model.MediaLibrary; }
        }

        /// <summary>
        /// The loaded library and the staged start's podcast step (ContentContainer.
        /// LoadPodcastController: the podcast controller started and the download hub initialised
        /// on a thread-pool thread), once.
        /// </summary>
        private void Start()
        {
            JobSteps.WaitForLibrary(fixture);
            lock (typeof(PodcastJobTests))
            {
                if (started)
                    return;
                started = true;
                // The main view with its Activities window, its menu and the sidebar, made on the user
                // interface thread as LoadContent and the staged start (LoadMenu, LoadSideBar) make
                // them before its podcast step.
                JobSteps.Menu(fixture);
                ContentContainer desktop = fixture.OnUi(() => (ContentContainer)fixture.Kernel.Get<IMainFormView>());
                fixture.OnUi(() => desktop.ActivityView);
                fixture.OnUi(() => typeof(IKernel).GetMethod("Get", Type.EmptyTypes)
                    .MakeGenericMethod(typeof(ContentContainer).Assembly.GetType("LanviRo.Desktop.Controllers.SidebarLibraryController"))
                    .Invoke(fixture.Kernel, null));
                // The step as the staged start (LoadContent) runs it, with the kernel's container.
                typeof(ContentContainer).GetField("container", BindingFlags.Instance | BindingFlags.NonPublic)
                    .SetValue(desktop, fixture.Kernel.Get<LanviRo.Model.Interfaces.IContainer>());
                JobSteps.Call(desktop, "LoadPodcastController");
                ActivityController activities = fixture.Kernel.Get<ActivityController>();
                Assert.True(DesktopFixture.WaitFor(() => (bool)JobSteps.Field(activities, "initialized")));
            }
        }

        /// <summary>
        /// Clicks a podcast's node (or, for null, the Subscriptions node) in the sidebar; returns
        /// the podcast controller.
        /// </summary>
        private object Show(IPodcast podcast)
        {
            Start();
            var node = podcast == null
                ? new SidebarLibraryItem { Key = "librarysubscriptionsnodekey", NodeType = LibraryNodeType.Subscriptions }
                : new SidebarLibraryItem { NodeType = LibraryNodeType.Podcast, Data = podcast };
            IViewManager viewManager = fixture.Kernel.Get<IViewManager>();
            fixture.OnUi(() => viewManager.ShowPodcast(new LibraryItemEventArgs(node)));
            return JobSteps.Field(viewManager, "podcastController");
        }

        /// <summary>
        /// The podcast's first episode as the library holds it now.
        /// </summary>
        private IPodcastMedia Episode(IPodcast podcast)
        {
            return Model.GetPodcastByUri(new Uri(podcast.Url)).First();
        }

        /// <summary>
        /// Subscribes through the library and waits until the podcast controller has heard the library
        /// tell of the new podcast, last with its update; heard later, that update would show the
        /// subscriptions list over a podcast opened in between.
        /// </summary>
        private IPodcast Subscribe(string name, params string[] episodes)
        {
            Start();
            Uri feed = new Uri(site.AddFeed(name + ".rss", name, episodes));
            var notices = new PlaylistNotices();
            var library = (IPersistentMediaLibraryModel)Model;
            library.RegisterChangeListener(notices);
            Assert.Equal(SubscriptionStatus.Successful, Model.Subscribe(feed));
            IPodcast podcast = Model.GetPodcastByUri(feed);
            Assert.True(DesktopFixture.WaitFor(() => notices.Updated(podcast)));
            library.UnregisterChangeListener(notices);
            return podcast;
        }

        /// <summary>
        /// The library's notices reach its listeners one by one on the library's own thread, so this
        /// listener, registered after the podcast controller, hears each notice after it.
        /// </summary>
        private sealed class PlaylistNotices : IMediaChangeListener
        {
            private readonly List<string> updated = new List<string>();

            public bool Updated(IPlaylist playlist)
            {
                lock (updated)
                    return updated.Contains(playlist.Id);
            }

            public void UpdatedPlaylist(IPlaylist playlist, LoadingState loadingState)
            {
                lock (updated)
                    updated.Add(playlist.Id);
            }

            public void CreatedMedia(IMedia media, LoadingState loadingState) {}
            public void UpdatedMedia(IMedia media, LoadingState loadingState) {}
            public void DeletedMedia(IMedia media, LoadingState loadingState) {}
            public void CreatedPlaylist(IPlaylist playlist, LoadingState loadingState) {}
            public void DeletedPlaylist(IPlaylist playlist, LoadingState loadingState) {}
        }

        /// <summary>
        /// Whether the podcast view comes to list just these titles (tiles or episodes).
        /// </summary>
        private bool Shows(object controller, params string[] titles)
        {
            var viewer = (ThumbnailViewer)JobSteps.Field(JobSteps.Field(controller, "podcastView"), "thumbnailViewer");
            return DesktopFixture.WaitFor(() => fixture.OnUi(() => viewer.GetMediaList().Select(m => m.Title).OrderBy(t => t).SequenceEqual(titles)));
        }

        /// <summary>
        /// Clicks the left button of the confirmation the light box shows; call off the user
        /// interface thread while it is up.
        /// </summary>
        private void Confirm()
        {
            TwoButtonDialog dialog = null;
            Assert.True(DesktopFixture.WaitFor(() => (dialog = fixture.OnUi(() => Application.OpenForms.Cast<Form>()
                .SelectMany(f => f.Controls.OfType<TwoButtonDialog>()).FirstOrDefault())) != null));
            fixture.OnUi(() => dialog.btnLeft.PerformClick());
        }

        [Fact]
        public void J24_LibrarySubscribeWithAFeedUrl_ListsThePodcastAndRefusesItTwice()
        {
            object controller = Show(null);
            string feed = site.AddFeed("news.rss", "Local News", "Morning", "Evening");
            var dialog = (SubscriptionDialog)JobSteps.Field(controller, "subscriptionDialog");
            TopMenuView menu = JobSteps.Menu(fixture);
            Action subscribe = () => fixture.OnUi(() =>
            {
                JobSteps.Click(menu, "subscribeMenuItem");
                ((TextBox)JobSteps.Field(dialog, "txtLink")).Text = feed;
                ((Button)JobSteps.Field(dialog, "btnSubscribe")).PerformClick();
            });
            subscribe();

            Assert.True(DesktopFixture.WaitFor(() => Model.GetPodcastByUri(new Uri(feed)) != null));
            // The podcast is in the model before the dialog hears the subscription finish; until then its button
            // stays disabled and a second click would be ignored.
            Assert.True(DesktopFixture.WaitFor(() => fixture.OnUi(() => ((Button)JobSteps.Field(dialog, "btnSubscribe")).Enabled)));
            Assert.Equal(2, Model.GetPodcastByUri(new Uri(feed)).Media.Count);
            Assert.True(Shows(Show(null), Model.GetAllSubscriptions(null).Cast<IPlaylist>().Select(p => p.Name).OrderBy(n => n).ToArray()));

            subscribe();
            Assert.True(DesktopFixture.WaitFor(() => fixture.OnUi(() => ((Label)JobSteps.Field(dialog, "lblError")).Text) == " Already subscribed"));
        }

        [Fact]
        public void J27_OpenAPodcastAndPlayAnEpisode_ListsItsEpisodesAndLoadsThePlayQueue()
        {
            IPodcast podcast = Subscribe("Talks", "First talk", "Second talk");
            object controller = Show(podcast);
            Assert.True(Shows(controller, "First talk", "Second talk"));

            IMedia second = podcast.Media.First(m => m.Title == "Second talk");
            JobSteps.Call(controller, "podcastView_PlayEpisodeAt", null, new MediaEventArgs(second));
            Assert.True(DesktopFixture.WaitFor(() => Equals(fixture.Model.PlayQueue.SourceKey, podcast.Id) &&
                fixture.Model.PlayQueue.CurrentIndex == podcast.Media.IndexOf(second)));
        }

        [Fact]
        public void J28_DownloadAnEpisodeThenDeleteIt_StoresTheFileThenRemovesIt()
        {
            IPodcast podcast = Subscribe("Music", "Song");
            object controller = Show(podcast);
            JobSteps.Call(controller, "podcastView_Download", null, new MediaListEventArgs(new List<IMedia> { podcast.First() }));
            Assert.True(DesktopFixture.WaitFor(() => Episode(podcast).Status == MediaStatus.Downloaded));
            IPodcastMedia episode = Episode(podcast);
            string file = episode.Location.LocalPath;
            Assert.Equal(DesktopFixture.Mp3().Length, new FileInfo(file).Length);

            MethodInfo delete = controller.GetType().GetMethod("UndownloadPodcasts", BindingFlags.Static | BindingFlags.NonPublic);
            fixture.Host.BeginInvoke((MethodInvoker)(() => delete.Invoke(null, new object[] { new List<IMedia> { episode } })));
            Confirm();
            Assert.True(DesktopFixture.WaitFor(() => !File.Exists(file) && Episode(podcast).Status == MediaStatus.Undownloaded));
        }

        [Fact]
        public void J28_AnEpisodeWithAPeriodInItsTitle_IsStoredUnderItsWholeTitle()
        {
            Start();
            // A new subscription's newest episode downloads by itself (the subscription roboter).
            IPodcast podcast = Subscribe("Lectures", "Lecture No. 5");
            Assert.True(DesktopFixture.WaitFor(() => Episode(podcast).Status == MediaStatus.Downloaded));
            Assert.StartsWith("Lecture No. 5", Path.GetFileName(Episode(podcast).Location.LocalPath));
        }

        [Fact]
        public void J29_RefreshAPodcastAndUnsubscribeIt_ShowsTheNewEpisodeThenDropsThePodcast()
        {
            IPodcast daily = Subscribe("Daily", "Monday");
            object controller = Show(daily);
            site.AddFeed("Daily.rss", "Daily", "Monday", "Tuesday");
            JobSteps.Call(controller, "podcastView_UpdatePodcast", null, EventArgs.Empty);
            Assert.True(Shows(controller, "Monday", "Tuesday"));

            fixture.Host.BeginInvoke((MethodInvoker)(() => JobSteps.Call(controller, "podcastView_UnsubscribePodcast", null, EventArgs.Empty)));
            Confirm();
            Assert.True(DesktopFixture.WaitFor(() => Model.GetPodcastByUri(new Uri(daily.Url)) == null));
        }

        [Fact]
        public void J31_FileActivities_ListsTheFinishedEpisodeDownload()
        {
            Start();
            // A new subscription's newest episode downloads by itself (the subscription roboter).
            string episode = Subscribe("Radio", "News").First().SourceUri;
            TopMenuView menu = JobSteps.Menu(fixture);
            fixture.OnUi(() => JobSteps.Click(menu, "activitiesMenuItem"));
            var grid = (DataGridView)JobSteps.Field(JobSteps.Field(fixture.Kernel.Get<ActivityController>(), "activityView"), "dataGridView");
            Assert.True(DesktopFixture.WaitFor(() => fixture.OnUi(() => grid.Rows.Cast<DataGridViewRow>()
                .Any(r => ((IImportInfo)r.DataBoundItem).Uri == episode && Equals(r.Cells["ProgressPercentage"].Value, 100) &&
                    Equals(r.Cells["ActivityName"].Value, "News.mp3")))));
        }
    }
}
