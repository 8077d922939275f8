using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using Infragistics.Win.UltraWinTree;
using LanviRo.Desktop.Classes;
using LanviRo.Desktop.Controllers;
using LanviRo.Desktop.Forms.Views;
using LanviRo.Desktop.Interfaces;
using LanviRo.Desktop.Views;
using LanviRo.Model.Interfaces;
using Ninject.Core;
using Solbenex.Components.Common;
using LanviRo.Tests;
using Xunit;
using Resources = LanviRo.Desktop.Forms.Properties.Resources;

namespace LanviRo.Desktop.Forms.Tests
{
    /// <summary>
    /// Wi-Fi device jobs (J20, J21, J22) from the File menu, the sidebar's device group and the
    /// device pages down to the phone app listening on 127.0.0.1.
    /// </summary>
    [Collection("Desktop")]
    public class WiFiJobTests : IClassFixture<BrandProfile>, IClassFixture<PhoneApp>
    {
        private const string PhoneId = "127.0.0.1";

        private static bool devicesStarted;

        private readonly DesktopFixture fixture;

        public WiFiJobTests(DesktopFixture fixture, BrandProfile brand, PhoneApp phone)
        {
            this.fixture = fixture;
        }

        private ContentContainer Main
        {
            get { return fixture.OnUi(() => (ContentContainer)fixture.Kernel.Get<IMainFormView>()); }
        }

        private object CurrentView
        {
            get { return fixture.OnUi(() => JobSteps.Field(fixture.Kernel.Get<IViewManager>(), "lastVisibleView")); }
        }

        /// <summary>
        /// The main view in the window, with its device group started by the kernel's
        /// SideBarDeviceController as ContentContainer.LoadDeviceSideBar does (once); returns the
        /// sidebar tree the controller fills.
        /// </summary>
        private UltraTree StartDevices()
        {
            UltraTree tree = fixture.OnUi(() =>
            {
                ContentContainer main = (ContentContainer)fixture.Kernel.Get<IMainFormView>();
                Type type = typeof(Sidebar).Assembly.GetType("LanviRo.Desktop.Controllers.SideBarDeviceController");
                object controller = typeof(IKernel).GetMethod("Get", Type.EmptyTypes).MakeGenericMethod(type).Invoke(fixture.Kernel, null);
                if (!devicesStarted)
                {
                    main.Dock = DockStyle.Fill;
                    fixture.Host.Controls.Add(main);
                    JobSteps.Call(controller, "Start");
                    devicesStarted = true;
                }
                return (UltraTree)JobSteps.Field(JobSteps.Field(controller, "sidebarDeviceView"), "sideBarTree");
            });
            Assert.True(DesktopFixture.WaitFor(() => fixture.Model.DeviceManager.IsLoaded), "the devices did not load");
            return tree;
        }

        /// <summary>
        /// The phone as the sidebar lists it, connected by its address as the connect dialog does.
        /// </summary>
        private IDevice ConnectPhone(UltraTree tree)
        {
            if (fixture.Model.DeviceManager.ConnectedDevices.All(device => device.Id != PhoneId))
                Assert.True(fixture.Model.DeviceManager.ConnectDntpDevice(IPAddress.Loopback));
            Assert.True(DesktopFixture.WaitFor(() => fixture.OnUi(() => tree.GetNodeByKey(PhoneId)) != null), "the phone is not listed");
            return fixture.Model.DeviceManager.ConnectedDevices.Single(device => device.Id == PhoneId);
        }

        /// <summary>
        /// Makes a new folder appear as a USB phone of a model no profile names (maker "Acme",
        /// product "K1") and returns it once the sidebar lists it.
        /// </summary>
        private IDevice ConnectUnknownPhone(UltraTree tree)
        {
            string folder = Path.Combine(fixture.Root, "phone-" + Guid.NewGuid().ToString("N"));
            string staging = fixture.NewFolder("staging");
            Directory.CreateDirectory(Path.Combine(staging, "Music"));
            Environment.SetEnvironmentVariable("LANVIRO_MSC_VENDOR", "Acme");
            Environment.SetEnvironmentVariable("LANVIRO_MSC_PRODUCT", "K1");
            Environment.SetEnvironmentVariable("LANVIRO_MSC_FOLDER", folder);
            Directory.Move(staging, folder);
            IDevice phone = null;
            Assert.True(DesktopFixture.WaitFor(() => (phone = fixture.Model.DeviceManager.ConnectedDevices.FirstOrDefault(device => device.Id != PhoneId)) != null
                && fixture.OnUi(() => tree.GetNodeByKey(phone.Id)) != null), "the USB phone is not listed");
            return phone;
        }

        /// <summary>
        /// The user picks the device's node in the sidebar.
        /// </summary>
        private void Select(UltraTree tree, IDevice device)
        {
            fixture.OnUi(() =>
            {
                tree.ActiveNode = null;
                ((Sidebar)tree.Parent).SelectNode(tree.GetNodeByKey(device.Id));
            });
        }

        /// <summary>
        /// Shows a dialog the main view is asked to show modally in a window of its own, as
        /// DialogManager does, and lets the user act once it is shown; the window closes when the
        /// main view is asked to close the dialog.
        /// </summary>
        private DialogResult ShowModal(DTDialogBase dialog, Action act)
        {
            ContentContainer main = (ContentContainer)fixture.Kernel.Get<IMainFormView>();
            using (Form window = new Form { Text = dialog.Title, ClientSize = dialog.Size, ShowInTaskbar = false })
            using (System.Windows.Forms.Timer giveUp = new System.Windows.Forms.Timer { Interval = 30000 })
            {
                EventHandler close = (sender, e) =>
                {
                    if (sender == dialog)
                        window.BeginInvoke((MethodInvoker)window.Close);
                };
                main.CloseDialog += close;
                window.Controls.Add(dialog);
                window.Shown += delegate
                {
                        act();
                };
                giveUp.Tick += delegate { window.Close(); };
                giveUp.Start();
                try
                {
                    return window.ShowDialog();
                }
                finally
                {
                    main.CloseDialog -= close;
                }
            }
        }

        /// <summary>
        /// The user opens Add Wi-Fi Device from the file menu and acts on the dialog once it is shown.
        /// </summary>
        private void OnConnectDialog(Action<AirSyncDialog> act)
        {
            TopMenuView menu = JobSteps.Menu(fixture);
            ShowDialogHandler user = (sender, e) => ShowModal((DTDialogBase)sender, () => act((AirSyncDialog)sender));
            ContentContainer main = Main;
            main.ShowModal += user;
            try
            {
                fixture.OnUi(() => JobSteps.Click(menu, "airSyncMenuItem"));
            }
            finally
            {
                main.ShowModal -= user;
            }
        }

        /// <summary>
        /// The user types the phone's address into the dialog's four boxes.
        /// </summary>
        private static void EnterPhoneAddress(AirSyncDialog shown)
        {
            string[] parts = PhoneId.Split('.');
            for (int i = 0; i < parts.Length; i++)
                ((TextBox)JobSteps.Field(shown, "ip" + (i + 1))).Text = parts[i];
        }

        /// <summary>
        /// Space pressed and let go on the focused button.
        /// </summary>
        private static void PressSpace(AirSyncDialog shown, string buttonName)
        {
            Button button = (Button)JobSteps.Field(shown, buttonName);
            button.Focus();
            JobSteps.Call(button, "OnKeyDown", new KeyEventArgs(Keys.Space));
            JobSteps.Call(button, "OnKeyUp", new KeyEventArgs(Keys.Space));
        }

        [Fact]
        public void J20_AddAirSyncDeviceFromTheFileMenu_ConnectsThePhoneByItsAddressAndListsIt()
        {
            UltraTree tree = StartDevices();
            AirSyncDialog shown = null;
            OnConnectDialog(dialog =>
            {
                shown = dialog;
                EnterPhoneAddress(dialog);
                ((Button)JobSteps.Field(dialog, "connectButton")).PerformClick();
            });

            Assert.NotNull(shown);
            Assert.Equal(PhoneId, fixture.Model.UserPreferences.LastValidManualConnectIP);
            Assert.True(DesktopFixture.WaitFor(() => fixture.OnUi(() => tree.GetNodeByKey(PhoneId)) != null), "the phone is not listed");
        }

        [Fact]
        public void J20_SpaceOnTheConnectDialogsCancel_ClosesItOnce()
        {
            StartDevices();
            int closes = 0;
            EventHandler counted = (sender, e) =>
            {
                if (sender is AirSyncDialog)
                    closes++;
            };
            ContentContainer main = Main;
            main.CloseDialog += counted;
            try
            {
                OnConnectDialog(dialog => PressSpace(dialog, "cancelButton"));
            }
            finally
            {
                main.CloseDialog -= counted;
            }

            Assert.Equal(1, closes);
        }

        [Fact]
        public void J20_SpaceOnTheConnectDialogsConnect_ConnectsOnce()
        {
            StartDevices();
            int connects = 0;
            OnConnectDialog(dialog =>
            {
                dialog.ConnectClicked += delegate { connects++; };
                EnterPhoneAddress(dialog);
                PressSpace(dialog, "connectButton");
            });

            Assert.Equal(1, connects);
        }

        [Fact]
        public void J21_PasscodeOnThePhonesPage_PairsItAndLogOutInTheSidebarUnpairsIt()
        {
            UltraTree tree = StartDevices();
            IDevice phone = ConnectPhone(tree);
            if (phone.IsAuthenticated)
                phone.DeAuthenticate();
            Sidebar sidebar = fixture.OnUi(() => (Sidebar)tree.Parent);

            // The user picks the unpaired phone in the sidebar, types its passcode and logs in.
            Select(tree, phone);
            DeviceAuthenticationView page = Assert.IsType<DeviceAuthenticationView>(CurrentView);
            fixture.OnUi(() =>
            {
                ((TextBox)JobSteps.Field(page, "txtPasscode")).Text = "1234";
                ((Button)JobSteps.Field(page, "btnAuthenticate")).PerformClick();
            });
            Assert.True(DesktopFixture.WaitFor(() => CurrentView is ISyncDeviceView), "the phone's sync page did not follow");
            bool paired = phone.IsAuthenticated;
            string status = fixture.OnUi(() => ((Label)JobSteps.Field(page, "lblStatus")).Text);

            // Log out, the phone node's context menu item.
            fixture.OnUi(() =>
            {
                JobSteps.Call(sidebar, "ShowDeviceNodeContextMenu", tree.GetNodeByKey(PhoneId));
                tree.ContextMenuStrip.Items.Cast<ToolStripItem>().Single(item => item.Text == Resources.WifiDeviceLogout).PerformClick();
            });

            Assert.True(paired);
            Assert.Equal(Resources.AirSyncAuthScreenSuccess, status);
            Assert.False(phone.IsAuthenticated);
        }

        [Fact]
        public void J22_UnknownPhoneNamedByItsBrandOnItsPage_IsIdentified()
        {
            UltraTree tree = StartDevices();
            IDevice phone = ConnectUnknownPhone(tree);
            bool knownBefore = phone.DeviceInformation.Identifiable;
            Select(tree, phone);
            ISyncDeviceView page = Assert.IsAssignableFrom<ISyncDeviceView>(CurrentView);
            Control panel = (Control)page.DeviceConfirmationView;

            // The page's question for a device it can't identify (what the controller shows in
            // the Japanese setting), answered with the phone's brand.
            fixture.OnUi(() =>
            {
                JobSteps.Call(fixture.Kernel.Get<SyncDeviceController>(), "ShowUnknownDeviceOptions");
                ((ComboBox)JobSteps.Field(panel, "cmbBrand")).SelectedItem = "Acme";
                ((Button)JobSteps.Field(panel, "btnSelectPhone")).PerformClick();
            });

            Assert.False(knownBefore);
            Assert.True(phone.DeviceInformation.Identifiable);
            Assert.Equal("Acme", phone.DeviceInformation.Adapter.Brand);
            Assert.Equal("Acme phone", fixture.OnUi(() => page.ConnectedDeviceName));
            Assert.False(fixture.OnUi(() => panel.Visible));
        }
    }
}
