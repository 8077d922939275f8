/*
 * Declares the ImageErrorType values and a picture viewer contract. The viewer holds a list of
 * media and tracks a selected item and a removed item. It offers navigation, zoom, mode changes,
 * and progress and error display. User actions such as key presses, deletion, sending, publishing,
 * starting a slideshow and dragging are raised as events for the holder to handle.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Solbenex.Repository;
using LanviRo.Desktop.Classes;

namespace LanviRo.Desktop.Interfaces
{
    /// <summary>
    /// These are the failure kinds passed to ShowErrorMessage, so the view can choose what to show
    /// for each one.
    /// </summary>
    public enum ImageErrorType
    {
        InvalidImage,
        FileNotFound,
        GenericError,
        DownloadFailed
    }

    public interface IPictureView
    {
        IMedia SelectedItem { get; }

        IMedia RemovedItem { get; }

        IList<IMedia> Items { get; }

        void AddRange(IList<IMedia> mediaList, int startIndex);

        event EventHandler<KeyEventArgs> PictureControlKeyDown;

        event EventHandler<PictureViewModeEventArgs> PictureViewModeChange;

        event EventHandler PictureViewClose;

        event EventHandler StartSlideshow;

        event EventHandler DeleteMedia;

        event EventHandler SendItems;
        
        event EventHandler<PublishMediaItemsEventArgs> PublishMediaItems;

        event EventHandler<PictureViewSelectedItemChangedEventArgs> SelectedItemChanged;

        event EventHandler ControlDeactivate;

        event EventHandler UnhandleableImageFound;

        event ItemDragEventHandler ItemDragView;

        void RestoreFocus();

        void ShowPreviousImage();

        void ShowNextImage();

        void ZoomIn();

        void ZoomOut();

        void ChangePictureViewMode(PictureViewMode newMode);

        void Close();

        void DeleteSelectedMedia();

        void ShowImage(IMedia item);

        void ShowProgress();

        void HideProgress();

        void Deactivate();

        void EnableDelete(bool enable);

        void ShowErrorMessage(ImageErrorType imageErrorType);

        void HideErrorMessage();

        void ShowItem(IMedia item);

        void DoDragDrop(string key);
    }
}
