/*
 * Turns a sync engine result into a flat list of rows, one per media item or playlist, and shows
 * it in a results view for a device. Show stores the result and device and creates the view and a
 * BindingList on first use. FillResults then clears and refills that same list before Show hands
 * it to the view. FillResults walks the error and success change sets of both sides. The generic
 * Add helpers give each entry a direction, a copy-or-delete category and an error type, which
 * ErrorTypeFromException derives from the exception's type. Stop and Dispose close and drop the
 * view, so the next Show starts over.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using LanviRo.Model.Implementation;
using Solbenex.Components.Common;
using Solbenex.Repository;
using Solbenex.SyncEngine;
using LanviRo.Desktop.Interfaces;
using LanviRo.Desktop.Views;
using LanviRo.Model.Interfaces;

namespace LanviRo.Desktop.Controllers
{
    public class SyncResultsController : DisposableBase, IController
    {
        private SyncResultsView syncResultsView;
        private SyncResultEventArgs syncResultEventArgs;
        private readonly IUserPreferencesModel userPreferencesModel;
        private IDevice device;
        /// <summary>
        /// Replaced by a BindingList when the view is first created; later calls to Show reuse that
        /// instance, so refills reach the view through the same list.
        /// </summary>
        private IList<SyncResultsInfo> resultsList = new List<SyncResultsInfo>();
        /// <summary>
        /// Flag set that chooses which sections FillResults adds; it starts as ShowErrors.
        /// </summary>
        private SyncResultsShowOption SyncResultsShowOption = SyncResultsShowOption.ShowErrors;

        public SyncResultsController()
        {
            userPreferencesModel = DtModel.Instance.UserPreferences;
        }

        /// <summary>
        /// Nothing to set up here; Show creates the view when it is first needed.
        /// </summary>
        public void Start()
        {
        }

        public void Show(SyncResultEventArgs newSyncResultEventArgs, IDevice newDevice)
        {
            syncResultEventArgs = newSyncResultEventArgs;
            device              = newDevice;

            // The view and list are created only on the first Show; after Stop sets the view to
            // null, the next Show builds both again.
            if (syncResultsView == null) {
                syncResultsView = new SyncResultsView();
                resultsList     = new BindingList<SyncResultsInfo>();                
            }

            FillResults();

            syncResultsView.Show(resultsList, device);
        }

        private void FillResults()
        {
            // Cleared first, so a new result replaces the previous rows instead of being appended
            // to them.
            resultsList.Clear();

            SyncResult result = syncResultEventArgs.EngineResult;

            // Each section runs only when its flag bit is set; with the initial ShowErrors value
            // only errors are listed.
            if ((SyncResultsShowOption & SyncResultsShowOption.ShowErrors) != 0) {
                // Errors recorded on the device side come from changes travelling from the
                // desktop, so they are tagged FromDesktop; desktop-side errors are tagged
                // FromDevice.
                AddSyncErrors(result.Errors.DeviceErrors.CatalogErrors,
                              SyncDirection.FromDesktop);
                AddSyncErrors(result.Errors.DeviceErrors.PlaylistErrors,
                              SyncDirection.FromDesktop);
                AddSyncErrors(result.Errors.DeviceErrors.PodcastErrors,
                              SyncDirection.FromDesktop);
                AddSyncErrors(result.Errors.DesktopErrors.CatalogErrors,
                              SyncDirection.FromDevice);
                AddSyncErrors(result.Errors.DesktopErrors.PlaylistErrors,
                              SyncDirection.FromDevice);
                AddSyncErrors(result.Errors.DesktopErrors.PodcastErrors,
                              SyncDirection.FromDevice);
            }

            if ((SyncResultsShowOption & SyncResultsShowOption.ShowSuccessful) != 0) {
                AddSyncSuccesses(
                  result.Successes.DeviceSuccesses.CatalogSuccesses,
                    SyncDirection.FromDesktop);
                AddSyncSuccesses(
                    result.Successes.DeviceSuccesses.PlaylistSuccesses,
                    SyncDirection.FromDesktop);
                AddSyncSuccesses(
                    result.Successes.DeviceSuccesses.PodcastSuccesses,
                    SyncDirection.FromDesktop);
                AddSyncSuccesses(
                    result.Successes.DesktopSuccesses.CatalogSuccesses,
                    SyncDirection.FromDevice);
                AddSyncSuccesses(
                    result.Successes.DesktopSuccesses.PlaylistSuccesses,
                    SyncDirection.FromDevice);
                AddSyncSuccesses(
                    result.Successes.DesktopSuccesses.PodcastSuccesses,
                    SyncDirection.FromDevice);
            }
        }

        /// <summary>
        /// Insertions and modifications become Copy rows and deletions become Delete rows. A failed
        /// modification shows the first non-null item of its pair, so a pair with both items null
        /// adds nothing, because AddSyncResult drops null items.
        /// </summary>
        private void AddSyncErrors<T>(SyncResult.ChangeSetErrors<T> errors,
            SyncDirection syncDirection) where T : class
        {
            foreach (DTuple<T, Exception> item in errors.InsertionErrors) {
                AddSyncErrorResult(item.Value1, syncDirection,
                                   SyncCategory.Copy, item.Value2);
            }

            foreach (DTuple<T, Exception> item in errors.DeletionErrors) {
                AddSyncErrorResult(
                    item.Value1, syncDirection, SyncCategory.Delete, item.Value2);
            }

            foreach (DTuple<T, T, Exception> item in errors.ModificationErrors) {
                T i;
                if (item.Value1 != null) {
                    i = item.Value1;
                }
                else {
                    i = item.Value2;
                }
                AddSyncErrorResult(i, syncDirection, SyncCategory.Copy, item.Value3);
            }

            // Out-of-space entries carry no exception, and the null passed here is what makes
            // ErrorTypeFromException report OutOfSpace.
            foreach (IMedia item in errors.OutOfSpaceMedia) {
                AddSyncErrorResult((T) item, syncDirection, SyncCategory.Copy, null);
            }
        }

        /// <summary>
        /// Checks run in order and the first matching exception type wins; null means out of space
        /// and any type not listed gives OtherError.
        /// </summary>
        private static SyncErrorType ErrorTypeFromException( Exception exception)
        {
            if (exception == null) {
                return SyncErrorType.OutOfSpace;
            }
            if (exception is FileExistsException) {
                return SyncErrorType.FileExists;
            }
            if (exception is TranscoderException) {
                return SyncErrorType.TranscodeError;
            }
            if (exception is ProtectedMediaException) {
                return SyncErrorType.ProtectedMedia;
            }
            if (exception is UnsupportedMediaType) {
                return SyncErrorType.UnsupportedMedia;
            }
            return SyncErrorType.OtherError;
        }

        /// <summary>
        /// Every success gets NoError; insertions and modifications use the first item of each
        /// pair, deletions the single value.
        /// </summary>
        private void AddSyncSuccesses<T>(SyncResult.ChangeSetSuccesses<T> successes,
            SyncDirection syncDirection) where T : class
        {
            foreach (DTuple<T, T> item in successes.InsertionSuccesses) {
                AddSyncResult(item.Value1, syncDirection,
                              SyncCategory.Copy, SyncErrorType.NoError);
            }
            foreach (DTuple<T> item in successes.DeletionSuccesses) {
                AddSyncResult(item.Value, syncDirection, SyncCategory.Delete, SyncErrorType.NoError);
            }
            foreach (DTuple<T, T> item in successes.ModificationSuccesses) {
                AddSyncResult(item.Value1, syncDirection,
                              SyncCategory.Copy, SyncErrorType.NoError);
            }
        }

        private void AddSyncErrorResult<T>(T item, SyncDirection syncDirection,
            SyncCategory syncCategory, Exception e) where T : class
        {
            SyncErrorType errorType = ErrorTypeFromException(e);
            AddSyncResult(item, syncDirection, syncCategory, errorType);
        }

        private void AddSyncResult<T>(T item, SyncDirection syncDirection,
            SyncCategory syncCategory, SyncErrorType syncErrorType) where T : class
        {
            // Null items are skipped, so a row is never built without a media item or playlist.
            if (item == null) {
                return;
            }

            SyncResultsInfo data;
            // T is generic, so the casts go through object; any item that is not IMedia is treated
            // as a playlist.
            if (item is IMedia) {
                data = new SyncResultsInfo((IMedia) (object) item,
                    syncDirection, syncCategory, syncErrorType);
            }
            else {
                data = new SyncResultsInfo((IPlaylist) (object) item,
                    syncDirection, syncCategory, syncErrorType);
            }

            resultsList.Add(data);
        }

        /// <summary>
        /// Closes and disposes the view, then sets it to null so a later Show creates a new one;
        /// does nothing when no view exists.
        /// </summary>
        public void Stop()
        {
            if (syncResultsView != null) {
                syncResultsView.Close();
                syncResultsView.Dispose();
                syncResultsView = null;
            }
        }

        /// <summary>
        /// The view is released only when disposing is true; a call with disposing false does
        /// nothing here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing) {
                Stop();
            }
        }
    }

    /// <summary>
    /// The payload of one row: each constructor sets exactly one of Media and Playlist and leaves
    /// the other null.
    /// </summary>
    public class SyncResultsData
    {
        public IMedia Media { get; private set; }
        public IPlaylist Playlist { get; private set; }
        public SyncCategory SyncCategory { get; private set; }
        public SyncDirection SyncDirection { get; private set; }
        public SyncErrorType SyncErrorType { get; private set; }

        public SyncResultsData(IMedia media, SyncDirection syncDirection,
            SyncCategory syncCategory, SyncErrorType syncErrorType)
        {
            Media = media;
            Playlist = null;
            SyncCategory = syncCategory;
            SyncErrorType = syncErrorType;
            SyncDirection = syncDirection;
        }

        public SyncResultsData(IPlaylist playlist, SyncDirection syncDirection,
            SyncCategory syncCategory, SyncErrorType syncErrorType)
        {
            Media = null;
            Playlist = playlist;

            SyncCategory = syncCategory;
            SyncErrorType = syncErrorType;
            SyncDirection = syncDirection;
        }
    }

    /// <summary>
    /// Wraps a SyncResultsData built from the same arguments; this is the element type of the list
    /// given to the view.
    /// </summary>
    public class SyncResultsInfo
    {
        public SyncResultsData Data { get; private set; }
        
        public SyncResultsInfo(IMedia media, SyncDirection syncDirection,
            SyncCategory syncCategory, SyncErrorType syncErrorType)
        {
            Data = new SyncResultsData(media, syncDirection,
                syncCategory, syncErrorType);
        }

        public SyncResultsInfo(IPlaylist playlist, SyncDirection syncDirection,
            SyncCategory syncCategory, SyncErrorType syncErrorType)
        {
            Data = new SyncResultsData(playlist, syncDirection,
                syncCategory, syncErrorType);
        }
    }
}
