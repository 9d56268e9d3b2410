// Stand-in for the devices PelroLia updates: the state of one simulated device. Every answer the
// stand-in gives is computed from this state; a folder per device keeps it for the tests to read.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace DeviceStandIn
{
    sealed class SimDevice
    {
        public string Name;
        /// <summary>ID in the discovery answers and the UDP boot frames.</summary>
        public uint Id;
        public uint IdCom;
        public uint IdHash;
        public uint Serial = 0xFFFFFFFF;
        public byte[] Mac = new byte[6];
        public IPAddress Ip = IPAddress.Any, Mask = IPAddress.Any, Gateway = IPAddress.Any;
        public bool Dhcp;
        public bool DefaultName = true;
        public string NetbiosName = "";
        public string Password = "";
        public string Links = "eth";
        public ushort Pid;
        public int SizeKb = 512;
        public int ProtectKb = 64;
        /// <summary>Address bytes in READ and WRITE.</summary>
        public int Shift = 3;
        /// <summary>Offset of the READ data in a reply frame.</summary>
        public int ReadPad = 8;
        public bool Secure;
        public int ComAddress;
        /// <summary>n of the COMn port of a COM device.</summary>
        public int ComPort;
        /// <summary>Answers nothing on COM, like a unit without power on a live port.</summary>
        public bool Mute;
        public byte[] Key;
        /// <summary>In the bootloader: boot frames over UDP are answered only then.</summary>
        public bool Bootloader;
        /// <summary>Last ES token handed out; SetIP secure and Reset are signed over it.</summary>
        public byte[] Token;
        public string Folder;
        /// <summary>Links over which a CONNECT was accepted since the last RESET.</summary>
        public readonly HashSet<string> Connected = new HashSet<string>();
        /// <summary>Run after RESET, by the link that has to show the restart (USB).</summary>
        public Action OnReset;
        public readonly object Sync = new object();

        IPAddress _defaultIp, _defaultMask, _defaultGateway;
        bool _defaultDhcp, _defaultName;
        string _defaultNetbiosName;
        int _defaultComAddress;

        /// <summary>
        /// "name=ENIP2,id=0x32F2E202,serial=1001,mac=02:00:00:00:00:01,ip=10.77.0.10,..."
        /// </summary>
        public static SimDevice Parse(string spec, string stateDir)
        {
            var d = new SimDevice();
            foreach (var pair in spec.Split(',', StringSplitOptions.RemoveEmptyEntries))
            {
                var kv = pair.Split('=', 2);
                var key = kv[0].Trim().ToLowerInvariant();
                var value = kv.Length > 1 ? kv[1].Trim() : "";
                switch (key)
                {
                    case "name": d.Name = value; break;
                    case "id": d.Id = ParseUInt(value); break;
                    case "idcom": d.IdCom = ParseUInt(value); break;
                    case "idhash": d.IdHash = ParseUInt(value); break;
                    case "serial": d.Serial = ParseUInt(value); break;
                    case "mac": d.Mac = value.Split(':', '-').Select(x => byte.Parse(x, NumberStyles.HexNumber)).ToArray(); break;
                    case "ip": d.Ip = IPAddress.Parse(value); break;
                    case "mask": d.Mask = IPAddress.Parse(value); break;
                    case "gw": d.Gateway = IPAddress.Parse(value); break;
                    case "dhcp": d.Dhcp = value == "1"; break;
                    case "netbios": d.NetbiosName = value.ToUpperInvariant(); d.DefaultName = false; break;
                    case "password": d.Password = value; break;
                    case "links": d.Links = value.ToLowerInvariant(); break;
                    case "pid": d.Pid = (ushort)ParseUInt(value); break;
                    case "size": d.SizeKb = (int)ParseUInt(value); break;
                    case "protect": d.ProtectKb = (int)ParseUInt(value); break;
                    case "shift": d.Shift = (int)ParseUInt(value); break;
                    case "pad": d.ReadPad = (int)ParseUInt(value); break;
                    case "secure": d.Secure = value == "1"; break;
                    case "address": d.ComAddress = (int)ParseUInt(value); break;
                    case "com": d.ComPort = (int)ParseUInt(value); break;
                    case "mute": d.Mute = value == "1"; break;
                    default: throw new ArgumentException("unknown device key " + key);
                }
            }
            if (d.IdCom == 0) d.IdCom = d.Id;
            if (d.IdHash == 0) d.IdHash = d.IdCom;
            d.Name ??= d.Serial.ToString();
            // A device without a name of its own answers with its default NetBIOS name.
            if (d.NetbiosName == "") d.NetbiosName = "DEV" + d.Serial.ToString("X8");
            d._defaultIp = d.Ip; d._defaultMask = d.Mask; d._defaultGateway = d.Gateway;
            d._defaultDhcp = d.Dhcp; d._defaultNetbiosName = d.NetbiosName; d._defaultName = d.DefaultName; d._defaultComAddress = d.ComAddress;
            d.Folder = Path.Combine(stateDir, d.Name);
            Directory.CreateDirectory(d.Folder);
            var flash = Path.Combine(d.Folder, "flash.bin");
            if (!File.Exists(flash) || new FileInfo(flash).Length != d.SizeKb * 1024)
                File.WriteAllBytes(flash, Enumerable.Repeat((byte)0xFF, d.SizeKb * 1024).ToArray());
            d.SaveState();
            return d;
        }

        static uint ParseUInt(string text) =>
            text.StartsWith("0x", StringComparison.OrdinalIgnoreCase) ? uint.Parse(text.Substring(2), NumberStyles.HexNumber) : uint.Parse(text);

        public bool Has(string link) => Links.Split('|', '+').Contains(link);

        public bool SerialUnset => Serial == 0 || Serial == 0xFFFFFFFF;

        /// <summary>Configuration back to its defaults (RESET_CFG).</summary>
        public void RestoreDefaults()
        {
            Ip = _defaultIp; Mask = _defaultMask; Gateway = _defaultGateway;
            Dhcp = _defaultDhcp; NetbiosName = _defaultNetbiosName; DefaultName = _defaultName;
            ComAddress = _defaultComAddress;
        }

        public string FlashPath => Path.Combine(Folder, "flash.bin");

        /// <summary>The flash lives in its file, so a change made there is seen by the next READ.</summary>
        public byte[] ReadFlash(int offset, int count)
        {
            using var f = new FileStream(FlashPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            var buffer = new byte[count];
            f.Position = offset;
            f.ReadExactly(buffer, 0, count);
            return buffer;
        }

        public void WriteFlash(int offset, byte[] data)
        {
            using var f = new FileStream(FlashPath, FileMode.Open, FileAccess.Write, FileShare.ReadWrite);
            f.Position = offset;
            f.Write(data, 0, data.Length);
        }

        /// <summary>state.txt: one "key=value" line per field, rewritten on every change.</summary>
        public void SaveState()
        {
            var lines = new List<string>
            {
                $"serial={Serial}",
                $"ip={Ip}", $"mask={Mask}", $"gw={Gateway}", $"dhcp={(Dhcp ? 1 : 0)}",
                $"netbios={NetbiosName}", $"defaultname={(DefaultName ? 1 : 0)}",
                $"address={ComAddress}",
                $"key={(Key == null ? "" : Convert.ToHexString(Key))}",
                $"bootloader={(Bootloader ? 1 : 0)}",
            };
            File.WriteAllLines(Path.Combine(Folder, "state.txt.tmp"), lines, Encoding.ASCII);
            File.Move(Path.Combine(Folder, "state.txt.tmp"), Path.Combine(Folder, "state.txt"), true);
        }
    }
}
