/*
 * Stores a window's location, size and window state so a form can be restored.
 */
using System.Drawing;
using System.Windows.Forms;

namespace LanviRo.Model.Interfaces
{
    public interface IFormStateModel
    {
        Point Location { get; set; }

        Size Size { get; set; }

        FormWindowState WindowState { get; set; }
    }
}
