// Stand-in for the devices PelroLia updates: the bootloader over UDP 4554. The device is the one
// whose address the datagram was sent to; its frames are answered only while it is in its
// bootloader (after the boot start datagram or the signed ES reset).
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Collections.Generic;

namespace DeviceStandIn
{
    sealed class BootServer
    {
        const int Port = 4554;
        readonly List<SimDevice> _devices;
        readonly Socket _socket;

        public BootServer(List<SimDevice> devices)
        {
            _devices = devices;
            _socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            _socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.PacketInformation, true);
            _socket.Bind(new IPEndPoint(IPAddress.Any, Port));
        }

        public void Run()
        {
            var buffer = new byte[8192];
            while (true)
            {
                EndPoint from = new IPEndPoint(IPAddress.Any, 0);
                var flags = SocketFlags.None;
                int length;
                IPPacketInformation info;
                try { length = _socket.ReceiveMessageFrom(buffer, 0, buffer.Length, ref flags, ref from, out info); }
                catch (SocketException) { continue; }
                var datagram = buffer.Take(length).ToArray();
                var device = _devices.FirstOrDefault(x => x.Has("eth") && x.Ip.Equals(info.Address));
                if (device == null) continue;
                if (length == 48 && BitConverter.ToUInt32(datagram, 0) == 0x544F4F42)
                {
                    BootStart(device, datagram);
                    continue;
                }
                if (length < 10 || datagram[0] != 0x48 || datagram[1] != 0x6A || BitConverter.ToUInt16(datagram, 2) + 4 != length)
                    continue;
                if (!device.Bootloader) continue;
                var cmd = datagram[4];
                foreach (var (answer, data) in BootProtocol.Handle(device, "eth", cmd, datagram.Skip(10).ToArray()))
                {
                    var frame = new byte[10 + data.Length];
                    frame[0] = 0x48; frame[1] = 0x6A;
                    BitConverter.GetBytes((ushort)(6 + data.Length)).CopyTo(frame, 2);
                    frame[4] = answer;
                    BitConverter.GetBytes(device.Id).CopyTo(frame, 5);
                    data.CopyTo(frame, 10);
                    _socket.SendTo(frame, from);
                }
            }
        }

        /// <summary>
        /// "BOOT", ID, serial (0 for any), address: a matching device restarts into its bootloader.
        /// </summary>
        static void BootStart(SimDevice d, byte[] datagram)
        {
            var serial = BitConverter.ToUInt32(datagram, 8);
            if (serial != 0 && serial != d.Serial) return;
            lock (d.Sync)
            {
                d.Bootloader = true;
                d.SaveState();
            }
        }
    }
}
