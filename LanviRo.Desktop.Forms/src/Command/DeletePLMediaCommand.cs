/*
 * Removes media from the persistent library and, depending on the DeleteOption, also sends their
 * files to the Recycle Bin. The library deletion runs first, with progress reported through
 * DeleteProgressDelegate. The disk step follows only when that deletion was not canceled and the
 * option is RemoveFromDiskAndLibrary.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Solbenex.Components.Common;
using Solbenex.PersistentMediaLibrary;
using Solbenex.Repository;
using LanviRo.Desktop.Interfaces;
using LanviRo.Infrastructure;
using LanviRo.Model.Implementation;
using Microsoft.VisualBasic.FileIO;

namespace LanviRo.Desktop.Command
{
    internal class DeletePLMediaCommand : CancelableCommandBase, ICancelableAsyncCommand, IOperationFormatStrings
    {
        private readonly ICollection<IMedia> mediaToDelete;
        private readonly DeleteOption deleteOption;

        public DeletePLMediaCommand(ICollection<IMedia> mediaToDelete, DeleteOption deleteOption)
        {
            this.mediaToDelete = mediaToDelete;
            this.deleteOption = deleteOption;
        }

        protected override void ExecuteCommand()
        {
            asyncProgress(this, new AsyncProgressEventArgs(Forms.Properties.Resources.DeletingMedia, -1, -1, this));
            ICollection<IMedia> media;
            // MarkAsDeletedOnly passes every selected media; any other option passes only media
            // whose CanDelete is true, and the same filtered list drives the disk step below.
            if (deleteOption == DeleteOption.MarkAsDeletedOnly)
                media = mediaToDelete;
            else
            {
                media = new List<IMedia>(mediaToDelete.Count);
                foreach (var m in mediaToDelete)
                {
                    if(m.CanDelete)
                        media.Add(m);
                }
            }
            var mediaLibrary = DtModel.Instance.MediaLibrary;
            var plProgress = new PLProgress(DeleteProgressDelegate, media.Count);
            mediaLibrary.Delete(media, deleteOption, plProgress);
            // A canceled library removal keeps every media, so their files stay as well.
            if (plProgress.Cancel)
                return;

            if (deleteOption == DeleteOption.RemoveFromDiskAndLibrary)
            {
                foreach (var iMedia in media)
                {
                    // Media without an existing local or network file are skipped, since there is
                    // nothing on disk to remove.
                    if (MediaUtil.IsLocalOrNetworkExistingFile(iMedia))
                    {
                        var fileToDelete = MediaUtil.GetFile(iMedia);
                        var fi = new FileInfo(fileToDelete);
                        // The read-only flag is cleared first so the file can be deleted; the
                        // Visual Basic FileSystem call moves the file to the Recycle Bin and shows
                        // only error dialogs.
                        if (fi.IsReadOnly)
                            fi.IsReadOnly = false;
                        FileSystem.DeleteFile(fileToDelete, UIOption.OnlyErrorDialogs, RecycleOption.SendToRecycleBin);
                    }
                }
            }
        }

        /// <summary>
        /// A null file or an index at or past total marks the commit step, shown as
        /// CommittingDeletions. Cancel is set after reporting, and ExecuteCommand reads it to skip
        /// the disk step.
        /// </summary>
        private void DeleteProgressDelegate(PLProgress plProgress, string file, int index, int total)
        {
            string fileName;
            if (file == null || index >= total)
                fileName = Forms.Properties.Resources.CommittingDeletions;
            else
                fileName = Path.GetFileName(file);
            asyncProgress(this, new AsyncProgressEventArgs(fileName, index, total, this));
            plProgress.Cancel = IsCanceled;
        }

        #region IOperationFormatStrings Members

        public string OperationOnItemXofYTotal
        {
            get { return Forms.Properties.Resources.DeleteMediaOperationOnItemXofYTotal; }
        }

        #endregion

        private EventHandler<AsyncProgressEventArgs> asyncProgress = delegate { };
        public event EventHandler<AsyncProgressEventArgs> AsyncProgress
        {
            add { asyncProgress += value; }
            remove { asyncProgress -= value; }
        }

        public IAsyncExecutorProgressView CreateAsyncExecutorProgressView()
        {
            return null;
        }
    }
}
