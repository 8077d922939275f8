/*
 * Declares mouse down, up and move hooks, each taking a window message and returning a bool.
 */
namespace LanviRo.Desktop.Controls
{
    using System.Windows.Forms;

    public interface IMouseHook
    {
        bool MouseDownHook(Message message);
        bool MouseUpHook(Message message);
        bool MouseMoveHook(Message message);
    }
}
