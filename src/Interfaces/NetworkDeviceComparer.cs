using System.Collections.Generic;
using System.Linq;

namespace PelroLia.Interfaces
{
    /// <summary>
    /// A device answering on two adapters is one device: equal address and MAC. The order is by
    /// address, then serial number, then MAC, so a repeated discovery lists in the same order.
    /// </summary>
    public sealed class NetworkDeviceComparer : IEqualityComparer<NetworkDevice>, IComparer<NetworkDevice>
    {
        public static NetworkDeviceComparer Instance { get; } = new NetworkDeviceComparer();

        public int Compare(NetworkDevice x, NetworkDevice y)
        {
            if (ReferenceEquals(x, y)) return 0;
            if (x == null) return -1;
            if (y == null) return 1;
            var result = CompareBytes(x.IPAddress?.GetAddressBytes(), y.IPAddress?.GetAddressBytes());
            if (result == 0) result = x.SerialNumber.CompareTo(y.SerialNumber);
            if (result == 0) result = CompareBytes(x.MacAddress?.Value, y.MacAddress?.Value);
            return result;
        }

        public bool Equals(NetworkDevice x, NetworkDevice y)
        {
            if (ReferenceEquals(x, y)) return true;
            if (x == null || y == null) return false;
            return CompareBytes(x.IPAddress?.GetAddressBytes(), y.IPAddress?.GetAddressBytes()) == 0
                && CompareBytes(x.MacAddress?.Value, y.MacAddress?.Value) == 0;
        }

        public int GetHashCode(NetworkDevice obj)
        {
            var bytes = (obj?.IPAddress?.GetAddressBytes() ?? new byte[0]).Concat(obj?.MacAddress?.Value ?? new byte[0]);
            return bytes.Aggregate(17, (hash, b) => hash * 31 + b);
        }

        /// <summary>
        /// Unsigned, most significant byte first; null sorts first.
        /// </summary>
        static int CompareBytes(byte[] x, byte[] y)
        {
            if (x == null || y == null) return (x == null ? 0 : 1) - (y == null ? 0 : 1);
            for (int i = 0; i < x.Length && i < y.Length; i++)
            {
                if (x[i] != y[i]) return x[i].CompareTo(y[i]);
            }
            return x.Length.CompareTo(y.Length);
        }
    }
}
