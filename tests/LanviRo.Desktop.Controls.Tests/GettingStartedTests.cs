/*
 * Checks that a getting-started page is looked up by a device GUID string. The one found for
 * WifiDeviceGuid must be an AirSyncGettingStarted that can be shown, updated, switched to progress
 * and drawn inside a form, and an unknown GUID must give null.
 */
using System.Drawing;
using System.Windows.Forms;
using LanviRo.GettingStarted;
using Xunit;

namespace LanviRo.Desktop.Controls.Tests
{
    public class GettingStartedTests
    {
        private const string WifiDeviceGuid = "D80CC691-5E6F-40c9-8969-62631D44738D";

        [Fact]
        public void WifiDevicePluginIsFoundByItsAttributeAndShows()
        {
            // The constant is mixed case but is passed lower-cased, so the match against the
            // plugin's attribute must not depend on letter case.
            GettingStartedControl page = GettingStartedPluginManager.LoadGettingStartedPlugin(WifiDeviceGuid.ToLowerInvariant());
            Assert.IsType<AirSyncGettingStarted>(page);

            using (var form = new Form { ClientSize = new Size(800, 600) })
            {
                form.Controls.Add(page);
                form.Show();
                page.UpdateText("SCANNINGKEY", string.Empty);
                page.ShowProgress();
                using (var bitmap = new Bitmap(page.Width, page.Height))
                {
                    page.DrawToBitmap(bitmap, new Rectangle(Point.Empty, page.Size));
                }
                // After being added and shown, the page must take the form's whole 800x600 client
                // area.
                Assert.Equal(form.ClientSize, page.Size);
            }
        }

        [Fact]
        public void UnknownDeviceHasNoGettingStartedPage()
        {
            Assert.Null(GettingStartedPluginManager.LoadGettingStartedPlugin("00000000-0000-0000-0000-000000000000"));
        }
    }
}
