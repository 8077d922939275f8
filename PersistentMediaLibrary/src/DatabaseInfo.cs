/*
 * Stores a single key/value string pair as a record with an integer Id, with no logic of its own.
 */
namespace Solbenex.PersistentMediaLibrary
{
    public class DatabaseInfo : IDatabaseInfo, IBaseData
    {
        #region Public Interface

        public virtual int Id
        {
            get; set;
        }

        public virtual string Key
        {
            get; set;
        }

        public virtual string Value
        {
            get; set;
        }

        #endregion
    }
}
