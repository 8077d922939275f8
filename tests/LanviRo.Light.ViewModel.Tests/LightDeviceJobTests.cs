using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using LanviRo.Light.Command;
using LanviRo.Model.Implementation;
using LanviRo.Model.Interfaces;
using Solbenex.Components.Common;
using Solbenex.Components.Device;
using Solbenex.Repository;
using LanviRo.Tests;
using Xunit;

namespace LanviRo.Light.ViewModel.Tests
{
    /// <summary>
    /// Light's device jobs (connect, scan, pair, unpair, device options, sync and import pages),
    /// each through the view model or command the window or tray menu binds, on the real model.
    /// </summary>
    [Collection("Light")]
    public class LightDeviceJobTests : IClassFixture<PhoneApp>
    {
        private readonly LightFixture fixture;

        public LightDeviceJobTests(LightFixture fixture, PhoneApp phone)
        {
            this.fixture = fixture;
            // The phone holds one song.
            phone.Music["song.mp3"] = null;
        }

        /// <summary>
        /// Runs the test thread's dispatcher, as the window's would, until done holds (posting at the
        /// view models' priority, as LightSyncJobTests.PumpUntil does).
        /// </summary>
        private static bool PumpUntil(Func<bool> done)
        {
            return LightFixture.WaitFor(() =>
            {
                var frame = new DispatcherFrame();
                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => frame.Continue = false));
                Dispatcher.PushFrame(frame);
                return done();
            });
        }

        /// <summary>
        /// The phone as the model reports it, connected by its address as the connect window does.
        /// </summary>
        private IDevice ConnectPhone()
        {
            Func<IDevice> find = () => fixture.Model.DeviceManager.ConnectedDevices.FirstOrDefault(device => device.Id == "127.0.0.1");
            fixture.Model.DeviceManager.LoadConnectedDevices();
            if (find() == null)
                Assert.True(fixture.Model.DeviceManager.ConnectDntpDevice(IPAddress.Loopback));
            Assert.True(LightFixture.WaitFor(() => find() != null), "the phone did not arrive");
            return find();
        }

        private void Pair(IDevice phone)
        {
            var paired = new ManualResetEventSlim();
            phone.Authenticate("1234", (device, error) => paired.Set());
            Assert.True(paired.Wait(30000) && phone.IsAuthenticated, "the phone was not paired");
        }

        [Fact]
        public void ManualConnectConnectsThePhoneAndIsOfferedItsAddressNextTime()
        {
            fixture.Model.DeviceManager.LoadConnectedDevices();
            var command = new ShowAirSyncConnectCommand(ip => { });
            bool enabled = command.CanExecute(null);

            // What the connect window's ConnectDeviceCommand runs once the address is typed (its
            // view model keeps a WPF icon, so Mono can't load it).
            IDevice phone = ConnectPhone();
            if (phone.IsAuthenticated)
                phone.DeAuthenticate();
            fixture.Model.UserPreferences.LastValidManualConnectIP = "127.0.0.1";
            fixture.Model.UserPreferences.SaveAndNotifyIfDirty();
            string offered = null;
            new ShowAirSyncConnectCommand(ip => offered = ip).Execute(null);

            Assert.True(enabled);
            // Listed under the name the phone app gives.
            Assert.Equal("Pat's Phone", phone.Name);
            Assert.False(phone.IsAuthenticated);
            Assert.Equal("127.0.0.1", offered);
        }

        [Fact]
        public void ScanMenuItemIsOffWhileAScanRuns()
        {
            fixture.Model.DeviceManager.LoadConnectedDevices();
            var command = new ScanForDevicesCommand(Dispatcher.CurrentDispatcher);
            var started = new ManualResetEventSlim();
            var stopped = new ManualResetEventSlim();
            bool offWhileScanning = true;
            // Read while the scan's start is announced: here no subnet is walked, so the scan may
            // end as soon as it has started.
            EventHandler onStarted = (sender, e) =>
            {
                offWhileScanning = command.CanExecute(null);
                started.Set();
            };
            fixture.Model.DeviceManager.DntpScanStarted += onStarted;
            fixture.Model.DeviceManager.DntpScanStopped += (sender, e) => stopped.Set();

            command.Execute(null);
            Assert.True(started.Wait(30000), "no scan started");
            fixture.Model.DeviceManager.DntpScanStarted -= onStarted;
            fixture.Model.DeviceManager.StopScanForDntpDevices();
            Assert.True(stopped.Wait(60000), "the scan did not stop");

            Assert.False(offWhileScanning);
            Assert.True(LightFixture.WaitFor(() => command.CanExecute(null)));
        }

        [Fact]
        public void PasscodeEnteredOnThePairingPagePairsThePhone()
        {
            IDevice phone = ConnectPhone();
            if (phone.IsAuthenticated)
                phone.DeAuthenticate();
            var viewModel = new AirSyncAuthViewModel(phone, Dispatcher.CurrentDispatcher);
            bool authorized = false;
            viewModel.Authorized += (sender, e) => authorized = true;

            viewModel.StartAuthCommand.Execute("1234");
            Assert.True(PumpUntil(() => !viewModel.IsAuthenticating));

            Assert.True(authorized, viewModel.AuthMessage);
            Assert.False(viewModel.DisplayError);
            Assert.True(phone.IsAuthenticated);
        }

        [Fact]
        public void PhoneConnectedByAddressIsAskedForItsPasscodeAndAWrongOneShowsTheInvalidPasscodeMessage()
        {
            IDevice phone = ConnectPhone();
            if (phone.IsAuthenticated)
                phone.DeAuthenticate();
            // The device window's check for its passcode page (DeviceViewModel.IsDntp and
            // RequiresAuth; that view model keeps WPF images, so Mono can't load it).
            bool passcodePageDue = phone.Application == ApplicationProtocol.Airsync && !phone.IsAuthenticated;
            var viewModel = new AirSyncAuthViewModel(phone, Dispatcher.CurrentDispatcher);

            viewModel.StartAuthCommand.Execute("9999");
            Assert.True(PumpUntil(() => !viewModel.IsAuthenticating));

            Assert.Equal("Pat's Phone", phone.Name);
            Assert.True(passcodePageDue);
            Assert.True(viewModel.DisplayError);
            Assert.Equal(Properties.Resources.AuthMessageInvalidPasscode, viewModel.AuthMessage);
            Assert.False(phone.IsAuthenticated);
        }

        [Fact]
        public void UnpairOnTheDevicePageForgetsThePhonesToken()
        {
            IDevice phone = ConnectPhone();
            Pair(phone);
            var viewModel = new DeviceSettingsViewModel(phone);
            bool couldUnpair = viewModel.CanUnpair;

            viewModel.UnpairCommand.Execute(null);

            Assert.True(couldUnpair);
            Assert.True(LightFixture.WaitFor(() => !phone.IsAuthenticated), "the phone is still paired");
            Assert.False(new DeviceSettingsViewModel(phone).UnpairCommand.CanExecute(null));
        }

        [Fact]
        public void DeviceOptionsAreSavedWithTheDeviceAndReadBackOnTheNextConnect()
        {
            string folder;
            IDevice stick = fixture.ConnectStick(out folder);
            var viewModel = new DeviceSettingsViewModel(stick);
            viewModel.ShowOnConnect = !viewModel.ShowOnConnect;
            viewModel.SyncOnConnect = true;
            viewModel.OptimizeAudio = false;
            bool shown = viewModel.ShowOnConnect;

            // As the window's SaveSyncSettingsCommand saves them when it loses focus, off its thread.
            Task.Run(() => new SaveSyncSettingCommand(stick).Execute()).Wait();
            // What the next connect reads from the device when the local copy is missing.
            ISyncSettings onDevice = new RecordStorageSerializer((IRecordStorage)stick.MediaRepository).Get<ISyncSettings>(fixture.Model.User.Id);

            Assert.Equal(shown, onDevice.AutoShow);
            Assert.True(onDevice.AutoSync);
            Assert.False(onDevice.TranscodeMusic);
        }

        [Fact]
        public void SongsInAnImportFolderPickedForMusicJoinTheLibrary()
        {
            string picked = fixture.NewFolder("picked");
            LightFixture.WriteMp3(picked, "p.mp3", "Picked Song", "Picked Artist", "Picked Album");
            var observer = new LibraryObserver(Dispatcher.CurrentDispatcher);
            observer.Start(new BalloonErrorCommand((title, message) => { }));
            // The launch's library update, after which the observer hands folder changes on.
            ((PersistentMediaLibraryModel)fixture.Model.MediaLibrary).UpdateDatabase();

            // What the music page's AddPathCommand runs, off the window's thread, for a picked folder.
            Task.Run(() =>
            {
                fixture.Model.UserPreferences.SetLibrarySource(MediaType.Audio, picked);
                fixture.Model.UserPreferences.SaveAndNotifyIfDirty();
            }).Wait();
            bool imported = LightFixture.WaitFor(() => fixture.Model.MediaLibrary.GetFilteredMedia(
                new Predicate<IMedia>[] { media => media.Title == "Picked Song" }, null, null).Any());
            observer.Cleanup();

            Assert.Equal(picked, fixture.Model.UserPreferences.GetLibrarySourcesFor(MediaType.Audio)[0].Path);
            Assert.True(imported, "the song in the picked folder was not imported");
        }
    }
}
