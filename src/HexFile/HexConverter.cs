/*
 * Parses an array of Intel HEX text lines into HexLine records, one per non-empty string, using a
 * single HexLineParser for the whole array. A malformed line's exception propagates to the caller.
 */
namespace PelroLia.HexFile
{
    public class HexConverter
    {
        private const byte DefaultLineLength = 16;

        /// <summary>
        /// Длина строк в hex-файле
        /// </summary>
        public byte LineLength { get; set; }

        public ushort StartingAddress { get; set; }

        public HexConverter()
        {
            LineLength = DefaultLineLength;
        }

        public HexLine[] GetHexLines(string[] hexStrings)
        {
            var parser = new HexLineParser();
            var result = new System.Collections.Generic.List<HexLine>();

            foreach (var hexString in hexStrings)
            {
                // Null or empty entries, such as the one a trailing newline leaves, are skipped
                // instead of reaching Parse, which would throw on them.
                if (!string.IsNullOrEmpty(hexString))
                {
                    var hexLine = parser.Parse(hexString);

                    result.Add(hexLine);
                }
            }

            return result.ToArray();
        }

        private byte[] GetBytes(HexLine[] lines)
        {
            var list = new System.Collections.Generic.List<byte>();

            foreach (var line in lines)
            {
                // Only records of type 0 are copied, and each adds its whole Data array, from the
                // count byte through the checksum.
                if (!line.IsService)

                    list.AddRange(line.Data);
            }

            return list.ToArray();
        }
    }
}
