/*
 * Holds one Intel HEX record as raw bytes (count, two address bytes, type, payload, checksum) and
 * reads each field from a fixed offset in Data.
 */
using System;
using System.Text;

namespace PelroLia.HexFile
{
	/// <summary>
	/// Представляет строку в файле формата Intel HEX.
	/// </summary>
	public class HexLine
	{
		public byte[] Data { get; set; }

		public byte ByteCount => Data[0];

		public bool IsService => RecordType != 0;

        /// <summary>
        /// Data[1] is the high byte, so on a little-endian host the swapped pair 0x12, 0x34 decodes
        /// as 0x1234.
        /// </summary>
        public ushort Address => BitConverter.ToUInt16(new byte[] { Data[2], Data[1] }, 0);

		public byte RecordType => Data[3];

		private string _text;
		/// <summary>
		/// Caches the first ToString result, so later changes to Data do not show up here.
		/// </summary>
		public string Text => _text ?? (_text = ToString());

		public byte this[int i] => Data[i];

		public byte[] GetBytes()
		{
			return Data;
		}

		public byte[] GetBytes(int startId, int count)
		{
			var retBytes = new byte[count];
			for (int i=0;i< count;i++)
            {
				retBytes[i] = Data[i + startId];
            }
			return retBytes;
		}

		public override string ToString()
		{
			var builder = new StringBuilder();

			builder.Append(':');

			foreach (var item in Data)
				builder.AppendFormat("{0:X2}", item);

			return builder.ToString();
		}

		public static byte GetCheckSum(byte[] bytes, int startIndex, int count)
		{
			byte sum = 0;

			for (int i = startIndex; i < startIndex + count; i++)
			{
				sum += bytes[i];
				sum &= 255;
			}

			// This is the two's complement of the byte sum: a sum of 0x10 gives 0xF0. All bytes of
			// a valid record therefore add up to zero modulo 256.
			sum = (byte)((0 - sum) & 255);
			return sum;
		}
	}

}
