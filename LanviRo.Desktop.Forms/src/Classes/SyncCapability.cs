namespace LanviRo.Desktop.Classes
{
    /// <summary>
    /// Whether a device takes a media type directly (Enabled), only after its linked adapter's
    /// mode is switched on (Deactivated), or not at all (Disabled).
    /// </summary>
    public enum SyncCapability
    {
        Disabled,
        Enabled,
        Deactivated
    }

    /// <summary>
    /// Whether the user chose to sync a media type.
    /// </summary>
    public enum SyncOptionSelection
    {
        NotSelected,
        Selected
    }
}
