/*
 * Holds one device row in discovery and keeps it bound to a DiscoveryDevice. Refresh copies the
 * device into bindable properties and is guarded against reentry by _refresh. The editable network
 * setters call UpdateEthSettingsChanged, which compares the edited values with the device and
 * switches the command preset in SetEnabled. Apply snapshots the device's settings, writes the
 * edited ones into it and asks the manager to push them; if the manager reports failure, the
 * snapshot is restored. Program builds a fresh device object with an Ethernet or USB boot
 * interface and runs the given operation synchronously. The SetMessage overloads route status text
 * to the right property and the log.
 */
using PelroLia.Devices;
using PelroLia.Devices.Base;
using PelroLia.Forms;
using PelroLia.Interfaces;
using PelroLia.ViewModels;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Net;
using System.Windows.Forms;

namespace PelroLia.Discovery
{
    public class DiscoveryDeviceViewModel : DiscoveryCommandsViewModel, IStatus
    {
        /// <summary>
        /// Only EthSettingsChanged, ApplyNetworkSettings and Program have presets of their own in
        /// SetEnabled; every other value gets the default preset.
        /// </summary>
        private enum EventType
        {
            None,
            EthSettingsDefault,
            EthSettingsChanged,
            ApplyNetworkSettings,
            EndApplyNetworkSettings,
            Cancel,
            Program
        }

        private string _message;
        private string _errorMessage;
        private string _dialogMessage;
        private bool _showPassword;
        /// <summary>
        /// Set by Program and cancelled by Cancel; it still refers to the last operation after
        /// Program has finished.
        /// </summary>
        private IOperation _currentOperation;
        private readonly ProgressViewModel _progress;

        /// <summary>
        /// Null when the row was built with the sync-only constructor, so Refresh and the property
        /// getters read it with null checks.
        /// </summary>
        public DiscoveryDevice Value { get; private set; }

        public bool ShowPassword
        {
            get => _showPassword;
            set
            {
                if (_showPassword != value)
                {
                    _showPassword = value;
                    OnPropertyChanged(nameof(ShowPassword));
                }
            }
        }

        /// <summary>
        /// Sends the text to ErrorMessage, DialogMessage or Message by type, then logs it with Text
        /// and SerialNumber in front, as in "Name-123: text". Empty text is never logged.
        /// </summary>
        public void SetMessage(string message, StatusMessageType type, bool writeToLog = true)
        {
            switch (type)
            {
                case StatusMessageType.Error:
                    ErrorMessage = message;
                    break;
                case StatusMessageType.Dialog:
                    DialogMessage = message;
                    break;
                default:
                    Message = message;
                    break;
            }
            if (writeToLog && !string.IsNullOrEmpty(message))
                Log.Add(Text + "-" + SerialNumber + ": " + message);
        }

        /// <summary>
        /// Logs the exception after the text line, so the log keeps both.
        /// </summary>
        public void SetMessage(string message, Exception exception, StatusMessageType type)
        {
            SetMessage(message, type);
            Log.Add(exception);
        }

        public void SetMessage(string message, bool writeToLog = true)
        {
            SetMessage(message, StatusMessageType.Default, writeToLog);
        }

        public void SetError(string message) => SetMessage(message, StatusMessageType.Error);

        public void SetError(string message, Exception exception) => SetMessage(message, exception, StatusMessageType.Error);

        /// <summary>
        /// Dialog text is shown but never written to the log.
        /// </summary>
        public void SetDialog(string message)
        {
            SetMessage(message, StatusMessageType.Dialog, false);
        }

        /// <summary>
        /// Clears only Message; ErrorMessage and DialogMessage keep their text. Because the text is
        /// empty, nothing is logged.
        /// </summary>
        public void ClearMessage()
        {
            SetMessage("");
        }

        #region ViewModel

        /// <summary>
        /// With no device bound, Refresh fills placeholder values such as a Loopback address and a
        /// "?" serial number.
        /// </summary>
        public DiscoveryDeviceViewModel(ISynchronizeInvoke sync) : base(sync)
        {
            // Must be created before Refresh, because Refresh ends in SetEnabled, which resets the
            // progress model.
            _progress = new ProgressViewModel(sync);
            Refresh();
            PingVisible = true;
        }

        public DiscoveryDeviceViewModel(DiscoveryDevice dev, ISynchronizeInvoke sync) : base(sync)
        {
            _progress = new ProgressViewModel(sync);
            Refresh(dev);
            PingVisible = true;
        }

        private void ValueUpdated(object sender, EventArgs e) => Refresh();

        /// <summary>
        /// Moves the Updated subscription from the old device to the new one, so only the bound
        /// device triggers Refresh, then copies the new device's state.
        /// </summary>
        public void Refresh(DiscoveryDevice dev)
        {
            if (Value != null)
                Value.Updated -= ValueUpdated;
            Value = dev;
            if (Value != null)
                Value.Updated += ValueUpdated;
            Refresh();
        }

        public void Refresh()
        {
            // Blocks reentry, and while the flag is set UpdateEthSettingsChanged does nothing as
            // the editable setters below are fed from the device.
            if (_refresh)
                return;
            _refresh = true;
            Text = Value?.Device.FullName;
            // The Ethernet serial number takes priority over the USB one. With neither, 0 reaches
            // GetSerialNumberText and the row shows "?".
            SerialNumber = GetSerialNumberText(Value?.EthDevice?.SerialNumber ?? Value?.UsbDevice?.SerialNumber ?? 0);
            IsUsb = Value?.UsbDevice != null;
            IsEth = Value?.EthDevice != null;
            MacAddress = Value?.EthDevice?.MacAddress.ToString() ?? "";
            IsDifferentSubnet = Value?.IsDifferentSubnet ?? false;
            FtpAvailiable = Value?.FtpAvailable ?? false;
            DhcpEnabled = Value?.EthDevice?.DhcpEnabled ?? false;
            // Without an Ethernet device the address fields get placeholders: Loopback for the
            // address, Any for the mask and gateway.
            IPAddress = Value?.EthDevice?.IPAddress ?? IPAddress.Loopback;
            SubnetMask = Value?.EthDevice?.SubnetMask ?? IPAddress.Any;
            Gateway = Value?.EthDevice?.Gateway ?? IPAddress.Any;
            NetbiosName = Value?.EthDevice?.NetbiosName;
            UseDefaultNetbiosName = Value?.EthDevice?.UseDefaultNetbiosName ?? false;
            // Cleared directly because UpdateEthSettingsChanged returns early under _refresh; the
            // values just copied match the device anyway.
            EthSettingsChanged = false;
            Message = Value?.Message ?? "";
            ErrorMessage = Value?.ErrorMessage ?? "";
            // Restores the default command preset, which also resets the progress model and hides
            // it.
            SetEnabled(EventType.EthSettingsDefault);
            _refresh = false;
        }

        private void UpdateEthSettingsChanged()
        {
            if (_refresh)
                return;
            // Mono's binding writes each text it shows back to the source, the placeholder without
            // a device too.
            var eth = Value?.EthDevice;
            if (eth == null)
            {
                EthSettingsChanged = false;
                return;
            }

            // Compares the six edited fields with the device. For example, if only IPAddress is
            // changed, equals becomes false, EthSettingsChanged turns on and the preset with Apply
            // and Cancel is chosen. Editing the address back to the device's value returns to the
            // default preset.
            var equals = true;
            equals &= _dhcpEnabled == eth.DhcpEnabled;
            equals &= _ipAddress.Equals(eth.IPAddress);
            equals &= _subnetMask.Equals(eth.SubnetMask);
            equals &= _gateway.Equals(eth.Gateway);
            equals &= _netbiosName.Equals(eth.NetbiosName);
            equals &= _useDefaultNetbiosName.Equals(eth.UseDefaultNetbiosName);
            EthSettingsChanged = !equals;
            SetEnabled(equals ? EventType.EthSettingsDefault : EventType.EthSettingsChanged);
        }

        public void BrowseFtp()
        {
            Value.BrowseFtp();
        }

        private static string GetSerialNumberText(ulong sn)
        {
            // Zero and 0xFFFFFFFF both show as "?"; any other value prints as its decimal digits.
            if (sn != default && sn != 0xFFFFFFFF)
                return sn.ToString();
            else
                return "?";
        }

        #endregion ViewModel

        #region VisibleProperties

        private bool _dhcpEnabled;
        private bool _ethSettingsChanged;
        private IPAddress _ipAddress;
        private IPAddress _subnetMask;
        private IPAddress _gateway;
        private string _netbiosName;
        private bool _useDefaultNetbiosName;

        /// <summary>
        /// True only while Refresh runs, so that setter side effects are suppressed during the
        /// copy.
        /// </summary>
        private bool _refresh;
        private bool _isUsb;
        private bool _isEth;
        private string _text;
        private string _sn;
        private string _macAddress;
        private bool _isDifferentSubnet;
        private bool _ftpAvailiable;

        public bool IsUsb
        {
            get => _isUsb;
            private set
            {
                if (_isUsb != value)
                {
                    _isUsb = value;
                    OnPropertyChanged(nameof(IsUsb));
                }
            }
        }

        public bool IsEth
        {
            get => _isEth;
            private set
            {
                if (_isEth != value)
                {
                    _isEth = value;
                    OnPropertyChanged(nameof(IsEth));
                }
            }
        }

        public string Text
        {
            get => _text;
            private set
            {
                if (_text != value)
                {
                    _text = value;
                    OnPropertyChanged(nameof(Text));
                }
            }
        }

        public string SerialNumber
        {
            get => _sn;
            private set
            {
                if (_sn != value)
                {
                    _sn = value;
                    OnPropertyChanged(nameof(SerialNumber));
                }
            }
        }

        public string MacAddress
        {
            get => _macAddress;
            private set
            {
                if (_macAddress != value)
                {
                    _macAddress = value;
                    OnPropertyChanged(nameof(MacAddress));
                }
            }
        }

        public bool IsDifferentSubnet
        {
            get => _isDifferentSubnet;
            private set
            {
                if (_isDifferentSubnet != value)
                {
                    _isDifferentSubnet = value;
                    // Raised on the UI thread: a rescan after applying settings runs on a worker
                    // thread, and the warning panel this shows must be made on the UI thread.
                    OnPropertyChanged(nameof(IsDifferentSubnet), false);
                }
            }
        }

        public bool FtpAvailiable
        {
            get => _ftpAvailiable;
            private set
            {
                if (_ftpAvailiable != value)
                {
                    _ftpAvailiable = value;
                    OnPropertyChanged(nameof(FtpAvailiable));
                }
            }
        }

        /// <summary>
        /// Besides the change check, this also raises CanNetworkSettingsChanged, its inverse, so
        /// bindings on that property update too.
        /// </summary>
        public bool DhcpEnabled
        {
            get => _dhcpEnabled;
            set
            {
                if (_dhcpEnabled != value)
                {
                    _dhcpEnabled = value;
                    UpdateEthSettingsChanged();
                    OnPropertyChanged(nameof(DhcpEnabled));
                    OnPropertyChanged(nameof(CanNetworkSettingsChanged));
                }
            }
        }

        public bool CanNetworkSettingsChanged => !_dhcpEnabled;

        public IPAddress IPAddress
        {
            get => _ipAddress;
            set
            {
                // A null field always takes the new value; otherwise IPAddress.Equals decides, so
                // the same address in a new object raises nothing.
                if (_ipAddress == null || !_ipAddress.Equals(value))
                {
                    _ipAddress = value;
                    UpdateEthSettingsChanged();
                    OnPropertyChanged(nameof(IPAddress));
                }
            }
        }

        public IPAddress SubnetMask
        {
            get => _subnetMask;
            set
            {
                if (_subnetMask == null || !_subnetMask.Equals(value))
                {
                    _subnetMask = value;
                    UpdateEthSettingsChanged();
                    OnPropertyChanged(nameof(SubnetMask));
                }
            }
        }

        public IPAddress Gateway
        {
            get => _gateway;
            set
            {
                if (_gateway == null || !_gateway.Equals(value))
                {
                    _gateway = value;
                    UpdateEthSettingsChanged();
                    OnPropertyChanged(nameof(Gateway));
                }
            }
        }

        public string NetbiosName
        {
            get => _netbiosName;
            set
            {
                if (_netbiosName != value)
                {
                    _netbiosName = value;
                    UpdateEthSettingsChanged();
                    OnPropertyChanged(nameof(NetbiosName));
                }
            }
        }

        /// <summary>
        /// Also raises NetbiosNameEnabled, its inverse, whenever the flag flips.
        /// </summary>
        public bool UseDefaultNetbiosName
        {
            get => _useDefaultNetbiosName;
            set
            {
                if (_useDefaultNetbiosName != value)
                {
                    _useDefaultNetbiosName = value;
                    UpdateEthSettingsChanged();
                    OnPropertyChanged(nameof(UseDefaultNetbiosName));
                    OnPropertyChanged(nameof(NetbiosNameEnabled));
                }
            }
        }

        public bool NetbiosNameEnabled => !_useDefaultNetbiosName;

        /// <summary>
        /// A snapshot of the device's network settings, taken in Apply and written back by
        /// EndApplyNetworkSettings when the push fails.
        /// </summary>
        private readonly NetworkDevice _savedEthDevice = new NetworkDevice();

        public bool EthSettingsChanged
        {
            get => _ethSettingsChanged;
            private set
            {
                if (_ethSettingsChanged != value)
                {
                    _ethSettingsChanged = value;
                    OnPropertyChanged(nameof(EthSettingsChanged));
                }
            }
        }

        /// <summary>
        /// Stored on the device itself, so it reads false and ignores writes while no device is
        /// bound.
        /// </summary>
        public bool ReadyForUpdate
        {
            get => Value?.ReadyForUpdate ?? false;
            set
            {
                if (Value != null && Value.ReadyForUpdate != value)
                {
                    Value.ReadyForUpdate = value;
                    OnPropertyChanged(nameof(ReadyForUpdate));
                }
            }
        }

        /// <summary>
        /// Also stored on the device; with none bound, the getter falls back to a fixed default and
        /// the setter ignores writes.
        /// </summary>
        public string Password
        {
            get => Value?.Password ?? "admin";
            set
            {
                if (Value != null && Value.Password != value)
                {
                    Value.Password = value;
                    OnPropertyChanged(nameof(Password));
                }
            }
        }

        private bool _passwordColumnVisible = true;

        public bool PasswordColumnVisible
        {
            get => _passwordColumnVisible;
            private set
            {
                if (_passwordColumnVisible != value)
                {
                    _passwordColumnVisible = value;
                    OnPropertyChanged(nameof(PasswordColumnVisible));
                }
            }
        }

        public ProgressViewModel Progress => _progress;

        /// <summary>
        /// The explicit IStatus member exposes the same progress model through the interface type.
        /// </summary>
        IProgress IStatus.Progress => _progress;

        /// <summary>
        /// Writes through to Value.Message, so the text survives a Refresh, which reads it back
        /// from the device.
        /// </summary>
        public string Message
        {
            get => _message;
            private set
            {
                if (_message != value)
                {
                    _message = value;
                    OnPropertyChanged(nameof(Message));
                    if (Value != null)
                        Value.Message = value;
                }
            }
        }

        public string ErrorMessage
        {
            get => _errorMessage;
            private set
            {
                if (_errorMessage != value)
                {
                    _errorMessage = value;
                    OnPropertyChanged(nameof(ErrorMessage));
                    if (Value != null)
                        Value.ErrorMessage = value;
                }
            }
        }

        public string DialogMessage
        {
            get => _dialogMessage;
            private set
            {
                if (_dialogMessage != value)
                {
                    _dialogMessage = value;
                    OnPropertyChanged(nameof(DialogMessage));
                }
            }
        }

        public string MessageSuffix { get; set; }

        #endregion VisibleProperties

        #region Actions

        /// <summary>
        /// Turns off Ping and Select before handing over to the base Update.
        /// </summary>
        public override void Update(DiscoveryManager manager)
        {
            PingEnabled = false;
            SelectEnabled = false;
            base.Update(manager);
        }

        /// <summary>
        /// Selection is refused while there are unapplied edits, or when the device is missing or
        /// unsupported.
        /// </summary>
        public override void Select(DiscoveryManager manager)
        {
            if (!EthSettingsChanged)
                if (Value?.SupportedDevice ?? false)
                    manager.Select(Value);
        }

        /// <summary>
        /// Only Ethernet rows continue. The dialog is prefilled with the device's password, and
        /// choosing Cancel leaves everything untouched.
        /// </summary>
        public override void Apply(DiscoveryManager manager)
        {
            if (!IsEth)
                return;

            using (var form = new PasswordForm
            {
                Password = Value.Device.Password,
                Message = string.Format(LocaleBase.Locale.Discovery.ApplyNetworkSettingsIntentionalFormat, Text),
                Buttons = MessageBoxButtons.OKCancel
            })
            {
                if (form.ShowDialog() != DialogResult.OK)
                    return;
                // The order matters. The snapshot must be taken before the edited values overwrite
                // the device, and the Refresh after the write makes the row show what is being
                // pushed and clears EthSettingsChanged.
                SaveEthDevice();
                NetworkSettingsToDevice();
                Refresh();
                SetEnabled(EventType.ApplyNetworkSettings);
                // The handler is attached before the call, so a completion raised during
                // ApplyNetworkSettings is still caught; EndApplyNetworkSettings detaches itself.
                manager.NetworkSettingsApplied += EndApplyNetworkSettings;
                manager.ApplyNetworkSettings(Value, form.Password);
            }
        }

        /// <summary>
        /// Copies the six network fields from the device into the snapshot; does nothing without an
        /// Ethernet device.
        /// </summary>
        private void SaveEthDevice()
        {
            var device = Value.EthDevice;
            if (device == null)
                return;

            _savedEthDevice.DhcpEnabled = device.DhcpEnabled;
            _savedEthDevice.IPAddress = device.IPAddress;
            _savedEthDevice.SubnetMask = device.SubnetMask;
            _savedEthDevice.Gateway = device.Gateway;
            _savedEthDevice.NetbiosName = device.NetbiosName;
            _savedEthDevice.UseDefaultNetbiosName = device.UseDefaultNetbiosName;
        }

        /// <summary>
        /// Copies the snapshot back into the device's six network fields; does nothing without an
        /// Ethernet device.
        /// </summary>
        private void RestoreEthDevice()
        {
            var device = Value.EthDevice;
            if (device == null)
                return;

            device.DhcpEnabled = _savedEthDevice.DhcpEnabled;
            device.IPAddress = _savedEthDevice.IPAddress;
            device.SubnetMask = _savedEthDevice.SubnetMask;
            device.Gateway = _savedEthDevice.Gateway;
            device.NetbiosName = _savedEthDevice.NetbiosName;
            device.UseDefaultNetbiosName = _savedEthDevice.UseDefaultNetbiosName;
        }

        /// <summary>
        /// Writes the edited field values into the device ahead of the push.
        /// </summary>
        private void NetworkSettingsToDevice()
        {
            var device = Value.EthDevice;
            if (device == null)
                return;

            device.DhcpEnabled = _dhcpEnabled;
            device.IPAddress = _ipAddress;
            device.SubnetMask = _subnetMask;
            device.Gateway = _gateway;
            device.NetbiosName = _netbiosName;
            device.UseDefaultNetbiosName = _useDefaultNetbiosName;
        }

        private void EndApplyNetworkSettings(object sender, DiscoveryDeviceSuccessEventArgs e)
        {
            ((DiscoveryManager)sender).NetworkSettingsApplied -= EndApplyNetworkSettings;
            // On failure the device gets its saved settings back, and the row shows them; on
            // success the pushed values stay.
            if (!e.Success)
            {
                RestoreEthDevice();
                Refresh();
            }
            // Returns the commands to the default preset whether the push succeeded or failed.
            SetEnabled(EventType.EndApplyNetworkSettings);
        }

        /// <summary>
        /// Discards edits by reloading from the device, then cancels the operation of the last
        /// Program call, if there is one.
        /// </summary>
        public override void Cancel(DiscoveryManager manager)
        {
            Refresh();
            _currentOperation?.Cancel();
        }

        public override void Ping(DiscoveryManager manager)
        {
            if (!IsEth)
                return;
            // Opens a console running a continuous ping to the edited address, which can differ
            // from the device's address until the edits are applied.
            Process.Start("cmd.exe", $"/C ping {_ipAddress} -t");
        }

        /// <summary>
        /// Runs synchronously: the caller is blocked until device.Auto and
        /// Bootloader.WaitUsbDeviceRearrival return.
        /// </summary>
        public void Program(IOperation operation, string path)
        {
            SetEnabled(EventType.Program);
            // All interface setup is done on the object from CreateNew, not on Value.Device.
            var device = Value.Device.CreateNew();
            _currentOperation = operation;
            if (Value.EthDevice != null)
            {
                device.InterfaceIndex = BootInterfaceType.Eth;
                // Uses the device's current address, not the edited one.
                device.EthHost = Value.EthDevice.IPAddress.ToString();

                var ethInterface = new BootInterfaceEth(device.IdIP, device.IdIPList, this, operation)
                {
                    Host = device.EthHost,
                    ConnectionFromSN = false,
                    SerialNumber = Value.EthDevice.SerialNumber
                };
                device.SetInterface(ethInterface);
            }
            // When both Ethernet and USB are present, this block runs second, so its interface and
            // InterfaceIndex are the ones left on the device.
            if (Value.UsbDevice != null)
            {
                device.InterfaceIndex = BootInterfaceType.Usb;
                var usbInterface = new BootInterfaceUsb(this, operation)
                {
                    CurrentPath = Value.UsbDevice.Path
                };
                device.SetInterface(usbInterface);
            }
            // The finally block detaches the interface, ends and cancels the operation and
            // restores the default preset even when Auto throws; the exception still propagates.
            try
            {
                device.Password = Password;
                operation.Start();
                device.Auto(path, State.Current.SkipVerify);

                Bootloader.WaitUsbDeviceRearrival(device);
            }
            finally
            {
                device.SetInterface(null);
                operation.OnEnd();
                operation.Cancel();
                SetEnabled(EventType.None);
            }
        }

        /// <summary>
        /// Sets the five command flags for the event. Every call also resets the progress model and
        /// shows it only for Program.
        /// </summary>
        private void SetEnabled(EventType type)
        {
            switch (type)
            {
                case EventType.EthSettingsChanged:
                    UpdateEnabled = true;
                    SelectEnabled = false;
                    ApplyEnabled = true;
                    CancelEnabled = true;
                    PingEnabled = IsEth;
                    break;
                case EventType.ApplyNetworkSettings:
                    UpdateEnabled = false;
                    SelectEnabled = false;
                    ApplyEnabled = false;
                    CancelEnabled = false;
                    PingEnabled = false;
                    break;
                case EventType.Program:
                    UpdateEnabled = false;
                    SelectEnabled = false;
                    ApplyEnabled = false;
                    CancelEnabled = true;
                    PingEnabled = false;
                    break;
                default:
                    UpdateEnabled = true;
                    // Select stays off for unsupported devices and while no device is bound.
                    SelectEnabled = Value?.SupportedDevice ?? false;
                    ApplyEnabled = false;
                    CancelEnabled = false;
                    PingEnabled = IsEth;
                    break;
            }
            _progress.Reset();
            _progress.IsVisible = type == EventType.Program;
        }

        #endregion Actions
    }
}
