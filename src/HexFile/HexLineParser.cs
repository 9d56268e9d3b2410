/*
 * Turns one HEX text line into a new HexLine. Parse checks the leading colon, decodes the hex
 * pairs, then checks the length byte and the checksum in that order, throwing
 * HexConverterException on the first failure. Working state lives in fields, so each call
 * overwrites the previous one's.
 */
using static PelroLia.LocaleBase;

namespace PelroLia.HexFile
{
    class HexLineParser
    {
        private byte[] raw;
        private HexLine hexFileLine;

        public HexLine Parse(string line)
        {
            if (string.IsNullOrEmpty(line))
            {
                throw new HexConverterException(Locale.BaseDevice.HexLineParserStringIsEmpty);
            }

            if (line[0] != ':')
            {
                throw new HexConverterException(string.Format(
                    Locale.BaseDevice.HexLineParserInvalidStartSymbolFormat, line[0]));
            }

            hexFileLine = new HexLine();

            raw = GetBytes(line.Substring(1));

            CheckLength();

            InitializeData();

            Check();

            return hexFileLine;
        }

        private byte[] GetBytes(string s)
        {
            // An odd trailing character is dropped by the integer division. A non-hex pair makes
            // byte.Parse throw a plain FormatException.
            var result = new byte[s.Length / 2];

            for (int i = 0; i < result.Length; i++)
			{
                result[i] = byte.Parse(s.Substring(i * 2, 2), System.Globalization.NumberStyles.HexNumber);
			}

            return result;
        }

        private void CheckLength()
        {
            // The count byte excludes five bytes: itself, two address bytes, the type and the
            // checksum. A record with 16 payload bytes is 21 bytes long.
            if (raw.Length == 0 || raw[0] != raw.Length - 5)
            {
                throw new HexConverterException(Locale.BaseDevice.HexLineParserInvalidLength);
            }
        }

        private void InitializeData()
        {
            hexFileLine.Data = raw;
        }

        private void Check()
        {
            var bytes = hexFileLine.GetBytes();

            var hexCheckSum = raw[raw.Length - 1];
            // The sum covers every byte except the last, which holds the stored checksum.
            var crc = HexLine.GetCheckSum(bytes, 0, bytes.Length - 1);

            if (hexCheckSum != crc)
            {
                throw new HexConverterException(Locale.BaseDevice.HexLineParserCrcError ?? "");
            }
        }
    }
}
