/*
 * Connects an IPictureView to the rest of the application by handling its events: arrow keys move
 * between pictures or zoom, Escape and the view's close event close it, and selection changes
 * check, load and show the chosen item. Start subscribes to the view's events. ShowItems then
 * supplies the item list and the caller's delete, remove and close callbacks, which the delete and
 * close handlers later invoke. A slideshow controller is built on demand and torn down when it
 * exits. Pictures shown directly or by the slideshow are reported through the MediaPlayed event.
 * Stop or Dispose detaches every view handler.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using LanviRo.Desktop.Classes;
using LanviRo.Desktop.Command;
using LanviRo.Desktop.Controls;
using LanviRo.Desktop.Interfaces;
using LanviRo.Model.Interfaces;
using LanviRo.Services;
using Solbenex.Components.Common;
using Solbenex.Repository;
using Ninject.Core;

namespace LanviRo.Desktop.Controllers
{
    public class PictureViewController : DisposableBase, IController, IPlaybackNotifier
    {
        /// <summary>
        /// Each backing delegate starts with an empty handler, so raising it needs no null check
        /// even when nobody has subscribed.
        /// </summary>
        private EventHandler<MediaGroupPlayedEventArgs> mediaGroupPlayed = delegate { };
        private EventHandler<MediaPlayedEventArgs> mediaPlayed = delegate { };
        private EventHandler<PlayStateChangedEventArgs> playStateChanged = delegate { };
        private EventHandler endOfPresentation = delegate { };
        private EventHandler<RepeatModeChangedEventArgs> repeatModeChanged = delegate { };

        /// <summary>
        /// Guards RegisterEvents and UnRegisterEvents so handlers are attached at most once and are
        /// only removed after being added.
        /// </summary>
        private bool eventsRegistered;
        private readonly IContainer container;
        private readonly IPictureView pictureView;
        private readonly IDTClipboard dtClipboard;
        /// <summary>
        /// Holds the same list reference passed to ShowItems, so MediaDeleted removes the item from
        /// the caller's list as well.
        /// </summary>
        private IList <IMedia> mediaItems;
        private int startIndex;
        /// <summary>
        /// Optional; MediaDeleted checks it for null before calling it.
        /// </summary>
        private Command.RemoveSelection removeSelection;
        private Command.PictureViewClose pictureViewClose;
        /// <summary>
        /// Set only while a slideshow runs; OnSlideShowExit disposes it and clears it.
        /// </summary>
        private SlideshowController slideshowController;
        private bool canDeleteMedia;
        private Command.DeleteMedia deleteMediaDelegate;

        /// <summary>
        /// Each public event forwards add and remove to its private delegate field.
        /// </summary>
        public event EventHandler<MediaGroupPlayedEventArgs> MediaGroupPlayed
        {
            add { mediaGroupPlayed += value; }
            remove { mediaGroupPlayed -= value; }
        }

        public event EventHandler<MediaPlayedEventArgs> MediaPlayed
        {
            add { mediaPlayed += value; }
            remove { mediaPlayed -= value; }
        }

        public event EventHandler<PlayStateChangedEventArgs> PlayStateChanged
        {
            add { playStateChanged += value; }
            remove { playStateChanged -= value; }
        }

        public event EventHandler EndOfPresentation
        {
            add { endOfPresentation += value; }
            remove { endOfPresentation -= value; }
        }

        public event EventHandler<RepeatModeChangedEventArgs> RepeatModeChanged
        {
            add { repeatModeChanged += value; }
            remove { repeatModeChanged -= value; }
        }

        /// <summary>
        /// No view events are attached here; that waits until Start.
        /// </summary>
        [Inject]
        public PictureViewController(IContainer container, IPictureView pictureView, IDTClipboard dtClipboard)
        {
            this.container = container;
            this.pictureView = pictureView;
            this.dtClipboard = dtClipboard;
        }

        /// <summary>
        /// Detaching the view's handlers keeps the view from calling back into a disposed
        /// controller.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                UnRegisterEvents();
            }
        }

        /// <summary>
        /// Adds eleven handlers. The flag stops a second Start from attaching them again, which
        /// would make every view event run its handler twice.
        /// </summary>
        private void RegisterEvents()
        {
            if (!eventsRegistered)
            {
                pictureView.PictureControlKeyDown += OnPictureView_KeyDown;
                pictureView.PictureViewModeChange += OnPictureView_PictureViewModeChange;
                pictureView.PictureViewClose += OnPictureView_PictureViewClose;
                pictureView.StartSlideshow += OnPictureView_StartSlideshow;
                pictureView.DeleteMedia += OnPictureView_DeleteMedia;
                pictureView.SendItems += OnPictureView_SendItems;
                pictureView.PublishMediaItems += pictureView_PublishMediaItems;
                pictureView.SelectedItemChanged += OnPictureView_SelectedItemChanged;
                pictureView.ControlDeactivate += OnPictureView_ControlDeActivate;
                pictureView.UnhandleableImageFound += OnPictureView_UnhandleableImageFound;
                pictureView.ItemDragView += OnItemDrag;

                eventsRegistered = true;
            }
        }

        private void OnPictureView_StartSlideshow(object sender, EventArgs e)
        {
            // A new slideshow is built from the view's current items, starting at the selected
            // one. Its MediaPlayed is relayed so that subscribers also see pictures shown during
            // the slideshow.
            slideshowController = new SlideshowController(pictureView.Items, pictureView.SelectedItem);
            slideshowController.Exited += OnSlideShowExit;
            slideshowController.MediaPlayed += OnMediaPlayed;
            slideshowController.Start();
        }

        private void OnMediaPlayed(object sender, SlideShowEventArgs e)
        {
            mediaPlayed(this, new MediaPlayedEventArgs(e.Media));
        }

        private void OnSlideShowExit(object sender, SlideShowEventArgs e)
        {
            // The controller is disposed and cleared so that the next StartSlideshow builds a
            // fresh one.
            if (slideshowController != null)
            {
                slideshowController.Dispose();
                slideshowController = null;
            }

            // The view returns to the picture the slideshow ended on, and focus is then given back
            // to it.
            pictureView.ShowItem(e.Media);
            pictureView.RestoreFocus();
        }

        private void OnPictureView_UnhandleableImageFound(object sender, EventArgs e)
        {
            pictureView.ShowErrorMessage(ImageErrorType.GenericError);
        }

        private void OnPictureView_ControlDeActivate(object sender, EventArgs e)
        {
            pictureView.Deactivate();
        }

        private void OnPictureView_SelectedItemChanged(object sender, PictureViewSelectedItemChangedEventArgs e)
        {
            // Any error left over from the previous item is cleared before the new one is checked.
            pictureView.HideErrorMessage();

            if (e.Media != null)
            {
                pictureView.HideProgress();

                // The item is reported as not found only when all three checks fail. For example,
                // an item for which IsFile is true but IsExistingFile is false skips this branch
                // and goes on to the read and load steps.
                if (!MediaUtil.IsExistingFile(e.Media) && !MediaUtil.IsFile(e.Media) && !e.Media.CanLocate)
                {
                    pictureView.ShowErrorMessage(ImageErrorType.FileNotFound);
                    return;
                }

                // Delete is offered only when the caller allowed deletion in ShowItems and the
                // item can be read.
                pictureView.EnableDelete(canDeleteMedia && e.Media.CanRead);

                // An item whose status is Error is still passed to ShowImage and reported as
                // played, rather than waiting for a load.
                if (e.Media.CanRead || e.Media.Status == MediaStatus.Error)
                {
                    pictureView.ShowImage(e.Media);
                    mediaPlayed(this, new MediaPlayedEventArgs(e.Media));
                }
                else if (!e.Media.CanRead)
                {
                    // The handler is attached once per item and detached when the load ends.
                    e.Media.StatusChanged -= Item_StatusChanged;
                    e.Media.StatusChanged += Item_StatusChanged;
                    // Progress stays visible until Item_StatusChanged receives a Loaded or Error
                    // status.
                    pictureView.ShowProgress();
                }
            }
        }

        /// <summary>
        /// Detaches itself on either terminal status, whether or not the item is still selected.
        /// The view is updated only if the item is still the selected one, so a load that finishes
        /// after the user has moved on does not replace the current picture.
        /// </summary>
        private void Item_StatusChanged(object sender, MediaStatusEventArgs e)
        {
            if (e.MediaStatus == MediaStatus.Loaded || e.MediaStatus == MediaStatus.Error)
            {
                ((IMedia)sender).StatusChanged -= Item_StatusChanged;
            }
            // Ids are compared without regard to case.
            if (pictureView.SelectedItem != null && pictureView.SelectedItem.Id.Equals(e.MediaItemId, StringComparison.OrdinalIgnoreCase))
            {
                if (e.MediaStatus == MediaStatus.Loaded)
                {
                    pictureView.ShowImage((IMedia)sender);
                }
                else if (e.MediaStatus == MediaStatus.Error)
                {
                    pictureView.ShowErrorMessage(ImageErrorType.DownloadFailed);
                }
            }
        }

        private void OnPictureView_SendItems(object sender, EventArgs e)
        {
            // A new command is resolved from the container for each send, and it carries only the
            // currently selected item.
            var sendCommand = container.Get<ISendMediaCommand>();
            sendCommand.MediaItems = new[] { pictureView.SelectedItem };
            sendCommand.Execute();
        }

        /// <summary>
        /// Static because it uses no controller state and just hands the event arguments to
        /// PublishController.
        /// </summary>
        static void pictureView_PublishMediaItems(object sender, PublishMediaItemsEventArgs e)
        {
            PublishController.PublishMedia(e);
        }

        /// <summary>
        /// Must remove exactly the handlers that RegisterEvents adds, so the two lists have to be
        /// kept in step.
        /// </summary>
        private void UnRegisterEvents()
        {
            if (eventsRegistered)
            {
                pictureView.PictureControlKeyDown -= OnPictureView_KeyDown;
                pictureView.PictureViewModeChange -= OnPictureView_PictureViewModeChange;
                pictureView.PictureViewClose -= OnPictureView_PictureViewClose;
                pictureView.StartSlideshow -= OnPictureView_StartSlideshow;
                pictureView.DeleteMedia -= OnPictureView_DeleteMedia;
                pictureView.SendItems -= OnPictureView_SendItems;
                pictureView.PublishMediaItems -= pictureView_PublishMediaItems;
                pictureView.SelectedItemChanged -= OnPictureView_SelectedItemChanged;
                pictureView.ControlDeactivate -= OnPictureView_ControlDeActivate;
                pictureView.UnhandleableImageFound -= OnPictureView_UnhandleableImageFound;
                pictureView.ItemDragView -= OnItemDrag;

                eventsRegistered = false;
            }
        }

        private void OnPictureView_DeleteMedia(object sender, EventArgs e)
        {
            // Deletion is left to the caller's delegate. The controller's own list and the view
            // are changed only in MediaDeleted.
            deleteMediaDelegate(pictureView.SelectedItem);
        }

        /// <summary>
        /// The order matters: removal from the list and the removeSelection callback both read the
        /// view's selected item, so DeleteSelectedMedia, which changes the view, runs last.
        /// </summary>
        public void MediaDeleted()
        {
            mediaItems.Remove(pictureView.SelectedItem);
            if (removeSelection != null)
            {
                removeSelection(pictureView.SelectedItem);
            }
            pictureView.DeleteSelectedMedia();
        }

        private void OnPictureView_PictureViewClose(object sender, EventArgs e)
        {
            ClosePictureView();
        }

        private void OnPictureView_PictureViewModeChange(object sender, PictureViewModeEventArgs e)
        {
            pictureView.ChangePictureViewMode(e.NewPictureViewMode);
        }

        /// <summary>
        /// Every handled key first clears any error message. Escape closes the view the same way
        /// the view's close event does, and other keys are ignored.
        /// </summary>
        private void OnPictureView_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Left:
                    {
                        pictureView.HideErrorMessage();
                        pictureView.ShowPreviousImage();
                        break;
                    }
                case Keys.Right:
                    {
                        pictureView.HideErrorMessage();
                        pictureView.ShowNextImage();
                        break;
                    }
                case Keys.Up:
                    {
                        pictureView.HideErrorMessage();
                        pictureView.ZoomIn();
                        break;
                    }
                case Keys.Down:
                    {
                        pictureView.HideErrorMessage();
                        pictureView.ZoomOut();
                        break;
                    }
                case Keys.Escape:
                    {
                        pictureView.HideErrorMessage();
                        ClosePictureView();
                        break;
                    }
            }
        }

        public void Start()
        {
            RegisterEvents();
        }

        public void Stop()
        {
            UnRegisterEvents();
        }

        /// <summary>
        /// Stores the callbacks used later by delete and close, raises MediaGroupPlayed for photos,
        /// and then loads the items into the view starting at the given index.
        /// </summary>
        public void ShowItems(IList<IMedia> mediaItemsToShow, int start, Command.RemoveSelection removeSelectionDelegate, bool canDelete, Command.DeleteMedia deleteMedia, Command.PictureViewClose pictureViewCloseDelegate)
        {
            mediaItems = mediaItemsToShow;
            canDeleteMedia = canDelete;
            deleteMediaDelegate = deleteMedia;
            startIndex = start;
            removeSelection = removeSelectionDelegate;
            pictureViewClose = pictureViewCloseDelegate;
            mediaGroupPlayed(this, new MediaGroupPlayedEventArgs(MediaType.Photos));
            pictureView.AddRange(mediaItems, startIndex);
        }

        /// <summary>
        /// The view is closed first, and then the caller is notified through the delegate given to
        /// ShowItems.
        /// </summary>
        private void ClosePictureView()
        {
            pictureView.Close();
            pictureViewClose();
        }

        /// <summary>
        /// The selected item is copied through the clipboard service, and the returned string is
        /// offered as text data. The drag shows a thumbnail image and permits only a copy.
        /// </summary>
        private void OnItemDrag(object sender, ItemDragEventArgs e)
        {
            IMedia item = pictureView.SelectedItem;
            string uri = dtClipboard.CopyMediaItems(new IMedia[] { item });

            System.Drawing.Image image = GetDragImage(item);
            var dataItems = new KeyValuePair<string, object>(DataFormats.Text, uri);

            DragSourceHelper.DoDragDrop((Control)pictureView, image, new System.Drawing.Point(0, 0), DragDropEffects.Copy, dataItems);
        }

        /// <summary>
        /// Returns an 80×80 image taken from the item's thumbnail. If there is no thumbnail or its
        /// copy is null, it uses the default photo thumbnail instead, which the using block
        /// disposes once its image has been taken.
        /// </summary>
        private static System.Drawing.Image GetDragImage(IMedia media)
        {
            System.Drawing.Image image = null;
            System.Drawing.Size size = new System.Drawing.Size(80, 80);

            Thumbnail thumbnail = media.GetThumbnail(null);
            if (thumbnail != null)
            {
                image = thumbnail.ImageCopy(size);
            }

            if (image != null)
                return image;

            using (Thumbnail def = Thumbnailer.Instance.GetDefaultForMedia(MediaType.Photos))
            {
                image = def.ImageCopy(size);
            }

            return image;
        }
    }
}
