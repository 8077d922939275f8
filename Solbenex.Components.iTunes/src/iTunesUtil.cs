/*
 * Turns iTunes track records into the component's common media model. Kind strings are matched by
 * substring to decide audio or video. The track's Location becomes a Uri, which the metadata
 * builder also uses to spot 3GP files by extension. The builder fills format, encoding, timing and
 * tag fields and returns the object even when a step throws.
 */
using System;
using System.IO;
using Solbenex.Components.Common;

namespace Solbenex.Components.iTunes {
	public static class ITunesUtil
	{		
		public static MediaType iTunesTrackKindToMediaType(string kind)
		{
			MediaType ret = MediaType.Unknown;
			// "MPEG-4" must be tested before the plain "MPEG" test below, which would also match
			// it and report video as audio; matching here is case-sensitive.
			if (kind.Contains("MPEG-4") || kind.Contains("QuickTime")) { // I think #1 documentation is wrong because I get actual track type: 'QuickTime video file'
				ret = MediaType.Video;
			} else if (kind.Contains("AAC") || kind.Contains("MPEG") || kind.Contains("Apple Lossless") || kind.Contains("WAV") || kind.Contains("AIFF")) {
				ret = MediaType.Audio;
			}
			return ret;
		}
		
		public static Uri GetTrackLocation(ITrack track)
		{
			Uri ret = null;
			string path = track.Location;
			// A null or empty Location gives null instead of throwing.
			if (!String.IsNullOrEmpty(path)) {
				ret = new Uri(track.Location);
			}
			return ret;
		}
		
		public static Solbenex.Components.Common.IMetadata iTunesTrackToMetadata(ITrack track)
		{
			Solbenex.Components.Common.IMetadata ret =  new Solbenex.Components.Common.Metadata();
			try {
				IVideoMetadata vMetadata = ret.VideoMetadata;
				IAudioMetadata aMetadata = ret.AudioMetadata;
				// Audio is the default; only the mpeg-4 branch or a QuickTime file ending in .3gp
				// switches to video.
				ret.Type = MediaType.Audio; // for podcast audiobooks we get 'MPEG-4 video' even though our target is audio only
				ret.HasAudio = true;
				string kind = track.Kind.ToLower();
				if (kind.Contains("mpeg-4")) {
					ret.Type = MediaType.Video;
					ret.FileFormat = FileFormat.MP4;
					vMetadata.Encoding = VideoEncoding.MPEG4;
				} else if (kind.Contains("mpeg")) {
					ret.FileFormat = FileFormat.MP3;
					aMetadata.Encoding = AudioEncoding.MP3; // or MP2
				} else if (kind.Contains("aac")) {
					ret.FileFormat = FileFormat.MP4;
					aMetadata.Encoding = AudioEncoding.AAC;
				} else if (kind.Contains("apple lossless")) {
					ret.FileFormat = FileFormat.MP4;
					aMetadata.Encoding = AudioEncoding.Apple;
				} else if (kind.Contains("quicktime")) {
					try {
						Uri url = GetTrackLocation(track);
						if (url != null && Path.GetExtension(url.LocalPath).ToLower() == ".3gp") {
							ret.Type = MediaType.Video;
							ret.FileFormat = FileFormat._3GPP;
							vMetadata.Encoding = VideoEncoding._3GPP;
						}
					} catch (Exception) {}
				}
				// Duration arrives in milliseconds, so 180000 becomes 180 seconds.
				ret.Duration = (Time) (track.Duration / 1000.0);
				// Bytes per second times 8 gives bits per second: 3,600,000 bytes over 180 seconds
				// is 160,000.
				ret.AverageBitrate = (long) ((track.Size / ret.Duration.Seconds) * 8.0);
				ret.Title = track.Name;
				ret.Artist = track.Artist;
				ret.Album = track.Album;
				ret.Genre = track.Genre;
				ret.AlbumArtist = track.AlbumArtist;
				if (ret.Type == MediaType.Video) {
					vMetadata.Duration = ret.Duration;
					vMetadata.Width = (int) track.FrameWidth;
					vMetadata.Height = (int) track.FrameHeight;
				}
				if (ret.HasAudio) {
					aMetadata.Duration = ret.Duration;
					// A track bitrate of 128 becomes 128000.
					aMetadata.Bitrate = track.Bitrate * 1000L;
					aMetadata.SampleRate = (int) track.SampleRate;
					aMetadata.Channels = Channels.Stereo;
					aMetadata.TrackNumber = track.TrackNumber;
					aMetadata.AlbumTrackCount = track.AlbumTrackCount;
					aMetadata.Composer = track.Composer;
					aMetadata.DiscNumber = track.DiscNumber;
					aMetadata.DiscCount = track.DiscCount;
					aMetadata.Year = track.Year;
					aMetadata.BPM = track.BPM;
					aMetadata.Compilation = track.Compilation;
					aMetadata.Gapless = track.Gapless;
				}
			} catch {}
			// Fields set before any exception are kept.
			return ret;
		}
	}
}
