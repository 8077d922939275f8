/*
 * Connects the top menu view to the rest of the application. Start(TopMenuView) sets up the view,
 * obtains the update-check command and hooks events once. After that, menu clicks are dispatched
 * by item to controllers, commands and browser launches. Select All and Delete carry a command
 * object: its Enable flag sets the item's state and its Target runs on click. Update checks run on
 * the thread pool and drive the Check for Updates item through the Begin, Canceled and Completed
 * events. The parameterless Start does nothing, so Start(TopMenuView) must run before any member
 * that touches the view.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using LanviRo.Desktop.Classes;
using LanviRo.Desktop.Command;
using LanviRo.Desktop.Command.Interfaces;
using LanviRo.Desktop.Interfaces;
using LanviRo.Desktop.Themes;
using LanviRo.Desktop.Views;
using LanviRo.Infrastructure;
using LanviRo.Model.Interfaces;
using Ninject.Core;
using Ninject.Core.Parameters;
using ErrorLog = Solbenex.Components.Common.ErrorLog;
using Solbenex.Components.Common;
using System.Configuration;
using Properties = LanviRo.Desktop.Forms.Properties;

namespace LanviRo.Desktop.Controllers
{
    public class TopMenuController : IController
    {
        /// <summary>
        /// Guards against hooking or unhooking the events twice.
        /// </summary>
        private bool registerEvents;
        private TopMenuView topMenuView;
        private readonly IContainer container;
        private ICheckForUpdateCommand checkForUpdateCommand;
        /// <summary>
        /// Set only by CheckForUpdates. Completed shows a result dialog only when this is true, so
        /// a Completed event not preceded by CheckForUpdates just restores the menu item.
        /// </summary>
        private bool checkInvoked;

        [Inject]
        public TopMenuController(IContainer container) {
            this.container = container;
        }

        #region IController Members

        /// <summary>
        /// Required by IController but does nothing; the view arrives through Start(TopMenuView).
        /// </summary>
        public void Start() {
        }

        #endregion

        public void Start(TopMenuView theTopMenuView) {
            topMenuView = theTopMenuView;
            // When the theme has no ShowDonateMenu value, GetBoolean yields null and the donate
            // menu is shown.
            topMenuView.ShowDonateMenu = ThemeManager.Instance.GetBoolean("ShowDonateMenu") ?? true;
            topMenuView.ShowMenuItems();
            // The command must exist before RegisterEvents subscribes to it.
            checkForUpdateCommand = container.Get<ICheckForUpdateCommand>();
            RegisterEvents();
        }

        /// <summary>
        /// Only Select All and Delete take a command: its Enable flag sets the item's state and
        /// SetTag attaches it to the item. Other items are ignored, but a null command throws for
        /// any item.
        /// </summary>
        public void SetMenuItem(ITopMenuCommand topMenuCommand, TopMenuItem topMenuItem) {
            if (topMenuCommand == null) {
                throw new ArgumentNullException("topMenuCommand");
            }
            if (topMenuItem == TopMenuItem.SelectAll || topMenuItem == TopMenuItem.Delete) {
                topMenuView.EnableDisableMenuItem(topMenuCommand.Enable, topMenuItem);
                topMenuView.SetTag(topMenuCommand, topMenuItem);
            }
        }

        /// <summary>
        /// Sets an item's enabled state directly, without a command.
        /// </summary>
        public void EnableDisableMenuItem(TopMenuItem topMenuItem, bool enable) {
            topMenuView.EnableDisableMenuItem(enable, topMenuItem);
        }

        private void RegisterEvents() {
            if (!registerEvents) {
                checkForUpdateCommand.Completed += checkForUpdateCommand_Completed;
                checkForUpdateCommand.Canceled += checkForUpdateCommand_Canceled;
                checkForUpdateCommand.Begin += checkForUpdateCommand_Begin;
                topMenuView.TopMenuClicked += topMenuView_OnTopMenuClicked;
                registerEvents = true;
            }
        }

        private void UnRegisterEvents() {
            if (registerEvents) {
                checkForUpdateCommand.Completed -= checkForUpdateCommand_Completed;
                checkForUpdateCommand.Canceled -= checkForUpdateCommand_Canceled;
                topMenuView.TopMenuClicked -= topMenuView_OnTopMenuClicked;
                registerEvents = false;
            }
        }

        /// <summary>
        /// Each menu item maps to one action, and items without a case do nothing.
        /// </summary>
        private void topMenuView_OnTopMenuClicked(object sender, TopMenuItemEventArgs e) {
            switch (e.TopMenuItem) {
                case TopMenuItem.ShowActivities:
                    ShowActivities();
                    break;
                case TopMenuItem.AirSync:
                    ManualDeviceConnectController.PresentAirSyncDialog();
                    break;
                case TopMenuItem.ImportLanviRo:
                    Import();
                    break;
                case TopMenuItem.SubscribePodcast:
                    container.Get<PodcastController>().ShowSubscriptionDialog();
                    break;
                case TopMenuItem.ExitLanviRo:
                    ErrorLog.Default.WriteMessage("Menu exit selected.");
                    new ExitCommand(false).Execute();
                    break;
                case TopMenuItem.SelectAll: 
                case TopMenuItem.Delete:
                    // For these two items the event carries the edit command, and Target runs that
                    // command's action.
                    e.TopMenuCommand.Target();
                    break;
                case TopMenuItem.NewPlaylist:
                    container.Get<SidebarLibraryController>().CreatePlaylist();
                    break;
                case TopMenuItem.AddFileToLibrary:
                    SidebarLibraryController.AddFileToLibrary();
                    break;
                case TopMenuItem.AddFolderToLibrary:
                    SidebarLibraryController.AddFolderToLibrary();
                    break;
                case TopMenuItem.RefreshITunesPlaylists:
                    SidebarLibraryController.RefreshITunesPlaylists();
                    break;
                case TopMenuItem.RefreshWMPPlaylists:
                    SidebarLibraryController.RefreshWMPPlaylists();
                    break;
                case TopMenuItem.ScanForMissingMedia:
                    SidebarLibraryController.ScanForMissingMedia();
                    break;
                case TopMenuItem.RestoreDeletedMedia:
                    SidebarLibraryController.RestoreDeletedMedia();
                    break;
                case TopMenuItem.Blood:
                    OpenBloodLink();
                    break;
                case TopMenuItem.BuyUsDrink: 
                    OpenDonateLink();
                    break;
                case TopMenuItem.Faq:
                    OpenFAQLink();
                    break;
                case TopMenuItem.TechnicalSupportFeedback:
                    OpenTechnicalSupportLink();
                    break;
                case TopMenuItem.AboutUs:
                    OpenAboutUsInformation();
                    break;
                case TopMenuItem.Preferences:
                    OpenPreferences();
                    break;
                case TopMenuItem.CheckForUpdates:
                    CheckForUpdates();
                    break;

            }
        }

        private static void dialog_HelpClicked(object sender, EventArgs e) {
            CommonFunctions.OpenBrowser(Properties.Resources.DTAirSyncManualConnectUrl);
        }      
        
        /// <summary>
        /// A click is ignored while a check is still executing. Otherwise the check is marked as
        /// user-invoked and run on a thread-pool thread so the menu stays responsive.
        /// </summary>
        private void CheckForUpdates() {
            if (checkForUpdateCommand.Status == ExecutionStatus.Executing) {
                return;
            }
            checkInvoked = true;
            ThreadPool.QueueUserWorkItem(obj => checkForUpdateCommand.Execute());
        }

        /// <summary>
        /// Disables the item and shows the checking text for the length of the check;
        /// RestoreUpdateMenuItem undoes both.
        /// </summary>
        private void checkForUpdateCommand_Begin(object sender, EventArgs e) {
            topMenuView.UpdatesMenuItem.Enabled = false;
            topMenuView.UpdatesMenuItem.Text = Properties.Resources.UpgradeChecking;
        }

        private void checkForUpdateCommand_Canceled(object sender, EventArgs e) {
            RestoreUpdateMenuItem();
        }

        /// <summary>
        /// If an update exists, the update dialog opens with the version and links. If not, a
        /// message box distinguishes no response or an error from being up to date. In every case
        /// the item is restored and checkInvoked is cleared.
        /// </summary>
        private void checkForUpdateCommand_Completed(object sender, EventArgs e) {            
            if (checkInvoked) {
                if (checkForUpdateCommand.UpdateAvailable) {
                    var controller = container.Get<UpdateInfoController>();
                    controller.Start(checkForUpdateCommand.UpdateVersion, checkForUpdateCommand.ReleaseNotesURL, checkForUpdateCommand.UpgraderURL);
                } else {
                    var message = checkForUpdateCommand.NoResponseOrError ? Properties.Resources.UpgradeCurrentlyNotAvailable : Properties.Resources.UpgradeNotAvailableCaption;
                    MessageBox.Show(message, Properties.Resources.LanviRoUpdate, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
            RestoreUpdateMenuItem();
        }

        /// <summary>
        /// Clears checkInvoked, so a later Completed event that no click started shows nothing.
        /// </summary>
        private void RestoreUpdateMenuItem() {
            checkInvoked = false;
            topMenuView.UpdatesMenuItem.Enabled = true;
            topMenuView.UpdatesMenuItem.Text = Properties.Resources.CheckForUpdates;
        }

        #region IController Members

        public void Stop() {
        }

        #endregion

        /// <summary>
        /// Unhooks the update command and menu view events when the object is finalized.
        /// </summary>
        ~TopMenuController() {
            UnRegisterEvents();
        }
        
        /// <summary>
        /// A failure to start the browser is shown in an error box instead of being thrown.
        /// </summary>
        private static void OpenBloodLink() {
            try {
                Process.Start("http://www.redcrossblood.org");
            } catch (Exception) {
                MessageBox.Show(Properties.Resources.ErrorLaunchingWebBrowser, ThemeManager.Instance.GetString("lanviRoCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }            
        }
        
        private static void OpenDonateLink() {
            try {
                Process.Start("https://www.paypal.com/cgi-bin/webscr?cmd=_s-xclick&hosted_button_id=PAYPAL_BUTTON_ID");
            } catch (Exception) {
                MessageBox.Show(Properties.Resources.ErrorLaunchingWebBrowser, ThemeManager.Instance.GetString("lanviRoCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Takes the FAQ address from the app settings when InJapan is true, and from the theme
        /// otherwise. An empty or missing address opens nothing.
        /// </summary>
        private static void OpenFAQLink() {
            string FAQUrl;
            if (CommonFunctions.InJapan()) {
                FAQUrl = ConfigurationManager.AppSettings["LanviRoDeviceWiki"];
            } else {
                FAQUrl = ThemeManager.Instance.GetString("FAQUrl");
            }

            if (!String.IsNullOrEmpty(FAQUrl)) {
                 try {
                     Process.Start(FAQUrl);
                 } catch (Exception) {
                    MessageBox.Show(Properties.Resources.ErrorLaunchingWebBrowser,
                                    ThemeManager.Instance.GetString("lanviRoCaption"),
                                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                 }
            }
        }
        
        /// <summary>
        /// Opens the support address read from the theme.
        /// </summary>
        private static void OpenTechnicalSupportLink() {
            string technicalSupportUrl = ThemeManager.Instance.GetString("TechnicalSupportUrl");
            Process.Start(technicalSupportUrl);
        }

        private void OpenAboutUsInformation() {
            var aboutUsController = container.Get<AboutUsController>();
            aboutUsController.Start();
        }

        private void OpenPreferences() {
            var controller = container.Get<PreferencesController>();
            // Holding Shift while choosing Preferences passes true to the preferences controller.
            controller.Start(Control.ModifierKeys == Keys.Shift);
        }

        private void ShowActivities() {
            container.Get<ActivityController>().Start();
        }

        private void Import() {
            container.Get<ImportController>().Start();
        }

        /// <summary>
        /// Builds two edit commands through the kernel, both with enable set to false and a no-op
        /// target, and executes them: one for Select All and one for Delete.
        /// </summary>
        public static void DisableEditMenuItems() {
            Target target = DummyTarget;
            ITopMenuEditCommand disableSelectAllCommand = DTInject.Kernel.Get<ITopMenuEditCommand>(With.Parameters.ConstructorArgument("enable", false).ConstructorArgument("target", target).ConstructorArgument("topMenuItem", TopMenuItem.SelectAll));
            disableSelectAllCommand.Execute();
            ITopMenuEditCommand disableDelete = DTInject.Kernel.Get<ITopMenuEditCommand>(With.Parameters.ConstructorArgument("enable", false).ConstructorArgument("target", target).ConstructorArgument("topMenuItem", TopMenuItem.Delete));
            disableDelete.Execute();
        }

        /// <summary>
        /// Serves as the no-op target for the disabling commands.
        /// </summary>
        private static void DummyTarget() {
        }

    }
}
