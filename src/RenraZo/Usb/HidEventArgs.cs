using System;

namespace RenraZo.Usb
{
    /// <summary>
    /// Arrival or removal of a HID device. One instance goes to every handler in turn, so a
    /// later handler sees whether an earlier one took the device.
    /// </summary>
    public class HidEventArgs : EventArgs
    {
        public HidEventArgs(String path)
        {
            Path = path;
        }

        public String Path { get; private set; }

        public Boolean Handled { get; set; }
    }
}
