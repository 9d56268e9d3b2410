/*
 * Lists the device series as selectable items, one per key returned by DeviceList.GetSeries. On a
 * selection change it first stores the linked device list's current index on the series being
 * left, then passes the newly selected series to that device list. Both steps are skipped until
 * Devices is assigned.
 */
using PelroLia.Devices;
using System;
using System.ComponentModel;
using System.Linq;

namespace PelroLia.ViewModels {
	public class SeriesListViewModel : ListSelectorViewModelBase<SeriesItem> {
		public DeviceListViewModel Devices { get; set; }

		public SeriesListViewModel(ISynchronizeInvoke sync) : base(sync) {
			CanUpdate = false;
			DisplayName = LocaleBase.Locale.MainForm.GroupsName;
		}

		protected override void FillItems() {
			var series = DeviceList.GetSeries();
			foreach (var item in series) {
				List.Add(new SeriesItem(item.Key));
			}
		}

		public void SetSeries(string seriesName) {
			// A name with no match leaves item null, and that null is then passed to IndexOf.
			var item = List.FirstOrDefault(x => x.Name == seriesName);
			SelectedIndex = List.IndexOf(item);
		}

		/// <summary>
		/// SelectedItem still refers to the outgoing series here, so the device index is stored on
		/// the series being left.
		/// </summary>
		protected override void OnBeforeSelectedIndexChanged() {
			if (Devices != null) {
				SaveIndex(SelectedItem?.Name, Devices.SelectedIndex);
			}
		}

		protected override void OnAfterSelectedIndexChanged() {
			if (Devices != null) {
				Devices.SetSeries(SelectedItem);
			}
		}

		/// <summary>
		/// A null or unknown name matches no item, and nothing is stored.
		/// </summary>
		public void SaveIndex(string seriesName, int selectedIndex) {
			var item = List.FirstOrDefault(x => x.Name == seriesName);
			if (item != null) {
				item.SelectedIndex = selectedIndex;
			}
		}
	}

	public class SeriesItem {
		public string Name { get; }

		public int SelectedIndex { get; set; }

		public SeriesItem(string name) {
			Name = name;
		}
	}
}
