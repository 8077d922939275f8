using System;

namespace LanviRo.Desktop.Interfaces
{
    /// <summary>
    /// The About dialog, with links to the licence and the acknowledgments.
    /// </summary>
    public interface IAboutUsView
    {
        void ShowModeless();

        event EventHandler LicenseClicked;

        event EventHandler AcknowledgmentClicked;
    }
}
