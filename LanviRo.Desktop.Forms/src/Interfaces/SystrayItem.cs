namespace LanviRo.Desktop.Interfaces
{
    /// <summary>
    /// Keys of the tray icon's menu items and notifications.
    /// </summary>
    public enum SystrayItem
    {
        OpenlanviRo,
        CheckForUpdate,
        Quit,
        UpdateNotAvailable
    }
}
