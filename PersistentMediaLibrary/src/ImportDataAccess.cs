/*
 * Persists ImportData records, keeping the link between an import and its MediaData consistent in
 * both directions; each call runs in its own committed transaction.
 */
using System.Collections;
using System.Collections.Generic;
using NHibernate;
using NHibernate.Criterion;

namespace Solbenex.PersistentMediaLibrary
{
	public class ImportDataAccess : IImportDataAccess
	{
		private readonly IPLSessionFactory sessionFactory;

		public ImportDataAccess(IPLSessionFactory sessionFactory)
		{
			this.sessionFactory = sessionFactory;
		}

		public ImportData SaveOrUpdate(ImportData importData)
		{
			using (IPLTransaction transaction = new PLTransaction(sessionFactory))
			{
				// For an existing Id the stored row is loaded first, and if it is gone, null is
				// returned without committing anything. Otherwise Merge copies the caller's state
				// onto the session's instance, and that instance is used and returned from here
				// on, so callers should keep the returned object.
				if (importData.Id > 0)
				{
					ImportData persistent = transaction.Session.Get<ImportData>(importData.Id);
					if (persistent == null)
					{
						return null;
					}

					transaction.Session.Merge(importData);
					importData = persistent;
				}

				transaction.Session.SaveOrUpdate(importData);

				if (importData.MediaData != null)
				{
					// The media's back-reference to this import is set before the media is saved,
					// so both sides of the link are stored.
					importData.MediaData.ImportData = importData;
					transaction.Session.SaveOrUpdate(importData.MediaData);
				}
				transaction.Commit();
			}
			return importData;
		}

		public void Delete(ImportData importData)
		{
			using (IPLTransaction transaction = new PLTransaction(sessionFactory))
			{
				// The media's reference to the import is cleared and saved before the import row
				// is deleted, so the media no longer points at it.
				if (importData.MediaData != null)
				{
					importData.MediaData.ImportData = null;
					transaction.Session.SaveOrUpdate(importData.MediaData);
				}

				transaction.Session.Delete(importData);
				transaction.Commit();
			}
		}

		public IList<ImportData> GetAll()
		{
			return PLHelper.GetAllWithCleanup<ImportData>(sessionFactory, "ImportData");
		}

		public ImportData GetById(int importDataId)
		{
			return PLHelper.GetById<ImportData, int>(importDataId, sessionFactory);
		}
	}
}
