/*
 * Stores a named node with an integer Id and a Deleted flag that marks it as removed without
 * dropping the record.
 */
namespace Solbenex.PersistentMediaLibrary
{
    public class NodeData : INodeData, IBaseData, IDeletableData
    {
        #region Public Interface

        public virtual int Id
        {
            get; set;
        }

        public virtual string Name
        {
            get; set;
        }

        public virtual bool Deleted
        {
            get; set;
        }

        #endregion
    }
}
