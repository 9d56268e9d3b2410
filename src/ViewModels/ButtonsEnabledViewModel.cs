/*
 * Turns the shared BootloaderStatus flags, the available extended operations and the default-view
 * switch into one enabled or visible flag per UI control, so views bind to these properties
 * instead of reading the status themselves. Update derives every flag in one pass. It runs at
 * construction, whenever AvailiableOperations or DefaultView actually change, and on each
 * BootloaderStatus.StatusChanged, marshalled to the UI thread through Invoke. Each flag setter is
 * private and raises PropertyChanged only when its value flips, so rerunning Update notifies just
 * the controls whose state changed.
 */
using System.ComponentModel;
using PelroLia.Common;
using PelroLia.Devices;

namespace PelroLia.ViewModels
{
    public class ButtonsEnabledViewModel : ViewModelBase, IChangeFirmwareEnabled
    {
        #region Fields

        /// <summary>
        /// Extended operations the device offers; the GetMeter and EnterKey controls stay off until
        /// the matching flag is set here.
        /// </summary>
        private ExtendedOperations _availiableOperations;
        /// <summary>
        /// All flags start false, and the constructor's first Update gives them their real values.
        /// </summary>
        private bool _autoButtonEnabled = false;
        private bool _connectButtonEnabled = false;
        private bool _changeViewEnabled = false;
        private bool _eraseButtonEnabled = false;
        private bool _resetCfgEnabled = false;
        private bool _openFirmwareEnabled = false;
        private bool _progressVisible = false;
        private bool _passwordEnabled = false;
        private bool _resetButtonEnabled = false;
        private bool _programButtonEnabled = false;
        private bool _verifyButtonEnabled = false;
        private bool _getMeterEnabled = false;
        private bool _enterActivationonKeyEnabled = false;
        private bool _cancelButtonEnabled = false;
        private bool _changeFirmwareEnabled = false;
        private bool _setSerialEnabled = false;
        private bool _setSerialVisible = false;
        private bool _serialVisible = false;
        private bool _defaultView = false;

        #endregion
        #region Properties

        /// <summary>
        /// Setting a different value recomputes all flags, because GetMeterEnabled and
        /// EnterActivationKeyEnabled depend on it; assigning the same value does nothing.
        /// </summary>
        public ExtendedOperations AvailiableOperations
        {
            get => _availiableOperations;
            set
            {
                if (_availiableOperations != value)
                {
                    _availiableOperations = value;
                    OnPropertyChanged(nameof(AvailiableOperations));
                    Update();
                }
            }
        }

        /// <summary>
        /// Like every flag below, only Update assigns it, and the equality check keeps repeated
        /// Updates from raising redundant PropertyChanged events.
        /// </summary>
        public bool AutoButtonEnabled
        {
            get => _autoButtonEnabled;
            private set
            {
                if (_autoButtonEnabled != value)
                {
                    _autoButtonEnabled = value;
                    OnPropertyChanged(nameof(AutoButtonEnabled));
                }
            }
        }

        public bool ConnectButtonEnabled
        {
            get => _connectButtonEnabled;
            private set
            {
                if (_connectButtonEnabled != value)
                {
                    _connectButtonEnabled = value;
                    OnPropertyChanged(nameof(ConnectButtonEnabled));
                }
            }
        }

        public bool ChangeViewEnabled
        {
            get => _changeViewEnabled;
            private set
            {
                if (_changeViewEnabled != value)
                {
                    _changeViewEnabled = value;
                    OnPropertyChanged(nameof(ChangeViewEnabled));
                }
            }
        }

        public bool EraseButtonEnabled
        {
            get => _eraseButtonEnabled;
            private set
            {
                if (_eraseButtonEnabled != value)
                {
                    _eraseButtonEnabled = value;
                    OnPropertyChanged(nameof(EraseButtonEnabled));
                }
            }
        }

        public bool ResetCfgEnabled
        {
            get => _resetCfgEnabled;
            private set
            {
                if (_resetCfgEnabled != value)
                {
                    _resetCfgEnabled = value;
                    OnPropertyChanged(nameof(ResetCfgEnabled));
                }
            }
        }

        public bool OpenFirmwareEnabled
        {
            get => _openFirmwareEnabled;
            private set
            {
                if (_openFirmwareEnabled != value)
                {
                    _openFirmwareEnabled = value;
                    OnPropertyChanged(nameof(OpenFirmwareEnabled));
                }
            }
        }

        public bool ProgressVisible
        {
            get => _progressVisible;
            private set
            {
                if (_progressVisible != value)
                {
                    _progressVisible = value;
                    OnPropertyChanged(nameof(ProgressVisible));
                }
            }
        }

        public bool PasswordEnabled
        {
            get => _passwordEnabled;
            private set
            {
                if (_passwordEnabled != value)
                {
                    _passwordEnabled = value;
                    OnPropertyChanged(nameof(PasswordEnabled));
                }
            }
        }

        public bool ResetButtonEnabled
        {
            get => _resetButtonEnabled;
            private set
            {
                if (_resetButtonEnabled != value)
                {
                    _resetButtonEnabled = value;
                    OnPropertyChanged(nameof(ResetButtonEnabled));
                }
            }
        }

        public bool ProgramButtonEnabled
        {
            get => _programButtonEnabled;
            private set
            {
                if (_programButtonEnabled != value)
                {
                    _programButtonEnabled = value;
                    OnPropertyChanged(nameof(ProgramButtonEnabled));
                }
            }
        }

        public bool VerifyButtonEnabled
        {
            get => _verifyButtonEnabled;
            private set
            {
                if (_verifyButtonEnabled != value)
                {
                    _verifyButtonEnabled = value;
                    OnPropertyChanged(nameof(VerifyButtonEnabled));
                }
            }
        }

        public bool GetMeterEnabled
        {
            get => _getMeterEnabled;
            private set
            {
                if (_getMeterEnabled != value)
                {
                    _getMeterEnabled = value;
                    OnPropertyChanged(nameof(GetMeterEnabled));
                }
            }
        }

        public bool EnterActivationKeyEnabled
        {
            get => _enterActivationonKeyEnabled;
            private set
            {
                if (_enterActivationonKeyEnabled != value)
                {
                    _enterActivationonKeyEnabled = value;
                    OnPropertyChanged(nameof(EnterActivationKeyEnabled));
                }
            }
        }

        public bool CancelButtonEnabled
        {
            get => _cancelButtonEnabled;
            private set
            {
                if (_cancelButtonEnabled != value)
                {
                    _cancelButtonEnabled = value;
                    OnPropertyChanged(nameof(CancelButtonEnabled));
                }
            }
        }

        public bool ChangeFirmwareEnabled
        {
            get => _changeFirmwareEnabled;
            private set
            {
                if (_changeFirmwareEnabled != value)
                {
                    _changeFirmwareEnabled = value;
                    OnPropertyChanged(nameof(ChangeFirmwareEnabled));
                }
            }
        }

        public bool SerialEnabled
        {
            get => _setSerialEnabled;
            private set
            {
                if(_setSerialEnabled != value)
                {
                    _setSerialEnabled = value;
                    OnPropertyChanged(nameof(SerialEnabled));
                }
            }
        }

        public bool SetSerialVisible
        {
            get => _setSerialVisible;
            private set
            {
                if(_setSerialVisible != value)
                {
                    _setSerialVisible = value;
                    OnPropertyChanged(nameof(SetSerialVisible));
                }
            }
        }
        
        public bool SerialVisible
        {
            get => _serialVisible;
            private set
            {
                if(_serialVisible != value)
                {
                    _serialVisible = value;
                    OnPropertyChanged(nameof(SerialVisible));
                }
            }
        }

        /// <summary>
        /// The meter, activation key, config reset, progress and serial flags all require this to
        /// be true, so a change reruns Update.
        /// </summary>
        public bool DefaultView
        {
            get => _defaultView;
            set
            {
                if(_defaultView != value)
                {
                    _defaultView = value;
                    OnPropertyChanged(nameof(DefaultView));
                    Update();
                }
            }
        }

        #endregion //Properties

        public ButtonsEnabledViewModel(ISynchronizeInvoke sync) : base(sync)
        {
            // Runs once so the initial flags reflect the current status. After that, every
            // bootloader status change recomputes them, on the UI thread, since an operation's
            // thread changes the status too.
            Update();
            BootloaderStatus.StatusChanged += (s, e) => Invoke(Update);
        }

        #region Methods

        /// <summary>
        /// Recomputes every flag from the current BootloaderStatus. The order of the assignments
        /// does not matter, since each one reads only the status, _defaultView and
        /// _availiableOperations.
        /// </summary>
        private void Update()
        {
            // notBusy means idle and disconnected. Example: Connected=false, Wait=false and
            // Cancel=false give true, so Auto, Connect, view change and password are usable; any
            // connection turns them off.
            bool notBusy = !BootloaderStatus.Connected && !BootloaderStatus.Wait && !BootloaderStatus.Cancel;
            // canWork needs the status to allow buttons while nothing is waiting or cancelling.
            // Unlike notBusy it ignores Connected, so erase, program and verify follow
            // EnableButtons instead.
            bool canWork = BootloaderStatus.EnableButtons && !BootloaderStatus.Wait && !BootloaderStatus.Cancel;

            AutoButtonEnabled = notBusy;
            ConnectButtonEnabled = notBusy;
            ChangeViewEnabled = notBusy;
            PasswordEnabled = notBusy;
            // & binds tighter than && here. Since Connected already makes notBusy false, the flag
            // works out to Connected and not Wait. For example, Connected=true and Wait=true give
            // false until the operation ends.
            ResetButtonEnabled = BootloaderStatus.Connected & !BootloaderStatus.Wait && !notBusy;
            EraseButtonEnabled = canWork;
            ProgramButtonEnabled = canWork;
            VerifyButtonEnabled = canWork;
            // Parsed as (_defaultView & canWork) && HasFlag. Without GetMeter in
            // AvailiableOperations the button stays off even when canWork is true.
            GetMeterEnabled = _defaultView & canWork && _availiableOperations.HasFlag(ExtendedOperations.GetMeter);
            // Same shape as above but gated by notBusy, so a key can be entered only while
            // disconnected and idle.
            EnterActivationKeyEnabled = _defaultView & notBusy && _availiableOperations.HasFlag(ExtendedOperations.EnterKey);
            // Also needs notBusy plus the status's CanResetCfg, so a configuration reset is
            // offered only while disconnected.
            ResetCfgEnabled = _defaultView & notBusy && BootloaderStatus.CanResetCfg;
            // Cancel is the one control that needs Wait set: it is on only during an operation
            // that is not a reset, not already cancelling and marked cancellable. Example:
            // Wait=true, Reset=false, Cancel=false and CancelEnabled=true give true.
            CancelButtonEnabled = BootloaderStatus.Wait && !BootloaderStatus.Reset && !BootloaderStatus.Cancel && BootloaderStatus.CancelEnabled;
            // Opening and changing firmware ignore the connection and are blocked only by Wait or
            // Cancel.
            OpenFirmwareEnabled = !BootloaderStatus.Wait && !BootloaderStatus.Cancel;
            // Progress is hidden outside the default view even while the status asks to show it.
            ProgressVisible = _defaultView && BootloaderStatus.ProgressVisible;
            ChangeFirmwareEnabled = !BootloaderStatus.Wait && !BootloaderStatus.Cancel;
            // Shown only in the default view while connected and when the status allows setting a
            // serial. SerialEnabled below also needs canWork, so the control can be visible yet
            // disabled during Wait.
            SetSerialVisible = _defaultView && BootloaderStatus.Connected && BootloaderStatus.SetSerialEnabled;
            SerialEnabled = canWork && BootloaderStatus.SetSerialEnabled;
            // The serial display needs only the default view and a connection.
            SerialVisible = _defaultView && BootloaderStatus.Connected;
        }
        #endregion //Methods
    }
}
