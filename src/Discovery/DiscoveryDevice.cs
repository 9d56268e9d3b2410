/*
 * Wraps one discovered piece of hardware, reached over USB or through a network adapter, together
 * with the device model it matched. Each public constructor sets the shared fields and then calls
 * the matching Update. Update recomputes the display name, search text and support flag and raises
 * Updated. The network path also rechecks the subnet. The discovery manager caches these objects
 * and calls Update again when the same hardware is seen, so Updated listeners see each refresh.
 */
using RenraZo.Usb;
using PelroLia.Devices;
using PelroLia.Interfaces;
using static PelroLia.LocaleBase;
using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace PelroLia.Discovery
{
    public class DiscoveryDevice
    {
        #region Properties

        public event EventHandler Updated;

        public DiscoveryInterface Interface { get; }
        public BaseDevice Device { get; }
        public UsbDeviceInfo UsbDevice { get; private set; }
        public NetworkDevice EthDevice { get; private set; }
        public bool IPAddressConflict { get; set; }
        public bool IsDifferentSubnet { get; set; }
        public bool SupportedDevice { get; set; }
        public bool FtpAvailable { get; }
        public string FtpUsername { get; }
        public string FtpPassword { get; }
        public string SearchString { get; private set; }
        public string DisplayName { get; private set; }
        public bool ReadyForUpdate { get; set; }
        public string Message { get; set; }
        public string ErrorMessage { get; set; }
        public string Password { get; set; }

        #endregion

        #region Construction
        /// <summary>
        /// Shared by both public constructors. The password starts as the device model's own value
        /// and can be changed afterwards.
        /// </summary>
        protected DiscoveryDevice(BaseDevice device, DiscoveryInterface iface)
        {
            Device = device;
            Interface = iface;
            Password = device.Password;
        }

        public DiscoveryDevice(UsbDeviceInfo info, BaseDevice device) : this(device, DiscoveryInterface.UsbInterface)
        {
            Update(info);
        }

        public DiscoveryDevice(NetworkDevice info, BaseDevice device, DiscoveryInterface iface) : this(device, iface)
        {
            // FTP details are set only when the model reports FTP support; otherwise FtpAvailable
            // stays false and BrowseFtp returns at once.
            if (device.FtpAvailable)
            {
                FtpAvailable = true;
                FtpUsername = "admin";
                FtpPassword = "admin";
            }
            Update(info);
        }
        #endregion

        #region Methods

        public void Update(UsbDeviceInfo info)
        {
            UsbDevice = info;
            // Support depends on whether the model lists USB among its boot interfaces, so a
            // device found over USB can still count as unsupported.
            SupportedDevice = Device.Interfaces.HasFlag(BootInterfaceType.Usb);
            // The serial is cast to uint; uint.MaxValue comes out as "?" in GetDisplayName.
            DisplayName = GetDisplayName(Device.FullName, (uint)info.SerialNumber);
            SearchString = DisplayName;
            OnUpdated();
        }

        public void Update(NetworkDevice info)
        {
            EthDevice = info;
            SupportedDevice = Device.Interfaces.HasFlag(BootInterfaceType.Eth);
            DisplayName = GetDisplayName(Device.FullName, info.SerialNumber);
            // Adding the IP address and NetBIOS name lets the manager's filter match on them as
            // well as on the name.
            SearchString = $"{DisplayName} {info.IPAddress} {info.NetbiosName}";
            UpdateDirtyAndDifferentSubnet();
            OnUpdated();
        }

        protected virtual void OnUpdated()
        {
            Updated?.Invoke(this, EventArgs.Empty);
        }

        internal void BrowseFtp()
        {
            if (!FtpAvailable) return;

            if (string.IsNullOrEmpty(FtpUsername))
            {
                // With no username the URL carries no credentials.
                Extensions.OpenWithShell($"ftp://{EthDevice.IPAddress}");
                return;
            }

            Extensions.OpenWithShell($"ftp://{FtpUsername}:{FtpPassword}@{EthDevice.IPAddress}");
        }

        private void UpdateDirtyAndDifferentSubnet()
        {
            var ni = Interface?.NetworkInterface;

            // A device using DHCP, or one with no known adapter, never counts as a different
            // subnet. Otherwise it must share a subnet with one of the adapter's IPv4 unicast
            // addresses.
            var subnetIsFine = EthDevice.DhcpEnabled || ((ni?.GetIPProperties().UnicastAddresses.Any(
                x => x.Address.AddressFamily == AddressFamily.InterNetwork
                    && IsSameSubnet(EthDevice.IPAddress, IPAddress.Any, x.Address, x.IPv4Mask))) ?? true);

            IsDifferentSubnet = !subnetIsFine;
        }

        private static bool IsSameSubnet(IPAddress addr1, IPAddress mask1, IPAddress addr2, IPAddress mask2)
        {
            var addr3 = mask1.GetAddressBytes().Zip(mask2.GetAddressBytes(), (a, b) => a | b).ToArray();
            return addr1.GetAddressBytes().Zip(addr3, (a, b) => a & b).SequenceEqual(
                addr2.GetAddressBytes().Zip(addr3, (a, b) => a & b));
        }

        /// <summary>
        /// The same model object is required. Then two USB entries compare by serial number, and
        /// otherwise two network entries compare by MAC address. A USB entry against a network
        /// entry gives false.
        /// </summary>
        public bool EqualDevice(DiscoveryDevice dev)
        {
            if (dev == null) return false;
            if (dev.Device != Device) return false;

            if (dev.UsbDevice != null && UsbDevice != null)
            {
                return dev.UsbDevice.SerialNumber == UsbDevice.SerialNumber;
            }
            return dev.EthDevice != null && EthDevice != null && dev.EthDevice.MacAddress.Equals(EthDevice.MacAddress);
        }

        /// <summary>
        /// Example: name "X" and serial 42 give "X", a space, the locale's number symbol and "42".
        /// </summary>
        private static string GetDisplayName(string name, uint serialNumber)
        {
            string sn = serialNumber == uint.MaxValue ? "?" : serialNumber.ToString();
            return $"{name} {Locale.Discovery.NumberSymbol}{sn}";
        }
        #endregion


    }
}
