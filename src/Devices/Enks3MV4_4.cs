/*
 * Describes the Enks3M v4.4 device for the catalogue: group, name, boot interfaces, ID, hex sizes,
 * connection options and firmware server name.
 */
using PelroLia.Interfaces;

namespace PelroLia.Devices
{
    /// <summary>
    /// Создание узла перепрошивки Энис 3М v4.4
    /// </summary>
    public class Enks3MV4_4 : BaseDevice
    {
        /// <summary>
        /// Базовый конструктор узла
        /// </summary>
        public Enks3MV4_4()
        {
            GroupName = LocaleBase.Locale.Devices.Enks3Group;
            Name = LocaleBase.Locale.Devices.Enks3MV4_4;
            // The flags are combined, so both COM and Ethernet are offered.
            Interfaces = BootInterfaceType.Com | BootInterfaceType.Eth;
            ID = 0x32B4E33C;
            // 0x400 and 0x40 are 1024 and 64.
            HexSize = 0x400;
            HexProtect = 0x40;
            SecureConnect = true;
            IsMiklaVersion = true;
            SecureNullPasswordFirst = false;
            EthResetFindIP = true;
            FirmwareServerName = "frm_encs3m_hw44";
        }
    }
}
