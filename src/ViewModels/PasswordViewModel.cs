/*
 * Exposes the selected device's password for editing. Without a device it reads as empty and
 * writes are dropped.
 */
using PelroLia.Devices;
using System.ComponentModel;

namespace PelroLia.ViewModels
{
    public class PasswordViewModel : IsEnabledViewModelBase
    {
        private BaseDevice _device;

        public string Password
        {
            get => _device?.Password ?? "";
            set
            {
                if (_device != null && _device.Password != value)
                {
                    _device.Password = value;
                    OnPropertyChanged(nameof(Password));
                }
            }
        }

        public BaseDevice Device
        {
            get => _device;
            set
            {
                if (_device != value)
                {
                    _device = value;
                    OnPropertyChanged(nameof(Device));
                    // Password is announced as well, since its value now comes from the new
                    // device.
                    OnPropertyChanged(nameof(Password));
                }
            }
        }

        public PasswordViewModel(ISynchronizeInvoke sync) : base(sync)
        {
        }
    }
}
