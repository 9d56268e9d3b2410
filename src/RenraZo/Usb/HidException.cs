using System;

namespace RenraZo.Usb
{
    /// <summary>
    /// A HID device could not be opened, read or written.
    /// </summary>
    public class HidException : Exception
    {
        public HidException()
        {
        }

        public HidException(String message)
            : base(message)
        {
        }

        public HidException(String message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
