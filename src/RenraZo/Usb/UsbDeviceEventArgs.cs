/*
 * Event data for DevicesUpdated: the kind of change and the device path, which is null for a full
 * Update.
 */
using System;

namespace RenraZo.Usb
{
    public class UsbDeviceEventArgs : EventArgs
    {
        public UsbDeviceEventArgs(UsbDeviceEventType type, String path)
        {
            this.Type = type;
            this.Path = path;
        }

        public UsbDeviceEventType Type { get; }

        public String Path { get; }
    }
}
