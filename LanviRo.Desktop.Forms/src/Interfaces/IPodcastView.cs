/*
 * Declares a view that lists podcast episodes, either for one podcast or across all subscriptions.
 * The user can select, play, download, cancel downloads, delete, update or unsubscribe, and the
 * view raises each of these as an event. Several of those events carry the affected media in their
 * arguments. The holder adds, removes, selects and refreshes items, switches the list view mode,
 * and toggles the controls, the loading state and the unsubscribe progress display.
 */
using System;
using Solbenex.Repository;
using LanviRo.Model.Interfaces;
using System.Collections.Generic;
using LanviRo.Desktop.Classes;
using System.Windows.Forms;
using LanviRo.Desktop.Controls;

namespace LanviRo.Desktop.Interfaces
{
    interface IPodcastView
	{
		event EventHandler SelectionChanged;

		event EventHandler<ContextMenuOpeningEventArgs> ContextMenuOpening;

		event EventHandler<ViewModeEventArgs> ViewModeChange;

		event EventHandler DeleteItems;

		event EventHandler UpdatePodcast;

		event EventHandler UnsubscribePodcast;

		event EventHandler<MediaListEventArgs> Download;

		event EventHandler<MediaListEventArgs> CancelDownload;

		event EventHandler ShowSubscriptions;

		event EventHandler ShowPrefs;

		event EventHandler<MediaEventArgs> PodcastSelected;

		event EventHandler<MediaEventArgs> PlayEpisode;

		event ItemDragEventHandler ItemDragMedia;

		void ShowOnePodcast(IPodcast podcast);

		void ShowAllSubscriptions(IList<IMedia> media);

		void AddMedia(IMedia media);

		void RemoveMedia(IMedia media);

		void SelectMedia(IMedia media);

		void ShowWarningDialog(string title, string message);

		ListViewMode ViewMode { get; set; }

		void SetViewMode(ListViewMode mode);

		IList<IMedia> SelectedMedia { get; }

		void SetControlsEnabled(bool enable);

		void UpdateView(IMedia episode, bool refreshThumbnail);

		void SetFocus();

		void DoDragDrop(string key);

		void LoadingDone();

		void EnableDownload();

		void ShowUnsubscribeProgress();

		void HideUnsubscribeProgress();
	}
}
