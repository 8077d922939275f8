using System;
using System.Windows.Forms;
using LanviRo.Desktop.Controllers;
using LanviRo.Desktop.Forms;
using LanviRo.Desktop.Interfaces;
using LanviRo.Desktop.Views;
using LanviRo.Model.Interfaces;
using Ninject.Core;
using Xunit;

namespace LanviRo.Desktop.Forms.Tests
{
    /// <summary>
    /// Preferences and sharing jobs (J12, J13): the preferences dialog from the Edit menu, saved
    /// and closed, its settings read back, and UPnP sharing turned on from its sharing page.
    /// </summary>
    [Collection("Desktop")]
    public class PreferenceJobTests
    {
        private readonly DesktopFixture fixture;

        public PreferenceJobTests(DesktopFixture fixture)
        {
            this.fixture = fixture;
        }

        private IUserPreferencesModel Preferences
        {
            get { return fixture.Model.UserPreferences; }
        }

        /// <summary>
        /// Runs the opening work and returns the preferences dialog it asks the main view to show
        /// modally (DialogManager's place), which stays open.
        /// </summary>
        private PreferencesView Open(Action open)
        {
            PreferencesView shown = null;
            ContentContainer main = fixture.OnUi(() => (ContentContainer)fixture.Kernel.Get<IMainFormView>());
            ShowDialogHandler handler = (sender, e) =>
            {
                shown = (PreferencesView)sender;
                return DialogResult.None;
            };
            main.ShowModal += handler;
            fixture.OnUi(open);
            main.ShowModal -= handler;
            Assert.NotNull(shown);
            return shown;
        }

        /// <summary>
        /// Clicks Save and waits for the dialog to ask the main view to close it.
        /// </summary>
        private void SaveAndClose(PreferencesView view)
        {
            bool closed = false;
            ContentContainer main = fixture.OnUi(() => (ContentContainer)fixture.Kernel.Get<IMainFormView>());
            EventHandler handler = (sender, e) => closed |= sender == view;
            main.CloseDialog += handler;
            fixture.OnUi(() => ((Button)JobSteps.Field(view, "saveButton")).PerformClick());
            bool done = DesktopFixture.WaitFor(() => closed, 10000);
            main.CloseDialog -= handler;
            Assert.True(done, "the preferences dialog did not close");
        }

        [Fact]
        public void J12_PreferencesFromTheEditMenu_SaveClosesAndTheSettingsReadBack()
        {
            JobSteps.WaitForLibrary(fixture);
            TopMenuView menu = JobSteps.Menu(fixture);
            bool scanITunes = !Preferences.DontScanITunes;

            PreferencesView view = Open(() => JobSteps.Click(menu, "myPreferencesMenuItem"));
            Assert.Equal(scanITunes, fixture.OnUi(() => view.ScanITunesChecked));
            fixture.OnUi(() => view.ScanITunesChecked = !scanITunes);
            SaveAndClose(view);

            Assert.Equal(scanITunes, Preferences.DontScanITunes);
            PreferencesView again = Open(() => JobSteps.Click(menu, "myPreferencesMenuItem"));
            Assert.Equal(!scanITunes, fixture.OnUi(() => again.ScanITunesChecked));
        }

        [Fact]
        public void J13_SharingTurnedOnInThePreferences_StartsTheUPnPServerUnderTheGivenName()
        {
            JobSteps.WaitForLibrary(fixture);
            UPnPController sharing = fixture.Kernel.Get<UPnPController>();
            sharing.Start();

            // Edit > Preferences with Shift held shows the sharing page.
            PreferencesView view = Open(() => fixture.Kernel.Get<PreferencesController>().Start(true));
            fixture.OnUi(() =>
            {
                ((CheckBox)JobSteps.Field(view.UpnpPrefView, "chkShare")).Checked = true;
                ((TextBox)JobSteps.Field(view.UpnpPrefView, "txtName")).Text = "Den library";
            });
            SaveAndClose(view);

            Assert.True(Preferences.ShareOverUpnp);
            Assert.True(DesktopFixture.WaitFor(() => sharing.IsStarted), "sharing did not start");
            object server = JobSteps.Field(sharing, "server");
            Assert.Equal(true, server.GetType().GetProperty("IsRunning").GetValue(server, null));
            Assert.Equal("Den library", server.GetType().GetProperty("FriendlyName").GetValue(server, null));
        }
    }
}
