/*
 * HidException subtype that callers can catch separately from other HID errors; it adds no
 * members.
 */
using System;

namespace RenraZo.Usb
{
    public class UsbDeviceMutexException : HidException
    {
        public UsbDeviceMutexException()
        {
        }

        public UsbDeviceMutexException(String message)
            : base(message)
        {
        }
    }
}
