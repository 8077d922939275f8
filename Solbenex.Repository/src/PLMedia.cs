/*
 * Adapts one persisted MediaData row to the media interface, reading most properties straight from
 * that row and the file timestamps from the disk path derived from it. The path is recomputed
 * whenever the row or its location changes, and each such change marks the cached creation date
 * stale so it is re-read lazily. Metadata comes from the stored row when present; otherwise a
 * generation request goes to the repository, at most once per ten seconds, and null is returned.
 * GenerateMetadata and UpdatePLMetadata write fresh IMetadata back into the row and reassign its
 * album, and the repository's Update persists the row.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Solbenex.Components.Common;
using Solbenex.PersistentMediaLibrary;

namespace Solbenex.Repository
{
	public class PLMedia : MediaBase
	{
		/// <summary>
		/// The persisted row behind nearly every property; replaced by CopyMediaDataFrom or the
		/// MediaData setter, and its Id is set to 0 after Delete. Setting it through the MediaData
		/// property does not recompute the file path.
		/// </summary>
		private MediaData mediaData;
		private readonly PersistentLibraryRepository persistentLibraryRepository;
		private string filePath;
		private DateTime creationDate;
		/// <summary>
		/// When true, the next CreationDate read goes to the disk for the file's creation time; the
		/// FilePath setter turns it on.
		/// </summary>
		private bool creationDateDirty;
		/// <summary>
		/// Time of the last queued metadata generation request; starting at DateTime.MinValue makes
		/// the first request pass the throttle.
		/// </summary>
		private DateTime metadataRequestTime;
		/// <summary>
		/// Minimum gap of ten seconds between metadata generation requests made from MediaMetadata.
		/// </summary>
		private static readonly TimeSpan requestDelay = new TimeSpan(0, 0, 10);

		internal PLMedia(MediaData mediaData, PersistentLibraryRepository persistentLibraryRepository)
		{
			this.mediaData = mediaData;
			this.persistentLibraryRepository = persistentLibraryRepository;
			metadataRequestTime = DateTime.MinValue;
			// Assigned through the property rather than the field, so creationDateDirty is set and
			// the first CreationDate read hits the disk.
			FilePath = GetFilePath(mediaData);
		}

		protected internal MediaData MediaData
		{
			get { return mediaData; }
			set { mediaData = value; }
		}

		/// <summary>
		/// Takes over the row of another media object with the same Id. A different Id throws
		/// before anything changes, and the cast means fromMedia must be a PLMedia.
		/// </summary>
		internal virtual void CopyMediaDataFrom(IMedia fromMedia)
		{
			if (fromMedia.Id != Id)
			{
				throw new InvalidOperationException("Trying to copy mediadata from media with non-matching id");
			}
			mediaData = ((PLMedia)fromMedia).MediaData;
			// Clearing the cache makes the next metadata read rebuild from the newly adopted row.
			cachedMetadata = null;
			FilePath = GetFilePath(mediaData);
		}

		public override string Id
		{
			// Invariant culture keeps the string form of the numeric id independent of the current
			// locale.
			get { return mediaData.Id.ToString(CultureInfo.InvariantCulture); }
		}

		#region Basic

		public override string FileName
		{
			get { return Path.GetFileName(FilePath); }
		}

		public override MediaType Type
		{
			get { return mediaData.Type; }
		}

		public override IMediaRepository MediaRepository
		{
			get { return persistentLibraryRepository; }
		}

		public override bool Protected
		{
			get { return mediaData.Protected; }
		}
		#endregion

		#region Metadata
		public override ulong Size
		{
			get { return (ulong)mediaData.Size; }
		}

		public override DateTime ModificationDate
		{
			get
			{
                // A missing file yields default(DateTime) instead of an exception.
                if (File.Exists(filePath))
                {
                    return File.GetLastWriteTime(FilePath).NormalizeResolution();
                }
			    return new DateTime();
			}
		}

		public override DateTime MetadataModDate
		{
			get { return mediaData.MetadataModificationDate; }
			// Values pass through NormalizeResolution before they are stored, as the file dates
			// read in this class do.
			set { mediaData.MetadataModificationDate = value.NormalizeResolution(); }
		}

		public override DateTime CreationDate
		{
			get
			{
				// Lazy cache: the disk is read only after FilePath has been assigned. A missing
				// file caches default(DateTime) until the path is set again.
				if (creationDateDirty)
				{
                    if (File.Exists(filePath))
					{
						creationDate = File.GetCreationTime(filePath).NormalizeResolution();
					}
					else
					{
						creationDate = new DateTime();
					}
					creationDateDirty = false;
				}
				return creationDate;
			}
		}

		public override DateTime AddedDate
		{
			get { return mediaData.AddedDate; }
		}
		#endregion

		#region File/Stream
		public override bool CanRead
		{
			get { return true; }
		}

		/// <summary>
		/// Missing-file exceptions mark the media Missing and are rethrown. A successful open turns
		/// an earlier Missing back into None and leaves any other status as it was.
		/// </summary>
		public override Stream OpenRead()
		{
			Stream stream;
			try
			{
				stream = PLImporterUtil.OpenRead(FilePath);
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

		/// <summary>
		/// Acts only when a repository is attached. Afterwards the row's Id is 0, so Id reads "0".
		/// </summary>
		public override void Delete()
		{
			if (persistentLibraryRepository != null)
			{
				persistentLibraryRepository.Delete(mediaData);
				mediaData.Id = 0;
			}
		}

		public override bool CanLocate
		{
            // A fake URI means the row has no real location.
            get { return !PLImporterUtil.HasFakeUri(mediaData); }
		}

		public override Uri Location
		{
			get { return GetMediaUri(mediaData); }
		}

		public override void NewLocation(Uri toLocation, Uri fromLocation)
		{
			// The repository changes the row's URI first, so the path recomputed next reflects the
			// new location and forces CreationDate to be re-read.
			persistentLibraryRepository.UpdateUri(this, toLocation, fromLocation);
			FilePath = GetFilePath(mediaData);
		}
        #endregion

		#region MetaDataClass

		#region UserModifiable

		/// <summary>
		/// A real change stamps MetadataModDate with the current time, as Rating, LastPlayPosition
		/// and LastPlayDate also do. Assigning the same value leaves the stamp alone. SkipCount,
		/// ApplicationId and AllowAutoDelete never stamp it.
		/// </summary>
		public override int PlayCount
		{
			get { return mediaData.PlayCount; }
			set
			{
				if (mediaData.PlayCount != value)
				{
					mediaData.PlayCount = value;
					MetadataModDate = DateTime.Now;
				}
			}
		}

		public override int SkipCount
		{
			get { return mediaData.SkipCount; }
			set { mediaData.SkipCount = value; }
		}

		public override int Rating
		{
			get { return mediaData.Rating; }
			set
			{
				if (mediaData.Rating != value)
				{
					mediaData.Rating = value;
					MetadataModDate = DateTime.Now;
				}
			}
		}

		public override int LastPlayPosition
		{
			get { return mediaData.LastPlayPosition; }
			set
			{
				if (mediaData.LastPlayPosition != value)
				{
					mediaData.LastPlayPosition = value;
					MetadataModDate = DateTime.Now;
				}
			}
		}

		public override DateTime LastPlayDate
		{
			get { return mediaData.LastPlayDate; }
			set
			{
				if (mediaData.LastPlayDate != value)
				{
					mediaData.LastPlayDate = value;
					MetadataModDate = DateTime.Now;
				}
			}
		}

		/// <summary>
		/// Persists the current row through the repository; the setters in this class change only
		/// the in-memory row.
		/// </summary>
		public override void Save()
		{
			persistentLibraryRepository.Update(this, false);
		}

		public override string ApplicationId
		{
			get { return mediaData.ApplicationId; }
			set { mediaData.ApplicationId = value; }
		}

		public override bool AllowAutoDelete
		{
			get { return mediaData.AllowAutoDelete; }
			set { mediaData.AllowAutoDelete = value; }
		}

		public bool ThumbnailFailed
		{
			get { return mediaData.ThumbnailFailed; }
			set { mediaData.ThumbnailFailed = value; }
		}

		#endregion

		/// <summary>
		/// When the row has metadata, each read builds a new IMetadata from it: shared fields
		/// first, then fields for the media type. Video also receives the audio fields, and any
		/// type other than video, audio or picture throws.
		/// </summary>
		protected override IMetadata MediaMetadata
		{
			get
			{
				if ((mediaData.Metadata != null) && (mediaData.Metadata.HasMetadata))
				{
					IMetadata retVal = new Metadata();
					retVal.Type = mediaData.Type;
					retVal.FileFormat = mediaData.Metadata.FileFormat;
					retVal.Duration = mediaData.Metadata.Duration;
					retVal.AverageBitrate = mediaData.Metadata.AverageBitrate;
					retVal.HasAudio = mediaData.Metadata.HasAudio;
					retVal.Title = mediaData.Metadata.Title;
					retVal.Artist = mediaData.Metadata.Artist;
					retVal.Album = mediaData.Metadata.Album;
					retVal.Genre = mediaData.Metadata.Genre;
					retVal.AlbumArtist = mediaData.Metadata.AlbumArtist;
					switch (Type)
					{
						case MediaType.Video:
							retVal.VideoMetadata.Encoding = mediaData.Metadata.VideoEncoding;
							retVal.VideoMetadata.Width = mediaData.Metadata.Width;
							retVal.VideoMetadata.Height = mediaData.Metadata.Height;
							retVal.VideoMetadata.PixelAspectRatio = mediaData.Metadata.PixelAspectRatio;
							retVal.VideoMetadata.Duration = mediaData.Metadata.VideoDuration;
							retVal.VideoMetadata.FrameRate = mediaData.Metadata.FrameRate;
							retVal.VideoMetadata.AverageBitrate = mediaData.Metadata.VideoAverageBitrate;
							retVal.VideoMetadata.Profile = mediaData.Metadata.Profile;
							retVal.VideoMetadata.Level = mediaData.Metadata.Level;
							SetAudioMetadata(retVal);
							break;
						case MediaType.Audio:
							SetAudioMetadata(retVal);
							break;
						case MediaType.Picture:
							retVal.ImageMetadata.Encoding = mediaData.Metadata.ImageEncoding;
							// Picture width and height come from the same stored columns used for
							// video dimensions.
							retVal.ImageMetadata.Width = mediaData.Metadata.Width;
							retVal.ImageMetadata.Height = mediaData.Metadata.Height;
							retVal.ImageMetadata.PixelAspectRatio = mediaData.Metadata.PixelAspectRatio;
							retVal.ImageMetadata.DisplayAspectRatio = mediaData.Metadata.DisplayAspectRatio;
							break;
						default:
							throw new InvalidOperationException("unsupported mediaType");
					}
					return retVal;
				}
				// Without stored metadata, generation is requested at most once per requestDelay.
				// With a request at t=0, a read at t=3s returns null without queuing anything, and
				// a read at t=11s queues again.
				if (DateTime.Now - metadataRequestTime > requestDelay)
				{
					PersistentLibraryRepository.AddMetadataGeneratorWork(this, false);
					metadataRequestTime = DateTime.Now;
				}
				return null;
			}
		}

		/// <summary>
		/// Besides the audio fields, this also sets the top-level Duration again from the same
		/// stored value.
		/// </summary>
		private void SetAudioMetadata(IMetadata metadata)
		{
			metadata.AudioMetadata.Encoding = mediaData.Metadata.AudioEncoding;
			metadata.Duration = mediaData.Metadata.Duration;
			metadata.AudioMetadata.Duration = mediaData.Metadata.AudioDuration;
			metadata.AudioMetadata.Bitrate = mediaData.Metadata.Bitrate;
			metadata.AudioMetadata.SampleRate = mediaData.Metadata.SampleRate;
			metadata.AudioMetadata.SampleSize = mediaData.Metadata.SampleSize;
			metadata.AudioMetadata.Channels = mediaData.Metadata.Channels;
			metadata.AudioMetadata.TrackNumber = mediaData.Metadata.TrackNumber;
			metadata.AudioMetadata.AlbumTrackCount = mediaData.Metadata.AlbumTrackCount;
			metadata.AudioMetadata.Composer = mediaData.Metadata.Composer;
			metadata.AudioMetadata.DiscNumber = mediaData.Metadata.DiscNumber;
			metadata.AudioMetadata.DiscCount = mediaData.Metadata.DiscCount;
			metadata.AudioMetadata.Year = mediaData.Metadata.Year;
			metadata.AudioMetadata.BPM = mediaData.Metadata.BPM;
			metadata.AudioMetadata.Compilation = mediaData.Metadata.Compilation;
			metadata.AudioMetadata.Gapless = mediaData.Metadata.Gapless;
		}

		/// <summary>
		/// Reads fresh metadata for this media and lets non-empty stored names win over the new
		/// ones. It writes the result and a newly assigned album into the row, then persists the
		/// row. The returned IMetadata includes the preserved names.
		/// </summary>
		internal IMetadata GenerateMetadata()
		{
			IMetadata metadata = Utilities.GetMetadata(this);

			PreserveExistingMetadata(mediaData.Metadata, metadata);

			MediaData.Metadata = PLImporterUtil.IMetadataToMetaData(metadata, Type);
			MediaData.AlbumData = GenerateAlbumData(metadata);
			persistentLibraryRepository.Update(this, false);
            return metadata;
		}

		/// <summary>
		/// In some cases we won't be able to generate important metadata for media files, but we don't want to lose existing metadata
		/// In this cases we'll preserve the relevant metadata that currently exists for the newly generated IMetadata before it gets set on the mediaData
		/// </summary>
		/// <param name="existingMD">The existing metadata, if any</param>
		/// <param name="newMD">The empty or incomplete metadata that we want to preserve</param>
		private void PreserveExistingMetadata(PLMetadata existingMD,IMetadata newMD) {
			// A non-empty stored value wins even when the new value is set: a stored Title "Live"
			// replaces a generated "Track 01".
			if (existingMD == null) 
			{
				return;
			}
			if (!String.IsNullOrEmpty(existingMD.Title))
			{
				newMD.Title = existingMD.Title;
			}
			if (!String.IsNullOrEmpty(existingMD.Artist))
			{
				newMD.Artist = existingMD.Artist;
			}
			if (!String.IsNullOrEmpty(existingMD.Album))
			{
				newMD.Album = existingMD.Album;
			}
			if (!String.IsNullOrEmpty(existingMD.AlbumArtist))
			{
				newMD.AlbumArtist = existingMD.AlbumArtist;
			}
			if (!String.IsNullOrEmpty(existingMD.Composer))
			{
				newMD.AudioMetadata.Composer = existingMD.Composer;
			}
		}

        private IAlbumData GenerateAlbumData(IMetadata metadata)
        {
            // Only plain audio gets an album; video, pictures and podcast episodes get null. A
            // missing AudioMetadata passes 0 as the track count.
            if (Type != MediaType.Audio || this is PLPodcastMedia)
            {
                return null;
            }
            IAudioMetadata amd = metadata.AudioMetadata;
            var albumData = persistentLibraryRepository.CreateAlbumData(metadata.Album, metadata.AlbumArtist, amd != null ? amd.AlbumTrackCount : 0);
			ErrorLog.Default.Trace(String.Format("Assigning album during metadata processing: '{0}' by '{1}' ({2})", albumData.Name, albumData.Artist, albumData.AlbumId));
			return albumData;
        }

        public override IAlbum AlbumData
        {
            // A new PLAlbum wrapper is created on every read.
            get { if (MediaData.AlbumData == null) return null; return new PLAlbum(MediaData.AlbumData, persistentLibraryRepository); }
        }
        #endregion

		public override Thumbnail GetThumbnail(ThumbnailUpdated<IMedia> thumbnailUpdated)
		{
            Thumbnail thumbnail = null;
            // Audio with an album uses the album's thumbnail. If that is null, or for other media,
            // the shared Thumbnailer is asked and receives the callback.
            if (Type == MediaType.Audio && AlbumData != null)
            {
                thumbnail = AlbumData.GetThumbnail();
            }
		    return thumbnail ?? Thumbnailer.Instance.GetThumbnail(this, thumbnailUpdated);
		}

		#region Static utilities

		public static Uri GetMediaUri(MediaData mediaData)
		{
            return PLImporterUtil.GetMediaUri(mediaData);
		}

        public static string GetFilePath(MediaData mediaData)
		{
            return PLImporterUtil.GetFilePath(mediaData);
		}
		#endregion

		private string FilePath
		{
			get { return filePath; }
			// Each assignment marks the creation date stale, even when the path is unchanged.
			set
			{
				filePath = value;
				creationDateDirty = true;
			}
		}

		/// <summary>
		/// Writes the cached metadata into the row, reassigns the album and clears the cache;
		/// nothing is persisted here. It returns the previous album only when one existed and its
		/// Id differs from the new one. With previous 7 and new 9 it returns album 7; with 7 and 7
		/// it returns null.
		/// </summary>
		internal IAlbumData UpdatePLMetadata()
		{
			IMetadata metadata = cachedMetadata;
			IAlbumData previousAlbumData = MediaData.AlbumData;
			MediaData.Metadata = PLImporterUtil.IMetadataToMetaData(metadata, Type);
			MediaData.AlbumData = GenerateAlbumData(metadata);
			cachedMetadata = null;
			if (previousAlbumData == null || ((IBaseData)previousAlbumData).Id == ((IBaseData)MediaData.AlbumData).Id)
			{
				return null;
			}
			return previousAlbumData;
		}

		/// <summary>
		/// Does nothing; albums are assigned through GenerateAlbumData instead.
		/// </summary>
		public override void UpdateAlbum(IAlbum album)
		{
		}

		/// <summary>
		/// Yields "id:path", for example "42:/music/song.mp3".
		/// </summary>
		public override string ToString()
		{
			return String.Format(CultureInfo.InvariantCulture, "{0}:{1}", Id, FilePath);
		}
	}
}
