/*
 * Helpers over BaseDevice and meter path strings. GetMaxVersion walks a list of firmware paths and
 * skips the null and download placeholders. It reads each file's version through GetMeterVersion,
 * which asks the device for a fresh firmware reader and turns any read failure into null, and it
 * keeps the best version found. The remaining helpers clone a device by its runtime type, pick a
 * boot interface from the device's flags and build a firmware download link.
 */
using System;
using System.Collections.Generic;
using PelroLia.Devices.Firmwares;
using PelroLia.Interfaces;
using static PelroLia.LocaleBase;

namespace PelroLia.Devices.Base
{
    public static class BaseDeviceExtensions
    {
        /// <summary>
        /// Returns null with maxPath empty when no entry yields a version. The kBytes and memory
        /// buffers are allocated once, HexSize flags and HexSize × 1024 bytes, and every
        /// GetMeterVersion call gets the same pair rather than new ones.
        /// </summary>
        public static VersionInfo GetMaxVersion(this BaseDevice device, out string maxPath, IList<string> meters,
            bool onlyFirmwareDirectory = false)
        {
            VersionInfo result = null;
            string resultPath = string.Empty;
            var kBytes = new bool[device.HexSize];
            var memory = new byte[device.HexSize * 1024];

            foreach (var str in meters)
            {
                if (str.Equals(Locale.Default.NullMeterItem)) continue;
                if (str.IsDownloadFirmwareItem()) continue;
                if (onlyFirmwareDirectory && !str.StartsWith(PathManager.FirmwareDirectory)) continue;

                var version = device.GetMeterVersion(str, kBytes, memory);

                if (version == null) continue;

                // The first readable version becomes the baseline. A later one replaces it, along
                // with its path, only when result.IsUpdateNeeded(version) is true.
                if (result == null || result.IsUpdateNeeded(version))
                {
                    result = version;
                    resultPath = str;
                }
            }

            maxPath = resultPath;
            return result;
        }

        /// <summary>
        /// A null or whitespace string counts as not a download item, while IsNullFirmwareItem
        /// below counts it as a null item.
        /// </summary>
        public static bool IsDownloadFirmwareItem(this string meter)
        {
            if (string.IsNullOrWhiteSpace(meter))
                return false;
            return meter.StartsWith(Locale.Update.DownloadFirmwareItem);
        }

        public static bool IsNullFirmwareItem(this string meter)
        {
            if (string.IsNullOrWhiteSpace(meter))
                return true;
            return meter.Equals(Locale.Default.NullMeterItem);
        }

        public static VersionInfo GetMeterVersion(this BaseDevice device, string path)
        {
            var kBytes = new bool[device.HexSize];
            var memory = new byte[device.HexSize * 1024];
            return device.GetMeterVersion(path, kBytes, memory);
        }

        /// <summary>
        /// Any exception from building the image is swallowed and gives null. On success the result
        /// is whatever Version the reader holds after CreateMemoryImage ran with readOnlyVersion
        /// set to true.
        /// </summary>
        public static VersionInfo GetMeterVersion(this BaseDevice device, string path, bool[] kBytes,
            byte[] memory)
        {
            var reader = device.GetFirmwareReader();

            try
            {
                reader.CreateMemoryImage(path, kBytes, memory, true);
            }
            catch
            {
                return null;
            }

            return reader.Version;
        }


        private static readonly string FirmwaresLinkFormat = "{0}/software/get_latest/?name={1}";

        /// <summary>
        /// Writes v into the first length slots. A length greater than arr.Count makes the indexer
        /// throw.
        /// </summary>
        public static void Memset<T>(this IList<T> arr, T v, int length)
        {
            for (int i = 0; i < length; i++)
            {
                arr[i] = v;
            }
        }

        /// <summary>
        /// Needs a public parameterless constructor on dev's runtime type. The copy carries only
        /// what that constructor sets, none of dev's current state.
        /// </summary>
        public static BaseDevice CreateNew(this BaseDevice dev)
        {
            return (BaseDevice) Activator.CreateInstance(dev.GetType());
        }

        /// <summary>
        /// The priority is Eth, then Usb, then Com. Com is also returned when neither of the first
        /// two flags is set, even if Interfaces lacks Com; for example, Com | Usb gives Usb.
        /// </summary>
        public static BootInterfaceType GetFirstInterface(this BaseDevice dev)
        {
            if (dev.Interfaces.HasFlag(BootInterfaceType.Eth))
            {
                return BootInterfaceType.Eth;
            }

            if (dev.Interfaces.HasFlag(BootInterfaceType.Usb))
            {
                return BootInterfaceType.Usb;
            }

            return BootInterfaceType.Com;
        }

        /// <summary>
        /// For example, serverName "srv" and FirmwareServerName "frm_esm" give
        /// "srv/software/get_latest/?name=frm_esm"; a null FirmwareServerName leaves the name part
        /// empty.
        /// </summary>
        public static string GetFirmwareLink(this BaseDevice dev, string serverName)
        {
            return String.Format(FirmwaresLinkFormat, serverName, dev.FirmwareServerName);
        }
    }
}
