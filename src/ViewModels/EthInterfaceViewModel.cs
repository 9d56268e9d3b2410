/*
 * Lists the network devices found for the selected device's IDs and keeps the chosen host and
 * serial number in the shared BootInterfaceBase.Eth settings. Setting Device rebuilds the ID
 * filter and refills the list from cached results. UpdateDeviceList(false) instead runs a fresh
 * discovery on a worker task and refills on the UI thread. Unless ConnectionFromSN is on,
 * SerialNumber follows the host: it is read from the listed device whose text equals Host.
 */
using PelroLia.Devices;
using PelroLia.Interfaces;
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

namespace PelroLia.ViewModels
{
    public class EthInterfaceViewModel : ListSelectorViewModelBase<NetworkDevice>
    {
        private BaseDevice _device;
        /// <summary>
        /// Set while Update runs, so that re-entrant calls to Update return at once.
        /// </summary>
        private bool _updated;

        public BaseDevice Device
        {
            get => _device;
            set
            {
                if (_device != value)
                {
                    _device = value;
                    UpdateDeviceList(true);
                    OnPropertyChanged(nameof(Device));
                }
            }
        }
        public string Host
        {
            get => _device?.EthHost ?? "";
            set
            {
                if (_device != null && _device.EthHost != value)
                {
                    _device.EthHost = value;
                    OnPropertyChanged(nameof(Host), false);
                    if (!ConnectionFromSN)
                    {
                        SerialNumber = GetSerialNumber();
                    }
                }
                // This runs even when the host is unchanged or no device is set, so the shared
                // setting holds the device's host or, with no device, the given value.
                BootInterfaceBase.Eth.Host = (_device?.EthHost ?? value);
            }
        }
        public bool ConnectionFromSN
        {
            get => BootInterfaceBase.Eth.ConnectionFromSN;
            set
            {
                if (BootInterfaceBase.Eth.ConnectionFromSN != value)
                {
                    BootInterfaceBase.Eth.ConnectionFromSN = value;
                    OnPropertyChanged(nameof(ConnectionFromSN));
                    OnPropertyChanged(nameof(SerialNumberEnabled));
                    if (!value)
                    {
                        // Turning connection by serial number off takes the serial number from the
                        // listed device again.
                        SerialNumber = GetSerialNumber();
                    }
                }
            }
        }
        public bool SerialNumberEnabled => ConnectionFromSN;
        public uint SerialNumber
        {
            get => BootInterfaceBase.Eth.SerialNumber;
            set
            {
                if (BootInterfaceBase.Eth.SerialNumber != value)
                {
                    BootInterfaceBase.Eth.SerialNumber = value;
                    OnPropertyChanged(nameof(SerialNumber), true);
                }
            }
        }

        public EthInterfaceViewModel(ISynchronizeInvoke sync) : base(sync)
        {
            IsVisible = false;
        }

        public void UpdateDeviceList(bool cached)
        {
            IsEnabled = false;
            // The ID filter is the device's IdIP followed by any entries of IdIPList; with no
            // device it stays empty.
            BootInterfaceBase.Eth.DeviceIds.Clear();
            if (_device != null)
            {
                BootInterfaceBase.Eth.DeviceIds.Add(_device.IdIP);
                foreach (var id in _device.IdIPList ?? new uint[0])
                {
                    BootInterfaceBase.Eth.DeviceIds.Add(id);
                }
            }

            if (cached)
            {
                Update();
            }
            else
            {
                // Discovery runs off the calling thread; IsEnabled stays false until it ends,
                // including when it fails.
                var task = new Task(UpdateDeviceListDiscovery);
                task.Start();
            }
        }

        private void UpdateDeviceListDiscovery()
        {
            try
            {
                BootInterfaceBase.Eth.UpdateDeviceList(false);
                // The refill goes through Invoke, so it runs on the synchronizer's thread when
                // called from another one.
                Invoke(Update);
            }
            catch (Exception ex)
            {
                // Discovery errors are logged and not rethrown, and the list keeps its previous
                // items.
                Log.Add(ex);
            }
            finally
            {
                IsEnabled = true;
            }
        }

        protected override void FillItems()
        {
            // With no device the list stays empty.
            if (_device == null)
            {
                return;
            }

            // List events are muted while filling, and a single reset is raised at the end, so
            // bound controls redraw once.
            List.RaiseListChangedEvents = false;
            // Entries equal under NetworkDeviceComparer are dropped, and the remaining ones are
            // sorted by the same comparer.
            var devices = BootInterfaceBase.Eth.UpdateDeviceList(true).Distinct(NetworkDeviceComparer.Instance).ToList();
            devices.Sort(NetworkDeviceComparer.Instance);
            foreach (var dev in devices)
            {
                List.Add(dev);
            }

            List.RaiseListChangedEvents = true;
            List.ResetBindings();
        }

        public override void Update()
        {
            if (_updated)
            {
                return;
            }

            _updated = true;
            // The host is saved before the refill and assigned again only if a listed device still
            // has that IP address. This re-sends it to BootInterfaceBase.Eth.Host.
            string host = Host;
            base.Update();
            if (List.Any(x => x.IPAddress.ToString() == host))
            {
                Host = host;
            }

            if (string.IsNullOrEmpty(Host))
            {
                // An empty host takes the first listed IP address, or the fixed default when the
                // list is empty.
                Host = List.FirstOrDefault()?.IPAddress.ToString() ?? "192.168.0.10";
            }
            if(!ConnectionFromSN)
            {
                SerialNumber = GetSerialNumber();
            }
            _updated = false;
        }

        public uint GetSerialNumber()
        {
            // Matches ToString against Host. No match gives 0, and a stored uint.MaxValue is also
            // turned into 0.
            var serial = List.FirstOrDefault(x => x.ToString() == Host)?.SerialNumber ?? 0;
            if (serial != uint.MaxValue)
            {
                return serial;
            }

            return 0;
        }

        public override object GetCurrentItem()
        {
            // The current item is the host text rather than a list entry, so a host absent from
            // the list can still be saved and restored.
            return Host;
        }

        public override void SetCurrentItem(object item)
        {
            if (item is string host)
            {
                Host = host;
            }
        }
    }
}
