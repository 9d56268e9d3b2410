using System.Net;

namespace PelroLia.Interfaces
{
    /// <summary>
    /// A device as it answers discovery: its IDs and its network settings. The same type
    /// carries new settings to SetIP.
    /// </summary>
    public class NetworkDevice
    {
        /// <summary>Discovery ID of the device</summary>
        public uint Id { get; set; }

        /// <summary>uint.MaxValue when the device has none</summary>
        public uint SerialNumber { get; set; }

        public MacAddress MacAddress { get; set; }

        public IPAddress IPAddress { get; set; }

        public IPAddress SubnetMask { get; set; }

        public IPAddress Gateway { get; set; }

        public bool DhcpEnabled { get; set; }

        public bool UseDefaultNetbiosName { get; set; }

        public string NetbiosName { get; set; }

        /// <summary>
        /// The address: lists show it and a host text is matched against it.
        /// </summary>
        public override string ToString()
        {
            return IPAddress?.ToString();
        }
    }
}
