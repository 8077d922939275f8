/*
 * Declares an OnWndProcMessage event carrying a window Message, and an AsControl property
 * returning a Control.
 */
namespace LanviRo.Desktop.Controls
{
    using System.Windows.Forms;

    using Solbenex.Components.Common;

    public interface IWndProcMessageRelay
    {
        event MethodDelegate1<Message> OnWndProcMessage;

        Control AsControl { get; }
    }
}
