/*
 * Extension overloads that put a MAC address, an IP address, a GUID and a fixed-width encoded
 * string onto a BinaryWriter as raw byte runs with no length prefix, plus a Skip that moves the
 * write position forward without writing. Whatever reads the data back must already know each
 * field's width.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace PelroLia
{
    public static class BinaryWriterExtensions
    {
        public static void Write(this BinaryWriter writer, MacAddress macAddress)
        {
            var result = macAddress.Value;
            writer.Write(result);
        }

        public static void Write(this BinaryWriter writer, IPAddress ipAddress)
        {
            var d = ipAddress.GetAddressBytes();
            // GetAddressBytes yields 4 bytes for an IPv4 address and 16 for IPv6, so the width
            // written depends on the address family.
            writer.Write(d);
        }

        public static void Write(this BinaryWriter writer, Guid guid)
        {
            var buf = guid.ToByteArray();
            writer.Write(buf);
        }

        /// <summary>
        /// A null or empty string becomes a field of zero bytes. Longer encodings are cut at
        /// fixedLength and shorter ones are zero-padded, e.g. "AB" in ASCII with fixedLength 4
        /// writes 41 42 00 00.
        /// </summary>
        public static void Write(this BinaryWriter writer, String s, Int32 fixedLength, Encoding encoding)
        {
            var r = String.IsNullOrEmpty(s)
                ? new Byte[] { }
                : encoding.GetBytes(s);
            var result = new Byte[fixedLength];
            Array.Copy(r, result, Math.Min(r.Length, fixedLength));
            writer.Write(result);
        }

        /// <summary>
        /// Moves only within the data already in the stream and throws instead of extending it.
        /// </summary>
        public static void Skip(this BinaryWriter writer, Int32 byteCount)
        {
            if (writer.BaseStream.Position + byteCount > writer.BaseStream.Length)
            {
                throw new InvalidOperationException("Cannot write beyond end of stream");
            }

            writer.BaseStream.Position += byteCount;
        }
    }
}
