/*
 * Callback contract notified when an import info record is created, updated or deleted.
 */
using Solbenex.Repository;

namespace LanviRo.Model.Interfaces
{
    public interface IImportInfoChangeListener
    {
        void CreatedImportInfo(IImportInfo importInfo);
        void UpdatedImportInfo(IImportInfo importInfo);
        void DeletedImportInfo(IImportInfo importInfo);
    }
}
