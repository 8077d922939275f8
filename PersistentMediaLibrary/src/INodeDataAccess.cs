/*
 * Data-access contract for NodeData and its subclasses, shaped like the media contract. It offers
 * existence checks by name, and save, update and delete in single and batch forms with an optional
 * caller session or IPLTransaction. It also offers distinct-column queries, paging, and lookups by
 * id, by name, and over all, not-deleted or deleted records.
 */
using System.Collections;
using System.Collections.Generic;
using Solbenex.Components.Common;
using NHibernate;

namespace Solbenex.PersistentMediaLibrary {
  public interface INodeDataAccess {
    bool Any();
    /// <summary>
    /// Existence checks go by name. The ISession overload runs on a session the caller already
    /// holds.
    /// </summary>
    T CheckForExisting<T>(string name) where T : NodeData;
    T CheckForExisting<T>(string name, ISession session) where T : NodeData;
    /// <summary>
    /// Unlike in the media contract, the single-item save, update and delete methods return the T
    /// instance.
    /// </summary>
    T SaveOrUpdate<T>(T nodeData) where T : NodeData;
    T SaveOrUpdate<T>(T nodeData, IPLTransaction transaction) where T : NodeData;
    void Update<T>(ICollection<T> nodeData) where T : NodeData;
    void Update<T>(ICollection<T> nodeData, IPLTransaction transaction) where T : NodeData;
    T Update<T>(T nodeData, IPLTransaction transaction) where T : NodeData;
    void Save<T>(ICollection<T> nodeData) where T : NodeData;
    void Save<T>(ICollection<T> nodeData, IPLTransaction transaction) where T : NodeData;
    T Save<T>(T nodeData) where T : NodeData;
    T Save<T>(T nodeData, IPLTransaction transaction) where T : NodeData;
    T Delete<T>(T node, DeleteOption deleteOption) where T : NodeData;
    /// <summary>
    /// Batch delete takes a DeleteOption and a PLProgress.
    /// </summary>
    void Delete<T>(ICollection<T> nodesToDelete, DeleteOption deleteOption, PLProgress plProgress) where T : NodeData;
    IList GetDistinct(string columnName);
    /// <summary>
    /// This overload takes several column names at once and returns an IList&lt;IList&gt;.
    /// </summary>
    IList<IList> GetDistinct(ICollection<string> columnNames);
    IList<T> GetPagedData<T>(int page, int pageSize, out long totalCount) where T : NodeData;
    T GetById<T>(int nodeId) where T : NodeData;
    T GetByName<T>(string name) where T : NodeData;
    T GetByName<T>(string name, ISession session) where T : NodeData;
    IList<T> GetAll<T>() where T : NodeData;
    IList<T> GetAllNotDeleted<T>() where T : NodeData;
    /// <summary>
    /// Deleted nodes come back as an ICollection rather than an IList.
    /// </summary>
    ICollection<T> GetDeleted<T>() where T : NodeData;
  }
}
