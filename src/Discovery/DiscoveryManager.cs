/*
 * Coordinates discovery. It holds one DiscoveryInterface for USB followed by one per available
 * network adapter, plus a cache of DiscoveryDevice objects per interface, so repeated scans update
 * existing entries. Scans map raw USB or network records to known device models, sort them and
 * hand them to the interface. The filter text and supported-only flag become a regex that every
 * interface applies. The _updating counter and the BeginDiscovery/EndDiscovery flag hold back the
 * Updated event, and applying network settings runs on its own thread before rescanning.
 */
using RenraZo.Usb;
using PelroLia.Devices;
using PelroLia.Interfaces;
using static PelroLia.LocaleBase;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Net.NetworkInformation;
using System.Threading;
using System.Text.RegularExpressions;
using System.Text;

namespace PelroLia.Discovery
{
    public class DiscoveryManager
    {
        #region Variables

        /// <summary>
        /// Static slot for a shared instance; nothing in this class assigns it.
        /// </summary>
        public static DiscoveryManager Current { get; set; }

        /// <summary>
        /// Locked in the GetDiscoveryDevice overloads because scans can also run on the network
        /// settings thread.
        /// </summary>
        private readonly Dictionary<DiscoveryInterface, List<DiscoveryDevice>> _cache;
        private readonly IList<BaseDevice> _devices;
        private readonly NetworkInterface[] _netInterfaces;
        /// <summary>
        /// Counts scans and settings jobs in progress; while it is above zero, ApplyFilter skips
        /// raising Updated.
        /// </summary>
        private int _updating;
        private Encoding _encoding;
        private string _filter;
        private bool _supportedOnly;
        private readonly DiscoveryInterface _usb = DiscoveryInterface.UsbInterface;
        private bool _discoveryStart;
        #endregion

        #region Events

        public event EventHandler Updated;
        public event EventHandler FilterError;
        public event EventHandler<DiscoveryDeviceSuccessEventArgs> NetworkSettingsApplied;
        public event EventHandler<DiscoveryDeviceEventArgs> DeviceSelected;

        #endregion

        #region Properties

        public IStatus Status { get; set; }

        public Encoding Encoding
        {
            // Defaults lazily to Encoding.Default and is passed to Network.SetIP when settings are
            // applied.
            get => _encoding ?? (_encoding = Encoding.Default);
            set => _encoding = value;
        }

        public string Filter
        {
            get => _filter;
            set
            {
                // Re-filtering happens only on a real change.
                if (_filter != value)
                {
                    _filter = value;
                    ApplyFilter();
                }
            }
        }

        public bool SupportedOnly
        {
            get => _supportedOnly;
            set
            {
                if (_supportedOnly != value)
                {
                    _supportedOnly = value;
                    ApplyFilter();
                }
            }
        }

        public List<DiscoveryInterface> Interfaces { get; }
        public DiscoveryDevice SelectedDevice { get; private set; }
        #endregion

        #region Construction
        public DiscoveryManager(IList<BaseDevice> devices)
        {
            _devices = devices;
            _netInterfaces = Network.AvailableInterfaces;
            // USB is always index 0, which DiscoveryEth relies on by starting at 1.
            Interfaces = new List<DiscoveryInterface>()
            {
                DiscoveryInterface.UsbInterface
            };
            Interfaces.AddRange(_netInterfaces.Select(x => new DiscoveryInterface(x)));
            _cache = new Dictionary<DiscoveryInterface, List<DiscoveryDevice>>();
            foreach (var item in Interfaces)
            {
                _cache.Add(item, new List<DiscoveryDevice>());
            }
            // Subscribes to a static event, so the detector keeps this manager referenced.
            UsbDeviceDetector.DevicesUpdated += UsbDevicesUpdated;
            ApplyFilter();
        }

        private void ApplyFilter()
        {
            // Spaces are dropped and every other character is wrapped in .*, so "ab c" becomes
            // ".*a.*b.*c.*". That pattern matches, case-insensitively, any text containing a, b
            // and c in that order. A null filter gives an empty pattern, which matches everything.
            var filter = Filter?
                .Where(x => x != ' ')
                .Aggregate(".*", (r, c) => r += $"{c}.*");

            if (filter == null) filter = "";

            Regex regex;
            // Characters are not escaped, so input such as "(" makes an invalid pattern.
            // FilterError is then raised and the interfaces keep their previous filter.
            try
            {
                regex = new Regex(filter ?? "", RegexOptions.IgnoreCase);
            }
            catch (System.ArgumentException)
            {
                OnFilterError();
                return;
            }

            foreach (var iface in Interfaces)
            {
                iface.ApplyFilter(regex, SupportedOnly);
            }

            if (_updating == 0)
            {
                OnUpdated();
            }
        }
        #endregion

        #region Methods

        private void UsbDevicesUpdated(object sender, UsbDeviceEventArgs e)
        {
            // Rebuilds the USB list from the detector's current devices, then notifies listeners.
            UpdateInterface(_usb, true);
            OnUpdated();
        }

        public void DiscoveryUsb()
        {
            // Only asks the detector to refresh. The list itself is rebuilt by the cached path in
            // UsbDevicesUpdated when the detector raises DevicesUpdated.
            UpdateInterface(_usb, false);
        }

        public void DiscoveryEth()
        {
            for (var i = 1; i < Interfaces.Count; i++) 
            {
                var iface = Interfaces[i];
                UpdateInterface(iface, false);
            }
            OnUpdated();
        }

        private void UpdateInterface(DiscoveryInterface iface, bool cached)
        {
            // Raised before scanning so filter changes made during the scan do not fire Updated
            // midway.
            Interlocked.Increment(ref _updating);
            DiscoveryDevice[] discoveries = null;
            try
            {
                if (iface != _usb)//eth
                {
                    // Update ethernet interface
                    NetworkInterface networkInterface = iface.NetworkInterface;
                    // cached chooses between reusing earlier results and a fresh scan. Records
                    // without a matching model are dropped. The rest are ordered by their model's
                    // position in DeviceList.GetSortedNames and then by serial number.
                    var devs = (cached ? Network.GetCachedOrDiscover(networkInterface, 50, 3) :
                        Network.Discover(networkInterface, 50, 3)).Select(x => GetDiscoveryDevice(iface, x)).Where(x => x != null)
                        .OrderBy(x => DeviceList.GetSortedNames().IndexOf(x.Device.FullName))
                        .ThenBy(x => x.EthDevice.SerialNumber);
                    discoveries = devs.ToArray();
                    iface.Update(discoveries);
                }
                else// USB interface
                {
                    if (cached)
                    {
                        var devs = RenraZo.Usb.UsbDeviceDetector.Devices.Select(GetDiscoveryDevice).Where(x => x != null)
                            .OrderBy(x => DeviceList.GetSortedNames().IndexOf(x.Device.FullName))
                            .ThenBy(x => x.UsbDevice.SerialNumber);
                        discoveries = devs.ToArray();
                        iface.Update(discoveries);
                    }
                    else
                    {
                        RenraZo.Usb.UsbDeviceDetector.UpdateDevices();
                    }
                }
            }
            finally
            {
                // Lowered even when discovery throws, so ApplyFilter raises Updated again.
                Interlocked.Decrement(ref _updating);
            }
        }

        /// <summary>
        /// Returns null for records with no known model, which the scan then drops.
        /// </summary>
        private DiscoveryDevice GetDiscoveryDevice(DiscoveryInterface iface, NetworkDevice info)
        {
            var dev = GetDevice(info);
            if (dev == null) return null;
            return GetDiscoveryDevice(info, dev, iface);
        }

        private DiscoveryDevice GetDiscoveryDevice(UsbDeviceInfo info)
        {
            var dev = GetDevice(info);
            if (dev == null) return null;
            return GetDiscoveryDevice(info, dev, _usb);
        }

        /// <summary>
        /// Returns the first model, in _devices order, that boots over USB and whose PID or PIDList
        /// matches the USB type; null if none does.
        /// </summary>
        private BaseDevice GetDevice(UsbDeviceInfo info)
        {
            foreach (var item in _devices)
            {
                if (item.Interfaces.HasFlag(BootInterfaceType.Usb))
                {
                    if (item.PID == info.Type)
                    {
                        return item;
                    }
                    if (item.PIDList != null && item.PIDList.Contains(info.Type))
                    {
                        return item;
                    }
                }
            }
            return null;
        }

        private DiscoveryDevice GetDiscoveryDevice(UsbDeviceInfo info, BaseDevice dev, DiscoveryInterface iface)
        {
            // A cached entry is reused only for the same device model and the same USB path, so
            // the same hardware on another port becomes a new entry. The lists are shared with
            // the network settings thread; the entry's Update runs outside the lock.
            DiscoveryDevice disc;
            lock (_cache)
            {
                disc = _cache[iface].FirstOrDefault(x => x.Device == dev && x.UsbDevice != null && x.UsbDevice.Path?.Equals(info.Path) == true);
                if (disc == null)
                {
                    disc = new DiscoveryDevice(info, dev);
                    _cache[iface].Add(disc);
                    return disc;
                }
            }
            disc.Update(info);
            return disc;
        }

        /// <summary>
        /// A cached entry is reused only when model, IP address and MAC address all match, so a
        /// device whose IP changed gets a new entry.
        /// </summary>
        private DiscoveryDevice GetDiscoveryDevice(NetworkDevice info, BaseDevice dev, DiscoveryInterface iface)
        {
            DiscoveryDevice disc;
            lock (_cache)
            {
                disc = _cache[iface].FirstOrDefault(x => x.Device == dev && x.EthDevice != null
                                                    && x.EthDevice.IPAddress.Equals(info.IPAddress)
                                                    && x.EthDevice.MacAddress.Equals(info.MacAddress));
                if (disc == null)
                {
                    disc = new DiscoveryDevice(info, dev, iface);
                    _cache[iface].Add(disc);
                    return disc;
                }
            }
            disc.Update(info);
            return disc;
        }

        /// <summary>
        /// Unlike the USB lookup, this ignores the model's boot interfaces and matches only on IdIP
        /// or IdIPList.
        /// </summary>
        private BaseDevice GetDevice(NetworkDevice info)
        {
            foreach (var item in _devices)
            {
                if (item.IdIP == info.Id)
                {
                    return item;
                }
                if (item.IdIPList != null && item.IdIPList.Contains(info.Id))
                {
                    return item;
                }
            }
            return null;
        }

        public virtual void OnUpdated()
        {
            // Suppressed between BeginDiscovery and EndDiscovery.
            if (_discoveryStart) return;
            Updated?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnFilterError()
        {
            FilterError?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Stores the selection before raising DeviceSelected, so handlers can read SelectedDevice.
        /// </summary>
        public void Select(DiscoveryDevice discovery)
        {
            SelectedDevice = discovery;
            OnSelected(discovery);
        }

        protected virtual void OnSelected(DiscoveryDevice discovery)
        {
            DeviceSelected?.Invoke(this, new DiscoveryDeviceEventArgs(discovery));
        }

        public void ApplyNetworkSettings(DiscoveryDevice device, string password)
        {
            // Only network entries can be configured; USB entries are ignored.
            if (device.EthDevice == null) return;

            // The worker copies the caller's cultures so localized status messages use the same
            // language.
            var thread = new Thread(() => DoApplyNetworkSettings(device, password))
            {
                CurrentCulture = Thread.CurrentThread.CurrentCulture,
                CurrentUICulture = Thread.CurrentThread.CurrentUICulture
            };
            thread.Start();
        }

        /// <summary>
        /// Requires Status to be set. Sends the new settings, then waits for the same MAC to
        /// reappear on the adapter. A failure in either step, a wrong password or any exception
        /// leaves success false and reports an error through Status.
        /// </summary>
        private void DoApplyNetworkSettings(DiscoveryDevice device, string password)
        {
            Interlocked.Increment(ref _updating);
            NetworkInterface networkInterface = device.Interface.NetworkInterface;
            MacAddress mac = device.EthDevice.MacAddress;
            var displayName = device.Device.FullName;
            var success = false;
            try
            {
                Status.SetMessage(string.Format(Locale.Discovery.ApplyingNetworkSettingsFormat, displayName), true);
                success = Network.SetIP(networkInterface, mac, device.EthDevice, password, Encoding);
                if (success)
                {
                    Status.SetMessage(string.Format(Locale.Discovery.WaitingForDeviceResetFormat, displayName), true);
                    success = Network.WaitRearrival(networkInterface, mac, 15000);
                }
                if (success)
                {
                    Status.SetMessage(string.Format(Locale.Discovery.ApplyNetworkSettingsSuccessFormat, displayName), true);
                }
                else
                {
                    Status.SetError(Locale.Discovery.ApplyNetworkSettingsError);
                }
            }
            catch (PasswordException)
            {
                Status.SetError(Locale.Discovery.WrongPasswordMessage);
            }
            catch (Exception ex)
            {
                Status.SetError(Locale.Discovery.ApplyNetworkSettingsError, ex);
            }
            finally
            {
                // After success the adapter is rescanned from cache and a USB refresh is
                // requested, so the lists show the new settings. The counter is lowered last,
                // after Updated has been raised.
                if (success)
                {
                    UpdateInterface(device.Interface, true);
                    UpdateInterface(DiscoveryInterface.UsbInterface, false);
                }

                OnNetworkSettingsApplied(device, success);
                OnUpdated();
                Interlocked.Decrement(ref _updating);
            }
        }

        protected virtual void OnNetworkSettingsApplied(DiscoveryDevice dev, bool success)
        {
            NetworkSettingsApplied?.Invoke(
                this,
                new DiscoveryDeviceSuccessEventArgs(dev, success));
        }


        /// <summary>
        /// Holds back Updated until EndDiscovery, which raises it once.
        /// </summary>
        public void BeginDiscovery()
        {
            _discoveryStart = true;
        }

        internal void EndDiscovery()
        {
            _discoveryStart = false;
            OnUpdated();
        }

        #endregion

    }
}
