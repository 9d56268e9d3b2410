/*
 * Builds the version from the stored int read most significant byte first on a little-endian host,
 * dropping the top byte and using -1 as the fourth part; for example, 0x00010203 gives 1.2.3.
 */
using System;
using System.Linq;

namespace PelroLia.Devices.Firmwares
{
    public class ENLZFirmwareReader : FirmwareReader
    {
        public ENLZFirmwareReader(uint id, int hexSize, int hexProtect) : base(id, hexSize, hexProtect, true)
        {
        }

        protected override VersionInfo GetMiklaVersion(int version)
        {
            var verBytes = BitConverter.GetBytes(version).Reverse().ToArray();
            return new VersionInfo(verBytes[1], verBytes[2], verBytes[3], -1) {IsMiklaVersion = true};
        }
    }
}
