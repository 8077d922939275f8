/*
 * Thumbnail image bytes kept as a record that is linked to one MediaData.
 */
namespace Solbenex.PersistentMediaLibrary {
  public interface IMediaThumbnail : IBaseData {
    MediaData MediaData { get; set; }
    byte[] Thumbnail { get; set; }
  }
}
