/*
 * Drives drag-and-drop of media onto a device. The bound drag commands decide, from the device's
 * insert capabilities, whether the dragged data can be dropped, and set the cursor, IsDragging,
 * IsDropAllowed and a message for the view. The isDraggingEnabled callback is called on each drag
 * event, so it can turn dragging off at any time. On drop, DropCommandImpl reads the data at once,
 * then filters it and queues a copy to the device on a pool thread.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using LanviRo.Light.Command;
using LanviRo.Light.ViewModel.Properties;
using LanviRo.Model.Implementation;
using LanviRo.Model.Interfaces;
using Solbenex.Components.Common;
using Solbenex.Repository;
using GalaSoft.MvvmLight.Command;

namespace LanviRo.Light.ViewModel
{  
    public class DragAndDropViewModel : DtViewModelBase
    {
        public DragAndDropViewModel(IDevice device, Func<bool> isDraggingEnabled, System.Windows.Threading.Dispatcher dispatcher)
            : base(dispatcher)
        {
            IsDraggingEnabled = isDraggingEnabled;
            // Init fills supportedMediaTypes and the refusal message, which UpdateFeedback and the
            // drop handler later read.
            Init(device);
            // Enter is where the dragged data is checked against the supported types. When
            // dragging is disabled, only the cursor is set to refused and no state changes.
            DragEnterCommand = new RelayCommand<EventArgs>(e =>
            {
                if (!IsDraggingEnabled())
                    ClipboardUtil.UpdateCursor(e, false);
                else
                {
                    UpdateFeedback(e);
                    IsDragging = true;
                }
            });
            // Over does not re-check the data: it reuses IsDropAllowed as decided on enter, so the
            // cursor stays the same for the whole drag.
            DragOverCommand = new RelayCommand<EventArgs>(e =>
            {
                if (!IsDraggingEnabled())
                    ClipboardUtil.UpdateCursor(e, false);
                else
                {
                    RefreshFeedback(e);
                    IsDragging = true;
                }
            });
            // Leaving restores the default message and the allowed flag, so the next enter starts
            // from a clean state.
            DragLeaveCommand = new RelayCommand(() => { ResetFeedback(); IsDragging = false; } );
            DropCommand = new DropCommandImpl(this, device);        
        }

        private void RefreshFeedback(EventArgs e)
        {            
            ClipboardUtil.UpdateCursor(e, IsDropAllowed);
        }

        private void UpdateFeedback(EventArgs e)
        {
            // When none of the dragged items match a supported type, the drop is marked refused
            // and the message names the types the device does accept. Otherwise the cursor shows
            // allowed and ResetFeedback sets IsDropAllowed back to true.
            if (!ClipboardUtil.ContainsSupportedMedia(e, supportedMediaTypes))
            {
                IsDropAllowed = false;
                ClipboardUtil.UpdateCursor(e, false);
                DragMessage = supportedMediaTypesMessage;
            }
            else
            {
                ClipboardUtil.UpdateCursor(e, true);
                ResetFeedback();
            }
        }

        private void ResetFeedback()
        {
            DragMessage = Resources.DropHere;
            IsDropAllowed = true;            
        }

        private void Init(IDevice device)
        {
            // Types are added in the fixed order Audio, Video, Picture, which the two-type checks
            // below rely on. For example, a device taking video and images yields [Video,
            // Picture]; this matches neither Audio pair and so falls through to VideosAndPhotos.
            supportedMediaTypes = new List<MediaType>();
            if (device.CanInsertAudio())
                supportedMediaTypes.Add(MediaType.Audio);
            if (device.CanInsertVideo())
                supportedMediaTypes.Add(MediaType.Video);
            if (device.CanInsertImages())            
                supportedMediaTypes.Add(MediaType.Picture);

            string supportedMedia = string.Empty;
            if (supportedMediaTypes.Count == 3)
                supportedMedia = Resources.MusicVideosAndPhotos;
            else if (supportedMediaTypes.Count == 2)
            {
                if (supportedMediaTypes[0] == MediaType.Audio && supportedMediaTypes[1] == MediaType.Video)
                    supportedMedia = Resources.MusicAndVideos;
                else if (supportedMediaTypes[0] == MediaType.Audio && supportedMediaTypes[1] == MediaType.Picture)
                    supportedMedia = Resources.MusicAndPhotos;
                else
                    supportedMedia = Resources.VideosAndPhotos;
            }

            else if (supportedMediaTypes.Count == 1)
            {
                MediaType mediaType = supportedMediaTypes[0];
                supportedMedia = mediaType == MediaType.Audio ? Resources.Music : (mediaType == MediaType.Video ? Resources.Videos : Resources.Photos);
            }

            // Built once per view model from the capabilities read in this call; later capability
            // changes on the device are not reflected here.
            supportedMediaTypesMessage = string.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.DropHereForbidden, supportedMedia);
        }

        private string supportedMediaTypesMessage;
        private IList<MediaType> supportedMediaTypes;
        private Func<bool> IsDraggingEnabled;
        private bool isDragging;
        /// <summary>
        /// Stays false until the first UpdateFeedback or ResetFeedback call sets it.
        /// </summary>
        private bool isDropAllowed;
        private System.Windows.Input.Cursor dragCursor;
        private string dragMessage = Resources.DropHere;
        
        public bool IsDragging { get { return isDragging; } set { if (isDragging != value) { isDragging = value; RaisePropertyChanged("IsDragging"); } } }
        public bool IsDropAllowed { get { return isDropAllowed; } set { if (isDropAllowed != value) { isDropAllowed = value; RaisePropertyChanged("IsDropAllowed"); } } }
        public System.Windows.Input.Cursor DragCursor { get { return dragCursor; } set { if (dragCursor != value) { dragCursor = value; RaisePropertyChanged("DragCursor"); } } }
        public string DragMessage { get { return dragMessage; } set { if (dragMessage != value) { dragMessage = value; RaisePropertyChanged("DragMessage"); } } }
        
        public ICommand DragEnterCommand { get; private set; }
        public ICommand DragLeaveCommand { get; private set; }
        public ICommand DragOverCommand { get; private set; }
        public ICommand DropCommand { get; private set; }

        /// <summary>
        /// Drop handler. The dropped data is read synchronously; files are scanned and copied on a
        /// pool thread, while the drag event itself is completed synchronously.
        /// </summary>
        private class DropCommandImpl : ICommand
        {
            public DropCommandImpl(DragAndDropViewModel viewModel, IDevice device)
            {
                this.viewModel = viewModel;
                this.device = device;
            }

            public bool CanExecute(object parameter)
            {
                return true;
            }

            public event EventHandler CanExecuteChanged;

            public void Execute(object parameter)
            {
                ErrorLog.Default.WriteMessage("Handling drop event");
                // Parameters that are not DragEventArgs are ignored once the log line is written.
                DragEventArgs e = parameter as DragEventArgs;
                if (e == null)
                {
                    return;
                }

                if (!viewModel.IsDraggingEnabled())
                    ClipboardUtil.UpdateCursor(e, false);
                else
                {
                    // Prevent asynchronous Drop (from lanviRo) in case Drop event we do an Update in LanviRo => e.Data is an empty IDataObject) 
                    ClipboardContent content = ClipboardUtil.GetClipboardContent(e, viewModel.supportedMediaTypes);
                    // Drop and the IsDragging reset both run on the pool thread. IsDragging is
                    // cleared only after any copy command has been queued, and through Post
                    // because this is not the UI thread.
                    ThreadPool.QueueUserWorkItem((state) =>
                    {
                        Drop(content);
                        viewModel.Post(() => viewModel.IsDragging = false);
                    });

                    // Runs without waiting for the pool work, so the drag event completes while
                    // filtering and queuing continue.
                    ClipboardUtil.HandleDragEvent(e);   
                }
            }

            /// <summary>
            /// Media items take precedence: the playlist is used only when MediaItems is null. A
            /// media list that filters down to nothing queues no command at all.
            /// </summary>
            private void Drop(ClipboardContent content)
            {
                if (content == null)
                {
                    return;
                }

                if (content.MediaItems != null)
                {
                    IList<IMedia> filteredMedia = FilteredClipboardMedia(content.MediaItems, isDrop: true);

                    if (filteredMedia.Count > 0)
                    {
                        SyncExecutor.Instance.QueueSyncCommand(new CopyToDeviceCommand(device, filteredMedia));
                    }
                }
                else if (content.Playlist != null)
                {
                    SyncExecutor.Instance.QueueSyncCommand(new CopyToDeviceCommand(device, null, content.Playlist));
                }
            }

            /// <summary>
            /// Keeps each item unless it belongs to the target device's own repository, compared by
            /// repository ID. Items without a repository, or a device without one, are always kept.
            /// For example, media dragged from this same device is left out, while media from
            /// another device passes through unchanged.
            /// </summary>
            private IList<IMedia> FilteredClipboardMedia(IEnumerable<IMedia> mediaList, bool isDrop)
            {
                // Avoid copying media to the device it's currently replicated
                // Link to library media used in this case (Drop from a device)
                // Return the library list
                IList<IMedia> filteredMediaList = new List<IMedia>();
                foreach (IMedia media in mediaList)
                {
                    if (media.MediaRepository == null || device.MediaRepository == null || !media.MediaRepository.ID.Equals(device.MediaRepository.ID))
                    {
                        IMedia potentialMedia = media;
                        if (media.MediaRepository == null && isDrop)
                        {
                            potentialMedia = FindMatchingMediaInLibrary(media);
                        }
                        filteredMediaList.Add(potentialMedia);
                    }                   
                }

                return filteredMediaList;
            }

            private IMedia FindMatchingMediaInLibrary(IMedia media)
            {
                if (!media.CanLocate)
                {
                    return media;
                }

                // A single predicate matches library items by local path, ignoring case under the
                // current culture.
                var predicates = new List<Predicate<IMedia>>(1)
                    {
                        plMedia => plMedia.CanLocate && plMedia.Location.LocalPath.Equals(media.Location.LocalPath, StringComparison.CurrentCultureIgnoreCase)
                    };

                MediaCollection matchingMedia = DtModel.Instance.MediaLibrary.GetFilteredMedia(predicates, null, null);
                // The first match wins. When there is no match, or the item cannot be located, the
                // dropped item itself is copied.
                return matchingMedia.Count > 0 ? matchingMedia[0] : media;
            }

            private DragAndDropViewModel viewModel;
            private IDevice device;
        }
    }
}
