/*
 * Downloads are queued by CreateDownload or Restart through Enqueue, which stores them in both
 * pendingDownloads and activeDownloads and starts the download thread when none is running.
 * RunDownloads takes them off one at a time, runs them outside the lock and hands each result to
 * Finish, which saves the outcome and raises the events. The deletes drop a download from those
 * same structures under syncObject before they remove its import info. Every change to the
 * activities list, which backs the window's grid, goes through OnUserInterfaceThread. Init has to
 * run before the window's handlers, UpdateActivity or Finish's error message can reach the view,
 * and Start makes sure it has.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using LanviRo.Desktop.Classes;
using LanviRo.Desktop.Forms;
using LanviRo.Desktop.Interfaces;
using LanviRo.Desktop.Views;
using LanviRo.Importers;
using LanviRo.Model.Implementation;
using LanviRo.Model.Interfaces;
using Ninject.Core;
using Solbenex.Components.Common;
using Solbenex.PersistentMediaLibrary;
using Solbenex.Repository;
using IContainer = LanviRo.Model.Interfaces.IContainer;

namespace LanviRo.Desktop.Controllers
{
    /// <summary>
    /// The download hub: web imports, podcast episodes and store purchases are queued here and
    /// downloaded one after another on a background thread. Each download has an import info in
    /// the library, which the Activities window lists. A DownloadPercent of 0 means pending, below
    /// zero failed, 100 done.
    /// The events are raised on the download thread with the download as sender.
    /// </summary>
    public class ActivityController : IController, IImportInfoChangeListener
    {
        /// <summary>
        /// Guards pendingDownloads, activeDownloads, deletedImportInfos, runningDownload,
        /// downloadThread, initialized and stopped, so the caller threads and the download thread
        /// see them consistently.
        /// </summary>
        private readonly object syncObject = new object();
        private readonly IContainer container;
        private readonly IPersistentMediaLibraryModel libraryModel;
        /// <summary>
        /// Holds the downloads waiting to run, in order; the running one has already been dequeued.
        /// Each entry is also in activeDownloads, because Enqueue adds to both, Stop clears both
        /// and DeleteImportInfo removes from both.
        /// </summary>
        private readonly Queue<IMediaDownload> pendingDownloads = new Queue<IMediaDownload>();
        /// <summary>
        /// The queued and the running downloads by import info id.
        /// </summary>
        private readonly Dictionary<int, IMediaDownload> activeDownloads = new Dictionary<int, IMediaDownload>();
        /// <summary>
        /// Import infos deleted while their download ran; the result of such a download is not
        /// saved.
        /// </summary>
        private readonly List<int> deletedImportInfos = new List<int>();
        /// <summary>
        /// The rows of the Activities window. Changed on the user interface thread only.
        /// </summary>
        private readonly BindingList<IImportInfo> activities = new BindingList<IImportInfo>();
        /// <summary>
        /// Set and cleared by RunDownloads under the lock, so DeleteImportInfo can tell the running
        /// download from a queued one.
        /// </summary>
        private IMediaDownload runningDownload;
        /// <summary>
        /// Null while no download thread exists. RunDownloads clears it in the same locked block
        /// where it finds the queue empty, so Enqueue, checking under that lock, either leaves the
        /// item to the live thread or starts a new one.
        /// </summary>
        private Thread downloadThread;
        private ActivityView activityView;
        private bool initialized;
        /// <summary>
        /// Once Stop sets it, nothing resets it, so Enqueue drops every later download for the rest
        /// of the run.
        /// </summary>
        private bool stopped;

        /// <summary>
        /// ImportEnqueued is raised on the thread that called Enqueue. Canceled for a queued
        /// download is raised on the thread that deleted it. All other raises come from the
        /// download thread.
        /// </summary>
        public event EventHandler<MediaDownloadEventArgs> ImportEnqueued = delegate { };
        public event EventHandler<MediaDownloadProgressChangedEventArgs> ProgressChanged = delegate { };
        public event EventHandler<MediaDownloadEventArgs> Completed = delegate { };
        public event EventHandler<MediaDownloadEventArgs> Canceled = delegate { };
        public event EventHandler<MediaDownloadEventArgs> Error = delegate { };

        /// <summary>
        /// Ninject constructor injection; the container later supplies the main form view, the
        /// ControllerManager and the SidebarLibraryController.
        /// </summary>
        [Inject]
        public ActivityController(IContainer container)
        {
            this.container = container;
            libraryModel = DtModel.Instance.MediaLibrary;
        }

        /// <summary>
        /// The number of downloads queued or running.
        /// </summary>
        public int ImportCount
        {
            get
            {
                // The running download counts too, because RunDownloads removes it from
                // activeDownloads only after Execute returns.
                lock (syncObject)
                    return activeDownloads.Count;
            }
        }

        /// <summary>
        /// Lists the import infos of earlier runs and downloads again the ones left pending when
        /// the program last closed. Runs once; Start runs it too if it has not run yet.
        /// </summary>
        public void Init()
        {
            lock (syncObject)
            {
                if (initialized)
                    return;
                initialized = true;
            }

            // The main form view must be a ContentContainer, or this cast throws
            // InvalidCastException.
            activityView = ((ContentContainer)container.Get<IMainFormView>()).ActivityView;
            activityView.Delete += OnActivityViewDelete;
            activityView.DownloadSelected += OnActivityViewDownloadSelected;
            activityView.CopyLinkToClipboard += OnActivityViewCopyLinkToClipboard;
            activityView.ClearList += OnActivityViewClearList;
            // Registering lets ControllerManager.StopAll call Stop when the program exits.
            container.Get<ControllerManager>().Add(this);

            ImportInfoCollection importInfos = libraryModel.GetImportInfos(this);
            // The IndexOf check keeps a row from being added twice when CreatedImportInfo or
            // Enqueue has already added it.
            OnUserInterfaceThread(() =>
                {
                    foreach (IImportInfo importInfo in importInfos)
                    {
                        if (IndexOf(importInfo.Id) < 0)
                            activities.Add(importInfo);
                    }
                    activityView.SetDataSource(activities);
                });

            foreach (IImportInfo importInfo in importInfos)
            {
                // Only infos from 0 to 99 are downloaded again: one saved at 42 restarts from 0,
                // while one at -1 (failed) or 100 (done) stays as it is.
                if (importInfo.DownloadPercent >= 0 && importInfo.DownloadPercent < 100)
                    Restart(importInfo);
            }
        }

        #region IController Members

        /// <summary>
        /// Shows the Activities window.
        /// </summary>
        public void Start()
        {
            // Init runs first so that activityView is set before the window is shown.
            Init();
            OnUserInterfaceThread(() => activityView.Show());
        }

        /// <summary>
        /// Stops downloading for shutdown: the queue is dropped and the running download stops,
        /// keeping its import info pending so that the next start downloads it again.
        /// </summary>
        public void Stop()
        {
            IMediaDownload running;
            lock (syncObject)
            {
                // Set before the queue is cleared, so an Enqueue that takes the lock after this
                // block queues nothing.
                stopped = true;
                pendingDownloads.Clear();
                // With activeDownloads cleared, ImportCount reads 0 at once, and RunDownloads'
                // later removal of the running entry finds nothing.
                activeDownloads.Clear();
                running = runningDownload;
            }
            // Finish stores 0 for a Canceled result, so Init picks this import info up again on
            // the next start.
            if (running != null)
                running.Cancel(true);
        }

        #endregion

        /// <summary>
        /// Wraps the media, source and target path into a MediaDownloadItem for the overload below.
        /// </summary>
        public void CreateDownload(IMedia media, Uri sourceUri, string targetPath, ImportKind importKind, bool showActivities)
        {
            CreateDownload(new MediaDownloadItem(media, sourceUri, targetPath), importKind, showActivities);
        }

        /// <summary>
        /// Records the download in the library and queues it. A link already queued or running is
        /// not queued twice. showActivities opens the Activities window.
        /// </summary>
        public void CreateDownload(IDownloadItem downloadItem, ImportKind importKind, bool showActivities)
        {
            if (downloadItem == null)
                throw new ArgumentNullException("downloadItem");

            // Only queued or running downloads are checked, so a link that finished earlier is
            // downloaded again under a new import info.
            if (!IsQueued(downloadItem.SourceUri.AbsoluteUri))
            {
                var importInfo = new PLImportInfo
                    {
                        ImportType = downloadItem.ImportType,
                        ImportKind = importKind,
                        Uri = downloadItem.SourceUri.AbsoluteUri,
                        DownloadFolder = downloadItem.Foldername,
                        Filename = downloadItem.Filename,
                        Type = downloadItem.Type,
                        Media = downloadItem.Media
                    };
                libraryModel.AddOrUpdateImportInfo(importInfo);
                Enqueue(downloadItem, importInfo);
            }

            // This runs even when the link was already queued, so the window still opens.
            if (showActivities)
                Start();
        }

        /// <summary>
        /// Stops the download of the media and removes its import info.
        /// </summary>
        public void DeleteImportInfo(IMedia media)
        {
            // Running and queued downloads are searched first, matching on the item's media id.
            // The library's import infos are the fallback. When neither matches, nothing happens.
            // media must not be null.
            IImportInfo importInfo = null;
            lock (syncObject)
            {
                foreach (IMediaDownload download in activeDownloads.Values)
                {
                    IMedia downloadMedia = download.DownloadItem.Media;
                    if (downloadMedia != null && downloadMedia.Id == media.Id)
                    {
                        importInfo = download.ImportInfo;
                        break;
                    }
                }
            }
            if (importInfo == null)
            {
                foreach (IImportInfo listed in libraryModel.GetImportInfos(null))
                {
                    if (listed.Media != null && listed.Media.Id == media.Id)
                    {
                        importInfo = listed;
                        break;
                    }
                }
            }
            if (importInfo != null)
                DeleteImportInfo(importInfo);
        }

        /// <summary>
        /// Stops the download of the import info with that id and removes the import info.
        /// </summary>
        public void DeleteImportInfo(int importInfoId)
        {
            // Same two-step lookup, by import info id: activeDownloads first, then the library.
            IImportInfo importInfo = null;
            lock (syncObject)
            {
                IMediaDownload download;
                if (activeDownloads.TryGetValue(importInfoId, out download))
                    importInfo = download.ImportInfo;
            }
            if (importInfo == null)
            {
                foreach (IImportInfo listed in libraryModel.GetImportInfos(null))
                {
                    if (listed.Id == importInfoId)
                    {
                        importInfo = listed;
                        break;
                    }
                }
            }
            if (importInfo != null)
                DeleteImportInfo(importInfo);
        }

        /// <summary>
        /// Handles three cases. A running download is noted in deletedImportInfos and canceled. A
        /// queued one is taken out of the queue. One that is neither is only deleted. The library
        /// record and the row are removed in every case.
        /// </summary>
        private void DeleteImportInfo(IImportInfo importInfo)
        {
            IMediaDownload queued = null;
            IMediaDownload running = null;
            lock (syncObject)
            {
                IMediaDownload download;
                if (activeDownloads.TryGetValue(importInfo.Id, out download))
                {
                    activeDownloads.Remove(importInfo.Id);
                    if (download == runningDownload)
                    {
                        running = download;
                        // Finish checks this list and does not save the outcome, so the import
                        // info deleted below is not written back to the library.
                        deletedImportInfos.Add(importInfo.Id);
                    }
                    else
                    {
                        queued = download;
                        // Queue has no removal by value, so the queue is rebuilt without the item,
                        // keeping order: A, B, C with B deleted becomes A, C.
                        var others = pendingDownloads.ToArray();
                        pendingDownloads.Clear();
                        foreach (IMediaDownload other in others)
                        {
                            if (other != download)
                                pendingDownloads.Enqueue(other);
                        }
                    }
                }
            }

            // A running download raises Canceled when it has stopped; a queued one never started.
            if (running != null)
                running.Cancel(false);
            // A queued download never ran, so this method raises Canceled itself, on the current
            // thread.
            if (queued != null)
                Canceled(queued, new MediaDownloadEventArgs(queued));

            // The record is deleted even while a canceled download is still stopping; the
            // deletedImportInfos entry keeps Finish from saving it again.
            libraryModel.Delete(importInfo);
            RemoveActivity(importInfo.Id);
        }

        #region IImportInfoChangeListener Members

        /// <summary>
        /// Library change callbacks; each change is posted to the user interface thread, and a
        /// Created for a row already listed adds nothing.
        /// </summary>
        public void CreatedImportInfo(IImportInfo importInfo)
        {
            OnUserInterfaceThread(() =>
                {
                    if (IndexOf(importInfo.Id) < 0)
                        activities.Add(importInfo);
                });
        }

        public void UpdatedImportInfo(IImportInfo importInfo)
        {
            UpdateActivity(importInfo);
        }

        public void DeletedImportInfo(IImportInfo importInfo)
        {
            RemoveActivity(importInfo.Id);
        }

        #endregion

        /// <summary>
        /// Compares whole strings exactly, so two links that differ only in case or escaping count
        /// as different downloads.
        /// </summary>
        private bool IsQueued(string uri)
        {
            lock (syncObject)
            {
                foreach (IMediaDownload download in activeDownloads.Values)
                {
                    if (download.ImportInfo.Uri == uri)
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Downloads a pending or failed import info again, from the data it holds.
        /// </summary>
        private void Restart(IImportInfo importInfo)
        {
            // A stored Uri that is not a valid absolute URI throws UriFormatException here.
            var sourceUri = new Uri(importInfo.Uri);
            IDownloadItem downloadItem;
            // An info with media downloads to DownloadFolder combined with Filename; one without
            // becomes a plain HTTP item built from Filename and Type.
            if (importInfo.Media != null)
                downloadItem = new MediaDownloadItem(importInfo.Media, sourceUri, Path.Combine(importInfo.DownloadFolder, importInfo.Filename));
            else
                downloadItem = new HttpMediaItem(sourceUri, importInfo.Filename, importInfo.Type);
            // Resetting to 0 marks the info as pending again; a failed info at -1 would otherwise
            // keep showing as failed while it downloads.
            importInfo.DownloadPercent = 0;
            Enqueue(downloadItem, importInfo);
        }

        private void Enqueue(IDownloadItem downloadItem, IImportInfo importInfo)
        {
            var download = new MediaDownload(downloadItem, importInfo);
            download.ProgressChanged += OnDownloadProgressChanged;
            lock (syncObject)
            {
                // After Stop, the download is dropped with no row and no ImportEnqueued event.
                if (stopped)
                    return;
                // The indexer replaces any entry already stored under this id instead of throwing.
                activeDownloads[importInfo.Id] = download;
                pendingDownloads.Enqueue(download);
                if (downloadThread == null)
                {
                    // A background thread does not keep the process alive when the program exits.
                    downloadThread = new Thread(RunDownloads) {IsBackground = true, Name = "ActivityController"};
                    downloadThread.Start();
                }
            }

            // The row is added or replaced at its index, so a restarted info shows its reset
            // state.
            OnUserInterfaceThread(() =>
                {
                    int index = IndexOf(importInfo.Id);
                    if (index < 0)
                        activities.Add(importInfo);
                    else
                        activities[index] = importInfo;
                });
            ImportEnqueued(download, new MediaDownloadEventArgs(download));
        }

        private void RunDownloads()
        {
            while (true)
            {
                IMediaDownload download;
                lock (syncObject)
                {
                    // The thread ends with the queue; Enqueue starts a new one.
                    if (pendingDownloads.Count == 0)
                    {
                        // The thread ends itself; a later Enqueue sees null and starts a fresh
                        // one.
                        downloadThread = null;
                        return;
                    }
                    download = pendingDownloads.Dequeue();
                    // Set under the same lock as the dequeue, so the download is always either in
                    // the queue or marked as running.
                    runningDownload = download;
                }

                MediaDownloadResult result;
                try
                {
                    // Execute runs outside the lock, so callers can enqueue and delete while a
                    // download is in progress.
                    result = download.Execute();
                }
                catch (Exception e)
                {
                    ErrorLog.Default.WriteError(e, "Download failed: " + download.ImportInfo.Uri);
                    // An exception counts as a failure, and the loop goes on with the next
                    // download.
                    result = MediaDownloadResult.Failed;
                }

                bool deleted;
                bool stopping;
                lock (syncObject)
                {
                    runningDownload = null;
                    activeDownloads.Remove(download.ImportInfo.Id);
                    // List.Remove returns whether the id was there and consumes the mark in the
                    // same step.
                    deleted = deletedImportInfos.Remove(download.ImportInfo.Id);
                    stopping = stopped;
                }

                // Runs outside the lock, because it writes to the library and raises events.
                Finish(download, result, deleted, stopping);
            }
        }

        /// <summary>
        /// Saves the outcome in the import info, unless the info was deleted meanwhile, and tells
        /// the listeners. A download stopped by shutdown is saved as pending.
        /// </summary>
        private void Finish(IMediaDownload download, MediaDownloadResult result, bool deleted, bool stopping)
        {
            IImportInfo importInfo = download.ImportInfo;
            var args = new MediaDownloadEventArgs(download);
            // Succeeded gives 100, Canceled gives 0 (pending, so Init restarts it) and any other
            // result gives -1 (failed).
            switch (result)
            {
                case MediaDownloadResult.Succeeded:
                    importInfo.DownloadPercent = 100;
                    if (download.DownloadItem.Media != null)
                        importInfo.Media = download.DownloadItem.Media;
                    break;
                case MediaDownloadResult.Canceled:
                    importInfo.DownloadPercent = 0;
                    break;
                default:
                    importInfo.DownloadPercent = -1;
                    break;
            }

            if (!deleted)
            {
                // CommonFunctions.Try keeps an exception from the save out of the download loop.
                CommonFunctions.Try(() => libraryModel.AddOrUpdateImportInfo(importInfo));
                UpdateActivity(importInfo);
            }

            switch (result)
            {
                case MediaDownloadResult.Succeeded:
                    Completed(download, args);
                    break;
                case MediaDownloadResult.Canceled:
                    Canceled(download, args);
                    break;
                default:
                    Error(download, args);
                    // During shutdown the failure is not shown to the user.
                    if (!stopping)
                        OnUserInterfaceThread(() => activityView.ShowError(Forms.Properties.Resources.DownloadFailed + ": " + importInfo.DisplayName));
                    break;
            }
        }

        private void OnDownloadProgressChanged(object sender, MediaDownloadProgressChangedEventArgs e)
        {
            // Forwarded with the download as sender, then the row is redrawn.
            ProgressChanged(e.MediaDownload, e);
            UpdateActivity(e.MediaDownload.ImportInfo);
        }

        #region Activities window

        private void OnActivityViewDelete(object sender, RowEventArgs e)
        {
            // The row is read now, because its index can change before the pool thread runs the
            // delete, which keeps the cancel and the library work off this thread.
            IImportInfo importInfo = ActivityAt(e.RowIndex);
            if (importInfo != null)
                ThreadPool.QueueUserWorkItem(state => DeleteImportInfo(importInfo));
        }

        /// <summary>
        /// A finished download is shown in the library; any other is downloaded again unless it is
        /// queued already.
        /// </summary>
        private void OnActivityViewDownloadSelected(object sender, RowEventArgs e)
        {
            IImportInfo importInfo = ActivityAt(e.RowIndex);
            if (importInfo == null)
                return;

            // Infos at 100 or more are done; any other, failed ones included, is downloaded again.
            if (importInfo.DownloadPercent >= 100)
            {
                if (importInfo.Media != null)
                    container.Get<SidebarLibraryController>().SelectMedia(importInfo.Media);
            }
            else if (!IsQueued(importInfo.Uri))
            {
                Restart(importInfo);
            }
        }

        private void OnActivityViewCopyLinkToClipboard(object sender, RowEventArgs e)
        {
            IImportInfo importInfo = ActivityAt(e.RowIndex);
            // Clipboard.SetText throws on a null or empty string, so those links are skipped.
            if (importInfo != null && !string.IsNullOrEmpty(importInfo.Uri))
                Clipboard.SetText(importInfo.Uri);
        }

        /// <summary>
        /// Removes every activity that is not queued or running.
        /// </summary>
        private void OnActivityViewClearList(object sender, EventArgs e)
        {
            // Done infos are collected under the lock so that the activeDownloads check is
            // consistent. The rows are removed on this thread, and the library records are deleted
            // on a pool thread, one Try each.
            var finished = new List<IImportInfo>();
            lock (syncObject)
            {
                foreach (IImportInfo importInfo in activities)
                {
                    if (!activeDownloads.ContainsKey(importInfo.Id))
                        finished.Add(importInfo);
                }
            }
            foreach (IImportInfo importInfo in finished)
                activities.Remove(importInfo);

            ThreadPool.QueueUserWorkItem(state =>
                {
                    foreach (IImportInfo importInfo in finished)
                        CommonFunctions.Try(() => libraryModel.Delete(importInfo));
                });
        }

        private IImportInfo ActivityAt(int rowIndex)
        {
            // An index outside the list, such as -1, gives null, and the callers then do nothing.
            return rowIndex >= 0 && rowIndex < activities.Count ? activities[rowIndex] : null;
        }

        /// <summary>
        /// Linear search by id; -1 when the id is not listed.
        /// </summary>
        private int IndexOf(int importInfoId)
        {
            for (int i = 0; i < activities.Count; i++)
            {
                if (activities[i].Id == importInfoId)
                    return i;
            }
            return -1;
        }

        private void UpdateActivity(IImportInfo importInfo)
        {
            // Before Init there is no view, so updates are dropped.
            if (activityView == null)
                return;
            OnUserInterfaceThread(() =>
                {
                    int index = IndexOf(importInfo.Id);
                    // A row removed in the meantime is skipped.
                    if (index >= 0)
                        activityView.UpdateDisplay(index);
                });
        }

        private void RemoveActivity(int importInfoId)
        {
            OnUserInterfaceThread(() =>
                {
                    int index = IndexOf(importInfoId);
                    if (index >= 0)
                        activities.RemoveAt(index);
                });
        }

        /// <summary>
        /// The activity list is bound to the window's grid, so it changes on the user interface
        /// thread (DTGlobals.Context); without that context the work runs at once.
        /// </summary>
        private static void OnUserInterfaceThread(MethodDelegate method)
        {
            // Post returns at once. Try keeps an exception from the posted work out of the user
            // interface thread's message loop.
            SynchronizationContext context = DTGlobals.Context;
            if (context == null)
                method();
            else
                context.Post(state => CommonFunctions.Try(method), null);
        }

        #endregion
    }
}
