/*
 * Builds a device catalogue once, in the static constructor, by creating one instance of every
 * concrete BaseDevice subclass in the entry assembly. It groups the instances by GroupName and
 * sorts each group by Name, and the getters then hand out those prebuilt collections.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using PelroLia.Interfaces;

namespace PelroLia.Devices
{
    public static class DeviceList
    {
        private static readonly List<BaseDevice> _devices;
        private static readonly Dictionary<string, List<BaseDevice>> _series;
        private static readonly List<string> _sortedNames;

        /// <summary>
        /// Returns the shared list itself, so a caller that changes it changes what every later
        /// caller sees.
        /// </summary>
        public static List<BaseDevice> GetAll()
        {
            return _devices;
        }

        public static Dictionary<string, List<BaseDevice>> GetSeries()
        {
            return _series;
        }

        public static List<string> GetSortedNames()
        {
            return _sortedNames;
        }

        /// <summary>
        /// Инициализация
        /// </summary>
        static DeviceList()
        {
            try
            {
                // Each type is created through its parameterless constructor; any exception here
                // or below leaves all three collections empty through the catch.
                var devList = Assembly.GetEntryAssembly().GetTypes()
                    .Where(x => x.IsSubclassOf(typeof(BaseDevice)) && !x.IsAbstract)
                    .Select(x => (BaseDevice)System.Activator.CreateInstance(x))
                    .ToList();

                var allGroupNames = LocaleBase.Locale.Devices.GetGroups().Distinct().ToList();
                var activeGroupNames = devList.Select(x => x.GroupName).Distinct().ToList();

                var ser = new Dictionary<string, List<BaseDevice>>();
                // Groups named by the locale are inserted first, in the locale's order, but only
                // if at least one device uses them.
                foreach (var name in allGroupNames)
                {
                    if (activeGroupNames.Contains(name))
                    {
                        ser.Add(name, new List<BaseDevice>());
                    }
                }

                foreach (var dev in devList)
                {
                    // A group name missing from the locale list gets its entry when its first
                    // device is met.
                    if (!ser.ContainsKey(dev.GroupName))
                    {
                        ser.Add(dev.GroupName, new List<BaseDevice>());
                    }
                    ser[dev.GroupName].Add(dev);
                }
                foreach (var kvp in ser)
                {
                    kvp.Value.Sort((x, y) => x.Name.CompareTo(y.Name));
                }

                _series = ser;
                _devices = ser.SelectMany(x => x.Value).ToList();
                // Names follow the order of _devices: group by group, each group ordered by Name,
                // not by FullName.
                _sortedNames = _devices.Select(x => x.FullName).ToList();
            }
            catch
            {
                _series = new Dictionary<string, List<BaseDevice>>();
                _devices = new List<BaseDevice>();
                _sortedNames = new List<string>();
            }
        }
    }
}
