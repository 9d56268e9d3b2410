/*
 * Tests discovery through DiscoveryManager, the list filter, marking a device on another subnet
 * from a background thread, applying network settings with a right and a wrong password, selection
 * for the main window, and a parallel bulk update. The fixture starts two Enbc devices and a third
 * with ID 0x12345678, which the scan is expected to leave out. The constructor makes a fresh
 * manager with Enip2M, Enbc and FDD as the known models, then scans Ethernet for each test.
 * Settings applied in one test change the devices' state for later ones.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using PelroLia.Devices;
using PelroLia.Discovery;
using Xunit;
using static PelroLia.LocaleBase;

namespace PelroLia.Tests
{
    public sealed class DiscoveryFixture : IDisposable
    {
        public readonly StandIn StandIn;

        public DiscoveryFixture()
        {
            var enbc = new Enbc();
            // Both devices are specified with the same Enbc model. The third is a raw spec string
            // with no password.
            StandIn = new StandIn(
                StandIn.Spec(enbc, "d1", 6001, 0x61, "10.77.0.61", "password=p1"),
                StandIn.Spec(enbc, "d2", 6002, 0x62, "10.77.0.62", "password=p2"),
                "name=unknown,id=0x12345678,serial=6003,mac=02:00:00:00:00:63,ip=10.77.0.63,mask=255.255.255.0,gw=10.77.0.1");
        }

        public void Dispose() => StandIn.Dispose();
    }

    /// <summary>
    /// Discovery (J19), applying network settings (J20), selecting a device for the main window
    /// (J23) and the bulk update (J24), through DiscoveryManager and the device view models.
    /// </summary>
    [Collection("program")]
    public class DiscoveryTests : IClassFixture<DiscoveryFixture>
    {
        readonly StandIn _standIn;
        readonly RecordingStatus _status = new RecordingStatus();
        readonly DiscoveryManager _manager;

        public DiscoveryTests(DiscoveryFixture fixture)
        {
            _standIn = fixture.StandIn;
            // A new manager per test means a fresh scan that sees any settings an earlier test
            // applied.
            _manager = new DiscoveryManager(new List<BaseDevice> { new Enip2M(), new Enbc(), new FDD() }) { Status = _status };
            _manager.DiscoveryEth();
        }

        /// <summary>
        /// The adapter entry that has a network interface; Single fails if there are none or
        /// several.
        /// </summary>
        DiscoveryInterface Adapter => _manager.Interfaces.Single(x => x.NetworkInterface != null);

        /// <summary>
        /// Looks a device up by serial in the current list; Single throws if the filter hides it or
        /// it appears twice.
        /// </summary>
        DiscoveryDevice Device(uint serial) => Adapter.Devices.Single(x => x.EthDevice.SerialNumber == serial);

        [Fact]
        public void ScanListsTheKnownDevicesOnceEachUnderTheAdapter()
        {
            Assert.Equal("veth0", Adapter.Name);
            Assert.Equal(new uint[] { 6001, 6002 }, Adapter.Devices.Select(x => x.EthDevice.SerialNumber).OrderBy(x => x));
            Assert.All(Adapter.Devices, x => Assert.IsType<Enbc>(x.Device));
            Assert.All(Adapter.Devices, x => Assert.True(x.SupportedDevice));
            Assert.Contains(Adapter.Descriptions, x => x.Value?.ToString() == "10.77.0.1");

            var filterErrors = 0;
            _manager.FilterError += (s, e) => filterErrors++;
            // "6002" keeps one device. "(" raises FilterError once and leaves the list as the last
            // valid filter made it.
            _manager.Filter = "6002";
            Assert.Equal(6002u, Adapter.Devices.Single().EthDevice.SerialNumber);
            _manager.Filter = "(";
            Assert.Equal(1, filterErrors);
            Assert.Single(Adapter.Devices);
        }

        [Fact]
        public void DeviceOnAnotherSubnetIsMarkedOnTheWindowsThread()
        {
            var found = Device(6001);
            Assert.False(found.IsDifferentSubnet);
            using (var window = new System.Windows.Forms.Form())
            {
                // Reading Handle creates the window's handle on this thread, giving the view model
                // this thread to raise its events on.
                _ = window.Handle;
                var view = new DiscoveryDeviceViewModel(found, window);
                Thread raisedOn = null;
                view.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(view.IsDifferentSubnet)) raisedOn = Thread.CurrentThread; };

                // As the rescan after applying settings does, on its own thread. The adapter also
                // has an IPv6 link-local address, whose IPv4 mask is empty.
                var moved = found.EthDevice;
                new Thread(() => found.Update(new Interfaces.NetworkDevice { Id = moved.Id, SerialNumber = moved.SerialNumber, MacAddress = moved.MacAddress,
                    IPAddress = IPAddress.Parse("10.78.0.61"), SubnetMask = moved.SubnetMask, Gateway = moved.Gateway })).Start();

                // Pumps for up to 5000 ms until the event has been raised. The event must arrive
                // on this thread, not on the one that called Update.
                Assert.True(MainWindowFixture.Pump(() => raisedOn != null, 5000));
                Assert.True(found.IsDifferentSubnet);
                Assert.Same(Thread.CurrentThread, raisedOn);
            }
        }

        bool Apply(DiscoveryDevice device, string password)
        {
            // Each call adds its own handler and locals, so a second Apply in one test leaves the
            // first call's result alone.
            var done = new ManualResetEventSlim();
            var success = false;
            _manager.NetworkSettingsApplied += (s, e) => { success = e.Success; done.Set(); };
            _manager.ApplyNetworkSettings(device, password);
            // Waits up to 20 s; a timeout fails the test rather than returning false.
            Assert.True(done.Wait(20000));
            return success;
        }

        [Fact]
        public void NetworkSettingsAreAppliedWithThePassword()
        {
            var device = Device(6002);
            device.EthDevice.IPAddress = IPAddress.Parse("10.77.0.72");
            // With p2, the new address reaches d2's state, and the rescan lists the device at
            // 10.77.0.72.
            Assert.True(Apply(device, "p2"));

            Assert.Equal(string.Format(Locale.Discovery.ApplyNetworkSettingsSuccessFormat, device.Device.FullName), _status.Messages.Last());
            Assert.Equal("10.77.0.72", _standIn.State("d2")["ip"]);
            Assert.Contains(Adapter.Devices, x => x.EthDevice.IPAddress.ToString() == "10.77.0.72");

            var other = Device(6001);
            other.EthDevice.IPAddress = IPAddress.Parse("10.77.0.71");
            Assert.False(Apply(other, "wrong"));
            Assert.Equal(Locale.Discovery.WrongPasswordMessage, _status.Errors.Last());
            Assert.Equal("10.77.0.61", _standIn.State("d1")["ip"]);
        }

        [Fact]
        public void RefusedSettingsGoBackInTheDevicesRow()
        {
            var view = new DiscoveryDeviceViewModel(Device(6001), new DirectInvoke());
            view.IPAddress = IPAddress.Parse("10.77.0.79");
            // The password dialog of Apply is answered with a wrong password.
            var timer = new System.Windows.Forms.Timer { Interval = 200 };
            // Ticks every 200 ms on this thread's message loop until a PasswordForm is open. Then
            // it stops itself, enters the wrong password and clicks OK.
            timer.Tick += (s, e) =>
            {
                var dialog = System.Windows.Forms.Application.OpenForms.OfType<PelroLia.Forms.PasswordForm>().FirstOrDefault();
                if (dialog == null) return;
                timer.Stop();
                dialog.Password = "wrong";
                ((System.Windows.Forms.Button)dialog.Controls.Find("okButton", true).Single()).PerformClick();
            };
            timer.Start();

            view.Apply(_manager);

            // Once the device refuses, the row's address returns to the scanned 10.77.0.61.
            Assert.True(SpinWait.SpinUntil(() => view.IPAddress.ToString() == "10.77.0.61", 20000));
            Assert.Equal(Locale.Discovery.WrongPasswordMessage, _status.Errors.Last());
        }

        [Fact]
        public void SelectingHandsTheDeviceOnUnlessEditsArePending()
        {
            DiscoveryDevice selected = null;
            _manager.DeviceSelected += (s, e) => selected = e.Discovery;
            var view = new DiscoveryDeviceViewModel(Device(6001), new DirectInvoke());

            // An edited but unapplied address blocks Select, so DeviceSelected is not raised.
            // Refresh drops the edit, and the next Select hands on the same DiscoveryDevice.
            view.IPAddress = IPAddress.Parse("10.77.0.99");
            view.Select(_manager);
            Assert.Null(selected);

            view.Refresh();
            view.Select(_manager);
            Assert.Same(Device(6001), selected);
        }

        [Fact]
        public void BulkUpdateFlashesEveryTickedDevice()
        {
            // 3000 bytes at 65 KiB; byte i holds i/3, so bytes 0-2 are 0 and bytes 3-5 are 1.
            var image = new Dictionary<uint, byte[]> { [65 * 1024] = Enumerable.Range(0, 3000).Select(i => (byte)(i / 3)).ToArray() };
            var path = Mhx.Write(Path.Combine(Mhx.TempDir(), "fw.mhx"), new Enbc().ID, 0x02000000, image, 512, 64);
            var views = Adapter.Devices.Select(x => new DiscoveryDeviceViewModel(x, new DirectInvoke())).ToList();

            // Each row gets its own Operation, and the two devices are flashed in parallel.
            Parallel.ForEach(views, view => view.Program(new Operation(), path));

            Assert.All(views, x => Assert.Equal(Locale.MainForm.SuccessAllOperations, x.Message));
            foreach (var name in new[] { "d1", "d2" })
                Assert.Equal(image[65 * 1024], File.ReadAllBytes(_standIn.FlashPath(name)).Skip(65 * 1024).Take(3000));

            // A second run with the file gone shows its error, not the first run's success.
            File.Delete(path);
            Parallel.ForEach(views, view => view.Program(new Operation(), path));

            // Each row's message is cleared and its error is FileNotFound.
            Assert.All(views, x => Assert.Equal("", x.Message));
            Assert.All(views, x => Assert.Equal(Locale.BaseDevice.FileNotFound, x.ErrorMessage));
        }
    }
}
