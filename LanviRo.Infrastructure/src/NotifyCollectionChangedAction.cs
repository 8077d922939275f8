namespace LanviRo.Infrastructure
{
    /// <summary>
    /// Only adds and removals are reported; there is no reset or replace.
    /// </summary>
    public enum NotifyCollectionChangedAction
    {
        Add,
        Remove
    }
}
