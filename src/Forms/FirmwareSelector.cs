/*
 * Shows a device's firmware list in a drop-down, with a label and a status line below it. Setting
 * Device rebuilds a BindingList that the combo box uses as its data source. It adds a placeholder
 * entry when the device lists no firmware and a download entry when the device names a firmware
 * server, then selects the device's stored index. That selection raises SelectedIndexChanged,
 * which clears the status line and may move the selection back to the first entry.
 */
using System.ComponentModel;
using System.Text.RegularExpressions;
using PelroLia.Devices;
using PelroLia.Devices.Base;
using PelroLia.Properties;
using SolvoZa.Forms;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PelroLia.Forms;

public class FirmwareSelector : UserControl
{
    #region Private fields

    private BaseDevice? _device;
    /// <summary>
    /// Bound as the combo box DataSource, so every Clear and Add here shows in the list without
    /// rebinding.
    /// </summary>
    private readonly BindingList<string> _firmwares = new();
    private bool _addDeviceNameToLabel;

    private readonly System.ComponentModel.IContainer? components;

    private TableLayoutPanel? firmwarePanel;

    private ComboBox? firmwareComboBox;

    private Label? firmwareLabel;

    private FlatButton? openFirmwareButton;

    private Label? firmwareStatusLabel;

    #endregion

    #region Public properties

    public BaseDevice? Device
    {
        get => _device;
        set
        {
            // Reassigning the same device does nothing, so the list and selection are rebuilt only
            // on a real change.
            if (_device != value)
            {
                _device = value;
                UpdateFirmwares();
            }
        }
    }

    public bool AddDeviceNameToLabel
    {
        get => _addDeviceNameToLabel;
        private set
        {
            if (_addDeviceNameToLabel != value)
            {
                _addDeviceNameToLabel = value;
                UpdateFirmwareLabel();
            }
        }
    }

    #endregion
    public FirmwareSelector()
    {
        InitializeComponent();
        openFirmwareButton!.Image = Dpi.GetImage(Resources.folder_open, Resources.folder_open_large);
        firmwareComboBox!.DataSource = _firmwares;
        firmwareComboBox.SelectedIndexChanged += UpdateSelectedFirmware;
        SetLocale();
        UpdateFirmwares();
    }

    #region Event handlers

    private void UpdateSelectedFirmware(object sender, EventArgs e) => UpdateSelectedFirmware();

    #endregion

    #region Private methods

    private void SetLocale() => firmwareLabel!.Text = LocaleBase.Locale.MainForm.Meter;

    private void UpdateFirmwareLabel()
    {
        if (_addDeviceNameToLabel)
        {
            // With the flag set, Device must not be null here; the label reads the localized meter
            // text, a space and the device's full name.
            firmwareLabel!.Text = $"{LocaleBase.Locale.MainForm.Meter} {Device!.FullName}";
            return;
        }

        firmwareLabel!.Text = $"{LocaleBase.Locale.MainForm.Meter}";
    }

    private void UpdateFirmwares()
    {
        // BeginUpdate holds off redrawing while the list is cleared and refilled; both exit paths
        // below call EndUpdate.
        firmwareComboBox!.BeginUpdate();
        _firmwares.Clear();
        if (_device == null)
        {
            firmwareStatusLabel!.Text = "";
            firmwareComboBox.EndUpdate();
            return;
        }
        foreach (string firmware in _device.Firmwares)
            _firmwares.Add(firmware);
        if (_firmwares.Count == 0)
            _firmwares.Add(LocaleBase.Locale.Default.NullMeterItem);
        if (!string.IsNullOrWhiteSpace(_device.FirmwareServerName))
            _firmwares.Add($"{LocaleBase.Locale.Update.DownloadFirmwareItem} ({GetFirmwareServerName()})");
        firmwareComboBox.EndUpdate();
        // Set after EndUpdate. FirmwareIndex must lie between -1 and the entry count minus one,
        // since ComboBox rejects other values. A change here raises SelectedIndexChanged.
        firmwareComboBox.SelectedIndex = _device.FirmwareIndex;
    }

    private static string GetFirmwareServerName()
    {
        string firmwaresServer = State.Current.FirmwaresServer;

        string schemaPattern = "(?<schema>https?[:\\/]*)";
        const string serverPattern = "(?<server>.*)";
        Match match;
        match = Regex.Match(firmwaresServer, schemaPattern + serverPattern);
        return match.Groups["server"]?.Value ?? "";
    }

    private void UpdateSelectedFirmware()
    {
        firmwareStatusLabel!.Text = "";
        firmwareStatusLabel.ForeColor = Color.Black;

        if (firmwareComboBox!.SelectedItem is not string firmware ||
            firmware.Equals(LocaleBase.Locale.Default.NullMeterItem))
            return;

        // Only the download entry of a device without a server goes back to the first entry.
        bool isDownloadFirmwareItem = firmware.IsDownloadFirmwareItem();
        if (isDownloadFirmwareItem && string.IsNullOrEmpty(_device?.FirmwareServerName))
        {
            firmwareComboBox.SelectedIndex = 0;
            return;
        }
    }
    #endregion

    #region Generated Code

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        firmwarePanel = new TableLayoutPanel();
        firmwareComboBox = new ComboBox();
        firmwareLabel = new Label();
        openFirmwareButton = new FlatButton();
        firmwareStatusLabel = new Label();
        firmwarePanel.SuspendLayout();
        SuspendLayout();
        const int padding = 3;

        firmwarePanel.AutoSize = true;
        firmwarePanel.ColumnCount = 5;
        firmwarePanel.ColumnStyles.Add(new ColumnStyle());
        firmwarePanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 117F));
        firmwarePanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
        firmwarePanel.ColumnStyles.Add(new ColumnStyle());
        firmwarePanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 10F));
        firmwarePanel.Controls.Add(firmwareComboBox, 2, 0);
        firmwarePanel.Controls.Add(firmwareLabel, 1, 0);
        firmwarePanel.Controls.Add(openFirmwareButton, 3, 0);
        firmwarePanel.Controls.Add(firmwareStatusLabel, 2, 1);
        firmwarePanel.Dock = DockStyle.Top;
        firmwarePanel.Location = new Point(0, 0);
        firmwarePanel.Name = "firmwarePanel";
        firmwarePanel.RowCount = 2;
        firmwarePanel.RowStyles.Add(new RowStyle());
        firmwarePanel.RowStyles.Add(new RowStyle());
        firmwarePanel.Size = new Size(512, 42);
        firmwarePanel.TabIndex = 6;

        firmwareComboBox.Anchor = AnchorStyles.Left | AnchorStyles.Right;
        firmwareComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        firmwareComboBox.FormattingEnabled = true;
        firmwareComboBox.Location = new Point(120, 3);
        firmwareComboBox.Name = "firmwareComboBox";
        firmwareComboBox.Size = new Size(356, 21);
        firmwareComboBox.TabIndex = 0;

        firmwareLabel.Anchor = AnchorStyles.Left;
        firmwareLabel.AutoSize = true;
        firmwareLabel.ImeMode = ImeMode.NoControl;
        firmwareLabel.Location = new Point(padding, 7);
        firmwareLabel.Name = "firmwareLabel";
        firmwareLabel.Size = new Size(49, 13);
        firmwareLabel.TabIndex = 0;
        firmwareLabel.Text = "Firmware";

        openFirmwareButton.Anchor = AnchorStyles.Left;
        openFirmwareButton.BackColor = Color.Transparent;
        openFirmwareButton.BackgroundImageLayout = ImageLayout.Zoom;
        openFirmwareButton.FlatStyle = FlatStyle.Flat;
        openFirmwareButton.ForeColor = SystemColors.Control;
        openFirmwareButton.Image = Resources.folder_open;
        openFirmwareButton.ImeMode = ImeMode.NoControl;
        openFirmwareButton.Location = new Point(479, 2);
        openFirmwareButton.Margin = new Padding(0, 1, 0, 0);
        openFirmwareButton.Name = "openFirmwareButton";
        openFirmwareButton.Size = new Size(23, 23);
        openFirmwareButton.TabIndex = 1;
        openFirmwareButton.UseVisualStyleBackColor = false;

        firmwareStatusLabel.Anchor = AnchorStyles.Left | AnchorStyles.Right;
        firmwareStatusLabel.AutoEllipsis = true;
        firmwareStatusLabel.ImeMode = ImeMode.NoControl;
        firmwareStatusLabel.Location = new Point(120, 27);
        firmwareStatusLabel.Name = "firmwareStatusLabel";
        firmwareStatusLabel.Size = new Size(356, 15);
        firmwareStatusLabel.TabIndex = 0;
        firmwareStatusLabel.Text = "FirmwareStatusLabel";

        AutoScaleDimensions = new SizeF(6F, 13F);
        AutoScaleMode = AutoScaleMode.Font;
        AutoSize = true;
        Controls.Add(firmwarePanel);
        Name = "FirmwareSelector";
        Size = new Size(512, 42);

        firmwarePanel.ResumeLayout(false);
        firmwarePanel.PerformLayout();
        ResumeLayout(false);
        PerformLayout();
    }

    #endregion
}
