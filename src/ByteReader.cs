/*
 * BinaryReader over an in-memory byte array, optionally starting at an offset. It adds helpers for
 * 4-byte IPv4 addresses and for fixed-width strings that end at the first zero byte.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace PelroLia
{
    public class ByteReader : BinaryReader
    {
        public ByteReader(Byte[] buffer)
            : base(new MemoryStream(buffer))
        {
        }

        public ByteReader(Byte[] buffer, Int32 index)
            : base(new MemoryStream(buffer, index, buffer.Length - index))
        {
        }

        public IPAddress ReadIPAddress()
        {
            return new IPAddress(this.ReadBytes(4));
        }

        /// <summary>
        /// Always consumes fixedLength bytes, or fewer at the end of the data, but decodes only up
        /// to the first zero byte. For example, 41 42 00 43 yields "AB", and the position ends
        /// after all four bytes.
        /// </summary>
        public String ReadString(Int32 fixedLength, Encoding encoding)
        {
            var bytes = this.ReadBytes(fixedLength);
            var length = bytes.Length;
            for (var i = 0; i < bytes.Length; i++)
            {
                if (bytes[i] != 0)
                {
                    continue;
                }

                length = i;
                break;
            }

            return encoding.GetString(bytes, 0, length);
        }
    }
}
