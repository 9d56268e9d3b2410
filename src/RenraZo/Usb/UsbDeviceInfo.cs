/*
 * Describes one detected device: its path, serial number, whether it was in use when read, and a
 * Type taken from the product id in its path. ToString produces the text shown for it.
 */
using System;
using static PelroLia.LocaleBase;

namespace RenraZo.Usb
{
    public class UsbDeviceInfo
    {
        private String _path;

        /// <summary>
        /// Shared sentinel instance whose ToString reports that no device was found.
        /// </summary>
        public static UsbDeviceInfo Empty { get; } = new UsbDeviceInfo {IsEmpty = true};

        public String Path
        {
            get { return _path; }

            set
            {
                _path = value;
                // Setting Path also refreshes Type with the product id parsed from the new path.
                Hid.TryGetIds(value, out UInt16 vid, out UInt16 pid);
                Type = pid;
            }
        }

        public Boolean IsEmpty { get; private set; }

        public UInt64 SerialNumber { get; set; }

        public Boolean IsOccupied { get; set; }

        public UInt16 Type { get; private set; }

        /// <summary>
        /// Compares ignoring case under the current culture, which is how the detector matches
        /// paths.
        /// </summary>
        public static Boolean PathsAreEqual(String path1, String path2)
        {
            return String.Compare(path1, path2, true) == 0;
        }

        public override String ToString()
        {
            if (IsEmpty)
            {
                return Locale.BaseDevice.DeviceNotFound;
            }

            // Checks run in order: empty, then busy when the serial is 0 or the device is
            // occupied, then "S/N 12345" for a normal serial, and the no-serial text for
            // 0xFFFFFFFF.
            if (SerialNumber == 0 || IsOccupied)
            {
                return Locale.BaseDevice.DeviceIsBusy ?? string.Empty;
            }

            if (SerialNumber != 0xFFFFFFFF)
            {
                return String.Format("S/N {0}", SerialNumber);
            }

            return Locale.BaseDevice.NotSerialNumber;
        }
    }
}
