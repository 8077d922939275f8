namespace LanviRo.Desktop.Interfaces
{
    /// <summary>
    /// The fields of the send view that can take the focus.
    /// </summary>
    public enum SendViewControl
    {
        ToEmail,
        Subject,
        Media
    }
}
