/*
 * Runs the library sidebar tree. It builds the fixed Music, Pictures, Videos and optional
 * Subscriptions nodes, plus one node per stored playlist or podcast, and turns view events
 * (selection, key presses, context actions, label edits, drag and drop) into view-manager calls or
 * commands queued on executors. The constructor only wires menu enabling to the library's loading
 * state, so Start must run before the tree is filled or any view event is handled. Ordinary
 * playlists and podcasts are kept in two collections under one lock, shared by UI handlers and the
 * IMediaChangeListener callbacks that keep the tree in step with the model. Static helpers open
 * file and folder pickers and queue library commands without needing an instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Solbenex.Components.Common;
using Solbenex.PersistentMediaLibrary;
using Solbenex.Repository;
using LanviRo.Desktop.Classes;
using LanviRo.Desktop.Command;
using LanviRo.Desktop.Controls;
using LanviRo.Desktop.Interfaces;
using LanviRo.Desktop.Themes;
using LanviRo.Desktop.Views;
using LanviRo.Model.Implementation;
using LanviRo.Model.Interfaces;
using LanviRo.Desktop.Forms.Properties;
using Ninject.Core;
using ColumnId = LanviRo.Model.Interfaces.ColumnId;

namespace LanviRo.Desktop.Controllers
{
    /// <summary>
    /// Acts both as the sidebar's event handler and as a media change listener for the persistent
    /// library model, so the tree is changed both by user actions and by model notifications.
    /// </summary>
    internal class SidebarLibraryController : IController, IDisposable, IMediaChangeListener
    {
        private readonly IContainer container;
        private readonly IDTClipboard dtClipboard;
        private readonly ISidebarLibraryView sideBarLibraryView;
        private readonly IPersistentMediaLibraryModel persistentMediaLibraryModel;
        private readonly TopMenuController topMenuController;
        /// <summary>
        /// Set at the end of Start so a second Start call does not attach every view handler twice.
        /// </summary>
        private bool initilized;
        /// <summary>
        /// Holds ordinary playlists once AddPlaylistNodes has moved podcasts out. It stays null
        /// until that first call, and PlaylistNameExists treats null as "no names taken".
        /// </summary>
        private PlaylistCollection playlistCollection;
        /// <summary>
        /// Assigned only inside AddPlaylistNodes, so every reader of it relies on that method
        /// having run first.
        /// </summary>
        private PlaylistCollection podcastCollection;
        /// <summary>
        /// Name chosen by CreatePlaylist. When CreatedPlaylist later sees a playlist with exactly
        /// this name, it opens that node for renaming and clears the field.
        /// </summary>
        private string pendingPlaylistEdit;
        /// <summary>
        /// Read once in the constructor. A missing theme value (null) counts as true, so
        /// subscriptions show by default.
        /// </summary>
        private readonly bool showSubscriptions;
        private readonly Semaphore libraryChange = new Semaphore(1, 1);
        /// <summary>
        /// Guards both collections. C# locks are re-entrant, so CreatedPlaylist can call
        /// AddPlaylistNodes while already holding this lock.
        /// </summary>
        private readonly object playlistCollectionLock = new object();

        /// <summary>
        /// Takes the media library from the DtModel singleton rather than from injection.
        /// </summary>
        [Inject]
        public SidebarLibraryController(IContainer container, ISidebarLibraryView sideBarLibraryView,
            IDTClipboard dtClipboard, TopMenuController topMenuController)
        {
            this.container = container;
            this.sideBarLibraryView = sideBarLibraryView;
            this.dtClipboard = dtClipboard;
            this.persistentMediaLibraryModel = DtModel.Instance.MediaLibrary;
            this.topMenuController = topMenuController;
            
            // The comparison relies on the LoadingState enum order: LoadingDone and every later
            // value enable the three menu items, and earlier values disable them.
            var isLibraryLoaded = persistentMediaLibraryModel.LoadingState >= LoadingState.LoadingDone;
            topMenuController.EnableDisableMenuItem(TopMenuItem.RefreshITunesPlaylists, isLibraryLoaded);
            topMenuController.EnableDisableMenuItem(TopMenuItem.RefreshWMPPlaylists, isLibraryLoaded); 
            topMenuController.EnableDisableMenuItem(TopMenuItem.ScanForMissingMedia, isLibraryLoaded); 

            // A null result from the theme falls back to true.
            showSubscriptions = ThemeManager.Instance.GetBoolean("ShowPodcastFeature") ?? true;

            // Attached here rather than in Start, so menu state follows loading even before Start.
            // Stop does not detach it.
            persistentMediaLibraryModel.LoadingStateChange += OnLoadingStateChange;
        }

        /// <summary>
        /// Attaches view handlers and then fills the tree. DragEnterTree and DragOverTree share
        /// OnDragging because both need the same accept-or-reject answer.
        /// </summary>
        public void Start()
        {
            if (initilized)
                return;

            sideBarLibraryView.NodeEdited += OnNodeEdited;
            sideBarLibraryView.AddFilesToLibrary += OnAddFilesToLibrary;
            sideBarLibraryView.AddFolderToLibrary += OnAddFolderToLibrary;
            sideBarLibraryView.ScanForMissingMedia += OnScanForMissingMedia;
            sideBarLibraryView.NewPlaylist += OnNewPlaylist;
            sideBarLibraryView.RefreshITunesPlaylists += OnRefreshITunesPlaylists;
            sideBarLibraryView.RefreshWMPPlaylists += OnRefreshWMPPlaylists;
            sideBarLibraryView.ImportFromGR += OnImportFromGR;
            sideBarLibraryView.SearchPodcasts += OnSearchPodcasts;
            sideBarLibraryView.PlaylistItemContext += OnPlaylistItemContext;
            sideBarLibraryView.SidebarLibraryItemSelected += OnSidebarLibraryItemSelected;
            sideBarLibraryView.PlaylistSetupSelected += OnPlaylistSetupSelected;
            sideBarLibraryView.SubscriptionsSelected += OnSubscriptionsSelected;
            sideBarLibraryView.SidebarLibraryKeyDown += OnSidebarLibraryKeyDown;
            sideBarLibraryView.DragEnterTree += OnDragging;
            sideBarLibraryView.DragDropTree += OnDragDrop;
            sideBarLibraryView.DragOverTree += OnDragging;

            // Root nodes come first because AddPlaylistNodes adds podcast nodes under the
            // "librarysubscriptionsnodekey" node created here.
            AddRootLibraryNodes();
            AddPlaylistNodes();

            initilized = true;
        }

        /// <summary>
        /// Static so menu code can call it without a controller. Passing null media types to
        /// AddFilesToLibrary lets any file with a recognised media type through.
        /// </summary>
        public static void AddFileToLibrary()
        {
            var openFileDialog = new OpenFileDialog();
            openFileDialog.Multiselect = true;
            openFileDialog.InitialDirectory =
                (Environment.GetFolderPath(Environment.SpecialFolder.Personal));

            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                AddFilesToLibrary(openFileDialog.FileNames, null);
            }
        }

        public static void AddFolderToLibrary()
        {
            IAddFolderDialog addFolderDialog;
            // Chooses between the two dialog types by operating system version. Both expose the
            // same IAddFolderDialog members used below.
            if (CommonFunctions.IsVistaOrLater())
            {
                addFolderDialog = new AddFolderDialogVista();
            }
            else
            {
                addFolderDialog = new AddFolderDialog();
            }

            if (addFolderDialog.ShowDialog() == DialogResult.OK)
            {
                // AddSubFolders decides whether the search recurses into every subfolder or stays
                // in the chosen folder only.
                var searchOption =
                    addFolderDialog.AddSubFolders ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
                // The "*.*" pattern collects every file. Media type filtering happens later, in
                // ValidMediaFromFiles.
                var files = FileSearcher.GetFiles(new DirectoryInfo(addFolderDialog.Path), "*.*", searchOption);

                AddFilesToLibrary(files, addFolderDialog.MediaTypes);
            }
        }
        /// <summary>
        /// Applies the same LoadingDone-or-later rule as the constructor each time the model
        /// reports a new loading state.
        /// </summary>
        private void OnLoadingStateChange(object sender, LoadingStateEventArgs e)
        {
            var isLibraryLoaded = e.LoadingState >= LoadingState.LoadingDone;
            topMenuController.EnableDisableMenuItem(TopMenuItem.RefreshITunesPlaylists, isLibraryLoaded);
            topMenuController.EnableDisableMenuItem(TopMenuItem.RefreshWMPPlaylists, isLibraryLoaded);
            topMenuController.EnableDisableMenuItem(TopMenuItem.ScanForMissingMedia, isLibraryLoaded);
        }

        /// <summary>
        /// Queues a refresh limited to the single iTunes importer ID.
        /// </summary>
        public static void RefreshITunesPlaylists()
        {
            AddRefreshPlaylistCommand(PLImporterID.ITunes);
        }

        public static void RefreshWMPPlaylists()
        {
            AddRefreshPlaylistCommand(PLImporterID.WMP);
        }

        /// <summary>
        /// Only queues the cleanup command on the kernel's AsyncExecutor. The scan runs when that
        /// executor processes it.
        /// </summary>
        public static void ScanForMissingMedia()
        {
            var asyncExecutor = DTInject.Kernel.Get<AsyncExecutor>();
            asyncExecutor.AddCommand(new CleanupLibraryCommand());
        }

        public static void RestoreDeletedMedia()
        {
            var asyncExecutor = DTInject.Kernel.Get<AsyncExecutor>();
            asyncExecutor.AddCommand(new RestoreDeletedMediaCommand());
        }

        /// <summary>
        /// Wraps the importer ID in a one-element list because RefreshPlaylistsCommand takes a list
        /// of importers.
        /// </summary>
        private static void AddRefreshPlaylistCommand(PLImporterID importerID)
        {
            var refreshplaylistsCommand =
                new RefreshPlaylistsCommand(new List<PLImporterID> {importerID});
            var asyncExecutor = DTInject.Kernel.Get<AsyncExecutor>();
            asyncExecutor.AddCommand(refreshplaylistsCommand);
        }

        /// <summary>
        /// Picks the first unused name in the sequence "untitled playlist", "untitled playlist 2",
        /// "untitled playlist 3", and so on, comparing names case-insensitively. For example, if
        /// "untitled playlist" and "Untitled Playlist 2" exist, the loop rejects both and returns
        /// "untitled playlist 3".
        /// </summary>
        public IPlaylist CreatePlaylist()
        {
            var baseName = "untitled playlist";
            var name = baseName;
            int i = 2;
            while (PlaylistNameExists(name))
            {
                name = string.Format("{0} {1}", baseName, i);
                i++;
            }

            // Set before asking the model to create the playlist, so the CreatedPlaylist
            // notification can match the name and start label editing on the new node.
            pendingPlaylistEdit = name;

            return persistentMediaLibraryModel.CreatePlaylist(name, MediaCollectionType.Playlist);
        }

        /// <summary>
        /// An empty playlist is deleted at once. Otherwise the user must confirm in a dialog that
        /// names the playlist, and nothing happens if they decline.
        /// </summary>
        public void DeletePlaylist(IPlaylist playlist)
        {
            if (playlist.Media.Count == 0)
            {
                playlist.Delete();
                return;
            }

            var caption = ThemeManager.Instance.GetString("lanviRoCaption");
            var alertMessage = string.Format(Resources.DeletePlaylistAlert, playlist.Name);
            if (CommonDesktopFunctions.ShowActionDialog(caption, alertMessage, Resources.DeleteCaption))
            {
                playlist.Delete();
            }
        }

        /// <summary>
        /// Forwards the media to the list controller only when a sidebar node for it could be
        /// selected. Podcast media goes to the PodcastController, and all other media goes to the
        /// persistent library controller.
        /// </summary>
        public void SelectMedia(IMedia media)
        {
            if (SelectNodeForMedia(media))
            {
                if (media is IPodcastMedia)
                {
                    var podcastController = this.container.Get<PodcastController>();
                    podcastController.SelectMedia(media);
                }
                else
                {
                    var persistentLibraryController = this.container.Get<IPersistentLibraryController>();
                    persistentLibraryController.SelectMedia(media);
                }
            }
        }

        /// <summary>
        /// For podcast media, scans every subscription playlist's items for a matching Id and
        /// selects the first playlist found. It returns false when none matches. Other media
        /// selects the root node for its type.
        /// </summary>
        public bool SelectNodeForMedia(IMedia media)
        {
            if (media is IPodcastMedia)
            {
                lock (playlistCollectionLock)
                {
                    foreach (var subscriptionPlaylist in podcastCollection)
                    {
                        foreach (var podcastItem in subscriptionPlaylist.Media)
                        {
                            if (podcastItem.Id == media.Id)
                            {
                                sideBarLibraryView.SelectPodcastNode(subscriptionPlaylist.Id);
                                return true;
                            }
                        }
                    }
                }
            }
            else
            {
                string libraryKey;
                // Only Video, Music and Picture have a root node. Any other media type throws
                // instead of returning false.
                switch (media.Type)
                {
                    case MediaType.Video:
                        libraryKey = "libraryvideonodekey";
                        break;
                    case MediaType.Music:
                        libraryKey = "librarymusicnodekey";
                        break;
                    case MediaType.Picture:
                        libraryKey = "librarypicturesnodekey";
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("media");
                }

                return sideBarLibraryView.SelectLibraryNode(libraryKey);
            }

            return false;
        }

        public bool SelectSubscriptionsNode()
        {
            return sideBarLibraryView.SelectLibraryNode("librarysubscriptionsnodekey");
        }

        public void SelectPodcastNode(string playlistId)
        {
            sideBarLibraryView.SelectPodcastNode(playlistId);
        }

        public bool SelectPlaylistNode(string playlistId)
        {
            return sideBarLibraryView.SelectPlaylistNode(playlistId);
        }

        /// <summary>
        /// Builds the root nodes in the order Music, Pictures, Videos and then, when enabled,
        /// Subscriptions. None of them carries data.
        /// </summary>
        private void AddRootLibraryNodes()
        {
            var libraryNodes = new List<ISidebarLibraryItem>();
            var musicNode = CreateSidebarLibraryItem(LibraryNodeType.Music, Resources.MusicCaption, null,
                "librarymusicnodekey", LibraryNodeOrder.Unsorted);
            libraryNodes.Add(musicNode);

            var picturesNode = CreateSidebarLibraryItem(LibraryNodeType.Pictures, Resources.PicturesCaption, null,
                "librarypicturesnodekey", LibraryNodeOrder.Unsorted);
            libraryNodes.Add(picturesNode);

            var videoNode = CreateSidebarLibraryItem(LibraryNodeType.Videos, Resources.VideosCaption, null,
                "libraryvideonodekey", LibraryNodeOrder.Unsorted);
            libraryNodes.Add(videoNode);

            if (showSubscriptions)
            {
                var subscriptions = CreateSidebarLibraryItem(LibraryNodeType.Subscriptions, Resources.SubscriptionsCaption, null,
                    "librarysubscriptionsnodekey", LibraryNodeOrder.Unsorted);
                // Only the Subscriptions root is marked selectable here. Clicking it opens either
                // the setup view or the podcast view in OnSidebarLibraryItemSelected.
                subscriptions.Selectable = true;
                libraryNodes.Add(subscriptions);
            }

            this.sideBarLibraryView.AddRange("librarynodekey", libraryNodes, false, true);
        }

        /// <summary>
        /// Builds playlist and podcast nodes once and returns the cached collection on later calls.
        /// When subscriptions are hidden, podcasts get no node and are not moved into
        /// podcastCollection, so they stay in playlistCollection.
        /// </summary>
        private PlaylistCollection AddPlaylistNodes()
        {
            lock (playlistCollectionLock)
                {
                    // if this is not the first call to this method exit now
                    if (playlistCollection != null)
                        return playlistCollection;

                    // The model receives this controller as the listener argument along with a
                    // null filter.
                    playlistCollection = persistentMediaLibraryModel.GetFilteredPlaylists(null, this);
                    podcastCollection = new PlaylistCollection();
                    // The playlist whose Id matches the purchase playlist preference is ordered
                    // First. Every other playlist is Sorted.
                    var purchasePlaylistID = DtModel.Instance.UserPreferences.PurchasePlaylist;

                    var playlistItems = new List<ISidebarLibraryItem>();
                    var subscriptionsItems = new List<ISidebarLibraryItem>();
                    foreach (var playlist in playlistCollection)
                    {
                        if (playlist is IPodcast)
                        {
                            if (showSubscriptions)
                            {
                                var podcast = (IPodcast)playlist;

                                podcastCollection.Add(playlist);
                                var subsItem = CreateSidebarLibraryItem(LibraryNodeType.Podcast, podcast.Name, podcast, podcast.Id,
                                                                        LibraryNodeOrder.Sorted);
                                subscriptionsItems.Add(subsItem);
                            }
                        }
                        else
                        {
                            var nodeOrder = purchasePlaylistID == playlist.Id ? LibraryNodeOrder.First : LibraryNodeOrder.Sorted;
                            var item = CreateSidebarLibraryItem(LibraryNodeType.Playlist, playlist.Name, playlist, playlist.Id,
                                                                nodeOrder);
                            playlistItems.Add(item);
                        }
                    }

                    // remove podcast playlists from playlist collection
                    foreach (var subscriptionPlaylist in podcastCollection)
                    {
                        // Removal happens in a second pass so that playlistCollection is not
                        // modified while the first loop enumerates it.
                        playlistCollection.Remove(subscriptionPlaylist.Id);
                    }

                    sideBarLibraryView.AddRange("playlistsnodekey", playlistItems, true, true);
                    
                    if (showSubscriptions)
                    {
                        sideBarLibraryView.AddRange("librarysubscriptionsnodekey", subscriptionsItems, false, false);
                    }
                    return playlistCollection;
                }
        }

        /// <summary>
        /// Each call gets a fresh item from the container. Every item is marked CanDeleteItems. For
        /// playlists and podcasts the key is the playlist Id, which the Select...Node methods later
        /// look up.
        /// </summary>
        private ISidebarLibraryItem CreateSidebarLibraryItem(LibraryNodeType nodeType, string text, object data,
                                                             string key, LibraryNodeOrder nodeOrder)
        {
            var sidebarLibraryItem = container.Get<ISidebarLibraryItem>();
            sidebarLibraryItem.NodeType = nodeType;
            sidebarLibraryItem.Text = text;
            sidebarLibraryItem.CanDeleteItems = true;
            sidebarLibraryItem.Data = data;
            sidebarLibraryItem.Key = key;
            sidebarLibraryItem.NodeOrder = nodeOrder;
            return sidebarLibraryItem;
        }

        /// <summary>
        /// ValidMediaFromFiles is an iterator, so file type checks run only when the queued command
        /// enumerates the sequence, not when this method returns.
        /// </summary>
        private static void AddFilesToLibrary(IEnumerable<string> filePaths, ICollection<MediaType> mediaTypes)
        {
            var addToPersistentLibraryCommand = new AddToPersistentLibraryCommand(ValidMediaFromFiles(filePaths, mediaTypes), null);
            var asyncExecutor = DTInject.Kernel.Get<AsyncExecutor>();
            asyncExecutor.AddCommand(addToPersistentLibraryCommand);
        }

        /// <summary>
        /// Files whose type cannot be detected (None) are skipped. When mediaTypes is non-null,
        /// only the listed types pass, so an empty collection rejects every file.
        /// </summary>
        private static IEnumerable<IMedia> ValidMediaFromFiles(IEnumerable<string> filePaths, ICollection<MediaType> mediaTypes)
        {
            foreach (var filepath in filePaths)
            {
                var mediaType = MetadataUtil.MediaTypeFromFile(filepath);
                if (mediaType == MediaType.None)
                    continue;
                if (mediaTypes != null && !mediaTypes.Contains(mediaType))
                    continue;

                yield return new FileMedia(filepath);
            }
        }

        /// <summary>
        /// Routes a click to a view. The Subscriptions root with no podcasts opens the
        /// subscriptions setup. Subscriptions or podcast nodes open the podcast view. Nodes whose
        /// data is an IDevice open the device library. Everything else opens the persistent
        /// library.
        /// </summary>
        private void OnSidebarLibraryItemSelected(object sender, LibraryItemEventArgs e)
        {
            var viewManager = container.Get<IViewManager>();
            if (e.ClickedItem.NodeType == LibraryNodeType.Subscriptions || e.ClickedItem.NodeType == LibraryNodeType.Podcast)
            {
                if (e.ClickedItem.NodeType == LibraryNodeType.Subscriptions && podcastCollection.Count <= 0)
                {
                    viewManager.ShowSubscriptionsSetup();
                    return;
                }
                
                viewManager.ShowPodcast(e);
                return;
            }

            if (e.ClickedItem.Data is IDevice)
            {
                viewManager.ShowDeviceLibrary(e);
                return;
            }

            viewManager.ShowPersistentLibrary(e);
        }

        private void OnPlaylistSetupSelected(object sender, EventArgs e)
        {
            var viewManager = container.Get<IViewManager>();
            viewManager.ShowPlaylistSetup();
        }

        private void OnSubscriptionsSelected(object sender, EventArgs e)
        {}

        /// <summary>
        /// Only PersistentLibrary and Device categories are expected, and any other category
        /// throws. Delete or Backspace on a persistent node holding a playlist deletes it, asking
        /// first when it is not empty.
        /// </summary>
        private void OnSidebarLibraryKeyDown(object sender, SidebarLibraryKeyEventArgs e)
        {
            switch (e.SidebarLibraryItem.NodeCategory)
            {
                case LibraryNodeCategory.PersistentLibrary:
                    var controller = container.Get<IPersistentLibraryController>();
                    if (e.KeyEventArgs.KeyCode == Keys.Delete || e.KeyEventArgs.KeyCode == Keys.Back)
                    {
                        var playlist = e.SidebarLibraryItem.Data as IPlaylist;
                        if (playlist != null)
                        {
                            // Deletion goes through the SidebarLibraryController that the
                            // container resolves, not necessarily this instance.
                            var sidebarLibraryController = this.container.Get<SidebarLibraryController>();
                            sidebarLibraryController.DeletePlaylist(playlist);
                        }
                    }
                    break;

                case LibraryNodeCategory.Device:
                    break;
                
                default:
                    throw new ArgumentOutOfRangeException("e");
            }
        }

        /// <summary>
        /// The item's data is cast directly to IPlaylist, so context actions are expected only on
        /// playlist nodes. An unknown action throws.
        /// </summary>
        private void OnPlaylistItemContext(object sender, PlaylistItemContextEventArgs e)
        {
            var playlist = (IPlaylist) e.SidebarPlaylistItem.Data;
            switch (e.SidebarPlayListItemAction)
            {
                case SidebarPlayListItemAction.Play:
                    var controller = container.Get<IPersistentLibraryController>();
                    controller.PlayPlaylist(playlist.Id);
                    break;
                
                case SidebarPlayListItemAction.Rename:
                    // Rename only opens label editing. The new name is applied in OnNodeEdited.
                    sideBarLibraryView.EditPlaylist(e.SidebarPlaylistItem);
                    break;
                
                case SidebarPlayListItemAction.Delete:
                    DeletePlaylist(playlist);
                    break;
                
                default:
                    throw new ArgumentOutOfRangeException("e");
            }
        }

        /// <summary>
        /// Orders a copy of the media with a MediaComparer keyed on TrackNumber and UserOrdering,
        /// writes it back and persists it through UpdatePlaylist. It then asks the persistent
        /// library controller to sort its own view the same way.
        /// </summary>
        private void SortByTrack(IPlaylist playlist)
        {
            var medias = new List<IMedia>(playlist.Media);
            var comparer = new MediaComparer(ColumnId.TrackNumber, true, ColumnId.UserOrdering);
            medias.Sort(comparer);
            playlist.Media = medias;
            persistentMediaLibraryModel.UpdatePlaylist(playlist);

            var activeLibraryController = container.Get<IPersistentLibraryController>();
            activeLibraryController.SortByTrack();
        }

        /// <summary>
        /// The static handlers below only forward view events to the static helpers, so menu items
        /// and sidebar events share the same code.
        /// </summary>
        private static void OnAddFilesToLibrary(object sender, EventArgs e)
        {
            AddFileToLibrary();
        }

        private static void OnAddFolderToLibrary(object sender, EventArgs e)
        {
            AddFolderToLibrary();
        }

        private static void OnScanForMissingMedia(object sender, EventArgs e)
        {
            ScanForMissingMedia();
        }

        private void OnNewPlaylist(object sender, EventArgs e)
        {
            CreatePlaylist();
        }

        private static void OnRefreshITunesPlaylists(object sender, EventArgs e)
        {
            RefreshITunesPlaylists();
        }

        private static void OnRefreshWMPPlaylists(object sender, EventArgs e)
        {
            RefreshWMPPlaylists();
        }

        /// <summary>
        /// Opens the import dialog modally on each call.
        /// </summary>
        private static void OnImportFromGR(object sender, EventArgs e)
        {
            var importController = new ImportSubscriptionsController();
            importController.ShowDialog();
        }

        /// <summary>
        /// Moves the tree selection to the node keyed "searchnodekey".
        /// </summary>
        private void OnSearchPodcasts(object sender, EventArgs e)
        {
            this.sideBarLibraryView.SelectNode("searchnodekey");
        }

        /// <summary>
        /// Compares names with the current culture and ignores case, so "Mix" and "mix" count as
        /// the same name. A null collection means no name is taken yet.
        /// </summary>
        private bool PlaylistNameExists(string name)
        {
            lock (playlistCollectionLock)
            {
                if (playlistCollection == null)
                    return false;

                foreach (var currentPlaylist in playlistCollection)
                {
                    if (currentPlaylist.Name.Equals(name, StringComparison.CurrentCultureIgnoreCase))
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// An empty label beeps, cancels the edit and keeps the node in edit mode, so a playlist
        /// cannot get an empty name. A whitespace-only label passes this check.
        /// </summary>
        private void OnNodeEdited(object sender, Infragistics.Win.UltraWinTree.ValidateLabelEditEventArgs e)
        {
            var name = e.LabelEditText;
            if (string.IsNullOrEmpty(name))
            {
                Microsoft.VisualBasic.Interaction.Beep();
                e.Cancel = true;
                e.StayInEditMode = true;
                return;
            }

            // Assumes the edited node is a playlist item whose data is an IPlaylist.
            var sidebarLibraryItem = (ISidebarLibraryItem)e.Node;
            var playlist = (IPlaylist) sidebarLibraryItem.Data;
            playlist.Name = name;
            sidebarLibraryItem.Text = name;

            sideBarLibraryView.PlaylistEdited(sidebarLibraryItem);
        }

        /// <summary>
        /// Decides whether the hovered node accepts the drag. If no node is under the pointer, the
        /// event args are left untouched.
        /// </summary>
        private void OnDragging(object sender, SidebarDragEventArgs e)
        {
            var hoveredNode = sideBarLibraryView.HoveredLibraryNode(e.DragEventArgs);

            if (hoveredNode == null)
                return;

            // Nodes that are not the concrete SidebarLibraryItem class become null here and go
            // through the media branch with a null target.
            var sidebarLibraryItem = hoveredNode as SidebarLibraryItem;

            int itemCountForEffect;

            // The Subscriptions root accepts only a valid URI, and the drag count is fixed at 1.
            if (sidebarLibraryItem != null && sidebarLibraryItem.NodeType == LibraryNodeType.Subscriptions)
            {
                itemCountForEffect = 1;
                e.Handled = dtClipboard.ContainsValidUri(e.DragEventArgs) != null;
            }
            else
            {
                // Other nodes accept when at least one dragged media item may be copied or the
                // drag carries a media URI. For example, dragging three files onto a playlist that
                // already holds one of them gives a count of 2.
                var appropriateMediaToCopyCount = AppropriateMediaToCopyCount(e.DragEventArgs, sidebarLibraryItem);
                e.Handled = appropriateMediaToCopyCount > 0 ||
                            dtClipboard.ContainsMediaUri(e.DragEventArgs) != null;
                itemCountForEffect = appropriateMediaToCopyCount;
            }
            if (e.Handled)
            {
                e.DragCount = itemCountForEffect;

                // Copy is preferred over Link. If the source allows neither, Effect keeps its
                // prior value while the node is still highlighted.
                if ((e.AllowedEffect & DragDropEffects.Copy) == DragDropEffects.Copy)
                {
                    e.Effect = DragDropEffects.Copy;
                }
                else if ((e.AllowedEffect & DragDropEffects.Link) == DragDropEffects.Link)
                {
                    e.Effect = DragDropEffects.Link;
                }

                sideBarLibraryView.HighlightHoveredNode(hoveredNode);
            }            
        }

        /// <summary>
        /// Handled starts false and becomes true whenever a node lies under the drop point, even if
        /// the drop leads to no action.
        /// </summary>
        private void OnDragDrop(object sender, SidebarDragEventArgs e)
        {
            e.Handled = false;
            var hoveredNode = sideBarLibraryView.HoveredLibraryNode(e.DragEventArgs);
            if (hoveredNode != null)
            {
                e.Handled = true;
                var sidebarLibraryItem = hoveredNode as SidebarLibraryItem;
                var uri = dtClipboard.ContainsValidUri(e.DragEventArgs);
                // URI drops take precedence over media items. A URI that is neither dropped on
                // Subscriptions nor recognised as a media URI is accepted but ignored.
                if (uri != null)
                {
                    if (sidebarLibraryItem != null && sidebarLibraryItem.NodeType == LibraryNodeType.Subscriptions)
                    {
                        // The cast requires the library model to also implement IPodcastModel.
                        var subscribeCmd = new SubscribePodcastCommand(uri, (IPodcastModel)persistentMediaLibraryModel);
                        // The subscribe command runs on a thread pool thread, outside the
                        // executors used for the other commands.
                        ThreadPool.QueueUserWorkItem(state=> subscribeCmd.Execute());
                    }
                    else if (dtClipboard.ContainsMediaUri(e.DragEventArgs) != null)
                    {
                        var importController = container.Get<ImportController>();
                        importController.CreateDownload(uri);
                        e.DragCount = 1;
                    }
                }
                else
                {
                    // Filtering against the target node is lazy and runs when the command
                    // enumerates the items.
                    var mediaItems = GetAppropriateMediaToCopy(e.DragEventArgs, sidebarLibraryItem);
                    IPlaylist playlistForPersistentLibrary = null;
                    // Only a drop on a playlist node passes a target playlist. Drops elsewhere add
                    // to the library without a playlist.
                    if (sidebarLibraryItem != null && sidebarLibraryItem.NodeType == LibraryNodeType.Playlist)
                    {
                        playlistForPersistentLibrary = (IPlaylist) sidebarLibraryItem.Data;
                    }

                    // Media dragged from a device is copied through the sync executor, and the
                    // sidebar then selects that device, even when the drop target is a playlist.
                    if (dtClipboard.Device != null)
                    {
                        var copyFromDeviceCommand = new CopyFromDeviceCommand(dtClipboard.Device, mediaItems);
                        var syncExecutor = DTInject.Kernel.Get<SyncExecutor>();
                        syncExecutor.QueueSyncCommand(copyFromDeviceCommand);

                        var deviceView = DTInject.Kernel.Get<ISidebarDeviceView>();
                        deviceView.SelectDevice(dtClipboard.Device);
                    }
                    else
                    {
                        var addToPersistentLibraryCommand = new AddToPersistentLibraryCommand(mediaItems, playlistForPersistentLibrary);
                        var asyncExecutor = container.Get<AsyncExecutor>();
                        asyncExecutor.AddCommand(addToPersistentLibraryCommand);
                    }
                }
            }
        }

        /// <summary>
        /// Reads the dragged items again from the clipboard at drop time and yields only those
        /// IsMediaAppropriateToCopy accepts.
        /// </summary>
        private IEnumerable<IMedia> GetAppropriateMediaToCopy(DragEventArgs e, ISidebarLibraryItem sidebarLibraryItem)
        {
            var mediaToCheck = dtClipboard.ClipboardMediaItems(e);
            foreach (var media in mediaToCheck)
            {
                if (IsMediaAppropriateToCopy(media, sidebarLibraryItem))
                {
                    yield return media;
                }
            }
        }

        /// <summary>
        /// Counts with the same filter as GetAppropriateMediaToCopy, so the count shown while
        /// dragging matches what a drop would copy.
        /// </summary>
        private int AppropriateMediaToCopyCount(DragEventArgs e, ISidebarLibraryItem sidebarLibraryItem)
        {
            var appropriateMedia = 0;
            var mediaToCheck = dtClipboard.ClipboardMediaItems(e);
            foreach (var media in mediaToCheck)
            {
                if (IsMediaAppropriateToCopy(media, sidebarLibraryItem))
                {
                    appropriateMedia++;
                }
            }
            return appropriateMedia;
        }

        /// <summary>
        /// Applies the copy rules in order. Onto a playlist, pictures and items already in it are
        /// rejected. Onto any other node, media from the library's own repository is rejected. Then
        /// files of unknown type are rejected, and the item must be readable. For example, a
        /// library song dropped on the Music root is rejected, but dropped on a playlist that lacks
        /// it is accepted.
        /// </summary>
        private bool IsMediaAppropriateToCopy(IMedia media, ISidebarLibraryItem sidebarLibraryItem)
        {
            // Despite the variable's name, this is true exactly when the target is a playlist node
            // whose data is an IPlaylist.
            bool uriIsValid = sidebarLibraryItem != null &&
                              sidebarLibraryItem.NodeType == LibraryNodeType.Playlist &&
                              sidebarLibraryItem.Data is IPlaylist;
            if (uriIsValid)
            {
                if (media.Type == MediaType.Picture) // external pictures are not yet supported on receiver
                    return false;
                if (MediaUtil.PlaylistContainsMedia((IPlaylist)sidebarLibraryItem.Data, media))
                    return false;
            }

            if (SameRepository(media) && !uriIsValid)
            {
                return false;
            }

            if (MediaUtil.IsFile(media) && MetadataUtil.MediaTypeFromFile(media.Location.LocalPath) == MediaType.None)
                return false;

            return media.CanRead;
        }

        /// <summary>
        /// Gives true only when the model is the concrete PersistentMediaLibraryModel and both
        /// repositories exist with equal IDs. Any other model type or a null repository gives
        /// false.
        /// </summary>
        private bool SameRepository(IMedia media)
        {
            var mediaMediaRepository = media.MediaRepository;
            IMediaRepository persistLibraryMediaRepository = null;
            if (persistentMediaLibraryModel is PersistentMediaLibraryModel)
            {
                persistLibraryMediaRepository =
                    ((PersistentMediaLibraryModel) persistentMediaLibraryModel).MediaRepository;
            }
            return mediaMediaRepository != null && persistLibraryMediaRepository != null &&
                   mediaMediaRepository.ID.Equals(persistLibraryMediaRepository.ID);
        }

        /// <summary>
        /// Detaches the handlers attached in Start. The loading-state handler attached in the
        /// constructor stays attached.
        /// </summary>
        public void Stop()
        {
            sideBarLibraryView.NodeEdited -= OnNodeEdited;
            sideBarLibraryView.AddFilesToLibrary -= OnAddFilesToLibrary;
            sideBarLibraryView.AddFolderToLibrary -= OnAddFolderToLibrary;
            sideBarLibraryView.ScanForMissingMedia -= OnScanForMissingMedia;
            sideBarLibraryView.NewPlaylist -= OnNewPlaylist;
            sideBarLibraryView.RefreshITunesPlaylists -= OnRefreshITunesPlaylists;
            sideBarLibraryView.RefreshWMPPlaylists -= OnRefreshWMPPlaylists;
            sideBarLibraryView.ImportFromGR -= OnImportFromGR;
            sideBarLibraryView.SearchPodcasts -= OnSearchPodcasts;
            sideBarLibraryView.PlaylistItemContext -= OnPlaylistItemContext;
            sideBarLibraryView.SidebarLibraryItemSelected -= OnSidebarLibraryItemSelected;
            sideBarLibraryView.PlaylistSetupSelected -= OnPlaylistSetupSelected;
            sideBarLibraryView.SubscriptionsSelected -= OnSubscriptionsSelected;
            sideBarLibraryView.SidebarLibraryKeyDown -= OnSidebarLibraryKeyDown;
            sideBarLibraryView.DragEnterTree -= OnDragging;
            sideBarLibraryView.DragDropTree -= OnDragDrop;
            sideBarLibraryView.DragOverTree -= OnDragging;
        }

        #region IDisposable Members

        /// <summary>
        /// Closes the semaphore's handle.
        /// </summary>
        public void Dispose()
        {
            libraryChange.Close();
        }

        #endregion

        #region IMediaChangeListener Members

        /// <summary>
        /// Media-level notifications need no tree change. Only the playlist notifications below
        /// update the sidebar.
        /// </summary>
        void IMediaChangeListener.CreatedMedia(IMedia media, LoadingState loadingState)
        {}

        void IMediaChangeListener.UpdatedMedia(IMedia media, LoadingState loadingState)
        {}

        void IMediaChangeListener.DeletedMedia(IMedia media, LoadingState loadingState)
        {}

        /// <summary>
        /// Adds a node for a playlist the model has just created. If the tree was never built,
        /// AddPlaylistNodes runs first under the re-entrant lock. That build may already include
        /// this playlist, in which case ContainsKey skips it.
        /// </summary>
        void IMediaChangeListener.CreatedPlaylist(IPlaylist playlist, LoadingState loadingState)
        {
            lock (playlistCollectionLock)
            {
                if (playlistCollection == null)
                {
                    playlistCollection = AddPlaylistNodes();
                }
                // A podcast never takes this branch, because of the IPodcast test, even if it is
                // missing from playlistCollection.
                if (!playlistCollection.ContainsKey(playlist.Id) && !(playlist is IPodcast))
                {
                    playlistCollection.Add(playlist);
                    var purchasePlaylistID = DtModel.Instance.UserPreferences.PurchasePlaylist;
                    var nodeOrder = purchasePlaylistID == playlist.Id ? LibraryNodeOrder.First : LibraryNodeOrder.Sorted;
                    var playlistItems = new List<ISidebarLibraryItem>(1);
                    var item = CreateSidebarLibraryItem(LibraryNodeType.Playlist, playlist.Name, playlist, playlist.Id,
                                                        nodeOrder);
                    playlistItems.Add(item);
                    sideBarLibraryView.AddRange("playlistsnodekey", playlistItems, true, false);

                    // The name comparison is exact and case-sensitive, unlike PlaylistNameExists.
                    // A renamed match would therefore not trigger editing.
                    if (!string.IsNullOrEmpty(pendingPlaylistEdit) && playlist.Name.Equals(pendingPlaylistEdit))
                    {
                        pendingPlaylistEdit = null;
                        sideBarLibraryView.EditPlaylist(item);
                    }
                }
                else if (!podcastCollection.ContainsKey(playlist.Id) && playlist is IPodcast)
                {
                    // Reads the theme flag again rather than using showSubscriptions. Returning
                    // here releases the lock, and the podcast is neither stored nor shown.
                    var showPodcast = ThemeManager.Instance.GetBoolean("ShowPodcastFeature") ?? true;
                    if (!showPodcast)
                        return;
                    podcastCollection.Add(playlist);
                    var subscriptionsItems = new List<ISidebarLibraryItem>(1);
                    var subsItem = CreateSidebarLibraryItem(LibraryNodeType.Podcast, playlist.Name, playlist, playlist.Id,
                                                            LibraryNodeOrder.Sorted);
                    subscriptionsItems.Add(subsItem);
                    sideBarLibraryView.AddRange("librarysubscriptionsnodekey", subscriptionsItems, false, false);

                    // The new podcast is selected only once loading has reached
                    // LoadingDone or later. Podcasts reported while the stored
                    // library is still loading are added without moving the selection.
                    if (loadingState >= LoadingState.LoadingDone)
                    {
                        sideBarLibraryView.SelectPodcastNode(playlist.Id);
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the stored playlist in whichever collection holds its Id and refreshes its
        /// node. Unknown Ids are ignored.
        /// </summary>
        void IMediaChangeListener.UpdatedPlaylist(IPlaylist playlist, LoadingState loadingState)
        {
            lock (playlistCollectionLock)
            {
                if (playlistCollection.ContainsKey(playlist.Id))
                {
                    playlistCollection.Replace(playlist);
                    sideBarLibraryView.UpdatePlaylist(playlist);
                }
                else if (podcastCollection.ContainsKey(playlist.Id))
                {
                    podcastCollection.Replace(playlist);
                    sideBarLibraryView.UpdatePlaylist(playlist);
                }
            }
        }

        /// <summary>
        /// Removes the playlist from whichever collection holds its Id and removes its tree node,
        /// using the podcast removal call for subscriptions. Unknown Ids are ignored.
        /// </summary>
        void IMediaChangeListener.DeletedPlaylist(IPlaylist playlist, LoadingState loadingState)
        {
            lock (playlistCollectionLock)
            {
                if (playlistCollection.ContainsKey(playlist.Id))
                {
                    playlistCollection.Remove(playlist);
                    sideBarLibraryView.RemovePlaylist("playlistsnodekey", playlist);
                }
                else if (podcastCollection.ContainsKey(playlist.Id))
                {
                    podcastCollection.Remove(playlist);
                    sideBarLibraryView.RemovePodcast((IPodcast) playlist);
                }
            }
        }

        #endregion
    }
}
