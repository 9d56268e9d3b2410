/*
 * Checks Ethernet discovery, the Ethernet host list and remote changes to a unit's network
 * settings. EthernetFixture registers four units: two Enbc units with serials 1001 and 1002 (the
 * first with a NetBIOS name), an EnbcCB and an Enks3MV4, three of them with passwords. Discovery
 * runs on the single available adapter, and each Find call discovers afresh, so the tests read
 * back what a unit reports after SetIP. The last test checks NetworkDeviceComparer on its own
 * values.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using PelroLia.Devices;
using PelroLia.Interfaces;
using PelroLia.ViewModels;
using Xunit;

namespace PelroLia.Tests
{
    public sealed class EthernetFixture : IDisposable
    {
        public readonly Enbc Enbc = new Enbc();
        public readonly EnbcCB Other = new EnbcCB();
        public readonly Enks3MV4 Secure = new Enks3MV4();
        public readonly StandIn StandIn;

        public EthernetFixture()
        {
            StandIn = new StandIn(
                StandIn.Spec(Enbc, "enbc1", 1001, 1, "10.77.0.11", "netbios=GATE1,password=pass1"),
                StandIn.Spec(Enbc, "enbc2", 1002, 2, "10.77.0.12", "password=pass2"),
                StandIn.Spec(Other, "other", 2001, 3, "10.77.0.13"),
                StandIn.Spec(Secure, "secure", 3001, 4, "10.77.0.14", "password=sec"));
            // The status is null here; these tests assert only on return values, exceptions and
            // unit state.
            BootInterfaceBase.InitStaticInterfaces(null, new Operation());
        }

        public void Dispose() => StandIn.Dispose();
    }

    /// <summary>
    /// The Ethernet host list (J3) and changing the network settings of a device (J20) against
    /// the device stand-in.
    /// </summary>
    [Collection("program")]
    public class EthernetTests : IClassFixture<EthernetFixture>
    {
        readonly EthernetFixture _f;

        public EthernetTests(EthernetFixture fixture)
        {
            _f = fixture;
        }

        /// <summary>
        /// Single throws unless exactly one network interface is available, so the tests need a
        /// host with one adapter.
        /// </summary>
        static NetworkInterface Adapter => Network.AvailableInterfaces.Single();

        [Fact]
        public void HostListHoldsTheModelsDevicesOnceEach()
        {
            // Only the Enbc model's IdIP is kept, so UpdateDeviceList returns the two Enbc units
            // and leaves out 2001 and 3001; the order of its result is not asserted, hence the
            // sort.
            BootInterfaceBase.Eth.DeviceIds.Clear();
            BootInterfaceBase.Eth.DeviceIds.Add(_f.Enbc.IdIP);
            var found = BootInterfaceBase.Eth.UpdateDeviceList(false);

            var view = new EthInterfaceViewModel(new DirectInvoke()) { Device = _f.Enbc };

            Assert.Equal(new uint[] { 1001, 1002 }, found.Select(x => x.SerialNumber).OrderBy(x => x));
            // The view model lists the units by address; its SerialNumber follows the first one,
            // 1001.
            Assert.Equal(new[] { "10.77.0.11", "10.77.0.12" }, view.List.Select(x => x.ToString()));
            var first = view.List[0];
            Assert.Equal("255.255.255.0", first.SubnetMask.ToString());
            Assert.Equal("GATE1", first.NetbiosName);
            Assert.Equal(_f.Enbc.IdIP, first.Id);
            Assert.Equal(1001u, view.SerialNumber);
        }

        /// <summary>
        /// Discovers afresh on each call, so a changed address or name is read from the unit rather
        /// than from an earlier object.
        /// </summary>
        NetworkDevice Find(uint serial) => Network.Discover(Adapter).Single(x => x.SerialNumber == serial);

        /// <summary>
        /// Keeps Id, mask and gateway from the discovered unit and changes only the address and the
        /// NetBIOS name.
        /// </summary>
        static NetworkDevice Settings(NetworkDevice device, string ip) => new NetworkDevice
        {
            Id = device.Id,
            IPAddress = IPAddress.Parse(ip),
            SubnetMask = device.SubnetMask,
            Gateway = device.Gateway,
            NetbiosName = "NEWNAME",
        };

        [Fact]
        public void SetIPChangesTheAddressPlainAndSigned()
        {
            var plain = Find(1002);
            Assert.True(Network.SetIP(Adapter, plain.MacAddress, Settings(plain, "10.77.0.22"), "pass2", Encoding.ASCII));
            Assert.Equal("10.77.0.22", Find(1002).IPAddress.ToString());
            Assert.Equal("NEWNAME", Find(1002).NetbiosName);

            var secure = Find(3001);
            Assert.True(Network.SetIP(Adapter, secure.MacAddress, Settings(secure, "10.77.0.24"), "sec", Encoding.ASCII));
            // The Enks3MV4 unit's new address is read from the StandIn's own state under ip.
            Assert.Equal("10.77.0.24", _f.StandIn.State("secure")["ip"]);
        }

        [Fact]
        public void WrongPasswordIsRefusedPlainAndSigned()
        {
            var plain = Find(1001);
            Assert.Throws<PasswordException>(() => Network.SetIP(Adapter, plain.MacAddress, Settings(plain, "10.77.0.31"), "wrong", Encoding.ASCII));
            var secure = Find(3001);
            Assert.Throws<PasswordException>(() => Network.SetIP(Adapter, secure.MacAddress, Settings(secure, "10.77.0.34"), "wrong", Encoding.ASCII));
            // The refused change left 1001 on its original address.
            Assert.Equal("10.77.0.11", Find(1001).IPAddress.ToString());
            // An empty password fails with ArgumentException rather than PasswordException.
            Assert.Throws<ArgumentException>(() => Network.SetIP(Adapter, plain.MacAddress, Settings(plain, "10.77.0.31"), "", Encoding.ASCII));
        }

        [Fact]
        public void ComparerOrdersByAddressAndTakesEqualAddressAndMacAsOne()
        {
            var a = new NetworkDevice { IPAddress = IPAddress.Parse("10.77.0.9"), MacAddress = new MacAddress(2, 0, 0, 0, 0, 1), SerialNumber = 5 };
            var b = new NetworkDevice { IPAddress = IPAddress.Parse("10.77.0.10"), MacAddress = new MacAddress(2, 0, 0, 0, 0, 1), SerialNumber = 1 };
            var a2 = new NetworkDevice { IPAddress = IPAddress.Parse("10.77.0.9"), MacAddress = new MacAddress(2, 0, 0, 0, 0, 1), SerialNumber = 5 };
            // a and a2 share address and MAC, so Distinct keeps one; b has the same MAC but
            // another address and stays.
            var list = new[] { b, a, a2 }.Distinct(NetworkDeviceComparer.Instance).ToList();
            list.Sort(NetworkDeviceComparer.Instance);

            Assert.Equal(new[] { a, b }, list);
            Assert.False(NetworkDeviceComparer.Instance.Equals(a, b));
        }
    }
}
