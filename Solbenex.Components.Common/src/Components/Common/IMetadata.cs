/*
 * Describes a media item's metadata as settable properties: whole-item fields such as format,
 * duration, bitrate and tags sit on IMetadata, and stream details sit on three parts reached
 * through it. The parts are get-only on IMetadata, so an implementation supplies the part objects
 * and callers change their properties rather than replace them.
 */
using System;

namespace Solbenex.Components.Common
{
	/// <summary>
	/// Metadata of a media file; implemented by <see cref="Metadata"/>.
	/// </summary>
	public interface IMetadata
	{
		MediaType Type { get; set; }
		FileFormat FileFormat { get; set; }
		bool HasAudio { get; set; }
		/// <summary>
		/// Duration and bitrate also appear on the video and audio parts, and nothing in the
		/// interface ties the whole-item values to them.
		/// </summary>
		Time Duration { get; set; }
		long AverageBitrate { get; set; }
		String Title { get; set; }
		String Artist { get; set; }
		String Album { get; set; }
		String Genre { get; set; }
		String AlbumArtist { get; set; }
		IImageMetadata ImageMetadata { get; }
		IVideoMetadata VideoMetadata { get; }
		IAudioMetadata AudioMetadata { get; }
	}

	/// <summary>
	/// Image part of <see cref="IMetadata"/>.
	/// </summary>
	public interface IImageMetadata
	{
		ImageEncoding Encoding { get; set; }
		int Width { get; set; }
		int Height { get; set; }
		float PixelAspectRatio { get; set; }
		float DisplayAspectRatio { get; set; }
	}

	/// <summary>
	/// Video part of <see cref="IMetadata"/>.
	/// </summary>
	public interface IVideoMetadata
	{
		Time Duration { get; set; }
		long AverageBitrate { get; set; }
		int Width { get; set; }
		int Height { get; set; }
		FrameRate FrameRate { get; set; }
		float PixelAspectRatio { get; set; }
		VideoEncoding Encoding { get; set; }
		int Profile { get; set; }
		int Level { get; set; }
		/// <summary>
		/// Get-only here, while IImageMetadata lets its display aspect ratio be set.
		/// </summary>
		float DisplayAspectRatio { get; }
	}

	/// <summary>
	/// Audio part of <see cref="IMetadata"/>.
	/// </summary>
	public interface IAudioMetadata
	{
		Time Duration { get; set; }
		long Bitrate { get; set; }
		int SampleSize { get; set; }
		int SampleRate { get; set; }
		Channels Channels { get; set; }
		AudioEncoding Encoding { get; set; }
		int TrackNumber { get; set; }
		int AlbumTrackCount { get; set; }
		String Composer { get; set; }
		int DiscNumber { get; set; }
		int DiscCount { get; set; }
		int Year { get; set; }
		int BPM { get; set; }
		bool Compilation { get; set; }
		bool Gapless { get; set; }
	}
}
