/*
 * Data-access contract for UPnPContainerUpdateData, following the same pattern as the node
 * contract. It offers existence checks and save, update and delete in single and batch forms, each
 * with an optional caller session or IPLTransaction. It also offers lookups for all, not-deleted
 * and deleted records.
 */
using System.Collections.Generic;
using Solbenex.Components.Common;
using NHibernate;

namespace Solbenex.PersistentMediaLibrary {
  public interface IUPnPContainerUpdateDataAccess {
    bool Any();
    /// <summary>
    /// Existence checks go by the string container id; the ISession overload uses a session the
    /// caller already holds.
    /// </summary>
    T CheckForExisting<T>(string id) where T : UPnPContainerUpdateData;
    T CheckForExisting<T>(string id, ISession session) where T : UPnPContainerUpdateData;
    T SaveOrUpdate<T>(T updateData) where T : UPnPContainerUpdateData;
    T SaveOrUpdate<T>(T updateData, IPLTransaction transaction) where T : UPnPContainerUpdateData;
    void Update<T>(ICollection<T> updateDataList) where T : UPnPContainerUpdateData;
    void Update<T>(ICollection<T> updateDataList, IPLTransaction transaction) where T : UPnPContainerUpdateData;
    T Update<T>(T updateData, IPLTransaction transaction) where T : UPnPContainerUpdateData;
    void Save<T>(ICollection<T> updateDataList) where T : UPnPContainerUpdateData;
    void Save<T>(ICollection<T> updateDataList, IPLTransaction transaction) where T : UPnPContainerUpdateData;
    T Save<T>(T updateData) where T : UPnPContainerUpdateData;
    T Save<T>(T updateData, IPLTransaction transaction) where T : UPnPContainerUpdateData;
    T Delete<T>(T updateData, DeleteOption deleteOption) where T : UPnPContainerUpdateData;
    /// <summary>
    /// Batch delete takes a DeleteOption and a PLProgress.
    /// </summary>
    void Delete<T>(ICollection<T> updateDataListToDelete, DeleteOption deleteOption, PLProgress plProgress) where T : UPnPContainerUpdateData;
    /// <summary>
    /// The key here is a string rather than the integer Id used elsewhere, because these records do
    /// not extend IBaseData.
    /// </summary>
    T GetById<T>(string Id) where T : UPnPContainerUpdateData;
    IList<T> GetAll<T>() where T : UPnPContainerUpdateData;
    IList<T> GetAllNotDeleted<T>() where T : UPnPContainerUpdateData;
    ICollection<T> GetDeleted<T>() where T : UPnPContainerUpdateData;
  }
}
