using System;

namespace PelroLia.Interfaces
{
    /// <summary>
    /// Bootloader frames over UDP: 48 6A, the length of what follows offset 3 (LE), the command,
    /// the device ID (LE), a flags byte and the data.
    /// </summary>
    public static class UdpBootCmd
    {
        /// <summary>Bootloader port; discovery stays on 4553.</summary>
        public const int Port = 4554;

        /// <summary>Offset of the data, in requests and answers alike.</summary>
        public const int DataOffset = 10;

        public static byte[] Create(uint id, byte cmd, byte[] data, bool useWorkId)
        {
            data = data ?? new byte[0];
            var frame = new byte[DataOffset + data.Length];
            frame[0] = 0x48;
            frame[1] = 0x6A;
            BitConverter.GetBytes((ushort)(6 + data.Length)).CopyTo(frame, 2);
            frame[4] = cmd;
            BitConverter.GetBytes(id).CopyTo(frame, 5);
            frame[9] = (byte)(useWorkId ? 1 : 0);
            data.CopyTo(frame, DataOffset);
            return frame;
        }
    }
}
