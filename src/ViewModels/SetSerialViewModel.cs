/*
 * Holds a device and its serial number. Update copies the serial from the device and allows
 * setting a serial only when that value is 0 or 0xFFFFFFFF. The view model starts hidden and
 * disabled.
 */
using PelroLia.Devices;
using System;
using System.ComponentModel;

namespace PelroLia.ViewModels {
	public class SetSerialViewModel : IsEnabledViewModelBase {
		private BaseDevice _device;
		private UInt32 _serialNumber;

		public BaseDevice Device {
			get => _device;
			set {
				if (_device != value) {
					_device = value;
					OnPropertyChanged(nameof(Device), true);

				}
			}
		}

		public UInt32 SerialNumber {
			get => _serialNumber;
			set {
				if (_serialNumber != value) {
					_serialNumber = value;
					OnPropertyChanged(nameof(SerialNumber), true);
				}
			}
		}

		public SetSerialViewModel(ISynchronizeInvoke sync) : base(sync) {
			IsVisible = false;
			IsEnabled = false;
		}

		public void Update() {
			// With no device, the previous serial and the enable flag stay as they were.
			if (_device == null) {
				return;
			}
			SerialNumber = _device.SerialNumber;
			// For example, 0 or 0xFFFFFFFF gives true, and 12345 gives false.
			BootloaderStatus.SetSerialEnabled = (_serialNumber == 0) || (_serialNumber == 0xFFFFFFFF);
		}
	}
}
