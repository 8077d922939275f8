namespace LanviRo.Desktop.Interfaces
{
    /// <summary>
    /// Event data a handler can mark as handled, so that later handlers are skipped.
    /// </summary>
    public interface IHandleableEventArgs
    {
        bool Handled { get; set; }
    }
}
