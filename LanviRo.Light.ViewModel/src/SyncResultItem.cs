/*
 * Read-only view of one sync result: its name, its error text, a link command and a success flag.
 */
using System.Windows.Input;

namespace LanviRo.Light.ViewModel
{
    public interface SyncResultItem
    {
        string Name { get; }
        string ErrorMessage { get; }
        ICommand OpenLinkCommand { get; }
        bool IsSuccess { get; }
    }
}
