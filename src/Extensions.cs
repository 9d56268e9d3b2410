using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace PelroLia
{
    public static class Extensions
    {
        /// <summary>
        /// Lower-case extension with the dot: "C:\fw\Meter.MHX" gives ".mhx", a path without one
        /// or null gives "".
        /// </summary>
        public static string GetExt(this string path)
        {
            if (string.IsNullOrEmpty(path)) return "";
            try
            {
                return Path.GetExtension(path).ToLowerInvariant();
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Opens an address or a document as the Windows shell does. Mono's shell start runs
        /// programs alone, so under Mono the target goes to xdg-open.
        /// </summary>
        public static void OpenWithShell(string target)
        {
            if (Type.GetType("Mono.Runtime") == null)
                Process.Start(target);
            else
                Process.Start("xdg-open", "\"" + target + "\"");
        }

        /// <summary>
        /// Part of an array; a short source gives a shorter result instead of an exception.
        /// </summary>
        public static T[] TakeArray<T>(this T[] src, int offset, int count)
        {
            return src.Skip(offset).Take(count).ToArray();
        }

        /// <summary>
        /// Writes a bootloader frame: b0 b1, the length of what follows offset 3 (LE), the
        /// command and the data. Returns the size of the frame.
        /// </summary>
        public static int FillTxBytes(this byte[] buf, byte b0, byte b1, byte cmd, byte[] data = null)
        {
            data = data ?? new byte[0];
            buf[0] = b0;
            buf[1] = b1;
            buf[2] = (byte)(data.Length + 1);
            buf[3] = (byte)((data.Length + 1) >> 8);
            buf[4] = cmd;
            data.CopyTo(buf, 5);
            return 5 + data.Length;
        }
    }
}
