/*
 * Holds the enabled and visible flags for the discovery command buttons, and the scan routine
 * behind Update. Update clears UpdateEnabled and starts DoUpdate on a new task, passing the
 * manager as its state. DoUpdate runs a USB scan and then an Ethernet scan between BeginDiscovery
 * and EndDiscovery, then turns Update back on. Subclasses supply Apply and Ping and may override
 * Select and Cancel, which do nothing here. Every flag has a protected setter that raises
 * PropertyChanged only when the value actually changes.
 */
using PelroLia.ViewModels;
using System;
using System.ComponentModel;
using System.Threading.Tasks;

namespace PelroLia.Discovery
{
    public abstract class DiscoveryCommandsViewModel : IsEnabledViewModelBase, IDiscoveryCommands
    {

        protected DiscoveryCommandsViewModel(ISynchronizeInvoke sync) : base(sync)
        {
        }

        /// <summary>
        /// Returns at once, because the scan runs on a thread-pool task. UpdateEnabled is cleared
        /// first, on the caller's thread, so the Update command is off before the task can start.
        /// It becomes true again only when DoUpdate finishes.
        /// </summary>
        public virtual void Update(DiscoveryManager manager)
        {
            UpdateEnabled = false;
            var task = new Task(DoUpdate, manager);
            task.Start();
        }

        /// <summary>
        /// The task state arrives as object, so a wrong type is rejected here. If a scan throws,
        /// Update is still enabled again and EndDiscovery still called.
        /// </summary>
        protected virtual void DoUpdate(object manager)
        {
            if (!(manager is DiscoveryManager mgr)) {
                throw new ArgumentException(nameof(manager));
            }
            // BeginDiscovery comes before the try, so the finally block covers only the two scans.
            mgr.BeginDiscovery();
            try {
                // USB devices are scanned before Ethernet ones, and an exception from the USB scan
                // skips the Ethernet scan.
                mgr.DiscoveryUsb();
                mgr.DiscoveryEth();
            }
            finally {
                UpdateEnabled = true;
                mgr.EndDiscovery();
            }
        }

        public abstract void Apply(DiscoveryManager manager);

        private bool _updateEnabled;

        public bool UpdateEnabled {
            get {
                return _updateEnabled;
            }
            protected set {
                // Setting the same value again raises no PropertyChanged. The other flag setters
                // below follow the same pattern.
                if (_updateEnabled != value) {
                    _updateEnabled = value;
                    OnPropertyChanged(nameof(UpdateEnabled));
                }
            }
        }

        private bool _selectEnabled;

        public bool SelectEnabled {
            get {
                return _selectEnabled;
            }
            protected set {
                if (_selectEnabled != value) {
                    _selectEnabled = value;
                    OnPropertyChanged(nameof(SelectEnabled));
                }
            }
        }

        private bool _applyEnabled;

        public bool ApplyEnabled {
            get {
                return _applyEnabled;
            }
            protected set {
                if (_applyEnabled != value) {
                    _applyEnabled = value;
                    OnPropertyChanged(nameof(ApplyEnabled));
                }
            }
        }

        private bool _cancelEnabled;

        public bool CancelEnabled {
            get {
                return _cancelEnabled;
            }
            protected set {
                if (_cancelEnabled != value) {
                    _cancelEnabled = value;
                    OnPropertyChanged(nameof(CancelEnabled));
                }
            }
        }

        private bool _pingEnabled;

        public bool PingEnabled {
            get {
                return _pingEnabled;
            }
            protected set {
                if (_pingEnabled != value) {
                    _pingEnabled = value;
                    OnPropertyChanged(nameof(PingEnabled));
                }
            }
        }

        private bool _pingVisible;

        public bool PingVisible {
            get {
                return _pingVisible;
            }
            protected set {
                if (_pingVisible != value) {
                    _pingVisible = value;
                    OnPropertyChanged(nameof(PingVisible));
                }
            }
        }

        public virtual void Select(DiscoveryManager manager)
        {
        }

        public virtual void Cancel(DiscoveryManager manager)
        {
        }

        public abstract void Ping(DiscoveryManager manager);

    }

    /// <summary>
    /// A command set that does nothing of its own. Update works through the base class, and Ping is
    /// visible but stays disabled. Apply, Ping, Select and Cancel have no effect.
    /// </summary>
    public class DiscoveryCommandsNullViewModel : DiscoveryCommandsViewModel
    {
        public DiscoveryCommandsNullViewModel(ISynchronizeInvoke sync) : base(sync)
        {
            UpdateEnabled = true;
            PingVisible = true;
        }

        public override void Apply(DiscoveryManager manager)
        {
        }

        public override void Ping(DiscoveryManager manager)
        {
        }
    }
}
