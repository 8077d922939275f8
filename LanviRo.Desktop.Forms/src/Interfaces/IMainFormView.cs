using System;
using System.Windows.Forms;
using LanviRo.Desktop.Controls;
using LanviRo.Desktop.Views;

namespace LanviRo.Desktop.Interfaces
{
    /// <summary>
    /// The WinForms content of the main window: it hosts the right pane views, relays window
    /// messages and passes dialogs on to the window that shows them.
    /// </summary>
    public interface IMainFormView : IWndProcMessageRelay
    {
        bool Visible { get; set; }

        int CaptionHeight { get; }

        void Show();

        void DoEvents();

        void AddRightPaneView(UserControl view);

        void ShowRightPaneView(UserControl view);

        void HideRightPaneView(UserControl view);

        void AddFullPaneView(UserControl view);

        void LoadUserProfileSideBar();

        void OnShowModeless(DTDialogBase dialog);

        DialogResult OnShowModal(DTDialogBase dialog);

        void OnCloseDialog(DTDialogBase dialog);

        void OnHideDialog(DTDialogBase dialog);

        event EventHandler ShowModeless;

        event ShowDialogHandler ShowModal;

        event EventHandler CloseDialog;

        event EventHandler HideDialog;

        event EventHandler WindowActivated;
    }
}
