/*
 * Configures the Esmc device for BaseDevice in the other-devices group: COM-only boot, its ID,
 * HexSize 512, HexProtect 64 and its firmware server name.
 */
using PelroLia.Interfaces;
using PelroLia.Properties;

namespace PelroLia.Devices
{
    public class Esmc : BaseDevice
    {
        public Esmc()
        {

            GroupName = LocaleBase.Locale.Devices.OtherGroup;
            Name = LocaleBase.Locale.Devices.Esmc;
            Interfaces = BootInterfaceType.Com;
            ID = 0x32F4BC06;
            HexSize = 512;
            HexProtect = 64;
            IsMiklaVersion = true;
            FirmwareServerName = "frm_esmc";
        }
    }
}
