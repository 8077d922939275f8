/*
 * Scans the media library for file-based entries whose files no longer exist on disk and lets the
 * user remove them. The scan runs on the command's execution thread and reports progress. Results
 * are grouped into a folder tree and shown in the cleanup dialog, and the thread then blocks on a
 * ManualResetEvent until a dialog event records the user's choice. CreateAsyncExecutorProgressView
 * must run before ExecuteCommand, since the dialog it creates is used throughout. Deletion
 * progress is queued to a CleanupNotifier thread, which passes each message to the dialog.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using LanviRo.Desktop.Controls;
using LanviRo.Desktop.Forms.Properties;
using LanviRo.Desktop.Interfaces;
using LanviRo.Desktop.Views;
using LanviRo.Infrastructure;
using LanviRo.Model.Implementation;
using LanviRo.Model.Interfaces;
using Solbenex.Components.Common;
using Solbenex.PersistentMediaLibrary;
using Solbenex.Repository;

namespace LanviRo.Desktop.Command
{
    public class CleanupLibraryCommand : CancelableCommandBase, ICancelableAsyncCommand, IOperationFormatStrings
    {
        private readonly IPersistentMediaLibraryModel persistentMediaLibraryModel;
        private CleanupLibraryDialog cleanupMediaDialog;
        private ManualResetEvent continueCleanup;
        private CleanupNotifier cleanupNotifier;
        private bool deleteOrphans;
        private ICollection<FolderInfo> folderInfosToDelete;

        public CleanupLibraryCommand()
        {
            persistentMediaLibraryModel = DtModel.Instance.MediaLibrary;
        }

        protected override void ExecuteCommand()
        {
            // Only entries with a non-null Location are fetched. Further checks in the loop narrow
            // these to locatable local files.
            List<Predicate<IMedia>> missingMediaPredicates = new List<Predicate<IMedia>>
                                                                 {
                                                                     media => media.Location != null
                                                                 };
            IList<IMedia> collection = persistentMediaLibraryModel.GetFilteredMedia(missingMediaPredicates, null, null);

            IList<IMedia> missingMedia = new List<IMedia>();

            // mediaCount counts every item scanned and drives the progress position, while
            // actualCount counts only locatable local files and paces the reports. For example, if
            // 2 of the first 7 items are skipped, the fifth file arrives at mediaCount 7, and a
            // report of 7 out of the total is raised.
            int mediaCount = 0;
            int actualCount = 0;
            foreach (IMedia media in collection)
            {
                if (IsCanceled)
                {
                    break;
                }
                mediaCount++;
                if (!media.CanLocate)
                {
                    continue;
                }
                Uri uri = media.Location;
                if (uri == null || !uri.IsFile)
                {
                    continue;
                }
                actualCount++;
                if (actualCount % 5 == 0)
                {
                    AsyncProgress(this, new AsyncProgressEventArgs(string.Empty, mediaCount, collection.Count, this));
                }
                if (!File.Exists(media.Location.LocalPath))
                {
                    missingMedia.Add(media);
                }
            }

            // After a cancel, the dialog is never waited on and nothing is deleted. Only
            // CleanupDone below still runs.
            if (!IsCanceled)
            {
                IMediaFolderTree mediaFolderTree = new MediaFolderTree();
                mediaFolderTree.BuildFolderTree(missingMedia);
                FolderInfo[] arr = mediaFolderTree.RootFolderInfo();

                string infoText = string.Format(Resources.MediaCleanupConfirmationInstructions, missingMedia.Count);

                bool haveOrphans = missingMedia.Count > 0;

                // A new unsignalled event is created for each run. WaitOne then holds this thread
                // until OnStateSelected or OnCleanup sets it from the dialog.
                continueCleanup = new ManualResetEvent(false);
                cleanupMediaDialog.StateSelected +=
                    OnStateSelected;
                cleanupMediaDialog.Cleanup += OnCleanup;
                cleanupMediaDialog.ShowResults(haveOrphans ? infoText : Resources.MediaCleanupNothingToDo, haveOrphans,
                                               arr);
                continueCleanup.WaitOne();

                // Deletion goes ahead only if the user chose to delete and at least one missing
                // file was found.
                if (deleteOrphans && missingMedia.Count > 0)
                {
                    cleanupNotifier = new CleanupNotifier(cleanupMediaDialog);
                    cleanupNotifier.AddLast(new CleanupNotifierWork(Resources.DeletingMedia));

                    collection = new MediaCollection();
                    foreach (
                        FolderInfo folderInfo in folderInfosToDelete)
                    {
                        ICollection<IMedia> mediaArr = mediaFolderTree.GetMediaForPath(folderInfo.FolderName);
                        foreach (IMedia media in mediaArr)
                        {
                            // Podcast entries are made shallow instead of being deleted. All other
                            // media in the chosen folders are collected for deletion from the
                            // library.
                            if (media is IPodcastMedia)
                            {
                                ((IPodcastMedia) media).MakeShallow(false);
                            }
                            else
                            {
                                collection.Add(media);
                            }
                        }
                    }
                    if (collection.Count > 0)
                    {
                        // The progress callback fires per deleted file and is handed the total
                        // count, so the delegate can tell the final commit step apart from
                        // individual files.
                        PLProgress progress = new PLProgress(CleanupLibraryProgressDelegate, collection.Count);
                        persistentMediaLibraryModel.Delete(collection, DeleteOption.CompletelyFromLibrary, progress);
                    }
                }
            }

            // Runs on every path, cancelled or not, so the dialog is always told the operation has
            // ended.
            cleanupMediaDialog.CleanupDone();
        }

        /// <summary>
        /// A null file, or an index at or past the total, marks the commit phase. Otherwise only
        /// the file name without its folder is reported. Copying IsCanceled into the progress
        /// object carries a user cancel into the library's delete loop.
        /// </summary>
        private void CleanupLibraryProgressDelegate(PLProgress plProgress, string file, int index, int total)
        {
            string fileName;
            if (file == null || index >= total)
            {
                fileName = Resources.CommittingDeletions;
            }
            else
            {
                fileName = Path.GetFileName(file);
            }
            plProgress.Cancel = IsCanceled;
            cleanupNotifier.AddLast(new CleanupNotifierWork(fileName));
        }

        /// <summary>
        /// The deletion choice depends on whether any folders were selected. An empty selection
        /// therefore deletes nothing even though the dialog asked for cleanup.
        /// </summary>
        private void OnCleanup(object sender, CleanupEventArgs e)
        {
            deleteOrphans = e.FolderInfos.Count > 0;
            folderInfosToDelete = e.FolderInfos;
            continueCleanup.Set();
        }

        private void OnStateSelected(object sender, TriStateEventArgs e)
        {
            // Only Left, the remove button's side, allows deletion; the other states do not.
            deleteOrphans = e.State == TriState.Left;
            continueCleanup.Set();
        }

        #region IDisposable Members

        /// <summary>
        /// Managed members are released only when disposing is true. The finalizer path only passes
        /// through to the base class.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (cleanupNotifier != null)
                {
                    cleanupNotifier.Dispose();
                    cleanupNotifier = null;
                }
                if (continueCleanup != null)
                {
                    continueCleanup.Close();
                    continueCleanup = null;
                }
                if( cleanupMediaDialog != null )
                {
                    cleanupMediaDialog.Dispose();
                    cleanupMediaDialog = null;
                }
            }

            base.Dispose(disposing);
        }

        ~CleanupLibraryCommand()
        {
            Dispose(false);
        }

        #endregion

        #region Implementation of ICancelableAsyncCommand

        public event EventHandler<AsyncProgressEventArgs> AsyncProgress = delegate { };

        /// <summary>
        /// Creates the dialog that ExecuteCommand relies on. It also serves as the async executor's
        /// progress view, so it receives the AsyncProgress reports.
        /// </summary>
        public IAsyncExecutorProgressView CreateAsyncExecutorProgressView()
        {
            cleanupMediaDialog = new CleanupLibraryDialog();
            cleanupMediaDialog.Title = Resources.MediaCleanupConfirmationMessage;
            return cleanupMediaDialog;
        }

        #endregion

        #region Implementation of IOperationFormatStrings

        public string OperationOnItemXofYTotal
        {
            get { return Resources.CleanupLibraryScanOperationOnItemXofYTotal; }
        }

        #endregion
    }

    /// <summary>
    /// Runs the queued notifications on a background work thread at below-normal priority, so
    /// delete progress reaches the dialog without the delete loop calling into it directly.
    /// </summary>
    internal class CleanupNotifier : LinkedListWorkThread<CleanupNotifierWork>
    {
        private readonly CleanupLibraryDialog cleanupMediaDialog;

        public CleanupNotifier(CleanupLibraryDialog cleanupMediaDialog) : base(true, ThreadPriority.BelowNormal)
        {
            this.cleanupMediaDialog = cleanupMediaDialog;
        }

        #region Overrides of LinkedListWorkThread<CleanupNotifierWork>

        protected override void DoWork(CleanupNotifierWork data)
        {
            data.DoNotify(cleanupMediaDialog);
        }

        #endregion
    }
}
