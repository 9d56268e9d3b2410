/*
 * Represents one network adapter, or the shared USB entry, in discovery. It builds a list of
 * name/value description rows from the adapter's IPv4 settings and holds the devices found on it.
 * Update stores the full device list, reapplies the last filter to produce Devices, and flags
 * devices that share an IP address. ApplyFilter can also be called on its own; it keeps its regex
 * and flag so that later Updates filter the same way.
 */
using PelroLia.Devices;
using PelroLia.Devices.Base;
using PelroLia.Interfaces;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text.RegularExpressions;

namespace PelroLia.Discovery
{
    public class DiscoveryInterface
    {
        /// <summary>
        /// A single shared entry for USB. It has no NetworkInterface, so UpdateIPConflicts skips
        /// it.
        /// </summary>
        public static DiscoveryInterface UsbInterface { get; } = new DiscoveryInterface("USB");
        public List<DiscoveryDescription> Descriptions { get; }
        public DiscoveryDevice[] Devices { get; private set; }
        public string Name { get; }
        public NetworkInterface NetworkInterface { get; }

        public bool IsExpanded { get; set; }

        /// <summary>
        /// Starts with empty device arrays and a single Name row, and is expanded by default.
        /// </summary>
        private DiscoveryInterface(string name)
        {
            Name = name;
            Devices = new DiscoveryDevice[0];
            _allDevices = Devices;
            var list = new List<DiscoveryDescription>();
            list.Add(LocaleBase.Locale.Discovery.Name, name);
            Descriptions = list;
            IsExpanded = true;
        }

        public DiscoveryInterface(NetworkInterface ni) : this(ni.Name)
        {
            NetworkInterface = ni;
            Descriptions.Add(LocaleBase.Locale.Discovery.Description, ni.Description);
            var ipp = ni.GetIPProperties();
            // Only IPv4 addresses are listed. Each one gets a numbered address row and mask row,
            // so two addresses give rows numbered 1 and 2.
            var unicast = ipp.UnicastAddresses.Where(x => x.Address.AddressFamily == AddressFamily.InterNetwork).ToArray();
            var gateway = ipp.GatewayAddresses.Select(x => x.Address).Where(x => x.AddressFamily == AddressFamily.InterNetwork);
            for (var i = 0; i < unicast.Length; i++)
            {
                AddDescription(LocaleBase.Locale.Discovery.IPAddressNumberFormat, unicast[i].Address, i + 1);
                AddDescription(LocaleBase.Locale.Discovery.SubnetMaskNumberFormat, unicast[i].IPv4Mask, i + 1);
            }
            AddDescription(LocaleBase.Locale.Discovery.Gateway, gateway);
            // Adapters without IPv4 properties get no DHCP rows, and the DHCP server rows appear
            // only when DHCP is on.
            var ipv4 = ipp.TryGetIPv4Properties();
            if (ipv4 != null)
            {
                var dhcp = ipv4.IsDhcpEnabled;
                var dhcpServer = ipp.DhcpServerAddresses.Where(x => x.AddressFamily == AddressFamily.InterNetwork);
                AddDescription(LocaleBase.Locale.Discovery.DhcpEnabled, dhcp);
                if (dhcp)
                    AddDescription(LocaleBase.Locale.Discovery.DhcpServer, dhcpServer);
            }
        }

        /// <summary>
        /// Adds one row per value under the same header, or a single "-" row when the sequence is
        /// empty.
        /// </summary>
        private void AddDescription(string property, IEnumerable values)
        {
            var first = true;
            foreach (var x in values)
            {
                AddDescription(property, x);
                first = false;
            }
            if (first)
                AddDescription(property, "-");
        }

        private void AddDescription(string headerFormat, object value, int headerId)
        {
            Descriptions.Add(string.Format(headerFormat, headerId), value);
        }

        private void AddDescription(string header, object value)
        {
            Descriptions.Add(header, value);
        }

        /// <summary>
        /// Conflicts are computed over every device, including those the filter just removed from
        /// Devices.
        /// </summary>
        public void Update(DiscoveryDevice[] devices)
        {
            _allDevices = devices;
            ApplyFilter(_filterRegex, _supportedOnly);

            UpdateIPConflicts();
        }

        private void UpdateIPConflicts()
        {
            if (NetworkInterface == null)
                return;
            for (var i = 0; i < _allDevices.Length; i++)
                _allDevices[i].IPAddressConflict = false;
            // Each pair is compared once, and a device already flagged is skipped as the left
            // side, because its equal partners were flagged in that earlier pass. With three
            // devices on one address, pairs (0,1) and (0,2) flag all three, and devices 1 and 2
            // are then skipped.
            for (var i = 0; i < _allDevices.Length; i++)
                if (!_allDevices[i].IPAddressConflict)
                    for (var j = i + 1; j < _allDevices.Length; j++)
                        if (_allDevices[i].EthDevice.IPAddress.Equals(_allDevices[j].EthDevice.IPAddress))
                        {
                            _allDevices[i].IPAddressConflict = true;
                            _allDevices[j].IPAddressConflict = true;
                        }
        }

        private Regex _filterRegex;
        private bool _supportedOnly;
        private DiscoveryDevice[] _allDevices;

        /// <summary>
        /// A device passes when it is supported or the flag is off, and when there is no regex or
        /// the regex matches its SearchString. A null regex with the flag off keeps every device.
        /// </summary>
        public void ApplyFilter(Regex filterRegex, bool supportedOnly)
        {
            _filterRegex = filterRegex;
            _supportedOnly = supportedOnly;
            Devices = _allDevices
                .Where(x => (x.SupportedDevice || !_supportedOnly) &&
                            (_filterRegex == null || _filterRegex.IsMatch(x.SearchString)))
                .ToArray();
        }
    }
}
