/*
 * Connects a podcast view, a subscription dialog, a background subscription command and an episode
 * downloader to the podcast side of the media library model. The constructor creates the view and
 * dialog through the UI context, loads all subscriptions synchronously into a shared playlist
 * collection, and adds the controller to the ControllerManager. Start hooks view, downloader and
 * loading-state events, and once the model reports loading done it runs a one-time post-load step
 * that starts the automatic processing. User actions from the view become commands or downloader
 * calls, many queued on the thread pool, while the media and playlist listener callbacks keep the
 * collection and the view in step. Stop, also reached when the user model prepares for shutdown,
 * stops the command, unhooks events and closes the dialog.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using Solbenex.Components.Common;
using Solbenex.Repository;
using LanviRo.Desktop.Classes;
using LanviRo.Desktop.Command;
using LanviRo.Desktop.Controls;
using LanviRo.Desktop.Forms.Properties;
using LanviRo.Desktop.Interfaces;
using LanviRo.Infrastructure;
using LanviRo.Model.Implementation;
using LanviRo.Model.Interfaces;
using Ninject.Core;
using LanviRo.Desktop.Views;

namespace LanviRo.Desktop.Controllers
{
    /// <summary>
    /// Acts both as the controller handed to ControllerManager and as the change listener passed to
    /// GetAllSubscriptions and later removed in UnregisterEvents.
    /// </summary>
    internal class PodcastController : IController, IMediaChangeListener
    {
        #region fields
        /// <summary>
        /// Keeps RegisterEvents and UnregisterEvents from adding or removing the same handlers
        /// twice when either is called again.
        /// </summary>
        private bool eventsRegistered;
        /// <summary>
        /// Serializes OnLoadingDone, which can be reached both from Start and from the
        /// LoadingStateChange event.
        /// </summary>
        private readonly object lockObject = new object();
        /// <summary>
        /// Guards iteration over podcastCollection and every add, replace and remove on it made by
        /// this class.
        /// </summary>
        private readonly object podcastCollectionLock = new object();
        /// <summary>
        /// Ids of podcasts whose unsubscribe has been requested but not yet reported back; the list
        /// is locked on itself, and the view's unsubscribe progress is hidden once it becomes
        /// empty.
        /// </summary>
        private readonly IList<string> unsubscribeHitList = new List<string>(1);

        private IPodcastView podcastView;
        #endregion

        private readonly IPodcastModel podcastModel;
        #region ctor

        /// <summary>
        /// Thirty-minute period handed to the SubscriptionRoboterCommand constructor.
        /// </summary>
        readonly TimeSpan interval = new TimeSpan(0, 30, 0);

        /// <summary>
        /// Thirty-second initial delay handed to the SubscriptionRoboterCommand constructor.
        /// </summary>
        readonly TimeSpan initialDelay = new TimeSpan(0, 0, 30);


        private ISubscriptionDialog subscriptionDialog;
        private readonly PodcastDownloader downloader;
        /// <summary>
        /// Filled synchronously by the constructor and looked up by playlist id; UnregisterEvents
        /// sets it to null.
        /// </summary>
        private PlaylistCollection podcastCollection;
        /// <summary>
        /// Null while the all-subscriptions list is shown and set by ShowPodcast when one podcast
        /// is shown; many handlers choose their branch on it.
        /// </summary>
        private IPodcast currentPodcast;
        /// <summary>
        /// Set at the end of OnLoadingDone so that its body runs a single time.
        /// </summary>
        private bool completedPostLoading;

        private readonly SubscriptionRoboterCommand roboter;

        readonly IUserPreferencesModel userPreferencesModel;

        [Inject]
        public PodcastController(IUserModel userModel, PodcastDownloader downloader)
        {
            // The same library object is used below as the podcast model and as the source of the
            // loading state.
            IPersistentMediaLibraryModel libraryModel = DtModel.Instance.MediaLibrary;
            userModel.PrepareForShutdown += userModel_PrepareForShutdown;
            // The view and dialog are WinForms controls, so they are created inside the delegate
            // given to DTGlobals.Context.Send; the view's flag is true while the library has not
            // yet reached LoadingState.Done.
            DTGlobals.Context.Send(delegate {
                podcastView = new PodcastView(libraryModel.LoadingState < LoadingState.Done);
                subscriptionDialog = new SubscriptionDialog();
            }, null);
            // The cast throws InvalidCastException if the library object does not implement
            // IPodcastModel.
            podcastModel = (IPodcastModel)libraryModel;
            userPreferencesModel = DtModel.Instance.UserPreferences;
            this.downloader = downloader;
            roboter = new SubscriptionRoboterCommand(interval, initialDelay, podcastModel, downloader, userPreferencesModel);
            // A failed unsubscribe also clears its id from the pending list, so the progress
            // indicator is not left showing for it.
            roboter.FailedToUnsubscribe += roboter_FailedToUnsubscribe;
            // Synchronous call so we don't have to force our UI to display loading progress.
            podcastCollection = podcastModel.GetAllSubscriptions(this);
            // Registration with the manager happens last, after the view, dialog, command and
            // collection exist.
            DTInject.Kernel.Get<ControllerManager>().Add(this);
        }

        void roboter_FailedToUnsubscribe(object sender, UnsubscribeEventArgs e)
        {
            OnUnsubscribeUpdate(e.SubscriptionId);
        }

        /// <summary>
        /// Called on both outcomes of an unsubscribe: from DeletedPlaylist on success and from the
        /// roboter's failure event. For example, after unsubscribing A and B the list is [A, B];
        /// deleting A leaves [B] and the progress stays, then a failure for B empties the list and
        /// the progress is hidden.
        /// </summary>
        private void OnUnsubscribeUpdate(string subscriptionId)
        {
            lock (unsubscribeHitList)
            {
                if (unsubscribeHitList.Contains(subscriptionId))
                {
                    unsubscribeHitList.Remove(subscriptionId);
                }
                // The check runs even when the id was not in the list, so any call with an empty
                // list hides the progress.
                if (unsubscribeHitList.Count == 0)
                {
                    podcastView.HideUnsubscribeProgress();
                }
            }
        }

        #endregion

        private bool started = false;

        #region IController Members

        public UserControl ViewControl
        {
            // The cast requires the view created in the constructor to derive from UserControl,
            // otherwise it throws InvalidCastException.
            get { return (UserControl)podcastView; }
        }

        /// <summary>
        /// Runs only when not already started, so repeated calls register events and run the
        /// post-load step once.
        /// </summary>
        public void Start()
        {
            if (!started)
            {
                RegisterEvents();
                // when user switching happens, current user data is cleared in background thread. 
                //To avoid conflict with DTModel, we must check PodcastModel.LoadingState state, not DtModel.LoadingState
                if (((IPersistentMediaLibraryModel)podcastModel).LoadingState >= LoadingState.Done)
                {
                    // If loading finished before the handler was hooked, the Done event will not
                    // come again, so the post-load step is run here; its own flag keeps it from
                    // running twice if the event also fires.
                    OnLoadingDone();
                }
                started = true;
            }
        }

        /// <summary>
        /// The automatic command is stopped before events are unhooked. completedPostLoading is
        /// left set, so a later Start does not run OnLoadingDone's body again.
        /// </summary>
        public void Stop()
        {
            if (started)
            {
                ErrorLog.Default.WriteMessage("Stopping automatic subscription processing...");
                roboter.StopCommand();
                ErrorLog.Default.WriteMessage("Stopped automatic subscription processing.");
                UnregisterEvents();
                subscriptionDialog.Close();
                started = false;
            }
        }

        /// <summary>
        /// Shutdown goes through the same path as an explicit Stop.
        /// </summary>
        void userModel_PrepareForShutdown(object sender, EventArgs e)
        {
      Stop();  
        }

        #endregion

        /// <summary>
        /// Selects the desired track in the view.
        /// </summary>
        /// <param name="media">The track to select.</param>
        public void SelectMedia(IMedia media)
        {
            podcastView.SelectMedia(media);
        }

        #region Events for View
        /// <summary>
        /// Hooks the dialog, view, downloader and loading-state events; UnregisterEvents removes
        /// these handlers and also removes this controller as a change listener.
        /// </summary>
        private void RegisterEvents()
        {
            if (!eventsRegistered)
            {
                subscriptionDialog.Subscribe += subscriptionDialog_Subscribe;
                podcastView.ContextMenuOpening += podcastView_ContextMenuOpening;
                podcastView.DeleteItems += podcastView_DeleteItems;
                podcastView.ViewModeChange += podcastView_ViewModeChange;
                podcastView.UpdatePodcast += podcastView_UpdatePodcast;
                podcastView.UnsubscribePodcast += podcastView_UnsubscribePodcast;
                podcastView.Download += podcastView_Download;
                podcastView.CancelDownload += podcastView_CancelDownload;
                podcastView.ShowSubscriptions += podcastView_ShowSubscriptions;
                podcastView.ShowPrefs += podcastView_ShowPrefs;
                podcastView.PodcastSelected += podcastView_PodcastSelected;
                podcastView.PlayEpisode += podcastView_PlayEpisodeAt;
                podcastView.ItemDragMedia += podcastView_ItemDragMedia;

                // Download progress arrives through this event and is mapped to view refreshes in
                // downloader_EpisodeDownloadChanged.
                downloader.EpisodeDownloadChanged += downloader_EpisodeDownloadChanged;
                ((IPersistentMediaLibraryModel)podcastModel).LoadingStateChange += OnLoadingStateChange;
                eventsRegistered = true;
            }
        }

        /// <summary>
        /// Maps the episode status to the flag passed to UpdateView: false for Undownloaded and
        /// Failed, true for Downloaded and PendingDownload. Downloading refreshes only while a
        /// single podcast is shown, and any other status is ignored.
        /// </summary>
        void downloader_EpisodeDownloadChanged(object sender, EpisodeDownloadChangedEventArgs e)
        {
            switch (e.Episode.Status)
            {
                case MediaStatus.Undownloaded:
                case MediaStatus.Failed:
                    podcastView.UpdateView(e.Episode, false);
                    break;
                case MediaStatus.Downloaded:
                case MediaStatus.PendingDownload:
                    podcastView.UpdateView(e.Episode, true);
                    break;
                case MediaStatus.Downloading:
                    if (currentPodcast != null)
                    {
                        podcastView.UpdateView(e.Episode, false);
                    }
                    break;
            }
        }

        void podcastView_PlayEpisodeAt(object sender, MediaEventArgs e)
        {
            PlayEpisode(e.Media);
        }

        /// <summary>
        /// Work is done on the thread pool to keep it off the UI thread. currentPodcast is read
        /// when the work item runs, not when it is queued, and must not be null then. CurrentIndex
        /// is set from IndexOf, which gives -1 when the media is not in the podcast's list.
        /// </summary>
        private void PlayEpisode(IMedia media)
        {
            ThreadPool.QueueUserWorkItem(state =>
            {
                // give control of playqueue BEFORE we plan to play a prefs-track
                // but don't burden the UI w/ this.
      DtModel.Instance.PlayQueue.Load(currentPodcast.Media, currentPodcast.Id, null);
                DtModel.Instance.PlayQueue.PlayNextOnEndOfPresentation = false;
                DtModel.Instance.PlayQueue.CurrentIndex = currentPodcast.Media.IndexOf(media);
            });
        }

        /// <summary>
        /// Same as PlayEpisode, but PlayNextOnEndOfPresentation is cleared before Load and the
        /// given index is used as is.
        /// </summary>
        private void PlayEpisodeAt(int index)
        {
            ThreadPool.QueueUserWorkItem(state =>
            {
                // give control of playqueue BEFORE we plan to play a prefs-track
                // but don't burden the UI w/ this.
                DtModel.Instance.PlayQueue.PlayNextOnEndOfPresentation = false;
      DtModel.Instance.PlayQueue.Load(currentPodcast.Media, currentPodcast.Id, null);
                DtModel.Instance.PlayQueue.CurrentIndex = index;
            }); 
        }

        /// <summary>
        /// Uses the dragged item when it is a list of media and the view's selection otherwise.
        /// Only episodes that are Downloaded and whose file exists go into the clipboard string;
        /// for example, three selected episodes with one still undownloaded give a string for two.
        /// </summary>
        void podcastView_ItemDragMedia(object sender, ItemDragEventArgs e)
        {
            IList<IMedia> mediaItems = e.Item as IList<IMedia> ?? podcastView.SelectedMedia;
            IList<IMedia> availableItems = new List<IMedia>();
            foreach (IMedia media in mediaItems)
            {
                if (media.Status == MediaStatus.Downloaded && MediaUtil.IsExistingFile(media))
                {
                    availableItems.Add(media);
                }
            }
            string mediaString = DTInject.Kernel.Get<DTClipboard>().CopyMediaItems(availableItems);
            podcastView.DoDragDrop(mediaString);
        }

        /// <summary>
        /// Only the PlaylistInDisguise rows of the all-subscriptions list are handled; the podcast
        /// is looked up by id under the collection lock and its sidebar node is selected.
        /// </summary>
        void podcastView_PodcastSelected(object sender, MediaEventArgs e)
        {
            var playlist = e.Media as PlaylistInDisguise;
            if (playlist != null)
            {
                IPodcast selectedPodcast;

                lock (podcastCollectionLock)
                {
          selectedPodcast = (IPodcast)podcastCollection[playlist.Id];
        }
                DTInject.Kernel.Get<SidebarLibraryController>().SelectPodcastNode(selectedPodcast.Id);
            }
        }
      
        /// <summary>
        /// Opens preferences directly on the subscriptions page.
        /// </summary>
        private static void podcastView_ShowPrefs(object sender, EventArgs e)
        {
            DTInject.Kernel.Get<PreferencesController>().StartFromPage(PreferencesPage.Subscriptions);
        }

        private void UnregisterEvents()
        {
            if (eventsRegistered)
            {
                subscriptionDialog.Subscribe -= subscriptionDialog_Subscribe;

                podcastView.ContextMenuOpening -=
                    podcastView_ContextMenuOpening;
                podcastView.DeleteItems -= podcastView_DeleteItems;
                podcastView.ViewModeChange -= podcastView_ViewModeChange;
                podcastView.UpdatePodcast -= podcastView_UpdatePodcast;

                podcastView.UnsubscribePodcast -= podcastView_UnsubscribePodcast;

                podcastView.Download -= podcastView_Download;

                podcastView.ShowSubscriptions -= podcastView_ShowSubscriptions;
                podcastView.ShowPrefs -= podcastView_ShowPrefs;
                podcastView.PodcastSelected -= podcastView_PodcastSelected;
                podcastView.ItemDragMedia -= podcastView_ItemDragMedia;

                downloader.EpisodeDownloadChanged -= downloader_EpisodeDownloadChanged;
                ((IPersistentMediaLibraryModel)podcastModel).LoadingStateChange -= OnLoadingStateChange;

                ((IPersistentMediaLibraryModel)podcastModel).UnregisterChangeListener(this);
                // Drops the collection reference when the controller is stopped.
                podcastCollection = null;
                eventsRegistered = false;
            }
        }
        #endregion

        #region Events for Model
        
        /// <summary>
        /// Only the Done state triggers the post-load step; other states are ignored.
        /// </summary>
        private void OnLoadingStateChange(object sender, LoadingStateEventArgs e)
        {
            if (e.LoadingState == LoadingState.Done)
            {
                OnLoadingDone();
            }
        }

        #endregion
        #region UI Code
        /// <summary>
        /// Called by <see cref="PodcastRegion"/> when the subscription dialog should be displayed.
        /// </summary>
        internal void ShowSubscriptionDialog()
        {
            subscriptionDialog.Show();
        }

        /// <summary>
        /// Called by <see cref="PodcastRegion"/> when a podcast needs to be displayed.
        /// </summary>
        /// <param name="sidebarLibraryItem">podcast to show or the subscriptions node for all podcasts</param>
        internal void ShowPodcast(ISidebarLibraryItem sidebarLibraryItem)
        {
            // This key identifies the subscriptions node, which shows every podcast instead of
            // one.
            if (sidebarLibraryItem.Key == "librarysubscriptionsnodekey")
            {
                // Collection of podcasts (normal playlist view)
                ShowAllSubscriptions();
                return;
            }
      // Any other item must carry an IPodcast in Data, otherwise the cast throws
      // InvalidCastException.
      ShowPodcast((IPodcast)sidebarLibraryItem.Data);
        }

        /// <summary>
        /// Clears currentPodcast so the view handlers act on the selection, forces Detail mode, and
        /// wraps each podcast in a PlaylistInDisguise so it can be listed as media. The Count read
        /// for the list capacity is taken outside the lock.
        /// </summary>
        private void ShowAllSubscriptions()
        {
            IList<IMedia> subscriptions = new List<IMedia>(podcastCollection.Count);

            currentPodcast = null;
            podcastView.SetViewMode(ListViewMode.Detail);
            lock (podcastCollectionLock)
            {
                foreach (IPodcast podcast in podcastCollection)
                {
                    subscriptions.Add(new PlaylistInDisguise(podcast));
                }
            }
            podcastView.ShowAllSubscriptions(subscriptions);
        }

        /// <summary>
        /// Uses the stored episode view mode, which podcastView_ViewModeChange saves.
        /// </summary>
        private void ShowPodcast(IPodcast podcast)
        {
            currentPodcast = podcast;
            podcastView.SetViewMode(userPreferencesModel.EpisodesViewMode);
            podcastView.ShowOnePodcast(currentPodcast);
        }

        #endregion
        #region View Events
          #region Unsubscribe
        /// <summary>
        /// Unsubscribes the shown podcast, or else the selected rows of the all-subscriptions list,
        /// after confirmation. With three rows selected the plural message is formatted with 3;
        /// with one, the singular message gets that podcast's name.
        /// </summary>
        private void podcastView_UnsubscribePodcast(object sender, EventArgs e)
        {
            IList<IPodcast> unsubscribeList = new List<IPodcast>(1);
            var title = Resources.ConfirmUnsubscribeTitle;
            string message;
            if (currentPodcast != null)
            {
                unsubscribeList.Add(currentPodcast);
                message = string.Format(CultureInfo.CurrentUICulture, Resources.ConfirmUnsubscribeMessage,
                                        currentPodcast.Name);
            }
            else
            {
                int items = podcastView.SelectedMedia.Count;
                // With nothing selected it returns before any dialog is shown.
                if (items < 1) return;
                foreach (IMedia podcast in podcastView.SelectedMedia)
                {
                    // In the all-subscriptions view each selected row is a PlaylistInDisguise, so
                    // the podcast is taken from its Playlist.
                    var podcastInList = (IPodcast)((PlaylistInDisguise)podcast).Playlist;
                    unsubscribeList.Add(podcastInList);
                }
                if (unsubscribeList.Count == 1)
                {
                    message = string.Format(CultureInfo.CurrentUICulture, Resources.ConfirmUnsubscribeMessage,
                                            unsubscribeList[0].Name);
                }
                else
                {
                    message = string.Format(CultureInfo.CurrentUICulture, Resources.ConfirmUnsubscribeMultipleMessage,
                                            items);
                }
            }
            bool deleteEpisodeFiles;
            if (ShowConfirmationDialog(title, message, out deleteEpisodeFiles))
            {
                // Each id is added once, before the roboter starts, so the deletion or failure
                // callback can always find and remove it.
                lock (unsubscribeHitList)
                {
                    foreach (IPodcast podcast in unsubscribeList)
                    {
                        if (!unsubscribeHitList.Contains(podcast.Id))
                        {
                            unsubscribeHitList.Add(podcast.Id);
                        }
                    }
                }
                // Progress is shown before Unsubscribe is called, so a quick callback cannot hide
                // it before it appears.
                podcastView.ShowUnsubscribeProgress();
                roboter.Unsubscribe(unsubscribeList, deleteEpisodeFiles);
            }
        }


        /// <summary>
        /// Shows a two-button dialog with a checkbox option inside a LightBox over the main form.
        /// The option's state is tracked through OptionSelected and copied out, and the method
        /// returns true only when the left (unsubscribe) button ends the dialog.
        /// </summary>
        private static bool ShowConfirmationDialog(string title, string message, out bool deleteEpisodeFiles)
        {
            var dialog = new TwoButtonDialog(title, message,
                // button captions
                Resources.UnsubscribeMenuItemCaption,
                Resources.CancelCaption,
                Resources.AlsoDeleteEpisodes);

            bool optionChecked = false;
            dialog.OptionSelected += (sender, e) => { optionChecked = ((TwoButtonDialog) sender).OptionChecked; };
            var box = new LightBox(DTInject.Kernel.Get<IMainFormView>());
            TriState ts = box.ShowLightBox(dialog, dialog.btnLeft, dialog.btnRight);
            deleteEpisodeFiles = optionChecked;
            return (ts == TriState.Left);
        }
        #endregion

        /// <summary>
        /// Refreshes the shown podcast; in the all-subscriptions view it refreshes the selected
        /// podcasts, or all of them through the overload without arguments when nothing is
        /// selected.
        /// </summary>
        void podcastView_UpdatePodcast(object sender, EventArgs e)
        {
            if (currentPodcast != null)
            {
                roboter.ManualUpdate(new List<IPodcast>{currentPodcast});
            }
            else
            {
                ICollection<IMedia> selectedMedia = podcastView.SelectedMedia;
                if (selectedMedia.Count > 0)
                {
                    IList<IPodcast> selectedPodcasts = new List<IPodcast>(selectedMedia.Count);
                    foreach (IMedia media in selectedMedia)
                    {
                        selectedPodcasts.Add((IPodcast) ((PlaylistInDisguise) media).Playlist);
                    }

                    roboter.ManualUpdate(selectedPodcasts);
                }
                else
                {
                    roboter.ManualUpdate();
                }
            }
        }


        /// <summary>
        /// Both handlers are detached first so the finished command no longer calls back here. The
        /// singular token is used only when the command lists exactly one podcast; controls are
        /// enabled again after the warning.
        /// </summary>
        private void updateCmd_CommandError(object sender, ExceptionEventArgs e)
        {
            var updateCmd = (UpdateSubscriptionsCommand)sender;
            updateCmd.CommandError -= updateCmd_CommandError;
            updateCmd.Completed -= updateCmd_Completed;

            var message = (updateCmd.Podcasts != null && updateCmd.Podcasts.Count == 1)
                                  ? Resources.PodcastViewPodcastToken
                                  : Resources.PodcastViewPodcastsToken;
            string title = string.Format(CultureInfo.CurrentUICulture, Resources.PodcastViewUpdateFailedDialogTitle, message);

            string dmessage = string.Format(CultureInfo.CurrentUICulture, "{0}\n{1}",
                                            Resources.PodcastViewUpdateFailedDialogMessage,
                                            Resources.PleaseTryAgainLater);

            podcastView.ShowWarningDialog(title, dmessage);

            podcastView.SetControlsEnabled(true);
        }

        /// <summary>
        /// Detaches both handlers, then warns only when some updates failed. For two failures named
        /// A and B the names line reads 'A', 'B' and the plural token fills the title.
        /// </summary>
        private void updateCmd_Completed(object sender, EventArgs e)
        {
            var updateCmd = (UpdateSubscriptionsCommand)sender;
            updateCmd.CommandError -= updateCmd_CommandError;
            updateCmd.Completed -= updateCmd_Completed;

            // check for failed downloads
            int count = updateCmd.FailedUpdates.Count;
            if (count > 0)
            {
                var message = count == 1 ? Resources.PodcastViewPodcastToken : Resources.PodcastViewPodcastsToken;
                string title = string.Format(CultureInfo.CurrentUICulture, Resources.PodcastViewUpdateFailedDialogTitle, message);
                var plistNames = new string[count];
                for (int i = 0; i < count; i++)
                {
                    plistNames[i] = string.Format(CultureInfo.CurrentUICulture, "'{0}'", updateCmd.FailedUpdates[i].Name);
                }
                string names = string.Join(", ", plistNames);
                // The token held in message is replaced here by the full sentence built from it.
                message = string.Format(CultureInfo.CurrentUICulture, Resources.PodcastViewUpdateFailedDialogSpecificMessage, message);

                var dmessage = string.Format(CultureInfo.CurrentUICulture, "{0}\n{1}\n\n{2}", message, names, Resources.PleaseTryAgainLater);

                podcastView.ShowWarningDialog(title, dmessage);
            }

            podcastView.SetControlsEnabled(true);
        }

        /// <summary>
        /// Builds the context menu from the clicked row. Podcast rows get Unsubscribe and Refresh.
        /// Episode rows get entries that depend on the episode's status when one item is selected,
        /// or on the filtered selection when several are. With nothing selected no episode entries
        /// are added.
        /// </summary>
        private void podcastView_ContextMenuOpening(object sender, ContextMenuOpeningEventArgs e)
        {
            
            ICollection<IMedia> selectedMedia = podcastView.SelectedMedia;
            var podcast = e.TargetMedia as PlaylistInDisguise;
            if (podcast != null)
            {
                var unsubscribeMenuItem = CommonControlsFunctions.CreateMenuItem(Resources.UnsubscribeMenuItemCaption, null, podcastView_UnsubscribePodcast);
                e.ContextMenu.Items.Add(unsubscribeMenuItem);
                var updateMenuItem = CommonControlsFunctions.CreateMenuItem(Resources.RefreshMenuItemCaption,
                                                              null, podcastView_UpdatePodcast);
                e.ContextMenu.Items.Add(updateMenuItem);
                return;
            }

            var options = e.TargetMedia as IPodcastMedia;
            if (options == null)
            {
                return;
            }
            if (selectedMedia.Count == 1)
            {
                // Only one of cancel or download is offered: cancel while the episode is
                // Downloading or PendingDownload, download for any other status except Downloaded.
                if (options.Status == MediaStatus.Downloading || options.Status == MediaStatus.PendingDownload)
                {
                    var cancelMenuItem = CommonControlsFunctions.CreateMenuItem(Resources.CancelDownload, new []{options}, OnHandleCancel);
                    e.ContextMenu.Items.Add(cancelMenuItem);
                }
                else if (options.Status != MediaStatus.Downloaded)
                {
                    var downloadMenuItem = CommonControlsFunctions.CreateMenuItem(Resources.DownloadPodcast, new[] { options }, OnHandleDownload);
                    e.ContextMenu.Items.Add(downloadMenuItem);
                }

                if (options.Status == MediaStatus.Downloaded)
                {
                    var deleteMenuItem = CommonControlsFunctions.CreateMenuItem(Resources.DeletePodcast,  new []{options}, OnHandleDelete);
                    e.ContextMenu.Items.Add(deleteMenuItem);
                }

                // The automation toggle appears only when automatic download is not disabled, a
                // single podcast with an enabled subscription preference is shown, and the episode
                // is Downloaded or Undownloaded. The caption differs between the two, but the
                // checked state is AllowAutoDelete in both.
                if (!userPreferencesModel.DisableAutoSubscriptionDownload
                    && currentPodcast != null && currentPodcast.SubscriptionPreference.Enabled &&
                    (options.Status == MediaStatus.Downloaded || options.Status == MediaStatus.Undownloaded))
                {
                    string title = options.Status == MediaStatus.Downloaded
                                           ? Resources.PodcastMenuItemAllowAutoDelete
                                           : Resources.PodcastMenuItemAllowAutoDownload;
                    var toggleMenuItem = CommonControlsFunctions.CreateMenuItemCheckable(title, options,
                                                                      OnToggleAutomation,
                                                                      options.AllowAutoDelete);
                    e.ContextMenu.Items.Add(toggleMenuItem);
                }
            }
            else if (selectedMedia.Count > 1)
            {
                // Several selected: Undownloaded and Failed episodes can be downloaded together,
                // and Downloaded ones deleted together; each entry is added only when its filtered
                // list is not empty.
                var itemsToDownload = MediaUtil.FilterByStatus(selectedMedia, status => 
                    status == MediaStatus.Undownloaded || status == MediaStatus.Failed);
                if (itemsToDownload.Count > 0)
                {
                    var downloadMenuItem = CommonControlsFunctions.CreateMenuItem(Resources.DownloadSelectedPodcasts,
                                                                      itemsToDownload, OnHandleDownload);
                    e.ContextMenu.Items.Add(downloadMenuItem);
                }

                var itemsToDelete = MediaUtil.FilterByStatus(selectedMedia, status => status == MediaStatus.Downloaded);
                if (itemsToDelete.Count > 0)
                {
                    var deleteMenuItem = CommonControlsFunctions.CreateMenuItem(Resources.DeleteSelectedPodcasts, itemsToDelete, OnHandleDelete);
                    e.ContextMenu.Items.Add(deleteMenuItem);
                }
            }
        }

        /// <summary>
        /// The menu Tag holds an int index into the current podcast's media.
        /// </summary>
        private void OnHandlePlay(object sender, EventArgs e)
        {
            var menu = (ToolStripMenuItem)sender;
            int index = (int)menu.Tag;
            PlayEpisodeAt(index);
        }

        /// <summary>
        /// The Tag holds the media array or filtered list set when the menu item was created.
        /// </summary>
        private static void OnHandleDelete(object sender, EventArgs e)
        {
            var menu = (ToolStripMenuItem) sender;
            var tracks = (IEnumerable<IMedia>) menu.Tag;
            UndownloadPodcasts(tracks);
        }

        private void OnHandleCancel(object sender, EventArgs e)
        {
            var menu = (ToolStripMenuItem)sender;
            var tracks = (IEnumerable<IMedia>)menu.Tag;
            CancelDownload(tracks);
        }

        private void OnHandleDownload(object sender, EventArgs e)
        {
            var menu = (ToolStripMenuItem)sender;
            var tracks = (IEnumerable<IMedia>)menu.Tag;
            Download(tracks);
        }

        /// <summary>
        /// Here the Tag holds a single IMedia rather than a list.
        /// </summary>
        private void OnToggleAutomation(object sender, EventArgs e)
        {
            var menu = (ToolStripMenuItem)sender;
            var tracks = (IMedia)menu.Tag;
            ToggleAutomation(tracks);
        }

        /// <summary>
        /// Only applies while one podcast is shown; the new mode is stored and saved so ShowPodcast
        /// uses it next time, and the all-subscriptions list stays in Detail.
        /// </summary>
        private void podcastView_ViewModeChange(object sender, ViewModeEventArgs e)
        {
            if (currentPodcast != null)
            {
                podcastView.ViewMode = e.NewViewMode;
                userPreferencesModel.EpisodesViewMode = e.NewViewMode;
                userPreferencesModel.SaveAndNotifyIfDirty();
            }
        }

        private void podcastView_DeleteItems(object sender, EventArgs e)
        {
            UndownloadPodcasts(podcastView.SelectedMedia);
        }

        /// <summary>
        /// Every item is cast to IPodcastMedia, so another media type throws InvalidCastException.
        /// Only Downloaded tracks are kept; the plural texts are used only when more than one track
        /// remains. After confirmation the removal command runs on the thread pool.
        /// </summary>
        private static void UndownloadPodcasts(IEnumerable<IMedia> mediaToDelete)
        {
            string title, message;

            IList<IPodcastMedia> tracksToRemove = new List<IPodcastMedia>();

            // filter out non-downloaded
            foreach (IPodcastMedia t in mediaToDelete)
            {
                if (t.Status == MediaStatus.Downloaded)
                {
                    tracksToRemove.Add(t);
                }
            }

            if (tracksToRemove.Count > 1)
            {
                message = string.Format(CultureInfo.CurrentUICulture,
                                        Resources.RemoveEpisodesMessage, tracksToRemove.Count);
                title = Resources.RemoveEpisodesTitle;
            }
            else
            {
                message = Resources.RemoveEpisodeMessage;
                title = Resources.RemoveEpisodeTitle;
            }

            if (CommonDesktopFunctions.ShowActionDialog(title, message, Resources.RemoveCaption))
            {
                var command = new UnDownloadPodcastMediaCommand(tracksToRemove);
                ThreadPool.QueueUserWorkItem(state => command.Execute());
            }
        }

        private void podcastView_CancelDownload(object sender, MediaListEventArgs e)
        {
            CancelDownload(e.Media);
        }

        /// <summary>
        /// Only Downloading or PendingDownload episodes are passed to the downloader; unlike
        /// Download, this runs on the calling thread.
        /// </summary>
        private void CancelDownload(IEnumerable<IMedia> mediaList)
        {
            foreach (IPodcastMedia media in mediaList)
            {
                // Pop off the downloader queue, cancel current download
                if (media.Status == MediaStatus.Downloading || media.Status == MediaStatus.PendingDownload)
                {
                    downloader.CancelDownload(media);
                }
            }
        }

        private void podcastView_Download(object sender, MediaListEventArgs e)
        {
            Download(e.Media);
        }

        /// <summary>
        /// Runs on the thread pool and starts only Undownloaded or Failed episodes, passing
        /// currentPodcast as it is when the work item runs.
        /// </summary>
        private void Download(IEnumerable<IMedia> mediaList)
        {
            ThreadPool.QueueUserWorkItem(state =>
            {
                foreach (IPodcastMedia media in mediaList)
                {
                    if (media.Status == MediaStatus.Undownloaded || media.Status == MediaStatus.Failed)
                    {
                        downloader.StartDownload(media, currentPodcast, true);
                    }
                }
            });
        }

        /// <summary>
        /// The flag is flipped in memory at once and stored in the background; any error from
        /// Update is swallowed, so the stored value can then differ from the in-memory one.
        /// </summary>
        private void ToggleAutomation(IMedia media)
        {
            media.AllowAutoDelete = !media.AllowAutoDelete;
            ThreadPool.QueueUserWorkItem(state =>
            {
                try
                {
                    ((IPersistentMediaLibraryModel)podcastModel).Update(media, false);
                }
                catch
                {
                    // suppress errors
                }
            });
        }

        private static void podcastView_ShowSubscriptions(object sender, EventArgs e)
        {
            DTInject.Kernel.Get < SidebarLibraryController>().SelectSubscriptionsNode();
        }

        /// <summary>
        /// The dialog shows busy first. A feed URL that Uri rejects shows an error, clears busy and
        /// stops there; otherwise the subscribe command runs on the thread pool and its handlers
        /// detach themselves in both outcomes.
        /// </summary>
        private void subscriptionDialog_Subscribe(object sender, SubscriptionEventArgs e)
        {
            subscriptionDialog.ShowBusy();
            Uri feed;
            try
            {
                feed = new Uri(e.FeedUrl);
            }
            catch (UriFormatException)
            {
                subscriptionDialog.ShowError(Resources.LinkFormatNotValid);
                subscriptionDialog.HideBusy();
                return;
            }
            var command = new SubscribePodcastCommand(feed, podcastModel);
            command.Completed += OnSubscriptionCompleted;
            command.CommandError += OnSubscriptionError;
            ThreadPool.QueueUserWorkItem(state => command.Execute());
        }

        /// <summary>
        /// On error the busy state is cleared and the dialog stays open without a message.
        /// </summary>
        private void OnSubscriptionError(object sender, ExceptionEventArgs e)
        {
            var command = (SubscribePodcastCommand) sender;
            command.Completed -= OnSubscriptionCompleted;
            command.CommandError -= OnSubscriptionError;
            subscriptionDialog.HideBusy();
        }

        private void OnSubscriptionCompleted(object sender, EventArgs e)
        {
            var command = (SubscribePodcastCommand) sender;
            command.Completed -= OnSubscriptionCompleted;
            command.CommandError -= OnSubscriptionError;
            subscriptionDialog.HideBusy();
            // Success closes the dialog, and the two known failure states show their text in it;
            // any other status throws ArgumentOutOfRangeException from this handler.
            switch (command.SubscriptionStatus)
            {
                case SubscriptionStatus.Success:
                    subscriptionDialog.Close();
                    break;
                case SubscriptionStatus.AlreadySubscribed:
                    subscriptionDialog.ShowError(" Already subscribed");
                    break;
                case SubscriptionStatus.Fail:
                    subscriptionDialog.ShowError(" Failed to subscribe");
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        #endregion

        /// <summary>
        /// Runs its body once under lockObject: the view is told loading is done, a subscription
        /// given on the command line is subscribed, downloads are enabled and the automatic roboter
        /// is started.
        /// </summary>
        private void OnLoadingDone()
        {
            lock (lockObject)
            {
                if (!completedPostLoading)
                {
                    podcastView.LoadingDone();
                    var cmd = DTInject.Kernel.Get<ICommandLine>();
                    if (!string.IsNullOrEmpty(cmd.StartupSubscription))
                    {
                        SubscribePodcastCommand.SimpleSubscribe(cmd.StartupSubscription);
                    }
                    
                    podcastView.EnableDownload();
                   
                    roboter.StartCommand();
                   
                    completedPostLoading = true;
                    ErrorLog.Default.WriteMessage("Started automatic subscription processing...");
                }
            }
        }

        #region Media Listener implementation
        /// <summary>
        /// Non-podcast media are ignored. The owning podcast is found by scanning the collection,
        /// and the episode is added to the view only when that podcast is the one shown.
        /// </summary>
        public void CreatedMedia(IMedia media, LoadingState loadingState)
        {
            if (!(media is IPodcastMedia))
            {
                return;
            }
            IPodcast newMedia = GetPodcastFor(media);

            if (newMedia != null && currentPodcast != null && currentPodcast.Id.Equals(newMedia.Id))
            {
                        podcastView.AddMedia(media);
                    
            }
        }
        

        /// <summary>
        /// Same ownership check as CreatedMedia; only episodes of the shown podcast are refreshed.
        /// </summary>
        public void UpdatedMedia(IMedia media, LoadingState loadingState)
        {
            if (!(media is IPodcastMedia))
            {
                return;
            }
            IPodcast newMedia = GetPodcastFor(media);

            if (newMedia != null && currentPodcast != null && currentPodcast.Id.Equals(newMedia.Id))
                {
                        podcastView.UpdateView(media, true);
                    
                }
        }
        

        /// <summary>
        /// Unlike creation and update, removal is passed to the view without checking which podcast
        /// owns the episode.
        /// </summary>
        public void DeletedMedia(IMedia media, LoadingState loadingState)
        {
            if (!(media is IPodcastMedia))
            {
                return;
            }
            podcastView.RemoveMedia(media);
        }
        #endregion

        #region IPlaylistChangeListener Members

        /// <summary>
        /// The collection keeps one entry per id, but the view is sent the wrapper even when the id
        /// was already present.
        /// </summary>
        public void CreatedPlaylist(IPlaylist playlist, LoadingState loadingState)
        {
            if (!(playlist is IPodcast))
            {
                return;
            }
            lock (podcastCollectionLock)
            {
                if (!podcastCollection.ContainsKey(playlist.Id))
                {
                    podcastCollection.Add(playlist);
                }
            }
            podcastView.AddMedia(new PlaylistInDisguise(playlist));
        }

        /// <summary>
        /// After replacing the entry, the all-subscriptions list is rebuilt when it is showing;
        /// otherwise the shown podcast is redrawn only if it is the one that changed.
        /// </summary>
        public void UpdatedPlaylist(IPlaylist playlist, LoadingState loadingState)
        {
            if (!(playlist is IPodcast))
            {
                return;
            }
            lock (podcastCollectionLock)
            {
                podcastCollection.Replace(playlist);
            }
            if (currentPodcast == null)
            {
                ShowAllSubscriptions();
                return;
            }

            if (playlist.Id.Equals(currentPodcast.Id))
            {
                ShowPodcast((IPodcast)playlist); // sorta a hack
            }
        }

        /// <summary>
        /// Removes the podcast from the collection and the view, then clears its
        /// pending-unsubscribe id so the progress can be hidden.
        /// </summary>
        public void DeletedPlaylist(IPlaylist playlist, LoadingState loadingState)
        {
            if (!(playlist is IPodcast))
            {
                return;
            }
            lock (podcastCollectionLock)
            {
                if (podcastCollection.ContainsKey(playlist.Id))
                {
                    podcastCollection.Remove(playlist);
                }
            }
            podcastView.RemoveMedia(new PlaylistInDisguise(playlist));
            OnUnsubscribeUpdate(playlist.Id);
        }
        #endregion

        #region Utility methods
        /// <summary>
        /// Scans every episode of every podcast under the collection lock and returns the first
        /// playlist holding a track with the same id, or null. An episode is found only once it is
        /// already in its podcast's Media list.
        /// </summary>
        private IPodcast GetPodcastFor(IIdHolder newMedia)
        {
            lock (podcastCollectionLock)
            {
                foreach (IPlaylist playlist in podcastCollection)
                {
                    foreach (IMedia track in playlist.Media)
                    {
                        if (track.Id == newMedia.Id)
                        {
                            return (IPodcast)playlist;
                        }
                    }
                }
            }

            return null;
        }
        #endregion
    }
}
