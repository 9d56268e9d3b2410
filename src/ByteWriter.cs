/*
 * BinaryWriter over a MemoryStream whose GetBuffer returns exactly the bytes currently in the
 * stream. Only the parameterless constructor creates a growable stream whose internal buffer may
 * be taken directly. The other constructors wrap a caller's array or stream, so GetBuffer copies
 * from those instead.
 */
using System;
using System.IO;

namespace PelroLia
{
    public class ByteWriter : BinaryWriter
    {
        /// <summary>
        /// True only when this class created the MemoryStream itself, which is the case where
        /// calling MemoryStream.GetBuffer is known to be allowed.
        /// </summary>
        private Boolean _exposable;

        public ByteWriter()
            : base(new MemoryStream())
        {
            _exposable = true;
        }

        public ByteWriter(Byte[] buffer)
            : base(new MemoryStream(buffer))
        {
            _exposable = false;
        }

        public ByteWriter(Byte[] buffer, Int32 index)
            : base(new MemoryStream(buffer, index, buffer.Length - index))
        {
            _exposable = false;
        }

        public ByteWriter(MemoryStream stream)
            : base(stream)
        {
            _exposable = false;
        }

        public Byte[] GetBuffer()
        {
            var ms = (MemoryStream)BaseStream;
            Byte[] result;

            if (_exposable)
            {
                result = ms.GetBuffer();
                // The internal buffer is usually larger than the data, so it is trimmed to Length.
                // For example, 10 bytes written into a capacity of 256 returns a 10-byte array.
                Array.Resize(ref result, (Int32)ms.Length);
            }
            else
            {
                // Reads from the start of the stream and then restores the position, so later
                // writes continue where they left off.
                var position = ms.Position;
                result = new Byte[ms.Length];
                ms.Seek(0, SeekOrigin.Begin);
                ms.Read(result, 0, result.Length);
                ms.Seek(position, SeekOrigin.Begin);
            }

            return result;
        }
    }
}
