/*
 * Checks how a device reads a firmware file: CreateMemoryImage returns whether the file loaded and
 * leaves either the version or an error text in FirmwareVersion. Files are made by Mhx.Write in a
 * temporary folder with a two-block image and the device's HexSize and HexProtect, optionally with
 * no checksum record or a wrong one. GetMeterVersion, TryGetDeviceId and GetMaxVersion are checked
 * on the same files, including files written for another model.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PelroLia.Devices;
using PelroLia.Devices.Base;
using Xunit;
using static PelroLia.LocaleBase;

namespace PelroLia.Tests
{
    /// <summary>
    /// Opening a firmware file (J6): the device's reader builds the image and gives the version,
    /// and refuses files that are not for it or are broken.
    /// </summary>
    [Collection("program")]
    public class FirmwareFileTests
    {
        readonly string _dir = Mhx.TempDir();

        /// <summary>
        /// Forty bytes, 0 to 39, at 64 KiB and two bytes at 100 KiB + 16, so the image spans two
        /// separate blocks.
        /// </summary>
        static Dictionary<uint, byte[]> Image() => new Dictionary<uint, byte[]>
        {
            [64 * 1024] = Enumerable.Range(0, 40).Select(x => (byte)x).ToArray(),
            [100 * 1024 + 16] = new byte[] { 0xAA, 0x55 },
        };

        string Write(BaseDevice device, uint id, uint version, bool withChecksum = true, bool wrongChecksum = false, string name = "fw.mhx")
        {
            return Mhx.Write(Path.Combine(_dir, name), id, version, Image(), device.HexSize, device.HexProtect, withChecksum, wrongChecksum);
        }

        [Fact]
        public void ValidFileGivesItsVersionAndImage()
        {
            var device = new FDD();
            var path = Write(device, device.ID, 0x01020304);

            Assert.True(device.CreateMemoryImage(path));
            Assert.Equal($"{Locale.BaseDevice.ver} 1.2.3.4", device.FirmwareVersion);
            Assert.Equal("1.2.3.4", device.GetMeterVersion(path).ToString());
            Assert.True(device.GetFirmwareReader().TryGetDeviceId(path, out var id));
            Assert.Equal(device.ID, id);
        }

        [Fact]
        public void MiklaVersionIsDecimalSubMainPcb()
        {
            var device = new Enks3MV4();
            var path = Write(device, device.ID, 0x005D1200);

            var version = device.GetMeterVersion(path);

            // For Enks3MV4 the same field is read as a Mikla version, and the test expects
            // 12.3.456 for 0x005D1200.
            Assert.True(version.IsMiklaVersion);
            Assert.Equal("12.3.456", version.ToString());
        }

        [Fact]
        public void FileOfAnotherDeviceIsRefusedButNamesIt()
        {
            var device = new FDD();
            var other = new Enbc();
            var path = Write(other, other.ID, 0x01000000);

            // The ID check refuses the Enbc file and GetMeterVersion gives null, yet
            // TryGetDeviceId still reads the ID the file carries.
            Assert.False(device.CreateMemoryImage(path));
            Assert.Equal(Locale.BaseDevice.OtherDeviceMeter, device.FirmwareVersion);
            Assert.Null(device.GetMeterVersion(path));
            Assert.True(device.GetFirmwareReader().TryGetDeviceId(path, out var id));
            Assert.Equal(other.ID, id);
        }

        [Fact]
        public void BrokenFilesAreRefusedWithTheirReason()
        {
            var device = new FDD();

            Assert.False(device.CreateMemoryImage(Write(device, device.ID, 1, wrongChecksum: true)));
            Assert.Equal(Locale.BaseDevice.FileCrcException, device.FirmwareVersion);

            // The same content under a .txt name is refused as a wrong format, so the format
            // follows the extension.
            Assert.False(device.CreateMemoryImage(Write(device, device.ID, 1, name: "fw.txt")));
            Assert.Equal(Locale.BaseDevice.WrongFileFormat, device.FirmwareVersion);

            var shortLine = Write(device, device.ID, 1, name: "short.mhx");
            var lines = File.ReadAllLines(shortLine);
            // Cutting the last two characters of the second line breaks that record; the error
            // text starts with ExceptionFile and may carry more after it.
            lines[1] = lines[1].Substring(0, lines[1].Length - 2);
            File.WriteAllLines(shortLine, lines);
            Assert.False(device.CreateMemoryImage(shortLine));
            Assert.StartsWith(Locale.BaseDevice.ExceptionFile, device.FirmwareVersion);

            Assert.False(device.CreateMemoryImage(Path.Combine(_dir, "missing.mhx")));
            Assert.Equal(Locale.BaseDevice.FileNotFound, device.FirmwareVersion);
        }

        /// <summary>
        /// An Intel hex record: the body's hex digits and their checksum.
        /// </summary>
        static string HexRecord(string body)
        {
            // The checksum is the two's complement of the byte sum modulo 256: for 00000001 the
            // sum is 1 and the record ends in FF, as the end-of-file record below does.
            var sum = Enumerable.Range(0, body.Length / 2).Sum(i => System.Convert.ToByte(body.Substring(i * 2, 2), 16));
            return ":" + body + ((256 - sum % 256) % 256).ToString("X2");
        }

        [Fact]
        public void HexFileWithACorruptAddressRecordIsRefused()
        {
            var device = new Enmi5();
            // A data record of nine bytes at 0, an extended linear address record setting the
            // upper address half to 0x1D00, four bytes at offset 0x0010, and the end record.
            var lines = new[] { HexRecord("09000000325122564553010203"), HexRecord("020000041D00"), HexRecord("0400100011223344"), ":00000001FF" };
            var path = Path.Combine(_dir, "fw.hex");
            File.WriteAllLines(path, lines);
            Assert.True(device.CreateMemoryImage(path));

            // The address record's checksum is off by one.
            lines[1] = lines[1].Substring(0, lines[1].Length - 2) + "DE";
            // 020000041D00 sums to 35, so its checksum is DD; the DE written above makes the
            // parser refuse the file with HexLineParserCrcError.
            File.WriteAllLines(path, lines);
            Assert.False(device.CreateMemoryImage(path));
            Assert.Equal(Locale.BaseDevice.HexLineParserCrcError, device.FirmwareVersion);
        }

        [Fact]
        public void ImageWithoutChecksumRecordIsAccepted()
        {
            var device = new FDD();
            Assert.True(device.CreateMemoryImage(Write(device, device.ID, 0x02000000, withChecksum: false)));
        }

        [Fact]
        public void NewestFileWinsAndTheFirstOfEqualOnes()
        {
            var device = new FDD();
            var older = Write(device, device.ID, 0x01020304, name: "a.mhx");
            var newer = Write(device, device.ID, 0x010A0000, name: "b.mhx");
            var equal = Write(device, device.ID, 0x010A0000, name: "c.mhx");
            var foreign = Write(new Enbc(), new Enbc().ID, 0x7F000000, name: "d.mhx");

            var max = device.GetMaxVersion(out var maxPath, new List<string> { older, Locale.Default.NullMeterItem, newer, foreign, equal });

            Assert.Equal("1.10.0.0", max.ToString());
            Assert.Equal(newer, maxPath);
            // x.IsUpdateNeeded(y) is true when y is newer than x, and also when y is null.
            Assert.True(device.GetMeterVersion(older).IsUpdateNeeded(max));
            Assert.False(max.IsUpdateNeeded(device.GetMeterVersion(older)));
            Assert.True(max.IsUpdateNeeded(null));
        }
    }
}
