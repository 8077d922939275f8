/*
 * Describes an import of a media item: its source Uri, import type and kind, download percent,
 * target folder and file name, media type, and the linked MediaData.
 */
using Solbenex.Components.Common;

namespace Solbenex.PersistentMediaLibrary {
  public interface IImportData : IBaseData {
    string Uri { get; set; }
    ImportType ImportType { get; set; }
    ImportKind ImportKind { get; set; }
    int DownloadPercent { get; set; }
    string DownloadFolder { get; set; }
    string Filename { get; set; }
    MediaType Type { get; set; }
    MediaData MediaData { get; set; }
  }
}
