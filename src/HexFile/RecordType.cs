namespace PelroLia.HexFile
{
    /// <summary>
    /// Record types of an Intel HEX line, as bytes to compare with HexLine.RecordType.
    /// </summary>
    public static class RecordType
    {
        public const byte Data = 0x00;
        public const byte EndOfFile = 0x01;
        /// <summary>Extended linear address</summary>
        public const byte ELA = 0x04;
        /// <summary>The picture that follows the firmware image</summary>
        public const byte FirmwarePicture = 0x55;
    }
}
