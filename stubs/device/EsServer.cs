// Stand-in for the devices PelroLia updates: the LAN configuration protocol ("ES", UDP 4553)
// that src/Interfaces/Network.cs speaks. Discovery, SetIP plain and signed, the auth token and
// the signed reset into the bootloader, each answered from the device's state.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;

namespace DeviceStandIn
{
    sealed class EsServer
    {
        const int Port = 4553;
        readonly List<SimDevice> _devices;
        readonly UdpClient _udp;
        readonly string _iface;

        public EsServer(List<SimDevice> devices)
        {
            _devices = devices;
            _iface = Environment.GetEnvironmentVariable("PELROLIA_DEVICE_IFACE");
            _udp = new UdpClient();
            _udp.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            _udp.EnableBroadcast = true;
            _udp.Client.Bind(new IPEndPoint(IPAddress.Any, Port));
            foreach (var d in devices.Where(x => x.Has("eth")))
                SetAddress(null, d.Ip);
        }

        public void Run()
        {
            while (true)
            {
                var from = new IPEndPoint(IPAddress.Any, 0);
                byte[] request;
                try { request = _udp.Receive(ref from); }
                catch (SocketException) { continue; }
                if (request.Length < 6 || request[0] != 0x45 || request[1] != 0x53 || BitConverter.ToUInt16(request, 2) != request.Length)
                    continue;
                foreach (var d in _devices.Where(x => x.Has("eth")))
                {
                    byte[] reply;
                    lock (d.Sync) reply = Answer(d, request);
                    if (reply != null)
                        _udp.Send(reply, reply.Length, from);
                }
            }
        }

        static byte[] Packet(byte command, int length)
        {
            var p = new byte[length];
            p[0] = 0x45; p[1] = 0x53;
            BitConverter.GetBytes((ushort)length).CopyTo(p, 2);
            p[4] = 0x01;
            p[5] = command;
            return p;
        }

        byte[] Answer(SimDevice d, byte[] request)
        {
            var command = request[5];
            if (command == 0x00)
                return Discover(d);
            // Directed commands carry the MAC of their device at 6.
            if (request.Length < 12 || !request.Skip(6).Take(6).SequenceEqual(d.Mac))
                return null;
            switch (command)
            {
                case 0x01:
                    if (request.Length != 76) return Error(d, 0x81, 0x02);
                    var length = BitConverter.ToUInt16(request, 12);
                    var password = Encoding.ASCII.GetString(request, 14, Math.Min((int)length, 32));
                    if (d.Password != "" && password != d.Password) return Error(d, 0x82, 0);
                    return Apply(d, request, 46, 0x01);
                case 0x02:
                    d.Token = RandomNumberGenerator.GetBytes(16);
                    var token = Packet(0x02, 28);
                    d.Mac.CopyTo(token, 6);
                    d.Token.CopyTo(token, 12);
                    return token;
                case 0x03:
                    if (request.Length != 58) return Error(d, 0x81, 0x02);
                    if (!SignatureValid(d, request)) return Error(d, 0x82, 0);
                    return Apply(d, request, 12, 0x03);
                case 0x04:
                    if (request.Length != 28) return Error(d, 0x81, 0x02);
                    if (!SignatureValid(d, request)) return Error(d, 0x82, 0);
                    d.Bootloader = true;
                    d.SaveState();
                    var reset = Packet(0x04, 12);
                    d.Mac.CopyTo(reset, 6);
                    return reset;
                default:
                    return Error(d, 0x81, 0x01);
            }
        }

        static byte[] Discover(SimDevice d)
        {
            var p = Packet(0x00, 49);
            BitConverter.GetBytes(d.Id).CopyTo(p, 6);
            BitConverter.GetBytes(d.Serial).CopyTo(p, 10);
            d.Mac.CopyTo(p, 14);
            d.Ip.GetAddressBytes().CopyTo(p, 20);
            d.Mask.GetAddressBytes().CopyTo(p, 24);
            d.Gateway.GetAddressBytes().CopyTo(p, 28);
            p[32] = (byte)(d.Dhcp ? 1 : 0);
            p[33] = (byte)(d.DefaultName ? 1 : 0);
            Encoding.ASCII.GetBytes(d.NetbiosName.PadRight(15).Substring(0, 15)).CopyTo(p, 34);
            return p;
        }

        static byte[] Error(SimDevice d, byte command, byte code)
        {
            var p = Packet(command, 13);
            d.Mac.CopyTo(p, 6);
            p[12] = code;
            return p;
        }

        /// <summary>
        /// The settings block (IP, mask, gateway, DHCP, default-name flag, NetBIOS name) becomes
        /// the device's; the reply carries it back from 12.
        /// </summary>
        byte[] Apply(SimDevice d, byte[] request, int at, byte command)
        {
            var old = d.Ip;
            d.Ip = new IPAddress(request.Skip(at).Take(4).ToArray());
            d.Mask = new IPAddress(request.Skip(at + 4).Take(4).ToArray());
            d.Gateway = new IPAddress(request.Skip(at + 8).Take(4).ToArray());
            d.Dhcp = request[at + 12] != 0;
            d.DefaultName = request[at + 13] != 0;
            d.NetbiosName = Encoding.ASCII.GetString(request, at + 14, 15).TrimEnd(' ', '\0').ToUpperInvariant();
            d.SaveState();
            if (!old.Equals(d.Ip))
                SetAddress(old, d.Ip);
            var reply = Packet(command, 12 + 30);
            d.Mac.CopyTo(reply, 6);
            Array.Copy(request, at, reply, 12, 30);
            return reply;
        }

        /// <summary>
        /// AES-128-ECB with MD5(password) as key, over MD5(token ‖ body), in the last 16 bytes.
        /// </summary>
        static bool SignatureValid(SimDevice d, byte[] request)
        {
            if (d.Token == null) return false;
            var body = request.Length - 16;
            var digest = MD5.HashData(d.Token.Concat(request.Take(body)).ToArray());
            using var aes = Aes.Create();
            aes.Key = MD5.HashData(Encoding.ASCII.GetBytes(d.Password));
            var expected = aes.EncryptEcb(digest, PaddingMode.None);
            return expected.SequenceEqual(request.Skip(body));
        }

        /// <summary>
        /// Keeps the device's address on the stand-in's end of the namespace, so the boot
        /// protocol reaches it.
        /// </summary>
        void SetAddress(IPAddress old, IPAddress address)
        {
            if (string.IsNullOrEmpty(_iface)) return;
            if (old != null && !_devices.Any(x => x.Ip.Equals(old)))
                Run("ip", $"addr del {old}/32 dev {_iface}");
            if (!address.Equals(IPAddress.Any))
                Run("ip", $"addr add {address}/32 dev {_iface}");
        }

        static void Run(string file, string args)
        {
            using var p = Process.Start(new ProcessStartInfo(file, args) { RedirectStandardError = true, UseShellExecute = false });
            p.WaitForExit();
        }
    }
}
