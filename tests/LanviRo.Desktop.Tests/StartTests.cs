/*
 * Checks what the staged start leaves behind on the shared fixture. After StartSteps.Started, the
 * sidebar from the kernel must gain its Music node and sit alone in the left panel of the main
 * split container. The menu must have items, the first view must be the getting-started control
 * and the load progress must be hidden.
 */
using System.Linq;
using System.Windows.Forms;
using LanviRo.Desktop.Controls;
using LanviRo.Desktop.Forms;
using LanviRo.Desktop.Forms.Tests;
using LanviRo.Desktop.Views;
using LanviRo.GettingStarted;
using Infragistics.Win.UltraWinTree;
using Ninject.Core;
using Xunit;

namespace LanviRo.Desktop.Tests
{
    /// <summary>
    /// ContentContainer's staged start on the real container with the kernel.
    /// </summary>
    [Collection("Desktop")]
    public class StartTests
    {
        private readonly DesktopFixture fixture;

        public StartTests(DesktopFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void StagedStart_ShowsMenuSidebarAndFirstView()
        {
            ContentContainer main = StartSteps.Started(fixture);
            Sidebar sidebar = fixture.OnUi(() => fixture.Kernel.Get<Sidebar>());
            UltraTree tree = (UltraTree)JobSteps.Field(sidebar, "sideBarTree");

            // The library nodes are added after the start returns, so the tree is polled on the UI
            // thread.
            Assert.True(DesktopFixture.WaitFor(() => fixture.OnUi(() => tree.GetNodeByKey("librarymusicnodekey") != null)), "the library has no Music node");
            fixture.OnUi(() =>
            {
                Assert.NotEmpty(main.TopMenuView.Items);
                SplitContainer split = (SplitContainer)JobSteps.Field(main, "mainSplitContainer");
                // The kernel's Sidebar instance must be the very one placed in the split
                // container's first panel.
                Assert.Same(sidebar, split.Panel1.Controls.OfType<Sidebar>().Single());
                // The first view: getting started, as the theme has it at launch.
                Assert.IsAssignableFrom<GettingStartedControl>(StartSteps.FirstView);
                Assert.False(((LoadProgress)JobSteps.Field(main, "loadProgress")).Visible);
            });
        }
    }
}
