/*
 * Drives a publish window for one publish type. A static entry point resolves the controller from
 * the injection kernel, starts it, and opens the view with only those media items whose type the
 * plugin supports. On publish, every item's metadata is checked against the plugin's metadata
 * limits and the authenticator may show a login. The plugin's publisher then runs on a thread-pool
 * thread. Publisher events set each item's status, move a progress bar scaled to 100 units per
 * item, and add to a skip list that also holds files rejected before upload. Completion or
 * cancellation may post a usage statistic, shows the totals and disposes the items; closing the
 * view stops the controller and resets item statuses.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;

using LanviRo.Desktop.Classes;
using LanviRo.Desktop.Interfaces;
using LanviRo.Desktop.Forms.Properties;
using LanviRo.Model.Interfaces;
using LanviRo.Publishing.Plugins;
using Solbenex.Components.Common;
using Solbenex.Repository;
using LanviRo.Desktop.Views;
using LanviRo.Services.Statistics;
using LanviRo.Desktop.Controls;

namespace LanviRo.Desktop.Controllers
{
    public class PublishController : IController
    {
        /// <summary>
        /// Progress units per publishable item. The view's range is this times the item count, and
        /// publisher_Progress maps an item's index plus its fraction into that range.
        /// </summary>
        private const int ProgressPerMedia = 100;
        /// <summary>
        /// Status text shown while a custom authentication is in progress.
        /// </summary>
        private const string Authenticating = "Authenticating ...";

        private readonly IContainer container;
        private readonly IPublishView publishView;
        private readonly IPublishingPluginManager publishingPluginManager;
        private readonly IDTClipboard dtClipboard;
        /// <summary>
        /// Guards RegisterEvents and UnRegisterEvents, so view handlers are attached at most once
        /// and detached only when attached.
        /// </summary>
        private bool eventsRegistered;
        /// <summary>
        /// Set in OpenPublishForm. It selects the plugin's attributes, authenticator and publisher,
        /// and the media type of the posted statistic.
        /// </summary>
        private PublishType publishType;
        /// <summary>
        /// Filled in OpenPublishForm. Add filters both the initial items and dropped items by it,
        /// so Add cannot run before OpenPublishForm.
        /// </summary>
        private Collection<MediaType> supportedMediaTypes;
        private IPublisher publisher;
        /// <summary>
        /// Rebuilt by each StartPublish. Its order defines the progress index, EndPublish disposes
        /// its items, and Stop resets their media statuses.
        /// </summary>
        private Collection<PublishableMedia> publishableMediaCollection;
        /// <summary>
        /// Pairs of media title and reason. It is reset at each publish and receives both
        /// pre-upload rejections and items the publisher skips or fails.
        /// </summary>
        private IList<Solbenex.Components.Common.Tuple<string, string>> skippedFiles;
        /// <summary>
        /// Number of items rejected before upload. It is captured before the publisher can add
        /// skips, so EndPublish can add these items back into the total.
        /// </summary>
        private int rejectedCount;

        [Ninject.Core.Inject]
        public PublishController(IContainer container, IPublishView publishView, IPublishingPluginManager publishingPluginManager, IDTClipboard dtClipboard)
        {
            this.container = container;
            this.publishView = publishView;
            this.publishingPluginManager = publishingPluginManager;
            this.dtClipboard = dtClipboard;
        }

        /// <summary>
        /// Start must run before OpenPublishForm, so that view events are wired before the view is
        /// shown and items are added.
        /// </summary>
        public static void PublishMedia(PublishMediaItemsEventArgs e)
        {
            PublishController controller = DTInject.Kernel.Get<PublishController>();
            controller.Start();
            controller.OpenPublishForm(e);
        }

        #region IController Members

        /// <summary>
        /// Attaches the view handlers and registers with the ControllerManager; Stop reverses both.
        /// </summary>
        public void Start()
        {
            RegisterEvents();
            container.Get<ControllerManager>().Add(this);
        }

        public void Stop()
        {
            UnRegisterEvents();
            container.Get<ControllerManager>().Remove(this);

            // Still null if the window closes before any publish, and then there are no statuses
            // to reset.
            if (publishableMediaCollection != null)
            {
                // Each item's Id holds its source IMedia, whose status is reset to None when the
                // controller stops.
                foreach (PublishableMedia publishableMedia in publishableMediaCollection)
                {
                    ((IMedia)publishableMedia.Id).Status = MediaStatus.None;
                }
            }
        }

        #endregion

        /// <summary>
        /// Stores the supported types before Add filters with them, and sets up the view's metadata
        /// fields and plugin name before items arrive.
        /// </summary>
        private void OpenPublishForm(PublishMediaItemsEventArgs e)
        {
            publishType = e.PublishType;
            IAttributes attributes = publishingPluginManager.GetAttributes(e.PublishType);
            supportedMediaTypes = attributes.SupportedMediaTypes;
            publishView.Setup(attributes.SupportedMetadata, attributes.Name);
            publishView.Show();
            Add(e.MediaItems);
        }

        private void RegisterEvents()
        {
            if (!eventsRegistered)
            {
                publishView.Publish += OnPublish;
                publishView.DragEnterView += OnDragging;
                publishView.DragOverView += OnDragging;
                publishView.DragDropView += OnDragDrop;
                publishView.ItemDragView += OnItemDrag;
                publishView.ViewClosing += OnViewClosing;
                publishView.OpenPublishedMedia += OnOpenPublishedMedia;
                publishView.DataChanged += OnDataChanged;
                eventsRegistered = true;
            }
        }

        private void UnRegisterEvents()
        {
            if (eventsRegistered)
            {
                publishView.Publish -= OnPublish;
                publishView.DragEnterView -= OnDragging;
                publishView.DragOverView -= OnDragging;
                publishView.DragDropView -= OnDragDrop;
                publishView.ItemDragView -= OnItemDrag;
                publishView.ViewClosing -= OnViewClosing;
                publishView.OpenPublishedMedia -= OnOpenPublishedMedia;
                publishView.DataChanged -= OnDataChanged;
                eventsRegistered = false;
            }
        }

        /// <summary>
        /// Closing the view stops the controller, which detaches every view handler and deregisters
        /// it.
        /// </summary>
        private void OnViewClosing(object sender, EventArgs e)
        {
            Stop();
        }

        private void OnOpenPublishedMedia(object sender, EventArgs e)
        {
            // The publisher is assigned only in StartPublish. Its view page is passed to
            // Process.Start, which opens it with the shell's default handler. Only Win32Exception
            // is caught and logged.
            string viewPage = publisher.ViewPage.ToString();
            try
            {
                Process.Start(viewPage);
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                ErrorLog.Default.WriteError(ex, string.Format("LanviRo.Desktop.Controllers.PublishController.OnOpenPublishedMedia(), error viewing published media {0}", viewPage));
            }
        }

        /// <summary>
        /// Validates only the changed field (e.MetadataId) across the selected media and collects
        /// one line per failing item. FindPublishableMetadataForId throws if the id is not among
        /// the plugin's metadata.
        /// </summary>
        private void OnDataChanged(object sender, DataChangedEventArgs e)
        {
            publishView.HideStatus();
            IList<IMedia> selectedMedia = publishView.SelectedMedia;
            StringBuilder errors = new StringBuilder();
            PublishableMetadata metadata = FindPublishableMetadataForId(e.MetadataId);

            foreach (IMedia media in selectedMedia)
            {
                MetadataValuesMap values = publishView.GetMetadataForMedia(media);
                string error = ValidateMetadata(media, metadata, values[metadata.Id]);
                if (error != null)
                {
                    errors.AppendLine(error);
                }
            }

            if (errors.Length > 0)
            {
                string caption = "Validation error:" + Environment.NewLine;
                publishView.ShowWarningIcon(e.MetadataId, caption + errors);
                return;
            }
            publishView.HideWarningIcon(e.MetadataId);
        }

        /// <summary>
        /// Any validation error stops the publish before authentication. AuthenticatedRequired is
        /// checked a second time after DoAuthentication, so a cancelled or failed login that leaves
        /// it true does not start publishing.
        /// </summary>
        private void OnPublish(object sender, EventArgs e)
        {
            publishView.HideStatus();

            string errorInfo;
            if (Validate(out errorInfo) > 0)
            {
                publishView.ShowStatus("Some fields failed validation");
                MessageBox.Show(errorInfo, "Please correct following media information", MessageBoxButtons.OK);
                return;
            }

            IAuthenticator authenticator = publishingPluginManager.GetAuthentication(publishType);
            if (authenticator.AuthenticatedRequired())
            {
                DoAuthentication(authenticator);
            }
            if (!authenticator.AuthenticatedRequired())
            {
                StartPublish(authenticator);
            }
        }

        /// <summary>
        /// Only UsernamePassword and Custom are handled; other types do nothing. Exceptions are
        /// shown as status text, not raised, and OnPublish then re-checks the authenticator.
        /// </summary>
        private void DoAuthentication(IAuthenticator authenticator)
        {
            try
            {
                switch (authenticator.SupportedAuthentication)
                {
                    case PublishingAuthenticationType.UsernamePassword:
                        IAttributes attributes = publishingPluginManager.GetAttributes(publishType);
                        UsernamePasswordForm form = CreateSUSIDialog(attributes);
                        // Credentials are passed only on OK. Cancelling leaves the authenticator
                        // unchanged.
                        if (form.ShowModal() == DialogResult.OK)
                        {
                            authenticator.AuthenticateWithUsernamePassword(form.Username, form.Password);
                        }
                        break;
                    case PublishingAuthenticationType.Custom:
                        publishView.ShowStatus(Authenticating);
                        // The view's window is passed to the custom authentication, which reports
                        // success as true. On false, "Not Authenticated" stays on screen.
                        if (authenticator.AuthenticateCustom(publishView.Window))
                        {
                            publishView.HideStatus();
                        }
                        else
                        {
                            publishView.ShowStatus("Not Authenticated");
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                publishView.ShowStatus(ex.Message);
            }
        }

        /// <summary>
        /// Builds the login dialog, with a title formatted from a resource and the plugin name. Its
        /// create-account and forgot-password handlers open the plugin's URIs in the browser and
        /// show a message if that fails.
        /// </summary>
        private static UsernamePasswordForm CreateSUSIDialog(IAttributes publishAttributes)
        {
            string title = string.Format(Resources.PublishLoginInto, publishAttributes.Name);
            UsernamePasswordForm form = new UsernamePasswordForm(publishAttributes.Icon, title, publishAttributes.AuthenticationInstructions);
            form.CreateAccount += (sender, args) =>
            {
                if (!CommonFunctions.OpenBrowser(publishAttributes.CreateAccountUri))
                    MessageBox.Show(String.Format(CultureInfo.CurrentUICulture, Resources.UnableToOpenLink, publishAttributes.CreateAccountUri));
            };
            form.ForgotPassword += (sender, args) =>
            {
                if (!CommonFunctions.OpenBrowser(publishAttributes.ForgotPasswordUri))
                    MessageBox.Show(String.Format(CultureInfo.CurrentUICulture, Resources.UnableToOpenLink, publishAttributes.ForgotPasswordUri));
            };
            return form;
        }

        /// <summary>
        /// skippedFiles is reset first because CreatePublishableMediaCollection adds rejections to
        /// it. For example, three publishable items give a progress range of 300.
        /// </summary>
        private void StartPublish(IAuthenticator authenticator)
        {
            skippedFiles = new List<Solbenex.Components.Common.Tuple<string, string>>();
            publishableMediaCollection = CreatePublishableMediaCollection();
            rejectedCount = skippedFiles.Count;
            publishView.StartPublish(ProgressPerMedia * publishableMediaCollection.Count);

            // A publisher is fetched for each publish, and its handlers are attached before the
            // work is queued so that no early event is lost.
            publisher = publishingPluginManager.GetPublisher(publishType);
            publisher.Progress += publisher_Progress;
            publisher.Status += publisher_Status;
            publisher.ItemStatus += publisher_ItemStatus;
            publishView.Cancel += publishView_Cancel;

            // Publishing runs on a thread-pool thread, so this method returns at once and results
            // arrive only through the publisher's events.
            ThreadPool.QueueUserWorkItem(state => publisher.Publish(authenticator, publishableMediaCollection));
        }

        /// <summary>
        /// Reading and Uploading also update the phase text. Skipped and Failed both show Error and
        /// are both recorded in skippedFiles, so EndPublish counts them alike.
        /// </summary>
        private void publisher_ItemStatus(object sender, PublishingItemStatusEventArgs e)
        {
            IMedia media = (IMedia)e.Id;
            switch (e.Status)
            {
                case PublishingItemStatus.Reading:
                    publishView.SetMediaStatus(media, MediaStatus.Processing, null);
                    publishView.UpdatePhase("Reading Media");
                    break;
                case PublishingItemStatus.Uploading:
                    publishView.SetMediaStatus(media, MediaStatus.Transferring, null);
                    publishView.UpdatePhase("Uploading Media");
                    break;
                case PublishingItemStatus.Completed:
                    publishView.SetMediaStatus(media, MediaStatus.Completed, null);
                    break;
                case PublishingItemStatus.Skipped:
                    publishView.SetMediaStatus(media, MediaStatus.Error, e.AdditionalInformation);
                    skippedFiles.Add(Tuples.Tuple(media.Title, e.AdditionalInformation));
                    break;
                case PublishingItemStatus.Failed:
                    publishView.SetMediaStatus(media, MediaStatus.Error, e.AdditionalInformation);
                    skippedFiles.Add(Tuples.Tuple(media.Title, e.AdditionalInformation));
                    break;
            }
        }

        /// <summary>
        /// Only Completed and Canceled end the publish; all other statuses are ignored here.
        /// </summary>
        private void publisher_Status(object sender, PublishingStatusEventArgs e)
        {
            switch (e.Status)
            {
                case PublishingStatus.Completed:
                case PublishingStatus.Canceled:
                    EndPublish(e.Status);
                    break;
            }
        }

        /// <summary>
        /// Detaches the progress, status and cancel handlers, then reports totals and disposes the
        /// items.
        /// </summary>
        private void EndPublish(PublishingStatus publishingStatus)
        {
            publisher.Progress -= publisher_Progress;
            publisher.Status -= publisher_Status;
            publishView.Cancel -= publishView_Cancel;

            // Example: five items in the view and one zero-byte file give four publishable items,
            // rejectedCount 1 and mediaCount 5. If the publisher then skips one, skippedCount is 2
            // and FileCount is 3.
            int mediaCount = publishableMediaCollection.Count + rejectedCount;
            int skippedCount = skippedFiles.Count;

            // A statistic is posted only when at least one item was not skipped. The count
            // includes files rejected before upload, and every skip is subtracted from it.
            if (mediaCount - skippedCount > 0)
            {
                MediaPublishedType mediaPublishedType = MediaPublishedType.Photo;
                // The statistic counts videos only for YouTube and photos for every other publish
                // type.
                if (publishType == PublishType.YouTube)
                {
                    mediaPublishedType = MediaPublishedType.Video;
                }

                MediaPublishedAction action = new MediaPublishedAction();
                action.FileCount = mediaCount - skippedCount;
                action.MediaType = mediaPublishedType;
                action.Occured = DateTime.Now;
                StatisticsManager.PostAction(action);
            }

            publishView.EndPublish(mediaCount, skippedCount);
            publishView.ShowStatus(publishingStatus == PublishingStatus.Completed ? "Publish Complete" : "Publish Canceled");

            // The collection itself is kept, so that Stop can still reset its items' media
            // statuses.
            foreach (PublishableMedia publishableMedia in publishableMediaCollection)
            {
                publishableMedia.Dispose();
            }
        }

        /// <summary>
        /// Asks the publisher to cancel. EndPublish runs once the publisher reports Canceled.
        /// </summary>
        private void publishView_Cancel(object sender, EventArgs e)
        {
            if (publisher != null)
            {
                publisher.Cancel();
            }
        }

        /// <summary>
        /// For example, with index 2, ProgressPercent 0.5 and three items, the progress is (2 +
        /// 0.5) × 100 = 250 of 300. Errors, such as an unknown item from FindIndex, are logged
        /// instead of thrown.
        /// </summary>
        private void publisher_Progress(object sender, PublishingProgressEventArgs e)
        {
            try
            {
                int index = FindIndex((IMedia)e.Id);
                int progress = Convert.ToInt32((index + e.ProgressPercent) * ProgressPerMedia);
                publishView.UpdateProgress(e.Name, progress);
            }
            catch (Exception ex)
            {
                ErrorLog.Default.WriteError(ex, "LanviRo.Desktop.Controllers.PublishController.publisher_Progress()");
            }
        }

        /// <summary>
        /// Matches the item by reference against each Id, so the index follows collection order.
        /// Throws ArgumentException if the item is not present.
        /// </summary>
        private int FindIndex(IMedia mediaItem)
        {
            int index = 0;
            foreach (PublishableMedia publishableMedia in publishableMediaCollection)
            {
                if (publishableMedia.Id == mediaItem)
                {
                    return index;
                }
                index++;
            }
            throw new ArgumentException("media item not found", "mediaItem");
        }

        /// <summary>
        /// Handles both drag enter and drag over. A copy effect and a tip are offered only when the
        /// dragged data holds media items.
        /// </summary>
        private void OnDragging(object sender, DragEventArgs e)
        {
            publishView.Show();

            string tip;
            if (dtClipboard.ContainMediaItems(e))
            {
                e.Effect = DragDropEffects.Copy;
                tip = Resources.AddToPublishTip;
            }
            else
            {
                e.Effect = DragDropEffects.None;
                tip = string.Empty;
            }
            e.Data.SetDropDescription(e.Effect, tip, string.Empty);
        }

        /// <summary>
        /// Dropped items go through Add, so unsupported types are dropped silently.
        /// </summary>
        private void OnDragDrop(object sender, DragEventArgs e)
        {
            Add(dtClipboard.ClipboardMediaItems(e));
        }

        /// <summary>
        /// The selected media are turned into drag data by the clipboard helper, then dragged out
        /// of the view.
        /// </summary>
        private void OnItemDrag(object sender, ItemDragEventArgs e)
        {
            string data = dtClipboard.CopyMediaItems(publishView.SelectedMedia);
            publishView.DoDragDrop(data);
        }

        /// <summary>
        /// Unsupported items are discarded without notice, and the view may receive an empty list.
        /// </summary>
        private void Add(IEnumerable<IMedia> mediaItems)
        {
            IList<IMedia> supportedItems = new List<IMedia>();
            foreach (IMedia mediaItem in mediaItems)
            {
                if (IsSupportedMediaType(mediaItem.Type))
                {
                    supportedItems.Add(mediaItem);
                }
            }
            publishView.Add(supportedItems);
        }

        private bool IsSupportedMediaType(MediaType mediaItemType)
        {
            return supportedMediaTypes.Contains(mediaItemType);
        }

        /// <summary>
        /// Uses all media in the view, not just the selection. Rejected items come back as null,
        /// are left out, and have their reasons added to skippedFiles.
        /// </summary>
        private Collection<PublishableMedia> CreatePublishableMediaCollection()
        {
            publishableMediaCollection = new Collection<PublishableMedia>();
            foreach (IMedia media in publishView.Media)
            {
                MetadataValuesMap metadataValues = publishView.GetMetadataForMedia(media);
                PublishableMedia publishableMedia = CreatePublishableMedia(media, metadataValues);
                if (publishableMedia != null)
                {
                    publishableMediaCollection.Add(publishableMedia);
                }
            }
            return publishableMediaCollection;
        }

        /// <summary>
        /// A file-backed item must exist and be longer than zero bytes. Other media are opened
        /// through OpenRead only if CanRead is true. Each rejection records a reason and returns
        /// null.
        /// </summary>
        private PublishableMedia CreatePublishableMedia(IMedia media, MetadataValuesMap metadataValues)
        {
            if (MediaUtil.IsFile(media))
            {
                if (MediaUtil.IsExistingFile(media))
                {
                    string file = MediaUtil.GetFile(media);
                    if (new FileInfo(file).Length > 0)
                    {
                        return new PublishableMedia(media.Type, file, metadataValues, media);
                    }
                    skippedFiles.Add(Tuples.Tuple(media.Title, "File is zero bytes long"));
                }
                else
                {
                    skippedFiles.Add(Tuples.Tuple(media.Title, "File does not exist"));
                }
            }
            else
            {
                if (media.CanRead)
                {
                    return new PublishableMedia(media.Type, media.OpenRead(), media.FileName, metadataValues, media);
                }
                skippedFiles.Add(Tuples.Tuple(media.Title, "Unable to read this media"));
            }
            return null;
        }

        /// <summary>
        /// Throws ArgumentException when no supported metadata has that id.
        /// </summary>
        private PublishableMetadata FindPublishableMetadataForId(int metadataId)
        {
            IAttributes attributes = publishingPluginManager.GetAttributes(publishType);
            foreach (PublishableMetadata metadata in attributes.SupportedMetadata)
            {
                if (metadata.Id == metadataId)
                {
                    return metadata;
                }
            }
            throw new ArgumentException("could not find metadata", "metadataId");
        }

        /// <summary>
        /// Counts media items with at least one error, not individual errors; errorInfo holds their
        /// joined messages.
        /// </summary>
        private int Validate(out string errorInfo)
        {
            int errorCount = 0;
            StringBuilder errors = new StringBuilder();
            foreach (IMedia mediaItem in publishView.Media)
            {
                string error = ValidateMediaItem(mediaItem);
                if (!string.IsNullOrEmpty(error))
                {
                    errorCount++;
                    errors.AppendLine(error);
                }
            }
            errorInfo = errors.ToString();
            return errorCount;
        }

        /// <summary>
        /// Checks every supported metadata field for the item. Returns an empty string when all
        /// pass, which Validate treats as no error.
        /// </summary>
        private string ValidateMediaItem(IMedia mediaItem)
        {
            StringBuilder errors = new StringBuilder();
            MetadataValuesMap values = publishView.GetMetadataForMedia(mediaItem);
            IAttributes attributes = publishingPluginManager.GetAttributes(publishType);
            foreach (PublishableMetadata metadata in attributes.SupportedMetadata)
            {
                string error = ValidateMetadata(mediaItem, metadata, values[metadata.Id]);
                if (error != null)
                {
                    errors.AppendLine(error);
                }
            }
            return errors.ToString();
        }

        /// <summary>
        /// Boolean fields and unhandled kinds always pass. String and List values must be strings,
        /// and Integer values must be boxed ints.
        /// </summary>
        private static string ValidateMetadata(IMedia mediaItem, PublishableMetadata metadata, object value)
        {
            string error = null;
            switch (metadata.MetadataPrevalence)
            {
                case MetadataPrevalence.Field:
                    switch (metadata.MetadataType)
                    {
                        case MetadataType.Boolean:
                            break;
                        case MetadataType.String:
                            error = ValidateString((string)value, metadata, mediaItem);
                            break;
                        case MetadataType.Integer:
                            error = ValidateInt((int)value, metadata, mediaItem);
                            break;
                    }
                    break;
                case MetadataPrevalence.List:
                    error = ValidateString((string)value, metadata, mediaItem);
                    break;
            }
            return error;
        }

        /// <summary>
        /// An empty value fails only when Required, and its length is then not checked. Example:
        /// with Min 1 and Max 5, "abcdefg" (7) gives the maximum message. The Max check runs last
        /// and so replaces any Min message.
        /// </summary>
        private static string ValidateString(string text, PublishableMetadata metadata, IMedia media)
        {
            string error = null;
            if (string.IsNullOrEmpty(text))
            {
                if (metadata.Required)
                {
                    error = string.Format("{0} : {1} is a required field and must have a length between {2} and {3} characters.", media.Title, metadata.Name, metadata.Min, metadata.Max);
                }
            }
            else
            {
                if (text.Length < metadata.Min)
                {
                    error = string.Format("{0} : the {1} length is less than the minimum of {2} characters.", media.Title, metadata.Name, metadata.Min);
                }
                if (text.Length > metadata.Max)
                {
                    error = string.Format("{0} : the {1} length is greater than the maximum of {2} characters.", media.Title, metadata.Name, metadata.Max);
                }
            }
            return error;
        }

        /// <summary>
        /// Bounds are inclusive. Example: with Min 0 and Max 10, 11 fails the maximum and 10
        /// passes.
        /// </summary>
        private static string ValidateInt(int number, PublishableMetadata metadata, IMedia media)
        {
            string error = null;
            if (number < metadata.Min)
            {
                error = string.Format("{0} : the {1} is less than the minimum of {2}.", media.Title, metadata.Name, metadata.Min);
            }
            if (number > metadata.Max)
            {
                error = string.Format("{0} : the {1} is greater than the maximum of {2}.", media.Title, metadata.Name, metadata.Max);
            }
            return error;
        }
    }
}
