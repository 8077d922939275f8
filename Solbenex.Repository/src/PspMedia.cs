/*
 * Device media whose thumbnail is a separate file next to it: same path, extension ".THM", looked
 * up on the same storage. Deleting the media also deletes that thumbnail file. When a thumbnail is
 * requested, it is read from that file and cached under Id, falling back to Thumbnailer when the
 * file is absent or unreadable.
 */
using System;
using System.IO;

using Solbenex.Components.Common;
using Solbenex.Components.Device;
using Solbenex.Components.DeviceUtilities;

namespace Solbenex.Repository
{
    class PspMedia : DeviceMedia
    {
        public PspMedia(IStorage storage, IFile file, IMediaRepository mediaRepository)
                :base(file, mediaRepository)
        {
            mStorage = storage;
        }

        public override void Delete()
        {
		    // The media file is deleted first; the thumbnail file is deleted only if the lookup
		    // finds one.
		    base.Delete();
            IFile file = GetThumbnailFile();
            if (file != null)
                file.Delete();
        }

        public override Thumbnail GetThumbnail(ThumbnailUpdated<IMedia> thumbnailUpdated)
        {
            if (Thumbnailer.Instance.Cache.Contains(Id))
                return Thumbnailer.Instance.Cache.Get(Id);

			Thumbnail thumbnail = null;
			try
			{
				IFile thumbnailFile = GetThumbnailFile();
				if (thumbnailFile != null)
				{
					thumbnail = new Thumbnail(thumbnailFile.OpenRead(), ThumbnailSharing.User);
					Thumbnailer.Instance.Cache.Add(Id, thumbnail);
				}
			}
			catch (Exception) {/*no thumbnail*/}

			return thumbnail ?? Thumbnailer.Instance.GetThumbnail(this, thumbnailUpdated);
        }

        #region Private members
        private string ThumbnailPath 
	    {
            // "/PSP/VIDEO/M.MP4" gives "/PSP/VIDEO/M.THM".
            get { return Path.ChangeExtension(mDeviceFile.FullPath, ".THM"); }
        }
        
        private IFile GetThumbnailFile()
        {
            // Resolved from the storage root; callers treat a null result as having no thumbnail
            // file.
            return DevicePath.GetFile(mStorage.RootFolder, ThumbnailPath);
        }
        #endregion
        
        #region Protected members
        protected IStorage mStorage;
        #endregion
    }
}
