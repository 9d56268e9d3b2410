/*
 * Groups discovered device entries under one device and exposes them as a binding list, alongside
 * a firmware list view model. Every change to the list recomputes visibility and a serial-number
 * summary line; the group is shown only while it holds entries. Add skips an entry that is already
 * present but refreshes the firmware list on every call. Cancel empties the list one entry at a
 * time.
 */
using PelroLia.Devices;
using PelroLia.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace PelroLia.Discovery
{

    public class DiscoveryDevicesProgramItemViewModel : IsEnabledViewModelBase
    {

        public DiscoveryDevicesProgramItemViewModel(ISynchronizeInvoke sync) : base(sync)
        {
            Items = new BindingList<DiscoveryDeviceViewModel>();
            Firmwares = new FirmwaresListViewModel(PelroLia.Common.StaticStatus.Status, PelroLia.Common.StaticStatus.Operation, sync);
            Items.ListChanged += ItemsChanged;
            IsVisible = false;
        }

        /// <summary>
        /// Firmwares is bound to the device here. The chained constructor has already wired
        /// ItemsChanged, so IsVisible stays false until the first entry is added.
        /// </summary>
        public DiscoveryDevicesProgramItemViewModel(BaseDevice device, ISynchronizeInvoke sync) : this(sync)
        {
            Value = device;
            DisplayName = device.FullName;
            Firmwares.Device = device;
            IsVisible = false;
        }

        public BaseDevice Value { get; }

        public BindingList<DiscoveryDeviceViewModel> Items { get; }

        public FirmwaresListViewModel Firmwares { get; }

        public void UpdateFirmwares()
        {
            Firmwares.Update();
        }

        private string _serialNumbers;

        public string DisplayName { get; }

        public string SerialNumbers {
            get {
                return _serialNumbers;
            }
            private set {
                if (_serialNumbers != value) {
                    _serialNumbers = value;
                    OnPropertyChanged(nameof(SerialNumbers));
                }
            }
        }

        private void ItemsChanged(object sender, ListChangedEventArgs e)
        {
            IsVisible = Items.Count > 0;
            // Entries are ordered by the Ethernet serial number, else the USB one, else 0, and
            // their SerialNumber texts are joined. For example, entries with sort keys 12 and 5
            // list the key-5 entry first. An empty list gives just the prefix.
            SerialNumbers = "S/N : " + string.Join(", ", Items
                .OrderBy(x => x.Value.EthDevice?.SerialNumber ?? x.Value.UsbDevice?.SerialNumber ?? 0)
                .Select(x => x.SerialNumber));
        }

        public void Add(DiscoveryDeviceViewModel dev)
        {
            if (!Items.Contains(dev)) {
                Items.Add(dev);
            }
            UpdateFirmwares();
        }

        public void Remove(DiscoveryDeviceViewModel dev)
        {
            Items.Remove(dev);
        }

        public void Clear()
        {
            Items.Clear();
        }

        public void Cancel(DiscoveryManager manager)
        {
            // Each entry is marked not ready for update before it is removed, and each removal
            // fires ItemsChanged again.
            while (Items.Count > 0) {
                var item = Items[0];
                item.ReadyForUpdate = false;
                Remove(item);
            }
        }

    }

}
