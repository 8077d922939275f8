namespace Solbenex.Components.Device
{
    /// <summary>
    /// Whether a WPD object is a folder (it has children) or a file (it has data).
    /// </summary>
    public enum WpdContentType
    {
        File,
        Folder,
    }
}
