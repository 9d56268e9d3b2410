/*
 * Reads the system DPI for the current process once and caches it, deriving DipSize as its ratio
 * to 96. GetImage uses that ratio to pick a 1x or a 2x image, or to resample the 2x image for any
 * other scale.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace SolvoZa.Forms
{
    public static class Dpi
    {
        public const UInt32 DefaultSystemDpi = 96U;
        /// <summary>
        /// Zero means "not read yet"; the lazy getters fill these fields on first access.
        /// </summary>
        private static UInt32 _systemDpi = 0;

        private static Double _dipSize = 0;

        [DllImport("user32.dll", CallingConvention = CallingConvention.Winapi)]
        private static extern UInt32 GetSystemDpiForProcess(IntPtr hProcess);

        public static Image GetImage(Image small, Image large)
        {
            if (DipSize == 1.0)
            {
                return small;
            }

            if (DipSize == 2.0)
            {
                return large;
            }

            // Always scales from the large image. For example, at 144 DPI DipSize is 1.5, so a
            // 32x32 large image becomes ceil(32*1.5/2) = 24, giving a new 24x24 Bitmap.
            var width = (Int32)Math.Ceiling(large.Width * DipSize / 2);
            var height = (Int32)Math.Ceiling(large.Height * DipSize / 2);

            var result = new Bitmap(width, height);
            using (var f = Graphics.FromImage(result))
            {
                f.InterpolationMode = InterpolationMode.HighQualityBicubic;
                f.DrawImage(large, new Rectangle(0, 0, width, height));
            }

            // Exact matches return the caller's own image; other scales return a new Bitmap.
            return result;
        }

        private static UInt32 GetSystemDpiForProcess()
        {
            UInt32 dpi;
            try
            {
                // If user32 lacks this entry point, the call throws EntryPointNotFoundException,
                // and the DPI is treated like a zero result.
                dpi = GetSystemDpiForProcess(Process.GetCurrentProcess().Handle);
            }
            catch (EntryPointNotFoundException)
            {
                dpi = 0;
            }

            if (dpi == 0)
            {
                // Falls back to 96 DPI, so DipSize becomes 1.0.
                dpi = DefaultSystemDpi;
            }

            return dpi;
        }

        public static UInt32 SystemDpi
        {
            get
            {
                if (_systemDpi == 0)
                {
                    return _systemDpi = GetSystemDpiForProcess();
                }
                return _systemDpi;
            }
        }

        public static Double DipSize
        {
            get
            {
                if (_dipSize == 0)
                {
                    return _dipSize = SystemDpi / (Double)DefaultSystemDpi;
                }
                return _dipSize;
            }
        }
    }
}
