/*
 * Stores UPnP container update records through NHibernate with one pattern throughout: a wrapper
 * opens a PLTransaction, calls the overload that works inside a given transaction, and commits.
 * Records are identified by a string Id that must be set before saving. Deletion either sets the
 * Deleted flag or removes the row, and the queries can filter on that flag. Batch operations flush
 * and clear the session at intervals, and batch deletion reports progress and can be cancelled.
 */
using System;
using System.Collections.Generic;
using Solbenex.Components.Common;
using NHibernate;
using NHibernate.Criterion;

namespace Solbenex.PersistentMediaLibrary
{
	public class UPnPContainerUpdateDataAccess : IUPnPContainerUpdateDataAccess
	{
		private readonly IPLSessionFactory sessionFactory;

		public UPnPContainerUpdateDataAccess(IPLSessionFactory sessionFactory)
		{
			this.sessionFactory = sessionFactory;
		}

		public bool Any()
		{
			return PLHelper.AnyNotDeletedItems<UPnPContainerUpdateData>(sessionFactory);
		}

		public T CheckForExisting<T>(string id)
			where T : UPnPContainerUpdateData
		{
            using (ISession session = sessionFactory.OpenSession())
			{
            	return CheckForExisting<T>(id, session);
			}
		}

        public T CheckForExisting<T>(string id, ISession session)
            where T : UPnPContainerUpdateData
        {
			// A null or empty id throws ArgumentNullException; otherwise the query returns null
			// when no record has this Id.
			if (String.IsNullOrEmpty(id))
			{
				throw new ArgumentNullException("id");
			}

			var itemCriteria = session.CreateCriteria(typeof (T)).Add(Restrictions.Eq("Id", id));
			return itemCriteria.UniqueResult<T>();
        }

		public T SaveOrUpdate<T>(T updateData)
			where T : UPnPContainerUpdateData
		{
            using (IPLTransaction transaction = new PLTransaction(sessionFactory))
			{
				this.SaveOrUpdate(updateData, transaction);
				transaction.Commit();
			}
			// Returns the same object that was passed in.
			return updateData;
		}

		public T SaveOrUpdate<T>(T updateData, IPLTransaction transaction)
			where T : UPnPContainerUpdateData
		{
			// The Id is set by the caller, so a record without one is rejected before it reaches
			// the session.
			if (string.IsNullOrEmpty(updateData.Id))
			{
				throw new ArgumentException("updateData.Id");
			}

			transaction.Session.SaveOrUpdate(updateData);
			return updateData;
		}

		public void Update<T>(ICollection<T> updateDataList)
			where T : UPnPContainerUpdateData
		{
			using (IPLTransaction transaction = new PLTransaction(sessionFactory))
			{
				this.Update(updateDataList, transaction);
				transaction.Commit();
			}
		}

		public void Update<T>(ICollection<T> updateDataList, IPLTransaction transaction)
			where T : UPnPContainerUpdateData
		{
			// Flushes and clears after the records at index 0, 20, 40 and so on to keep the
			// session small; there is no extra flush after the loop, and cleared records are no
			// longer tracked by the session.
			int i = 0;
			foreach (T updateData in updateDataList)
			{
				this.SaveOrUpdate(updateData, transaction);
				if ((i % 20) == 0)
				{
					transaction.Session.Flush();
					transaction.Session.Clear();
				}
				i++;
			}
		}

		public T Update<T>(T updateData, IPLTransaction transaction)
			where T : UPnPContainerUpdateData
		{
			return this.SaveOrUpdate(updateData, transaction);
		}

		public void Save<T>(ICollection<T> updateDataList)
			where T : UPnPContainerUpdateData
		{
			using (IPLTransaction transaction = new PLTransaction(sessionFactory))
			{
				this.Save(updateDataList, transaction);
				transaction.Commit();
			}
		}

		public T Save<T>(T updateData)
			where T : UPnPContainerUpdateData
		{
			using (IPLTransaction transaction = new PLTransaction(sessionFactory))
			{
				this.Save(updateData, transaction);
				transaction.Commit();
			}
			return updateData;
		}

		/// <summary>
		/// Unlike SaveOrUpdate, Session.Save always inserts the record as new.
		/// </summary>
		public T Save<T>(T updateData, IPLTransaction transaction)
			where T : UPnPContainerUpdateData
		{
			if (string.IsNullOrEmpty(updateData.Id))
			{
				throw new ArgumentException("updateData.Id");
			}

			transaction.Session.Save(updateData);
			return updateData;
		}

		public void Save<T>(ICollection<T> updateDataList, IPLTransaction transaction)
			where T : UPnPContainerUpdateData
		{
			int i = 0;
			foreach (T updateData in updateDataList)
			{
				this.Save(updateData, transaction);
				if ((i % 20) == 0)
				{
					transaction.Session.Flush();
					transaction.Session.Clear();
				}
				i++;
			}
		}

		public T Delete<T>(T updateData, DeleteOption deleteOption)
			where T : UPnPContainerUpdateData
		{
            using (IPLTransaction transaction = new PLTransaction(sessionFactory))
			{
            	Delete<T>(updateData, deleteOption, transaction);
				transaction.Commit();
			}

			// Returns the caller's object, not the merged instance that the static overload works
			// on.
			return updateData;
		}

		public static T Delete<T>(T updateData, DeleteOption deleteOption, IPLTransaction transaction)
			where T : UPnPContainerUpdateData
		{
			// Need to merge to start monitoring changes, for items that were loaded from different session
			try
			{
				updateData = transaction.Session.Merge(updateData);
			}
			catch (Exception e)
			{
				// A failed merge is only logged, and the delete goes on with the instance that was
				// passed in.
				ErrorLog.Default.WriteError(e, "Merge failed");
			}
			switch (deleteOption)
			{
				// MarkAsDeleted keeps the row and sets Deleted, so the record moves from
				// GetAllNotDeleted to GetDeleted; DestroyRecord removes the row; any other option
				// throws.
				case DeleteOption.MarkAsDeleted:
					updateData.Deleted = true;
					transaction.Session.SaveOrUpdate(updateData);
					break;

				case DeleteOption.DestroyRecord:
					transaction.Session.Delete(updateData);
					break;

				default:
					throw new ArgumentOutOfRangeException("deleteOption");
			}
			// Returns the merged instance, which can differ from the argument.
			return updateData;
		}

		public void Delete<T>(ICollection<T> updateDataList, DeleteOption deleteOption, PLProgress plProgress)
			where T : UPnPContainerUpdateData
		{
            using (IPLTransaction transaction = new PLTransaction(sessionFactory))
            {
				int index = 0;
                foreach (T updateData in updateDataList)
                {
					// Progress is reported before each item with its Id and position; on cancel
					// the method returns before Commit is called, so none of this batch's deletes
					// are committed here.
					if (!HandleProgress(plProgress, updateData.Id, index)) return;
					index++;
                    Delete(updateData, deleteOption, transaction);
                }

				// A final report passes a null name and the total number of items.
				if (!HandleProgress(plProgress, null, index)) return;
                transaction.Commit();
            }
		}

		/// <summary>
		/// Returns true to continue; with no progress object it always continues.
		/// </summary>
		static bool HandleProgress(PLProgress plProgress, string name, int currentIndex)
		{
			if (plProgress != null)
			{
				plProgress.OnProgress(name, currentIndex); 
				if (plProgress.Cancel) return false;
			}
			return true;
		}

		public T GetById<T>(string nodeId)
			where T : UPnPContainerUpdateData
		{
			return PLHelper.GetById<T, string>(nodeId, sessionFactory);
		}

		public IList<T> GetAll<T>()
			where T : UPnPContainerUpdateData
		{
			return PLHelper.GetAll<T>(sessionFactory);
		}

		public IList<T> GetAllNotDeleted<T>()
			where T : UPnPContainerUpdateData
		{
            using (ISession session = sessionFactory.OpenSession())
			{
				// Returns only records whose Deleted flag is false; GetDeleted below is the
				// matching query for true.
				return session.CreateCriteria(typeof(T)).Add(Restrictions.Eq("Deleted", false)).List<T>();
            }
		}

		public ICollection<T> GetDeleted<T>()
			where T : UPnPContainerUpdateData
		{
            using (ISession session = sessionFactory.OpenSession())
			{
				return session.CreateCriteria(typeof(T)).Add(Restrictions.Eq("Deleted", true)).List<T>();
			}
		}
	}
}
