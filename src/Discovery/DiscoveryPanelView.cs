/*
 * A user control that shows discovered interfaces and devices as a checkable tree beside a detail
 * pane, handing every button click to a view model that is built with this control. It has two
 * layouts: program mode splits the panes with a horizontal splitter, default mode with a vertical
 * one, and the splitter distance is remembered per mode. The host calls Init(Size, int) to derive
 * distances and Init(DiscoveryManager) to supply the manager. Until OnShown runs, SetProgramMode
 * and SetDefaultMode return without doing anything. Tree selection and the view model's selected
 * item update each other.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PelroLia.Forms;
using PelroLia.Properties;
using PelroLia.ViewModels;

namespace PelroLia.Discovery
{
    public partial class DiscoveryPanelView : UserControl
    {
        private readonly DiscoveryPanelViewModel _vm;
        /// <summary>
        /// Rebound in SelectedItemChanged, because the view model's CurrentView object can change.
        /// </summary>
        private readonly BindingSource _currentViewSource;
        private readonly BindingSource _programViewSource;

        /// <summary>
        /// Minimum size of the first panel per mode, set by Init to the same value as the initial
        /// distance.
        /// </summary>
        private int _minProgramDistance;
        private int _minDefaultDistance;
        /// <summary>
        /// Set while a mode switch rearranges the splitter, so SplitterMoved does not store those
        /// moves as a chosen distance.
        /// </summary>
        private bool _toggle;
        /// <summary>
        /// The layout last applied by this control, kept apart from the view model's own mode flag.
        /// </summary>
        private bool _programMode;
        private bool _defaultMode;
        private bool _started;
        /// <summary>
        /// Initial values, replaced when Init(Size, int) runs.
        /// </summary>
        private int _splitProgramDistance = 150;
        private int _splitDefaultDistance = 300;

        public bool IsProgramMode
        {
            get => _vm.IsProgramMode;
            set
            {
                // Always asks for the stored distance; before OnShown the call does nothing, so
                // the getter keeps reporting the view model's mode.
                if (value)
                    SetProgramMode(true);
                else
                    SetDefaultMode(true);
            }
        }

        public DiscoveryPanelView()
        {
            InitializeComponent();

            // Horizontal scrolling is turned off on the detail pane and the program view, so only
            // vertical scrolling is offered.
            splitPanel.Panel2.HorizontalScroll.Value = 0;
            splitPanel.Panel2.HorizontalScroll.Enabled = false;
            splitPanel.Panel2.HorizontalScroll.Visible = false;
            splitPanel.Panel2.HorizontalScroll.Maximum = 0;

            programView.HorizontalScroll.Value = 0;
            programView.HorizontalScroll.Enabled = false;
            programView.HorizontalScroll.Visible = false;
            programView.HorizontalScroll.Maximum = 0;

            _vm = new DiscoveryPanelViewModel(this);
            _vm.SelectedItemChanged += SelectedItemChanged;

            discoveryTreeView.AfterSelect += DiscoveryTreeViewAfterSelect;
            discoveryTreeView.NodeMouseDoubleClick += DiscoveryTreeViewNodeDoubleClick;

            updateButton.Click += (s, e) => _vm.Update();
            selectButton.Click += (s, e) => _vm.Select();
            applyButton.Click += (s, e) => _vm.Apply();
            cancelButton.Click += (s, e) => _vm.Cancel();
            pingButton.Click += (s, e) => _vm.Ping();

            // Buttons and tree checkboxes take their Enabled state from the current view; the
            // password checkbox and program view take visibility from the program.
            _currentViewSource = new BindingSource { DataSource = _vm.CurrentView };
            _programViewSource = new BindingSource { DataSource = _vm.Program };

            updateButton.AddBinding(_currentViewSource.CreateEnabledBinding("UpdateEnabled"));
            selectButton.AddBinding(_currentViewSource.CreateEnabledBinding("SelectEnabled"));
            applyButton.AddBinding(_currentViewSource.CreateEnabledBinding("ApplyEnabled"));
            cancelButton.AddBinding(_currentViewSource.CreateEnabledBinding("CancelEnabled"));
            pingButton.AddBinding(_currentViewSource.CreateEnabledBinding("PingEnabled"));

            filterTextBox.AddBinding(_vm.CreateTextBinding("Filter"));
            filterTextBox.AddBinding(_vm.CreateBinding("ForeColor", "FilterForeground", true));
            supportedOnlyCheckBox.AddBinding(_vm.CreateBinding("Checked", "SupportedOnly"));
            showPasswordCheckBox.AddBinding(_vm.CreateBinding("Checked", "ShowPassword"));
            showPasswordCheckBox.AddBinding(_programViewSource.CreateVisibleBinding("IsVisible"));

            interfaceView.AddBinding(_vm.CreateBinding("DataSource", "SelectedInterface"));
            deviceView.AddBinding(_vm.CreateBinding("DataSource", "SelectedDevice"));

            programView.AddBinding(_programViewSource.CreateBinding("DataSource", "Items"));
            programView.AddBinding(_programViewSource.CreateVisibleBinding("IsVisible"));

            discoveryTreeView.AddBinding(_currentViewSource.CreateBinding("CheckboxEnabled", "UpdateEnabled"));
            discoveryTreeView.AddBinding(_vm.CreateBinding("CheckboxVisible", "IsProgramMode", true));
            discoveryTreeView.AddBinding(_vm.CreateBinding("StateVisible", "IsProgramMode"));
            // Replaces the designer's default factory and is set before DataSource.
            discoveryTreeView.NodeFactory = new DiscoveryInterfaceNodeFactory();
            discoveryTreeView.DataSource = _vm.Interfaces;
            discoveryTreeView.AfterCheck += DiscoveryItemCheck;

            programView.HorizontalScroll.Visible = false;
            programView.HorizontalScroll.Enabled = false;

            // The splitter stays locked until OnShown has applied the first layout.
            splitPanel.IsSplitterFixed = true;
            splitPanel.FixedPanel = FixedPanel.None;

            SetLocale();
        }

        /// <summary>
        /// Checking a device node adds its item to the program and unchecking removes it; other
        /// node types are ignored.
        /// </summary>
        private void DiscoveryItemCheck(object sender, TreeViewEventArgs e)
        {
            if (e.Node is DiscoveryDeviceNode discoveryDeviceNode)
            {
                if (discoveryDeviceNode.Checked)
                    _vm.Program.AddDevice(discoveryDeviceNode.Item);
                else
                    _vm.Program.RemoveDevice(discoveryDeviceNode.Item);
            }
        }

        public void Init(Size size, int programDistanceShift)
        {
            // The 8 and 15 are basePanel's side columns. For width 939: (939 - 8 - 15) / 2 = 458.
            _splitDefaultDistance = (size.Width - 8 - 15) / 2;
            // For height 643, shift 40 and commandsPanel height 30: (643 - 40 - 30) / 2 = 286 with
            // integer division.
            _splitProgramDistance = (size.Height - programDistanceShift - commandsPanel.Height) / 2;
            // Equal to the initial distances, so the first panel cannot be dragged smaller than
            // half.
            _minProgramDistance = _splitProgramDistance;
            _minDefaultDistance = _splitDefaultDistance;
        }

        public void OnShown(bool isProgramMode)
        {
            _started = true;
            // The minimum is picked from the view model's mode, and the splitter starts at that
            // minimum.
            splitPanel.Panel1MinSize = _vm.IsProgramMode ? _minProgramDistance : _minDefaultDistance;
            splitPanel.SplitterDistance = splitPanel.Panel1MinSize;
            // ignoreCurrentMode is true so the layout is applied even if the flags already match.
            if (isProgramMode)
                SetProgramMode(true, true);
            else
                SetDefaultMode(true, true);
            // The splitter is unlocked only after the first layout, and Panel1 keeps its size when
            // the control is resized. Subscribing last keeps the setup moves from being recorded.
            splitPanel.IsSplitterFixed = false;
            splitPanel.FixedPanel = FixedPanel.Panel1;
            splitPanel.SplitterMoved += SplitterMoved;
        }

        private void SplitterMoved(object sender, SplitterEventArgs e)
        {
            if (_toggle)
                return;
            if (_vm.IsProgramMode)
                _splitProgramDistance = splitPanel.SplitterDistance;
            else
                _splitDefaultDistance = splitPanel.SplitterDistance;
        }

        private void SetLocale()
        {
            filterTextBox.SetCueBanner(LocaleBase.Locale.Discovery.ApplyFilter);
            updateButton.Text = LocaleBase.Locale.Discovery.Discovery;
            selectButton.Text = LocaleBase.Locale.Discovery.Select;
            cancelButton.Text = LocaleBase.Locale.Discovery.Cancel;
            pingButton.Text = LocaleBase.Locale.Discovery.Ping;
            supportedOnlyCheckBox.Text = LocaleBase.Locale.Discovery.OnlySupported;
            SetApplyLocale();
        }

        private void SetApplyLocale()
        {
            // In program mode the apply button shows the Auto label.
            applyButton.Text = _vm.IsProgramMode ? LocaleBase.Locale.MainForm.Auto : LocaleBase.Locale.Discovery.Apply;
        }


        private void DiscoveryTreeViewNodeDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // Double-click selects only in default mode.
            if (_vm.IsProgramMode)
                return;
            _vm.Select();
        }

        private void SelectedItemChanged(object sender, EventArgs e)
        {
            _currentViewSource.DataSource = _vm.CurrentView;
            var selectedNode = discoveryTreeView.SelectedNode as DiscoveryNodeBase;
            // Reference comparison: if the tree's selection does not carry the view model's
            // selected item, the node whose Commands is CurrentView is searched for and selected.
            if ((object)selectedNode?.Commands != (object)_vm.SelectedItem)
            {
                var node = discoveryTreeView.GetAllNodes().FirstOrDefault(x => (object)(x as DiscoveryNodeBase)?.Commands == (object)_vm.CurrentView);
                discoveryTreeView.Select(node);
            }
        }

        private void DiscoveryTreeViewAfterSelect(object sender, TreeViewEventArgs e)
        {
            // Only nodes reporting IsSelected push their Commands into the view model.
            if (e.Node is DiscoveryNodeBase discoveryNode && discoveryNode.IsSelected)
            {
                _vm.SelectedItem = discoveryNode.Commands;
            }
        }

        public void Init(DiscoveryManager manager)
        {
            _vm.SetDiscoveryManager(manager);
        }

        public void SetProgramMode(bool setDistance, bool ignoreCurrentMode = false)
        {
            // Does nothing before OnShown, or when program mode is already applied unless forced.
            if (!_started || _programMode && !ignoreCurrentMode)
                return;
            _toggle = true;
            _programMode = true;
            _defaultMode = false;
            // ToggleMode is called only when the view model is in the other mode, so it is never
            // flipped back.
            if (!_vm.IsProgramMode)
                _vm.ToggleMode();
            SetApplyLocale();

            // With setDistance false, the splitter keeps its current distance after the
            // orientation change.
            splitPanel.Panel1MinSize = _minProgramDistance;
            splitPanel.Orientation = Orientation.Horizontal;
            if (setDistance)
                splitPanel.SplitterDistance = _splitProgramDistance;
            _toggle = false;
        }

        public void SetDefaultMode(bool setDistance, bool ignoreCurrentMode = false)
        {
            if (!_started || _defaultMode && !ignoreCurrentMode)
                return;
            _toggle = true;
            _programMode = false;
            _defaultMode = true;
            // Mirrors SetProgramMode: the view model is toggled only if it is still in program
            // mode.
            if (_vm.IsProgramMode)
                _vm.ToggleMode();
            SetApplyLocale();

            // The minimum is applied before the orientation change, followed by the remembered
            // default distance.
            splitPanel.Panel1MinSize = _minDefaultDistance;
            splitPanel.Orientation = Orientation.Vertical;
            if (setDistance)
                splitPanel.SplitterDistance = _splitDefaultDistance;
            _toggle = false;
        }
    }
}
