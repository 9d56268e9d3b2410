/*
 * View model for one adapter node, USB or network. It mirrors the adapter's descriptions and
 * devices into binding lists for the UI. It keeps the expanded state on the adapter object itself,
 * so that state outlives the view model.
 */
using PelroLia.Devices;
using System.ComponentModel;

namespace PelroLia.Discovery
{
    public class DiscoveryInterfaceViewModel : DiscoveryCommandsViewModel
    {
        #region Properties

        public DiscoveryInterface Value { get; private set; }
        /// <summary>
        /// "-" is shown when no adapter is set, as in the placeholder built by
        /// DiscoveryInterfaceView.
        /// </summary>
        public string DisplayName => Value?.Name ?? "-";
        public BindingList<DiscoveryDescription> Descriptions { get; private set; }
        public BindingList<DiscoveryDeviceViewModel> Devices { get; private set; }
        public bool IsExpanded
        {
            get => Value?.IsExpanded ?? false;
            set
            {
                // Without an adapter the value is dropped, and PropertyChanged is raised only on a
                // real change.
                if (Value != null && Value.IsExpanded != value)
                {
                    Value.IsExpanded = value;
                    OnPropertyChanged(nameof(IsExpanded), false);
                }
            }
        }

        #endregion

        #region Construction
        public DiscoveryInterfaceViewModel(ISynchronizeInvoke sync) : base(sync)
        {
            UpdateEnabled = true;
            PingVisible = true;
            Descriptions = new BindingList<DiscoveryDescription>();
            Devices = new BindingList<DiscoveryDeviceViewModel>();
        }

        public DiscoveryInterfaceViewModel(DiscoveryInterface iface, ISynchronizeInvoke sync) : this(sync)
        {
            SetInterface(iface);
        }

        public DiscoveryInterfaceViewModel(DiscoveryInterface iface, ISynchronizeInvoke sync, bool showPassword) : this(iface, sync)
        {
            // Only the device view models created by SetInterface during construction receive this
            // flag.
            foreach (var item in Devices)
            {
                item.ShowPassword = showPassword;
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Requires a non-null adapter, since its lists are read directly. Change events are paused
        /// while both lists are filled, and then one reset per list is raised, so bound controls
        /// refresh once rather than once per item. Device view models start hidden.
        /// </summary>
        public void SetInterface(DiscoveryInterface iface)
        {
            Descriptions.Clear();
            Devices.Clear();

            Value = iface;

            Descriptions.RaiseListChangedEvents = false;
            Devices.RaiseListChangedEvents = false;

            foreach (var item in Value.Descriptions)
            {
                Descriptions.Add(item);
            }

            foreach (var item in Value.Devices)
            {
                Devices.Add(new DiscoveryDeviceViewModel(item, InvokeSynchronizer) { IsVisible = false});
            }

            Descriptions.RaiseListChangedEvents = true;
            Devices.RaiseListChangedEvents = true;
            Descriptions.ResetBindings();
            Devices.ResetBindings();
        }

        /// <summary>
        /// An adapter node has no settings to apply.
        /// </summary>
        public override void Apply(DiscoveryManager manager)
        {
        }

        /// <summary>
        /// An adapter node has no address to ping.
        /// </summary>
        public override void Ping(DiscoveryManager manager)
        {
        }

        #endregion
    }
}
