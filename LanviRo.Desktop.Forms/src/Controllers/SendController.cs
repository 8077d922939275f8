/*
 * Drives the send dialog. It keeps an Id-keyed dictionary of the media items the view lists, and
 * changes it through drops and Delete key presses. A friend selector edits the SendTo text. On
 * Send the controller checks the addresses, that media is present and media durations, then hands
 * a send command to the thread pool. Start must be called after MediaItems is set, since it hooks
 * the view events, shows the view and adds the initial items. When the send command raises
 * Completed, the controller disposes itself, which unhooks the view events.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Net.Mail;
using System.Threading;
using System.Windows.Forms;
using LanviRo.Desktop.Classes;
using LanviRo.Desktop.Command;
using LanviRo.Desktop.Interfaces;
using LanviRo.Desktop.Themes;
using LanviRo.Infrastructure;
using LanviRo.Model.Implementation;
using LanviRo.Model.Interfaces;
using Ninject.Core;

using Solbenex.Repository;
using Solbenex.Components.Common;
using LanviRo.Desktop.Controls;
using Properties = LanviRo.Desktop.Forms.Properties;

namespace LanviRo.Desktop.Controllers
{
    public class SendController : DisposableBase, IController
    {
        private readonly ISendView sendView;
        private readonly IDTClipboard dtClipboard;
        private readonly IContainer container;
        private IFriendSelector friendSelectorView;
        private FriendSelectorController friendSelectorController;
        private bool friendSelectorVisible;
        /// <summary>
        /// Only video and photo items pass the drag check and the drop filter. Anything else gets
        /// the cannot-send drop description.
        /// </summary>
        private readonly IList<MediaType> SendableMediaTypes = new List<MediaType> {MediaType.Video, MediaType.Photo};

        /// <summary>
        /// Holds the items already shown in the view, keyed by Id. It blocks duplicates across
        /// drops, and its count drives both the no-media warning and the Valid check.
        /// </summary>
        private readonly IDictionary<string, IMedia> existingMediaItems;

        /// <summary>
        /// Holds the initial items, which Start reads once. A null value is treated as an empty
        /// list.
        /// </summary>
        public IEnumerable<IMedia> MediaItems {
            get;
            set;
        }

        [Inject]
        public SendController(IContainer container, ISendView sendView, IDTClipboard dtClipboard) {
            this.container = container;
            this.sendView = sendView;
            this.dtClipboard = dtClipboard;
            existingMediaItems = new Dictionary<string, IMedia>();
        }

        public void Start() {
            
            RegisterEvents();
            // The warning text is set before AddMediaItems, because that call may ask the view to
            // show the warning when nothing was added.
            sendView.NoMediaWarningMessage = Properties.Resources.BlankMediaAlert;
            sendView.Show();
            AddMediaItems(MediaItems);
            SetFocus();
        }

        /// <summary>
        /// An item is kept only if its Id is not yet stored and its type is not audio, so dropping
        /// the same two items twice adds them once. Accepted items are recorded in the dictionary
        /// before the view is updated.
        /// </summary>
        private void AddMediaItems(IEnumerable<IMedia> newMediaItems) {
            IList<IMedia> validMediaItems = new List<IMedia>();
            if (newMediaItems == null) {
                newMediaItems = new List<IMedia>();
            }
            foreach (IMedia mediaItem in newMediaItems) {
                if (!existingMediaItems.ContainsKey(mediaItem.Id) && (mediaItem.Type != MediaType.Audio)) {   
                    existingMediaItems[mediaItem.Id] = mediaItem;
                    validMediaItems.Add(mediaItem);
                }
            }
            AddValidMediaItems(validMediaItems);
            // Once at least one item was added and the view reports a media warning message, that
            // message is replaced by an empty one.
            if (validMediaItems.Count > 0 && sendView.MediaWarningMessage()) {
                sendView.ShowMessage(string.Empty);
            }
        }

        /// <summary>
        /// The warning depends on the whole dictionary, not just the new batch. With zero stored
        /// items the warning is shown and nothing is added. Otherwise any new items go to the view
        /// and the warning is hidden.
        /// </summary>
        private void AddValidMediaItems(ICollection<IMedia> validMediaItems) {
            bool showWarning = false;
            if (existingMediaItems.Keys.Count <= 0) {
                showWarning = true;
            } else {
                if (validMediaItems.Count > 0) {
                    sendView.AddMediaItems(validMediaItems);
                }
            }
            ShowNoMediaWarning(showWarning);
        }
        private void ShowNoMediaWarning(bool show) {
            sendView.ShowNoMediaWarningMessage(show);
        }

        /// <summary>
        /// Turns null into an empty string and returns any non-empty value unchanged.
        /// </summary>
        public static string FormatString(string value) {
            if (!string.IsNullOrEmpty(value)) {
                return value;
            }
            return String.Empty;
        }

        #region Events
        /// <summary>
        /// UnRegisterEvents detaches each handler hooked here, so a handler added here must be
        /// removed there as well.
        /// </summary>
        private void RegisterEvents() {

            sendView.Send += OnSend;
            sendView.DragEnterView += OnDragging;
            sendView.DragOverView += OnDragging;
            sendView.DragDropView += OnDragDrop;
            sendView.ItemDragView += OnItemDrag;
            sendView.KeyDownView += OnKeyDown;
            sendView.SelectFriend += OnSelectFriend;
            sendView.CloseFriendSelector += OnCloseFriendSelector;
            sendView.ChooseButtonMouseDown += OnChooseButtonMouseDown;
        }

        /// <summary>
        /// Records whether the friend selector was visible at mouse-down. If it was, OnSelectFriend
        /// skips opening, so that click does not restart a selector that is already shown.
        /// </summary>
        private void OnChooseButtonMouseDown(object sender, EventArgs e) {
            if (friendSelectorView != null) {
                friendSelectorVisible = friendSelectorView.FormVisible;
            }
        }

        /// <summary>
        /// Removes the selected items from the dictionary, then from the view. The view is told to
        /// remove them whenever the selection is non-empty.
        /// </summary>
        private void RemoveMediaItems() {
            bool removed = false;
            IList<IMedia> selectedMediaItems = sendView.SelectedMediaItems;
            foreach (IMedia mediaItem in selectedMediaItems) {
                if (existingMediaItems.ContainsKey(mediaItem.Id)) {
                    existingMediaItems.Remove(mediaItem.Id);
                }
                removed = true;
            }
            if (removed) {
                sendView.RemoveMediaItems(selectedMediaItems);
            }
        }
     
        /// <summary>
        /// Checks run in order: a non-empty SendTo, then at least one stored item, then the
        /// durations. The first failing check shows its message and moves focus. Only the duration
        /// check can return true.
        /// </summary>
        private bool Valid() {
            bool valid = false;
            if (string.IsNullOrEmpty(sendView.SendTo)) {
                sendView.ShowMessage(Properties.Resources.EnterValidEmailAddress);
                sendView.Focus(SendViewControl.ToEmail);
            } else if (existingMediaItems.Keys.Count <= 0) {
                sendView.ShowMessage(Properties.Resources.NoMediaToShareAlert);
                sendView.Focus(SendViewControl.Media);
            } else {
                valid = ValidMediaItems();
            }
            return valid;
        }

        /// <summary>
        /// Focus goes to the address box while it is empty, and to the subject otherwise.
        /// </summary>
        private void SetFocus() {
            if (string.IsNullOrEmpty(sendView.SendTo)) {
                sendView.Focus(SendViewControl.ToEmail);
            } else {
                sendView.Focus(SendViewControl.Subject);
            }
        }

        private void UnRegisterEvents() {
            if (sendView != null) {
                sendView.Send -= OnSend;
                sendView.DragEnterView -= OnDragging;
                sendView.DragOverView -= OnDragging;
                sendView.DragDropView -= OnDragDrop;
                sendView.ItemDragView -= OnItemDrag;
                sendView.KeyDownView -= OnKeyDown;                
                sendView.SelectFriend -= OnSelectFriend;
                sendView.CloseFriendSelector -= OnCloseFriendSelector;
                sendView.ChooseButtonMouseDown -= OnChooseButtonMouseDown;
            }
        }

        /// <summary>
        /// Send succeeds only if Valid passes, RetrieveMediaItems finds at least one readable or
        /// synced item, and every address passes ValidateFriends. The command's inputs are copied
        /// from the view before the view is closed, and Execute is then queued on a thread-pool
        /// thread.
        /// </summary>
        private void OnSend(object sender, EventArgs e) {
            bool start = Valid();
            IList<IMedia> mediaItems = new List<IMedia>();
            if (start) {
                mediaItems = RetrieveMediaItems();
                if (mediaItems.Count == 0) {
                    sendView.ShowMessage(Properties.Resources.MediaItemNotExistAlert);
                    start = false;
                }
            }
            if (start) {
                if (ValidateFriends()) {
                    var sendCommand = container.Get<ISendCommand>();
                    // Completed is hooked before Execute is queued, so the completion cannot be
                    // missed. Its handler disposes this controller.
                    sendCommand.Completed += OnCompleted;
                    sendCommand.MediaItems = mediaItems;
                    sendCommand.SendTo = sendView.SendTo;
                    sendCommand.Subject = sendView.Subject;
                    sendView.Close();
                    ThreadPool.QueueUserWorkItem(obj => sendCommand.Execute());                    
                } else {
                    sendView.Focus(SendViewControl.ToEmail);
                }
            }
        }

     
        /// <summary>
        /// Detaches from the selector controller and closes its form. Both fields are then cleared,
        /// so the next OnSelectFriend builds a new selector.
        /// </summary>
        private void OnCloseFriendSelector(object sender, EventArgs e) {
            if (friendSelectorView != null) {
                friendSelectorController.Selected -= friendSelectorController_OnSelected;
                friendSelectorController.Unselected -= friendSelectorController_OnUnselected;
                friendSelectorController.SelectedFriends = null;
                friendSelectorController.CloseForm();
                friendSelectorController = null;
                friendSelectorView = null;
            }
        }

        private void OnSelectFriend(object sender, EventArgs e) {
            if (!friendSelectorVisible) {
                // The selector view and controller are created once and reused until closed.
                // SelectedFriends receives GetSharingFriends as a delegate, so it reads the
                // current SendTo text each time it is invoked.
                if (friendSelectorView == null) {
                    friendSelectorView = container.Get<IFriendSelector>();
                    friendSelectorController = container.Get<FriendSelectorController>();
                    friendSelectorController.FriendSharing = true;
                    friendSelectorController.FriendSelectorView = friendSelectorView;
                    friendSelectorController.Selected += friendSelectorController_OnSelected;
                    friendSelectorController.Unselected += friendSelectorController_OnUnselected;
                    friendSelectorController.SelectedFriends = GetSharingFriends;
                }
                var control = (Control) sender;
                Point point;
                var rect = control.RectangleToScreen(control.ClientRectangle);
                // Places the selector 2 pixels right of and 1 pixel below the sender's
                // bottom-right corner, in screen coordinates. For example, a 100x20 control at
                // screen point (50,200) gives the point (152,221).
                point = new Point(rect.Left + control.Width + 2, control.RectangleToScreen(control.ClientRectangle).Top + control.Height + 1);
                friendSelectorController.Location = point;
                friendSelectorController.Start();
            }
        }

        private string GetSharingFriends() {
            return sendView.SendTo;
        }

        /// <summary>
        /// Removes the friend's display name and Id from the SendTo text, keeping the address box
        /// in step with the selector.
        /// </summary>
        private void friendSelectorController_OnUnselected(object sender, SourceFriendEventArgs e) {
            var sourceFriend = e.SourceFriend;
            if (sourceFriend != null) {
                sendView.SendTo = CommonDesktopFunctions.RemoveFriendName(sendView.SendTo, sourceFriend.DisplayName, sourceFriend.Id);
            }
        }

        /// <summary>
        /// Adds the selected friend's display name and Id to the SendTo text.
        /// </summary>
        private void friendSelectorController_OnSelected(object sender, SourceFriendEventArgs e) {
            var sourceFriend = e.SourceFriend;
            if (sourceFriend != null) {
                sendView.SendTo = CommonDesktopFunctions.AddFriendName(sendView.SendTo, sourceFriend.DisplayName, sourceFriend.Id);
            }
        }

        /// <summary>
        /// Handles both DragEnter and DragOver. Data holding video or photo items is accepted as a
        /// copy and the view is shown; anything else is refused. The drop description tells the
        /// user which case applies.
        /// </summary>
        private void OnDragging(object sender, DragEventArgs e) {
            string message;
            if (dtClipboard.ContainMediaItemsOfType(e, SendableMediaTypes)) {
                sendView.Show();
                e.Effect = DragDropEffects.Copy;
                message = Properties.Resources.AddToSend;
            } else {
                e.Effect = DragDropEffects.None;
                message = Properties.Resources.CannotSendMusic;
            }

            e.Data.SetDropDescription(e.Effect, message, string.Empty);
        }

        /// <summary>
        /// Only items of the sendable types are taken from the drop. AddMediaItems then filters
        /// them again for duplicates and audio.
        /// </summary>
        private void OnDragDrop(object sender, DragEventArgs e) {
            AddMediaItems(dtClipboard.ClipboardMediaItemsOfType(e, SendableMediaTypes));
        }

        /// <summary>
        /// Starts a drag of the selected items, passing the string that CopyMediaItems returns for
        /// them.
        /// </summary>
        private void OnItemDrag(object sender, ItemDragEventArgs e) {
            String draggedItems = dtClipboard.CopyMediaItems(sendView.SelectedMediaItems);
            sendView.DoDragDrop(draggedItems);
        }

        /// <summary>
        /// Delete and Backspace both remove the selected items.
        /// </summary>
        private void OnKeyDown(object sender, KeyEventArgs e) {
            if (e.KeyCode == Keys.Delete ||
                (e.KeyCode == Keys.Back)) {
                RemoveMediaItems();
            }
        }

        /// <summary>
        /// Runs when the send command finishes, after the view was already closed in OnSend.
        /// Disposing unhooks the view events.
        /// </summary>
        private void OnCompleted(object sender, EventArgs e) {
            Dispose(true);
        }

        /// <summary>
        /// Events are unhooked only on the disposing path; a call with false does nothing.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                UnRegisterEvents();
            }
        }
        #endregion


        #region Validation

        /// <summary>
        /// Splits SendTo on the shared e-mail separators and skips empty pieces. Each piece must
        /// pass the e-mail check, and any display name that MailAddress parses out must pass the
        /// username check. Checking stops at the first failure and shows the helper's message. An
        /// empty SendTo returns true.
        /// </summary>
        private bool ValidateFriends() {
            bool valid = true;
            if (!string.IsNullOrEmpty(sendView.SendTo)) {
                var separators = CommonModelFunctions.GetEmailSeperators();
                var addresses = sendView.SendTo.Trim().Split(separators);
                for (int i = 0; i < addresses.Length; i++) {
                    if (!string.IsNullOrEmpty(addresses[i])) {
                        string message;
                        string check = addresses[i].Trim();
                        if (!CommonDesktopFunctions.ValidEmail(check, out message)) {
                            sendView.ShowMessage(message);
                            valid = false;
                            break;
                        }
                        // Parsing separates an optional display name from the address, so only
                        // that name is checked as a username.
                        MailAddress mailAddress = new MailAddress(check);
                        if (!string.IsNullOrEmpty(mailAddress.DisplayName)) {
                            if (!CommonDesktopFunctions.ValidUsername(mailAddress.DisplayName, out message)) {
                                valid = false;
                                sendView.ShowMessage(message);
                                break;
                            }
                        }

                    }

                }
            }
            return valid;
        }
        #endregion

        /// <summary>
        /// Keeps the view's items that can be read or whose status is Synced or Normal. OnSend
        /// stops with a not-exist message when none remain.
        /// </summary>
        private IList<IMedia> RetrieveMediaItems() {
            IList<IMedia> retrieveMediaList = new List<IMedia>();
            foreach (IMedia mediaItem in sendView.MediaItems) {
                if (mediaItem.CanRead || (mediaItem.Status == MediaStatus.Synced) || (mediaItem.Status == MediaStatus.Normal)) {
                    retrieveMediaList.Add(mediaItem);
                }
            }
            return retrieveMediaList;
        }

        /// <summary>
        /// The configured limits are in minutes and are compared against seconds; a video limit of
        /// 10 flags any video over 600 seconds. Photos are skipped, and a duration equal to
        /// TimeSpan.MinValue is ignored. Audio and Unknown types share the audio limit.
        /// </summary>
        private bool ValidMediaItems() {
            bool start = true;
            bool showAudio = false;
            bool showVideo = false;

            int maxVideoDuration = container.Get<IApplicationSettingModel>().MaxVideoDuration;
            int maxAudioDuration = container.Get<IApplicationSettingModel>().MaxAudioDuration;

            foreach (IMedia mediaItem in sendView.MediaItems) {
                if (mediaItem.Type != MediaType.Photo) {
                    var mediaDuration = MediaUtil.GetDuration(mediaItem);
                    if (mediaDuration != TimeSpan.MinValue) {
                        if ((mediaItem.Type == MediaType.Video) && (mediaDuration.TotalSeconds > (maxVideoDuration * 60))) {
                            showVideo = true;
                        }

                        if ((mediaItem.Type == MediaType.Audio) || (mediaItem.Type == MediaType.Unknown)) {
                            if (mediaDuration.TotalSeconds > (maxAudioDuration * 60)) {
                                showAudio = true;
                            }
                        }
                    }
                }
            }
            // When both limits were exceeded, one alert names both. Otherwise the wording and the
            // limit follow the single flagged kind.
            var alertMessage = string.Empty;
            var assetMessageLower = (showVideo) ? Properties.Resources.VideoLowercase : Properties.Resources.AudioLowercase;
            var assetMessageUpper = (showVideo) ? Properties.Resources.VideosCaption : Properties.Resources.Audios;
            if (showAudio && (showVideo != false)) {
                alertMessage = String.Format(CultureInfo.CurrentCulture, Properties.Resources.AudioVideoMaxDurationExceedAlert, maxVideoDuration.ToString(CultureInfo.CurrentCulture), maxAudioDuration.ToString(CultureInfo.CurrentCulture));
            } else if (showAudio) {
                alertMessage = String.Format(CultureInfo.CurrentCulture, Properties.Resources.MaxDurationExceedShareAlert, assetMessageUpper, maxAudioDuration.ToString(CultureInfo.CurrentCulture), assetMessageLower);
            } else if (showVideo) {
                alertMessage = String.Format(CultureInfo.CurrentCulture, Properties.Resources.MaxDurationExceedShareAlert, assetMessageUpper, maxVideoDuration.ToString(CultureInfo.CurrentCulture), assetMessageLower);
            }

            // The alert lets the user proceed anyway: Yes keeps start true and No cancels the
            // send. With no alert the result is true.
            if (!string.IsNullOrEmpty(alertMessage)) {
                if (MessageBox.Show(alertMessage, ThemeManager.Instance.GetString("lanviRoCaption"), MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1) == DialogResult.No) {
                    start = false;
                }
            }

            return start;
        }

        #region IController Members
        /// <summary>
        /// Does nothing; cleanup happens through Dispose once sending completes.
        /// </summary>
        public void Stop() {

        }
        #endregion
    }
}
