/*
 * Declares the contract a library pane meets for its controllers. Controllers push media into it,
 * set columns, sorting, view mode and thumbnail size, change the selection and playback badges,
 * and ask it to confirm removals. The pane reports activation, selection, sending, publishing,
 * deleting, resizing, viewing, keys, drag and drop, sorting, context menus and column changes back
 * through events. Three members read the current selection: the items, their count and their
 * indices.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using LanviRo.Desktop.Controls;
using LanviRo.Model.Interfaces;
using Solbenex.Components.Common;
using Solbenex.Repository;

namespace LanviRo.Desktop.Interfaces
{
    /// <summary>
    /// A library pane: the list or thumbnails of media with its buttons, as the library
    /// controllers drive it.
    /// </summary>
    public interface ILibraryView
    {
        /// <summary>
        /// Returns the pane as a WinForms UserControl, for code that needs the control object
        /// itself and not just this interface.
        /// </summary>
        UserControl LibraryView { get; }

        string HeaderText { get; set; }

        ListViewMode ViewMode { get; set; }

        IList<IMedia> SelectedMedia { get; }

        int SelectedMediaCount { get; }

        IList<int> SelectedMediaIndices { get; }

        /// <summary>
        /// Returns only the selected items of the given MediaType, as a separate list from
        /// SelectedMedia.
        /// </summary>
        IList<IMedia> SelectedMediaOfType(MediaType type);

        void SetMediaType(MediaType type);

        void SetSendEnabling(bool enable);

        void SetViewPlayVisibleStatus(MediaType mediaItemType);

        void SetDeletingEnable(bool deleting);

        void SetThumbnailIconSize(int size);

        void ResizeThumbnails(Size newSize);

        /// <summary>
        /// Takes the number of items to show, plus a flag that says whether loading is still in
        /// progress.
        /// </summary>
        void SetCount(int itemsCount, bool loading);

        void AddRange(IList<IMedia> items);

        void RemoveMedia(ICollection<IMedia> mediaList);

        void ClearLibraryItems();

        /// <summary>
        /// The second argument chooses whether the item's thumbnail is redrawn along with its other
        /// data.
        /// </summary>
        void RefreshMedia(IMedia media, bool refreshThumbnail);

        void Refresh();

        void RefreshColumns();

        /// <summary>
        /// Takes the ordered column descriptions together with the set of columns that may be
        /// shown.
        /// </summary>
        void SetColumnLayout(IList<ColumnInfo> columnLayout, ColumnId availableColumns);

        void SetSorting(ColumnId columnId, bool sortAscending);

        /// <summary>
        /// Returns a bool that reports whether the item could be selected.
        /// </summary>
        bool SelectMedia(IMedia media);

        void SelectMediaList(ICollection<IMedia> mediaList);

        void SelectAllMedia();

        void RemoveSelection(IMedia item);

        void ClearSelection();

        /// <summary>
        /// Addresses the item by its index in the view, not by IMedia.
        /// </summary>
        void SetPlaybackBadge(int index, PlaybackBadge playState);

        void ClearPlaybackBadges();

        void SetFocus();

        void DoDragDrop(string key);

        /// <summary>
        /// Takes how many items would be removed and returns the user's answer as a bool.
        /// </summary>
        bool ShowRemoveMediaAlert(int removeCount);

        void ShowNoMediaSelectedToRemoveAlert(string dialogCaption);

        event EventHandler Activated;

        event EventHandler Deactivated;

        event EventHandler SelectionChanged;

        event EventHandler DeleteItems;

        event EventHandler<MediaItemsEventArgs> SendMedia;

        event EventHandler<PublishMediaItemsEventArgs> PublishMediaItems;

        event EventHandler<ThumbnailResizeEventArgs> ResizeItems;

        event EventHandler<ViewModeEventArgs> ViewModeChange;

        event EventHandler<ViewMediaEventArgs> ViewMediaItems;

        event EventHandler<KeyEventArgs> KeyDownMedia;

        event EventHandler<KeyEventArgs> KeyUpMedia;

        event KeyPressEventHandler KeyPressMedia;

        event DragEventHandler DragEnterView;

        event DragEventHandler DragOverView;

        event DragEventHandler DragDropView;

        event ItemDragEventHandler ItemDragView;

        event EventHandler<ListViewSortingChangedEventArgs> ListViewSortingChanged;

        event EventHandler<ContextMenuOpeningEventArgs> ContextMenuOpening;

        event EventHandler<ColumnCountChangedArgs> ColumnCountChanged;

        event ColumnReorderedEventHandler ColumnReordered;
    }
}
