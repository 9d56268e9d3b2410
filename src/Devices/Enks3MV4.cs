/*
 * Defines a device model with Com and Eth boot interfaces, a 768 hex size, the IsMiklaVersion flag
 * and a firmware server name.
 */
using PelroLia.Interfaces;

namespace PelroLia.Devices
{
	public class Enks3MV4 : BaseDevice
	{
		public Enks3MV4()
		{
			GroupName = LocaleBase.Locale.Devices.Enks3Group;
			Name = LocaleBase.Locale.Devices.Enks3MV4_2;
			Interfaces = BootInterfaceType.Com | BootInterfaceType.Eth;
			ID = 0x32F4E33C;
			HexSize = 768;
			HexProtect = 64;
			IsMiklaVersion = true;
			FirmwareServerName = "frm_encs3m_v3_base";
		}
	}
}
