/*
 * Presents a file on a device as a media item. Most properties forward to the device file, with
 * dates passed through NormalizeResolution. When the device gives no type, extension, usable
 * metadata or thumbnail, the class falls back to extension-based, computed or Thumbnailer-produced
 * values. The Id packs the path and the creation ticks together, and the static FilePathFromId and
 * CreationDateFromId split them apart again. OpenRead keeps Status in step with whether the file
 * can still be found.
 */
using System;
using System.Drawing;
using System.IO;

using Solbenex.Components.DeviceUtilities;
using Solbenex.Components.Common;
using Solbenex.Components.Device;

namespace Solbenex.Repository
{
    public class DeviceMedia : MediaBase
    {
        private readonly IMediaRepository mMediaRepository;
        
        public DeviceMedia(IFile deviceFile, IMediaRepository mediaRepository)
        {
            mDeviceFile = deviceFile;
            mMediaRepository = mediaRepository;
        }
        
        public override string Id
        {
	        // The id is the full path as the device names it (DeviceRepository.GetMedia finds the
	        // file again by it), a dot, then the creation ticks, so the same path with a different
	        // creation date gives a different id. A file at /DCIM/A.JPG created at 5 ticks gives
	        // "/DCIM/A.JPG.5".
	        get { return mDeviceFile.FullPath + "." + CreationDate.Ticks; }
        }

        /// <summary>
        /// Cuts at the last dot so dots inside the path survive: "/DCIM/A.JPG.5" gives
        /// "/DCIM/A.JPG".
        /// </summary>
        public static string FilePathFromId(string id) {
	        return id.Substring(0, id.LastIndexOf("."));
        }

        /// <summary>
        /// Reads the text after the last dot as ticks: "/DCIM/A.JPG.5" gives 5 ticks. An empty
        /// tail, or ticks of zero or less, gives DateTime.MinValue, and a non-numeric tail throws
        /// from long.Parse.
        /// </summary>
        public static DateTime CreationDateFromId(string id) {
            DateTime result = DateTime.MinValue;
	        string d = id.Substring(id.LastIndexOf(".") + 1);
	        if (!String.IsNullOrEmpty(d)) {
		        long ticks = long.Parse(d);
		        if (ticks > 0)
			        result = new DateTime(ticks).NormalizeResolution();
	        }
	        return result;
        }
 
        public override string FileName
        {
            get 
            {
	            string name = mDeviceFile.Name;
	            // A name with no extension gets one derived from the metadata's type and format.
	            // Without metadata, the bare name is returned.
	            if (String.IsNullOrEmpty(Path.GetExtension(name)))
	            {
                    IMetadata deviceFileMetadata = mDeviceFile.Metadata;
                    if (deviceFileMetadata != null)
	                    name = Path.ChangeExtension(name, PathUtility.GetFileExtension(deviceFileMetadata.Type,
		                deviceFileMetadata.FileFormat));
	            }
	            return name;
            }
        }
 
        public override MediaType Type
        {
            get 
            {
                MediaType fileType = mDeviceFile.Type;
                // The device-reported type wins; only Unknown falls back to the extension of
                // FileName, which may itself come from metadata.
                return (fileType != MediaType.Unknown) ? fileType : PathUtility.GetMediaType(Path.GetExtension(FileName));
            }
        }
        
        public override IMediaRepository MediaRepository 
        {
            get { return mMediaRepository; }
        }
        
        public override bool Protected
        {
            get { return false; }
        }
 
        public override ulong Size
        {
            get { return mDeviceFile.Size; }
        }
        
        public override DateTime ModificationDate
        {
            get { return mDeviceFile.ModificationDate.NormalizeResolution(); }
        }
 
        public override DateTime CreationDate 
        {
            get { return mDeviceFile.CreationDate.NormalizeResolution(); }
        }

        public override DateTime AddedDate 
        {
            get { return DateTime.MinValue; }
        }
 
        public override bool CanRead 
        {
            get { return true; }
        }
 
        public override Stream OpenRead()
        {
            Stream stream;
            try
            {
                stream = mDeviceFile.OpenRead();
            }
            catch (FileNotFoundException)
            {
                Status = MediaStatus.Missing;
                throw;
            }
            catch (DirectoryNotFoundException)
            {
                Status = MediaStatus.Missing;
                throw;
            }
            // A successful open clears a Missing status left by an earlier failure; any other
            // status is left as it is.
            if (Status == MediaStatus.Missing)
            {
                Status = MediaStatus.None;
            }
            return stream;
        }
 
        public override bool CanDelete
        {
            get { return true; }
        }

        public override void Delete()
        {
            mDeviceFile.Delete();
        }

        public override bool CanLocate
        {
            get { return mDeviceFile is ILocatableResource; }
        }
        
        public override Uri Location
        {
            get 
            {
                Uri uri = null;
                // Files that do not implement ILocatableResource have no location, so this returns
                // null, matching CanLocate.
                if (mDeviceFile is ILocatableResource)
                {
                    uri = ((ILocatableResource)mDeviceFile).Location;
                }
                return uri;
            }
        }

        protected override Solbenex.Components.Common.IMetadata MediaMetadata
        {
			get
			{
                Solbenex.Components.Common.IMetadata deviceFileMetadata = mDeviceFile.Metadata;
				// Device metadata counts as unusable when it is missing, or when a photo or video
				// reports zero width or height; Utilities.GetMetadata then computes it from this
				// media instead.
				if (deviceFileMetadata == null ||
					(deviceFileMetadata.Type == MediaType.Photo && (deviceFileMetadata.ImageMetadata.Width == 0 || deviceFileMetadata.ImageMetadata.Height == 0)) ||
					(deviceFileMetadata.Type == MediaType.Video && (deviceFileMetadata.VideoMetadata.Width == 0 || deviceFileMetadata.VideoMetadata.Height == 0))) {
					deviceFileMetadata = Utilities.GetMetadata(this);
				}
                return deviceFileMetadata;
			}
        }

        public override Thumbnail GetThumbnail(ThumbnailUpdated<IMedia> thumbnailUpdated)
        {
            // The cache is keyed by Id. Because Id includes the creation ticks, a new file at the
            // same path does not reuse the old thumbnail.
            if (Thumbnailer.Instance.Cache.Contains(Id))
                return Thumbnailer.Instance.Cache.Get(Id);
            
            Thumbnail thumbnail;            
            Image devThumbnail = mDeviceFile.GetThumbnail();
            if (devThumbnail != null)
            {
                // A thumbnail supplied by the device is cached at once. Otherwise Thumbnailer
                // produces one and reports it through thumbnailUpdated.
                thumbnail = new Thumbnail(devThumbnail, ThumbnailSharing.User, false);
                Thumbnailer.Instance.Cache.Add(Id, thumbnail);
            }
            else
                thumbnail = Thumbnailer.Instance.GetThumbnail(this, thumbnailUpdated);  

            return thumbnail;
        } 
        
        public IFile DeviceFile
        {
            get { return mDeviceFile; }
        }
             
        public override float DownloadPercentage
        {
            get { return 0; }
        }

        public override IAlbum AlbumData { get { return null; } }

        /// <summary>
        /// Device media has no album data, so album updates are refused.
        /// </summary>
        public override void UpdateAlbum(IAlbum album)
        {
            throw new NotSupportedException();
        }

        #region Protected members
        /// <summary>
        /// Set only in the constructor. It is protected so subclasses can reach the file's path and
        /// open it.
        /// </summary>
        protected IFile mDeviceFile;
        #endregion
    }
}
