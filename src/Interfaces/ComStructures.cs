/*
 * Managed counterparts of the Win32 serial-port structures for device properties, timeouts and
 * port status, plus a stop-bit enumeration. As plain structs they use sequential layout, so field
 * order and field sizes decide how they marshal to native calls.
 */
namespace PelroLia.Interfaces
{
    /// <summary>
    /// Свойства коммуникационного устройства (COMMPROP)
    /// </summary>
    public struct COMMPROP
    {
        public ushort wPacketLength;
        public ushort wPacketVersion;
        public uint dwServiceMask;
        public uint dwReserved1;
        public uint dwMaxTxQueue;
        public uint dwMaxRxQueue;
        public uint dwMaxBaud;
        public uint dwProvSubType;
        public uint dwProvCapabilities;
        public uint dwSettableParams;
        public uint dwSettableBaud;
        public ushort wSettableData;
        public ushort wSettableStopParity;
        public uint dwCurrentTxQueue;
        public uint dwCurrentRxQueue;
        public uint dwProvSpec1;
        public uint dwProvSpec2;
        public byte wcProvChar;
    }

    /// <summary>
    /// Таймауты COM-порта (COMMTIMEOUTS)
    /// </summary>
    public struct COMMTIMEOUTS
    {
        /// <summary>
        /// As in Win32, the timeouts are in milliseconds; ReadIntervalTimeout limits the gap
        /// between two received bytes.
        /// </summary>
        public int ReadIntervalTimeout;
        public int ReadTotalTimeoutMultiplier;
        public int ReadTotalTimeoutConstant;
        public int WriteTotalTimeoutMultiplier;
        public int WriteTotalTimeoutConstant;
    }

    /// <summary>
    /// Состояние COM-порта (COMSTAT)
    /// </summary>
    public struct COMSTAT
    {
        /// <summary>
        /// Bit masks for testing the Flags field, e.g. (Flags &amp; fCtsHold) != 0 when
        /// transmission waits for CTS.
        /// </summary>
        public const uint fCtsHold = 0x01;
        public const uint fDsrHold = 0x02;
        public const uint fRlsdHold = 0x04;
        public const uint fXoffHold = 0x08;
        public const uint fXoffSent = 0x10;
        public const uint fEof = 0x20;
        public const uint fTxim = 0x40;

        public uint Flags;
        /// <summary>
        /// cbInQue is the number of received bytes not yet read; cbOutQue is the number of bytes
        /// still waiting to be sent.
        /// </summary>
        public uint cbInQue;
        public uint cbOutQue;
    }

    /// <summary>
    /// Количество стоповых битов
    /// </summary>
    public enum StopBits
    {
        /// <summary>1 стоповый бит</summary>
        one = 0,
        /// <summary>1.5 стоповых бита</summary>
        onePointFive = 1,
        /// <summary>2 стоповых бита</summary>
        two = 2,
    }
}
