/*
 * Manages the USB HID link of a device model. UsbOpen binds _usb to the path chosen in
 * UsbInterface and reuses the existing object while that path is unchanged. It also subscribes to
 * device-change events, so that removing that device while connected raises OnLostConnection.
 * UsbClose removes the subscription and drops the object. UsbRx builds one answer frame in _rxBuf
 * from consecutive reports.
 */
using System;
using RenraZo.Usb;
using static PelroLia.LocaleBase;

namespace PelroLia.Devices
{
    /// <summary>
    /// USB link: the HID device is opened for one operation and closed after it.
    /// </summary>
    public partial class BaseDevice
    {
        protected UsbDevice _usb;

        /// <summary>
        /// Opens the chosen device for one operation.
        /// </summary>
        bool UsbOpen()
        {
            var path = UsbInterface?.CurrentPath;
            if (string.IsNullOrEmpty(path))
            {
                Fail(Locale.BaseDevice.UsbDeviceNotSelected);
                return false;
            }
            // A different path closes the old device first, so at most one DevicesUpdated
            // subscription is held at a time.
            if (_usb == null || !UsbDeviceInfo.PathsAreEqual(_usb.Path, path))
            {
                UsbClose();
                _usb = new UsbDevice(path);
                UsbDeviceDetector.DevicesUpdated += OnUsbDevicesUpdated;
            }
            bool opened;
            try
            {
                opened = _usb.Open();
            }
            catch (HidException)
            {
                // An exception from Open is reported the same way as a refused open, as a busy
                // device.
                opened = false;
            }
            if (!opened)
                Fail(Locale.BaseDevice.DeviceIsBusy);
            return opened;
        }

        void UsbClose()
        {
            if (_usb == null) return;
            UsbDeviceDetector.DevicesUpdated -= OnUsbDevicesUpdated;
            _usb.Close();
            _usb = null;
        }

        void OnUsbDevicesUpdated(object sender, UsbDeviceEventArgs e)
        {
            if (_connected && e.Type == UsbDeviceEventType.Removal && UsbDeviceInfo.PathsAreEqual(e.Path, _usb?.Path))
                OnLostConnection();
        }

        /// <summary>
        /// Reads one answer, report by report, into _rxBuf. longTimeout waits up to 10 s; the
        /// caller sets the timeout back.
        /// </summary>
        protected bool UsbRx(bool longTimeout, bool reportError)
        {
            if (longTimeout) _usb.ReadTimeout = 10000;
            var received = 0;
            var total = 4;
            while (received < total)
            {
                var report = _usb.ReadRAW();
                if (report == null)
                {
                    if (reportError) Status?.SetError(Locale.BaseDevice.TimeoutRequestException);
                    return false;
                }
                // Until the first bytes are taken, a report shorter than 4 bytes or without the
                // two marker bytes is skipped and reading goes on.
                if (received == 0 && (report.Length < 4 || report[0] != 0x48 || report[1] != 0x6A))
                {
                    continue;
                }
                var count = Math.Min(report.Length, _rxBuf.Length - received);
                Array.Copy(report, 0, _rxBuf, received, count);
                received += count;
                // Bytes 2–3 hold the little-endian length of what follows offset 3, so a field of
                // 10 gives a total of 14 bytes. The loop ends once received reaches that total.
                if (received >= 4) total = BitConverter.ToUInt16(_rxBuf, 2) + 4;
                if (total > _rxBuf.Length)
                {
                    if (reportError) Status?.SetError(Locale.BaseDevice.InvalidPacketLength);
                    return false;
                }
            }
            // Offset 5 is where the data starts after the markers, the length and the command, the
            // same layout FillTxBytes writes.
            _rxData = 5;
            return true;
        }

        protected virtual void UsbOnBeforeProgram()
        {
        }
    }
}
