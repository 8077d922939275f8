/*
 * Routes clicks on the top menu to their actions. The log-file and diagnostics items both open a
 * modal diagnostics dialog, and the follow-us item starts a follow-us controller created once with
 * the main window. Other items are ignored, and ShowDebugMenu just asks the menu view to reveal
 * its debug menu.
 */
using System.Windows;
using LanviRo.Desktop.Classes;
using LanviRo.Desktop.Views;

namespace LanviRo.Desktop
{
    internal class MenuBarController
    {
        private readonly TopMenuView topMenuView;
        private readonly Window mainWindow;
        private readonly FollowUsController followUsController;

        public MenuBarController(Window mainWindow, TopMenuView topMenuView)
        {
            this.topMenuView = topMenuView;
            this.mainWindow = mainWindow;
            topMenuView.TopMenuClicked += TopMenuClicked;

            followUsController = new FollowUsController(mainWindow);
        }

        public void ShowDebugMenu()
        {
            topMenuView.ShowDebugMenu();
        }

        void TopMenuClicked(object sender, TopMenuItemEventArgs e)
        {
            switch (e.TopMenuItem)
            {
                case TopMenuItem.SendLogFile:
                case TopMenuItem.Diagnostics:
                    var diagnosticsDialog = new DiagnosticsDialogController();
                    diagnosticsDialog.ShowDialog();
                    break;
               
                case TopMenuItem.FollowUs:
                    followUsController.Start();
                    break;
            }
        }
    }
}
