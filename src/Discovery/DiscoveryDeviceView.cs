/*
 * A WinForms user control that shows one discovered device's identity and network settings, all
 * bound to a view model through a single BindingSource. The constructor builds the layout,
 * replaces the designer captions with localized text, then binds each control's text, checked,
 * visible or enabled state to a property of whatever object the binding source holds. Assigning a
 * new data source rebinds every control at once. A null device is replaced by a placeholder view
 * model created with IsVisible false.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using PelroLia.Forms;
using static PelroLia.LocaleBase;
using PelroLia.ViewModels;

namespace PelroLia.Discovery
{
	public class DiscoveryDeviceView : UserControl
	{
		private readonly BindingSource _bindingSource;
		/// <summary>
		/// The placeholder stands in for a null device, so the bindings always have a view model to
		/// read.
		/// </summary>
		private readonly DiscoveryDeviceViewModel _null;

		private System.ComponentModel.IContainer components;
		private TableLayoutPanel networkSettingsPanel;
		private Label deviceTypeLabel;
		private Label serialNumberLabel;
		private Label macAddressLabel;
		private CheckBox dhcpEnabledCheckBox;
		private CheckBox useDefaultNetbiosNameCheckBox;
		private IPAddressTextBox ipAddressTextBox;
		private IPAddressTextBox subnetMaskTextBox;
		private IPAddressTextBox gatewayTextBox;
		private TableLayoutPanel ipWarningPanel;
		private Label ipWarningLabel;
		private TextBox netbiosNameTextBox;
		private LinkLabel browseFtpLinkLabel;
		private TableLayoutPanel deviceInfoPanel;
		private Label macAddressMark;
		private Label ipAddressMark;
		private Label networkMaskMark;
		private Label gatewayMark;
		private Label netbiosNameMark;
		private Label deviceTypeMark;
		private Label serialNumberMark;

		[Bindable(true)]
		public DiscoveryDeviceViewModel DataSource
		{
			get => GetDataSource();
			set => SetDataSourceInvoke(value);
		}

		public DiscoveryDeviceView()
		{
			InitializeComponent();
			// This must run after InitializeComponent, because the labels it writes to are created
			// there.
			SetLocale();

			_null = new DiscoveryDeviceViewModel(this) { IsVisible = false };
			// The source starts on the placeholder, so every binding below resolves its property
			// name against a real object before any device is assigned.
			_bindingSource = new BindingSource {DataSource = _null};

			deviceTypeLabel.AddBinding(_bindingSource.CreateTextBinding(nameof(DiscoveryDeviceViewModel.Text)));
			serialNumberLabel.AddBinding(_bindingSource.CreateTextBinding(nameof(DiscoveryDeviceViewModel.SerialNumber)));
			networkSettingsPanel.AddBinding(_bindingSource.CreateVisibleBinding(nameof(DiscoveryDeviceViewModel.IsEth)));

			macAddressLabel.AddBinding(_bindingSource.CreateTextBinding(nameof(DiscoveryDeviceViewModel.MacAddress)));
			dhcpEnabledCheckBox.AddBinding(_bindingSource.CreateBinding(nameof(CheckBox.Checked), nameof(DiscoveryDeviceViewModel.DhcpEnabled)));

			ipAddressTextBox.AddBinding(_bindingSource.CreateTextBinding(nameof(DiscoveryDeviceViewModel.IPAddress), true));
			subnetMaskTextBox.AddBinding(_bindingSource.CreateTextBinding(nameof(DiscoveryDeviceViewModel.SubnetMask), true));
			gatewayTextBox.AddBinding(_bindingSource.CreateTextBinding(nameof(DiscoveryDeviceViewModel.Gateway), true));
			ipWarningPanel.AddBinding(_bindingSource.CreateVisibleBinding(nameof(DiscoveryDeviceViewModel.IsDifferentSubnet), true));

			netbiosNameTextBox.AddBinding(_bindingSource.CreateTextBinding(nameof(DiscoveryDeviceViewModel.NetbiosName)));
			netbiosNameTextBox.AddBinding(_bindingSource.CreateEnabledBinding(nameof(DiscoveryDeviceViewModel.NetbiosNameEnabled), true));
			useDefaultNetbiosNameCheckBox.AddBinding(_bindingSource.CreateBinding(nameof(CheckBox.Checked), nameof(DiscoveryDeviceViewModel.UseDefaultNetbiosName)));
			browseFtpLinkLabel.AddBinding(_bindingSource.CreateVisibleBinding(nameof(DiscoveryDeviceViewModel.FtpAvailiable), true));

			// The IP fields carry a second binding, on Enabled, so they can be locked while still
			// showing their values.
			ipAddressTextBox.AddBinding(_bindingSource.CreateEnabledBinding(nameof(DiscoveryDeviceViewModel.CanNetworkSettingsChanged), true));
			subnetMaskTextBox.AddBinding(_bindingSource.CreateEnabledBinding(nameof(DiscoveryDeviceViewModel.CanNetworkSettingsChanged), true));
			gatewayTextBox.AddBinding(_bindingSource.CreateEnabledBinding(nameof(DiscoveryDeviceViewModel.CanNetworkSettingsChanged), true));

			this.AddBinding(_bindingSource.CreateVisibleBinding());

			// The view model is fetched when the link is clicked rather than captured here, so the
			// click acts on whichever device is currently shown.
			browseFtpLinkLabel.LinkClicked += (s, e) => GetDataSource()?.BrowseFtp();
		}

		private void SetLocale()
		{
			deviceTypeMark.Text = Locale.MainForm.Device;
			serialNumberMark.Text = Locale.Discovery.SerialNumber;

			macAddressMark.Text = Locale.Discovery.MacAddress;
			dhcpEnabledCheckBox.Text = Locale.Discovery.EnableDhcp;
			ipAddressMark.Text = Locale.Discovery.IpAddress;
			networkMaskMark.Text = Locale.Discovery.SubnetMask;
			gatewayMark.Text = Locale.Discovery.Gateway;
			netbiosNameMark.Text = Locale.Discovery.NetbiosName;
			useDefaultNetbiosNameCheckBox.Text = Locale.Discovery.DefaultNetBiosName;
			browseFtpLinkLabel.Text = Locale.Discovery.OpenFTP;
		}

		/// <summary>
		/// The as-cast yields null if the source holds any object that is not a
		/// DiscoveryDeviceViewModel.
		/// </summary>
		public DiscoveryDeviceViewModel GetDataSource() => _bindingSource.DataSource as DiscoveryDeviceViewModel;

		/// <summary>
		/// Binding changes touch controls, so a call from another thread is sent to the owning
		/// thread with Invoke, which blocks until SetDataSource finishes.
		/// </summary>
		private void SetDataSourceInvoke(DiscoveryDeviceViewModel device)
		{
			if (InvokeRequired)
			{
				Invoke(new Action<DiscoveryDeviceViewModel>(SetDataSource), device);
				return;
			}

			SetDataSource(device);
		}

		/// <summary>
		/// This does not marshal, so callers must already be on the control's thread.
		/// </summary>
		public void SetDataSource(DiscoveryDeviceViewModel device) => _bindingSource.DataSource = device ?? _null;

		/// <summary>
		/// InitializeComponent never assigns components, so the null check matters here.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
				components.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// The top panel has two fixed 26px rows, 52px in all, and the fill panel gets the
		/// remaining 436 - 52 = 384px. The fill panel is added first so that the Top-docked panel
		/// claims its strip before the fill panel takes the rest. The 6px rows are spacers between
		/// groups.
		/// </summary>
		private void InitializeComponent()
		{
			this.networkSettingsPanel = new System.Windows.Forms.TableLayoutPanel();
			this.macAddressMark = new System.Windows.Forms.Label();
			this.macAddressLabel = new System.Windows.Forms.Label();
			this.dhcpEnabledCheckBox = new System.Windows.Forms.CheckBox();
			this.ipAddressMark = new System.Windows.Forms.Label();
			this.networkMaskMark = new System.Windows.Forms.Label();
			this.gatewayMark = new System.Windows.Forms.Label();
			this.ipWarningPanel = new System.Windows.Forms.TableLayoutPanel();
			this.ipWarningLabel = new System.Windows.Forms.Label();
			this.netbiosNameMark = new System.Windows.Forms.Label();
			this.netbiosNameTextBox = new System.Windows.Forms.TextBox();
			this.useDefaultNetbiosNameCheckBox = new System.Windows.Forms.CheckBox();
			this.browseFtpLinkLabel = new System.Windows.Forms.LinkLabel();
			this.deviceTypeMark = new System.Windows.Forms.Label();
			this.deviceTypeLabel = new System.Windows.Forms.Label();
			this.serialNumberMark = new System.Windows.Forms.Label();
			this.serialNumberLabel = new System.Windows.Forms.Label();
			this.deviceInfoPanel = new System.Windows.Forms.TableLayoutPanel();
			this.ipAddressTextBox = new PelroLia.Forms.IPAddressTextBox();
			this.subnetMaskTextBox = new PelroLia.Forms.IPAddressTextBox();
			this.gatewayTextBox = new PelroLia.Forms.IPAddressTextBox();
			this.networkSettingsPanel.SuspendLayout();
			this.ipWarningPanel.SuspendLayout();
			this.deviceInfoPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// networkSettingsPanel
			// 
			this.networkSettingsPanel.ColumnCount = 3;
			this.networkSettingsPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 120F));
			this.networkSettingsPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 120F));
			this.networkSettingsPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.networkSettingsPanel.Controls.Add(this.macAddressMark, 0, 0);
			this.networkSettingsPanel.Controls.Add(this.macAddressLabel, 1, 0);
			this.networkSettingsPanel.Controls.Add(this.dhcpEnabledCheckBox, 0, 2);
			this.networkSettingsPanel.Controls.Add(this.ipAddressMark, 0, 3);
			this.networkSettingsPanel.Controls.Add(this.networkMaskMark, 0, 4);
			this.networkSettingsPanel.Controls.Add(this.gatewayMark, 0, 5);
			this.networkSettingsPanel.Controls.Add(this.ipAddressTextBox, 1, 3);
			this.networkSettingsPanel.Controls.Add(this.subnetMaskTextBox, 1, 4);
			this.networkSettingsPanel.Controls.Add(this.gatewayTextBox, 1, 5);
			this.networkSettingsPanel.Controls.Add(this.ipWarningPanel, 0, 6);
			this.networkSettingsPanel.Controls.Add(this.netbiosNameMark, 0, 8);
			this.networkSettingsPanel.Controls.Add(this.netbiosNameTextBox, 1, 8);
			this.networkSettingsPanel.Controls.Add(this.useDefaultNetbiosNameCheckBox, 0, 9);
			this.networkSettingsPanel.Controls.Add(this.browseFtpLinkLabel, 0, 11);
			this.networkSettingsPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.networkSettingsPanel.Location = new System.Drawing.Point(0, 52);
			this.networkSettingsPanel.Name = "networkSettingsPanel";
			this.networkSettingsPanel.RowCount = 13;
			this.networkSettingsPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 28F));
			this.networkSettingsPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 6F));
			this.networkSettingsPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.networkSettingsPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.networkSettingsPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.networkSettingsPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.networkSettingsPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.networkSettingsPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 6F));
			this.networkSettingsPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.networkSettingsPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.networkSettingsPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 6F));
			this.networkSettingsPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.networkSettingsPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.networkSettingsPanel.Size = new System.Drawing.Size(506, 384);
			this.networkSettingsPanel.TabIndex = 0;
			// 
			// macAddressMark
			// 
			this.macAddressMark.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.macAddressMark.AutoSize = true;
			this.macAddressMark.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.macAddressMark.Location = new System.Drawing.Point(12, 7);
			this.macAddressMark.Margin = new System.Windows.Forms.Padding(12, 0, 3, 0);
			this.macAddressMark.Name = "macAddressMark";
			this.macAddressMark.Size = new System.Drawing.Size(63, 13);
			this.macAddressMark.TabIndex = 5;
			this.macAddressMark.Text = "MAC-адрес";
			this.macAddressMark.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// macAddressLabel
			// 
			this.macAddressLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.macAddressLabel.AutoSize = true;
			this.networkSettingsPanel.SetColumnSpan(this.macAddressLabel, 2);
			this.macAddressLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.macAddressLabel.Location = new System.Drawing.Point(123, 7);
			this.macAddressLabel.Name = "macAddressLabel";
			this.macAddressLabel.Size = new System.Drawing.Size(101, 13);
			this.macAddressLabel.TabIndex = 6;
			this.macAddressLabel.Text = "0C-CD-0E-08-01-1D";
			this.macAddressLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// dhcpEnabledCheckBox
			// 
			this.dhcpEnabledCheckBox.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.dhcpEnabledCheckBox.AutoSize = true;
			this.networkSettingsPanel.SetColumnSpan(this.dhcpEnabledCheckBox, 2);
			this.dhcpEnabledCheckBox.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.dhcpEnabledCheckBox.Location = new System.Drawing.Point(15, 37);
			this.dhcpEnabledCheckBox.Margin = new System.Windows.Forms.Padding(15, 3, 3, 3);
			this.dhcpEnabledCheckBox.Name = "dhcpEnabledCheckBox";
			this.dhcpEnabledCheckBox.Size = new System.Drawing.Size(108, 17);
			this.dhcpEnabledCheckBox.TabIndex = 7;
			this.dhcpEnabledCheckBox.Text = "Включить DHCP";
			this.dhcpEnabledCheckBox.UseVisualStyleBackColor = true;
			// 
			// ipAddressMark
			// 
			this.ipAddressMark.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.ipAddressMark.AutoSize = true;
			this.ipAddressMark.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.ipAddressMark.Location = new System.Drawing.Point(12, 63);
			this.ipAddressMark.Margin = new System.Windows.Forms.Padding(12, 0, 3, 0);
			this.ipAddressMark.Name = "ipAddressMark";
			this.ipAddressMark.Size = new System.Drawing.Size(50, 13);
			this.ipAddressMark.TabIndex = 8;
			this.ipAddressMark.Text = "IP-адрес";
			this.ipAddressMark.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// networkMaskMark
			// 
			this.networkMaskMark.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.networkMaskMark.AutoSize = true;
			this.networkMaskMark.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.networkMaskMark.Location = new System.Drawing.Point(12, 89);
			this.networkMaskMark.Margin = new System.Windows.Forms.Padding(12, 0, 3, 0);
			this.networkMaskMark.Name = "networkMaskMark";
			this.networkMaskMark.Size = new System.Drawing.Size(84, 13);
			this.networkMaskMark.TabIndex = 9;
			this.networkMaskMark.Text = "Маска подсети";
			this.networkMaskMark.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// gatewayMark
			// 
			this.gatewayMark.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.gatewayMark.AutoSize = true;
			this.gatewayMark.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.gatewayMark.Location = new System.Drawing.Point(12, 115);
			this.gatewayMark.Margin = new System.Windows.Forms.Padding(12, 0, 3, 0);
			this.gatewayMark.Name = "gatewayMark";
			this.gatewayMark.Size = new System.Drawing.Size(88, 13);
			this.gatewayMark.TabIndex = 10;
			this.gatewayMark.Text = "Основной шлюз";
			this.gatewayMark.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// ipWarningPanel
			// 
			this.ipWarningPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
			this.ipWarningPanel.AutoSize = true;
			this.ipWarningPanel.BackColor = System.Drawing.Color.Yellow;
			this.ipWarningPanel.ColumnCount = 1;
			this.networkSettingsPanel.SetColumnSpan(this.ipWarningPanel, 3);
			this.ipWarningPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.ipWarningPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.ipWarningPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.ipWarningPanel.Controls.Add(this.ipWarningLabel, 0, 0);
			this.ipWarningPanel.Location = new System.Drawing.Point(3, 138);
			this.ipWarningPanel.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
			this.ipWarningPanel.Name = "ipWarningPanel";
			this.ipWarningPanel.RowCount = 1;
			this.ipWarningPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 24F));
			this.ipWarningPanel.Size = new System.Drawing.Size(500, 24);
			this.ipWarningPanel.TabIndex = 14;
			// 
			// ipWarningLabel
			// 
			this.ipWarningLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.ipWarningLabel.AutoSize = true;
			this.ipWarningLabel.ForeColor = System.Drawing.SystemColors.ControlText;
			this.ipWarningLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.ipWarningLabel.Location = new System.Drawing.Point(7, 3);
			this.ipWarningLabel.Margin = new System.Windows.Forms.Padding(7, 0, 3, 0);
			this.ipWarningLabel.Name = "ipWarningLabel";
			this.ipWarningLabel.Padding = new System.Windows.Forms.Padding(0, 2, 0, 2);
			this.ipWarningLabel.Size = new System.Drawing.Size(212, 17);
			this.ipWarningLabel.TabIndex = 0;
			this.ipWarningLabel.Text = "Устройство находится в другой подсети";
			// 
			// netbiosNameMark
			// 
			this.netbiosNameMark.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.netbiosNameMark.AutoSize = true;
			this.netbiosNameMark.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.netbiosNameMark.Location = new System.Drawing.Point(12, 174);
			this.netbiosNameMark.Margin = new System.Windows.Forms.Padding(12, 0, 3, 0);
			this.netbiosNameMark.Name = "netbiosNameMark";
			this.netbiosNameMark.Size = new System.Drawing.Size(74, 13);
			this.netbiosNameMark.TabIndex = 15;
			this.netbiosNameMark.Text = "Имя NetBIOS";
			this.netbiosNameMark.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// netbiosNameTextBox
			// 
			this.netbiosNameTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.netbiosNameTextBox.Location = new System.Drawing.Point(123, 171);
			this.netbiosNameTextBox.Name = "netbiosNameTextBox";
			this.netbiosNameTextBox.Size = new System.Drawing.Size(100, 20);
			this.netbiosNameTextBox.TabIndex = 13;
			// 
			// useDefaultNetbiosNameCheckBox
			// 
			this.useDefaultNetbiosNameCheckBox.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.useDefaultNetbiosNameCheckBox.AutoSize = true;
			this.networkSettingsPanel.SetColumnSpan(this.useDefaultNetbiosNameCheckBox, 2);
			this.useDefaultNetbiosNameCheckBox.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.useDefaultNetbiosNameCheckBox.Location = new System.Drawing.Point(25, 197);
			this.useDefaultNetbiosNameCheckBox.Margin = new System.Windows.Forms.Padding(25, 3, 3, 3);
			this.useDefaultNetbiosNameCheckBox.Name = "useDefaultNetbiosNameCheckBox";
			this.useDefaultNetbiosNameCheckBox.Size = new System.Drawing.Size(122, 17);
			this.useDefaultNetbiosNameCheckBox.TabIndex = 16;
			this.useDefaultNetbiosNameCheckBox.Text = "Имя по умолчанию";
			this.useDefaultNetbiosNameCheckBox.UseVisualStyleBackColor = true;
			// 
			// browseFtpLinkLabel
			// 
			this.browseFtpLinkLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.browseFtpLinkLabel.AutoSize = true;
			this.browseFtpLinkLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.browseFtpLinkLabel.Location = new System.Drawing.Point(12, 228);
			this.browseFtpLinkLabel.Margin = new System.Windows.Forms.Padding(12, 5, 3, 18);
			this.browseFtpLinkLabel.Name = "browseFtpLinkLabel";
			this.browseFtpLinkLabel.Size = new System.Drawing.Size(83, 13);
			this.browseFtpLinkLabel.TabIndex = 17;
			this.browseFtpLinkLabel.TabStop = true;
			this.browseFtpLinkLabel.Text = "Открыть FTP...";
			// 
			// deviceTypeMark
			// 
			this.deviceTypeMark.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.deviceTypeMark.AutoSize = true;
			this.deviceTypeMark.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.deviceTypeMark.Location = new System.Drawing.Point(12, 6);
			this.deviceTypeMark.Margin = new System.Windows.Forms.Padding(12, 0, 3, 0);
			this.deviceTypeMark.Name = "deviceTypeMark";
			this.deviceTypeMark.Size = new System.Drawing.Size(45, 13);
			this.deviceTypeMark.TabIndex = 1;
			this.deviceTypeMark.Text = "Прибор";
			this.deviceTypeMark.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// deviceTypeLabel
			// 
			this.deviceTypeLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.deviceTypeLabel.AutoSize = true;
			this.deviceInfoPanel.SetColumnSpan(this.deviceTypeLabel, 2);
			this.deviceTypeLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.deviceTypeLabel.Location = new System.Drawing.Point(123, 6);
			this.deviceTypeLabel.Name = "deviceTypeLabel";
			this.deviceTypeLabel.Size = new System.Drawing.Size(39, 13);
			this.deviceTypeLabel.TabIndex = 2;
			this.deviceTypeLabel.Text = "ENMU";
			this.deviceTypeLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// serialNumberMark
			// 
			this.serialNumberMark.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.serialNumberMark.AutoSize = true;
			this.serialNumberMark.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.serialNumberMark.Location = new System.Drawing.Point(12, 32);
			this.serialNumberMark.Margin = new System.Windows.Forms.Padding(12, 0, 3, 0);
			this.serialNumberMark.Name = "serialNumberMark";
			this.serialNumberMark.Size = new System.Drawing.Size(93, 13);
			this.serialNumberMark.TabIndex = 3;
			this.serialNumberMark.Text = "Серийный номер";
			this.serialNumberMark.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// serialNumberLabel
			// 
			this.serialNumberLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.serialNumberLabel.AutoSize = true;
			this.deviceInfoPanel.SetColumnSpan(this.serialNumberLabel, 2);
			this.serialNumberLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.serialNumberLabel.Location = new System.Drawing.Point(123, 32);
			this.serialNumberLabel.Name = "serialNumberLabel";
			this.serialNumberLabel.Size = new System.Drawing.Size(13, 13);
			this.serialNumberLabel.TabIndex = 4;
			this.serialNumberLabel.Text = "?";
			this.serialNumberLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// deviceInfoPanel
			// 
			this.deviceInfoPanel.AutoSize = true;
			this.deviceInfoPanel.ColumnCount = 3;
			this.deviceInfoPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 120F));
			this.deviceInfoPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 120F));
			this.deviceInfoPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.deviceInfoPanel.Controls.Add(this.serialNumberLabel, 1, 1);
			this.deviceInfoPanel.Controls.Add(this.serialNumberMark, 0, 1);
			this.deviceInfoPanel.Controls.Add(this.deviceTypeLabel, 1, 0);
			this.deviceInfoPanel.Controls.Add(this.deviceTypeMark, 0, 0);
			this.deviceInfoPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.deviceInfoPanel.Location = new System.Drawing.Point(0, 0);
			this.deviceInfoPanel.Name = "deviceInfoPanel";
			this.deviceInfoPanel.RowCount = 2;
			this.deviceInfoPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 26F));
			this.deviceInfoPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 26F));
			this.deviceInfoPanel.Size = new System.Drawing.Size(506, 52);
			this.deviceInfoPanel.TabIndex = 1;
			// 
			// ipAddressTextBox
			// 
			this.ipAddressTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.ipAddressTextBox.Location = new System.Drawing.Point(123, 60);
			this.ipAddressTextBox.Name = "ipAddressTextBox";
			this.ipAddressTextBox.Size = new System.Drawing.Size(100, 20);
			this.ipAddressTextBox.TabIndex = 11;
			this.ipAddressTextBox.Text = "";
			// 
			// subnetMaskTextBox
			// 
			this.subnetMaskTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.subnetMaskTextBox.Location = new System.Drawing.Point(123, 86);
			this.subnetMaskTextBox.Name = "subnetMaskTextBox";
			this.subnetMaskTextBox.Size = new System.Drawing.Size(100, 20);
			this.subnetMaskTextBox.TabIndex = 12;
			this.subnetMaskTextBox.Text = "";
			// 
			// gatewayTextBox
			// 
			this.gatewayTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.gatewayTextBox.Location = new System.Drawing.Point(123, 112);
			this.gatewayTextBox.Name = "gatewayTextBox";
			this.gatewayTextBox.Size = new System.Drawing.Size(100, 20);
			this.gatewayTextBox.TabIndex = 13;
			this.gatewayTextBox.Text = "";
			// 
			// DiscoveryDeviceView
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.networkSettingsPanel);
			this.Controls.Add(this.deviceInfoPanel);
			this.Name = "DiscoveryDeviceView";
			this.Size = new System.Drawing.Size(506, 436);
			this.networkSettingsPanel.ResumeLayout(false);
			this.networkSettingsPanel.PerformLayout();
			this.ipWarningPanel.ResumeLayout(false);
			this.ipWarningPanel.PerformLayout();
			this.deviceInfoPanel.ResumeLayout(false);
			this.deviceInfoPanel.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
