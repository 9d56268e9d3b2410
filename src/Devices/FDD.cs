/*
 * Configures the FDD device for BaseDevice in the other-devices group: COM-only boot, its ID,
 * HexSize 512, HexProtect 64 and its firmware server name.
 */
using PelroLia.Interfaces;
using PelroLia.Properties;

namespace PelroLia.Devices
{
    public class FDD : BaseDevice
    {
        public FDD()
        {
            GroupName = LocaleBase.Locale.Devices.OtherGroup;
            Name = LocaleBase.Locale.Devices.FDD;
            Interfaces = BootInterfaceType.Com;
            ID = 0x40500001;
            HexSize = 512;
            HexProtect = 64;
            FirmwareServerName = "frm_fdd";
        }
    }
}
