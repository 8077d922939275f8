/*
 * Holds one media file's technical and tag metadata as plain auto-properties with no logic.
 * GetAllWhere fills one from 36 joined columns and assigns it to MediaData.Metadata, leaving it
 * unset when all of those columns are null.
 */
using Solbenex.Components.Common;

namespace Solbenex.PersistentMediaLibrary
{
	/// <summary>
	/// Every property is virtual, so subclasses or runtime proxies can override them.
	/// </summary>
	public class PLMetadata
	{
		public virtual bool HasMetadata { get; set; }
		public virtual FileFormat FileFormat { get; set; }
		public virtual bool HasAudio { get; set; }
		/// <summary>
		/// GetAllWhere rebuilds Duration, VideoDuration and AudioDuration from binary-serialized
		/// blobs, and they stay at the default when the column is null.
		/// </summary>
		public virtual Time Duration { get; set; }
		public virtual long AverageBitrate { get; set; }
		public virtual string Title { get; set; }
		public virtual string Artist { get; set; }
		public virtual string Album { get; set; }
		public virtual string Genre { get; set; }
		public virtual string AlbumArtist { get; set; }
		public virtual int Width { get; set; }
		public virtual int Height { get; set; }
		/// <summary>
		/// GetAllWhere sets both aspect ratios by converting Decimal column values to float.
		/// </summary>
		public virtual float PixelAspectRatio { get; set; }
		public virtual ImageEncoding ImageEncoding { get; set; }
		public virtual float DisplayAspectRatio { get; set; }
		public virtual VideoEncoding VideoEncoding { get; set; }
		public virtual Time VideoDuration { get; set; }
		public virtual long VideoAverageBitrate { get; set; }
		public virtual FrameRate FrameRate { get; set; }
		public virtual int Profile { get; set; }
		public virtual int Level { get; set; }
		public virtual AudioEncoding AudioEncoding { get; set; }
		public virtual Time AudioDuration { get; set; }
		public virtual long Bitrate { get; set; }
		public virtual int SampleRate { get; set; }
		public virtual int SampleSize { get; set; }
		public virtual Channels Channels { get; set; }
		public virtual int TrackNumber { get; set; }
		public virtual int AlbumTrackCount { get; set; }
		public virtual string Composer { get; set; }
		public virtual int DiscNumber { get; set; }
		public virtual int DiscCount { get; set; }
		public virtual int Year { get; set; }
		public virtual int BPM { get; set; }
		public virtual bool Compilation { get; set; }
		public virtual bool Gapless { get; set; }
	}
}
