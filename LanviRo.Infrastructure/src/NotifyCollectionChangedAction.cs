namespace LanviRo.Infrastructure
{
    /// <summary>
    /// Adds, removals and replacements (an item set through the indexer) are reported; there is
    /// no reset or move.
    /// </summary>
    public enum NotifyCollectionChangedAction
    {
        Add,
        Remove,
        Replace
    }
}
