/*
 * User control showing an adapter's description rows in a read-only grid without headers. The grid
 * binds through a BindingSource whose data source is never null: a hidden placeholder view model
 * stands in for a missing one, and the control's visibility is bound to that source. Setting the
 * data source from another thread is marshalled onto the UI thread.
 */
using PelroLia.ViewModels;
using System;
using System.Windows.Forms;

namespace PelroLia.Discovery
{
    public partial class DiscoveryInterfaceView : UserControl
    {
        #region Variables

        private readonly DiscoveryInterfaceViewModel _null;
        private readonly BindingSource _bindingSource;

        #endregion

        #region Properties

        [System.ComponentModel.Bindable(true)]
        public DiscoveryInterfaceViewModel DataSource
        {
            get => GetDataSource();
            set => SetDataSourceInvoke(value);
        }

        #endregion

        #region Construction
        public DiscoveryInterfaceView()
        {
            InitializeComponent();

            _null = new DiscoveryInterfaceViewModel(this) { IsVisible = false };
            _bindingSource = new BindingSource { DataSource = _null };

            // Columns are added by hand: the header on the left and the value filling the
            // remaining width.
            descriptionsDataGrid.AutoGenerateColumns = false;
            // Selection colours equal the normal colours, so a selected row looks unselected.
            descriptionsDataGrid.DefaultCellStyle.SelectionBackColor = descriptionsDataGrid.DefaultCellStyle.BackColor;
            descriptionsDataGrid.DefaultCellStyle.SelectionForeColor = descriptionsDataGrid.DefaultCellStyle.ForeColor;
            descriptionsDataGrid.DataSource = _bindingSource;
            descriptionsDataGrid.DataMember = nameof(DiscoveryInterfaceViewModel.Descriptions);
            descriptionsDataGrid.Columns.Add(new DataGridViewTextBoxColumn() { DataPropertyName = nameof(DiscoveryDescription.Header) });
            descriptionsDataGrid.Columns.Add(new DataGridViewTextBoxColumn() { DataPropertyName = nameof(DiscoveryDescription.Value), AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill });

            this.AddBinding(_bindingSource.CreateVisibleBinding(false, true));
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns the placeholder, not null, when no view model has been set.
        /// </summary>
        public DiscoveryInterfaceViewModel GetDataSource()
        {
            return _bindingSource.DataSource as DiscoveryInterfaceViewModel;
        }

        public void SetDataSource(DiscoveryInterfaceViewModel vm)
        {
            _bindingSource.DataSource = vm ?? _null;
        }

        public void SetDataSourceInvoke(DiscoveryInterfaceViewModel vm)
        {
            if (InvokeRequired)
            {
                // Invoke blocks until SetDataSource has run on the control's thread.
                Invoke(new Action<DiscoveryInterfaceViewModel>(SetDataSource), vm);
                return;
            }
            SetDataSource(vm);
        }

        #endregion

    }
}
