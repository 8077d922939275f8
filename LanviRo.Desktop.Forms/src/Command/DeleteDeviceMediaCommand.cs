/*
 * Deletes a list of media from a device repository and removes the deleted media from the device
 * library view, reporting each file through AsyncProgress. The whole list goes to one repository.
 * The view is then updated with what the repository reports as deleted, and an indexable
 * repository is flushed last.
 */
using System;
using System.Collections.Generic;
using Solbenex.Components.Common;
using Solbenex.Repository;
using LanviRo.Desktop.Interfaces;
using LanviRo.Infrastructure;

namespace LanviRo.Desktop.Command
{
    internal class DeleteDeviceMediaCommand : CancelableCommandBase, ICancelableAsyncCommand, IOperationFormatStrings
    {
        readonly IList<IMedia> mediaToDelete;
        private readonly IDeviceLibraryView deviceLibraryView;

        public DeleteDeviceMediaCommand(IList<IMedia> mediaToDelete, IDeviceLibraryView deviceLibraryView)
        {
            this.mediaToDelete = mediaToDelete;
            this.deviceLibraryView = deviceLibraryView;
        }

        protected override void ExecuteCommand()
        {
            using (var logger = new TimeLogger("DeleteDeviceMedia"))
            {
                IMediaRepository mediaRepository = null;
                // The repository of the first media that has one is used for the entire list; if
                // none has a repository, nothing is deleted and the view is left unchanged.
                foreach (var media in mediaToDelete)
                {
                    if (media.MediaRepository != null)
                    {
                        mediaRepository = media.MediaRepository;
                        break;
                    }
                }

                if (mediaRepository != null)
                {
                    var deletedMedia = mediaRepository.Delete(mediaToDelete, delegate(IMedia media, int current, int total)
                           {
                               asyncProgress(this, new AsyncProgressEventArgs(media.FileName, current, total, this));
                           });
                    // Only the media the repository returns are removed from the view, so items it
                    // did not delete stay visible.
                    deviceLibraryView.RemoveMedia(deletedMedia);
                    // The flush runs after the view update and only for repositories that
                    // implement IIndexableRepository.
                    var indexableRepository = mediaRepository as IIndexableRepository;
                    if (indexableRepository != null)
                        indexableRepository.Flush();
                }
            }
        }

        #region IOperationFormatStrings Members

        public string OperationOnItemXofYTotal
        {
            get { return Forms.Properties.Resources.DeleteMediaOperationOnItemXofYTotal; }
        }

        #endregion

        #region ICancelableAsyncCommand Members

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

        #endregion
    }
}
