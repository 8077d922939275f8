/*
 * Turns a playlist track into a pending library download. It builds MP3 metadata from the track
 * and registers a shallow media entry under TrackId in the media library. It then computes a
 * target file path under the user's default folder for the media type and asks the activity
 * controller to start the download from the track's location.
 */
using System;
using System.IO;
using LanviRo.Desktop.Controllers;
using LanviRo.Desktop.Interfaces;
using LanviRo.Infrastructure;
using LanviRo.Model.Implementation;
using LanviRo.Model.Interfaces;
using LanviRo.Services;
using Solbenex.Components.Common;
using Solbenex.Repository;

namespace LanviRo.Desktop.Command
{
	/// <summary>
	/// Prepares a store download
	/// </summary>
	class PrepareStoreDownloadCommand : CancelableCommandBase
	{
		private readonly IPersistentMediaLibraryModel libraryModel;
		private readonly ActivityController activityController;
		private readonly LanviRo.Infrastructure.Themes.XspfTrack track;
		private readonly MediaType mediaType;
		public string TrackId { get; private set; }
		
		public PrepareStoreDownloadCommand(ActivityController activityController, LanviRo.Infrastructure.Themes.XspfTrack track, MediaType mediaType, string trackId)
		{
			this.libraryModel = DtModel.Instance.MediaLibrary;
			this.activityController = activityController;
			this.track = track;
			this.mediaType = mediaType;
			TrackId = trackId;
		}

		protected override void ExecuteCommand()
		{
			var metadata = CreateTrackMetadata(track, mediaType);
			var media = libraryModel.CreateShallowMedia(TrackId, mediaType, metadata);
			var targetPath = CreateTrackDownloadPath(track, mediaType);
			activityController.CreateDownload(media, track.Location, targetPath,
			                                  Solbenex.PersistentMediaLibrary.ImportKind.AmazonMP3, false);
		}
		
		private static IMetadata CreateTrackMetadata(LanviRo.Infrastructure.Themes.XspfTrack track, MediaType mediaType)
		{
			// The track duration is divided by 1000 and rounded: 215400 gives 215.4 and then 215.
			// Math.Round uses banker's rounding by default, so 2500 gives 2.
			IMetadata metadata = new Metadata
			                     {
			                     	Artist = track.Creator,
			                     	Title = track.Title,
			                     	Album = track.Album,
			                     	Genre = track.Genre,
			                     	Type = mediaType,
			                     	Duration = new Time(Math.Round(track.Duration / 1000.0)),
			                     	FileFormat = FileFormat.Mp3,
			                     	HasAudio = true
			                     };
			metadata.AudioMetadata.Encoding = AudioEncoding.Mp3;
			metadata.AudioMetadata.Duration = metadata.Duration;
			metadata.AudioMetadata.TrackNumber = (int) track.TrackNumber;
			metadata.AudioMetadata.Duration = metadata.Duration;
			return metadata;
		}

		private static string CreateTrackDownloadPath(LanviRo.Infrastructure.Themes.XspfTrack track, MediaType mediaType)
		{
			string path = DtModel.Instance.UserPreferences.GetDefaultPathFor(mediaType);
			
			string artist = CommonFunctions.Sanitize(track.Creator);
			// Artist and album folder names are sanitized and then cut to 60 characters each.
			if (artist.Length > 60)
			{
				artist = artist.Substring(0, 60);
			}
			
			string album = CommonFunctions.Sanitize(track.Album);
			if (album.Length > 60)
			{
				album = album.Substring(0, 60);
			}
			
			string artistPath = Path.Combine(path, artist);
			string albumPath = Path.Combine(artistPath, album);
			
			// Create path to file
			string ext = Path.GetExtension(track.Location.LocalPath);
			string filename = CommonFunctions.Sanitize(track.Title);
			// If the artist/album folder path is longer than 240 characters, both subfolders are
			// dropped and the file goes directly into the default folder.
			if (albumPath.Length > 240)
				albumPath = path;
			// The room left for the file name is MaxPath minus the folder path and one separator.
			// When name plus extension do not fit, the name is cut to that room minus the
			// extension length and one more character, and the extension is appended afterwards.
			// For example, with 20 characters of room, a 30-character title and ".mp3", the title
			// keeps 20 - 5 = 15 characters.
			int alottedFilenameLength = CommonFunctions.MaxPath - (albumPath.Length + 1);
			if (alottedFilenameLength < (filename.Length + ext.Length))
			{
				int maxFilenameLenWithoutExtension = alottedFilenameLength - (ext.Length + 1);
				filename = filename.Substring(0, maxFilenameLenWithoutExtension);
			}
			filename += ext;
			return Path.Combine(albumPath, filename);
		}
	}
}
