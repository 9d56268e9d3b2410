/*
 * Configures the Enbc device for BaseDevice: locale names, Ethernet as its only boot interface,
 * its ID, HexSize 512 and HexProtect 64.
 */
using PelroLia.Interfaces;
using PelroLia.Properties;

namespace PelroLia.Devices
{
    public class Enbc : BaseDevice
    {    
        public Enbc()
        {
            GroupName = LocaleBase.Locale.Devices.EnbcGroup;
            Name = LocaleBase.Locale.Devices.Enbc;
            Interfaces = BootInterfaceType.Eth;
            ID = 0x57012270;
            HexSize = 512;
            HexProtect = 64;
        }
    }
}
