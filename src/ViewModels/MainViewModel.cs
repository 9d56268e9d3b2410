/*
 * Main view model of a meter bootloader window that drives device actions, remembers user settings
 * and switches between screen layouts. Each public action runs its dialogs and checks on the UI
 * thread, marks the shared BootloaderStatus as busy through OnStartAction, then runs a matching Do
 * method on a task; that method ends with OnEndAction or OnEndAuto, which release the operation
 * and reset the status flags. The selected device from the device list is the hub:
 * SelectedDeviceChanged hands it to the child view models and listens for its lost connection. The
 * constructor seeds everything from the first known device, then RestoreState overlays saved
 * settings. SaveState writes them back when the window closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using PelroLia.Devices;
using PelroLia.Discovery;
using PelroLia.Interfaces;
using System.Threading.Tasks;
using System.IO;

namespace PelroLia.ViewModels
{
    public class MainViewModel : ViewModelBase
    {
        readonly Form _form;
        readonly IStatus _status;
        readonly IOperation _operation;
        readonly SeriesListViewModel _series;
        readonly DeviceListViewModel _devices;
        readonly InterfaceListViewModel _interfaces;
        readonly FirmwaresListViewModel _firmwares;
        readonly PasswordViewModel _password;
        readonly SetSerialViewModel _setSerial;
        readonly ButtonsEnabledViewModel _buttonsEnabled;                
        readonly UpdateFirmwareManager _updater;
        readonly DiscoveryManager _discovery;
        /// <summary>
        /// Key typed into the activation dialog on the UI thread and read afterwards by the worker
        /// in DoEnterActivationKeyAuto.
        /// </summary>
        byte[] _activationKey;
        /// <summary>
        /// Target file picked by GetMeter on the UI thread and used later by DoGetMeter on the
        /// worker.
        /// </summary>
        string _saveMeterPath;
        /// <summary>
        /// Open activation dialog, kept only while it is shown so OnLostConnection can close it;
        /// null otherwise.
        /// </summary>
        EnterKeyForm _enterKey;        
        bool _deviceSelectorVisible;
        bool _commandsPanelVisible;
        bool _extendedCommandsVisible;
        bool _discoveryPanelVisible;
        /// <summary>
        /// Current layout; starts at the enum default, so the first UpdateViewState call with a
        /// different value always applies.
        /// </summary>
        ViewState _viewState;
        bool _simpleView;
        bool _extendedView;
        bool _discoveryView;
        bool _discoveryProgramView;
        bool _discoveryPanelProgram;        
        /// <summary>
        /// Re-entrancy guard for UpdateViewState, since setting view properties raises change
        /// notifications that may call back into it.
        /// </summary>
        bool _viewStateChange = false;
        /// <summary>
        /// Device whose LostConnection event is currently subscribed, kept so the handler can be
        /// detached when the selection changes.
        /// </summary>
        BaseDevice _device;
        /// <summary>
        /// Last Simple or Extended layout; the discovery layouts are never stored here, so
        /// RestoreViewState always returns to a device-control layout.
        /// </summary>
        ViewState _lastView = ViewState.Simple;

        #region Actions

        public void Auto()
        {
            var device = _devices.SelectedItem;
            // The warning dialog runs before any status change, so declining it leaves the window
            // untouched.
            if (!CheckFirmwareWarning()) return;
            BootloaderStatus.UpdateStatus(BootloaderStatusType.ProgressVisible);
            // Only this device family has the display option; the global setting is copied onto
            // the device before the worker reads it.
            if (device is Enmi4MEBase) ((Enmi4MEBase)device).TurnOffDisplay = State.Current.EnmiTurnOffDisplay;
            OnStartAction();            
            Task.Factory.StartNew(DoAuto);
        }

        void DoAuto()
        {
            var device = _devices.SelectedItem;
            var iface = _interfaces.SelectedItem;
            device.SetInterface(iface);
            Bootloader.Auto(device, _firmwares);
            // OnEndAuto rather than OnEndAction: it clears Wait, Cancel, EnableButtons and
            // ProgressVisible together, whatever the connection state.
            OnEndAuto();
        }

        public void ResetCfg()
        {
            if (MessageBox.Show(_form, LocaleBase.Locale.MainForm.ResetCfgQuestion, LocaleBase.Locale.MainForm.Title,
                MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes) return;
            OnStartAction();
            Task.Factory.StartNew(DoResetCfg);
        }

        void DoResetCfg()
        {
            var device = _devices.SelectedItem;
            device.SetInterface(_interfaces.SelectedItem);
            device.ResetCfg();
            // A configuration reset makes the device drop off USB, so the worker blocks until it
            // reappears before releasing the UI.
            Bootloader.WaitUsbDeviceRearrival(device);
            OnEndAuto();
        }

        public void EnterActivationKeyAuto()
        {
            OnStartAction();
            Task.Factory.StartNew(DoEnterActivationKeyAuto);
        }

        void DoEnterActivationKeyAuto()
        {
            var device = _devices.SelectedItem;
            device.SetInterface(_interfaces.SelectedItem);
            var connected = device.Connect();
            // The dialog must be shown on the UI thread, so the worker marshals it through
            // Form.Invoke and blocks until it returns; the key is written only if the device
            // connected and the user pressed OK.
            if(connected && ((bool)_form.Invoke(new BoolDelgate(ShowEnterKeyForm)))) device.EnterKey(_activationKey);
            // The device is reset after a successful connect whether or not a key was entered, and
            // then it re-enumerates on USB.
            if(connected) device.Reset();
            Bootloader.WaitUsbDeviceRearrival(device);
            OnEndAuto();
        }

        bool ShowEnterKeyForm()
        {
            // _enterKey is assigned through the using statement so OnLostConnection can close the
            // open dialog; closing a modal form makes ShowDialog return a non-OK result, so no key
            // is stored.
            bool result; using (_enterKey = new EnterKeyForm(_devices.SelectedItem) { Font = _form.Font })
            {
                result = _enterKey.ShowDialog() == DialogResult.OK;
                if (result) _activationKey = _enterKey.Key;
            }
            _enterKey = null;
            return result;
        }

        public void Connect()
        {
            // Clears the Connected flag before trying, so a failed Connect leaves the status
            // disconnected.
            BootloaderStatus.UpdateStatus(BootloaderStatusType.None, BootloaderStatusType.Connected);
            OnStartAction();
            Task.Factory.StartNew(DoConnect);
        }

        void DoConnect()
        {
            var device = _devices.SelectedItem;
            device.SetInterface(_interfaces.SelectedItem);
            // The result of Connect becomes the shared connection flag that OnEndAction and
            // UpdateViewState read later.
            BootloaderStatus.Connected = device.Connect();
            try
            {
                // A failure while refreshing the serial number view is only logged; finally still
                // runs OnEndAction so the buttons are released.
                _setSerial.Update();
            }
            catch (Exception ex)
            {
                Log.Add(ex);
            }
            finally
            {
               OnEndAction();
            }
        }

        public void Reset()
        {
            BootloaderStatus.UpdateStatus(BootloaderStatusType.Wait, BootloaderStatusType.Reset);
            OnStartAction();
            Task.Factory.StartNew(DoReset);
        }

        void DoReset()
        {
            var device = _devices.SelectedItem;
            device.Reset();
            // Marked disconnected right after the reset command, before waiting for USB
            // re-enumeration.
            BootloaderStatus.Connected = false;
            Bootloader.WaitUsbDeviceRearrival(device);
            OnEndAction();
        }

        public void Erase()
        {
            // Erase is the only action here that also enables Cancel up front; OnStartAction adds
            // CancelEnabled for the others as well.
            BootloaderStatus.UpdateStatus(BootloaderStatusType.ProgressVisible, BootloaderStatusType.CancelEnabled);
            OnStartAction();
            Task.Factory.StartNew(DoErase);
        }

        void DoErase()
        {
            _devices.SelectedItem.Erase();
            OnEndAction();
        }

        public void Programm()
        {
            if (!CheckFirmwareWarning()) return;
            BootloaderStatus.UpdateStatus(BootloaderStatusType.ProgressVisible);
            OnStartAction();
            Task.Factory.StartNew(DoProgramm);
        }

        public void DoProgramm()
        {
            // Checked again on the worker because CheckFirmwareWarning returns true when no usable
            // firmware is selected.
            if(!CheckFirmwarePath()) { OnEndAction(); return; }
            _devices.SelectedItem.Program(_firmwares.SelectedItem.FullPath);
            OnEndAction();
        }

        public void Verify()
        {
            BootloaderStatus.UpdateStatus(BootloaderStatusType.ProgressVisible);
            OnStartAction();
            Task.Factory.StartNew(DoVerify);
        }

        void DoVerify()
        {
            // With no usable firmware selected, the error is shown on the status bar and the
            // action ends without touching the device.
            if (!CheckFirmwarePath()) { _status.SetError(LocaleBase.Locale.BaseDevice.MeterIdentificatorNotFount); OnEndAction(); return; }
            _devices.SelectedItem.Verify(_firmwares.SelectedItem.FullPath);
            OnEndAction();
        }

        public void GetMeter()
        {
            var device = _devices.SelectedItem;
            // Devices with SaveGetMeter ask for a target file, with the default name taken from
            // HexName or else Name; cancelling the dialog aborts before any status change. Other
            // devices write Name plus ".mhx".
            if (device.SaveGetMeter)
            {
                var filter = "Motorola HEX|*.mhx";
                var initialFileName = string.IsNullOrEmpty(device.HexName) ? device.Name : device.HexName;
                using (SaveFileDialog sfd = new SaveFileDialog { Filter = filter, FileName = initialFileName, AddExtension = true })
                {
                    if (sfd.ShowDialog() != DialogResult.OK) return;
                    _saveMeterPath = sfd.FileName;
                }
            }
            else
            {
                _saveMeterPath = device.Name + ".mhx";
            }
            BootloaderStatus.UpdateStatus(BootloaderStatusType.ProgressVisible);
            OnStartAction();
            Task.Factory.StartNew(DoGetMeter);
        }

        void DoGetMeter()
        {
            _devices.SelectedItem.GetMeter(_saveMeterPath);
            OnEndAction();
        }

        public void SetSerial()
        {
            OnStartAction();
            Task.Factory.StartNew(DoSetSerial);
        }

        void DoSetSerial()
        {
            _devices.SelectedItem.SetSerial(_setSerial.SerialNumber);
            OnEndAction();
        }

        public void Cancel()
        {
            // Sets the Cancel flag before cancelling the operation; UpdateStateChanged reads this
            // flag to hide the download-failed error that a cancellation causes.
            BootloaderStatus.UpdateStatus(BootloaderStatusType.Cancel, BootloaderStatusType.Wait);
            _operation.Cancel();
        }

        public void OnLostConnection()
        {
            // Raised through the device's LostConnection event; clears Connected and Wait,
            // releases the operation and closes a pending activation dialog.
            BootloaderStatus.UpdateStatus(BootloaderStatusType.None, BootloaderStatusType.Connected | BootloaderStatusType.Wait);
            OnEndAction();
            if (_enterKey != null && !_enterKey.IsDisposed) _enterKey.Close();            
        }

        /// <summary>
        /// Returns true to go on and false only when the user dismisses the warning dialog. It
        /// returns true at once when the device has warnings disabled or no usable firmware is
        /// selected, leaving the missing path to the action itself.
        /// </summary>
        bool CheckFirmwareWarning()
        {
            var device = _devices.SelectedItem;
            if (device.DisableCheckFirmwareWarning) return true;
            if (!CheckFirmwarePath()) return true;
            string path = _firmwares.SelectedItem.FullPath ?? "";
            string name = System.IO.Path.GetFileNameWithoutExtension(path);
            string dir = System.IO.Path.GetDirectoryName(path);
            // The warning is a text file beside the firmware with the same base name, e.g.
            // fw/meter.mhx is checked against fw/meter_warning.txt.
            string warningFile = System.IO.Path.Combine(dir, name + "_warning.txt");
            var result = true;
            if (System.IO.File.Exists(warningFile))
            {
                using (var frm = new FirmwareWarningForm())
                {
                    frm.SetText(dir, warningFile, State.Current.Lang == Language.Ru);
                    frm.DisableWarning = device.DisableCheckFirmwareWarning;
                    result = frm.ShowDialog() == DialogResult.OK;
                    // Only an OK answer stores the dialog's "don't warn again" choice on the
                    // device, and SaveState persists it.
                    if (result) device.DisableCheckFirmwareWarning = frm.DisableWarning;
                }
            }
            return result;
        }

        bool CheckFirmwarePath()
        {
            var item = _firmwares.SelectedItem;
            // Usable only when a real file item is selected, not the null placeholder and not the
            // download entry.
            return item != null && !item.IsNullItem && !item.IsDownloadItem;
        }
        #endregion

        #region OnEnd

        void OnStartAction()
        {
            // The operation is started before the status flips to Wait, so Cancel has a live
            // operation to stop as soon as the Cancel button is enabled.
            _operation.Start();
            BootloaderStatus.UpdateStatus(BootloaderStatusType.Wait | BootloaderStatusType.CancelEnabled,
                                           BootloaderStatusType.EnableButtons);
        }

        void OnEndAuto()
        {
            BootloaderStatus.UpdateStatus(BootloaderStatusType.None, BootloaderStatusType.Wait | BootloaderStatusType.Cancel |
                    BootloaderStatusType.EnableButtons | BootloaderStatusType.ProgressVisible);
            _operation.Cancel();
        }

        /// <summary>
        /// Ends an action and picks the button state by connection. When connected, EnableButtons
        /// joins the first group with CancelEnabled; when not, it joins the second group with Wait,
        /// ProgressVisible, Reset and Cancel.
        /// </summary>
        void OnEndAction()
        {
            _operation.Cancel();
            var local = BootloaderStatusType.EnableButtons;
            var connected = BootloaderStatusType.EnableButtons;
            if (BootloaderStatus.Connected) connected = BootloaderStatusType.None;
            else local = BootloaderStatusType.None;
            BootloaderStatus.UpdateStatus(
                            local | BootloaderStatusType.CancelEnabled,
                            connected | BootloaderStatusType.Wait | BootloaderStatusType.ProgressVisible | BootloaderStatusType.Reset | BootloaderStatusType.Cancel
                        );
        }
        #endregion

        #region On

        internal void OnClosing()
        {
            // A device still connected or mid-operation is reset before closing, then settings are
            // saved.
            if (BootloaderStatus.Connected || BootloaderStatus.Wait)
                if (_devices.SelectedItem != null) _devices.SelectedItem.Reset();
            SaveState();
        }
        
        #endregion

        #region State

        /// <summary>
        /// Overlays saved settings onto the devices, then restores series, device, interface
        /// options and layout. Devices without a saved entry keep their defaults.
        /// </summary>
        public void RestoreState()
        {
            var state = State.Current;
            foreach (var device in DeviceList.GetAll())
            {
                if (state.DevicesState != null && state.DevicesState.ContainsKey(device.ID))
                {
                    var devState = state.DevicesState[device.ID];
                    if (state.SavePassword)
                    {
                        // A password that cannot be decrypted for this user or machine comes back
                        // null and leaves the device password unchanged.
                        var decr = GetDecryptedPassword(devState.Password);
                        if (!string.IsNullOrEmpty(decr)) device.Password = decr;
                    }
                    if (!string.IsNullOrEmpty(devState.MetersList))
                    {
                        // Entries are split on either CR or LF with empties dropped, which
                        // reverses the CRLF join in SaveState.
                        var list = devState.MetersList.Split("\r\n".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                        var file = list.ElementAtOrDefault(devState.MeterId);

                        //check file exists                        
                        var decrList = list.Where(x => !string.IsNullOrEmpty(x) && File.Exists(x)).ToList();
                        // The saved index is mapped into the filtered list. Example: files a, b, c
                        // with MeterId 2 and b deleted gives a, c, and c is now index 1; if c
                        // itself is gone, IndexOf returns -1 and index 0 is used.
                        var index = decrList.IndexOf(file);
                        if (index < 0) index = 0;
                        foreach (var f in decrList) device.Firmwares.Add(f);

                        devState.MeterId = index;
                    }
                    device.InterfaceIndex = (BootInterfaceType)devState.InterfaceId;
                    device.AutoUpdateFirmwareEnabled = devState.AutoUpdate;
                    device.FirmwareIndex = devState.MeterId;
                    device.EthHost = devState.EthernetHost;                    
                    device.ComPortName = devState.ComPortName;
                    device.ComPortSpeed = devState.ComPortBaudRate;
                    device.ComPortAddress = devState.ComPortAddress;
                    device.DisableCheckFirmwareWarning = devState.DisableCheckFirmwareWarning;                    
                    // The firmware list may show this device already (the first one seeds it), so
                    // it is rebuilt from the restored files.
                    device.OnFirmwaresUpdated();
                }
            }

            // Per-series selection is restored by series name, so renamed or new series keep their
            // own default.
            if (state.DevInGroupId != null)
                foreach (var g in _series.List)
                    if (state.DevInGroupId.ContainsKey(g.Name))
                        g.SelectedIndex = state.DevInGroupId[g.Name];

            // Out-of-range saved indexes fall back to the first series or device; First throws if
            // the list is empty.
            var selectedSeries = _series.List.ElementAtOrDefault(state.GroupId) ?? _series.List.First();
            _series.SetSeries(selectedSeries.Name);
            _devices.SetDevice(_devices.List.ElementAtOrDefault(state.DevId) ?? _devices.List.First());
            _interfaces.EthInterface.ConnectionFromSN = state.EthSNConnection;
            _interfaces.EthInterface.SerialNumber = state.EthSN;
            _interfaces.UsbInterface.BlockUsb = state.BlockUsb;
            var viewState = (ViewState)state.ViewId;
            var args = Environment.GetCommandLineArgs();
            // args[0] is the program path, so args[1] is the first user argument; an .mhx file
            // given there is opened and its device looked up.
            if (args.Length > 1)
            {
                var filename = args[1];
                if (Path.GetExtension(filename).ToLower() == ".mhx")
                {
                    OpenMeter(filename, true);
                    // Discovery layouts hide the firmware panel, so a file opened from the command
                    // line forces a device-control layout.
                    if (viewState != ViewState.Simple && viewState != ViewState.Extended) viewState = ViewState.Simple;
                }
            }
            UpdateViewState(viewState);

            // Applied last, after devices and firmware lists are already restored.
            if (!string.IsNullOrEmpty(state.FirmwareDirectory)) PathManager.FirmwareDirectory = state.FirmwareDirectory;
        }

        /// <summary>
        /// Collects settings from the view models and every device into State.Current and saves
        /// them through State.Save.
        /// </summary>
        public void SaveState()
        {
            if (_devices.SelectedItem != null)
            {
                _series.SaveIndex(_devices.SelectedItem.GroupName, _devices.SelectedIndex);
                var iface = _interfaces.SelectedItem;
                // The selected interface is copied onto the device first so the per-device loop
                // below saves it.
                if (iface != null) _devices.SelectedItem.InterfaceIndex = iface.Type;
            }

            _firmwares.SaveDevice(true);
            _interfaces.SaveDevice();
            var state = State.Current;

            state.GroupId = _series.SelectedIndex;
            state.DevId = _devices.SelectedIndex;
            state.DevInGroupId = _series.List.ToDictionary(x => x.Name, x => x.SelectedIndex);
            state.EthSN = _interfaces.EthInterface.SerialNumber;
            state.EthSNConnection = _interfaces.EthInterface.ConnectionFromSN;
            state.BlockUsb = _interfaces.UsbInterface.BlockUsb;
            var savePassword = State.Current.SavePassword;
            // Rebuilt from scratch on every save, so entries for devices no longer listed are
            // dropped; Add throws if two devices share an ID.
            state.DevicesState = new Dictionary<uint, DevState>();
            foreach (var d in DeviceList.GetAll())
            {
                state.DevicesState.Add(d.ID, new DevState
                {
                    DevName = d.Name,
                    MetersList = string.Join("\r\n", d.Firmwares),
                    MeterId = d.FirmwareIndex,
                    InterfaceId = (int)d.InterfaceIndex,
                    EthernetHost = d.EthHost,
                    ComPortName = d.ComPortName,
                    ComPortBaudRate = d.ComPortSpeed,
                    ComPortAddress = d.ComPortAddress,
                    AutoUpdate = d.AutoUpdateFirmwareEnabled,
                    Password = savePassword ? GetCryptedPassword(d.Password) : null,
                    DisableCheckFirmwareWarning = d.DisableCheckFirmwareWarning
                });
            }
            state.ViewId = (int)_viewState;
            state.FirmwareDirectory = PathManager.FirmwareDirectory;
            State.Save();
        }

        /// <summary>
        /// Prefixes the password with the first network adapter's physical address as uppercase
        /// hex, encrypts the UTF-8 bytes with Windows DPAPI for the current user, and returns the
        /// result as hex, two characters per byte. An empty password becomes null, so only the
        /// prefix is encrypted.
        /// </summary>
        string GetCryptedPassword(string password)
        {
            if (string.IsNullOrEmpty(password)) password = null;
            var mac = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces().
                        FirstOrDefault().GetPhysicalAddress().GetAddressBytes().Select(x => x.ToString("X2"));
            var bytes = System.Security.Cryptography.ProtectedData.Protect(System.Text.Encoding.UTF8.GetBytes(string.Join("", mac) + password), null, System.Security.Cryptography.DataProtectionScope.CurrentUser);
            return string.Join("", bytes.Select(x => x.ToString("X2")));
        }

        string GetDecryptedPassword(string cryptData)
        {
            // Reverses GetCryptedPassword: hex to bytes, DPAPI decrypt, then strip the adapter
            // prefix. It returns null when the input is empty, decryption throws or the prefix
            // does not match the current first adapter.
            if (string.IsNullOrEmpty(cryptData)) return null;
            // Two hex characters per byte, so a 6-character string gives 3 bytes; an odd trailing
            // character is ignored.
            var bytes = new byte[cryptData.Length / 2];
            for (var i = 0; i < bytes.Length; i++)
            {
                if (i * 2 + 1 >= cryptData.Length) return null;
                byte.TryParse(cryptData.Substring(i * 2, 2), System.Globalization.NumberStyles.HexNumber, null, out var b);
                bytes[i] = b;
            }
            byte[] decrData;
            try
            {
                decrData = System.Security.Cryptography.ProtectedData.Unprotect(bytes, null, System.Security.Cryptography.DataProtectionScope.CurrentUser);
            }
            catch
            {
                return null;
            }
            var str = System.Text.Encoding.UTF8.GetString(decrData);
            var mac = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces().
                        FirstOrDefault().GetPhysicalAddress().GetAddressBytes().Select(x => x.ToString("X2"));
            var header = string.Join("", mac);
            if (!str.StartsWith(header)) return null;
            // An empty stored password decrypts to an empty string here, which RestoreState treats
            // as nothing to restore.
            return str.Remove(0, header.Length);
        }        

        #endregion

        #region Properties

        public SeriesListViewModel Series { get { return _series; } }
        public DeviceListViewModel Devices { get { return _devices; } }
        public InterfaceListViewModel Interfaces { get { return _interfaces; } }
        public PasswordViewModel Password { get { return _password; } }
        public FirmwaresListViewModel Firmwares { get { return _firmwares; } }
        public SetSerialViewModel SetSerialSelector { get { return _setSerial; } }
        public ButtonsEnabledViewModel ButtonsEnabled { get { return _buttonsEnabled; } }
        public DiscoveryManager Discovery { get { return _discovery; } }        

        /// <summary>
        /// The visibility and view flags below raise PropertyChanged only when the value changes,
        /// and only UpdateViewState sets them.
        /// </summary>
        public bool DeviceSelectorVisible
        {
            get { return _deviceSelectorVisible; }
            private set { if (_deviceSelectorVisible != value) { _deviceSelectorVisible = value; OnPropertyChanged("DeviceSelectorVisible"); } }
        }

        public bool CommandsPanelVisible
        {
            get { return _commandsPanelVisible; }
            private set { if (_commandsPanelVisible != value) { _commandsPanelVisible = value; OnPropertyChanged("CommandsPanelVisible"); } }
        }

        public bool ExtendedCommandsVisible
        {
            get { return _extendedCommandsVisible; }
            private set { if (_extendedCommandsVisible != value) { _extendedCommandsVisible = value; OnPropertyChanged("ExtendedCommandsVisible"); } }
        }

        public bool DiscoveryPanelVisible
        {
            get { return _discoveryPanelVisible; }
            private set { if (_discoveryPanelVisible != value) { _discoveryPanelVisible = value; OnPropertyChanged("DiscoveryPanelVisible"); } }
        }

        public bool SimpleView
        {
            get { return _simpleView; }
            private set { if (_simpleView != value) { _simpleView = value; OnPropertyChanged("SimpleView"); } }
        }

        public bool ExtendedView
        {
            get { return _extendedView; }
            private set { if (_extendedView != value) { _extendedView = value; OnPropertyChanged("ExtendedView"); } }
        }

        public bool DiscoveryView
        {
            get { return _discoveryView; }
            private set { if (_discoveryView != value) { _discoveryView = value; OnPropertyChanged("DiscoveryView"); } }
        }

        public bool DiscoveryProgramView
        {
            get { return _discoveryProgramView; }
            private set { if (_discoveryProgramView != value) { _discoveryProgramView = value; OnPropertyChanged("DiscoveryProgramView"); } }
        }

        public bool DiscoveryPanelIsProgram
        {
            get { return _discoveryPanelProgram; }
            private set { if (_discoveryPanelProgram != value) { _discoveryPanelProgram = value; OnPropertyChanged("DiscoveryPanelIsProgram"); } }
        }

        public ViewState ViewState { get { return _viewState; } }        

        #endregion

        #region Constructor

        /// <summary>
        /// Status, operation and buttonsEnabled are required and throw ArgumentNullException when
        /// null; form is passed on without a check.
        /// </summary>
        public MainViewModel(IStatus status, IOperation operation, ButtonsEnabledViewModel buttonsEnabled, Form form) : base(form)
        {
            _status = status ?? throw new ArgumentNullException("status");
            _operation = operation ?? throw new ArgumentNullException("operation");
            _updater = new UpdateFirmwareManager(operation.Handler);
            _form = form;            
            _series = new SeriesListViewModel(form);
            _devices = new DeviceListViewModel(form);
            _interfaces = new InterfaceListViewModel(status, operation, form);
            _firmwares = new FirmwaresListViewModel(status, operation, form);
            _password = new PasswordViewModel(form);
            _setSerial = new SetSerialViewModel(form);
            _buttonsEnabled = buttonsEnabled ?? throw new ArgumentNullException("buttonsEnabled");

            // The first device in DeviceList seeds every child view model before saved settings
            // are applied.
            var device = DeviceList.GetAll().FirstOrDefault();
            _series.SetSeries(device.GroupName);
            _devices.SetDevice(device);
            _interfaces.SetInterface(device.InterfaceIndex);
            _firmwares.Device = device;
            _password.Device = device;
            _setSerial.Device = device;
            _series.Devices = _devices;
            _interfaces.Password = _password;
            // Subscribed before RestoreState so that restoring the selected device rewires the
            // child view models.
            _devices.SelectedIndexChanged += (s, e) => SelectedDeviceChanged();
            _discovery = new DiscoveryManager(DeviceList.GetAll()) { Status = status };
            _discovery.DeviceSelected += (s, e) => SetDevice(e.Discovery);
            DiscoveryManager.Current = _discovery;
            SetUpdateFirmwareManagerEvents();                        
            RestoreState();
            // Called explicitly so the LostConnection subscription and child Device properties are
            // set at least once, whether or not restoring raised SelectedIndexChanged.
            SelectedDeviceChanged();           
            
            // Registers every device's USB product IDs with the detector, using the PIDList when
            // present and the single PID otherwise, then refreshes detected devices.
            foreach (var device2 in DeviceList.GetAll())
            {
                if (device2.PIDList != null)
                {
                    foreach (var pid in device2.PIDList) RenraZo.Usb.UsbDeviceDetector.AddProductId(pid);
                }
                else
                {
                    RenraZo.Usb.UsbDeviceDetector.AddProductId(device2.PID);
                }
            }
            RenraZo.Usb.UsbDeviceDetector.UpdateDevices();
        }

        /// <summary>
        /// Handles a device picked in the discovery panel: it returns to the last device-control
        /// layout and then selects the device. Ethernet takes priority over USB, with the host or
        /// USB path filled in for the chosen interface.
        /// </summary>
        void SetDevice(DiscoveryDevice discovery)
        {            
            RestoreViewState();
            var type = discovery.EthDevice != null ? BootInterfaceType.Eth :
                discovery.UsbDevice != null ? BootInterfaceType.Usb : BootInterfaceType.None;
            _series.SetSeries(discovery.Device.GroupName);
            _devices.SetDevice(discovery.Device);
            _interfaces.SetInterface(type);
            if (type == BootInterfaceType.Eth) Interfaces.EthInterface.Host = discovery.EthDevice.IPAddress.ToString();
            if (type == BootInterfaceType.Usb) Interfaces.UsbInterface.SetUsbDevice(discovery.UsbDevice.Path);
        }

        void SetDevice(BaseDevice device)
        {
            _series.SetSeries(device.GroupName);
            _devices.SetDevice(device);            
        }

        /// <summary>
        /// Detaches from the old device before attaching to the new one, so a deselected device can
        /// no longer end actions, and resets the firmware updater.
        /// </summary>
        void SelectedDeviceChanged()
        {
            if(_device != null) _device.LostConnection -= OnLostConnection;
            _device = _devices.SelectedItem;
            if(_device != null) _device.LostConnection += OnLostConnection;
            _updater.Reset();
            // No selection means no extended operations are offered.
            _buttonsEnabled.AvailiableOperations = _device == null ? ExtendedOperations.None : _device.AvailiableExtendedOperations;
            _interfaces.Device = _device;
            _password.Device = _device;
            _firmwares.Device = _device;
            _setSerial.Device = _device;
        }

        void OnLostConnection(object sender, EventArgs e)
        {
            OnLostConnection();
        }

        #endregion

        #region Other

        /// <summary>
        /// Opens a firmware file. With findDevice set, the first call opens it without binding; if
        /// the file belongs to another device, that device is selected and the method calls itself
        /// once with findDevice false. The inner call does not recurse, and drawing stays suspended
        /// across both calls.
        /// </summary>
        public void OpenMeter(string path, bool findDevice)
        {
            _form.SuspendDrawing();
            var device = _firmwares.OpenMeter(path, !findDevice);
            if (device != null && findDevice)
            {
                if ((device != _devices.SelectedItem) || (device != _firmwares.Device))
                {
                    SetDevice(device);
                    if (_firmwares.Device != device) _firmwares.Device = device;
                    OpenMeter(path, false);
                }
            }
            _form.ResumeDrawing();
        }

        #endregion

        #region ViewState

        public void RestoreViewState()
        {
            UpdateViewState(_lastView);
        }

        public void UpdateViewState(ViewState viewState)
        {
            if (viewState == ViewState.None) viewState = ViewState.Simple;
            // Returns unchanged when view switching is disabled, a switch is already in progress
            // or the layout is already current; this happens before SuspendDrawing, so no
            // unmatched ResumeDrawing follows.
            if (!_buttonsEnabled.ChangeViewEnabled || _viewStateChange || _viewState == viewState) return;
            _viewStateChange = true;
            _form.SuspendDrawing();

            switch (viewState)
            {
                case ViewState.Simple:
                    DeviceSelectorVisible = true;
                    CommandsPanelVisible = true;
                    ExtendedCommandsVisible = false;
                    DiscoveryPanelVisible = false;
                    _buttonsEnabled.DefaultView = true;
                    _interfaces.IsVisible = true;                    
                    _firmwares.IsVisible = true;
                    // The password field is shown for Ethernet connections or devices that require
                    // a secure connection.
                    _password.IsVisible = _interfaces.SelectedItem?.Type == BootInterfaceType.Eth || (_devices.SelectedItem?.SecureConnect ?? false);
                    // The serial number editor is shown only while connected.
                    _setSerial.IsVisible = BootloaderStatus.Connected;
                    _lastView = viewState;
                    break;

                case ViewState.Extended:
                    DeviceSelectorVisible = true;
                    CommandsPanelVisible = true;
                    ExtendedCommandsVisible = true;
                    DiscoveryPanelVisible = false;
                    _buttonsEnabled.DefaultView = true;
                    _interfaces.IsVisible = true;
                    _firmwares.IsVisible = true;
                    _password.IsVisible = _interfaces.SelectedItem?.Type == BootInterfaceType.Eth || (_devices.SelectedItem?.SecureConnect ?? false);
                    _setSerial.IsVisible = BootloaderStatus.Connected;
                    _lastView = viewState;
                    break;

                case ViewState.Discovery:
                    DeviceSelectorVisible = false;
                    CommandsPanelVisible = false;
                    ExtendedCommandsVisible = false;
                    DiscoveryPanelVisible = true;
                    DiscoveryPanelIsProgram = false;
                    _buttonsEnabled.DefaultView = false;
                    _interfaces.IsVisible = false;
                    _firmwares.IsVisible = false;
                    _password.IsVisible = false;
                    _setSerial.IsVisible = false;
                    break;

                case ViewState.DiscoveryProgram:
                    DeviceSelectorVisible = false;
                    CommandsPanelVisible = false;
                    ExtendedCommandsVisible = false;
                    DiscoveryPanelVisible = true;
                    DiscoveryPanelIsProgram = true;
                    _buttonsEnabled.DefaultView = false;
                    _interfaces.IsVisible = false;
                    _firmwares.IsVisible = false;
                    _password.IsVisible = false;
                    _setSerial.IsVisible = false;
                    break;
            }

            // These flags are exclusive: exactly one is true for the four handled layouts.
            SimpleView = viewState == ViewState.Simple;
            ExtendedView = viewState == ViewState.Extended;
            DiscoveryView = viewState == ViewState.Discovery;
            DiscoveryProgramView = viewState == ViewState.DiscoveryProgram;
            _viewState = viewState;
            _viewStateChange = false;
            _form.ResumeDrawing();
        }
        #endregion

        #region UpdateFirmwareManager events

        /// <summary>
        /// FirmwareUpdated is a static event, so this view model receives completions from every
        /// updater, not only _updater.
        /// </summary>
        void SetUpdateFirmwareManagerEvents()
        {
            _updater.StateChanged += UpdateStateChanged;
            _updater.DownloadProgressChanged += FirmwareDownloadProgressChanged;
            UpdateFirmwareManager.FirmwareUpdated += FirmwareUpdated;
        }

        void UpdateStateChanged(object sender, SolvoZa.Update.UpdateServiceStatusEventArgs e)
        {
            var updater = (UpdateFirmwareManager)sender;
            var message = "";
            var error = "";
            switch (updater.State)
            {
                case SolvoZa.Update.UpdateServiceState.UpdateNotNeeded:
                    message = LocaleBase.Locale.Update.UpdateNotNeeded;
                    break;
                // A state value of 404 is reported with the Server404Error text and the firmware
                // server name.
                case (SolvoZa.Update.UpdateServiceState)404:
                    error = string.Format(LocaleBase.Locale.Update.Server404Error, State.GetFirmwareServerName());
                    break;
                case SolvoZa.Update.UpdateServiceState.ServerError:
                    error = string.Format(LocaleBase.Locale.Update.ServerError, State.GetFirmwareServerName());
                    break;
                case SolvoZa.Update.UpdateServiceState.DownloadComplete:
                    message = string.Format(LocaleBase.Locale.Update.DownloadComplete, State.GetFirmwareServerName());
                    break;
                case SolvoZa.Update.UpdateServiceState.DownloadFailed:
                    // A failed download after the user pressed Cancel shows no error.
                    if (BootloaderStatus.Cancel) break;
                    error = string.Format(LocaleBase.Locale.Update.DownloadFailed, State.GetFirmwareServerName());
                    break;
                case SolvoZa.Update.UpdateServiceState.Downloading:
                    message = string.Format(LocaleBase.Locale.Update.Downloading, State.GetFirmwareServerName());
                    break;
            }
            // The message is always set, so states without text clear the previous one; an error
            // is shown only when one was produced.
            _status.SetMessage(message, true);
            if (!string.IsNullOrWhiteSpace(error)) _status.SetError(error);
        }

        void FirmwareDownloadProgressChanged(object sender, System.Net.DownloadProgressChangedEventArgs e)
        {
            // The download percentage, 0 to 100, goes straight to the status progress bar.
            _status.Progress.Set(e.ProgressPercentage);
        }

        void FirmwareUpdated(uint id, UpdateFirmwareManager updater)
        {
            // Only completed downloads count, and the device's firmware list is refreshed only if
            // the downloaded file is not already in it.
            if (updater.State != SolvoZa.Update.UpdateServiceState.DownloadComplete) return;
            var device = DeviceList.GetAll().FirstOrDefault(x => x.ID == id);
            if (device != null && !device.Firmwares.Contains(updater.DownloadedFileName))
            {
                if (BootloaderStatus.Wait) _operation.Wait();
                device.OnFirmwaresUpdated();
            }
        }

        #endregion
    }
}
