/*
 * Defines a device model: locale names, Ethernet-only boot interface, ID and hex sizes.
 */
using PelroLia.Interfaces;

namespace PelroLia.Devices
{
	public class EnbcCB : BaseDevice
	{
		public EnbcCB()
		{
			GroupName = LocaleBase.Locale.Devices.EnbcGroup;
			Name = LocaleBase.Locale.Devices.EnbcCB;
			Interfaces = BootInterfaceType.Eth;
			ID = 0x57042888;
			HexSize = 512;
			HexProtect = 64;
		}
	}
}
