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
        /// Part of an array; a short source gives a shorter result instead of an exception.
        /// </summary>
        public static T[] TakeArray<T>(this T[] src, int offset, int count)
        {
            return src.Skip(offset).Take(count).ToArray();
        }
    }
}
