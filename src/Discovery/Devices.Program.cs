/*
 * Groups the discovered devices that are marked ready for update by device type, then flashes
 * firmware onto all of them in parallel on a background task. Items is built once in the
 * constructor, and Update rebuilds which devices belong to which group. Apply changes the UI state
 * through OnStartApply on the calling thread, then StartApply runs DoApply for each grouped device
 * and OnEndApply restores the state. The flags _startApply and _cancelApply are shared by the
 * calling thread, Cancel and the worker threads, so a Cancel during a run makes devices that have
 * not started yet skip programming.
 */
namespace PelroLia.Discovery
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Threading.Tasks;
    using PelroLia.Devices;
    using PelroLia.ViewModels;

    public class DiscoveryDevicesProgramViewModel : DiscoveryCommandsViewModel
    {
        /// <summary>
        /// Lower bound on concurrency: with 4 cores Math.Max(10, 4) gives 10 parallel programming
        /// operations, and with 16 cores it gives 16.
        /// </summary>
        private const int ParallelProgramDevicesCountMin = 10;
        private DiscoveryDeviceViewModel _selectedDevice;
        /// <summary>
        /// _startApply is true only between OnStartApply and OnEndApply, and _cancelApply is true
        /// whenever no run is active or a cancel was requested, which DoApply checks before each
        /// device.
        /// </summary>
        private bool _startApply = false;
        private bool _cancelApply = true;

        public List<DiscoveryDevicesProgramItemViewModel> Items { get; }

        public DiscoveryDeviceViewModel SelectedDevice
        {
            get { return _selectedDevice; }
            set
            {
                // Uses reference comparison, so assigning the same instance again does not
                // recompute the enable flags.
                if (!ReferenceEquals(_selectedDevice, value))
                {
                    _selectedDevice = value;
                    UpdateSelectPingEnabled();
                }
            }
        }

        public DiscoveryDevicesProgramViewModel(ISynchronizeInvoke sync) 
            : base(sync)
        {
            UpdateEnabled = true;
            SelectEnabled = false;
            ApplyEnabled = false;
            CancelEnabled = false;
            PingEnabled = false;
            // Creates one program item per device type across all series; AddDevice, RemoveDevice
            // and DoApply find groups by reference to these Value objects, so First throws
            // InvalidOperationException for a device whose type is not among them.
            Items = DeviceList
                .GetSeries()
                .SelectMany(x => x.Value)
                .Select(x => new DiscoveryDevicesProgramItemViewModel(x, sync))
                .ToList();

        }

        private void UpdateSelectPingEnabled()
        {
            // A null selection counts as false, so both commands are off when nothing is selected.
            SelectEnabled = UpdateEnabled && (_selectedDevice?.SelectEnabled ?? false);
            PingEnabled = UpdateEnabled && (_selectedDevice?.PingEnabled ?? false);
        }

        private void UpdateApplyCancelEnabled()
        {
            // Apply needs an idle state and at least one grouped device; Cancel is always on
            // during a run and otherwise only when there is something to clear, so an idle run
            // with empty groups disables both.
            bool areTherePossibleDevicesToProgram = Items.Any(x => x.Items.Count > 0);
            ApplyEnabled = UpdateEnabled && areTherePossibleDevicesToProgram;
            CancelEnabled = !UpdateEnabled || areTherePossibleDevicesToProgram;
        }

        public void AddDevice(DiscoveryDeviceViewModel dev)
        {
            var item = Items.First(x => ReferenceEquals(x.Value, dev.Value.Device));
            item.Add(dev);
            UpdateApplyCancelEnabled();
        }

        public void RemoveDevice(DiscoveryDeviceViewModel dev)
        {
            var item = Items.First(x => ReferenceEquals(x.Value, dev.Value.Device));
            item.Remove(dev);
            UpdateApplyCancelEnabled();
        }

        public override void Select(DiscoveryManager manager)
        {
            // SelectEnabled is false without a selection, and that is what keeps this toggle from
            // running with a null SelectedDevice.
            SelectedDevice.ReadyForUpdate = !SelectedDevice.ReadyForUpdate;
        }

        public override void Apply(DiscoveryManager manager)
        {
            // State changes synchronously before the task is queued, so _cancelApply is already
            // false when the first worker reads it.
            OnStartApply();
            Task.Factory.StartNew(StartApply);
        }

        private void StartApply()
        {
            // The query is deferred and is enumerated by Parallel.ForEach on the worker thread.
            var devs = Items.Where(x => x.Items.Count > 0).SelectMany(x => x.Items);
            var maxDegreeOfParaleelism = Math.Max(ParallelProgramDevicesCountMin, Environment.ProcessorCount);
            var parallelOptions = new ParallelOptions {MaxDegreeOfParallelism = maxDegreeOfParaleelism};
            // Blocks the worker thread until every device finishes or skips, so OnEndApply runs
            // only after all flashes end, and also when one of them throws.
            try
            {
                Parallel.ForEach(devs, parallelOptions, DoApply);
            }
            finally
            {
                OnEndApply();
            }
        }

        private void OnStartApply()
        {
            BootloaderStatus.Wait = true;
            // UpdateEnabled is cleared first because both recompute methods read it: Select, Ping
            // and Apply turn off and Cancel turns on.
            UpdateEnabled = false;
            UpdateSelectPingEnabled();
            UpdateApplyCancelEnabled();
            _startApply = true;
            _cancelApply = false;
        }

        private void OnEndApply()
        {
            // Reverses OnStartApply; the flags are reset before UpdateEnabled so a new Apply
            // cannot start while _cancelApply is still false.
            _startApply = false;
            _cancelApply = true;
            UpdateEnabled = true;
            UpdateApplyCancelEnabled();
            UpdateSelectPingEnabled();
            BootloaderStatus.Wait = false;
        }

        private void DoApply(DiscoveryDeviceViewModel model)
        {
            // Checked once before each device starts, so a device that is already programming is
            // not stopped here; Cancel calls that device's own Cancel instead.
            if (_cancelApply)
                return;
            // Looks up the device's type group to find the firmware path to flash.
            var item = Items.First(x => ReferenceEquals(x.Value, model.Value.Device));
            var firmwares = item.Firmwares;
            model.Program(new Operation(), firmwares.FirmwarePath);
        }

        public override void Cancel(DiscoveryManager manager)
        {
            if (_startApply)
            {
                _cancelApply = true;
                // During a run, every grouped device is cancelled after the flag is set; when
                // idle, each program item handles the cancel itself.
                var devs = Items.Where(x => x.Items.Count > 0).SelectMany(x=>x.Items);
                foreach (var dev in devs)
                {
                    dev.Cancel(manager);
                }
            }
            else
            {
                foreach (var tempItem in Items)
                {
                    tempItem.Cancel(manager);
                }
            }
        }

        public override void Ping(DiscoveryManager manager)
        {
            SelectedDevice?.Ping(manager);
        }

        private void Clear()
        {
            foreach (var i in Items)
            {
                i.Clear();
            }
        }

        public void Update(IEnumerable<DiscoveryDeviceViewModel> list)
        {
            // Empties all groups first, then adds each device that is ready for update; every add
            // or remove recomputes the Apply and Cancel flags.
            Clear();
            foreach (var x in list)
            {
                if (x.ReadyForUpdate)
                {
                    AddDevice(x);
                }
                else
                {
                    RemoveDevice(x);
                }
            }
        }
    }
}
