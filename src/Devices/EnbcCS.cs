/*
 * Defines a device model with locale names, ID, hex sizes and both Com and Eth boot interfaces.
 */
using PelroLia.Interfaces;

namespace PelroLia.Devices
{
	public class EnbcCS : BaseDevice
	{
		public EnbcCS()
		{
			GroupName = LocaleBase.Locale.Devices.EnbcGroup;
			Name = LocaleBase.Locale.Devices.EnbcCS;
			Interfaces = BootInterfaceType.Com | BootInterfaceType.Eth;
			ID = 0x5701227C;
			HexSize = 512;
			HexProtect = 64;

		}
	}
}
