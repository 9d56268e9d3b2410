/*
 * Abstract base for PMU devices: it sets only the meter file name, and after a meter file is saved
 * it shows a dialog with the path, identification name, version and a checksum line.
 */
using System.Linq;
using PelroLia.Interfaces;
using System;

namespace PelroLia.Devices
{
    public abstract class BasePMUDevice : BaseDevice
    {
        public BasePMUDevice()
        {
            HexName = "ENIP3Meter.mhx";
        }

        protected override void EndWriteMeterFile(string filePath, byte[] meterData, uint fwCrc)
        {
            var readedbytes = new byte[] { 0x7F, 0xE9, 0xA4, 0xB4 }; // Спец. посл-ть для старого Envtool 
            for (int i = 0; i < readedbytes.Length; i++)
            {
                readedbytes[i] ^= 0x32;
            }
            // X2 gives two uppercase hex digits per byte with no separator, so the four bytes
            // become an eight-character string.
            var readedString = string.Join("", readedbytes.Select(x => x.ToString("X2")));

            var msg = LocaleBase.Locale.BaseDevice.MeterSaveToFile + " " + filePath + "\r\n"
                + LocaleBase.Locale.BaseDevice.MeterIdentificationName + ": " + HexName + "\r\n"
                + LocaleBase.Locale.BaseDevice.Version + ": " + GetMeterFileVersion() + "\r\n"
                + LocaleBase.Locale.BaseDevice.SumCRC32 + ": " + readedString;


            Status.SetDialog(msg);
        }

    }
}
