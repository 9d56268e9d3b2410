/*
 * Configures the FR-HUB device for BaseDevice with COM and Ethernet boot, its ID, HexSize 512 and
 * HexProtect 32, and sets no firmware server name.
 */
using PelroLia.Interfaces;
using PelroLia.Properties;

namespace PelroLia.Devices
{
    public class FrHub : BaseDevice
    {
        public FrHub()
        {
            GroupName = LocaleBase.Locale.Devices.OtherGroup;
            Name = "FR-HUB";
            Interfaces = BootInterfaceType.Com | BootInterfaceType.Eth;
            ID = 0x57FF2270;
            HexSize = 512;
            HexProtect = 32;
        }
    }
}
