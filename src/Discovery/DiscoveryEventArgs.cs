/*
 * Event data for discovery events: one class carries the affected device, the other adds whether
 * applying network settings to it succeeded.
 */
using System;

namespace PelroLia.Discovery
{
    public class DiscoveryDeviceEventArgs : EventArgs
    {
        public DiscoveryDevice Discovery { get; }

        public DiscoveryDeviceEventArgs(DiscoveryDevice discovery)
        {
            Discovery = discovery;
        }
    }

    public class DiscoveryDeviceSuccessEventArgs : DiscoveryDeviceEventArgs
    {
        public bool Success { get; set; }

        public DiscoveryDeviceSuccessEventArgs(DiscoveryDevice dev, bool success) : base(dev)
        {
            Success = success;
        }
    }
}
