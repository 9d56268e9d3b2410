using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace PelroLia.Interfaces
{
    /// <summary>
    /// Ethernet link: the device is found by its host address, or by its serial number among the
    /// devices that answer discovery with one of DeviceIds.
    /// </summary>
    public class BootInterfaceEth : BootInterfaceBase
    {
        public BootInterfaceEth(IStatus status, IOperation operation) : base("Ethernet", status, operation)
        {
            DeviceIds = new List<uint>();
        }

        public BootInterfaceEth(uint deviceId, uint[] deviceIds, IStatus status, IOperation operation) : this(status, operation)
        {
            DeviceIds.Add(deviceId);
            DeviceIds.AddRange(deviceIds ?? new uint[0]);
        }

        public override BootInterfaceType Type => BootInterfaceType.Eth;

        /// <summary>IP address or host name of the device</summary>
        public string Host { get; set; }

        /// <summary>The device is looked up by SerialNumber instead of Host</summary>
        public bool ConnectionFromSN { get; set; }

        public uint SerialNumber { get; set; }

        /// <summary>Discovery IDs of the chosen model</summary>
        public List<uint> DeviceIds { get; }

        /// <summary>
        /// Devices of the chosen model on every adapter; cached takes the last discovery when
        /// there is one.
        /// </summary>
        public NetworkDevice[] UpdateDeviceList(bool cached)
        {
            var devices = cached ? Network.GetCachedOrDiscover() : Network.Discover();
            return devices.Where(x => DeviceIds.Contains(x.Id)).ToArray();
        }

        /// <summary>
        /// Address of the device to connect to, or null when it cannot be found.
        /// </summary>
        public IPAddress ResolveAddress()
        {
            if (ConnectionFromSN)
            {
                var device = UpdateDeviceList(true).FirstOrDefault(x => x.SerialNumber == SerialNumber)
                    ?? UpdateDeviceList(false).FirstOrDefault(x => x.SerialNumber == SerialNumber);
                return device?.IPAddress;
            }
            if (string.IsNullOrWhiteSpace(Host))
                return null;
            if (IPAddress.TryParse(Host.Trim(), out var address))
                return address;
            try
            {
                return Dns.GetHostAddresses(Host.Trim()).FirstOrDefault(x => x.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork);
            }
            catch (System.Net.Sockets.SocketException)
            {
                return null;
            }
        }
    }
}
