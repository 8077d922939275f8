using System.Reflection;
using System.Windows.Forms;
using LanviRo.Desktop.Forms.Tests;

namespace LanviRo.Desktop.Tests
{
    /// <summary>
    /// Mono's WindowsFormsSynchronizationContext sends and posts every call to one static control,
    /// made by the first thread that creates any control. Under the fixture that is the test thread
    /// (the library's UpgradeDbDialog, made while DtModel.Instance starts), which never pumps
    /// messages, so work sent or posted to DTGlobals.Context never runs. In the program Main's thread
    /// is the user interface thread; here the control is made again on the fixture's one. On .NET
    /// the context has no such field and this does nothing.
    /// </summary>
    internal static class UiContext
    {
        private static bool bound;

        public static void Bind(DesktopFixture fixture)
        {
            FieldInfo field = typeof(WindowsFormsSynchronizationContext).GetField("invoke_control", BindingFlags.Static | BindingFlags.NonPublic);
            lock (typeof(UiContext))
            {
                if (bound || field == null)
                    return;
                fixture.OnUi(() =>
                {
                    Control control = new Control();
                    control.CreateControl();
                    field.SetValue(null, control);
                });
                bound = true;
            }
        }
    }
}
