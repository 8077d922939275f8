/*
 * Runs the music store pane. It builds the store view and one controller per store page, and it
 * turns every navigation, paging, click and history step into a call to ShowStoreView.
 * ShowStoreView cancels the search in flight, stops the outgoing page's controller, and queues a
 * new search command on the thread pool while a progress indicator shows. When that command
 * completes, its handler records a history step (unless history is being replayed), starts the
 * target page's controller with the results and switches the view. Buying needs authentication: an
 * item chosen while signed out is held in SelectedStoreItem until OnAuthEnd.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using LanviRo.Desktop.Classes;
using LanviRo.Infrastructure;
using LanviRo.Desktop.Controls;
using LanviRo.Desktop.Interfaces;
using LanviRo.Desktop.Views;
using LanviRo.Infrastructure.Themes;
using Solbenex.Components.Common;
using System.Threading;
using System.ComponentModel;
using LanviRo.Desktop.Command;

namespace LanviRo.Desktop.Controllers
{
    class StoreController : DisposableBase, IController
	{
        /// <summary>
        /// Page size for a term search that returns songs only; SearchTracks and
        /// OnSearchTracksCompleted both use it, so the request and the page count stay in step.
        /// </summary>
        const int SearchTracksPageSize = 50;
        /// <summary>
        /// The Albums page uses this size both for top albums and for an album term search.
        /// </summary>
        const int SearchTopAlbumsPageSize = 18;
        const int SearchTopSongsPageSize = 50;
        /// <summary>
        /// The front page requests this many albums and this many tracks, each from offset 1;
        /// SearchMusicPageSize serves both halves of the SearchResults page.
        /// </summary>
        const int SearchTopMusicPageSize = 6;
        const int SearchMusicPageSize = 10;

        /// <summary>
        /// Top-chart paging takes its page count from these fixed totals, not from the results:
        /// GetItemCount(400, 18) gives 23 album pages and GetItemCount(400, 50) gives 8 song pages.
        /// </summary>
        const int MaxTopAlbums = 400;
        const int MaxTopTracks = 400;


        #region Private members

        IStoreView storeView;
        /// <summary>
        /// Starts as FrontPage, the enum's default value. That is why the constructor's first
        /// ShowStoreView call can look this key up in StoreControllers and Stop it.
        /// </summary>
        StoreViewType currentStoreViewType;
        /// <summary>
        /// Lets ShowStoreView, OnStoreDeselecting and Dispose reach the current controller or every
        /// controller without knowing its type; the constructor fills one entry for each of the
        /// five StoreViewType values.
        /// </summary>
        readonly IDictionary<StoreViewType, IController> StoreControllers = 
            new Dictionary<StoreViewType, IController>();
        readonly PurchaseManager purchaseManager;
        readonly Purchaser purchaser;
        readonly TopMusicController frontPageController;
        readonly TopMusicController topAlbumsController;
        readonly TopMusicController searchResultsController;
        readonly AlbumDetailsController albumDetailsController;
        readonly SongListController songListController;
        readonly StoreAuthController authController;
        /// <summary>
        /// The single search in flight. ShowStoreView sets it, and every Completed, Canceled and
        /// CommandError handler clears it.
        /// </summary>
        SearchCommand currentCommand;
        /// <summary>
        /// Item the user tried to buy while not authenticated; it is kept through the
        /// authentication flow and used or discarded in OnAuthEnd.
        /// </summary>
        ThemeManager.IStoreItem SelectedStoreItem;

        #endregion

        public UserControl ViewControl
        {
            // After Dispose, storeView is null, so this returns null instead of throwing.
            get { return (UserControl)storeView; }
        }

        #region Constructor / Destructor

        public StoreController()
		{
            // The view must exist first because each page controller below wraps the control that
            // GetControl returns for its page; each cast throws InvalidCastException if a page is
            // hosted by another control type.
            storeView = new StoreView();
            storeView.SignInSignOut += OnSignInSignOut;
		    storeView.Search += OnSearch;
            storeView.Home += OnHome;
            
            var sidebar = DTInject.Kernel.Get<Sidebar>();
            // Lets preview playback be stopped when the store loses its sidebar selection.
            sidebar.StoreDeselecting += OnStoreDeselecting;

            purchaseManager = new PurchaseManager();
            purchaser = new Purchaser(purchaseManager);
            authController = new StoreAuthController();
            authController.AuthStateChanged += OnAuthStateChanged;
            authController.AuthEnd += OnAuthEnd;

            // Called after both auth handlers are attached, so any AuthStateChanged raised during
            // Init reaches OnAuthStateChanged and sets the sign-in text.
            authController.Init();

            // The front page and the search results page use the same controller type and the same
            // six handlers, so see-all links, clicks and buys act alike on both.
            frontPageController = new TopMusicController(
                (TopMusicControl)storeView.GetControl(StoreViewType.FrontPage), 
                purchaseManager);
            frontPageController.SeeAllAlbums += OnSeeAlbums;
            frontPageController.SeeAllSongs += OnSeeSongs;
            frontPageController.AlbumClick += OnAlbumASINClick;
            frontPageController.SongClick += OnSongClick;
            frontPageController.BuyTrack += OnBuyTrack;
            frontPageController.BuyAlbum += OnBuyAlbum;

            searchResultsController = new TopMusicController(
                (TopMusicControl)storeView.GetControl(StoreViewType.SearchResults), purchaseManager);
            searchResultsController.SeeAllAlbums += OnSeeAlbums;
            searchResultsController.SeeAllSongs += OnSeeSongs;
            searchResultsController.AlbumClick += OnAlbumASINClick;
            searchResultsController.SongClick += OnSongClick;
            searchResultsController.BuyTrack += OnBuyTrack;
            searchResultsController.BuyAlbum += OnBuyAlbum;

            // The Albums page pages through OnGoToAlbumPage and has no see-all or song-click
            // wiring.
            topAlbumsController = new TopMusicController(
                (TopMusicControl)storeView.GetControl(StoreViewType.Albums), purchaseManager);
            topAlbumsController.AlbumClick += OnAlbumASINClick;
            topAlbumsController.GoToPage += OnGoToAlbumPage;
            topAlbumsController.BuyTrack += OnBuyTrack;
            topAlbumsController.BuyAlbum += OnBuyAlbum;

            albumDetailsController = new AlbumDetailsController(
                (AlbumDetailsControl)storeView.GetControl(StoreViewType.AlbumDetails), purchaseManager);
            albumDetailsController.BuyTrack += OnBuyTrack;
            albumDetailsController.AlbumClick += OnAlbumASINClick;
            albumDetailsController.BuyAlbum += OnBuyAlbum;

            // Paging here goes through OnGoToPage, which keeps the SongList page and the event's
            // term; an empty term stays on top songs and a non-empty one stays on track search.
            songListController = new SongListController(
                (SonglistContainerControl)storeView.GetControl(StoreViewType.SongList), purchaseManager);
            songListController.BuyTrack += OnBuyTrack;
            songListController.GoToPage += OnGoToPage;
            songListController.AlbumClick += OnAlbumASINClick;

            // These entries must exist before the ShowStoreView call below, because it calls Stop
            // on the entry for currentStoreViewType.
            StoreControllers[StoreViewType.FrontPage] = frontPageController;
            StoreControllers[StoreViewType.Albums] = topAlbumsController;
            StoreControllers[StoreViewType.SearchResults] = searchResultsController;
            StoreControllers[StoreViewType.AlbumDetails] = albumDetailsController;
            StoreControllers[StoreViewType.SongList] = songListController;

            storeView.HistoryController.HistoryNavigated += History_HistoryNavigated;

            // isNavigatingHistory is false, so the completion handler records the front page as
            // the first history step.
            ShowStoreView(StoreViewType.FrontPage, string.Empty, 0, false);
        }

        #endregion

        public void Start()
        {
        }

        public void Stop()
        {
        }

        void History_HistoryNavigated(object sender, EventArgs e)
        {
            // The cast holds because every step added to this history comes from this class as a
            // HistoryItem. Passing true makes the completion handler skip AddNewStep, so a
            // replayed step is not pushed again.
            var historyValue = (HistoryItem)storeView.HistoryController.CurrentHistoryValue;

            ShowStoreView(historyValue.StoreViewType, historyValue.SearchTerm, historyValue.PageNumber, true);
        }

        /// <summary>
        /// pageNumber is 1-based for the paged Albums and SongList pages and is ignored for
        /// FrontPage, SearchResults and AlbumDetails. For AlbumDetails, searchTerm carries the
        /// album ASIN.
        /// </summary>
        void ShowStoreView(StoreViewType storeViewType, string searchTerm, int pageNumber, 
            bool isNavigatingHistory)
        {
            //If there was a command running, cancel it:
            if (null != currentCommand)
            {
                // Only one command is tracked at a time; the old one gets Cancel and its reference
                // is dropped before a new one is created.
                currentCommand.Cancel();
                currentCommand = null;
            }

            // The outgoing page's controller is stopped even when the new page has the same type,
            // for example when paging from Albums page 2 to page 3.
            StoreControllers[currentStoreViewType].Stop();
            currentStoreViewType = storeViewType;

            //Execute the given command:
            switch (storeViewType)
            {
                case StoreViewType.FrontPage:
                    currentCommand = SearchFrontPage(isNavigatingHistory);
                    break;
                case StoreViewType.Albums:
                    // An empty term means top albums. Otherwise this is a term search with
                    // tracksPageSize 0, and OnSearchMusicCompleted uses that 0 to send the results
                    // to the Albums page.
                    if (string.IsNullOrEmpty(searchTerm))
                    {
                        currentCommand = SearchTopAlbums(SearchTopAlbumsPageSize, pageNumber,
                                                         isNavigatingHistory);
                    }
                    else
                    {
                        currentCommand = SearchMusic(searchTerm, 0, 0, SearchTopAlbumsPageSize, pageNumber,
                                                     isNavigatingHistory);
                    }
                    break;
                case StoreViewType.SearchResults:
                    // Both halves ask for 10 items from page 1; the pageNumber argument is not
                    // used for this page.
                    currentCommand = SearchMusic(searchTerm, SearchMusicPageSize, 1, SearchMusicPageSize, 1,
                                                                          isNavigatingHistory);
                    break;
                case StoreViewType.AlbumDetails:
                    currentCommand = SearchAlbumsDetails(searchTerm, isNavigatingHistory);
                    break;
                case StoreViewType.SongList:
                    //Top Songs
                    if (string.IsNullOrEmpty(searchTerm))
                    {
                        // An empty term lists top songs; a term runs SearchTracks, a search for
                        // tracks only.
                        currentCommand = SearchTopSongs(SearchTopSongsPageSize, pageNumber, isNavigatingHistory);
                    }
                        //Songs Search results
                    else
                    {
                        currentCommand = SearchTracks(searchTerm, pageNumber, isNavigatingHistory);
                    }
                    break;
                default:
                    // Any value outside the five known page types throws here, after the old
                    // command was cancelled and the old controller stopped.
                    throw new ArgumentOutOfRangeException("storeViewType");
            }
        }

        void OnGoToAlbumPage(object sender, GoToPageEventArgs e)
        {
            // Keeping e.SearchTerm means the next page of an album search stays a search rather
            // than falling back to top albums; OnGoToPage does the same for songs.
            ShowStoreView(StoreViewType.Albums, e.SearchTerm, e.Page, false);
        }

        void OnGoToPage(object sender, GoToPageEventArgs e)
        {
            ShowStoreView(StoreViewType.SongList, e.SearchTerm, e.Page, false);
        }

        void OnBuyTrack(object sender, TrackEventArgs e)
        {
            // When not signed in, the item is remembered, authentication starts with the item's
            // ASIN, and the method returns; OnAuthEnd carries on with the purchase.
            if (!authController.IsAuthenticated)
            {
                SelectedStoreItem = e.Track;
                authController.Start(e.Track.ASIN);
                return;
            }
            
            // Did and ServiceToken are read from authController at the moment of the call.
            purchaser.P(e.Track, authController.Did,authController.ServiceToken);
        }

        void OnBuyAlbum(object sender, AlbumEventArgs e)
        {
            if (!authController.IsAuthenticated)
            {
                // Same deferral as OnBuyTrack, with the album as the pending item.
                SelectedStoreItem = e.Album;
                authController.Start(e.Album.ASIN);
                return;
            }
            
            purchaser.P(e.Album, authController.Did, authController.ServiceToken);
        }

        void OnAuthEnd(object sender, EventArgs e)
        {
            var mainForm = DTInject.Kernel.Get<IMainFormView>();
            // The main form is shown again once the authentication flow ends, whatever its
            // outcome.
            mainForm.Show();
            // A pending item goes on to the purchaser only if authentication succeeded.
            if (authController.IsAuthenticated && null != SelectedStoreItem)
            {
                purchaser.P(SelectedStoreItem, authController.Did, authController.ServiceToken);
            }

            // Cleared in every case, so an abandoned sign-in does not carry the item into a later,
            // unrelated one.
            SelectedStoreItem = null;
        }

		void OnHome(object sender, EventArgs e)
		{
            ShowStoreView(StoreViewType.FrontPage, string.Empty, 0, false);
		}
		
        void OnSearch(object sender, SearchTextEventArgs e)
		{
            // Always page 1; IsNavigatingHistory comes from the view's event, so a search replayed
            // by the view does not add a second history step.
            ShowStoreView(StoreViewType.SearchResults, e.SearchText, 1, e.IsNavigatingHistory);
		}

        void OnSeeSongs(object sender, SeeAllEventArgs e)
        {
            // See-all always opens page 1 and carries the term: an empty term from the front page
            // opens top songs, and a term from search results opens the track search.
            ShowStoreView(StoreViewType.SongList, e.SearchTerm, 1, false);
        }

        void OnSeeAlbums(object sender, SeeAllEventArgs e)
        {
            // The same rule for albums: an empty term opens top albums, and a term opens the
            // album-only search.
            ShowStoreView(StoreViewType.Albums, e.SearchTerm, 1, false);
        }

        void OnAlbumASINClick(object sender, AlbumASINEventArgs e)
        {
            // The ASIN travels in the searchTerm parameter, which SearchAlbumsDetails takes as the
            // album to load.
            ShowStoreView(StoreViewType.AlbumDetails, e.ASIN, 0, false);
        }

        void OnSongClick(object sender, TrackEventArgs e)
        {
            // A song click opens the details page of the album that contains the track.
            ShowStoreView(StoreViewType.AlbumDetails, e.Track.AlbumASIN, 0, false);
        }

        #region Store Deselecting

        /// <summary>
        /// e.Cancel is never set, so deselection always goes ahead; only a current page controller
        /// that implements IPlayerController has its playback stopped.
        /// </summary>
        void OnStoreDeselecting(object sender, CancelEventArgs e)
        {
            //Pause current preview, if any:
            if (StoreControllers[currentStoreViewType] is IPlayerController)
            {
                ((IPlayerController)StoreControllers[currentStoreViewType]).StopPlayback();
            }
        }

        #endregion

        #region Deferred commands (Tracks, Albums Details, Top albums, Tracks playlist, Albums playlist)

        #region Search Products

        /// <summary>
        /// Each Search* method follows the same pattern: the handlers are attached before Execute
        /// is queued, so no outcome can fire unobserved. Album size and page are 0 here, so only
        /// tracks are requested.
        /// </summary>
        SearchCommand SearchTracks(string searchTerm, int pageNumber, bool isNavigatingHistory)
        {
            var searchMusicCommand = new SearchMusicCommand(searchTerm, SearchTracksPageSize, 
                pageNumber, 0, 0, isNavigatingHistory);
            searchMusicCommand.Completed += OnSearchTracksCompleted;
            searchMusicCommand.Canceled += OnSearchCanceled;
            searchMusicCommand.CommandError += OnSearchError;
            storeView.ShowProgress();
            // Execute runs on a thread-pool thread. The command is returned so ShowStoreView can
            // keep it in currentCommand and cancel it later.
            ThreadPool.QueueUserWorkItem((state) => searchMusicCommand.Execute());

            return searchMusicCommand;
        }

        void OnSearchTracksCompleted(object sender, EventArgs e)
        {
            currentCommand = null;

            var command = (SearchMusicCommand)sender;
            storeView.HideProgress();
            
            // History grows only on fresh navigation; replays reuse the existing step.
            if (!command.IsNavigatingHistory)
            {
                storeView.HistoryController.AddNewStep(new HistoryItem(
                    StoreViewType.SongList, command.SearchTerm, command.TracksPageNumber));
            }

            using (new SuspendRedraw((Control)storeView))
            {
                // Pages are rounded up: a TotalCount of 120 gives GetItemCount(120, 50) = 3.
                int totalPages = GetItemCount(command.Tracks.TotalCount, SearchTracksPageSize);
                songListController.Start(command.Tracks, command.SearchTerm, 
                    command.TracksPageNumber, totalPages);
                storeView.ShowStoreView(StoreViewType.SongList, command.SearchTerm);
            }
        }

        #endregion

        #region Track details

        SearchCommand SearchAlbumsDetails(string albumAsin, bool isNavigatingHistory)
        {
            var searchAlbumCommand = new SearchAlbumCommand(isNavigatingHistory, albumAsin);
            searchAlbumCommand.Completed += OnSearchAlbumCompleted;
            searchAlbumCommand.Canceled += OnSearchCanceled;
            searchAlbumCommand.CommandError += OnSearchError;
            storeView.ShowProgress();
            ThreadPool.QueueUserWorkItem((state) => searchAlbumCommand.Execute());

            return searchAlbumCommand;
        }

        void OnSearchAlbumCompleted(object sender, EventArgs e)
        {
            currentCommand = null;

            var command = (SearchAlbumCommand) sender;
            storeView.HideProgress();
            
            // The step records the ASIN of the album that came back, so replaying it reloads that
            // album.
            if (!command.IsNavigatingHistory)
                storeView.HistoryController.AddNewStep(new HistoryItem(StoreViewType.AlbumDetails, 
                    command.Album.ASIN, 0));

            using (new SuspendRedraw((Control)storeView))
            {
                albumDetailsController.Start(command.Album);
                storeView.ShowStoreView(StoreViewType.AlbumDetails, string.Empty);
            }
        }

        #endregion

        #region Top Albums excl search + Top Tracks excl search

        SearchCommand SearchTopAlbums(int albumsPageSize, int albumsPageNumber, bool isNavigatingHistory)
        {
            // The offset is 1-based: page 1 gives 1, and page 3 with size 18 gives (3 - 1) * 18 +
            // 1 = 37.
            int offset = (albumsPageNumber - 1) * albumsPageSize + 1;
            var searchTopAlbumsCommand = new SearchTopMusicCommand(isNavigatingHistory,
                albumsPageSize, offset, 0, 0);
            searchTopAlbumsCommand.Completed += OnSearchTopAlbumsCompleted;
            searchTopAlbumsCommand.Canceled += OnSearchCanceled;
            searchTopAlbumsCommand.CommandError += OnSearchError;
            storeView.ShowProgress();
            ThreadPool.QueueUserWorkItem((state) => searchTopAlbumsCommand.Execute());

            return searchTopAlbumsCommand;
        }

        void OnSearchTopAlbumsCompleted(object sender, EventArgs e)
        {
            currentCommand = null;

            var command = ((SearchTopMusicCommand)sender);
            storeView.HideProgress();

            // Turns the offset back into a page: GetPageNumber(37, 18) = 1 + 36 / 18 = 3.
            int pageNumber = GetPageNumber(command.AlbumsOffset, command.AlbumsPageSize);

            if (!command.IsNavigatingHistory)
                storeView.HistoryController.AddNewStep(new HistoryItem(
                    StoreViewType.Albums, string.Empty, pageNumber));

            using (new SuspendRedraw((Control)storeView))
            {
                int totalAlbumPages = GetItemCount(MaxTopAlbums, command.AlbumsPageSize);
                // No track list is passed for this page, and the command's NewReleases goes to the
                // controller.
                topAlbumsController.Start(string.Empty, command.Albums, null, pageNumber,
                                          totalAlbumPages, command.NewReleases);
                storeView.ShowStoreView(StoreViewType.Albums, string.Empty);
            }
        }
        #endregion

        #region Albums/Tracks Search

        /// <summary>
        /// Within this class there are two callers: the Albums page passes tracksPageSize 0, and
        /// SearchResults passes SearchMusicPageSize for both halves.
        /// </summary>
        SearchCommand SearchMusic(string searchTerm, int tracksPageSize, int tracksPageNumber,
                                   int albumsPageSize, int albumsPageNumber,
                                   bool isNavigatingHistory)
        {
            var searchMusicCommand = new SearchMusicCommand(searchTerm,
                tracksPageSize, tracksPageNumber, albumsPageSize, albumsPageNumber, 
                                                            isNavigatingHistory);
            searchMusicCommand.Completed += OnSearchMusicCompleted;
            searchMusicCommand.Canceled += OnSearchCanceled;
            searchMusicCommand.CommandError += OnSearchError;
            storeView.ShowProgress();
            ThreadPool.QueueUserWorkItem((state) => searchMusicCommand.Execute());

            return searchMusicCommand;
        }

        void OnSearchMusicCompleted(object sender, EventArgs e)
        {
            currentCommand = null;

            var command = ((SearchMusicCommand)sender);
            storeView.HideProgress();

            // A tracks page size of 0 marks an album-only search, so the results go to the paged
            // Albums page with the search term.
            if (command.TracksPageSize == 0)
            {
                if (!command.IsNavigatingHistory)
                {
                    storeView.HistoryController.AddNewStep(new HistoryItem(StoreViewType.Albums,
                        command.SearchTerm, command.AlbumsPageNumber));
                }

                using (new SuspendRedraw((Control)storeView))
                {
                    // The page count comes from the returned total: 40 albums at 18 per page gives
                    // 3 pages.
                    int totalAlbumPages = GetItemCount(command.Albums.TotalCount, command.AlbumsPageSize);
                    topAlbumsController.Start(command.SearchTerm, command.Albums, null,
                                              command.AlbumsPageNumber, totalAlbumPages, false);
                    storeView.ShowStoreView(StoreViewType.Albums, command.SearchTerm);
                }
            }
            else
            {
                if (!command.IsNavigatingHistory)
                {
                    storeView.HistoryController.AddNewStep(new HistoryItem(StoreViewType.SearchResults,
                        command.SearchTerm, command.TracksPageNumber));
                }

                using (new SuspendRedraw((Control)storeView))
                {
                    // Page numbers 0 and 0 are passed because the search results page shows one
                    // fixed slice and no paging.
                    searchResultsController.Start(command.SearchTerm, command.Albums, command.Tracks, 0, 0, false);
                    storeView.ShowStoreView(StoreViewType.SearchResults, command.SearchTerm);
                }
            }
        }
        #endregion

        #region Top songs excl search

        SearchCommand SearchTopSongs(int tracksPageSize, int tracksPageNumber, bool isNavigatingHistory)
        {
            // Same 1-based offset as for albums: page 2 of 50 gives 51.
            int offset = (tracksPageNumber - 1) * tracksPageSize + 1;
            var searchTopSongsCommand = new SearchTopMusicCommand(isNavigatingHistory,
                0, 0, tracksPageSize, offset);
            searchTopSongsCommand.Completed += OnSearchTopSongsCompleted;
            searchTopSongsCommand.Canceled += OnSearchCanceled;
            searchTopSongsCommand.CommandError += OnSearchError;
            storeView.ShowProgress();
            ThreadPool.QueueUserWorkItem((state) => searchTopSongsCommand.Execute());

            return searchTopSongsCommand;
        }

        void OnSearchTopSongsCompleted(object sender, EventArgs e)
        {
            currentCommand = null;

            var command = ((SearchTopMusicCommand)sender);
            storeView.HideProgress();

            // GetPageNumber(51, 50) = 1 + 50 / 50 = 2, which matches the requested page.
            int pageNumber = GetPageNumber(command.TracksOffset, command.TracksPageSize);

            if (!command.IsNavigatingHistory)
                storeView.HistoryController.AddNewStep(new HistoryItem(
                    StoreViewType.SongList, string.Empty, pageNumber));

            using (new SuspendRedraw((Control)storeView))
            {
                // GetItemCount(400, 50) gives 8 pages of top songs.
                int totalTrackPages = GetItemCount(MaxTopTracks, command.TracksPageSize);
                songListController.Start(command.Tracks, string.Empty, pageNumber, totalTrackPages);
                storeView.ShowStoreView(StoreViewType.SongList, string.Empty);
            }
        }
        #endregion

        #region Front Page

        SearchCommand SearchFrontPage(bool isNavigatingHistory)
        {
            // Requests 6 albums and 6 tracks, each from offset 1.
            var searchFrontPageCommand = new SearchTopMusicCommand(isNavigatingHistory,
                SearchTopMusicPageSize, 1, SearchTopMusicPageSize, 1);
            searchFrontPageCommand.Completed += OnSearchFrontPageCompleted;
            searchFrontPageCommand.Canceled += OnSearchCanceled;
            searchFrontPageCommand.CommandError += OnSearchError;
            storeView.ShowProgress();
            ThreadPool.QueueUserWorkItem((state) => searchFrontPageCommand.Execute());

            return searchFrontPageCommand;
        }


        void OnSearchFrontPageCompleted(object sender, EventArgs e)
        {
            currentCommand = null;

            var command = ((SearchTopMusicCommand)sender);
            storeView.HideProgress();

            if (!command.IsNavigatingHistory)
                storeView.HistoryController.AddNewStep(new HistoryItem(StoreViewType.FrontPage,
                                                                       string.Empty, 0));

            // Page numbers 0 and 0 are passed because the front page is not paged.
            frontPageController.Start(string.Empty, command.Albums, command.Tracks, 0, 0, command.NewReleases);

            storeView.ShowStoreView(StoreViewType.FrontPage, string.Empty);
        }
            #endregion

        #region Common search operations

        void OnSearchCanceled(object sender, EventArgs e)
        {
            currentCommand = null;

            // Only the progress indicator is hidden; the page that was showing stays on screen.
            storeView.HideProgress();
        }

        void OnSearchError(object sender, ExceptionEventArgs e)
        {
            // On error, no page switch takes place: progress is hidden and only the exception's
            // message is written to the error log.
            currentCommand = null;

            storeView.HideProgress();
            var logError = DTInject.Kernel.Get<IErrorLog>();
            logError.WriteMessage(e.Exception.Message);
        }
        #endregion

        #endregion

        #region Authentication

        void OnSignInSignOut(object sender, EventArgs e)
        {
            // Start is called without an item, so OnAuthEnd makes a purchase only if
            // SelectedStoreItem had already been set by a buy handler.
            authController.Start();
        }

        void OnAuthStateChanged(object sender, EventArgs e)
        {
            // Each known state sets the button text and keeps the button enabled; any other state
            // leaves the text as it was.
            switch (authController.AuthState)
            {
                
                case StoreAuthController.AuthenticationState.Authenticated:
                    storeView.SignInSignOutText("Sign out of Amazon.com", true);
                    break;
                case StoreAuthController.AuthenticationState.Waiting4Confirmation:
                    storeView.SignInSignOutText("Waiting for your verification...", true);
                    break;
                case StoreAuthController.AuthenticationState.NotAuthenticated:
                    storeView.SignInSignOutText("Sign in to Amazon.com", true);
                    break;
            }
        }
        #endregion

        #region Helpers

        /// <summary>
        /// Division rounded up, giving the number of pages: 400 / 18 = 22 with remainder 4, so the
        /// result is 23. A total of 0 gives 0 pages, and an itemsPerPage of 0 throws
        /// DivideByZeroException.
        /// </summary>
        static int GetItemCount(int totalCount, int itemsPerPage)
        {
            var res = totalCount/itemsPerPage;
            if(totalCount%itemsPerPage != 0)
                res++;

            return res;
        }

        /// <summary>
        /// Inverse of the 1-based offset formula used by SearchTopAlbums and SearchTopSongs: offset
        /// 1 gives page 1, and offset 19 with size 18 gives page 2.
        /// </summary>
        static int GetPageNumber(int offset, int pageSize)
        {
            return 1 + (offset - 1)/(pageSize);
        }
        #endregion

        #region IDisposable

        protected override void Dispose(bool disposing)
		{
			if(disposing) {
                // Every page controller is stopped before it is disposed, and only controllers
                // that implement IDisposable are disposed.
                foreach (var controller in StoreControllers.Values)
                {
                    controller.Stop();

                    if (controller is IDisposable)
                        ((IDisposable)controller).Dispose();
                }

                StoreControllers.Clear();

                if (storeView != null)
                {
                    if (storeView is IDisposable)
                        ((IDisposable)storeView).Dispose();
                    // Set to null so ViewControl returns null after disposal.
                    storeView = null;
                }

                // The auth controller is disposed last, after the view it updates has been
                // released.
                authController.Dispose();
			}
		}
		#endregion


        /// <summary>
        /// A fixed record of one navigation step: page type, term and page number. For
        /// AlbumDetails, SearchTerm holds the album ASIN; unpaged pages store PageNumber 0.
        /// </summary>
        class HistoryItem
        {
            public StoreViewType StoreViewType { get; private set; }
            public string SearchTerm { get; private set; }
            public int PageNumber { get; private set; }

            public HistoryItem(StoreViewType storeViewType, string searchTerm, int pageNumber)
            {
                StoreViewType = storeViewType;
                SearchTerm = searchTerm;
                PageNumber = pageNumber;
            }
        }
    }
}
