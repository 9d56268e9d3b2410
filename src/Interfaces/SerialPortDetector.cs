using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using static PelroLia.LocaleBase;

namespace PelroLia.Interfaces
{
    /// <summary>
    /// The COM ports of the system, read from the registry's serial device map as Windows keeps
    /// it. With no port the list holds the "no ports" text alone.
    /// </summary>
    public static class SerialPortDetector
    {
        static volatile string[] _portNames = new string[0];

        public static IReadOnlyList<string> PortNames => _portNames;

        public static void UpdatePortNames()
        {
            string[] names;
            try
            {
                using (var key = Registry.LocalMachine.OpenSubKey(@"HARDWARE\DEVICEMAP\SERIALCOMM"))
                {
                    names = key?.GetValueNames().Select(x => key.GetValue(x) as string)
                        .Where(x => EsSerialPort.GetPortNumber(x) > 0)
                        .Distinct(StringComparer.OrdinalIgnoreCase)
                        .OrderBy(EsSerialPort.GetPortNumber)
                        .ToArray() ?? new string[0];
                }
            }
            catch (Exception ex)
            {
                Log.Add(ex);
                names = new string[0];
            }
            _portNames = names.Length > 0 ? names : new[] { Locale.Default.DetectorNoPortsFound };
        }
    }
}
