// Stand-in for the devices PelroLia updates: the bootloader protocol, the same over COM, USB and
// UDP. Each command changes or reads the device's state: ERASE sets 0xFF, WRITE ANDs, READ
// returns the flash, SET_SERIAL and ENTER_KEY store, RESET_CFG restores the configuration.
using System;
using System.Collections.Generic;
using System.Linq;

namespace DeviceStandIn
{
    static class BootProtocol
    {
        /// <summary>
        /// The answers to one command: (command, data) pairs, an error as (cmd | 0x80, [code]).
        /// link is "com", "usb" or "eth".
        /// </summary>
        public static List<(byte cmd, byte[] data)> Handle(SimDevice d, string link, byte cmd, byte[] data)
        {
            lock (d.Sync)
            {
                var answers = new List<(byte, byte[])>();
                var code = Execute(d, link, cmd, data, answers);
                if (code != 0) answers.Add(((byte)(cmd | 0x80), new[] { code }));
                return answers;
            }
        }

        static byte Execute(SimDevice d, string link, byte cmd, byte[] data, List<(byte, byte[])> answers)
        {
            var connected = d.Connected.Contains(link);
            if (!connected && cmd != 0x00 && cmd != 0x01 && cmd != 0x0E && cmd != 0x09)
                return 0x06;
            var n = d.Shift;
            switch (cmd)
            {
                case 0x00: // BOOT_MODE: the application switches into the bootloader
                    if (data.Length != 2) return 0x02;
                    if (BitConverter.ToUInt16(data, 0) != d.ComAddress) return 0;
                    d.Bootloader = true;
                    d.SaveState();
                    answers.Add((cmd, new byte[0]));
                    return 0;
                case 0x01: // CONNECT
                    if (data.Length != (d.Secure ? 32 : 0)) return 0x02;
                    if (d.Secure && !data.SequenceEqual(PasswordBytes(d.Password))) return 0x10;
                    d.Bootloader = true;
                    d.Connected.Add(link);
                    d.SaveState();
                    var reply = new byte[14];
                    BitConverter.GetBytes(link == "eth" ? d.Id : d.IdCom).CopyTo(reply, 0);
                    BitConverter.GetBytes(d.IdHash).CopyTo(reply, 4);
                    BitConverter.GetBytes(d.Serial).CopyTo(reply, 8);
                    BitConverter.GetBytes((ushort)d.SizeKb).CopyTo(reply, 12);
                    answers.Add((cmd, reply));
                    return 0;
                case 0x02: // ERASE one KB page
                    {
                        if (data.Length != 2) return 0x02;
                        var page = BitConverter.ToUInt16(data, 0);
                        if (page >= d.SizeKb) return 0x03;
                        if (page < d.ProtectKb) return 0x04;
                        d.WriteFlash(page * 1024, Enumerable.Repeat((byte)0xFF, 1024).ToArray());
                        answers.Add((cmd, data));
                        return 0;
                    }
                case 0x03: // WRITE: flash can only lose bits
                    {
                        if (data.Length < n + 1 || data.Length > n + 1024) return 0x02;
                        var address = Address(data, n);
                        var bytes = data.Skip(n).ToArray();
                        if (address + bytes.Length > d.SizeKb * 1024) return 0x03;
                        if (address < d.ProtectKb * 1024) return 0x04;
                        var flash = d.ReadFlash(address, bytes.Length);
                        if (flash.Where((x, i) => (x & bytes[i]) != bytes[i]).Any()) return 0x05;
                        d.WriteFlash(address, bytes);
                        answers.Add((cmd, data.Take(n).ToArray()));
                        return 0;
                    }
                case 0x08: // READ: address echoed, padded up to the data offset, then the data
                    {
                        if (data.Length != n + 2) return 0x02;
                        var address = Address(data, n);
                        var count = BitConverter.ToUInt16(data, n);
                        if (count > 1024 || address + count > d.SizeKb * 1024) return 0x03;
                        var answer = new byte[d.ReadPad - 5 + count];
                        Array.Copy(data, answer, n);
                        d.ReadFlash(address, count).CopyTo(answer, d.ReadPad - 5);
                        answers.Add((cmd, answer));
                        return 0;
                    }
                case 0x09: // RESET: back into the application
                    d.Bootloader = false;
                    d.Connected.Clear();
                    d.SaveState();
                    answers.Add((cmd, new byte[0]));
                    d.OnReset?.Invoke();
                    return 0;
                case 0x0A: // SET_SERIAL, only while the unit has none
                    if (data.Length != 4) return 0x02;
                    if (!d.SerialUnset) return 0x30;
                    d.Serial = BitConverter.ToUInt32(data, 0);
                    d.SaveState();
                    answers.Add((cmd, data));
                    return 0;
                case 0x0B: // ENTER_KEY
                    if (data.Length == 0 || data.Length % 16 != 0) return 0x22;
                    d.Key = data;
                    d.SaveState();
                    answers.Add((cmd, new byte[0]));
                    return 0;
                case 0x0C: // RESET_CFG
                    if (data.Length != 0) return 0x02;
                    d.RestoreDefaults();
                    d.SaveState();
                    answers.Add((cmd, new byte[0]));
                    return 0;
                case 0x0E: // PING
                    answers.Add((cmd, new byte[0]));
                    return 0;
                case 0x04: // picture data, address record, end of picture
                case 0x06:
                case 0x05: // size block (Enmi4ME), NAND erase (Enmi5)
                case 0x07: // flash test
                case 0x0D: // display off
                    answers.Add((cmd, new byte[0]));
                    return 0;
                case 0x21: // erase all, with one progress answer per 64 KB
                    {
                        var total = Math.Min(255, Math.Max(1, d.SizeKb / 64));
                        for (int page = d.ProtectKb; page < d.SizeKb; page++)
                            d.WriteFlash(page * 1024, Enumerable.Repeat((byte)0xFF, 1024).ToArray());
                        for (int step = 1; step <= total; step++)
                            answers.Add((cmd, new[] { (byte)step, (byte)total }));
                        return 0;
                    }
                default:
                    return 0x01;
            }
        }

        static int Address(byte[] data, int n)
        {
            var bytes = new byte[4];
            Array.Copy(data, bytes, n);
            return (int)BitConverter.ToUInt32(bytes, 0);
        }

        static byte[] PasswordBytes(string password)
        {
            var bytes = new byte[32];
            var text = System.Text.Encoding.ASCII.GetBytes(password ?? "");
            Array.Copy(text, bytes, Math.Min(32, text.Length));
            return bytes;
        }

        /// <summary>COM and USB frame: 48 6A, length of what follows offset 3, command, data.</summary>
        public static byte[] Frame(byte cmd, byte[] data)
        {
            var frame = new byte[5 + data.Length];
            frame[0] = 0x48; frame[1] = 0x6A;
            BitConverter.GetBytes((ushort)(1 + data.Length)).CopyTo(frame, 2);
            frame[4] = cmd;
            data.CopyTo(frame, 5);
            return frame;
        }
    }
}
