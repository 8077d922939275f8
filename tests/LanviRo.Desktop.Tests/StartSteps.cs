using System.Linq;
using System.Windows.Forms;
using LanviRo.Desktop.Forms;
using LanviRo.Desktop.Forms.Tests;
using LanviRo.Desktop.Interfaces;
using LanviRo.Model.Interfaces;
using Ninject.Core;
using Xunit;

namespace LanviRo.Desktop.Tests
{
    /// <summary>
    /// The desktop started as the main window starts it: the kernel's ContentContainer in the window,
    /// LoadContent with the kernel's container, its staged start run to its end (once), and the
    /// library loaded as DtApplication has it loaded.
    /// </summary>
    internal static class StartSteps
    {
        private static ContentContainer main;

        /// <summary>
        /// The right pane's view when the start ended.
        /// </summary>
        public static Control FirstView { get; private set; }

        public static ContentContainer Started(DesktopFixture fixture)
        {
            lock (typeof(StartSteps))
            {
                if (main == null)
                {
                    main = fixture.OnUi(() =>
                    {
                        ContentContainer content = (ContentContainer)fixture.Kernel.Get<IMainFormView>();
                        content.Dock = DockStyle.Fill;
                        fixture.Host.Controls.Add(content);
                        content.LoadContent(fixture.Kernel.Get<IContainer>());
                        return content;
                    });
                    Timer idleTimer = (Timer)JobSteps.Field(main, "idleTimer");
                    Assert.True(DesktopFixture.WaitFor(() => fixture.OnUi(() => !idleTimer.Enabled)), "the staged start did not end");
                    SplitContainer split = (SplitContainer)JobSteps.Field(main, "mainSplitContainer");
                    FirstView = fixture.OnUi(() => split.Panel2.Controls[0].Controls.Cast<Control>().Single(c => c.Visible));
                }
            }
            JobSteps.WaitForLibrary(fixture);
            return main;
        }
    }
}
