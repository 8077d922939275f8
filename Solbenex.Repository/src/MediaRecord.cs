/*
 * Holds one media item's stored data as a plain property bag. It covers identity and location,
 * dates, type and kind, descriptive tags, play statistics, and image, video and audio technical
 * details. It also links to artist, album, genre, thumbnail and the collections the item belongs
 * to. Each member is a virtual auto-property with no logic, so nothing is validated, derived or
 * kept in sync. Anything not assigned keeps its default: null for strings, lists and linked
 * records, zero for numbers and enums, and DateTime.MinValue for dates.
 */
using System;

namespace Solbenex.Repository {
    using System.Collections.Generic;
    
    public class MediaRecord {
        public virtual int Id {
            get;
            set;
        }
        public virtual string MediaId {
            get;
            set;
        }
        public virtual string Location {
            get;
            set;
        }
        public virtual string Signature {
            get;
            set;
        }
        public virtual Solbenex.Components.Common.MediaType Type {
            get;
            set;
        }
        public virtual Solbenex.Components.Common.MediaKind Kind {
            get;
            set;
        }
        public virtual long Size {
            get;
            set;
        }
        public virtual DateTime CreationDate {
            get;
            set;
        }
        public virtual DateTime ModificationDate {
            get;
            set;
        }
        public virtual DateTime ImportDate {
            get;
            set;
        }
        public virtual bool IsProtected {
            get;
            set;
        }
        public virtual Solbenex.Components.Common.FileFormat ContainerFormat {
            get;
            set;
        }
        public virtual string Title {
            get;
            set;
        }
        public virtual string SortTitle {
            get;
            set;
        }
        /// <summary>
        /// This linked record is independent of the Artist string below, so setting one leaves the
        /// other unchanged and the two can disagree. AlbumRecord with Album and GenreRecord with
        /// Genre behave the same way.
        /// </summary>
        public virtual ArtistRecord ArtistRecord {
            get;
            set;
        }
        public virtual AlbumRecord AlbumRecord {
            get;
            set;
        }
        public virtual GenreRecord GenreRecord {
            get;
            set;
        }
        public virtual string Artist {
            get;
            set;
        }
        public virtual string Album {
            get;
            set;
        }
        public virtual string Genre {
            get;
            set;
        }
        /// <summary>
        /// Starts at 0, and nothing in this class increments it or limits Rating to any range.
        /// </summary>
        public virtual int PlayCount {
            get;
            set;
        }
        public virtual int Rating {
            get;
            set;
        }
        public virtual int LastPlayPosition {
            get;
            set;
        }
        /// <summary>
        /// DateTime cannot be null, so an unassigned play date reads as DateTime.MinValue rather
        /// than null.
        /// </summary>
        public virtual DateTime LastPlayDate {
            get;
            set;
        }
        public virtual ThumbnailRecord Thumbnail {
            get;
            set;
        }
        /// <summary>
        /// A free-form string whose content this class neither parses nor checks.
        /// </summary>
        public virtual string Properties {
            get;
            set;
        }
        public virtual Solbenex.Components.Common.ImageEncoding ImageEncoding {
            get;
            set;
        }
        public virtual Solbenex.Components.Common.VideoEncoding VideoEncoding {
            get;
            set;
        }
        /// <summary>
        /// VideoDuration (int), AudioDuration (long) and Duration (long) are separate values with
        /// no conversion between them, so one can be set while the others stay 0.
        /// </summary>
        public virtual int VideoDuration {
            get;
            set;
        }
        public virtual int VideoAverageBitrate {
            get;
            set;
        }
        public virtual long TicksPerFrame {
            get;
            set;
        }
        public virtual int Profile {
            get;
            set;
        }
        public virtual int Level {
            get;
            set;
        }
        public virtual bool HasAudio {
            get;
            set;
        }
        public virtual int Width {
            get;
            set;
        }
        public virtual int Height {
            get;
            set;
        }
        /// <summary>
        /// This is not derived from Width and Height: a record of 1920 by 1080 still reports 0 here
        /// and in DisplayAspectRatio until values are assigned.
        /// </summary>
        public virtual float PixelAspectRatio {
            get;
            set;
        }
        public virtual float DisplayAspectRatio {
            get;
            set;
        }
        public virtual Solbenex.Components.Common.AudioEncoding AudioEncoding {
            get;
            set;
        }
        public virtual long AudioDuration {
            get;
            set;
        }
        public virtual int Bitrate {
            get;
            set;
        }
        public virtual int SampleRate {
            get;
            set;
        }
        public virtual int SampleSize {
            get;
            set;
        }
        public virtual Solbenex.Components.Common.Channels Channels {
            get;
            set;
        }
        public virtual int TrackNumber {
            get;
            set;
        }
        public virtual int AlbumTrackCount {
            get;
            set;
        }
        public virtual long Duration {
            get;
            set;
        }
        public virtual int AverageBitrate {
            get;
            set;
        }
        public virtual string Synopsis {
            get;
            set;
        }
        public virtual DateTime PublicationDate {
            get;
            set;
        }
        public virtual string ThumbnailUrl {
            get;
            set;
        }
        public virtual string Author {
            get;
            set;
        }
        public virtual string ContentType {
            get;
            set;
        }
        public virtual string SourceUri {
            get;
            set;
        }
        /// <summary>
        /// This is the reverse side of MediaCollectionRecord.Items. Updating one list leaves the
        /// other as it was, and this one is null until assigned.
        /// </summary>
        public virtual IList<MediaCollectionRecord> MediaCollections {
            get;
            set;
        }
    }
}
