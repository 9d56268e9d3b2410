/*
 * Builds the tree-view nodes for discovered interfaces and their devices. The interface factory
 * creates each interface node and hands it a device factory, and the interface node fills its
 * child nodes from the view model's device list through that factory. Each interface node follows
 * its view model in both directions: it rebuilds its children when the device list changes and
 * keeps its expanded state in step with IsExpanded. It drops those subscriptions in Dispose.
 */
using PelroLia.Forms;
using System.ComponentModel;
using System.Windows.Forms;

namespace PelroLia.Discovery
{
    class DiscoveryDeviceNodeFactory : DataTreeNodeFactory<DiscoveryDeviceViewModel>
    {
        public override TreeNode CreateNode(DiscoveryDeviceViewModel item) => new DiscoveryDeviceNode(item);
    }

    class DiscoveryInterfaceNode : DiscoveryNodeBase, ITreeNodeExpanded
    {
        private readonly DataTreeNodeFactory _factory;

        public DiscoveryInterfaceViewModel Item { get; }

        public DiscoveryInterfaceNode(DiscoveryInterfaceViewModel vm, DataTreeNodeFactory factory)
            : base(vm)
        {
            Item = vm;
            Text = vm.DisplayName;
            _factory = factory;
            // Fills the children once up front, since ListChanged only reports changes made after
            // this point.
            Nodes.Update(TreeView, Item.Devices, _factory);
            Item.Devices.ListChanged += UpdateNodes;
            Item.PropertyChanged += ItemPropertyChanged;

            // Applies the view model's initial IsExpanded to the freshly built node.
            UpdateExpanded();
        }

        private void ItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Item.IsExpanded))
                UpdateExpanded();
        }

        private void UpdateExpanded()
        {
            // Toggle only flips the state, so this comparison stops it from undoing a state
            // already in place. For example, after the user expands the node, OnExpanded sets
            // IsExpanded to true, and the node already matches.
            if (IsExpanded != Item.IsExpanded)
                Toggle();
        }

        private void UpdateNodes(object sender, ListChangedEventArgs e)
        {
            // Не надо перестраивать весь интерфейс в случае изменения только состояния EthSettingsChanged
            if (e.ListChangedType == ListChangedType.ItemChanged &&
                Item.Devices[e.NewIndex].EthSettingsChanged)
                return;
            Nodes.Update(TreeView, Item.Devices, _factory, e);
        }

        /// <summary>
        /// Unhooks both handlers so the view models no longer hold this node through their events
        /// or call into it once it is removed.
        /// </summary>
        public override void Dispose()
        {
            Item.Devices.ListChanged -= UpdateNodes;
            Item.PropertyChanged -= ItemPropertyChanged;
            base.Dispose();
        }

        public void OnExpanded(TreeViewEventArgs e) => Item.IsExpanded = true;

        public void OnCollapsed(TreeViewEventArgs e) => Item.IsExpanded = false;
    }

    class DiscoveryInterfaceNodeFactory : DataTreeNodeFactory<DiscoveryInterfaceViewModel>
    {
        private readonly DiscoveryDeviceNodeFactory _deviceFactory;

        public DiscoveryInterfaceNodeFactory()
        {
            _deviceFactory = new DiscoveryDeviceNodeFactory();
        }

        public override TreeNode CreateNode(DiscoveryInterfaceViewModel item)
            => new DiscoveryInterfaceNode(item, _deviceFactory);
    }
}
