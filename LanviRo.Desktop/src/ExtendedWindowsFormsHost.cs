using System.Windows.Forms.Integration;

namespace LanviRo.Desktop
{
    /// <summary>
    /// The host of the forms content in the main window and of each dialog. Key events that the
    /// hosted forms pass up to WPF come from this type, so the windows can tell them apart from
    /// keys pressed in their own WPF content.
    /// </summary>
    public class ExtendedWindowsFormsHost : WindowsFormsHost
    {
    }
}
