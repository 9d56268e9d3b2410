/*
 * Configures three Enmu devices for BaseDevice under one group, all with the same
 * EnterKeyDeviceName. EnmuA and EnmuARms share PID, HexSize, HexProtect, interfaces, FTP and the
 * GetMeter operation. They differ only in ID, the " S0" name suffix and firmware server name.
 */
using PelroLia.Interfaces;
using PelroLia.Properties;

namespace PelroLia.Devices
{
    public class EnmuD : BaseDevice
    {

        public EnmuD()
        {
            GroupName = LocaleBase.Locale.Devices.EnmuGroup;
            Name = LocaleBase.Locale.Devices.EnmuD;
            Interfaces = BootInterfaceType.Com | BootInterfaceType.Eth;
            ID = 0xED010001;
            HexSize = 0x800;
            HexProtect = 0x40;
            // EnmuD alone here adds COM boot, a HexEnd of 0x280 inside its 0x800 HexSize, and
            // Ethernet config reset.
            HexEnd = 0x280;
            IsMiklaVersion = true;
            EnableResetCfgEthernet = true;
            FirmwareServerName = "frm_enmu_d";
            EnterKeyDeviceName = "enmu";
        }
    }

    public class EnmuA : BaseDevice
    {
        public EnmuA()
        {
            GroupName = LocaleBase.Locale.Devices.EnmuGroup;
            Name = LocaleBase.Locale.Devices.EnmuA;
            AvailiableExtendedOperations = ExtendedOperations.GetMeter;
            Interfaces = BootInterfaceType.Eth | BootInterfaceType.Usb;
            ID = 0xEA010001;
            PID = 0xEA01;
            HexSize = 0x200;
            HexProtect = 0x40;
            IsMiklaVersion = true;
            FirmwareServerName = "frm_enmu_a";
            EnterKeyDeviceName = "enmu";
            FtpAvailable = true;
        }
    }

    public class EnmuARms : BaseDevice
    {
        public EnmuARms()
        {
            GroupName = LocaleBase.Locale.Devices.EnmuGroup;
            // The name reuses EnmuA's locale string with an " S0" suffix, so both devices show the
            // same base name.
            Name = LocaleBase.Locale.Devices.EnmuA + " S0";
            AvailiableExtendedOperations = ExtendedOperations.GetMeter;
            Interfaces = BootInterfaceType.Eth | BootInterfaceType.Usb;
            ID = 0xEA010002;
            PID = 0xEA01;
            HexSize = 0x200;
            HexProtect = 0x40;
            IsMiklaVersion = true;
            FirmwareServerName = "frm_enmu_s0";
            EnterKeyDeviceName = "enmu";
            FtpAvailable = true;
        }
    }
}
