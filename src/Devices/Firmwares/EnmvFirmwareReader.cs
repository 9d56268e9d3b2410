/*
 * Reads firmware files that may hold several images one after another. Split copies the file into
 * temporary .mhx pieces, closing a piece after a line that starts with S008 or S7. A piece whose
 * first line matches the ID pattern is a "1" piece; any other piece is a 3R piece, whose version
 * comes from memory offset 0x2404. CreateMemoryImage loads only the kind selected by Find3R and
 * deletes each temporary file it visits. GetDeviceId takes the first piece that matches or loads,
 * and falls back to the base method otherwise.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using static PelroLia.LocaleBase;

namespace PelroLia.Devices.Firmwares
{
    public class EnmvFirmwareReader : FirmwareReader
    {
        /// <summary>
        /// Its 8-digit uppercase hex form is what the ID pattern looks for. The three-argument
        /// constructor sets it equal to id.
        /// </summary>
        private readonly uint _id1;

        public bool IsConnected { get; set; }
        public bool Find3R { get; set; }

        public EnmvFirmwareReader(uint id, int hexSize, int hexProtect)
            : this(id, id, hexSize, hexProtect)
        {
        }

        public EnmvFirmwareReader(uint id, uint id1, int hexSize, int hexProtect)
            : base(id, hexSize, hexProtect, false)
        {
            _id1 = id1;
        }

        protected override uint GetDeviceId(string path)
        {
            var hs = Split(path);

            // Matches _id1 as eight hex digits, then zero or more repeats of 4553, then any eight
            // characters. For example, _id1 0x405DFF00 matches 405DFF00 followed by eight
            // characters.
            var idReg = new Regex($@"({_id1:X8})(4553)*(.{{8}})");

            // Scratch buffers, so the ID check never fills a caller's image.
            var kb = new bool[HexSize];
            var mem = new byte[HexSize * 1024];
            try
            {
                foreach (var h in hs)
                {
                    // A matching first line returns ID at once. Otherwise the first piece that
                    // loads is read as 3R, its version is stored and ID is returned, and a piece
                    // that throws is skipped.
                    if (Is1Firmware(h, idReg)) return ID;

                    try
                    {
                        base.CreateMemoryImage(h, kb, mem, true);
                        Version = GetVersion3R(mem);
                        return ID;
                    }
                    catch
                    {
                    }
                }
            }
            finally
            {
                // All temporary pieces are deleted, including on the early returns above.
                foreach (var h in hs)
                    if (File.Exists(h)) File.Delete(h);
            }

            return base.GetDeviceId(path);
        }

        public override void CreateMemoryImage(string path,
            bool[] kBytes,
            IList<byte> memory,
            bool readOnlyVersion = false)
        {
            var hs = Split(path);
            var idReg = new Regex($@"({_id1:X8})(4553)*(.{{8}})");

            foreach (var h in hs)
            {
                try
                {
                    var is1 = Is1Firmware(h, idReg);
                    var is3 = !is1;
                    // With Find3R false only "1" pieces load, and with Find3R true only 3R pieces.
                    if (is1 && Find3R || is3 && !Find3R) continue;

                    base.CreateMemoryImage(h, kBytes, memory, readOnlyVersion);

                    if (is3) Version = GetVersion3R(memory);

                    // When connected, only the first loaded piece is used. Otherwise later pieces
                    // of the same kind load into the same kBytes and memory.
                    if (IsConnected) break;
                }
                finally
                {
                    if (File.Exists(h)) File.Delete(h);
                }
            }

            // With no piece having set Version, this throws with the localized message.
            if (Version == null)
                throw new InvalidOperationException(Locale.BaseDevice.MeterIdentificatorNotFount);
        }

        protected virtual bool Is1Firmware(string tempPath, Regex idReg)
        {
            using (var reader = File.OpenText(tempPath))
            {
                string line = reader.ReadLine();
                // An empty first line counts as a 3R piece.
                if (string.IsNullOrEmpty(line)) return false;
                return idReg.IsMatch(line);
            }
        }

        private List<string> Split(string path, bool takeFirst = false)
        {
            var res = new List<string>();

            using (var reader = File.OpenText(path))
            {
                string temp;
                // Each pass writes the next section to a new temporary file. The last empty file
                // created at the end of the stream is not added to the list, so it is deleted
                // here.
                while (CreateTempImage(temp = GetTempMHXPath(), reader))
                {
                    res.Add(temp);
                    if (takeFirst) break;
                }
                if (!res.Contains(temp)) File.Delete(temp);
            }

            return res;
        }

        /// <summary>
        /// Copies non-blank lines until one starts with S008 or S7 or the stream ends, and that
        /// line is the last of the piece. At end of stream ReadLine gives null, which is treated as
        /// blank. With no line copied it returns false, which ends Split.
        /// </summary>
        private bool CreateTempImage(string tempFile, StreamReader reader)
        {
            using (var writer = File.CreateText(tempFile))
            {
                var create3R = false;
                int lineCount = 0;

                do
                {
                    string line = reader.ReadLine();
                    if (string.IsNullOrWhiteSpace(line)) continue;

                    writer.WriteLine(line);
                    lineCount++;

                    create3R = line.StartsWith("S008") || line.StartsWith("S7");
                } while (!(reader.EndOfStream || create3R));

                return lineCount > 0 && writer.BaseStream.Length > 0;
            }
        }

        /// <summary>
        /// GetTempFileName creates an empty .tmp file, which is deleted here. Only the path with an
        /// .mhx extension is returned, and CreateTempImage creates that file.
        /// </summary>
        private static string GetTempMHXPath()
        {
            var temp = Path.GetTempFileName();
            if (File.Exists(temp)) File.Delete(temp);
            return Path.ChangeExtension(temp, "mhx");
        }

        /// <summary>
        /// Takes the four bytes at 0x2404 to 0x2407 as the four version parts in order, so memory
        /// must hold at least 0x2408 bytes; for example, bytes 1, 2, 0 and 5 give 1.2.0.5.
        /// </summary>
        protected static VersionInfo GetVersion3R(IList<byte> memory)
        {
            var index = 0x2404;
            var v0 = memory[index++];
            var v1 = memory[index++];
            var v2 = memory[index++];
            var v3 = memory[index];

            return new VersionInfo(v0, v1, v2, v3);
        }
    }
}
