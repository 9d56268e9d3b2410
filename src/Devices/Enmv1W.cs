/*
 * Configures the Enmv1W device for BaseDevice with COM and USB boot, its ID and PID, HexSize 512,
 * HexProtect 64 and its firmware server name.
 */
using PelroLia.Interfaces;
using PelroLia.Properties;

namespace PelroLia.Devices
{
    public class Enmv1W : BaseDevice
    {        
        public Enmv1W()
        {
            GroupName = LocaleBase.Locale.Devices.EnmvGroup;
            Name = LocaleBase.Locale.Devices.Enmv1W;
            Interfaces = BootInterfaceType.Com | BootInterfaceType.Usb;
            ID = 0xF205E101;
            PID = 0xE101;
            HexSize = 512;
            HexProtect = 64;
            FirmwareServerName = "frm_enmv1w";
        }
    }
}
