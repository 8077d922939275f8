/*
 * Describes one media item in the library. It holds the item's location, owning application id,
 * type, protection and size, timestamps, play and skip counts, rating and resume position. It also
 * carries the auto-delete and thumbnail-failure flags and links to the item's thumbnail, import
 * record, metadata and album.
 */
using System;
using Solbenex.Components.Common;

namespace Solbenex.PersistentMediaLibrary {
  public interface IMediaData : IBaseData, IDeletableData {
    string Uri { get; set; }
    string ApplicationId { get; set; }
    MediaType Type { get; set; }
    bool Protected { get; set; }
    long Size { get; set; }
    DateTime ModificationDate { get; set; }
    DateTime MetadataModificationDate { get; set; }
    DateTime AddedDate { get; set; }
    /// <summary>
    /// This redeclares Deleted from IDeletableData with the same signature, so one public property
    /// in an implementing class satisfies both interfaces.
    /// </summary>
    bool Deleted { get; set; }
    int PlayCount { get; set; }
    int SkipCount { get; set; }
    int Rating { get; set; }
    int LastPlayPosition { get; set; }
    DateTime LastPlayDate { get; set; }
    bool AllowAutoDelete { get; set; }
    bool ThumbnailFailed { get; set; }
    MediaThumbnail Thumbnail { get; set; }
    ImportData ImportData { get; set; }
    PLMetadata Metadata { get; set; }
    IAlbumData AlbumData { get; set; }
  }
}
