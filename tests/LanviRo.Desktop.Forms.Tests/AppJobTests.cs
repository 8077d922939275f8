/*
 * Checks two application jobs by raising menu and tray clicks on the UI thread. It catches what
 * the main ContentContainer is asked to show through its ShowModeless and WindowShow events,
 * subscribing only around each click.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using LanviRo.Desktop.Controllers;
using LanviRo.Desktop.Forms;
using LanviRo.Desktop.Interfaces;
using LanviRo.Desktop.Views;
using Ninject.Core;
using Xunit;

namespace LanviRo.Desktop.Forms.Tests
{
    /// <summary>
    /// Application jobs (J39, J40) from the menu bar and the tray down to what the main view is
    /// asked to show (DialogManager's and the main window's place).
    /// </summary>
    [Collection("Desktop")]
    public class AppJobTests
    {
        private readonly DesktopFixture fixture;

        public AppJobTests(DesktopFixture fixture)
        {
            this.fixture = fixture;
        }

        private ContentContainer Main
        {
            // The main form view comes from the kernel and is cast to ContentContainer so its
            // events can be hooked.
            get { return fixture.OnUi(() => (ContentContainer)fixture.Kernel.Get<IMainFormView>()); }
        }

        [Fact]
        public void J39_HelpMenu_OffersSupportAndOpensAbout()
        {
            TopMenuView menu = JobSteps.Menu(fixture);
            // Single fails unless exactly one item across all top-level drop-downs has this name,
            // and that item must be Available.
            Assert.True(fixture.OnUi(() => menu.Items.OfType<ToolStripMenuItem>().SelectMany(h => h.DropDownItems.OfType<ToolStripItem>())
                .Single(i => i.Name == "technicalSupportFeedBackMenuItem").Available));

            DTDialogBase shown = null;
            EventHandler handler = (sender, e) => shown = (DTDialogBase)sender;
            ContentContainer main = Main;
            main.ShowModeless += handler;
            fixture.OnUi(() => JobSteps.Click(menu, "aboutUsMenuItem"));
            main.ShowModeless -= handler;

            Assert.IsType<AboutUsView>(shown);
        }

        [Fact]
        public void J40_OpenFromTheTray_ShowsTheMainWindow()
        {
            SystrayController tray = fixture.OnUi(() => fixture.Kernel.Get<SystrayController>());
            ISystrayView trayView = (ISystrayView)JobSteps.Field(tray, "systrayView");
            fixture.OnUi(() =>
            {
                // Start is called only if the tray menu has no Open item yet, so the test works
                // whether or not the tray was already started.
                if (trayView.GetContextMenuItem(SystrayItem.OpenlanviRo) == null)
                    tray.Start();
            });

            bool? shown = null;
            EventHandler<WindowShowEventArgs> handler = (sender, e) => shown = e.WindowShow;
            ContentContainer main = Main;
            main.WindowShow += handler;
            fixture.OnUi(() => trayView.GetContextMenuItem(SystrayItem.OpenlanviRo).PerformClick());
            main.WindowShow -= handler;

            // Null would mean WindowShow never fired; false would mean the window was asked to
            // hide.
            Assert.Equal(true, shown);
        }
    }
}
