/*
 * Declares one member, AcceptPopupClosing, which takes nothing and returns a bool.
 */
namespace LanviRo.Desktop.Controls
{
    public interface IPopupUserControl
    {
        bool AcceptPopupClosing();
    }
}
