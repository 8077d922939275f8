/*
 * Data-access contract for MediaData and its subclasses; every generic method is constrained to T
 * : MediaData. Many operations come in pairs: one form takes no session argument, and the other
 * takes an ISession or IPLTransaction from the caller, so several calls can share one unit of
 * work.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Solbenex.Components.Common;
using NHibernate;

namespace Solbenex.PersistentMediaLibrary {
  public interface IMediaDataAccess {
    bool AnyMedia();
    /// <summary>
    /// Looks up an item by Uri. The ISession overload runs the lookup inside a session the caller
    /// already holds.
    /// </summary>
    T CheckForExisting<T>(Uri uri) where T : MediaData;
    T CheckForExisting<T>(Uri uri, ISession session) where T : MediaData;
    /// <summary>
    /// Matches on the artist, album and title strings instead of on location.
    /// </summary>
    T CheckForExisting<T>(string artist, string album, string title) where T : MediaData;
    void SaveOrUpdate<T>(T mediaData) where T : MediaData;
    void SaveOrUpdate<T>(T mediaData, IPLTransaction transaction) where T : MediaData;
    void Update<T>(ICollection<T> mediaData) where T : MediaData;
    void Update<T>(ICollection<T> mediaData, IPLTransaction transaction) where T : MediaData;
    void Update<T>(T mediaData, IPLTransaction transaction) where T : MediaData;
    void Save<T>(ICollection<T> mediaData) where T : MediaData;
    void Save<T>(ICollection<T> mediaData, IPLTransaction transaction) where T : MediaData;
    void Save<T>(T mediaData, IPLTransaction transaction) where T : MediaData;
    /// <summary>
    /// Deletion takes a DeleteOption. The collection form also takes a PLProgress.
    /// </summary>
    void Delete<T>(T media, DeleteOption deleteOption) where T : MediaData;
    void Delete<T>(ICollection<T> mediaToDelete, DeleteOption deleteOption, PLProgress plProgress) where T : MediaData;
    /// <summary>
    /// Returns distinct values of the named column as an untyped IList. The ByType forms restrict
    /// the query to one MediaType, and the collection form takes several column names and returns
    /// an IList&lt;IList&gt;.
    /// </summary>
    IList GetDistinct(string columnName);
    IList GetDistinctByType(string columnName, MediaType mediaType);
    IList<IList> GetDistinctByType(ICollection<string> columnNames, MediaType mediaType);
    /// <summary>
    /// Pages through items: page and pageSize choose the slice, and totalCount comes back through
    /// an out parameter.
    /// </summary>
    IList<T> GetPagedData<T>(int page, int pageSize, out long totalCount) where T : MediaData;
    T GetById<T>(int mediaId) where T : MediaData;
    IList<T> GetByType<T>(MediaType mediaType) where T : MediaData;
    T GetByUri<T>(Uri uri) where T : MediaData;
    T GetByUri<T>(Uri uri, ISession session) where T : MediaData;
    IList<T> GetAll<T>() where T : MediaData;
    IList<T> GetAllNotDeleted<T>() where T : MediaData;
    IList<T> GetAllNotDeletedWithNoThumbnailsOrMetadata<T>() where T : MediaData;
    IList<T> GetDeletedMedia<T>() where T : MediaData;
    IList<T> GetDeletedMedia<T>(ISession session, string fileName, long size, bool isProtected) where T : MediaData;
    /// <summary>
    /// Takes a where string in addition to the type filter.
    /// </summary>
    ICollection<T> GetBulkMediaByType<T>(MediaType mediaType, string where) where T : MediaData;
    IList<MediaData> GetByAlbum(AlbumData album, ISession session);
    /// <summary>
    /// Reports three library-wide flags through out parameters instead of a return value.
    /// </summary>
    void GetBasicAnalytics(out bool hasDrmMedia, out bool hasMusic, out bool hasVideo);
    IList<T> GetAllNotDeletedWithoutMetadata<T>() where T : MediaData;
    /// <summary>
    /// Takes a dictionary of MediaData keyed by integer id to compare against.
    /// </summary>
    IList<T> GetAllMediaNotInList<T>(IDictionary<int, MediaData> mediaList) where T : MediaData;
  }
}
