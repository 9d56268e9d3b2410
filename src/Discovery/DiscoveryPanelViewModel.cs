using System;
using System.Linq;
using PelroLia.Interfaces;
using System.Linq;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace PelroLia.Discovery
{
    /// <summary>
    /// модель представления панели обнаружения устройств.
    /// обеспечивает union вью до текущего режима отображения (обнаружение\программа\паспортизация).
    /// </summary>
    public class DiscoveryPanelViewModel : DiscoveryCommandsViewModel
    {
        /// <summary>
        /// The attached manager owns Filter and SupportedOnly. While it is null, those properties
        /// read as "" and false, and any writes to them are dropped.
        /// </summary>
        private DiscoveryManager _currentManager;
        private DiscoveryPanelViewModel.PanelViewMode _currentMode;
        //текущий режим отображения РЭ

        private DiscoveryCommandsViewModel _selectedItem;
        //текущее выбранное \ редактируемое устройство
        private DiscoveryCommandsViewModel _savedSelectedItem;
        //сохранённое выбранное \ редактируемое устройство
        private bool _isProgramMode;
        //Program mode is on

        // SINGL-TN объекты ViewModel, не являющиеся DataBinding'ом
        private readonly DiscoveryCommandsNullViewModel _nullViewModel;
        /// <summary>
        /// These placeholders are returned instead of null, so bindings always have an object to
        /// read. They are created with IsVisible false so that they never show in the panel.
        /// </summary>
        private readonly DiscoveryDeviceViewModel _nullDevice;
        private readonly DiscoveryInterfaceViewModel _nullInterface;

        /// <summary>
        /// событие смены выбранного объекта панели
        /// </summary>
        public event EventHandler SelectedItemChanged;
        /// <summary>
        /// список DataBinding'ов интерфейсов.
        /// </summary>
        public BindingList<DiscoveryInterfaceViewModel> Interfaces { get; }

        /// <summary>
        /// выбранное устройство или интерфейс или другой объект режима панели
        /// </summary>
        public DiscoveryCommandsViewModel SelectedItem
        {
            // This never returns null. With nothing selected it returns the shared null view
            // model, so callers must not compare the result against null.
            get
            {
                return _selectedItem ?? _nullViewModel;
            }
            set
            {
                // The old item is hidden before the switch. The new one is made visible only in
                // Discovery mode, so in Program mode no device or interface view stays visible.
                if (_selectedItem != value)
                {
                    if (_selectedItem != null)
                    {
                        _selectedItem.IsVisible = false;
                    }
                    _selectedItem = value;
                    OnPropertyChanged("SelectedItem", false);
                    // Exactly one of these casts can succeed. The other property gets null and
                    // falls back to its placeholder.
                    SelectedInterface = value as DiscoveryInterfaceViewModel;
                    SelectedDevice = value as DiscoveryDeviceViewModel;

                    // CurrentView tracks SelectedItem only in Discovery mode. In Program mode
                    // CurrentView is the program, so it does not change here.
                    if (_currentMode == PanelViewMode.Discovery)
                    {
                        if (_selectedItem != null)
                        {
                            _selectedItem.IsVisible = true;
                        }
                        OnPropertyChanged("CurrentView", false);
                    }
                    // This is raised synchronously, so any handler has finished running before the
                    // setter returns.
                    OnSelectedItemChanged(false);
                }
            }
        }

        /// <summary>
        /// выбранное устройство разрядной сетки
        /// </summary>
        public DiscoveryDeviceViewModel SelectedDevice
        {
            get
            {
                return _selectedDevice ?? _nullDevice;
            }
            private set
            {
                if (_selectedDevice != value)
                {
                    _selectedDevice = value;
                    // The program view model is kept in step with the device selection. It
                    // receives null when an interface or nothing is selected.
                    _program.SelectedDevice = value;
                    OnPropertyChanged("SelectedDevice", false);
                }
            }
        }

        /// <summary>
        /// выбранный интерфейс разрядной сетки
        /// </summary>
        public DiscoveryInterfaceViewModel SelectedInterface
        {
            get
            {
                return _selectedInterface ?? _nullInterface;
            }
            private set
            {
                if (_selectedInterface != value)
                {
                    _selectedInterface = value;
                    OnPropertyChanged("SelectedInterface", false);
                }
            }
        }

        /// <summary>
        /// программа записи устройств
        /// </summary>
        public DiscoveryDevicesProgramViewModel Program
        {
            get { return _program; }
        }

        /// <summary>
        /// текущее представление панели
        /// </summary>
        public DiscoveryCommandsViewModel CurrentView
        {
            get
            {
                // A mode without a case here falls through to the null view model.
                switch (_currentMode)
                {
                    case PanelViewMode.Discovery:
                        return SelectedItem;
                    case PanelViewMode.Program:
                        return Program;
                }
                return _nullViewModel;
            }
        }

        /// <summary>
        /// фильтр разряда, через запятую
        /// </summary>
        public string Filter
        {
            get
            {
                return _currentManager?.Filter ?? "";
            }
            set
            {
                if (_currentManager != null)
                {
                    if (_currentManager.Filter != value)
                    {
                        _currentManager.Filter = value;
                        OnPropertyChanged("Filter");
                    }
                }
            }
        }

        /// <summary>
        /// двоичный флаг "Только поддерживаемые устройства"
        /// </summary>
        public bool SupportedOnly
        {
            get
            {
                return _currentManager == null ? false : _currentManager.SupportedOnly;
            }
            set
            {
                if (_currentManager != null)
                {
                    if (_currentManager.SupportedOnly != value)
                    {
                        _currentManager.SupportedOnly = value;
                        OnPropertyChanged("SupportedOnly");
                    }
                }
            }
        }

        private bool _filterInvalid;
        /// <summary>
        /// двоичный флаг невалидного введённого разряда фильтра
        /// </summary>
        public bool FilterInvalid
        {
            get
            {
                return _filterInvalid;
            }
            private set
            {
                if (_filterInvalid != value)
                {
                    _filterInvalid = value;
                    OnPropertyChanged("FilterInvalid", false);
                }
            }
        }

        private Color _filterForeground = SystemColors.ControlText;
        /// <summary>
        /// текст фильтра.
        /// цвет текста может меняться, если введённый текст не валиден
        /// </summary>
        public Color FilterForeground
        {
            get
            {
                return _filterForeground;
            }
            private set
            {
                if (!_filterForeground.Equals(value))
                {
                    _filterForeground = value;
                    OnPropertyChanged("FilterForeground");
                }
            }
        }

        /// <summary>
        /// двоичный флаг "включен режим программы"
        /// </summary>
        public bool IsProgramMode
        {
            get { return _isProgramMode; }
            private set
            {
                if (_isProgramMode != value)
                {
                    _isProgramMode = value;
                    OnPropertyChanged("IsProgramMode");
                    OnPropertyChanged("ModeOrientation");
                }
            }
        }

        private readonly DiscoveryDevicesProgramViewModel _program;
        private DiscoveryDeviceViewModel _selectedDevice;
        private DiscoveryInterfaceViewModel _selectedInterface;

        /// <summary>
        /// создать PanelViewModel с контролем от FormMain
        /// </summary>
        /// <param name="sync"></param>
        public DiscoveryPanelViewModel(ISynchronizeInvoke sync) : base(sync)
        {
            // Only the constructor fills the placeholders and the program. Their readonly fields
            // must be set before any selection or mode change runs.
            Interfaces = new BindingList<DiscoveryInterfaceViewModel>();
            _nullDevice = new DiscoveryDeviceViewModel(sync) { IsVisible = false };
            _nullInterface = new DiscoveryInterfaceViewModel(sync) { IsVisible = false };
            _program = new DiscoveryDevicesProgramViewModel(sync);

            _nullViewModel = new DiscoveryCommandsNullViewModel(sync);
            _program.IsVisible = false;
        }

        /// <summary>
        /// присоединить DiscoveryManager к PanelViewModel
        /// </summary>
        public void SetDiscoveryManager(DiscoveryManager manager)
        {
            // Handlers are detached from the old manager before the new one is attached. Otherwise
            // a replaced manager would keep raising Updated into this panel.
            if (_currentManager != null)
            {
                _currentManager.Updated -= DiscoveryUpdated;
                _currentManager.FilterError -= FilterError;
            }
            _currentManager = manager;
            if (_currentManager != null)
            {
                _currentManager.Updated += DiscoveryUpdated;
                _currentManager.FilterError += FilterError;
            }
            // Update runs even when the manager is null. Filter and SupportedOnly are then
            // re-announced because their values come from the new manager.
            Update(_currentManager);
            OnPropertyChanged("Filter");
            OnPropertyChanged("SupportedOnly");
            UpdateCurrentMode();
        }

        #region base touch-functions
        /// <summary>
        /// вызвать обновление
        /// </summary>
        public void Update()
        {
            Update(_currentManager);
        }

        /// <summary>
        /// вызвать выделение
        /// </summary>
        public void Select()
        {
            Select(_currentManager);
        }

        /// <summary>
        /// вызвать применение
        /// </summary>
        public void Apply()
        {
            Apply(_currentManager);
        }

        /// <summary>
        /// вызвать отмену
        /// </summary>
        public void Cancel()
        {
            Cancel(_currentManager);
        }

        /// <summary>
        /// обновить интерфейсы
        /// </summary>
        public void Ping()
        {
            Ping(_currentManager);
        }
        #endregion base touch-functions
        #region implemented overrides
        /// <summary>
        /// вызвать обновление
        /// и сохранить выделенный узел
        /// </summary>
        public override void Update(DiscoveryManager manager)
        {
            // The selection is remembered before the list is cleared, so GetSaved can restore it
            // once DiscoveryUpdated rebuilds the interfaces.
            _savedSelectedItem = _selectedItem;
            // While the program refuses updates, DiscoveryUpdated keeps the old list, so it is
            // not cleared either.
            if (_program.UpdateEnabled)
                Interfaces.Clear();
            base.Update(manager);
        }

        /// <summary>
        /// вызвать выделение
        /// </summary>
        public override void Select(DiscoveryManager manager)
        {
            CurrentView.Select(manager);
        }

        /// <summary>
        /// вызвать отмену
        /// </summary>
        public override void Cancel(DiscoveryManager manager)
        {
            CurrentView.Cancel(manager);
        }

        /// <summary>
        /// вызвать применение
        /// </summary>
        public override void Apply(DiscoveryManager manager)
        {
            // Apply goes to the selected item and not through CurrentView. In Discovery mode with
            // nothing selected, that is the null view model, which does nothing.
            switch (_currentMode)
            {
                case PanelViewMode.Discovery:
                    SelectedItem.Apply(manager);
                    return;
                case PanelViewMode.Program:
                    _program.Apply(manager);
                    return;
            }
        }

        /// <summary>
        /// обновить интерфейсы
        /// </summary>
        public override void Ping(DiscoveryManager manager)
        {
            CurrentView.Ping(manager);
        }
        #endregion
        #region handlers
        /// <summary>
        /// обработчик ошибки фильтра.
        /// помечает фильтр как невалидный и выделяет его красным
        /// </summary>
        private void FilterError(object sender, EventArgs e)
        {
            FilterInvalid = true;
            FilterForeground = Color.Red;
        }

        /// <summary>
        /// обработчик финального события обновления из DiscoveryManager
        /// </summary>
        /// <param name="sender">DiscoveryManager</param>
        /// <param name="e"></param>
        private void DiscoveryUpdated(object sender, EventArgs e)
        {
            // The saved item may already have been set by Update. It is only filled here when the
            // update started from somewhere else.
            if (_savedSelectedItem == null)
            {
                _savedSelectedItem = _selectedItem;
            }

            // When the program refuses updates, the old list, selection and saved item are kept,
            // and the filter error state is not cleared.
            if (!_program.UpdateEnabled)// дополнительный check на наличие уже выбранных устройств,
            {//чтобы зря не обновлять таблицу и не ломать IU
                return;
            }
            // Change events are suppressed while the list is rebuilt, so bound controls see one
            // reset and not a change for every added interface.
            Interfaces.RaiseListChangedEvents = false;
            Interfaces.Clear();
            foreach (DiscoveryInterface iface in _currentManager.Interfaces)
            {
                Interfaces.Add(new DiscoveryInterfaceViewModel(iface, InvokeSynchronizer, ShowPassword) { IsVisible = false });
            }
            Interfaces.RaiseListChangedEvents = true;
            Interfaces.ResetBindings();

            // The program receives the devices of the freshly built view models. It must run after
            // the rebuild and before the selection is restored.
            _program.Update(Interfaces.SelectMany(x => x.Devices)); //синхронизировать программу

            SelectedItem = GetSaved();

            FilterInvalid = false;
            FilterForeground = SystemColors.ControlText;
        }

        /// <summary>
        /// получить сохранённый выбранный объект
        /// </summary>
        private DiscoveryCommandsViewModel GetSaved()
        {
            // A saved interface is matched by Value against each interface. A saved device is
            // matched by Value against the devices of every interface. If nothing matches, the
            // result is null.
            if (_savedSelectedItem == null)
            {
                return null;
            }
            try
            {
                foreach (var iface in Interfaces)//попробуем поискать старое устройство в новом списке устройств
                {
                    var savedSelectedIface = _savedSelectedItem as DiscoveryInterfaceViewModel;
                    if (savedSelectedIface != null)
                    {//если старый выбранный - интерфейс
                        if (iface.Value != savedSelectedIface.Value)
                        { 
                            continue;
                        }
                        return iface;
                    }
                    foreach (var dev in iface.Devices)
                    {//если старый выбранный - устройство
                        var savedSelectedDev = _savedSelectedItem as DiscoveryDeviceViewModel;
                        if (savedSelectedDev != null)
                        {
                            if (dev.Value != savedSelectedDev.Value)
                            {
                                continue;
                            }
                            return dev;
                        }
                        // This is reached only when the saved item is neither an interface nor a
                        // device and there is at least one device to compare against.
                        throw new InvalidCastException("_savedSelectedItem is not a DiscoveryDeviceViewModel class");
                    }
                }
                return null;
            }
            finally
            {
                // The saved item is always cleared, even when no match is found or the method
                // throws, so a stale selection is never restored twice.
                _savedSelectedItem = null;
            }
        }
        #endregion
        /// <summary>
        /// сменить режим панели
        /// </summary>
        public void ToggleMode()
        {
            // There are only two modes, so each toggle flips between Discovery and Program.
            _currentMode = _currentMode == PanelViewMode.Discovery ? PanelViewMode.Program : PanelViewMode.Discovery;
            UpdateCurrentMode();
        }

        /// <summary>
        /// обновить представление панели по текущему режиму
        /// </summary>
        private void UpdateCurrentMode()
        {
            _program.IsVisible = _currentMode == PanelViewMode.Program;
            if (_selectedItem != null)
            {
                _selectedItem.IsVisible = _currentMode == PanelViewMode.Discovery;
            }
            IsProgramMode = _currentMode == PanelViewMode.Program;
            OnPropertyChanged("CurrentView");
        }

        /// <summary>
        /// обработать событие обновления панели
        /// </summary>
        /// <param name="async">true для асинхронного обновления</param>
        protected void OnSelectedItemChanged(bool async)
        {
            // A synchronizer is required even for a synchronous raise, because InvokeRequired
            // decides which thread the event runs on.
            if (InvokeSynchronizer == null)
            {
                throw new InvalidOperationException("InvokeSynchronizer is not set, cannot call PropertyChanged asynchronously");
            }

            // On the UI thread the event is raised directly whatever the async flag says. This
            // avoids a blocking Invoke onto the caller's own thread.
            if (!InvokeSynchronizer.InvokeRequired)
            {
                //если событие вызывается из GUI-потока - выполняем синхронный вызов
                OnSelectedItemChanged();
                return;
            }
            if (async)
            {
                //асинхронно
                InvokeSynchronizer.BeginInvoke(new Action(OnSelectedItemChanged), null);
            }
            else
            {
                //синхронно
                InvokeSynchronizer.Invoke(new Action(OnSelectedItemChanged), null);
            }
        }

        /// <summary>
        /// обработать событие обновления панели
        /// </summary>
        protected virtual void OnSelectedItemChanged()
        {
            SelectedItemChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// режим отображения панели: обнаружение или программа
        /// </summary>
        private enum PanelViewMode
        {
            Discovery = 0,
            Program = 1,
        }

        /// <summary>
        /// Orientation поля 
        /// </summary>
        public Orientation ModeOrientation
        {
            get
            {
                // Horizontal means Program mode and Vertical means Discovery mode. The setter maps
                // the value back the same way.
                return _isProgramMode ? Orientation.Horizontal : Orientation.Vertical;
            }
            private set
            {
                var programMode = value == Orientation.Horizontal;

                if (programMode != _isProgramMode)
                {
                    IsProgramMode = programMode;
                }
            }
        }

        bool _showPassword = false;
        public bool ShowPassword
        {
            get
            {
                return _showPassword;
            }
            set
            {
                if (_showPassword != value)
                {
                    _showPassword = value;
                    OnPropertyChanged("ShowPassword");
                    // Only devices that already exist are updated here. New view models get the
                    // current value through their constructor in DiscoveryUpdated.
                    UpdateShowPassword();
                }
            }
        }

        void UpdateShowPassword()
        {
            foreach (var iface in Interfaces)
            {
                foreach (var dev in iface.Devices)
                {
                    dev.ShowPassword = _showPassword;
                }
            }
        }

        /// <summary>
        /// добавить\удалить устройство из программы
        /// </summary>
        /// <param name="vm">устройство</param>
        /// <param name="value">true для добавления</param>
        public void Check(DiscoveryDeviceViewModel vm, bool value)
        {
            // A null device is ignored. Adding and removing are handled entirely by the program
            // view model.
            if (vm == null)
            {
                return;
            }
            if (value)
            {
                _program.AddDevice(vm);
            }
            else
            {
                _program.RemoveDevice(vm);
            }
        }
    }
}
