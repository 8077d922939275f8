using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using LanviRo.Desktop.Command;
using System.Windows.Forms;
using LanviRo.Desktop.Controllers;
using LanviRo.Desktop.Forms;
using LanviRo.Desktop.Interfaces;
using LanviRo.Desktop.Views;
using Ninject.Core;
using Solbenex.Repository;
using Xunit;

namespace LanviRo.Desktop.Forms.Tests
{
    /// <summary>
    /// Steps the playback, playlist and application job tests share: the started menu bar, a
    /// click on one of its items, the loaded library and reflection on a view's parts.
    /// </summary>
    internal static class JobSteps
    {
        private const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        private static bool loadQueued;

        /// <summary>
        /// The library loaded by UpdateDatabaseCommand on a thread-pool thread, as DtApplication
        /// starts it (once).
        /// </summary>
        public static void WaitForLibrary(DesktopFixture fixture)
        {
            lock (typeof(JobSteps))
            {
                if (!loadQueued && fixture.Model.MediaLibrary.LoadingState < LoadingState.Done)
                    ThreadPool.QueueUserWorkItem(delegate { new UpdateDatabaseCommand().Execute(); });
                loadQueued = true;
            }
            Assert.True(DesktopFixture.WaitFor(() => fixture.Model.MediaLibrary.LoadingState >= LoadingState.Done, 60000), "the library did not load");
        }

        /// <summary>
        /// The main view's menu bar, started by the kernel's TopMenuController as
        /// ContentContainer.LoadMenu does (once).
        /// </summary>
        public static TopMenuView Menu(DesktopFixture fixture)
        {
            return fixture.OnUi(() =>
            {
                TopMenuView menu = ((ContentContainer)fixture.Kernel.Get<IMainFormView>()).TopMenuView;
                if (menu.Items.Count == 0)
                    fixture.Kernel.Get<TopMenuController>().Start(menu);
                return menu;
            });
        }

        /// <summary>
        /// Clicks the menu item of that name, as the user does; call on the user interface thread.
        /// </summary>
        public static void Click(TopMenuView menu, string itemName)
        {
            ToolStripMenuItem item = menu.Items.OfType<ToolStripMenuItem>()
                .SelectMany(header => header.DropDownItems.OfType<ToolStripMenuItem>())
                .First(i => i.Name == itemName);
            Assert.True(item.Available, itemName + " is not in its menu");
            item.PerformClick();
        }

        public static object Field(object target, string name)
        {
            FieldInfo field = null;
            for (Type type = target.GetType(); field == null && type != null; type = type.BaseType)
                field = type.GetField(name, All);
            return field.GetValue(target);
        }

        public static object Call(object target, string method, params object[] arguments)
        {
            try
            {
                return target.GetType().GetMethod(method, All).Invoke(target, arguments);
            }
            catch (TargetInvocationException e)
            {
                throw new InvalidOperationException(method + " failed", e.InnerException);
            }
        }
    }
}
