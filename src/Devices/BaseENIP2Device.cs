/*
 * Abstract base for devices in the Enip2 group. The constructor sets the group, the meter file
 * name and SaveGetMeter. The override finishes a meter file save by showing a dialog with the
 * path, the identification name, the version and a checksum line.
 */
using System.Linq;
using PelroLia.Interfaces;
using System;

namespace PelroLia.Devices
{
    public abstract class BaseEnip2Device : BaseDevice
    {
        public BaseEnip2Device()
        {
            GroupName = LocaleBase.Locale.Devices.Enip2Group;
            HexName = "ENIP2Meter.mhx";
            SaveGetMeter = true;
        }

        protected override void EndWriteMeterFile(string filePath, byte[] meterData, uint fwCrc)
        {
            var readedbytes = new byte[] { 0xF4, 0x0E, 0xDA, 0x40 }; // Спец. посл-ть для старого Envtool 
            // Each byte is XORed with 0x32 in place on a fresh array, so the digits shown are
            // never the literal bytes.
            for (int i = 0; i < readedbytes.Length; i++)
            {
                readedbytes[i] ^= 0x32;
            }
            var readedString = string.Join("", readedbytes.Select(x => x.ToString("X2")));

            var msg = LocaleBase.Locale.BaseDevice.MeterSaveToFile + " " + filePath + "\r\n"
                + LocaleBase.Locale.BaseDevice.MeterIdentificationName + ": " + HexName + "\r\n"
                + LocaleBase.Locale.BaseDevice.Version + ": " + GetMeterFileVersion() + "\r\n"
                + LocaleBase.Locale.BaseDevice.SumCRC32 + ": " + readedString;


            Status.SetDialog(msg);
        }



    }
}
