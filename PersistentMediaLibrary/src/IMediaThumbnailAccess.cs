/*
 * Adds, replaces, deletes and reads media thumbnails. MediaThumbnailAccess implements it, writing
 * each thumbnail and its MediaData link inside a transaction.
 */
using System.Collections.Generic;

namespace Solbenex.PersistentMediaLibrary {
  public interface IMediaThumbnailAccess {
    MediaData Add(MediaData mediaData, MediaThumbnail mediaThumbnail);
    void Add(IList<MediaData> mediaDataList, byte[] thumbnailBytes);
    void Delete(MediaData mediaData);
    void Delete(IList<MediaData> mediaDataList);
    byte[] GetById(int mediaId);
  }
}
