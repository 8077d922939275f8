/*
 * Keeps the sidebar's tree control in step with library, playlist and podcast changes, and exposes
 * the sidebar's events for a listener. Public entry points that can be called from worker threads
 * check InvokeRequired and re-call themselves on the tree's UI thread: additions and edits queue
 * with BeginInvoke, while removals wait with Invoke. New nodes are placed unsorted, alphabetically
 * or pinned at the top. Pinned nodes are remembered in a shared list, so later sorting and
 * renaming leave them in place. Under the playlists parent, a setup node is shown only while it is
 * that parent's only child, and selection is moved to a nearby node whenever the selected node is
 * hidden or removed.
 */
using System;
using System.Collections.Generic;
using LanviRo.Desktop.Classes;
using LanviRo.Desktop.Interfaces;
using Solbenex.Repository;
using Infragistics.Win.UltraWinTree;

namespace LanviRo.Desktop.Views
{
	public class SidebarLibraryView : ISidebarLibraryView, ISidebarClipboard {

		/// <summary>
		/// The tree every method reads and changes; all node lookups go through its keyed root and
		/// child collections.
		/// </summary>
		private readonly UltraTree sideBarTree;
		/// <summary>
		/// Nodes added with LibraryNodeOrder.First; RepositionNode skips them, and RemovePlaylist
		/// drops a node from here when it leaves the tree.
		/// </summary>
		private readonly IList<UltraTreeNode> topPlaylistNodes = new List<UltraTreeNode>(1);

		/// <summary>
		/// Delegate types used to re-enter the matching interface method on the UI thread through
		/// Invoke or BeginInvoke.
		/// </summary>
		private delegate void AddRangeDelegate(string parentNodeKey, IEnumerable<ISidebarLibraryItem> items, bool allowEdit, bool expandParent);
		private delegate void RemovePlaylistDelegate(string parentNodeKey, IPlaylist playlistToRemove);
		private delegate void PlaylistItemDelegate(ISidebarLibraryItem playlistItem);
		private delegate void RemovePodcastDelegate(IPodcast podcast);
		/// <summary>
		/// Serializes the body of AddRange; no other method takes it.
		/// </summary>
		private readonly object @lock = new object();
		public SidebarLibraryView(UltraTree sideBarTree) {
			this.sideBarTree = sideBarTree;
		}

		public event EventHandler AddFilesToLibrary = delegate { };

		public event EventHandler AddFolderToLibrary = delegate { };

		public event EventHandler ScanForMissingMedia = delegate { };

		public event EventHandler NewPlaylist = delegate { };

		public event EventHandler RefreshITunesPlaylists = delegate { };

		public event EventHandler RefreshWMPPlaylists = delegate { };

		public event EventHandler<LibraryItemEventArgs> SidebarLibraryItemSelected = delegate { };

		public event EventHandler PlaylistSetupSelected = delegate { };

		public event EventHandler SubscriptionsSelected = delegate { };

		public event EventHandler<PlaylistItemContextEventArgs> PlaylistItemContext = delegate { };

		public event EventHandler<ValidateLabelEditEventArgs> NodeEdited = delegate { };

		public event EventHandler ImportFromGR = delegate { };

		public event EventHandler SearchPodcasts = delegate { };

		public event EventHandler<SidebarLibraryKeyEventArgs> SidebarLibraryKeyDown = delegate { };

		public event EventHandler<SidebarDragEventArgs> DragEnterTree = delegate { };

		public event EventHandler<SidebarDragEventArgs> DragDropTree = delegate { };

		public event EventHandler<SidebarDragEventArgs> DragOverTree = delegate { };

		public event EventHandler<SidebarEventArgs> DragLeaveTree = delegate { };

		/// <summary>
		/// Each item must itself be an UltraTreeNode, since it is cast and inserted directly. An
		/// unknown NodeOrder throws InvalidOperationException, and nodes already placed stay in the
		/// tree.
		/// </summary>
		void ISidebarLibraryView.AddRange(string parentNodeKey, IEnumerable<ISidebarLibraryItem> items, bool allowEdit, bool expandParent)
		{
			if (sideBarTree.InvokeRequired) {
				// Queues the call and returns at once, so the caller does not wait for the nodes
				// to appear.
				sideBarTree.BeginInvoke(new AddRangeDelegate(((ISidebarLibraryView)this).AddRange), parentNodeKey, items, allowEdit, expandParent);
				return;
			}
			lock (@lock) {
				var itemNodes = new List<UltraTreeNode>();
				foreach (var item in items) {
					var itemNode = (UltraTreeNode) item;
					itemNode.SetLibraryNodeItemIcon();
					itemNodes.Add(itemNode);
					// Editable items get one-click label editing, which EditPlaylist later starts
					// with BeginEdit.
					if (allowEdit) {
						itemNode.AllowCellEdit = AllowCellEdit.OneClick;
						itemNode.Enabled = true;
						itemNode.Override.LabelEdit = Infragistics.Win.DefaultableBoolean.True;
						itemNode.Override.CellClickAction = CellClickAction.EditStartSelect;
					}
				}
				var parentNode = sideBarTree.GetNodeByKey(parentNodeKey);
				parentNode.Visible = true;
				foreach(var itemNode in itemNodes) {
					switch(((ISidebarLibraryItem)itemNode).NodeOrder) {
						case LibraryNodeOrder.Unsorted:
							parentNode.Nodes.Add(itemNode);
							break;
						case LibraryNodeOrder.Sorted:
							AddSorted(itemNode, parentNode);
							break;
						case LibraryNodeOrder.First:
							AddTop(itemNode, parentNode);
							break;
						default:
							throw new InvalidOperationException();
					}
				}

				// After playlists are added, the setup node is hidden, and if it was selected the
				// first new node takes the selection.
				if (parentNodeKey == "playlistsnodekey") {
					UltraTreeNode treeNodeToSelect = itemNodes.Count > 0 ? itemNodes[0] : null;
					ShowHideSetupNode(treeNodeToSelect, parentNode, "playlistsetupnodekey");
				}

				if (expandParent)
					parentNode.Expanded = true;
				if (sideBarTree.ActiveNode != null)
					sideBarTree.ActiveNode.BringIntoView(true);
			}
		}

		/// <summary>
		/// Returns true when the setup node is the parent's only child and so must stay visible.
		/// For example, a setup node plus two playlists gives a count of 3, so the setup node is
		/// hidden.
		/// </summary>
		private bool ShowHideSetupNode(UltraTreeNode treeNodeToSelect, UltraTreeNode parentNode, string setupNodeKey)
		{
			var isSetupNode = parentNode.Nodes[setupNodeKey];
			// Computed before the visibility change, because hiding the node would make this test
			// false.
			var selectSetup = isSetupNode.Visible && isSetupNode == sideBarTree.ActiveNode;
			var setupMustShow = parentNode.Nodes.Count == 1;

			isSetupNode.Visible = setupMustShow;
			if (selectSetup && !setupMustShow && treeNodeToSelect != null)
				SelectNode(treeNodeToSelect);
			return setupMustShow;
		}

		private void AddTop(UltraTreeNode ultraTreeNode, UltraTreeNode parentNode)
		{
			topPlaylistNodes.Add(ultraTreeNode);
		 	parentNode.Nodes.Insert(0, ultraTreeNode);
		}

		private void AddSorted(UltraTreeNode ultraTreeNode, UltraTreeNode parentNode)
		{
			parentNode.Nodes.Add(ultraTreeNode);
			RepositionNode(parentNode, ultraTreeNode);
		}

		/// <summary>
		/// Moves a node to its alphabetical slot among the unpinned siblings, comparing text by
		/// current culture and ignoring case. For example, with siblings "Alpha" and "Delta",
		/// "charlie" passes Alpha and then compares less than Delta, so it is placed Previous to
		/// Delta. If no sibling sorts after it, it goes Next to the last unpinned sibling checked.
		/// </summary>
		private void RepositionNode(UltraTreeNode parentNode, UltraTreeNode nodeToAdd)
		{
			if(topPlaylistNodes.Contains(nodeToAdd))
				return;
			var insertLocation = NodePosition.Next;
			// Start value used only when the loop finds no sibling to compare with.
			var lastNode = parentNode.Nodes[parentNode.Nodes.Count - 1];
			foreach (UltraTreeNode treeNode in parentNode.Nodes) {
				if (nodeToAdd == treeNode || topPlaylistNodes.Contains(treeNode))
					continue;
				lastNode = treeNode;
				var compare = String.Compare(nodeToAdd.Text, treeNode.Text, StringComparison.CurrentCultureIgnoreCase);
				if(compare <= 0) {
					if (topPlaylistNodes.Contains(treeNode))
						break;
					insertLocation = NodePosition.Previous;
					break;
				}
			}
			//Placing the newly added playlist before or after the top playlists didn't fix it, it calls reposition twice for some reason.
			//we need to check parameters on this call because of the hackedness, if the node is already a top playlist node, then do NOT reposition it
			nodeToAdd.Reposition(lastNode, insertLocation);
		}

		/// <summary>
		/// Runs synchronously through Invoke, so the caller can rely on the node being gone when
		/// this returns.
		/// </summary>
		void ISidebarLibraryView.RemovePlaylist(string parentNodeKey, IPlaylist playlistToRemove)
		{
			if (sideBarTree.InvokeRequired) {
				sideBarTree.Invoke(new RemovePlaylistDelegate(((ISidebarLibraryView)this).RemovePlaylist), parentNodeKey, playlistToRemove);
				return;
			}
			var parentNode = sideBarTree.Nodes[parentNodeKey];

			foreach (UltraTreeNode node in parentNode.Nodes) {
				if(IsPlaylistNode(node)) {
					var playlist = (IPlaylist) ((ISidebarLibraryItem) node).Data;
					if (playlist.Id.Equals(playlistToRemove.Id)) {
						//We need to select something, because the MouseClicked event doesn't get called when you remove a playlist
						//because removing a node doesn't change the selected node.
						if (sideBarTree.ActiveNode == node) {
							// Selection falls back in order: the previous visible playlist, the
							// next one, the setup node when this was the last playlist, and
							// otherwise the first child of the library node.
							if (IsPlaylistNode(node.PrevVisibleNode))
								SelectNode(node.PrevVisibleNode);
							else if (IsPlaylistNode(node.NextVisibleNode))
								SelectNode(node.NextVisibleNode);
							else if (parentNodeKey == "playlistsnodekey") {
								//Show setup node.
								if (parentNode.Nodes.Count == 2) {
									//we will have 2 nodes, because we have 1 playlist node and 1 setup node
									var setupNode = parentNode.Nodes["playlistsetupnodekey"];
									setupNode.Visible = true;
									SelectNode(setupNode);
								}
							}
							else
								SelectNode(sideBarTree.Nodes["librarynodekey"].Nodes[0]);
						}
						topPlaylistNodes.Remove(node);
						// The loop ends right after removal, so the collection is not enumerated
						// further once it has changed.
						node.Remove();
						break;
					}
				}
			}
		}
	
		/// <summary>
		/// Null-safe, because PrevVisibleNode and NextVisibleNode can be null at the edges of the
		/// tree.
		/// </summary>
		private static bool IsPlaylistNode(UltraTreeNode node) {
			return node != null && node is ISidebarLibraryItem && ((ISidebarLibraryItem)node).Data is IPlaylist;
		}

		void ISidebarLibraryView.EditPlaylist(ISidebarLibraryItem playlistItem) {
			if (sideBarTree.InvokeRequired) {
				sideBarTree.BeginInvoke(new PlaylistItemDelegate(((ISidebarLibraryView)this).EditPlaylist), playlistItem);
				return;
			}
			// The node must be selected first, because the edit is started on the active node.
			SelectNode((UltraTreeNode)playlistItem);
			sideBarTree.ActiveNode.BeginEdit();
			sideBarTree.ActiveNode.BringIntoView();
		}

		void ISidebarLibraryView.PlaylistEdited(ISidebarLibraryItem playlistItem) {
			if (sideBarTree.InvokeRequired) {
				sideBarTree.BeginInvoke(new PlaylistItemDelegate(((ISidebarLibraryView)this).PlaylistEdited), playlistItem);
				return;
			}

			// Re-sorts a renamed playlist so its new text lands in order. Pinned nodes are left
			// where they are.
			var itemToReposition = (UltraTreeNode)playlistItem;
			var parentNode = sideBarTree.Nodes["playlistsnodekey"];
			RepositionNode(parentNode, itemToReposition);

			itemToReposition.BringIntoView();
		}

		/// <summary>
		/// Searches the playlists branch first, then the library's subscriptions. If the id is
		/// found in neither, nothing changes.
		/// </summary>
		void ISidebarLibraryView.UpdatePlaylist(IPlaylist playlist) {
			var parentNode = sideBarTree.Nodes["playlistsnodekey"];
			var sidebarPlaylistItem = FindPlaylistNode(parentNode, playlist.Id);
			if (sidebarPlaylistItem == null) {
				parentNode = sideBarTree.Nodes["librarynodekey"];
				var subscriptionNode = (parentNode.Nodes["librarysubscriptionsnodekey"]);
				sidebarPlaylistItem = FindPlaylistNode(subscriptionNode, playlist.Id);
			}

			if (sidebarPlaylistItem != null && sidebarPlaylistItem is ISidebarLibraryItem)
				((ISidebarLibraryItem)sidebarPlaylistItem).Data = playlist;
		}

		void ISidebarLibraryView.RemovePodcast(IPodcast podcast) {
			if (sideBarTree.InvokeRequired) {
				sideBarTree.Invoke(new RemovePodcastDelegate(((ISidebarLibraryView)this).RemovePodcast), podcast);
				return;
			}

			var libraryNode = sideBarTree.Nodes["librarynodekey"];
			var subscriptionNode = (libraryNode.Nodes["librarysubscriptionsnodekey"]);
			ISidebarLibraryItem sidebarPlaylistItem = null;
			foreach(UltraTreeNode node in subscriptionNode.Nodes) {
				var sidebarLibraryItem = node as ISidebarLibraryItem;
				if(sidebarLibraryItem != null) {
					var podcast1 = sidebarLibraryItem.Data as IPodcast;
					if (podcast1 != null && podcast1.Id.Equals(podcast.Id)) {
						sidebarPlaylistItem = sidebarLibraryItem;
						break;
					}
				}
			}

			if(sidebarPlaylistItem != null) {
				// The subscriptions parent is selected before removal when the podcast node is
				// active, so the selection does not stay on a node that is being removed.
				if (sideBarTree.ActiveNode == sidebarPlaylistItem|| subscriptionNode.Nodes.Count <= 0)
					SelectNode(subscriptionNode);
				subscriptionNode.Nodes.Remove((UltraTreeNode)sidebarPlaylistItem);
			}
		}

		public UltraTreeNode HoveredLibraryNode(System.Windows.Forms.DragEventArgs e) {
			return null;
		}

		void ISidebarLibraryView.SelectNode(string nodeKey) {
		}

		/// <summary>
		/// Returns false when the key is not a direct child of the library node.
		/// </summary>
		public bool SelectLibraryNode(string nodeKey) {
			var libraryNode = sideBarTree.Nodes["librarynodekey"];
			var node = libraryNode.Nodes[nodeKey];
			if (node == null) return false;
			//Because we change the "selected" list view, when the library node is selected, and it doesn't actually
			//trigger a selection event, we need to clear the selected node, so that if you switch from purchases to library, you get back library
			if(sideBarTree.ActiveNode == node) {
				// Clearing the active node first makes the next assignment a real change even when
				// the same node is chosen again.
				sideBarTree.ActiveNode = null;
			}
			SelectNode(node);	
			return true;
		}

		public bool SelectPlaylistNode(string playlistId) {
			var playlistsNode = sideBarTree.Nodes["playlistsnodekey"];
			return SelectPlaylist(playlistId, playlistsNode);
		}

		/// <summary>
		/// Expands a collapsed parent before selecting, so the chosen node is visible.
		/// </summary>
		private bool SelectPlaylist(string playlistId, UltraTreeNode parentNode) {
			var playlistNode = FindPlaylistNode(parentNode, playlistId);
			if (playlistNode == null)
				return false;
			if (!parentNode.Expanded)
				parentNode.Expanded = true;
			SelectNode(playlistNode);
			return true; 
		}

		public void SelectPodcastNode(string playlistId) {
			if (sideBarTree.InvokeRequired) {
				sideBarTree.BeginInvoke(new SelectPodcastNodeDelegate(SelectPodcastNode), playlistId);
				return;
			}

			// GetNodeByKey finds the subscriptions node wherever it sits, unlike the indexed
			// lookups elsewhere that need the parent node.
			var podcastsNode = sideBarTree.GetNodeByKey("librarysubscriptionsnodekey");
			SelectPlaylist(playlistId, podcastsNode);
		}

		delegate void SelectPodcastNodeDelegate(string playlistId);

		/// <summary>
		/// The tree is focused before the node is activated and marked as selected.
		/// </summary>
		private void SelectNode(UltraTreeNode node) {
			sideBarTree.Focus();
			sideBarTree.ActiveNode = node;
			sideBarTree.ActiveNode.Selected = true;
		}

		/// <summary>
		/// Searches depth-first and returns the first playlist node whose Id equals the given id,
		/// or null if there is none. Children of non-playlist nodes are searched recursively, but a
		/// playlist node's own children are not searched.
		/// </summary>
		private static UltraTreeNode FindPlaylistNode(UltraTreeNode parentNode, string playlistId) {
			UltraTreeNode playlistNode = null;
			foreach (UltraTreeNode node in parentNode.Nodes) {
				if (IsPlaylistNode(node)) {
					var playlist = (IPlaylist) ((ISidebarLibraryItem) node).Data;
					if (!playlist.Id.Equals(playlistId)) continue;
					playlistNode = node;
					break;
				}
				if (node.Nodes != null && node.Nodes.Count > 0) {
					playlistNode = FindPlaylistNode(node, playlistId);
					if (playlistNode != null) break;
				}
			}
			return playlistNode;
		}

		public void HighlightHoveredNode(UltraTreeNode nodeAtPoint) {
		}

		public void ClearHoveredNode() {
		}
	}
}
