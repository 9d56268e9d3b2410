using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace PelroLia.Tests
{
    /// <summary>
    /// Writes small Motorola S-record firmware files for the tests: a header with the device ID
    /// and version, S3 data records and, on request, the total checksum record.
    /// </summary>
    static class Mhx
    {
        public static string TempDir()
        {
            var dir = Path.Combine(Path.GetTempPath(), "pelrolia-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        static string Record(string type, IEnumerable<byte> bytes)
        {
            var body = bytes.ToArray();
            var count = (byte)(body.Length + 1);
            var sum = body.Aggregate(count, (s, b) => (byte)(s + b));
            return type + count.ToString("X2") + string.Concat(body.Select(b => b.ToString("X2"))) + ((byte)~sum).ToString("X2");
        }

        static byte[] BigEndian(uint value) => BitConverter.GetBytes(value).Reverse().ToArray();

        /// <summary>
        /// data maps a byte address to its bytes; version goes into the header as written
        /// (most significant byte first).
        /// </summary>
        public static string Write(string path, uint id, uint version, IDictionary<uint, byte[]> data, int hexSize, int hexProtect, bool withChecksum = true, bool wrongChecksum = false)
        {
            var lines = new List<string> { Record("S0", BigEndian(id).Concat(new byte[] { 0x45, 0x53 }).Concat(BigEndian(version))) };
            var memory = Enumerable.Repeat((byte)0xFF, hexSize * 1024).ToArray();
            var pages = new bool[hexSize];
            foreach (var block in data)
            {
                for (int offset = 0; offset < block.Value.Length; offset += 16)
                {
                    var chunk = block.Value.Skip(offset).Take(16).ToArray();
                    var address = block.Key + (uint)offset;
                    lines.Add(Record("S3", BigEndian(address).Concat(chunk)));
                    for (int i = 0; i < chunk.Length; i++)
                    {
                        memory[address + i] = chunk[i];
                        pages[(address + i) >> 10] = true;
                    }
                }
            }
            if (withChecksum)
            {
                ulong sum = 0, weight = 1;
                for (int page = hexProtect; page < hexSize; page++)
                {
                    if (!pages[page]) continue;
                    for (int k = 0; k < 1024; k++)
                    {
                        sum += memory[page * 1024 + k] * weight;
                        weight *= 7;
                    }
                }
                if (wrongChecksum) sum++;
                // The checksum record counts its eight bytes only: "S008" + 16 digits + 2.
                lines.Add("S008" + Record("", BitConverter.GetBytes(sum)).Substring(2));
            }
            lines.Add("S70500000000FA");
            File.WriteAllLines(path, lines);
            return path;
        }
    }
}
