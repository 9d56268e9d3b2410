/*
 * Offers the boot interfaces that the selected device supports (USB, Ethernet and serial) and
 * shows the settings panel of the chosen one. Setting Device first saves the interface chosen for
 * the previous device. It then refills the list, restores the new device's saved interface and
 * passes the device to the three child view models. UpdateVisible runs on each selection or
 * visibility change: it shows only the matching panel and sets the configuration-reset and
 * password options.
 */
using PelroLia.Devices;
using PelroLia.Interfaces;
using System;
using System.ComponentModel;
using System.Linq;

namespace PelroLia.ViewModels
{
    public class InterfaceListViewModel : ListSelectorViewModelBase<BootInterfaceBase>
    {
        private BaseDevice _device;
        private readonly IStatus _status;
        private readonly IOperation _operation;

        public PasswordViewModel Password { get; set; }
        public BaseDevice Device
        {
            get => _device;
            set
            {
                if (_device != value)
                {
                    // Saving happens before the switch, so the outgoing device keeps the interface
                    // chosen for it.
                    SaveDevice();
                    _device = value;
                    Update();
                    OnPropertyChanged(nameof(Device));
                }
            }
        }
        public UsbInterfaceViewModel UsbInterface { get; private set; }
        public EthInterfaceViewModel EthInterface { get; private set; }
        public ComInterfaceViewModel ComInterface { get; private set; }

        public InterfaceListViewModel(IStatus status, IOperation operation, ISynchronizeInvoke sync) : base(sync)
        {
            _status = status;
            _operation = operation;
            // The USB view model was built during the base constructor, before _status was
            // assigned, so it receives the status only here.
            UsbInterface.Status = status;
            DisplayName = LocaleBase.Locale.MainForm.Interface;
        }

        protected override void InitItems()
        {
            // Runs from the base constructor before the fields above are assigned, so _status is
            // still null here; the constructor hands it to the USB view model afterwards.
            UsbInterface = new UsbInterfaceViewModel(_status, InvokeSynchronizer);
            EthInterface = new EthInterfaceViewModel(InvokeSynchronizer);
            ComInterface = new ComInterfaceViewModel(InvokeSynchronizer);
            base.InitItems();
        }

        protected override void FillItems()
        {
            // With no device all three interfaces are offered, always in the order USB, Ethernet,
            // serial.
            var list = _device?.Interfaces ?? BootInterfaceType.All;
            if (list.HasFlag(BootInterfaceType.Usb))
            {
                List.Add(BootInterfaceBase.Usb);
            }
            if (list.HasFlag(BootInterfaceType.Eth))
            {
                List.Add(BootInterfaceBase.Eth);
            }
            if (list.HasFlag(BootInterfaceType.Com))
            {
                List.Add(BootInterfaceBase.Com);
            }
        }
        public override void Update()
        {
            base.Update();
            // With no device USB is requested; SetInterface falls back to the first entry if that
            // type is not listed.
            SetInterface(_device?.InterfaceIndex ?? BootInterfaceType.Usb);
            UsbInterface.Device = _device;
            EthInterface.Device = _device;
            ComInterface.Device = _device;
            UpdateVisible();
        }

        public void SetInterface(BootInterfaceType type)
        {
            // On an empty list both lookups give null and IndexOf yields -1.
            var SelectedInterface = List.FirstOrDefault(x => x.Type == type) ?? List.FirstOrDefault();
            SelectedIndex = List.IndexOf(SelectedInterface);
        }

        public void SetInterface(BootInterfaceBase selectedInterface)
        {
            // A null interface selects Ethernet.
            SetInterface(selectedInterface?.Type ?? BootInterfaceType.Eth);
        }

        public void SaveDevice()
        {
            if (_device == null)
            {
                return;
            }

            _device.InterfaceIndex = SelectedItem.Type;
        }

        protected override void OnAfterSelectedIndexChanged()
        {
            UpdateVisible();
        }

        protected override void OnIsVisibleChanged()
        {
            UpdateVisible();
        }

        private void UpdateVisible()
        {
            // With nothing selected, Ethernet is assumed.
            var type = SelectedItem?.Type ?? BootInterfaceType.Eth;
            bool eth = type == BootInterfaceType.Eth;
            bool usb = type == BootInterfaceType.Usb;
            bool com = type == BootInterfaceType.Com;
            UsbInterface.IsVisible = IsVisible && usb;
            EthInterface.IsVisible = IsVisible && eth;
            ComInterface.IsVisible = IsVisible && com;
            // Resetting the configuration is allowed for USB and serial, and for Ethernet only
            // when the device enables it. This does not depend on IsVisible.
            BootloaderStatus.CanResetCfg = (eth && Device?.EnableResetCfgEthernet == true) || usb || com;
            if (Password != null)
            {
                // The password shows for USB and serial, and for Ethernet only with SecureConnect.
                Password.IsVisible = !eth || Device?.SecureConnect == true;
            }
        }
    }
}
