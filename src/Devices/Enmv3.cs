/*
 * Configures the Enmv3 device for BaseDevice with Ethernet and USB boot, GetMeter and a meter file
 * name. It also replaces the message shown after a meter file is written.
 */
using System;
using System.Linq;
using PelroLia.Interfaces;
using PelroLia.Properties;

namespace PelroLia.Devices
{
    public class Enmv3 : BaseDevice
    {
        public Enmv3()
        {
            GroupName = LocaleBase.Locale.Devices.EnmvGroup;
            Name = LocaleBase.Locale.Devices.Enmv3;
            AvailiableExtendedOperations = ExtendedOperations.GetMeter;
            Interfaces = BootInterfaceType.Eth | BootInterfaceType.Usb;
            ID = 0xF427E300;
            PID = 0xE313;
            HexSize = 512;
            HexProtect = 64;
            IsMiklaVersion = true;
            FirmwareServerName = "frm_enmv3";
            // HexName is also printed in the dialog built by EndWriteMeterFile below.
            HexName = "ENMV3.Meter.mhx";
        }

        protected override void EndWriteMeterFile(string filePath, byte[] meterData, uint fwCrc)
        {
            byte[] nomeroOrderCKey =
                   {
                                0x00,
                                0x00,
                                0x00,
                                0x00,
                                0x00,
                                0x00,
                                0x00,
                                0x00,
                                0x00,
                                0x00,
                                0x00,
                                0x00,
                                0x00,
                                0x00,
                                0x00,
                                0x00
                            };

            // The 16 bytes are XORed in place with 0x55 and then joined as two uppercase hex
            // digits each, giving a 32-character string.
            for (int i = 0; i < nomeroOrderCKey.Length; i++)
                nomeroOrderCKey[i] ^= 0x55;

            string nomeroOrderCKeyString = string.Join("", nomeroOrderCKey.Select(x => x.ToString("X2")));

            // The dialog lists the saved path, HexName, a fixed version 1.0 and that hex string
            // under the SumMD5 label, each on its own line separated by CR LF.
            var message = LocaleBase.Locale.BaseDevice.MeterSaveToFile + " " + filePath +
                          "\r\n" + LocaleBase.Locale.BaseDevice.MeterIdentificationName + ": " + HexName +
                          "\r\n" + LocaleBase.Locale.BaseDevice.Version + ": 1.0" +
                          "\r\n" + LocaleBase.Locale.BaseDevice.SumMD5 + ": " + nomeroOrderCKeyString;
            Status.SetDialog(message);
        }

    }
}
