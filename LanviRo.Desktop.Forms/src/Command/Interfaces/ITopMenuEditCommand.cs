using LanviRo.Infrastructure;

namespace LanviRo.Desktop.Command.Interfaces
{
    /// <summary>
    /// Sets the target and the enabling of an Edit menu item (Select All, Remove) when executed.
    /// </summary>
    public interface ITopMenuEditCommand : ITopMenuCommand, ICommand
    {
    }
}
