/*
 * A playlist record holding a name, a read-only CreatedDate, the import id, flag and date, the
 * modified date, a CollectionType integer and its MediaData list.
 */
using System;
using System.Collections.Generic;

namespace Solbenex.PersistentMediaLibrary {
  public interface IPlaylistData : IBaseData{
    string Name { get; set; }
    DateTime CreatedDate { get; }
    string ImportId { get; set; }
    bool Imported { get; set; }
    DateTime ImportedDate { get; set; }
    DateTime ModifiedDate { get; set; }
    int CollectionType { get; set; }
    IList<MediaData> MediaDataList { get; set; }
  }
}
