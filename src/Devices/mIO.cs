/*
 * Defines a device model that boots over Com only and names both its server firmware and its hex
 * file.
 */
using PelroLia.Interfaces;

namespace PelroLia.Devices
{
	public class mIO : BaseDevice
	{
		public mIO()
		{
			GroupName = LocaleBase.Locale.Devices.OtherGroup;
			Name = LocaleBase.Locale.Devices.mIO;
			Interfaces = BootInterfaceType.Com;
			ID = 0x41000002;
			HexSize = 128;
			HexProtect = 32;
			FirmwareServerName = "frm_mio";
			HexName = "mio.mhx";
		}
	}
}
