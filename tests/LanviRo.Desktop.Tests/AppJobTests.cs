using System;
using System.Windows.Forms;
using System.Configuration;
using System.Reflection;
using Infragistics.Win.UltraWinTree;
using LanviRo.Desktop.Classes;
using LanviRo.Desktop.Command;
using LanviRo.Desktop.Controllers;
using LanviRo.Desktop.Forms;
using LanviRo.Desktop.Forms.Tests;
using LanviRo.Desktop.Views;
using LanviRo.Infrastructure;
using LanviRo.Services;
using LanviRo.Tests;
using Ninject.Core;
using Xunit;
using Resources = LanviRo.Desktop.Forms.Properties.Resources;

namespace LanviRo.Desktop.Tests
{
    /// <summary>
    /// Application jobs of the started desktop: updates (J37) and the apps page (J36).
    /// </summary>
    [Collection("Desktop")]
    public class AppJobTests
    {
        private readonly DesktopFixture fixture;

        public AppJobTests(DesktopFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void J37_CheckForUpdates_OffersTheServersVersionAndReportsAFailedDownload()
        {
            ContentContainer main = StartSteps.Started(fixture);
            using (WebServer server = new WebServer())
            {
                server.Add("client/update_check.xml", "<update><upgrade_available>true</upgrade_available><upgrade_required>false</upgrade_required>" +
                    "<update_notes_url>" + server.BaseUri + "notes.html</update_notes_url><updater_url>" + server.BaseUri + "setup.exe</updater_url>" +
                    "<update_version>99.1.0.0</update_version></update>");
                // The web service's address, read from the WebServiceEndPoint app setting.
                LanviRoClient.EndPoint = server.BaseUri;
                ICheckForUpdateCommand check = fixture.OnUi(() => fixture.Kernel.Get<ICheckForUpdateCommand>());
                Assert.True(DesktopFixture.WaitFor(() => check.Status != ExecutionStatus.Executing), "the start's update check did not end");

                fixture.OnUi(() => main.TopMenuView.UpdatesMenuItem.PerformClick());

                // The update is offered to the update view. (Its Show then reads the entry
                // assembly's version: the program's exe, which the test host's domain lacks.)
                UpdateInfoView offered = (UpdateInfoView)JobSteps.Field(fixture.OnUi(() => fixture.Kernel.Get<UpdateInfoController>()), "updateInfoView");
                Assert.True(DesktopFixture.WaitFor(() => offered.UpdateVersion == "99.1.0.0"), "no update was offered");
                // Install: the installer isn't on the server, so the view says so and offers it again.
                fixture.OnUi(() => ((Button)JobSteps.Field(offered, "InstallButton")).PerformClick());
                Assert.True(DesktopFixture.WaitFor(() => fixture.OnUi(() => Label(offered, "ErrorLabel").Text) == Resources.LanviRoUpdateDownloadFailure));
                Assert.True(fixture.OnUi(() => ((Button)JobSteps.Field(offered, "InstallButton")).Enabled));
                LanviRoClient.EndPoint = null;
            }
        }

        [Fact]
        public void J36_AppsNode_ShowsTheAppsPageOfItsServer()
        {
            StartSteps.Started(fixture);
            UltraTree tree = (UltraTree)JobSteps.Field(fixture.OnUi(() => fixture.Kernel.Get<Sidebar>()), "sideBarTree");

            fixture.OnUi(() => tree.ActiveNode = tree.GetNodeByKey("appsnodekey"));

            BrowserController apps = (BrowserController)JobSteps.Field(fixture.OnUi(() => fixture.Kernel.Get<IViewManager>()), "appsController");
            // Its home is the AppsServer app setting (the browser has no engine under Mono to load it).
            Assert.Equal(ConfigurationManager.AppSettings["AppsServer"], apps.GetType().GetProperty("HomeUrl", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(apps, null));
            fixture.OnUi(() => Assert.True(apps.ViewControl.Visible && apps.ViewControl.Parent.Visible));
        }

        private static Label Label(Control view, string name)
        {
            return (Label)JobSteps.Field(view, name);
        }
    }
}
