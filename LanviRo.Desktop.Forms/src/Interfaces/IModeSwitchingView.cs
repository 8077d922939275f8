/*
 * Declares a dialog opened with an ApplicationProtocol that can present a device confirmation or
 * switching instructions. The user's choices come back through Cancel, VisitHelp and Done.
 */
using System;
using Solbenex.Components.Common;
using LanviRo.Model.Interfaces;

namespace LanviRo.Desktop.Interfaces
{
    public interface IModeSwitchingView
    {
        event EventHandler Cancel;
        event EventHandler VisitHelp;
        event EventHandler Done;

        string DialogTitle { get; set; }

        void Show(ApplicationProtocol protocol);

        void ShowConfirmation(IDevice device);

        void ShowModeSwitchingInstructions();

        void Close();
    }
}
