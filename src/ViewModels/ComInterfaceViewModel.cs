/*
 * Keeps the serial connection values (port, speed and address) in step across the selected device,
 * the shared BootInterfaceBase.Com settings and two child selectors. Setting Device loads that
 * device's values into the selectors with change handling suspended, then writes the loaded values
 * out once. After that, any change of port, speed or address is written to BootInterfaceBase.Com
 * and, when a device is set, back into the device.
 */
using PelroLia.Devices;
using PelroLia.Interfaces;
using System;
using System.ComponentModel;
using System.Linq;

namespace PelroLia.ViewModels
{
    public class ComInterfaceViewModel : IsEnabledViewModelBase
    {
        private BaseDevice _device;
        private int _address;
        private bool _update;

        public BaseDevice Device
        {
            get => _device;
            set
            {
                if (_device != value)
                {
                    _device = value;
                    OnPropertyChanged(nameof(Device), false);
                    UpdateConnection();
                }
            }
        }
        public PortSelectorViewModel Port { get; }
        public BaudRateSelectorViewModel BaudRate { get; }
        public int Address
        {
            get => _address;
            set
            {
                if (_address != value)
                {
                    _address = value;
                    OnPropertyChanged(nameof(Address), false);
                    ConnectionChanged();
                }
            }
        }

        public ComInterfaceViewModel(ISynchronizeInvoke sync) : base(sync)
        {
            Port = new PortSelectorViewModel(sync);
            BaudRate = new BaudRateSelectorViewModel(sync);
            Port.SelectedIndexChanged += ConnectionChanged;
            BaudRate.SelectedIndexChanged += ConnectionChanged;
        }

        private void UpdateConnection()
        {
            // Without this flag, each child selector's change event would write a half-loaded mix
            // to the new device, for example the new port combined with the previous speed.
            _update = true;
            Port.SetPort(_device?.ComPortName);
            // With no device, the first listed speed is chosen.
            BaudRate.SetBaudRate(_device?.ComPortSpeed ?? EsSerialPort.BaudRates.First());
            Address = _device?.ComPortAddress ?? 0;
            _update = false;
            ConnectionChanged();
        }

        private void ConnectionChanged(object sender, EventArgs e) => ConnectionChanged();
        private void ConnectionChanged()
        {
            if (_update)
            {
                return;
            }

            // The selected port name is turned into a port number by EsSerialPort.GetPortNumber
            // for the shared settings.
            BootInterfaceBase.Com.PortNumber = EsSerialPort.GetPortNumber(Port.SelectedItem);
            BootInterfaceBase.Com.Speed = BaudRate.SelectedItem;
            BootInterfaceBase.Com.Address = Address;
            SetDeviceCom();
        }

        private void SetDeviceCom()
        {
            // With no device, only the shared settings change.
            if (_device == null)
            {
                return;
            }

            _device.ComPortName = Port.SelectedItem;
            _device.ComPortSpeed = BaudRate.SelectedItem;
            _device.ComPortAddress = Address;
        }

		public void UpdatePorts()
		{
			Port.Update();
		}
    }
}
