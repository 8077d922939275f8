using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Solbenex.Components.Common;
using NHibernate;
using NHibernate.Criterion;

namespace Solbenex.PersistentMediaLibrary {
  /// <summary>
  /// Class for data access to NodeData derived classes
  /// </summary>
  public class NodeDataAccess : INodeDataAccess {
    /// <summary>
    /// Column names are concatenated straight into SQL in GetDistinct, so only plain identifiers
    /// (letter or underscore first, then letters, digits, underscores) are accepted; anything else
    /// is rejected before a query is built.
    /// </summary>
    private static readonly Regex columnNamePattern = new Regex("^[A-Za-z_][A-Za-z0-9_]*$");

    private readonly IPLSessionFactory sessionFactory;

    /// <summary>
    /// Initialize a new instance of the <see cref="NodeDataAccess" /> class.
    /// </summary>
    /// <param name="sessionFactory">IPLSessionFactory instance.</param>  
    public NodeDataAccess(IPLSessionFactory sessionFactory) {
      this.sessionFactory = sessionFactory;
    }

    /// <summary>
    /// Determines whether there is at least one NodeData derived item that is not deleted.
    /// </summary>    
    /// <returns>
    /// true if there is at least one NodeData derived item that is not deleted, false otherwise.
    /// </returns>
    public bool Any() {
      return PLHelper.AnyNotDeletedItems<NodeData>(sessionFactory);
    }

    /// <summary>
    /// Checks for the existence of type and match on field name.
    /// </summary>
    /// <typeparam name="T">A persistable item type derived from NodeData.</typeparam>
    /// <param name="name">Name that determines matching condition.</param>
    /// <returns>The item matching type and name; null otherwise.</returns>
    /// <exception cref="NonUniqueResultException">Throws if more than one item has the same name.</exception> 
    public T CheckForExisting<T>(string name) where T : NodeData {
      using (ISession session = sessionFactory.OpenSession()) {
        return CheckForExisting<T>(name, session);
      }
    }

    /// <summary>
    /// Checks for the existence of type and match on field name.
    /// </summary>
    /// <typeparam name="T">A persistable item type derived from NodeData.</typeparam>
    /// <param name="name">Name that determines matching condition.</param>
    /// <param name="session">ISession instance.</param>
    /// <returns>The item matching type and name; null otherwise.</returns>
    /// <exception cref="ArgumentNullException"><paramref name="name"/> is a null reference.</exception>
    /// <exception cref="NonUniqueResultException">Throws if more than one item has the same name.</exception> 
    public T CheckForExisting<T>(string name, ISession session) where T : NodeData {
      // An empty name is rejected the same way as null, both with ArgumentNullException.
      if (String.IsNullOrEmpty(name)) {
        throw new ArgumentNullException("name");
      }

      ICriteria crit1 = session.CreateCriteria(typeof (T)).
                          Add(Restrictions.Eq("Name", name));

      // UniqueResult returns null when nothing matches and throws when two or more rows share the
      // name, so names are expected to be unique per type.
      return crit1.UniqueResult<T>();
    }

    #region Update

    /// <summary>
    /// Saves or updates a single item in T type table.
    /// </summary>
    /// <typeparam name="T">A persistable item type derived from NodeData.</typeparam>
    /// <param name="nodeData">Item of type T, derived from <see cref="NodeData"/>.</param>    
    /// <returns>nodeData.</returns>
    /// <exception cref="ArgumentNullException"><paramref name="nodeData" /> is a null reference.</exception>
    /// <exception cref="ArgumentException">nodeData.Name is empty or null.</exception>
    public T SaveOrUpdate<T>(T nodeData) where T : NodeData {      
      // Constructing the transaction blocks on the shared write lock until any other writer
      // commits, rolls back or disposes, or until the app shuts down.
      using (IPLTransaction transaction = new PLTransaction(sessionFactory)) {            
        SaveOrUpdate(nodeData, transaction);
        // If SaveOrUpdate throws, Commit is skipped and disposing the transaction releases the
        // lock without committing.
        transaction.Commit();
      }

      return nodeData;
    }
    /// <summary>
    /// Saves or updates a single item in T type table.
    /// </summary>
    /// <typeparam name="T">A persistable item type derived from NodeData.</typeparam>
    /// <param name="nodeData">Item of type T, derived from <see cref="NodeData"/>.</param>    
    /// <param name="transaction">IPLTransaction instance.</param>
    /// <returns>nodeData.</returns>
    /// <exception cref="ArgumentNullException"><paramref name="nodeData" /> is a null reference.</exception>
    /// <exception cref="ArgumentException">nodeData.Name is empty or null.</exception>    
    public T SaveOrUpdate<T>(T nodeData, IPLTransaction transaction) where T : NodeData {
      // A null nodeData fails here with NullReferenceException, not the documented
      // ArgumentNullException.
      if (String.IsNullOrEmpty(nodeData.Name)) {
        throw new ArgumentException("nodeData.Name");
      }      

      transaction.Session.SaveOrUpdate(nodeData);

      return nodeData;                  
    }

    /// <summary>
    /// Save or updates items to their respective tables. Note currently not all derived types are supported.
    /// </summary>
    /// <typeparam name="T">A persistable item type derived from NodeData.</typeparam>
    /// <param name="nodeDataList">List of items [as NodeData derived types].</param>    
    public void Update<T>(ICollection<T> nodeDataList) where T : NodeData {
      using (IPLTransaction transaction = new PLTransaction(sessionFactory)) {
        Update(nodeDataList, transaction);      
        transaction.Commit();
      }
    }

    /// <summary>
    /// Save or updates items to their respective tables. Note currently not all derived types are supported.
    /// </summary>
    /// <typeparam name="T">A persistable item type derived from NodeData.</typeparam>
    /// <param name="nodeDataList">List of items [as NodeData derived types].</param>    
    /// <param name="transaction">IPLTransaction instance.</param>
    public void Update<T>(ICollection<T> nodeDataList, IPLTransaction transaction) where T : NodeData {
      // Flush and Clear run when count is 0, 20, 40 and so on, so the first item is flushed alone
      // and later batches hold 20; with 45 items the flushes follow items 1, 21 and 41, and the
      // last four wait for Commit.
      int count = 0;
      foreach (T item in nodeDataList) {        
        SaveOrUpdate(item, transaction);
        if ((count % 20) == 0) {
          // Flush sends the pending SQL inside the still-open transaction, so nothing is visible
          // to other sessions until Commit.
          transaction.Session.Flush();
          // Clear detaches every object in the session to keep its cache from growing over a long
          // list; items passed earlier are no longer tracked, and lazy loads on them can fail
          // afterwards.
          transaction.Session.Clear();
        }
        count++;
      }              
    }

    /// <summary>
    /// Save or update item to their respective tables.
    /// </summary>
    /// <typeparam name="T">A persistable item type derived from NodeData.</typeparam>
    /// <param name="nodeData">Item of type T.</param>
    /// <param name="transaction">IPLTransaction instance.</param>
    /// <returns>nodeData.</returns>
    public T Update<T>(T nodeData, IPLTransaction transaction) where T : NodeData {
      return SaveOrUpdate(nodeData, transaction);      
    }
    #endregion Update

    #region Save

    /// <summary>
    /// Save items to their respective tables. Note currently not all derived types are supported.
    /// </summary>
    /// <typeparam name="T">A persistable item type derived from NodeData.</typeparam>
    /// <param name="nodeDataList">List of items as NodeData derived types.</param>
    public void Save<T>(ICollection<T> nodeDataList) where T : NodeData {
      using (IPLTransaction transaction = new PLTransaction(sessionFactory)) {
        Save(nodeDataList, transaction);
        transaction.Commit();
      }
    }

    /// <summary>
    /// Save item.
    /// </summary>
    /// <typeparam name="T">A persistable item type derived from NodeData.</typeparam>
    /// <param name="nodeData">Item of type T.</param>
    /// <returns>nodeData.</returns>
    /// <exception cref="ArgumentNullException"><paramref name="nodeData" /> is a null reference.</exception>
    /// <exception cref="ArgumentException">nodeData.Name is empty or null.</exception>
    public T Save<T>(T nodeData) where T : NodeData {
      using (IPLTransaction transaction = new PLTransaction(sessionFactory)) {
        Save(nodeData, transaction);
        transaction.Commit();
      }

      return nodeData;
    }

    /// <summary>
    /// Save item.
    /// </summary>
    /// <typeparam name="T">A persistable item type derived from NodeData.</typeparam>
    /// <param name="nodeData">Item of type T.</param>
    /// <param name="transaction">IPLTransaction instance.</param>
    /// <returns>nodeData.</returns>
    /// <exception cref="ArgumentNullException"><paramref name="nodeData" /> is a null reference.</exception>
    /// <exception cref="ArgumentException">nodeData.Name is empty or null.</exception>
    public T Save<T>(T nodeData, IPLTransaction transaction) where T : NodeData {
      if (String.IsNullOrEmpty(nodeData.Name)) {
        throw new ArgumentException("nodeData.Name");
      }
      
      // Save always inserts, so an item that already has an id is stored as a new row rather than
      // updated.
      transaction.Session.Save(nodeData);
      return nodeData;      
    }

    /// <summary>
    /// Save items to their respective tables.
    /// </summary>
    /// <typeparam name="T">A persistable item type derived from NodeData.</typeparam>
    /// <param name="nodeDataList">List of items as NodeData derived types.</param>
    /// <param name="transaction">IPLTransaction instance.</param>
    public void Save<T>(ICollection<T> nodeDataList, IPLTransaction transaction) where T : NodeData {
      // Same batching as Update: flushes after items 1, 21, 41 and so on, with the remainder
      // written at Commit.
      int count = 0;
      foreach (T item in nodeDataList) {
        Save(item, transaction);        
        if ((count % 20) == 0) {
          transaction.Session.Flush();
          transaction.Session.Clear();
        }
        count++;
      }            
    }

    #endregion Save

    #region Delete

    /// <summary>
    /// Delete an item.
    /// </summary>
    /// <typeparam name="T">A persistable item type derived from NodeData.</typeparam>
    /// <param name="nodeData">Item to delete.</param>
    /// <param name="deleteOption">DeleteOption.</param>    
    /// <returns>nodeData.</returns>    
    /// <exception cref="ArgumentOutOfRangeException"><paramref name="deleteOption" /> unhandled value.</exception>
    public T Delete<T>(T nodeData, DeleteOption deleteOption) where T : NodeData {
      using (IPLTransaction transaction = new PLTransaction(sessionFactory)) {
        Delete(nodeData, deleteOption, transaction);
        transaction.Commit();
      }

      return nodeData;
    }

    /// <summary>
    /// Delete an item.
    /// </summary>
    /// <typeparam name="T">A persistable item type derived from NodeData.</typeparam>
    /// <param name="nodeData">Item to delete.</param>
    /// <param name="deleteOption">DeleteOption.</param>
    /// <param name="transaction">IPLTransaction instance.</param>
    /// <returns>nodeData.</returns>    
    /// <exception cref="ArgumentOutOfRangeException"><paramref name="deleteOption" /> unhandled value.</exception>
    public static T Delete<T>(T nodeData, DeleteOption deleteOption, IPLTransaction transaction)
      where T : NodeData {
      // The argument may be a temporary object; merge it with persistent objects
      try {
        // Merge copies the argument's state onto the instance the session tracks and returns that
        // instance, which is why nodeData is reassigned; the caller's object is not the one
        // changed or returned.
        nodeData = transaction.Session.Merge(nodeData);
      } catch (Exception e) {
        // A failed merge is only logged, and the method goes on with the caller's original object.
        ErrorLog.Default.WriteError(e, "Merge failed");
      }

      switch (deleteOption) {
        // Deleted only sets the flag and keeps the row; Permanent removes the row.
        case DeleteOption.Deleted:
          nodeData.Deleted = true;
          // Updates DB
          transaction.Session.SaveOrUpdate(nodeData);
          break;
        case DeleteOption.Permanent:
          // Persistent
          transaction.Session.Delete(nodeData);
          break;
        default:
          throw new ArgumentOutOfRangeException("deleteOption");
      }
      return nodeData;
    }


    /// <summary>
    /// Delete items.
    /// </summary>
    /// <typeparam name="T">A persistable item type derived from NodeData.</typeparam>
    /// <param name="nodeDataList">List of objects to delete.</param>
    /// <param name="deleteOption">DeleteOption.</param>    
    /// <param name="plProgress">Object for handing progress updates.</param>
    public void Delete<T>(ICollection<T> nodeDataList, DeleteOption deleteOption, PLProgress plProgress)
      where T : NodeData {
        using (IPLTransaction transaction = new PLTransaction(sessionFactory)) {
          int current = 0;
          foreach (T nodeData in nodeDataList) {
            // The progress callback is told about each item before it is deleted, with the index
            // counting from 0.
            if (!HandleProgress(plProgress, nodeData.Name, current)) {
              // Returning on cancel skips Commit, so disposing the transaction throws away every
              // delete made so far in this call.
              return;
            }
            current++;
            Delete(nodeData, deleteOption, transaction);
          }                   
          // A last callback with a null name and the full count lets the caller cancel even after
          // every item was processed.
          if (!HandleProgress(plProgress, null, current)) {
            return;
          }
          transaction.Commit();
        }
    }

    /// <summary>
    /// Try to report progress through the PLProgress argument.
    /// </summary>
    /// <param name="plProgress">Object for reporting progress.</param>
    /// <param name="name">Name of current item.</param>
    /// <param name="currentIndex">Current progress index.</param>
    private static bool HandleProgress(PLProgress plProgress, string name, int currentIndex) {
      // With no progress object the operation can never be cancelled.
      if (plProgress != null) {
        plProgress.OnProgress(name, currentIndex);
        if (plProgress.Cancel) {
          return false;
        }
      }
      return true; 
    }      
    #endregion Delete

    #region Get

    /// <summary>
    /// Get item instance from its id.
    /// </summary>
    /// <typeparam name="T">A persistable item type derived from NodeData.</typeparam>
    /// <param name="nodeId">Id value of the item.</param>
    /// <returns>Item of type T.</returns>
    public T GetById<T>(int nodeId) where T : NodeData {
      return PLHelper.GetById<T, int>(nodeId, sessionFactory);
    }

    /// <summary>
    /// Get items with a given name.
    /// </summary>
    /// <typeparam name="T">A persistable item type derived from NodeData.</typeparam>
    /// <param name="name">Name to match.</param>
    /// <param name="session">ISession instance.</param>
    /// <returns>Item of type T.</returns>
    public T GetByName<T>(string name, ISession session) where T : NodeData {
      return PLHelper.GetByUniqeKey<T>("Name", name, session);
    }

    /// <summary>
    /// Get items with a given name.
    /// </summary>
    /// <typeparam name="T">A persistable item type derived from NodeData.</typeparam>
    /// <param name="name">Name to match.</param>
    /// <returns>Item of type T.</returns>
    public T GetByName<T>(string name) where T : NodeData {
      return PLHelper.GetByUniqeKey<T>("Name", name, sessionFactory);
    }

    /// <summary>
    /// Summary report on counts.
    /// </summary>
    /// <remarks>The Deleted column marks the logical deleted columns from NodeData.</remarks>
    /// <param name="columnName">Name of column to collect distinct information on.</param>
    public IList GetDistinct(string columnName) {
      using (ISession session = sessionFactory.OpenSession()) {
        return GetDistinct(session, columnName);        
      }
    }

    /// <summary>
    /// Summary report on counts.
    /// </summary>
    /// <remarks>The Deleted column marks the logical deleted columns from NodeData.</remarks>
    /// <param name="columnNames">Names of columns to collect distinct information on.</param>
    public IList<IList> GetDistinct(ICollection<string> columnNames) {
      using (ISession session = sessionFactory.OpenSession()) {
        int current = 0;
        // Results come back in the collection's enumeration order, one list per column name.
        IList[] results = new IList[columnNames.Count];
        foreach (string columnName in columnNames) {
          results[current] = GetDistinct(session, columnName);
          current++;
        }     
        return results;   
      }
    }

    private static IList GetDistinct(ISession session, string columnName) {
      if (columnName == null || !columnNamePattern.IsMatch(columnName)) {
        throw new ArgumentException("Invalid column name.", "columnName");
      }
      // The session only reads here, so automatic flushing is turned off.
      session.FlushMode = FlushMode.Manual;
      //WARN: Deleted is Boolean, in SQLServer this must be cast to varchar 
      string sql = "SELECT DISTINCT " + columnName + " FROM NodeData ";
      // Rows whose value equals the empty string are left out of the distinct list.
      sql += " WHERE " + columnName + " != ''";
      return session.CreateSQLQuery(sql).List();
    }


    /// <summary>
    /// Gets data for paged display from the database and returns the total count 
    /// of records in the datasource.
    /// </summary>
    /// <typeparam name="T">A persistable item type derived from NodeData.</typeparam>
    /// <param name="page">The current page number.</param>    
    /// <param name="pageSize">The max size of the returned data.</param>
    /// <param name="totalCount">Number of nodes of type T.</param>    
    /// <returns>List of nodes of type T.</returns>    
    public IList<T> GetPagedData<T>(int page, int pageSize, out long totalCount) where T : NodeData
    {
      return PLHelper.GetPagedData<T>(page, pageSize, out totalCount, sessionFactory);      
    }

    /// <summary>
    /// Gets al nodes of type T.
    /// </summary>    
    /// <typeparam name="T">A persistable item type derived from NodeData.</typeparam>    
    /// <returns>List of nodes of type T.</returns>    
    public IList<T> GetAll<T>() where T : NodeData {
      return PLHelper.GetAll<T>(sessionFactory);
    }

    /// <summary>
    /// Gets all nodes of type T, that are not marked Deleted.
    /// </summary>    
    /// <typeparam name="T">A persistable item type derived from NodeData.</typeparam>    
    /// <returns>List of nodes of type T, that are not marked Deleted.</returns>    
    public IList<T> GetAllNotDeleted<T>() where T : NodeData {
      // The list is loaded before the session closes, so lazy members on the returned items can no
      // longer load.
      using (ISession session = sessionFactory.OpenSession()) {
        // Deleted is compared with false here; GetDeleted uses true for rows marked deleted.
        return session.CreateCriteria(typeof(T)).Add(Restrictions.Eq("Deleted", false)).List<T>();
      }      
    }

    /// <summary>
    /// Gets all marked Deleted nodes of type T.
    /// </summary>    
    /// <typeparam name="T">A persistable item type derived from NodeData.</typeparam>    
    /// <returns>List of nodes of type T marked Deleted.</returns>    
    public ICollection<T> GetDeleted<T>() where T : NodeData {      
      using (ISession session = sessionFactory.OpenSession()) {
        return session.CreateCriteria(typeof(T)).Add(Restrictions.Eq("Deleted", true)).List<T>();
      }                  
    }
    #endregion Get
  }
}
