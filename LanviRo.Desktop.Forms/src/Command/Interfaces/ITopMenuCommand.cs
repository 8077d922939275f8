namespace LanviRo.Desktop.Command.Interfaces
{
    /// <summary>
    /// What a top menu item does when clicked, and whether it is enabled.
    /// </summary>
    public interface ITopMenuCommand
    {
        bool Enable { get; }

        Target Target { get; }
    }
}
