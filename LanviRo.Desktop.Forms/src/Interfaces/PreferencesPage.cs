namespace LanviRo.Desktop.Interfaces
{
    /// <summary>
    /// The tabs of the preferences dialog, in the order the dialog shows them.
    /// </summary>
    public enum PreferencesPage
    {
        Library,
        Subscriptions,
        UpnpSharing,
        Advanced
    }
}
