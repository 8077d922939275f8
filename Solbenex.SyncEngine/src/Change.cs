/*
 * Abstract base for a change to one element; the element id and change type are fixed at
 * construction.
 */
namespace Solbenex.SyncEngine
{
    public abstract class Change
    {
        protected Change(string elementId, ChangeType changeType)
        {
            ElementId = elementId;
            Type = changeType;
        }

        public string ElementId { get; private set; }
        public ChangeType Type { get; private set; }
    }
}
