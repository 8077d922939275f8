/*
 * Stores, lists, deletes and fetches ImportData records by integer id. SaveOrUpdate returns an
 * ImportData instance.
 */
using System.Collections.Generic;

namespace Solbenex.PersistentMediaLibrary {
    public interface IImportDataAccess {
        ImportData SaveOrUpdate(ImportData importData);
        IList<ImportData> GetAll();
        ImportData GetById(int importDataId);
        void Delete(ImportData importData);
    }
}
