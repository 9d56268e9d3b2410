/*
 * Lists the devices of one series taken from DeviceList.GetSeries and lets a series, and a device
 * within it, be chosen. Changing Series refills the list at once.
 */
using PelroLia.Devices;
using System;
using System.Linq;
using System.ComponentModel;

namespace PelroLia.ViewModels
{
    public class DeviceListViewModel : ListSelectorViewModelBase<BaseDevice>
    {
        private string _series;
        public string Series
        {
            get => _series;
            set
            {
                if (_series != value)
                {
                    _series = value;
                    // The list is refilled before Series is announced, so listeners see the new
                    // items.
                    Update();
                    OnPropertyChanged(nameof(Series), false);
                }
            }
        }

        public DeviceListViewModel(ISynchronizeInvoke sync) : base(sync)
        {
            DisplayName = LocaleBase.Locale.MainForm.Device;
            OneItemsCountHide = true;
        }

        protected override void FillItems()
        {
            var series = DeviceList.GetSeries();
            // An empty or unknown series falls back to the first key of the map, assigned directly
            // without a change notice. The map must not be empty, since First() throws on an empty
            // sequence.
            if (string.IsNullOrEmpty(_series) || !series.ContainsKey(_series))
            {
                _series = series.First().Key;
            }

            foreach (var dev in series[_series])
            {
                List.Add(dev);
            }
        }

        public void SetDevice(BaseDevice device)
        {
            int index = List.IndexOf(device);
            // A device not in the list selects index 0.
            SelectedIndex = index >= 0 ? index : 0;
        }

        public void SetSeries(SeriesItem series)
        {
            // A null series clears Series, which FillItems then replaces with the first series,
            // and index 0 is selected.
            Series = series?.Name;
            SelectedIndex = series?.SelectedIndex ?? 0;
        }
    }
}
