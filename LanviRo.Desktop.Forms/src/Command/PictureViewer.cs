/*
 * Opens the picture view for a list of media. It resolves the picture view controller from the
 * injection kernel, starts it, and switches the view manager to the picture view. Only then does
 * it hand over the items, the start index and the caller's callbacks.
 */
using System.Collections.Generic;
using System.Windows.Forms;

using Solbenex.Components.Common;
using Solbenex.Repository;

using LanviRo.Desktop.Interfaces;
using LanviRo.Desktop.Controllers;
using LanviRo.Desktop.Classes;

namespace LanviRo.Desktop.Command
{
    public static class PictureViewer
    {
        public static void Show(IList<IMedia> mediaItems, int startIndex, RemoveSelection removeSelection, bool canDelete,
                                DeleteMedia deleteMedia, PictureViewClose pictureViewClose)
        {
            int imagesCount, videosCount, audioCount;
            MediaUtil.CountMediaTypes(mediaItems, out imagesCount, out videosCount, out audioCount);
            
            PictureViewController controller = DTInject.Kernel.Get<PictureViewController>();
            controller.Start();
            DTInject.Kernel.Get<IViewManager>().ShowPictureView();
            controller.ShowItems(mediaItems, startIndex, removeSelection, canDelete, deleteMedia, pictureViewClose);
        }

        /// <summary>
        /// Forwards a deletion notice to the picture view controller resolved from the kernel.
        /// </summary>
        public static void MediaDeleted()
        {
            DTInject.Kernel.Get<PictureViewController>().MediaDeleted();
        }
    }
}
