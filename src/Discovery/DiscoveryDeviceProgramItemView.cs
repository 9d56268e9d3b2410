/*
 * A WinForms user control that shows the firmware choice for one discovered device. It shows a
 * caption, the serial numbers, a firmware combo box, a version status label and a button that
 * opens a firmware file. The controls are bound through BindingSources to a view model. When no
 * model is assigned, a fallback model built in the constructor keeps every binding pointed at a
 * live object. The Enabled state of the whole control follows a shared static status object
 * instead of the item model.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using SolvoZa.Forms;
using PelroLia.Common;
using PelroLia.Properties;
using PelroLia.ViewModels;

namespace PelroLia.Discovery
{
    public class DiscoveryDeviceProgramItemView : UserControl
    {
        public DiscoveryDevicesProgramItemViewModel DataSource
        {
            get { return GetDataSource(); }
            // The setter goes through SetDataSourceInvoke, so callers on a worker thread can
            // assign the model safely.
            set { SetDataSourceInvoke(value); }
        }

        public DiscoveryDeviceProgramItemView()
        {
            InitializeComponent();

            if (!DesignMode)
            {
                var openFirmwareButtonImage = Dpi.GetImage(Resources.folder_open, Resources.folder_open_large);
                openFirmwareButton.Image = openFirmwareButtonImage;
            }
            
            SetLocale();

            // The fallback must be created before the BindingSources, because they are initialized
            // from it and from its Firmwares.
            _null = new DiscoveryDevicesProgramItemViewModel(this);
            
            _bindingSource = new BindingSource { DataSource = _null };
            _firmwaresSource = new BindingSource { DataSource = _null.Firmwares };
            _enabledSource = new BindingSource { DataSource = Common.StaticStatus.FirmwareEnabled };

            firmwareLabel.AddBinding(_firmwaresSource.CreateTextBinding("DisplayName", false));
            serialNumberLabel.AddBinding(_bindingSource.CreateTextBinding("SerialNumbers", false));
            firmwareComboBox.AddBinding(_firmwaresSource.CreateDataSourceBinding("Items"));
            firmwareComboBox.AddBinding(_firmwaresSource.CreateSelectedIndexBinding());
            firmwareComboBox.DisplayMember = "DisplayName";
            firmwareStatusLabel.AddBinding(_firmwaresSource.CreateTextBinding("VersionText", false));
            firmwareStatusLabel.AddBinding(_firmwaresSource.CreateBinding("ForeColor", "VersionColor", false, null, false));
            firmwareComboBox.AddBinding(_firmwaresSource.CreateEnabledBinding(true));
            openFirmwareButton.AddBinding(_firmwaresSource.CreateEnabledBinding(true));
            // The final flags of the Visible and Enabled bindings are passed to the shown
            // extension helpers. Their meaning is defined there, not here.
            this.AddBinding(_bindingSource.CreateVisibleBinding(true, true));
            this.AddBinding(_enabledSource.CreateEnabledBinding("ChangeFirmwareEnabled", true));
            
            openFirmwareButton.Click += OpenMeter;
            firmwareComboBox.MouseWheel += HandleMouseWheel;
        }
        
        private DiscoveryDevicesProgramItemViewModel GetDataSource()
        {
            return _bindingSource.DataSource as DiscoveryDevicesProgramItemViewModel;
        }

        private void SetDataSource(DiscoveryDevicesProgramItemViewModel vm)
        {
            // A null model falls back to _null. GetDataSource therefore returns the fallback
            // rather than null after clearing.
            _bindingSource.DataSource = vm ?? _null;
            _firmwaresSource.DataSource = vm?.Firmwares ?? _null.Firmwares;
            
            // DisplayMember is reapplied only if it is found empty after the sources are swapped.
            if (String.IsNullOrEmpty(firmwareComboBox.DisplayMember))
            {
                firmwareComboBox.DisplayMember = "DisplayName";
            }
        }
        
        private void SetDataSourceInvoke(DiscoveryDevicesProgramItemViewModel vm)
        {
            if (InvokeRequired)
            {
                // Invoke blocks the caller until the UI thread has applied the new sources.
                Invoke(new Action<DiscoveryDevicesProgramItemViewModel>(SetDataSource), vm);
            }
            else
            {
                SetDataSource(vm);
            }
        }

        private void OpenMeter(object sender, EventArgs e)
        {
            // With no model assigned, this calls OpenMeter on the fallback model's Firmwares.
            GetDataSource()?.Firmwares.OpenMeter();
        }
        
        /// <summary>
        /// Marking the wheel event handled stops scrolling over the drop-down from changing the
        /// selected firmware.
        /// </summary>
        private void HandleMouseWheel(object sender, MouseEventArgs e)
        {
            ((HandledMouseEventArgs)e).Handled = true;
        }
        
        private void SetLocale()
        {
            firmwareLabel.Text = LocaleBase.Locale.MainForm.Meter;
        }

        private readonly DiscoveryDevicesProgramItemViewModel _null;
        private readonly BindingSource _bindingSource;
        private readonly BindingSource _firmwaresSource;
        private readonly BindingSource _enabledSource;

        private System.ComponentModel.IContainer components;
        private TableLayoutPanel firmwarePanel;
        private ComboBox firmwareComboBox;
        private FlatButton openFirmwareButton;
        private Label firmwareStatusLabel;
        private Label firmwareLabel;
        private Label serialNumberLabel;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Five columns and five rows. The controls sit in column 1, the button in column 3, and
        /// the last row is a 15-pixel spacer.
        /// </summary>
        private void InitializeComponent()
        {
            this.firmwarePanel = new TableLayoutPanel();
            this.firmwareComboBox = new ComboBox();
            this.openFirmwareButton = new FlatButton();
            this.firmwareStatusLabel = new Label();
            this.firmwareLabel = new Label();
            this.serialNumberLabel = new Label();
            this.firmwarePanel.SuspendLayout();
            this.SuspendLayout();
            this.firmwarePanel.AutoSize = true;
            this.firmwarePanel.ColumnCount = 5;
            this.firmwarePanel.ColumnStyles.Add(new ColumnStyle());
            this.firmwarePanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 117F));
            this.firmwarePanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.firmwarePanel.ColumnStyles.Add(new ColumnStyle());
            this.firmwarePanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 10F));
            this.firmwarePanel.Controls.Add(this.firmwareComboBox, 1, 2);
            this.firmwarePanel.Controls.Add(this.openFirmwareButton, 3, 2);
            this.firmwarePanel.Controls.Add(this.firmwareStatusLabel, 1, 3);
            this.firmwarePanel.Controls.Add(this.firmwareLabel, 1, 0);
            this.firmwarePanel.Controls.Add(this.serialNumberLabel, 1, 1);
            this.firmwarePanel.Dock = DockStyle.Top;
            this.firmwarePanel.Location = new System.Drawing.Point(0, 0);
            this.firmwarePanel.Name = "firmwarePanel";
            this.firmwarePanel.RowCount = 5;
            this.firmwarePanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            this.firmwarePanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            this.firmwarePanel.RowStyles.Add(new RowStyle());
            this.firmwarePanel.RowStyles.Add(new RowStyle());
            this.firmwarePanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 15f));
            this.firmwarePanel.Size = new System.Drawing.Size(497, 97);
            this.firmwarePanel.TabIndex = 5;
            this.firmwareComboBox.Anchor = (AnchorStyles.Left | AnchorStyles.Right);
            this.firmwarePanel.SetColumnSpan(this.firmwareComboBox, 2);
            this.firmwareComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.firmwareComboBox.FormattingEnabled = true;
            this.firmwareComboBox.Location = new System.Drawing.Point(3, 43);
            this.firmwareComboBox.Name = "firmwareComboBox";
            this.firmwareComboBox.Size = new System.Drawing.Size(458, 21);
            this.firmwareComboBox.TabIndex = 0;
            this.openFirmwareButton.Anchor = AnchorStyles.Left;
            this.openFirmwareButton.BackColor = System.Drawing.Color.Transparent;
            this.openFirmwareButton.BackgroundImageLayout = ImageLayout.Zoom;
            this.openFirmwareButton.FlatStyle = FlatStyle.Flat;
            this.openFirmwareButton.ForeColor = System.Drawing.SystemColors.Control;
            this.openFirmwareButton.Image = global::PelroLia.Properties.Resources.folder_open;
            this.openFirmwareButton.ImeMode = ImeMode.NoControl;
            this.openFirmwareButton.Location = new System.Drawing.Point(464, 42);
            this.openFirmwareButton.Margin = new Padding(0, 1, 0, 0);
            this.openFirmwareButton.Name = "openFirmwareButton";
            this.openFirmwareButton.Size = new System.Drawing.Size(23, 23);
            this.openFirmwareButton.TabIndex = 1;
            this.openFirmwareButton.UseVisualStyleBackColor = false;
            this.firmwareStatusLabel.Anchor = (AnchorStyles.Left | AnchorStyles.Right);
            this.firmwareStatusLabel.AutoEllipsis = true;
            this.firmwarePanel.SetColumnSpan(this.firmwareStatusLabel, 2);
            this.firmwareStatusLabel.ImeMode = ImeMode.NoControl;
            this.firmwareStatusLabel.Location = new System.Drawing.Point(3, 67);
            this.firmwareStatusLabel.Name = "firmwareStatusLabel";
            this.firmwareStatusLabel.Size = new System.Drawing.Size(458, 15);
            this.firmwareStatusLabel.TabIndex = 0;
            this.firmwareStatusLabel.Text = "FirmwareStatusLabel";
            this.firmwareLabel.Anchor = AnchorStyles.Left;
            this.firmwareLabel.AutoSize = true;
            this.firmwarePanel.SetColumnSpan(this.firmwareLabel, 2);
            this.firmwareLabel.ImeMode = ImeMode.NoControl;
            this.firmwareLabel.Location = new System.Drawing.Point(3, 3);
            this.firmwareLabel.Name = "firmwareLabel";
            this.firmwareLabel.Size = new System.Drawing.Size(49, 13);
            this.firmwareLabel.TabIndex = 2;
            this.firmwareLabel.Text = "Firmware";
            this.serialNumberLabel.Anchor = AnchorStyles.Left;
            this.serialNumberLabel.AutoSize = true;
            this.firmwarePanel.SetColumnSpan(this.serialNumberLabel, 2);
            this.serialNumberLabel.ImeMode = ImeMode.NoControl;
            this.serialNumberLabel.Location = new System.Drawing.Point(3, 23);
            this.serialNumberLabel.Name = "serialNumberLabel";
            this.serialNumberLabel.Size = new System.Drawing.Size(27, 13);
            this.serialNumberLabel.TabIndex = 3;
            this.serialNumberLabel.Text = "S/N";
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoSize = true;
            this.Controls.Add(firmwarePanel);
            this.Name = "DiscoveryDeviceProgramItem";
            this.Size = new System.Drawing.Size(497, 97);
            this.firmwarePanel.ResumeLayout(false);
            this.firmwarePanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
