/*
 * Describes an album record: its name, artist, track count, artwork location, whether the artwork
 * is encrypted, and timestamps. Clone returns an IAlbumData copy.
 */
using System;

namespace Solbenex.PersistentMediaLibrary {
  public interface IAlbumData : IBaseData {
    string AlbumId { get; }
    string Name { get; set; }
    string Artist { get; set; }
    int TrackCount { get; set; }
    bool IsArtworkEncrypted { get; set; }
    string ArtworkUrl { get; set; }
    DateTime CreatedDate { get; set; }
    DateTime ModificationDate { get; set; }

    IAlbumData Clone();
  }
}
