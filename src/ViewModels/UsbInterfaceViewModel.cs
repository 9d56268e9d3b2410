/*
 * Lists the connected USB devices whose type matches the current device's PID or PID list, keeps
 * the same device path selected across refreshes, and publishes the selected path to the USB boot
 * interface. It can also hold a named system-wide mutex while the view is visible and blocking is
 * on; if the name already exists, blocking is turned off and an error is reported through Status.
 * Detector updates refresh the list only while the bootloader is neither connected nor waiting.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using PelroLia.Devices;
using PelroLia.Interfaces;
using static PelroLia.LocaleBase;
using RenraZo.Usb;

namespace PelroLia.ViewModels
{
    public class UsbInterfaceViewModel : ListSelectorViewModelBase<UsbDeviceInfo>
    {
        #region Fields
        private Mutex _usbMutex;
        private bool _blockUsb;
        private BaseDevice _device;
        #endregion

        #region Properties
        public IStatus Status { get; set; }

        public BaseDevice Device
        {
            get => _device;
            set
            {
                if (_device != value)
                {
                    _device = value;
                    OnPropertyChanged(nameof(Device));
                    Update();
                }
            }
        }

        public bool BlockUsb
        {
            get => _blockUsb;
            set
            {
                if (_blockUsb != value)
                {
                    _blockUsb = value;
                    OnPropertyChanged(nameof(BlockUsb));
                    // Blocking takes effect only while the view is visible; OnIsVisibleChanged
                    // applies the same rule when visibility changes.
                    SetBlockUsb(IsVisible & value);
                }
            }
        }

        #endregion

        public UsbInterfaceViewModel(IStatus status, ISynchronizeInvoke sync) : base(sync)
        {
            IsVisible = false;
            UsbDeviceDetector.DevicesUpdated += DevicesUpdated;
            Status = status;
        }

        #region Methods

        private void DevicesUpdated(object sender, UsbDeviceEventArgs e) {
            if (!BootloaderStatus.Connected && !BootloaderStatus.Wait)
            {
                Update();
            }
        }

        protected override void FillItems()
        {
            if (_device == null)
            {
                return;
            }

            // Without a PID list, the single PID is the only type that matches.
            var deviceList = _device.PIDList ?? new[]
            {
                _device.PID
            };

            foreach (var device in UsbDeviceDetector.Devices)
            {
                if (deviceList.Contains(device.Type))
                {
                    List.Add(device);
                }
            }

            // A device with no matching hardware still shows one placeholder entry, so index 0 can
            // be selected.
            if (List.Count < 1)
            {
                List.Add(UsbDeviceInfo.Empty);
            }
        }

        private void SetBlockUsb(bool value)
        {
            if (value)
            {
                SetBlockUsb();
            }
            else
            {
                ReleaseUsb(true);
            }
        }

        private void SetBlockUsb()
        {
            if (_usbMutex != null)
            {
                return;
            }

            // Requests initial ownership. When createdNew is false the name already existed and
            // this thread does not own the mutex, so the handle is dropped without ReleaseMutex.
            _usbMutex = new Mutex(true, "ESGLOBALUSBMUTEX", out var createdNew);

            if (!createdNew)
            {
                ReleaseUsb(false);
                // Setting this to false leads to ReleaseUsb(true), which returns at once because
                // _usbMutex was already cleared.
                BlockUsb = false;
                Status.SetError(Locale.MainForm.UsbDeviceBlocked);
            }
        }

        private void ReleaseUsb(bool owned)
        {
            if (_usbMutex == null)
            {
                return;
            }

            if (owned)
            {
                _usbMutex.ReleaseMutex();
            }

            _usbMutex.Dispose();
            _usbMutex = null;
        }

        public override void Update()
        {
            // The selection is captured before base.Update so its path can be reselected
            // afterwards; if that path is gone, index 0 is selected.
            var currentDevice = SelectedItem;

            base.Update();

            SetUsbDevice(currentDevice?.Path);
            UpdateCurrentPath();
        }

        public void UpdateDevices()
        {
            IsEnabled = false;
            UsbDeviceDetector.UpdateDevices();
            BeginUpdate();
        }

        protected override void OnAfterSelectedIndexChanged()
        {
            UpdateCurrentPath();
        }

        private void UpdateCurrentPath()
        {
            // Publishes the selection to the boot interface, or null when nothing is selected.
            BootInterfaceBase.Usb.CurrentPath = SelectedItem?.Path;
        }

        public void SetUsbDevice(string currentPath)
        {
            // Paths are compared with ordinal string equality, and a null path never matches; a
            // missing device gives index -1, which falls back to 0.
            var device = List.FirstOrDefault(x => x.Path?.Equals(currentPath) ?? false);
            var index = List.IndexOf(device);
            SelectedIndex = index >= 0 ? index : 0;
        }

        protected override void OnIsVisibleChanged()
        {
            SetBlockUsb(IsVisible && _blockUsb);
        }
        #endregion
    }
}
