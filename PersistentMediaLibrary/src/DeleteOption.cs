namespace Solbenex.PersistentMediaLibrary
{
    /// <summary>
    /// How a record is deleted: either it stays with its Deleted flag set, so a later scan does not
    /// bring it back, or its row is removed. The data-access classes of each record kind were
    /// written with their own names for the two choices; these names stand for the same two values.
    /// </summary>
    public enum DeleteOption
    {
        MarkAsDeletedOnly = 0,
        MarkAsDeleted = MarkAsDeletedOnly,
        Deleted = MarkAsDeletedOnly,

        CompletelyFromLibrary = 1,
        Permanent = CompletelyFromLibrary,
        DestroyRecord = CompletelyFromLibrary,
        RemoveFromDiskAndLibrary = CompletelyFromLibrary,
        DeleteMedia = CompletelyFromLibrary,
    }
}
