using System.Windows.Forms;

namespace LanviRo.Desktop.Interfaces
{
    /// <summary>
    /// The controller of the library pane that shows a device's media.
    /// </summary>
    public interface IDeviceLibraryController : ILibraryControllerBase, IController
    {
        UserControl ViewControl { get; }
    }
}
