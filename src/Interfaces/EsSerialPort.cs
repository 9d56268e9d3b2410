using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace PelroLia.Interfaces
{
    /// <summary>
    /// Serial settings of the devices' application protocol.
    /// </summary>
    public static class EsSerialPort
    {
        /// <summary>
        /// The first rate is the default; the bootloader itself always runs at 115200.
        /// </summary>
        public static IReadOnlyList<int> BaudRates { get; } = new[] { 115200, 57600, 38400, 19200, 9600, 4800, 2400, 1200 };

        /// <summary>
        /// "COM12" gives 12; any other text, null included, gives 0.
        /// </summary>
        public static int GetPortNumber(string portName)
        {
            var match = Regex.Match(portName ?? "", @"^COM(\d{1,5})$", RegexOptions.IgnoreCase);
            return match.Success ? int.Parse(match.Groups[1].Value) : 0;
        }
    }
}
