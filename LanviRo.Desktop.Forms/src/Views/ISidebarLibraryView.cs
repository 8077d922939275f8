/*
 * Declares the actions on a sidebar playlist item and the library tree contract, which extends the
 * sidebar drop contract. The holder adds items under a parent node key, and it removes, edits and
 * updates playlists and removes podcasts. It selects nodes by key or by playlist id, and
 * SelectLibraryNode and SelectPlaylistNode return a bool. Commands such as adding files or
 * folders, scanning for missing media, creating and refreshing playlists, ImportFromGR, searching
 * podcasts, selection, key presses and node edits are raised as events.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Solbenex.Repository;
using Infragistics.Win.UltraWinTree;
using LanviRo.Desktop.Classes;
using LanviRo.Desktop.Interfaces;

namespace LanviRo.Desktop.Views
{
	internal enum SidebarPlayListItemAction
	{
		Play,
		Rename,
		Delete
	}

	interface ISidebarLibraryView : ISidebarClipboard
	{
		void AddRange(string parentNodeKey, IEnumerable<ISidebarLibraryItem> items, bool allowEdit, bool expandParent);

		void RemovePlaylist(string parentNodeKey, IPlaylist playlistToRemove);

		void EditPlaylist(ISidebarLibraryItem playlistItem);

		void UpdatePlaylist(IPlaylist playlist);

		void PlaylistEdited(ISidebarLibraryItem playlistItem);

		event EventHandler AddFilesToLibrary;

		event EventHandler AddFolderToLibrary;

		event EventHandler ScanForMissingMedia;

		event EventHandler NewPlaylist;

		event EventHandler RefreshITunesPlaylists;

		event EventHandler RefreshWMPPlaylists;

		event EventHandler<PlaylistItemContextEventArgs> PlaylistItemContext;

		event EventHandler ImportFromGR;

		event EventHandler SearchPodcasts;

		event EventHandler<LibraryItemEventArgs> SidebarLibraryItemSelected;

		event EventHandler PlaylistSetupSelected;

		event EventHandler SubscriptionsSelected;

		event EventHandler<SidebarLibraryKeyEventArgs> SidebarLibraryKeyDown;

		event EventHandler<ValidateLabelEditEventArgs> NodeEdited;

		UltraTreeNode HoveredLibraryNode(DragEventArgs e);

		void SelectNode(string nodeKey);

		bool SelectLibraryNode(string nodeKey);

		bool SelectPlaylistNode(string playlistId);

		void SelectPodcastNode(string playlistId);

		void RemovePodcast(IPodcast podcast);
	}
}
