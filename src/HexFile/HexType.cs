namespace PelroLia.HexFile
{
    /// <summary>
    /// Record types of the Intel HEX format.
    /// </summary>
    public enum HexType : byte
    {
        Data = 0,
        EndOfFile = 1,
        ExtendedSegmentAddress = 2,
        StartSegmentAddress = 3,
        ExtendedLinearAddress = 4,
        StartLinearAddress = 5,
    }
}
