namespace Solbenex.Repository {
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Text;
	using System.IO;
	using System.Windows.Forms;

	using Solbenex.Components.Common;
	using Solbenex.Components.Transcode;
	using Solbenex.Components.Device;
	using Solbenex.Components.DeviceAdapters;

	using SharePodLib;
	using SharePodLib.Parsers.iTunesDB;
	using SharePodLib.IPodDevice.FileSystems;
	using MediaType = Solbenex.Components.Common.MediaType;
	using FileFormat = Solbenex.Components.Common.FileFormat;
	using VideoEncoding = Solbenex.Components.Common.VideoEncoding;
	using AudioEncoding = Solbenex.Components.Common.AudioEncoding;
	using ImageEncoding = Solbenex.Components.Common.ImageEncoding;

	using LanviRo;

	/// <summary>
	/// iPod repository class which maps between iPod database and IMediaRepository
	/// </summary>
	/// 
	internal class iPodRepository : IMediaRepository, IRecordStorage, IDeviceInformation {
		private readonly IPod				iPod;
		private readonly DeviceInfo			deviceInfo;
		private readonly iPodRecordStorage	recordStorage;
		/// <summary>
		/// Set only for devices whose vendor starts with "palm". Many members below hand their work
		/// to it when it is present.
		/// </summary>
		private readonly DeviceRepository	palmRepository;

		#region public methods

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="iPod">IPod class</param>
		public iPodRepository(IPod iPod, DeviceInfo deviceInfo) {
			this.iPod		= iPod;
			this.deviceInfo = deviceInfo;
			
			this.recordStorage = new iPodRecordStorage(iPod);

			//if the iPod claims to be a palm ipod, try loading with the palm adapter
			if(deviceInfo != null && !string.IsNullOrEmpty(deviceInfo.Vendor) && deviceInfo.Vendor.ToLower().StartsWith("palm")) {
				// The adapter is looked up by its fixed id. The repository built from it decides
				// video, pictures, transcoding, icons and name.
				Adapter adapter = LocalAdapterSet.Instance.Get("63C92CAE-50E4-4969-A8F9-D674492ABF4A");  //palm device adapter guid
				MSCDevice	device = new MSCDevice(iPod.DriveLetter, deviceInfo);

				palmRepository = new DeviceRepository(device, adapter, null);
			}
		}
		public string ID {
			get {
				if(deviceInfo != null) {
					return deviceInfo.ID;
				} else {
					// Without device info, the first two characters of the drive letter are used,
					// e.g. "E:\" gives "E:".
					if(iPod.DriveLetter.Length >= 2) {
						return iPod.DriveLetter.Substring(0, 2); //just use the drive letter
					} else {
						return iPod.DriveLetter;
					}
				}
			}
		}
		public string InstanceId {
			get { return SerialNumber; }
		}

		public string SerialNumber {
			get {
				// Empty string, not null, when the device reports no info.
				string serialNumber = string.Empty;
				if(iPod.DeviceInfo != null) {
					serialNumber = iPod.DeviceInfo.SerialNumber;
				}

				return serialNumber;
			}
		}
		public string Manufacturer {
			get {
				// Falls back to "Apple" when there is no palm adapter or it gives no manufacturer.
				if(palmRepository != null && !string.IsNullOrEmpty(palmRepository.Adapter.Manufacturer)) return palmRepository.Adapter.Manufacturer;
				return "Apple";
			}
		}
		public string Model {
			get {
				if(palmRepository != null && !string.IsNullOrEmpty(palmRepository.Adapter.Model)) return palmRepository.Adapter.Model;
				return iPod.DeviceInfo.Family.ToString();
			}
		}
		public string Name {
			get {
				if(palmRepository != null) return palmRepository.Name;
				return iPod.DeviceInfo.FriendlyName;
			}
		}

		public Image GetSmallIcon() {
			if(palmRepository != null) return palmRepository.GetSmallIcon();
			if(!IsIPhone())
				return global::Solbenex.Repository.Properties.Resources.device_ipod_16x16;
			else 
				return global::Solbenex.Repository.Properties.Resources.device_iphone_16x16;
		}

		public Image GetMediumIcon() {
			if(palmRepository != null) return palmRepository.GetMediumIcon();
			if(!IsIPhone())
				return global::Solbenex.Repository.Properties.Resources.device_ipod_48x48;
			else 
				return global::Solbenex.Repository.Properties.Resources.device_iphone_48x48;
		}

		#region IMediaRepository methods
		public bool Present {
			get { return true; }
		}

		public event EventHandler PresentEvent = delegate {};

		public ulong TotalCapacity {
			get {
				DeviceFileSystem filesystem = iPod.FileSystem;
                return (ulong)filesystem.TotalSize;
			}
		}
		public ulong FreeCapacity {
			get {
				DeviceFileSystem filesystem = iPod.FileSystem;
                return (ulong)filesystem.AvailableFreeSpace;
			}
		}

		public IDictionary<MediaType, long> VolumeUsage {
			// Null rather than an empty dictionary; callers must allow for it.
			get { return null; }
		}
		
		/// <summary>
		/// Export data to an external location
		/// </summary>
		public IDictionary<IIdHolder, Exception> Export(ExportTarget target, IList<IMedia> items, IList<IPlaylist> playlists, 
		                                                IDictionary<string, string> idMap, ProgressDelegate progress) {
			throw new NotSupportedException();
		}

		/// <summary>
		/// Readonly flag indicating whether data can be inserted/deleted/modified
		/// </summary>
		public bool ReadOnly {
			get { return !iPod.IsWritable; }
		}

		/// <summary>
		/// Gets media object with given ID
		/// </summary>
		public IMedia GetMedia(string id) {
			IMedia media = null;

			//try finding as an ipod track
			int trackId;
			// iPod track ids are integers. A non-numeric id skips the track lookup and goes only
			// to the palm repository.
			if(int.TryParse(id, out trackId)) {
				Track track = iPod.Tracks.FindById(trackId);
				if(track != null) {
					media = new iPodMedia(iPod, track, this);
				}
			}
			//if we didn't get it, ask the palm adapter about it (if present)
			if(media == null && palmRepository != null) {
				// The palm repository is asked only after the iPod lookup fails, so an id found in
				// both resolves to the iPod track.
				media = palmRepository.GetMedia(id);
			}

			return media;
		}

		/// <summary>
		/// Gets all media in repository
		/// </summary>
		public IEnumerable<IMedia> Media {
			get {
				//get an enumerator for the ipod media
				IEnumerator<IMedia> ipodEnumerator = new iPodMediaEnumerator(iPod, this);

				//if we have a palm adapter, aggregate the palm media and ipod media
				if(palmRepository != null) {
					// Palm media are enumerated first, then the iPod tracks.
					ipodEnumerator = new AggregateEnumerator<IMedia>(new IEnumerator<IMedia>[] {palmRepository.Media.GetEnumerator(), ipodEnumerator});
				}

				//return the enumerable
				return new Enumerable<IMedia>(ipodEnumerator);
			}
		}

		/// <summary>
		/// Gets all playlists in repository
		/// </summary>
		public IEnumerable<IPlaylist> Playlists {
			get {
				return new Enumerable<IPlaylist>(new iPodPlaylistEnumerator(iPod, iPod.Playlists, this));
			}
		}

		/// <summary>
		/// Gets the playlist with given ID
		/// </summary>
		public IPlaylist GetPlaylist(string playlistID) {
			IPlaylist playlist = null;
			ulong playlistId;
			// A non-numeric playlist id gives null.
			if(ulong.TryParse(playlistID, out playlistId)) {
				global::SharePodLib.Parsers.iTunesDB.Playlist item = iPod.Playlists.GetPlaylistById(playlistId);
				if(item != null) {
					playlist = new iPodPlaylist(iPod, item, this);
				}
			}
			return playlist;
		}

		/// <summary>
		/// Gets the playlists matching the specified signature.
		/// </summary>
		/// <param name="signature">The playlist signature.</param>
		public List<IPlaylist> GetPlaylistsBySignature(string signature) {
			return Playlists.Filter(delegate(IPlaylist playlist) {
			    return playlist.Signature == signature;
			});
		}

		/// <summary>
		/// Creates a playlist with given name
		/// </summary>
		/// <param name="playlistName">Name of playlist to be created</param>
		/// <param name="type"></param>
		public IPlaylist CreatePlaylist(string playlistName, MediaCollectionType type) {
			// A playlist with the same name is removed before adding, so the result is always
			// newly added. SaveChanges writes the database before returning.
			global::SharePodLib.Parsers.iTunesDB.Playlist playlistData = iPod.Playlists.GetPlaylistByName(playlistName);
			if(playlistData != null) {
				iPod.Playlists.Remove(playlistData, false); //removes it from active playlists
			}
			playlistData = iPod.Playlists.Add(playlistName);
			iPod.SaveChanges();
			return new iPodPlaylist(iPod, playlistData, this);
		}

		/// <summary>
		/// Flag indicating whether podcasts are supported in this repository
		/// </summary>
		public bool SupportsPodcasts {
			get { return false; }
		}
	
		/// <summary>
		/// Gets the podcast with a given ID
		/// </summary>
		public IPodcast GetPodcast(string podcastId) {
			throw new NotImplementedException();
		}
		/// <summary>
		/// Gets the podcast with a given signature
		/// </summary>
		public List<IPodcast> GetPodcastsBySignature(string signature) {
			return new List<IPodcast>();
		}
		/// <summary>
		/// Creates a new podcast with given name
		/// </summary>
		public IPodcast CreatePodcast(string podcastName) {
			throw new NotImplementedException();
		}

		/// <summary>
		/// Insert media (with optional name) into repository
		/// </summary>
		public IMedia Insert(IMedia media, string name, ProgressDelegate progress) {
			IMetadata		metaData = media.Metadata;

            if(palmRepository != null) {
                // On a palm device only video and pictures go to the palm repository; audio still
                // goes into the iPod database.
                if(metaData.Type == MediaType.Video || metaData.Type == MediaType.Picture) {
                    //we can do video or photos on a palm
                    return palmRepository.Insert(media, name, progress);
                }
            }
			string location = null;

			// Only a local file URI can serve as a source path. Any other media is copied to a
			// temp file below.
			if(media.CanLocate) {
				Uri uri = media.Location;
				if(uri != null && uri.Scheme == Uri.UriSchemeFile) {
					location = uri.LocalPath;
				}
			}
	
			NewTrack	newTrack = new NewTrack();
			newTrack.Album			= metaData.Album;
			newTrack.AlbumArtist	= metaData.Artist;
			newTrack.Artist			= metaData.Artist;
			newTrack.Genre			= metaData.Genre;
			newTrack.AlbumArtist	= metaData.AlbumArtist;
			newTrack.IsVideo		= metaData.Type == MediaType.Video;
			newTrack.ArtworkFile	= null;

	        try {
				// Stored in milliseconds, e.g. Seconds of 30 gives 30000. A value too large for
				// uint is stored as 0.
				newTrack.Length		= Convert.ToUInt32(metaData.Duration.Seconds * 1000d);
			} catch(OverflowException) {
				newTrack.Length		= 0;
			}

			newTrack.Title	    = metaData.Title;
			// Title order: metadata title, then the name argument, then the file name without
			// extension.
			if(string.IsNullOrEmpty(newTrack.Title)) {
				if(!string.IsNullOrEmpty(name)) {
					newTrack.Title = name;
				} else if(!string.IsNullOrEmpty(location)) {
					newTrack.Title = Path.GetFileNameWithoutExtension(location);
				}
			}
			
			//check and see if the track already exists
			Track track = iPod.Tracks.GetExistingTrack(newTrack);

			//if not, add it
			if(track == null) {
				// A matching existing track is reused without copying any file.
				bool tempFile = false;
				if(location == null) {
					// GetTempFileName creates an empty file, which the media is then copied into.
					location = Path.GetTempFileName();
					Utilities.CopyMedia(media, location, progress);
					tempFile = true;
				}

				newTrack.FilePath	= location;
				track = iPod.Tracks.Add(newTrack);
				iPod.SaveChanges();

				// The temp file is deleted only after the track has been added and saved. A failed
				// delete is logged and does not fail the insert.
				if(tempFile) {
					try {
						File.Delete(location);
					} catch(Exception e) {
						ErrorLog.Default.WriteError(e, "");
					}
				}
			}

			// Called on every path, so progress must not be null here.
			progress(1.0);

			return new iPodMedia(iPod, track, this);
		}

		/// <summary>
		/// Checks to see if insert can be done with given media type
		/// </summary>
		public bool CanInsert(MediaType type) {
            if(palmRepository != null) {
                // With a palm adapter, the palm repository decides for every type.
                return palmRepository.CanInsert(type);
            }

			switch(iPod.DeviceInfo.Family) {
				// These families accept only audio. The families below, and any family not listed,
				// accept everything except pictures.
				case IPodFamily.Color:
				case IPodFamily.Mini1st:
				case IPodFamily.Video:
				case IPodFamily.Nano:
				case IPodFamily.nanoHD:
				case IPodFamily.classic:
					return type == MediaType.Audio;

				case IPodFamily.nano2G: 
				case IPodFamily.nanoVideo:
				case IPodFamily.nano3G:
				default:
					return type != MediaType.Picture;
			}
		}

		/// <summary>
		/// Checks and returns true if media transcode required for copying to this repository
		/// For iPod, we need to transcode video only if it has properties which are unsupported by iPod 
		/// </summary>
		/// <param name="media"></param>
		/// <returns></returns>
		public bool RequiresTranscode(IMedia media) {
            if(palmRepository != null) {
                return palmRepository.RequiresTranscode(media);
            }

            bool requiresTranscode = false;
			// Persistent-library media may not have metadata yet, so it is generated here. This
			// assumes such media are PLMedia.
			if(media.Metadata == null && media.MediaRepository is IPersistentLibraryRepository) {
				((PLMedia) media).GenerateMetadata();
			}
			IMetadata metadata = media.Metadata;
			if(metadata == null) {
				// Media that still has no metadata cannot be judged.
				throw new ArgumentException("media");
			}
			if(metadata.Type == MediaType.Video) {
				IVideoMetadata videoMetadata = metadata.VideoMetadata;
				// Video passes only if every check holds: M4V, MPEG-4 Part 2 or H.264, at most
				// 640x480, frames no faster than NTSC, and at most 2.5 Mbit/s. For example,
				// 720x480 fails on width.
				requiresTranscode |= metadata.FileFormat != FileFormat.M4V;

				requiresTranscode |= videoMetadata.Encoding != VideoEncoding.Mpeg4Part2 && videoMetadata.Encoding != VideoEncoding.H264;
				requiresTranscode |= videoMetadata.Width  > 640 || videoMetadata.Height > 480;
				requiresTranscode |= videoMetadata.FrameRate.TicksPerFrame < FrameRate.NTSC.TicksPerFrame;
				requiresTranscode |= videoMetadata.AverageBitrate > 2500000;
				if(metadata.HasAudio) {
					// Any audio track must be AAC, at most 160 kbit/s and 48 kHz, and mono or
					// stereo.
					IAudioMetadata audioMetadata = metadata.AudioMetadata;
					requiresTranscode |= audioMetadata.Encoding != AudioEncoding.AAC;
					requiresTranscode |= audioMetadata.Bitrate > 160000;
					requiresTranscode |= audioMetadata.SampleRate > 48000;
					requiresTranscode |= (audioMetadata.Channels != Channels.Mono) && (audioMetadata.Channels != Channels.Stereo);
				}
			} else if(metadata.Type == MediaType.Audio) {
				IAudioMetadata audioMetadata = metadata.AudioMetadata;

				//allow both MP3 and M4A
				requiresTranscode |= (audioMetadata.Encoding != AudioEncoding.MP3 && audioMetadata.Encoding != AudioEncoding.M4A && audioMetadata.Encoding != AudioEncoding.AAC);
			} else if(metadata.Type == MediaType.Picture) {
				IImageMetadata imageMetadata = metadata.ImageMetadata;

				requiresTranscode |= imageMetadata.Encoding == ImageEncoding.Unknown;
				// A 640x480 photo is converted; 320x240 or smaller with a known encoding is copied
				// as is. Any other type never needs transcoding.
				requiresTranscode |= imageMetadata.Width > 320 || imageMetadata.Height > 240;   //don't allow large images
			}

			return requiresTranscode;
		}

		/// <summary>
		/// Gets transcode profile for copy operation
		/// </summary>
		public Profile GetTranscodeProfile(IMedia media) {
            if(palmRepository != null) {
                return palmRepository.GetTranscodeProfile(media);
            }

            Profile profile = null;
			// Video targets 320x240 even though files up to 640x480 pass the check. Audio targets
			// M4A. Other types get a null profile.
			if(media.Type == MediaType.Video) {
				profile = new Profile();
				VideoSettings	videoSettings = profile.VideoSettings;
				AudioSettings	audioSettings = profile.AudioSettings;

				profile.FileFormat = FileFormat.M4V;
				
				videoSettings.Encoding = VideoEncoding.Mpeg4Part2;
				videoSettings.FrameWidth = 320;
				videoSettings.FrameHeight = 240;
				videoSettings.FrameRate = FrameRate.NTSC;
				videoSettings.AverageBitrate = 1800000;
				videoSettings.MaxBitrate = 2500000;
				videoSettings.VbvBufferSize = 2000000;
				videoSettings.MinQuantizerScale = 3;
				videoSettings.MaxQuantizerScale = 5;
				videoSettings.RenderPadding = true;

				audioSettings.Encoding = AudioEncoding.AAC;
				audioSettings.SamplingRate =  48000;
				audioSettings.Quality = 85;
				audioSettings.Channels = Channels.Stereo;
			} else if(media.Type == MediaType.Audio) {
				profile = new Profile();
				AudioSettings	audioSettings = profile.AudioSettings;

				profile.FileFormat = FileFormat.M4A;
				
				audioSettings.Encoding = AudioEncoding.M4A;
				audioSettings.SamplingRate =  48000;
				audioSettings.Quality = 5;
				audioSettings.Channels = Channels.Stereo;
			}
			return profile;
		}

		/// <summary>
		/// Deletes an existing a media from repository
		/// </summary>
		public IList<IMedia> Delete(IList<IMedia> mediaList, DeleteMediaProgress progress) {
			return Utilities.BatchDeleteMedia(mediaList, progress);
		}

		/// <summary>
		/// Indicates whether repository supports auto-syncing (such as initiated by the device itself)
		/// </summary>
		public bool CanAutoSync() {
			return true; //iPods always sync automatically
		}

        public bool SyncLockIsRequiredToReadDatabaseFile() {
            return false;
        }

		/// <summary>
		/// locks the iPod, preventing auto-sync
		/// </summary>
		/// <returns>A SyncLock object. call Dispose() to unlock when done</returns>
		public IDisposable AcquireSyncLock() {
			// Null, not a lock object; callers must check before calling Dispose.
			return null;
		}

		/// <summary>
		/// Packages up any diagnoistics into a separate folder
		///
		/// </summary>
		/// <param name="zipFile"></param>
		public void PackageDiagnostics(ZipFile zipFile, string tag, bool includeSensitiveInformation) {

		}

		/// <summary>
		/// Refreshes the repository
		/// This is a blocking call, will not return till refresh is complete    
		/// </summary>
		public bool Refresh() {
			return true;
		}
		#endregion
		#region IDeviceInformation interface
		public bool Identifiable {
			get {
				return true;
			}
		}
		public Adapter Adapter {
			get {
                if(palmRepository != null) {
                    return palmRepository.Adapter;
                }
                return null;
            }
		}
		public bool CanBindAdapters() {
			return false;
		}
		public void BindAdapter(Adapter adapter) {
			throw new NotSupportedException();
		}
		public bool HasAdapterBinding() {
			return false;
		}

		public void ResetAdapterBinding() {
			throw new NotSupportedException();
		}
        public void SetEncodeProfileID(string encodeProfileGuid, MediaType mediaType) {
            // Only a palm adapter stores encode profiles; otherwise this throws.
            if(palmRepository != null) {
                palmRepository.SetEncodeProfileID(encodeProfileGuid, mediaType);
                return;
            }
            throw new NotSupportedException();
        }
        public string GetEncodeProfileID(MediaType mediaType) {
            if(palmRepository != null) {
                return palmRepository.GetEncodeProfileID(mediaType);
            }
            throw new NotSupportedException();
        }
        public bool SupportsFileCreationDates {
            get {
                return true;
            }
        }
		#endregion
		#region Album API
		public IAlbum GetAlbum(string albumId) {
			return null;
		}
		public IList<IAlbum> GetAlbums() {
			return null;
		}
		public void Update(IAlbum album) {
			throw new NotSupportedException();
		}
		#endregion
		#region Album Art Support
		public bool IsArtworkSyncEnabled {
			get { return false; }
		}

		public bool HasEncryptedArtwork {
			get { return false; }
		}

		public void Insert(string name, Stream stream) {
			throw new NotSupportedException();
		}

		#endregion
		#region private
        private bool IsIPhone() {
            // These families select the iPhone icons; all others get the iPod icons.
            return ((iPod.DeviceInfo.Family == IPodFamily.iPhone) ||
                    (iPod.DeviceInfo.Family == IPodFamily.iPhone3G) ||
                    (iPod.DeviceInfo.Family == IPodFamily.iPhone3GS));
        }
		#endregion
		#endregion
		
		#region IRecordStorage interface
		/// <summary>
		/// These members forward to the record storage. Keys and the checksum Get throw
		/// NotImplementedException.
		/// </summary>
		void IRecordStorage.Set(string key, Stream stream, ProgressDelegate progress) {
			recordStorage.Set(key, stream, progress);
		}
		Stream IRecordStorage.Get(string key) {
			return recordStorage.Get(key);
		}
		Stream IRecordStorage.Get(string key, out string checksum) {
			throw new NotImplementedException();
		}
		void IRecordStorage.Delete(string key) {
			recordStorage.Delete(key);
		}
		bool IRecordStorage.Exists(string key) {
			return recordStorage.Exists(key);
		}
		IEnumerable<string> IRecordStorage.Keys {
			get {
				return recordStorage.Keys;
			}
		}
		bool IRecordStorage.IsReadOnly {
			get {
				return recordStorage.IsReadOnly;
			}
		}
		bool IRecordStorage.IsHidden {
			get {
				return recordStorage.IsHidden;
			}
		}
		#endregion
	}
}
