using PelroLia.Interfaces;

namespace PelroLia.Devices
{
    /// <summary>
    /// Создание узла перепрошивки Энис ЯСНО-Л
    /// </summary>
    public class ISL : BaseDevice
    {
        /// <summary>
        /// Базовый конструктор узла
        /// </summary>
        public ISL()
        {
            // GroupName and Name come from the same locale string, so this device is its own
            // single-member group.
            GroupName = LocaleBase.Locale.Devices.ISL;
            Name = LocaleBase.Locale.Devices.ISL;
            Interfaces = BootInterfaceType.Com;
            ID = 0x20200001;
            // 0x100 is 256 and 0x40 is 64.
            HexSize = 0x100;
            HexProtect = 0x40;
            FirmwareServerName = "frm_isl";
        }
    }
}
