/*
 * Extension steps for an automatic firmware pass on a device. They optionally refresh the firmware
 * choice, check that the selected file exists, call the device's own Auto with that path and the
 * global skip-verify setting, then wait for the USB device to drop off and reappear. A missing
 * file is reported through the device status, and the sequence stops before the device's Auto is
 * called.
 */
using RenraZo.Usb;
using PelroLia.Devices;
using PelroLia.Interfaces;
using static PelroLia.LocaleBase;

namespace PelroLia
{
    public static class Bootloader
    {
        public static void Auto(this BaseDevice device, IFirmwareSelector firmwareSelector)
        {
            device.CheckLastVersionFirmware(firmwareSelector);
            if (!firmwareSelector.CheckFirmwarePath())
            {
                // Указанного файла не сущестует
                device.Status?.SetError($"{firmwareSelector.FirmwarePath} - {Locale.BaseDevice.FileNotFound}");
                return;
            }

            device.Auto(firmwareSelector.FirmwarePath, State.Current.SkipVerify);
            device.WaitUsbDeviceRearrival();
        }

        private static void CheckLastVersionFirmware(this BaseDevice device, IFirmwareSelector firmwareSelector)
        {
            // The version check runs only when the global setting asks for it and the device names
            // a firmware server.
            if (!State.Current.CheckFirmwareBeforeAuto || string.IsNullOrWhiteSpace(device.FirmwareServerName))
            {
                return;
            }

            firmwareSelector.CheckLastVersion();
        }

        public static void WaitUsbDeviceRearrival(this BaseDevice device)
        {
            // Wait is cleared only after the device's Auto has returned. The rearrival wait that
            // follows applies only to devices reached over USB with an interface present, and it
            // has a 1000 ms budget.
            BootloaderStatus.Wait = false;

            if (device.InterfaceIndex == BootInterfaceType.Usb && device.UsbInterface != null)
            {
                UsbDeviceDetector.WaitRearrival(device.UsbInterface.CurrentPath, 1000);
            }
        }
    }
}
